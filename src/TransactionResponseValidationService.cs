/*
 * Compares a TransactionResponse with the capabilities the IEFT integration declares and returns a
 * report of warnings, which is also logged at Warning level when a logger is given. A response
 * waiting on a verification step goes to ValidateVerificationResponse, which matches
 * VerificationInfo entries against ResultCode. Any other response is checked for ids, amounts,
 * status, verification method, transaction type, token and receipts. Mismatches never throw; each
 * becomes one line, and LogAndFormatWarnings puts a header with the count in front, so a clean
 * response still yields a report saying 0 Warnings.
 */
using System.Collections.Generic;
using System.Linq;
using MelveDex.Domain;
using MelveDex.Domain.EFT;

namespace MelveDex.Core
{
    public sealed class TransactionResponseValidationService
    {
        /// <summary>
        /// The count passed in is taken before the header itself is inserted into the list, so it
        /// counts warnings only.
        /// </summary>
        private static string GetValidationHeader(int warnings)
        {
            return
                "\r\n======================================\r\n" +
                $"ResponseValidation results: {warnings} Warnings\r\n" +
                "======================================";
        }

        /// <summary>
        /// A transType of None skips the type check and logService may be null. eft is read without
        /// a null check on most paths, so callers pass it whenever response is non-null.
        /// </summary>
        public static string ValidateTransactionResponse(TransactionResponse response, TransactionType transType,
            IEFT eft, Logger logService)
        {
            var hasErrors = false;
            var validationWarnings = new List<string>();

            // The raw response is traced before any checks, so it is logged even when the report
            // finds nothing.
            if (logService != null && response != null)
                logService.Log(LoggingLevel.Trace, response.ToString());

            // A null response yields a one-warning report without touching eft.
            if (response == null)
            {
                validationWarnings.Add("TransactionResponse is null");
                return LogAndFormatWarnings(validationWarnings, logService);
            }

            // A pending-input status, any of these result codes or a non-empty VerificationInfo
            // list sends the response to the verification check alone. None of the field checks
            // below run for it.
            if (response.AuthorizationStatus == AuthorizationStatus.WaitingForInput ||
                response.ResultCode == ResultCode.CashbackConfirmationNeeded ||
                response.ResultCode == ResultCode.SignatureVerificationNeeded ||
                response.ResultCode == ResultCode.VoiceAuthenticationNeeded ||
                response.ResultCode == ResultCode.VerifyCardData ||
                response.ResultCode == ResultCode.VerifyEmployeeNeeded ||
                response.VerificationInfo?.Count > 0)
            {
                return ValidateVerificationResponse(response, eft, logService);
            }

            // hasErrors guards against reading child fields through a null parent. It is reset
            // afterwards so that a null Ids does not stop the amount checks.
            if (response.Ids == null)
            {
                hasErrors = true;
                validationWarnings.Add("TransactionResponse.Ids is null");
            }

            if (!hasErrors)
            {
                if (string.IsNullOrEmpty(response.Ids.TransactionId))
                    validationWarnings.Add("TransactionResponse.Ids.TransactionId is empty");

                if (string.IsNullOrEmpty(response.Ids.EFTTransactionId))
                    validationWarnings.Add("TransactionResponse.Ids.EFTTransactionId is empty");
            }

            hasErrors = false;

            if (response.AmountBreakdown == null)
            {
                hasErrors = true;
                validationWarnings.Add("TransactionResponse.AmountBreakdown is null");
            }

            if (!hasErrors)
            {
                if (response.AmountBreakdown.CurrencyCode == CurrencyCode.NotSupported)
                    validationWarnings.Add("TransactionResponse.AmountBreakdown.CurrencyCode not set");

                if (response.AmountBreakdown.TotalAmount <= 0)
                    validationWarnings.Add("TransactionResponse.AmountBreakdown.TotalAmount is 0 or less");

                // Cashback is only expected when the terminal takes it; otherwise a positive
                // CashbackAmount is reported.
                if (!eft.IsCashbackOnTerminal && response.AmountBreakdown.CashbackAmount > 0)
                    validationWarnings.Add(
                        "TransactionResponse.AmountBreakdown.CashbackAmount is more than 0, EFT.IsCashbackOnTerminal = false");

                // Tips are accepted if either the terminal or the POS supplies them, so a warning
                // needs both flags false and a positive TipAmount.
                if (!eft.IsTipOnTerminal && !eft.IsTipFromPOS && response.AmountBreakdown.TipAmount > 0)
                    validationWarnings.Add(
                        "TransactionResponse.AmountBreakdown.TipAmount is more than 0, EFT.IsTipOnTerminal = false and EFT.IsTipFromPOS = false");
            }

            if (response.AuthorizationStatus == AuthorizationStatus.NotSet)
                validationWarnings.Add("TransactionResponse.AuthorizationStatus is not set");

            if (response.VerificationMethod == EFTVerificationMethod.NotSet)
                validationWarnings.Add("TransactionResponse.VerificationMethod is not set");

            // Only a specific expected type is compared, and the warning shows both the expected
            // and the actual value.
            if (transType != TransactionType.None)
            {
                if (response.TransactionType != transType)
                    validationWarnings.Add(
                        $"TransactionResponse.TransactionType is not {transType}. Value is: {response.TransactionType}");
            }

            // Token presence must agree with IsTokenInResponse both ways: a warning is added if it
            // is missing when expected or present when not expected.
            if (eft.IsTokenInResponse)
            {
                if (string.IsNullOrEmpty(response.Token))
                    validationWarnings.Add("TransactionResponse.Token not set, EFT.IsTokenInResponse = true");
            }
            else
            {
                if (!string.IsNullOrEmpty(response.Token))
                    validationWarnings.Add("TransactionResponse.Token has a value, EFT.IsTokenInResponse = false");
            }

            // When receipts are expected, merchant and customer receipts are checked separately,
            // so a response lacking both gets two warnings. Null, null Lines and zero lines all
            // count as missing.
            if (eft.IsReceiptInResponse)
            {
                if (response.MerchantReceipt == null || response.MerchantReceipt.Lines == null ||
                    response.MerchantReceipt.Lines.Count <= 0)
                    validationWarnings.Add(
                        "TransactionResponse.MerchantReceipt not set, EFT.IsReceiptInResponse = true");
            }

            if (eft.IsReceiptInResponse)
            {
                if (response.CustomerReceipt == null || response.CustomerReceipt.Lines == null ||
                    response.CustomerReceipt.Lines.Count <= 0)
                    validationWarnings.Add(
                        "TransactionResponse.CustomerReceipt not set, EFT.IsReceiptInResponse = true");
            }

            // When receipts are not expected, only a receipt with lines is reported. The
            // null-conditional chain turns a null receipt or null Lines into a false comparison,
            // so an empty receipt object passes.
            if (!eft.IsReceiptInResponse)
            {
                if (response.MerchantReceipt?.Lines?.Count > 0)
                    validationWarnings.Add(
                        "TransactionResponse.MerchantReceipt has lines, EFT.IsReceiptInResponse = false");
            }

            if (!eft.IsReceiptInResponse)
            {
                if (response.CustomerReceipt?.Lines?.Count > 0)
                    validationWarnings.Add(
                        "TransactionResponse.CustomerReceipt has lines, EFT.IsReceiptInResponse = false");
            }

            return LogAndFormatWarnings(validationWarnings, logService);
        }

        /// <summary>
        /// Checks both directions between ResultCode and VerificationInfo: the result code's
        /// expected entry must exist, and every entry must fit the result code and carry the
        /// expected DataType.
        /// </summary>
        private static string ValidateVerificationResponse(TransactionResponse response, IEFT eft, Logger logService)
        {
            var warnings = new List<string>();
            var missingVerifyInfo = response.VerificationInfo == null || response.VerificationInfo.Count == 0;

            // WaitingForInput takes precedence for the message, so an empty list gets exactly one
            // warning whichever way the response was routed here.
            if (missingVerifyInfo && response.AuthorizationStatus == AuthorizationStatus.WaitingForInput)
                warnings.Add(
                    $"TransactionResponse.AuthorizationStatus is {nameof(AuthorizationStatus.WaitingForInput)} but TransactionResponse.VerificationInfo is empty");
            else if (missingVerifyInfo)
                warnings.Add(
                    $"TransactionResponse.ResultCode is {response.ResultCode} but TransactionResponse.VerificationInfo is empty");

            if (!missingVerifyInfo)
            {
                // Verification entries on a final Approved or Declined result contradict each
                // other.
                if (response.ResultCode == ResultCode.Approved || response.ResultCode == ResultCode.Declined)
                    warnings.Add(
                        $"TransactionResponse.VerificationInfo has value but ResultCode is: {response.ResultCode}");

                // VerifyEmployeeNeeded has no case here, so for that code only the per-entry
                // checks below apply.
                switch (response.ResultCode)
                {
                    case ResultCode.CashbackConfirmationNeeded:
                        if (response.VerificationInfo.FirstOrDefault(x =>
                            x.VerificationType == VerificationType.CashbackConfirmation) == null)
                            warnings.Add(
                                $"TransactionResponse.ResultCode is {nameof(ResultCode.CashbackConfirmationNeeded)} but it's not in TransactionResponse.VerificationInfo");
                        break;
                    case ResultCode.SignatureVerificationNeeded:
                        if (response.VerificationInfo.FirstOrDefault(x =>
                            x.VerificationType == VerificationType.SignatureVerification) == null)
                            warnings.Add(
                                $"TransactionResponse.ResultCode is {nameof(ResultCode.SignatureVerificationNeeded)} but it's not in TransactionResponse.VerificationInfo");

                        // A signature check needs the merchant receipt to be present when receipts
                        // come in the response.
                        if (eft.IsReceiptInResponse)
                        {
                            if (response.MerchantReceipt == null || response.MerchantReceipt.Lines == null ||
                                response.MerchantReceipt.Lines.Count <= 0)
                                warnings.Add(
                                    $"TransactionResponse.ResultCode is {nameof(ResultCode.SignatureVerificationNeeded)} and EFT.{nameof(IEFT.IsReceiptInResponse)} = true, but MerchantReceipt is empty");
                        }

                        break;
                    case ResultCode.VerifyCardData:
                        if (response.VerificationInfo.FirstOrDefault(x =>
                            x.VerificationType == VerificationType.VerifyCardData) == null)
                            warnings.Add(
                                $"TransactionResponse.ResultCode is {nameof(ResultCode.VerifyCardData)} but it's not in TransactionResponse.VerificationInfo");
                        break;
                    case ResultCode.VoiceAuthenticationNeeded:
                        if (response.VerificationInfo.FirstOrDefault(x =>
                            x.VerificationType == VerificationType.VoiceAuthentication) == null)
                            warnings.Add(
                                $"TransactionResponse.ResultCode is {nameof(ResultCode.VoiceAuthenticationNeeded)} but it's not in TransactionResponse.VerificationInfo");
                        break;
                }

                // Each entry is checked on its own, so duplicate entries repeat their warnings.
                // TotalAmount only needs a Decimal DataType, and other verification types are not
                // checked.
                foreach (var verify in response.VerificationInfo)
                    switch (verify.VerificationType)
                    {
                        case VerificationType.CashbackConfirmation:
                            if (response.ResultCode != ResultCode.CashbackConfirmationNeeded)
                                warnings.Add(
                                    $"TransactionResponse.VerificationInfo contains CashbackConfirmation but ResultCode is: {response.ResultCode}");
                            break;
                        case VerificationType.SignatureVerification:
                            if (response.ResultCode != ResultCode.SignatureVerificationNeeded)
                                warnings.Add(
                                    $"TransactionResponse.VerificationInfo contains Signature verification but ResultCode is: {response.ResultCode}");
                            // Signature entries must carry Bool data, while card-data and voice
                            // entries must carry String data.
                            if (verify.DataType != DataType.Bool)
                                warnings.Add(
                                    $"TransactionResponse.VerificationInfo SignatureVerification DataType is not bool. DataType is: {verify.DataType}");
                            break;
                        case VerificationType.VerifyCardData:
                            if (response.ResultCode != ResultCode.VerifyCardData)
                                warnings.Add(
                                    $"TransactionResponse.VerificationInfo contains VerifyCardData but ResultCode is: {response.ResultCode}");
                            if (verify.DataType != DataType.String)
                                warnings.Add(
                                    $"TransactionResponse.VerificationInfo VerifyCardData DataType is not string. DataType is: {verify.DataType}");
                            break;
                        case VerificationType.VoiceAuthentication:

                            if (response.ResultCode != ResultCode.VoiceAuthenticationNeeded)
                                warnings.Add(
                                    $"TransactionResponse.VerificationInfo contains VoiceAuthentication but ResultCode is: {response.ResultCode}");
                            if (verify.DataType != DataType.String)
                                warnings.Add(
                                    $"TransactionResponse.VerificationInfo VoiceAuthentication DataType is not string. DataType is: {verify.DataType}");

                            break;
                        case VerificationType.TotalAmount:
                            if (verify.DataType != DataType.Decimal)
                                warnings.Add(
                                    $"TransactionResponse.VerificationInfo TotalAmount DataType is not Decimal. DataType is: {verify.DataType}");
                            break;
                    }
            }

            return LogAndFormatWarnings(warnings, logService);
        }

        /// <summary>
        /// Inserts the header into the caller's list, then joins with "\n* " so each warning
        /// becomes a bullet. Two warnings give the header reporting 2 Warnings, followed by "\n*
        /// first\n* second".
        /// </summary>
        private static string LogAndFormatWarnings(List<string> validationWarnings, Logger logService)
        {
            validationWarnings.Insert(0, GetValidationHeader(validationWarnings.Count));
            var formattedWarnings = string.Join("\n* ", validationWarnings);
            if (logService != null)
                logService.Log(LoggingLevel.Warning, formattedWarnings);

            return formattedWarnings;
        }
    }
}
