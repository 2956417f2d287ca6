/*
 * Writes insert mutations as fixed-width text lines: each value is cut or space-padded to its
 * column's width, and each line ends with CRLF in the configured encoding. cy rejects any other
 * mutation type, writes one line per row and then resets the column counter. A pending
 * StartWithNewLine break is written once, before the first row. Null rows write nothing, and fj
 * has nothing to finish because every character is written and flushed at once.
 */
using System;
using System.IO;
using System.Text;
using MelmeTro;

namespace dwo230R
{
    internal class QKK : QKG
    {
        private jOa outputStream;
        private byte[] newLine;
        private bool startWithNewLine;
        private dc encoding;
        /// <summary>
        /// Widths by column position; values past the last width are dropped, and the array is read
        /// on every row, so it has to be set before rows arrive.
        /// </summary>
        private int[] widths;
        /// <summary>
        /// Position of the next value in the current line; cy resets it after each row.
        /// </summary>
        private int columnIndex = 0;

        public QKK(jOa os, RSBItem tableSchemaAttrs, int[] widths)
        {
            // Encoding falls back to Charset and then to UTF-8.
            string charSet = KK.Rx(tableSchemaAttrs.GetAttr("Encoding"), KK.Rx(tableSchemaAttrs.GetAttr("Charset"), "UTF-8"));
            encoding = new dc(charSet);
            startWithNewLine = KK.Rk(tableSchemaAttrs.GetAttr("StartWithNewLine"), false);
            this.outputStream = os;
            this.widths = widths;
            newLine = encoding.S("\r\n");
        }

        public void cy(QKy mutation)
        {
            bool flag = mutation.X() == QKy.fI.I;
            if (!flag)
            {
                throw new RSBException("300", "Only inserting into FixedLength files is supported.");
            }
            this.WriteMutation(mutation);
            // Reset after the whole line so the next row starts again at the first width.
            this.columnIndex = 0;
        }

        public void fj()
        {
        }


        ///<summary>Uses a mutation to create a line in the output stream.
        ///</summary>        
        private void WriteMutation(QKy mutation)
        {
            bool flag = this.startWithNewLine;
            if (flag)
            {
                this.WriteBytes(this.outputStream, this.newLine);
                // Cleared so only the first row gets the break that separates it from output not
                // ending in a line break.
                this.startWithNewLine = false;
            }
            flag = mutation.L();
            if (!flag)
            {
                // For a non-null insert, values are present, since the mutation builder rejects an
                // insert without them.
                this.WriteValues(this.outputStream, mutation);
            }
        }

        ///<summary>Writes the values of a mutation, each padded to its column width, followed by a line break.
        ///</summary>        
        private void WriteValues(jOa os, QKy mutation)
        {
            jNh<string> enumerator = mutation.I().M();
            try
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    // Surplus values are consumed but skipped: four values with three widths give
                    // a three-column line.
                    bool flag = this.columnIndex < this.widths.Length;
                    if (flag)
                    {
                        this.WriteValue(os, current);
                        this.columnIndex++;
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
            this.WriteBytes(os, this.newLine);
        }

        private void WriteValue(jOa os, string value)
        {
            // A null value is written as padding only, so the columns after it keep their positions.
            value = value ?? "";
            bool flag = value != null;
            if (flag)
            {
                int num = 0;
                char[] array = value.ToCharArray();
                // Copies at most width characters: width 5 turns "abcdefg" into "abcde".
                while (num < array.Length && num < this.widths[this.columnIndex])
                {
                    this.WriteString(os, array[num] + "");
                    num++;
                }
                // Pads with spaces to the width, so "ab" at width 5 gets three spaces. Widths
                // count characters, not encoded bytes.
                while (num < this.widths[this.columnIndex])
                {
                    this.WriteString(os, " ");
                    num++;
                }
            }
        }

        /// <summary>
        /// Writes and flushes each piece.
        /// </summary>
        private void WriteString(jOa os, string a)
        {
            try
            {
                os.sh(this.encoding.S(a));
                os.ci();
            }
            catch (IOException)
            {
                throw;
            }
        }

        private void WriteBytes(jOa os, byte[] a)
        {
            try
            {
                os.sh(a);
                os.ci();
            }
            catch (IOException)
            {
                throw;
            }
        }
    }

}
