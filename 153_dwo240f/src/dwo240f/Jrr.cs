/*
 * Turns the attribute value into an SQL string expression. Runs of ordinary characters become
 * quoted literals, and each tab, line break, single quote or semicolon becomes a character
 * expression. The parts are joined with "+", or with "||" when args[0] is "sqlite" in any letter
 * case. Format sets dbType before EscapeChar reads it, so the two depend on that order on one
 * instance. A second argument of "false" leaves out the quotes around literals.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class Jrr : JEP, RSBFormatter {
        /// <summary>
        /// Stored on the instance and set again from the first argument on each call.
        /// </summary>
        private int dbType = 0;

        public override string Format(string attrvalue, string[] args) {
            dbType = 0;
            if (args != null && args.Length > 0) {
                if (args[0].ToLower().Equals("sqlite")) {
                    dbType = 1;
                }
            }

            bool quoted = true;

            if (args != null && args.Length > 1 && args[1].ToLower().Equals("false")) {
                quoted = false;
            }

            // An empty value gives the empty literal '' or, when unquoted, an empty string.
            if (attrvalue.Length == 0) {
                return quoted ? "''" : "";
            }

            String concat = "";

            switch (dbType) {
            case 0:
                concat = "+";
                break;
            case 1:
                concat = "||";
                break;
            }

            String result = "";
            // inLiteral records whether a quoted run is open, so the closing quote and the join
            // operator are written only where one run ends and the next part begins.
            bool inLiteral = false;

            for (int i = 0; i < attrvalue.Length; i++) {
                char c = attrvalue[i];
                switch (c) {
                case '\t':
                case '\n':
                case '\r':
                case '\'':
                case ';':
                    // A special character first closes any open literal and is then joined with
                    // concat. For example, in SQL mode "a'b" gives 'a' + CHAR(39) + 'b'.
                    if (inLiteral) {
                        result += quoted ? "' " : " ";
                        inLiteral = false;
                    }
                    if (result.Length > 0) {
                        result = result + concat + " ";
                    }
                    result = result + EscapeChar(c) + " ";
                    break;
                default:
                    if (!inLiteral) {
                        if (result.Length > 0) {
                            result = result + concat + " ";
                        }
                        if (quoted) {
                            result += "'";
                        }
                        inLiteral = true;
                    }
                    result += c;
                    break;
                }
            }


            // Closes the last run. When the value ends with a special character, the result
            // instead ends with the space written after its escape.
            if (inLiteral && quoted) {
                result += "'";
            }

            return result;

        }

        /// <summary>
        /// Hex digit symbols used to build the SQLite x'..' form.
        /// </summary>
        private static char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        private string EscapeChar(char c) {
            switch (dbType) {
            case 0: // SQL
                // SQL mode writes the character code in decimal, so a tab becomes CHAR(9).
                return "CHAR(" + (int)c + ")";

            case 1: // SQLite
                // SQLite mode writes the low byte of the character as two hex digits, so ';' (code
                // 59) becomes x'3B'.
                byte code = (byte)c;

                return "x'" + HexDigits[(code >> 4) & 0x0F] + HexDigits[code & 0x0F] + "'";
            }

            // Format only ever sets dbType to 0 or 1, so this return is reached only if the field
            // holds some other value.
            return "";
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' />" +
                "<output desc='An SQL-escaped version of the attribute value.'/>" + "</rsb:info>";

            return result;
        }
    }
}
