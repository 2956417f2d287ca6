/*
 * Always-refusing handler: Validate forces accepted[0] to false and logs a configuration message
 * at level 1, and IsActive reports true, so CertificateValidation only logs the incoming outcome
 * instead of checking.
 */
namespace Archiving
{
    internal class RejectingCertificateValidator : AuthenticationHandler
    {
        private RejectingCertificateValidator()
        {
        }

        public void Validate(ILogger logger, byte[] certificate, object context, bool[] accepted)
        {
            accepted[0] = false;
            logger.dd(1, LogEntry.SslCertificate, "Cannot validate SSL connection due to configuration error. See the log for details.", new object[0]);
        }

        public bool IsActive()
        {
            bool active = true;
            return active;
        }

        public static RejectingCertificateValidator Instance = new RejectingCertificateValidator();
    }
}
