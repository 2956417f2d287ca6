/*
 * Builds the query objects that select and filter catalog, schema, table, procedure and function
 * metadata. All five kinds share one 14-column row layout, and the ObjectType literal tells them
 * apart. The constructor prepares three objects for each kind: a select query, a filter and a
 * column template, each fixed to that kind's literal. The Find methods start a new builder from
 * one prepared object and AND on an equality condition for each non-null argument. Some of them
 * bind arguments as named @ placeholders collected into a ParameterCollection; the rest put each
 * value inside the comparison and return an empty collection. The Read methods turn reader rows
 * into row objects by fixed column position, so they must stay in step with the select lists built
 * in the constructor, and ToDataTable lays table rows back out in the 14-column shape.
 */
using System;
using System.Data;

namespace DataProvider.Metadata
{
	/// <summary>
	/// Provides the metadata queries for catalogs, schemas, tables, procedures and functions.
	/// </summary>
	internal sealed class DatabaseSchemaProvider : SchemaProviderBase
	{
		/// <summary>
		/// Set once in the constructor. The Find methods add their conditions to a new builder and
		/// condition list, not to these fields, so one instance serves every call.
		/// </summary>
		private readonly QueryBuilder catalogQuery;
		private readonly QueryBuilder schemaQuery;
		private readonly QueryBuilder tableQuery;
		private readonly QueryBuilder procedureQuery;
		private readonly QueryBuilder functionQuery;
		/// <summary>
		/// Filter counterparts of the queries above, built from only the ObjectType column and the
		/// kind literal. GetSchemas, FindSchemas, FindTablesOfType and the Find...Names methods
		/// start from these.
		/// </summary>
		private readonly SimpleQueryBuilder catalogFilter;
		private readonly SimpleQueryBuilder schemaFilter;
		private readonly SimpleQueryBuilder tableFilter;
		private readonly SimpleQueryBuilder procedureFilter;
		private readonly SimpleQueryBuilder functionFilter;
		/// <summary>
		/// Used by the Source methods. Each template pairs a column list with a value list of the
		/// same length.
		/// </summary>
		private readonly QueryTemplate catalogTemplate;
		private readonly QueryTemplate schemaTemplate;
		private readonly QueryTemplate tableTemplate;
		private readonly QueryTemplate procedureTemplate;
		private readonly QueryTemplate functionTemplate;
		
		public DatabaseSchemaProvider(ConnectionContext contextProvider)
		{
			// The 14 passed here equals the number of columns added below.
			this.Initialize(contextProvider, 14);
			
			// ToDataTable walks base.Columns by index, so the order of these Add calls becomes the
			// column order of the DataTable it builds.
			base.Columns.Add(this.CreateColumn("Index", "INTEGER", "10"));
			base.Columns.Add(this.CreateColumn("CatalogName", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumn("SchemaName", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumn("Name", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumn("Type", "VARCHAR", "50"));
			base.Columns.Add(this.CreateColumn("Properties", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumn("Remark", "TEXT", "5000"));
			base.Columns.Add(this.CreateColumn("IsHidden", "BIT", "5"));
			base.Columns.Add(this.CreateColumn("Description", "TEXT", "5000"));
			base.Columns.Add(this.CreateColumn("ExtraInfo", "TEXT", "10000"));
			base.Columns.Add(this.CreateColumn("ObjectType", "VARCHAR", "50"));
			base.Columns.Add(this.CreateColumn("CreateTime", "TIMESTAMP", null));
			base.Columns.Add(this.CreateColumn("Version", "VARCHAR", "50"));
			base.Columns.Add(this.CreateColumn("Edition", "VARCHAR", "50"));
			// This column order is the read order in ReadCatalogs. Position 0 (CreateTime) goes to
			// CheckCacheExpiry, 1 is Name and 2 is ExtraInfo. Inserting a column before ExtraInfo
			// would make ReadCatalogs read the wrong value.
			this.catalogQuery = this.BuildSelect(new string[] { "CreateTime", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new object[] { "CATALOG" }, new string[] { "Index" });
			this.catalogFilter = this.BuildFilter(new string[] { "ObjectType" }, new object[] { "CATALOG" });
			// The two arrays are paired by position: Index=@p0, Name=@p1, ExtraInfo=@p2,
			// ObjectType=the CATALOG literal, CreateTime=@p3, then Version and Edition.
			// Placeholder numbers skip the literal slots. VersionValue and EditionValue are read
			// once, when the constructor runs.
			this.catalogTemplate = this.BuildColumnSelect(new string[] { "Index", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new Udp("@p0"), new Udp("@p1"), new Udp("@p2"), "CATALOG", new Udp("@p3"), base.VersionValue, this.EditionValue });
			// Schema rows put CatalogName at position 1, which shifts Name to 2 and ExtraInfo to
			// 3, the positions ReadSchemas reads.
			this.schemaQuery = this.BuildSelect(new string[] { "CreateTime", "CatalogName", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new object[] { "SCHEMA" }, new string[] { "Index" });
			this.schemaFilter = this.BuildFilter(new string[] { "ObjectType" }, new object[] { "SCHEMA" });
			this.schemaTemplate = this.BuildColumnSelect(new string[] { "Index", "CatalogName", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new Udp("@p0"), new Udp("@p1"), new Udp("@p2"), new Udp("@p3"), "SCHEMA", new Udp("@p4"), base.VersionValue, this.EditionValue });
			// Ten columns. ReadTables reads positions 0 through 8; ObjectType at position 9 is
			// selected but not read there.
			this.tableQuery = this.BuildSelect(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new object[] { "TABLE" }, new string[] { "Index" });
			this.tableFilter = this.BuildFilter(new string[] { "ObjectType" }, new object[] { "TABLE" });
			// Thirteen columns and thirteen values: @p0 to @p8 fill Index through ExtraInfo, TABLE
			// fills ObjectType and @p9 fills CreateTime. Description is not part of the table
			// template.
			this.tableTemplate = this.BuildColumnSelect(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new Udp("@p0"), new Udp("@p1"), new Udp("@p2"), new Udp("@p3"), new Udp("@p4"), new Udp("@p5"), new Udp("@p6"), new Udp("@p7"), new Udp("@p8"), "TABLE", new Udp("@p9"), base.VersionValue, this.EditionValue });
			// The procedure and function queries select the same seven columns and differ only in
			// the ObjectType literal, so ReadProcedures and ReadFunctions read identical
			// positions.
			this.procedureQuery = this.BuildSelect(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new object[] { "PROCEDURE" }, new string[] { "Index" });
			this.procedureFilter = this.BuildFilter(new string[] { "ObjectType" }, new object[] { "PROCEDURE" });
			this.procedureTemplate = this.BuildColumnSelect(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new Udp("@p0"), new Udp("@p1"), new Udp("@p2"), new Udp("@p3"), new Udp("@p4"), new Udp("@p5"), new Udp("@p6"), "PROCEDURE", new Udp("@p7"), base.VersionValue, this.EditionValue });
			this.functionQuery = this.BuildSelect(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new object[] { "FUNCTION" }, new string[] { "Index" });
			this.functionFilter = this.BuildFilter(new string[] { "ObjectType" }, new object[] { "FUNCTION" });
			this.functionTemplate = this.BuildColumnSelect(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new Udp("@p0"), new Udp("@p1"), new Udp("@p2"), new Udp("@p3"), new Udp("@p4"), new Udp("@p5"), new Udp("@p6"), "FUNCTION", new Udp("@p7"), base.VersionValue, this.EditionValue });
		}
		
		/// <summary>
		/// Create command to select catalogs.
		/// </summary>
		/// <returns>Command</returns>
		public SchemaQuery GetCatalogs()
		{
			// The prebuilt query is used as is, with no conditions or parameters added.
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(this.catalogQuery), new ParameterCollection(0));
			return cmd;
		}
		
		/// <summary>
		/// Create command to select schema.
		/// </summary>
		/// <param name="catalogName">can be null</param>
		/// <returns>Command</returns>
		public SchemaQuery FindCatalogs(string catalogName)
		{
			// Built from schemaQuery, not catalogQuery, so the rows come from the SCHEMA query,
			// narrowed by CatalogName when one is given.
			QueryBuilder builder = new QueryBuilder((QueryContext)null);
			builder.pH(this.schemaQuery.LH());
			builder.pe(this.schemaQuery.LT());
			
			ParameterCollection parameters = new ParameterCollection();
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
			// Unlike the other Find methods, this one adds the condition from LC only when it is
			// not null.
			if (this.schemaQuery.LC() != null)
			{
				conditions.Add(this.schemaQuery.LC());
			}
			
			if (catalogName != null)
			{
				// The value is not placed in the expression. The @CatalogName placeholder is
				// paired with a ParameterEntry named CatalogName, without the @, and
				// BuildParameterList receives both the builder and the entries.
				conditions.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Eq, new Udp("@CatalogName")));
				parameters.Add(new ParameterEntry("CatalogName", catalogName));
			}
			
			// All collected conditions are joined with And, so each non-null argument narrows the
			// result further.
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			builder.pp(this.schemaQuery.LZ());
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), base.BuildParameterList(builder, parameters));
			return cmd;
		}
		
		/// <summary>
		/// Create command to select tables.
		/// </summary>
		/// <param name="catalogName">can be null</param>
		/// <param name="schemaName">can be null</param>
		/// <param name="tableName">can be null</param>
		/// <param name="tableTypes">can be null</param>
		/// <returns>Command</returns>
		public SchemaQuery FindTables(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			// Example: catalogName "main" and tableName "orders", with the others null, gives the
			// LC condition And CatalogName = @CatalogName And Name = @Name, with entries
			// CatalogName=main and Name=orders.
			QueryBuilder builder = new QueryBuilder((QueryContext)null);
			builder.pH(this.tableQuery.LH());
			builder.pe(this.tableQuery.LT());
			
			ParameterCollection parameters = new ParameterCollection();
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			conditions.Add(this.tableQuery.LC());
			
			if (catalogName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Eq, new Udp("@CatalogName")));
				parameters.Add(new ParameterEntry("CatalogName", catalogName));
			}
			
			if (schemaName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("SchemaName"), ComparisonOperator.Eq, new Udp("@SchemaName")));
				parameters.Add(new ParameterEntry("SchemaName", schemaName));
			}
			
			if (tableName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("Name"), ComparisonOperator.Eq, new Udp("@Name")));
				parameters.Add(new ParameterEntry("Name", tableName));
			}
			
			// A null or empty tableTypes adds no type condition, so rows of every Type remain.
			if (tableTypes != null && tableTypes.Length > 0)
			{
				if (tableTypes.Length == 1)
				{
					// A single type becomes a plain equality on @Type.
					conditions.Add(new ComparisonCondition(new ColumnRef("Type"), ComparisonOperator.Eq, new Udp("@Type")));
					parameters.Add(new ParameterEntry("Type", tableTypes[0]));
				}
				else
				{
					// Several types become an In list with numbered placeholders. For {TABLE,
					// VIEW} that is Type In (@Type0, @Type1) with entries Type0=TABLE and
					// Type1=VIEW, so each placeholder and its entry must use the same index.
					IExpression[] ps = new IExpression[tableTypes.Length];
					
					for (int i = 0; i < tableTypes.Length; i++)
					{
						ps[i] = new Udp("@Type" + i);
						parameters.Add(new ParameterEntry("Type" + i, tableTypes[i]));
					}
					
					conditions.Add(new ComparisonCondition(new ColumnRef("Type"), ComparisonOperator.In, new ExpressionList(ps)));
				}
			}
			
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			builder.pp(this.tableQuery.LZ());
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), base.BuildParameterList(builder, parameters));
			return cmd;
		}
		
		/// <summary>
		/// Create command to select procedures.
		/// </summary>
		/// <param name="catalogName">can be null</param>
		/// <param name="schemaName">can be null</param>
		/// <param name="procedureName">can be null</param>
		/// <returns>Command</returns>
		public SchemaQuery FindProcedures(string catalogName, string schemaName, string procedureName)
		{
			QueryBuilder builder = new QueryBuilder((QueryContext)null);
			builder.pH(this.procedureQuery.LH());
			builder.pe(this.procedureQuery.LT());
			
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
			conditions.Add(this.procedureQuery.LC());
			
			if (catalogName != null)
			{
				// Arguments are embedded as String-kind Udp values inside each comparison rather
				// than as named placeholders. That is why the returned query carries
				// ParameterCollection(0) with nothing added.
				conditions.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, catalogName)));
			}
			
			if (schemaName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("SchemaName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, schemaName)));
			}
			
			if (procedureName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("Name"), ComparisonOperator.Eq, new Udp(ParameterKind.String, procedureName)));
			}
			
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			builder.pp(this.procedureQuery.LZ());
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), new ParameterCollection(0));
			return cmd;
		}
		
		/// <summary>
		/// Create command to select functions.
		/// </summary>
		/// <param name="catalogName">can be null</param>
		/// <param name="schemaName">can be null</param>
		/// <param name="functionName">can be null</param>
		/// <returns>Command</returns>
		public SchemaQuery FindFunctions(string catalogName, string schemaName, string functionName)
		{
			// Same shape as FindProcedures, built from functionQuery and its FUNCTION condition.
			QueryBuilder builder = new QueryBuilder((QueryContext)null);
			builder.pH(this.functionQuery.LH());
			builder.pe(this.functionQuery.LT());
			
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
			conditions.Add(this.functionQuery.LC());
			
			if (catalogName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, catalogName)));
			}
			
			if (schemaName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("SchemaName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, schemaName)));
			}
			
			if (functionName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("Name"), ComparisonOperator.Eq, new Udp(ParameterKind.String, functionName)));
			}
			
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			builder.pp(this.functionQuery.LZ());
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), new ParameterCollection(0));
			return cmd;
		}
		
		/// <summary>
		/// Create command that filters the cached catalogs.
		/// </summary>
		/// <returns>Command</returns>
		public SchemaQuery GetSchemas()
		{
			// Wraps catalogFilter, so the rows it filters are CATALOG rows. No conditions are
			// added.
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(this.catalogFilter), new ParameterCollection());
			return cmd;
		}
		
		/// <summary>
		/// Create command that filters the cached schemas.
		/// </summary>
		/// <param name="catalogName">can be null</param>
		/// <returns>Command</returns>
		public SchemaQuery FindSchemas(string catalogName)
		{
			// The filter methods copy only LH into a SimpleQueryBuilder and then set the combined
			// condition. Unlike the QueryBuilder methods, they never call pe or pp.
			SimpleQueryBuilder builder = new SimpleQueryBuilder((QueryContext)null);
			builder.pH(this.schemaFilter.LH());
			
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
			conditions.Add(this.schemaFilter.LC());
			
			if (catalogName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, catalogName)));
			}
			
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), new ParameterCollection());
			return cmd;
		}
		
		/// <summary>
		/// Create command that filters the cached tables.
		/// </summary>
		/// <param name="catalogName">can be null</param>
		/// <param name="schemaName">can be null</param>
		/// <param name="tableName">can be null</param>
		/// <param name="tableTypes">can be null</param>
		/// <returns>Command</returns>
		public SchemaQuery FindTablesOfType(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			SimpleQueryBuilder builder = new SimpleQueryBuilder((QueryContext)null);
			builder.pH(this.tableFilter.LH());
			
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
			conditions.Add(this.tableFilter.LC());
			
			// The type condition is added before the catalog, schema and name conditions, the
			// reverse of FindTables. Inside the And this changes only the order of terms. Values
			// are embedded, so even the In list needs no named entries.
			if (tableTypes != null && tableTypes.Length > 0)
			{
				if (tableTypes.Length == 1)
				{
					conditions.Add(new ComparisonCondition(new ColumnRef("Type"), ComparisonOperator.Eq, new Udp(ParameterKind.String, tableTypes[0])));
				}
				else
				{
					IExpression[] ps = new IExpression[tableTypes.Length];
					
					for (int i = 0; i < tableTypes.Length; i++)
					{
						ps[i] = new Udp(ParameterKind.String, tableTypes[i]);
					}
					
					ExpressionList types = new ExpressionList(ps);
					conditions.Add(new ComparisonCondition(new ColumnRef("Type"), ComparisonOperator.In, types));
				}
			}
			
			if (catalogName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, catalogName)));
			}
			
			if (schemaName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("SchemaName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, schemaName)));
			}
			
			if (tableName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("Name"), ComparisonOperator.Eq, new Udp(ParameterKind.String, tableName)));
			}
			
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), new ParameterCollection());
			return cmd;
		}
		
		/// <summary>
		/// Create command that filters the cached procedures.
		/// </summary>
		/// <param name="catalogName">can be null</param>
		/// <param name="schemaName">can be null</param>
		/// <param name="procedureName">can be null</param>
		/// <returns>Command</returns>
		public SchemaQuery FindProcedureNames(string catalogName, string schemaName, string procedureName)
		{
			// Matches procedureName against the Name column. FindFunctionNames follows the same
			// pattern with functionFilter.
			SimpleQueryBuilder builder = new SimpleQueryBuilder((QueryContext)null);
			builder.pH(this.procedureFilter.LH());
			
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
			conditions.Add(this.procedureFilter.LC());
			
			if (catalogName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, catalogName)));
			}
			
			if (schemaName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("SchemaName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, schemaName)));
			}
			
			if (procedureName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("Name"), ComparisonOperator.Eq, new Udp(ParameterKind.String, procedureName)));
			}
			
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), new ParameterCollection());
			return cmd;
		}
		
		/// <summary>
		/// Create command that filters the cached functions.
		/// </summary>
		/// <param name="catalogName">can be null</param>
		/// <param name="schemaName">can be null</param>
		/// <param name="functionName">can be null</param>
		/// <returns>Command</returns>
		public SchemaQuery FindFunctionNames(string catalogName, string schemaName, string functionName)
		{
			SimpleQueryBuilder builder = new SimpleQueryBuilder((QueryContext)null);
			builder.pH(this.functionFilter.LH());
			
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
			conditions.Add(this.functionFilter.LC());
			
			if (catalogName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, catalogName)));
			}
			
			if (schemaName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("SchemaName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, schemaName)));
			}
			
			if (functionName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("Name"), ComparisonOperator.Eq, new Udp(ParameterKind.String, functionName)));
			}
			
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), new ParameterCollection());
			return cmd;
		}
		
		#region Schemas
		
		/// <summary>
		/// Gets the source which stores the catalogs information list.
		/// </summary>
		/// <returns>The catalogs source.</returns>
		public RowsetSource CatalogSource()
		{
			// Each call returns a new RowsetSource, but every one wraps the same catalogTemplate
			// instance built in the constructor.
			RowsetSource i = new RowsetSource(this.catalogTemplate);
			return i;
		}
		
		/// <summary>
		/// Gets the source which stores the schemas information list.
		/// </summary>
		/// <returns>The schemas source.</returns>
		public RowsetSource SchemaSource()
		{
			RowsetSource i = new RowsetSource(this.schemaTemplate);
			return i;
		}
		
		/// <summary>
		/// Gets the source which stores the tables information list.
		/// </summary>
		/// <returns>The tables source.</returns>
		public RowsetSource TableSource()
		{
			RowsetSource i = new RowsetSource(this.tableTemplate);
			return i;
		}
		
		/// <summary>
		/// Gets the source which stores the procedures information list.
		/// </summary>
		/// <returns>The procedures source.</returns>
		public RowsetSource ProcedureSource()
		{
			RowsetSource i = new RowsetSource(this.procedureTemplate);
			return i;
		}
		
		/// <summary>
		/// Gets the source which stores the functions information list.
		/// </summary>
		/// <returns>The functions source.</returns>
		public RowsetSource FunctionSource()
		{
			RowsetSource i = new RowsetSource(this.functionTemplate);
			return i;
		}
		
		#endregion
		
		#region Load
		
		/// <summary>
		/// Loads catalogs from reader.
		/// </summary>
		/// <returns>A catalog array.</returns>
		public CatalogRow[] ReadCatalogs(RecordReader reader)
		{
			// Only the first row passes its position-0 value to CheckCacheExpiry. A reader with no
			// rows never makes that call.
			ConditionList<CatalogRow> list = new ConditionList<CatalogRow>();
			ExtraInfoParser converter = new ExtraInfoParser();
			
			bool first = true;
			while (reader.ea())
			{
				if (first)
				{
					base.CheckCacheExpiry(reader.vU(0, 6));
					first = false;
				}
				
				// The (string) casts yield null for a null value and throw InvalidCastException
				// for any other non-string object.
				string name = (string)reader.vU(1, 16);
				string extraInfo = (string)reader.vU(2, 16);
				
				// ExtraInfo goes through converter.N before it is stored, and one ExtraInfoParser
				// is reused for every row.
				list.Add(new CatalogRow(name, converter.N(extraInfo)));
			}
			
			CatalogRow[] states = list.S();
			return states;
		}
		
		/// <summary>
		/// Loads schemas from reader.
		/// </summary>
		/// <returns>A schema array.</returns>
		public SchemaRow[] ReadSchemas(RecordReader reader)
		{
			ConditionList<SchemaRow> list = new ConditionList<SchemaRow>();
			ExtraInfoParser converter = new ExtraInfoParser();
			
			bool first = true;
			while (reader.ea())
			{
				if (first)
				{
					base.CheckCacheExpiry(reader.vU(0, 6));
					first = false;
				}
				
				// Positions 1 to 3 follow schemaQuery's column list after CreateTime.
				string catalogName = (string)reader.vU(1, 16);
				string name = (string)reader.vU(2, 16);
				string extraInfo = (string)reader.vU(3, 16);
				
				list.Add(new SchemaRow(catalogName, name, converter.N(extraInfo)));
			}
			
			SchemaRow[] states = list.S();
			return states;
		}
		
		/// <summary>
		/// Loads tables from reader.
		/// </summary>
		/// <returns>A table array.</returns>
		public TableRow[] ReadTables(RecordReader reader)
		{
			ConditionList<TableRow> list = new ConditionList<TableRow>();
			ExtraInfoParser converter = new ExtraInfoParser();
			
			bool first = true;
			while (reader.ea())
			{
				if (first)
				{
					base.CheckCacheExpiry(reader.vU(0, 6));
					first = false;
				}
				
				// Positions 1 to 8 follow tableQuery's column list; position 9, ObjectType, is
				// skipped.
				string catalogName = (string)reader.vU(1, 16);
				string schemaName = (string)reader.vU(2, 16);
				string tableName = (string)reader.vU(3, 16);
				string tableType = (string)reader.vU(4, 16);
				string props = (string)reader.vU(5, 16);
				string remark = (string)reader.vU(6, 16);
				// The (bool) unboxing throws NullReferenceException if position 7 yields null, and
				// InvalidCastException if it holds another type.
				bool isHidden = (bool)reader.vU(7, 3);
				string extraInfo = (string)reader.vU(8, 16);
				
				list.Add(new TableRow(catalogName, schemaName, tableName, tableType, props, remark, isHidden, converter.N(extraInfo)));
			}
			
			TableRow[] states = list.S();
			return states;
		}
		
		/// <summary>
		/// Loads procedures from reader.
		/// </summary>
		/// <returns>A procedures array.</returns>
		public RoutineRow[] ReadProcedures(RecordReader reader)
		{
			// Procedures and functions both become RoutineRow objects read from the same seven
			// positions; only the query feeding the reader differs.
			ConditionList<RoutineRow> list = new ConditionList<RoutineRow>();
			ExtraInfoParser converter = new ExtraInfoParser();
			
			bool first = true;
			while (reader.ea())
			{
				if (first)
				{
					base.CheckCacheExpiry(reader.vU(0, 6));
					first = false;
				}
				
				string catalogName = (string)reader.vU(1, 16);
				string schemaName = (string)reader.vU(2, 16);
				string procedureName = (string)reader.vU(3, 16);
				string procedureType = (string)reader.vU(4, 16);
				string description = (string)reader.vU(5, 16);
				string extraInfo = (string)reader.vU(6, 16);
				
				list.Add(new RoutineRow(catalogName, schemaName, procedureName, procedureType, description, converter.N(extraInfo)));
			}
			
			RoutineRow[] states = list.S();
			return states;
		}
		
		/// <summary>
		/// Loads functions from reader.
		/// </summary>
		/// <returns>A functions array.</returns>
		public RoutineRow[] ReadFunctions(RecordReader reader)
		{
			ConditionList<RoutineRow> list = new ConditionList<RoutineRow>();
			ExtraInfoParser converter = new ExtraInfoParser();
			
			bool first = true;
			while (reader.ea())
			{
				if (first)
				{
					base.CheckCacheExpiry(reader.vU(0, 6));
					first = false;
				}
				
				// Same position layout as ReadProcedures: 1 catalog, 2 schema, 3 name, 4 type, 5
				// description, 6 extra info.
				string catalogName = (string)reader.vU(1, 16);
				string schemaName = (string)reader.vU(2, 16);
				string functionName = (string)reader.vU(3, 16);
				string functionType = (string)reader.vU(4, 16);
				string description = (string)reader.vU(5, 16);
				string extraInfo = (string)reader.vU(6, 16);
				
				list.Add(new RoutineRow(catalogName, schemaName, functionName, functionType, description, converter.N(extraInfo)));
			}
			
			RoutineRow[] states = list.S();
			return states;
		}
		
		#endregion
		
		#region ToDataTable
		
		/// <summary>
		/// Converts tables to DataTable.
		/// </summary>
		/// <returns>A DataTable.</returns>
		public DataTable ToDataTable(TableRow[] tables)
		{
			DataTable table = new DataTable();
			
			// DataTable columns follow base.Columns order. Each is named from col.r and typed
			// through TypeMapper.E and DbTypeConverter.K.
			for (int i = 0; i < base.Columns.Count; i++)
			{
				ColumnDefinition col = base.Columns[i];
				int dataType = TypeMapper.E(col.u);
				
				table.Columns.Add(new DataColumn(col.r, DbTypeConverter.K(dataType)));
			}
			
			ExtraInfoParser converter = new ExtraInfoParser();
			
			for (int i = 0; i < tables.Length; i++)
			{
				TableRow t = tables[i];
				
				DataRow row = table.NewRow();
				// Index is 1-based and taken from the array position, so the third element gets 3
				// whatever order the tables arrive in.
				row["Index"] = i + 1;
				// The indexer looks columns up by these literal names, so they must match the
				// col.r names added above; DataRow throws ArgumentException for an unknown name.
				// Description is never set and keeps its default of DBNull.Value.
				row["CatalogName"] = t.K();
				row["SchemaName"] = t.P();
				row["Name"] = t.E();
				row["Type"] = t.F();
				row["Properties"] = t.c();
				row["Remark"] = t.S();
				row["IsHidden"] = t.u();
				// ExtraInfo is produced by converter.i from the whole TableRow, not from a single
				// field.
				row["ExtraInfo"] = converter.i(t);
				row["ObjectType"] = "TABLE";
				// DateTime.Now is read once per row, so rows from one call can carry slightly
				// different times.
				row["CreateTime"] = DateTime.Now;
				row["Version"] = base.VersionValue;
				row["Edition"] = this.EditionValue;
				
				table.Rows.Add(row);
			}
			
			return table;
		}
		
		#endregion
	}
}
