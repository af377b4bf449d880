/*
 * Supplies an IEFT and IPayFeatureFlag implementation whose capability flags are plain
 * auto-properties, so each test can build any flag combination with an object initializer; every
 * flag defaults to false, so new TestEft() describes a terminal with no capabilities at all.
 */
using MelveDex.Domain.EFT;

namespace MelveDex.Core.Tests
{
    /// <summary>
    /// An EFT object as a plug-in would hand it in: the flags are set by each test.
    /// </summary>
    public class TestEft : IEFT, IPayFeatureFlag
    {
        public bool IsCashbackFromPOS { get; set; }
        public bool IsCashbackOnTerminal { get; set; }
        public bool IsManualEntryFromPOS { get; set; }
        public bool IsMOTOFromPOS { get; set; }
        public bool IsProductLevelBlocking { get; set; }
        public bool IsReceiptInResponse { get; set; }
        public bool IsReferencedRefund { get; set; }
        public bool IsStandaloneRefund { get; set; }
        public bool IsSurchargeFromPOS { get; set; }
        public bool IsTaxFromPOS { get; set; }
        public bool IsTipFromPOS { get; set; }
        public bool IsTipOnTerminal { get; set; }
        public bool IsTokenEFT { get; set; }
        /// <summary>
        /// Together with IsReceiptInResponse, this is the flag ValidationTests switches on to make
        /// a token and both receipts expected in a response.
        /// </summary>
        public bool IsTokenInResponse { get; set; }
        public bool IsVoidAny { get; set; }
        public bool IsVoucher { get; set; }
        public bool IsVoidHandledAsRefund { get; set; }
        public bool IsForceFlagPossible { get; set; }
        public bool IsInstallmentFromPOS { get; set; }
        public bool IsInstallmentFromPED { get; set; }
    }
}
