#pragma warning disable 1591

using System;

namespace ConnectionProperties
{
    /// <summary>
    /// Represents a MIME attachment of a SOAP message that is signed or encrypted
    /// according to the SwA profile.
    /// </summary>
    internal sealed class SwaAttachment : CertificateItemBase
    {
        /// <summary>
        /// Values accepted by SetTransformMode. Any other value falls back to the content-signature
        /// transform.
        /// </summary>
        private const int ContentSignatureTransformMode = 0;
        private const int CompleteSignatureTransformMode = 1;
        /// <summary>
        /// The encoding kind that selects the base64 path in FillOutput, TransformAndCopy and
        /// BuildHeaderBuffer.
        /// </summary>
        private const int Base64Encoding = 2;

        /// <summary>
        /// The content-description of the attachment.
        /// </summary>
        private TextBuilder description = new TextBuilder();
        
        /// <summary>
        /// The content-disposition of the attachment.
        /// </summary>
        private TextBuilder disposition = new TextBuilder();

        /// <summary>
        /// The content-ID of the attachment.
        /// </summary>
        private TextBuilder contentId = new TextBuilder();

        /// <summary>
        /// The content-location of the attachment.
        /// </summary>
        private TextBuilder location = new TextBuilder();

        /// <summary>
        /// The content-type of the attachment.
        /// </summary>
        private TextBuilder contentType = new TextBuilder();

        /// <summary>
        /// The name parameter of the attachment.
        /// </summary>
        private TextBuilder name = new TextBuilder();

        /// <summary>
        /// The filename parameter of the attachment.
        /// </summary>
        private TextBuilder fileName = new TextBuilder();

        /// <summary>
        /// The content-transfer-encoding of the attachment.
        /// </summary>
        private TextBuilder transferEncoding = new TextBuilder();

        /// <summary>
        /// The encoding kind of the attachment content.
        /// </summary>
        private int encoding = -1;

        /// <summary>
        /// The digest algorithm name.
        /// </summary>
        private TextBuilder digestName = new TextBuilder();

        /// <summary>
        /// The transform algorithm.
        /// </summary>
        private TextBuilder transform = new TextBuilder();

        /// <summary>
        /// Holds URI of the attachment mode. 
        /// </summary>
        private TextBuilder attachmentMode = new TextBuilder();

        /// <summary>
        /// Holds true if the attachment is closed.
        /// </summary>
        private bool closed = false;

        /// <summary>
        /// The location used by the content sinks.
        /// </summary>
        private TextBuilder storageLocation = new TextBuilder();

        /// <summary>
        /// Holds the content.
        /// </summary>
        private MimeContentSink content = null;

        /// <summary>
        /// Holds the content before it was transformed.
        /// </summary>
        private MimeContentSink source = null;

        /// <summary>
        /// Holds the encoded output.
        /// </summary>
        private MimeContentSink output = null;

        /// <summary>
        /// The input stream.
        /// </summary>
        private ByteStream inputStream = null;

        /// <summary>
        /// Whether the input stream is deleted on close.
        /// </summary>
        private bool deleteInput = true;

        private bool enabled = false;

        /// <summary>
        /// Path of the content.
        /// </summary>
        private TextBuilder contentPath = new TextBuilder();

        /// <summary>
        /// The buffered attachment headers.
        /// </summary>
        private TextBuilder headerBuffer = new TextBuilder();

        /// <summary>
        /// Whether the attachment was started.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// Set true to quote the name and filename parameters.
        /// </summary>
        private bool quoteParameters = true;

        /// <summary>
        /// Construct a new attachment instance
        /// </summary>
        public SwaAttachment()
        {
            // By default, hashing covers only the content, and decryption treats the decrypted
            // bytes as the content only.
            SetTransformMode(0);

            attachmentMode.B("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only");

            digestName.B("sha256");
        }

        /// <summary>
        /// Starts the attachment at the given location.
        /// </summary>
        /// <param name="mimet"> the location used by the content.</param>
        public void Start(string mimet)
        {
            // Only the first call takes effect. A later call with a different location is ignored.
            if (started)
            {
                return;
            }
            started = true;
            // Every sink created later uses this location.
            storageLocation.B(mimet);
            if (contentPath.H() > 0)
            {
                // A set content path backs the content with that path. Otherwise a fresh sink is
                // made at the storage location.
                content = new MimeContentSink(contentPath.ToString());
                content.D(storageLocation.w());
            }
            else
            {
                content = new MimeContentSink(storageLocation.w(), "");
            }
        }

        /// <summary>
        /// Copies the content description of this attachment.
        /// </summary>
        /// <param name="charset"> the target.</param>
        public void CopyDescriptionTo(TextBuilder charset)
        {
            charset.Gr(description);
        }

        /// <summary>
        /// Copies the content disposition of this attachment. 
        /// </summary>
        /// <param name="description"></param>
        public void CopyDispositionTo(TextBuilder description)
        {
            description.Gr(disposition);
        }

        /// <summary>
        /// Copies the content location of this attachment.
        /// </summary>
        public void CopyLocationTo(TextBuilder location)
        {
            location.Gr(this.location);
        }

        /// <summary>
        /// Copies the content ID of this attachment.
        /// </summary>
        public void CopyContentIdTo(TextBuilder id)
        {
            id.Gr(contentId);
        }

        /// <summary>
        /// Copies the content type of this attachment.
        /// </summary>
        /// <param name="type"></param>
        public void CopyContentTypeTo(TextBuilder type)
        {
            type.Gr(contentType);
        }

        /// <summary>
        /// Set the content type.
        /// </summary>
        /// <param name="type"> the content type string to set.</param>
        public void SetContentType(string type)
        {
            contentType.B(type);
            headerBuffer.a();
        }

        /// <summary>
        /// Writes a block to the output content.
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <param name="len"></param>
        public void WriteContent(byte[] buf, int offset, int len)
        {
            MimeContentSink temp = GetOutput(false);
            // Written blocks go to the output sink, not to the content. TransformAndCopy later
            // moves them into the content.
            temp.o().MA(buf, offset, len);
        }

        /// <summary>
        /// Compares the value of the id parameter with the content ID of this attachment.
        /// </summary>
        /// <param name="id"> the ID to compare.</param>
        public bool ContentIdMatches(string id)
        {
            // Any id for which StringUtil.Gp holds matches every attachment.
            if (StringUtil.Gp(id))
            {
                return true;
            }
            string val = contentId.w();
            // Both IDs are wrapped in angle brackets before comparing, so "abc" and "<abc>" match.
            if (!val.StartsWith("<", StringComparison.Ordinal))
            {
                val = "<" + val + ">";
            }
            if (!id.StartsWith("<", StringComparison.Ordinal))
            {
                id = "<" + id + ">";
            }
            return StringUtil.Ai(val, id);
        }

        /// <summary>
        /// Writes the MIME headers of this attachment.
        /// </summary>
        /// <param name="headers"> The buffer to add this attachment's headers to</param>
        public void WriteHeaders(TextBuilder headers)
        {
            TextBuilder tmp1 = new TextBuilder();
            CopyDescriptionTo(tmp1);
            // The description is passed through AttributeListHelper.m before the emptiness check.
            // The location is passed through it only after its check.
            tmp1.B(AttributeListHelper.m(tmp1.w()));
            
            if (tmp1.H() > 0)
            {
                headers.G("Content-Description: ");
                headers.C(tmp1.m());
                headers.C(BinaryDefaults.L);
            }
            
            TextBuilder tmp2 = new TextBuilder();
            CopyDispositionTo(tmp2);
            if (tmp2.H() > 0)
            {
                headers.G("Content-Disposition: ");
                headers.C(tmp2.m());
                headers.C(BinaryDefaults.L);
            }

            TextBuilder tmp3 = new TextBuilder();
            CopyContentIdTo(tmp3);
            if (tmp3.H() > 0)
            {
                // Brackets are added only when neither is present. A value with just one bracket,
                // such as "<abc", is written as it is.
                if (!tmp3.Gl("<") && !tmp3.GC(">"))
                {
                    TextBuilder tmp4 = new TextBuilder();
                    tmp4.G("<");
                    tmp4.G(tmp3.w());
                    tmp4.G(">");
                    tmp3.Gr(tmp4);
                }
                headers.G("Content-ID: ");
                headers.C(tmp3.m());
                headers.C(BinaryDefaults.L);
            }

            TextBuilder tmp5 = new TextBuilder();
            CopyLocationTo(tmp5);
            if (tmp5.H() > 0)
            {
                tmp5.B(AttributeListHelper.m(tmp5.w()));
                headers.G("Content-Location: ");
                headers.C(tmp5.m());
                headers.C(BinaryDefaults.L);
            }

            TextBuilder tmp6 = new TextBuilder();
            CopyContentTypeTo(tmp6);
            if (tmp6.H() > 0)
            {
                headers.G("Content-Type: ");
                headers.C(tmp6.m());
                headers.C(BinaryDefaults.L);
            }
        }

        /// <summary>
        /// Returns true if the attachment is closed.
        /// </summary>
        /// <returns> </returns>
        public bool IsClosed()
        {
            return closed;
        }

        /// <summary>
        /// Sets the closed flag.
        /// </summary>
        /// <param name="test"></param>
        public void SetClosed(bool test)
        {
            closed = test;
        }

        /// <summary>
        /// Set the digest algorithm. 
        /// </summary>
        /// <param name="inStr"></param>
        public void SetDigestName(string inStr)
        {
            digestName.B(inStr);
        }

        /// <summary>
        /// Set the SwAProfile-1.1 transform algorithm.
        /// </summary>
        /// <param name="nntl"></param>
        public void SetTransform(string nntl)
        {
            transform.B(nntl);
        }

        /// <summary>
        /// Return the SwAProfile-1.1 transform algorithm
        /// </summary>
        /// <returns></returns>
        public string GetTransform()
        {
            return transform.w();
        }

        /// <summary>
        /// Set an SwAProfile-1.1 transformation mode
        /// </summary>
        /// <param name="transformMode"> the transform mode type. The possibilities are:
        /// <para/>
        /// 0: content signature transform
        /// <para/>
        /// 1: complete signature transform
        /// </param>
        public void SetTransformMode(int transformMode)
        {
            switch (transformMode)
            {
                case ContentSignatureTransformMode:
                    transform.B("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
                    break;
                case CompleteSignatureTransformMode:
                    transform.B("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform");
                    break;
                default:
                    transform.B("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
                    break;
            }
        }

        /// <summary>
        /// Sets the attachment mode uri.
        /// </summary>
        /// <param name="inUri"></param>
        public void SetAttachmentMode(string inUri) {
            attachmentMode.B(inUri);
        }

        /// <summary>
        /// Builds the stream that is hashed.
        /// </summary>
        /// <param name="equal"></param>
        /// <param name="forIntial"></param>
        /// <param name="dit"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        public ByteStream BuildSignedStream(bool equal, MimeContentSink forIntial, ByteBuffer2 dit, bool header)
        {
            ByteStream read = null;

            MimeContentSink tmpD = GetContentStream();
            if (equal)
            {
                // The input is canonicalized into the content only when the caller asks for it and
                // an input stream exists, so a sink that is already filled is not overwritten on
                // later calls.
                if (GetInputStream() != null && content.t())
                {
                    Canonicalize();
                }
            }
            read = tmpD.D();
            tmpD.e();

            // XML content is run through the exclusive XML canonicalization step. When header is
            // true the canonical text goes into forIntial and the content sink is left as read.
            // Otherwise it is written back into the content sink, and the stream from that sink is
            // returned.
            if (IsXmlContentType(contentType.w()))
            {
                XmlSecurityHelper.a(read, dit);
                string forInit = XmlSecurityHelper.y(dit.C(), "",
                                       "http://www.w3.org/2001/10/xml-exc-c14n#", "");
                if (header)
                {
                    tmpD.e();
                    forIntial.Q(StringUtil.kI(forInit));
                    forIntial.e();
                    read = forIntial.D();
                }
                else
                {
                    tmpD.Q(StringUtil.kI(forInit));
                    tmpD.e();
                    read = tmpD.D();
                }
            }
            return read;
        }

        /// <summary>
        /// Transforms the attachment and computes its hashes.
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="verifyMode"></param>
        /// <param name="hashForCorrect"></param>
        /// <param name="call"></param>
        /// <returns></returns>
        public bool ComputeHashes(TextBuilder sb, bool verifyMode, TextBuilder hashForCorrect, bool call) {
            // In verify mode the header buffer is built before hashing. BuildHeaderBuffer does
            // nothing once the buffer holds text.
            if (verifyMode) {
                BuildHeaderBuffer();
            }

            // Transforms all the attachment to stream.
            MimeContentSink original = new MimeContentSink(storageLocation.w(), "");
            ByteBuffer2 dit = new ByteBuffer2();
            ByteStream read = BuildSignedStream(verifyMode, original, dit, call);

            // Read and hash.
            System.Security.Cryptography.HashAlgorithm md = null;
            System.Security.Cryptography.HashAlgorithm mdSub = null;
            try {

                md = CipherFactory.H(digestName.w());
                // The second digest exists only when BuildSignedStream put bytes into dit, which
                // happens only on the XML path. Otherwise hashForCorrect is left untouched.
                if (dit.V() > 0) {
                    mdSub = CipherFactory.H(digestName.w());
                }

                // With the complete-signature transform, the MIME headers as WriteHeaders formats
                // them, followed by the bytes of EmptyBytes.Y, go to both digests ahead of the
                // body. With the content-signature transform, only the body is hashed.
                if (transform.GJ("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform")) {
                    TextBuilder hname = new TextBuilder();
                    WriteHeaders(hname);

                    byte[] headerData = hname.m();
                    md.TransformBlock(headerData, 0, headerData.Length, null, 0);
                    md.TransformBlock(EmptyBytes.Y, 0, EmptyBytes.Y.Length, null, 0);
                    
                    if (mdSub != null) {
                        mdSub.TransformBlock(headerData, 0, headerData.Length, null, 0);
                        mdSub.TransformBlock(EmptyBytes.Y, 0, EmptyBytes.Y.Length, null, 0);
                    }
                }
            } catch (System.Security.Cryptography.CryptographicException) {
                return false;
            }

            try {
                md.ComputeHash(read);
                if (mdSub != null) {
                    mdSub.ComputeHash(dit.X());
                }
            } catch (Exception) {
                return false;
            }

            sb.i(CipherFactory.m(md));
            if (mdSub != null && hashForCorrect != null) {
                hashForCorrect.i(CipherFactory.m(mdSub));
            }
            return true;
        }

        /// <summary>
        /// Copies the attributes of a MIME entity to this attachment.
        /// </summary>
        /// <param name="querier"> the MIME entity.</param>
        public void LoadFromMessage(MimeEntity querier)
        {
            contentType.B(querier.C());
            contentId.B(querier.j());
            disposition.B(querier.m());
            // Of the header pairs, only Content-Location and Content-Description are taken, and
            // their names are compared exactly, case included.
            for (int i = 0; i < querier.G().Count; i++)
            {
                ElementPair sSP = (ElementPair)querier.G()[i];
                if (sSP.YOY().Equals("Content-Location"))
                {
                    location.B(sSP.YOJ());
                } else if (sSP.YOY().Equals("Content-Description")) {
                    description.B(sSP.YOJ());
                }
            }
            transferEncoding.B(querier.w());
            // The encoding kind decides later whether content goes through the Base64Encoding
            // path. It stays -1 until a message is loaded.
            encoding = querier.y();
            name.B(querier.p());
            fileName.B(querier.ZZ());
        }

        /// <summary>
        /// Copies the content transfer encoding.
        /// </summary>
        /// <param name="filename"></param>
        public void CopyTransferEncodingTo(TextBuilder filename)
        {
            filename.Gr(transferEncoding);
        }

        /// <summary>
        /// Lazy instantiation of the content.
        /// </summary>
        /// <returns> the content of the attachment. </returns>
        public MimeContentSink GetContentStream()
        {
            // The content sink is created on first use at the storage location set by Start, or at
            // whatever that location holds if Start was never called.
            if (content == null)
            {
                content = new MimeContentSink(storageLocation.w(), "");
            }
            return content;
        }

        /// <summary>
        /// Canonicalizes the input into the content.
        /// </summary>
        private void Canonicalize()
        {
            ByteBuffer2 contentRead = new ByteBuffer2();

            XmlSecurityHelper.a(GetInputStream(), contentRead);
            content.Q(contentRead.X());
        }

        /// <summary>
        /// Lazy instantiation of the source.
        /// </summary>
        private MimeContentSink GetSource()
        {
            if (source == null)
            {
                source = new MimeContentSink(storageLocation.w(), "");
            }
            return source;
        }

        private void FillOutput()
        {
            ByteStream read = null;
            MimeContentSink inpN = GetSource();
            // A filled source, which holds the content as it was before decryption, is preferred.
            // Only when no such stream is taken does the current content, canonicalized first if
            // an input stream exists, serve as the input.
            if (!inpN.t())
            {
                inpN.e();
                read = inpN.D();
            }

            if (read == null)
            {
                if (GetInputStream() != null && GetContentStream().t())
                {
                    Canonicalize();
                }
                content.e();
                read = content.D();
            }

            ByteStream write = output.o();
            output.X();

            // now stream from read to write.

            EnvelopeWriter trans = new EnvelopeWriter(null, new Object());
            trans.w(read);
            trans.y(write);

            // Only Base64Encoding takes the writer path. Any other value is copied byte for byte.
            // FillOutput calls B and TransformAndCopy calls i on the same setup, so the two
            // methods must stay paired.
            switch (encoding)
            {
                case Base64Encoding:
                    trans.p(1);
                    trans.B();
                    break;
                default:
                    // Bytes are copied in blocks of 4096 until the read returns zero or less.
                    byte[] mt = new byte[4096];
                    while (true)
                    {
                        int len = read.hO(mt);
                        if (len <= 0)
                            break;
                        write.MA(mt, 0, len);
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Copies the output into the content.
        /// </summary>
        public void TransformAndCopy()
        {
            output.e();
            ByteStream read = output.D();

            ByteStream write = GetContentStream().o();
            content.X();

            // now stream from read to write.

            EnvelopeWriter trans = new EnvelopeWriter(null, new Object());
            trans.w(read);
            trans.y(write);

            switch (encoding)
            {
                case Base64Encoding:
                    trans.p(1);
                    trans.i();
                    break;
                default:
                    byte[] mt = new byte[4096];
                    while (true)
                    {
                        int len = read.hO(mt);
                        if (len <= 0)
                            break;
                        write.MA(mt, 0, len);
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Builds the content disposition from the name and filename.
        /// </summary>
        private void BuildDisposition() {
            // The disposition is rebuilt only when name or filename is set; otherwise the value
            // loaded from the message is kept. For example, name "a" and filename "b.txt" with
            // quoting on give: attachment; name="a"; filename="b.txt".
            if (name.H() > 0 || fileName.H() > 0) {
                disposition.B("attachment");
                if (name.H() > 0) {
                    if (quoteParameters) {
                        disposition.G("; name=\"" + name.w() + "\"");    
                    } else {
                        disposition.G("; name=" + name.w());
                    }
                }
                if (fileName.H() > 0) {
                    if (quoteParameters) {
                        disposition.G("; filename=\"" + fileName.w() + "\"");
                    } else {
                        disposition.G("; filename=" + fileName.w());
                    }
                }
            }
        }

        /// <summary>
        /// Builds the header buffer with the Content-Transfer-Encoding header
        /// if it is empty.
        /// </summary>
        private void BuildHeaderBuffer()
        {
            // The buffer is built once. Later calls leave it as it is until it is empty again.
            if (headerBuffer.H() == 0)
            {
                BuildDisposition();
                WriteHeaders(headerBuffer);
                headerBuffer.C(StringUtil.kI("Content-Transfer-Encoding: "));
                // Only Base64Encoding is labelled base64; every other encoding value, including
                // the unset -1, is labelled binary.
                switch (encoding)
                {
                    case Base64Encoding:
                        headerBuffer.C(StringUtil.kI("base64"));
                        break;
                    default:
                        headerBuffer.C(StringUtil.kI("binary"));
                        break;
                }
                // Two line terminators end the header block, and the second one is the blank line
                // that separates the headers from the body.
                headerBuffer.C(BinaryDefaults.L);
                headerBuffer.C(BinaryDefaults.L);
            }
        }

        /// <summary>
        /// Returns the output, filling it if requested and it is empty.
        /// </summary>
        /// <param name="mustInstantiate"></param>
        /// <returns></returns>
        private MimeContentSink GetOutput(bool mustInstantiate) {
            if (output == null) {
                output = new MimeContentSink(storageLocation.w(), "");
            }
            // With mustInstantiate false the output is only created, never filled, which is how
            // WriteContent uses it.
            if (mustInstantiate && output.t()) {
                FillOutput();
            }
            return output;
        }

        /// <summary>
        /// Decrypts the content of this attachment.
        /// </summary>
        /// <param name="theTrans"> the file content to decrypt with</param>
        /// <param name="door"></param>
        /// <param name="resolver"></param>
        public void ProcessEncrypted(FileContent theTrans, string door, TextBuilder resolver)
        {
            // Any earlier source is released before the current content takes its place, so at
            // most one source sink is held.
            if (source != null)
            {
                source.S();
            }
            source = content;
            source.e();

            MimeContentSink buf = new MimeContentSink(storageLocation.w(), "");
            try
            {
                XmlSecurityHelper.X(source.D(), buf.o(), door, theTrans);
            }
            catch (System.Exception ex)
            {
                // The partial decryption buffer is released before the failure is rethrown as an
                // EdiException.
                buf.S();
                throw new EdiException(ex);
            }

            // parse.
            if (attachmentMode.GJ("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete"))
            {
                buf.e();
                try
                {
                    MimePartReader parsed = new MimePartReader(buf.D(), BinaryDefaults.evr);
                    parsed.y(false);
                    parsed.H(BinaryDefaults.evr);

                    byte[] hP = parsed.m();
                    // Extract the headers.
                    LineFolder ers = new LineFolder(false);
                    if (hP == null || !XmlSecurityHelper.a(this, hP, ers))
                    {
                        throw new EdiException(1224, "Cannot parse the decrypted attachment heaaders."
                                                         );
                    }

                    try
                    {
                        // output is swapped for a fresh sink for the duration of ReadMimePart, so
                        // the parsed body lands in that sink. The fresh sink then becomes the
                        // content, and the caller's output sink is put back.
                        MimeContentSink original = output;
                        output = new MimeContentSink(storageLocation.w(), "");
                        SoapSecurityProcessor.ReadMimePart(this, parsed, resolver);
                        content = output;
                        output = original;
                    }
                    catch (System.IO.IOException)
                    {
                        throw new EdiException(1224, "Cannot parse the decrypted attachment content."
                                                         );
                    }

                }
                finally
                {
                    // The decrypted buffer is released whether parsing succeeds or not, because
                    // the content has already moved into its own sink.
                    buf.S();
                }
            }
            else
            {
                // In any other attachment mode the decrypted bytes are used as the content
                // directly, headers included.
                content = buf;
            }
        }

        /// <summary>
        /// Sets the enabled flag.
        /// </summary>
        /// <param name="digested"></param>
        public void SetEnabled(bool digested)
        {
            enabled = digested;
        }
        
        /// <summary>
        /// Retrieve the instance of the input stream.
        /// </summary>
        /// <returns> the instance of the input stream.</returns>
        public ByteStream GetInputStream()
        {
            return inputStream;
        }

        /// <summary>
        /// Sets the buffer of the content.
        /// </summary>
        /// <param name="txed"> the buffer to set</param>
        public void SetHashTarget(ByteBuffer2 txed)
        {
            GetContentStream().N(txed);
        }

        /// <summary>
        /// Deletes the input stream if it exists.
        /// </summary>
        public void CloseInput()
        {
            // When deleteInput is false the input stream is left open and still referenced.
            if (!deleteInput)
            {
                return;
            }
            if (inputStream != null)
            {
                try {
                    // IO failures are ignored, and the reference is cleared, so a repeated call
                    // does nothing.
                    inputStream.ZL();
                } catch (System.IO.IOException) {
                    // just ignore it.
                }
                inputStream = null;
            }
        }

        /// <summary>
        /// Retrieves a string representation of this attachment.
        /// </summary>
        /// <returns> the String representation of the attachment</returns>
        public override string ToString()
        {
            // For example, ID "<a1>" and type "text/xml" give "<a1>:text/xml".
            return contentId.w() + ":" + contentType.w();
        }

        /// <summary>
        /// Releases the streams of this attachment.
        /// </summary>
        public void DisposeStreams() {

            // Each sink is released only if it was created, and the input stream is handled last
            // by CloseInput.
            if (content != null) {
                content.S();
            }
            if (source != null) {
                source.S();
            }
            if (output != null) {
                output.S();
            }

            CloseInput();
        }

        /// <summary>
        /// Copies the name parameter.
        /// </summary>
        /// <param name="ssp"></param>
        public void CopyNameTo(TextBuilder ssp)
        {
            ssp.Gr(name);
        }

        /// <summary>
        /// Copies the filename parameter.
        /// </summary>
        /// <param name="ssap"></param>
        public void CopyFileNameTo(TextBuilder ssap)
        {
            ssap.Gr(fileName);
        }

        /// <summary>
        /// Check content type.
        /// </summary>
        /// <param name="vch"></param>
        /// <returns></returns>
        public static bool IsXmlContentType(string vch) {
            // Only text/xml and application/xml, as compared by StringUtil.Ai, count as XML and
            // get canonicalized before hashing.
            return StringUtil.Ai(vch, "text/xml") || StringUtil.Ai(vch, "application/xml");
        }
    }
}
