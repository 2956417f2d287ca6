/*
 * Forwards Kerberos log output to a SoapClientBase session, adding the prefix "[Kerberos] " and
 * the category "Kerberos". After DetachLogger, every call is silently dropped.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class KerberosLogAdapter : LogSinkBase
    {
        private SoapClientBase session = null;

        public KerberosLogAdapter(object owner, object context, SoapClientBase session) : base(owner, context)
        {
            this.session = session;
        }

        public override void LogMessage(int level, string message, string category)
        {
            bool detached = this.session == null;
            if (!detached)
            {
                this.session.Log(level, "[Kerberos] " + message, "Kerberos");
            }
        }

        public override void LogFrame(int direction, string description)
        {
            bool detached = this.session == null;
            if (!detached)
            {
                // Frame records always go out at level 3, with the direction number written as
                // given.
                this.session.Log(3, "[Kerberos] Direction: " + direction + ", Description: " + description, "Kerberos");
            }
        }

        public void DetachLogger()
        {
            this.session = null;
        }
    }
}
