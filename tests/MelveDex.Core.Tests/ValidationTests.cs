/*
 * Checks TransactionResponseValidationService.ValidateTransactionResponse on purchase responses:
 * each test starts from a fully populated response, breaks chosen fields, and asserts the exact
 * warning count and every expected warning line in the returned report. The EFT flags decide which
 * fields count as expected, so the same response yields different warnings under FullEft and under
 * an all-false TestEft.
 */
using System.Collections.Generic;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using Xunit;

namespace MelveDex.Core.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// Declares that a token and receipts come back in the response, matching what Complete()
        /// fills in; the shared static instance is only read, never changed by a test.
        /// </summary>
        private static readonly TestEft FullEft = new TestEft { IsTokenInResponse = true, IsReceiptInResponse = true };

        /// <summary>
        /// One line is enough for the validator to treat the receipt as having lines.
        /// </summary>
        private static Receipt OneLine() =>
            new Receipt { Lines = new List<ReceiptLine> { new ReceiptLine { Line = "x" } } };

        /// <summary>
        /// Builds new objects on every call, so a test can mutate its copy without affecting
        /// another test; with FullEft this response gives zero warnings.
        /// </summary>
        private static TransactionResponse Complete() => new TransactionResponse
        {
            Ids = new TransactionIds { TransactionId = "1", EFTTransactionId = "2" },
            AmountBreakdown = new AmountBreakdown { CurrencyCode = CurrencyCode.NOK, TotalAmount = 10m },
            AuthorizationStatus = AuthorizationStatus.Approved,
            VerificationMethod = EFTVerificationMethod.OnlinePinCode,
            ResultCode = ResultCode.Approved,
            TransactionType = TransactionType.Purchase,
            Token = "token",
            MerchantReceipt = OneLine(),
            CustomerReceipt = OneLine()
        };

        /// <summary>
        /// The expected type is always Purchase, which is why a Refund response produces a warning.
        /// </summary>
        private static string Validate(TransactionResponse response, IEFT eft) =>
            TransactionResponseValidationService.ValidateTransactionResponse(response, TransactionType.Purchase, eft,
                new Logger());

        /// <summary>
        /// The header count must match exactly, so an extra or missing warning fails the test; each
        /// warning must also appear as a bullet after a newline. With no warnings given it asserts
        /// "0 Warnings".
        /// </summary>
        private static void AssertWarnings(string result, params string[] warnings)
        {
            Assert.Contains($"ResponseValidation results: {warnings.Length} Warnings", result);
            foreach (var warning in warnings)
                Assert.Contains("\n* " + warning, result);
        }

        [Fact]
        public void CompleteResponse_GivesNoWarnings()
        {
            AssertWarnings(Validate(Complete(), FullEft));
        }

        [Fact]
        public void NullResponse_GivesOneWarning()
        {
            AssertWarnings(Validate(null, FullEft), "TransactionResponse is null");
        }

        [Fact]
        public void MissingIdsAndAmounts_AreEachReported()
        {
            var response = Complete();
            // Three independent faults give three warnings, showing that a null Ids or
            // AmountBreakdown does not stop the remaining checks.
            response.Ids = null;
            response.AmountBreakdown = null;
            response.TransactionType = TransactionType.Refund;

            AssertWarnings(Validate(response, FullEft), "TransactionResponse.Ids is null",
                "TransactionResponse.AmountBreakdown is null", "TransactionResponse.TransactionType is not Purchase");
        }

        [Fact]
        public void FieldsThatDisagreeWithTheEftFlags_AreEachReported()
        {
            var response = Complete();
            response.AmountBreakdown.CashbackAmount = 1m;
            response.AmountBreakdown.TipAmount = 1m;

            // An all-false TestEft forbids cashback, tips, a token and receipts, so each such
            // field that is filled in is reported: five warnings.
            AssertWarnings(Validate(response, new TestEft()),
                "TransactionResponse.AmountBreakdown.CashbackAmount is more than 0",
                "TransactionResponse.AmountBreakdown.TipAmount is more than 0",
                "TransactionResponse.Token has a value, EFT.IsTokenInResponse = false",
                "TransactionResponse.MerchantReceipt has lines", "TransactionResponse.CustomerReceipt has lines");

            // Reverse case: FullEft expects a token and receipts, so a null token, a null receipt
            // and a receipt built without lines are each reported as not set.
            response = Complete();
            response.Token = null;
            response.MerchantReceipt = null;
            response.CustomerReceipt = new Receipt();

            AssertWarnings(Validate(response, FullEft),
                "TransactionResponse.Token not set, EFT.IsTokenInResponse = true",
                "TransactionResponse.MerchantReceipt not set", "TransactionResponse.CustomerReceipt not set");
        }

        [Fact]
        public void ReplyThatNeedsVerification_IsCheckedByTheVerificationRules()
        {
            var response = Complete();
            response.ResultCode = ResultCode.SignatureVerificationNeeded;
            AssertWarnings(Validate(response, FullEft),
                "TransactionResponse.ResultCode is SignatureVerificationNeeded but TransactionResponse.VerificationInfo is empty");

            // Here the entries exist but disagree: VerifyCardData is not listed, a signature entry
            // appears without the signature result code, and its DataType is String rather than
            // bool, giving three warnings.
            response.ResultCode = ResultCode.VerifyCardData;
            response.VerificationInfo = new List<VerificationEntry>
            {
                new VerificationEntry { VerificationType = VerificationType.SignatureVerification, DataType = DataType.String }
            };
            AssertWarnings(Validate(response, FullEft),
                "TransactionResponse.ResultCode is VerifyCardData but it's not in TransactionResponse.VerificationInfo",
                "TransactionResponse.VerificationInfo contains Signature verification but ResultCode is: VerifyCardData",
                "TransactionResponse.VerificationInfo SignatureVerification DataType is not bool");
        }
    }
}
