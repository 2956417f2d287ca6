/*
 * A provider base specialised for Google Cloud Storage with OAuth. It keeps the last value given
 * to SetPath in pathBuilder and returns it from GetCredential. When no such value was given and
 * OAuth is enabled, WriteChunk gets an access token from authHandler, refreshing it if it has
 * expired, and passes it to the base before each chunk. ResolveConfig serves AccessKey and
 * SecretKey itself, refuses a fixed set of names and lets authHandler answer the OAuth properties.
 */
namespace ConnectionProperties {

    internal partial class GoogleStorageProvider : ProviderBase<CopyRequest, CopyResponse, CopyResult> {


        public GoogleStorageProvider(object session, object settings) : base(session, settings, 2) {
            this.pendingQueue = new NodeList();
            this.activeList = new NodeList();
            this.finishedList = new NodeList();
            this.pathBuilder = new TextBuilder();
            this.authHandler = new AuthHandler(null, settings, this);
            // These are Google's OAuth authorization and token services with the cloud-platform
            // scope; ResetSession sets the same three again after the base reset.
            this.authHandler.SetEndpoints("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
        }

        protected internal override CopyRequest CreateItemInfo() {
            var result = new CopyRequest();
            return result;
        }

        protected internal override CopyResponse CreateDirInfo() {
            var result = new CopyResponse();
            return result;
        }

        protected internal override CopyResult CreateFileInfo() {
            var result = new CopyResult();
            return result;
        }

        protected internal override NodeList GetPendingQueue() {
            var ur = this.pendingQueue;
            return ur;
        }

        protected internal override NodeList GetActiveList() {
            var ur = this.activeList;
            return ur;
        }

        protected internal override NodeList GetFinishedList() {
            var ur = this.finishedList;
            return ur;
        }

        public override void SetPath(string path) {
            // The copy in pathBuilder is what GetCredential returns and what WriteChunk checks to
            // decide whether to inject an OAuth token.
            this.pathBuilder.Set(path);
            base.SetPath(path);
        }

        public override string GetCredential() {
            var ur = this.pathBuilder.GetText();
            return ur;
        }

        public override void ResetSession() {
            base.ResetSession();
            this.pathBuilder.Clear();
            this.authHandler.SetEndpoints("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
        }

        protected internal override string ResolveConfig(ChannelRequest request) {
            // The order is AccessKey and SecretKey first, then the rejected names, then OAuth
            // properties, then LogLevel; everything else goes to the base.
            var me = !request.IsProperty("AccessKey");
            if (!me) {
                me = !request.IsGet();
                if (!me) {
                    return this.GetAccessKey();
                }
                this.SetAccessKey(request.GetValue());
            } else {
                me = !request.IsProperty("SecretKey");
                if (!me) {
                    me = !request.IsGet();
                    if (!me) {
                        return this.GetSecretKey();
                    }
                    this.SetSecretKey(request.GetValue());
                } else {
                    // These names raise EdiException 202 for both get and set.
                    me = (!request.IsProperty("CopyPartRange") && !request.IsProperty("EnableTransferAcceleration") && !request.IsProperty("IncludePartMD5") && !request.IsProperty("MaxParts") && !request.IsProperty("PartNumberMarker") && !request.IsProperty("ProductToken") && !request.IsProperty("ResponseCacheControl") && !request.IsProperty("ResponseContentDisposition") && !request.IsProperty("ResponseContentEncoding") && !request.IsProperty("ResponseContentLanguage") && !request.IsProperty("ResponseContentType") && !request.IsProperty("ResponseExpires") && !request.IsProperty("SessionToken") && !request.IsProperty("SimpleUploadLimit") && !request.IsProperty("UserToken") && !request.IsProperty("UseServerSideEncryption") && !request.IsProperty("UseTransferAcceleration"));
                    if (!me) {
                        throw new EdiException(202, "Unknown config property name \"" + request.GetName() + "\".");
                    }
                    // Properties that the auth handler claims are answered by it alone and never
                    // reach the base.
                    var flag = this.authHandler != null && this.authHandler.HandlesProperty(request);
                    if (flag) {
                        return this.authHandler.ProcessProperty(request);
                    }
                    me = !request.IsProperty("LogLevel");
                    if (!me) {
                        // A LogLevel get goes only to the base; a set is also given to the auth
                        // handler and is then stored by the base.
                        me = !request.IsGet();
                        if (!me) {
                            return base.ResolveConfig(request);
                        }
                        this.authHandler.ProcessProperty(request);
                        return base.ResolveConfig(request);
                    } else {
                        return base.ResolveConfig(request);
                    }
                }
            }
            // Reached only after an AccessKey or SecretKey set, which returns an empty string.
            return "";
        }

        protected internal override void WriteChunk(string name, int offset, byte[] buffer, int length, bool last) {
            // Token injection runs only when OAuth is enabled and pathBuilder is empty; a value
            // given through SetPath is used as it is.
            var me = !this.authHandler.IsEnabled() || this.pathBuilder.GetLength() != 0;
            if (!me) {
                me = !this.authHandler.IsExpired();
                if (!me) {
                    this.authHandler.Refresh(false);
                }
                // base.SetPath skips this class's override, so pathBuilder stays empty and the
                // expiry check repeats for every chunk. For example, a token that expires between
                // chunks 3 and 4 is refreshed before chunk 4 is written.
                base.SetPath(this.authHandler.GetAccessToken());
            }
            base.WriteChunk(name, offset, buffer, length, last);
        }

        /// <summary>
        /// Reports are not forwarded anywhere by this override.
        /// </summary>
        public override void Report(int code, string name, string path, long size, string date, string type, string detail) {
            
        }
    }
}
