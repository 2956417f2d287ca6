/*
 * Turns the Kerberos settings produced by CU.x(desc) into a series of "Name=Value" and typed
 * entries on a KMx object. It then tries pairs of user-realm and service-realm KDC hosts until
 * ini.B() succeeds, and returns the bytes from ini.n(). kdcConfig is created lazily and reused,
 * and ini gathers every setting across the calls. Trace must call handleConfigOptions before
 * doConfigOptions and BinaryOption, because both of those read kdcConfig without checking it for
 * null.
 */
using System;
using System.Collections.Generic;

namespace InProcessKB
{
    //
    // KerberosSSPI
    //
    // Utility to configure and run the Kerberos negotiation
    //
    internal class KerberosSSPI : CP
    {
        /// <summary>
        /// Null until handleConfigOptions first runs with a non-null desc; after that the same
        /// instance is reused.
        /// </summary>
        CU kdcConfig;
        KMx ini;
        /// <summary>
        /// Extra entries that BinaryOption passes to ini.s after all options from doConfigOptions
        /// have been set.
        /// </summary>
        OGI<string> fevInis;
        RI desc;

        // Debug trace
        tj debugX;

        // Constructor


        public KerberosSSPI(RI desc)
        {
            kdcConfig = null;
            ini = new KMx();

            this.desc = desc;
            debugX = desc.dW();
        }
        //
        // Trace
        //
        public byte[] Trace()
        {
            // The order matters: kdcConfig must exist before doConfigOptions reads it, and the KDC
            // attempts in BinaryOption need every option already set.
            handleConfigOptions();
            doConfigOptions();

            byte[] LBB = BinaryOption();
            return LBB;
        }
        public CU GetKdcConfig()
        {
            handleConfigOptions();
            CU result = kdcConfig;
            return result;
        }
        public string ToLocalValue(string key)
        {
            string value = ini.s(key);
            return value;
        }

        public void MY(int level, string aKey)
        {
            // The level value only appears in the message text; the trace itself is always written
            // at level 0.
            if (debugX != null)
                debugX.f(0, dW.D, "Error code: " + level + "Error message: " + aKey);
        }
        public void MV(int level, string aValue)
        {
            if (debugX != null)
                debugX.f(3, dW.D, aValue); // Small debug info
        }
        /// <summary>
        /// Only aKey is traced, at the caller's level.
        /// </summary>
        public void i(int level, string aKey, string aValue)
        {
            if (debugX != null)
            {
                debugX.f(level, dW.D, aKey);
            }
        }
        //
        // handleConfigOptions
        //
        CU handleConfigOptions()
        {
            // Builds the settings object at most once; later calls return the cached one, even if
            // desc has changed meanwhile.
            if (kdcConfig == null && desc != null)
            {
                this.kdcConfig = CU.x(desc);
            }
            CU result = kdcConfig;
            return result;
        }
        //
        // doConfigOptions
        //
        void doConfigOptions()
        {
            ini.y(this);

            // A T() value of 3 or more also turns on detailed logging and packet logging.
            if (kdcConfig.T() >= 3)
            {

                ini.s("LogLevel=3");
                ini.s("LogKerberosPackets=true");
            }

            hdR dbgOutput = new hdR();

            // Display relevent options passed in
            dbgOutput.GM("KerberosUser: ").GM(kdcConfig.s()).GM(", ").
                GM("Kerberos AuthType: ");

            if (kdcConfig.n())
            {
                ini.s("UsePlatformKerberosAPI=True");
                dbgOutput.GM("Platform").GM(", ");
            }

            string keytabF = kdcConfig.I();
            string cacheF = kdcConfig.j();


            // Check whether we are using a keytab file...


            if (!jF.oI(cacheF) && jF.s(cacheF))
            {
                // Only the first branch whose test passes is used, so a cache file outranks a
                // keytab file. When neither applies, the value from kdcConfig.L() is given to
                // ini.n.
                ini.s("CredentialsCacheFile=" + cacheF);
                dbgOutput.GM("Credentials Cache File [").GM(cacheF).GM("], ");
            }
            else if (!jF.oI(keytabF) && jF.s(keytabF))
            {
                ini.s("KerberosKeytabFile=" + keytabF);
                dbgOutput.GM("Keytab File [").GM(keytabF).GM("], ");
            }
            else
            {

                ini.n(kdcConfig.L());
                dbgOutput.GM("Password").GM(", ");
            }

            //
            // Check SPN

            string userrealm = kdcConfig.m();    // User realm
            string tgsrealm = kdcConfig.r();    // Service realm

            string krbserviceSPN = kdcConfig.v();

            if (krbserviceSPN.IndexOf('@') < 0)
            {
                if (!jF.oI(tgsrealm))
                {
                    krbserviceSPN = krbserviceSPN + '@' + tgsrealm;
                    ini.s("TGSRealm=" + tgsrealm);
                }
                else
                {
                    krbserviceSPN = krbserviceSPN + '@' + userrealm;
                }
            }
            dbgOutput.GM("KerberosServiceSPN: ").GM(krbserviceSPN).GM(", ");

            // Finally remove the realm part since it's not expected when setting the service principal.
            if (krbserviceSPN.IndexOf('@') > 0)
                krbserviceSPN = hdP.h(krbserviceSPN, 0, krbserviceSPN.IndexOf('@'));
            // The realm was added so the trace above shows the full SPN; only the part before '@'
            // is passed on. An '@' at index 0 fails the > 0 test and leaves the string as it is.
            ini.B(krbserviceSPN);

            ini.p(kdcConfig.s());

            ini.T(kdcConfig.h());

            // The retry count is written only when it is positive, so zero or negative values are
            // left out.
            if (kdcConfig.F() > 0)
            {
                ini.s("MaxAuthRetryCount=" + kdcConfig.F());
            }

            if (kdcConfig.D())
            {
                // USETCP is always written, so Try can later overwrite it with the opposite
                // transport.
                ini.s("USETCP=True");
            }
            else
            {
                ini.s("USETCP=False");
            }

            // Check KDCOptions
            if (kdcConfig.p())
            {
                ini.s("KDCOptions=0x40000000");
            }

       
            // When jF.oI holds for the encryption types, kdcConfig is updated with the UO() value
            // first. The value written and traced below is therefore the updated one.
            if (jF.oI(kdcConfig.x()))
                kdcConfig.n(kdcConfig.UO());
            ini.s("KerberosEncryptionTypes=" + kdcConfig.x());
            dbgOutput.GM("Kerberos encryption types: " + kdcConfig.x());

            if (debugX != null)
                debugX.f(2, dW.D, dbgOutput.ToString()); // Small debug info

            OGI<RealmRoute> intKDC = kdcConfig.UT();
            if (intKDC != null && intKDC.fU() > 0)
            {
                // The count is written first, then three indexed entries per route, starting at
                // index 0.
                ini.s("IntermediateTGSCount=" + intKDC.fU());
                for (int i = 0; i < intKDC.fU(); i++)
                {
                    RealmRoute rm = intKDC.US(i);
                    ini.s("IntermediateTGSRealms[" + i + "]=" + rm.E);
                    ini.s("IntermediateTGSKDCHosts[" + i + "]=" + rm.M);
                    ini.s("IntermediateTGSKDCPorts[" + i + "]=" + rm.u);

                    if (debugX != null)
                        debugX.f(3, dW.D, "Config intermediate realm {0}, Host: {1}:{2}.", rm.E, rm.M, jF.tu(rm.u)); // Small debug info
                }
            }
        }
        void Log(string aMsg, int anErrorCode)
        {
            if (debugX != null)
                debugX.f(anErrorCode, dW.D, aMsg);
        }
        private byte[] BinaryOption()
        {

            if (fevInis != null && fevInis.fU() > 0)
            {
                for (int i = 0; i < fevInis.fU(); i++)
                {
                    ini.s(fevInis.US(i));
                }
            }

            IList<string> user_kdcs = kdcConfig.Uh();
            IList<string> serv_kdcs = kdcConfig.UE();

            if (debugX != null)
            {
                debugX.f(3, dW.D, "User's KDC List: {0}.", jF.VA(";", user_kdcs));
                debugX.f(3, dW.D, "Service's KDC List: {0}.", jF.VA(";", serv_kdcs));
            }

            Exception lastErr = null;

            // When jF.ot holds for the user and service realms, each user KDC serves both roles.
            // Otherwise every user KDC is paired with every service KDC, stopping at the first
            // success. With users [A,B] and services [X,Y], the order is A/X, A/Y, B/X, B/Y.
            bool useUserKDC = jF.ot(kdcConfig.m(), kdcConfig.r());

            if (useUserKDC)
            {

                foreach (string kn in user_kdcs)
                {

                    lastErr = Try(kn, kn);
                    if (lastErr == null)
                        break;
                }
            }
            else
            {

                foreach (string kn in user_kdcs)
                {

                    bool mutex = false;
                    foreach (string cn in serv_kdcs)
                    {

                        lastErr = Try(kn, cn);
                        if (lastErr == null)
                        {
                            mutex = true;
                            break;
                        }
                    }
                    if (mutex)
                        break;
                }

            }
            // Only the failure from the last pair tried is kept. If the KDC lists are empty,
            // lastErr stays null and ini.n() is called without any attempt.
            if (lastErr != null)
                throw new tW("CoreException", "Kerberos authentication failed.", lastErr);

            byte[] outB = ini.n();
            return outB;
        }
        Exception Try(string userKDC, string svcKDC)
        {
            addUserKDC(userKDC);
            addSvcKDC(svcKDC);
            // ini.B() runs at most twice per pair, and any exception leads to the second attempt.
            // Some KQB errors also switch transport first: from TCP to UDP when T() is not 952,
            // and from UDP to TCP for a response-too-big message. The test reads kdcConfig.D(),
            // not the USETCP value currently set.
            int nRetry = 2;


            Exception result = null;

            for (; nRetry > 0; --nRetry)
            {
                try
                {

                    ini.B();
                    // This clears a failure from the first attempt, so success on the retry
                    // returns null.
                    result = null;
                    break;
                }
                catch (Exception exc)
                {
                    result = exc;

                    if (debugX != null)
                        debugX.f(3, dW.D, "Received Exception: " + jF.na(exc));

                    if (exc is KQB)
                    {
                        String errMsg = jF.na(exc);
                        int retVal = ((KQB)exc).T();

                        if (kdcConfig.D())
                        {
                            if (retVal != 952)
                            {
                                ini.s("USETCP=False");
                                continue;  // retry with it
                            }
                        }
                        else
                        {
                            if (jF.bJ(errMsg, "KRB_ERR_REP_TOO_BIG", true) ||
                                jF.bJ(errMsg, "KRB_ERR_RESPONSE_TOO_BIG", true))
                            {
                                ini.s("USETCP=True");
                                continue;  // retry with it	
                            }
                        }
                    }
                }
            }

            Exception outEr = result;
            return outEr;
        }
        void addUserKDC(string hostPortNum)
        {

            // When jF.bF returns exactly two parts, the host and port are taken from them;
            // otherwise the whole string is the host. A port of 0 or less falls back to 88, so
            // "kdc1:750" gives port 750 and "kdc1:0" gives 88.
            int portN = 0;
            string[] PrN = jF.bF(hostPortNum, true, ":");
            if (PrN.Length == 2)
            {
                hostPortNum = PrN[0].Trim();
                portN = jF.oX(PrN[1].Trim(), 88);

            }
            if (portN <= 0)
                portN = 88;
            ini.m(hostPortNum);
            ini.h(portN);
            Log("Using KDC for User Realm " + kdcConfig.m() + ": " + hostPortNum, 2);
        }
        void addSvcKDC(string hostPortNum)
        {
            int portN = 0;
            string[] PrN = jF.bF(hostPortNum, true, ":");
            if (PrN.Length == 2)
            {
                hostPortNum = PrN[0].Trim();
                portN = jF.oX(PrN[1].Trim(), 88);

            }
            if (portN <= 0)
                portN = 88;
            // Unlike the user KDC, which is set through ini.m and ini.h, the service KDC is stored
            // as text entries. Each call to Try overwrites them.
            ini.s("TGSKDCHost=" + hostPortNum);
            ini.s("TGSKDCPort=" + portN);
            Log("Using KDC for Service Realm " + kdcConfig.r() + ": " + hostPortNum, 2);
        }
    }
}
