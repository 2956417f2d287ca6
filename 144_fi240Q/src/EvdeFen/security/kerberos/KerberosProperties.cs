/*
 * Reads Kerberos connection settings from a property source once, in CreateKerberosProperties, and
 * fills the gaps between them. The service KDC falls back to the main KDC, user name and realm
 * complete each other, the service realm falls back to the user realm, and a '_HOST' service part
 * is replaced by the server's DNS name. When no KDC host was given, the host getters read the
 * realm's kdc lines from the krb5 configuration file, found through KRB5_CONFIG or a per-platform
 * default path and parsed afresh on every call.
 */
using System;
using fi220i;
using System.Net;

namespace evdefen.security.kerberos
{
    /// Configurable Kerberos properties
    internal class KerberosProperties
    {
        /// <summary>
        /// Fallback handed to Fe.id whenever a port is parsed, and used by JDBCKerberosCallback for
        /// a port of zero or less.
        /// </summary>
        public const int DEFAULT_KDC_PORT = 88;
        /// <summary>
        /// Default for Verbosity; at 3 or more JDBCKerberosCallback also turns on client and packet
        /// logging.
        /// </summary>
        private const int DEFAULT_LOG_LEVEL = 3;
        public const int NUMBER_OF_RETRY = 3;

        //Kerberos connection properties
        private bool m_useTcp;
        private bool m_forwardable;
        private int m_logLevel;
        private string m_userName;
        private string m_password;
        private string m_kerberosKDCHost;
        private int m_kerberosKDCPort;
        private string m_kerberosRealm;
        private string m_kerberosKeytabFile;
        /// <summary>
        /// KRB5CCNAME wins over the KerberosTicketCache property.
        /// </summary>
        private string m_credentialsCacheFile;
        private string m_serviceKDCHost;
        private int m_serviceKDCPort;
        private string m_serviceRealm;
        private string m_kerberosSpn;
        private string m_server;
        private bool m_platformAPI;
        /// <summary>
        /// Stays null unless KerberosIntermediateRealms is set.
        /// </summary>
        private otM<KerberosIntermediateTgs> m_kerberosIntermediateTgses;


        public static KerberosProperties CreateKerberosProperties(eZ props)
        {

            KerberosProperties retVal = new KerberosProperties();
            // KerberosKDC may carry its port as 'host:port'; otherwise KerberosKDCPort supplies
            // it.
            string propVal = props.mo("KerberosKDC");

            if (!Fe.Da(propVal))
            {

                string[] kdcInfos = Fe.NF(propVal, true, ":");
                // Any other split keeps the whole text as host, so 'a:b:c' is one host with its
                // port read from KerberosKDCPort.
                if (kdcInfos.Length == 2)
                {
                    retVal.m_kerberosKDCHost = kdcInfos[0];
                    retVal.m_kerberosKDCPort = Fe.id(kdcInfos[1], DEFAULT_KDC_PORT);
                }
                else
                {
                    retVal.m_kerberosKDCHost = propVal;
                    retVal.m_kerberosKDCPort = Fe.id(props.mo("KerberosKDCPort"), DEFAULT_KDC_PORT);
                }
            }

            // The service KDC is parsed the same way, with KerberosServiceKDCPort as the separate
            // port.
            string serviceKdc = props.mo("KerberosServiceKDC");
            if (!Fe.Da(serviceKdc))
            {

                string[] kdcInfos = Fe.NF(serviceKdc, true, ":");
                if (kdcInfos.Length == 2)
                {
                    retVal.m_serviceKDCHost = kdcInfos[0];
                    retVal.m_serviceKDCPort = Fe.id(kdcInfos[1], DEFAULT_KDC_PORT);
                }
                else
                {
                    retVal.m_serviceKDCHost = serviceKdc;
                    retVal.m_serviceKDCPort = Fe.id(props.mo("KerberosServiceKDCPort"), DEFAULT_KDC_PORT);
                }

            }
            else
            {
                // With neither KDC property both hosts stay null and the host getters turn to the
                // configuration file.
                if (!Fe.Da(propVal))
                {
                    retVal.m_serviceKDCHost = retVal.m_kerberosKDCHost;
                    retVal.m_serviceKDCPort = retVal.m_kerberosKDCPort;
                }
            }

            retVal.m_server = props.mo("server");
            retVal.m_logLevel = Fe.id(props.mo("Verbosity"), DEFAULT_LOG_LEVEL);
            // KerberosUseTCP and kerberosforwardable default to true and UsePlatformKerberosAPI to
            // false, the defaults being passed to Fe.iE.
            retVal.m_useTcp = Fe.iE(props.mo("KerberosUseTCP"), true);
            retVal.m_forwardable = Fe.iE(props.mo("kerberosforwardable"), true);
            retVal.m_platformAPI = Fe.iE(props.mo("UsePlatformKerberosAPI"), false);
            retVal.m_userName = props.mo("user");
            retVal.m_password = props.mo("password");
            retVal.m_kerberosRealm = props.mo("KerberosRealm");
            retVal.m_kerberosKeytabFile = props.mo("kerberoskeytabfile");
            // The environment variable takes precedence; the property is read only when Fe.Da
            // holds for it.
            retVal.m_credentialsCacheFile = System.Environment.GetEnvironmentVariable("KRB5CCNAME");
            if (Fe.Da(retVal.m_credentialsCacheFile))
            {
                retVal.m_credentialsCacheFile = props.mo("KerberosTicketCache");
            }

            // User and realm complete each other: 'user' with realm R becomes 'user@R', and with
            // no realm 'user@R' yields realm R; a name that already has a realm, or starts with
            // '@', is left alone.
            if (!Fe.Da(retVal.m_kerberosRealm) && !Fe.Da(retVal.m_userName) && retVal.m_userName.IndexOf('@') < 0)
            {
                retVal.m_userName = retVal.m_userName + "@" + retVal.m_kerberosRealm;
            }
            else if (Fe.Da(retVal.m_kerberosRealm) && !Fe.Da(retVal.m_userName) && retVal.m_userName.IndexOf('@') > 0)
            {
                retVal.m_kerberosRealm = retVal.m_userName.Substring(retVal.m_userName.IndexOf('@') + 1);
            }

            retVal.m_kerberosSpn = props.mo("kerberosspn");
            retVal.m_serviceRealm = props.mo("KerberosServiceRealm");
            // Runs after the user step, so a realm taken from the user name also becomes the
            // service realm.
            if (Fe.Da(retVal.m_serviceRealm))
            {
                retVal.m_serviceRealm = retVal.m_kerberosRealm;
            }

            if (!Fe.Da(retVal.m_kerberosSpn))
            {
                // Resolved after 'server' is read, since a '_HOST' part needs it.
                retVal.m_kerberosSpn = retVal.resolveServicePrincipalName(retVal.m_kerberosSpn);
            }

            //Retrieve intermediate TGS realms & KDC host infos.
            string intermediateRealms = props.mo("KerberosIntermediateRealms");
            string intermediateHosts = props.mo("KerberosIntermediateKDCHosts");
            string intermediatePorts = props.mo("KerberosIntermediateKDCPorts");

            // Realms and hosts are comma-separated and paired by position, and a count mismatch
            // throws; ports may be shorter. Example: realms 'A,B', hosts 'h1,h2', ports '750' give
            // A with h1 and the port Fe.id makes of '750', then B with h2 and 88.
            if (!Fe.Da(intermediateRealms))
            {

                if (retVal.m_kerberosIntermediateTgses == null)
                {
                    retVal.m_kerberosIntermediateTgses = new otM<KerberosIntermediateTgs>();
                }

                string[] realms = Fe.NF(intermediateRealms, true, ",");
                string[] hosts = Fe.NF(intermediateHosts, true, ",");
                string[] ports = Fe.NF(intermediatePorts, true, ",");

                if (realms.Length != hosts.Length)
                {
                    throw new jt("CoreException",
                                               "The intermediate host/realm were not matched for Kerberos");
                }

                for (int i = 0; i < realms.Length; i++)
                {
                    string realm = realms[i];
                    string host = hosts[i];
                    int port = ports == null || i >= ports.Length || ports[i] == null ? DEFAULT_KDC_PORT : Fe.id(ports[i], DEFAULT_KDC_PORT);
                    retVal.m_kerberosIntermediateTgses.Add(new KerberosIntermediateTgs(realm, host, port));
                }
            }

            return retVal;
        }

        public int getLogLevel()
        {
            int retVal = m_logLevel;
            return retVal;
        }

        public string getKerberosUser()
        {
            string retVal = m_userName;
            return retVal;
        }

        public string getKerberosPassword()
        {
            string retVal = m_password;
            return retVal;
        }

        public string getKerberosSpn()
        {
            string retVal = m_kerberosSpn;
            return retVal;
        }

        public string getKerberosTicketCacheFile()
        {
            string retVal = m_credentialsCacheFile;
            return retVal;
        }

        public string getKerberosKeytabFile()
        {
            string retVal = m_kerberosKeytabFile;
            return retVal;
        }

        public string getKerberosServiceRealm()
        {
            string retVal = m_serviceRealm;
            return retVal;
        }

        public string getKerberosRealm()
        {
            string retVal = m_kerberosRealm;
            return retVal;
        }

        public bool isUseKerberosTcp()
        {
            bool retVal = m_useTcp;
            return retVal;
        }

        public bool isKerberosForwardable()
        {
            bool retVal = m_forwardable;
            return retVal;
        }

        public bool isUsePlatformKerberosApi()
        {
            bool retVal = m_platformAPI;
            return retVal;
        }

        public otM<KerberosIntermediateTgs> getKerberosIntermediateTicketGrantingSystems()
        {
            otM<KerberosIntermediateTgs> retVal = m_kerberosIntermediateTgses;
            return retVal;
        }

        /// <summary>
        /// Parses the file on each call and returns the name of every child of its realms section,
        /// or nothing when Fe.b rejects the path or there is no realms root.
        /// </summary>
        public otM<string> getKerberosIntermediateTicketGrantingSystemsList()
        {
            otM<string> retVal = new otM<string>();
            String configFile = Environment.GetEnvironmentVariable("KRB5_CONFIG");

            // KRB5_CONFIG is used only when set and accepted by Fe.b; otherwise the default path
            // depends on whether Fe.C() starts with 'Windows' or 'Unix', and any other result
            // keeps the variable's value.
            if (Fe.Da(configFile) || !Fe.b(configFile))
            {

                String os = Fe.C();

                if (os.StartsWith("Windows"))
                {
                    configFile = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini";
                }
                else if (os.StartsWith("Unix"))
                {
                    configFile = "/etc/krb5.conf";
                }
            }

            if (Fe.b(configFile))
            {
                KconfParser parser = new KconfParser();
                QvC sax = new QvC(parser);
                sax.V(configFile);

                KconfNode root = parser.GetRoot("realms");

                if (root != null && root.hasChildren())
                {

                    otM<KconfNode> realms = root.getChildren();
                    for (int i = 0; i < realms.Sy(); i++)
                    {
                        retVal.Add(realms.Ly(i).getName());
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the kdc lines listed for realm and throws a System.Exception naming the realm
        /// when there are none, whether the file was unusable or simply had no entry.
        /// </summary>
        public otM<string> getKerberosIntermediateTicketGrantingSystemConfigsList(string realm)
        {
            otM<string> retVal = new otM<string>();
            String configFile = Environment.GetEnvironmentVariable("KRB5_CONFIG");

            if (Fe.Da(configFile) || !Fe.b(configFile))
            {

                String os = Fe.C();

                if (os.StartsWith("Windows"))
                {
                    configFile = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini";
                }
                else if (os.StartsWith("Unix"))
                {
                    configFile = "/etc/krb5.conf";
                }
            }

            if (Fe.b(configFile))
            {
                retVal = parse_for_realm(realm, configFile);
            }

            if (retVal.Sy() == 0)
            {
                throw getMissingKdcException(realm);
            }

            return retVal;
        }

        /// <summary>
        /// A configured KDC gives one entry made by Fe.ko with the pattern '{0}:{1}'; otherwise the
        /// realm's kdc lines are used, and that lookup throws when there are none.
        /// </summary>
        public otM<string> getKerberosKDCHosts()
        {
            otM<string> retVal = new otM<string>();

            if (!Fe.Da(m_kerberosKDCHost))
            {
                retVal.Add(Fe.ko(
                             "{0}:{1}", new string[] { m_kerberosKDCHost, m_kerberosKDCPort.ToString() }));
            }
            else
            {
                retVal = getKerberosIntermediateTicketGrantingSystemConfigsList(m_kerberosRealm);
            }

            return retVal;
        }

        /// <summary>
        /// Same rule for the service KDC and service realm; these entries become TGSKDCHost and
        /// TGSKDCPort settings in JDBCKerberosCallback.
        /// </summary>
        public otM<string> getKerberosIntermediateKDCHosts()
        {
            otM<string> retVal = new otM<string>();

            if (!Fe.Da(m_serviceKDCHost))
            {
                retVal.Add(Fe.ko(
                             "{0}:{1}", new string[] { m_serviceKDCHost, m_serviceKDCPort.ToString() }));
            }
            else
            {
                retVal = getKerberosIntermediateTicketGrantingSystemConfigsList(m_serviceRealm);
            }

            return retVal;
        }

        private String resolveServicePrincipalName(String kerberosSpn)
        {
            String retVal = kerberosSpn;
            try
            {
                String serviceName = null;
                if (retVal.IndexOf('@') > 0)
                {
                    serviceName = retVal.Substring(0, retVal.IndexOf('@'));
                }
                else
                {
                    serviceName = retVal;
                }

                Msx sb = new Msx();
                int index = serviceName.IndexOf('/');
                if (index > 0)
                {
                    string name = serviceName.Substring(0, index);
                    String pName = serviceName.Substring(index + 1) ;
                    if (pName.Equals("_HOST"))
                    {
                        pName = getServerHostName();
                    }
                    sb.uo(name).uo("/").uo(pName);
                }
                else
                {
                    sb.uo(serviceName);
                }
                retVal = sb.ToString();
            }
            catch (Exception)
            {// ignore any Exception
            }
            return retVal;
        }

        /// <summary>
        /// On any DNS failure, including a null server, the raw server value is returned.
        /// </summary>
        private String getServerHostName()
        {
            String retVal;
            try
            {
                retVal = Dns.GetHostEntry(m_server).HostName;
            }
            catch (System.Exception)
            {
                retVal = m_server;
            }
            return retVal;
        }       

        /// <summary>
        /// Collects every 'kdc' value under any node named realm below the realms root, in tree
        /// order; an absent root gives an empty result.
        /// </summary>
        private otM<string> parse_for_realm(String realm, String configFile)
        {
            KconfParser parser = new KconfParser();
            QvC sax = new QvC(parser);
            sax.V(configFile);
            KconfNode root = parser.GetRoot("realms");
            otM<string> retVal = new otM<string>();
            if (root != null)
            {
                root.parse(realm, "kdc", retVal);
            }
            return retVal;
        }


        /// <summary>
        /// The message names the realm and both the property and file sources.
        /// </summary>
        private static System.Exception getMissingKdcException(string realm)
        {

            Msx sb = new Msx();
            sb.uo("Kerberos Error: ")
              .uo("Cannot find a valid KDC host for Kerberos Realm ")
              .uo(realm).uo(" from specified properties or krb5.conf/krb5.ini");

            throw new System.Exception(sb.ToString());
        }
    }
}
