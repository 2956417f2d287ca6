/*
 * Configures an inner storage client and relays its events to an optional report writer. The
 * constructor creates an InnerStorageClient in the o field inherited from ClientBase and pushes
 * starting values through it. Every setter forwards one value to o, or to the objects returned by
 * o.iA() and o.vw(), and rethrows any StreamWriteException as a ClientException. The setters that
 * take a name map it case-insensitively to a numeric code. The event methods forward their
 * arguments to reportWriter and do nothing when there is none. Dispose releases o, and no setter
 * may be called after that.
 */
using System;

namespace DataProviders
{
    internal class StorageClient : ClientBase, IClientOptions, IClientCommands, IPacketWriter2, System.IDisposable
    {
        /// <summary>
        /// Null when no writer was given. Every event method checks it before forwarding.
        /// </summary>
        private IReportWriter reportWriter;

        /// <summary>
        /// Chains to the single-argument constructor with no report writer, which in turn passes no
        /// second argument.
        /// </summary>
        public StorageClient() : this(null)
        {
        }

        /// <summary>
        /// Passes null as the second argument, so the inner client is handed this object in its
        /// place.
        /// </summary>
        public StorageClient(IReportWriter b) : this(b, null)
        {
        }

        public StorageClient(IReportWriter b, object e)
        {
            this.o = null;
            this.reportWriter = null;
            this.reportWriter = b;
            try
            {
                // The inner client receives this client, plus either e or, when e is null, this
                // client again as its second argument.
                this.o = new InnerStorageClient(this, (e == null) ? this : e);
                // The starting values below pass through the same inner calls the public setters
                // use: U as in SetEndpoint, Y as in SetSecure, RU as in SetRegion and qf as in
                // SetTimeout. A new client therefore starts with secure off and a timeout of 60.
                this.o.X("");
                this.o.j(0);
                this.o.U("");
                this.o.v(0);
                this.o.Ci(0);
                ((IStorageConfig) this.o).X("");
                this.o.Y(false);
                // The region starts at a fixed default until SetRegion replaces it.
                this.o.RU("us-east-1");
                this.o.RF("");
                this.o.JW(0);
                this.o.qf(60);
            }
            catch (StreamWriteException ex)
            {
            }
        }

        /// <summary>
        /// Dispose the underlying storage client.
        /// </summary>
        public void Dispose()
        {
            // A second call finds o null and does nothing. Setter calls made after this would fail
            // on the null o outside their StreamWriteException handlers.
            bool nid = this.o == null;
            if (!nid)
            {
                this.o.Dispose();
                this.o = null;
            }
        }

        public void SetEndpoint(string b)
        {
            try
            {
                // As in every setter here, a StreamWriteException from the inner client is wrapped
                // in a ClientException, so callers only need to catch that one type.
                this.o.U(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProxyTypeCode(int b)
        {
            try
            {
                // Proxy settings go to the object returned by o.iA(), which is fetched anew on
                // every call.
                this.o.iA().U(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProxyType(string b)
        {
            try
            {
                // A null name is raised as a StreamWriteException inside the try, so it reaches
                // the caller as a ClientException, the same as an unknown name.
                bool thisb = !(b == null);
                if (!thisb)
                {
                    throw new StreamWriteException("The Enum string value can't be null.");
                }
                // ToUpper makes the match case-insensitive, so socks5 and Socks5 both give 3.
                // SOCKS4A maps to 10, not 4.
                switch (b.ToUpper())
                {
                    case "NONE":
                        this.SetProxyTypeCode(0);
                        break;
                    case "TUNNEL":
                        this.SetProxyTypeCode(1);
                        break;
                    case "SOCKS4":
                        this.SetProxyTypeCode(2);
                        break;
                    case "SOCKS5":
                        this.SetProxyTypeCode(3);
                        break;
                    case "SOCKS4A":
                        this.SetProxyTypeCode(10);
                        break;
                    default:
                        throw new StreamWriteException("The Enum string value '" + b + "' is invalid.");
                }
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProxyHost(string b)
        {
            try
            {
                // The proxy host goes to the same iA() object as the proxy type code.
                this.o.iA().j(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProxyUser(string b)
        {
            try
            {
                // The proxy user name is forwarded through iA() like the host.
                this.o.iA().T(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProxyPort(int b)
        {
            try
            {
                // The proxy port is forwarded through iA(), with the same exception wrapping.
                this.o.iA().K(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProxyPassword(string b)
        {
            try
            {
                // The proxy password is forwarded through iA() like the user name.
                this.o.iA().W(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public byte[] GetBody()
        {
            // Unlike the setters, this call has no handler, so a StreamWriteException from the
            // inner client reaches the caller unwrapped.
            byte[] put = this.o.W();
            return put;
        }

        public void SetBody(byte[] b)
        {
            try
            {
                // The array itself is handed to the inner client's B; no copy is made here.
                this.o.B(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetSecure(bool b)
        {
            try
            {
                // This is the same inner call the constructor uses to start the client with false.
                this.o.Y(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetAuthType(int b)
        {
            try
            {
                // Authentication settings go to the object returned by o.vw(), which is fetched on
                // every call.
                this.o.vw().s(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetAuthTypeByName(string b)
        {
            try
            {
                // A null name is raised inside the try, so it surfaces as a ClientException.
                bool thisb = !(b == null);
                if (!thisb)
                {
                    throw new StreamWriteException("The Enum string value can't be null.");
                }
                // Names map case-insensitively to 0 for BASIC through 5 for NEGOTIATE, in the
                // order listed, so NONE is 3 rather than 0.
                switch (b.ToUpper())
                {
                    case "BASIC":
                        this.SetAuthType(0);
                        break;
                    case "DIGEST":
                        this.SetAuthType(1);
                        break;
                    case "PROPRIETARY":
                        this.SetAuthType(2);
                        break;
                    case "NONE":
                        this.SetAuthType(3);
                        break;
                    case "NTLM":
                        this.SetAuthType(4);
                        break;
                    case "NEGOTIATE":
                        this.SetAuthType(5);
                        break;
                    default:
                        throw new StreamWriteException("The Enum string value '" + b + "' is invalid.");
                }
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetAuthFlag(bool b)
        {
            try
            {
                // The boolean is forwarded through vw(), with the same wrapping as the auth type.
                this.o.vw().Y(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetAuthValue(string b)
        {
            try
            {
                // The string value is forwarded through vw() unchanged.
                this.o.vw().F(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetAuthCode(int b)
        {
            try
            {
                // The integer code is forwarded through vw() unchanged.
                this.o.vw().r(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetAuthDomain(string b)
        {
            try
            {
                // The domain string is forwarded through vw() unchanged.
                this.o.vw().P(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetPathStyle(int b)
        {
            try
            {
                // The path style also goes through vw(), not through iA().
                this.o.vw().m(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetPathStyleName(string b)
        {
            try
            {
                bool thisb = !(b == null);
                if (!thisb)
                {
                    throw new StreamWriteException("The Enum string value can't be null.");
                }
                // AUTOMATIC maps to 0 and TUNNEL to 3. Any other name, after ToUpper, is rejected
                // with a ClientException.
                switch (b.ToUpper())
                {
                    case "AUTOMATIC":
                        this.SetPathStyle(0);
                        break;
                    case "ALWAYS":
                        this.SetPathStyle(1);
                        break;
                    case "NEVER":
                        this.SetPathStyle(2);
                        break;
                    case "TUNNEL":
                        this.SetPathStyle(3);
                        break;
                    default:
                        throw new StreamWriteException("The Enum string value '" + b + "' is invalid.");
                }
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetAuthScope(string b)
        {
            try
            {
                // The scope string is forwarded through vw(), with the same wrapping.
                this.o.vw().Q(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetRegion(string b)
        {
            try
            {
                // This is the same inner call that set the constructor's default region.
                this.o.RU(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProviderCode(int b)
        {
            try
            {
                // The provider code is forwarded straight to the inner client, without checking it
                // against the names below.
                this.o.jK(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProvider(string b)
        {
            try
            {
                bool thisb = !(b == null);
                if (!thisb)
                {
                    throw new StreamWriteException("The Enum string value can't be null.");
                }
                // Accepted names map to 0 through 12 in the order listed, and CUSTOM maps to 255.
                // No name produces the codes between those.
                switch (b.ToUpper())
                {
                    case "AMAZON_S3":
                        this.SetProviderCode(0);
                        break;
                    case "DIGITAL_OCEAN":
                        this.SetProviderCode(1);
                        break;
                    case "GOOGLE_STORAGE":
                        this.SetProviderCode(2);
                        break;
                    case "WASABI":
                        this.SetProviderCode(3);
                        break;
                    case "BACKBLAZE_B2":
                        this.SetProviderCode(4);
                        break;
                    case "HUAWEI":
                        this.SetProviderCode(5);
                        break;
                    case "ALIBABA":
                        this.SetProviderCode(6);
                        break;
                    case "IBM":
                        this.SetProviderCode(7);
                        break;
                    case "ORACLE":
                        this.SetProviderCode(8);
                        break;
                    case "LINODE":
                        this.SetProviderCode(9);
                        break;
                    case "CLOUDFLARE_R2":
                        this.SetProviderCode(10);
                        break;
                    case "SEAGATE_LYVE_CLOUD":
                        this.SetProviderCode(11);
                        break;
                    case "OORT_DSS":
                        this.SetProviderCode(12);
                        break;
                    case "CUSTOM":
                        this.SetProviderCode(255);
                        break;
                    default:
                        throw new StreamWriteException("The Enum string value '" + b + "' is invalid.");
                }
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetCustomProxy(string b)
        {
            try
            {
                // The single string is wrapped in a ProxyEntry and handed to the same qz call that
                // SetProxyEntry uses.
                this.o.qz(new ProxyEntry(b));
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetProxyEntry(int b, string e, string f, string g)
        {
            try
            {
                // Four-part variant of SetCustomProxy. The integer and the three strings go to the
                // ProxyEntry constructor in the order given.
                this.o.qz(new ProxyEntry(b, e, f, g));
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetTimeout(int b)
        {
            try
            {
                // This is the inner call the constructor used to set the starting value of 60.
                this.o.qf(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public string GetOption(string b)
        {
            try
            {
                // Returns the inner client's answer for the named option. Failures come back as a
                // ClientException.
                return this.o.qw(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetCachePath(string b)
        {
            try
            {
                // The path is forwarded to the inner client with the usual wrapping.
                this.o.jR(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public string GetStatus()
        {
            try
            {
                // Status text from the inner client, wrapped in the same way as GetOption.
                return this.o.xZ();
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public void SetCertificate(string b)
        {
            try
            {
                // The certificate string is forwarded to the inner client unchanged.
                this.o.jT(b);
            }
            catch (StreamWriteException lze)
            {
                throw new ClientException(lze);
            }
        }

        public virtual void OnConnect(string b, string e, string f, string g)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The event methods are virtual, so subclasses may override them. This base
                // forwards to WriteReportHeader only when a writer exists.
                this.reportWriter.WriteReportHeader(b, e, f, g);
            }
        }

        public virtual void OnRetry(int b)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The count is forwarded to WriteReportCount, and it is dropped when there is no
                // writer.
                this.reportWriter.WriteReportCount(b);
            }
        }

        public virtual void OnError(int b, string e)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The code and the message go to WriteReportLine in that order.
                this.reportWriter.WriteReportLine(b, e);
            }
        }

        public virtual void OnBatch(int b, int e, bool[] f)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The flag array is passed as is to WriteReportFlags.
                this.reportWriter.WriteReportFlags(b, e, f);
            }
        }

        public virtual void OnHeader(string b, string e)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The two strings go to WriteReportPair.
                this.reportWriter.WriteReportPair(b, e);
            }
        }

        public virtual void OnFile(int b, string e, string f)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // All three arguments go to WriteReportTriple in order.
                this.reportWriter.WriteReportTriple(b, e, f);
            }
        }

        public virtual void OnPath(string b, string e)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The two strings go to WriteReportName.
                this.reportWriter.WriteReportName(b, e);
            }
        }

        public virtual void OnObjectEvent(string b, string e, string f, long g, string k, string n, string s, string v, string w, bool z, bool ab)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // All eleven arguments go to WriteReportDetail in the same order.
                this.reportWriter.WriteReportDetail(b, e, f, g, k, n, s, v, w, z, ab);
            }
        }

        public virtual void OnUpload(int b, string e, string f, long g, string k, string n, string s)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The seven arguments reach WriteReportSummary unchanged.
                this.reportWriter.WriteReportSummary(b, e, f, g, k, n, s);
            }
        }

        public virtual void OnMetadata(string b, string e)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // Forwarded to WriteReportNote.
                this.reportWriter.WriteReportNote(b, e);
            }
        }

        public virtual void OnRange(int b, long e, long f, int g)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // Forwarded to WriteReportRange, with the argument order kept.
                this.reportWriter.WriteReportRange(b, e, f, g);
            }
        }

        public virtual void WritePacketBlob(byte[] b, string e, string f, string g, bool[] k)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The byte array and the flags go to WriteReportBlob without being copied here.
                this.reportWriter.WriteReportBlob(b, e, f, g, k);
            }
        }

        public virtual void WritePacket(string b)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // The single string goes to WriteReportTitle.
                this.reportWriter.WriteReportTitle(b);
            }
        }

        public virtual void OnStart(int b)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // OnStart's integer goes to WriteReportEnd.
                this.reportWriter.WriteReportEnd(b);
            }
        }

        public virtual void OnChunk(int b, long e, int f, byte[] g)
        {
            bool thisb = this.reportWriter == null;
            if (!thisb)
            {
                // All four arguments go to WriteReportBlock unchanged.
                this.reportWriter.WriteReportBlock(b, e, f, g);
            }
        }
    }
}
