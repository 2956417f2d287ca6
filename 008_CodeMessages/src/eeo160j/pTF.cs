/*
 * Shared base for these operations. Static helpers read the connection id and build the server
 * base URL, and o turns a field collection into column description rows. Most of the interface
 * event handlers have empty bodies. Only BU and the four-argument f act: BU calls o() on x when
 * the state is 1, and f passes received byte chunks through the FZ buffer in cwl to either cwk or
 * x. Exceptions raised inside those two handlers are stored in cwm rather than thrown.
 */
using System;
using System.Web;

namespace eeo160j {
    internal class pTF : Xp, BR {
        protected internal pTk x;
        protected internal XS cwk;
        protected internal Sea H;
        protected internal bool cwn;
        protected internal SuZ F;

        #region Helper Methods
        /// <summary>
        /// Returns the runner's 'connectionid' only when aT.A of the runner's empty-name value is
        /// true, otherwise null.
        /// </summary>
        public static string k(Sea runner) {
            string connectionId = null;
            if (aT.A(runner.Lh(""), false)) {
                connectionId = runner.Lh("connectionid");
            }
            return connectionId;
        }

        /// <summary>
        /// Same rule as k but reading from a SuZ object; pTY passes its result to the Xm request it
        /// builds.
        /// </summary>
        public static string i(SuZ data) {
            string connectionId = null;
            if (aT.A(data.LI(""), false)) {
                connectionId = data.LI("connectionid");
            }
            return connectionId;
        }

        public static string l(SuZ data) {
            string server = aT.jj(data.LI("server"), "");
            if (!(server.StartsWith("http:") || server.StartsWith("https:"))) {
                server = "http://" + server;
            }
            return server + ":" + aT.jj(data.LI("port"), "8080") + "/";
        }
        #endregion
        #region Protected

        /// <summary>
        /// Field names are copied from fields.l() into an array sized by its o() count and passed
        /// through aT.ix. One row is then written for each name, with the TableName value that the
        /// runner already holds. Only the column named '_id' is marked as key. Every column is
        /// reported as not required and not read-only, with a fixed description and its type taken
        /// from fields.w.
        /// </summary>
        protected internal void o(Sea runner, Fk fields) {
            string[] listOfItems = new string[fields.l().o()];
            pSG enumerator = fields.l().Q();
            int index = 0;
            while (enumerator.aW()) {
                listOfItems[index] = (string)enumerator.aB();
                index++;
            }
            listOfItems = aT.ix(listOfItems);

            for (int z = 0; z < listOfItems.Length; z++) {
                runner.qD().LE("*");

                runner.Ba("ColumnName", listOfItems[z]);
                runner.Ba("TableName", runner.Lh("TableName"));
                runner.Ba("IsKey", listOfItems[z].Equals("_id") ? "true" : "false");
                runner.Ba("SystemDataType", fields.w(listOfItems[z]));
                runner.Ba("Required", "false");
                runner.Ba("IsReadOnly", "false");
                runner.Ba("Description", "This is a generated column, no description is available.");

                // '@isschema' flags these as schema rows; pTn.DN reads this flag and leaves such
                // rows out of its row count.
                runner.Ba("@isschema", "true");

                runner.qG();
            }
        }
        #endregion
        #region Interface Implementations

        public void xj(int code, string value) {
        }

        public void c(string name, int code, string value) {
        }

        public void xT(int code, string value) {
        }

        /// <summary>
        /// Only state 1 acts; an FF thrown by x.o() is kept in cwm instead of propagating out of
        /// the handler.
        /// </summary>
        public void BU(int state) {
            if (state == 1) {
                if (this.x != null) {
                    try {
                        this.x.o();
                    }
                    catch (FF e) {
                        this.cwm = e;
                    }
                }
            }
        }

        public void xB(int code, string value) {
        }

        public void xW(string name, string value) {
        }

        public void xh(string expression, bool[] flags) {
        }

        public void f(byte[] data, string name, string type, string value, bool[] flags) {
        }

        public void Bp(string value) {
        }

        public void j(string arg1, string arg2, string arg3, string arg4, string arg5, bool flag) {
        }

        public void BI(int code) {
        }

        public void U(string name, int code, string value) {
        }

        public void N(int code, string name, string value) {
        }

        /// <summary>
        /// For state 1 the chunk is appended to cwl. When cwk is set, cwl.P() goes to cwk.e,
        /// followed by cwk.A(). Otherwise, if x is set, it goes to x.l. cwk takes precedence over
        /// x. Any exception is wrapped in ap and stored in cwm, replacing an earlier stored error.
        /// </summary>
        public void f(int state, long offset, int length, byte[] data) {
            if (state == 1) {
                try {
                    if (this.cwk != null) {
                        this.cwl.l(data);
                        this.cwk.e(this.cwl.P());
                        this.cwk.A();
                    } else if (this.x != null) {
                        this.cwl.l(data);
                        this.x.l(this.cwl.P());
                    }
                }
                catch (Exception ex) {
                    this.cwm = new ap(ex);
                }
            }
        }

        #endregion
        /// <summary>
        /// Last error captured by BU or f; it stays null while none has occurred.
        /// </summary>
        protected internal FF cwm = null;
        protected internal bool n = true;

        /// <summary>
        /// Buffer that accumulates the byte chunks received in f before their content is handed on.
        /// </summary>
        protected internal FZ cwl = new FZ();

        #region Resource Strings
        protected internal static string O ="<ns name='http://www.melmetro.com/ns?ElasticSearchOps/v1/' />";

        /// <summary>
        /// XML fragment of input descriptions for timeout, proxy, firewall and log file options, to
        /// be combined into info documents.
        /// </summary>
        protected internal static string d ="<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>";
        
        /// <summary>
        /// The connection portion to be used in ALL info output methods.
        /// </summary>
        protected internal static string s ="<input name='server'     desc='The server where Apache HBase REST service is located.' />\r\n<input name='port'       desc='The port used to connect to the Apache HBase REST service.' />";

        /// <summary>
        /// The PageSize portion to be used in paged output methods.
        /// </summary>
        protected internal static string B ="<input name='pagesize'       desc='The size of the page.' />";

        /// <summary>
        /// The NextPageToken input
        /// </summary>
        protected internal static string t ="<input name='pagetoken'        desc='Page token, returned by a previous call, to request the next page of results.' />";

        /// <summary>
        /// The StartIndex input.
        /// </summary>
        protected internal static string w = "<input name='startindex'       desc='The start index, used when paging through results' />";
        #endregion
    }
}
