/*
 * Holds one SOAP-with-attachments part: its MIME headers, its content buffers and the settings for
 * signing it. Content starts in a lazily created content buffer, which may be filled from an input
 * stream. From there it can be digested for a signature, decrypted in place, or copied into an
 * output buffer for sending, with encoding applied where transferEncoding is 2. The reverse path
 * decodes the output buffer back into the content buffer. A cached header block is built once and
 * rebuilt only after SetContentType clears it, and ReleaseResources frees every buffer and closes
 * the stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DataProvider
{
    /// <summary>
    ///  SOAP message attachment. Contains the headers, content and the signature.
    /// </summary>
    /// <seealso cref="BaseComponent" />
    internal sealed class SwaAttachment : BaseComponent
    {
        /// <summary>
        ///  content-description
        /// </summary>
        private TextBuilder contentDescription = new TextBuilder();

        /// <summary>
        ///  content-disposition
        /// </summary>
        private TextBuilder contentDisposition = new TextBuilder();

        /// <summary>
        ///  content-id
        /// </summary>
        private TextBuilder contentId = new TextBuilder();

        /// <summary>
        ///  content-location
        /// </summary>
        private TextBuilder contentLocation = new TextBuilder();

        /// <summary>
        ///  content-type
        /// </summary>
        private TextBuilder contentType = new TextBuilder();

        /// <summary>
        ///  name: the name of the attachment.
        /// </summary>
        private TextBuilder attachmentName = new TextBuilder();

        /// <summary>
        ///  filename: the file name of the attached content
        /// </summary>
        private TextBuilder fileName = new TextBuilder();

        /// <summary>
        /// Copied from the parsed part in LoadFromPart and handed out unchanged by
        /// ReadHeaderPrefix.
        /// </summary>
        private TextBuilder headerPrefix = new TextBuilder();

        /// <summary>
        ///  Content transfer encoding of the attachment data; 2 is base64
        /// </summary>
        private int transferEncoding = -1;

        /// <summary>
        ///  Digest algorithm for this attachment data
        /// </summary>
        private TextBuilder hashAlgorithm = new TextBuilder();

        /// <summary>
        ///  Transform algorithm
        /// </summary>
        private TextBuilder transformUri = new TextBuilder();

        /// <summary>
        ///  SwA profile of the attachment
        /// </summary>
        private TextBuilder profileUri = new TextBuilder();

        /// <summary>
        /// Only stored and returned here; callers set and read it through SetProcessed and
        /// IsProcessed.
        /// </summary>
        private bool processed = false;

        /// <summary>
        /// Passed to every MimePart2 this class creates, so all content, decrypted, canonical and
        /// output buffers share this location.
        /// </summary>
        private TextBuilder contentPath = new TextBuilder();

        // The attachment content buffer used for encryption, compression etc.
        private MimePart2 contentBuffer = null;

        // A buffer where the decrypted content is located.
        private MimePart2 decryptedBuffer = null;

        /// <summary>
        ///  The attachment content is written to this buffer for sending it
        /// </summary>
        private MimePart2 outputBuffer = null;

        /// <summary>
        /// When set and the content buffer is still empty, its whole content is copied into the
        /// content buffer on first use, in BuildSignedStream or PrepareOutputContent.
        /// </summary>
        private StreamWrapper inputStream = null;
        /// <summary>
        /// Gates CloseInputStream; when false the stream is left open for its owner to close.
        /// </summary>
        private bool ownsInputStream = true;

        private bool skipHashing = false;

        /// <summary>
        /// If non-empty when BeginContent runs, this text becomes the initial content instead of an
        /// empty buffer.
        /// </summary>
        private TextBuilder sourceContent = new TextBuilder();

        /// <summary>
        ///  MIME header
        /// </summary>
        private TextBuilder mimeHeader = new TextBuilder();

        /// <summary>
        /// Set by the first BeginContent call so later calls return without replacing the content
        /// buffer.
        /// </summary>
        private bool contentStarted = false;
        /// <summary>
        /// Decides whether BuildDisposition wraps the name and filename values in double quotes.
        /// </summary>
        private bool quoteParameters = true;

        /// <summary>
        /// Default constructor. Default values for the transform, the profile and the
        /// message digest used for the attachment signature are specified here.
        /// </summary>
        public SwaAttachment()
        {
            // Any value other than 1 selects the content-signature transform, so this sets the
            // content-only digest mode, where headers are not hashed.
            SelectSignatureTransform(0);
            // Compared in DecryptAttachment: only the Attachment-Complete profile makes decryption
            // parse embedded MIME headers, so this default makes decrypted bytes the content
            // itself.
            profileUri.SetText(
                "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only");
            // The name passed to ArrayUtil.CreateHash for both digests in ComputeDigests.
            hashAlgorithm.SetText("sha256");
        }

        public void BeginContent(string path)
        {
            // Only the first call has any effect; later calls keep the existing buffer and path.
            bool notStarted = !contentStarted;
            if (!notStarted)
            {
                return;
            }
            contentStarted = true;
            contentPath.SetText(path);
            // Chooses the content source: stored sourceContent text if there is any, otherwise an
            // empty buffer at the given path.
            notStarted = sourceContent.GetLength() <= 0;
            if (!notStarted)
            {
                contentBuffer = new MimePart2(sourceContent.ToString());
                // The buffer built from text is still given the path so it behaves like the
                // path-based buffers.
                contentBuffer.SetDirectory(contentPath.GetText());
                return;
            }

            contentBuffer = new MimePart2(contentPath.GetText(), "");
        }

        public void ReadContentDescription(TextBuilder target)
        {
            target.CopyFrom(contentDescription);
            return;
        }

        public void ReadDispositionHeader(TextBuilder target)
        {
            target.CopyFrom(contentDisposition);
            return;
        }

        public void ReadContentLocation(TextBuilder target)
        {
            target.CopyFrom(contentLocation);
            return;
        }

        public void ReadContentId(TextBuilder target)
        {
            target.CopyFrom(contentId);
            return;
        }

        public void ReadContentType(TextBuilder target)
        {
            target.CopyFrom(contentType);
            return;
        }

        /// <summary>
        /// Changing the type invalidates the cached header block, so the next BuildMimeHeader
        /// rebuilds it with the new Content-Type; it is the only member here that clears that
        /// cache.
        /// </summary>
        public void SetContentType(string value)
        {
            contentType.SetText(value);
            mimeHeader.Clear();
            return;
        }

        /// <summary>
        /// Passes false so no preparation runs; the bytes are added to the output buffer as given,
        /// creating the buffer on first use.
        /// </summary>
        public void WriteContentBytes(byte[] data, int offset, int count)
        {
            MimePart2 buffer = GetOutputBuffer(false);
            buffer.GetOutputStream().WriteRange(data, offset, count);
            return;
        }

        public bool IsSameContentId(string id)
        {
            string ownId;
            bool result;
            // An empty or null id counts as a match, so callers can treat a missing reference as
            // referring to any attachment.
            bool hasId = !StringHelper.IsNullOrEmpty(id);
            if (!hasId)
            {
                result = true;
            }
            else
            {
                ownId = contentId.GetText();
                // Both sides are brought to angle-bracket form before comparing, and the
                // comparison ignores case. Example: stored "part1" and argument "<PART1>" become
                // "<part1>" and "<PART1>", which match.
                hasId = ownId.StartsWith("<", StringComparison.Ordinal);
                if (!hasId)
                {
                    ownId = "<" + ownId + ">";
                }

                hasId = id.StartsWith("<", StringComparison.Ordinal);
                if (!hasId)
                {
                    id = "<" + id + ">";
                }

                result = StringHelper.EqualsIgnoreCase(ownId, id);
            }

            return result;
        }

        /// <summary>
        /// Appends Content-Description, Content-Disposition, Content-ID, Content-Location and
        /// Content-Type in that order, each ending in CRLF and omitted when empty. No blank line is
        /// appended; BuildMimeHeader and ComputeDigests add their own terminator.
        /// </summary>
        public void WriteMimeHeaders(TextBuilder target)
        {
            var d = new TextBuilder();
            ReadContentDescription(d);
            // Folded header lines are unfolded so the value stays on one line; only description
            // and location are unfolded, while disposition and type are written as stored.
            d.SetText(HeaderBlock.UnfoldLines(d.GetText()));
            bool ae = d.GetLength() <= 0;
            if (!ae)
            {
                target.AppendText("Content-Description: ");
                target.AppendBytes(d.GetBytes());
                target.AppendBytes(EnvironmentInfo.CrLf);
            }

            var c = new TextBuilder();
            ReadDispositionHeader(c);
            ae = c.GetLength() <= 0;
            if (!ae)
            {
                target.AppendText("Content-Disposition: ");
                target.AppendBytes(c.GetBytes());
                target.AppendBytes(EnvironmentInfo.CrLf);
            }

            var cId = new TextBuilder();
            ReadContentId(cId);
            ae = cId.GetLength() <= 0;
            if (!ae)
            {
                // Brackets are added only when the id neither starts with "<" nor ends with ">";
                // for example "a1" is written as "<a1>".
                ae = cId.StartsWith("<") || cId.EndsWith(">");
                if (!ae)
                {
                    var cL = new TextBuilder();
                    cL.AppendText("<");
                    cL.AppendText(cId.GetText());
                    cL.AppendText(">");
                    cId.CopyFrom(cL);
                }

                target.AppendText("Content-ID: ");
                target.AppendBytes(cId.GetBytes());
                target.AppendBytes(EnvironmentInfo.CrLf);
            }

            var cLn = new TextBuilder();
            ReadContentLocation(cLn);
            ae = cLn.GetLength() <= 0;
            if (!ae)
            {
                cLn.SetText(HeaderBlock.UnfoldLines(cLn.GetText()));
                target.AppendText("Content-Location: ");
                target.AppendBytes(cLn.GetBytes());
                target.AppendBytes(EnvironmentInfo.CrLf);
            }

            var cType = new TextBuilder();
            ReadContentType(cType);
            ae = cType.GetLength() <= 0;
            if (!ae)
            {
                target.AppendText("Content-Type: ");
                target.AppendBytes(cType.GetBytes());
                target.AppendBytes(EnvironmentInfo.CrLf);
            }
        }

        public bool IsProcessed()
        {
            bool result = processed;
            return result;
        }

        public void SetProcessed(bool value)
        {
            processed = value;
            return;
        }

        public void SetHashAlgorithm(string value)
        {
            hashAlgorithm.SetText(value);
            return;
        }

        public void SetTransformUri(string value)
        {
            transformUri.SetText(value);
            return;
        }

        public string GetTransformUri()
        {
            string result = transformUri.GetText();
            return result;
        }

        /// <summary>
        /// Switches between the two SwA signature transforms; ComputeDigests hashes the MIME
        /// headers only for the complete transform.
        /// </summary>
        public void SelectSignatureTransform(int transform)
        {
            switch (transform)
            {
                case 0:
                default:
                {
                    transformUri.SetText(
                        "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
                    break;
                }
                case 1:
                {
                    transformUri.SetText(
                        "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform");
                    break;
                }
            }

            return;
        }

        public void SetProfileUri(string value)
        {
            profileUri.SetText(value);
            return;
        }

        /// <summary>
        /// Returns the stream whose bytes form the signed content. For XML content types, the raw
        /// bytes are first read into canonicalBytes and the text is canonicalized with exclusive
        /// C14N. The canonical result goes either into canonicalBuffer or over the content buffer
        /// itself. Other types return the content stream unchanged and leave canonicalBytes empty.
        /// </summary>
        public StreamWrapper BuildSignedStream(bool prepare, MimePart2 canonicalBuffer, ByteBuffer canonicalBytes, bool useSeparateBuffer)
        {
            StreamWrapper stream = null;
            // Called first so the content buffer exists before it is tested for emptiness below.
            MimePart2 content = GetIsDirectory();
            string canonical;
            StreamWrapper result;
            bool skip = !prepare;
            if (!skip)
            {
                // The input stream is read only when preparing, when a stream is present and when
                // the buffer is still empty, so content already present is never overwritten.
                skip = GetInputStream() == null || !contentBuffer.IsEmpty();
                if (!skip)
                {
                    LoadContentFromInputStream();
                }
            }

            stream = content.GetInputStream();
            content.Rewind();
            skip = !IsXmlContentType(contentType.GetText());
            if (!skip)
            {
                // canonicalBytes keeps the bytes as read, before canonicalization; ComputeDigests
                // hashes them as the second digest.
                MessageUtils.ReadToBuffer(stream, canonicalBytes);
                canonical = MessageUtils.Canonicalize(canonicalBytes.GetText(), "", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
                skip = !useSeparateBuffer;
                if (!skip)
                {
                    // The separate-buffer path leaves the content buffer with its original bytes
                    // and only rewinds it.
                    content.Rewind();
                    canonicalBuffer.SetData(StringHelper.ToBytes(canonical));
                    canonicalBuffer.Rewind();
                    stream = canonicalBuffer.GetInputStream();
                }
                else
                {
                    // Without a separate buffer the stored content is replaced by the canonical
                    // text, which later output then carries.
                    content.SetData(StringHelper.ToBytes(canonical));
                    content.Rewind();
                    stream = content.GetInputStream();
                }
            }

            result = stream;
            return result;
        }

        /// <summary>
        /// Writes the main digest into digest and, for XML content, a second digest of the
        /// pre-canonical bytes into xmlDigest. It returns false if creating a hasher fails with a
        /// CryptographicException or if hashing throws, and in both cases leaves the targets unset.
        /// With prepare set, the cached header block and disposition are built first, so the hashed
        /// Content-Disposition reflects name and filename.
        /// </summary>
        public bool ComputeDigests(TextBuilder digest, bool prepare, TextBuilder xmlDigest, bool useSeparateBuffer)
        {
            MimePart2 canonicalBuffer;
            ByteBuffer canonicalBytes;
            StreamWrapper content;
            HashAlgorithm hasher, xmlHasher;
            TextBuilder headers;
            bool skip = !prepare;
            if (!skip)
            {
                BuildMimeHeader();
            }

            canonicalBuffer = new MimePart2(contentPath.GetText(), "");
            canonicalBytes = new ByteBuffer();
            content = BuildSignedStream(prepare, canonicalBuffer, canonicalBytes, useSeparateBuffer);
            hasher = null;
            xmlHasher = null;
            try
            {
                hasher = ArrayUtil.CreateHash(hashAlgorithm.GetText());
                // A second hasher exists only when BuildSignedStream captured bytes, which happens
                // only for XML content types.
                skip = canonicalBytes.Length() <= 0;
                if (!skip)
                {
                    xmlHasher = ArrayUtil.CreateHash(hashAlgorithm.GetText());
                }

                // Under the complete transform the headers from WriteMimeHeaders plus the header
                // terminator are passed to TransformBlock before the content is hashed. The set
                // excludes Content-Transfer-Encoding, which only the cached block carries.
                skip = !transformUri.EqualsIgnoreCase(
                    "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform");
                if (!skip)
                {
                    headers = new TextBuilder();
                    WriteMimeHeaders(headers);
                    byte[] headerBytes = headers.GetBytes();
                    byte[] terminator = ByteConstants.HeaderTerminator;
                    hasher.TransformBlock(headerBytes, 0, headerBytes.Length, null, 0);
                    hasher.TransformBlock(terminator, 0, terminator.Length, null, 0);
                    skip = xmlHasher == null;
                    if (!skip)
                    {
                        xmlHasher.TransformBlock(headerBytes, 0, headerBytes.Length, null, 0);
                        xmlHasher.TransformBlock(terminator, 0, terminator.Length, null, 0);
                    }
                }
            }
            catch (CryptographicException)
            {
                return false;
            }

            try
            {
                // The main digest covers the stream from BuildSignedStream, so for XML it is the
                // canonical text rather than the bytes as stored.
                hasher.ComputeHash(content);
                skip = xmlHasher == null;
                if (!skip)
                {
                    xmlHasher.ComputeHash(canonicalBytes.ToArray());
                }
            }
            catch (Exception)
            {
                return false;
            }

            digest.SetValue(ArrayUtil.GetDigest(hasher));
            // xmlDigest may be null, in which case the second digest is computed but not returned.
            skip = xmlHasher == null || xmlDigest == null;
            if (!skip)
            {
                xmlDigest.SetValue(ArrayUtil.GetDigest(xmlHasher));
            }

            return true;
        }

        /// <summary>
        /// Loads the attachment headers from a parsed MIME part.
        /// </summary>
        /// <param name="part">a mime part</param>
        public void LoadFromPart(MimePart part)
        {
            contentType.SetText(part.GetContentType());
            contentId.SetText(part.GetContentId());
            contentDisposition.SetText(part.GetDisposition());
            // Only the two headers matched below are taken from the list, by exact, case-sensitive
            // comparison; if a name repeats, the last value wins.
            for (int index = 0; index < part.GetHeaders().Count; index++)
            {
                FtpCommand header = (FtpCommand)part.GetHeaders()[index];
                bool skip = !header.IsEnabled().Equals("Content-Location");
                if (!skip)
                {
                    contentLocation.SetText(header.GetText());
                }
                else
                {
                    skip = !header.IsEnabled().Equals("Content-Description");
                    if (!skip)
                    {
                        contentDescription.SetText(header.GetText());
                    }
                }
            }

            // Records transferEncoding, which later decides whether output is encoded or copied as
            // is and whether the header says base64 or binary.
            headerPrefix.SetText(part.GetHeaderPrefix());
            transferEncoding = part.GetTransferEncoding();
            attachmentName.SetText(part.GetName());
            fileName.SetText(part.GetFileName());
        }

        public void ReadHeaderPrefix(TextBuilder target)
        {
            target.CopyFrom(headerPrefix);
            return;
        }

        /// <summary>
        /// Lazily creates the content buffer at contentPath; callers use it to guarantee
        /// contentBuffer is non-null before touching it directly.
        /// </summary>
        public MimePart2 GetIsDirectory()
        {
            MimePart2 result;
            bool exists = !(contentBuffer == null);
            if (!exists)
            {
                contentBuffer = new MimePart2(contentPath.GetText(), "");
            }

            result = contentBuffer;
            return result;
        }

        private void LoadContentFromInputStream()
        {
            var buffer = new ByteBuffer();
            MessageUtils.ReadToBuffer(GetInputStream(), buffer);
            // Reads the stream to its end into memory before storing it, replacing whatever the
            // buffer held.
            contentBuffer.SetData(buffer.ToArray());
        }

        private MimePart2 GetDecryptedBuffer()
        {
            MimePart2 result;
            bool exists = !(decryptedBuffer == null);
            if (!exists)
            {
                decryptedBuffer = new MimePart2(contentPath.GetText(), "");
            }

            result = decryptedBuffer;
            return result;
        }

        /// <summary>
        /// Fills the output buffer for sending from the decrypted buffer when it is non-empty, else
        /// from the content buffer. The content buffer is first loaded from the input stream if it
        /// is empty and a stream exists. It expects outputBuffer to exist already, which
        /// GetOutputBuffer ensures.
        /// </summary>
        private void PrepareOutputContent()
        {
            StreamWrapper source = null;
            MimePart2 decrypted = GetDecryptedBuffer();
            StreamWrapper target;
            BerBuffer codec;
            byte[] buffer;
            int read;
            bool skip = decrypted.IsEmpty();
            if (!skip)
            {
                decrypted.Rewind();
                source = decrypted.GetInputStream();
            }

            skip = !(source == null);
            if (!skip)
            {
                // GetIsDirectory also makes sure contentBuffer is non-null before it is rewound
                // below.
                skip = GetInputStream() == null || !GetIsDirectory().IsEmpty();
                if (!skip)
                {
                    LoadContentFromInputStream();
                }

                contentBuffer.Rewind();
                source = contentBuffer.GetInputStream();
            }

            target = outputBuffer.GetOutputStream();
            // The output buffer is emptied first so repeated preparation does not append a second
            // copy.
            outputBuffer.Truncate();
            codec = new BerBuffer(null, new object());
            codec.SetInput(source);
            codec.SetOutput(target);
            // Value 2 is the encoding that BuildMimeHeader labels base64; the codec then encodes
            // source into target, and any other value falls through to a plain copy.
            if (transferEncoding == 2)
            {
                codec.SetMode(1);
                codec.Encode();
                return;
            }

            // Plain copy in 4096-byte chunks until ReadBuffer returns 0 or less.
            buffer = new byte[4096];
            while (true)
            {
                read = source.ReadBuffer(buffer);
                skip = read > 0;
                if (!skip)
                {
                    break;
                }

                target.WriteRange(buffer, 0, read);
            }
        }

        /// <summary>
        /// Mirror of PrepareOutputContent: reads the output buffer back into the content buffer,
        /// decoding when transferEncoding is 2 and copying bytes otherwise. outputBuffer must
        /// already exist.
        /// </summary>
        public void ReverseTransformContent()
        {
            outputBuffer.Rewind();
            StreamWrapper source = outputBuffer.GetInputStream();
            // GetIsDirectory runs before the Truncate call so contentBuffer is non-null when it is
            // emptied.
            StreamWrapper target = GetIsDirectory().GetOutputStream();
            contentBuffer.Truncate();
            BerBuffer codec = new BerBuffer(null, new object());
            codec.SetInput(source);
            codec.SetOutput(target);
            byte[] buffer;
            int read;
            if (transferEncoding == 2)
            {
                codec.SetMode(1);
                codec.Decode();
                return;
            }

            buffer = new byte[4096];
            while (true)
            {
                read = source.ReadBuffer(buffer);
                bool hasData = read > 0;
                if (!hasData)
                {
                    break;
                }

                target.WriteRange(buffer, 0, read);
            }
        }

        /// <summary>
        /// Builds the content-disposition header from the attachment name and file name.
        /// </summary>
        private void BuildDisposition()
        {
            // Nothing is built when both name and filename are empty, so a disposition loaded from
            // a parsed part survives; otherwise it is overwritten. Example with quoting on, name
            // "doc" and filename "a.xml": attachment; name="doc"; filename="a.xml".
            bool skip = attachmentName.GetLength() <= 0 && !(fileName.GetLength() > 0);
            if (!skip)
            {
                contentDisposition.SetText("attachment");
                skip = attachmentName.GetLength() <= 0;
                if (!skip)
                {
                    skip = !quoteParameters;
                    if (!skip)
                    {
                        contentDisposition.AppendText("; name=\"" + attachmentName.GetText() + "\"");
                    }
                    else
                    {
                        contentDisposition.AppendText("; name=" + attachmentName.GetText());
                    }
                }

                skip = fileName.GetLength() <= 0;
                if (!skip)
                {
                    skip = !quoteParameters;
                    if (!skip)
                    {
                        contentDisposition.AppendText("; filename=\"" + fileName.GetText() + "\"");
                    }
                    else
                    {
                        contentDisposition.AppendText("; filename=" + fileName.GetText());
                    }
                }
            }
        }

        /// <summary>
        /// Builds the header block once and caches it; while it is non-empty, later calls do
        /// nothing even if the headers have changed, unless SetContentType has cleared it.
        /// </summary>
        private void BuildMimeHeader()
        {
            bool built = !(mimeHeader.GetLength() == 0);
            if (!built)
            {
                BuildDisposition();
                WriteMimeHeaders(mimeHeader);
                mimeHeader.AppendBytes(StringHelper.ToBytes("Content-Transfer-Encoding: "));
                if (transferEncoding == 2)
                {
                    mimeHeader.AppendBytes(StringHelper.ToBytes("base64"));
                }
                else
                {
                    mimeHeader.AppendBytes(StringHelper.ToBytes("binary"));
                }

                // Two CRLFs end the Content-Transfer-Encoding line and then the header block,
                // giving the blank line before the body.
                mimeHeader.AppendBytes(EnvironmentInfo.CrLf);
                mimeHeader.AppendBytes(EnvironmentInfo.CrLf);
            }
        }

        /// <summary>
        /// Creates the output buffer on first use. With prepare set and the buffer empty, it is
        /// filled from the content; a non-empty buffer is returned as it is.
        /// </summary>
        private MimePart2 GetOutputBuffer(bool prepare)
        {
            MimePart2 result;
            bool skip = !(outputBuffer == null);
            if (!skip)
            {
                outputBuffer = new MimePart2(contentPath.GetText(), "");
            }

            skip = !prepare || !outputBuffer.IsEmpty();
            if (!skip)
            {
                PrepareOutputContent();
            }

            result = outputBuffer;
            return result;
        }

        /// <summary>
        /// Decrypts the stored content with the given key and algorithm and makes the result the
        /// new content. Failures of the decrypt step are wrapped in ArchiveException, and the new
        /// buffer is released first. Under the Attachment-Complete profile the decrypted bytes
        /// carry their own MIME headers, which are parsed into this attachment before the body
        /// becomes the content.
        /// </summary>
        public void DecryptAttachment(TextBuffer key, string algorithm, TextBuilder target)
        {
            MimePart2 decrypted;
            MimeReader reader;
            byte[] headerBytes;
            MimeHeaderEncoder encoder;
            MimePart2 savedOutput;
            bool skip = decryptedBuffer == null;
            if (!skip)
            {
                decryptedBuffer.Release();
            }

            // From here decryptedBuffer refers to the buffer holding the data as it was before
            // decryption, while contentBuffer is replaced below. PrepareOutputContent prefers
            // decryptedBuffer whenever it is non-empty.
            decryptedBuffer = contentBuffer;
            decryptedBuffer.Rewind();
            decrypted = new MimePart2(contentPath.GetText(), "");
            try
            {
                MessageUtils.DecryptStream(decryptedBuffer.GetInputStream(), decrypted.GetOutputStream(), algorithm, key);
            }
            catch (Exception ex)
            {
                decrypted.Release();
                throw new ArchiveException(ex);
            }

            skip = !profileUri.EqualsIgnoreCase(
                "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete");
            if (!skip)
            {
                decrypted.Rewind();
                try
                {
                    reader = new MimeReader(decrypted.GetInputStream(), EnvironmentInfo.LineBreak);
                    reader.SetStrict(false);
                    reader.SetLineBreak(EnvironmentInfo.LineBreak);
                    headerBytes = reader.ReadHeaderBytes();
                    encoder = new MimeHeaderEncoder(false);
                    // Header bytes that are null or fail to parse both raise error 1224; a
                    // successful parse updates this attachment's headers.
                    skip = headerBytes != null && MessageUtils.ParseAttachmentHeaders(this, headerBytes, encoder);
                    if (!skip)
                    {
                        throw new ArchiveException(1224, "Cannot parse the decrypted attachment heaaders.");
                    }

                    try
                    {
                        // The output buffer is swapped out so CopyPartStream writes the body into
                        // a fresh buffer, which becomes the content before the saved output buffer
                        // is put back.
                        savedOutput = outputBuffer;
                        outputBuffer = new MimePart2(contentPath.GetText(), "");
                        SoapSecurityProcessor.CopyPartStream(this, reader, target);
                        contentBuffer = outputBuffer;
                        outputBuffer = savedOutput;
                    }
                    catch (IOException)
                    {
                        throw new ArchiveException(1224, "Cannot parse the decrypted attachment content.");
                    }
                }
                finally
                {
                    // The decrypted part is released on every path out of this branch because its
                    // body has been copied into the new content buffer.
                    decrypted.Release();
                }
            }
            else
            {
                // For other profiles the decrypted bytes are the content with no header parsing.
                contentBuffer = decrypted;
            }
        }

        public void SetSkipHashing(bool value)
        {
            skipHashing = value;
            return;
        }

        public StreamWrapper GetInputStream()
        {
            StreamWrapper result = inputStream;
            return result;
        }

        /// <summary>
        /// Adds to the end of the content buffer, creating it on first use.
        /// </summary>
        public void AppendToContent(ByteBuffer data)
        {
            GetIsDirectory().Append(data);
            return;
        }

        /// <summary>
        /// Does nothing unless this attachment owns the stream. IOException on close is ignored,
        /// and the reference is cleared so a second call has no effect.
        /// </summary>
        public void CloseInputStream()
        {
            bool owns = ownsInputStream;
            if (owns)
            {
                bool missing = inputStream == null;
                if (!missing)
                {
                    try
                    {
                        inputStream.CloseStream();
                    }
                    catch (IOException)
                    {
                    }

                    inputStream = null;
                }
            }
        }

        /// <summary>
        /// Gives "id:type", for example "&lt;a1&gt;:text/xml".
        /// </summary>
        public override string ToString()
        {
            string result = contentId.GetText() + ":" + contentType.GetText();
            return result;
        }

        /// <summary>
        /// Releases each buffer that exists, then closes the input stream if it is owned. After
        /// DecryptAttachment, contentBuffer and decryptedBuffer are distinct objects, so each is
        /// released once.
        /// </summary>
        public void ReleaseResources()
        {
            bool missing = contentBuffer == null;
            if (!missing)
            {
                contentBuffer.Release();
            }

            missing = decryptedBuffer == null;
            if (!missing)
            {
                decryptedBuffer.Release();
            }

            missing = outputBuffer == null;
            if (!missing)
            {
                outputBuffer.Release();
            }

            CloseInputStream();
        }

        public void ReadAttachmentName(TextBuilder target)
        {
            target.CopyFrom(attachmentName);
            return;
        }

        public void ReadFileName(TextBuilder target)
        {
            target.CopyFrom(fileName);
            return;
        }

        /// <summary>
        /// Exact, case-insensitive match against two types only, so a value with parameters such as
        /// "text/xml; charset=utf-8" is not treated as XML.
        /// </summary>
        public static bool IsXmlContentType(string type)
        {
            bool result = StringHelper.EqualsIgnoreCase(type, "text/xml") || StringHelper.EqualsIgnoreCase(type, "application/xml");
            return result;
        }
    }
}
