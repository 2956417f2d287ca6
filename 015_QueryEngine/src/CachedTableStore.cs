/*
 * Keeps named temporary tables in memory for one connection and runs select, insert, create, drop
 * and release statements against them. CreateCommandWith is the entry point: it routes each
 * statement to a matching method, and every table lookup goes through FindTable and the nested
 * TableEntryList. That list matches a name first on catalog, schema and name together, then on
 * name alone. Many catalog and transaction calls are forwarded to an optional wrapped transaction
 * and return empty or default values when there is none. The tables belong to each instance, but
 * SyncRoot and the value format are static and shared by all instances.
 */
using System;
using System.Globalization;

namespace QueryEngine
{
	/// <exclude/>
	///<summary>
	///Keeps temporary tables in memory and runs simple statements against them.
	///</summary>
	internal class CachedTableStore : ITransaction, IReaderFactory
	{
		/// <summary>
		/// Cast from the constructor's context. It supplies the type map and the settings, and it
		/// feeds projection and column binding when a select runs.
		/// </summary>
		private ConnectionBase connection;
		/// <summary>
		/// May be null, so each forwarding method checks it before use.
		/// </summary>
		private ITransaction transaction;
		private CachedTableStore.TableEntryList tables;
		/// <summary>
		/// Set from the connection's cache options. It makes the columnar insert path store
		/// NullMarker.Value instead of a null value.
		/// </summary>
		private bool useNullMarker = false;

		/// <summary>
		/// Static, so one lock is shared across every store instance; it guards changes to the
		/// table list and reads of a table's rows.
		/// </summary>
		private static object SyncRoot = new object();
		/// <summary>
		/// Read from configuration by the first constructor call that finds it null. Inserted
		/// parameters and filter parameters are both formatted with it under the current culture,
		/// so stored text and compared text come out alike.
		/// </summary>
		private static string valueFormat = null;

		public CachedTableStore(IConnectionContext context, ITransaction transaction)
		{
			if (valueFormat == null)
			{
				valueFormat = ConfigurationLookup.Instance.GetString(SettingKey.ValueFormat, ColumnSchema.DefaultFormat);
			}
			connection = (ConnectionBase)context;
			// Any entry equal to NULL_VALUE, ignoring case, turns the null marker on; the loop
			// stops at the first match.
			string[] options = connection.GetListSetting(SettingKey.CacheOptions);
			foreach (string option in options)
			{
				if (StringHelper.EqualsIgnoreCase("NULL_VALUE", option))
				{
					useNullMarker = true;
					break;
				}
			}
			this.transaction = transaction;
			tables = new CachedTableStore.TableEntryList();
		}

		public TypeMap GetTransactionInfo()
		{
			return connection.GetTypeMap();
		}

		public bool IsActive()
		{
			// With no wrapped transaction the store counts as active. The other defaults are
			// isolation level 0, empty arrays and, from CreateCommand, null.
			if (transaction != null)
				return transaction.IsActive();
			return true;
		}

		public void SetReadOnly(bool readOnly)
		{
			if (transaction != null)
				transaction.SetReadOnly(readOnly);
		}

		public void Detach()
		{
			if (transaction != null)
				transaction.Detach();
		}

		public void Suspend()
		{
			if (transaction != null)
				transaction.Suspend();
		}

		public void Resume()
		{
			if (transaction != null)
				transaction.Resume();
		}

		public int GetIsolationLevel()
		{
			if (transaction != null)
				return transaction.GetIsolationLevel();
			return 0;
		}

		public void SetTimeout(int timeout)
		{
			if (transaction != null)
				transaction.SetTimeout(timeout);
		}

		public void ReleaseSavepoint()
		{
		}

		public CatalogInfo[] GetLocks()
		{
			if (transaction != null)
				return transaction.GetLocks();
			return new CatalogInfo[0];
		}

		public CatalogItem[] GetProcedureList(string catalog)
		{
			if (transaction != null)
				return transaction.GetProcedureList(catalog);
			return new CatalogItem[0];
		}

		public MetadataRecord[] GetIndexList(string catalog, string schema, string table)
		{
			if (transaction != null)
				return transaction.GetIndexList(catalog, schema, table);
			return new MetadataRecord[0];
		}

		public MetadataRecord[] GetKeyList(string catalog, string schema, string table)
		{
			if (transaction != null)
				return transaction.GetKeyList(catalog, schema, table);
			return new MetadataRecord[0];
		}

		public ColumnDefinition[] GetColumnList(string catalog, string schema, string table)
		{
			// Answered from the cached table's own column definitions, not from the transaction.
			// An unknown table gives an empty array, and passing false means no table is created.
			SymbolTable entry = FindTable(new IQueryClause(catalog, schema, table), false);
			if (entry == null)
				return new ColumnDefinition[0];
			return entry.ToItemArray();
		}

		public IndexSchemaRow[] GetConstraintList(string catalog, string schema, string table)
		{
			if (transaction != null)
				return transaction.GetConstraintList(catalog, schema, table);
			return new IndexSchemaRow[0];
		}

		public ProcedureInfo[] GetPrivilegeList(string catalog, string schema, string table)
		{
			if (transaction != null)
				return transaction.GetPrivilegeList(catalog, schema, table);
			return new ProcedureInfo[0];
		}

		public ProcedureParameterInfo[] GetSequenceList(string catalog, string schema, string table)
		{
			if (transaction != null)
				return transaction.GetSequenceList(catalog, schema, table);
			return new ProcedureParameterInfo[0];
		}

		public IResultSet CreateCommand(DbCommandRequest request)
		{
			if (transaction != null)
				return transaction.CreateCommand(request);
			return null;
		}

		public IResultSet CreateCommandWith(DbCommandRequest request, ParameterList parameters, int timeout)
		{
			ColumnCheck statement = request.GetStatement();
			int count = 0;
			IResultSet result;
			// Select is checked first. Every other kind returns a count result, and only insert
			// sets the count (to 1); create, drop, release and unrecognized statements all report
			// 0.
			if (statement.GetSelect() != null)
			{
				result = ExecuteQuery(statement, parameters);
			}
			else
			{
				if (statement.GetInsert() != null)
				{
					count = ExecuteInsert(statement.GetInsert(), parameters);
				}
				else if (statement.GetCreate() != null)
				{
					CreateTable(statement.GetCreate());
				}
				else if (statement.GetDrop() != null)
				{
					RemoveTable(statement.GetDrop());
				}
				else if (statement.GetRelease() != null)
				{
					ReleaseTable(statement.GetRelease());
				}
				result = CreateCountResult(count);
			}
			return result;
		}

		/// <summary>
		/// Statements change the in-memory tables as they run. Commit, Rollback and Savepoint do
		/// nothing and are not forwarded to the wrapped transaction.
		/// </summary>
		public void Commit()
		{
		}

		public void Rollback()
		{
		}

		public void Savepoint()
		{
		}

		public ITransaction Begin()
		{
			// Returns the wrapped transaction itself, which may be null.
			return transaction;
		}

		public void Dispose2()
		{
		}

		public void ClearTables()
		{
			tables.ClearEntries();
		}

		public IEntry[] LoadRows(IQueryClause name)
		{
			// An unknown name yields an empty array; no table is created.
			SymbolTable table = FindTable(name, false);
			if (table == null)
				return new IEntry[0];
			TypedList<IEntry> rows = table.CopyEntries();
			return rows.ToArray();
		}

		public int PrepareTable(SymbolTable table, IReferenceList<INode> columns, NodeList values, int mode)
		{
			// A table with no lookup yet gets every listed column registered and then takes the
			// resulting lookup. With a lookup already present, only mode 0 adds new columns to it;
			// any other mode leaves the columns as they are.
			ConnectionParams lookup = table.GetLookup();
			if (lookup == null)
			{
				lookup = AddColumns(table, columns);
			}
			else if (mode == 0)
			{
				int count = columns.Count();
				for (int index = 0; index < count; index++)
				{
					table.TryAddNamed(columns.Get(index));
				}
			}
			// The values are wrapped in a record bound to the table's lookup, so each value is
			// read by the position the lookup gives its column.
			IEntry entry = new BagAdapter(new ResultRecord("", new CommandArgs(false, lookup, values, (NodeList)null)), true);
			table.AppendEntry(entry);
			return 1;
		}

		public SymbolTable CreateReader(IQueryClause name)
		{
			return FindTable(name, false);
		}

		public SymbolTable GetOrCreateTable(IQueryClause name, bool create)
		{
			return FindTable(name, create);
		}

		public bool ContainsTable(SymbolTable table)
		{
			return tables.RemoveEntry(table);
		}

		public void RemoveTable(RemoveRequest request)
		{
			IQueryClause name = request.GetTable();
			lock (SyncRoot)
			{
				// A name that is not present is ignored silently. Removal uses the same two-step
				// name matching as FindTable.
				if (tables.ContainsEntry(name))
				{
					tables.RemoveByKey(name);
				}
			}
		}

		public void ReleaseTable(IBulkDelete request)
		{
			IQueryClause name = request.GetTable();
			lock (SyncRoot)
			{
				if (tables.ContainsEntry(name))
				{
					SymbolTable table = tables.FindEntry(name);
					if (table != null)
					{
						// Release keeps the table and its column definitions and drops only the
						// rows.
						table.ClearEntries();
					}
				}
			}
		}

		public void CreateTable(ConnectionOption request)
		{
			IQueryClause name = request.GetTable();
			// An existing name throws unless IF NOT EXISTS is given. In that case the method
			// returns and leaves the existing table and its columns unchanged.
			if (tables.ContainsEntry(name) && !request.IsIfNotExists())
			{
				throw ErrorFactory.CreateException("ExecuteException", "The table [{0}] already exists.", new object[] { name.GetName() });
			}
			if (tables.ContainsEntry(name))
			{
				return;
			}
			TypedList<ColumnDefinition> columns = new TypedList<ColumnDefinition>();
			int ordinal = 0;
			IReferenceEnumerator<global::ColumnDefinition> enumerator = request.GetColumns().Enumerate();
			try
			{
				while (enumerator.MoveNext())
				{
					global::ColumnDefinition definition = enumerator.Current;
					// Ordinals run 0, 1, 2 in declaration order. Nullability is stored as the text
					// "true" or "false".
					ColumnDefinition column = SchemaUtil.CreateColumn(null, null, name.GetName(), definition.Name, definition.DataType, ordinal++, definition.GetLength(), definition.Precision, false, definition.IsNullable ? "true" : "false", "", "", definition.DefaultValue, false, "false", false);
					columns.Add(column);
				}
			}
			finally
			{
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}
			AddTable(new SymbolTable(name, columns));
		}

		private void AddTable(SymbolTable table)
		{
			lock (SyncRoot)
			{
				tables.AddEntry(table);
			}
		}

		private IResultSet ExecuteQuery(ColumnCheck statement, ParameterList parameters)
		{
			ColumnDef select = statement.GetSelect();
			string alias = select.GetAlias();
			TypedList<IEntry> rows = new TypedList<IEntry>();
			ColumnDefinition[] columns = null;
			lock (SyncRoot)
			{
				// Rows and columns are read under the lock. Filtering, compiling and binding run
				// after it is released.
				SymbolTable table = FindTable(select.GetTable(), false);
				if (table != null)
				{
					rows = table.CopyEntries();
					columns = table.ToItemArray();
				}
			}
			// An unknown table gives an empty column list and no rows, so the select returns an
			// empty result instead of failing.
			if (columns == null)
			{
				columns = new ColumnDefinition[0];
			}
			rows = FilterRows(rows, select.GetWhere(), parameters);
			AliasMap<string, ColumnSet> aliases = new AliasMap<string, ColumnSet>();
			// The alias is lowercased as the key through which the compiler and the binder resolve
			// the select's columns.
			aliases.Add(alias.ToLower(), new ColumnSet(columns));
			ProjectionBuilder builder = new ProjectionBuilder(connection);
			builder.BuildFromSource(statement, aliases);
			ColumnCheck compiled = QueryCompiler.Compile(statement, aliases, (CommandBase)null);
			QueryColumnBinder binder = new QueryColumnBinder(connection, builder, null, null, select.GetAlias(), aliases);
			compiled.GetSelect().Accept(binder);
			return new ResultReaderWrapper(new CachedResultSet(rows, (ColumnSpec)compiled.GetSelect(), (IProviderContext)connection, (CommandBase)null));
		}

		private int ExecuteInsert(IBulkInsert insert, ParameterList parameters)
		{
			// Read from global configuration on each insert. It chooses between the positional
			// path and the session-entry path below.
			bool indexed = ConfigurationLookup.Instance.GetBool(SettingKey.ColumnarCache, false);
			IEntry session = null;
			TypedList<string> names = new TypedList<string>(insert.GetColumns().Count());
			int paramIndex;
			string value;
			if (indexed)
			{
				// The table is created if missing, and the insert's columns are registered before
				// the values array is sized, so LookupCount already includes them.
				SymbolTable table = FindTable(insert.GetTable(), true);
				IReferenceList<INode> columns = insert.GetColumns();
				int count = columns.Count();
				for (int index = 0; index < count; index++)
				{
					table.TryAddNamed(columns.Get(index));
				}
				paramIndex = 0;
				// Values are stored by each column's lookup position, not by insert order.
				// Example: lookup (a, b, c) with INSERT (c, a) puts c's value at 2 and a's at 0,
				// leaving 1 unset.
				NodeList values = new NodeList(table.LookupCount());
				values.SetSize(table.LookupCount());
				for (int index = 0; index < count; index++)
				{
					INode column = columns.Get(index);
					int position = table.IndexOf(column.GetName());
					ParameterMarker marker = (ParameterMarker)column.GetValue();
					// Only parameter markers use up parameters, in order. Example: INSERT (a, b,
					// c) VALUES (?, 'x', ?) binds a to parameter 0 and c to parameter 1.
					if (marker.IsParameter())
					{
						// Throws when parameters run out or when the slot holds null.
						if (paramIndex >= parameters.Count())
						{
							throw new ConnectionException("EvdeFenStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", new object[] { marker.GetName() }));
						}
						QueryParameter2 parameter = parameters.Get(paramIndex++);
						if (parameter == null)
						{
							throw new ConnectionException("EvdeFenStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", new object[] { marker.GetName() }));
						}
						value = ColumnSchema.FormatValue(parameter.GetValue(), null, valueFormat, CultureInfo.CurrentCulture);
					}
					else
					{
						ColumnSchema literal = column.GetLiteral();
						if (literal.GetKind() == LiteralKind.Null)
							value = null;
						else
							value = literal.GetText(null);
					}
					// Without the NULL_VALUE option a null value is stored as null.
					if (useNullMarker && value == null)
					{
						value = NullMarker.Value;
					}
					values.Set(position, value);
				}
				// Mode 0 lets PrepareTable add these columns to a lookup that already exists.
				PrepareTable(table, insert.GetColumns(), values, 0);
			}
			else
			{
				// Here the row is a session entry keyed by column name, and the table's column
				// names are added from this insert.
				session = ConfigurationFactory.CreateSession();
				paramIndex = 0;
				IReferenceEnumerator<INode> enumerator = insert.GetColumns().Enumerate();
				try
				{
					while (enumerator.MoveNext())
					{
						INode column = enumerator.Current;
						bool isNull = false;
						if (((ParameterMarker)column.GetValue()).IsParameter())
						{
							QueryParameter2 parameter = parameters.Get(paramIndex++);
							value = ColumnSchema.FormatValue(parameter.GetValue(), null, valueFormat, CultureInfo.CurrentCulture);
							if (parameter.GetValue() == null)
								isNull = true;
						}
						else
						{
							ColumnSchema literal = column.GetLiteral();
							value = literal.GetText(null);
							if (literal.GetKind() == LiteralKind.Null)
								isNull = true;
						}
						string name = StringHelper.Unquote(column.GetName(), true);
						// A null is recorded under the key "null:" plus the unquoted name, set to
						// "true", instead of as a value under the name. Example: a null Qty sets
						// "null:Qty" to "true". The name is still added to the column list.
						if (isNull)
						{
							session.SetValue("null:" + name, "true");
							names.Add(name);
						}
						else
						{
							session.SetValue(name, value);
							names.Add(name);
						}
					}
				}
				finally
				{
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}
				lock (SyncRoot)
				{
					// Finding or creating the table, adding the names and appending the row all
					// happen under the shared lock.
					SymbolTable table = FindTable(insert.GetTable(), true);
					table.AddWords(names);
					table.AppendEntry(session);
				}
			}
			return 1;
		}

		private SymbolTable FindTable(IQueryClause name, bool create)
		{
			// With create true, an unknown name produces a table with no column definitions, which
			// is added to the list. Callers then register columns through TryAddNamed or AddWords.
			if (tables.ContainsEntry(name))
			{
				return tables.FindEntry(name);
			}
			if (!create)
			{
				return null;
			}
			SymbolTable table = new SymbolTable(name, null);
			tables.AddEntry(table);
			return table;
		}

		private ITransport CreateCountResult(int count)
		{
			return new CountCursor(count);
		}

		private TypedList<IEntry> FilterRows(TypedList<IEntry> rows, OrderSpec filter, ParameterList parameters)
		{
			// Builds a new list and keeps the input order of the rows that pass.
			TypedList<IEntry> result = new TypedList<IEntry>();
			ItemEnumerator<IEntry> enumerator = rows.Enumerate();
			try
			{
				while (enumerator.MoveNext())
				{
					IEntry row = enumerator.Current;
					if (MatchesFilter(row, (ITerm)filter, parameters))
					{
						result.Add(row);
					}
				}
			}
			finally
			{
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}
			return result;
		}

		private bool MatchesFilter(IEntry row, ITerm filter, ParameterList parameters)
		{
			if (filter is IPairTerm)
			{
				IPairTerm compound = (IPairTerm)filter;
				// And and Or recurse into both sides with short-circuiting, so nested trees are
				// evaluated depth-first.
				if (compound.GetOperator() == FilterOperator2.And)
				{
					return MatchesFilter(row, compound.GetLeft(), parameters) && MatchesFilter(row, compound.GetRight(), parameters);
				}
				if (compound.GetOperator() == FilterOperator2.Or)
				{
					return MatchesFilter(row, compound.GetLeft(), parameters) || MatchesFilter(row, compound.GetRight(), parameters);
				}
			}
			else if (filter is ISpanTerm)
			{
				ISpanTerm comparison = (ISpanTerm)filter;
				// A comparison with an IGroupTerm on either side cannot be evaluated here and
				// throws.
				if (comparison.GetLeft() is IGroupTerm || comparison.GetRight() is IGroupTerm)
				{
					throw ErrorFactory.CreateException("", "This query expression is not supported.", new object[0]);
				}
				string expected;
				try
				{
					// The expected text is the bound parameter, formatted like inserted values;
					// failing that, it is the right side's literal text.
					QueryParameter2 parameter = ConnectionHelper.FindParameter(parameters, comparison.GetParameterRef());
					if (parameter != null)
					{
						expected = ColumnSchema.FormatValue(parameter.GetValue(), null, valueFormat, CultureInfo.CurrentCulture);
					}
					else
					{
						expected = comparison.GetRight() == null ? null : comparison.GetRight().GetLiteral().GetText(null);
					}
				}
				catch (Exception)
				{
					// Any failure while resolving the expected value makes it null. The comparison
					// then keeps only rows whose column value is null.
					expected = null;
				}
				string columnName = StringHelper.Unquote(comparison.GetColumnName(), true);
				string actual = null;
				try
				{
					// A ConnectionException from the row leaves actual null, so a column the row
					// lacks behaves like a null value.
					actual = row.GetValue(columnName);
				}
				catch (ConnectionException)
				{
				}
				if (expected == null)
				{
					return actual == null;
				}
				// Both sides are compared as text through TextUtil.AreEqual.
				return TextUtil.AreEqual(expected, actual);
			}
			// Any other term counts as a match, including a null filter (no WHERE clause) and a
			// pair whose operator is neither And nor Or.
			return true;
		}

		private ConnectionParams AddColumns(SymbolTable table, IReferenceList<INode> columns)
		{
			IReferenceEnumerator<INode> enumerator = columns.Enumerate();
			try
			{
				while (enumerator.MoveNext())
				{
					table.TryAddNamed(enumerator.Current);
				}
			}
			finally
			{
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}
			// Returns the lookup the table has after every column is registered.
			return table.GetLookup();
		}

		internal sealed class TableEntryList
		{
			private TypedList<SymbolTable> entries = new TypedList<SymbolTable>();

			public bool ContainsEntry(IQueryClause name)
			{
				return FindEntry(name) != null;
			}

			public SymbolTable FindEntry(IQueryClause name)
			{
				// A null name never matches.
				if (name == null)
				{
					return null;
				}
				ItemEnumerator<SymbolTable> enumerator = entries.Enumerate();
				try
				{
					// First pass: catalog, schema and name must all match, ignoring case. This
					// full match wins when two tables share a name.
					while (enumerator.MoveNext())
					{
						SymbolTable table = enumerator.Current;
						if (SameName(table.GetHost(), name))
						{
							return table;
						}
					}
				}
				finally
				{
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}
				// Second pass: name only. Example: stored ("a", "s", "Orders") looked up as ("b",
				// "s", "ORDERS") fails the first pass on catalog and is found here.
				enumerator = entries.Enumerate();
				try
				{
					while (enumerator.MoveNext())
					{
						SymbolTable table = enumerator.Current;
						if (StringHelper.EqualsIgnoreCase(table.GetHost().GetName(), name.GetName()))
						{
							return table;
						}
					}
				}
				finally
				{
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}
				return null;
			}

			public void AddEntry(SymbolTable table)
			{
				entries.Add(table);
			}

			public bool RemoveEntry(SymbolTable table)
			{
				return entries.Remove(table);
			}

			/// <summary>
			/// Uses the same two passes as FindEntry and removes at most one table, the first one
			/// matched.
			/// </summary>
			public void RemoveByKey(IQueryClause name)
			{
				if (name == null)
				{
					return;
				}
				int found = -1;
				for (int index = 0; index < entries.GetCount(); index++)
				{
					if (SameName(entries.GetAt(index).GetHost(), name))
					{
						found = index;
						break;
					}
				}
				if (found == -1)
				{
					for (int index = 0; index < entries.GetCount(); index++)
					{
						if (StringHelper.EqualsIgnoreCase(entries.GetAt(index).GetHost().GetName(), name.GetName()))
						{
							found = index;
							break;
						}
					}
				}
				if (found != -1)
				{
					entries.RemoveAt(found);
				}
			}

			public void ClearEntries()
			{
				entries.Clear();
			}

			private bool SameName(IQueryClause first, IQueryClause second)
			{
				return StringHelper.EqualsIgnoreCase(first.GetCatalog(), second.GetCatalog())
					&& StringHelper.EqualsIgnoreCase(first.GetSchema(), second.GetSchema())
					&& StringHelper.EqualsIgnoreCase(first.GetName(), second.GetName());
			}
		}
	}
}
