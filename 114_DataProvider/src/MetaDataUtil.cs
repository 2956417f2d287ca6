/*
 * Provides a cursor base that builds column metadata from a cache scope and reads values by type
 * code, a query rewriter that gives every table column a short alias unique within its table, and
 * visitors that bind query columns to metadata taken from schema rows or an IDataReader schema
 * table. It also holds commands that fill, read and query a cache database through a CacheSession.
 * ColumnNameNormalizer keeps its aliases table across rewrites, so an alias is resolved once per
 * table and column and is then reused. CreateCacheCommand stores its session in
 * DatabaseCache.metadataDatabase, which ReadCacheCommand uses outside offline and autocache modes.
 * QueryCacheCommand must run PrepareCache before CreateResult, because CreateResult reads the
 * CacheKey computed there.
 */
using System;
using System.Data;
using System.Linq;

namespace DataProvider
{
	/// <summary>
	/// Subclasses supply navigation and the real ReadRaw. The base ReadRaw returns null, so the
	/// base value accessors yield null until ReadRaw is overridden.
	/// </summary>
	internal abstract class CachedResultBase : IRecordCursor
	{
		protected internal MongoConnection Options;
		protected internal StatementBase Source;
		protected internal CacheScope Connection;
		protected internal ColumnInfo[] Columns;
		protected internal ProviderOptions2 Metadata;
		protected internal ValueConverter PrimaryState;
		protected internal ValueConverter SecondaryState;
		/// <summary>
		/// Null means no error code is ignored, an empty array means every code is ignored, and any
		/// other array lists the codes that IsIgnored accepts.
		/// </summary>
		protected internal int[] IgnoredTypeErrors;

		public abstract bool MovePrevious();
		public abstract bool MoveNext();
		public abstract bool MoveAbsolute(int position);
		public abstract int GetDepth();
		public abstract CachedResultBase Clone();
		public abstract void SetOptions(FilterSpec options);

		protected internal CachedResultBase(CacheScope scope, MongoConnection connection, StatementBase statement)
		{
			this.Connection = scope;
			this.Options = connection;
			this.Source = statement;
			this.IgnoredTypeErrors = null;
			if (this.Options != null)
			{
				this.PrimaryState = this.Options.GetServerCulture();
				this.SecondaryState = this.Options.GetColumnCulture();
				string ignoredSetting = this.Options.GetSetting("ignoretypeerrors");
				// The "ignoretypeerrors" setting is split on commas only when NameUtil.qp returns
				// false for it; otherwise the array stays null.
				if (!NameUtil.qp(ignoredSetting))
				{
					string[] parts = NameUtil.Tg(ignoredSetting, ',');
					this.IgnoredTypeErrors = new int[parts.Length];
					for (int i = 0; i < parts.Length; ++i)
					{
						string part = parts[i];
						// A "*" anywhere in the list discards the codes parsed before it. For
						// example, "12,*" ends as an empty array, which means ignore all.
						if (part.Equals("*"))
						{
							this.IgnoredTypeErrors = new int[0];
							break;
						}
						this.IgnoredTypeErrors[i] = ResultMapper2.f(part);
					}
				}
				this.Metadata = this.Options.GetNativeDriver();
			}
			else
			{
				// With no connection, both converters fall back to ValueConverter.avf, and
				// Metadata and IgnoredTypeErrors stay null.
				this.PrimaryState = ValueConverter.avf;
				this.SecondaryState = ValueConverter.avf;
			}
			// A null scope gives zero columns, so Columns becomes an empty array rather than null.
			Collection<ColumnDefinition> columns = (this.Connection == null) ? new Collection<ColumnDefinition>() : this.Connection.GetColumns();
			this.Columns = new ColumnInfo[columns.GetCount()];
			for (int i = 0; i < columns.GetCount(); ++i)
			{
				ColumnDefinition column = columns.GetAt(i);
				ColumnInfo info = column.GetScope().W();
				TableRef table = column.GetTableRef();
				string name = info.I();
				string alias = (table == null) ? null : table.GetAlias();
				this.Columns[i] = new ColumnInfo(i, ResultMapper2.f(name, alias, info.X(), info.C()), name, alias, info);
			}
		}

		/// <summary>
		/// Leaves every field at its default; CopyTo is the shown way to fill them afterwards.
		/// </summary>
		protected internal CachedResultBase()
		{
		}

		public ColumnInfo[] GetColumns()
		{
			ColumnInfo[] columns = this.Columns;
			return columns;
		}

		/// <summary>
		/// Only the scope reference is dropped, so Columns and the converters stay readable after
		/// Close.
		/// </summary>
		public virtual void Close()
		{
			this.Connection = null;
		}

		public object GetTypedValue(int index, int type)
		{
			object value = this.ReadValue(index, type);
			return value;
		}

		public object GetValue(int index)
		{
			object value = this.ReadColumnValue(index);
			return value;
		}

		/// <summary>
		/// The caller picks the type code; a size is looked up from column.v() only for codes 7, 8
		/// and 15. A negative index or null Columns skips the lookup, and ReadRaw then gets size 0.
		/// </summary>
		public virtual object ReadValue(int index, int type)
		{
			int size = 0;
			if (index > -1 && this.Columns != null)
			{
				switch (type)
				{
					case 7:
					case 8:
					case 15:
					{
						ColumnInfo column = this.Columns[index];
						size = column.v();
						break;
					}
					default:
						break;
				}
			}
			object value = this.ReadRaw(index, type, size);
			return value;
		}

		public virtual object ReadColumnValue(int index)
		{
			// The type stays 16 only when the index is negative or Columns is null; otherwise the
			// column's p() value replaces it. For example, p() returning 15 also pulls the size
			// from v().
			int type = 16;
			int size = 0;
			if (index > -1 && this.Columns != null)
			{
				ColumnInfo column = this.Columns[index];
				type = column.p();
				switch (type)
				{
					case 7:
					case 8:
					case 15:
						size = column.v();
						break;
					default:
						break;
				}
			}
			object value = this.ReadRaw(index, type, size);
			return value;
		}

		public virtual int GetResultIndex()
		{
			int index = -1;
			return index;
		}

		public virtual int GetColumnCount()
		{
			int count = this.Columns.Length;
			return count;
		}

		public CacheScope GetConnection()
		{
			CacheScope scope = this.Connection;
			return scope;
		}

		/// <summary>
		/// With IgnoredTypeErrors {3, 5}, code 5 returns true at the first match and code 4 falls
		/// through to false after scanning both entries.
		/// </summary>
		protected internal bool IsIgnored(int errorCode)
		{
			bool ignored;
			if (this.IgnoredTypeErrors == null)
			{
				ignored = false;
			}
			else if (this.IgnoredTypeErrors.Length == 0)
			{
				ignored = true;
			}
			else
			{
				int[] codes = this.IgnoredTypeErrors;
				int count = codes.Length;

				for (int i = 0; i < count; ++i)
				{
					int code = codes[i];
					if (code == errorCode)
					{
						ignored = true;
						return ignored;
					}
				}

				ignored = false;
			}

			return ignored;
		}

		protected internal virtual object ReadRaw(int index, int type, int size)
		{
			object value = null;
			return value;
		}

		public virtual int GetFieldCount()
		{
			int count = 0;
			return count;
		}

		/// <summary>
		/// Columns, Metadata, Source, Options and Connection are shared by reference. Each non-null
		/// converter is replaced by its W() result. IgnoredTypeErrors is not copied, so the target
		/// keeps its own value.
		/// </summary>
		protected internal virtual void CopyTo(CachedResultBase target)
		{
			target.Options = this.Options;
			target.Source = this.Source;
			target.Connection = this.Connection;
			target.Columns = this.Columns;
			target.Metadata = this.Metadata;
			if (this.PrimaryState != null)
			{
				target.PrimaryState = this.PrimaryState.W();
			}

			if (this.SecondaryState != null)
			{
				target.SecondaryState = this.SecondaryState.W();
			}

		}
	}

	/// <summary>
	/// Rewrites table columns to aliases built by ResolveColumnName and remembers each one under a
	/// key made by NameUtil.qd from the table's full name plus "[column]".
	/// </summary>
	internal class ColumnNameNormalizer : QueryRewriter
	{
		/// <summary>
		/// Set through SetIgnoreCase; when true, ResolveColumnName strips every letter listed in
		/// Vowels, in either case.
		/// </summary>
		private bool stripVowels;
		/// <summary>
		/// Because ResolveColumnName decrements this before testing it, values 0 and 1 disable
		/// truncation.
		/// </summary>
		private int maxLength;
		private TypedHashtable<string, string> aliases;
		private static string[] Vowels = new string[]{"a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y"};

		public ColumnNameNormalizer()
		{
			this.aliases = new TypedHashtable<string, string>();
		}

		public void SetMaxLength(int length)
		{
			this.maxLength = length;
		}

		public void SetIgnoreCase(bool value)
		{
			this.stripVowels = value;
		}

		protected override ColumnDefinition RewriteFromItem(ColumnDefinition column)
		{
			ColumnDefinition result;
			if (column is SourceMapping)
			{
				TableRef tableRef = column.GetTableRef();
				// The table is looked up in the current node by the column's table name, or by
				// null when the column has no table reference.
				TableRef table = this.currentNode.FindTable(tableRef == null ? null : tableRef.GetTableName());
				string name = column.GetName();
				string key = NameUtil.qd(table.GetFullName() + "[" + name + "]");
				string alias;
				// Reusing the stored alias gives the same column the same alias wherever it
				// appears in the statement.
				if (this.aliases.ContainsKey(key))
				{
					alias = this.aliases.Lookup(key);
				}
				else
				{
					alias = ResolveColumnName(this.aliases, table, name, this.maxLength, this.stripVowels);
					// Storing the alias right away lets later HasConflict calls see it, so the
					// next column of the same table cannot take it.
					this.aliases.Replace(key, alias);
				}

				SourceMapping mapping;
				// Only columns in the current node's column list keep their own alias in the new
				// mapping.
				if (this.currentNode.GetColumns().IndexOf(column) > -1)
				{
					mapping = new SourceMapping(column.GetTableRef(), alias, column.GetAlias(), column.GetParent());
				}
				else
				{
					mapping = new SourceMapping(column.GetTableRef(), alias, column.GetParent());
				}

				result = mapping;
			}
			else if (column is ColumnExpression)
			{
				// A subquery column is cloned and rewritten recursively. The original column is
				// returned when RewriteStatement reports no change.
				SourceNode2 source = (SourceNode2)((SubqueryExpression)column.GetInner()).GetQuery().Clone();
				bool rewritten = this.RewriteStatement(new CommandText((CacheScope)source));
				if (rewritten)
				{
					result = new ColumnExpression(column.GetAlias(), new SubqueryExpression(source));
				}
				else
				{
					result = column;
				}
			}
			else
			{
				result = base.RewriteFromItem(column);
			}

			return result;
		}

		/// <summary>
		/// For example, "Address" with avoidVowels set becomes "ddrss". With maxAliasLength 4, the
		/// limit drops to 3, and because 5 &gt; 3 the alias goes through
		/// ColumnDefinitionBuilder.W(alias, 0, 3) before the conflict check.
		/// </summary>
		public static string ResolveColumnName(TypedHashtable<string, string> hashtable, TableRef columnName, string columnAlias, int maxAliasLength, bool avoidVowels)
		{
		  string alias = columnAlias;
		  if (avoidVowels)
		  {
		    string[] vowels = Vowels;

		    for (int i = 0; i < vowels.Length; ++i)
		    {
		      string vowel = vowels[i];
		      alias = alias.Replace(vowel, "");
		    }
		  }

		  // The decremented limit is also what ResolveConflict receives, so both steps use the
		  // same bound.
		  --maxAliasLength;
		  if (maxAliasLength > 0 && alias.Length > maxAliasLength)
		  {
		    alias = ColumnDefinitionBuilder.W(alias, 0, maxAliasLength);
		  }

		  if (HasConflict(hashtable, columnName, alias))
		  {
		    alias = ResolveConflict(hashtable, columnName, alias, maxAliasLength);
		    if (alias == null)
		    {
		      // The error names the alias the caller passed in, not the stripped or shortened one.
		      throw new DataAccessException("ColumnNameNormalizer", NameUtil.aa("Can not resolve the conflicted column \'{0}\'.", new string[]{columnAlias}));
		    }
		  }

		  return alias;
		}

		/// <summary>
		/// A conflict needs a stored alias that matches under NameUtil.TF and a key longer than the
		/// table prefix whose leading part matches that prefix. Aliases from other tables therefore
		/// never conflict. A null hashtable never conflicts.
		/// </summary>
		private static bool HasConflict(TypedHashtable<string, string> hashtable, TableRef columnTable, string columnAlias)
		{
		  if (hashtable != null)
		  {
		    // The prefix is built the same way as the keys in RewriteFromItem, so it matches only
		    // the entries of this table.
		    string k = NameUtil.qd(columnTable.GetFullName() + "[");
		    ItemEnumerator iterator = hashtable.KeyList();

		    while (iterator.PR())
		    {
		      string key = (string)iterator.Pa();
		      string v = hashtable.Lookup(key);
		      if (NameUtil.TF(columnAlias, v) && key.Length > k.Length)
		      {
		        string pre = ColumnDefinitionBuilder.W(key, 0, k.Length);
		        if (NameUtil.TF(k, pre))
		        {
		          return true;
		        }
		      }
		    }
		  }

		  return false;
		}

		/// <summary>
		/// Drops the last character and appends 0, 1, 2 and so on, where l is the room left for
		/// digits. Example with limit 3 and alias "ddr": c is "dd" and l is 1, so dd0 to dd9 are
		/// tried; 10 needs two digits, so the search restarts from "dd" with c "d", trying d0 to
		/// d99. Returns null once NameUtil.qp is true for the alias.
		/// </summary>
		private static string ResolveConflict(TypedHashtable<string, string> hashtable, TableRef columnTable, string columnAlias, int maxAliasLength)
		{
		  if (NameUtil.qp(columnAlias))
		  {
		    return null;
		  }
		  else
		  {
		    string c = ColumnDefinitionBuilder.W(columnAlias, 0, columnAlias.Length - 1);
		    // A limit of zero or less leaves the digit room at int.MaxValue, so the loop ends only
		    // when a free name is found.
		    int l = maxAliasLength > 0 ? maxAliasLength - c.Length : int.MaxValue;

		    for (int n = 0; true; ++n)
		    {
		      if (string.Concat(new object[] {n}).Length > l)
		      {
		        return ResolveConflict(hashtable, columnTable, c, maxAliasLength);
		      }

		      if (!HasConflict(hashtable, columnTable, string.Concat(new object[] {c, n})))
		      {
		        return string.Concat(new object[] {c, n});
		      }
		    }
		  }
		}
	}

	/// <summary>
	/// Resolves each visited query column against Schema. Visits of tables, scopes and joins do
	/// nothing.
	/// </summary>
	internal class QueryMetadataSchema : IVisitor
	{
		private ItemList<IPropertyBag> propertyRows;
		private string tableName;
		protected internal ScriptText Schema;

		/// <summary>
		/// With null schemaRows, Schema and the table name both stay null and defaultTable is not
		/// used.
		/// </summary>
		public QueryMetadataSchema(MongoConnection connection, string defaultTable, ItemList<IPropertyBag> properties, ItemList<IPropertyBag> schemaRows)
		{
			this.propertyRows = properties;
			string table = null;
			if (schemaRows != null)
			{
				// The loop stops at the first row whose TableName value is non-null.
				for (int h = 0; h < schemaRows.G(); ++h)
				{
					if (table == null)
					{
						table = schemaRows.iJ(h).cg("TableName");
					}
					else
					{
						break;
					}
				}

				// When NameUtil.qp returns true for the found name, defaultTable replaces it.
				if (NameUtil.qp(table))
				{
					table = defaultTable;
				}

				// The builder turns the rows into ColumnInfo entries, and each entry is then
				// rebuilt with its position o.
				SchemaBuilder2 builder = new SchemaBuilder2(null);
				builder.Vy(connection);
				ColumnInfo[] built = builder.N(table, schemaRows, false);
				ColumnInfo[] columns = new ColumnInfo[built.Length];

				for (int o = 0; o < built.Length; ++o)
				{
					ColumnInfo column = built[o];
					// Row o of schemaRows describes built column o. The row's BaseColumnName, when
					// there is such a row, wins over the built column's X().
					string baseColumnName = o < schemaRows.G() ? schemaRows.iJ(o).cg("BaseColumnName") : null;
					if (baseColumnName == null)
					{
						baseColumnName = column.X();
					}

					columns[o] = new ColumnInfo(o, column.I(), column.G(), baseColumnName, column.C(), column);
				}

				this.Schema = new ScriptText(columns);
			}

			this.tableName = table;
		}

		public ScriptText GetSchema()
		{
			ScriptText schema = this.Schema;
			return schema;
		}

		public virtual void Visit(TableRef node)
		{
		}

		public virtual void Visit(CacheScope node)
		{
		}

		public virtual void Visit(ColumnDefinition column)
		{
			this.ResolveColumn(column, this.Schema);
			// Rejects a column whose scope is still null after ResolveColumn. The table name in
			// the message is passed as an empty string.
			if (column.GetScope() == null)
			{
				throw CacheErrors.W("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", new object[]{column.GetName(), ""});
			}
		}

		public virtual void Visit(JoinBase node)
		{
		}

		/// <summary>
		/// A column found by schema.G gets a ColumnRef from schema.K, with K copied from C().
		/// Otherwise it gets a bare ColumnInfo from its name and alias, which is always the case
		/// when Schema is null.
		/// </summary>
		private void ResolveColumn(ColumnDefinition column, ScriptText schema)
		{
			string name = column.GetName();
			string alias = column.GetAlias();
			if (schema != null && schema.G(name, alias))
			{
				column.SetScope(this.CreateColumnRef(name, alias, schema));
			}
			else
			{
				column.SetScope(new ColumnRef(new ColumnInfo(name, column.GetAlias())));
			}

		}

		private ColumnRef CreateColumnRef(string name, string alias, ScriptText schema)
		{
			ColumnInfo info = schema.K(name, alias);
			ColumnRef reference = new ColumnRef(info);
			reference.K = info.C();
			ColumnRef result = reference;
			return result;
		}
	}

	/// <summary>
	/// The base constructor receives no rows, so its Schema is null; this constructor then replaces
	/// it with one read from the reader's schema table.
	/// </summary>
	internal sealed class DataReaderSchema : QueryMetadataSchema
	{
		private System.Data.IDataReader reader;

		public DataReaderSchema(MongoConnection connection, System.Data.IDataReader dataReader, string tableName) : base(connection, tableName, null, null)
		{
			this.reader = dataReader;
			ItemList<ColumnInfo> columns;
			try
			{
				columns = this.ReadColumns(dataReader);
			}
			catch (Exception ex)
			{
				// Any failure while reading the schema table is rethrown as a DataAccessException
				// whose message comes from ErrorMessages2.Y.
				throw new DataAccessException("CacheSchemaMgr", ErrorMessages2.Y(ex));
			}

			this.Schema = new ScriptText(columns.M(typeof(ColumnInfo)));
		}

		public override void Visit(CacheScope node)
		{
		}

		/// <summary>
		/// Null and DBNull both yield the default. Other values go through Convert, which throws
		/// for values it cannot convert.
		/// </summary>
		private int ToInt32OrDefault(object value, int defaultValue)
		{
			int result = value != null && value != (object)System.DBNull.Value ? System.Convert.ToInt32(value) : defaultValue;
			return result;
		}

		private bool ToBooleanOrDefault(object value, bool defaultValue)
		{
			bool result = value != null && value != (object)System.DBNull.Value ? System.Convert.ToBoolean(value) : defaultValue;
			return result;
		}

		/// <summary>
		/// Builds one ColumnInfo per schema-table row. Each optional schema column is probed with
		/// Columns.IndexOf, so providers that omit it fall back to the defaults shown.
		/// </summary>
		private ItemList<ColumnInfo> ReadColumns(System.Data.IDataReader dataReader)
		{
			DataTable schemaTable = dataReader.GetSchemaTable();
			ItemList<ColumnInfo> vector = new ItemList<ColumnInfo>();

			for (int n = 0; n < schemaTable.Rows.Count; ++n)
			{
				int i = n;
				DataRow row = schemaTable.Rows[i];
				Type dataType = (Type)row["DataType"];
				string catalogName;
				bool isReadOnly;
				string columnName;

				bool isKey = false;
				if (schemaTable.Columns.IndexOf("IsKey") > -1)
				{
					isKey = this.ToBooleanOrDefault(row["IsKey"], false);
				}

				// When nullability is not reported, key columns count as not nullable. For
				// example, IsKey true with IsNullable DBNull gives false.
				bool isNullable = schemaTable.Columns.IndexOf("IsNullable") > -1 ? this.ToBooleanOrDefault(row["IsNullable"], !isKey) : !isKey;
				isReadOnly = schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? this.ToBooleanOrDefault(row["IsReadOnly"], false) : false;
				bool isAutoIncrement = schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? this.ToBooleanOrDefault(row["IsAutoIncrement"], false) : false;
				int numericPrecision = schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? this.ToInt32OrDefault(row["NumericPrecision"], 0) : 0;
				int numericScale = schemaTable.Columns.IndexOf("NumericScale") > -1 ? this.ToInt32OrDefault(row["NumericScale"], 0) : 0;
				int columnSize = schemaTable.Columns.IndexOf("ColumnSize") > -1 ? this.ToInt32OrDefault(row["ColumnSize"], 0) : 0;
				// When Ordinal is missing or null, the row index is used as the ordinal.
				int ordinal = schemaTable.Columns.IndexOf("Ordinal") > -1 ? this.ToInt32OrDefault(row["Ordinal"], i) : i;
				int internalType = (int)BulkInserter.Y(dataType);
				// The type code derived from the .NET DataType is cast to DbType to get the native
				// type name.
				string nativeType = BulkInserter.T((DbType)internalType);

				try
				{
					// The DataRow indexer throws when the column is absent, so a missing
					// BaseCatalogName becomes an empty string.
					catalogName = row["BaseCatalogName"] as string;
				}
				catch
				{
					catalogName = "";
				}

				string schemaName = row["BaseSchemaName"] as string;
				string tableName = null;

				try
				{
					tableName = tableName == null ? row["TableName"] as string : tableName;
				}
				catch
				{
				}

				try
				{
					// BaseTableName is read only when TableName was absent or not a string.
					tableName = tableName == null ? row["BaseTableName"] as string : tableName;
				}
				catch
				{
				}

				string tableAlias = tableName;
				columnName = row["ColumnName"] as string;
				string columnAlias = columnName;
				int nativeInternalType = internalType;
				// For five type names, matched with NameUtil.TF, the extended reader's type name
				// overrides both the native name and the type code. Any other name keeps the
				// mapping from DataType.
				if (dataReader is ExtendedDataReader)
				{
					ExtendedDataReader extendedReader = (ExtendedDataReader)dataReader;
					string readerNativeType = extendedReader.GetDataTypeName(i);
					if (NameUtil.TF("tinyint", readerNativeType))
					{
						nativeType = readerNativeType;
						nativeInternalType = 2;
					}
					else if (NameUtil.TF("integer", readerNativeType))
					{
						nativeType = readerNativeType;
						nativeInternalType = 11;
					}
					else if (NameUtil.TF("bigint", readerNativeType))
					{
						nativeType = readerNativeType;
						nativeInternalType = 12;
					}
					else if (NameUtil.TF("double", readerNativeType))
					{
						nativeType = readerNativeType;
						nativeInternalType = 8;
					}
					else if (NameUtil.TF("decimal", readerNativeType))
					{
						nativeType = readerNativeType;
						nativeInternalType = 7;
					}
				}
				// The key is "[table][column]", and both alias fields equal their names.
				vector.Add(new ColumnInfo(ordinal, NameUtil.aa("[{0}][{1}]", new string[]{tableAlias, columnName}), catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, nativeInternalType, columnSize, numericPrecision, numericScale, nativeType, false, false, false, isNullable, isReadOnly, isKey, isAutoIncrement, (string)null, (string)null, (ColumnConverter)null));
			}

			ItemList<ColumnInfo> result = vector;
			return result;
		}
	}

	internal abstract class CacheCommandBase : StatementBase
	{
		/// <summary>
		/// The translated behavior always has KeyInfo added, which in ADO.NET asks the provider for
		/// key column metadata. On failure the session is released before the exception is wrapped.
		/// </summary>
		protected internal System.Data.IDataReader OpenReader(CacheSession session, string sql, int behavior)
		{
			try
			{
				session.Open();
				System.Data.IDataReader reader = session.ExecuteReader(sql, BulkInserter.l(behavior) | System.Data.CommandBehavior.KeyInfo, this.Arguments);
				return reader;
			}
			catch (Exception ex)
			{
				session.Release();
				throw ExceptionFactory.Wrap(ex);
			}
		}

		/// <summary>
		/// Registers a CommandContext holding the cache key, the request and the processed result
		/// as the session's event sink, then returns that result unchanged.
		/// </summary>
		protected internal override IRecordCursor ProcessResult(IRecordCursor result)
		{
			result = base.ProcessResult(result);
			CommandContext context = new CommandContext(this.Session, this.ComputeCacheKey(), this.Request);
			context.SetPreCommand(result);
			this.Session.SetEventSink(context);
			IRecordCursor processed = result;
			return processed;
		}

		protected internal IRecordCursor WrapReader(CacheSession session, string sql, System.Data.IDataReader reader)
		{
			try
			{
				// The reader is wrapped with -1 and no schema provider. The session is released
				// only if construction throws.
				return new ResultSetCursor(reader, -1, (SchemaProviderBase)null);
			}
			catch (Exception ex)
			{
				session.Release();
				throw ExceptionFactory.Wrap(ex);
			}
		}
	}

	internal sealed class CreateCacheCommand : CacheCommandBase
	{
		protected internal override IRecordCursor CreateResult()
		{
			DatabaseCache cache;
			CacheSession session;
			IRecordCursor result;
			// Offline mode returns an empty result without touching the cache. Autocache reuses
			// the cache's own session; otherwise a new session is opened from the cache provider
			// and connection string.
			if (!this.Session.GetBoolSetting("offline", false))
			{
				cache = this.Session.GetCacheDatabase();
				if (this.Session.GetBoolSetting("autocache", false))
				{
					session = cache.cacheDatabase;
				}
				else
				{
					session = new CacheSession(cache.GetCacheProvider(), cache.GetCacheConnectionString());
					session.SetDriver(this.Session);
				}

				session.logger = this.Session;
				if (this.Session.GetVerbosity() > 10)
				{
					// A verbosity above 10 sets dropOnClose to false.
					session.dropOnClose = false;
				}

				// Stored so that ReadCacheCommand can read through this session when neither
				// offline nor autocache is set.
				cache.metadataDatabase = session;
				CommandText command = CommandText.r("CACHE WITH TRUNCATE " + this.Request.bm().s());
				// Empty parameters are supplied when the command has none.
				result = cache.ExecuteCached((string)null, session, command.bR(), this.Arguments != null ? this.Arguments : new QueryParameters());
			}
			else
			{
				result = new EmptyResultSet2();
			}

			return result;
		}
	}

	internal sealed class ReadCacheCommand : CacheCommandBase
	{
		protected internal override IRecordCursor CreateResult()
		{
			DatabaseCache cache = this.Session.GetCacheDatabase();
			CacheSession session = null;
			// The session choice mirrors CreateCacheCommand: cacheDatabase in offline or autocache
			// mode, and the stored metadataDatabase otherwise.
			if (this.Session.GetBoolSetting("offline", false))
			{
				session = cache.cacheDatabase;
			}
			else if (this.Session.GetBoolSetting("autocache", false))
			{
				session = cache.cacheDatabase;
			}
			else
			{
				session = cache.metadataDatabase;
			}

			CommandText command = this.GetRequest();

			try
			{
				string tableName = command.bO().I();
				// Offset is reset to 0 and then passed as the reader behavior value.
				this.Offset = 0;
				System.Data.IDataReader reader = this.OpenReader(session, command.bO().l(), this.Offset);
				IRecordCursor result = this.WrapReader(session, tableName, reader);
				return result;
			}
			catch (Exception ex)
			{
				session.Release();
				throw ExceptionFactory.Wrap(ex);
			}
		}
	}

	internal class QueryCacheCommand : CacheCommandBase
	{
		/// <summary>
		/// Arguments is made non-null first, because CacheLoader and later execution use it. A
		/// request that loader.s accepts is rebuilt as a Sqlite table reference before the cache
		/// key is computed.
		/// </summary>
		protected internal override void PrepareCache()
		{
			if (this.Arguments == null)
			{
				this.Arguments = new QueryParameters();
			}

			CacheLoader loader = new CacheLoader(this.Session, this.Arguments);
			if (loader.s(this.Request))
			{
				SqlDialect2 dialect = SqlDialect2.ForName("Sqlite");
				this.Request = CommandText.r(dialect.BuildTableReference(this.Request.K()));
			}

			// CreateResult and EnsureCacheTable rely on this key, so it must be set before
			// base.PrepareCache and before CreateResult runs.
			this.CacheKey = this.ComputeCacheKey();
			base.PrepareCache();
		}

		protected internal override IRecordCursor CreateResult()
		{
			DatabaseCache cache = this.Session.GetCacheDatabase();
			if (cache.cacheDatabase == null)
			{
				throw CacheErrors.W("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
			}
			else
			{
				CacheSession session = cache.cacheDatabase;
				session.Open();

				IRecordCursor result;
				try
				{
					// The cache table is created first so that the query finds it.
					if (this.Request.bb() != null)
					{
						EnsureCacheTable(this.Session, session, this.CacheKey, this.Request.bb().GetColumns(), this.Arguments);
					}

					try
					{
						result = session.ExecuteQuery(new CommandRequest(this.Request, this.ExecutionMode), this.Arguments, this.Offset);
						return result;
					}
					catch (Exception ex)
					{
						// On failure the query text and error message are logged at level 0 before
						// the exception is wrapped.
						this.Session.Log("Executed query: " + this.Request.q() + ". ", 0);
						this.Session.Log("Cache failed: " + NameUtil.Ag(ex) + ".", 0);
						throw ExceptionFactory.Wrap(ex);
					}
				}
				finally
				{
					// The session is released whether or not the query fails, except when
					// CommandText.D returns true for the query text.
					if (!CommandText.D(this.Request.q()))
					{
						session.Release();
					}

				}

			}
		}

		/// <summary>
		/// Does nothing when the table exists. ConfigKey.CreateCacheTableFromColumns, false by
		/// default, chooses between a schema-only cache statement and a CREATE TABLE built from the
		/// query's columns.
		/// </summary>
		private static void EnsureCacheTable(MongoConnection connection, CacheSession session, TableRef table, Collection<ColumnDefinition> columns, QueryParameters parameters)
		{
			CacheAdapter adapter;
			if (!session.TableExists(table))
			{
				adapter = session.GetAdapter();
				bool createFromColumns = ProviderBootstrap.Settings.o(ConfigKey.CreateCacheTableFromColumns, false);
				if (!createFromColumns)
				{
					string sql = "CACHE SCHEMA ONLY SELECT * FROM [" + table.GetTableName() + "]";
					StatementBase statement = new CommandFactory().FL(connection, 1, sql);

					try
					{
						IRecordCursor cursor = statement.Execute(null);
						cursor.Close();
					}
					finally
					{
						session.GetAdapter().SetAutoCommit(true);
						statement.Release();
					}
				}
				else
				{
					TextBuilder columnList = new TextBuilder();
					for (int r = 0; r < columns.GetCount(); ++r)
					{
						ColumnDefinition column = columns.GetAt(r);
						if (column is SourceMapping)
						{
							// Number kinds get adapter type 8, and unmatched kinds get type 16
							// with size 65535.
							ValueKind kind = column.GetKindOrEmpty().GetValueKind();
							string columnType;
							if (kind == ValueKind.Number)
							{
								columnType = adapter.GetNativeType(false, 8, -1, -1, -1);
							}
							else if (kind == ValueKind.Number)
							{
								columnType = adapter.GetNativeType(false, 6, -1, -1, -1);
							}
							else
							{
								columnType = adapter.GetNativeType(false, 16, 65535, -1, -1);
							}

							// Non-SourceMapping columns are skipped, and commas go only between
							// entries. For example, a number column a and a text column b give "a
							// <type8>, b <type16>".
							if (columnList.f() > 0)
							{
								columnList.tx(", ");
							}

							columnList.tx(adapter.GetQuotedName(column.GetName())).tx(" ").tx(columnType);
						}
					}

					TextBuilder createSql = new TextBuilder();
					createSql.tx("CREATE TABLE ").tx(adapter.GetQualifiedName(table)).tx(" (").tx(columnList).tx(")");
					session.RunCommand(createSql.ToString(), new QueryParameters());
				}
			}
		}
	}
}
