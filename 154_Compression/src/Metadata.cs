/*
 * Describes three metadata tables (columns, routine parameters and indexes) as lists of column
 * definitions and prebuilt statement templates, then builds filtered queries from those templates
 * and maps result rows back into info objects. Each constructor first calls Initialize, which sets
 * the shared Context and Columns, and only then builds its templates with BuildSelect,
 * BuildCommand and BuildParamSelect, because those helpers read Context. The per-call methods copy
 * a template's source and columns and add equality conditions. CreateParameterSet keeps only the
 * supplied parameters that the WHERE tree references. The Read methods read cells by position, so
 * each select list's order fixes the indexes they use, and they check cache age on the first row.
 */
using System;
using System.Data;
using System.Reflection;

namespace Compression
{
	/// <summary>
	/// Base class of all metadata.
	/// </summary>
	internal abstract class MetadataSchemaBase
	{

		/// <summary>
		/// Read from configuration once, in the constructor, and never changed; every ParamSelect
		/// writes both values as literal strings, and ToDataTable stamps them onto each row.
		/// </summary>
		protected internal readonly string Version;
		protected internal readonly string Edition;

		/// <summary>
		/// Every statement built here is pointed at this value through SetSource, so Initialize
		/// must assign it before any Build helper runs.
		/// </summary>
		protected internal UriResolver Context;
		/// <summary>
		/// Full column definitions of the metadata table, in declaration order; ToDataTable creates
		/// one DataTable column per entry, including entries that no select list reads.
		/// </summary>
		protected internal IExpressionList<ColumnDefinition> Columns;
		protected internal MergeOperation UnfilteredCommand;
		protected internal CreateTableStatement FilteredCommand;
		/// <summary>
		/// Defaults to 0; CheckCacheExpiry checks nothing while this value is zero or negative.
		/// </summary>
		protected internal long CacheTimeout;

		protected internal MetadataSchemaBase()
		{
			this.Version = ConfigLookup.Get("Version");
			this.Edition = ConfigLookup.Get("Edition");
		}

		public void SetCacheExpiry(long timeout)
		{
			CacheTimeout = timeout;
		}

		public UriResolver GetContext()
		{
			UriResolver context = Context;
			return context;
		}

		/// <summary>
		/// Each call wraps the stored template in a new QueryCommand with an empty parameter set,
		/// because the template has no placeholders to bind.
		/// </summary>
		public QueryCommand GetFilteredCommand()
		{
			QueryCommand command = new QueryCommand(new QueryOperation(FilteredCommand), new SchemaContext());
			return command;
		}

		public QueryCommand GetUnfilteredCommand()
		{
			QueryCommand command = new QueryCommand(new QueryOperation(UnfilteredCommand), new SchemaContext());
			return command;
		}

		/// <summary>
		/// Builds a select from Context with every listed column, an optional AND of equality
		/// filters and an optional ascending order. filterColumns and filterValues are parallel
		/// arrays: value i is compared with column i, so filterValues must be at least as long as
		/// filterColumns. A string becomes a string literal, an ExpressionNode2 is used as it
		/// stands, and any other value, null included, adds no condition. A null or empty filter or
		/// order array leaves that clause unset.
		/// </summary>
		protected internal ExpandExpression BuildSelect(string[] columns, string[] filterColumns, object[] filterValues, string[] orderColumns)
		{
			ExpandExpression select = new ExpandExpression((SqlDialect)null);
			select.SetSource(Context);
			IExpressionList<EntityProperty> properties = new IExpressionList<EntityProperty>(columns.Length);
			for(int index = 0; index < columns.Length; index++)
			{
				properties.Add(new EntityTypeMarker(columns[index]));
			}
			select.SetColumns(properties);
			// The double negative reads as "filterColumns is non-null and has at least one entry".
			if(!(filterColumns == null || !(filterColumns.Length > 0)))
			{
				RowList<Direction> conditions = new RowList<Direction>();
				for(int index = 0; index < filterColumns.Length; index++)
				{
					object value = filterValues[index];
					if(value is string)
					{
						conditions.Add(new ComparisonExpression(new EntityTypeMarker(filterColumns[index]), BinaryOperator.Equal, new ConstantExpression(LiteralKind.String, (string)value)));
					}
					else if(value is ExpressionNode2)
					{
						conditions.Add(new ComparisonExpression(new EntityTypeMarker(filterColumns[index]), BinaryOperator.Equal, (ExpressionNode2)value));
					}
				}
				select.SetWhere(DummyNames.Combine(conditions, LogicalOperator.And));
			}
			if(!(orderColumns == null || !(orderColumns.Length > 0)))
			{
				IExpressionList<OrderByClause> orderBy = new IExpressionList<OrderByClause>();
				for(int index = 0; index < orderColumns.Length; index++)
				{
					orderBy.Add(new OrderByClause(new EntityTypeMarker(orderColumns[index]), SortDirection.Ascending, false, false));
				}
				select.SetOrderBy(orderBy);
			}
			ExpandExpression result = select;
			return result;
		}

		/// <summary>
		/// Applies the same filter rules as BuildSelect to a MergeOperation that has a source but
		/// no column list. The constructors pass null for both arrays, so their ConstraintCommand
		/// carries no WHERE of its own.
		/// </summary>
		protected internal MergeOperation BuildCommand(string[] filterColumns, object[] filterValues)
		{
			MergeOperation command = new MergeOperation((SqlDialect)null);
			command.SetSource(Context);
			if(!(filterColumns == null || !(filterColumns.Length > 0)))
			{
				RowList<Direction> conditions = new RowList<Direction>();
				for(int index = 0; index < filterColumns.Length; index++)
				{
					object value = filterValues[index];
					if(value is string)
					{
						conditions.Add(new ComparisonExpression(new EntityTypeMarker(filterColumns[index]), BinaryOperator.Equal, new ConstantExpression(LiteralKind.String, (string)value)));
					}
					else if(value is ExpressionNode2)
					{
						conditions.Add(new ComparisonExpression(new EntityTypeMarker(filterColumns[index]), BinaryOperator.Equal, (ExpressionNode2)value));
					}
				}
				command.SetWhere(DummyNames.Combine(conditions, LogicalOperator.And));
			}
			MergeOperation result = command;
			return result;
		}

		protected internal SqlStatement BuildParamSelect(string[] columns, object[] values)
		{
			SqlStatement statement = new SqlStatement((SqlDialect)null);
			statement.SetSource(Context);
			IExpressionList<EntityProperty> properties = new IExpressionList<EntityProperty>(columns.Length);
			for(int index = 0; index < columns.Length; index++)
			{
				object value = values[index];
				if(value == null)
				{
					properties.Add(new EntityTypeMarker(columns[index], new ConstantExpression(ValueSource.Null())));
				}
				else if(value is string)
				{
					properties.Add(new EntityTypeMarker(columns[index], new ConstantExpression(LiteralKind.String, (string)value)));
				}
				else if(value is ConstantExpression)
				{
					properties.Add(new EntityTypeMarker(columns[index], (ConstantExpression)value));
				}
			}
			statement.SetColumns(properties);
			SqlStatement result = statement;
			return result;
		}

		/// <summary>
		/// Size is kept as text, and null is accepted; the definitions with null size and the
		/// "TIMESTAMP" entries show this.
		/// </summary>
		protected internal ColumnDefinition CreateColumnDef(string name, string typeName, string size)
		{
			ColumnDefinition definition = new ColumnDefinition();
			definition.Name = name;
			definition.TypeName = typeName;
			definition.Size = size;
			ColumnDefinition result = definition;
			return result;
		}

		/// <summary>
		/// The second argument to GetValue is passed through unchanged. A DBNull cell, like a null
		/// one, yields defaultValue. Any other non-string value makes the cast throw
		/// InvalidCastException.
		/// </summary>
		protected internal string ReadString(IResultReader reader, int index, string defaultValue)
		{
			object cell = reader.GetValue(index, 16);
			string value = (cell == DBNull.Value) ? null : (string)cell;
			string result;
			if(value == null)
			{
				result = defaultValue;
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// A null or DBNull cell yields defaultValue. Otherwise the value is unboxed as bool, so a
		/// boxed value of any other type throws InvalidCastException.
		/// </summary>
		protected internal bool ReadBool(IResultReader reader, int index, bool defaultValue)
		{
			object value = reader.GetValue(index, 3);
			bool result;
			if(value == null || value == DBNull.Value)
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
		/// Same rule as ReadBool: a null or DBNull cell gives defaultValue. The unbox must match
		/// int exactly, so a boxed long or short, for example, throws.
		/// </summary>
		protected internal int ReadInt(IResultReader reader, int index, int defaultValue)
		{
			object value = reader.GetValue(index, 11);
			int result;
			if(value == null || value == DBNull.Value)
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
		/// Throws when the row's creation time plus CacheTimeout lies before now. For example, with
		/// GetTime values of 1000 for creation and 1600 for now and a timeout of 500, the sum 1500
		/// is less than 1600 and the check throws. A sum of 1700 would pass. The unit is whatever
		/// GetTime returns.
		/// </summary>
		protected internal void CheckCacheExpiry(object createTime)
		{
			if(CacheTimeout > 0)
			{
				// Any value that is not a DateTimeValue, such as DBNull from an empty timestamp
				// cell, skips the check and counts as fresh.
				if(createTime is DateTimeValue)
				{
					long now = DateTimeValue.Now().GetTime();
					if(((DateTimeValue)createTime).GetTime() + CacheTimeout < now)
					{
						throw new MetaCacheMissException("DbMetadataStorage", "Cache is expired.");
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty set when there is no operation or no WHERE. Otherwise it returns, in
		/// WHERE-tree order, the entries of available whose names the WHERE refers to. Entries the
		/// WHERE never references are dropped, so callers can offer a superset.
		/// </summary>
		protected internal SchemaContext CreateParameterSet(IOperation operation, SchemaContext available)
		{
			SchemaContext matched;
			SchemaContext result;
			if(operation == null || operation.GetWhere() == null)
			{
				result = new SchemaContext(0);
			}
			else
			{
				matched = new SchemaContext();
				CollectMatchingParams(operation.GetWhere(), available, matched);
				result = matched;
			}
			return result;
		}

		/// <summary>
		/// Walks the expression tree: logical nodes recurse left and then right, and comparison
		/// nodes are checked on their right-hand side. Any other node kind contributes nothing. For
		/// each referenced name, the first entry of available with the same name, ignoring case, is
		/// appended to matched. A name that the tree references twice is therefore appended twice.
		/// </summary>
		protected internal void CollectMatchingParams(ExpressionNode2 expression, SchemaContext available, SchemaContext matched)
		{
			if(expression is LogicalExpression)
			{
				LogicalExpression logical = (LogicalExpression)expression;
				ExpressionNode2 left = logical.GetLeft();
				CollectMatchingParams(left, available, matched);
				ExpressionNode2 right = logical.GetRight();
				CollectMatchingParams(right, available, matched);
			}
			else if(expression is ComparisonExpression)
			{
				ComparisonExpression comparison = (ComparisonExpression)expression;
				if(comparison.GetRight() is ConstantExpression)
				{
					ConstantExpression constant = (ConstantExpression)comparison.GetRight();
					string name = constant.GetName();
					// Strips one leading '@' so that a placeholder such as "@SchemaName" matches a
					// parameter stored as "SchemaName". A null or empty name is left as it is and
					// is then compared as is.
					name = StringUtil.IsNullOrEmpty(name) ? name : name[0] == '@' ? StringHelper2.Substring(name, 1) : name;
					for(int index = 0; index < available.GetCount(); index++)
					{
						if(StringUtil.EqualsIgnoreCase(name, available.GetItem(index).GetName()))
						{
							matched.Add(available.GetItem(index));
							// Stops at the first match, so a later entry with the same name is
							// never used.
							break;
						}
					}
				}
				else if(comparison.GetRight() is TypedLiteral)
				{
					TypedLiteral literal = (TypedLiteral)comparison.GetRight();
					ExpressionNode2[] items = literal.GetItems();
					for(int index = 0; index < items.Length; index++)
					{
						ExpressionNode2 item = items[index];
						if(item is ConstantExpression)
						{
							ConstantExpression constant = (ConstantExpression)item;
							string name = constant.GetName();
							name = StringUtil.IsNullOrEmpty(name) ? name : name[0] == '@' ? StringHelper2.Substring(name, 1) : name;
							for(int position = 0; position < available.GetCount(); position++)
							{
								if(StringUtil.EqualsIgnoreCase(name, available.GetItem(position).GetName()))
								{
									matched.Add(available.GetItem(position));
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The order matters: Context must be set before both commands are built because they read
		/// it, and Columns must exist before CreateFilteredCommand hands it to the statement.
		/// columnCount only sizes the new list; the constructors fill it afterwards.
		/// </summary>
		protected void Initialize(UriResolver context, int columnCount)
		{
			Context = context;
			Columns = new IExpressionList<ColumnDefinition>(columnCount);
			FilteredCommand = CreateFilteredCommand();
			UnfilteredCommand = CreateUnfilteredCommand();
		}

		/// <summary>
		/// Builds a CreateTableStatement over Context that uses the shared Columns list as its
		/// column definitions.
		/// </summary>
		private CreateTableStatement CreateFilteredCommand()
		{
			CreateTableStatement statement = new CreateTableStatement((SqlDialect)null);
			statement.SetSource(Context);
			statement.SetColumnDefinitions(Columns);
			CreateTableStatement result = statement;
			return result;
		}

		/// <summary>
		/// Holds only the source and no WHERE, so it applies to the whole of Context.
		/// </summary>
		private MergeOperation CreateUnfilteredCommand()
		{
			MergeOperation command = new MergeOperation((SqlDialect)null);
			command.SetSource(Context);
			MergeOperation result = command;
			return result;
		}
	}

	/// <summary>
	/// Class of Column Metadata.
	/// </summary>
	internal class ColumnsSchema : MetadataSchemaBase
	{

		/// <summary>
		/// Set by the constructor with no filter, and copied by CreateColumnDef, which supplies the
		/// source, the column list and the order for each query.
		/// </summary>
		protected internal ExpandExpression SelectTemplate;
		/// <summary>
		/// Set in the constructor with no WHERE. CreateConstraintCommand reuses its source and
		/// places its WHERE first in the conditions it combines.
		/// </summary>
		protected internal MergeOperation ConstraintCommand;
		protected internal SqlStatement ParamSelect;
		/// <summary>
		/// Leaves Context, Columns and all templates unset; a subclass using this constructor must
		/// call Initialize and assign the three template fields itself, as IndexesSchema2 does.
		/// </summary>
		protected internal ColumnsSchema()
		{
		}
		public ColumnsSchema(UriResolver context)
		{
			// The capacity of 26 equals the number of definitions added below.
			Initialize(context, 26);
			// The calls go through base because this class declares its own CreateColumnDef with
			// the same three-string signature, which builds a query instead; an unqualified call
			// would bind to that one.
			Columns.Add(base.CreateColumnDef("Index", "INTEGER", "10"));
			Columns.Add(base.CreateColumnDef("Ordinal", "INTEGER", "10"));
			Columns.Add(base.CreateColumnDef("CatalogName", "VARCHAR", "512"));
			Columns.Add(base.CreateColumnDef("SchemaName", "VARCHAR", "512"));
			Columns.Add(base.CreateColumnDef("TableName", "VARCHAR", "512"));
			Columns.Add(base.CreateColumnDef("ColumnName", "VARCHAR", "512"));
			Columns.Add(base.CreateColumnDef("ColumnSize", "INTEGER", "10"));
			Columns.Add(base.CreateColumnDef("Precision", "INTEGER", "10"));
			Columns.Add(base.CreateColumnDef("Scale", "INTEGER", "10"));
			Columns.Add(base.CreateColumnDef("DataType", "INTEGER", "10"));
			Columns.Add(base.CreateColumnDef("BinaryDataType", "INTEGER", "10"));
			Columns.Add(base.CreateColumnDef("IsDbGenerated", "BIT", "5"));
			Columns.Add(base.CreateColumnDef("IsOwnedByDB", "BIT", "512"));
			Columns.Add(base.CreateColumnDef("IsHidden", "BIT", "5"));
			Columns.Add(base.CreateColumnDef("IsNullable", "BIT", "5"));
			Columns.Add(base.CreateColumnDef("IsReadonly", "BIT", "5"));
			Columns.Add(base.CreateColumnDef("IsKey", "BIT", "5"));
			Columns.Add(base.CreateColumnDef("IsAutoIncrement", "BIT", "5"));
			Columns.Add(base.CreateColumnDef("DataTypeName", "VARCHAR", "512"));
			Columns.Add(base.CreateColumnDef("Description", "TEXT", "5000"));
			Columns.Add(base.CreateColumnDef("Reference", "VARCHAR", "2000"));
			Columns.Add(base.CreateColumnDef("ExtraInfo", "TEXT", "10000"));
			Columns.Add(base.CreateColumnDef("TableType", "VARCHAR", "50"));
			Columns.Add(base.CreateColumnDef("CreateTime", "TIMESTAMP", null));
			Columns.Add(base.CreateColumnDef("Version", "VARCHAR", "50"));
			Columns.Add(base.CreateColumnDef("Edition", "VARCHAR", "50"));
			ColumnsSchema self = this;
			// The position of each name here is the cell index ReadColumns reads, for example
			// Ordinal at 0 and CreateTime at 20. Index, DataTypeName and TableType are defined but
			// not selected.
			string[] names = new[]
			{
				"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition"
			};
			self.SelectTemplate = BuildSelect(names, null, null, null);
			this.ConstraintCommand = BuildCommand(null, null);
			ColumnsSchema target = this;
			names = new[]
			{
				"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition"
			};
			// Both lists hold 23 entries, paired by position: Ordinal gets "@p0", Edition's
			// predecessor chain ends with CreateTime getting "@p20", and Version and Edition
			// receive the configured strings as literals.
			object[] values = new object[]
			{
				new ConstantExpression("@p0"), new ConstantExpression("@p1"), new ConstantExpression("@p2"), new ConstantExpression("@p3"), new ConstantExpression("@p4"), new ConstantExpression("@p5"), new ConstantExpression("@p6"), new ConstantExpression("@p7"), new ConstantExpression("@p8"), new ConstantExpression("@p9"), new ConstantExpression("@p10"), new ConstantExpression("@p11"), new ConstantExpression("@p12"), new ConstantExpression("@p13"), new ConstantExpression("@p14"), new ConstantExpression("@p15"), new ConstantExpression("@p16"), new ConstantExpression("@p17"), new ConstantExpression("@p18"), new ConstantExpression("@p19"), new ConstantExpression("@p20"), this.Version, this.Edition
			};
			target.ParamSelect = BuildParamSelect(names, values);
		}

		public QueryCommand CreateColumnDef(string catalogName, string schemaName, string tableName)
		{
			ExpandExpression select = new ExpandExpression((SqlDialect)null);
			select.SetSource(SelectTemplate.GetSource());
			select.SetColumns(SelectTemplate.GetColumns());
			SchemaContext parameters = new SchemaContext();
			RowList<Direction> conditions = new RowList<Direction>();
			if(catalogName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("CatalogName"), BinaryOperator.Equal, new ConstantExpression("@CatalogName")));
				parameters.Add(new ParameterValue("CatalogName", catalogName));
			}
			if(schemaName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("SchemaName"), BinaryOperator.Equal, new ConstantExpression("@SchemaName")));
				parameters.Add(new ParameterValue("SchemaName", schemaName));
			}
			if(tableName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("TableName"), BinaryOperator.Equal, new ConstantExpression("@TableName")));
				parameters.Add(new ParameterValue("TableName", tableName));
			}
			// With all three arguments null no WHERE is set, so every row is selected and
			// CreateParameterSet returns an empty set.
			if(conditions.GetCount() > 0)
			{
				select.SetWhere(DummyNames.Combine(conditions, LogicalOperator.And));
			}
			// Carries over the template's order; the ColumnsSchema template was built without
			// order columns.
			select.SetOrderBy(SelectTemplate.GetOrderBy());
			QueryCommand command = new QueryCommand(new QueryOperation(select), this.CreateParameterSet(select, parameters));
			return command;
		}

		/// <summary>
		/// Builds a MergeOperation whose filters embed the argument values as string literals
		/// instead of parameters, so the returned command carries an empty parameter set.
		/// </summary>
		public QueryCommand CreateConstraintCommand(string catalogName, string schemaName, string tableName)
		{
			MergeOperation operation = new MergeOperation((SqlDialect)null);
			operation.SetSource(this.ConstraintCommand.GetSource());
			RowList<Direction> conditions = new RowList<Direction>();
			// Puts the template's own WHERE first, ahead of the optional per-argument conditions,
			// and combines all of them with AND.
			conditions.Add(this.ConstraintCommand.GetWhere());
			if(catalogName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("CatalogName"), BinaryOperator.Equal, new ConstantExpression(LiteralKind.String, catalogName)));
			}
			if(schemaName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("SchemaName"), BinaryOperator.Equal, new ConstantExpression(LiteralKind.String, schemaName)));
			}
			if(tableName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("TableName"), BinaryOperator.Equal, new ConstantExpression(LiteralKind.String, tableName)));
			}
			operation.SetWhere(DummyNames.Combine(conditions, LogicalOperator.And));
			QueryCommand command = new QueryCommand(new QueryOperation(operation), new SchemaContext());
			return command;
		}

		public QueryOperation GetParamCommand()
		{
			QueryOperation operation = new QueryOperation(ParamSelect);
			return operation;
		}

		/// <summary>
		/// Converts each row into a ColumnInfo, reading cells by their position in the
		/// SelectTemplate list. An empty reader returns an empty array without any cache check.
		/// </summary>
		public ColumnInfo[] ReadColumns(IResultReader reader)
		{
			RowList<ColumnInfo> columns = new RowList<ColumnInfo>();
			ExtraInfoSerializer serializer = new ExtraInfoSerializer();
			bool first = true;
			while(reader.Read())
			{
				if(first)
				{
					// Cell 20 is CreateTime in this select list. Only the first row is checked, so
					// that row's timestamp decides whether the whole result counts as expired.
					CheckCacheExpiry(reader.GetValue(20, 6));
					first = false;
				}
				// Unlike ReadParameters, these are direct casts: a database NULL in any of these
				// cells throws InvalidCastException instead of falling back to a default.
				int ordinal = (int)reader.GetValue(0, 11);
				string catalogName = (string)reader.GetValue(1, 16);
				string schemaName = (string)reader.GetValue(2, 16);
				string tableName = (string)reader.GetValue(3, 16);
				string columnName = (string)reader.GetValue(4, 16);
				int columnSize = (int)reader.GetValue(5, 11);
				int precision = (int)reader.GetValue(6, 11);
				int scale = (int)reader.GetValue(7, 11);
				int dataType = (int)reader.GetValue(8, 11);
				int binaryDataType = (int)reader.GetValue(9, 11);
				bool isDbGenerated = (bool)reader.GetValue(10, 3);
				bool isOwnedByDb = (bool)reader.GetValue(11, 3);
				bool isHidden = (bool)reader.GetValue(12, 3);
				bool isNullable = (bool)reader.GetValue(13, 3);
				bool isReadonly = (bool)reader.GetValue(14, 3);
				bool isKey = (bool)reader.GetValue(15, 3);
				bool isAutoIncrement = (bool)reader.GetValue(16, 3);
				string description = (string)reader.GetValue(17, 16);
				string reference = (string)reader.GetValue(18, 16);
				string extraInfo = (string)reader.GetValue(19, 16);
				columns.Add(new ColumnInfo(ordinal, catalogName, schemaName, tableName, columnName, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, serializer.Deserialize(extraInfo)));
			}
			ColumnInfo[] result = columns.ToArray();
			return result;
		}

		/// <summary>
		/// Serializes metadata to data table.
		/// </summary>
		/// <param name="columns">Metadata.</param>
		/// <returns>Serialized Metadata.</returns>
		public DataTable ToDataTable(ColumnInfo[] columns)
		{
			DataTable table = new DataTable();
			for(int index = 0; index < Columns.Count; index++)
			{
				ColumnDefinition definition = Columns[index];
				int typeCode = SqlTypeNameMapper.GetTypeCode(definition.TypeName);
				table.Columns.Add(new DataColumn(definition.Name, TypeNameResolver.GetClrType(typeCode)));
			}
			ExtraInfoSerializer serializer = new ExtraInfoSerializer();
			for(int index = 0; index < columns.Length; index++)
			{
				ColumnInfo column = columns[index];
				DataRow row = table.NewRow();
				row["Ordinal"] = column.GetOrdinal();
				row["CatalogName"] = column.GetCatalogName();
				row["SchemaName"] = column.GetSchemaName();
				row["TableName"] = column.GetTableName();
				row["ColumnName"] = column.GetColumnName();
				row["ColumnSize"] = column.GetColumnSize();
				row["Precision"] = column.GetPrecision();
				row["Scale"] = column.GetScale();
				row["DataType"] = column.GetDataType();
				row["BinaryDataType"] = column.GetBinaryDataType();
				row["IsDbGenerated"] = column.IsDbGenerated();
				row["IsOwnedByDB"] = column.IsOwnedByDb();
				row["IsHidden"] = column.IsHidden();
				row["IsNullable"] = column.IsNullable();
				row["IsReadonly"] = column.IsReadonly();
				row["IsKey"] = column.IsKey();
				row["IsAutoIncrement"] = column.IsAutoIncrement();
				row["Description"] = column.GetDescription();
				row["Reference"] = column.GetReference();
				row["ExtraInfo"] = serializer.Serialize(column);
				// Stamped with the local time at conversion. The Read methods later compare this
				// timestamp against CacheTimeout.
				row["CreateTime"] = DateTime.Now;
				row["Version"] = base.Version;
				row["Edition"] = this.Edition;
				table.Rows.Add(row);
			}
			DataTable result = table;
			return result;
		}
	}

	/// <summary>
	/// Class of Routine Metadata.
	/// </summary>
	internal sealed class ProcedureParametersSchema2 : MetadataSchemaBase
	{

		/// <summary>
		/// Assigned once in the constructor and read by the Create methods and GetResultCommand;
		/// unlike ColumnsSchema's fields, these are private.
		/// </summary>
		private ExpandExpression SelectTemplate;
		private MergeOperation ConstraintCommand;
		private SqlStatement ParamSelect;
		public ProcedureParametersSchema2(UriResolver context)
		{
			// The capacity of 20 equals the number of definitions added below.
			Initialize(context, 20);
			// No base qualification is needed here, because this class declares no other
			// CreateColumnDef.
			Columns.Add(CreateColumnDef("Index", "INTEGER", null));
			Columns.Add(CreateColumnDef("Ordinal", "INTEGER", null));
			Columns.Add(CreateColumnDef("Id", "VARCHAR", "2000"));
			Columns.Add(CreateColumnDef("CatalogName", "VARCHAR", "512"));
			Columns.Add(CreateColumnDef("SchemaName", "VARCHAR", "512"));
			Columns.Add(CreateColumnDef("FunctionName", "VARCHAR", "512"));
			Columns.Add(CreateColumnDef("ParameterName", "VARCHAR", "512"));
			Columns.Add(CreateColumnDef("ParamType", "INTEGER", null));
			Columns.Add(CreateColumnDef("DataType", "INTEGER", null));
			Columns.Add(CreateColumnDef("ColumnSize", "INTEGER", null));
			Columns.Add(CreateColumnDef("Precision", "INTEGER", null));
			Columns.Add(CreateColumnDef("Scale", "INTEGER", null));
			Columns.Add(CreateColumnDef("IsNullable", "BIT", null));
			Columns.Add(CreateColumnDef("IsRequired", "BIT", null));
			Columns.Add(CreateColumnDef("DataTypeName", "VARCHAR", "512"));
			Columns.Add(CreateColumnDef("Description", "TEXT", "5000"));
			Columns.Add(CreateColumnDef("ExtraInfo", "TEXT", "10000"));
			Columns.Add(CreateColumnDef("CreateTime", "TIMESTAMP", null));
			Columns.Add(CreateColumnDef("Version", "VARCHAR", "50"));
			Columns.Add(CreateColumnDef("Edition", "VARCHAR", "50"));
			ProcedureParametersSchema2 self = this;
			// The index of each name is the cell position ReadParameters reads, for example
			// Ordinal at 0 and CreateTime at 16.
			string[] names = new[]
			{
				"Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime"
			};
			string[] selectColumns = names;
			names = new[]
			{
				"Index"
			};
			// The results are ordered ascending by Index, even though Index itself is not in the
			// select list.
			self.SelectTemplate = BuildSelect(selectColumns, null, null, names);
			ConstraintCommand = BuildCommand(null, null);
			ProcedureParametersSchema2 target = this;
			names = new[]
			{
				"Index", "Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition"
			};
			string[] insertColumns = names;
			// Both lists hold 20 entries, paired by position: Index gets "@p0" through CreateTime
			// getting "@p17", and Version and Edition take the configured literals.
			object[] values = new object[]
			{
				new ConstantExpression("@p0"), new ConstantExpression("@p1"), new ConstantExpression("@p2"), new ConstantExpression("@p3"), new ConstantExpression("@p4"), new ConstantExpression("@p5"), new ConstantExpression("@p6"), new ConstantExpression("@p7"), new ConstantExpression("@p8"), new ConstantExpression("@p9"), new ConstantExpression("@p10"), new ConstantExpression("@p11"), new ConstantExpression("@p12"), new ConstantExpression("@p13"), new ConstantExpression("@p14"), new ConstantExpression("@p15"), new ConstantExpression("@p16"), new ConstantExpression("@p17"), this.Version, this.Edition
			};
			target.ParamSelect = BuildParamSelect(insertColumns, values);
		}

		/// <summary>
		/// Follows CreateColumnDef's pattern but filters on FunctionName instead of TableName. Each
		/// non-null argument adds an equality condition on a named placeholder and its value, and
		/// CreateParameterSet keeps only the referenced values. The result keeps the template's
		/// ordering by Index.
		/// </summary>
		public QueryCommand CreateProcedureCommand(string catalogName, string schemaName, string functionName)
		{
			ExpandExpression select = new ExpandExpression((SqlDialect)null);
			select.SetSource(SelectTemplate.GetSource());
			select.SetColumns(SelectTemplate.GetColumns());
			SchemaContext parameters = new SchemaContext();
			RowList<Direction> conditions = new RowList<Direction>();
			if(catalogName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("CatalogName"), BinaryOperator.Equal, new ConstantExpression("@CatalogName")));
				parameters.Add(new ParameterValue("CatalogName", catalogName));
			}
			if(schemaName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("SchemaName"), BinaryOperator.Equal, new ConstantExpression("@SchemaName")));
				parameters.Add(new ParameterValue("SchemaName", schemaName));
			}
			if(functionName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("FunctionName"), BinaryOperator.Equal, new ConstantExpression("@FunctionName")));
				parameters.Add(new ParameterValue("FunctionName", functionName));
			}
			if(conditions.GetCount() > 0)
			{
				select.SetWhere(DummyNames.Combine(conditions, LogicalOperator.And));
			}
			select.SetOrderBy(SelectTemplate.GetOrderBy());
			QueryCommand command = new QueryCommand(new QueryOperation(select), this.CreateParameterSet(select, parameters));
			return command;
		}

		/// <summary>
		/// Like CreateConstraintCommand: the argument values are inlined as string literals after
		/// the template's WHERE, and no parameters are bound.
		/// </summary>
		public QueryCommand CreateParameterCommand(string catalogName, string schemaName, string functionName)
		{
			MergeOperation operation = new MergeOperation((SqlDialect)null);
			operation.SetSource(ConstraintCommand.GetSource());
			RowList<Direction> conditions = new RowList<Direction>();
			conditions.Add(ConstraintCommand.GetWhere());
			if(catalogName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("CatalogName"), BinaryOperator.Equal, new ConstantExpression(LiteralKind.String, catalogName)));
			}
			if(schemaName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("SchemaName"), BinaryOperator.Equal, new ConstantExpression(LiteralKind.String, schemaName)));
			}
			if(functionName != null)
			{
				conditions.Add(new ComparisonExpression(new EntityTypeMarker("FunctionName"), BinaryOperator.Equal, new ConstantExpression(LiteralKind.String, functionName)));
			}
			operation.SetWhere(DummyNames.Combine(conditions, LogicalOperator.And));
			QueryCommand command = new QueryCommand(new QueryOperation(operation), new SchemaContext());
			return command;
		}

		public QueryOperation GetResultCommand()
		{
			QueryOperation operation = new QueryOperation(ParamSelect);
			return operation;
		}

		/// <summary>
		/// Reads each cell through the Read helpers, so a NULL cell takes the default given here
		/// instead of throwing. For example, a NULL IsNullable becomes true, a NULL ColumnSize
		/// becomes 255 and a NULL name becomes null.
		/// </summary>
		public ParameterInfo[] ReadParameters(IResultReader reader)
		{
			ParameterCollector parameters = new ParameterCollector();
			ExtraInfoSerializer serializer = new ExtraInfoSerializer();
			bool first = true;
			while(reader.Read())
			{
				if(first)
				{
					// Cell 16 is CreateTime in this select list; only the first row's timestamp is
					// checked.
					base.CheckCacheExpiry(reader.GetValue(16, 6));
					first = false;
				}
				int ordinal = ReadInt(reader, 0, 0);
				string id = ReadString(reader, 1, null);
				string catalogName = ReadString(reader, 2, null);
				string schemaName = ReadString(reader, 3, null);
				string functionName = ReadString(reader, 4, null);
				string parameterName = ReadString(reader, 5, null);
				int paramType = ReadInt(reader, 6, 0);
				int dataType = ReadInt(reader, 7, 16);
				int columnSize = ReadInt(reader, 8, 255);
				int precision = ReadInt(reader, 9, 255);
				int scale = ReadInt(reader, 10, 0);
				bool isNullable = ReadBool(reader, 11, true);
				bool isRequired = ReadBool(reader, 12, false);
				string dataTypeName = ReadString(reader, 13, null);
				string description = ReadString(reader, 14, null);
				string extraInfo = ReadString(reader, 15, null);
				parameters.Add(new ParameterInfo(ordinal, id, catalogName, schemaName, functionName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, serializer.Deserialize(extraInfo)));
			}
			ParameterInfo[] result = parameters.ToArray();
			return result;
		}
	}

	/// <summary>
	/// Class of Index Metadata.
	/// </summary>
	internal sealed class IndexesSchema2 : ColumnsSchema
	{
		/// <summary>
		/// The empty protected ColumnsSchema constructor runs first, so this constructor does all
		/// of the setup. The inherited query methods then work on the templates assigned here.
		/// </summary>
		public IndexesSchema2(UriResolver context)
		{
			Initialize(context, 15);
			// The cast selects the base definition helper, because the inherited
			// ColumnsSchema.CreateColumnDef with the same signature hides it.
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("Index", "INTEGER", null));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("Ordinal", "INTEGER", null));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("CatalogName", "VARCHAR", "512"));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("SchemaName", "VARCHAR", "512"));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("TableName", "VARCHAR", "512"));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("ColumnName", "VARCHAR", "512"));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("IndexName", "VARCHAR", "512"));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("SortOrder", "VARCHAR", "20"));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("IsUnique", "BIT", null));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("IsPrimary", "BIT", null));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("Type", "INTEGER", null));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("ExtraInfo", "TEXT", "10000"));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("CreateTime", "TIMESTAMP", null));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("Version", "VARCHAR", "50"));
			Columns.Add(((MetadataSchemaBase)this).CreateColumnDef("Edition", "VARCHAR", "50"));
			IndexesSchema2 self = this;
			// The index of each name is the cell position ReadIndexes reads, for example Ordinal
			// at 0, ExtraInfo at 10 and CreateTime at 11.
			string[] names = new[]
			{
				"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition"
			};
			string[] selectColumns = names;
			names = new[]
			{
				"Index"
			};
			// Ordered ascending by Index, which is not itself selected.
			self.SelectTemplate = BuildSelect(selectColumns, null, null, names);
			this.ConstraintCommand = BuildCommand(null, null);
			IndexesSchema2 target = this;
			names = new[]
			{
				"Index", "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition"
			};
			string[] insertColumns = names;
			// Both lists hold 15 entries: Index through CreateTime map to "@p0" through "@p12",
			// and Version and Edition take the configured literals.
			object[] values = new object[]
			{
				new ConstantExpression("@p0"), new ConstantExpression("@p1"), new ConstantExpression("@p2"), new ConstantExpression("@p3"), new ConstantExpression("@p4"), new ConstantExpression("@p5"), new ConstantExpression("@p6"), new ConstantExpression("@p7"), new ConstantExpression("@p8"), new ConstantExpression("@p9"), new ConstantExpression("@p10"), new ConstantExpression("@p11"), new ConstantExpression("@p12"), this.Version, this.Edition
			};
			target.ParamSelect = BuildParamSelect(insertColumns, values);
		}

		/// <summary>
		/// Uses direct casts as ReadColumns does, so a NULL cell throws, and only the first row's
		/// timestamp is checked. The IndexInfo constructor takes its arguments in a different order
		/// from the cell order, for example indexName before columnName.
		/// </summary>
		public IndexInfo[] ReadIndexes(IResultReader reader)
		{
			IndexInfoList indexes = new IndexInfoList();
			ExtraInfoSerializer serializer = new ExtraInfoSerializer();
			bool first = true;
			while(reader.Read())
			{
				if(first)
				{
					// Cell 11 is CreateTime in this select list.
					CheckCacheExpiry(reader.GetValue(11, 6));
					first = false;
				}
				int ordinal = (int)reader.GetValue(0, 11);
				string catalogName = (string)reader.GetValue(1, 16);
				string schemaName = (string)reader.GetValue(2, 16);
				string tableName = (string)reader.GetValue(3, 16);
				string columnName = (string)reader.GetValue(4, 16);
				string indexName = (string)reader.GetValue(5, 16);
				string sortOrder = (string)reader.GetValue(6, 16);
				bool isUnique = (bool)reader.GetValue(7, 3);
				bool isPrimary = (bool)reader.GetValue(8, 3);
				int type = (int)reader.GetValue(9, 11);
				string extraInfo = (string)reader.GetValue(10, 16);
				indexes.Add(new IndexInfo(catalogName, schemaName, tableName, indexName, columnName, isUnique, isPrimary, type, sortOrder, ordinal, serializer.Deserialize(extraInfo)));
			}
			IndexInfo[] result = indexes.ToArray();
			return result;
		}
	}
}
