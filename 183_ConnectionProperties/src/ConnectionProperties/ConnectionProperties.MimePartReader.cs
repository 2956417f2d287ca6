/*
 * Receives the encoded body of one MIME part through its write methods, stores it in a 64 KiB
 * buffer, and on each flush decodes that chunk (base64, or quoted-printable when asked) before
 * writing it to the output stream and, optionally, to a copy stream. The constructor does all the
 * setup. It parses the part headers, picks the decoder, and derives and sanitizes a file name. It
 * then chooses the output (the caller's stream, a uniquely named file in the directory, or an
 * in-memory accumulator) and tells the context about the part if the context is a part handler.
 * Callers write the data and then call Close, which flushes and, for memory output, keeps the
 * bytes for GetContent.
 */
namespace ConnectionProperties
{
    using System;
    using System.IO;

    internal sealed class MimePartReader : BodyStream
    {
        // optional stream that receives a copy of the data
        private BodyStream copy = null;
        // stream for content of mime body part, a file in the target
        // directory, a caller's stream or an in-memory buffer.
        private BodyStream output = null;
        // count of bytes buffered
        private int count = 0;
        /// <summary>
        /// Staging area for written bytes. FlushBuffer runs whenever all 65536 bytes are filled,
        /// and on Flush, so decoding happens one chunk at a time.
        /// </summary>
        private byte[] buffer = new byte[65536];
        // content type header of the part
        private string contentType = "";
        // path of the file written, might have a suffix appended for uniqueness.
        private string uniquePath = "";
        // file name from the part headers.
        private string fileName = "";
        // decodes base64 content.
        private Base64Decoder base64Decoder = null;
        // decodes quoted-printable content.
        private QuotedPrintableDecoder quotedPrintableDecoder = null;
        // content collected in memory when no file is written.
        private byte[] content = new byte[0];
        // copy stream gets decoded data
        private bool copyDecoded = false;
        /// <summary>
        /// Delegates with no alternate headers. The next overload then sets mode to 0, so only the
        /// Content-Disposition filename is used.
        /// </summary>
        public MimePartReader(string directory, string headers, bool decodeQuotedPrintable, BodyStream copyStream, BodyStream outputStream, IMimeContext context)
            : this(directory, headers, decodeQuotedPrintable, copyStream, outputStream, context, null)
        {
        }
        public MimePartReader(string directory, string headers, bool decodeQuotedPrintable, BodyStream copyStream, BodyStream outputStream, IMimeContext context, string alternateHeaders)
            : this(directory, headers, decodeQuotedPrintable, copyStream, outputStream, context, alternateHeaders, 0)
        {
        }
        /// <summary>
        /// The mode selects the name fallbacks. 2 or -1 also looks in Content-Type, and 1 or -1
        /// also looks in alternateHeaders. Any other value uses only Content-Disposition.
        /// </summary>
        public MimePartReader(string directory, string headers, bool decodeQuotedPrintable, BodyStream copyStream, BodyStream outputStream, IMimeContext context, string alternateHeaders, int mode)
        {
            copy = copyStream;
            ObjectList headerList = new ObjectList();
            HeaderReader.ParseHeaders(headerList, headers);
            // encoding type for body part.
            string encoding = CertificateSigner.GetHeader(headerList, "Content-Transfer-Encoding").ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // Base64 is decoded whatever decodeQuotedPrintable says. Quoted-printable is decoded
            // only when that flag is set; otherwise such content passes through still encoded.
            if (encoding.Equals("base64"))
            {
                base64Decoder = new Base64Decoder();
            }
            else if (decodeQuotedPrintable && encoding.Equals("quoted-printable"))
            {
                quotedPrintableDecoder = new QuotedPrintableDecoder();
            }
            // message content type header.
            this.contentType = CertificateSigner.GetHeader(headerList, "Content-Type");
            bool noFileName;
            noFileName = false;
            bool nameChanged, renamed;
            nameChanged = false;
            renamed = false;
            string name = this.GetFileNameParameter(CertificateSigner.GetHeader(headerList, "Content-Disposition"));
            noFileName = StringUtil.IsNullOrEmpty(name);
            // Content-Type is searched for a filename parameter first and then a name parameter. A
            // parsing exception is swallowed and leaves noFileName as it was.
            if (noFileName && (mode == 2 || mode == -1))
            {
                try
                {
                    name = this.GetFileNameParameter(CertificateSigner.GetHeader(headerList, "Content-Type"));
                    if (StringUtil.IsNullOrEmpty(name))
                    {
                        name = GetParameter(CertificateSigner.GetHeader(headerList, "Content-Type"), "name");
                    }
                    noFileName = StringUtil.IsNullOrEmpty(name);
                }
                catch (System.Exception)
                {
                }
            }
            // The alternate headers are consulted only while no name has been found, so they never
            // override a name taken from the part's own headers.
            if (noFileName && (StringUtil.IsNullOrEmpty(alternateHeaders)) == false && (mode == 1 || mode == -1))
            {
                try
                {
                    // try the alternate headers.
                    ObjectList alternateList = new ObjectList();
                    HeaderReader.ParseHeaders(alternateList, alternateHeaders);
                    name = this.GetFileNameParameter(CertificateSigner.GetHeader(alternateList, "Content-Disposition"));
                    if (StringUtil.IsNullOrEmpty(name))
                    {
                        name = GetParameter(CertificateSigner.GetHeader(alternateList, "Content-Type"), "name");
                    }
                    noFileName = StringUtil.IsNullOrEmpty(name);
                }
                catch (System.Exception)
                {
                }
            }
            // saved for comparison.
            string originalName = name;
            // safe derived form for actual use.
            name = SanitizeFileName(name);
            // nameChanged is only set when a name exists. For example, "..\in\a:b.edi" sanitizes
            // to "ab.edi" and so reports a change.
            if (!noFileName)
            {
                nameChanged = !originalName.Equals(name);
            }
            // Creates the target directory tree before any file is opened in it.
            if (directory.Length > 0)
            {
                FilePath directoryPath = new FilePath(directory);
                directoryPath.CreateDirectories();
            }
            // The default extension comes from the content type, tested in the order x12, edifact,
            // xml. So "application/edi-x12" gives .x12 and an unmatched type gives .edi. A file
            // name's own extension replaces this default below.
            string extension = "";
            string basePath = "";
            // extension from the content type
            if (this.contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("x12", System.StringComparison.Ordinal) >
                -1)
            {
                extension = ".x12";
            }
            else if (this.contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("edifact", System.StringComparison.Ordinal) >
                     -1)
            {
                extension = ".edifact";
            }
            else if (this.contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("xml", System.StringComparison.Ordinal) >
                     -1)
            {
                extension = ".xml";
            }
            else
            {
                extension = ".edi";
            }
            // With no name, the base name comes from DateFormatter and keeps the content-type
            // extension.
            if (name != null && name.Equals("") == false)
            {
                int i = 0;
                // The dot search starts at index 1, so a leading dot stays in the base name.
                // "report.tar.gz" splits into "report" and ".tar.gz", while ".profile" is treated
                // as having no extension.
                if ((i = name.IndexOf(".", 1, System.StringComparison.Ordinal)) != -1)
                {
                    basePath = System.IO.Path.Combine(directory, StringUtil.Substring(name, 0, i));
                    extension = StringUtil.SubstringFrom(name, i);
                }
                else
                {
                    basePath = System.IO.Path.Combine(directory, name);
                    extension = ""; // don't mix and match.
                }
            }
            else
            {
                // anonymous.
                basePath = System.IO.Path.Combine(directory, DateFormatter.Format(""));
            }
            // fileName holds the sanitized name; this is what GetFileName returns and BeginPart
            // receives.
            fileName = name;
            // certificate exchange messages are not stored.
            if (this.contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/ediint-cert-exchange+xml", System.StringComparison.Ordinal) >
                -1)
            {
                // Certificate exchange parts are only collected in memory. Clearing these forces
                // the ByteAccumulator branch, skips the BeginPart call and leaves GetFileName
                // empty.
                fileName = "";
                directory = "";
                context = null;
                outputStream = null;
            }
            // Output precedence: the caller's stream wins, then a file when a directory is given,
            // otherwise memory.
            if (outputStream != null)
            {
                this.output = outputStream;
            }
            else if (directory.Equals("") == false)
            {
                try
                {
                    // Any failure to pick or open the file is rethrown as PgpException 304.
                    // renamed is true when a -duplicate- suffix was needed.
                    uniquePath = MakeUniquePath(basePath, extension);
                    this.output = new FileOutputSink(uniquePath);
                    renamed = (uniquePath.Equals(basePath + extension) == false);
                }
                catch (System.Exception e)
                {
                    throw new PgpException(304, PgpException.GetMessage(e));
                }
            }
            else
            {
                this.output = new ByteAccumulator();
            }
            try
            {
                // Only a context that also implements IPartHandler is told about the part. The
                // flags say whether the name was missing, changed by sanitizing, or made unique.
                if (context != null && ((Object)context is IPartHandler))
                {
                    ((IPartHandler)((Object)context)).BeginPart(fileName, this.contentType, noFileName, nameChanged, renamed);
                }
            }
            catch (PgpException)
            {
                // If the handler rejects the part with a PgpException, the output is closed and
                // the newly created file deleted, ignoring errors, before the exception is
                // rethrown. Other exception types skip this cleanup.
                try
                {
                    this.output.Close();
                }
                catch (System.IO.IOException)
                {
                }
                try
                {
                    if (StringUtil.IsNullOrEmpty(uniquePath) == false)
                    {
                        FilePath file = new FilePath(uniquePath);
                        if (file.Exists())
                        {
                            file.Delete();
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                throw;
            }
        }
        // when set, the copy stream receives the decoded data.
        public void SetWriteOriginal(bool a)
        {
            // False by default, so the copy stream gets the still-encoded bytes. True sends it the
            // same decoded bytes the output receives.
            copyDecoded = a;
        }
        // write one byte
        public override void WriteByte(int a)
        {
            // Flushes before storing when the buffer is full, so the buffer never holds more than
            // 65536 bytes.
            bool test = count < this.buffer.Length;
            if (!test)
            {
                FlushBuffer();
            }
            byte[] array = this.buffer;
            int value; // increment after.
            count = (value = count) + 1;
            array[value] = (byte)a;
        }
        // write array of bytes.
        public override void WriteAll(byte[] a)
        {
            WriteRange(a, 0, a.Length);
        }
        public override void WriteRange(byte[] a, int b, int c)
        {
            int written = 0;
            // Copies as much as fits, flushing whenever the buffer is full. For example, with
            // 65000 bytes buffered, writing 1000 copies 536, flushes, then copies 464.
            while (written < c)
            {
                bool test = count < this.buffer.Length;
                if (!test)
                {
                    FlushBuffer();
                }
                int m = System.Math.Min(this.buffer.Length - count, c - written);
                IoUtil.CopyArray(a, b, this.buffer, count, m);
                count += m;
                b += m;
                written += m;
            }
        }
        private void FlushBuffer()
        {
            // decode and pass on data chunk by chunk.
            byte[] data = null;
            int toTransfer = 0;
            if (base64Decoder != null)
            {
                // Each flush decodes only the bytes buffered so far, using the same decoder
                // instance on every call. toTransfer is the decoded length, which can differ from
                // count.
                data = base64Decoder.Decode(this.buffer, 0, count);
                toTransfer = data.Length;
            }
            else if (quotedPrintableDecoder != null)
            {
                data = quotedPrintableDecoder.Decode(this.buffer, 0, count);
                toTransfer = data.Length;
            }
            else
            {
                data = this.buffer;
                toTransfer = count;
            }
            if (copy != null)
            {
                if (copyDecoded)
                {
                    copy.WriteRange(data, 0, toTransfer);
                }
                else
                {
                    copy.WriteRange(this.buffer, 0, count);
                }
            }
            // count is reset only after the copy and output writes both return. If either throws,
            // the chunk stays in the buffer.
            this.output.WriteRange(data, 0, toTransfer);
            count = 0;
        }
        public override void Flush()
        {
            // Buffered data is pushed through first, then the copy stream and the output are
            // flushed, in that order.
            FlushBuffer();
            if (copy != null)
            {
                copy.Flush();
            }
            this.output.Flush();
        }
        public override void Close()
        {
            // Flush errors are ignored so the streams still get closed. Memory content is taken
            // from the accumulator before it is closed.
            try
            {
                Flush(); // move out any buffered data before close of followers.
            }
            catch (System.Exception)
            {
            }
            // content kept in memory is handed to the caller.
            if ((this.output is ByteAccumulator))
            {
                content = ((ByteAccumulator)((Object)this.output)).ToArray();
            }
            if (copy != null)
            {
                copy.Close();
            }
            this.output.Close();
        }
        public byte[] GetContent()
        {
            // Empty until Close has run on an in-memory output. It stays empty for file or caller
            // output.
            byte[] result = content;
            return result;
        }
        public string GetContentType()
        {
            string result = contentType;
            return result;
        }
        public string GetFileName()
        {
            string result = fileName;
            return result;
        }
        public string GetUniquePath()
        {
            // Empty unless a file was created in the directory.
            string result = uniquePath;
            return result;
        }
        private string GetFileNameParameter(string a)
        {
            string result = GetParameter(a, "filename");
            return result;
        }
        private string GetParameter(string a, string b)
        {
            int c;
            // Only the text after the first ';' is parsed, which drops the disposition or media
            // type. For example, "attachment; filename=\"a.edi\"" parses " filename=\"a.edi\"". A
            // ';' at index 0 leaves the string whole.
            if ((c = a.IndexOf(";", System.StringComparison.Ordinal)) > 0)
            {
                // only the parameters
                a = StringUtil.SubstringFrom(a, c + 1);
            }
            ObjectList h = ContentParameter.Parse(a);
            string p = ContentParameter.GetValue(h, b);
            return p;
        }
        private string MakeUniquePath(string a, string b)
        {
            string c = a + b;
            FilePath h = new FilePath(c); // might exist, if two entries with the same name.
            // Uses the plain name when it does not exist yet and can be created. Otherwise it
            // tries base-duplicate-1, -2 and so on, e.g. "in/order-duplicate-1.xml". If no
            // candidate passes, the last one tried is returned.
            if (h.Exists() == false && h.CanCreate())
            {
                return c;
            }
            for (int p = 1; p <= (int)Int32.MaxValue; p++)
            {
                c = a + "-duplicate-" + p + b;
                h = new FilePath(c);
                if (h.Exists() == false && h.CanCreate())
                {
                    // no file with same name exists so use it
                    break;
                }
            }
            return c;
        }
        private string SanitizeFileName(string a)
        {
            ByteBuffer2 s = new ByteBuffer2();
            s.Assign(a);
            // drop any directory part
            int backslash = s.LastIndexOf('\\');
            int slash = s.LastIndexOf('/');
            int last = backslash > slash ? backslash : slash;
            if (last >= 0)
            {
                s.DropPrefix(last + 1);
            }
            // remove characters not allowed in file names.
            s.Replace("?", "");
            s.Replace("<", "");
            s.Replace(">", "");
            s.Replace(":", "");
            s.Replace("*", "");
            s.Replace("|", "");
            s.Replace("\"", "");
            string result = s.GetText();
            return result;
        }
    }
}
