/*
 * URL-encodes the attribute value. By default, or when LA.LH gives true for args[0], the whole
 * value goes through LA.Gx. When it gives false, only the query after the first '?' is rebuilt:
 * each name and value is encoded on its own, so the prefix and the '&' and '=' separators stay
 * literal.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jkk : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            bool isComponent = true;

            if (args != null) {
                if (args.Length > 0) {
                    isComponent = LA.LH(args[0], isComponent);
                }
            }

            if (isComponent)
                return LA.Gx(attrvalue);

            string result;
            // With no '?' there is no query to encode, and the value is returned as is. The prefix
            // keeps the '?' itself because the cut is at limit + 1.
            int limit = attrvalue.IndexOf("?");

            if (limit <= -1) {
                result = attrvalue;
            } else {
                string prefix = attrvalue.Substring(0, limit + 1);
                string query = attrvalue.Substring(limit + 1);

                // If LA.Gh returns true for the query text, the original value is returned
                // unchanged.
                if (LA.Gh(query)) {
                    result = attrvalue;
                } else {
                    JAL names = new JAL();
                    JAL values = new JAL();
                    // LA.oc fills names and values from the query text. The two lists are read by
                    // index, and the check below allows values to be shorter than names.
                    LA.oc(query, names, values);

                    JqO sb = new JqO();

                    for (int i = 0; i < names.m(); i++) {
                        if (sb.i() > 0) {
                            sb.Pu('&');
                        }
                        sb.Pu(LA.Gx((string)names.m(i)));
                        // When a value is missing, or LA.Gh returns true for it, only the encoded
                        // name is written, with no '='.
                        if (values.m() > i && !LA.Gh((string)values.m(i))) {
                            sb.Pu('=').Pu(LA.Gx((string)values.m(i)));
                        }
                    }
                    result = prefix + sb.ToString();
                }
            }

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | urlencode([isurlcomponent])]' desc='Converts the attribute value to a URL encoded string.'>" +
                "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                "<input name='isurlcomponent' desc='The optional boolean value that specifies whether the attribute value is URL component or full URL. Default is true, an URL component.' values='true, false' def='true'/>" +
                "<output desc='The result of URL encoding.'/>" + "</rsb:info>";

            return result;
        }
    }
}
