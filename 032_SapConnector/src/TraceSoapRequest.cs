/*
 * Sends a SOAP request's raw traffic, text and certificate callbacks to a QueryBase connection;
 * the null owner given to the base leaves the TraceWriter forwarding unset.
 */
using System.Runtime.CompilerServices;

namespace SapConnector
{
    internal sealed class TraceSoapRequest : ManagedSoapRequest
    {
        private QueryBase connection;

        public TraceSoapRequest(QueryBase connection, object context) : base(null, context)
        {
            this.connection = connection;
            this.IsEventSinkAware = true;
        }

        public override void OnBlockReceived(int direction, long position, byte[] data)
        {
            // connection must be an RfcConnection2 at runtime or this cast throws
            // InvalidCastException. With raw logging on, direction 0 is tagged Send and any other
            // direction Receive, followed by a tab and the block's text.
            bool logRaw = ((RfcConnection2)this.connection).IsRawLogEnabled();
            if (logRaw)
            {
                string text = "";
                logRaw = (direction == 0);
                if (logRaw)
                {
                    text = "Send\t";
                }
                else
                {
                    text = "Receive\t";
                }
                text += CertificateEncoder.vG(data);
                this.connection.z(text);
            }
        }

        public override void ReadText(string text)
        {
            this.connection.EE(text);
        }

        public override void ReadFlags(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            this.connection.V(certificate, subject, issuer, status, accept);
        }
    }
}
