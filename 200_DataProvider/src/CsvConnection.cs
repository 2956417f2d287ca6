/*
 * Serves one delimited text file as a table, while metadata, transaction and scope calls go to the
 * inner builder when one is set and fall back to file-based or empty answers when it is not.
 * SetOptions must come before Initialize, which reads the file name and delimiter from the
 * connection options that GetColumns, CreateTable and the writer use. CreateTable always works on
 * the file: it writes a header, writes a row inside a scope opened by BeginScope, reads everything
 * through ReadAll, or deletes the file. Writes go through one lazily opened writer that stays open
 * until CloseWriter, under a static lock shared by every instance.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;

namespace DataProvider
{
    internal class CsvConnection : IStatementBuilder
    {
        private IDatabaseEx database;
        private IStatementBuilder inner;
        /// <summary>
        /// Statement remembered by BeginScope when there is no inner builder; CreateTable writes
        /// data rows only while the statement it runs is this one, and clears it when another
        /// statement runs.
        /// </summary>
        private EvdeFenStatement scopeStatement;
        private string delimiter;
        private string fileName;
        private bool outputBom;
        private ConnectionProperties<string, CachedTable> tableCache = new ConnectionProperties<string, CachedTable>();
        /// <summary>
        /// Created on the first Write and kept open across calls so the header and rows go to one
        /// stream; CloseWriter disposes it and sets it back to null.
        /// </summary>
        private TextWriter writer = null;
        /// <summary>
        /// Static, so writer access in every CsvConnection instance is serialized on the same lock,
        /// not just within one connection.
        /// </summary>
        private static object syncRoot = new object();
        private static byte[] utf8Bom = new byte[] { 239, 187, 191 };

        public CsvConnection(IStatementBuilder a)
        {
            inner = a;
        }

        public void SetOptions(IDatabaseEx a)
        {
            database = a;
        }

        public void SetFileName(string a)
        {
            fileName = a;
        }

        public bool IsRoot()
        {
            return inner != null ? inner.IsRoot() : true;
        }

        public void SetAutoCommit(bool a)
        {
            if (inner != null)
            {
                inner.SetAutoCommit(a);
            }
        }

        public void BeginTransaction()
        {
            if (inner != null)
            {
                inner.BeginTransaction();
            }
        }

        public void Commit()
        {
            if (inner != null)
            {
                inner.Commit();
            }
        }

        public void Rollback()
        {
            if (inner != null)
            {
                inner.Rollback();
            }
        }

        public int GetTransactionDepth()
        {
            return inner != null ? inner.GetTransactionDepth() : 0;
        }

        public void SetTimeout(int a)
        {
            if (inner != null)
            {
                inner.SetTimeout(a);
            }
        }

        public void Reset3()
        {
        }

        /// <summary>
        /// Like the other catalog queries here, this answers with an empty array rather than null
        /// when there is no inner builder.
        /// </summary>
        public ProviderEntry[] GetDatabases()
        {
            return inner != null ? inner.GetDatabases() : new ProviderEntry[0];
        }

        public FieldGroup[] GetSchemas(string a)
        {
            return inner != null ? inner.GetSchemas(a) : new FieldGroup[0];
        }

        public ColumnKey[] GetTables(string a, string d, string f, string[] i)
        {
            return inner != null ? inner.GetTables(a, d, f, i) : new ColumnKey[0];
        }

        /// <summary>
        /// Without an inner builder the columns come from the file's first line only: each element
        /// StringUtil.UX returns for that line becomes one column whose index is its position and
        /// whose name and label are that element, so three elements give columns 0, 1 and 2.
        /// Initialize must have set fileName and delimiter first.
        /// </summary>
        public ConnectionSettings5[] GetColumns(string a, string d, string f, string i)
        {
            if (inner != null)
            {
                return inner.GetColumns(a, d, f, i);
            }
            DataStream o = (DataStream)SecureFile.OpenFileForRead(FileProtectionSettings.Default, fileName, 2);
            TextReader p = new StreamReader((Stream)o);
            ConnectionSettings5[] q;
            try
            {
                string r = p.ReadLine();
                string[] s = StringUtil.UX(r, delimiter);
                q = new ConnectionSettings5[s.Length];
                for (int v = 0; v < s.Length; v++)
                {
                    q[v] = new ConnectionSettings5(v, (string)null, (string)null, (string)null, (string)null, s[v], s[v], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, (string)null, (string)null, (Hashtable)null);
                }
            }
            finally
            {
                // Closing the reader also closes the underlying stream; a failure while closing is
                // swallowed so it does not replace the result or an exception already in flight.
                try
                {
                    if (p != null)
                    {
                        p.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            return q;
        }

        public ConnectionDescriptor[] GetIndexes(string a, string d, string f)
        {
            return inner != null ? inner.GetIndexes(a, d, f) : new ConnectionDescriptor[0];
        }

        public ColumnDescriptor3[] GetProcedures(string a, string d, string f, int i)
        {
            return inner != null ? inner.GetProcedures(a, d, f, i) : new ColumnDescriptor3[0];
        }

        public ParameterDescriptor[] GetKeys(string a, string d, string f)
        {
            return inner != null ? inner.GetKeys(a, d, f) : new ParameterDescriptor[0];
        }

        public SchemaEntry[] GetSequences(string a, string d, string f)
        {
            return inner != null ? inner.GetSequences(a, d, f) : new SchemaEntry[0];
        }

        public ColumnInfo2[] GetConstraints(string a, string d, string f)
        {
            return inner != null ? inner.GetConstraints(a, d, f) : new ColumnInfo2[0];
        }

        public SchemaEntry[] GetTriggers(string a, string d, string f)
        {
            return inner != null ? inner.GetTriggers(a, d, f) : new SchemaEntry[0];
        }

        public ColumnInfo2[] GetUniqueKeys(string a, string d, string f)
        {
            return inner != null ? inner.GetUniqueKeys(a, d, f) : new ColumnInfo2[0];
        }

        /// <summary>
        /// The inner builder gets the first chance; a QueryHandleBase over the options is made when
        /// there is no inner builder or it returns null.
        /// </summary>
        public EvdeFenStatement CreateTableHandle(NamedItem a)
        {
            EvdeFenStatement d = null;
            if (inner != null)
            {
                d = inner.CreateTableHandle(a);
            }
            if (d == null)
            {
                d = new QueryHandleBase(database, a);
            }
            return d;
        }

        /// <summary>
        /// Storing the statement and returning null is what later lets CreateTable treat that same
        /// statement as a row write.
        /// </summary>
        public DescriptorSet BeginScope(EvdeFenStatement a)
        {
            if (inner != null)
            {
                return inner.BeginScope(a);
            }
            scopeStatement = a;
            return null;
        }

        public ResultSet CreateTable(EvdeFenStatement a, TypedValueList d, int f)
        {
            NamedItem i = a.GetOptions();
            // A scope belongs to one statement: running any other statement drops it, so a later
            // call with the scoped statement writes no rows until BeginScope is called again.
            if (scopeStatement != a)
            {
                scopeStatement = null;
            }
            ParsedStatement o = scopeStatement == null ? i.GetTarget() : scopeStatement.GetOptions().GetTarget();
            if (o.AsHaving() != null)
            {
                WriteHeader(o.AsHaving());
            }
            else if (o.AsWhere() != null)
            {
                if (scopeStatement != null)
                {
                    WriteRow(d);
                }
            }
            else
            {
                // A select reads the whole file, except when StringUtil.tA holds for its F() and
                // "sys_sqlinfo"; that case, like any statement that is neither a select nor
                // AsWindow, falls through to the QueryBuilder result below.
                if (o.AsSelect() != null && !StringUtil.tA(((ColumnSchemaRow)o.AsSelect()).F(), "sys_sqlinfo"))
                {
                    return ReadAll();
                }
                if (o.AsWindow() != null)
                {
                    DeleteFile(fileName);
                }
            }
            // Header writes, row writes, deletions and unmatched statements all return this same
            // QueryBuilder result; only the read path returns file data.
            return new QueryBuilder(database, null).q(1).U();
        }

        public void Open()
        {
        }

        /// <summary>
        /// Needs SetOptions first because every option is read from database. The file name falls
        /// back from the filename option to _connection while StringUtil.vO holds for the previous
        /// value.
        /// </summary>
        public void Initialize()
        {
            if (StringUtil.vO(fileName))
            {
                fileName = database.GetConnectionOption("filename");
            }
            if (StringUtil.vO(fileName))
            {
                fileName = database.GetConnectionOption("_connection");
            }
            // OutputBom defaults to true and later chooses the writer's encoding in OpenWriter.
            outputBom = database.GetBoolValue("OutputBom", true);
            string a = database.GetConnectionOption("delimiter");
            // Without a delimiter option a comma is used. The words tab, semicolon and comma are
            // then each tested with StringSlicer.I and, when it holds, replaced by their
            // character; any other value stays the delimiter as written.
            if (StringUtil.vO(a))
            {
                a = ",";
            }
            if (StringSlicer.I(a, "tab"))
            {
                a = "\t";
            }
            if (StringSlicer.I(a, "semicolon"))
            {
                a = ";";
            }
            if (StringSlicer.I(a, "comma"))
            {
                a = ",";
            }
            delimiter = a;
        }

        /// <summary>
        /// Only the writer is closed, which flushes rows still buffered by Write.
        /// </summary>
        public void Close()
        {
            CloseWriter();
        }

        public IStatementBuilder GetInner()
        {
            return inner;
        }

        public void Attach(EvdeFenStatement a)
        {
        }

        /// <summary>
        /// When StringUtil.Y holds for fileName nothing is written, and a.v() holding raises "Table
        /// already exists". Otherwise the Label of each column from a.B() goes, as a single-row
        /// list, to StringUtil.Uo with the delimiter, and the resulting text is written without a
        /// flush.
        /// </summary>
        private void WriteHeader(InsertBuilder a)
        {
            if (StringUtil.Y(fileName))
            {
                if (a.v())
                {
                    throw new DetailedException("csv", "Table already exists");
                }
            }
            else
            {
                ItemList2<ColumnSpec3> d = a.B();
                TypeMappingList f = new TypeMappingList();
                for (int i = 0; i < d.GetCount(); i++)
                {
                    ColumnSpec3 o = d.GetAt(i);
                    f.Add(o.Label);
                }
                TypeMappingList p = new TypeMappingList();
                p.Add(f);
                string q = StringUtil.Uo(p, delimiter, false);
                Write(q, false);
            }
        }

        /// <summary>
        /// A null value list gives zero values. Each value's tt() is collected, formatted through
        /// StringUtil.Uo like the header and written unflushed; the return is always 1.
        /// </summary>
        private int WriteRow(TypedValueList a)
        {
            int d = a == null ? 0 : a.E();
            TypeMappingList f = new TypeMappingList();
            for (int i = 0; i < d; i++)
            {
                f.Add(a.p(i).tt());
            }
            TypeMappingList o = new TypeMappingList();
            o.Add(f);
            string p = StringUtil.Uo(o, delimiter, false);
            Write(p, false);
            return 1;
        }

        /// <summary>
        /// Reads the header line for the column names, then sends the rest of the file through the
        /// parser in 4096-character chunks. The rows are taken after the parser's final call, so a
        /// last row that the parser completes only in that call is included.
        /// </summary>
        private ResultSet ReadAll()
        {
            // Closing the writer first flushes rows written earlier on this connection so the read
            // below sees them.
            CloseWriter();
            DataStream a = (DataStream)SecureFile.OpenFileForRead(FileProtectionSettings.Default, fileName, 2);
            TextReader d = new StreamReader((Stream)a);
            ExtendedSettings[] f;
            ResultList<TypeMappingList> i;
            try
            {
                string o = d.ReadLine();
                string[] p = StringUtil.UX(o, delimiter);
                f = new ExtendedSettings[p.Length];
                for (int q = 0; q < p.Length; q++)
                {
                    // Columns are built from the header line the same way as in GetColumns.
                    f[q] = new ExtendedSettings(q, null, null, null, null, p[q], p[q], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
                }
                CsvRowBuilder r = new CsvRowBuilder();
                CsvParser s = new CsvParser(r, delimiter, false);
                char[] v = new char[4096];
                int w;
                while ((w = d.Read(v, 0, 4096)) > 0)
                {
                    s.be(v, 0, w);
                }
                s.bu();
                i = r.GetRows();
            }
            finally
            {
                try
                {
                    if (d != null)
                    {
                        d.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            // The header-derived columns and the parsed rows form the result; the rows are null
            // when the builder never received an EndRow.
            return new QueryBuilder(database, null).W(f, i).U();
        }

        /// <summary>
        /// The writer is closed under the lock before the file is touched so no handle of ours
        /// stays open on it; StringUtil.SH runs only when StringUtil.Y holds for the name.
        /// </summary>
        private void DeleteFile(string a)
        {
            lock (syncRoot)
            {
                CloseWriter();
                if (StringUtil.Y(a))
                {
                    StringUtil.SH(a);
                }
            }
        }

        /// <summary>
        /// Does nothing when a writer already exists. With d true Encoding.UTF8 is used, whose
        /// preamble is the UTF-8 byte order mark that StreamWriter can write at the start of the
        /// stream; UTF8Encoding(false) has no preamble.
        /// </summary>
        private void OpenWriter(string a, bool d)
        {
            lock (syncRoot)
            {
                if (writer == null)
                {
                    DataStream i = (DataStream)SecureFile.OpenFileForWrite(FileProtectionSettings.Default, a, 2, true);
                    Encoding o;
                    if (d)
                    {
                        o = Encoding.UTF8;
                    }
                    else
                    {
                        o = new UTF8Encoding(false);
                    }
                    writer = new StreamWriter((Stream)i, o);
                }
            }
        }

        /// <summary>
        /// The lock is re-entrant, so calling OpenWriter, which takes it again, is allowed. A null
        /// string still opens the writer but writes nothing. d asks for a flush; the header and row
        /// callers pass false, so output stays buffered until CloseWriter.
        /// </summary>
        private void Write(string a, bool d)
        {
            lock (syncRoot)
            {
                if (writer == null)
                {
                    OpenWriter(fileName, outputBom);
                }
                if (a != null)
                {
                    writer.Write(a);
                    if (d)
                    {
                        writer.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Setting writer to null makes the next Write open the file again.
        /// </summary>
        private void CloseWriter()
        {
            lock (syncRoot)
            {
                if (writer != null)
                {
                    writer.Close();
                }
                writer = null;
            }
        }
    }
}
