/*
 * Models a terminal's reply as plain settable data: ids, an amount breakdown with currency,
 * authorization status, verification method, result code, transaction type, an optional token,
 * both receipts and a list of verification entries. The enums give the closed sets of values, and
 * their first members are what a new response holds before anything is set.
 */
using System.Collections.Generic;

namespace MelveDex.Domain.EFT
{
    /// <summary>
    /// A terminal's reply to a transaction request.
    /// </summary>
    public class TransactionResponse
    {
        /// <summary>
        /// Reference-typed members, such as Ids, the receipts and VerificationInfo, stay null until
        /// assigned.
        /// </summary>
        public TransactionIds Ids { get; set; }
        public AmountBreakdown AmountBreakdown { get; set; }
        public AuthorizationStatus AuthorizationStatus { get; set; }
        public EFTVerificationMethod VerificationMethod { get; set; }
        public ResultCode ResultCode { get; set; }
        public TransactionType TransactionType { get; set; }
        public string Token { get; set; }
        public Receipt MerchantReceipt { get; set; }
        public Receipt CustomerReceipt { get; set; }
        public List<VerificationEntry> VerificationInfo { get; set; }
    }

    public class TransactionIds
    {
        public string TransactionId { get; set; }
        public string EFTTransactionId { get; set; }
    }

    public class AmountBreakdown
    {
        public CurrencyCode CurrencyCode { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal CashbackAmount { get; set; }
        /// <summary>
        /// Cashback and tip are separate decimals; nothing here checks them against TotalAmount.
        /// </summary>
        public decimal TipAmount { get; set; }
    }

    public class VerificationEntry
    {
        /// <summary>
        /// An entry pairs a VerificationType with a DataType and holds no value of its own.
        /// </summary>
        public VerificationType VerificationType { get; set; }
        public DataType DataType { get; set; }
    }

    public enum AuthorizationStatus
    {
        /// <summary>
        /// NotSet is the first member, so a new response reads as NotSet until a status is
        /// assigned.
        /// </summary>
        NotSet,
        Approved,
        Success,
        Declined,
        WaitingForInput
    }

    public enum EFTVerificationMethod
    {
        NotSet,
        SignatureVerification,
        OnlinePinCode,
        OfflinePinCode
    }

    public enum ResultCode
    {
        /// <summary>
        /// Approved is the first member, so a response whose ResultCode was never set reads as
        /// Approved.
        /// </summary>
        Approved,
        Declined,
        ReferralRequired,
        PickUp,
        CashbackConfirmationNeeded,
        SignatureVerificationNeeded,
        VoiceAuthenticationNeeded,
        VerifyCardData,
        VerifyEmployeeNeeded
    }

    public enum TransactionType
    {
        /// <summary>
        /// None is the default for a response that has not been given a type.
        /// </summary>
        None,
        Purchase,
        Refund
    }

    public enum VerificationType
    {
        CashbackConfirmation,
        SignatureVerification,
        VerifyCardData,
        VoiceAuthentication,
        TotalAmount
    }

    public enum DataType
    {
        Bool,
        String,
        Decimal
    }
}
