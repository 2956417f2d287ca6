/*
 * Spreads connections over a list of server and port pairs read from settings and, when a target
 * server type is set, tries the pairs in turn to pick one candidate connection. The constructor
 * fills two parallel lists, and currentIndex selects the active pair that p and O read. The
 * overridden rP and rN go through ConnectToTargetServer unless K() holds or no target type was
 * given. That method leaves currentIndex on the chosen pair and hands the chosen NBq to S.
 */
using EvdeFen.ODBCm;
using System;
using System.Collections.Generic;
namespace fpp240k
{
    internal class NBy : NBT
    {
        /// <summary>
        /// When this stays null, rP and rN defer to the base class instead of searching the list.
        /// </summary>
        private string targetServerType;
        /// <summary>
        /// Indexes both lists at once, and is also where the next search starts its rotation.
        /// </summary>
        private int currentIndex = 0;
        private List<string> ports = new List<string>();
        private List<string> servers = new List<string>();
        public NBy(cL settings) : base(settings)
        {
            this.ParseServerList(settings);
        }
        private void ParseServerList(cL settings)
        {
            this.targetServerType = settings.Mo("targetServerType");
            string serverList = settings.Mo("server");
            string portList = settings.Mo("port");
            bool flag = !vG.nv(serverList);
            if (flag)
            {
                string[] array = vG.Ym(serverList, true, ",");
                for (int i = 0; i < array.Length; i++)
                {
                    string item = array[i];
                    this.servers.Add(item);
                }
            }
            flag = !vG.nv(portList);
            if (flag)
            {
                string[] array2 = vG.Ym(portList, true, ",");
                for (int j = 0; j < array2.Length; j++)
                {
                    string item2 = array2[j];
                    this.ports.Add(item2);
                }
            }
            // Defaults are added only after parsing, so a list that yields no items still gets one
            // entry.
            flag = this.servers.Count == 0;
            if (flag)
            {
                this.servers.Add("localhost");
            }
            flag = this.ports.Count == 0;
            if (flag)
            {
                this.ports.Add(System.Convert.ToString(5432));
            }
            // Pairs are matched by position, so if the server list yields two entries and the port
            // list one, the counts differ and construction fails.
            flag = this.servers.Count != this.ports.Count;
            if (flag)
            {
                throw new System.Exception("Invalid URL list.");
            }
        }
        public string p()
        {
            return this.servers[this.currentIndex];
        }
        public int O()
        {
            // The port for the active pair is stored as text and converted here through NBq.n,
            // with 5432 passed alongside.
            return NBq.n(this.ports[this.currentIndex], 5432);
        }
        private void ConnectToTargetServer()
        {
            Exception lastError = null;
            NBq chosen = null;
            int chosenIndex = -1;
            // The search starts at the current pair and wraps with the modulo, so with three
            // servers and currentIndex 2 it tries 2, 0, then 1.
            int next = this.currentIndex;
            int attempt = 0;
            while (attempt < this.servers.Count)
            {
                this.currentIndex = next % this.servers.Count;
                next++;
                try
                {
                    // This calls the base rN, not the override, which would otherwise re-enter
                    // this method.
                    base.rN();
                }
                catch (NBu serverError)
                {
                    NBq candidate = serverError.g();
                    // A candidate is kept only when A() is false, and u(true) is called on any
                    // earlier kept candidate so that only the latest is held.
                    bool flag = !serverError.A();
                    if (flag)
                    {
                        bool flag2 = chosen != null;
                        if (flag2)
                        {
                            chosen.u(true);
                        }
                        chosen = candidate;
                        chosenIndex = this.currentIndex;
                        // An NBc ends the search at once with this candidate.
                        bool flag3 = serverError is NBc;
                        if (flag3)
                        {
                            break;
                        }
                    }
                    else
                    {
                        candidate.u(true);
                    }
                }
                catch (System.Exception error)
                {
                    // For any other failure, sG is called, the error is remembered and the loop
                    // moves on to the next pair.
                    this.sG();
                    lastError = error;
                }
                attempt++;
            }
            bool flag4 = chosen == null;
            if (flag4)
            {
                // With no candidate, the last non-NBu error is rethrown if there was one,
                // otherwise a message naming the requested type.
                throw lastError != null ? lastError : new System.Exception("Specified target server type '" + this.targetServerType + "' not found.");
            }
            // The loop has moved currentIndex past the chosen pair, so it is reset for p, O and
            // the log lines below.
            this.currentIndex = chosenIndex;
            string server = this.servers[this.currentIndex];
            string port = this.ports[this.currentIndex];
            Js log = chosen.Sx().Mv();
            bool flag5 = log != null;
            if (flag5)
            {
                string serverKind = chosen.Sx().ls("in_hot_standby", false) ? "primary" : "secondary";
                log.P(2, pf.H.si("TargetServerChoice"), "Connected to '{0}' server [{1}:{2}].", new object[]
                {
                    serverKind,
                    server,
                    port
                });
            }
            this.S(chosen);
        }
        protected internal override void rP()
        {
            // The search runs only when K() is false and a target type was configured.
            bool flag = !this.K() && this.targetServerType != null;
            if (flag)
            {
                this.ConnectToTargetServer();
                this.sG();
            }
            else
            {
                base.rP();
            }
        }
        protected internal override void rN()
        {
            bool flag = !this.K() && this.targetServerType != null;
            if (flag)
            {
                this.ConnectToTargetServer();
            }
            else
            {
                base.rN();
            }
        }
        protected internal override NBq Pw(ce source, int value)
        {
            // This instance is passed twice, in both of NBA's last two parameters.
            return new NBA(source, value, this, this);
        }
    }
}
