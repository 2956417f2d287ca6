/*
 * Builds SOAP envelopes with an authentication header signed from UserId and EncryptionKey, and
 * offers helpers to the connectors that derive from it: mapping API column names to local names,
 * splitting "Name<OP>value" filter strings, reading one XML value, joining map keys, and turning a
 * SOAP fault response into a MarketoException2. As a CertificateValidator it also carries that
 * class's certificate state and message lists. UserId and EncryptionKey must be set before
 * BuildEnvelope, and Context before ThrowFault.
 */
namespace CertificateHelpers
{
    using System;

    internal class SoapRequestBuilder : CertificateValidator
    {
        protected internal RequestContext Context;
        protected internal HttpConnection Handler;
        protected internal AttributeBag FaultAttributes;
        protected internal bool FaultOccurred;
        protected internal string UserId;
        protected internal string EncryptionKey;

        /// <summary>
        /// Maps each colAPIName value in the context to the colName at the same index, lower-cased,
        /// e.g. API name "FirstName" to "firstname".
        /// </summary>
        protected internal StringMap<string, string> BuildColumnMap(RequestContext context)
        {
            StringMap<string, string> columnMap = new StringMap<string, string>();
            for (int index = 0; index < context.pv("colAPIName"); index++)
            {
                columnMap.H(context.Sp("colAPIName", index), context.Sp("colName", index).ToLower());
            }
            return columnMap;
        }

        public string BuildEnvelope(string body)
        {
            TextBuilder builder = new TextBuilder();
            builder.mN("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            builder.mN("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ns1=\"http://www.marketo.com/mktows/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
            // The header is rebuilt for every envelope, so each request gets its own timestamp and
            // signature.
            builder.mN(this.BuildAuthHeader());
            builder.mN("<SOAP-ENV:Body>");
            builder.mN(body);
            builder.mN("</SOAP-ENV:Body>");
            builder.mN("</SOAP-ENV:Envelope>");
            return builder.ToString();
        }

        public string BuildAuthHeader()
        {
            TextBuilder builder;
            DateParser now;
            string timestamp;
            SignatureBuilder signature;
            string header;
            // Both credentials are checked before anything is built, so a missing one fails with a
            // clear message instead of producing an incomplete header.
            if (ValueHelper.xD(UserId))
            {
                throw new MarketoException2("MarketoOps", "UserID must be set.");
            }
            if (ValueHelper.xD(EncryptionKey))
            {
                throw new MarketoException2("MarketoOps", "EncryptionKey must be set.");
            }
            builder = new TextBuilder();
            // The timestamp is read once and used both in the signed text and in requestTimestamp,
            // so the two always agree.
            now = DateParser.M();
            timestamp = now.tt("");
            signature = new SignatureBuilder();
            signature.M(11);
            signature.x(true);
            // The SignatureBuilder is given the timestamp followed by UserId as its text and
            // EncryptionKey as its key; its G() result is written through ValueHelper.jD into
            // requestSignature.
            signature.w(timestamp + UserId);
            signature.s(EncryptionKey);
            signature.I();

            builder.mN("<SOAP-ENV:Header>");
            builder.mN("<ns1:AuthenticationHeader>");
            builder.mN("<mktowsUserId>").mN(UserId).mN("</mktowsUserId>");
            builder.mN("<requestSignature>");

            builder.mN(ValueHelper.jD(signature.G()));

            builder.mN("</requestSignature>");
            builder.mN("<requestTimestamp>").mN(timestamp).mN("</requestTimestamp>");
            builder.mN("</ns1:AuthenticationHeader>");
            builder.mN("</SOAP-ENV:Header>");
            header = builder.ToString();
            return header;
        }

        /// <summary>
        /// For an item "Id&lt;EQ&gt;5", name is "Id", the operator "EQ" and the value "5"; a later
        /// "Id&lt;EQ&gt;7" makes the stored value "5|7" and the operator "EQ|EQ". operators may be
        /// null when only the values are needed.
        /// </summary>
        protected internal void SplitNestedValues(string text, StringMap<string, string> values, StringMap<string, string> operators)
        {
            string[] items = ValueHelper.D(text, true, ";");
            for (int index = 0; index < items.Length; index++)
            {
                // Only the first "<" and the first ">" are used, so the value after ">" may itself
                // contain those characters.
                int openIndex = items[index].IndexOf('<');
                int closeIndex = items[index].IndexOf('>');
                string name = items[index].Substring(0, openIndex);
                if (values.Contains(name))
                {
                    if (operators != null)
                    {
                        operators.H(name, operators.G(name) + "|" + items[index].Substring(openIndex + 1, closeIndex - (openIndex + 1)));
                    }
                    values.H(name, values.G(name) + "|" + items[index].Substring(closeIndex + 1));
                }
                else
                {
                    if (operators != null)
                    {
                        operators.H(name, items[index].Substring(openIndex + 1, closeIndex - (openIndex + 1)));
                    }
                    values.H(name, items[index].Substring(closeIndex + 1));
                }
            }
        }

        /// <summary>
        /// Never returns normally: the response and the /Envelope/Body/Fault path are handed to a
        /// ResponseProcessor, then FaultAttributes is read. The serviceException code and message
        /// are preferred, then faultcode and faultstring, and otherwise the error's text plus
        /// ValueHelper.xG of the response is used.
        /// </summary>
        protected internal void ThrowFault(IRequestContext request, MarketoException2 error, string response, string source)
        {
            // Set before anything can throw, so the fault is recorded even if processing the
            // response fails.
            this.FaultOccurred = true;
            ResponseProcessor processor = new ResponseProcessor(Context);
            processor.O(request);
            processor.e(null, "/Envelope/Body/Fault", true);
            processor.w(response);
            processor.O();
            if (FaultAttributes == null)
            {
                throw new MarketoException2(source, error.e() + ":" + ValueHelper.xG(response));
            }
            if (!ValueHelper.xD(FaultAttributes.GetAttr("detail_serviceException_message")))
            {
                throw new MarketoException2(source, FaultAttributes.GetAttr("detail_serviceException_code") + ":" + FaultAttributes.GetAttr("detail_serviceException_message"));
            }
            if (!ValueHelper.xD(FaultAttributes.GetAttr("faultstring")))
            {
                throw new MarketoException2(source, FaultAttributes.GetAttr("faultcode") + ":" + FaultAttributes.GetAttr("faultstring"));
            }
            throw new MarketoException2(source, error.e() + ":" + ValueHelper.xG(response));
        }

        /// <summary>
        /// Returns the text at path, or an empty string when reader.H returns false for it.
        /// </summary>
        protected internal string ReadXmlValue(string xml, string path)
        {
            XmlNodeReader reader = new XmlNodeReader();
            reader.Q(true);
            reader.G(xml);
            if (reader.H(path))
            {
                reader.y(path);
                return ValueHelper.G(reader.I(), "");
            }
            return "";
        }

        /// <summary>
        /// Joins the keys with commas in the order the enumerator yields them, e.g. keys a and b
        /// give "a,b"; an empty map gives "".
        /// </summary>
        protected internal string JoinKeys(StringMap<string, string> map)
        {
            string joined = "";
            KeyEnumerator keys = map.A();
            while (keys.pg())
            {
                string key = (string) keys.pU();
                if (joined.Length > 0)
                {
                    joined = joined + ",";
                }
                joined = joined + key;
            }
            return joined;
        }

        /// <summary>
        /// Only ASCII letters count; accented or other Unicode letters return false, unlike
        /// char.IsLetter.
        /// </summary>
        public bool IsAsciiLetter(char c)
        {
            if ((c >= 'a') && (c <= 'z'))
            {
                return true;
            }
            if ((c >= 'A') && (c <= 'Z'))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty string returns true because no character fails the test.
        /// </summary>
        public bool IsAllLetters(string text)
        {
            int length = text.Length;
            for (int index = 0; index < length; index++)
            {
                if (!IsAsciiLetter(text[index]))
                {
                    return false;
                }
            }
            return true;
        }

        public static string NamespaceDeclaration = "<ns name=http://www.melmetro.com/ns?MarketoOps/v1/>";
    }
}
