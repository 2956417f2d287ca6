/*
 * Holds an RfcSoapConnection and, as an IRefresher, disconnects it on Refresh when it is non-null
 * and still connected; otherwise Refresh does nothing.
 */
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal sealed class SapClientWrapper: IRefresher
    {
        public RfcSoapConnection Client = null;

        public SapClientWrapper(RfcSoapConnection connection)
        {
            Client = connection;
        }

        public void Refresh()
        {
            if (Client != null && Client.IsConnected())
            {
                Client.Disconnect();
            }
        }
    }
}
