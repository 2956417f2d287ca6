/*
 * Builds the query objects for procedure parameter metadata, a 20-column layout with no ObjectType
 * column, so its select and filter add no kind condition. FindParameters starts a new builder from
 * the prepared select and adds named @ parameters for each non-null argument. FindParameterNames
 * starts from the filter and embeds argument values directly. ReadParameters reads rows by
 * position in the order the select lists its columns, and ParameterSource wraps the shared
 * template.
 */
using System;

namespace DataProvider.Metadata
{
	/// <summary>
	/// Provides the metadata queries for procedure parameters.
	/// </summary>
	internal sealed class ProcedureParameterProvider : SchemaProviderBase
	{
		private QueryBuilder parameterQuery;
		private SimpleQueryBuilder parameterFilter;
		private QueryTemplate parameterTemplate;
		
		public ProcedureParameterProvider(ConnectionContext contextProvider)
		{
			// The 20 passed here equals the number of columns added below.
			this.Initialize(contextProvider, 20);
			
			base.Columns.Add(base.CreateColumn("Index", "INTEGER", null));
			base.Columns.Add(base.CreateColumn("Ordinal", "INTEGER", null));
			base.Columns.Add(base.CreateColumn("Id", "VARCHAR", "2000"));
			base.Columns.Add(base.CreateColumn("CatalogName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumn("SchemaName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumn("ProcedureName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumn("ParameterName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumn("ParamType", "INTEGER", null));
			base.Columns.Add(base.CreateColumn("DataType", "INTEGER", null));
			base.Columns.Add(base.CreateColumn("ColumnSize", "INTEGER", null));
			base.Columns.Add(base.CreateColumn("Precision", "INTEGER", null));
			base.Columns.Add(base.CreateColumn("Scale", "INTEGER", null));
			base.Columns.Add(base.CreateColumn("IsNullable", "BIT", null));
			base.Columns.Add(base.CreateColumn("IsRequired", "BIT", null));
			base.Columns.Add(base.CreateColumn("DataTypeName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumn("Description", "TEXT", "5000"));
			base.Columns.Add(base.CreateColumn("ExtraInfo", "TEXT", "10000"));
			base.Columns.Add(base.CreateColumn("CreateTime", "TIMESTAMP", null));
			base.Columns.Add(base.CreateColumn("Version", "VARCHAR", "50"));
			base.Columns.Add(base.CreateColumn("Edition", "VARCHAR", "50"));
			
			// No filter columns or values are given, so the select adds no kind restriction.
			// CreateTime comes last here, at position 16, which is why ReadParameters passes
			// position 16 rather than 0 to CheckCacheExpiry.
			this.parameterQuery = base.BuildSelect(new string[] {"Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime"}, null, null, new string[] {"Index"});
			
			this.parameterFilter = base.BuildFilter(null, null);
			
			// Twenty columns paired with twenty values: @p0 to @p17 fill Index through CreateTime,
			// then come Version and Edition, read once at construction.
			this.parameterTemplate = base.BuildColumnSelect(new string[] {"Index", "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition"}, new object[] {new Udp("@p0"), new Udp("@p1"), new Udp("@p2"), new Udp("@p3"), new Udp("@p4"), new Udp("@p5"), new Udp("@p6"), new Udp("@p7"), new Udp("@p8"), new Udp("@p9"), new Udp("@p10"), new Udp("@p11"), new Udp("@p12"), new Udp("@p13"), new Udp("@p14"), new Udp("@p15"), new Udp("@p16"), new Udp("@p17"), base.VersionValue, this.EditionValue});
		}
		
		public SchemaQuery FindParameters(string catalogName, string schemaName, string procedureName)
		{
			QueryBuilder builder = new QueryBuilder((QueryContext)null);
			builder.pH(this.parameterQuery.LH());
			builder.pe(this.parameterQuery.LT());
			
			ParameterCollection parameters = new ParameterCollection();
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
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
			
			if (procedureName != null)
			{
				conditions.Add(new ComparisonCondition(new ColumnRef("ProcedureName"), ComparisonOperator.Eq, new Udp("@ProcedureName")));
				parameters.Add(new ParameterEntry("ProcedureName", procedureName));
			}
			
			if (conditions.Cq() > 0)
			{
				builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			}
			
			builder.pp(this.parameterQuery.LZ());
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), base.BuildParameterList(builder, parameters));
			
			return cmd;
		}
		
		/// <summary>
		/// parameterFilter.LC is always added first. The other values are embedded as String-kind
		/// Udp values, so the returned collection has no entries.
		/// </summary>
		public SchemaQuery FindParameterNames(string catalogName, string schemaName, string procedureName)
		{
			SimpleQueryBuilder builder = new SimpleQueryBuilder((QueryContext)null);
			builder.pH(this.parameterFilter.LH());
			
			ConditionList<Condition> conditions = new ConditionList<Condition>();
			
			conditions.Add(this.parameterFilter.LC());
			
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
				conditions.Add(new ComparisonCondition(new ColumnRef("ProcedureName"), ComparisonOperator.Eq, new Udp(ParameterKind.String, procedureName)));
			}
			
			builder.pY(SqlTypeHelpers.CombineJoins(conditions, LogicalOperator.And));
			
			SchemaQuery cmd = new SchemaQuery(new RowsetSource(builder), new ParameterCollection());
			return cmd;
		}
		
		/// <summary>
		/// Gets the source which stores the parameters information list.
		/// </summary>
		/// <returns>The parameters source.</returns>
		public RowsetSource ParameterSource()
		{
			RowsetSource i = new RowsetSource(this.parameterTemplate);
			return i;
		}
		
		public ParameterRow[] ReadParameters(RecordReader reader)
		{
			RowCollector list = new RowCollector();
			ExtraInfoParser converter = new ExtraInfoParser();
			
			bool first = true;
			while (reader.ea())
			{
				if (first)
				{
					// Only the first row's position-16 value, CreateTime in parameterQuery's list,
					// reaches CheckCacheExpiry.
					base.CheckCacheExpiry(reader.vU(16, 6));
					first = false;
				}
				
				// Positions 0 to 15 follow parameterQuery's column order from Ordinal to
				// ExtraInfo, so changing that list means changing these indexes.
				int ordinal = this.ReadInt(reader, 0, 0);
				string id = base.ReadString(reader, 1, null);
				string catalogName = base.ReadString(reader, 2, null);
				string schemaName = base.ReadString(reader, 3, null);
				string procedureName = base.ReadString(reader, 4, null);
				string paramName = base.ReadString(reader, 5, null);
				int paramType = this.ReadInt(reader, 6, 0);
				int dataType = this.ReadInt(reader, 7, 16);
				int columnSize = this.ReadInt(reader, 8, 255);
				int precision = this.ReadInt(reader, 9, 255);
				int scale = this.ReadInt(reader, 10, 0);
				bool isNullable = this.ReadBool(reader, 11, true);
				bool isRequired = this.ReadBool(reader, 12, false);
				string dataTypeName = base.ReadString(reader, 13, null);
				string description = base.ReadString(reader, 14, null);
				string extraInfo = base.ReadString(reader, 15, null);
				
				list.S(new ParameterRow(ordinal, id, catalogName, schemaName, procedureName, paramName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, converter.N(extraInfo)));
			}
			
			ParameterRow[] states = list.r();
			return states;
		}
	}
}
