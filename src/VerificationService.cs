/*
 * Turns a verification value of any type into bool, int or decimal by parsing its ToString() text.
 * When the text does not parse, it throws EFTArgumentException tagged VerificationMap.
 */
using MelveDex.Domain.EFT;

namespace MelveDex.Core
{
    public sealed class VerificationService
    {
        public static bool ParseBoolean(object value)
        {
            // Because the text is parsed, a boxed true and the string "True" both work; a null
            // value fails at ToString before any parse.
            if (bool.TryParse(value.ToString(), out var result)) return result;

            throw new EFTArgumentException(EFTException.EFTErrorCode.ArgumentInvalid, ParamName.VerificationMap,
                "Could not parse signature verification to boolean.");
        }

        public static int ParseInt(object value)
        {
            if (int.TryParse(value.ToString(), out var result)) return result;

            throw new EFTArgumentException(EFTException.EFTErrorCode.ArgumentInvalid, ParamName.VerificationMap,
                "Could not parse verification to int.");
        }

        public static decimal ParseDecimal(object value)
        {
            if (decimal.TryParse(value.ToString(), out var result)) return result;

            throw new EFTArgumentException(EFTException.EFTErrorCode.ArgumentInvalid, ParamName.VerificationMap,
                "Could not parse verification to decimal.");
        }
    }
}
