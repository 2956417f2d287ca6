/*
 * Parses one "key = value" setting text in the constructor and exposes its parts. A value that
 * starts with a double quote has its quotes handled and, when requested, its backslash escapes
 * converted. A bracketed part of the key becomes index text, which GetIndex reads lazily. Null or
 * empty text leaves every field at its default.
 */
using System;

namespace DataProvider {
    using System;

    internal class KeyValueSetting {
        public KeyValueSetting(string text)
                : this(text, false)
        {
        }

        private string source = "";

        private string keyName = "";

        private string valueText = "";

        private bool bare = false;

        private int index = -1;

        private string indexText = "";

        public KeyValueSetting(string text, bool unescape)
        {
            source = text;
            int pos;

            int end;

            SqlBuilder sb;

            int i;

            bool ok = (text != null) && (text.Length != 0);
            if (!ok) {
                return;
            }

            pos = text.IndexOf("=");
            ok = !(pos == (-1));
            if (!ok) {
                // Text without "=" is treated as a bare entry: the whole trimmed text becomes the
                // key and the value stays empty.
                bare = true;
                keyName = text.Trim();
            } else {
                keyName = StringSlicer.g(text, 0, pos).Trim();
                // Only the first "=" separates key from value, so any later "=" stays in the
                // value. An "=" in the last position leaves the value empty.
                ok = pos >= (text.Length - 1);
                if (!ok) {
                    valueText = StringSlicer.j(text, pos + 1).Trim();
                }

                ok = !valueText.StartsWith("\"");
                if (!ok) {
                    end = valueText.Length;
                    // end is pulled back by one only when the value also closes with a quote. An
                    // opening quote with no closing one therefore keeps the last character inside
                    // the range 1..end.
                    ok = !(valueText[end - 1] == '"');
                    if (!ok) {
                        end--;
                    }

                    valueText = StringSlicer.g(valueText, 1, end);
                    ok = !unescape;
                    if (!ok) {
                        sb = new SqlBuilder();
                        i = 0;
                        while (i < valueText.Length) {
                            // A backslash counts as an escape only when a character follows it. r,
                            // n and t become characters 13, 10 and 9, and any other escaped
                            // character is kept as itself, so \" yields a quote. A lone trailing
                            // backslash is kept.
                            ok = (valueText[i] == '\\') && ((i + 1) < valueText.Length);
                            if (!ok) {
                                sb.NM((valueText[i]));
                            } else {
                                i++;
                                ok = (valueText[i] == 'r');
                                if (!ok) {
                                    ok = (valueText[i] == 'n');
                                    if (!ok) {
                                        ok = (valueText[i] == 't');
                                        if (!ok) {
                                            sb.NM((valueText[i]));
                                        } else {
                                            sb.NM((char)9);
                                        }

                                    } else {
                                        sb.NM((char)10);
                                    }

                                } else {
                                    sb.NM((char)13);
                                }

                            }

                            i++;
                        }

                        valueText = sb.ToString();
                    }

                }

            }

            pos = keyName.IndexOf("[");
            ok = pos == (-1);
            if (!ok) {
                // end is the next "]" after "[", or the key length when none follows. The range
                // pos+1..end supplies the index text, and the key is rebuilt from the text before
                // pos and after end.
                end = keyName.IndexOf("]", pos);
                ok = end >= 0;
                if (!ok) {
                    end = keyName.Length;
                }

                ok = end != pos;
                if (ok) {
                    indexText = StringSlicer.g(keyName, pos + 1, end).Trim();
                }

                keyName = StringSlicer.g(keyName, 0, pos) + ((end == keyName.Length) ? "" : StringSlicer.j(keyName, end + 1));
            }

        }

        /// <summary>
        /// Parses indexText on each call until a non-negative number has been stored, then reuses
        /// it. Text that does not parse, including an empty index, leaves the result at -1.
        /// </summary>
        public int GetIndex() {
            int result = 0;
            bool known = index >= 0;
            if (!known) {
                try {
                    index = int.Parse(indexText);
                } catch (Exception) {
                }
            }

            result = index;
            return result;
        }

        public bool IsBare()
{
            bool result = bare;
            return result;
        }

        public bool KeyEquals(string name)
{
            bool result = StringUtil.tA(keyName, name);
            return result;
        }

        public string GetKey()
{
            string result = keyName;
            return result;
        }

        public string GetValue()
{
            string result = valueText;
            return result;
        }

        public string GetSource()
{
            string result = source;
            return result;
        }

        /// <summary>
        /// Returns the same field as GetValue, so it also reflects any quote handling and
        /// unescaping done by the constructor.
        /// </summary>
        public string GetRawValue()
{
            string result = valueText;
            return result;
        }

        public bool ValueAsBool()
{
            string text = valueText.ToLower().Trim();
            bool result = StringUtil.tX(text, false);
            return result;
        }

        public int ValueAsInt()
{
            string text = valueText.ToLower().Trim();
            int result = StringUtil.tk(text, 0);
            return result;
        }

        public long ValueAsLong()
{
            string text = valueText.ToLower().Trim();
            long result = StringUtil.tH(text, 0L);
            return result;
        }


    }

}
