/*
 * Turns connection properties into a Kerberos ticket request and returns the bytes m_client.f()
 * gives after a successful attempt. x builds KerberosProperties from the provider on first use.
 * setConfigurations then pushes user, credential source, service principal, transport and
 * intermediate realm settings into m_client. generateTGTAuthentication walks the KDC hosts,
 * calling A once per host. The object passes itself to m_client through p and implements Qvs with
 * members that write to m_log, and setConfigurations must run before the host loop.
 */
using System;
using fi220i;

namespace evdefen.security.kerberos
{
    /// Implement the Kerberos callback for Kerberos authentication.
    internal class JDBCKerberosCallback : Qvs
    {
        private iw m_log;
        private Bia m_client;
        /// <summary>
        /// Setting strings replayed into m_client before the first KDC attempt; the replay is
        /// skipped when this is null or holds nothing.
        /// </summary>
        private otM<string> m_messages;
        private KerberosProperties m_properties;
        private eZ m_propertyProvider;

        /// <summary>
        /// props is dereferenced at once for the logger, so it must not be null; its settings are
        /// only read when x runs.
        /// </summary>
        public JDBCKerberosCallback(eZ props)
        {
            m_properties = null;
            m_client = new Bia();
            m_propertyProvider = props;
            m_log = props.Nv();
        }

        public byte[] x()
        {
            // Settings are built on the first call and reused afterwards; with no provider on that
            // call m_properties stays null, so x needs a provider before setConfigurations reads
            // any setting.
            if (m_properties == null && m_propertyProvider != null)
            {
                m_properties = KerberosProperties.CreateKerberosProperties(m_propertyProvider);
            }

            //Set the configurations for kerberos.
            setConfigurations();
            // Settings must already be in m_client here, because each attempt only adds the KDC
            // host and intermediate hosts before calling A.
            return generateTGTAuthentication();
        }

        public KerberosProperties b()
        {
            KerberosProperties retVal = m_properties;
            return retVal;
        }

        public string I(string kerberosConfigName)
        {
            string retVal = m_client.R(kerberosConfigName);
            return retVal;
        }

        public void iz(int code, string message)
        {
            if (m_log != null)
            {
                m_log.BJ(0, "[Kerberos Log] ", " Error code: " + code + "Error message: " + message);
            }
        }

        public void NT(int logLevel, string message, string category)
        {
            if (m_log != null)
            {
                m_log.BJ(logLevel, "[Kerberos Log] ", message);
            }
        }

        public void SJ(int code, string message)
        {
            if (m_log != null)
            {
                m_log.BJ(3, "[Kerberos Log] ", message);
            }
        }

        private void setConfigurations()
        {
            //Set the Kerberos configurations.
            m_client.p(this);

            // The default Verbosity is 3, so client logging with packet logging is on unless
            // Verbosity is set below 3.
            if (m_properties.getLogLevel() >= 3)
            {
                m_client.R("LogLevel=3");
                m_client.R("LogKerberosPackets=true");
            }

            // Collects a one-line summary of the choices below, written to m_log at level 2.
            Msx kerberosOutput = new Msx();
            kerberosOutput.uo("KerberosUser: ").uo(m_properties.getKerberosUser()).uo(", ");
            kerberosOutput.uo("Kerberos AuthType: ");

            if (m_properties.isUsePlatformKerberosApi())
            {
                m_client.R("UsePlatformKerberosAPI=True");
                kerberosOutput.uo("Platform").uo(", ");
            }

            string kerberosKeytabFile = m_properties.getKerberosKeytabFile();
            string credentialsCacheFile = m_properties.getKerberosTicketCacheFile();

            // A ticket cache that passes both Fe checks wins over a keytab, and the password goes
            // to m_client through Y only when neither applies; with KRB5CCNAME set and a keytab
            // configured, only CredentialsCacheFile is sent.
            if (!Fe.Da(credentialsCacheFile) && Fe.b(credentialsCacheFile))
            {
                m_client.R("CredentialsCacheFile=" + credentialsCacheFile);
                kerberosOutput.uo("Credentials Cache File [")
                    .uo(credentialsCacheFile).uo("], ");
            }
            else if (!Fe.Da(kerberosKeytabFile) && Fe.b(kerberosKeytabFile))
            {
                m_client.R("KerberosKeytabFile=" + kerberosKeytabFile);
                kerberosOutput.uo("Keytab File [")
                    .uo(kerberosKeytabFile).uo("], ");
            }
            else
            {
                m_client.Y(m_properties.getKerberosPassword());
                kerberosOutput.uo("Password").uo(", ");
            }

            string tgsRealm = m_properties.getKerberosServiceRealm();
            string kdcRealm = m_properties.getKerberosRealm();
            string servicePrincipalName = m_properties.getKerberosSpn();

            // A service name without a realm gets the service realm, also sent as TGSRealm, or
            // else the user's realm, so 'svc/h1' with service realm R becomes 'svc/h1@R';
            // KerberosProperties copies the user realm into an empty service realm, so the else
            // branch needs both empty.
            if (servicePrincipalName.IndexOf('@') < 0)
            {
                if (!Fe.Da(tgsRealm))
                {
                    servicePrincipalName = servicePrincipalName + "@" + tgsRealm;
                    m_client.R("TGSRealm=" + tgsRealm);
                }
                else
                {
                    servicePrincipalName = servicePrincipalName + "@" + kdcRealm;
                }
            }

            // The summary shows the name with its realm, but only the part before '@' goes to
            // m_client through k, so 'svc/h1@R' is sent as 'svc/h1'; a name starting with '@' is
            // sent whole.
            kerberosOutput.uo("KerberosServiceSPN: ").uo(servicePrincipalName).uo(", ");

            if (servicePrincipalName.IndexOf('@') > 0)
            {
                servicePrincipalName = servicePrincipalName.Substring(0, servicePrincipalName.IndexOf('@'));
            }

            m_client.k(servicePrincipalName);
            m_client.t(m_properties.getKerberosUser());

            if (m_properties.isUseKerberosTcp())
            {
                m_client.R("USETCP=True");
            }
            else
            {
                m_client.R("USETCP=False");
            }

            if (m_properties.isKerberosForwardable())
            {
                m_client.R("KDCOptions=0x40000000");
            }

            m_client.R("KerberosEncryptionTypes=" + "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5");
            kerberosOutput.uo("Kerberos encryption types: " + "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5");

            if (m_log != null)
            {
                m_log.BJ(2, "[Kerberos]", kerberosOutput.ToString());
            }

            m_client.R("MaxAuthRetryCount=" + KerberosProperties.NUMBER_OF_RETRY);

            // The krb5 configuration file's realms section is consulted only when
            // KerberosIntermediateRealms produced an empty collection; when that property was
            // never set this is null and nothing is sent.
            otM<KerberosIntermediateTgs> intermediateTgsConfigs = m_properties.getKerberosIntermediateTicketGrantingSystems();

            if (intermediateTgsConfigs != null)
            {

                if (intermediateTgsConfigs.Sy() > 0)
                {

                    // Each realm becomes indexed settings: realms A,B with hosts h1,h2 send
                    // IntermediateTGSCount=2, IntermediateTGSRealms[0]=A,
                    // IntermediateTGSKDCHosts[0]=h1, IntermediateTGSKDCPorts[0], and the same for
                    // index 1.
                    m_client.R("IntermediateTGSCount=" + intermediateTgsConfigs.Sy());

                    for (int index = 0; index < intermediateTgsConfigs.Sy(); index++)
                    {

                        KerberosIntermediateTgs c = intermediateTgsConfigs.Ly(index);
                        m_client.R("IntermediateTGSRealms[" + index + "]=" + c.Realm);
                        m_client.R("IntermediateTGSKDCHosts[" + index + "]=" + c.Host);
                        m_client.R("IntermediateTGSKDCPorts[" + index + "]=" + c.Port);
                    }
                }
                else
                {

                    otM<string> intermediateTgsConfigsList = m_properties.getKerberosIntermediateTicketGrantingSystemsList();

                    if (intermediateTgsConfigsList != null && intermediateTgsConfigsList.Sy() > 0)
                    {

                        m_client.R("IntermediateTGSCount=" + intermediateTgsConfigsList.Sy());

                        for (int i = 0; i < intermediateTgsConfigsList.Sy(); i++)
                        {

                            string realm = intermediateTgsConfigsList.Ly(i);
                            // The lookup throws when the realm has no kdc line, so one such realm
                            // stops the whole setup; only the first kdc line of each realm is
                            // used.
                            otM<string> conInfoList = m_properties.getKerberosIntermediateTicketGrantingSystemConfigsList(realm);

                            if (conInfoList != null && conInfoList.Sy() > 0)
                            {

                                // 'host:port' sends realm, host and port for index i, a bare host
                                // leaves the port out, and any other split sends nothing for that
                                // index.
                                string[] host_port = Fe.NF(conInfoList.Ly(0), true, ":");
                                if (host_port.Length == 2)
                                {

                                    m_client.R("IntermediateTGSRealms[" + i + "]=" + intermediateTgsConfigsList.Ly(i));
                                    m_client.R("IntermediateTGSKDCHosts[" + i + "]=" + host_port[0]);
                                    m_client.R("IntermediateTGSKDCPorts[" + i + "]=" + host_port[1]);
                                }
                                else if (host_port.Length == 1)
                                {
                                    m_client.R("IntermediateTGSRealms[" + i + "]=" + intermediateTgsConfigsList.Ly(i));
                                    m_client.R("IntermediateTGSKDCHosts[" + i + "]=" + host_port[0]);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void logDebug(string logMessage, int severity)
        {
            if (m_log != null)
            {
                m_log.BJ(severity, "[Kerberos]", logMessage);
            }
        }

        /// <summary>
        /// Tries the KDC hosts in order, one per pass. With hosts h1,h2 and TCP on, a BRk timeout
        /// on h1 sends USETCP=False and restarts the list, so h1 is retried over UDP. A second
        /// failure only resends USETCP=False and moves on to h2.
        /// </summary>
        private byte[] generateTGTAuthentication()
        {
            if (m_messages != null && m_messages.Sy() > 0)
            {
                using (MkU<string> messageIterator = m_messages.Y())
                {
                    while (messageIterator.MoveNext())
                    {
                        string message = messageIterator.Current;
                        m_client.R(message);
                    }
                }
            }

            bool success = false;
            TgsIterator kdcHosts = new TgsIterator(m_properties.getKerberosKDCHosts());
            TgsIterator intermediateKdcHosts = new TgsIterator(
                    m_properties.getKerberosIntermediateKDCHosts());
            bool transportSwitched = false;
            do
            {
                try
                {
                    tcpAuthentication(kdcHosts, intermediateKdcHosts);
                    success = true;
                }
                catch (Exception e)
                {
                    // Only BRk failures are handled; anything else goes straight back to the
                    // caller of x.
                    if (!(e is BRk))
                    {
                        throw e;
                    }
                    String message = Fe.sL(e);
                    int errCode = ((BRk)e).x();
                    // The TCP property keeps its configured value, so every later non-952 failure
                    // also lands here, but only the first restarts kdcHosts.
                    if (m_properties.isUseKerberosTcp() && errCode != 952)
                    {
                        m_client.R("USETCP=False");
                        if (!transportSwitched)
                        {
                            transportSwitched = true;
                            kdcHosts = new TgsIterator(m_properties.getKerberosKDCHosts());
                        }
                    }
                    else if (!m_properties.isUseKerberosTcp() &&
                              (Fe.q(message, "KRB_ERR_REP_TOO_BIG", true) || Fe.q(message, "KRB_ERR_RESPONSE_TOO_BIG", true)))
                    {
                        // Over UDP a reply-too-big message switches to TCP, again restarting the
                        // host list only on the first switch.
                        m_client.R("USETCP=True");
                        if (!transportSwitched)
                        {
                            transportSwitched = true;
                            kdcHosts = new TgsIterator(m_properties.getKerberosKDCHosts());
                        }
                    }
                    else if (!((errCode == 201 && message.StartsWith("Timeout"))
                              || (errCode == 11001 && (message.StartsWith("System error") && message.EndsWith("No such host is known")))))
                    {
                        // Over UDP only a timeout under 201 or an unknown host under 11001 moves
                        // to the next host; with TCP configured only 952 reaches here, and it is
                        // rethrown.
                        throw e;
                    }
                }
            } while (!success && kdcHosts.hasMore());
            if (!success)
            {
                throw new jt("CoreException",
                          "Kerberos authentication failed.");
            }
            return m_client.f();
        }

        /// <summary>
        /// Serves both transports. intermediateKdcHosts is shared across passes, so its hosts are
        /// set only in the first attempt; with no KDC host left nothing is set and A is not called.
        /// </summary>
        private void tcpAuthentication(TgsIterator kdcHosts,
              TgsIterator intermediateKdcHosts)
        {
            if (kdcHosts.hasMore())
            {
                String pair = kdcHosts.next();
                setKdc(pair);

                while (intermediateKdcHosts.hasMore())
                {
                    String intermediatePair = intermediateKdcHosts.next();
                    setIntermediateKdc(intermediatePair);
                }

                m_client.A();
            }
        }

        // Parse KDC pair for host and port and set up client for the host.
        private void setKdc(string pair)
        {
            int port = 0;
            string[] portPair = Fe.NF(pair, true, ":");

            if (portPair.Length == 2)
            {
                pair = portPair[0].Trim();
                port = Fe.id(portPair[1].Trim(), KerberosProperties.DEFAULT_KDC_PORT);
            }

            // A bare 'kdc1' leaves port at 0, which becomes DEFAULT_KDC_PORT, 88; a split into
            // three or more parts keeps the whole text as the host.
            if (port <= 0)
            {
                port = KerberosProperties.DEFAULT_KDC_PORT;
            }

            m_client.j(pair);
            m_client.O(port);

            logDebug("KDC for Realm "
                    + m_properties.getKerberosRealm() + ": " + pair, 2);
        }

        // Parse KDC pair for host and port and set up client for the host.
        private void setIntermediateKdc(string pair)
        {
            int port = 0;
            string[] portPair = Fe.NF(pair, true, ":");

            if (portPair.Length == 2)
            {
                pair = portPair[0].Trim();
                port = Fe.id(portPair[1].Trim(), KerberosProperties.DEFAULT_KDC_PORT);
            }

            if (port <= 0)
            {
                port = KerberosProperties.DEFAULT_KDC_PORT;
            }

            // Unlike setKdc, host and port go to m_client as TGSKDCHost and TGSKDCPort settings,
            // and the log names the service realm.
            m_client.R("TGSKDCHost=" + pair);
            m_client.R("TGSKDCPort=" + port);

            logDebug("KDC for Realm "
                    + m_properties.getKerberosServiceRealm() + ": " + pair, 2);
        }


        /// <summary>
        /// Forward-only cursor over a host collection from the KerberosProperties getters; hasMore
        /// rereads Sy on each call, and callers must check it before next.
        /// </summary>
        private sealed class TgsIterator
        {
            private int m_index;
            private otM<string> m_items;

            public TgsIterator(otM<string> items)
            {
                m_index = 0;
                this.m_items = items;
            }

            public bool hasMore()
            {
                bool retVal = m_index < m_items.Sy();
                return retVal;
            }

            public string next()
            {
                string current = m_items.Ly(m_index);
                m_index++;
                string retVal = current;
                return retVal;
            }
        }  // end inner class 
    } // end class JDBCKerberosCallback
} // end package evdefen.security.kerberos
