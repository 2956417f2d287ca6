/*
 * Converts strings to and from a tagged text form, format{content}. On the way in, t and K apply
 * the conversion the format names: yM.AQ for encoded-b64, BOh.C with a key for encrypted-dp, or
 * none for any other format. The result is then wrapped with its tag. On the way out, A and H read
 * the tag back with Unwrap and reverse the conversion through yM.AM or BOh.m. Both directions fall
 * back to encrypted-dp when no format is given, and they report failure through the bool result
 * rather than by throwing. U is a separate name test against a fixed prefix and the list LJ.u.
 */
using System;
using bx.s;
using melmetro;

namespace eo160p
{
    internal sealed class BqO
    {
        private static string defaultKey = "_melmetro_";
        private static string encryptedFormat = "encrypted-dp";
        private static string encodedFormat = "encoded-b64";
        public static bool t(string value, string format, out string result)
        {
            bool success = K(value, defaultKey, format, out result);
            return success;
        }
        public static bool K(string value, string key, string format, out string result)
        {
            result = string.Empty;
            // A null or empty format falls back to encrypted-dp, so K(value, key, null, out r)
            // yields text beginning "encrypted-dp{".
            if (string.IsNullOrEmpty(format)) format = BqO.encryptedFormat;
            try
            {
                string converted;
                // Matching ignores case, so "ENCODED-B64" picks this branch, but Wrap writes the
                // tag in the caller's casing.
                if (string.Equals(BqO.encodedFormat, format, StringComparison.InvariantCultureIgnoreCase))
                {
                    converted = yM.AQ(value);
                }
                else if (string.Equals(BqO.encryptedFormat, format, StringComparison.InvariantCultureIgnoreCase))
                {
                    converted = BOh.C(value, key, true);
                }
                else
                {
                    // An unknown format leaves the text unchanged but still tags it: value "abc"
                    // with format "plain" gives "plain{abc}".
                    converted = value;
                }
                // Wrap unwraps its input first, so a converted string that already looks like
                // tag{...} loses that tag before the new one is added.
                result = Wrap(converted, format);
                return true;
            }
            catch
            {
                // Any exception from a converter ends here, leaving result as the empty string
                // assigned at the start.
                return false;
            }
        }
        public static bool A(string value, out string result)
        {
            bool success = H(value, defaultKey, out result);
            return success;
        }
        public static bool H(string value, string key, out string result)
        {
            result = string.Empty;
            string format;
            // Untagged input comes back whole with a null format, so the default below applies and
            // the entire text goes through BOh.m.
            string content = Unwrap(value, out format);
            if (string.IsNullOrEmpty(format)) format = BqO.encryptedFormat;
            try
            {
                if (string.Equals(BqO.encodedFormat, format, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = yM.AM(content);
                }
                else if (string.Equals(BqO.encryptedFormat, format, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = BOh.m(content, key, true);
                }
                else
                {
                    // An unknown tag returns the original tagged string, not the stripped content,
                    // so "plain{abc}" comes back as "plain{abc}".
                    result = value;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool U(string name)
        {
            // Any name with the _persist_ prefix, in any case, passes before the list is
            // consulted. A null name skips this test and goes straight to the yM.bR comparisons.
            if (name != null && name.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            string[] names = LJ.u;
            foreach (string candidate in names)
            {
                if (yM.bR(candidate, name))
                {
                    return true;
                }
            }
            return false;
        }
        private static string Wrap(string value, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                return value;
            }
            string innerFormat = null;
            string content = Unwrap(value, out innerFormat);
            // The result always uses braces, even when the input was tagged with parentheses.
            string result = format + "{" + content + "}";
            return result;
        }
        private static string Unwrap(string value, out string format)
        {
            format = null;
            if (!string.IsNullOrEmpty(value))
            {
                string trimmed = value.Trim();
                string open = null;
                string close = null;
                if (trimmed.EndsWith(")"))
                {
                    open = "(";
                    close = ")";
                }
                // The last character picks the bracket pair, and only a closing bracket at the
                // very end marks the text as tagged.
                if (trimmed.EndsWith("}"))
                {
                    open = "{";
                    close = "}";
                }
                if (!string.IsNullOrEmpty(open) && !string.IsNullOrEmpty(close))
                {
                    int start = trimmed.IndexOf(open);
                    // Requiring start > 0 means at least one character must come before the
                    // opening bracket. Text that begins with the bracket is returned unchanged
                    // with a null format.
                    if (start > 0)
                    {
                        format = trimmed.Substring(0, start).Trim();
                        // TrimStart and TrimEnd remove every repeated bracket at the ends, so
                        // "x{{a}}" gives format "x" and content "a".
                        string content = trimmed.Substring(start, trimmed.Length - start).TrimStart(open.ToCharArray()).TrimEnd(close.ToCharArray()).Trim();
                        if (string.IsNullOrEmpty(content))
                        {
                            // An empty body such as "x{}" yields null content, which H then hands
                            // to the converter.
                            return null;
                        }
                        else if (content.Length > 2 && content[0] == '"' && content[content.Length - 1] == '"')
                        {
                            // Surrounding quotes are dropped only when something sits between
                            // them: fmt{"ab"} gives ab, while fmt{""} keeps the two quote marks.
                            return content.Substring(1, content.Length - 2);
                        }
                        else
                        {
                            return content;
                        }
                    }
                }
            }
            return value;
        }
    }
}
