/*
 * Builds a semicolon-separated key=value string, doubling '=' in keys and quoting values that hold
 * quotes, '=', ';', whitespace or control characters.
 */
using System;
using System.Text.RegularExpressions;

namespace Archiving
{
    internal class ConnectionStringBuilder
    {
        private static Regex SafeValuePattern = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);

        private HtmlWriter builder = new HtmlWriter();

        public void Append(string key, string value)
        {
            ConnectionStringBuilder.AppendPair(this.builder, key, value);
        }

        public string Build()
        {
            string result = this.builder.ToString();
            return result;
        }

        private static void AppendPair(HtmlWriter writer, string key, string value)
        {
            if (key == null)
            {
                return;
            }
            // A separator is added only between pairs, and never after an existing trailing ';'.
            if (writer.Length() > 0 && writer.CharAt(writer.Length() - 1) != ';')
            {
                writer.Append(";");
            }
            writer.Append(key.Replace("=", "=="));
            writer.Append("=");
            // A null value still writes "key="; an empty value writes key=''. Example: key "a=b",
            // value "x y" gives a==b="x y".
            if (value != null)
            {
                if (ConnectionStringBuilder.SafeValuePattern.IsMatch(value))
                {
                    writer.Append(((!value.Equals("")) ? value : "''"));
                }
                else if (value.IndexOf('"') > -1 && value.IndexOf('\'') == -1)
                {
                    writer.Append('\'');
                    writer.Append(value);
                    writer.Append('\'');
                }
                else
                {
                    writer.Append('"');
                    writer.Append(value.Replace("\"", "\"\""));
                    writer.Append('"');
                }
            }
        }
    }
}
