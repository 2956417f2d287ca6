/*
 * Writes mutations as delimited text rows with optional quoting. Each row is built in a
 * StringBuilder and handed to a KT encoder at the end of the row. cy decides for each mutation
 * whether its new values, its original values or nothing is written, so update and delete can
 * rewrite a whole input file row by row. The encoder is built with this object, whose jG sends
 * byte ranges to the output stream. The header comes from a mutation's column list, minus its
 * skipped leading columns, and fj flushes the buffer and finishes the encoder.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Text;
using MelmeTro;

namespace dwo230R
{
    internal class QKT : QKG, yl
    {
        private readonly jOa outputStream;
        private readonly char[] delimiter;
        private readonly char[] newLine;
        private readonly char[] rowDelimiter;

        private bool writeHeader;
        private bool startWithNewLine;
        private readonly KT encoder;
        /// <summary>
        /// columnIndex and columnCount drive NextColumn, which only header names use.
        /// </summary>
        private int columnIndex;
        private int columnCount;
        /// <summary>
        /// '\0' marks quoting as off, in which case both quote characters are '\0'.
        /// </summary>
        private readonly char quoteChar;
        private readonly char quoteEscapeChar;
        private readonly StringBuilder buffer = new StringBuilder();

        public QKT(jOa os, RSBItem tableSchemaAttrs)
        {
            string charSet = KK.Rx(tableSchemaAttrs.GetAttr("Encoding"), KK.Rx(tableSchemaAttrs.GetAttr("Charset"), "UTF-8"));
            encoder = new KT(4096, dc.J(charSet), this);
            // Defaults to no header on the writing side.
            writeHeader = KK.Rk(tableSchemaAttrs.GetAttr("HDR"), false);
            startWithNewLine = KK.Rk(tableSchemaAttrs.GetAttr("StartWithNewLine"), false);

            // Quoting is off only when QuoteCharacter is given and KK.Rd matches it with NONE.
            bool quoted = KK.aG(tableSchemaAttrs.GetAttr("QuoteCharacter")) || !KK.Rd(tableSchemaAttrs.GetAttr("QuoteCharacter"), "NONE");
            if (!quoted)
            {
                quoteChar = '\0';
                quoteEscapeChar = '\0';
            }
            else
            {
                // Only the first character of each attribute counts, and both default to a double
                // quote, so a quote inside a value is doubled.
                quoteChar = KK.Rx(tableSchemaAttrs.GetAttr("QuoteCharacter"), "\"")[0];
                quoteEscapeChar = KK.Rx(tableSchemaAttrs.GetAttr("QuoteEscapeCharacter"), "\"")[0];
            }

            outputStream = os;
            this.delimiter = KK.Rx(tableSchemaAttrs.GetAttr("Delimiter"), ",").ToCharArray();
            // newLine is used only for the StartWithNewLine break; rows end with rowDelimiter,
            // which defaults to CRLF.
            newLine = ("\r\n").ToCharArray();
            rowDelimiter = KK.Rx(tableSchemaAttrs.GetAttr("RowDelimiter"), "\r\n").ToCharArray();
        }

        public void cy(QKy mutation)
        {
            // New values are written for inserts and for updates whose key g() finds among the
            // targets.
            bool flag = mutation.X() != QKy.fI.I && (!mutation.g() || !(mutation.X() == QKy.fI.U));
            if (!flag)
            {
                this.WriteMutation(mutation, false);
            }
            // Original values are written for updates and deletes whose key is not a target, so
            // untouched rows are copied. A targeted delete matches neither branch and is dropped.
            // Inserts count as targeted in g(), so they reach only the first branch.
            flag = (mutation.g() || mutation.X() != QKy.fI.D) && (mutation.g() || !(mutation.X() == QKy.fI.U));
            if (!flag)
            {
                this.WriteMutation(mutation, true);
            }
        }

        public void fj()
        {
            try
            {
                // Pending text is encoded before encoder.v() finishes the stream.
                this.Flush();
                this.encoder.v();
            }
            catch (Exception ee)
            {
                throw new RSBException("TextEncoder", "Error encoding data: " + KK.BG(ee), ee);
            }
        }

        private void ClearBuffer()
        {
            this.buffer.Length = 0;
        }

        private void Flush()
        {
            Encode(this.outputStream, this.buffer);
            this.ClearBuffer();
        }

        private void WriteMutation(QKy mutation, bool writeOriginal)
        {
            columnCount = mutation.R().hK();
            // The leading break goes only to an insert-type mutation; the header null row that QKd
            // sends for updates and deletes is also built as an insert.
            bool flag = !startWithNewLine || mutation.X() != QKy.fI.I;
            if (!flag)
            {
                this.buffer.Append(this.newLine);
                startWithNewLine = false;
            }
            // A null row carries only column names and always writes the header: update and delete
            // copy the input's header this way. Other rows write it only when HDR asks for one.
            flag = !writeHeader && !mutation.L();
            if (!flag)
            {
                this.WriteHeader(mutation);
                // Cleared so later rows never repeat the header.
                writeHeader = false;
            }
            flag = mutation.L();
            if (!flag)
            {
                this.WriteRow(mutation, writeOriginal);
            }
        }

        private void WriteHeader(QKy mutation)
        {
            int num = 0;
            jNh<string> enumerator = mutation.R().M();
            try
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    // Names at positions below the skip count are left out, and columnCount
                    // shrinks so NextColumn ends the line at the last kept name. Example: columns
                    // RowNumber, a, b with skip 1 give columnCount 2 and the line a,b plus the row
                    // delimiter.
                    bool flag = num++ >= mutation.F();
                    if (!flag)
                    {
                        columnCount--;
                    }
                    else
                    {
                        this.AppendHeaderValue(current);
                    }
                }
            }
            finally
            {
                bool flag2 = enumerator != null;
                if (flag2)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // The header reaches the encoder before any data row.
            this.Flush();
        }

        private void WriteRow(QKy mutation, bool update)
        {
            int num = 0;
            bool flag = true;
            // update true takes the original values (W), false the new values (I).
            bool flag2 = !update;
            if (!flag2)
            {
                jNh<string> enumerator = mutation.W().M();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string current = enumerator.Current;
                        // Skipped values add no delimiter, because first stays true until a value
                        // is actually appended.
                        bool flag3 = num < mutation.F();
                        if (!flag3)
                        {
                            this.AppendValue(current, flag);
                            flag = false;
                        }
                        num++;
                    }
                }
                finally
                {
                    bool flag4 = enumerator != null;
                    if (flag4)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            else
            {
                jNh<string> enumerator2 = mutation.I().M();
                try
                {
                    while (enumerator2.MoveNext())
                    {
                        string current2 = enumerator2.Current;
                        bool flag5 = num < mutation.F();
                        if (!flag5)
                        {
                            this.AppendValue(current2, flag);
                            flag = false;
                        }
                        num++;
                    }
                }
                finally
                {
                    bool flag6 = enumerator2 != null;
                    if (flag6)
                    {
                        ((IDisposable)enumerator2).Dispose();
                    }
                }
            }
            // Every row ends with the row delimiter and is flushed on its own.
            this.buffer.Append(this.rowDelimiter);
            this.Flush();
        }

        private void AppendValue(string value, bool first)
        {
            bool flag = !first;
            if (flag)
            {
                this.buffer.Append(this.delimiter);
            }
            // A null value leaves an empty field without quotes, unlike an empty string, which
            // becomes two quote characters when quoting is on.
            flag = (value != null);
            if (flag)
            {
                flag = (this.quoteChar != '\0');
                if (flag)
                {
                    this.buffer.Append(this.quoteChar);
                }
                for (int i = 0; i < value.Length; i++)
                {
                    char c = value[i];
                    flag = (c != this.quoteChar);
                    if (flag)
                    {
                        this.buffer.Append(c);
                    }
                    else
                    {
                        // Each quote character in the value is preceded by the escape: with the
                        // defaults, a"b is written as "a""b".
                        this.buffer.Append(this.quoteEscapeChar).Append(c);
                    }
                }
                flag = (this.quoteChar != '\0');
                if (flag)
                {
                    this.buffer.Append(this.quoteChar);
                }
            }
        }

        private void AppendHeaderValue(string value)
        {
            // Header names are written as they are, without quoting or escaping.
            this.buffer.Append(value);
            this.NextColumn();
        }

        private void NextColumn()
        {
            int num = this.columnIndex + 1;
            this.columnIndex = num;
            // A delimiter goes between names and the row delimiter after the last; columnIndex
            // then starts again at 0.
            bool flag = num >= this.columnCount;
            if (!flag)
            {
                this.buffer.Append(this.delimiter);
            }
            else
            {
                this.columnIndex = 0;
                this.buffer.Append(this.rowDelimiter);
            }
        }

        private void Encode(jOa os, StringBuilder output)
        {
            try
            {
                // An empty buffer never reaches the encoder.
                bool flag = output.Length > 0;
                if (flag)
                {
                    this.encoder.E(output);
                }
            }
            catch (RSBException)
            {
                // RSBException passes through unchanged; other errors are wrapped.
                throw;
            }
            catch (Exception ee)
            {
                throw new RSBException("TextEncoder", "Error encoding data: " + KK.BG(ee), ee);
            }
        }

        /// <summary>
        /// The yl member writes a range of encoded bytes straight to the output stream.
        /// </summary>
        public void jG(byte[] data, int offset, int count)
        {
            this.outputStream.Ox(data, offset, count);
        }
    }
}
