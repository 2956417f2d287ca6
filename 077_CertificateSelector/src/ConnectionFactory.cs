namespace CertificateSelector
{
    internal sealed class ConnectionFactory
    {
        public static PowerShellConnection CreateConnection(nYo context)
        {
            string protocol = context.Ku("protocol");
            int timeout = 15;
            string timeoutText = context.Ku("timeout");
            bool ok = timeoutText == null || !(timeoutText.Length > 0);
            if (!(ok != false))
            {
                try
                {
                    timeout = int.Parse(timeoutText);
                }
                catch (System.Exception)
                {
                    throw new ntR("You must provide an integer value for the timeout.");
                }
            }
            PowerShellConnection connection = null;
            ok = protocol != null && protocol.Length > 0 && !protocol.ToLower().Equals("none");
            if (!(ok != false))
            {
                connection = new RunspaceConnection();
                connection.SetTimeout(timeout);
                nkM.r((RunspaceConnection)connection, context);
            }
            else
            {
                ok = !protocol.ToLower().Equals("ssh");
                if (!(ok != false))
                {
                    connection = new SshConnection();
                    connection.SetTimeout(timeout);
                    nkM.P((SshConnection)connection, context);
                }
                else
                {
                    throw new ntR("The protocol is not supported.");
                }
            }
            nkM.U(connection);
            PowerShellConnection result = connection;
            return result;
        }
    }
}
