/*
 * Holds the rows of one statement result, either handed in ready-made or read lazily from a row
 * reader. The first call to GetRows or GetRowCount reads the reader once, separates records marked
 * as schema from data records, and builds the column set from the schema records. When a handler
 * is attached, message info that carries a new "rows@next" value starts a query for the next page
 * through the connection, and the cursor that query returns is kept as the next cursor.
 */
using System;

namespace CodeMessages
{
	internal class RowCursor
	{
		private IConnection connection;
		private StatementNode statement;
		private ItemList<ParameterValue> parameters;
		private object state;
		private KeyValueStore options;
		private int mode;
		private RowCursor.RowHandler handler;
		private long ticks;
		private ColumnSet columns;
		private ItemList<IRecord> rows;
		private bool readSchema;
		private IRowReader reader;
		private string nextLink;
		private IPendingCall pendingCall;
		private RowCursor nextCursor;
		private bool loaded;

		public RowCursor(IConnection connection, StatementNode statement, ItemList<ParameterValue> parameters, object state, KeyValueStore options, int mode)
		{
			this.connection = connection;
			this.statement = statement;
			this.parameters = parameters;
			this.state = state;
			this.options = options;
			this.mode = mode;
			// A handler exists only for mode 0 or 4, so in any other mode GetListener returns null
			// and messages cannot trigger paging.
			bool k = mode != 0 && !(mode == 4);
			if (!k)
			{
				this.handler = new RowCursor.RowHandler(this);
			}
			else
			{
				this.handler = null;
			}
			this.columns = null;
			this.rows = null;
			this.readSchema = !StringUtil.SB(CommandCatalog.Options.U(OptionKey.SchemaRows));
			this.reader = null;
			this.nextLink = null;
			this.pendingCall = null;
			this.loaded = false;
		}

		/// <summary>
		/// Builds a cursor for ready-made rows. Setting loaded to true keeps EnsureLoaded from
		/// touching the null statement and reader, and columns stay null.
		/// </summary>
		public RowCursor(ItemList<IRecord> rows)
		{
			this.connection = null;
			this.statement = null;
			this.parameters = null;
			this.state = null;
			this.options = null;
			this.mode = 0;
			this.columns = null;
			this.rows = rows;
			this.readSchema = false;
			this.reader = null;
			this.nextLink = null;
			this.handler = null;
			this.pendingCall = null;
			this.loaded = true;
		}

		public StatementNode GetStatement()
		{
			StatementNode b = this.statement;
			return b;
		}

		public string GetNextLink()
		{
			string b = this.nextLink;
			return b;
		}

		public long GetTicks()
		{
			long b = this.ticks;
			return b;
		}

		public ItemList<IRecord> GetRows()
		{
			this.EnsureLoaded();
			ItemList<IRecord> b = this.rows;
			return b;
		}

		public int GetRowCount()
		{
			this.EnsureLoaded();
			int b;
			// Rows can be null only when the ready-made constructor was given null, and that case
			// counts as zero.
			bool c = this.rows == null;
			if (!c)
			{
				b = this.rows.a();
			}
			else
			{
				b = 0;
			}
			return b;
		}

		public RowCursor GetNextCursor()
		{
			RowCursor b = this.nextCursor;
			return b;
		}

		internal void SetTicks(long ticks)
		{
			this.ticks = ticks;
		}

		internal void SetReader(IRowReader reader)
		{
			this.reader = reader;
		}

		internal IRowHandler GetListener()
		{
			IRowHandler b = this.handler;
			return b;
		}

		private void EnsureLoaded()
		{
			TableReference b;
			bool c = this.loaded;
			if (!c)
			{
				// The flag is set before reading, so a later call never reads again, even if this
				// read throws.
				this.loaded = true;
				b = null;
				// The table reference comes from S() when it is present, else from l() when w() is
				// 4, else from the "DUMMY" placeholder.
				c = (this.statement.N().S() == null);
				if (!c)
				{
					b = this.statement.N().S().hx();
				}
				else
				{
					c = !(this.statement.w() == 4);
					if (!c)
					{
						b = new TableReference(this.statement.N().l());
					}
				}
				c = !(b == null);
				if (!c)
				{
					b = new TableReference("DUMMY");
				}
				ItemList<IRecord> schemaRows = new ItemList<IRecord>();
				this.rows = new ItemList<IRecord>();
				bool flag = this.readSchema;
				string text = null;
				// This loop needs SetReader to have been called first, and it reads until R() is
				// true or E(-1) fails.
				while (!this.reader.R() && this.reader.E(-1))
				{
					IRecord record = this.reader.a();
					c = (!flag || record.LT("@isschema") == null);
					if (!c)
					{
						c = !(text == null);
						if (!c)
						{
							text = record.LT("TableName");
						}
						schemaRows.Add(record);
					}
					else
					{
						// The first data record that follows at least one schema record turns
						// schema detection off. For example, the order schema, schema, data,
						// schema puts two records in schemaRows and two in rows.
						c = (!flag || !(schemaRows.a() > 0));
						if (!c)
						{
							flag = false;
						}
						this.rows.Add(record);
					}
				}
				c = !StringUtil.SB(text);
				if (!c)
				{
					// When no schema record supplied a TableName, the name falls back to the table
					// reference.
					text = b.g();
				}
				this.columns = RowCursor.BuildColumns(this.connection.hu(), text, schemaRows);
			}
		}

		private void HandleMessage(IMessageInfo b)
		{
			bool c = this.nextCursor != null || b == null;
			if (!c)
			{
				string text = b.X("rows@next");
				// An empty link, or a link equal to this cursor's own, is ignored, which keeps the
				// same page from being requested again. Only one next page is ever requested.
				c = (text == null || text.Equals("") || (this.nextLink != null && text.Equals(this.nextLink)));
				if (!c)
				{
					this.LoadNextPage(text);
				}
			}
		}

		private void LoadNextPage(string b)
		{
			try
			{
				bool flag = this.pendingCall != null;
				if (flag)
				{
					this.pendingCall.ho();
				}
				// Works on a copy, so adding the link does not change the options shared with this
				// cursor.
				KeyValueStore store = RowCursor.CopyOptions(this.options);
				store.F("rows@next", b);
				this.nextCursor = this.connection.I(this.statement, this.parameters, 0, this.state, store, this.mode, LoadMode.NextPage);
				// The new cursor keeps the link, so its own handler skips that link.
				this.nextCursor.nextLink = b;
			}
			catch (System.Exception e)
			{
				// The failure is reported first and then rethrown as a CacheException.
				this.Report("Error: " + StringUtil.Th(e), 0);
				throw new CacheException("", ErrorFormatter.j(e));
			}
		}

		private void Report(string b, int c)
		{
			IStorageProvider hu = this.connection.hu();
			// Reports are dropped unless the provider is a ConnectionSettings.
			bool flag = hu is ConnectionSettings;
			if (flag)
			{
				((ConnectionSettings)hu).uy(b, c);
			}
		}

		private static ColumnSet BuildColumns(IStorageProvider b, string c, ItemList<IRecord> e)
		{
			bool flag = e != null && e.a() > 0;
			ColumnSet result;
			if (flag)
			{
				SchemaBuilder builder = new SchemaBuilder(null);
				builder.mW(b);
				ColumnInfo[] array = builder.O(c, e, false);
				ColumnInfo[] array2 = new ColumnInfo[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					ColumnInfo column = array[i];
					// Each column takes its base name from the schema record at the same index,
					// and falls back to V() when that record has none.
					string text = e.pr(i).LT("BaseColumnName");
					flag = (text == null);
					if (flag)
					{
						text = column.V();
					}
					array2[i] = new ColumnInfo(i, column.g(), column.X(), text, column.O(), column);
				}
				result = new ColumnSet(array2);
			}
			else
			{
				result = new ColumnSet(new ColumnInfo[0]);
			}
			return result;
		}

		/// <summary>
		/// Copies each key into a new store, and a null source gives an empty store.
		/// </summary>
		private static KeyValueStore CopyOptions(KeyValueStore b)
		{
			bool flag = b == null;
			KeyValueStore result;
			if (flag)
			{
				result = new KeyValueStore();
			}
			else
			{
				KeyValueStore store = new KeyValueStore();
				KeyEnumerator keys = b.C();
				while (keys.vJ())
				{
					object obj = keys.vb();
					store.F(obj, b.U(obj));
				}
				result = store;
			}
			return result;
		}

		/// <summary>
		/// Passes each message's info to the owning cursor, which decides whether to fetch the next
		/// page.
		/// </summary>
		internal sealed class RowHandler : IRowHandler
		{
			private RowCursor owner;

			public RowHandler(RowCursor owner)
			{
				this.owner = owner;
			}

			public void OnMessage(IMessage b, IMessageInfo c)
			{
				this.owner.HandleMessage(c);
			}
		}
	}
}
