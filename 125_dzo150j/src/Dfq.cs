/*
 * Base driver that owns at most one protocol server and relays configuration, start, stop and
 * connection callbacks to it. N(protocol) must run first, because each forwarding method checks
 * the server fields and does nothing when both are null. Connection events (Cp, Cq, qx, qv) feed
 * the idle map. The timer started by F scans that map every five seconds and closes connections
 * that have been idle longer than the limit. Logging methods write to a file name derived from the
 * log path and mode, to the console, and to Dif.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Generic.Collections;

using dti665 = dsd750.DTd;
using Dpk = dsd750.DPk;
using Dmq = dsd750.DMq;
using Gxj = dsd750.GXj;
using GNf = dsd750.GNf;
using GjS = dsd750.GjS;
using Gmr = dsd750.Gmr;
using Gaf = dsd750.Gaf;
using Gki = dsd750.Gki;
using Gmj = dsd750.Gmj;
using Dfu = dsd750.Dfu;
using Gaw = dsd750.Gaw;
using Gjq = dsd750.Gjq;
using dto665 = dsd750.DTo;
using Gdk = dsd750.Gdk;
using Gjj = dsd750.Gjj;
using GbB = dsd750.GbB;
using Dkv = dsd750.DKv;
using Gjb = dsd750.Gjb;
using Gmg = dsd750.Gmg;
using Gfg = dsd750.Gfg;
using Dcj = dsd750.DCj;
using dsd750;


namespace dzo150j
{
	/// <summary>
	/// Summary description for Dfq.
	/// </summary>
    internal abstract class Dfq : Ghh, DDK
	{
		private static object padlock = new object();

        #region Initializers

		/// <summary>
		/// The constructor
		/// </summary>
		protected internal Dfq()
		{
		}

		#endregion
		#region Object members

        /// <summary>
        /// Maps a connection id to the moment it was last seen idle. The connection callbacks write
        /// it and the timer thread reads it, so every access locks on this map.
        /// </summary>
        private GaC<string, DateTime> idleSince = new GaC<string, DateTime>();
        /// <summary>
        /// Idle limit in minutes; with zero or less, F starts no timer.
        /// </summary>
        private int idleMinutes = -1;
        private Dpf certificate = null;
        private System.Threading.Timer idleTimer = null;
        private int verbosity = 1;
        private string logFile = null;
        /// <summary>
        /// Chooses the file name pattern in GetLogFileName; -1 and any value other than 0, 1 or 2
        /// use the default pattern.
        /// </summary>
        private int logMode = -1;
        /// <summary>
        /// Set by a subclass when its start check reports an error.
        /// </summary>
        protected internal bool dch = false;

		#endregion
		#region Object members

        /// <summary>
        /// N keeps at most one of these two fields non-null, and every forwarding method tests the
        /// first one before the second.
        /// </summary>
        private Ghq mysqlServer = null;
        private DGX tdsServer = null;

        /// <summary>
        /// Protocol 1 creates the first server type and drops the second, and protocol 2 does the
        /// reverse. An existing instance of the chosen kind is reused, and any other value changes
        /// nothing.
        /// </summary>
        public void N(int protocol)
        {
            if (protocol == 1) // MySQL
            {
                this.tdsServer = null;
                if (this.mysqlServer == null)
                    this.mysqlServer = new GNE(this, this);
            }
            else if (protocol == 2) // TDS
            {
                this.mysqlServer = null;
                if (this.tdsServer == null)
                    this.tdsServer = new DGX(this, this);
            }
        }

        /// <summary>
        /// The name argument is not used; only the active server is started.
        /// </summary>
        public virtual void s(string name)
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.y();
            }
            else if (this.tdsServer != null)
            {
                this.tdsServer.W();
            }
        }

        public virtual void ff()
        {
            this.s("the driver");
        }

        /// <summary>
        /// Stops the active server, then disposes the idle timer; the idle map is left as it is.
        /// </summary>
        public virtual void m()
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.N();
            }
            else if (this.tdsServer != null)
            {
                this.tdsServer.N();
            }

            if (this.idleTimer != null)
                this.idleTimer.Dispose();
        }

        /// <summary>
        /// Reads name/value entries from settings until the reader returns null and writes each
        /// through Em, under a title chosen from the active protocol. It then runs the writer's
        /// three finishing calls in that order.
        /// </summary>
        public void I(string settings)
        {
            qK reader = new qK(settings);
            Em writer = new Em((this.mysqlServer != null ? "MySQL" : "TDS") + " Remoting ODBC");
            while (true)
            {
                ql entry = reader.X();
                if (entry != null)
                    writer.m(entry.T, entry.U);
                else
                    break;
            }
            writer.Lm();
            writer.rG();
            writer.LE();
        }

        public void o(string name, string value)
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.k(name, value);
            }
            else if (this.tdsServer != null)
            {
                this.tdsServer.c(name, value);
            }
        }

        public void I(string name, string value)
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.t(name, value);
            }
            else if (this.tdsServer != null)
            {
                this.tdsServer.G(name, value);
            }
        }

        public void W(string name, string value)
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.B(name, value);
            }
            else if (this.tdsServer != null)
            {
            }
        }

        public void D(string name, string value)
        {
            // Null or empty names are ignored before any server is consulted.
            if (name != null && name.Length > 0)
            {
                if (this.mysqlServer != null)
                {
                    this.mysqlServer.X().l(name, value);
                }
                else if (this.tdsServer != null)
                {
                }
            }
        }

        /// <summary>
        /// Builds a Dpf from the four parts and gives it to the active server; DfN passes 1 as
        /// kind.
        /// </summary>
        public void A(int kind, string storeLocation, string subject, string thumbprint)
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.Mi(new Dpf(kind, storeLocation, subject, thumbprint));
            }
            else if (this.tdsServer != null)
            {
                this.tdsServer.Mi(new Dpf(kind, storeLocation, subject, thumbprint));
            }
        }

        /// <summary>
        /// Resetting replaces the old timer and clears the idle map, so recorded idle times do not
        /// carry over. For example, F(20) starts a new timer, while F(-1) only stops the current
        /// one.
        /// </summary>
        public void F(int minutes)
        {
            this.idleMinutes = minutes;

            if (this.idleTimer != null)
            {
                this.idleTimer.Dispose();
                this.idleTimer = null;
                this.idleSince.Clear();
            }

            if (this.idleMinutes > 0)
            {
                // Due time 0 and a 5000 ms period: the first scan runs at once, and a connection
                // is closed at most about five seconds after it passes the limit.
                this.idleTimer = new System.Threading.Timer(new TimerCallback(this.G), null, 0, 5 * 1000);
            }
        }

        public void U(int port)
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.Md(port);
            }
            else if (this.tdsServer != null)
            {
                this.tdsServer.Md(port);
            }
        }

        public void A(int maxConnections)
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.r(maxConnections);
            }
            else if (this.tdsServer != null)
            {
                this.tdsServer.r(maxConnections);
            }
        }

        /// <summary>
        /// All three values are stored for the logging methods; only the second server type also
        /// receives the verbosity, as a Verbosity setting.
        /// </summary>
        public void k(int Verbosity, string logFileName, int mode)
        {
            this.verbosity = Verbosity;
            this.logFile = logFileName;
            this.logMode = mode;

            if (this.tdsServer != null)
            {
                ((Gfm)this.tdsServer).A("Verbosity=" + Verbosity);
            }
        }

        /// <summary>
        /// Passes a setting string such as RequireSSL=false to the active server and returns its
        /// reply, or null when there is no server.
        /// </summary>
        public string W(string setting)
        {
            string result;
            if (this.mysqlServer != null)
            {
                result = ((Gfm)this.mysqlServer).A(setting);
            }
            else if (this.tdsServer != null)
            {
                result = ((Gfm)this.tdsServer).A(setting);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Looks the id up in the active server's connection registry and returns that connection's
        /// Po result; no server or an unknown id gives false.
        /// </summary>
        public bool E(object connectionId)
        {
            Ghm connection;
            if (this.mysqlServer != null)
            {
                connection = (Ghm)this.mysqlServer.U().A(connectionId);
            }
            else if (this.tdsServer != null)
            {
                connection = (Ghm)this.tdsServer.U().A(connectionId);
            }
            else
            {
                connection = null;
            }
            return connection != null && connection.Po();
        }

        public void Cp(string connectionId, int code, string detail)
        {
            // A new connection starts its idle clock unless E already reports it.
            this.TrackIdle(connectionId, false);
            this.l(connectionId, code, "[{0}] Connected ({1})", new string[] { connectionId, detail });
        }

        public void Cq(string connectionId, int code, string detail)
        {
            // Closing removes the id, so the timer never tries to close the connection again.
            this.TrackIdle(connectionId, true);
            this.l(connectionId, code, "[{0}] Disconnected ({1})", new string[] { connectionId, detail });
        }

        public void Ci(string connectionId, int code, string detail)
        {
            this.y(connectionId, code, "[{0}] Error ({1})", new string[] { connectionId, detail });
        }

        /// <summary>
        /// Locks on the driver, so concurrent H calls write one at a time; null args become an
        /// empty array.
        /// </summary>
        public void H(int level, string connectionId, int code, string message, string[] args, byte[] data)
        {
            lock (this)
            {
                string text = "[" + connectionId + "] " + message;
                if (data != null)
                    text += " " + FormatBytes(data);

                this.l(connectionId, 0, text, args == null ? new string[] { } : args);
            }
        }

        /// <summary>
        /// The caller's decision comes in accepted[0]. This method only ever turns false into true,
        /// when a configured certificate's thumbprint or alternate value matches the presented one
        /// through Gja.r. Without a configured certificate it leaves the result alone.
        /// </summary>
        public void d(string connectionId, byte[] data, string thumbprint, string alternate, string extra, bool[] accepted)
        {
            if (!accepted[0] && this.certificate != null)
            {
                string expectedThumbprint = this.certificate.PP();
                string expectedAlternate = this.certificate.Pq();
                if ((expectedThumbprint != null && Gja.r(expectedThumbprint, thumbprint)) || (expectedAlternate != null && Gja.r(expectedAlternate, alternate)))
                    accepted[0] = true;
            }
        }

        /// <summary>
        /// Traffic passes the id back through TrackIdle, which either drops the entry or overwrites
        /// its time with now, so each transfer restarts the idle clock.
        /// </summary>
        public void qx(string connectionId, byte[] data)
        {
            TrackIdle(connectionId, false);
        }

        public void qv(string connectionId, byte[] data)
        {
            TrackIdle(connectionId, false);
        }

        public void CK(string connectionId, string name, string value)
        {
        }

        /// <summary>
        /// Only logs the request; accept is left as the caller set it.
        /// </summary>
        public void CO(string host, int port, bool[] accept)
        {
            this.Z(GNm.A("Incoming connection request from: {0}:{1}.", new object[] { host, "" + port }));
        }

		#endregion

		/// <summary>
        /// Checks that the server license allows the active remoting protocol
		/// </summary>
		/// <param name="licenseType">The current license type</param>
		/// <param name="productName">The desired product name to display during an exception</param>
        protected internal void j(string licenseType, string productName)
        {
            // The first protocol accepts four license codes and the second only three of them.
            // With no server, no check is made and nothing is thrown.
            if (this.mysqlServer != null)
            {
                if (!"PRO".Equals(licenseType) && !"ENT".Equals(licenseType) && !"SRRF".Equals(licenseType) && !"1SRV".Equals(licenseType))
                {
                    throw GNm.U("checkLicense", GNm.A("The MySQL Remoting feature is only available with the Professional or Enterprise server license of the {0}.", new object[] { }), new object[] { productName });
                }
            }
            else if (this.tdsServer != null)
            {
                if (!"ENT".Equals(licenseType) && !"SRRF".Equals(licenseType) && !"1SRV".Equals(licenseType))
                {
                    throw GNm.U("checkLicense", GNm.A("The TDS Remoting feature is only available with an Enterprise server license of the {0}.", new object[] { }), new object[] { productName });
                }
            }
        }

		#region Utility members

        /// <summary>
        /// There are three cases. Closed removes the id, and an open connection for which E is true
        /// is also removed. Otherwise the current time is stored, replacing any earlier one.
        /// </summary>
        private void TrackIdle(string connectionId, bool closed)
        {
            lock (this.idleSince)
            {
                if (closed)
                {
                    if (this.idleSince.ContainsKey(connectionId))
                    {
                        this.idleSince.P(connectionId);
                    }
                }
                else if (this.E(connectionId))
                {
                    if (this.idleSince.ContainsKey(connectionId))
                        this.idleSince.P(connectionId);
                }
                else
                {
                    this.idleSince.P(connectionId, DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Asks the active server to close the connection; does nothing when there is no server.
        /// </summary>
        internal void y(string connectionId)
        {
            if (this.mysqlServer != null)
            {
                this.mysqlServer.B(connectionId);
            }
            else if (this.tdsServer != null)
            {
                this.tdsServer.B(connectionId);
            }
        }

        /// <summary>
        /// Timer callback on a pool thread. The keys are copied under the lock first, so the map
        /// can change while each id is checked and closed. With a 20-minute limit, an entry stored
        /// at 10:00 and checked at 10:21 gives 21 &gt; 20 and is closed. Checked at exactly 10:20
        /// it is not closed, since the test is strictly greater.
        /// </summary>
        internal void G(object state)
        {
            string[] ids;
            lock (this.idleSince)
            {
                ids = new string[this.idleSince.j()];
                GaS keys = this.idleSince.h();
                int index = 0;
                while (keys.dg())
                {
                    ids[index++] = (string)keys.Oz();
                }
            }

            for (int i = 0; i < ids.Length; i++)
            {
                try
                {
                    string connectionId = ids[i];

                    bool expired = false;
                    // Rechecked under the lock because a callback may have removed or renewed the
                    // entry since the copy was made.
                    lock (this.idleSince)
                    {
                        if (this.idleSince.ContainsKey(connectionId))
                        {
                            DateTime since = this.idleSince.V(connectionId);
                            TimeSpan elapsed = DateTime.Now - since;
                            if (elapsed.TotalMinutes > this.idleMinutes)
                            {
                                expired = true;
                            }
                        }
                    }

                    // The close runs outside the lock, so callbacks it triggers can update the map
                    // without waiting.
                    if (expired)
                    {
                        try
                        {
                            this.y(connectionId);
                        }
                        finally
                        {
                            // The entry is removed even when the close throws, so a failing
                            // connection is not retried every five seconds.
                            try
                            {
                                lock (this.idleSince)
                                {
                                    if (this.idleSince.ContainsKey(connectionId))
                                    {
                                        this.idleSince.P(connectionId);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Returns an empty string when GXS.ue accepts the path, and the logging methods treat that
        /// as console-only output. Otherwise it joins the folder of file, a separator from Gaf.y,
        /// and two or three numbers from GXf.N() in front of the file's name. With parts 7, 3, 12
        /// and 30 and name app.log, mode 1 gives 7_3_30_app.log after the folder, mode 2 gives
        /// 7_3_app.log, and other modes give 7_3_12_app.log.
        /// </summary>
        private string GetLogFileName(string file)
        {
            string fileName = "";
            if (!GXS.ue(file))
            {
                GXf now = GXf.N();
                int first = now.s();
                int second = now.F();
                int third = now.c();
                int fourth = now.l();

                Gaf path = new Gaf(file);
                string folder = GXS.uC(path.l()) + Gaf.y();

                string name = path.W();

                if (this.logMode == 0)
                    fileName = GXS.GR("{0}{1}_{2}_{3}_{4}", new string[] { (folder != null ? folder : ""), "" + first, "" + second, "" + third, name });
                else if (this.logMode == 1)
                    fileName = GXS.GR("{0}{1}_{2}_{3}_{4}", new string[] { folder, "" + first, "" + second, "" + fourth, name });
                else if (this.logMode == 2)
                    fileName = GXS.GR("{0}{1}_{2}_{3}", new string[] { folder, "" + first, "" + second, name });
                else
                    fileName = GXS.GR("{0}{1}_{2}_{3}_{4}", new string[] { (folder != null ? folder : ""), "" + first, "" + second, "" + third, name });
            }

            return fileName;
        }

		#endregion
		#region Logging

        /// <summary>
        /// Returns the current log file name, or an empty string when no usable log path is set.
        /// </summary>
        public string A()
        {
            string name = GetLogFileName(this.logFile);
            return name;
        }

        /// <summary>
        /// Writes at level 2 to the log file when one is named, and always to the console; Dif.N
        /// receives the message too.
        /// </summary>
        public void Z(string message)
        {
            string file = GetLogFileName(this.logFile);
            if (!GXS.ue(file))
            {
                Guq.o(file, this.verbosity, null).Q(2, message);
                Console.Out.WriteLine(message);
            }
            else
            {
                Console.Out.WriteLine(message);
            }
            Dif.N(message);
        }

        /// <summary>
        /// Like Z, but formats with args and prefixes the code; when a log file is named, the
        /// console is skipped.
        /// </summary>
        public void l(string connectionId, int code, string format, string[] args)
        {
            string text = GXS.GR(format, args);
            string file = GetLogFileName(this.logFile);
            if (!GXS.ue(file))
            {
                Guq.o(file, this.verbosity, null).I(2, "{0}: {1}", new string[] { "" + code, text });
            }
            else
            {
                Console.Out.WriteLine("" + code + ": " + text);
            }
            Dif.N("" + code + ": " + text);
        }

        /// <summary>
        /// Level 0 counterpart of Z, reported through Dif.h instead of Dif.N.
        /// </summary>
        public void bN(string message)
        {
            string file = GetLogFileName(this.logFile);
            if (!GXS.ue(file))
            {
                Guq.o(file, this.verbosity, null).Q(0, message);
                Console.Out.WriteLine(message);
            }
            else
            {
                Console.Out.WriteLine(message);
            }
            Dif.h(message);
        }

        /// <summary>
        /// Level 0 counterpart of l, also sent to Dif.h.
        /// </summary>
        public void y(string connectionId, int code, string format, string[] args)
        {
            string text = GXS.GR(format, args);
            string file = GetLogFileName(this.logFile);
            if (!GXS.ue(file))
            {
                Guq.o(file, this.verbosity, null).I(0, "{0}: {1}", new string[] { "" + code, text });
            }
            else
            {
                Console.Out.WriteLine("" + code + ": " + text);
            }
            Dif.h("" + code + ": " + text);
        }

        /// <summary>
        /// Formats each byte as two-digit hex joined by commas, with a leading space: {1, 255}
        /// becomes " 0x01, 0xFF". Null gives an empty string.
        /// </summary>
        private static string FormatBytes(byte[] data)
        {
            GjX result = new GjX();
            if (data == null)
            {
                result.dH("");
                return result.ToString();
            }
            GjX bytes = new GjX();
            for (int i = 0; i < data.Length; i++)
            {
                byte value = data[i];
                if (i > 0)
                    bytes.dH(", ");
                bytes.dH(string.Format("0x{0:X2}", value));
            }
            result.dH(" ").dH(bytes.ToString());
            return result.ToString();
        }

		#endregion
    }
}
