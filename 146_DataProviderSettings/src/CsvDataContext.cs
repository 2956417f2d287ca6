/*
 * Serves one CSV file as a table and passes transaction calls and most metadata calls to an
 * optional wrapped ProviderContext. ExecuteStatement chooses by statement kind: CreateTableFile
 * may write a header row, a prepared query-statement command appends one row of parameter values,
 * a SELECT reads the whole file back, and a merge-action kind deletes the file. Writes go through
 * a lazily opened, lock-guarded StreamWriter in append mode, and reading or removing the file
 * closes it first. LoadOptions must run before executing because it sets the file name and
 * delimiter.
 */
using System.IO;
using System.Text;

namespace DataProviderSettings
{
    class CsvDataContext : ProviderContext
    {
        private ISession mContext;
        /// <summary>
        /// Optional; when it is null, transaction calls do nothing and metadata calls return empty
        /// arrays.
        /// </summary>
        private ProviderContext mDatabase;
        /// <summary>
        /// Command kept by PrepareCursor when there is no wrapped context; it decides whether an
        /// insert writes a row.
        /// </summary>
        private IDocumentContext mNextCommand;
        /// <summary>
        /// Used both to write rows and to split the file on read.
        /// </summary>
        private string mDelimiter;
        private string mFileName;
        /// <summary>
        /// Whether a new file starts with a UTF-8 byte order mark; LoadOptions defaults it to true.
        /// </summary>
        private bool mOutputBom;

        public CsvDataContext(ISession context, ProviderContext database)
        {
            mContext = context;
            mDatabase = database;
        }

        /// <summary>
        /// Reports complete when there is no wrapped context.
        /// </summary>
        public bool IsComplete()
        {
            bool autocommit = mDatabase == null || mDatabase.IsComplete();
            return autocommit;
        }

        public void SetEnabled(bool autocommit)
        {
            if (mDatabase != null)
            {
                mDatabase.SetEnabled(autocommit);
            }
        }

        public void Begin()
        {
            if (mDatabase != null)
            {
                mDatabase.Begin();
            }
        }

        public void Commit()
        {
            if (mDatabase != null)
            {
                mDatabase.Commit();
            }
        }

        public void Rollback()
        {
            if (mDatabase != null)
            {
                mDatabase.Rollback();
            }
        }

        /// <summary>
        /// 0 when there is no wrapped context.
        /// </summary>
        public int GetPosition()
        {
            int isolation = mDatabase == null ? 0 : mDatabase.GetPosition();
            return isolation;
        }

        public void SetPosition(int isolationLevel)
        {
            if (mDatabase != null)
            {
                mDatabase.SetPosition(isolationLevel);
            }
        }

        public void Release()
        {
        }

        public CatalogInfo[] GetTables()
        {
            CatalogInfo[] catalogs = mDatabase != null ? mDatabase.GetTables() : new CatalogInfo[0];
            return catalogs;
        }

        public SchemaInfo2[] GetColumns(string catalog)
        {
            SchemaInfo2[] schemas = mDatabase != null ? mDatabase.GetColumns(catalog) : new SchemaInfo2[0];
            return schemas;
        }

        public TableInfo[] GetTableList(string catalog, string schemaPattern, string tableNamePattern, string[] types)
        {
            TableInfo[] tables = mDatabase != null ? mDatabase.GetTableList(catalog, schemaPattern, tableNamePattern, types) : new TableInfo[0];
            return tables;
        }

        /// <summary>
        /// This method and the next two return empty arrays and never consult the wrapped context.
        /// </summary>
        public ColumnInfo[] GetProcedures(string catalog, string schema, string table)
        {
            ColumnInfo[] primaryKeys = new ColumnInfo[0];
            return primaryKeys;
        }

        public ForeignKeyInfo[] GetProcedureColumns(string catalog, string schema, string table, int exportedKeyAction)
        {
            ForeignKeyInfo[] importedKeys = new ForeignKeyInfo[0];
            return importedKeys;
        }

        public IndexInfo[] GetForeignKeys(string catalog, string schema, string table)
        {
            IndexInfo[] exportedKeys = new IndexInfo[0];
            return exportedKeys;
        }

        public ProcedureInfo[] GetIndexes(string catalog, string schemaPattern, string table)
        {
            ProcedureInfo[] columns = mDatabase != null ? mDatabase.GetIndexes(catalog, schemaPattern, table) : new ProcedureInfo[0];
            return columns;
        }

        public ProcedureParameterInfo[] GetConstraints(string catalog, string schema, string table)
        {
            ProcedureParameterInfo[] privileges = mDatabase != null ? mDatabase.GetConstraints(catalog, schema, table) : new ProcedureParameterInfo[0];
            return privileges;
        }

        /// <summary>
        /// Prefers the wrapped context's cursor and falls back to a DefaultCursor when there is no
        /// wrapped context or it returns null.
        /// </summary>
        public IDocumentContext CreateCursor(CommandRequest parsed)
        {
            IDocumentContext command = null;
            if (mDatabase != null)
            {
                command = mDatabase.CreateCursor(parsed);
            }

            if (command == null)
            {
                command = new DefaultCursor(mContext, parsed);
            }

            return command;
        }

        /// <summary>
        /// Without a wrapped context the command is remembered for ExecuteStatement and null is
        /// returned.
        /// </summary>
        public PreparedStatement PrepareCursor(IDocumentContext command)
        {
            PreparedStatement description = null;
            if (mDatabase != null)
            {
                description = mDatabase.PrepareCursor(command);
            }
            else
            {
                mNextCommand = command;
            }

            return description;
        }

        public IRowSet ExecuteStatement(IDocumentContext command, ColumnBinder parameters, int maxRows)
        {
            CommandRequest cdEntity = command.GetQuery();
            // The kept command is dropped when another command is executed, so each call
            // executes its own statement.
            if (mNextCommand != command)
            {
                mNextCommand = null;
            }
            ParsedStatement query = mNextCommand == null ? cdEntity.L() : mNextCommand.GetQuery().L();

            IRowSet readerResult;
            if (query.AsUpdateModel() != null)
            {
                CreateTableFile(query.AsUpdateModel());
            }
            else if (query.AsQueryStatement() != null)
            {
                // Rows are appended only for a command kept by PrepareCursor; an unprepared one
                // writes nothing but still gets the J(1) result.
                if (mNextCommand != null)
                {
                    InsertIntoFile(parameters);
                }
            }
            else if (query.AsSelectModel() != null)
            {
                // A SELECT returns the file contents and skips the J(1) result below.
                readerResult = ReadFile();
                return readerResult;
            }
            else if (query.AsMergeAction() != null)
            {
                // Removes the file named by mFileName.
                RemoveFile(mFileName);
            }

            // Every path except SELECT, including unhandled kinds, ends with a result built with
            // J(1).
            readerResult = new ResultBuilder(mContext, null).J(1).O();
            return readerResult;
        }

        public void Shutdown()
        {
            // Nothing to do
        }

        /// <summary>
        /// The file name comes from "filename", else from "_connection", and only while it is still
        /// unset, so a second call keeps the first name. Delimiter words tab, semicolon and comma,
        /// checked with L, map to their characters; any other text is used as given, and an empty
        /// value becomes ",". Example: "tab" becomes "\t".
        /// </summary>
        public void LoadOptions()
        {
            if (KeywordHelper.Qk(mFileName))
            {
                mFileName = mContext.GetStringSetting("filename");
            }

            if (KeywordHelper.Qk(mFileName))
            {
                mFileName = mContext.GetStringSetting("_connection");
            }

            mOutputBom = mContext.GetBoolSetting("OutputBom", true);

            string delimiter = mContext.GetStringSetting("delimiter");
            if (KeywordHelper.Qk(delimiter))
            {
                delimiter = ",";
            }

            if (StringHelper2.L(delimiter, "tab"))
            {
                delimiter = "\t";
            }

            if (StringHelper2.L(delimiter, "semicolon"))
            {
                delimiter = ";";
            }

            if (StringHelper2.L(delimiter, "comma"))
            {
                delimiter = ",";
            }
            mDelimiter = delimiter;
        }

        public void Close()
        {
            CloseFile();
        }

        public ProviderContext GetInner()
        {
            ProviderContext database = mDatabase;
            return database;
        }

        public void BindCursor(IDocumentContext command)
        {
            // Nothing to do
        }

        #region File Operation
        /// <summary>
        /// Static, so every instance shares this one lock even though each instance has its own
        /// writer.
        /// </summary>
        private static object mFileLock = new object();

        private StreamWriter mFileWriter;

        /// <summary>
        /// Opens in append mode, so existing content is kept and rows are added at the end.
        /// </summary>
        private void NewFile(string filePath, bool outputBom)
        {
            lock (mFileLock)
            {
                if (mFileWriter == null)
                {
                    mFileWriter = new StreamWriter(filePath, true, new UTF8Encoding(outputBom));
                }
            }
        }

        /// <summary>
        /// Opens the writer on first use. Text stays buffered unless flush is true, and callers
        /// here pass false, so rows reach the disk when CloseFile closes the writer.
        /// </summary>
        private void WriteFile(string text, bool flush)
        {
            lock (mFileLock)
            {
                if (mFileWriter == null)
                {
                    NewFile(mFileName, mOutputBom);
                }

                if (text != null)
                {
                    mFileWriter.Write(text);
                    if (flush)
                    {
                        mFileWriter.Flush();
                    }
                }
            }
        }

        private void CloseFile()
        {
            lock (mFileLock)
            {
                if (mFileWriter != null)
                {
                    mFileWriter.Close();
                }

                // Cleared so the next write reopens the file.
                mFileWriter = null;
            }
        }
        #endregion

        #region Common

        private void CreateTableFile(InsertStatement createTable)
        {
            // When R(mFileName) holds, nothing is written and the call throws only if X() is true;
            // the header is written only when R is false.
            if (KeywordHelper.R(mFileName))
            {
                if (createTable.X())
                {
                    throw new ProviderException("csv", "Table already exists");
                }
            }
            else
            {
                ColumnList<CacheColumn> createColumns = createTable.f();
                RowValues columnNames = new RowValues();
                for (int i = 0; i < createColumns.W(); i++)
                {
                    CacheColumn columnDefinition = createColumns.u(i);
                    columnNames.Add(columnDefinition.O);
                }
                var result = new RowValues();
                result.Add(columnNames);
                string text = KeywordHelper.vW(result, this.mDelimiter, false);
                WriteFile(text, false);
            }
        }

        /// <summary>
        /// Appends the f() values of the parameters, in order, as one row, and reports 1 whatever
        /// was written.
        /// </summary>
        private int InsertIntoFile(ColumnBinder parameters)
        {
            var columns = new RowValues();
            for (int i = 0; i < parameters.W(); i++)
            {
                columns.Add(parameters.u(i).f());
            }

            var result = new RowValues();
            result.Add(columns);
            string text = KeywordHelper.vW(result, this.mDelimiter, false);
            WriteFile(text, false);

            int updateCount = 1;
            return updateCount;
        }

        /// <summary>
        /// Closes the writer first so buffered rows are on disk, then builds column descriptors
        /// from mI applied to the first line. The rest of the file goes to CsvParser in 4096-char
        /// chunks, and its handler collects the rows. The first line has already been consumed by
        /// ReadLine, so it is not among the rows.
        /// </summary>
        private IRowSet ReadFile()
        {
            CloseFile();
            using (TextReader reader = File.OpenText(mFileName))
            {
                ColumnDescriptor2[] columns;
                IndexedStringList<RowValues> data;
                int count;

                string firstLine = reader.ReadLine();
                string[] readerColumns = KeywordHelper.mI(firstLine, mDelimiter);
                columns = new ColumnDescriptor2[readerColumns.Length];
                for (int i = 0; i < readerColumns.Length; i++)
                {
                    columns[i] = new ColumnDescriptor2(i, null, null, null, null, readerColumns[i], readerColumns[i], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
                }

                CsvRecordBuilder handler = new CsvRecordBuilder();
                CsvParser reader2 = new CsvParser(handler, mDelimiter, false, "\r\n");
                char[] cbuf = new char[4096];
                while ((count = reader.Read(cbuf, 0, 4096)) > 0)
                {
                    reader2.e(cbuf, 0, count);
                }
                data = handler.GetRows();
                reader2.w();

                IRowSet readerResult = new ResultBuilder(mContext, null).S(columns, data).O();
                return readerResult;
            }
        }

        private void RemoveFile(string filePath)
        {
            lock (mFileLock)
            {
                // The lock is reentrant, so CloseFile can take it again; the writer is closed
                // before the file is deleted.
                CloseFile();
                if (KeywordHelper.R(filePath))
                {
                    KeywordHelper.QM(filePath);
                }
            }
        }
        #endregion
    }
}
