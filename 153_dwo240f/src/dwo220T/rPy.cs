using System;

using MelmeTro;

namespace dwo220T
{
    /// <summary>
    /// Implements the Passive File Handler, providing special functionality for FixedLength files
    /// </summary>
    /// <id>ED1B14BA-E2D4-4E1B-B3F6-E31EC96C8E20</id>
    /// <type>UTIL</type>
    /// <description>Implements the Passive File Handler, providing special functionality for FixedLength files</description>
    /// <version>dev</version>
    internal class rPy : rPE
    {
        /// <summary>
        /// The output stream to perform the mutations on
        /// </summary>
        private Qbt output;

        /// <summary>
        /// The new line bytes in the chosen encoding
        /// </summary>
        private byte[] newLine;

        /// <summary>
        /// True if a new line has to be written before the first inserted row
        /// </summary>
        private bool startWithNewLine;

        /// <summary>
        /// The encoding used for writing the output
        /// </summary>
        private Sj encoding;

        /// <summary>
        /// The widths of the columns in the FixedLength file being represented
        /// </summary>
        private int[] fieldWidths;

        /// <summary>
        /// The index of the column currently being written
        /// </summary>
        private int column = 0;

        /// <summary>
        /// Create a new FixedLength Handler
        /// </summary>
        /// <param name="output">The output stream we will write the file to</param>
        /// <param name="item">The attributes for the current mutation configuration</param>
        /// <param name="fieldLength">The widths of the columns</param>
        public rPy(Qbt output, MelmeTro.RSBItem item, int[] fieldLength)
        {
            this.encoding         = new Sj(Wv.wf(item.GetAttr("Encoding"), "UTF-8"));
            // StartWithNewLine is set by rPu when the existing output doesn't end with CR or LF.
            this.startWithNewLine = Wv.wv(item.GetAttr("StartWithNewLine"), false);
            this.output           = output;
            this.fieldWidths      = fieldLength;
            // CRLF is used whatever line ending the input file has.
            this.newLine          = encoding.M("\r\n");
        }

        /// <summary>
        /// Perform the current mutation
        /// </summary>
        /// <param name="mutation">The mutation that needs to be processed</param>
        /// <exception cref="Exception"/>
        public void om(rPk mutation)
        {
            if (mutation.Q() != rPk.ve.INSERT)
            {
                // Updates and deletes would need the existing rows located by width, which this
                // handler doesn't do.
                throw new MelmeTro.RSBException("300", "Only inserting into FixedLength files is supported.");
            }

            this.insertMutation(mutation);
            // This resets column so the next row starts at the first field width again.
            column = 0;
        }

        /// <summary>
        /// Close any streams being used by the handler
        /// </summary>
        /// <exception cref="Exception"/>
        public void KE()
        {
            /* do nothing */
        }

        /// <summary>
        /// Insert a new row into the FixedLength file
        /// </summary>
        /// <param name="mutation">The mutation object to use when inserting the row</param>
        /// <exception cref="MelmeTro.RSBException"/>
        private void insertMutation(rPk mutation)
        {
            // Check if we need to add a starting new line in the target file to prevent appending to end of an existing row
            if (startWithNewLine)
            {
                writeLine(output, newLine);
                // Cleared after use, so only the first inserted row gets the leading new line.
                startWithNewLine = false;
            }

            // Rows with no key lookup write nothing here, and that includes the header row from
            // WriteHeader. So this handler never writes a header.
            if (!mutation.k())
            {
                insertRows(output, mutation);
            }
        }

        /// <summary>
        /// Write the values of the mutation as a new row
        /// </summary>
        /// <param name="stream">The output stream to write the new row to</param>
        /// <param name="mutation">The mutation object containing the values to be inserted</param>
        /// <exception cref="MelmeTro.RSBException"/>
        private void insertRows(Qbt stream, rPk mutation)
        {
            string text;
            Pkx<string> enumerator = mutation.t().Q();
            try
            {
                // Write each value that has a column width to our streaming output
                while (enumerator.MoveNext())
                {
                    text = enumerator.Current;
                    // Values beyond the number of widths are dropped without notice.
                    if (column < fieldWidths.Length)
                    {
                        writeRow(stream, text);
                        column++;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            this.writeLine(stream, newLine);
        }

        /// <summary>
        /// Write a value padded to the width of the current column
        /// </summary>
        /// <param name="stream">The output stream to write the value to</param>
        /// <param name="columnValue">The value to add to the row</param>
        private void writeRow(Qbt stream, string columnValue)
        {
            // A null value is written as padding only, so the later columns keep their place.
            if (columnValue == null)
            {
                columnValue = "";
            }
            if (columnValue != null)
            {
                int i = 0;
                char[] chars = columnValue.ToCharArray();

                // For a width of 5, "abcdefg" is written as "abcde" and "ab" becomes "ab" followed
                // by three spaces.
                while (i < chars.Length && i < fieldWidths[column])
                {
                    // The width counts UTF-16 chars, not encoded bytes, so multi-byte characters
                    // give longer rows in bytes.
                    if (char.IsHighSurrogate(chars[i]) && i + 1 < chars.Length && char.IsLowSurrogate(chars[i + 1]))
                    {
                        if (i + 1 >= fieldWidths[column])
                        {
                            break;
                        }
                        Write(stream, new string(chars, i, 2));
                        i += 2;
                        continue;
                    }
                    Write(stream, chars[i] + "");
                    i++;
                }

                while (i < fieldWidths[column])
                {
                    Write(stream, " ");
                    i++;
                }
            }
        }

        /// <summary>
        /// Write text to the output stream
        /// </summary>
        /// <param name="stream">The output stream to write the text to</param>
        /// <param name="data">The data to write</param>
        private void Write(Qbt stream, string data)
        {
            try
            {
                stream.iw(encoding.M(data));
                // The stream is flushed after each character, so a large file costs one flush per
                // character.
                stream.oo();
            }
            catch (System.IO.IOException)
            {
                throw;
            }
        }

        /// <summary>
        /// Write bytes to the output stream
        /// </summary>
        /// <param name="stream">The output stream to write the bytes to</param>
        /// <param name="data">The data to write</param>
        private void writeLine(Qbt stream, byte[] data)
        {
            try
            {
                stream.iw(data);
                stream.oo();
            }
            catch (System.IO.IOException)
            {
                throw;
            }
        }
    }
}
