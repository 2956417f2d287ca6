/*
 * Do-nothing handler: Validate leaves accepted untouched and IsActive reports false, so
 * CertificateValidation runs its own check first.
 */
namespace Archiving
{
    internal class NullCertificateValidator : AuthenticationHandler
    {
        private NullCertificateValidator()
        {
        }

        public void Validate(ILogger logger, byte[] certificate, object context, bool[] accepted)
        {
        }

        public bool IsActive()
        {
            bool active = false;
            return active;
        }

        /// <summary>
        /// Shared instance; the private constructor allows no other.
        /// </summary>
        public static NullCertificateValidator Instance = new NullCertificateValidator();
    }
}
