/*
 * Stores one table as a delimited text file, or forwards calls to an inner provider when one is
 * given. Most metadata and transaction calls delegate to the inner provider and fall back to empty
 * arrays or defaults without it. Configure sets the file name, delimiter and BOM flag that the
 * file operations read. OpenReader then dispatches on the parsed statement to write a header,
 * append a row, read the file or delete it. Writes share one lazily opened writer under a lock
 * common to every instance.
 */
using System;
using System.Data.Common;
using System.Text;


namespace QueryEngine
{
	internal class CsvConnection : BaseProvider
	{
		private IConnectionSettings settings;

		/// <summary>
		/// When non-null, most calls are forwarded here; ReadHeaderColumns and SetCurrentTable use
		/// the local file state only when it is null.
		/// </summary>
		private BaseProvider inner;

		/// <summary>
		/// Handle stored by SetCurrentTable when there is no inner provider; OpenReader appends
		/// rows only while it equals the handle being read.
		/// </summary>
		private ConnectionHandle currentTable;

		private string delimiter;

		private string fileName;

		private bool outputBom;

		private SynchronizedTable<string, SchemaIndex> tableIndexes = new SynchronizedTable<string, SchemaIndex>();

		/// <summary>
		/// Opened lazily by Write and reused by later writes; null means no file handle is open.
		/// </summary>
		private System.IO.TextWriter writer = null;

		/// <summary>
		/// Static, so the lock is shared by all CsvConnection instances and serialises their writer
		/// and delete operations.
		/// </summary>
		private static object SyncRoot = new object();

		private static byte[] Utf8Bom = new byte[] { 239, 187, 191 };

		/// <summary>
		/// Only stores its arguments; the file name and delimiter stay unset until Configure runs.
		/// </summary>
		public CsvConnection(IConnectionSettings connectionSettings, BaseProvider innerProvider)
		{
			this.settings = connectionSettings;
			this.inner = innerProvider;
		}
		public bool IsTerminal()
		{
			bool result;
			if (this.inner != null)
			{
				result = this.inner.IsTerminal();
			}
			else
			{
				result = true;
			}
			return result;
		}
		/// <summary>
		/// These transaction-style calls act only through the inner provider, so without one, rows
		/// already appended are not undone by Rollback.
		/// </summary>
		public void SetBuffered(bool buffered)
		{
			if (this.inner != null)
			{
				this.inner.SetBuffered(buffered);
			}
		}
		public void Begin()
		{
			if (this.inner != null)
			{
				this.inner.Begin();
			}
		}
		public void Commit()
		{
			if (this.inner != null)
			{
				this.inner.Commit();
			}
		}
		public void Rollback()
		{
			if (this.inner != null)
			{
				this.inner.Rollback();
			}
		}
		public int GetState()
		{
			int result;
			if (this.inner != null)
			{
				result = this.inner.GetState();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public void SetState(int state)
		{
			if (this.inner != null)
			{
				this.inner.SetState(state);
			}
		}

		public void OnInitialize()
		{
		}
        
		public TypeNameKey[] GetFields()
		{
			TypeNameKey[] result;
			if (this.inner != null)
			{
				result = this.inner.GetFields();
			}
			else
			{
				result = new TypeNameKey[0];
			}
			return result;
		}
		public NamedDescriptor[] GetIndexes(string table)
		{
			NamedDescriptor[] result;
			if (this.inner != null)
			{
				result = this.inner.GetIndexes(table);
			}
			else
			{
				result = new NamedDescriptor[0];
			}
			return result;
		}
		public CacheKey[] GetForeignKeys(string catalog, string schema, string table, string[] names)
		{
			CacheKey[] result;
			if (this.inner != null)
			{
				result = this.inner.GetForeignKeys(catalog, schema, table, names);
			}
			else
			{
				result = new CacheKey[0];
			}
			return result;
		}
		/// <summary>
		/// Without an inner provider, the file's first line is passed with the delimiter to
		/// StringUtil.Af. Each returned string becomes one descriptor with the same constant
		/// arguments, so two strings give descriptors at positions 0 and 1 that differ only in that
		/// text.
		/// </summary>
		public ColumnMetadata[] ReadHeaderColumns(string catalog, string schema, string table)
		{
			ColumnMetadata[] result;
			if (this.inner != null)
			{
				result = this.inner.ReadHeaderColumns(catalog, schema, table);
			}
			else
			{
				IByteStream byteStream = (IByteStream)ProtectedFileIO.OpenRead(EncryptionSettings.Default, this.fileName, 2);
				System.IO.TextReader textReader = new System.IO.StreamReader((System.IO.Stream)byteStream);
				try
				{
					string text = textReader.ReadLine();
					string[] array = StringUtil.Af(text, this.delimiter);
					ExtendedDescriptor[] array2 = new ExtendedDescriptor[array.Length];
					for (int i = 0; i < array.Length; i++)
					{
						array2[i] = new ExtendedDescriptor(i, null, null, null, null, array[i], array[i], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
					}
					result = array2;
				}
				finally
				{
					try
					{
						if (textReader != null)
						{
							textReader.Close();
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return result;
		}
		public IndexDefinition[] GetProcedures(string catalog, string schema, string table)
		{
			IndexDefinition[] result;
			if (this.inner != null)
			{
				result = this.inner.GetProcedures(catalog, schema, table);
			}
			else
			{
				result = new IndexDefinition[0];
			}
			return result;
		}
		public FieldDefinition[] GetViews(string catalog, string schema, string table, int kind)
		{
			FieldDefinition[] result;
			if (this.inner != null)
			{
				result = this.inner.GetViews(catalog, schema, table, kind);
			}
			else
			{
				result = new FieldDefinition[0];
			}
			return result;
		}
		public ColumnSpec[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			ColumnSpec[] result;
			if (this.inner != null)
			{
				result = this.inner.GetPrimaryKeys(catalog, schema, table);
			}
			else
			{
				result = new ColumnSpec[0];
			}
			return result;
		}
		public ModuleDescriptor[] GetTriggers(string catalog, string schema, string table)
		{
			ModuleDescriptor[] result;
			if (this.inner != null)
			{
				result = this.inner.GetTriggers(catalog, schema, table);
			}
			else
			{
				result = new ModuleDescriptor[0];
			}
			return result;
		}
		public ScanSettings[] GetSequences(string catalog, string schema, string table)
		{
			ScanSettings[] result;
			if (this.inner != null)
			{
				result = this.inner.GetSequences(catalog, schema, table);
			}
			else
			{
				result = new ScanSettings[0];
			}
			return result;
		}
		/// <summary>
		/// Uses the inner provider's handle, or a new QueryInfo when there is no inner provider or
		/// it returns null.
		/// </summary>
		public ConnectionHandle GetOrCreateTable(SessionContext context)
		{
			ConnectionHandle handle = null;
			ConnectionHandle result;
			if (this.inner != null)
			{
				handle = this.inner.GetOrCreateTable(context);
			}
			if (handle == null)
			{
				handle = new QueryInfo(this.settings, context);
			}
			result = handle;
			return result;
		}
		public FunctionSignature SetCurrentTable(ConnectionHandle handle)
		{
			FunctionSignature result;
			if (this.inner != null)
			{
				result = this.inner.SetCurrentTable(handle);
			}
			else
			{
				this.currentTable = handle;
				result = null;
			}
			return result;
		}
		public DbConnection2 OpenReader(ConnectionHandle handle, DataValueCollection values, int flags)
		{
			SessionContext context = handle.GetOwner();
			// A handle other than the stored one clears it, so an insert runs only for the handle
			// most recently passed to SetCurrentTable.
			if (this.currentTable != handle)
			{
				this.currentTable = null;
			}
			SqlText statement = (this.currentTable == null) ? context.GetSession() : this.currentTable.GetOwner().GetSession();
			DbConnection2 result;
			// The statement's cc() is checked before cT(), and both before Z() and cK(), so only
			// one action runs per call.
			if (statement.cc() != null)
			{
				this.CreateTable(statement.cc());
			}
			else if (statement.cT() != null)
			{
				if (this.currentTable != null)
				{
					this.InsertRow(values);
				}
			}
			else
			{
				// When Z() is non-null and StringUtil.Qn returns false for its M() and
				// "sys_sqlinfo", the file contents are returned directly; otherwise the cK() check
				// follows.
				if (statement.Z() != null && !StringUtil.Qn(statement.Z().M(), "sys_sqlinfo"))
				{
					result = this.ReadAll();
					return result;
				}
				if (statement.cK() != null)
				{
					this.DeleteFile(this.fileName);
				}
			}
			result = new ResultSetBuilder(this.settings, null).ApplyLimit(1).GetResultSet();
			return result;
		}
		public void Connect()
		{
		}

		/// <summary>
		/// The file name comes from the filename setting, then from _connection, each read only
		/// while StringUtil.yv holds for the current value.
		/// </summary>
		public void Configure()
		{
			if (StringUtil.yv(this.fileName))
			{
				this.fileName = this.settings.Hb("filename");
			}
			if (StringUtil.yv(this.fileName))
			{
				this.fileName = this.settings.Hb("_connection");
			}
			this.outputBom = this.settings.Vz("OutputBom", true);
			// Tab, semicolon and comma, as matched by StringUtil2.k, become their characters, and
			// a value for which StringUtil.yv holds becomes a comma; other text such as "|" is
			// used unchanged.
			string text = this.settings.Hb("delimiter");
			if (StringUtil.yv(text))
			{
				text = ",";
			}
			if (StringUtil2.k(text, "tab"))
			{
				text = "\t";
			}
			if (StringUtil2.k(text, "semicolon"))
			{
				text = ";";
			}
			if (StringUtil2.k(text, "comma"))
			{
				text = ",";
			}
			this.delimiter = text;
		}
		public void Disconnect()
		{
			this.CloseWriter();
		}
		public BaseProvider GetInner()
		{
			BaseProvider result = this.inner;
			return result;
		}
		public void SetSourceTable(ConnectionHandle handle)
		{
		}
		
		/// <summary>
		/// When StringUtil.cc is false for the file name, each column definition's u value goes
		/// into one header row, which StringUtil.SS turns into text with the delimiter before it is
		/// appended. Otherwise nothing is written, and a statement reporting IsIfNotExists raises
		/// SinkException.
		/// </summary>
		private void CreateTable(CreateTableStatement2 statement)
		{
			if (StringUtil.cc(this.fileName))
			{
				if (statement.IsIfNotExists())
				{
					throw new SinkException("csv", "Table already exists");
				}
			}
			else
			{
				ColumnList<ColumnDefinition2> definitions = statement.GetColumnDefinitions();
				CellBatch header = new CellBatch();
				for (int i = 0; i < definitions.C(); i++)
				{
					ColumnDefinition2 t = definitions.t(i);
					header.Add(t.u);
				}
				CellBatch rows = new CellBatch();
				rows.Add(header);
				string text = StringUtil.SS(rows, this.delimiter, false);
				this.Write(text, false);
			}
		}
		/// <summary>
		/// Writes one row of each value's a() result, formatted like the header; without a flush
		/// the text may stay buffered until CloseWriter, and the return value is always 1.
		/// </summary>
		private int InsertRow(DataValueCollection values)
		{
			CellBatch row = new CellBatch();
			for (int i = 0; i < values.C(); i++)
			{
				row.Add(values.t(i).a());
			}
			CellBatch rows = new CellBatch();
			rows.Add(row);
			string text = StringUtil.SS(rows, this.delimiter, false);
			this.Write(text, false);
			return 1;
		}
		private DbConnection2 ReadAll()
		{
			// Closing the writer first pushes any buffered rows into the file before it is
			// reopened for reading.
			this.CloseWriter();
			IByteStream byteStream = (IByteStream)ProtectedFileIO.OpenRead(EncryptionSettings.Default, this.fileName, 2);
			System.IO.TextReader textReader = new System.IO.StreamReader((System.IO.Stream)byteStream);
			ExtendedDescriptor[] array2;
			ValueList<CellBatch> content;
			try
			{
				// The first line is consumed for the descriptors, so the formatter only receives
				// the text after it.
				string text = textReader.ReadLine();
				string[] array = StringUtil.Af(text, this.delimiter);
				array2 = new ExtendedDescriptor[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					array2[i] = new ExtendedDescriptor(i, null, null, null, null, array[i], array[i], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
				}
				RowCollector collector = new RowCollector();
				CsvFormatter formatter = new CsvFormatter(collector, this.delimiter, false, "\r\n");
				char[] cbuf = new char[4096];
				
				int cnt;
				// Text is fed in chunks of up to 4096 chars, and ll() runs once after the last
				// chunk.
				while ((cnt=textReader.Read(cbuf, 0, 4096)) > 0)
				{
					formatter.Tx(cbuf, 0, cnt);
				}
				formatter.ll();
				content = collector.GetRows();
			}
			finally
			{
				try
				{
					if (textReader != null)
					{
						textReader.Close();
					}
				}
				catch (Exception)
				{
				}
			}
			DbConnection2 result = new ResultSetBuilder(this.settings, null).ApplyFilter(array2, content).GetResultSet();
			return result;
		}
		/// <summary>
		/// Runs under the shared lock and closes the writer before StringUtil.cx is called on the
		/// path, which happens only when StringUtil.cc holds for it.
		/// </summary>
		private void DeleteFile(string path)
		{
			object @lock = CsvConnection.SyncRoot;
			lock (@lock)
			{
				this.CloseWriter();
				if (StringUtil.cc(path))
				{
					StringUtil.cx(path);
				}
			}
		}
		private void OpenWriter(string path, bool withBom)
		{
			// Monitor locks are re-entrant for the same thread, so Write can call this while
			// already holding SyncRoot.
			object @lock = CsvConnection.SyncRoot;
			lock (@lock)
			{
				// The writer is opened in append mode and reused until Disconnect, a read or a
				// delete closes it. The Utf8Bom setting picks between the UTF-8 encoding with a
				// byte-order mark and the one without.
				if (this.writer == null)
				{
					IByteStream byteStream = (IByteStream)ProtectedFileIO.OpenWrite(EncryptionSettings.Default, path, 2, true);
					System.Text.Encoding encoding;
					if (withBom)
					{
						encoding = System.Text.Encoding.UTF8;
					}
					else
					{
						encoding = new System.Text.UTF8Encoding(false);
					}
					this.writer = new System.IO.StreamWriter((System.IO.Stream)byteStream, encoding);
				}
			}
		}

		/// <summary>
		/// Opens the writer on demand with the configured file name and BOM flag; a null text still
		/// opens the file but writes nothing.
		/// </summary>
		private void Write(string text, bool flush)
		{
			object @lock = CsvConnection.SyncRoot;
			lock (@lock)
			{
				if (this.writer == null)
				{
					this.OpenWriter(this.fileName, this.outputBom);
				}
				if (text != null)
				{
					this.writer.Write(text);
					if (flush)
					{
						this.writer.Flush();
					}
				}
			}
		}
		/// <summary>
		/// Clearing the field lets the next Write open the file again in append mode.
		/// </summary>
		private void CloseWriter()
		{
			object @lock = CsvConnection.SyncRoot;
			lock (@lock)
			{
				if (this.writer != null)
				{
					this.writer.Close();
				}
				this.writer = null;
			}
		}
	}

}
