/*
 * Shared helpers for a payment integration: random digit strings, logging tagged with a version,
 * amount parsing and validation, currency code lookup, probing a device object for the capability
 * interfaces and feature flags it exposes, key-value settings under a key prefix, a fixed language
 * list, and building receipt lines. Amount checks log an error and then throw
 * EFTArgumentException, so a caller that passes validation can use the value unchanged. Logger
 * writes nothing until SetLogService has been called on that same instance, because Log skips the
 * call when no service is set. The receipt helpers create the Receipt and its Lines list on
 * demand, so callers can start from null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using MelveDex.Domain.ExternalAccessoryManagement;
using MelveDex.Domain;
using MelveDex.Domain.EFT;

namespace MelveDex.Core
{
    public class Helpers
    {
        /// <summary>
        /// Returns the number as a decimal string, so it never has leading zeros and its length
        /// matches numberOfDigits when that count is between 1 and 9.
        /// </summary>
        public static string GetRandomDigits(uint numberOfDigits)
        {
            Random random = new Random();
            // min and max bound the digit count. The upper bound passed to Random.Next is
            // exclusive, so for 3 digits the result falls in 100..999. A count of 0 gives a min of
            // 0 after truncation. The int casts limit the count to 9 digits.
            int min = (int)Math.Pow(10, numberOfDigits - 1);
            int max = (int)Math.Pow(10, numberOfDigits);
            // Random.Next throws ArgumentOutOfRangeException when min is greater than max.
            return random.Next(min, max).ToString();
        }
    }

    /// <summary>
    /// Wraps an injected ILogService, adds a version prefix to every message and makes calls one at
    /// a time.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Each Logger instance has its own lock, so messages from two Logger instances are not
        /// ordered against each other.
        /// </summary>
        private readonly object locker = new object();

        private ILogService logService;
        private string version;
        public void SetLogService(ILogService logServiceImplementation)
        {
            logService = logServiceImplementation;
            // The version is read once, each time a service is set, and stays the same until the
            // next SetLogService call.
            SettingsService settingsService = new SettingsService("MelveDex.Domain.Version");
            version = settingsService.GetValueString(SettingType.VersionProperty);
        }

        public void Log(LoggingLevel logLevel, string message)
        {
            lock (locker)
            {
                // With version "1.2" and message "x" the entry is "v1.2 - x", stamped with local
                // time; while no service has been set the null-conditional call does nothing.
                logService?.Log(DateTime.Now, logLevel, String.Format("v{0} - {1}", version,  message));
            }

        }
    }

    /// <summary>
    /// Static amount parsing and validation; every failure is logged through this class's own
    /// Logger before the method returns or throws.
    /// </summary>
    public sealed class AmountService
    {
        /// <summary>
        /// en-US uses '.' as the decimal separator, so ParseAmount reads "12.50" the same way under
        /// any current culture.
        /// </summary>
        private static readonly CultureInfo cultureInfoUS = new CultureInfo("en-US");

        private static readonly Logger logger = new Logger();
        /// <summary>
        /// Parses with the current culture and returns 0 both for null or empty input and for bad
        /// formats, so a result of 0 can also mean the parse failed. NumberStyles.Float does not
        /// allow group separators, so "1,50" is rejected under en-US but read as 1.5 under a
        /// culture that uses a comma as its decimal mark.
        /// </summary>
        public static decimal ParseStringToDecimal(string amountString)
        {
            if (string.IsNullOrEmpty(amountString))
            {
                logger.Log(LoggingLevel.Error, "Error when parsing to decimal: Amount string null or empty");
                return 0.0M;
            }
            else
            {
                decimal returnVal;
                if (decimal.TryParse(amountString, NumberStyles.Float, CultureInfo.CurrentCulture, out returnVal))
                {
                    return returnVal;
                }
                else
                {
                    logger.Log(LoggingLevel.Error, string.Format("Error when parsing '{0}' to decimal: Amount string is incorrectly formatted", amountString));
                    return 0.0M;
                }
            }
        }

        /// <summary>
        /// Tries en-US with NumberStyles.Float first and falls back to decimal.Parse, which uses
        /// the current culture and NumberStyles.Number. Example: "12,5" fails the first step; under
        /// a German current culture the fallback reads it as 12.5. Any failure leaves the result at
        /// 0.
        /// </summary>
        public static decimal ParseAmount(string amountAsString)
        {
            decimal returnVal = 0;
            if (string.IsNullOrEmpty(amountAsString))
            {
                logger.Log(LoggingLevel.Error, "Error when parsing to decimal: Amount string null or empty");
            }
            else
            {
                decimal parseResult;
                if (decimal.TryParse(amountAsString, NumberStyles.Float, cultureInfoUS, out parseResult))
                {
                    returnVal = parseResult;
                }
                else
                {
                    // Diagnostic entry at LoggingLevel.None, holding the input and both cultures,
                    // written before the fallback is tried.
                    logger.Log(LoggingLevel.None, string.Format("Parsing: AmountString='{0}', culture='{1}', currentCulture='{2}'", amountAsString, cultureInfoUS, CultureInfo.CurrentCulture));
                    try
                    {
                        // decimal.Parse without styles allows group separators and leading or
                        // trailing signs, but not exponents.
                        returnVal = decimal.Parse(amountAsString);
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and swallowed, and the method returns 0.
                        logger.Log(LoggingLevel.Error, "Error when parsing to decimal: message=" + e.Message);
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Taken together, the two checks allow only strictly positive amounts; zero and negative
        /// values each get their own message, and both throw IllegalRequest.
        /// </summary>
        public static void ValidateIsMissing(ParamName paramName, decimal amount)
        {
            if (amount == decimal.Zero)
            {
                logger.Log(LoggingLevel.Error, string.Format("{0} cannot be zero", paramName));
                throw new EFTArgumentException(EFTException.EFTErrorCode.IllegalRequest, paramName, string.Format("{0} cannot be zero", paramName));
            }
            if (amount < decimal.Zero)
            {
                logger.Log(LoggingLevel.Error, string.Format("{0} cannot be lower than zero", paramName));
                throw new EFTArgumentException(EFTException.EFTErrorCode.IllegalRequest, paramName, string.Format("{0} cannot be lower than zero", paramName));
            }
        }

        /// <summary>
        /// uint.MaxValue / 100 is integer division and gives 42949672. An amount of 42949672.00 or
        /// more is rejected, so any accepted amount times 100, for example 42949671.99 × 100 =
        /// 4294967199, stays below uint.MaxValue.
        /// </summary>
        public static void ValidateAmountExceedingUIntValue(ParamName paramName, decimal amount)
        {
            if (amount >= uint.MaxValue / 100)
            {
                logger.Log(LoggingLevel.Error, "Amount can't be larger than " + (uint.MaxValue / 100).ToString());
                throw new EFTArgumentException(EFTException.EFTErrorCode.IllegalRequest, paramName, "Amount can't be larger than " + (uint.MaxValue / 100).ToString());
            }
        }

        /// <summary>
        /// Zero passes; only values below zero throw. The log entry includes the amount, but the
        /// exception message leaves it out.
        /// </summary>
        public static void ValidateAmountNotNegative(ParamName paramName, decimal amount)
        {
            if (amount < 0) 
            {
                logger.Log(LoggingLevel.Error, string.Format("{0} is the negative number {1}", paramName, amount));
                throw new EFTArgumentException(EFTException.EFTErrorCode.IllegalRequest, paramName, string.Format("{0} is a negative number ", paramName));
            }
        }

        /// <summary>
        /// Used for amount fields that must be absent: zero and negative values pass, and any
        /// positive value throws FeatureNotSupported instead of IllegalRequest.
        /// </summary>
        public static void ValidateAmountNotIncluded(ParamName paramName, decimal amount)
        {
            if (amount > 0) //Amount not supported in this plugin --> Throw exception 
            {
                logger.Log(LoggingLevel.Error, string.Format("{0} sent in, remove from request", paramName));
                throw new EFTArgumentException(EFTException.EFTErrorCode.FeatureNotSupported, paramName, string.Format("{0} is not supported in plugin ", paramName));
            }
        }
    }

    /// <summary>
    /// Process-wide singleton that maps currency code strings to the CurrencyCode enum.
    /// </summary>
    public sealed class CurrencyCodeService
    {
        /// <summary>
        /// volatile makes sure a thread that reads a non-null instance outside the lock sees a
        /// fully built object.
        /// </summary>
        private static volatile CurrencyCodeService instance;
        private static readonly object syncRoot = new object();

        private CurrencyCodeService()
        {
        }

        public static CurrencyCodeService Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // building one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new CurrencyCodeService();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// A null argument throws at ToUpperInvariant. Upper-casing lets "eur" match a member named
        /// EUR. Enum.TryParse also accepts numeric strings, and IsDefined turns numbers that name
        /// no member into UNDEFINED.
        /// </summary>
        public CurrencyCode GetCurrencyCode(string codeAsString)
        {
            var val = CurrencyCode.UNDEFINED;

            if (Enum.TryParse(codeAsString.ToUpperInvariant(), out val))
            {
                if (Enum.IsDefined(typeof(CurrencyCode), val))
                {
                    return val;
                }
            }
            return CurrencyCode.UNDEFINED;
        }

        /// <summary>
        /// An unknown code on either side gives false, so two unknown codes never count as the same
        /// currency.
        /// </summary>
        public bool IsCurrencyTheSame(string codeLH, string codeRH)
        {
            var currencyLH = GetCurrencyCode(codeLH);
            var currencyRH = GetCurrencyCode(codeRH);

            if (currencyLH == CurrencyCode.UNDEFINED || currencyRH == CurrencyCode.UNDEFINED)
            {
                return false;
            }
            return currencyLH == currencyRH;
        }
    }

    public class InterfaceService
    {
        /// <summary>
        /// Builds, on a thread-pool task, a list of capability tags for a device object. Tags come
        /// in a fixed order: device interfaces, printer and line-item sub-services, EFT interfaces,
        /// then EFT feature flags. The object must implement IEAManagement, and its EFT must
        /// implement IPayFeatureFlag; otherwise the casts below throw InvalidCastException, which
        /// is raised again where the task is awaited.
        /// </summary>
        public static async Task<List<InterfaceTypes>> GetTypesAsync(object eam)
        {
            List<InterfaceTypes> types = new List<InterfaceTypes>();

            await Task.Run(() =>
            {
                if (eam is IEAManagement)
                {
                    types.Add(InterfaceTypes.IEAManagement);
                }
                if (eam is IBarcodeReader)
                {
                    types.Add(InterfaceTypes.IBarcodeReader);
                }
                if (eam is IPrinter)
                {
                    types.Add(InterfaceTypes.IPrinter);
                    // Printer sub-capabilities are tested on the object returned by
                    // GetPrinterService, not on eam itself.
                    var printerService = ((IPrinter)eam).GetPrinterService();
                    if (printerService is IBitmapPrinting)
                    {
                        types.Add(InterfaceTypes.IBitmapPrinting);
                    }
                    if (printerService is ILineFeedPrinting)
                    {
                        types.Add(InterfaceTypes.ILineFeedPrinting);
                    }
                    if (printerService is IPrinterFontHandle)
                    {
                        types.Add(InterfaceTypes.IPrinterFontHandle);
                    }
                    if (printerService is IReceiptPrinting)
                    {
                        types.Add(InterfaceTypes.IReceiptPrinting);
                    }
                    if (printerService is ITextPrinting)
                    {
                        types.Add(InterfaceTypes.ITextPrinting);
                    }
                    // IReprintLast and IReprintReceipt are reported only when the printer service
                    // also implements IReprint.
                    if (printerService is IReprint)
                    {
                        types.Add(InterfaceTypes.IReprint);
                        if (printerService is IReprintLast)
                        {
                            types.Add(InterfaceTypes.IReprintLast);
                        }
                        if (printerService is IReprintReceipt)
                        {
                            types.Add(InterfaceTypes.IReprintReceipt);
                        }
                    }
                }
                if (eam is IExternalConfiguration)
                {
                    types.Add(InterfaceTypes.IExternalConfiguration);
                }
                if (eam is ILineItems)
                {
                    types.Add(InterfaceTypes.ILineItems);
                    // Line-item sub-capabilities are tested on the service returned by
                    // GetLineItemsService.
                    var lineItemsService = ((ILineItems)eam).GetLineItemsService();
                    if (lineItemsService is ILineItemsManagement)
                    {
                        types.Add(InterfaceTypes.ILineItemsManagement);
                    }
                    if (lineItemsService is ILineItemsDisplay)
                    {
                        types.Add(InterfaceTypes.ILineItemsDisplay);
                    }
                }
                if (eam is IPair)
                {
                    types.Add(InterfaceTypes.IPair);
                }
                if (eam is IPairOnPOS)
                {
                    types.Add(InterfaceTypes.IPairOnPOS);
                }
                if (eam is IPairOnTerminal)
                {
                    types.Add(InterfaceTypes.IPairOnTerminal);
                }
                if (eam is IMobile)
                {
                    types.Add(InterfaceTypes.IMobile);
                }
                if (eam is IProperties)
                {
                    types.Add(InterfaceTypes.IProperties);
                }
                if (eam is IReader)
                {
                    types.Add(InterfaceTypes.IReader);
                }
                if (eam is ICaptureCustomerData)
                {
                    types.Add(InterfaceTypes.ICaptureCustomerData);
                }
                // This cast is not guarded by the check above. If GetEFT returns null, every `is`
                // test below is false, and the first flag read on pff throws
                // NullReferenceException.
                IEFT eft = ((IEAManagement)eam).GetEFT();
                IPayFeatureFlag pff = (IPayFeatureFlag)eft;
                if (eft is IPED)
                {
                    types.Add(InterfaceTypes.IPED);
                }
                if (eft is IPIS)
                {
                    types.Add(InterfaceTypes.IPIS);
                }
                if (eft is ISession)
                {
                    types.Add(InterfaceTypes.ISession);
                }
                if (eft is ICancel)
                {
                    types.Add(InterfaceTypes.ICancel);
                }
                if (eft is IGetTransaction)
                {
                    types.Add(InterfaceTypes.IGetTransaction);
                }
                if (eft is IOfflineEFT)
                {
                    types.Add(InterfaceTypes.IOfflineEFT);
                }
                if (eft is IAdditionalData)
                {
                    types.Add(InterfaceTypes.IAdditionalData);
                }
                if (eft is ICardData)
                {
                    types.Add(InterfaceTypes.ICardData);
                }
                if (eft is ISignature)
                {
                    types.Add(InterfaceTypes.ISignature);
                }
                if (eft is ICardVerification)
                {
                    types.Add(InterfaceTypes.ICardVerification);
                }
                if (eft is ISignatureVerification)
                {
                    types.Add(InterfaceTypes.ISignatureVerification);
                }
                if (eft is IVoiceAuthentication)
                {
                    types.Add(InterfaceTypes.IVoiceAuthentication);
                }
                if (eft is IAmountConfirmation)
                {
                    types.Add(InterfaceTypes.IAmountConfirmation);
                }
                if (eft is IVerification)
                {
                    types.Add(InterfaceTypes.IVerification);
                }
                // IUpdatePreAuth and ICancelPreAuth are reported only when IPreAuth is implemented
                // as well.
                if (eft is IPreAuth)
                {
                    types.Add(InterfaceTypes.IPreAuth);
                    if (eft is IUpdatePreAuth)
                    {
                        types.Add(InterfaceTypes.IUpdatePreAuth);
                    }
                    if (eft is ICancelPreAuth)
                    {
                        types.Add(InterfaceTypes.ICancelPreAuth);
                    }
                }
                if (eft is IGiftCard)
                {
                    types.Add(InterfaceTypes.IGiftCard);
                }
                if (eft is IQR)
                {
                    types.Add(InterfaceTypes.IQR);
                }
                if (eft is IInstallments)
                {
                    types.Add(InterfaceTypes.IInstallments);
                }
                if (eft is IReport)
                {
                    types.Add(InterfaceTypes.IReport);
                }
                if (eft is MelveDex.Domain.ECOM.IECOM)
                {
                    types.Add(InterfaceTypes.IECOM);
                }
                // Feature flags are boolean properties rather than interfaces; each true flag adds
                // its tag after all the interface tags.
                if (pff.IsCashbackFromPOS)
                {
                    types.Add(InterfaceTypes.IsCashbackFromPOS);
                }
                if (pff.IsCashbackOnTerminal)
                {
                    types.Add(InterfaceTypes.IsCashbackOnTerminal);
                }
                if (pff.IsManualEntryFromPOS)
                {
                    types.Add(InterfaceTypes.IsManualEntryFromPOS);
                }
                if (pff.IsMOTOFromPOS)
                {
                    types.Add(InterfaceTypes.IsMOTOFromPOS);
                }
                if (pff.IsProductLevelBlocking)
                {
                    types.Add(InterfaceTypes.IsProductLevelBlocking);
                }
                if (pff.IsReceiptInResponse)
                {
                    types.Add(InterfaceTypes.IsReceiptInResponse);
                }
                if (pff.IsReferencedRefund)
                {
                    types.Add(InterfaceTypes.IsReferencedRefund);
                }
                if (pff.IsStandaloneRefund)
                {
                    types.Add(InterfaceTypes.IsStandaloneRefund);
                }
                if (pff.IsSurchargeFromPOS)
                {
                    types.Add(InterfaceTypes.IsSurchargeFromPOS);
                }
                if (pff.IsTaxFromPOS)
                {
                    types.Add(InterfaceTypes.IsTaxFromPOS);
                }
                if (pff.IsTipFromPOS)
                {
                    types.Add(InterfaceTypes.IsTipFromPOS);
                }
                if (pff.IsTipOnTerminal)
                {
                    types.Add(InterfaceTypes.IsTipOnTerminal);
                }
                if (pff.IsTokenEFT)
                {
                    types.Add(InterfaceTypes.IsTokenEFT);
                }
                if (pff.IsTokenInResponse)
                {
                    types.Add(InterfaceTypes.IsTokenInResponse);
                }
                if (pff.IsVoidAny)
                {
                    types.Add(InterfaceTypes.IsVoidAny);
                }
                if (pff.IsVoucher)
                {
                    types.Add(InterfaceTypes.IsVoucher);
                }
                if (pff.IsVoidHandledAsRefund)
                {
                    types.Add(InterfaceTypes.IsVoidHandledAsRefund);
                }
                if (pff.IsForceFlagPossible)
                {
                    types.Add(InterfaceTypes.IsForceFlagPossible);
                }
                if (pff.IsInstallmentFromPOS)
                {
                    types.Add(InterfaceTypes.IsInstallmentFromPOS);
                }
                if (pff.IsInstallmentFromPED)
                {
                    types.Add(InterfaceTypes.IsInstallmentFromPED);
                }
            });
            return types;
        }
    }

    /// <summary>
    /// Stores typed values in Plugin.Settings CrossSettings, with keyPrefix placed in front of
    /// every key so that instances with different prefixes use separate key spaces.
    /// </summary>
    public class KeyValueStoreService : IKeyValueStoreService
    {
        private readonly string keyPrefix;

        public KeyValueStoreService(string keyPrefix)
        {
            // The prefix is joined to each key with no separator: prefix "eft." and key "port" are
            // stored under "eft.port".
            this.keyPrefix = keyPrefix;
        }
        public bool AddOrUpdateString(string key, string val)
        {
            return Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(keyPrefix + key, val);
        }
        public string GetString(string key, string defaultValue = "")
        {
            // The default is returned when the prefixed key has no stored value.
            return Plugin.Settings.CrossSettings.Current.GetValueOrDefault(keyPrefix + key, defaultValue);
        }
        public bool AddOrUpdateInt(string key, int val)
        {
            return Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(keyPrefix + key, val);
        }
        public int GetInt(string key, int defaultValue = 0)
        {
            return Plugin.Settings.CrossSettings.Current.GetValueOrDefault(keyPrefix + key, defaultValue);
        }
        public bool AddOrUpdateDecimal(string key, decimal val)
        {
            return Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(keyPrefix + key, val);
        }
        public decimal GetDecimal(string key, decimal defaultValue = 0)
        {
            return Plugin.Settings.CrossSettings.Current.GetValueOrDefault(keyPrefix + key, defaultValue);
        }
        public bool AddOrUpdateBool(string key, bool val)
        {
            return Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(keyPrefix + key, val);
        }
        public bool GetBool(string key, bool defaultValue = false)
        {
            return Plugin.Settings.CrossSettings.Current.GetValueOrDefault(keyPrefix + key, defaultValue);
        }
        public bool AddOrUpdateConnectionType(string key, ConnectionType val)
        {
            // The enum is stored as its int value, so the stored data stays valid only while
            // ConnectionType keeps the same numbers.
            return Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(keyPrefix + key, (int)val);
        }
        public ConnectionType GetConnectionType(string key, ConnectionType defaultValue = ConnectionType.HTTP)
        {
            // A stored int that matches no member is still cast and returned without an error.
            return (ConnectionType)Plugin.Settings.CrossSettings.Current.GetValueOrDefault(keyPrefix + key, (int)defaultValue);
        }
        /// <summary>
        /// Removes only the listed keys under this instance's prefix; a null list throws when the
        /// loop starts.
        /// </summary>
        public void ClearValues(List<string> keys)
        {
            foreach (string key in keys)
            {
                Plugin.Settings.CrossSettings.Current.Remove(keyPrefix + key);
            }
        }
        public void ClearAllSettings()
        {
            // Unlike ClearValues, no prefix is applied here: Clear is called on the whole
            // CrossSettings store.
            Plugin.Settings.CrossSettings.Current.Clear();
        }
    }

    /// <summary>
    /// Fixed set of languages with display names and two-letter ISO 639-1 codes.
    /// </summary>
    public class LanguageService
    {
        /// <summary>
        /// These are public, writable static fields, so a reassignment or a change to Name or Code
        /// is seen by every later GetLangList call.
        /// </summary>
        public static Language Arabic = new Language("Arabic", "ar");
        public static Language Danish = new Language("Danish", "da");
        public static Language English = new Language("English", "en");
        public static Language German = new Language("German", "de");
        public static Language Spanish = new Language("Spanish", "es");
        public static Language Finnish = new Language("Finnish", "fi");
        public static Language French = new Language("French", "fr");
        public static Language Hindi = new Language("Hindi", "hi");
        public static Language Icelandic = new Language("Icelandic", "is");
        public static Language Norwegian = new Language("Norwegian", "nb");
        public static Language Dutch = new Language("Dutch", "nl");
        public static Language Polish = new Language("Polish", "pl");
        public static Language Portuguese = new Language("portuguese", "pt");
        public static Language Russian = new Language("Russian", "ru");
        public static Language Swedish = new Language("Swedish", "sv");
        public static Language Chinese = new Language("Chinese", "zh");

        /// <summary>
        /// Returns a new list on each call, so changing the list does not affect other callers, but
        /// the Language objects in it are shared.
        /// </summary>
        public static List<Language> GetLangList()
        {
            return new List<Language>() { Arabic, Danish, English, German, Spanish, Finnish, French, Hindi, Icelandic, Norwegian, Dutch, Polish, Portuguese, Russian, Swedish, Chinese};
        }
    }

    /// <summary>
    /// Plain holder for a display name and a language code.
    /// </summary>
    public class Language
    {
        public string Name;
        public string Code;
        public Language(string name, string code)
        {
            Name = name;
            Code = code;
        }
    }

    /// <summary>
    /// Builds Receipt objects one line at a time and, in most overloads, also adds each line to a
    /// plain-text log string.
    /// </summary>
    public sealed class ReceiptService
    {
        /// <summary>
        /// receipt is passed by ref so that a receipt created here for a null argument reaches the
        /// caller. Each line is also added to receiptLog followed by "\n"; TextWeight is set only
        /// when isBold is true, otherwise the default is kept.
        /// </summary>
        public static void CreateLine(string line, ref Receipt receipt, ref string receiptLog, bool isBold)
        {
            if (receipt == null)
            {
                receipt = new Receipt();
            }
            if (receipt.Lines == null)
            {
                receipt.Lines = new List<ReceiptLine>();
            }

            receiptLog += line + "\n";
            var receiptLine = new ReceiptLine { Line = line };
            if (isBold)
            {
                receiptLine.TextWeight = TextWeight.Bold;
            }
            receipt.Lines.Add(receiptLine);
        }

        /// <summary>
        /// Same as the bold overload with isBold false.
        /// </summary>
        public static void CreateLine(string line, ref Receipt receipt, ref string receiptLog)
        {
            if (receipt == null)
            {
                receipt = new Receipt();
            }
            if (receipt.Lines == null)
            {
                receipt.Lines = new List<ReceiptLine>();
            }

            receiptLog += line + "\n";
            receipt.Lines.Add(new ReceiptLine { Line = line });
        }

        /// <summary>
        /// Adds the line to the receipt only; no log text is written.
        /// </summary>
        public static void CreateLine(string line, ref Receipt receipt)
        {
            if (receipt == null)
            {
                receipt = new Receipt();
            }
            if (receipt.Lines == null)
            {
                receipt.Lines = new List<ReceiptLine>();
            }

            receipt.Lines.Add(new ReceiptLine { Line = line });
        }

        /// <summary>
        /// Same as the log-writing overload, but it sets the given text weight on the line.
        /// </summary>
        public static void CreateLine(string line, TextWeight textWeight, ref Receipt receipt, ref string receiptLog)
        {
            if (receipt == null)
            {
                receipt = new Receipt();
            }
            if (receipt.Lines == null)
            {
                receipt.Lines = new List<ReceiptLine>();
            }

            receiptLog += line + "\n";
            receipt.Lines.Add(new ReceiptLine { Line = line, TextWeight = textWeight });
        }

        /// <summary>
        /// receipt is taken by value, so a Receipt created for a null argument is reachable only
        /// through the return value. Example with width 20, left "Total" (5) and a 16-character
        /// right: 21 ≥ 20, so the right text splits at 8. The first line is "Total" with the first
        /// 8 characters right-aligned, and the second line holds the other 8, right-aligned. The
        /// left text is never split.
        /// </summary>
        public static Receipt AlignLineAndCreateLine(string left, string right, int receiptWidth, Receipt receipt, ref string receiptLog)
        {
            if (left.Length + right.Length >= receiptWidth)
            {
                // When the length is odd, the second half gets the extra character: a 7-character
                // right text splits into 3 and 4.
                int splitLen = right.Length / 2;
                var firstHalf = right.Substring(0, splitLen);
                var secondHalf = right.Substring(splitLen);
                CreateLine(AlignLine(left, firstHalf, receiptWidth), ref receipt, ref receiptLog);
                CreateLine(AlignLine(string.Empty, secondHalf, receiptWidth), ref receipt, ref receiptLog);
            }
            else
            {
                CreateLine(AlignLine(left, right, receiptWidth), ref receipt, ref receiptLog);
            }
            return receipt;
        }

        /// <summary>
        /// Same splitting as the overload above, with the text weight applied to both lines.
        /// </summary>
        public static Receipt AlignLineAndCreateLine(string left, string right, int receiptWidth, TextWeight textWeight, Receipt receipt, ref string receiptLog)
        {
            if (left.Length + right.Length >= receiptWidth)
            {
                int splitLen = right.Length / 2;
                var firstHalf = right.Substring(0, splitLen);
                var secondHalf = right.Substring(splitLen);
                CreateLine(AlignLine(left, firstHalf, receiptWidth), textWeight, ref receipt, ref receiptLog);
                CreateLine(AlignLine(string.Empty, secondHalf, receiptWidth), textWeight, ref receipt, ref receiptLog);
            }
            else
            {
                CreateLine(AlignLine(left, right, receiptWidth), textWeight, ref receipt, ref receiptLog);
            }
            return receipt;
        }

        /// <summary>
        /// Pads the right text on the left so the line is receiptWidth characters long. Example:
        /// "Amount" (6), "10.00" and width 20 give a pad target of 14, so nine spaces are added. If
        /// the two texts together are already longer, no padding is added and the line overflows. A
        /// left text longer than receiptWidth gives a negative width, and PadLeft throws.
        /// </summary>
        public static string AlignLine(string left, string right, int receiptWidth)
        {
            return left + right.PadLeft(receiptWidth - left.Length);
        }

        /// <summary>
        /// Chooses a layout from which parts are empty; a part that is null counts as empty.
        /// </summary>
        public static string AlignLine(string left, string center, string right, int receiptWidth)
        {
            string line = "";

            //No center and right - only left
            if (String.IsNullOrEmpty(center) && String.IsNullOrEmpty(right))
            {
                // Returned as is, with no padding to receiptWidth.
                line = left;
            }
            //No left and center - only right
            else if (String.IsNullOrEmpty(left) && String.IsNullOrEmpty(center))
            {
                line = right.PadLeft(receiptWidth);
            }
            //No left and right - only center
            else if (String.IsNullOrEmpty(left) && String.IsNullOrEmpty(right))
            {
                // Width 20 and "HELLO" (5): (20 − 5) / 2 + 5 = 12, so seven spaces come first.
                // Integer division moves odd leftover space to the right side.
                var centerSpaces = (receiptWidth - center.Length) / 2 + center.Length;
                line = center.PadLeft(centerSpaces);
            }
            //No center - only left and right
            else if (String.IsNullOrEmpty(center))
            {
                line = left + right.PadLeft(receiptWidth - left.Length);
            }
            else
            {
                line = left;
                // The center target width subtracts what the left text already uses. Example with
                // width 11, left "A", center "MID" and right "R": (11 − 3) / 2 + 3 − 1 = 6 gives
                // "A   MID", and the right text is then padded to 4, giving 11 characters in all.
                var centerSpaces = (receiptWidth - center.Length) / 2 + center.Length - line.Length;
                line += center.PadLeft(centerSpaces);
                line += right.PadLeft(receiptWidth - line.Length);
            }

            return line;
        }

        /// <summary>
        /// Checks run in order and the first match wins; every match gives true. A status other
        /// than Approved or Success comes first, then signature or PIN verification, then Declined,
        /// then a ReferralRequired result code.
        /// </summary>
        public static bool CheckIfMandatoryToPrintCustomerReceipt(TransactionResponse response)
        {
            bool printCustomerReceipt = false;

            if(!response.AuthorizationStatus.Equals(AuthorizationStatus.Approved) &&
                !response.AuthorizationStatus.Equals(AuthorizationStatus.Success))
            {
                printCustomerReceipt = true;
            }
            else if(response.VerificationMethod.Equals(EFTVerificationMethod.SignatureVerification) ||
                     response.VerificationMethod.Equals(EFTVerificationMethod.OnlinePinCode)||
                     response.VerificationMethod.Equals(EFTVerificationMethod.OfflinePinCode))
            {
                printCustomerReceipt = true;
            }
            else if(response.AuthorizationStatus.Equals(AuthorizationStatus.Declined))
            {
                printCustomerReceipt = true;
            }
            else if(response.ResultCode.Equals(ResultCode.ReferralRequired))
            {
                printCustomerReceipt = true;
            }

            return printCustomerReceipt;
        }

        /// <summary>
        /// A merchant receipt is required only when the result code is PickUp.
        /// </summary>
        public static bool CheckIfMandatoryToPrintMerchantReceipt(TransactionResponse response)
        {
            bool printMerchantReceipt = false;

            if (response.ResultCode.Equals(ResultCode.PickUp))
            {
                printMerchantReceipt = true;
            }

            return printMerchantReceipt;
        }
    }
}
