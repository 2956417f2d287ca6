/*
 * Runs storage-service operations: copying an object, downloading one object or a filtered
 * listing, and downloading a torrent. It also holds a request handler that adds signing headers, a
 * reader for profile configuration files, a logging base for client callbacks, and static helpers
 * that set up an SJy client. Each TT entry point reads its settings from evt.CK() and hands them,
 * with the connection settings from evt.CT(), to nS.ej. It then resolves region and URL through
 * kEy, writing them back into the same settings with nd. Those settings are then read by kdI.t or,
 * through evt.fq/fz/ox, by a kdF or kdx handler.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Drawing;
using System.Net.Sockets;
namespace sx200R {
    /// <summary>
    /// Copies an object between buckets through an SJy client that is configured from the merged
    /// settings.
    /// </summary>
    internal  class kEZ : Gm {
        public  void TT(FJw evt) {
            FTQ settings = evt.CK();
            nS.ej(evt.CT(), settings, false);
            string customUrl = settings.Ap("CustomURL");
            string sourceBucket = evt.xR("bucketsource");
            string sourceObject = evt.xR("objectsource");
            string destinationBucket = evt.xR("bucketdestination");
            string destinationObject = evt.xR("objectdestination");
            int serviceProvider = nS.KJ(settings.Ap("ServiceProvider"), 0);
            SJy client = new SJy();
            client.EP(nS.Kd(settings.Ap("usevirtualhosting"), true));
            client.B(sourceBucket);
            // The settings bucket is switched to the destination before kEy.a runs, so the region
            // lookup and signature are made for the destination bucket, not the source.
            settings.nd("bucket", destinationBucket);
            string region, url;
            if(serviceProvider == 255) {
                region = "";
                url = kEy.v(region, customUrl, serviceProvider);
            }
            else {
                region = kEy.a(evt, settings);
                settings.nd("Region", region);
                url = "https://" + kEy.v(region, customUrl, serviceProvider);
            }
            settings.nd("url", url);
            // kdI.t reads the Region and url values written just above, so it must run after them.
            kdI.t(settings, client);
            // An empty destination object name keeps the source name, so only the bucket changes.
            if(nS.Qh(destinationObject)) {
                destinationObject = sourceObject;
            }
            client.t(sourceObject, destinationBucket, destinationObject);
            evt.fV("status", "success");
            evt.CM();
        }
        public  string Tu() {
            string result = "";
            return result;
        }
    }
    /// <summary>
    /// Downloads either one named object or every listed object whose size and last-modified date
    /// pass the filters in fs; the fields carry per-call state from TT into fs.
    /// </summary>
    internal  class kdB : Gm, xl {
        //Members
        private FJw evt;
    
        private FTQ settings;
    
        /// <summary>
        /// Only meaningful when hasStartDate is true; the flags record whether each bound was
        /// given, because an unset pm is never compared.
        /// </summary>
        private pm startDate;
    
        private pm endDate;
    
        private bool hasStartDate;
    
        private bool hasEndDate;
    
        /// <summary>
        /// Base folder for downloads; each target becomes localFolderPath + "/" + object name.
        /// </summary>
        private string localFolderPath;
    
        private TQ connection;
    
        public  void TT(FJw evt) {
            this.evt = evt;
            settings = evt.CK();
            nS.ej(evt.CT(), settings, false);
            connection = (TQ)this.evt.Ab("CONNECTION");
            string customUrl = settings.Ap("CustomURL");
            string objectName = settings.Ap("object");
            string startDateText = settings.Ap("updatedstartdate");
            string endDateText = settings.Ap("updatedenddate");
            localFolderPath = settings.Ap("localfolderpath");
            if(!nS.Qh(startDateText)) {
                startDate = pm.N(startDateText);
                hasStartDate = true;
            }
            if(!nS.Qh(endDateText)) {
                endDate = pm.N(endDateText);
                hasEndDate = true;
            }
            int serviceProvider = nS.KJ(settings.Ap("ServiceProvider"), 0);
            // A byte range is passed on only when the end is positive and above the start: start
            // 100, end 499 gives "100-499", while end 0 or an end of 50 with start 100 sends no
            // range.
            long rangeStart = nS.Kn(settings.Ap("byterangestart"), 0), rangeEnd = nS.Kn(settings.Ap("byterangeend"), 0);
            if(rangeEnd > 0 && rangeEnd > rangeStart) {
                settings.nd("range", rangeStart + "-" + rangeEnd);
            }
            string region, url;
            if(serviceProvider == 255) {
                region = "";
                url = kEy.v(region, customUrl, serviceProvider);
            }
            else {
                region = kEy.a(this.evt, settings);
                settings.nd("Region", region);
                url = "https://" + kEy.v(region, customUrl, serviceProvider);
            }
            settings.nd("url", url);
            // With no object name the listing handler kdw runs and this instance goes along as the
            // xl callback, so fs handles each returned item.
            if(nS.Qh(objectName)) {
                evt.ox(new kdw(), settings, this);
            }
            else {
                // Status is set to success before the download is dispatched.
                this.evt.fV("status", "success");
                // EncodeFilename defaults to true and then the local name is encoded by nS.Qx;
                // folders are created only when encoding is off and CreateFoldersOnDownload is on.
                if(nS.Kd(connection.oT("EncodeFilename"), true)) {
                    objectName = nS.Qx(objectName);
                }
                else if(nS.Kd(connection.oT("CreateFoldersOnDownload"), false)) {
                    // The full local path is split on "/" and rejoined without its last segment to
                    // get the parent folder, e.g. "C:/dl/logs/a.txt" gives "C:/dl/logs".
                    string[] pathParts = nS.HT(localFolderPath + "/" + objectName, "/");
                    string folder = nS.p("/", pathParts, 0, pathParts.Length - 1);
                    // A pG from folder creation is swallowed, so the download is still attempted.
                    try {
                        nS.F(folder);
                    }
                    catch(pG) {
                    }
                }
                settings.nd("localfile", localFolderPath + "/" + objectName);
                evt.fq(new kdx(), settings);
            }
        }
        public  string Tu() {
            string result = "";
            return result;
        }
        /// <summary>
        /// Called once per listed item and reuses the shared settings object, overwriting localfile
        /// and object each time.
        /// </summary>
        public  void fs(FTQ item) {
            // Items whose size is zero or does not parse (KJ returns the default 0) are skipped
            // entirely.
            if(nS.KJ(item.Ap("size"), 0) > 0)
            {
                // kEO.J is run for each item before its download.
                kEO.J(evt, this.settings, (TQ)evt.Ab("connection"));
                pm lastModified = pm.N(item.Ap("lastmod"));

                // Local names from a listing are always encoded with nS.Qx, regardless of the
                // EncodeFilename setting used for a single object.
                this.settings.nd("localfile", localFolderPath + "/" + nS.Qx(item.Ap("object")));
                this.settings.nd("object", item.Ap("object"));

                // Both bounds are inclusive, as compared by PN. When both are set, an item outside
                // the range is skipped and none of the later branches run; with neither set, every
                // sized item is downloaded.
                if(hasEndDate && hasStartDate)
                {
                    if(lastModified.PN(startDate) >= 0 && lastModified.PN(endDate) <= 0)
                    {
                        evt.fz(new kdx(), this.settings);
                    }
                }
                else if(hasEndDate && lastModified.PN(endDate) <= 0)
                {
                    evt.fz(new kdx(), this.settings);
                }
                else if(hasStartDate && lastModified.PN(startDate) >= 0)
                {
                    evt.fz(new kdx(), this.settings);
                }else if(!hasEndDate && !hasStartDate) evt.fz(new kdx(), this.settings);
            }
        }
    }
    //DownloadTorrent triggers this.
    internal  class kdQ : Gm {
        /// <summary>
        /// Downloads the torrent file for an object into the local folder and reports success.
        /// </summary>
        public  void TT(FJw evt) {
            FTQ settings = evt.CK();
            nS.ej(evt.CT(), settings, false);
            // One timestamp is used for both the signature and the x-amz-date header, so the two
            // match.
            pm date = pm.g();
            string customUrl = settings.Ap("CustomURL");
            int serviceProvider = nS.KJ(settings.Ap("ServiceProvider"), 0);
            string region = "";
            // For a custom endpoint (255) the region stays empty and no lookup request is made.
            if(serviceProvider != 255) {
                region = kEy.a(evt, settings);
                settings.nd("Region", region);
            }
            string url;
            // With a session token, the URL is built directly with the "torrent" query and the
            // token is sent as a header. Otherwise a signature is made, and kEy.Q writes the
            // request URL into settings as a side effect.
            if(!nS.Qh(settings.Ap("SecurityToken"))) {
                settings.nd("x-amz-security-token", settings.Ap("SecurityToken"));
                url = kEy.B(region, customUrl, nS.Kd(settings.Ap("usevirtualhosting"), true), settings.Ap("object"), settings.Ap("bucket"), "torrent", serviceProvider);
            }
            else {
                // CreateSignature only checks the operation string against "bucketslocation", so
                // here the query name comes from the apiTableName setting.
                string signature = kEy.Q(settings, "?torrent=", date);
                url = settings.Ap("url");
                settings.nd("x-amz-date", date.lE(""));
                settings.nd("authtoken", signature);
            }
            string torrentName = settings.Ap("object");
            // The object's extension is replaced with ".torrent", e.g. "video.mp4" becomes
            // "video.torrent".
            torrentName = nS.PQ(torrentName, nS.r(torrentName), ".torrent");
            settings.nd("localfile", settings.Ap("localfolderpath") +"/"+ nS.Qx(torrentName));
            settings.nd("url", url);
            settings.nd("repeatelementxpath", "/json");
            settings.nd("requesttype", "get");
            // kdF reads x-amz-date, authtoken and the token from these settings when it builds the
            // request headers.
            evt.fq(new kdF(), settings);
            evt.fV("Status", "Success");
            evt.CM();
        }
        public  string Tu() {
            string result = "";
            return result;
        }
    }
    /// <summary>
    /// REST handler for the storage requests: it picks the response receiver, adds signing headers,
    /// sets the authorization token and maps failures to exceptions.
    /// </summary>
    internal  class kdF : kpS {
        /// <summary>
        /// Creates the receiver for the response of the REST request
        /// </summary>
        /// <returns>The receiver object</returns>
        public override kpQ yp() {
            // A torrent download gets a kpm receiver with S(false); every other operation gets a
            // kpZ receiver.
            if(nS.KR(J.Cf().Ap("operationname"), "downloadobjecttorrent")) {
                kpm receiver = new kpm(this.J);
                receiver.S(false);
                return receiver;
            }
            return new kpZ(this.J);
        }
        public override void yG() {
            string payload = this.J.xR("Payload");
            if(nS.Qh(payload)) {
                payload = "";
            }
            ctr.J("x-amz-date", this.J.xR("x-amz-date"));
            // The payload hash must be taken over the same text that was signed; a missing Payload
            // is hashed as the empty string, as in kEy.CreateSignature.
            ctr.J("x-amz-content-sha256", kdd.ys(payload));
            // The x-amz-security-token setting wins; securitytoken is used only when the first is
            // empty.
            if(!nS.Qh(this.J.xR("x-amz-security-token"))) {
                ctr.J("x-amz-security-token", this.J.xR("x-amz-security-token"));
            }else if(!nS.Qh(this.J.xR("securitytoken"))) {
                ctr.J("x-amz-security-token", this.J.xR("securitytoken"));
            }
        }
        public override void wG(Exception error) {
            // A 404 status is reported as not found even when error is null.
            if(ctq.D() == 404) {
                throw new Av("The resource you tried to select was not found");
            }
            // Any other error becomes a 500 error carrying FCB.U's text of it; with no error and
            // no 404, nothing is thrown.
            if(error != null) {
                throw kEw.h("500", FCB.U(error));
            }
        }
        /// <summary>
        /// The precomputed signature from kEy is applied only when one was stored.
        /// </summary>
        public override void yH() {
            if(!nS.Qh(this.J.xR("authtoken"))) {
                ctr.Z(this.J.xR("authtoken"));
            }
        }
    }
    /// <summary>
    /// Static constants: XPath locations of the error code and message in an ErrorResponse
    /// document, and two namespace declaration snippets, one with prefix amz and one without a
    /// prefix.
    /// </summary>
    internal  class kdS {
        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        private kdS() {
        }
        public static String[] g;
        public static String[] h;
        public static String c;
        public static String J;
        static kdS() {
            g = new String[] { "/ErrorResponse/Error/Code" };
            h = new String[] { "/ErrorResponse/Error/Message" };
            c = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
            J = "<ns name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
        }
    }
    /// <summary>
    /// Loads named profiles from a configuration file once, at construction, and exposes them
    /// through U().
    /// </summary>
    internal  class kdJ {
        public kdJ(string awsConfigurationLocation) {
            this.configurationLocation = awsConfigurationLocation;
            this.Read();
        }
        private readonly string configurationLocation;
        private long configurationFileTime;
        private void Read() {
            // A missing file throws pG before anything is parsed.
            if(!nS.U(this.configurationLocation)) {
                throw new pG("AWSConfigurationReader", "Can't find configuration file in " + this.configurationLocation);
            }
            nn configuration = nn.h(this.configurationLocation);
            try {
                // The file time is recorded if it can be read; an IOException leaves it at 0 and
                // does not stop loading.
                this.configurationFileTime = nS.J(this.configurationLocation);
            }
            catch(System.IO.IOException) {
            }
            // Profiles with an empty name are skipped.
            foreach(string profileName in configuration.t()) {
                if(nS.Qh(profileName)) {
                    continue;
                }
                kdJ.XW profile = new kdJ.XW();
                foreach(string key in configuration.g(profileName)) {
                    // Keys listed in settingNames are stored under their mapped setting name, e.g.
                    // aws_access_key_id becomes AccessKey; other keys are dropped, apart from the
                    // credential_source case below.
                    if(settingNames.ContainsKey(key)) {
                        profile.g(settingNames.h(key), configuration.X(profileName, key));
                        continue;
                    }
                    // A credential_source of Ec2InstanceMetadata is turned into UseEC2Roles=true.
                    if("credential_source".Equals(key) && nS.KR("Ec2InstanceMetadata", configuration.X(profileName, key))) {
                        profile.g("UseEC2Roles", "true");
                    }
                }
                profiles.B(profileName, profile);
            }
        }
        private readonly FFT<string, kdJ.XW> profiles = new FFT<string, kdJ.XW>();
        public FFT<string, kdJ.XW> U() {
            return profiles;
        }
        /// <summary>
        /// Key-value store for a single profile's settings.
        /// </summary>
        public sealed  class XW {
            /// <summary>
            /// Associates the given value with the given key.
            /// </summary>
            /// <param name="key">The key </param>
            /// <param name="value">The value </param>
            public void g(string key, string value) {
                this.values.B(key, value);
            }
            private readonly FFT<string, string> values = new FFT<string, string>();
            /// <summary>
            /// Returns the value associated with the given key
            /// </summary>
            /// <param name="key">The key</param>
            /// <returns>Value associated </returns>
            public string h(string key) {
                string value = this.values.h(key);
                return value;
            }
        }
        /// <summary>
        /// Maps configuration-file key names to the setting names the rest of the code reads.
        /// </summary>
        private static FFT<string, string> settingNames;
        static kdJ(){
            settingNames = new FFT<string, string>();
            settingNames.B("aws_access_key_id", "AccessKey");
            settingNames.B("aws_secret_access_key", "SecretKey");
            settingNames.B("aws_session_token", "SecurityToken");
            settingNames.B("role_arn", "RoleARN");
            settingNames.B("mfa_serial", "MfaSerialNumber");
        }
    }
    /// <summary>
    /// Runs kEO.X, then runs kEO.U only when neither RoleARN nor AWSRoleARN is set on the
    /// connection.
    /// </summary>
    internal  class kdO : Gm {
        public  void TT(FJw evt) {
            TQ connection = (TQ)evt.Ab("connection");
            FTQ settings = evt.CK();
            nS.ej(evt.CT(), settings, false);
            kEO.X(evt, settings, connection);
            if(nS.Qh(connection.oT("RoleARN")) && nS.Qh(connection.oT("AWSRoleARN"))) {
                kEO.U(evt, connection, settings);
            }
        }
        public  string Tu() {
            string result = "";
            return result;
        }
    }
    /// <summary>
    /// Base for client callback receivers: the handled callbacks append lines to the buffer i, and
    /// g hands the whole buffer to the connection.
    /// </summary>
    internal  abstract class kdT : Qpy {
        /// <summary>
        /// Passes the collected log text at level 3 to connection.op(), doing nothing when op() is
        /// null.
        /// </summary>
        protected internal void g(FJw evt) {
            TQ connection = (TQ)evt.Ab("connection");
            if(connection.op() != null) {
                connection.op().jo(3, "", this.i.ToString());
            }
        }
        /// <summary>
        /// Ends the transfer.
        /// </summary>
        /// <param name="code">Status code.</param>
        public  void Kn(int code) {
            this.i.Co(this.logPrefix).Co("End Transfer.").Co("\r\n");
        }
        /// <summary>
        /// Fires when error. </summary>
        /// <param name="code">Error code.</param>
        /// <param name="description">Error message</param>
        public  void od(int code, string description) {
            string errorPrefix = "Error: ";
            this.i.Co(errorPrefix).Co("Code: ").Co(code).Co(" Description: ").Co(description).Co("\r\n");
        }
        /// <summary>
        /// Fires for each response header.
        /// </summary>
        /// <param name="name">Response Header name.</param>
        /// <param name="value">The value of the response header.</param>
        public  void oE(string name, string value) {
            this.i.Co(this.logPrefix).Co("Header: ").Co(name).Co("=").Co(value).Co("\r\n");
        }
        /// <summary>
        /// Fires when the server certificate is reported.
        /// </summary>
        /// <param name="certificate">Server certificate.</param>
        /// <param name="subject">Certificate subject.</param>
        /// <param name="issuer">Certificate issuer.</param>
        /// <param name="status">Message describing the certificate status.</param>
        /// <param name="accept">Accept flag.</param>
        public  void x(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
            this.i.Co(this.logPrefix).Co("SSLServerAuthentication Certificate: ").Co(subject).Co(" Issuer: ").Co(issuer).Co("\r\n");
        }
        /// <summary>
        /// Logs the status of the secure connection.
        /// </summary>
        public  void KK(string status) {
            this.i.Co(this.logPrefix).Co("SSL Status: ").Co(status).Co("\r\n");
        }
        /// <summary>
        /// Starts the transfer.
        /// </summary>
        public  void KM(int direction) {
            this.i.Co(this.logPrefix).Co("Start Transfer.").Co("\r\n");
        }
        /// <summary>
        /// Fires at each chunk transferred.
        /// </summary>
        /// <param name="direction">Transfer direction (0 from client 1 from server).</param>
        /// <param name="length">Length in bytes.</param>
        /// <param name="maxChunk">Maximum number of bytes read for each chunk.</param>
        /// <param name="data">The transferred data.</param>
        public  void lf(int direction, long length, int maxChunk, byte[] data) {
            // Direction 0 is client-to-server data, any other value is server data. With C true
            // the bytes are written as text via nS.Mn; otherwise only the byte count is written.
            if(direction == 0) {
                this.i.Co(this.logPrefix).Co(" Transfer from Client: ").Co(this.C ? nS.Mn(data) : data.Length + " bytes").Co("\r\n");
            }else {
                this.i.Co(this.logPrefix).Co(" Transfer from Server: ").Co(this.C ? nS.Mn(data) : data.Length + " bytes").Co("\r\n");
            }
        }
        /// <summary>
        /// Unused.
        /// </summary>
        public  void lT(int code, long bytesTransferred, long totalBytes, int percentDone) {
        }
        /// <summary>
        /// Unused.
        /// </summary>
        public  void lb(string bucket, string created, string ownerId, string ownerName) {
        }
        /// <summary>
        /// Unused.
        /// </summary>
        public  void jw(int code, int value, bool[] cancel) {
        }
        /// <summary>
        /// Unused.
        /// </summary>
        public  void jy(int code, string description, string title) {
        }
        /// <summary>
        /// Unused.
        /// </summary>
        public  void oI(string name, string value) {
        }
        /// <summary>
        /// Unused.
        /// </summary>
        public  void s(string key, string versionId, string etag, long size, string lastModified, string ownerId, string ownerName, string storageClass, string contentType, bool isLatest, bool isDeleteMarker) {
        }
        /// <summary>
        /// Unused.
        /// </summary>
        public  void o(int code, string bucket, string key, long size, string etag, string lastModified, string ownerName) {
        }
        /// <summary>
        /// Unused.
        /// </summary>
        public  void oV(string name, string value) {
        }
        /// <summary>
        /// log for debugging
        /// </summary>
        protected internal Fvy i = new Fvy();
        protected internal int F = 0;
        /// <summary>
        /// Controls whether lf logs transfer contents (true, the default) or only their length; kdG
        /// sets it from LogRequest.
        /// </summary>
        protected internal bool C = true;
        private string logPrefix = "Log: ";
        protected internal bool cwc = false;
    }
    /// <summary>
    /// Contains methods which can be used to set the amazon s3 client.
    /// </summary>
    internal  class kdI {
        /// <summary>
        /// Sets the cloud information
        /// </summary>
        /// <param name="evt">Cloud Event</param>
        /// <param name="client">Cloud object </param>
        public static void U(FJw evt, SJy client) {
            // Configures the client from the connection settings.
            kdI.t(evt.CT(), client);
        }
        /// <summary>
        /// Sets the cloud information
        /// </summary>
        /// <param name="settings">Connection settings.</param>
        /// <param name="client">Cloud object </param>
        public static void t(FTQ settings, SJy client) {
            // This is a null check rather than an empty check, so an empty token is still passed
            // to the client as SessionToken.
            if(settings.Ap("securitytoken") != null) {
                client.EU("SessionToken=" + settings.Ap("securitytoken"));
            }
            client.Tk(settings.Ap("secretkey"));
            client.h(settings.Ap("accesskey"));
            client.EU("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
            // SimpleUploadLimit is forwarded as given, only when it is set.
            string simpleUploadLimit = settings.Ap("SimpleUploadLimit");
            if(!nS.Qh(simpleUploadLimit)) {
                client.EU("SimpleUploadLimit=" + simpleUploadLimit);
            }
            string firewallServer = settings.Ap("firewall_server");
            if(!nS.Qh(firewallServer)) {
                client.t();
                // Firewall types are tunnel 1, socks4 2 and socks5 3; any other value sets 0.
                string firewallType = settings.Ap("firewall_type").ToLower();
                if(firewallType.Equals("tunnel")) {
                    client.v(1);
                }else if(firewallType.Equals("socks4")) {
                    client.v(2);
                }else if(firewallType.Equals("socks5")) {
                    client.v(3);
                }
                else {
                    client.v(0);
                }
                // Server, port, user and password are applied only when client.e() reports a
                // firewall type other than 0.
                if(client.e() != 0) {
                    if(!nS.Qh(firewallServer)) {
                        client.U(firewallServer);
                    }
                    string firewallPort = settings.Ap("firewall_port");
                    if(!nS.Qh(firewallPort)) {
                        // Ports are converted from text with kJk.t.
                        client.r(kJk.t(firewallPort));
                    }
                    string firewallUser = settings.Ap("firewall_user");
                    if(!nS.Qh(firewallUser)) {
                        client.Y(firewallUser);
                    }
                    string firewallPassword = settings.Ap("firewall_password");
                    if(!nS.Qh(firewallPassword)) {
                        client.L(firewallPassword);
                    }
                }
            }
            // Each proxy option is applied only when a proxy server is set and that option is
            // non-empty.
            string proxyServer = settings.Ap("proxy_server");
            if(!nS.Qh(proxyServer)) {
                client.X();
                client.TU(proxyServer);
                string proxyPort = settings.Ap("proxy_port");
                if(!nS.Qh(proxyPort)) {
                    client.TP(kJk.t(proxyPort));
                }
                string proxyUser = settings.Ap("proxy_user");
                if(!nS.Qh(proxyUser)) {
                    client.TY(proxyUser);
                }
                string proxyExceptions = settings.Ap("proxy_exceptions");
                if(!nS.Qh(proxyExceptions)) {
                    client.EU("ProxyExceptionsList=" + proxyExceptions);
                }
                string proxyPassword = settings.Ap("proxy_password");
                if(!nS.Qh(proxyPassword)) {
                    client.Tv(proxyPassword);
                }
                string proxyAuth = settings.Ap("proxy_auth");
                if(!nS.Qh(proxyAuth)) {
                    client.EU("ProxyAuthorization=" + proxyAuth);
                }
            }
            // Path-style or virtual-hosted addressing defaults to virtual hosting when the setting
            // is absent.
            bool useVirtualHosting = nS.Kd(settings.Ap("usevirtualhosting"), true);
            client.EP(useVirtualHosting);
            // Only an empty proxy_ssltype changes the client, setting TL(3).
            string proxySslType = settings.Ap("proxy_ssltype");
            if(nS.Qh(proxySslType)) {
                client.TL(3);
            }
            // sslservercert is the fallback name. "*" accepts any server certificate, an existing
            // file path is loaded as a file, and any other text is passed through nS.MG as
            // certificate content.
            string sslCert = settings.Ap("sslcert");
            if(nS.Qh(sslCert)) {
                sslCert = settings.Ap("sslservercert");
            }
            if(!nS.Qh(sslCert)) {
                if(sslCert.Equals("*")) {
                    client.EU("AcceptAnyServerCert=true");
                }else if(nS.U(sslCert)) {
                    client.EB(sslCert);
                }
                else {
                    client.ED(nS.MG(sslCert));
                }
            }
            bool forceFipsCompliance = nS.Kd(settings.Ap("forcefipscompliance"), false);
            if(forceFipsCompliance) {
                client.EU("UseFipsCompliantAPI=true");
            }
            string localHost = settings.Ap("localhost");
            if(!nS.Qh(localHost)) {
                client.N(localHost);
            }
            // Provider 0 is the client default and is not set explicitly; provider 255 also passes
            // the URL as a configuration value.
            int serviceProvider = nS.KJ(settings.Ap("ServiceProvider"), 0);
            if(serviceProvider != 0) {
                client.Eh(serviceProvider);
            }
            string region = settings.Ap("Region");
            if(!nS.Qh(region)) {
                client.TN(region);
            }
            string url = settings.Ap("url");
            if(serviceProvider == 255) {
                client.EU("Url=" + url);
            }
            if(nS.PP(url, "", true)) {
                client.Ev(false);
            }
            // Keep-alive is off unless UseHTTPKeepAlive parses as true; FollowRedirects defaults
            // to 0.
            if(nS.Kd(settings.Ap("UseHTTPKeepAlive"), false)) {
                client.EU("KeepAlive=True");
            }
            client.Q(nS.KJ(settings.Ap("FollowRedirects"), 0));
        }
        /// <summary>
        /// Sets up the ACL Policy.
        /// </summary>
        internal static void D(FJw evt, SJy client) {
            // The policy name is matched case-insensitively: private 0, publicread 1,
            // publicreadwrite 2, authenticatedread 3, and anything else, including empty, 4.
            string accessPolicy = nS.Kx(evt.xR("accesspolicy"), "");
            accessPolicy = accessPolicy.ToLower();
            if(accessPolicy.Equals("private")) {
                client.m(0);
            }else if(accessPolicy.Equals("publicread")) {
                client.m(1);
            }else if(accessPolicy.Equals("publicreadwrite")) {
                client.m(2);
            }else if(accessPolicy.Equals("authenticatedread")) {
                client.m(3);
            }else client.m(4);
        }
        /// <summary>
        /// Finds the content type.
        /// </summary>
        /// <param name="path">Full path to the local file.</param>
        /// <param name="extensionMap">Content type map.</param>
        /// <returns>The content type</returns>
        internal static string r(string path, string extensionMap) {
            // The extension is upper-cased, so built-in types match in any case; unknown
            // extensions get binary/octet-stream.
            string extension = nS.r(path).ToUpper();
            string contentType = "binary/octet-stream";
            if(extension.Equals(".TXT")) {
                contentType = "text/plain";
            }
            else if(extension.Equals(".HTM") || extension.Equals(".HTML")) {
                contentType = "text/html";
            }
            else if(extension.Equals(".GIF")) {
                contentType = "image/gif";
            }
            else if(extension.Equals(".JPG") || extension.Equals(".JPEG")) {
                contentType = "image/jpeg";
            }
            else if(extension.Equals(".PNG")) {
                contentType = "image/png";
            }
            // Map entries are comma-separated "ext=type" pairs, and entries without "=" are
            // ignored.
            if(!nS.Qh(extensionMap)) {
                string[] entries =  nS.PO(extensionMap, false, ",");
                foreach(string entry in entries) {
                    string[] pair = Fvh.W(entry, "=");
                    if(pair.Length >= 2) {
                        // There is no break, so later matching entries override earlier ones. For
                        // "a.txt" with map ".TXT=plain/text,*=x/y", the built-in text/plain is
                        // replaced by plain/text and then by x/y.
                        if(extension.Equals(pair[0].ToUpper()) || pair[0].Equals("*") || pair[0].Equals(".*")) {
                            contentType = pair[1];
                        }
                    }
                }
            }
            string result = contentType;
            return result;
        }
        /// <summary>
        /// Writes a record to the debug log
        /// </summary>
        /// <param name="evt">Event Connection </param>
        /// <param name="direction">Represents Request or Response or Notice </param>
        /// <param name="logType">Logtype </param>
        /// <param name="title">Data Title</param>
        /// <param name="data">Data Content</param>
        public static void k(FJw evt, int direction, int logType, string title, byte[] data) {
            // The data is turned into text only when a log file is configured; pG failures are
            // swallowed.
            try {
                if(!nS.Qh(evt.xR("logfile"))) {
                    kdI.m(evt, direction, logType, title, nS.Mn(data));
                }
            }catch(pG) {
            }
        }
        /// <summary>
        /// Writes a record to the debug log
        /// </summary>
        /// <param name="evt">Event Connection </param>
        /// <param name="direction">Represents Request or Response or Notice </param>
        /// <param name="logType">Logtype </param>
        /// <param name="title">Title</param>
        /// <param name="data">Data Content</param>
        public static void m(FJw evt, int direction, int logType, string title, string data) {
            try {
                string logFile = evt.xR("logfile");
                bool hideResponse = nS.Kd(evt.xR("hidingreponse"), false);
                bool hideRequest = nS.Kd(evt.xR("hidingrequest"), false);
                // Nothing is logged without a log file. Requests (direction 0) and responses (1)
                // can each be hidden, while other directions such as -1 are always logged.
                if(nS.Qh(logFile) || (direction == 0 && hideRequest) || (direction == 1 && hideResponse)) {
                    return;
                }
                // Each record is written at logType as "[title]: data".
                pu logger = pu.S(logFile);
                if(logger != null) {
                    logger.Y(logType, "[" + title + "]: " + data);
                }
            }catch(pG) {
            }
        }
    }
}
