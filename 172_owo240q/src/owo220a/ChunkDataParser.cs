namespace owo220a {
    using System;
    using System.Globalization;

    /// <summary>
    /// Encapsulates the chunk data parser as a stateful object with handlers
    /// invoked as a particular block of the Json is identified.
    /// </summary>
    internal class ChunkDataParser
    {
        /// <summary>
        /// Creates a new instance that inspects characters
        /// and builds row data groups that contain column data in accordance
        /// with the Json specification for the row_set response within the
        /// query-result format.
        /// </summary>
        /// <param name="handlers">Handlers to notify when a row is parsed.</param>
        public ChunkDataParser(GoC handlers)
        {
            this.handlers = handlers;
        }

        /// <summary>
        /// Inspects a block of characters. Each completed row is passed
        /// to the handlers; an incomplete row is kept until the next call.
        /// </summary>
        /// <param name="buffer">Character buffer to inspect for Json tokens.</param>
        /// <param name="start">Array offset into the buffer argument.</param>
        /// <param name="end">The index at which inspection stops.</param>
        public void Parse(char[] buffer, int start, int end)
        {
            this.ParseCharacters(buffer, start, end);
        }


        /// <summary>
        /// Runs the state machine over the characters of the buffer.
        /// Stops early when a syntax error is found between rows.
        /// </summary>
        /// <param name="buffer">Character buffer to inspect for Json tokens.</param>
        /// <param name="start">Array offset into the buffer argument.</param>
        /// <param name="end">The index at which inspection stops.</param>
        private void ParseCharacters(char[] buffer, int start, int end)
        {
            for (int index = start; index < end; index++)
            {
                char next = buffer[index];
                switch (this.state)
                {
                    case 0:
                        // Anything before a row's '[' is skipped, including an outer array's
                        // brackets and whitespace.
                        if (next == '[')
                        {
                            this.state = 1;
                        }
                        break;
                    case 1:
                        if (next == ']')
                        {
                            // "[]" still appends one field, so an empty row comes out as a single
                            // empty, non-null field.
                            this.AppendField();
                            this.handlers.EV(this.currentRow);
                            // Handlers must copy the row if they keep it, because it is cleared
                            // and reused here.
                            this.currentRow.Clear();
                            this.state = 2;
                        }
                        else if (next == ',')
                        {
                            this.AppendField();
                        }
                        else if (next == '"')
                        {
                            this.isStringField = true;
                            this.state = 3;
                        }
                        else if (!char.IsWhiteSpace(next))
                        {
                            // Unquoted values such as numbers or null start here. Whitespace
                            // inside them is dropped, not kept.
                            this.isStringField = false;
                            this.fieldData.AT(next);
                            this.state = 6;
                        }
                        break;
                    case 3:
                        if (next == '"')
                        {
                            this.state = 4;
                        }
                        else if (next == '\\')
                        {
                            this.state = 5;
                        }
                        else
                        {
                            this.fieldData.AT(next);
                        }
                        break;
                    case 4:
                        // After a closing quote, characters other than ',' or ']' are ignored.
                        if (next == ',')
                        {
                            this.AppendField();
                            this.state = 1;
                        }
                        else if (next == ']')
                        {
                            this.AppendField();
                            this.handlers.EV(this.currentRow);
                            this.currentRow.Clear();
                            this.state = 2;
                        }
                        break;
                    case 2:
                        if (next == ',')
                        {
                            this.state = 0;
                        }
                        else if (!char.IsWhiteSpace(next))
                        {
                            // Any character other than ',' or whitespace after a row ends
                            // parsing for this call and every later call, since state -1 is never
                            // left.
                            this.state = -1;
                        }
                        break;
                    case 6:
                        if (next == ',')
                        {
                            this.AppendField();
                            this.state = 1;
                        }
                        else if (next == ']')
                        {
                            this.AppendField();
                            this.handlers.EV(this.currentRow);
                            this.currentRow.Clear();
                            this.state = 2;
                        }
                        else if (!char.IsWhiteSpace(next))
                        {
                            this.fieldData.AT(next);
                        }

                        break;
                    case 5:
                        if (next == '"')
                        {
                            this.fieldData.AT("\"");
                            this.state = 3;
                        }
                        else if (next == '\\')
                        {
                            this.fieldData.AT("\\");
                            this.state = 3;
                        }
                        else if (next == '/')
                        {
                            this.fieldData.AT("/");
                            this.state = 3;
                        }
                        else if (next == 'b')
                        {
                            this.fieldData.AT("\b");
                            this.state = 3;
                        }
                        else if (next == 'f')
                        {
                            this.fieldData.AT("\f");
                            this.state = 3;
                        }
                        else if (next == 'n')
                        {
                            this.fieldData.AT("\n");
                            this.state = 3;
                        }
                        else if (next == 'r')
                        {
                            this.fieldData.AT("\r");
                            this.state = 3;
                        }
                        else if (next == 't')
                        {
                            this.fieldData.AT("\t");
                            this.state = 3;
                        }
                        else if (next == 'u')
                        {
                            this.state = 8;
                            this.unicodeDigitCount = 0;
                        }
                        else
                        {
                            // An escape character that isn't recognised keeps only that character,
                            // dropping the backslash.
                            this.fieldData.AT(next);
                            this.state = 3;
                        }

                        break;
                    case 8:
                        if (!this.IsHexCharacter(next))
                        {
                            throw new Ad("ChunkDataParser",
                                "Invalid unicode escape sequence found.");
                        }

                        // Only four digits are ever stored, so the eight-slot array does not
                        // overflow.
                        this.unicodeDigits[this.unicodeDigitCount++] = next;
                        if (this.unicodeDigitCount == 4)
                        {
                            this.CompleteUnicodeEscape();
                        }

                        break;
                    case -1:
                        return;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Checks if the character is a valid hex value within the U+XXXX
        /// escape sequence.
        /// </summary>
        /// <param name="next">Next character in the buffer.</param>
        /// <returns>True if the character is a valid hex sequence character.</returns>
        private bool IsHexCharacter(char next)
        {
            bool isHex;
            if (char.IsDigit(next) || 
                (next >= 'a' && next <= 'f') || 
                (next >= 'A' && next <= 'F'))
            {
                isHex = true;
            }
            else
            {
                isHex = false;
            }

            return isHex;
        }

        /// <summary>
        /// Completes a single unicode escape sequence by converting the
        /// raw buffer into a unicode character in the data buffer.
        /// </summary>
        private void CompleteUnicodeEscape()
        {
            string hex = new string(unicodeDigits, 0, unicodeDigitCount);
            // Four hex digits give one UTF-16 code unit. A surrogate pair arrives as two separate
            // escapes and is appended unit by unit.
            fieldData.AT((char) int.Parse(hex, NumberStyles.HexNumber));
            state = 3;
        }

        /// <summary>
        /// Appends the current completed field to the current
        /// array of row data.
        /// </summary>
        private void AppendField()
        {
            // Only an unquoted null becomes a null field; a quoted "null" stays the four-character
            // string.
            if (IsNullField(fieldData, isStringField))
            {
                currentRow.Add(null);
            }
            else
            {
                string str = fieldData.ToString();
                currentRow.Add(str);
            }

            // The field buffer is reset for reuse after every field, whether it was null or not.
            fieldData.I(0);
        }


        /// <summary>
        /// Checks if the content of the buffer is the 'null' chracters used to identify a null field value.
        /// </summary>
        /// <param name="bufferedData">Buffer to inspect.</param>
        /// <param name="isStringField">true if the field is defined as a string; otherwise, false.</param>
        /// <returns>Returns true if the character buffer contains the character 'null'.</returns>
        private bool IsNullField(VCR bufferedData, bool isStringField)
        {
            bool isNull;
            if (!isStringField && 
                bufferedData.F() == "null".Length)
            {
                char first = bufferedData.w(0);
                char second = bufferedData.w(1);
                char third = bufferedData.w(2);
                char fourth = bufferedData.w(3);

                isNull = first == 'n' && second == 'u' && third == 'l' && fourth == 'l';
            }
            else
            {
                isNull = false;
            }

            return isNull;
        }

        /// <summary>
        /// Handlers notified when a row is parsed.
        /// </summary>
        private GoC handlers;
        private int state = 0;
        private VCG currentRow = new VCG();
        private VCR fieldData = new VCR();
        private char[] unicodeDigits = new char[8];
        private int unicodeDigitCount = 0;
        private bool isStringField = false;
    }
}
