/*
 * Splits character input into fields using the column widths in widths, and passes each field and
 * record end to a CsvRecordHandler. Process fills the buffer until the current column's width is
 * reached, emits the field and starts the next column with the new character. \r or \n ends the
 * record. Finish emits a partial last field and record, and Reset clears state between uses.
 */
namespace Archiving
{
    using Archiving;
    using System;

    internal class FixedWidthParser : ICharSink
    {
        private readonly CsvRecordHandler handler;

        private readonly int[] widths;

        private int column;

        private readonly HtmlWriter buffer;

        private bool recordEnded;

        private readonly CsvOptions.ParseMode parseMode;

        public void Write(char[] cbuf)
        {
            WriteRange(cbuf, 0, cbuf.Length);
        }

        public void WriteRange(char[] cbuf, int off, int len)
        {
            for (int i = off; i < off + len; i++)
            {
                this.Process(cbuf[i]);
            }
        }

        public void Reset()
        {
            buffer.pv(0);
            column = 0;
            recordEnded = false;
        }

        public void Finish()
        {
            if (buffer.al() > 0)
            {
                EmitField();
            }

            if (!recordEnded)
            {
                EndRecord();
            }
        }

        void EmitField()
        {
            string val = "" + buffer.ToString();
            // TrimBoth uses string.Trim, which removes all whitespace; the one-sided modes go
            // through StringUtil helpers given a space character.
            if (this.parseMode == CsvOptions.ParseMode.TrimBoth)
            {
                val = val.Trim();
            }
            else if (this.parseMode == CsvOptions.ParseMode.TrimLeading)
            {
                val = StringUtil.lH(val, ' ');
            }
            else if (this.parseMode == CsvOptions.ParseMode.TrimTrailing)
            {
                val = StringUtil.lv(val, ' ');
            }

            handler.AddValue(val);

            buffer.pv(0);
            column++;
        }

        /// <summary>
        /// A zero width column yields null rather than an empty string.
        /// </summary>
        void EmitNull()
        {
            handler.AddValue(null);
            column++;
        }

        void EndRecord()
        {
            handler.EndRecord();

            column = 0;
            recordEnded = true;
        }

        void Process(char c)
        {
            // Both \r and \n end a record, and recordEnded stops the second character of \r\n from
            // producing another record, so blank lines produce no records.
            if (c == '\n' || c == '\r')
            {
                if (!recordEnded)
                {
                    // Only the field in progress is emitted; columns not reached produce no
                    // values, e.g. widths {2,3} and line ab yield just ab.
                    if (column < widths.Length)
                    {
                        EmitField();
                    }

                    EndRecord();
                }
            }
            else
            {
                // Characters past the last column are dropped until the line ends.
                if (column < widths.Length)
                {
                    recordEnded = false;

                    if (widths[column] == 0)
                    {
                        // For a zero width, the null is emitted first and c then goes into the
                        // next column's buffer if a column remains.
                        EmitNull();

                        if (column < widths.Length)
                        {
                            buffer.pF(c);
                        }
                    }
                    else
                    {
                        if (buffer.al() < widths[column])
                        {
                            buffer.pF(c);
                        }
                        else
                        {
                            // A full buffer is emitted on the next character, e.g. with width 3
                            // the field is sent when the fourth character arrives, and that
                            // character starts the next column.
                            EmitField();
                            if (column < widths.Length)
                            {
                                buffer.pF(c);
                            }
                        }
                    }
                }
            }
        }
    }
}
