/*
 * Takes the encoded body of one MIME part through its write methods and stores the decoded bytes
 * in a file, a caller-supplied stream or memory. The constructor reads the part headers and picks
 * a base64 or quoted-printable decoder. It also works out an attachment name and extension,
 * chooses the output, and reports the outcome to the log sink when it is an IHttpSource. Writes
 * collect in a 64 KiB buffer. Each FlushBuffer decodes that chunk, writes it to the output and,
 * when a downstream stream is set, copies either the decoded or the raw bytes there. CloseStream
 * flushes, keeps an in-memory output's bytes for GetExtractedBytes, then closes downstream and
 * output.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DataProvider
{
    internal sealed class MimePartStream : StreamWrapper
    {
        public MimePartStream(string dir, string rp_, bool isEncrypted, StreamWrapper cdo, StreamWrapper stj, LogSinkBase log) : this(dir, rp_, isEncrypted, cdo, stj, log, (string)null)
        {
        }

        /// <summary>
        /// Policy 0 runs neither file-name fallback, so only the filename parameter of the part's
        /// Content-Disposition is used.
        /// </summary>
        public MimePartStream(string dir, string rp_, bool isEncrypted, StreamWrapper cdo, StreamWrapper stj, LogSinkBase log, string fileName)
            : this(dir, rp_, isEncrypted, cdo, stj, log, fileName, 0)
        {

        }

        private StreamWrapper downstream = null;

        private StreamWrapper output = null;

        private int bufferPos = 0;

        private byte[] buffer = new byte[65536];

        private string contentType = "";

        private string savedPath = "";

        private string contentName = "";

        private Base64Decoder base64Decoder = null;

        private QuotedPrintableDecoder qpDecoder = null;

        private byte[] extractedBytes = new byte[0];

        /// <summary>
        /// Set through SetFlushToDownstream: true sends decoded bytes to downstream, false sends
        /// the encoded bytes exactly as written.
        /// </summary>
        private bool writeDecodedToDownstream = false;

        public MimePartStream(string dir, string rp_, bool isEncrypted, StreamWrapper cdo, StreamWrapper stj, LogSinkBase log, string fileName, int policy)
        {
            downstream = cdo;
            // parse headers - content type/encoding and file options
            ItemList headers = new ItemList();
            HeaderBlock.ParseHeaders(headers, rp_);

            // Base64 is decoded whenever declared, but quoted-printable only when isEncrypted is
            // set; any other encoding is passed through unchanged.
            string bodyTransformation = SmimeProcessor2.GetHeaderValue(headers, "Content-Transfer-Encoding").ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (bodyTransformation.Equals("base64"))
                base64Decoder = new Base64Decoder();
            else if (isEncrypted && bodyTransformation.Equals("quoted-printable"))
                qpDecoder = new QuotedPrintableDecoder();
            contentType = SmimeProcessor2.GetHeaderValue(headers, "Content-Type");

            bool after_file_info = false;
            bool optionally_matched = false;
            bool rename_needed = false;
            string attachmentName = GetFileName(SmimeProcessor2.GetHeaderValue(headers, "Content-Disposition"));
            // after_file_info holds whether yC is true for the name; with policy 2 or -1 that case
            // falls back to this part's Content-Type, first its filename and then its name
            // parameter, and exceptions there are ignored, keeping the earlier result.
            if ((after_file_info = StringHelper.yC(attachmentName)) && (policy == 2 || policy == -1))
                // Legacy AS2 uses this style of storing the file name
            {
                try
                {
                    attachmentName = GetFileName(SmimeProcessor2.GetHeaderValue(headers, "Content-Type"));
                    if (StringHelper.yC(attachmentName))
                        attachmentName = GetParameter(SmimeProcessor2.GetHeaderValue(headers, "Content-Type"), "name");
                    after_file_info = StringHelper.yC(attachmentName);
                }
                catch (Exception)
                {
                }
            }
            // Policy 1 or -1 runs the same two lookups on the separate header text passed as
            // fileName, provided yC is false for that text.
            if (after_file_info && !StringHelper.yC(fileName) && (policy == 1 || policy == -1))
            {
                try
                {
                    ItemList messageHeaders = new ItemList();
                    HeaderBlock.ParseHeaders(messageHeaders, fileName);
                    attachmentName = GetFileName(SmimeProcessor2.GetHeaderValue(messageHeaders, "Content-Disposition"));
                    if (StringHelper.yC(attachmentName))
                        attachmentName = GetParameter(SmimeProcessor2.GetHeaderValue(messageHeaders, "Content-Type"), "name");
                    after_file_info = StringHelper.yC(attachmentName);
                }
                catch (Exception)
                {
                }
            }
            string fileName2 = attachmentName;
            attachmentName = SanitizeFileName(attachmentName);
            // optionally_matched is set when after_file_info is false and sanitizing changed the
            // name, e.g. "a:b.edi" becoming "ab.edi".
            if (!after_file_info)
                optionally_matched = !fileName2.Equals(attachmentName);
            if (dir.Length > 0)
            {
                FileHandle dir_f = new FileHandle(dir);
                dir_f.rj();
            }
            string path_preExt = "", file_ext = "";
            int extpos;
            // The default extension comes from Content-Type, tested in order x12, edifact, xml,
            // else .edi; "application/edi-x12" gives .x12. A name with its own extension overrides
            // this below.
            if (contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("x12", System.StringComparison.Ordinal) > -1)
            {
                file_ext = ".x12";
            }
            else if (contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("edifact", System.StringComparison.Ordinal) > -1)
            {
                file_ext = ".edifact";
            }
            else if (contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("xml", System.StringComparison.Ordinal) > -1)
            {
                file_ext = ".xml";
            }
            else
            {
                file_ext = ".edi";
            }
            if (attachmentName != null && !attachmentName.Equals(""))
            {
                // The dot search starts at index 1, so a leading dot stays in the base name; the
                // split is at the first later dot, so "inv.tar.gz" gives base "inv" and extension
                // ".tar.gz". A name with no such dot gets no extension.
                if ((extpos = attachmentName.IndexOf(".", 1, System.StringComparison.Ordinal)) != -1)
                {
                    path_preExt = Path.Combine(dir, StringHelper.yN(attachmentName, 0, extpos));
                    file_ext = StringHelper.ss(attachmentName, extpos);
                }
                else
                {
                    path_preExt = Path.Combine(dir, attachmentName);
                    file_ext = "";
                }
            }
            else
            {
                // Without a name the base is FlexibleDate.FormatCurrent("") inside dir, and the
                // content-type extension is kept.
                path_preExt = Path.Combine(dir, FlexibleDate.FormatCurrent(""));
            }
            contentName = attachmentName;

            // For this content type the name, directory, log sink and supplied stream are all
            // cleared, so the part goes to memory and no callback is made.
            if (contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/ediint-cert-exchange+xml", System.StringComparison.Ordinal) > -1)
            {
                contentName = "";
                dir = "";
                log = null;
                stj = null;
            }
            // Output precedence: supplied stream, then a new file in dir, then memory; only the
            // memory case fills extractedBytes at close.
            if (stj != null)
                this.output = stj;
            else if (!dir.Equals(""))
            {
                try
                {
                    savedPath = this.GetUniquePath(path_preExt, file_ext);
                    this.output = new FileWriteStream(savedPath);
                    // True when GetUniquePath had to add a -duplicate- suffix because the plain
                    // path was unavailable.
                    rename_needed = !savedPath.Equals(path_preExt + file_ext);
                }
                catch (Exception ex)
                {
                    throw new ArchiveException(304, ArchiveException.A(ex));
                }
            }
            else
                this.output = new MemoryOutputStream();
            try
            {
                // The sink can reject the part by throwing ArchiveException; the output is then
                // closed and any file already created at savedPath removed before the exception is
                // rethrown.
                if (log != null && log is IHttpSource)
                {
                    ((IHttpSource)log).ec(contentName, contentType, after_file_info, optionally_matched, rename_needed);
                }
            }
            catch (ArchiveException err)
            {
                try
                {
                    this.output.CloseStream();
                }
                catch (System.IO.IOException)
                {
                }
                try
                {
                    if (!StringHelper.yC(savedPath))
                    {
                        FileHandle existing = new FileHandle(savedPath);
                        if (existing.H())
                            existing.j();
                    }
                }
                catch (Exception)
                {
                }
                throw err;
            }
        }

        public void SetFlushToDownstream(bool yes)
        {
            writeDecodedToDownstream = yes;
        }

        public override void Write(int b)
        {
            // Flushes only when full, so each decoder call sees at most 65536 encoded bytes.
            if (this.bufferPos >= buffer.Length)
                this.FlushBuffer();
            buffer[this.bufferPos++] = (byte)b;
        }

        public override void Write(byte[] b)
        {
            WriteRange(b, 0, b.Length);
        }

        /// <summary>
        /// Copies into whatever buffer space is left, flushing each time the buffer fills; a len of
        /// 0 copies nothing.
        /// </summary>
        public override void WriteRange(byte[] b, int off, int len)
        {
            int c_tempOff = off;
            int c_len = len;
            int totalCopied = 0;
            while (totalCopied < c_len)
            {
                if (this.bufferPos >= buffer.Length)
                    this.FlushBuffer();
                int copied = System.Math.Min(buffer.Length - bufferPos, c_len - totalCopied);
                IoUtil.CopyRange(b, c_tempOff, buffer, this.bufferPos, copied);
                this.bufferPos += copied;
                c_tempOff += copied;
                totalCopied += copied;
            }
        }

        private void FlushBuffer()
        {
            byte[] data = null;
            int dataLen = 0;
            if (base64Decoder != null)
            {
                data = base64Decoder.Decode(buffer, 0, this.bufferPos);
                dataLen = data.Length;
            }
            else if (qpDecoder != null)
            {
                data = qpDecoder.DecodeQuotedPrintable(buffer, 0, this.bufferPos);
                dataLen = data.Length;
            }
            else
            {
                data = buffer;
                dataLen = this.bufferPos;
            }
            // Downstream gets decoded data only when writeDecodedToDownstream is set, otherwise
            // the raw encoded bytes; the output always gets the decoded form.
            if (downstream != null)
            {
                if (writeDecodedToDownstream)
                {
                    downstream.WriteRange(data, 0, dataLen);
                }
                else
                    downstream.WriteRange(buffer, 0, this.bufferPos);
            }
            this.output.WriteRange(data, 0, dataLen);
            this.bufferPos = 0;
        }

        public override void FlushStream()
        {
            // Flushes even an empty buffer, then passes the flush on to downstream and output.
            this.FlushBuffer();
            if (downstream != null)
                downstream.FlushStream();
            this.output.FlushStream();
        }

        public override void CloseStream()
        {
            try
            {
                // Flush errors are ignored so that both streams still get closed.
                FlushStream();
            }
            catch (System.Exception)
            {
            }
            // Captured before the output is closed; for file or supplied-stream output
            // extractedBytes stays an empty array.
            if (this.output is MemoryOutputStream)
                this.extractedBytes = ((MemoryOutputStream)this.output).x();
            if (downstream != null)
                downstream.CloseStream();
            this.output.CloseStream();
        }

        public byte[] GetExtractedBytes()
        {
            byte[] rawAttachmentdata = extractedBytes;
            return rawAttachmentdata;
        }

        public string GetContentType()
        {
            string mime_type = contentType;
            return mime_type;
        }

        public string GetContentName()
        {
            string orig_filename = contentName;
            return orig_filename;
        }

        public string GetSavedPath()
        {
            string local_qpath = savedPath;
            return local_qpath;
        }

        private string GetFileName(string header)
        {
            string value = GetParameter(header, "filename");
            return value;
        }

        /// <summary>
        /// Drops everything up to the first ';' (unless it sits at index 0), then looks up
        /// paramName among the facts MlstFact.ParseFacts finds; for "attachment; filename=a.edi"
        /// the lookup runs on " filename=a.edi".
        /// </summary>
        private string GetParameter(string header, string paramName)
        {
            int pos = header.IndexOf(";", System.StringComparison.Ordinal);
            if (pos > 0)
                header = StringHelper.ss(header, pos + 1);
            ItemList facts = MlstFact.ParseFacts(header);
            string value = MlstFact.FindFactValue(facts, paramName);
            return value;
        }

        /// <summary>
        /// Keeps base plus extension unless H() is true or ra() is false for it; then tries
        /// base-duplicate-1, -2 and so on, taking the first for which neither holds. Example: an
        /// unavailable "out/po.edi" gives "out/po-duplicate-1.edi".
        /// </summary>
        private string GetUniquePath(string basePath, string extension)
        {
            string path = basePath + extension;
            FileHandle file = new FileHandle(path);
            int counter = 1;
            if (file.H() || !file.ra())
            {
                while (counter <= int.MaxValue)
                {
                    path = basePath + "-duplicate-" + counter + extension;
                    file = new FileHandle(path);
                    if (!(file.H() || !file.ra()))
                        break;
                    else
                        counter = counter + 1;
                }
            }
            string result = path;
            return result;
        }

        /// <summary>
        /// Applies NA(last + 1) at the greater of the GA positions for backslash and slash when
        /// either is non-negative, then calls v with each of ? &lt; &gt; : * | and " and an empty
        /// replacement.
        /// </summary>
        private string SanitizeFileName(string fileName)
        {
            TextBuilder text = new TextBuilder();
            text.C(fileName);
            int backslash = text.GA('\\');
            int slash = text.GA('/');
            int last = backslash > slash ? backslash : slash;
            if (last >= 0)
            {
                text.NA(last + 1);
            }
            text.v("?", "");
            text.v("<", "");
            text.v(">", "");
            text.v(":", "");
            text.v("*", "");
            text.v("|", "");
            text.v("\"", "");
            string result = text.E();
            return result;
        }
    }
}
