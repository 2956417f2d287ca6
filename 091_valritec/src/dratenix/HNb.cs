/*
 * Gets SPNEGO data for a CRM 2011 organization service. Mq builds K from HNo.L using a value
 * derived from settings k and r, checks the URL, user and password, and then calls
 * RetrieveSpnegoData. That method configures an HUW client with the credentials and authscheme
 * "none", points it at K plus "/XRMServices/2011/Organization.svc", and applies every
 * internalconfig entry. It then fills o either through the client or through a separate helper.
 * The result may be copied to RecordToFile, must split into five ";" parts, and its fourth part
 * becomes G. Mq then writes Q, W, G, o and r into settings and calls Fa.
 */
namespace dratenix {
    internal class HNb : HNo, JC {

        private void RetrieveSpnegoData(HMb settings, string user, string password) {
            HUW client = null;
            string serviceUrl, logSource;
            int logLevel;
            HIT httpSettings;
            int index;
            HUW helper;
            string recordFile, connectionId;
            string[] parts;

            try {
                serviceUrl = this.K + "/XRMServices/2011/Organization.svc";
                logSource = settings.NM(HSf.mS);
                logLevel = HWT.C(settings.NM(HSf.mz), 0);
                httpSettings = settings.Fc();
                HWT.jR(settings.FO(), httpSettings, false);
                httpSettings.SetAttr("user", user);
                httpSettings.SetAttr("password", password);
                httpSettings.SetAttr("authscheme", "none");
                client = new HUW(httpSettings);
                client.x("application/soap+xml");
                client.I(serviceUrl);
                index = 0;
                // Nb gives the count of internalconfig entries and hG fetches each one by index,
                // in order.
                while (index < settings.Nb("internalconfig")) {
                    client.f(settings.hG("internalconfig", index));
                    index++;
                }
                if (!HWT.SK(settings.NM(""))) {
                    this.o = client.f("SpnegoSecurityData");
                }
                else {
                    // The helper is built from FO and is called in the order Q, A, V, with A
                    // supplying o.
                    helper = new HUW(settings.FO());
                    helper.Q();
                    this.o = helper.A();
                    helper.V();
                }
                recordFile = settings.NM("RecordToFile");
                if (!HWT.SK(recordFile)) {
                    HWT.k(this.o, recordFile);
                }
                // A log line is written only when the level from setting mz is at least 3 and a
                // log source is set.
                if (!(logLevel < 3 || logSource == null)) {
                    connectionId = settings.NM("connectionid");
                    HTR.A(logSource).o(3, "[Connection: " + connectionId + "] SPNEGO DATA received.");
                }
                parts = HWT.rl(this.o, ";");
                // Exactly five parts are required; for example, "a;b;c;d;e" sets G to "d", which
                // replaces the timestamp value that Mq stored earlier.
                if (parts.Length != 5) {
                    throw HNW.R("CoreException", "Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.", new object[0]);
                }
                G = parts[3];
            }
            catch (System.Exception ex) {
                string errorType = "CoreException";
                string errorFormat = "Failed to login CRM Server: {0}";
                object[] errorArgs = new object[1];
                errorArgs[0] = HWT.PC(ex);
                throw HNW.R(errorType, errorFormat, errorArgs);
            }
            finally {
                // client stays null if setup fails before it is constructed, so V is called only
                // on a client that exists.
                if (client != null) {
                    client.V();
                }
            }
        }

        public void Mq(HMb settings) {
            this.u(settings);
            string url = settings.NM(HSf.k);
            string user;
            string password;
            string[] timestamps;

            if (HWT.SK(url)) {
                throw HNW.R("CoreException", "The URL attribute is null or empty.", new object[0]);
            }
            this.K = HNo.L(HNo.D(settings.NM(HSf.k), settings.NM(HSf.r)), url);
            user = settings.NM(HSf.T);
            password = settings.NM(HSf.f);
            if (HWT.SK(user)) {
                throw HNW.R("CoreException", "The user attribute is null or empty", new object[0]);
            }
            if (HWT.SK(password)) {
                throw HNW.R("CoreException", "The password attribute is null or empty", new object[0]);
            }
            timestamps = HKC.x();
            G = timestamps[1];
            this.RetrieveSpnegoData(settings, user, password);
            settings.hO(HSf.Yx, Q);
            settings.hO(HSf.YT, this.W);
            settings.hO(HSf.YP, G);
            settings.hO(HSf.Yk, this.o);
            settings.hO(HSf.Yf, r);
            settings.Fa();
        }
    }
}
