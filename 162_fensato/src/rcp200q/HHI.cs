using System;
using System.Data.Common;
using System.Security;
using System.Xml.Serialization;

namespace rcp200q
{
    /// <summary>
    /// Represents the connection information that is read from the connection properties.
    /// </summary>
    internal class HHI
    {
        internal static HHI L(Ic connectionProperties, string cassandraServer, int cassandraPort)
        {
            HHI connectionInfo = new HHI();
            connectionInfo.e = cassandraServer;
            connectionInfo.y = cassandraPort;
            connectionInfo.B = connectionProperties.IH("user");
            connectionInfo.F = connectionProperties.IH("password");
            connectionInfo.W = connectionProperties.IH("database");
            connectionInfo.N = connectionProperties.IH("Logfile");
            connectionInfo.X = nR.y(connectionProperties.IH("Verbosity"), 1);
            connectionInfo.j = connectionProperties.IH("maxlogfilesize");
            connectionInfo.h = connectionProperties.IH("FirewallServer");
            connectionInfo.cyq = nR.y(connectionProperties.IH("FirewallPort"), -1);
            connectionInfo.Y = connectionProperties.IH("FirewallUser");
            connectionInfo.R = connectionProperties.IH("FirewallPassword");
            connectionInfo.Q = connectionProperties.IH("FirewallType");
            connectionInfo.cyp = nR.J(connectionProperties.IH(A), 4);
            connectionInfo.cys = nR.y(connectionProperties.IH("PageSize"), 5000);
            connectionInfo.q = nR.y(connectionProperties.IH(l), 1024 * 10);
            connectionInfo.C = nR.ll(connectionProperties.IH("SSLClientCert"), "");
            connectionInfo.u = nR.ll(connectionProperties.IH("SSLClientCertPassword"), "");
            connectionInfo.Z = nR.ll(connectionProperties.IH("SSLClientCertSubject"), "");
            string sslClientCertTypeString = nR.ll(connectionProperties.IH("SSLClientCertType"), "");
            connectionInfo.D = ur(sslClientCertTypeString);
            connectionInfo.@do = nR.ll(connectionProperties.IH("SSLServerCert"), "");
            connectionInfo.cyt = nR.Z(connectionProperties.IH(k), false);
            connectionInfo.cyu = nR.Z(connectionProperties.IH(p), false);
            connectionInfo.cyv = nR.Z(connectionProperties.IH(T), true);
            string consistencyLevelString = nR.ll(connectionProperties.IH(i), "");
            connectionInfo.dd = nR.ll(connectionProperties.IH("KerberosKDC"), "");
            connectionInfo.dp = nR.ll(connectionProperties.IH("KerberosRealm"), "");
            connectionInfo.dk = nR.ll(connectionProperties.IH("kerberosspn"), "");
            connectionInfo.dA = nR.ll(connectionProperties.IH("kerberoskeytabfile"), "");
            connectionInfo.dl = nR.ll(connectionProperties.IH(HLm.to), "BASIC");
            connectionInfo.di = nR.ll(connectionProperties.IH("SearchBase"), "");
            connectionInfo.dT = nR.ll(connectionProperties.IH("DefaultLDAPUser"), "");
            connectionInfo.dx = nR.ll(connectionProperties.IH("LDAPPassword"), "");
            connectionInfo.dv = nR.ll(connectionProperties.IH("LDAPServer"), "");
            connectionInfo.cyw = nR.y(connectionProperties.IH("LDAPPort"), 389);
            connectionInfo.dm = nR.ll(connectionProperties.IH("SearchFilter"), "");
            connectionInfo.J = uG(consistencyLevelString);
            connectionInfo.czc = nR.Z(connectionProperties.IH(d), false);
            connectionInfo.czd = nR.Z(connectionProperties.IH(o), false);
            connectionInfo.czf = nR.Z(connectionProperties.IH(v), false);
            connectionInfo.czg = nR.Z(connectionProperties.IH("UseSSL"), false);
            connectionInfo.cze = nR.Z(connectionProperties.IH(g), true);
            connectionInfo.cyx = nR.y(connectionProperties.IH("defaultcolumnsize"), 2000);
            int[] identityInfo = xM.C(connectionProperties, 7, null, null, false);
            connectionInfo.O = identityInfo[1];
            connectionInfo.cyy = identityInfo[2];
            connectionInfo.K = HHv.size;
            try
            {
                connectionInfo.czh = nR.y(connectionProperties.IH("Timeout"), 30);
            }
            catch (Exception)
            {

            }
            connectionInfo.dQ = nR.ll(connectionProperties.IH(s), "Raw");
            connectionInfo.cyz = nR.Z(connectionProperties.IH("UseSSH"), false);
            connectionInfo.dg = connectionProperties.IH("SSHAuthMode");
            connectionInfo.de = connectionProperties.IH("SSHUser");
            connectionInfo.dW = connectionProperties.IH("SSHPassword");
            connectionInfo.ds = connectionProperties.IH("SSHServer");
            connectionInfo.cza = nR.y(connectionProperties.IH("SSHPort"), 22);
            connectionInfo.dN = connectionProperties.IH("SSHServerFingerPrint");
            connectionInfo.dj = connectionProperties.IH("SSHClientCert");
            connectionInfo.czb = nR.CQ(connectionProperties.IH("SSHClientCertType"));
            connectionInfo.dY = connectionProperties.IH("SSHClientCertSubject");
            connectionInfo.dh = connectionProperties.IH("SSHClientCertPassword");

            return connectionInfo;
        }

        private static int ur(string stringOfSslConnection)
        {
            if (stringOfSslConnection != null)
            {
                if (kDP.O(stringOfSslConnection, "USER"))
                {
                    return 0;
                }
                if (kDP.O(stringOfSslConnection, "MACHINE"))
                {
                    return 1;
                }
                if (kDP.O(stringOfSslConnection, "PFXFILE"))
                {
                    return 2;
                }
                if (kDP.O(stringOfSslConnection, "PFXBLOB"))
                {
                    return 3;
                }
                if (kDP.O(stringOfSslConnection, "JKSFILE"))
                {
                    return 4;
                }
                if (kDP.O(stringOfSslConnection, "JKSBLOB"))
                {
                    return 5;
                }
                if (kDP.O(stringOfSslConnection, "PEMKEY_FILE"))
                {
                    return 6;
                }
                if (kDP.O(stringOfSslConnection, "PEMKEY_BLOB"))
                {
                    return 7;
                }
                if (kDP.O(stringOfSslConnection, "PUBLIC_KEY_FILE"))
                {
                    return 8;
                }
                if (kDP.O(stringOfSslConnection, "PUBLIC_KEY_BLOB"))
                {
                    return 9;
                }
                if (kDP.O(stringOfSslConnection, "SSHPUBLIC_KEY_FILE"))
                {
                    return 13;
                }
                if (kDP.O(stringOfSslConnection, "SSHPUBLIC_KEY_BLOB"))
                {
                    return 10;
                }
                if (kDP.O(stringOfSslConnection, "P7BFILE"))
                {
                    return 11;
                }
            }

            return 2;
        }

        private static short uG(string consistencyLevelString)
        {
            if (!nR.GT(consistencyLevelString))
            {
                if (kDP.O(consistencyLevelString, "ONE"))
                {
                    return 1;
                }
                if (kDP.O(consistencyLevelString, "TWO"))
                {
                    return 2;
                }
                if (kDP.O(consistencyLevelString, "THREE"))
                {
                    return 3;
                }
                if (kDP.O(consistencyLevelString, "QUORUM"))
                {
                    return 4;
                }
                if (kDP.O(consistencyLevelString, "ALL"))
                {
                    return 5;
                }
                if (kDP.O(consistencyLevelString, "LOCAL_QUORUM"))
                {
                    return 6;
                }
                if (kDP.O(consistencyLevelString, "EACH_QUORUM"))
                {
                    return 7;
                }
                if (kDP.O(consistencyLevelString, "SERIAL"))
                {
                    return 8;
                }
                if (kDP.O(consistencyLevelString, "LOCAL_SERIAL"))
                {
                    return 9;
                }
                if (kDP.O(consistencyLevelString, "LOCAL_ONE"))
                {
                    return 10;
                }
                if (kDP.O(consistencyLevelString, "ANY"))
                {
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// Whether to convert VARINT values to strings.
        /// </summary>
        public static readonly string o = "VarintToString";

        /// <summary>
        /// Whether to convert NULL collection items to UNSET
        /// </summary>
        public static readonly string d = "NullToUnSet";

        /// <summary>
        /// Whether to allow filtering.
        /// </summary>
        public static readonly string p = "ALLOWFILTERING";

        /// <summary>
        /// Whether the identifiers are case sensitive.
        /// </summary>
        public static readonly string k = "CaseSensitivity";

        private static readonly string A = "version";

        /// <summary>
        /// The buffer size.
        /// </summary>
        private static readonly string l = "buffersize";

        /// <summary>
        /// The consistency level.
        /// </summary>
        private static readonly string i = "consistencylevel";

        /// <summary>
        /// Whether to use JSON format
        /// </summary>
        public static readonly string T = "usejsonformat";

        /// <summary>
        /// Whether supports column alias.
        /// </summary>
        public static readonly string x = "supportcolumnalias";

        /// <summary>
        /// Whether passes the query text to the server as is if parsing fails.
        /// </summary>
        public static readonly string v = "QueryPassthrough";

        /// <summary>
        /// Whether supports enhanced SQL queries or not.
        /// </summary>
        public static readonly string m = "SupportEnhancedSql";

        /// <summary>
        /// Whether supports aggregations in SQL queries or not.
        /// </summary>
        public static readonly string g = "AggregationsSupported";

        /// <summary>
        /// How to show the complex value (e.g., UDT, COLLECTION columns).
        /// </summary>
        public static readonly string s = "DataModel";

        private HHI() { }
        
        /// <summary>
        /// The page size.
        /// </summary>
        public int cys = 5000;


        public int q = 10240;



        public byte cyp;



        public string e;


        /// <summary>
        /// The port number to which the Cassandra server listens.
        /// </summary>
        public int y;


        /// <summary>
        /// The firewall type (NONE, TUNNEL, SOCKS4, or SOCKS5).
        /// </summary>
        public string Q = "";


        public string B = "";


        public string F = "";


        public string W;



        public string N;


        /// <summary>
        /// The verbosity of the log file.
        /// </summary>
        public int X;


        public string j;


        public bool cyr = false;





        public string h;



        public int cyq;



        public string Y;



        public string R;





        /// <summary>
        /// The name of a file that contains the certificate to be sent to the Cassandra server.
        /// </summary>
        public string C;


        /// <summary>
        /// The password of the client certificate used in SSL TLS connections.
        /// </summary>
        public string u;


        /// <summary>
        /// The Subject field of a client certificate in a certificate store to use in  SSL TLS connections when property SSLCLientCertType is set to USER or MACHINE.
        /// </summary>
        public string Z;


        /// <summary>
        /// The type of key store containing the client certificate to be sent to the Cassandra server in SSL client authentication.
        /// </summary>
        public int D;




        /// <summary>
        /// The name of a file that contains the certificate from the Cassandra server to use in an SSL connection and that has the same format as a client certificate store.
        /// </summary>
        public string @do;





        public string dd;


        public string dp;


        public string dk;


        public string dA;


        public string dl;


        public string di;



        public string dT;


        public string dx;


        public string dv;



        public int cyw;


        public string dm;



        /// <summary>
        /// The consistency level.
        /// </summary>
        public short J = 1;



        public bool cyt = false;



        public bool cyu = false;



        public bool cyv = true;




        public int cyx;



        public int O;



        public int cyy;



        public string dR = ".";


        public string dQ = "Raw";



        public bool cyz;



        public string dg;


        /// <summary>
        /// The SSH server.
        /// </summary>
        public string ds;


        public int cza;




        public string dW;

        public string de;




        public string dN;



        public int czb;



        public string dj;




        public string dh;


        public string dY;



        public bool czc;



        public bool czd;




        public bool cze;




        public bool czf;


        /// <summary>
        /// Specifies whether or not to use SSL.
        /// </summary>
        public bool czg;


        public HHv K;


        /// <summary>
        /// The timeout in seconds.
        /// </summary>
        public int czh;
    }
}
