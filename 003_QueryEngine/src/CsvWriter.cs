/*
 * Writes query output to a delimited text file and passes most IExecutionContext calls through to
 * a wrapped inner context. Transaction, row-count and metadata calls go to inner when it exists,
 * and otherwise return empty or default values. Close reads the filename and delimiter settings
 * from the connection and opens an appending UTF-8 writer. CreateWriter then writes either a
 * header line from a create-table statement or a data line from the parameters, and Dispose2
 * closes the writer. Write drops any row sent while no writer is open, and one static lock guards
 * the writer.
 */
using System;
using System.IO;
using System.Text;

namespace QueryEngine
{
	internal class CsvWriter : IExecutionContext, INode
	{
		public CsvWriter(IExecutionContext b)
		{
			inner = b;
		}

		public ConnectionInfo GetState()
		{
			return connection.CreateConnectionInfo();
		}

		public void SetSuccessor(INode b)
		{
			successor = b;
		}

		public INode GetSuccessor()
		{
			return successor;
		}

		public void SetConnection(ITableStore b)
		{
			// The store must be a ConnectionBase at run time, or this cast throws
			// InvalidCastException.
			connection = (ConnectionBase)(object)b;
		}

		public bool IsReady()
		{
			if (inner != null)
			{
				return inner.IsReady();
			}
			return true;
		}

		public void SetReady(bool b)
		{
			if (inner != null)
			{
				inner.SetReady(b);
			}
		}

		public void Begin()
		{
			if (inner != null)
			{
				inner.Begin();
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

		public int GetRowCount()
		{
			if (inner != null)
			{
				return inner.GetRowCount();
			}
			return 0;
		}

		public void SetRowCount(int b)
		{
			if (inner != null)
			{
				inner.SetRowCount(b);
			}
		}

		public string[] GetColumnNames()
		{
			if (inner != null)
			{
				return inner.GetColumnNames();
			}
			return new string[0];
		}

		public AttributeSet[] GetFields(string b)
		{
			if (inner != null)
			{
				return inner.GetFields(b);
			}
			return new AttributeSet[0];
		}

		public SchemaObject[] GetTables(string b, string schemaName)
		{
			if (inner != null)
			{
				return inner.GetTables(b, schemaName);
			}
			return new SchemaObject[0];
		}

		public SchemaObject[] GetViews(string b, string schemaName)
		{
			if (inner != null)
			{
				return inner.GetViews(b, schemaName);
			}
			return new SchemaObject[0];
		}

		/// <summary>
		/// Unlike the other metadata calls, this never consults inner.
		/// </summary>
		public ColumnInfo[] GetRows(string b, string schemaName, string c)
		{
			return new ColumnInfo[0];
		}

		public TableReference[] GetProcedures(string b, string c)
		{
			if (inner != null)
			{
				return inner.GetProcedures(b, c);
			}
			return new TableReference[0];
		}

		public ColumnSpec[] GetParameters(string b, string schemaName, string c)
		{
			if (inner != null)
			{
				return inner.GetParameters(b, schemaName, c);
			}
			return new ColumnSpec[0];
		}

		public IRowSet CreateReader(ExpressionContext b)
		{
			if (inner != null)
			{
				return inner.CreateReader(b);
			}
			// With no inner context, the expression is remembered for CreateWriter and null is
			// returned.
			pendingContext = b;
			return null;
		}

		public IRowSet CreateWriter(ExpressionContext b, ResultList<QueryParameter> c, int startRowIdx)
		{
			// A remembered context is kept only if it is the same object passed here, so a data
			// row is written only for an expression that first went through CreateReader.
			if (pendingContext != b)
			{
				pendingContext = null;
			}
			CacheQuery keyData = ((pendingContext != null) ? pendingContext : b).GetContext();
			if (keyData.a() != null)
			{
				WriteHeader(keyData.a());
			}
			else
			{
				if (keyData.TM() != null && pendingContext != null)
				{
					WriteRow(c);
				}
			}
			// A new RowCursor(1) is returned from every branch, even when nothing was written.
			return new RowCursor(1);
		}

		public void Open()
		{
		}

		public void Close()
		{
			string fileName = connection.GetStringSetting("filename");
			// When MetadataHelper.Hs rejects the filename setting, the _connection setting is used
			// as the path.
			if (MetadataHelper.Hs(fileName))
			{
				fileName = connection.GetStringSetting("_connection");
			}
			lock (syncRoot)
			{
				var dd = new LocationResolver(fileName);
				if (dd.T())
				{
					dd.a();
				}
			}
			// OpenWriter keeps an existing writer, so calling Close again does not reopen the
			// file.
			OpenWriter(fileName);
			string separator = connection.GetStringSetting("delimiter");
			// The delimiter defaults to a comma. The names tab, semicolon and comma become their
			// characters, and any other value is used as written.
			if (MetadataHelper.Hs(separator))
			{
				separator = ",";
			}
			if (StringUtil2.n(separator, "tab"))
			{
				separator = "\t";
			}
			if (StringUtil2.n(separator, "semicolon"))
			{
				separator = ";";
			}
			if (StringUtil2.n(separator, "comma"))
			{
				separator = ",";
			}
			delimiter = separator;
		}

		public void Dispose2()
		{
			this.CloseWriter();
		}

		/// <summary>
		/// Returns the wrapped context itself, not a copy of this writer, and null when none was
		/// wrapped.
		/// </summary>
		public IExecutionContext Clone()
		{
			return inner;
		}

		private void WriteHeader(CreateTableStatement csd)
		{
			ExpressionList<ColumnDefinition> cols = csd.GetColumns();
			var row = new ObjectKindList();
			for (int j = 0; j < cols.r(); j++)
			{
				ColumnDefinition col = cols.E(j);
				row.Add(col.name);
			}
			var rows = new ObjectKindList();
			rows.Add(row);
			string headerRow = MetadataHelper.C(rows, delimiter, false);
			// Written without flushing, so the text reaches the file when the writer is closed or
			// its buffer fills.
			Write(headerRow, false);
		}

		private int WriteRow(ResultList<QueryParameter> data)
		{
			var rows = new ObjectKindList();
			for (int i = 0; i < data.h(); i++)
				rows.Add(data.Ru(i).q());
			
			var headerRow = new ObjectKindList();
			headerRow.Add(rows);
			string rowValues = MetadataHelper.C(headerRow, delimiter, false);
			Write(rowValues, false);
			return 1;
		}

		private void OpenWriter(string fileName)
		{
			lock (syncRoot)
			{
				if (writer == null)
				{
					writer = new System.IO.StreamWriter(fileName, true, System.Text.Encoding.UTF8);
				}
			}
		}

		private void Write(string row, bool force)
		{
			lock (syncRoot)
			{
				if (writer != null && row != null)
				{
					writer.Write(row);
					if (force)
					{
						writer.Flush();
					}
				}
			}
		}

		private void CloseWriter()
		{
			lock (syncRoot)
			{
				if (writer != null)
				{
					writer.Close();
				}
				// Clearing the field lets a later Close open the file again.
				writer = null;
			}
		}

		private ConnectionBase connection;

		private IExecutionContext inner;

		private INode successor;

		private ExpressionContext pendingContext;

		private string delimiter;

		private TypedHashtable<string, TableCacheEntry> tables = new TypedHashtable<string, TableCacheEntry>();

		private System.IO.TextWriter writer = null;

		/// <summary>
		/// Static, so every CsvWriter instance shares one lock around file access.
		/// </summary>
		private static Object syncRoot = new Object();
	}
}
