/*
 * Parses a comma-separated server list into host and port pairs, using the default port for any
 * entry that names none. Each entry is scanned character by character in a small state machine.
 * The machine accepts hosts in square brackets and treats a colon as a port separator only when it
 * is the last colon and the host so far has none.
 */
using evdefen.tds;
using System;

namespace fensato
{
    /// <summary>
    /// 解析服务器设置
    /// </summary>
    internal sealed class EUg
    {
        private ServerAddress[] nodes;
        private readonly string servers;
        private readonly int defaultPort;

        public EUg(string servers, int defaultPort)
        {
            this.servers = servers;
            this.defaultPort = defaultPort;
        }

        /// <summary>
        /// 解析服务器,判断是否多节点
        /// </summary>
        public void b()
        {
            string[] entries = PP.Ms(this.servers, ",");
            this.nodes = new ServerAddress[entries.Length];
            int index = 0;
            while (index < entries.Length)
            {
                string entry = entries[index];
                // States: 0 at the start, 1 inside square brackets, 2 in a plain host, 3 reading
                // the port.
                int state = 0;
                int pos = 0;
                EEU host = new EEU();
                EEU port = new EEU();
                while (pos < entry.Length)
                {
                    char ch = entry[pos];
                    switch (state)
                    {
                        case 0:
                            if (ch == '[')
                            {
                                state = 1;
                            }
                            else
                            {
                                state = 2;
                                host.GC(ch);
                            }
                            break;
                        case 1:
                            if (ch == ']')
                            {
                                // The closing bracket moves straight to port reading, and any
                                // colon after it is skipped there.
                                state = 3;
                            }
                            else
                            {
                                host.GC(ch);
                            }
                            break;
                        case 2:
                            if (ch == ':')
                            {
                                bool lastColon = true;
                                int ahead = pos + 1;
                                while (ahead < entry.Length)
                                {
                                    char next = entry[ahead];
                                    if (next == ':')
                                    {
                                        lastColon = false;
                                        break;
                                    }
                                    else
                                    {
                                        ahead++;
                                    }
                                }

                                string hostText = host.ToString();
                                bool hostHasColon = hostText.IndexOf(':') != -1;
                                // A colon stays in the host when more colons follow or the host
                                // already has one, so an unbracketed address with several colons
                                // is always taken whole with the default port. For example
                                // fe80::1:9042 stays a single host with the default port, while
                                // db1:9043 splits into db1 and 9043.
                                if (!lastColon || hostHasColon)
                                {
                                    host.GC(ch);
                                }
                                else
                                {
                                    state = 3;
                                }
                            }
                            else
                            {
                                host.GC(ch);
                            }
                            break;
                        case 3:
                            if (ch != ':')
                            {
                                if (char.IsDigit(ch))
                                {
                                    port.GC(ch);
                                }
                                else
                                {
                                    // Any character in the port part other than a digit or colon
                                    // rejects the entry through EUU.h.
                                    throw EUU.h("ServerPortParser", "The server setting '{0}' is invalid.", new object[1]
                                    {
                                        entry
                                    });
                                }
                            }
                            break;
                    }

                    pos++;
                }

                // An empty port, as in db1: or [::1], takes the default; a port with too many
                // digits makes int.Parse throw OverflowException.
                if (port.K() > 0)
                {
                    this.nodes[index] = new ServerAddress(host.ToString(), int.Parse(port.ToString()));
                }
                else
                {
                    this.nodes[index] = new ServerAddress(host.ToString(), this.defaultPort);
                }

                index++;
            }
        }

        /// <summary>
        /// Null until b has run; EUM.b calls b first.
        /// </summary>
        internal ServerAddress[] o()
        {
            ServerAddress[] result = this.nodes;
            return result;
        }
    }
}
