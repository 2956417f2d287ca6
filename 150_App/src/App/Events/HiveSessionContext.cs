using System.Windows.Forms;
using System.Net.Sockets;
using System.Security;
using System.Web;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
namespace App.Events
{
    /// <summary>
    /// A class wapper to the actual thrift client and protocol and transport objects.
    /// </summary>
    internal class HiveSessionContext : HiveConnectionBase
    {

        /// <summary>
        /// The protocol's transport.
        /// </summary>
        public Transport Transport;

        #region oqb Members

        /// <summary>
        /// Session hanle created at open session request.
        /// </summary>
        public TSessionHandle Session;

        /// <summary>
        /// The version of the hive server the connection is for.
        /// </summary>
        public oJZ.Et Results;

        /// <summary>
        /// The maximum number of rows.
        /// </summary>
        public int MaxRows;

        /// <summary>
        /// The current database.
        /// </summary>
        public string Database;

        /// <summary>
        /// The batch size.
        /// </summary>
        public int BatchSize;

        /// <summary>
        /// Address of Host Info.
        /// </summary>
        public string Host;

        /// <summary>
        /// The user name.
        /// </summary>
        public string Username;

        /// <summary>
        /// Port number of Host Info.
        /// </summary>
        public int Port;

        /// <summary>
        /// The thrift connection object.
        /// </summary>
        public IHiveClient Client;


        #endregion


        public bool IsConnected()
        {
            bool result;
            if ((this.Transport != null && this.Transport is SaslTransport))
            {
                result = this.Transport.IsOpen();
            }
            else
            {
                result = (this.Transport != null);
            }
            return result;
        }


        private object syncRoot = new object();

        public HiveSessionContext(string host, string username, int port)
        {
            this.Host = host;
            this.Username = username;
            this.Port = port;
        }

        #region oqb Members

        public oJZ.Et GetResults()
        {
            oJZ.Et result = this.Results;
            return result;
        }

        public bool IsReady()
        {
            bool result;
            if (this.Results == null || this.Session == null || this.Transport == null || !this.Transport.IsOpen())
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }


        public object GetSyncRoot()
        {
            object result = this.syncRoot;
            return result;
        }


        /// <summary>
        /// Set the thrift connecton created to the connection object.
        /// </summary>
        public void SetClient(IConnectionNotifier st)
        {
            if (st is IHiveClient)
            {
                if (st is ClientProvider)
                {
                    this.Client = ((ClientProvider)st).H();
                    return;
                }
                this.Client = (IHiveClient)st;
                return;
            }
            throw new HiveException("HiveDataConnection", "The connection object created can not be cast to the valid connection object.");
        }

        #endregion
    }
}
