/*
 * Turns a raw MIME message that carries a disposition notification into the fields a caller reads
 * back. The decoding constructor can first undo a Content-Encoding and correct Content-Length,
 * then runs headers and body through MultipartBody. If the content is multipart/signed, it records
 * the signature protocol and re-parses the first part. It then keeps the first "text/" part as
 * readable text and the message/disposition-notification part, and reads the received MIC and
 * original message id from that part's headers. The other public constructor takes these pieces
 * ready-made and only fills the header list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace QueryRewriting
{
    internal sealed class MimeMessage : KeyBase
    {
        public MimeMessage()
        {
        }

        internal MimeMessage(string headers, byte[] data, bool decode)
        {
            // Decoding happens only when it is requested and the StringHelper2.LL test on the
            // header text fails. Otherwise the headers and bytes are used as given.
            if (decode && !StringHelper2.LL(headers))
            {
                var parsedHeaders = new ObjectList();
                HeaderLookup.m(parsedHeaders, headers);
                var header = HeaderLookup.P(parsedHeaders, "Content-Encoding");
                if (header != null)
                {
                    var decoded = new ByteBuffer3();
                    // If ContentDecoder.w fails, data, headers and the Content-Encoding entry stay
                    // untouched.
                    if (ContentDecoder.w(data, header.P(), decoded))
                    {
                        data = decoded.X();
                        parsedHeaders.Jf(header);
                        header = HeaderLookup.P(parsedHeaders, "Content-Length");
                        if (header != null)
                        {
                            // The decoded length is written as text; a body that decodes to 480
                            // bytes gives "480".
                            header.S(string.Concat(data.Length));
                        }
                        // The header text is rebuilt from the edited list so later parsing sees
                        // the decoded form.
                        headers = HeaderLookup.e(parsedHeaders);
                    }
                }
            }
            content = headers;
            body = data;
            var multipart = new MultipartBody(null, new object());
            multipart.HS(content);
            multipart.HP(body);
            multipart.P();
            // From here on, content holds what MultipartBody produced, not the caller's header
            // text. The header list is replaced rather than appended to.
            content = multipart.si();
            headerList.Clear();
            headerList.AddRange(multipart.sU());
            // The check is a case-insensitive substring search, so "multipart/signed" anywhere in
            // the content counts.
            signed = content.ToLower(CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal) != -1;
            if (signed)
            {
                signatureProtocol = "";
                var signedHeaders = new ObjectList();
                HeaderLookup.m(signedHeaders, content);
                var contentType = HeaderReader.i(signedHeaders, "Content-Type");
                // Only the text after the first ';' is parsed as parameters. With no ';', IndexOf
                // gives -1, the start becomes 0 and the whole value is kept.
                contentType = StringHelper2.RT(contentType, contentType.IndexOf(";", StringComparison.Ordinal) + 1);
                var parameters = MimeHeader.b(contentType);
                for (var i = 0; i < parameters.Count; i++)
                {
                    var parameter = (MimeHeader) parameters[i];
                    // If several parameters match "protocol", the last one wins.
                    if (parameter.L("protocol"))
                    {
                        signatureProtocol = parameter.P();
                    }
                }
                // The first part's headers and body are loaded back into the same MultipartBody
                // and parsed again. The searches below therefore run over the parts inside the
                // signed payload.
                multipart.R(0);
                var part = multipart.HT(0);
                multipart.HS(part.rL());
                multipart.HP(part.ri());
                multipart.P();
            }
            for (var j = 0; j < multipart.sL().Count; j++)
            {
                multipart.R(j);
            }
            // Only the first part whose O() value, lowercased, starts with "text/" is kept.
            for (var k = 0; k < multipart.sL().Count; k++)
            {
                if (multipart.HT(k).O().ToLower(CultureInfo.InvariantCulture).StartsWith("text/", StringComparison.Ordinal))
                {
                    humanReadableText = StringHelper2.ic(multipart.HT(k).ri());
                    break;
                }
            }
            for (var l = 0; l < multipart.sL().Count; l++)
            {
                // Unlike the prefix test above, this needs the lowercased value to match exactly.
                if (multipart.HT(l).O().ToLower(CultureInfo.InvariantCulture).Equals("message/disposition-notification"))
                {
                    dispositionNotification = StringHelper2.ic(multipart.HT(l).ri());
                    break;
                }
            }
            var notificationHeaders = new ObjectList();
            HeaderLookup.m(notificationHeaders, dispositionNotification);
            // Both values are read from the notification text as if it were a header block.
            receivedMic = HeaderReader.i(notificationHeaders, "Received-Content-MIC");
            var messageId = HeaderReader.i(notificationHeaders, "Original-Message-ID");
            var start = 0;
            var end = messageId.Length;
            // For "<id1>" (length 5), start becomes 1 and end becomes 4.
            if (messageId.StartsWith("<", StringComparison.Ordinal))
            {
                start++;
            }
            if (messageId.StartsWith("<", StringComparison.Ordinal))
            {
                end--;
            }
            originalMessageId = StringHelper2.rF(messageId, start, end);
        }

        public MimeMessage(string headers, byte[] data, string notification, string text, string mic)
        {
            // These values are stored as given, with no multipart parsing. Only the header list is
            // derived.
            content = headers;
            body = data;
            dispositionNotification = notification;
            humanReadableText = text;
            receivedMic = mic;
            ParseHeaders();
        }

        public string GetContent()
        {
            return content;
        }

        public byte[] GetBody()
        {
            return body;
        }

        public string GetContentType()
        {
            // Returns the disposition notification text, not a header value.
            return dispositionNotification;
        }

        public string GetOriginalMessageId()
        {
            return originalMessageId;
        }

        public bool IsSigned()
        {
            return signed;
        }

        public string GetSignatureProtocol()
        {
            return signatureProtocol;
        }

        public void SetNote(string value)
        {
            note = value;
        }

        public string GetNote()
        {
            return note;
        }

        /// <summary>
        /// The list is cleared first, so repeated calls do not pile up entries. If LL(content)
        /// holds, the list is left empty.
        /// </summary>
        private void ParseHeaders()
        {
            headerList.Clear();
            if (StringHelper2.LL(content))
            {
                return;
            }
            HeaderLookup.m(headerList, content);
        }

        private string dispositionNotification = "";
        private string humanReadableText = "";
        private string receivedMic = "";
        private string originalMessageId = "";
        private string content = "";
        private byte[] body = EmptyBytes.D;
        private string note = "";
        private bool signed;
        private string signatureProtocol = "";
        private ObjectList headerList = new ObjectList();
    }
}
