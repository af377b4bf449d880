/*
 * Checks ReceiptService: building receipts line by line with a text log, fitting left and right
 * text into a fixed width with wrapping, placing up to three columns, and deciding from a
 * TransactionResponse when a customer or merchant receipt must be printed.
 */
using System.Linq;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using Xunit;

namespace MelveDex.Core.Tests
{
    public class ReceiptTests
    {
        [Fact]
        public void CreateLine_MakesTheReceiptAndAppendsToTheLog()
        {
            Receipt receipt = null;
            var log = "";

            // The trailing true makes this line bold; the overload without it gives Normal.
            ReceiptService.CreateLine("A", ref receipt, ref log, true);
            ReceiptService.CreateLine("B", ref receipt, ref log);

            Assert.Equal(new[] { "A", "B" }, receipt.Lines.Select(l => l.Line));
            Assert.Equal(new[] { TextWeight.Bold, TextWeight.Normal }, receipt.Lines.Select(l => l.TextWeight));
            // Each created line is appended to the log followed by a newline.
            Assert.Equal("A\nB\n", log);
        }

        [Fact]
        public void AlignLineAndCreateLine_SplitsTheRightTextWhenTheLineIsTooLong()
        {
            var log = "";
            // "Total" plus "123456" needs 11 columns, but the width is 10: "Total", two spaces and
            // "123" fill the first line, and "456" goes right-aligned on the next line.
            var receipt = ReceiptService.AlignLineAndCreateLine("Total", "123456", 10, null, ref log);
            // Passing the receipt back in appends to it; "A", two spaces and "5" fit width 4
            // exactly.
            receipt = ReceiptService.AlignLineAndCreateLine("A", "5", 4, receipt, ref log);

            Assert.Equal(new[] { "Total  123", "       456", "A  5" }, receipt.Lines.Select(l => l.Line));
        }

        [Fact]
        public void AlignLine_ThreeColumns_PlacesEachPresentColumn()
        {
            // Three present columns at width 9 put C in the middle with three spaces on each side.
            Assert.Equal("L   C   R", ReceiptService.AlignLine("L", "C", "R", 9));
            // Only a left column gives it unpadded, with no trailing spaces.
            Assert.Equal("L", ReceiptService.AlignLine("L", "", "", 9));
            // A lone right column is padded on the left to the full width.
            Assert.Equal("  R", ReceiptService.AlignLine("", "", "R", 3));
            // A lone centre column at width 10 gets (10 - 3) / 2 = 3 leading spaces and no
            // trailing ones.
            Assert.Equal("   abc", ReceiptService.AlignLine("", "abc", "", 10));
            // Left and right alone are pushed to the two edges, here with two spaces between.
            Assert.Equal("L  R", ReceiptService.AlignLine("L", "", "R", 4));
        }

        [Fact]
        public void MandatoryReceipts_FollowStatusVerificationAndResultCode()
        {
            // Local factory that sets only the three fields the checks read; every other field
            // keeps its default.
            TransactionResponse Response(AuthorizationStatus status, EFTVerificationMethod method, ResultCode code) =>
                new TransactionResponse { AuthorizationStatus = status, VerificationMethod = method, ResultCode = code };

            // Per these cases a customer receipt is required when declined, when signature
            // verification was used, or when a referral is required, but not for a plain approval.
            Assert.True(ReceiptService.CheckIfMandatoryToPrintCustomerReceipt(
                Response(AuthorizationStatus.Declined, EFTVerificationMethod.NotSet, ResultCode.Declined)));
            Assert.True(ReceiptService.CheckIfMandatoryToPrintCustomerReceipt(
                Response(AuthorizationStatus.Approved, EFTVerificationMethod.SignatureVerification, ResultCode.Approved)));
            Assert.True(ReceiptService.CheckIfMandatoryToPrintCustomerReceipt(
                Response(AuthorizationStatus.Success, EFTVerificationMethod.NotSet, ResultCode.ReferralRequired)));
            Assert.False(ReceiptService.CheckIfMandatoryToPrintCustomerReceipt(
                Response(AuthorizationStatus.Approved, EFTVerificationMethod.NotSet, ResultCode.Approved)));

            // A merchant receipt is required for a pick-up result but not for an ordinary decline.
            Assert.True(ReceiptService.CheckIfMandatoryToPrintMerchantReceipt(
                Response(AuthorizationStatus.Declined, EFTVerificationMethod.NotSet, ResultCode.PickUp)));
            Assert.False(ReceiptService.CheckIfMandatoryToPrintMerchantReceipt(
                Response(AuthorizationStatus.Declined, EFTVerificationMethod.NotSet, ResultCode.Declined)));
        }
    }
}
