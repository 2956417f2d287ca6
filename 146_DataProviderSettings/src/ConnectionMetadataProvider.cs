/*
 * Serves SELECT queries against named system metadata tables for one connection, which is kept
 * only when the supplied data source is a SageConnection. ExecuteSelect reads the table reference
 * from the parsed statement and looks up the matching SystemTable in a static cache that all
 * instances share, filled on demand by a lazily created SystemTableFactory. It then has that table
 * build its rows, passing this provider as the context. The tables cast the context back and call
 * GetContext to reach the connection.
 */
using System;

namespace DataProviderSettings
{
	internal class ConnectionMetadataProvider : MetadataContextBase, IScopeFactory
	{
		private static SystemTableFactory factory;

		private SageConnection connection;

		public ConnectionMetadataProvider(IDataSource jdbcConn) : base(jdbcConn, null)
		{
			// Any other IDataSource type leaves connection null, so GetContext and any
			// DefaultCursor built here receive null.
			if (jdbcConn is SageConnection)
			{
				this.connection = (SageConnection)jdbcConn;
			}
		}

		public void ApplyContext(IDataSource jdbcConn)
		{
			// A data source that is not a SageConnection is ignored and the previous connection is
			// kept.
			if (jdbcConn is SageConnection)
			{
				this.connection = (SageConnection)jdbcConn;
			}
		}

		public IEntryScope ValidateRequest(CommandRequest request)
		{
			IEntryScope hsp = new ModuleValidator(request);
			
			return hsp;
		}

		public IEntryScope GetDefaultResult(CommandRequest request)
		{
			IEntryScope hsp = new ConstantDataSource(DataSourceKind.Data);
			
			return hsp;
		}

		public IDataSource GetContext()
		{
			return this.connection;
		}

		/// <summary>
		/// Gets the columns for a supported metadata table.
		/// </summary>
		public override ColumnInfo[] GetColumnDefinitions(string catName, string schemaName, string tableName)
		{
			SystemTable mtd = ConnectionMetadataProvider.FindSystemTable(catName, schemaName, tableName);
			ColumnInfo[] mdc = mtd.GetColumns();
			
			return mdc;
		}

		public override IDocumentContext CreateReader(CommandRequest request)
		{
			IDocumentContext req = null;

			// A reader from azs.Vm takes precedence; a DefaultCursor over this connection is built
			// only when azs is unset or returns null.
			if (this.azs != null)
			{
				req = this.azs.Vm(request);
			}

			if (req == null)
			{
				req = new DefaultCursor(this.connection, request);
			}

			return req;
		}

		/// <summary>
		/// Executes a SELECT query against a metadata table.
		/// </summary>
		public override IRowSet ExecuteSelect(IDocumentContext request, ColumnBinder parameters, int maxRows)
		{
			ParsedStatement hsp = request.GetQuery().L();

			// Any statement without a select model is rejected with a 400 error before any table
			// lookup.
			if (hsp.AsSelectModel() == null)
			{
				throw fu.q(400, ErrorFactory.E("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}

			RestrictionBag query = hsp.AsSelectModel();

			ClientInfo tb = query.sK();
			ColumnInfo[] mdc;
			SystemTable mtd;
			RowList<IValueTree> res;

			// specials is attached to the plan on both return paths; it gets an entry only when a
			// table name is present and query.G() is non-empty.
			ColumnMap<string, ColumnSet> specials = new ColumnMap<string, ColumnSet>();
			if (tb != null && !KeywordHelper.Qk(tb.v()))
			{
				mdc = this.GetColumnDefinitions(tb.f(), tb.R(), tb.v());
				
				if (!KeywordHelper.Qk(query.G()))
				{
					specials.L(query.G().ToLower(), new ColumnSet(mdc));
				}
			}

			// With no table reference, or when Gk.L accepts maxRows, the plan carries an empty row
			// list and no BuildRows call is made.
			if (Gk.L(maxRows) || tb == null)
			{
				SelectPlan res0 = new SelectPlan(this.connection, query, new RowList<IValueTree>());
				res0.NV(specials);

				return res0;
			}

			// Returns the cached table for this name, or creates and caches one; the factory
			// throws for names it does not know.
			mtd = ConnectionMetadataProvider.FindSystemTable(tb.f(), tb.R(), tb.v());

			// Passing this lets the table cast the context back to ConnectionMetadataProvider and
			// read the connection through GetContext.
			res = mtd.BuildRows(this, query, parameters);

			SelectPlan res1 = new SelectPlan(this.connection, query, res);
			res1.NV(specials);

			return res1;
		}

		#region Metadata Internal

		/// <summary>
		/// Both statics are shared by every instance, so one SystemTable per name serves all
		/// connections; the tables shown read the connection from the context on each BuildRows
		/// call.
		/// </summary>
		private static object factoryLock = new object();
		private static RowList<SystemTable> systemTables = new RowList<SystemTable>();

		private static SystemTableFactory GetFactory()
		{
			// Double-checked locking: the unlocked test skips the lock once the factory exists,
			// and the test inside the lock keeps two threads from each creating one.
			if (ConnectionMetadataProvider.factory == null)
			{
				lock (ConnectionMetadataProvider.factoryLock)
				{
					if (ConnectionMetadataProvider.factory == null)
					{
						ConnectionMetadataProvider.factory = new SystemTableFactory();
					}
				}
			}

			return ConnectionMetadataProvider.factory;
		}

		/// <summary>
		/// Linear scan of the cache that compares each stored TableName with the requested name
		/// through nF; catName and schemaName reach only the factory.
		/// </summary>
		private static SystemTable FindSystemTable(string catName, string schemaName, string tableName)
		{
			SystemTable meta = null;

			for (int index = 0; index < ConnectionMetadataProvider.systemTables.sB(); index++)
			{
				SystemTable mte = ConnectionMetadataProvider.systemTables.Nx(index);
				if (KeywordHelper.nF(mte.TableName, tableName))
				{
					meta = mte;
					break;
				}
			}

			if (meta == null)
			{
				meta = ConnectionMetadataProvider.GetFactory().CreateSystemTable(catName, schemaName, tableName);

				ConnectionMetadataProvider.systemTables.Add(meta);
			}

			return meta;
		}

		#endregion
	}
}
