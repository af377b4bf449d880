/*
 * Defines the exception for external accessory and connection failures, carrying an EAErrorCode.
 * The second constructor keeps the underlying exception as InnerException. The tests expect
 * EAConnectionFailure when a connect is refused and FailedToGetEASession when a receive gets no
 * data.
 */
using System;

namespace MelveDex.Domain.ExternalAccessoryManagement
{
    public class EAException : Exception
    {
        public enum EAErrorCode
        {
            EAConnectionFailure,
            FailedToGetEASession,
            /// <summary>
            /// Member names stand as declared, spelling included.
            /// </summary>
            TimedOutWait4Respons
        }

        public EAErrorCode ErrorCode { get; }

        public EAException(EAErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public EAException(EAErrorCode errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
