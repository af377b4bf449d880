/*
 * Unit tests for the Core services: parsing of verification values and amounts with their error
 * codes, random digits, version-prefixed logging, currency lookup, the prefixed key-value store,
 * and the language list. The amount tests fix exact limits, and the store test cleans up its keys
 * in finally because values persist between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveDex.Domain;
using MelveDex.Domain.EFT;
using Xunit;

namespace MelveDex.Core.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Keeps only level and message, dropping the timestamp, so the logged text can be compared
        /// exactly.
        /// </summary>
        private class RecordingLogService : ILogService
        {
            public readonly List<string> Messages = new List<string>();

            public void Log(DateTime dateTime, LoggingLevel loggingLevel, string message)
            {
                Messages.Add($"{loggingLevel}: {message}");
            }
        }

        [Fact]
        public void VerificationService_ParsesValuesAndRejectsABadOne()
        {
            Assert.True(VerificationService.ParseBoolean("True"));
            Assert.Equal(42, VerificationService.ParseInt("42"));
            // ParseDecimal is given a decimal value here, not a string.
            Assert.Equal(2.5m, VerificationService.ParseDecimal(2.5m));

            // "1" is not accepted as a boolean; the error is ArgumentInvalid and names
            // VerificationMap as the bad parameter.
            var e = Assert.Throws<EFTArgumentException>(() => VerificationService.ParseBoolean("1"));
            Assert.Equal(EFTException.EFTErrorCode.ArgumentInvalid, e.ErrorCode);
            Assert.Equal(ParamName.VerificationMap, e.ParamName);
        }

        [Fact]
        public void GetRandomDigits_GivesTheNumberOfDigitsAskedFor()
        {
            var digits = Helpers.GetRandomDigits(4);

            // Each of the four characters must be a decimal digit.
            Assert.Equal(4, digits.Length);
            Assert.True(digits.All(char.IsDigit));
        }

        [Fact]
        public void Logger_PrefixesTheVersionFromTheResource()
        {
            var logService = new RecordingLogService();
            var logger = new Logger();
            logger.SetLogService(logService);

            logger.Log(LoggingLevel.Debug, "hello");

            // Logger puts the version text, here v1.0.0, and " - " before each message.
            Assert.Equal(new[] { "Debug: v1.0.0 - hello" }, logService.Messages);
        }

        [Fact]
        public void AmountParsing_GivesTheValueOrZero()
        {
            // Parsing does not throw: empty, null and non-numeric input each give 0.
            Assert.Equal(12.50m, AmountService.ParseAmount("12.50"));
            Assert.Equal(7m, AmountService.ParseStringToDecimal("7"));
            Assert.Equal(0m, AmountService.ParseAmount(""));
            Assert.Equal(0m, AmountService.ParseAmount("abc"));
            Assert.Equal(0m, AmountService.ParseStringToDecimal(null));
            Assert.Equal(0m, AmountService.ParseStringToDecimal("abc"));
        }

        [Fact]
        public void AmountChecks_ThrowWithTheirErrorCodeAndPassAValidAmount()
        {
            // Every check below must throw EFTArgumentException with the expected code and carry
            // through the ParamName it was given.
            void AssertThrows(EFTException.EFTErrorCode code, Action check)
            {
                var e = Assert.Throws<EFTArgumentException>(check);
                Assert.Equal(code, e.ErrorCode);
                Assert.Equal(ParamName.TipAmount, e.ParamName);
            }

            const ParamName tip = ParamName.TipAmount;
            // ValidateIsMissing rejects zero and negatives alike, so 0.01 is the smallest amount
            // that passes.
            AssertThrows(EFTException.EFTErrorCode.IllegalRequest, () => AmountService.ValidateIsMissing(tip, 0m));
            AssertThrows(EFTException.EFTErrorCode.IllegalRequest, () => AmountService.ValidateIsMissing(tip, -1m));
            // The upper bound falls between 42949671.99, accepted further down, and 42949672,
            // rejected here.
            AssertThrows(EFTException.EFTErrorCode.IllegalRequest,
                () => AmountService.ValidateAmountExceedingUIntValue(tip, 42949672m));
            AssertThrows(EFTException.EFTErrorCode.IllegalRequest,
                () => AmountService.ValidateAmountNotNegative(tip, -0.01m));
            // Any positive amount counts as an unsupported feature; only zero passes this check.
            AssertThrows(EFTException.EFTErrorCode.FeatureNotSupported,
                () => AmountService.ValidateAmountNotIncluded(tip, 0.01m));

            AmountService.ValidateIsMissing(tip, 0.01m);
            AmountService.ValidateAmountExceedingUIntValue(tip, 42949671.99m);
            AmountService.ValidateAmountNotNegative(tip, 0m);
            AmountService.ValidateAmountNotIncluded(tip, 0m);
        }

        [Fact]
        public void CurrencyCodeService_FindsIsoCodesOnly()
        {
            // Instance is shared, so every test uses the same service object.
            var currencies = CurrencyCodeService.Instance;

            // Lookup ignores case, and a numeric string such as "999" is not recognised as a code.
            Assert.Equal(CurrencyCode.NOK, currencies.GetCurrencyCode("nok"));
            Assert.Equal(CurrencyCode.UNDEFINED, currencies.GetCurrencyCode("XYZ"));
            Assert.Equal(CurrencyCode.UNDEFINED, currencies.GetCurrencyCode("999"));
            Assert.True(currencies.IsCurrencyTheSame("eur", "EUR"));
            // Two equal strings that are not a known code do not count as the same currency.
            Assert.False(currencies.IsCurrencyTheSame("XYZ", "XYZ"));
        }

        [Fact]
        public void KeyValueStoreService_StoresEachTypeUnderItsPrefix()
        {
            // A fresh GUID prefix keeps this run's keys apart from values stored by earlier runs,
            // since the store keeps its values between processes.
            var prefix = Guid.NewGuid().ToString("N");
            var store = new KeyValueStoreService(prefix + "a.");
            var other = new KeyValueStoreService(prefix + "b.");
            var keys = new List<string> { "s", "i", "d", "b", "c" };
            try
            {
                store.AddOrUpdateString("s", "text");
                store.AddOrUpdateInt("i", 42);
                store.AddOrUpdateDecimal("d", 12.5m);
                store.AddOrUpdateBool("b", true);
                store.AddOrUpdateConnectionType("c", ConnectionType.TCP);
                // Key "s" under a different prefix is a separate entry and must not overwrite
                // store's "s".
                other.AddOrUpdateString("s", "other");

                Assert.Equal("text", store.GetString("s"));
                Assert.Equal(42, store.GetInt("i"));
                Assert.Equal(12.5m, store.GetDecimal("d"));
                Assert.True(store.GetBool("b"));
                Assert.Equal(ConnectionType.TCP, store.GetConnectionType("c"));
                Assert.Equal("other", other.GetString("s"));

                // Only the listed keys go; "i" and the other store's "s" stay.
                store.ClearValues(new List<string> { "s", "c" });

                Assert.Equal("gone", store.GetString("s", "gone"));
                // A removed ConnectionType reads back as the default, HTTP.
                Assert.Equal(ConnectionType.HTTP, store.GetConnectionType("c"));
                Assert.Equal(42, store.GetInt("i"));
                Assert.Equal("other", other.GetString("s"));
            }
            finally
            {
                // Clearing every key in finally keeps a failed run from leaving values behind.
                store.ClearValues(keys);
                other.ClearValues(keys);
            }
        }

        [Fact]
        public void GetLangList_GivesAllSixteenLanguagesWithTheirCodes()
        {
            // Sixteen languages in this fixed order, with Norwegian under "nb"; case is ignored in
            // the comparison.
            var languages = LanguageService.GetLangList().Select(l => l.Name + ":" + l.Code);

            Assert.Equal(
                "Arabic:ar Danish:da English:en German:de Spanish:es Finnish:fi French:fr Hindi:hi Icelandic:is " +
                "Norwegian:nb Dutch:nl Polish:pl Portuguese:pt Russian:ru Swedish:sv Chinese:zh",
                string.Join(" ", languages), ignoreCase: true);
        }
    }
}
