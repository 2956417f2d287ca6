/*
 * Base class for the metadata layouts. It holds the context, the column descriptors, the server
 * version and edition, and the cache lifetime, plus helpers that subclasses use to build select,
 * filter and projection statements. A subclass constructor calls Initialize first, then fills
 * Columns and builds its prepared statements through BuildSelectStatement, BuildFilter and
 * BuildProjection. When rows are read, the GetXOrDefault helpers absorb null cells and
 * EnsureNotExpired rejects stale cached data. CollectParameters walks a statement's filter tree so
 * a QueryExecutor gets only the named parameters the filter uses.
 */
using System;
namespace App.ConnectionMetadata
{
	internal abstract class MetadataBase
	{
		/// <summary>
		/// Read once per instance in the constructor and fixed afterward; the projections embed
		/// these strings as literals.
		/// </summary>
		protected internal readonly string ServerVersion;
		protected internal readonly string ServerEdition;
		protected internal MetadataContext Context;
		protected internal ArgumentList<ColumnDescriptor> Columns;
		protected internal FilterQuery PlainQuery;
		protected internal ColumnQuery ColumnQuery;
		/// <summary>
		/// Cache lifetime used by EnsureNotExpired, where zero or a negative value turns the check
		/// off. It stays 0 until SetCacheExpiry is called.
		/// </summary>
		protected internal long CacheTtl;
		/// <summary>
		/// Runs before any subclass constructor body, so ServerVersion and ServerEdition are
		/// already set when subclasses build their projections.
		/// </summary>
		protected internal MetadataBase()
		{
			this.ServerVersion = ProviderMetadata.GetProductProperty("Version");
			this.ServerEdition = ProviderMetadata.GetProductProperty("Edition");
		}
		public void SetCacheExpiry(long ttl)
		{
			this.CacheTtl = ttl;
		}
		public MetadataContext GetContext()
		{
			MetadataContext context = this.Context;
			return context;
		}
		public QueryExecutor CreateQuery()
		{
			// ColumnQuery is built by Initialize, so this needs Initialize to have run. Each call
			// gets a new executor with an empty parameter source.
			QueryExecutor executor = new QueryExecutor(new ExecutableQuery(this.ColumnQuery), new IValueSource());
			return executor;
		}
		public QueryExecutor CreatePlainQuery()
		{
			QueryExecutor executor = new QueryExecutor(new ExecutableQuery(this.PlainQuery), new IValueSource());
			return executor;
		}
		/// <summary>
		/// Builds a select in Context with the given columns, an optional AND of equality filters,
		/// and an optional ascending order. filterValues is read at the same index as
		/// filterColumns, so it must be at least as long. A string value becomes a string literal
		/// and an Argument is used as it is. Any other value, including null, drops that column
		/// from the filter without error.
		/// </summary>
		protected internal SelectBuilder BuildSelectStatement(string[] columns, string[] filterColumns, object[] filterValues, string[] orderColumns)
		{
			SelectBuilder select = new SelectBuilder((SchemaOwner)null);
			select.sA(this.Context);
			ArgumentList<Identifier> projection = new ArgumentList<Identifier>(columns.Length);
			int index = 0;
			while (index < columns.Length)
			{
				projection.Add(new ColumnRef(columns[index]));
				index++;
			}
			select.sp(projection);
			if (filterColumns != null && filterColumns.Length > 0)
			{
				ExpressionList<FilterItem> filters = new ExpressionList<FilterItem>();
				index = 0;
				while (index < filterColumns.Length)
				{
					object value = filterValues[index];
					if (value is string)
					{
						filters.Add(new Comparison(new ColumnRef(filterColumns[index]), ComparisonOperator.Equal, new ParamValue(ValueKind.String, (string)value)));
					}
					else
					{
						if (value is Argument)
						{
							filters.Add(new Comparison(new ColumnRef(filterColumns[index]), ComparisonOperator.Equal, (Argument)value));
						}
					}
					index++;
				}
				// If every value was skipped, the AND group is still attached, built from an empty
				// list.
				select.sU(ExpressionFactory.L(filters, ConnectorKind.And));
			}
			if (orderColumns != null && orderColumns.Length > 0)
			{
				ArgumentList<ColumnSpec> ordering = new ArgumentList<ColumnSpec>();
				index = 0;
				while (index < orderColumns.Length)
				{
					ordering.Add(new ColumnSpec(new ColumnRef(orderColumns[index]), SortDirection.Ascending, false, false));
					index++;
				}
				select.sl(ordering);
			}
			SelectBuilder result = select;
			return result;
		}
		/// <summary>
		/// Uses the same filter rules as BuildSelectStatement, but on a filter query with no
		/// projection. With null or empty columns, as all three subclass constructors pass, only
		/// the context is set.
		/// </summary>
		protected internal FilterQuery BuildFilter(string[] columns, object[] values)
		{
			FilterQuery query = new FilterQuery((SchemaOwner)null);
			query.sA(this.Context);
			if (columns != null && columns.Length > 0)
			{
				ExpressionList<FilterItem> filters = new ExpressionList<FilterItem>();
				int index = 0;
				while (index < columns.Length)
				{
					object value = values[index];
					if (value is string)
					{
						filters.Add(new Comparison(new ColumnRef(columns[index]), ComparisonOperator.Equal, new ParamValue(ValueKind.String, (string)value)));
					}
					else
					{
						if (value is Argument)
						{
							filters.Add(new Comparison(new ColumnRef(columns[index]), ComparisonOperator.Equal, (Argument)value));
						}
					}
					index++;
				}
				query.sU(ExpressionFactory.L(filters, ConnectorKind.And));
			}
			FilterQuery result = query;
			return result;
		}
		/// <summary>
		/// Pairs each column with a value. A null value becomes a ParamValue built from
		/// ColumnReference.u(), a string becomes a string literal, and a ParamValue is kept as it
		/// is. Any other type leaves the column out, and values must be at least as long as
		/// columns. For example, a null ServerVersion takes the first branch.
		/// </summary>
		protected internal ProjectionBuilder BuildProjection(string[] columns, object[] values)
		{
			ProjectionBuilder builder = new ProjectionBuilder((SchemaOwner)null);
			builder.sA(this.Context);
			ArgumentList<Identifier> assignments = new ArgumentList<Identifier>(columns.Length);
			int index = 0;
			while (index < columns.Length)
			{
				object value = values[index];
				if (value == null)
				{
					assignments.Add(new ColumnRef(columns[index], new ParamValue(ColumnReference.u())));
				}
				else
				{
					if (value is string)
					{
						assignments.Add(new ColumnRef(columns[index], new ParamValue(ValueKind.String, (string)value)));
					}
					else
					{
						if (value is ParamValue)
						{
							assignments.Add(new ColumnRef(columns[index], (Argument)value));
						}
					}
				}
				index++;
			}
			builder.sp(assignments);
			ProjectionBuilder result = builder;
			return result;
		}
		protected internal ColumnDescriptor CreateColumnDescriptor(string name, string typeName, string size)
		{
			ColumnDescriptor descriptor = new ColumnDescriptor();
			descriptor.l = name;
			descriptor.K = typeName;
			descriptor.m = size;
			ColumnDescriptor result = descriptor;
			return result;
		}
		/// <summary>
		/// DBNull counts as missing, the same as null. Any other cell that is not a string throws
		/// InvalidCastException at the cast.
		/// </summary>
		protected internal string GetStringOrDefault(DataRecord record, int ordinal, string defaultValue)
		{
			object cell = record.MT(ordinal, 16);
			string value = (cell == DBNull.Value) ? null : (string)cell;
			string text = value;
			string result;
			if (text == null)
			{
				result = defaultValue;
			}
			else
			{
				result = text;
			}
			return result;
		}
		/// <summary>
		/// null and DBNull give defaultValue. Otherwise the value is unboxed, so a cell holding
		/// anything but a bool throws InvalidCastException.
		/// </summary>
		protected internal bool GetBoolOrDefault(DataRecord record, int ordinal, bool defaultValue)
		{
			object value = record.MT(ordinal, 3);
			bool result;
			if (value == null || value == DBNull.Value)
			{
				result = defaultValue;
			}
			else
			{
				result = (bool)value;
			}
			return result;
		}
		/// <summary>
		/// null and DBNull give defaultValue. Otherwise the value is unboxed as int, so any other
		/// boxed type, even a long, throws InvalidCastException.
		/// </summary>
		protected internal int GetIntOrDefault(DataRecord record, int ordinal, int defaultValue)
		{
			object value = record.MT(ordinal, 11);
			int result;
			if (value == null || value == DBNull.Value)
			{
				result = defaultValue;
			}
			else
			{
				result = (int)value;
			}
			return result;
		}
		/// <summary>
		/// Throws CacheExpiredException when createTime is a CacheEntry whose mG value plus
		/// CacheTtl is below the mG value of CacheEntry.J(). For example, with CacheTtl 600 and an
		/// entry value of 1000, a current value of 1601 throws and 1600 passes. Any other object,
		/// including null or DBNull, passes unchecked.
		/// </summary>
		protected internal void EnsureNotExpired(object createTime)
		{
			if (this.CacheTtl <= 0L)
			{
				return;
			}
			if (createTime is CacheEntry)
			{
				long now = CacheEntry.J().mG();
				if (((CacheEntry)createTime).mG() + this.CacheTtl < now)
				{
					throw new CacheExpiredException("DbMetadataStorage", "Cache is expired.");
				}
			}
		}
		/// <summary>
		/// Returns an empty source, created with 0, when there is no statement or its Kl() part is
		/// null. Otherwise it returns a new source holding the entries of available that the tree
		/// under Kl() references, in tree order.
		/// </summary>
		protected internal IValueSource CollectParameters(Statement statement, IValueSource available)
		{
			IValueSource collected;
			IValueSource result;
			if (statement == null || statement.Kl() == null)
			{
				result = new IValueSource(0);
			}
			else
			{
				collected = new IValueSource();
				this.CollectMatchingParameters(statement.Kl(), available, collected);
				result = collected;
			}
			return result;
		}
		/// <summary>
		/// Recurses through LogicalNode children, left then right. For a Comparison whose u() is a
		/// ParamValue, it adds the first entry of available with a matching name and stops; for an
		/// InListNode it does the same for each ParamValue item. Other nodes add nothing, and a
		/// name with no match is skipped without error.
		/// </summary>
		protected internal void CollectMatchingParameters(Argument node, IValueSource available, IValueSource matched)
		{
			if (node is LogicalNode)
			{
				LogicalNode logical = (LogicalNode)node;
				Argument left = logical.y();
				this.CollectMatchingParameters(left, available, matched);
				Argument right = logical.v();
				this.CollectMatchingParameters(right, available, matched);
				return;
			}
			if (!(node is Comparison))
			{
				return;
			}
			Comparison comparison = (Comparison)node;
			if (comparison.u() is ParamValue)
			{
				ParamValue param = (ParamValue)comparison.u();
				string name = param.N();
				// Names starting with '@', such as @CatalogName from QueryColumns, go through
				// ParameterNames.a(name, 1) before the TextUtil.sU comparison, while QueryColumns
				// registers its NamedParameters without the '@'.
				name = (TextUtil.Wv(name) ? name : ((name[0] == '@') ? ParameterNames.a(name, 1) : name));
				for (int index = 0; index < available.Q(); index++)
				{
					if (TextUtil.sU(name, available.S(index).m()))
					{
						matched.Add(available.S(index));
						return;
					}
				}
				return;
			}
			if (comparison.u() is InListNode)
			{
				Argument[] items = ((InListNode)comparison.u()).u();
				for (int index = 0; index < items.Length; index++)
				{
					Argument item = items[index];
					if (item is ParamValue)
					{
						ParamValue param = (ParamValue)item;
						string name = param.N();
						name = (TextUtil.Wv(name) ? name : ((name[0] == '@') ? ParameterNames.a(name, 1) : name));
						for (int inner = 0; inner < available.Q(); inner++)
						{
							if (TextUtil.sU(name, available.S(inner).m()))
							{
								matched.Add(available.S(inner));
								break;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Must be the first call in every subclass constructor, since it sets Context, which the
		/// Build helpers read, and creates Columns. ColumnQuery is built here from Columns before
		/// any descriptor has been added.
		/// </summary>
		protected void Initialize(MetadataContext context, int columnCount)
		{
			this.Context = context;
			this.Columns = new ArgumentList<ColumnDescriptor>(columnCount);
			this.ColumnQuery = this.BuildColumnQuery();
			this.PlainQuery = this.BuildPlainQuery();
		}
		private ColumnQuery BuildColumnQuery()
		{
			ColumnQuery query = new ColumnQuery((SchemaOwner)null);
			query.sA(this.Context);
			query.N(this.Columns);
			ColumnQuery result = query;
			return result;
		}
		private FilterQuery BuildPlainQuery()
		{
			FilterQuery query = new FilterQuery((SchemaOwner)null);
			query.sA(this.Context);
			FilterQuery result = query;
			return result;
		}
	}
}
