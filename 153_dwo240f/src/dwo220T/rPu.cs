using System;
using System.IO;

using MelmeTro;

namespace dwo220T
{
    /// <summary>
    /// Perform a set of passive mutations found on a stream
    /// </summary>
    /// <id>91F8C935-370A-449C-AA70-DB6F28D17576</id>
    /// <type>PASSIVE</type>
    /// <description>Perform a set of passive mutations found on a stream</description>
    /// <version>dev</version>
    internal class rPu : Wz
    {
        /// <summary>
        /// Input Stream used for reading the input data
        /// </summary>
        protected internal Qbt F;

        /// <summary>
        /// Output Stream used for writing the output data
        /// </summary>
        protected internal Qbt r;

        /// <summary>
        /// All of the attributes from the RSBItem Config
        /// </summary>
        protected internal MelmeTro.RSBItem d;

        /// <summary>
        /// Handler that writes the mutations to the output stream
        /// </summary>
        private rPE handler;

        /// <summary>
        /// The mutation the user would like to perform
        /// </summary>
        private rPk.ve mutationType;

        /// <summary>
        /// The set of key values to be used for performing the mutation
        /// </summary>
        private gCx<string> keys;

        /// <summary>
        /// Column/Value pairs used for specifying new or updates to values for the current row
        /// </summary>
        private PoP<string, PoP<string, string>> updateValues;

        /// <summary>
        /// Reader used to pipe in data from the InputStreamURI stream
        /// </summary>
        private aP reader;

        /// <summary>
        /// Character Encoding to use while reading the InputStreamURI file
        /// </summary>
        private Sj encoding;

        /// <summary>
        /// The name of the column to use as key to determine which row to modify when updating/deleting
        /// </summary>
        private string keyColumn;

        /// <summary>
        /// The widths of the columns in a FixedLength file (if FixedLength file type, otherwise null).
        /// </summary>
        private int[] fieldWidths;

        /// <summary>
        /// The error that occurred while performing the current mutation, if any
        /// </summary>
        protected internal MelmeTro.RSBException dyt;

        /// <summary>
        /// The context object of the current actions execution
        /// </summary>
        protected internal MelmeTro.RSBContext dyu;

        /// <summary>
        /// True while the values read belong to the header row
        /// </summary>
        private bool hasHeader = false;

        /// <summary>
        /// True until the first row has been processed
        /// </summary>
        private bool firstRow = true;

        /// <summary>
        /// The column names of the input data
        /// </summary>
        private gCx<string> columnNames = new gCx<string>();

        /// <summary>
        /// The values of the current row
        /// </summary>
        private gCx<string> rowValues = new gCx<string>();

        /// <summary>
        /// The index of the key column (-1 while it still has to be looked up by name)
        /// </summary>
        private int keyColumnIndex = -1;

        /// <summary>
        /// True if a row number column is generated
        /// </summary>
        private bool generateKey = false;

        /// <summary>
        /// True until the first value of the current row has been added
        /// </summary>
        private bool firstValue = true;

        /// <summary>
        /// The number of the current row
        /// </summary>
        private int rowNumber = 1;

        /// <summary>
        /// True if the file is a FixedLength file
        /// </summary>
        private bool fixedLength = false;

        /// <summary>
        /// Initialize the input and output streams specified by the user along with the input and output data handlers
        /// </summary>
        /// <param name="attributes">The set of attributes used for defining the current mutation</param>
        /// <exception cref="MelmeTro.RSBException"/>
        public void oi(MelmeTro.RSBItem attributes)
        {
            // A fresh item receives a copy of the caller's attributes, so later changes such as
            // forcing HDR to False or adding StartWithNewLine never touch the caller's item.
            this.d = gol.Pf();
            Wv.OA(attributes, this.d, false);

            // With no delimiter attribute the input is read as comma separated.
            string delimiter = Wv.wf((String)attributes.GetAttr("delimiter"), ",");
            // The FixedLength check needs the full delimiter string, so it runs before only the
            // first character is taken for the reader.
            if (Wv.wq(delimiter, "FixedLength")) fixedLength = true;

            // The reader is given only the first character, so a delimiter such as "FixedLength"
            // reaches it as 'F' and a multi-character delimiter is cut to one character.
            reader   = new aP((Wz)this, delimiter[0]);
            encoding = new Sj(Wv.wf((String)attributes.GetAttr("encoding"), "UTF-8"));

            // Input handlers
            hasHeader   = Wv.wv((String)attributes.GetAttr("HDR"), true);
            // When GenerateKey is set, every row gets a leading RowNumber column, and inserts and
            // the header start writing at column offset 1.
            generateKey = Wv.wv((String)attributes.GetAttr("GenerateKey"), false);

            // Set the input and output streams
            string inputURI  = (String)attributes.GetAttr("InputStreamURI");
            // Only the input URI may be missing. Inserts can run without it, while updates and
            // deletes later require it.
            string outputURI = (String)attributes.GetAttr("OutputStreamURI");

            // Determine whether the output file ends with a new line, and otherwise needs to write a \r\n before inserting a new record
            byte lastByte = GetLastByte(outputURI);

            // A last byte of 13 or 10 means the file already ends a line, and 0 means the file is
            // empty, missing or unreadable. Any other byte means the last row is unterminated, so
            // the handler must begin a new line before appending.
            if (lastByte != 13 && lastByte != 10 && lastByte != 0x00)
            {
                // The flag is set on the copied item before C opens the output, so the handler
                // built later reads it from there.
                this.d.SetAttr("StartWithNewLine", "True");
            }

            // GetLastByte has to run before this, because the output is opened here and could no
            // longer be inspected as it was.
            C(inputURI, outputURI);

            // If the output file already holds data, don't write the header again,
            // unless in destination mode with an insert mode other than FilePerBatch
            bool destinationMode = Wv.wv((string) attributes.GetAttr("DestinationMode"), false);
            try
            {
                // A non-empty output suppresses the header. The only exception is destination mode
                // with an InsertMode other than FilePerBatch, where the header is kept.
                if (Wv.aW(outputURI) > 0 && !(destinationMode && !Wv.wq(Wv.wf((string)attributes.GetAttr("InsertMode"), "FilePerBatch"), "FilePerBatch")))
                {
                    // If the output is missing or its size can't be read, the exception is
                    // swallowed and HDR keeps the caller's value.
                    this.d.SetAttr("HDR", "False");
                }
            }
            catch (Exception)
            {
                // Not an issue, the output file may not exist yet
            }
        }

        /// <summary>
        /// Insert a row built from the provided columns and values
        /// </summary>
        /// <param name="columns">The columns of the row</param>
        /// <param name="values">The values of the row</param>
        /// <exception cref="MelmeTro.RSBException"/>
        public void H(gCx<string> columns, gCx<string> values)
        {
            // A null values list turns the key lookup off, so the builder skips its check that
            // insert values are present.
            InsertValues(columns, values, values == null);
        }

        /// <summary>
        /// Insert a row built from the provided columns and values
        /// </summary>
        /// <param name="columns">The columns of the row</param>
        /// <param name="values">The values of the row</param>
        /// <param name="noKeyLookup">True if the key column should not be looked up</param>
        /// <exception cref="MelmeTro.RSBException"/>
        private void InsertValues(gCx<string> columns, gCx<string> values, bool noKeyLookup)
        {
            // Reset variables used for performing a mutation
            PrepareMutation((gCx<string>)null, rPk.ve.INSERT, false);

            // Add the values to a Mutation object
            WriteValues(columns, values, noKeyLookup, 0);
        }

        /// <summary>
        /// Build an insert Mutation object and pass it to the handler
        /// </summary>
        /// <param name="columns">The columns of the row</param>
        /// <param name="values">The values of the row</param>
        /// <param name="noKeyLookup">True if the key column should not be looked up</param>
        /// <param name="startColumn">The starting column offset of the mutation</param>
        /// <exception cref="MelmeTro.RSBException"/>
        private void WriteValues(gCx<string> columns, gCx<string> values, bool noKeyLookup, int startColumn)
        {
            // This is the insert path. Columns and values are set directly and no row values or
            // keys are given, so F() is always true for it.
            rPk.vl builder = rPk.vl.U();
            builder.k(noKeyLookup);
            builder.s(columns);
            builder.t(values);
            builder.F(rPk.ve.INSERT);
            builder.e(startColumn);

            handler.om(builder.D());
        }

        /// <summary>
        /// Perform an update mutation on the rows of the input stream
        /// </summary>
        /// <param name="keyColumnName">The name of the column to use as key when modifying rows</param>
        /// <param name="keyValues">The key values of the rows to update</param>
        /// <param name="newValues">Column/Value pairs specifying the columns to modify and their new values, per key value</param>
        /// <exception cref="MelmeTro.RSBException"/>
        public void Q(string keyColumnName, gCx<string> keyValues, PoP<string, PoP<string, string>> newValues)
        {
            // The name is only used by lm when the index is -1, and an unmatched name falls back
            // to column 0.
            keyColumn = keyColumnName;
            W(-1, keyValues, newValues);
        }

        /// <summary>
        /// Perform an update mutation on the rows of the input stream
        /// </summary>
        /// <param name="keyIndex">The index of the key column (-1 to look it up by name)</param>
        /// <param name="keyValues">The key values of the rows to update</param>
        /// <param name="newValues">Column/Value pairs specifying the columns to modify and their new values, per key value</param>
        /// <exception cref="MelmeTro.RSBException"/>
        public void W(int keyIndex, gCx<string> keyValues, PoP<string, PoP<string, string>> newValues)
        {
            // An index other than -1 skips the lookup by name in lm.
            this.keyColumnIndex = keyIndex;
            PrepareMutation(keyValues, rPk.ve.UPDATE, true);

            // The file is read from the input, and its header row is passed through by lm, so the
            // handler must not write one of its own.
            d.SetAttr("HDR", "FALSE");
            updateValues = newValues;
            // Rows are mutated while being parsed through the dR and lm callbacks. A handler error
            // stored in dyt is thrown only after all the input has been read.
            ProcessInput();
        }

        /// <summary>
        /// Perform a delete mutation on the rows of the input stream
        /// </summary>
        /// <param name="keyColumnName">The name of the column to use as key when modifying rows</param>
        /// <param name="keyValues">The key values of the rows to delete</param>
        /// <exception cref="MelmeTro.RSBException"/>
        public void Q(string keyColumnName, gCx<string> keyValues)
        {
            // Same key resolution as the update overload: lookup by name, with a fallback to
            // column 0.
            keyColumn = keyColumnName;
            W(-1, keyValues);
        }

        /// <summary>
        /// Perform a delete mutation on the rows of the input stream
        /// </summary>
        /// <param name="keyIndex">The index of the key column (-1 to look it up by name)</param>
        /// <param name="keyValues">The key values of the rows to delete</param>
        /// <exception cref="MelmeTro.RSBException"/>
        public void W(int keyIndex, gCx<string> keyValues)
        {
            this.keyColumnIndex = keyIndex;
            PrepareMutation(keyValues, rPk.ve.DELETE, true);

            d.SetAttr("HDR", "FALSE");
            // A null map tells lm to give the builder no column/value pairs for a delete.
            updateValues = null;
            ProcessInput();
        }

        /// <summary>
        /// Prepare the keys, the handler and the type of the current mutation
        /// </summary>
        /// <param name="keyValues">The key values for the mutation</param>
        /// <param name="type">The type of mutation to perform</param>
        /// <param name="needsInput">True if the mutation requires an input stream</param>
        /// <exception cref="MelmeTro.RSBException"/>
        private void PrepareMutation(gCx<string> keyValues, rPk.ve type, bool needsInput)
        {
            // C must have run first. Without an output stream there is nothing to write to.
            CheckStreams();

            this.SetKeys(keyValues);

            // The handler is created once and reused across mutations on this instance. The
            // FixedLength choice and field widths are fixed at the first call, so oK must be
            // called before then.
            CreateHandler();

            mutationType = type;

            // Inserts may run with no input stream, but updates and deletes need one to read rows
            // from.
            if (!needsInput || F != null)
            {
                return;
            }

            throw new MelmeTro.RSBException("300", "InputStream required for updates and deletes");
        }

        private void CreateHandler()
        {
            if (handler == null)
            {
                if (fixedLength)
                {
                    // Handle FixedLength file operations
                    handler = new rPy(r, d, fieldWidths);
                }
                else
                {
                    handler = new rPn(r, d);
                }
            }
        }

        /// <summary>
        ///  Reads the input stream and performs the current mutation (i.e. update or delete) for each row
        /// </summary>
        /// <exception cref="MelmeTro.RSBException"/>
        private void ProcessInput()
        {
            // The input is read in 1024-byte chunks. A chunk may end in the middle of a row, so
            // the reader has to buffer partial rows.
            byte[] array = new byte[1024];
            int count = 0;

            // Each chunk is decoded on its own, so a multi-byte character split across two chunks
            // depends on how Sj handles a partial sequence.
            while (((count = F.iX(array)) > 0))
            {
                try
                {
                    reader.lX(encoding.U(array, 0, count));
                }
                catch (Exception ex)
                {
                    throw new MelmeTro.RSBException("300", Wv.Tu(ex));
                }
            }

            try
            {
                // This flushes the last row if the input doesn't end with a newline. Its errors
                // are thrown; a handler error stored in dyt is thrown below.
                reader.j();
            }
            catch (Exception ex)
            {
                throw new MelmeTro.RSBException("300", Wv.Tu(ex));
            }

            // Only the last stored handler error is thrown, because later rows overwrite dyt.
            if (dyt != null)
            {
                throw dyt;
            }
        }

        /// <summary>
        /// Generate the input and output streams from the URIs specified by the user
        /// </summary>
        /// <param name="inputURI">The INPUTSTREAM of file we want to read</param>
        /// <param name="outputURI">The OUTPUTSTREAM of where we want to write the file</param>
        /// <exception cref="MelmeTro.RSBException"/> 
        protected internal virtual void C(string inputURI, string outputURI)
        {
            if (Wv.gm(outputURI))
            {
                throw new MelmeTro.RSBException("300", "Invalid output URI, null or empty.");
            }

            try
            {
                if (!Wv.gm(inputURI))
                {
                    F = Qbu.k(inputURI, false);
                }

                // The second argument differs from the input's, so the output is opened for
                // writing.
                r = Qbu.k(outputURI, true);
            }
            catch (Exception ex)
            {
                throw new MelmeTro.RSBException("300", Wv.Tu(ex));
            }
        }

        /// <summary>
        /// Clean up the input and output streams after performing a mutation
        /// </summary>
        /// <exception cref="MelmeTro.RSBException"/>
        public virtual void t()
        {
            // Streams must be closed before the files are moved below, or the move may fail on
            // locked files.
            e();

            // After an update or delete the output holds the whole rewritten file, so it replaces
            // the input. The next mutation then reads the changed data.
            if (mutationType != rPk.ve.INSERT)
            {
                if (dyt != null)
                {
                    throw dyt;
                }
                // Move the output file to the input so subsequent update and delete operations will continue to work
                Wv.aK(d.GetAttr("InputStreamURI"));
                Wv.U(d.GetAttr("OutputStreamURI"), d.GetAttr("InputStreamURI"));
                // The output is deleted only if it still exists after the move.
                if (Wv.au(d.GetAttr("OutputStreamURI")))
                {
                    Wv.aK(d.GetAttr("OutputStreamURI"));
                }
            }
        }

        /// <summary>
        /// Retrieve the last byte of the specified file
        /// </summary>
        /// <param name="filePath">The path of the file we want to read</param>
        /// <returns>The last byte of the file, or 0 if it can't be read</returns>
        private byte GetLastByte(string filePath)
        {
            Pky file = null;
            byte[] array = new byte[1];
            try
            {
                file = new Pky(filePath, "r");

                // Seeking to length minus 1 on an empty file gives -1, which lands in the catch
                // and returns 0. It is then treated like a file that ends a line.
                file.mu(file.fd() - 1L);
                file.hZ(array);
            }
            catch (Exception)
            {
                return 0x00;
            }
            finally
            {
                if (file != null)
                {
                    try
                    {
                        file.fl();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return array[0];
        }

        /// <summary>
        /// Predetermine the set of key values to use for the current mutation
        /// </summary>
        /// <param name="keyValues">The set of key values</param>
        private void SetKeys(gCx<string> keyValues)
        {
            if (keyValues == null)
            {
                // A null key set becomes empty, so rPk.vl.D can enumerate it without a null check.
                // With no keys, no row matches an update or delete.
                keyValues = new gCx<string>();
            }

            this.keys = keyValues;
        }

        /// <summary>
        /// Check to see if we have a set of streams to use for the current mutation
        /// </summary>
        /// <exception cref="MelmeTro.RSBException"/>
        private void CheckStreams()
        {
            if (r == null)
            {
                throw new MelmeTro.RSBException("300", "You need to call initializeStreams first.");
            }
        }

        /// <summary>
        /// Close the input and output streams that were used for the current mutation
        /// </summary>
        public void e()
        {
            try
            {
                if (handler != null)
                {
                    // The handler is closed before the input so it can flush its writes first. An
                    // error here skips closing the input, but the output is still closed below.
                    handler.KE();
                }

                if (F != null)
                {
                    F.vX();
                }
            }
            catch (Exception ex)
            {
                // A flush or input close error is kept in dyt; the output is still closed below.
                dyt = new MelmeTro.RSBException("300", Wv.Tu(ex));
            }

            try
            {
                if (r != null)
                {
                    r.vX();
                }
            }
            catch (Exception ex)
            {
                // An output close error is kept in dyt too, unless an earlier error is already
                // there.
                if (dyt == null)
                {
                    dyt = new MelmeTro.RSBException("300", Wv.Tu(ex));
                }
            }
        }

        /// <summary>
        /// Add a parsed value to the current row (or to the column names while reading the header)
        /// </summary>
        /// <param name="value">The parsed value</param>
        public void dR(string value)
        {
            // While hasHeader is true, values go to the column names. WriteHeader clears the flag
            // after the first row.
            gCx<string> list = this.hasHeader ? columnNames : rowValues;

            // generate a "rownumber" column
            if (generateKey && firstValue)
            {
                // The generated value is the current row number. Row numbers start at 1 and
                // rowNumber is increased after each data row, so the first data row is 1, the next
                // 2, and so on.
                list.Add(this.hasHeader ? "RowNumber" : string.Concat((object)this.rowNumber));
                this.firstValue = false;
            }

            list.Add(value);
        }

        /// <summary>
        /// Process a completely parsed row
        /// </summary>
        public void lm()
        {
            // The next value starts a new row
            this.firstValue = true;

            // Without a header, name the columns after the position of the values in the first row
            if (this.firstRow && !this.hasHeader)
            {
                // Without a header the names are Col0, Col1 and so on, built from the first row.
                // With GenerateKey that row already holds the row number, so Col0 names that
                // column.
                int num = 0;
                while (num < this.rowValues.Pj())
                {
                    this.columnNames.Add(string.Concat((object) "Col", (object) num));
                    num++;
                }
                // Clearing firstRow here makes the first row be treated as data, not written as a
                // header.
                this.firstRow = false;
            }

            if (this.firstRow)
            {
                WriteHeader();
            }
            else
            {
                // The mutation starts at column 1 when a generated RowNumber column takes column
                // 0.
                int num = generateKey ? 1 : 0;
                rowNumber++;

                // If we still need to locate the column the user specified as the column key, then find the column that matches the name specified
                if (keyColumnIndex == -1)
                {
                    int i = 0;
                    while (i < columnNames.Pj())
                    {
                        if (Wv.wq(columnNames.wj(i), keyColumn))
                        {
                            keyColumnIndex = i;
                            break;
                        }
                        i++;
                    }

                    // If the name matches no column, column 0 is used as the key. The index found
                    // is cached for every later row.
                    keyColumnIndex = (keyColumnIndex == -1) ? 0 : keyColumnIndex;
                }

                // keys is the full key set, rebuilt into a map for every row.
                rPk.vl builder = rPk.vl.U()
                                .F(mutationType)
                                .e(num)
                                .L(keyColumnIndex)
                                .Q(rowValues)
                                .D(keys);

                if (updateValues != null)
                {
                    for (int i = 0; i < columnNames.Pj(); i++)
                    {
                        string column = columnNames.wj(i);

                        bool gotValue = false;
                        // The key value is lowercased before lookup, so updateValues must use
                        // lowercase keys and lowercase column names to match.
                        string keyValue = rowValues.wj(keyColumnIndex).ToLower();

                        // check if column-set present
                        if (updateValues.ContainsKey(keyValue))
                        {
                            // check if any key-value pairs mention the current column
                            PoP<string, string> newValues = updateValues.H(keyValue);
                            if (newValues.ContainsKey(column.ToLower()))
                            {
                                builder.s(column, newValues.H(column.ToLower()));
                                gotValue = true;
                            }
                        }

                        // Columns with no new value keep the row's current value, so the update
                        // always carries every column.
                        if (!gotValue)
                        {
                            builder.s(column, rowValues.wj(i));
                        }
                    }
                }

                // Reset the list of values for the current row
                rowValues.Clear();

                try
                {
                    // Pass the mutation to the handler
                    handler.om(builder.D());
                }
                catch (MelmeTro.RSBException e)
                {
                    // If an exception occurs while performing the mutation, save it off so we can throw it when we are complete
                    dyt = e;
                }
            }
        }

        /// <summary>
        /// Pass the header row on to the handler
        /// </summary>
        private void WriteHeader()
        {
            // Cleared first, so the next values parsed go to rowValues and not to the column
            // names.
            this.hasHeader = false;
            this.firstRow = false;

            try
            {
                Pkx<string> enumerator = columnNames.Q();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        // One null per column makes a header mutation whose values match the
                        // column count.
                        rowValues.Add(null);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                // The header is written through the insert path with no key lookup, so empty
                // values don't trigger the check for missing values.
                WriteValues(columnNames, rowValues, true, generateKey ? 1 : 0);

                // Reset the list of values for the next set
                rowValues.Clear();
            }
            catch (MelmeTro.RSBException e)
            {
                // If an exception occurs while performing the mutation, save it off so we can throw it when we are complete
                dyt = e;
            }
        }

        /// <summary>
        /// Set the widths of the field lengths for a FixedLength file (null otherwise)
        /// </summary>
        /// <param name="widths">The widths of the columns</param>
        public void oK(int[] widths)
        {
            fieldWidths = widths;
        }

        /// <summary>
        /// Setting Melmetro context
        /// </summary>
        /// <param name="context">The context of the current action</param>
        public void oj(MelmeTro.RSBContext context)
        {
            this.dyu = context;
        }
    }
}
