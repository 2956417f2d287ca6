/*
 * Produces a signed CMS encoding as a readable byte stream without holding the whole content in
 * memory. The constructor encodes the structure once with a placeholder of the digest's length,
 * only to obtain the header bytes. Reads then emit that header, followed by the ContentStream's
 * data in chunks of up to 65536 bytes, each prefixed by its own octet string header. Once the
 * content is exhausted, the trailer is rebuilt from the value of content.l() and emitted last. The
 * state field drives this order: 0 header, 1 content, 3 trailer, then 4, which matches no case and
 * so ends the stream.
 */
using System;

namespace Compression
{
    internal sealed class CmsSigningStream : ByteStream
    {
        private bool contentTypeAttribute;
        private bool messageDigestAttribute;
        private bool detachedSignature;
        private bool excludeSigningTime;
        /// <summary>
        /// Read from directly by this stream; Flush and Available also reach through to it.
        /// </summary>
        private ContentStream content = null;
        private int digestMethod = 0;
        private int contentTypeCoid = 0;
        private string contentType = "1.2.840.113549.1.7.1";
        private bool contentTypeOid = false;
        /// <summary>
        /// data from position up to bufferLength holds the bytes not yet returned to the caller.
        /// </summary>
        private int bufferLength = 0;
        private byte[] data = null;
        /// <summary>
        /// Both come from splitting one encoding. header is emitted from the constructor's build,
        /// and trailer is replaced by the final build before it is emitted.
        /// </summary>
        private byte[] header = null;
        private byte[] trailer = null;
        private int position = 0;
        /// <summary>
        /// 0 emit header, 1 emit content chunks, 3 build and emit trailer, 4 end of stream.
        /// </summary>
        private int state = 0;
        private HeaderCollection certificates = null;
        private ILogProvider logger = null;

        internal CmsSigningStream(ContentStream cms,
            bool contentTypeAttribute,
            bool messageDigestAttribute,
            bool excludeSigningTime,
            int DigestMethod,
            HeaderCollection certs,
            bool detached_signature,
            bool eContentTypeOID,
            int eContentTypeCOID,
            String sContentType,
            ILogProvider logger)
        {
            /*
             * This object does not wrap the ContentStream instance that is passed to it, so after the instance is
             * passed to this constructor, no code should concurrently operate on it.
             */

            this.content = cms;
            this.contentTypeAttribute = contentTypeAttribute;
            this.messageDigestAttribute = messageDigestAttribute;
            this.excludeSigningTime = excludeSigningTime;
            this.digestMethod = DigestMethod;
            this.certificates = certs;
            this.detachedSignature = detached_signature;
            this.contentTypeOid = eContentTypeOID;
            this.contentTypeCoid = eContentTypeCOID;
            this.contentType = sContentType;
            this.logger = logger;

            byte[] buffer = null;

            // Sizes the placeholder to the digest length chosen by DigestMethod, for example 1
            // gives 20 bytes and 6 gives 64. Any other value leaves it null, which matches the
            // null passed in the final build when digestMethod is 0.
            if (DigestMethod == 1) {
                buffer = new byte[20];
            }
            else if (DigestMethod == 2) {
                buffer = new byte[16];
            }
            else if (DigestMethod == 4) {
                buffer = new byte[32];
            }
            else if (DigestMethod == 5) {
                buffer = new byte[48];
            }
            else if (DigestMethod == 6) {
                buffer = new byte[64];
            }
            else if (DigestMethod == 3) {
                buffer = new byte[28];
            }

            // Only this build's header is emitted; its trailer is replaced in state 3.
            BuildSignature(buffer);
        }

        public override int ReadByte()
        {
            if (this.position >= this.bufferLength)
            {
                FillBuffer();
                // An empty refill means end of stream, reported as -1.
                if (this.bufferLength == 0)
                    return -1;
            }
            return ((int) this.data[this.position++]);
        }

        public override int Read(byte[] buffer)
        {
            return Read(buffer, 0, buffer.Length);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            // Loops across refills, so one call can span the header, several chunks and the
            // trailer. At the end it returns the bytes copied so far, which is 0 rather than -1
            // when nothing was left.
            while (total < count)
            {
                if (this.position >= this.bufferLength)
                    FillBuffer();
                if (this.bufferLength <= 0)
                    break;

                int incr = (int) System.Math.Min(count - total, this.bufferLength - this.position);

                ArrayCopier.m(this.data, this.position, buffer, offset + total, incr);
                total += incr;
                this.position += incr;
            }
            return total;
        }

        public override int Available()
        {
            // Counts unread buffered bytes plus what the content reports, leaving out any trailer
            // not yet built; a negative sum is clamped to 0.
            int avlbl = this.bufferLength - this.position + this.content.Available();
            return avlbl > 0 ? avlbl : 0;
        }

        public override void Flush()
        {
            this.content.Flush();
        }

        private void FillBuffer()
        {
            // Resetting both counters first means a state that produces nothing, such as 4, leaves
            // an empty buffer and so signals end of stream.
            this.bufferLength = (this.position = 0);

            switch (this.state)
            {
                case 0:
                {
                    this.data = ArrayUtilities.Q(this.header);
                    this.bufferLength = this.data.Length;
                    this.state = 1;
                    break;
                }
                case 1:
                {
                    this.data = new byte[65536];
                    this.bufferLength = this.content.Read(this.data);

                    if (this.bufferLength > 0) 
                    {
                        // The six extra bytes fit the largest header WriteOctetStringHeader
                        // writes: the tag, a length-of-length byte and up to four length bytes.
                        byte[] outbuf = new byte[this.bufferLength + 6];
                        // For a full 65536-byte chunk the header is 04 83 01 00 00 (5 bytes); for
                        // a 100-byte chunk it is 04 64 (2 bytes).
                        int ehdrlen = WriteOctetStringHeader(outbuf, this.bufferLength);

                        ArrayCopier.m(this.data, 0, outbuf, ehdrlen, this.bufferLength);
                        this.data = outbuf;
                        this.bufferLength += ehdrlen;
                    }
                    else 
                    {
                        // With the content exhausted, this goes straight to the trailer in the
                        // same call. Otherwise the reader would see an empty buffer and stop
                        // before the trailer.
                        this.state = 3;
                        this.FillBuffer();
                    }

                    break;
                }
                case 3:
                {
                    byte[] auxData = null;
                    if (this.digestMethod != 0) {
                        // The final build gets content.l() in place of the constructor's
                        // placeholder; with digestMethod 0 both are null.
                        auxData = this.content.l();
                    }

                    this.BuildSignature(auxData);

                    this.data = ArrayUtilities.Q(this.trailer);
                    this.bufferLength = this.data.Length;
                    this.state = 4;
                    Log(this.logger, 1, "Signing complete", "INFO");
                    break;
                }
            }
        }

        private void BuildSignature(byte[] ssid)
        {
            // Context-specific encoding of the PKCS#7 content

            bool headerBuilt = (header != null);

            // headerBuilt is false only on the constructor's call, while header is still null, and
            // it selects which log lines CreateSignedData writes.
            YfV encoded = CreateSignedData(null,
                        ssid,
                        this.contentTypeAttribute,
                        this.messageDigestAttribute,
                        this.excludeSigningTime,
                        this.digestMethod,
                        this.certificates,
                        this.detachedSignature,
                        this.contentTypeOid,
                        this.contentTypeCoid,
                        this.contentType,
                        headerBuilt,
                        this.logger);

            this.header = ArrayUtilities.Q(encoded.R, 0, encoded.w);  // no need to re-encode the entire block
            this.trailer = ArrayUtilities.Q(encoded.R, encoded.w, encoded.R.Length - encoded.w);    // just need the second portion
        }

        /// <summary>
        /// Builds the inner signed content (digest algorithm, content type sContentType, empty or
        /// given content, and one signer entry per certificate), wraps it in an outer structure and
        /// returns its encoding. BuildSignature passes null content, so an EiA is placed there.
        /// </summary>
        private static YfV CreateSignedData(byte[] content,
            byte[] ssid,
            bool contentTypeAttribute,
            bool messageDigestAttribute,
            bool noSigningTime,
            int Algorithm,
            HeaderCollection certs,
            bool detached_signature,
            bool eContentTypeOID,
            int eContentTypeCOID,
            String sContentType,
            bool headerBuilt,
            ILogProvider logger)
        {
            // Determine signature algorithm to use
            EOT digestAlgorithm = DetachedSignatureStream.X(Algorithm);

            // Main context-specific encoding of the content
            EOm contentInfo = new EOm();

            contentInfo.a.X = 1;
            contentInfo.J.D(digestAlgorithm);
            contentInfo.W.A.s = sContentType;

            if (content == null) {
                contentInfo.W.hns.F = new EiA();
            }
            else {
                contentInfo.W.hns.F = new Yfj(content);
            }

            contentInfo.W.hns.N(true);

            // Signed data authenticated attributes encoding (if present)
            contentInfo.i.N(messageDigestAttribute);

            // Log signing hash algorithm identifier
            if (!headerBuilt) {
                // Logged only on the constructor's build, so the algorithm appears once per
                // stream.
                Log(logger, 1, "Using signature hash algorithm: " + digestAlgorithm.g.s + " (" + EEc.P(digestAlgorithm.g.s) + ")", "SIGN");
            }
		
            // Sign the object with each certificate in the certificate set
            EOw signingtimeAttributes = new EOw();

            // certs must be non-null; each entry is cast to Certificate, and every signer receives
            // the same ssid value.
            for (int i = 0; i < certs.Count; i++) {
                Certificate certificate = (Certificate) certs[i];
                if (headerBuilt) {
                    // Logged only on the final build, once per certificate.
                    Log(logger, 1, "Signing with certificate \"" + CertificateChainValidator.tc(certificate.wU()) + "\"", "SIGN");
                }

                EOi privKey = DetachedSignatureStream.N(certificate);

                if (messageDigestAttribute) {
                    // Attributes for every certificate accumulate in one shared collection, which
                    // replaces contentInfo.i after the loop.
                    DetachedSignatureStream.e(signingtimeAttributes, certificate, privKey, noSigningTime);
                }

                contentInfo.X.D(DetachedSignatureStream.S(ssid, digestAlgorithm, contentTypeAttribute, privKey, certificate,
                    detached_signature, eContentTypeOID, eContentTypeCOID, ""));
            }

            // Attach the collected authenticated attributes to the signer info
            if (messageDigestAttribute) {
                contentInfo.i = signingtimeAttributes;
            }

            // Sanity check signer info data
            EZR.v(logger, "SIGN", contentInfo);

            // Check ESS properties (if present)
            EZR.c(logger, "SIGN", contentInfo);

            // Construct outer CMS structure and encode
            CmsStreamParser full = new CmsStreamParser();

            full.A.s = "1.2.840.113549.1.7.2";
            full.hns.F = contentInfo;

            YfV retVal = full.k();

            return retVal;
        }

        /// <summary>
        /// Writes tag 0x04 and a DER length into buf and returns the count written. Lengths under
        /// 128 take one byte; larger ones take 0x80 plus the count of significant bytes, then those
        /// bytes big-endian, so 200 gives 04 81 C8.
        /// </summary>
        private static int WriteOctetStringHeader(byte[] buf, int length)
        {
            int n = 0;
            buf[n++] = 0x04;

            if (length < 128)   // short form
                buf[n++] = (byte)length;
            else {          // long form
                int nbytes = 0;
                // nbytes ends as the index of the highest nonzero byte plus one. For 65536 the
                // shifts by 0, 8 and 16 are nonzero and the shift by 24 is zero, so nbytes is 3.
                for (int i = 0; i < 4; i++) {
                    if ((length >> (8 * i)) != 0)
                        nbytes = i + 1;
                }
                buf[n++] = (byte)(nbytes | 0x80);
                for (int i = nbytes; i > 0; i--)
                    buf[n++] = (byte)((length >> (8 * (i - 1))) & 0xff);
            }

            return n;
        }

        /// <summary>
        /// Writes only when a logger exists, its qId() is at least eventType and qIx() returns
        /// true.
        /// </summary>
        private static void Log(ILogProvider logger, int eventType, String str, String cat)
        {
            if (logger != null && logger.qId() >= eventType && logger.qIx()) {
                logger.Up(eventType, str, cat);
            }
        }
    }
}
