/*
 * Static helpers for an Azure Blob Storage style endpoint. They build a host name from an account
 * name, an RFC 1123 date string in UTC, a "SharedKey" authorization value, and an exception built
 * from an XML error body. The methods share no state and can be called in any order.
 */
namespace DataProviders {
    using System;
    using System.Security.Cryptography;

    internal sealed class AzureSigner {

        public static string BuildBlobHost(string a) {
            SqlStringBuilder b = new SqlStringBuilder();
            // The builder receives a, then ".", then the fixed blob suffix; no scheme or port is
            // added.
            b.SL(a).SL(".").SL("blob.core.windows.net");
            string c = b.ToString();
            return c;
        }

        public static string GetRfc1123Date() {
            string a;
            DateTime b = System.DateTime.Now;
            b = b.ToUniversalTime();
            // Converting to universal time before applying the "r" format makes the GMT label in
            // the RFC 1123 string correct.
            a = b.ToString("r");
            return a;
        }

        public static string BuildSharedKey(string a, string b, string c) {
            string i;
            // When KeywordValidator.uh(b) is true, no signature is made and null is returned, so
            // callers must handle a null header value.
            if (!KeywordValidator.uh(b)) {
                byte[] e = KeywordValidator.hh(b);
                byte[] f = KeywordValidator.EQ(c, "UTF-8");
                byte[] g = RequestPopulator.h("HMACSHA256", e, f);
                string h = KeywordValidator.hT(g);
                // The header value has the form "SharedKey " + a + ":" + h, where h is the text
                // form of the hashed bytes of c keyed with bytes derived from b.
                i = (("SharedKey " 
                            + (a + (":" + h))));
            } else {
                i = null;
            }
            return i;
        }

        public static System.Exception ParseAzureError(string a, System.Exception b) {
            // An empty body skips parsing and returns b unchanged.
            if ((a.Length != 0)) {
                try {
                    XmlDocumentParser c = new XmlDocumentParser();
                    c.i(true);
                    c.xA(a);
                    // Only a document with /Error/Code is converted. Any exception while parsing
                    // is swallowed and b is returned, so a parse failure never replaces the
                    // original error.
                    if (c.xj("/Error/Code")) {
                        c.Z("/Error/Code");
                        string e = c.v();
                        c.Z("/Error/Message");
                        string f = c.v();
                        if (c.xj("/Error/AuthenticationErrorDetail")) {
                            c.Z("/Error/AuthenticationErrorDetail");
                            // When an authentication detail is present, it is added to the message
                            // after a ";AuthenticationErrorDetail: " label.
                            f = (f + (";AuthenticationErrorDetail: " 
                                        + c.v()));
                        }
                        return new NotSupportedException2(e, f, b);
                    }
                } catch (System.Exception) {
                }
            }
            return b;
        }
    }
}
