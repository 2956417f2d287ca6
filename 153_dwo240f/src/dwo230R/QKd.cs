/*
 * Runs an insert, update or delete against a text table file. D reads the settings and opens the
 * streams; A(columns, values) then writes a single row, while the update and delete methods stream
 * the whole input through a KR parser into a new output. yZ takes parsed fields and yj row ends
 * from the parser, which is built with this object. yj turns the first row into a header null row
 * and every later row into a mutation holding the original values, target keys and any
 * replacements, which the encoder writes, copies or drops. The encoder is either fixed-width QKK
 * or delimited QKT, created once. U closes everything and, for updates and deletes, replaces the
 * input file with the output.
 */
using System;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MelmeTro;

namespace dwo230R
{
    internal class QKd : Kc
    {

        protected internal jOa dxd;
        protected internal jOa B;
        /// <summary>
        /// Attribute set the encoders and U read; D fills it from the table attributes and adds
        /// StartWithNewLine and HDR.
        /// </summary>
        protected internal RSBItem x;
        private QKG encoder;
        private QKy.fI mutationType;
        /// <summary>
        /// Key values of the rows to update or delete; each becomes a target key that a mutation's
        /// g() checks.
        /// </summary>
        private BmU<string> columnNames = null;
        /// <summary>
        /// Lowercased key value mapped to lowercased column name and new value; null for deletes.
        /// </summary>
        private Nmy<string, Nmy<string, string>> replacements = null;
        private KR reader;
        private dc decoder;
        private string keyColumnName;
        /// <summary>
        /// True while the next parsed row is the header; WriteHeader clears it so later fields go
        /// to rowValues.
        /// </summary>
        private bool hasHeader = false;
        private bool firstRow = true;
        private BmU<string> headerNames = new BmU<string>();
        private BmU<string> rowValues = new BmU<string>();
        /// <summary>
        /// -1 means the key column is found by keyColumnName on the first data row, falling back to
        /// 0.
        /// </summary>
        private int keyIndex = -1;
        private bool generateKey = false;
        /// <summary>
        /// Set at each row end so the next row's first field adds the generated key.
        /// </summary>
        private bool newRow = true;
        /// <summary>
        /// Starts at 1 and grows after each data row, so generated keys run 1, 2, 3.
        /// </summary>
        private int rowNumber = 1;
        private bool fixedLength = false;
        private int[] widths;
        /// <summary>
        /// Holds an error kept by S or by an encoder call during parsing; ProcessInput and U throw
        /// it.
        /// </summary>
        protected internal RSBException E;
        protected internal RSBContext dxj;

        ///<summary>Reads the table settings and opens the input and output streams.</summary>
        public void D(RSBItem tableSchemaAttrs)
        {
            x = BIZ.g();
            KK.BU(tableSchemaAttrs, x, false);
            string str = KK.Rx(tableSchemaAttrs.GetAttr("delimiter"), ",");
            // A delimiter attribute of FixedLength selects the fixed-width writer; otherwise the
            // default delimiter is a comma.
            bool flag = KK.Rd(str, "FixedLength");
            if (flag)
            {
                fixedLength = true;
            }
            // The parser gets only the first character of the delimiter string.
            reader = new KR(this, str[0]);
            string str2 = KK.Rx(tableSchemaAttrs.GetAttr("Encoding"), KK.Rx(tableSchemaAttrs.GetAttr("Charset"), "UTF-8"));
            decoder = new dc(str2);
            // Input is read as having a header unless HDR says otherwise.
            hasHeader = KK.Rk(tableSchemaAttrs.GetAttr("HDR"), true);
            generateKey = KK.Rk(tableSchemaAttrs.GetAttr("GenerateKey"), false);
            string attr = tableSchemaAttrs.GetAttr("InputStreamURI");
            string output = tableSchemaAttrs.GetAttr("OutputStreamURI");
            // Read before the output is opened. A last byte other than CR, LF or 0 means the file
            // ends mid-line, so the first new row needs a break; ReadLastByte also returns 0 when
            // reading fails.
            byte b = this.ReadLastByte(output);
            flag = (b != 13 && b != 10 && b != 0);
            if (flag)
            {
                x.SetAttr("StartWithNewLine", "True");
            }
            this.o(attr, output);
            try
            {
                // An output that already holds data gets no new header; if the length check
                // throws, HDR keeps its value.
                flag = (KK.RE(output) > 0L);
                if (flag)
                {
                    x.SetAttr("HDR", "False");
                }
            }
            catch (Exception)
            {
            }
        }

        ///<summary>Writes a row built from the given column names and values; without values an empty row
        ///is passed on.</summary>
        public void A(BmU<string> columns, BmU<string> values)
        {
            bool flag = values == null;
            // Null values mark a null row, which QKT writes as a header and QKK skips.
            this.InsertRow(columns, values, flag);
        }

        private void InsertRow(BmU<string> colNames, BmU<string> values, bool nullRow)
        {
            // Inserts need no input stream and no target keys.
            this.PrepareMutation(null, QKy.fI.I, false);
            this.WriteRow(colNames, values, nullRow, 0);
        }

        private void WriteRow(BmU<string> colNames, BmU<string> values, bool nullRow, int key)
        {
            QKy.fn builder = QKy.fn.C();
            // W and v replace the builder's lists, so the mutation takes colNames and values as
            // given.
            builder.H(nullRow);
            builder.W(colNames);
            builder.v(values);
            builder.b(QKy.fI.I);
            // key is the number of leading columns the writer skips.
            builder.o(key);
            this.encoder.cy(builder.X());
        }

        public void F(string keyColumn, BmU<string> columns, Nmy<string, Nmy<string, string>> values)
        {
            this.keyColumnName = keyColumn;
            // -1 makes yj look up the key column by name.
            this.A(-1, columns, values);
        }

        public void A(int keyColumnIndex, BmU<string> subList, Nmy<string, Nmy<string, string>> values)
        {
            this.keyIndex = keyColumnIndex;
            this.PrepareMutation(subList, QKy.fI.U, true);
            this.x.SetAttr("HDR", "FALSE");
            this.replacements = values;
            this.ProcessInput();
        }

        public void H(string keyColumn, BmU<string> subList)
        {
            this.keyColumnName = keyColumn;
            this.Q(-1, subList);
        }

        public void Q(int keyColumnIndex, BmU<string> subList)
        {
            this.keyIndex = keyColumnIndex;
            // Like update, but with no replacements, so targeted rows are dropped.
            this.PrepareMutation(subList, QKy.fI.D, true);
            this.x.SetAttr("HDR", "FALSE");
            this.replacements = null;
            this.ProcessInput();
        }

        private void PrepareMutation(BmU<string> colInfo, QKy.fI t, bool sendInput)
        {
            // The output stream must exist before the encoder is built on it.
            this.CheckStreams();
            this.SetColumns(colInfo);
            // The encoder is built only once, so the first mutation fixes the output format and
            // the attributes it reads.
            this.EnsureEncoder();
            this.mutationType = t;
            // Updates and deletes rewrite the input, so they need one.
            bool flag = sendInput && this.dxd == null;
            if (flag)
            {
                throw new RSBException("300", "InputStream required for updates and deletes");
            }
        }

        private void EnsureEncoder()
        {
            bool flag = this.encoder == null;
            if (flag)
            {
                bool flag2 = this.fixedLength;
                if (flag2)
                {
                    // widths must have been passed through S(int[]) before this point.
                    this.encoder = new dwo230R.QKK(this.B, this.x, this.widths);
                }
                else
                {
                    this.encoder = new dwo230R.QKT(this.B, this.x);
                }
            }
        }

        private void ProcessInput()
        {
            byte[] array = new byte[1024];
            int num = 0;
            // Reads 1024-byte chunks until sq returns 0 or less; each chunk is decoded on its own
            // before it reaches the parser.
            while ((num = this.dxd.sq(array)) > 0)
            {
                try
                {
                    this.reader.yl(this.decoder.p(array, 0, num));
                }
                catch (Exception ee)
                {
                    // Parser errors stop processing at once, unlike encoder errors inside the
                    // callbacks.
                    throw new RSBException("300", KK.BG(ee));
                }
            }
            try
            {
                // Errors while finishing the reader are thrown. An encoder error saved in E
                // during the callbacks is thrown below.
                this.reader.je();
            }
            catch (Exception ee)
            {
                throw new RSBException("300", KK.BG(ee));
            }
            bool flag = this.E != null;
            if (flag)
            {
                throw this.E;
            }
        }

        protected internal virtual void o(string inputStreamURI, string outputStreamURI)
        {
            // The output URI is required; the input is opened only when one is given.
            bool flag = KK.aG(outputStreamURI);
            if (flag)
            {
                throw new RSBException("300", "Invalid output URI, null or empty.");
            }
            try
            {
                flag = !KK.aG(inputStreamURI);
                if (flag)
                {
                    this.dxd = jOc.S(inputStreamURI, false);
                }
                this.B = jOc.S(outputStreamURI, true);
            }
            catch (Exception ee)
            {
                throw new RSBException("300", KK.BG(ee));
            }
        }

        /// <summary>
        /// Closes the streams. For updates and deletes with no recorded error it then deletes the
        /// input file, moves the output into its place, and deletes the output if it still exists.
        /// </summary>
        public virtual void U()
        {
            this.S();
            bool flag = this.mutationType != QKy.fI.I;
            if (flag)
            {
                // Thrown before any file is touched, so a failed update or delete leaves the input
                // file as it was.
                if (this.E != null)
                {
                    throw this.E;
                }
                KK.Rs(this.x.GetAttr("InputStreamURI"));
                KK.v(this.x.GetAttr("OutputStreamURI"), this.x.GetAttr("InputStreamURI"));
                flag = KK.Ra(this.x.GetAttr("OutputStreamURI"));
                if (flag)
                {
                    KK.Rs(this.x.GetAttr("OutputStreamURI"));
                }
            }
        }

        private byte ReadLastByte(string path)
        {
            jjj file = null;
            byte[] array = new byte[1];
            try
            {
                file = new jjj(path, "r");
                // Seeks to length minus one and reads the single last byte.
                file.A(file.R() - 1L);
                file.T(array);
            }
            catch (Exception)
            {
                // Any exception yields 0, which D treats like a trailing line break.
                return 0;
            }
            finally
            {
                bool flag = file != null;
                if (flag)
                {
                    try
                    {
                        file.F();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return array[0];
        }

        private void SetColumns(BmU<string> colNames)
        {
            bool flag = colNames == null;
            if (flag)
            {
                // An empty list instead of null gives yj a key collection it can always enumerate.
                colNames = new BmU<string>();
            }
            this.columnNames = colNames;
        }

        private void CheckStreams()
        {
            bool flag = this.B == null;
            if (flag)
            {
                throw new RSBException("300", "You need to call initializeStreams first.");
            }
        }

        /// <summary>
        /// Flushes the encoder first and then closes the streams. Errors are not thrown so that
        /// the output is always closed; the first flush or close error is kept in E.
        /// </summary>
        public void S()
        {
            try
            {
                bool flag = this.encoder != null;
                if (flag)
                {
                    this.encoder.fj();
                }
                flag = (this.dxd != null);
                if (flag)
                {
                    this.dxd.rx();
                }
            }
            catch (Exception ee)
            {
                this.E = new RSBException("300", KK.BG(ee));
            }
            // A separate try so the output is closed even when flushing failed.
            try
            {
                bool flag = this.B != null;
                if (flag)
                {
                    this.B.rx();
                }
            }
            catch (Exception ee)
            {
                // Only the first error is kept.
                if (this.E == null)
                {
                    this.E = new RSBException("300", KK.BG(ee));
                }
            }
        }

        ///<summary>Collects a parsed field: as a header name while the header is read, else as a value
        ///of the current row.</summary>
        public void yZ(string cName)
        {
            BmU<string> target = this.hasHeader ? this.headerNames : this.rowValues;
            bool flag = this.generateKey && this.newRow;
            if (flag)
            {
                // The header gets a RowNumber column and data rows their row number as text:
                // header id,name becomes RowNumber,id,name and the first data row 1,7,Bob.
                target.Add(this.hasHeader ? "RowNumber" : "" + this.rowNumber);
                this.newRow = false;
            }
            target.Add(cName);
        }

        ///<summary>Handles the end of a parsed row: the header is written first, every later row is
        ///passed on as a mutation.</summary>
        public void yj()
        {
            this.newRow = true;
            bool flag = this.firstRow && !this.hasHeader;
            if (flag)
            {
                // Without a header, names Col0, Col1 and so on are made from the first row's field
                // count, generated key included. Because firstRow is then false, that row is also
                // handled as data.
                for (int i = 0; i < this.rowValues.hK(); i++)
                {
                    this.headerNames.Add("Col" + i);
                }
                this.firstRow = false;
            }
            flag = !this.firstRow;
            if (!flag)
            {
                // With a header, the first row only produces the header null row.
                this.WriteHeader();
            }
            else
            {
                // QKT skips this many leading values, which keeps the generated key out of
                // delimited output.
                int k = this.generateKey ? 1 : 0;
                this.rowNumber++;
                flag = (this.keyIndex == -1);
                if (flag)
                {
                    for (int j = 0; j < this.headerNames.hK(); j++)
                    {
                        flag = KK.Rd(this.headerNames.iu(j), this.keyColumnName);
                        if (flag)
                        {
                            this.keyIndex = j;
                            break;
                        }
                    }
                    // Resolved once; later rows reuse the index.
                    this.keyIndex = ((this.keyIndex == -1) ? 0 : this.keyIndex);
                }
                // rowValues become the original values, and columnNames become the target keys
                // that g() compares with the value at keyIndex.
                QKy.fn builder = QKy.fn.C().b(this.mutationType).o(k).F(this.keyIndex).g(this.rowValues).Q(this.columnNames);
                flag = (this.replacements != null);
                if (flag)
                {
                    for (int l = 0; l < this.headerNames.hK(); l++)
                    {
                        string text = this.headerNames.iu(l);
                        bool flag2 = false;
                        // Replacements are found by lowercased key value and then lowercased
                        // column name. Example: header id,name, row 7,Bob and replacements {"7":
                        // {"name": "Ann"}} give new values 7,Ann.
                        string text2 = this.rowValues.iu(this.keyIndex).ToLower();
                        flag = this.replacements.ContainsKey(text2);
                        if (flag)
                        {
                            Nmy<string, string> dictionary = this.replacements.b(text2);
                            flag = dictionary.ContainsKey(text.ToLower());
                            if (flag)
                            {
                                builder.Q(text, dictionary.b(text.ToLower()));
                                flag2 = true;
                            }
                        }
                        // Columns without a replacement keep their original value, so the new row
                        // stays complete.
                        flag = !flag2;
                        if (flag)
                        {
                            builder.Q(text, this.rowValues.iu(l));
                        }
                    }
                }
                this.rowValues.Clear();
                try
                {
                    this.encoder.cy(builder.X());
                }
                catch (RSBException ee)
                {
                    // Saved instead of thrown so parsing can go on; a later error replaces it, and
                    // ProcessInput throws it at the end.
                    this.E = ee;
                }
            }
        }

        private void WriteHeader()
        {
            // Further fields now go to rowValues.
            this.hasHeader = false;
            this.firstRow = false;
            try
            {
                // One null per header name gives the null row a value list of matching length,
                // since the builder keeps only non-empty value lists.
                for (int i = 0; i < this.headerNames.hK(); i++)
                {
                    this.rowValues.Add(null);
                }
                // Sent as an insert null row with the header names as columns, which QKT writes as
                // the header line.
                this.WriteRow(this.headerNames, this.rowValues, true, this.generateKey ? 1 : 0);
                this.rowValues.Clear();
            }
            catch (RSBException ex)
            {
                this.E = ex;
            }
        }

        public void S(int[] widths)
        {
            // Widths for QKK, used when the encoder is created.
            this.widths = widths;
        }

        public void g(RSBContext context)
        {
            this.dxj = context;
        }
    }
}
