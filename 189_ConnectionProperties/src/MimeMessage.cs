/*
 * Builds a view of a received MIME message from raw header text and body bytes. It records whether
 * the message is multipart/signed, its signing protocol, the first text part and the first
 * disposition-notification part. The internal constructor can first undo a Content-Encoding and
 * rewrite Content-Length to the new size. It then runs MessageHeaderSet over the headers and body,
 * re-parses the first part of a signed message, and finally pulls Received-Content-MIC and
 * Original-Message-ID out of the disposition text. The public constructor takes these values ready
 * made and only splits the headers into headerList.
 */
namespace ConnectionProperties
{
    using System;
    using System.Text;

    internal sealed class MimeMessage : CertificateItemBase
    {
        private string dispositionData = "";
        private string textContent = "";
        private string receivedMic = "";
        private string originalMessageId = "";
        private string headers = "";
        private byte[] body = BinaryDefaults.Y;
        private string note = "";
        private bool signed = false;
        private string protocol = "";
        private NodeList headerList = new NodeList();
        private int reserved = 0;

        public MimeMessage() : base()
        {
        }

        /// <summary>
        /// Decompression is tried only when decompress is true, StringUtil.Gp(headerText) is false
        /// and a Content-Encoding field exists. If DecompressContent returns false, the original
        /// content and headers are kept.
        /// </summary>
        internal MimeMessage(string headerText, byte[] content, bool decompress) : base()
        {
            NodeList fields;
            bool skip = !decompress || StringUtil.Gp(headerText);
            if (!skip)
            {
                fields = new NodeList();
                AttributeListHelper.G(fields, headerText);
                ElementPair header = AttributeListHelper.i(fields, "Content-Encoding");
                skip = header == null;
                if (!skip)
                {
                    MemoryOutputSink output = new MemoryOutputSink();
                    skip = !As2Sender.DecompressContent(content, header.YOJ(), output);
                    if (!skip)
                    {
                        content = output.Q();
                        // Content-Encoding is removed so the rebuilt headers match the decoded
                        // body. Content-Length, when present, is set to the decoded length; for
                        // example, a body that expands to 5000 bytes gets "5000".
                        fields.RemoveItem(header);
                        header = AttributeListHelper.i(fields, "Content-Length");
                        skip = header == null;
                        if (!skip)
                        {
                            header.w("" + content.Length);
                        }

                        headerText = AttributeListHelper.F(fields);
                    }
                }
            }

            this.headers = headerText;
            this.body = content;
            MessageHeaderSet parser = new MessageHeaderSet((object)null, new object());
            parser.l(this.headers);
            parser.D(this.body);
            parser.F();
            // Both headers and headerList are replaced with what the parser produced, not with the
            // text passed in.
            this.headers = parser.DH();
            this.headerList.Clear();
            this.headerList.AddRange(parser.z());
            // The case-insensitive search covers the whole header text, so a multipart/signed
            // value in any header sets the flag.
            this.signed = !(this.headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", System.StringComparison.Ordinal) == -1);
            skip = !this.signed;
            if (!skip)
            {
                this.protocol = "";
                fields = new NodeList();
                AttributeListHelper.G(fields, this.headers);
                string contentType = SmimeProcessor2.buildHeaderBlock(fields, "Content-Type");
                // Drops everything up to and including the first ';'. With no ';', IndexOf gives
                // -1 and the start is 0, so the whole value is scanned. Every protocol parameter
                // is visited, and the last one wins.
                contentType = StringUtil.AF(contentType, contentType.IndexOf(";", System.StringComparison.Ordinal) + 1);
                NodeList parameters = IMediaTypeParameter.k(contentType);
                for (int index = 0; index < parameters.Count; index++)
                {
                    IMediaTypeParameter parameter = (IMediaTypeParameter)parameters[index];
                    skip = !parameter.G("protocol");
                    if (!skip)
                    {
                        this.protocol = parameter.r();
                    }
                }

                // The signed container's first part is run back through the same parser, so the
                // part lookups below work on that inner entity.
                parser.i(0);
                MimeEntity part = parser.z(0);
                parser.l(part.N());
                parser.D(part.DG());
                parser.F();
            }

            for (int index = 0; index < parser.Dl().Count; index++)
            {
                parser.i(index);
            }

            // Only the first part whose lower-cased content type starts with "text/" is kept.
            for (int index = 0; index < parser.Dl().Count; index++)
            {
                skip = !parser.z(index).C().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("text/", System.StringComparison.Ordinal);
                if (!skip)
                {
                    this.textContent = StringUtil.kM(parser.z(index).DG());
                    break;
                }
            }

            // Needs an exact lower-case match. The first match wins; with no match,
            // dispositionData stays empty.
            for (int index = 0; index < parser.Dl().Count; index++)
            {
                skip = !parser.z(index).C().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("message/disposition-notification");
                if (!skip)
                {
                    this.dispositionData = StringUtil.kM(parser.z(index).DG());
                    break;
                }
            }

            NodeList dispositionFields = new NodeList();
            AttributeListHelper.G(dispositionFields, this.dispositionData);
            this.receivedMic = SmimeProcessor2.buildHeaderBlock(dispositionFields, "Received-Content-MIC");
            string messageId = SmimeProcessor2.buildHeaderBlock(dispositionFields, "Original-Message-ID");
            // When the ID starts with '<', start becomes 1 and length drops by one before
            // StringUtil.k runs. For "<a@b>" (5 chars) that passes start 1 and length 4.
            int start = 0;
            int length = messageId.Length;
            skip = !messageId.StartsWith("<", System.StringComparison.Ordinal);
            if (!skip)
            {
                start++;
            }

            skip = !messageId.StartsWith("<", System.StringComparison.Ordinal);
            if (!skip)
            {
                length--;
            }

            this.originalMessageId = StringUtil.k(messageId, start, length);
        }

        /// <summary>
        /// Stores the values as given; signed, protocol and originalMessageId keep their defaults.
        /// </summary>
        public MimeMessage(string headerText, byte[] content, string disposition, string text, string mic) : base()
        {
            this.headers = headerText;
            this.body = content;
            this.dispositionData = disposition;
            this.textContent = text;
            this.receivedMic = mic;
            this.ParseHeaders();
        }

        public string GetHeaders()
        {
            string result = this.headers;
            return result;
        }

        public byte[] GetBody()
        {
            byte[] result = this.body;
            return result;
        }

        public string GetDispositionData()
        {
            string result = this.dispositionData;
            return result;
        }

        public string GetOriginalMessageId()
        {
            string result = this.originalMessageId;
            return result;
        }

        public bool IsSigned()
        {
            bool result = this.signed;
            return result;
        }

        public string GetProtocol()
        {
            string result = this.protocol;
            return result;
        }

        public void SetNote(string value)
        {
            this.note = value;
        }

        public string GetNote()
        {
            string result = this.note;
            return result;
        }

        /// <summary>
        /// headerList is always cleared, and it is refilled only when StringUtil.Gp(headers) is
        /// false.
        /// </summary>
        private void ParseHeaders()
        {
            this.headerList.Clear();
            bool hasHeaders = !StringUtil.Gp(this.headers);
            if (!hasHeaders)
            {
                return;
            }

            AttributeListHelper.G(this.headerList, this.headers);
        }
    }
}
