/*
 * Splits a date or time format string into tokens, one per call to Next, keeping only the read
 * position as state; Next returns null once the input is used up.
 */
using System;
using System.Text;

namespace SelneVio {
    internal sealed class DateTimeTokenizor {

        private char[] _input;
        private char _separator;
        private int _currentIndex;

        public DateTimeTokenizor(String input, char separator)
        {
            this._input = input.ToCharArray();
            this._separator = separator;
        }

        /// <summary>
        /// Reads one token. A run of one repeated character is an Identifier, the separator
        /// character alone is a Separator, and text between single quotes is a Constant without the
        /// quotes. For HH:mm with ':' it gives HH, :, mm, and yyyyMM gives yyyy then MM. An
        /// unclosed quote runs to the end, and an empty pair '' returns null, which ends the
        /// callers' loops.
        /// </summary>
        public DateTimeToken Next() {

            if (this._currentIndex >= this._input.Length) {
                return null;
            }

            var buffer = new StringBuilder();
            bool isConstant = false;
            var type = DateTimeTokenType.Identifier;

            while (this._currentIndex < this._input.Length) {

                char c = this._input[this._currentIndex++];

                if (isConstant) {
                    if (c == '\'') {
                        break;
                    }

                    buffer.Append(c);
                    continue;
                }

                if (c == '\'') {
                    isConstant = true;
                    type = DateTimeTokenType.Constant;
                    continue;
                }

                buffer.Append(c);

                if (c == this._separator) {
                    type = DateTimeTokenType.Separator;
                    break;
                }

                if (this._currentIndex >= this._input.Length || c != this._input[this._currentIndex]) {
                    break;
                }

            }

            if (buffer.Length > 0) {
                return new DateTimeToken(buffer.ToString(), type);
            }

            return null;
        }


    }


    internal sealed class DateTimeToken
    {
        public readonly String Value;
        public readonly DateTimeTokenType Type;

        public DateTimeToken(String value, DateTimeTokenType type)
        {
            this.Value = value;
            this.Type = type;
        }
    }

}
