/*
 * Runs a REST query. Wf stores the query and its connection, then calls w, Kd, KP and Kv in that
 * order. w fills default metadata, picks the ech path prefix and sets the verb to POST. A
 * subclass's Kd then sets the URL in H, and may set a body in N or change the verb in a. KP sends
 * the request and keeps the response text in X, and Kv reports the result. Every subclass must
 * override Kd, because the base version throws.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml.Xsl;


namespace belmelia {
	internal class Avc : QFF, Yl
	{
        /// <summary>
        /// H holds the URL that KP sends to, a is the verb passed to Qx().k, X is the response
        /// text, and ech is the path prefix set by SetResourcePath.
        /// </summary>
        protected internal string H;
        /// <summary>
        /// This string N hides the inherited QFF.N metadata, which is why subclasses write
        /// ((QFF)this).N to read settings. KP attaches this string to the request.
        /// </summary>
        protected internal string N;
        protected internal string a;
        protected internal string X;
        protected internal string ech;
        protected internal Qvd U;
        protected internal QQU eci;
        protected internal er ecj;
        protected internal dF f;

        public void Wf(QQU query)
        {
            eci = query;
            ecj = (er)query.Ox("connection");

            // w runs first because it fills the url default and ech, which Kd overrides read. It
            // also sets a to POST before Kd may change it.
            this.w(query);
            this.Kd();
            KP();
            this.Kv();
        }

        public virtual void w(QQU query)
        {
            base.D(query);

            er connection = (er)query.Ox("connection");
            SetDefaults(base.N, connection);
            SetResourcePath(connection);
            a = "POST";
        }
        public virtual void Kd()
        {
            throw new OW("500", "Method must be overriden!");
        }
        /**
        This method fills in the common metadata values that are not set.
        */
        private static void SetDefaults(QdM metaData, er connection)
        {
           // AzureEnvironment defaults to GLOBAL and picks the host base through Qzz.j, so url
           // defaults to that base plus v1.0/.
           string azureEnvironment = rH.Do(connection.aI("AzureEnvironment"), "GLOBAL");
           string graphHostBase = Qzz.j(azureEnvironment);
           string defaultUrl = graphHostBase + "v1.0/";
            if (rH.Le(metaData.BI("url"))) metaData.gx("url", defaultUrl);
            if (rH.Le(metaData.BI("odataversion"))) metaData.gx("odataversion", "4.0");
            if (rH.Le(metaData.BI("version"))) metaData.gx("version", "2.0");
            if (rH.Le(metaData.BI("OAuthAuthorizationUrl"))) metaData.gx("OAuthAuthorizationUrl", Qzz.b(azureEnvironment, "common", 1));
            if (rH.Le(metaData.BI("OAuthAccessTokenUrl"))) metaData.gx("OAuthAccessTokenUrl", Qzz.M(azureEnvironment, "common", 1));
            if (rH.Le(metaData.BI("format"))) metaData.gx("format", "JSON");
            // The defaults above only fill unset values, but user and password are removed and the
            // retry header settings are overwritten on every call.
            metaData.BW("user");
            metaData.BW("password");
            metaData.gx("retryHeaderTimeToWaitName", "Retry-After");
            metaData.gx("retryHeaderTimeUnit", "second");
        }

        public virtual void KP()
        {
            QdM metaData = base.N;

            rH.CH(metaData, QzH.i, QzH.v);

            QY httpRequest = new QY(metaData, ez.XM(dsn));
            httpRequest.VG(H);
            httpRequest.h("application/json");
            httpRequest.qy("application/json");
            httpRequest.G("Bearer " + metaData.BI("oauthaccesstoken"));

            if (this.U != null) httpRequest.po(this.U);

            QI httpClient = new QI(httpRequest);
            // this.N is the body string a Kd override may set, not the metadata. It is attached
            // only when rH.Le(this.N) is false.
            if (!rH.Le(this.N)) httpClient.r(this.N);
            // K runs in finally, so the client is released even when the call throws. In that case
            // X keeps its earlier value.
            try
            {
                X = new Qx().k(httpClient, a);
            }
            finally
            {
                httpClient.K();
            }
        }

       /**
        * This method will run following the execution of the query
        */
        public virtual void Kv()
        {
            dsn.gC("Success", "true");
            dsn.mW();
        }

        #region Funtions
        private void SetResourcePath(er connection)
        {
            // App-only authentication is refused when rH.Le holds for both the connection UserId
            // and the userid input. Giving both UserId and GroupId is also refused. Otherwise the
            // prefix is users/<id>/, groups/<id>/ or me/, checked in that order.
            if (UsesAppOnlyAuth(connection) && rH.Le(connection.aI("UserId")) && rH.Le(dsn.mT().BI("userid")))
            {
                throw AvY.M("500", "Required Input or Connection Property: [{0}] is missing, or not supported by this query.", "UserId");
            }
            if (!rH.Le(connection.aI("UserId")) && !rH.Le(connection.aI("GroupId")))
            {
                throw AvY.M("500", "Only one of the properties UserId or GroupId should be specified in the connection string.");
            }
            if (!rH.Le(connection.aI("UserId"))) ech = "users/" + connection.aI("UserId") + "/";
            else if (!rH.Le(connection.aI("GroupId"))) ech = "groups/" + connection.aI("GroupId") + "/";
            else ech = "me/";
        }
        private static bool UsesAppOnlyAuth(er connection)
        {
            bool retval = rH.Dm(connection.aI("oauthgranttype"), "CLIENT") || rH.Dm(connection.aI(""), "AzureServicePrincipal") || rH.Dm(connection.aI(""), "AzureServicePrincipalCert");
            return retval;
        }
        #endregion

        public string WI()
        {
            string retval = null;
            return retval;
        }
	}
}
