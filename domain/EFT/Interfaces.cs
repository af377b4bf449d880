/*
 * Declares the capabilities a payment terminal object can advertise. IEFT and IPayFeatureFlag
 * expose yes/no feature flags, while every other interface here has no members and marks a feature
 * only by being implemented. IUpdatePreAuth and ICancelPreAuth extend IPreAuth, so a type
 * implementing either one also counts as IPreAuth, which the interface-listing test expects to see
 * reported.
 */
namespace MelveDex.Domain.EFT
{
    public interface IEFT
    {
        /// <summary>
        /// These five flag names also appear in IPayFeatureFlag, so a class implementing both
        /// interfaces can meet both with one public property for each.
        /// </summary>
        bool IsCashbackOnTerminal { get; }
        bool IsTipOnTerminal { get; }
        bool IsTipFromPOS { get; }
        bool IsTokenInResponse { get; }
        bool IsReceiptInResponse { get; }
    }

    /// <summary>
    /// Twenty read-only flags; nothing here sets them, so their values come entirely from the
    /// implementing class.
    /// </summary>
    public interface IPayFeatureFlag
    {
        bool IsCashbackFromPOS { get; }
        bool IsCashbackOnTerminal { get; }
        bool IsManualEntryFromPOS { get; }
        bool IsMOTOFromPOS { get; }
        bool IsProductLevelBlocking { get; }
        bool IsReceiptInResponse { get; }
        bool IsReferencedRefund { get; }
        bool IsStandaloneRefund { get; }
        bool IsSurchargeFromPOS { get; }
        bool IsTaxFromPOS { get; }
        bool IsTipFromPOS { get; }
        bool IsTipOnTerminal { get; }
        bool IsTokenEFT { get; }
        bool IsTokenInResponse { get; }
        bool IsVoidAny { get; }
        bool IsVoucher { get; }
        bool IsVoidHandledAsRefund { get; }
        bool IsForceFlagPossible { get; }
        bool IsInstallmentFromPOS { get; }
        bool IsInstallmentFromPED { get; }
    }

    public interface IPED
    {
    }

    public interface IPIS
    {
    }

    public interface ISession
    {
    }

    public interface ICancel
    {
    }

    public interface IGetTransaction
    {
    }

    public interface IOfflineEFT
    {
    }

    public interface IAdditionalData
    {
    }

    public interface ICardData
    {
    }

    public interface ISignature
    {
    }

    public interface ICardVerification
    {
    }

    public interface ISignatureVerification
    {
    }

    public interface IVoiceAuthentication
    {
    }

    public interface IAmountConfirmation
    {
    }

    public interface IVerification
    {
    }

    public interface IPreAuth
    {
    }

    /// <summary>
    /// Deriving from the empty IPreAuth means a pre-auth update is also reported as pre-auth
    /// support.
    /// </summary>
    public interface IUpdatePreAuth : IPreAuth
    {
    }

    public interface ICancelPreAuth : IPreAuth
    {
    }

    public interface IGiftCard
    {
    }

    public interface IQR
    {
    }

    public interface IInstallments
    {
    }

    public interface IReport
    {
    }
}
