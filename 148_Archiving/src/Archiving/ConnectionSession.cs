/*
 * Keeps per-connection state: the connection string, a transfer limit, an open flag and a
 * StoreHandleProxy that receives configuration strings and host, scheme, proxy and owner values.
 * Callers configure it through SetHost, SetScheme and SetProxy, attach an owner with SetOwner and
 * call ResetTransfer between transfers, which also looks for a Persistent-Auth entry that
 * NeedsNegotiation later reports. CloseSettings passes null to dz and false to Wg, ignoring
 * WrappedException.
 */
namespace Archiving
{
    using System;

    internal class ConnectionSession
    {
        private string connectionString;
        private long transferLimit;
        private int option;
        private bool isOpen;
        private StoreHandleProxy settings;
        private bool persistentAuth = false;

        /// <summary>
        /// Only a non-empty connection string makes the constructor send the KeepAlive and
        /// PreserveConnection strings; isOpen starts false and changes only through MarkOpen, which
        /// sets it true.
        /// </summary>
        public ConnectionSession(string connectionString, int option)
        {
            this.connectionString = connectionString;
            this.settings = new StoreHandleProxy((ConnectionOwner)null);
            this.option = option;
            if (this.connectionString != null && this.connectionString.Length > 0)
            {
                this.settings.gB("KeepAlive=True");
                this.settings.gB("PreserveConnection=true");
            }
            this.isOpen = false;
        }

        public bool IsOpen()
        {
            bool open = this.isOpen;
            return open;
        }

        public string GetConnectionString()
        {
            string value = this.connectionString;
            return value;
        }

        public long GetTransferLimit()
        {
            long limit = this.transferLimit;
            return limit;
        }

        public bool HasSettings()
        {
            bool result = this.settings.J() && this.settings.bi();
            return result;
        }

        /// <summary>
        /// True only when HasSettings holds and a reset has seen Persistent-Auth set to true; once
        /// set, persistentAuth is never cleared.
        /// </summary>
        public bool NeedsNegotiation()
        {
            bool result = this.HasSettings() && this.persistentAuth;
            return result;
        }

        public string GetUserName()
        {
            string value = this.settings.Vq();
            return value;
        }

        public string GetPassword()
        {
            string value = this.settings.VW();
            return value;
        }

        public string GetDomain()
        {
            string value = this.settings.bE();
            return value;
        }

        /// <summary>
        /// The URL is parsed with System.Uri first, so a relative or malformed URL throws
        /// UriFormatException before settings.gh receives it; the parsed host and scheme are passed
        /// on separately.
        /// </summary>
        public void SetHost(string url)
        {
            this.ApplyUri(url);
            this.settings.gh(url);
        }

        public void SetScheme(string scheme)
        {
            this.settings.gS(scheme);
        }

        public void SetProxy(string proxy)
        {
            this.settings.im(proxy);
        }

        public StoreHandleProxy SetOwner(ConnectionOwner owner)
        {
            this.settings.dz(owner);
            StoreHandleProxy result = this.settings;
            return result;
        }

        /// <summary>
        /// A negative limit keeps the previous one, so ResetTransfer(-1) only resets while
        /// ResetTransfer(500) sets 500; ResetTransferDefault passes 0. The Persistent-Auth scan
        /// runs before settings.A and yK, and the last entry with that name decides.
        /// </summary>
        public void ResetTransfer(long limit)
        {
            if (limit >= 0)
            {
                this.transferLimit = limit;
            }
            this.settings.dz(null);
            this.settings.gB("ResetTransferredData");
            bool persistent = false;
            int index = 0;
            while (index < this.settings.bJ())
            {
                string name = this.settings.Wv(index);
                if (name.Equals("Persistent-Auth"))
                {
                    string value = this.settings.Wz(index);
                    persistent = StringHelper.w(value, "true");
                }
                index++;
            }
            this.settings.A();
            this.settings.yK();
            if (persistent)
            {
                // When found, PostDataAfterNegotiate=false is sent and the flag latches on.
                this.settings.gB("PostDataAfterNegotiate=false");
                this.persistentAuth = true;
            }
        }

        internal void ResetTransferDefault()
        {
            this.ResetTransfer(0L);
        }

        internal void MarkOpen()
        {
            this.isOpen = true;
        }

        internal void CloseSettings()
        {
            try
            {
                this.settings.dz(null);
                this.settings.Wg(false);
            }
            catch (WrappedException)
            {
            }
        }

        private void ApplyUri(string url)
        {
            System.Uri uri = new System.Uri(url);
            this.settings.gl(uri.Host);
            this.settings.gT(uri.Scheme);
        }
    }
}
