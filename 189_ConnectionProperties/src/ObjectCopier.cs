/*
 * Builds and configures a copy operation for a provider. The constructor creates three node lists,
 * a pipeline and settings, and keeps the owner as a session only when it implements IAzureSession.
 * ApplyDefaults runs at construction and again on Reset. ReadConfigValue reads or writes the
 * OverwriteOnRename flag and rejects several other names. Copy sets name/value pairs on the
 * instance and then calls S. The two Forward methods hand data to the stored session when one
 * exists.
 */
namespace ConnectionProperties
{
    internal sealed partial class ObjectCopier : ProviderBase<CopyRequest, CopyResponse, Ids>
    {
        public ObjectCopier(object owner, object context) : base(owner, context, 3)
        {
            this.G = new NodeList();
            this.D = new NodeList();
            this.b = new NodeList();
            this.ewo = new RequestPipeline();
            this.K = new CopySettings();
            this.j = null;
            // j stays null unless the owner implements IAzureSession, and in that case
            // ForwardFlags and ForwardRecord do nothing.
            if (owner is IAzureSession)
                this.j = (IAzureSession)owner;
            // This call must come after the fields are created, because ApplyDefaults calls into
            // ewo and K.
            this.ApplyDefaults();
        }

        private void ApplyDefaults()
        {
            // Overwrite-on-rename defaults to true, so CopyObject passes "Overwrite" unless this
            // flag is turned off through config.
            this.ewp = true;
            this.ewo.w();
            this.K.G();
        }

        protected internal override CopyRequest CreateRequest()
        {
            CopyRequest result = new CopyRequest();
            return result;
        }

        protected internal override CopyResponse CreateResponse()
        {
            CopyResponse result = new CopyResponse();
            return result;
        }

        protected internal override Ids CreateOptions()
        {
            Ids result = new Ids();
            return result;
        }

        protected internal override NodeList GetRequestHeaders()
        {
            NodeList result = this.G;
            return result;
        }

        protected internal override NodeList GetResponseHeaders()
        {
            NodeList result = this.D;
            return result;
        }

        protected internal override NodeList GetHeaders()
        {
            NodeList result = this.b;
            return result;
        }

        public override void Reset()
        {
            // The base state is cleared first and the local defaults are applied afterwards, which
            // sets ewp back to true.
            base.Reset();
            this.ApplyDefaults();
        }

        protected internal override string ReadConfigValue(ChannelRequest request)
        {
            string result;
            if (request.u("OverwriteOnRename"))
            {
                // On this branch the flag is returned as text, so bool + "" gives "True" or
                // "False". The other branch stores request.G() and returns an empty string.
                if (request.l())
                {
                    result = this.ewp + "";
                    return result;
                }
                else
                {
                    this.ewp = request.G();
                    result = "";
                    return result;
                }
            }
            else if (request.u("EnableTransferAcceleration") || request.u("UseTransferAcceleration") || request.u("StorageClass") || request.u("ProductToken") || request.u("UserToken") || request.u("UseServerSideEncryption"))
            {
                // These names fail with code 202 instead of reaching the base class.
                throw new EdiException(202, "Unknown config property name \"" + request.N() + "\".");
            }
            else
            {
                result = base.ReadConfigValue(request);
                return result;
            }
        }

        public void Copy(string sourcePath, string destinationPath)
        {
            // isPrefix is false here, so this public path never sets X-Wasabi-Prefix.
            this.CopyObject(sourcePath, destinationPath, false);
        }

        private void CopyObject(string sourcePath, string destinationPath, bool isPrefix)
        {
            this.Gf();
            TextBuilder pathBuilder = new TextBuilder();
            this.r(this.v.w(), sourcePath, pathBuilder);
            this.y("Destination", destinationPath);
            // When ewp is false the "Overwrite" name is left out entirely rather than sent as
            // "false".
            if (this.ewp)
                this.y("Overwrite", "true");
            if (isPrefix)
                this.y("X-Wasabi-Prefix", "true");
            this.S(pathBuilder.w(), 8, "");
        }

        public override void ForwardFlags(int index, int count, bool[] flags)
        {
            if (this.j != null)
                this.j.Mx(index, count, flags);
        }

        public override void ForwardRecord(int code, string name, string path, long size, string modified, string owner, string extra)
        {
            if (this.j != null)
                this.j.x(code, name, path, size, modified, owner, extra);
        }
    }
}
