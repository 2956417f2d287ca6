/*
 * Marker types attached as context to nested errors; ExceptionFactory tests their runtime types to
 * classify exceptions. Only CodeDetail carries data: an error code, a subcode and options, which
 * start unset.
 */
namespace Archiving
{
    internal abstract class ErrorDetail
    {
        public sealed class CodeDetail : ErrorDetail
        {
            /// <summary>
            /// -1 marks an unset code; GetDetailCode and GetDetailSubcode return these fields
            /// directly.
            /// </summary>
            public int ErrorCode = -1;
            public int Subcode = -1;
            public MatchRule Options = null;
        }

        public class BaseDetail : ErrorDetail
        {
        }

        public sealed class ServerDetail : ErrorDetail.BaseDetail
        {
        }

        public sealed class NetworkDetail : ErrorDetail.BaseDetail
        {
        }

        public sealed class EncryptionDetail : ErrorDetail
        {
        }

        public sealed class CertificateDetail : ErrorDetail
        {
        }

        public sealed class ArgumentDetail : ErrorDetail
        {
        }
    }
}
