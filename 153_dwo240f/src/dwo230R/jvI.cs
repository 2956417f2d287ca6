/*
 * Wraps a jvF client as a SharePoint storage connector. The constructor does all of the client
 * setup from the jvx settings: it requires a base URL, picks an auth scheme from the edition and
 * authscheme values, supplies either cookies or user and password, then runs four jOx steps. Later
 * methods reuse that one client and flip its AllowTransferEventOnly and StoreDocumentList flags
 * around single jOx.F calls. Copy, move and upload always throw ye.
 */
using System;

namespace dwo230R
{
    class jvI : jOR, WI
    {
        private readonly jvx settings;
        private readonly jvW context;
        /// <summary>
        /// Built once in the constructor and shared by every method, so flag changes made by one
        /// call carry over to the next.
        /// </summary>
        private readonly jvF client;

        public jvI(jvx connectionSettings, jvW storageContext)
        {
            settings = connectionSettings;
            context = storageContext;
            client = new jvF(settings);
            client.uc("AllowTransferEventOnly=true");
            client.uc("TransferredDataLimit=10000000");

            string user = settings.Q("user");
            string password = settings.Q("password");
            string userStorageBaseURL = settings.Q("StorageBaseURL");
            // A missing or empty base URL stops construction before any auth or credential setup
            // happens.
            if(KK.aG(userStorageBaseURL))
            {
                throw new MelmeTro.RSBException("", "StorageBaseURL is required to connect to SharePoint SOAP service!");
            }
            bool useSsoAuth = KK.Rk(settings.Q("UseSSO"), false);

            string sPEdition = KK.Rx(settings.Q("sharepointedition"), "SharepointOnline");
            // Lowercasing makes the comparisons below case-insensitive; for example "NTLM" becomes
            // "ntlm" and selects AuthScheme.Ntlm.
            string authScheme = KK.Rx(settings.D("authscheme"), "None").ToLower();
            // The authscheme value only counts for the on-premise edition; any other edition
            // always gets SharePointOnline. An unrecognised scheme, or "forms", leaves client.C
            // uncalled.
            if (KK.Rd(sPEdition, "SharepointOnPremise"))
            {
                if (authScheme.Equals("basic"))
                {
                    client.C(AuthScheme.Basic);
                }
                else if (authScheme.Equals("digest"))
                {
                    client.C(AuthScheme.Digest);
                }
                else if (authScheme.Equals("proprietary"))
                {
                    client.C(AuthScheme.Proprietary);
                }
                else if (authScheme.Equals("none"))
                {
                    client.C(AuthScheme.None);
                }
                else if (authScheme.Equals("ntlm"))
                {
                    client.C(AuthScheme.Ntlm);
                }
                else if (authScheme.Equals("negotiate"))
                {
                    client.C(AuthScheme.Negotiate);
                    // Negotiate also turns on NTLM fallback and pre-authentication, and retries on
                    // status 415.
                    client.uc("AllowNTLMFallback=True");
                    client.uc("PreAuthenticate=True");
                    client.uc("RetryErrorCodes=415");
                }
                else if (authScheme.Equals("forms"))
                {
                    client.uc("FormBasedAuth=True");
                }
            }
            else
            {
                client.C(AuthScheme.SharePointOnline);
            }
            client.uc("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
            client.D(userStorageBaseURL);
            client.sf(storageContext);
            if (useSsoAuth)
            {
                client.uc("SPOnlineSSO=true");
                client.uc("FollowRedirects=1");
            }
            

            string cookies = settings.Q("cookies");
            // A non-empty cookies value replaces user and password, so R and g are never called in
            // that case. Cookies go in as httpcookies only for on-premise with SSO; every other
            // case uses SPOnlineSecurityCookies.
            if (!KK.aG(cookies))
            {
                if (KK.Rd(sPEdition, "SharepointOnPremise") && useSsoAuth)
                {
                    client.uc("httpcookies=" + cookies);
                }
                else
                {
                    client.uc("SPOnlineSecurityCookies=" + cookies);
                }
            }
            else
            {
                client.R(user);
                client.g(password);
            }

            // These run only after the auth scheme, URL and credentials are already set on the
            // client.
            jOx.U(client, settings);
            jOx.M(client, settings);
            jOx.R(client, settings);
            jOx.F(client, settings);
        }
        /// <summary>
        /// The finally block leaves AllowTransferEventOnly false, whether jOx.F returns or throws.
        /// </summary>
        public void sB(jvR resource)
        {
            try
            {
                client.uc("AllowTransferEventOnly=true");
                jOx.F(client, context, resource);
            }
            finally
            {
                client.uc("AllowTransferEventOnly=false");
            }
        }

        /// <summary>
        /// Document-list storing is on only for this call. The finally block restores
        /// StoreDocumentList=false and AllowTransferEventOnly=true even if jOx.F throws.
        /// </summary>
        public jpv sK(jvR resource)
        {
            try
            {
                client.uc("StoreDocumentList=true");
                client.uc("AllowTransferEventOnly=false");
                return jOx.F(client, settings, context, resource.g());
            }
            finally
            {
                client.uc("StoreDocumentList=false");
                client.uc("AllowTransferEventOnly=true");
            }
        }

        /// <summary>
        /// The null check lets a connector built without a storage context still reach client.cK().
        /// </summary>
        public void ch()
        {
            if (context != null)
            {
                context.U();
            }

            client.cK();
        }

        public bool su(jvR resource)
        {
            try
            {
                string path = resource.g();
                // "docs/a.txt" becomes "/docs/a.txt", which puts lastSlash at 5. jNR.L gets
                // positions 0 to 5 and jNR.C gets everything from 6. A path ending in "/" gives an
                // empty file name.
                if (!path.StartsWith("/"))
                {
                    path = "/" + path;
                }
                int lastSlash = path.LastIndexOf("/");

                string remoteDir = jNR.L(path, 0, lastSlash);
                string remoteFile = (lastSlash + 1) == path.Length ? "" : jNR.C(path, lastSlash + 1);

                client.nl(remoteDir);
                client.F(remoteFile);

                
                return true;
            }
            catch (System.Exception e)
            {
                jvp.A(settings.iF(), e);
                return false;
            }
        }

        public void iP(jvR source, jvR destination)
        {
            throw new ye("The 'COPY' operation is not supported for this storage.");
        }

        public void iB(jvR source, jvR destination)
        {
            throw new ye("The 'MOVE' operation is not supported for this storage.");
        }

        public void iK(jvR resource, NxO data)
        {
            throw new ye("The 'UPLOAD' operation is not supported for this storage.");
        }

        /// <summary>
        /// Like ch, but calls W on the context and disposes the client, so the connector is no
        /// longer usable afterwards.
        /// </summary>
        public void rx()
        {
            if (context != null)
            {
                context.W();
            }

            client.Dispose();
        }

        public static jve[] g()
        {
            return new jve[] { jve.SharePoint };
        }
    }
}
