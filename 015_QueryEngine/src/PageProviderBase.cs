/*
 * Base for sources that fetch rows in batches and turn them into a row list and a column schema.
 * The constructor passes the provider to the registry under "pageprovider". Open drops cached
 * results and clears events in the registry's "statestore". GetRows pulls batches through
 * FetchBatch until one is non-empty or IsOpen turns false, caches the outcome in ResultPages and
 * returns that same list until Open runs again. The first pass also splits off "@isschema" rows or
 * builds a schema; later passes return raw batches.
 */
using System.Collections.Generic;

namespace QueryEngine
{
	using System.Collections.Generic;

	internal abstract class PageProviderBase : IDataSetSource, IStringSetter
	{
		public abstract bool IsOpen();

		public abstract string GetSourceName();

		protected internal PageProviderBase(OperationBase host, ConnectionBase resolver, IDocumentNode registry, ConnectionParams options, DbCommandRequest source, object state, int pageMode)
		{
			this.Host = host;
			this.Resolver = resolver;
			this.Options = options;
			this.Source = source;
			this.pageMode = pageMode;
			this.Registry = registry;
			this.state = state;
			this.Finished = false;
			this.StartTime = Clock.F();
			this.pendingNames = new Queue<string>();
			this.Registry.NZ("pageprovider", this);
		}

		public Off<IEntry> GetRowsCopy()
		{
			var result = this.DataRows;

			return result;
		}

		public ColumnSet GetCursor()
		{
			var result = this.Schema;

			return result;
		}

		public Off<IEntry> GetRows()
		{
			if (this.ResultPages != null)
			{
				return this.ResultPages;
			}

			Off<IEntry> batch = FetchBatch();

			// Finished is false only on the first pass; it becomes true after the first non-empty
			// batch or once the source closes.
			if (!(this.Finished))
			{
				// Each iteration rebuilds ResultPages from the current batch; an empty batch from
				// an open source leads to another FetchBatch and another pass.
				for (; ; )
				{
					bool hasTable = ConnectionHelper.OC(Source, Resolver);
					bool hasSchemaRows = this.HasDataRows(batch);

					if (hasSchemaRows)
					{
						// Schema entries are collected until a non-schema entry follows at least
						// one of them. For [S, S, D, S], DataRows gets [S, S] and rows gets [D,
						// S]. For [D, S, D], the first D goes to rows without ending the lead, S
						// goes to DataRows and the last D goes to rows.
						bool leading = true;
						this.DataRows = new Off<IEntry>();
						var rows = new Off<IEntry>();
						for (int i = 0; i < batch.S(); i++)
						{
							var entry = batch.PQ(i);
							if ((leading) && ((entry.hA("@isschema") == null) == false))
							{
								this.DataRows.Add(entry);
							}
							else
							{
								if ((this.DataRows.S() > 0))
								{
									leading = false;
								}
								rows.Add(entry);
							}
						}
						// The page mode picks the result: yAv.j gives an empty list, yAv.e keeps
						// only the first row (ResultPages stays null if there is none), and any
						// other mode keeps all rows. The branches below repeat this choice on the
						// whole batch.
						if (yAv.j(this.pageMode))
						{
							this.ResultPages = new Off<IEntry>();
						}
						else if (yAv.e(this.pageMode))
						{
							if ((rows != null) && (rows.S() > 0))
							{
								var firstRow = new Off<IEntry>();
								firstRow.Add(rows.PQ(0));
								this.ResultPages = firstRow;
							}
						}
						else
						{
							this.ResultPages = rows;
						}
					}
					else if (hasTable)
					{
						IQueryClause table = null;
						// Without a U() clause, the table is taken from the third part parsed out
						// of H(). Fewer than three parts, or a null clause, fall back to the name
						// "DUMMY".
						if (this.Source.M().U() == null)
						{
							var parser = new ReferenceParser(this.Source.M().H());
							var parts = Oyv.x(parser);
							if ((parts.Length >= 3))
							{
								table = new IQueryClause(parts[2]);
							}
						}
						else
						{
							table = this.Source.M().U().vK();
						}
						if ((table == null))
						{
							table = new IQueryClause("DUMMY");
						}
						// The values of t(), L() and a() go to BuildSchema as its catalog, schema
						// and table.
						this.Schema = this.BuildSchema(table.t(), table.L(), table.a(), batch);
						if (yAv.j(this.pageMode))
						{
							this.ResultPages = new Off<IEntry>();
						}
						else if (yAv.e(this.pageMode))
						{
							if ((batch != null) && (batch.S() > 0))
							{
								var firstRow = new Off<IEntry>();
								firstRow.Add(batch.PQ(0));
								this.ResultPages = firstRow;
							}
						}
						else
						{
							this.ResultPages = batch;
						}
					}
					else
					{
						if (yAv.j(this.pageMode))
						{
							this.ResultPages = new Off<IEntry>();
						}
						else if (yAv.e(this.pageMode))
						{
							if ((batch != null) && (batch.S() > 0))
							{
								var firstRow = new Off<IEntry>();
								firstRow.Add(batch.PQ(0));
								this.ResultPages = firstRow;
							}
						}
						else
						{
							this.ResultPages = batch;
						}
					}

					if (((batch != null) && (batch.S() > 0)))
					{
						this.Finished = true;
						break;
					}

					if ((IsOpen()))
					{
						batch = FetchBatch();
					}
					else
					{
						this.Finished = true;
						break;
					}
				} // end-for
			}
			else
			{
				// Later passes only skip empty batches while the source is open, and return the
				// last batch as is, with no schema split or page mode.
				for (; ; )
				{
					if ((batch != null) && (batch.S() > 0))
					{
						break;
					}
					if ((IsOpen()))
					{
						batch = FetchBatch();
					}
					else
					{
						break;
					}
				}

				ResultPages = batch;
			}
			return ResultPages;
		}

		protected internal abstract Off<IEntry> FetchBatch();

		protected internal static void Validate(ConnectionBase connection, IRowFetcher fetcher)
		{
			// Validate runs the fetch itself and discards the rows, while Collect only reads what
			// a prior Fetch gathered; both throw the first recorded error.
			var operation = new RetryingOperation(connection, fetcher);
			operation.Fetch();
			var errors = operation.GetErrors();
			if ((errors.S() > 0))
			{
				throw errors.PQ(0);
			}
		}

		protected internal Off<IEntry> Collect(RetryingOperation operation)
		{
			Off<IEntry> result = operation.GetFetched();
			var errors = operation.GetErrors();

			if ((errors.S() > 0))
			{
				throw errors.PQ(0);
			}
			return result;
		}

		public abstract void SetText(string text);
		protected internal static ConnectionParams CloneOptions(ConnectionParams options)
		{
			// Always returns a new instance, never the argument: an empty one for null, otherwise
			// one filled with each key and value from the original.
			if (options == null)
			{
				var result = new ConnectionParams();
				return result;
			}
			else
			{
				var copy = new ConnectionParams();
				var keys = options.H();
				while (keys.YK())
				{
					var key = keys.Yg();
					copy.S(key, options.S(key));
				}

				var result = copy;
				return result;
			}
		}

		protected internal bool HasDataRows(Off<IEntry> rows)
		{
			if (rows == null)
			{
				return false;
			}
			if ((rows.S() <= 0))
			{
				return false;
			}

			for (int i = 0; i < rows.S(); i++)
			{

				var entry = rows.PQ(i);
				// A ConnectionException from the lookup is swallowed and that entry counts as
				// unmarked, so the result is true only if some entry has a non-null "@isschema"
				// value.
				try
				{
					if ((entry.hA("@isschema") == null) == false)
					{
						return true;
					}
				}
				catch (ConnectionException)
				{
				}
			}
			return false;
		}

		public virtual void Open()
		{
			if ((this.ResultPages != null))
			{
				this.ResultPages = null;
			}
			var eventRegistry = (IEventRegistry)(this.Registry.hb("statestore"));
			if ((eventRegistry != null))
			{
				eventRegistry.ClearEvents();
			}
		}

		private ColumnSet BuildSchema(string catalog, string schema, string table, Off<IEntry> batch)
		{
			var parameters = Resolver.GetProcedureParameterSet(catalog, schema, table);
			var columns = new Off<ColumnDefinition>();
			var names = new Off<string>();
			for (int i = 0; i < parameters.k(); i++)
			{
				// Only parameter entries whose GetScale value is 6 become typed columns; their
				// names seed the duplicate check for the row-derived columns below.
				if ((parameters.GetScale(i) == 6))
				{
					var procedureName = parameters.GetProcedureName(i);
					var procedureSchema = parameters.GetSchemaName(i);
					var ownerName = parameters.GetOwnerName(i);
					var columnName = parameters.GetColumnName(i);
					var precision = parameters.GetPrecision(i);

					var maxLength = parameters.GetMaxLength(i); // columnsize
					var dataType = SchemaUtil.F(parameters.GetSize(i));

					columns.Add(SchemaUtil.P(procedureName, procedureSchema, ownerName, columnName, precision.ToString(), maxLength, dataType, false, true, null, "", "", "", false, null, false));
					names.Add(columnName);
				}
			}

			var catalogName = catalog;
			if ((catalogName == null))
			{
				catalogName = this.Resolver.GetConnectionName();
			}
			var schemaName = schema;
			if ((schemaName == null))
			{
				schemaName = this.Resolver.GetDatabaseName();
			}
			var ordinal = 0;

			var keys = (System.Collections.Hashtable)(null);

			// The first entry is cast to BagAdapter, so a batch of other entry types throws
			// InvalidCastException here. When hE() is true, its hm() keys define the columns
			// instead of the fields of every row.
			if (((batch != null) && (((batch.S() > 0))) && ((((BagAdapter)(object)batch.PQ(0))).hE() == true)))
			{
				keys = ((BagAdapter)(object)batch.PQ(0)).hm();
			}

			if ((keys != null))
			{
				var comparer = new HashtableKeyComparer(keys);
				comparer.V();
				for (int i = 0; i < comparer.k(); i++)
				{
					var key = comparer.S(i);
					if ((ContainsName(names, key) == false))
					{
						columns.Add(SchemaUtil.P(catalogName, schemaName, table, comparer.S(i), "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
						names.Add(key);
					}
				}
			}
			else if ((batch != null))
			{
				using (var enumerator = batch.d())
				{
					while (enumerator.MoveNext())
					{
						var entry = enumerator.get_Current();

						var fields = entry.hO();

						for (int fieldIndex = 0; fieldIndex < fields.Length; fieldIndex++)
						{
							var field = fields[fieldIndex];
							// keys is always null in this branch, so count comes from hQ. With the
							// cache enabled, count is reduced to 0 or 1, and 0 adds no column.
							int count = (keys == null) ? entry.hQ(field) : 1;
							if (Resolver.IsCacheEnabled())
							{
								count = (count > 0) ? 1 : 0;
							}
							// For a repeated field, e.g. "tag" with count 3, a group column "tag#"
							// is added, then three columns named "tag#" plus StringHelper.EQ of 1,
							// 2 and 3.
							if ((count > 1))
							{
								var groupName = field + "#";
								if ((ContainsName(names, groupName) == false))
								{
									columns.Add(SchemaUtil.P(catalogName, schemaName, table, groupName, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
									names.Add(groupName);
								}
							}
							for (int i = 0; i < count; i++)
							{
								string fieldName;
								if ((count > 1))
								{
									fieldName = field + "#" + StringHelper.EQ(i + 1);
								}
								else
								{
									fieldName = field;
								}
								// Names that match "rows@next" per mK never become columns.
								if ((StringHelper.mK(fieldName, "rows@next") == false))
								{
									if ((ContainsName(names, fieldName) == false))
									{
										columns.Add(SchemaUtil.P(catalogName, schemaName, table, fieldName, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
										names.Add(fieldName);
									}
								}
							}
						}
					}
				}
			}

			var columnSet = new ColumnSet(columns.a(typeof(ColumnDefinition)));
			return columnSet;
		}
		private bool ContainsName(Off<string> names, string name)
		{
			using (var enumerator = names.d())
			{
				while (enumerator.MoveNext())
				{
					var current = enumerator.get_Current();

					if ((StringHelper.mK(current, name)))
					{
						return true;
					}
				}
			}

			return false;
		}

		protected internal OperationBase Host;
		protected internal ConnectionBase Resolver;
		protected internal ConnectionParams Options;
		protected internal IDocumentNode Registry;
		protected internal object state;
		protected internal DbCommandRequest Source;
		protected internal int pageMode;
		protected internal int PageSize;
		protected internal long LastTick;
		protected internal long StartTime;
		protected internal bool Finished;
		protected internal Off<IEntry> ResultPages;
		protected internal Off<IEntry> DataRows;
		protected internal ColumnSet Schema;
		protected internal Queue<string> pendingNames;
	}
}
