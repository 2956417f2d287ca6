/*
 * Encodes rows as delimited text. Header names and field values are appended to a StringBuilder,
 * which is handed to a She writer after every header and every row. The She writer is built with
 * this instance as its SFo, and LX forwards byte ranges from it to the output stream. ivX picks
 * which value list of the criteria to write from its type and its A() flag; iiL writes what
 * remains in the buffer and calls T on the writer. The header requested by HDR and the leading
 * line break requested by StartWithNewLine are each applied at most once per encoder.
 */
using System;
using System.Text;
using EvdeFenBasic;

namespace rvp220H
{
    internal class PIe : PIS, SFo
    {
        // @formatter:off
        private Itl            _outputStream;
        /// <summary>
        /// Built with a 4096 size and the encoding named by the Encoding setting.
        /// </summary>
        private She    _encodingOutputStreamWriter;
        /// <summary>
        /// Number of header names still to be written on the current header line; AdvanceColumn
        /// ends the line when the column counter reaches it.
        /// </summary>
        private int            _maxColumn;
        /// <summary>
        /// Position within the header line; it persists between header writes and goes back to 0
        /// when a line ends.
        /// </summary>
        private int            _currentColumn;
        private readonly char[]       _delimiter;
        private readonly char[]       _newline;
        /// <summary>
        /// '\0' means values are written without quotes.
        /// </summary>
        private          char         _quote;
        private          char         _escape;
        /// <summary>
        /// True while the HDR setting still asks for a header; cleared after the first header is
        /// written.
        /// </summary>
        private          bool         _isHeaderWritten;
        /// <summary>
        /// Set from StartWithNewLine and consumed by the first Insert row.
        /// </summary>
        private          bool         _startWithNL;
        private readonly StringBuilder _buffer;

        // @formatter:on

        public PIe(Itl outputStream, IlW properties)
        {
            _buffer     = new StringBuilder();
            _encodingOutputStreamWriter = new She( 4096, SFF.x(ShP.yP((properties.jE("Encoding")), "UTF-8")), (SFo)this);

            _isHeaderWritten = ShP.yO(properties.jE("HDR"), false);
            _startWithNL = ShP.yO(properties.jE("StartWithNewLine"), false);
            // The value NONE turns off quoting and escaping together; otherwise the first
            // character of each of the two settings is used.
            if (!ShP.wL(properties.jE("QuoteCharacter")) && ShP.yW(properties.jE("QuoteCharacter"), "NONE"))
            {
                _quote = '\0';
                _escape = '\0';
            }
            else
            {
                _quote = (ShP.yP(properties.jE("QuoteCharacter"), "\""))[0];
                _escape = (ShP.yP(properties.jE("QuoteEscapeCharacter"), "\""))[0];
            }

            _outputStream      = outputStream;
            // The whole delimiter string is appended between values, so multi-character delimiters
            // work; line endings are always CRLF.
            _delimiter = ShP.yP(properties.jE("Delimiter"), ",").ToCharArray();
            _newline  = "\r\n".ToCharArray();
        }

        /// <summary>
        /// Insert, and Update with A() true, write the m() list; Delete or Update with A() false
        /// write the W() list. A Delete whose A() is true writes nothing.
        /// </summary>
        public void ivX(PII criteria)
        {
            if (criteria.l() == PII.QC.Insert || (criteria.A() && criteria.l() == PII.QC.Update))
            {
                HandleRow(criteria, false);
            }

            if ((!criteria.A() && criteria.l() == PII.QC.Delete)
                || (!criteria.A() && criteria.l() == PII.QC.Update))
            {
                HandleRow(criteria, true);
            }
        }

        public void iiL()
        {
            try
            {
                FlushBuffer();
                _encodingOutputStreamWriter.T();
            }
            catch (Exception e)
            {
                throw new SFC("TextEncoder",
                                             "Error encoding data: " + ShP.YR(e), e);
            }
        }

        private void ClearBuffer()
        {
            _buffer.Length = 0;
        }

        private void FlushBuffer()
        {
            WriteBuffer(_outputStream, _buffer);

            ClearBuffer();
        }

        /// <summary>
        /// The header is written before the row; when o() is true only the header is written.
        /// </summary>
        private void HandleRow(PII criteria, bool isTok)
        {
            _maxColumn = criteria.F().Gs();

            if (_startWithNL && criteria.l() == PII.QC.Insert)
            {
                _buffer.Append(_newline);
                _startWithNL = false;
            }

            if (_isHeaderWritten || criteria.o())
            {
                WriteHeader(criteria);
                _isHeaderWritten = false;
            }

            if (!criteria.o())
            {
                WriteRow(criteria, isTok);
            }
        }

        /// <summary>
        /// The first C() names are skipped, and _maxColumn shrinks by one for each so the line
        /// still ends after the last name. Example: names a,b,c with C() of 1 give _maxColumn 2 and
        /// write "b,c" followed by CRLF.
        /// </summary>
        private void WriteHeader(PII criteria)
        {
            var           colNum = 0;
            foreach (String val in criteria.F().l())
            {
                if (colNum++ < criteria.C())
                {
                    _maxColumn--;
                    continue;
                }

                WriteHeaderColumn(val);
            }

            FlushBuffer();
        }

        /// <summary>
        /// Skips the first C() values of the chosen list, ends the row with CRLF and flushes it at
        /// once.
        /// </summary>
        private void WriteRow(PII criteria, bool isTok)
        {
            int currentMatrixColumn = 0;
            bool isFirstColumn        = true;

            if (isTok)
            {
                foreach (String val in criteria.W().l())
                {
                    if (currentMatrixColumn >= criteria.C())
                    {
                        WriteValue(val, isFirstColumn);
                        isFirstColumn = false;
                    }

                    currentMatrixColumn++;
                }
            }
            else
            {
                foreach (String stored in criteria.m().l())
                {
                    if (currentMatrixColumn >= criteria.C())
                    {
                        WriteValue(stored, isFirstColumn);
                        isFirstColumn = false;
                    }

                    currentMatrixColumn++;
                }
            }

            _buffer.Append(_newline);
            FlushBuffer();
        }

        /// <summary>
        /// A null value adds nothing after its delimiter, giving an empty unquoted field. With
        /// quote and escape both '"', the value a"b becomes "a""b".
        /// </summary>
        private void WriteValue(string value, bool isFirstColumn)
        {
            if (!isFirstColumn)
            {
                _buffer.Append(_delimiter);
            }

            if (value != null)
            {
                if (_quote != '\0')
                {
                    _buffer.Append(_quote);
                }

                foreach (char c in value.ToCharArray())
                {
                    if (c == _quote)
                    {
                        _buffer.Append(_escape).Append(c);
                    }
                    else
                    {
                        _buffer.Append(c);
                    }
                }

                if (_quote != '\0')
                {
                    _buffer.Append(_quote);
                }
            }
        }

        private void WriteHeaderColumn(string columnName)
        {
            _buffer.Append(columnName);
            AdvanceColumn();
        }

        /// <summary>
        /// Appends the delimiter after each name and CRLF after the last name of the line.
        /// </summary>
        private void AdvanceColumn()
        {
            _currentColumn = ++_currentColumn;
            if (_currentColumn >= _maxColumn)
            {
                _currentColumn = 0;
                _buffer.Append(_newline);
            }
            else
            {
                _buffer.Append(_delimiter);
            }
        }

        /// <summary>
        /// Only a non-empty buffer reaches the writer; an SFC passes through unchanged and any
        /// other exception is wrapped as a TextEncoder SFC.
        /// </summary>
        private void WriteBuffer(Itl os, StringBuilder sb)
        {
            try
            {
                if (sb.Length > 0)
                {
                    _encodingOutputStreamWriter.b(sb);
                }
            }
            catch (SFC)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SFC("TextEncoder",
                                             "Error encoding data: " + ShP.YR(
                                                                                                 e), e);
            }
        }

        /// <summary>
        /// Callback given to the She writer; writes the byte range to the output stream unchanged.
        /// </summary>
        public void LX(byte[] uithreadb, int off, int len)
        {
            _outputStream.kk(uithreadb, off, len);
        }
    }
}
