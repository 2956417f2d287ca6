/*
 * Runs a TDS server on top of XSX. It holds the databases, user credentials, server details and
 * global variables that connections consult, and forwards server events to an optional ppl
 * listener. Setup goes through AddDatabase and AddUser, then Start builds the global variables and
 * starts the base class once. RV stops it and clears the started flag so Start can run again. Each
 * accepted socket is wrapped in a pXZ and given a session id from a counter shared by every
 * instance.
 */
namespace rno150J {
    using System;
    using System.Net.Sockets;
    using System.Threading;

    internal sealed class TdsServer : XSX
    {
        /// <summary>
        /// Set only when the owner passed to the constructor is a ppl. Otherwise it stays null, and
        /// every forwarding method then does nothing.
        /// </summary>
        private ppl listener;
        private bool started;
        private ppA globalVariables;
        /// <summary>
        /// Starts at -1, is read and written through CC under "Verbosity", and is passed to each
        /// new pXZ.
        /// </summary>
        private int verbosity;
        private XFW<DatabaseEntry> databases = new XFW<DatabaseEntry>();
        private ServerInfo serverInfo = new ServerInfo();
        private XFW<UserCredential> users = new XFW<UserCredential>();

        public TdsServer(object owner, object state) : base(owner, state)
        {
            if (owner is ppl)
            {
                this.listener = (ppl) owner;
            }
            this.verbosity = -1;
            this.started = false;
            this.N(2);
        }

        public void Start()
        {
            // A second Start while started does nothing. The globals are rebuilt before
            // base.c(true) runs.
            if (!this.started)
            {
                this.InitializeGlobals();
                try
                {
                    base.c(true);
                    this.started = true;
                }
                catch (XTv exception)
                {
                    // The new XTv carries only the message produced by XTv.c.
                    throw new XTv(XTv.c(exception));
                }
            }
        }

        public void AddDatabase(string name, string value)
        {
            // A null or empty name is rejected with XTv, and so is a name that FindDatabase
            // matches through XFY.i.
            if ((name == null) || (name == ""))
            {
                throw new XTv(pWK.O);
            }
            if (this.FindDatabase(name) != null)
            {
                throw new XTv(pWK.p(name));
            }
            DatabaseEntry item = new DatabaseEntry();
            item.Name = name;
            item.Value = value;
            this.databases.Add(item);
        }

        /// <summary>
        /// Both values must be non-empty; no check is made for a user name that already exists.
        /// </summary>
        public void AddUser(string userName, string password)
        {
            if ((userName == null) || (userName == ""))
            {
                throw new XTv(pWK.J);
            }
            if ((password == null) || (password == ""))
            {
                throw new XTv(pWK.F);
            }
            UserCredential item = new UserCredential();
            item.UserName = userName;
            item.Password = password;
            this.users.Add(item);
        }

        /// <summary>
        /// When A_0.G() is true, the value from A_0 is stored and an empty string is returned;
        /// otherwise the current value is returned as text. When A_0.i matches neither
        /// "ProgramName" nor "Verbosity", the call goes to base.CC.
        /// </summary>
        protected internal override string CC(XTN A_0)
        {
            if (A_0.i("ProgramName"))
            {
                if (!A_0.G())
                {
                    // A null ProgramName is reported as an empty string.
                    return ((this.serverInfo.ProgramName != null) ? this.serverInfo.ProgramName : "");
                }
                this.serverInfo.ProgramName = A_0.m();
                return "";
            }
            if (!A_0.i("Verbosity"))
            {
                return base.CC(A_0);
            }
            if (!A_0.G())
            {
                return this.verbosity.ToString();
            }
            this.verbosity = A_0.A();
            return "";
        }

        protected internal override void aZ(string A_0, int A_1, string A_2)
        {
            if (this.listener != null)
            {
                this.listener.tt(A_0, A_1, A_2);
            }
        }

        protected internal override void aO(string A_0, int A_1, bool[] A_2)
        {
            // Set to true before the listener is called, so with no listener the answer stays
            // true; a listener can change it.
            A_2[0] = true;
            if (this.listener != null)
            {
                this.listener.tB(A_0, A_1, A_2);
            }
        }

        protected internal override void tI(string A_0, int A_1, string A_2)
        {
            if (this.listener != null)
            {
                this.listener.tn(A_0, A_1, A_2);
            }
        }

        protected internal override void ta(string A_0, int A_1, string A_2)
        {
            if (this.listener != null)
            {
                this.listener.te(A_0, A_1, A_2);
            }
        }

        protected internal void OnDataIn(string connectionId, byte[] data)
        {
            if (this.listener != null)
            {
                this.listener.eU(connectionId, data);
            }
        }

        protected internal void OnDataOut(string connectionId, byte[] data)
        {
            if (this.listener != null)
            {
                this.listener.eg(connectionId, data);
            }
        }

        public override void L(object A_0, byte[] A_1, string A_2, string A_3, string A_4, bool[] A_5)
        {
            if (this.listener != null)
            {
                this.listener.C(A_0 as string, A_1, A_2, A_3, A_4, A_5);
            }
        }

        protected internal override XMR eF(Socket A_0, string A_1)
        {
            // The pXZ is registered in this.C under A_1 only when pxz.j(verbosity) returns true,
            // but it is returned either way.
            pXZ pxz = new pXZ(this, A_0, A_1);
            if (pxz.j(this.verbosity))
            {
                this.C.v(A_1, pxz);
            }
            object y = this.Y;
            // NextSpid is called under the lock on Y. If assigning the id fails with pWR, the
            // error is reported with code 1 and the connection is still returned.
            Monitor.Enter(y);
            try
            {
                try
                {
                    pxz.N(this.NextSpid());
                }
                catch (pWR exception)
                {
                    this.ReportError(1, A_1, 0, XTv.c(exception), null, null);
                }
            }
            finally
            {
                Monitor.Exit(y);
            }
            return pxz;
        }

        public override void RV()
        {
            try
            {
                base.RV();
            }
            finally
            {
                object y = this.Y;
                Monitor.Enter(y);
                try
                {
                    this.started = false;
                }
                finally
                {
                    Monitor.Exit(y);
                }
            }
        }

        public void ReportError(int code, string connectionId, int number, string message, string[] details, byte[] data)
        {
            if (this.listener != null)
            {
                try
                {
                    // Any exception from the listener is discarded here.
                    this.listener.V(code, connectionId, number, message, details, data);
                }
                catch (Exception)
                {
                }
            }
        }

        private DatabaseEntry FindDatabase(string name)
        {
            foreach (DatabaseEntry entry in this.databases)
            {
                if (XFY.i(name, entry.Name))
                {
                    return entry;
                }
            }
            return null;
        }

        internal ppA GetGlobalVariables()
        {
            return this.globalVariables;
        }

        internal DatabaseEntry[] GetDatabases()
        {
            // Copying from a clone makes the returned array a snapshot that later AddDatabase
            // calls do not change.
            XFW<DatabaseEntry> snapshot = (XFW<DatabaseEntry>) this.databases.Clone();
            DatabaseEntry[] entries = new DatabaseEntry[snapshot.b()];
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = snapshot.G(i);
            }
            return entries;
        }

        /// <summary>
        /// Passes only when a stored pair matches both name and password exactly, with
        /// case-sensitive string.Equals. Otherwise it throws pWR code 14, including when no users
        /// were added.
        /// </summary>
        internal void Authenticate(string userName, string password)
        {
            foreach (UserCredential user in this.users)
            {
                if (user.UserName.Equals(userName) && user.Password.Equals(password))
                {
                    return;
                }
            }
            throw new pWR(14, pWK.Qs(userName));
        }

        internal ServerInfo GetServerInfo()
        {
            return this.serverInfo;
        }

        private void InitializeGlobals()
        {
            // A fresh ppA replaces any earlier one on each Start. Failures while registering
            // @@SPID or in ppH.o are reported with code 1 and do not stop startup.
            this.globalVariables = new ppA();
            try
            {
                this.globalVariables.E("@@SPID", TdsType.SmallInt);
            }
            catch (pWR exception)
            {
                this.ReportError(1, "", 0, XTv.c(exception), null, null);
            }
            try
            {
                ppH.o();
            }
            catch (Exception exception2)
            {
                this.ReportError(1, "", 0, XTv.c(exception2), null, null);
            }
        }

        private short NextSpid()
        {
            // Ids run from 1 to 0xfffe, and once the counter reaches 0xffff it restarts at 1. The
            // cast to short makes ids above 0x7fff negative, so 0x8000 comes back as -32768.
            if (nextSpid == 0xffff)
            {
                nextSpid = 1;
            }
            return (short) (0xffff & nextSpid++);
        }

        /// <summary>
        /// Static, so every TdsServer instance draws ids from the same sequence.
        /// </summary>
        private static int nextSpid = 1;
    }

    /// <summary>
    /// A name and password pair checked by Authenticate.
    /// </summary>
    internal sealed class UserCredential
    {
        public string UserName;
        public string Password;
    }

    internal class DatabaseEntry
    {
        public string Name;
        public string Value;
    }

    /// <summary>
    /// Server details returned by GetServerInfo; ProgramName can also be changed through CC.
    /// </summary>
    internal sealed class ServerInfo
    {
        public string VendorName = "EvdeFen";
        public short InterfaceType = 0;
        public int Version = 0x4006320A;
        public string ProgramName = "MelmeTro TDS Server";
    }
}
