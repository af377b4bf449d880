/*
 * Defines the EFT error types: EFTException carries an EFTErrorCode next to its message, and
 * EFTArgumentException also records which ParamName was at fault, which the amount and
 * verification checks in the tests rely on.
 */
using System;

namespace MelveDex.Domain.EFT
{
    public class EFTException : Exception
    {
        public enum EFTErrorCode
        {
            ArgumentInvalid,
            IllegalRequest,
            FeatureNotSupported
        }

        public EFTErrorCode ErrorCode { get; }

        public EFTException(EFTErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    public class EFTArgumentException : EFTException
    {
        /// <summary>
        /// Set once by the constructor and read-only afterwards, like ErrorCode.
        /// </summary>
        public ParamName ParamName { get; }

        public EFTArgumentException(EFTErrorCode errorCode, ParamName paramName, string message)
            : base(errorCode, message)
        {
            ParamName = paramName;
        }
    }

    public enum ParamName
    {
        VerificationMap,
        TotalAmount,
        CashbackAmount,
        TipAmount
    }
}
