/*
 * Takes a header block and body bytes and exposes the message's signed flag, signature protocol,
 * first text part, disposition-notification part, Received-Content-MIC and Original-Message-ID.
 * The internal constructor can first undo a Content-Encoding. It then runs MimeParser over the
 * result, parses part 0 again when the Content-Type is multipart/signed, and reads two fields out
 * of the disposition part as header text. The public five-argument constructor does not parse
 * parts; it only fills the header list from the given header text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using Compression;

namespace Compression
{
    internal sealed class MimeMessage : AmqpEndpoint
    {
        private string dispositionBody = "";
        private string textBody = "";
        private string receivedContentMic = "";
        private string originalMessageId = "";
        private string contentType = "";
        private byte[] contentBytes = DefaultBytes.W;
        private string extraHeader = "";
        private bool signed = false;
        private string signatureProtocol = "";
        private HeaderCollection headers = new HeaderCollection();
        private int flags = 0;

        public MimeMessage()
        {
        }

        /// <summary>
        /// A field with no matching part keeps its empty default, so a message without a
        /// disposition-notification part ends with an empty dispositionBody.
        /// </summary>
        internal MimeMessage(String headerText, byte[] data, bool decodeContent)
        {
            // Decoding runs only when decodeContent is true and ArrayUtilities.iV(headerText) is
            // false; otherwise headerText and data go to the parser exactly as given.
            if (decodeContent && !ArrayUtilities.iV(headerText))
            {
                HeaderCollection headerList = new HeaderCollection();
                HeaderUtil.s(headerList, headerText);
                ArmorHeader header = HeaderUtil.T(headerList, "Content-Encoding");
                if (header != null)
                {
                    BufferStream decoded = new BufferStream();
                    // data is replaced only when ContentDecoder.h returns true; on false the
                    // encoded bytes and the original header text are both kept.
                    if (ContentDecoder.h(data, header.e(), decoded))
                    {
                        data = decoded.j();
                        // Content-Encoding is dropped and any Content-Length is rewritten to the
                        // decoded size, so the rebuilt header agrees with the new bytes; e.g. 1200
                        // decoded bytes give Content-Length "1200".
                        headerList.LM(header);
                        header = HeaderUtil.T(headerList, "Content-Length");
                        if (header != null)
                        {
                            header.m(data.Length + "");
                        }

                        headerText = HeaderUtil.a(headerList);
                    }
                }
            }

            contentType = headerText;
            contentBytes = data;
            // contentType is read back through parser.Vi() after f(), so it ends up holding the
            // parser's form of the header rather than the raw text passed in.
            MimeParser parser = new MimeParser(null, new object());
            parser.eY(contentType);
            parser.ep(contentBytes);
            parser.f();
            contentType = parser.Vi();
            headers.Clear();
            headers.AddRange(parser.z());
            // A case-insensitive substring test over the whole header text, so "Multipart/Signed"
            // anywhere also sets signed.
            signed = !(contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal) == -1);
            if (signed)
            {
                signatureProtocol = "";
                HeaderCollection signedHeaders = new HeaderCollection();
                HeaderUtil.s(signedHeaders, contentType);
                String parameterText = HeaderReader.j(signedHeaders, "Content-Type");
                // Everything after the first ';' of the Content-Type value is kept as the
                // parameter list; with no ';' IndexOf gives -1, the start becomes 0 and the whole
                // value is used.
                parameterText = ArrayUtilities.Vk(parameterText, parameterText.IndexOf(";", StringComparison.Ordinal) + 1);
                HeaderCollection parameters = ContentTypeParameter.m(parameterText);

                // The loop does not stop at a match, so if protocol appears more than once the
                // last one wins.
                for (int i = 0; i < parameters.Count; i++)
                {
                    ContentTypeParameter parameter = (ContentTypeParameter)parameters[i];
                    if (parameter.P("protocol"))
                    {
                        signatureProtocol = parameter.P();
                    }
                }

                // For signed content the same parser is run again on part 0's values, so the part
                // searches below look inside the signed part.
                parser.B(0);
                MimePartInfo signedPart = parser.eR(0);
                parser.eY(signedPart.r());
                parser.ep(signedPart.c());
                parser.f();
            }

            for (int part = 0; part < parser.VB().Count; part++)
            {
                parser.B(part);
            }

            // Only the first part whose type starts with text/ (any case) is kept; later text
            // parts are ignored.
            for (int part = 0; part < parser.VB().Count; part++)
            {
                if (parser.eR(part).a().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("text/", StringComparison.Ordinal))
                {
                    textBody = ArrayUtilities.iO(parser.eR(part).c());
                    break;
                }
            }

            // Unlike the text search, this needs the whole type to match, ignoring case.
            for (int part = 0; part < parser.VB().Count; part++)
            {
                if (parser.eR(part).a().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("message/disposition-notification"))
                {
                    dispositionBody = ArrayUtilities.iO(parser.eR(part).c());
                    break;
                }
            }

            // With no disposition part found, dispositionBody is still empty and both lookups
            // below run on an empty header set.
            HeaderCollection dispositionHeaders = new HeaderCollection();
            HeaderUtil.s(dispositionHeaders, dispositionBody);
            receivedContentMic = HeaderReader.j(dispositionHeaders, "Received-Content-MIC");
            String messageId = HeaderReader.j(dispositionHeaders, "Original-Message-ID");
            int start = 0;
            int end = messageId.Length;
            if (messageId.StartsWith("<", StringComparison.Ordinal))
            {
                start++;
            }

            if (messageId.StartsWith("<", StringComparison.Ordinal))
            {
                end--;
            }

            originalMessageId = ArrayUtilities.k(messageId, start, end);
        }

        /// <summary>
        /// Uses already-separated pieces; signed, signatureProtocol and originalMessageId keep
        /// their defaults, and only the header list is rebuilt.
        /// </summary>
        public MimeMessage(String headerText, byte[] data, String disposition, String text, String mic)
        {
            contentType = headerText;
            contentBytes = data;
            dispositionBody = disposition;
            textBody = text;
            receivedContentMic = mic;
            ParseHeaders();
        }

        public string GetContentType()
        {
            String result = contentType;
            return result;
        }

        public byte[] GetContentBytes()
        {
            byte[] result = contentBytes;
            return result;
        }

        public string GetDispositionBody()
        {
            String result = dispositionBody;
            return result;
        }

        public string GetOriginalMessageId()
        {
            String result = originalMessageId;
            return result;
        }

        public bool IsSigned()
        {
            bool result = signed;
            return result;
        }

        public String GetSignatureProtocol()
        {
            String result = signatureProtocol;
            return result;
        }

        public void SetExtraHeader(String value)
        {
            extraHeader = value;
        }

        public string GetExtraHeader()
        {
            String result = extraHeader;
            return result;
        }

        /// <summary>
        /// headers is cleared first, so when ArrayUtilities.iV accepts contentType the list ends up
        /// empty rather than holding earlier entries.
        /// </summary>
        private void ParseHeaders()
        {
            headers.Clear();
            if (ArrayUtilities.iV(contentType))
            {
                return;
            }

            HeaderUtil.s(headers, contentType);
        }
    }
}
