/*
 * Defines the stored layout for procedure-parameter metadata and builds its queries, following
 * ColumnsMetadata's pattern but with its own private prepared select, filter and projection. The
 * constructor registers 20 descriptors and prepares a select over 17 of them, ordered by Index.
 * The three-string query method filters by catalog, schema and function through named parameters,
 * FilterProcedureColumns does the same with inlined literals, and GetProjection exposes the
 * projection. ReadProcedureParams turns rows into MetadataRow objects, using the base
 * GetXOrDefault helpers so DBNull cells fall back to defaults.
 */
namespace App.ConnectionMetadata
{
	internal sealed class ProcedureColumnsMetadata : MetadataBase
	{
		private SelectBuilder selectStatement;
		private FilterQuery emptyFilter;
		private ProjectionBuilder projection;
		/// <summary>
		/// Initialize must run first to create Columns. The descriptor calls go through base.
		/// because this class's own CreateColumnDescriptor, with three string parameters, hides the
		/// base one, so an unqualified call would build a query instead of a descriptor.
		/// </summary>
		public ProcedureColumnsMetadata(MetadataContext context)
		{
			this.Initialize(context, 20);
			base.Columns.Add(base.CreateColumnDescriptor("Index", "INTEGER", null));
			base.Columns.Add(base.CreateColumnDescriptor("Ordinal", "INTEGER", null));
			base.Columns.Add(base.CreateColumnDescriptor("Id", "VARCHAR", "2000"));
			base.Columns.Add(base.CreateColumnDescriptor("CatalogName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumnDescriptor("SchemaName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumnDescriptor("FunctionName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumnDescriptor("ParameterName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumnDescriptor("ParamType", "INTEGER", null));
			base.Columns.Add(base.CreateColumnDescriptor("DataType", "INTEGER", null));
			base.Columns.Add(base.CreateColumnDescriptor("ColumnSize", "INTEGER", null));
			base.Columns.Add(base.CreateColumnDescriptor("Precision", "INTEGER", null));
			base.Columns.Add(base.CreateColumnDescriptor("Scale", "INTEGER", null));
			base.Columns.Add(base.CreateColumnDescriptor("IsNullable", "BIT", null));
			base.Columns.Add(base.CreateColumnDescriptor("IsRequired", "BIT", null));
			base.Columns.Add(base.CreateColumnDescriptor("DataTypeName", "VARCHAR", "512"));
			base.Columns.Add(base.CreateColumnDescriptor("Description", "TEXT", "5000"));
			base.Columns.Add(base.CreateColumnDescriptor("ExtraInfo", "TEXT", "10000"));
			base.Columns.Add(base.CreateColumnDescriptor("CreateTime", "TIMESTAMP", null));
			base.Columns.Add(base.CreateColumnDescriptor("Version", "VARCHAR", "50"));
			base.Columns.Add(base.CreateColumnDescriptor("Edition", "VARCHAR", "50"));
			// Version and Edition are not selected, and Index is used only for ordering. The
			// positions here are the ones ReadProcedureParams reads from, with CreateTime at 16.
			string[] selectColumns = new string[17];
			selectColumns[0] = "Ordinal";
			selectColumns[1] = "Id";
			selectColumns[2] = "CatalogName";
			selectColumns[3] = "SchemaName";
			selectColumns[4] = "FunctionName";
			selectColumns[5] = "ParameterName";
			selectColumns[6] = "ParamType";
			selectColumns[7] = "DataType";
			selectColumns[8] = "ColumnSize";
			selectColumns[9] = "Precision";
			selectColumns[10] = "Scale";
			selectColumns[11] = "IsNullable";
			selectColumns[12] = "IsRequired";
			selectColumns[13] = "DataTypeName";
			selectColumns[14] = "Description";
			selectColumns[15] = "ExtraInfo";
			selectColumns[16] = "CreateTime";
			string[] orderColumns = new string[1];
			orderColumns[0] = "Index";
			this.selectStatement = this.BuildSelectStatement(selectColumns, null, null, orderColumns);
			this.emptyFilter = this.BuildFilter(null, null);
			string[] projectionColumns = new string[20];
			projectionColumns[0] = "Index";
			projectionColumns[1] = "Ordinal";
			projectionColumns[2] = "Id";
			projectionColumns[3] = "CatalogName";
			projectionColumns[4] = "SchemaName";
			projectionColumns[5] = "FunctionName";
			projectionColumns[6] = "ParameterName";
			projectionColumns[7] = "ParamType";
			projectionColumns[8] = "DataType";
			projectionColumns[9] = "ColumnSize";
			projectionColumns[10] = "Precision";
			projectionColumns[11] = "Scale";
			projectionColumns[12] = "IsNullable";
			projectionColumns[13] = "IsRequired";
			projectionColumns[14] = "DataTypeName";
			projectionColumns[15] = "Description";
			projectionColumns[16] = "ExtraInfo";
			projectionColumns[17] = "CreateTime";
			projectionColumns[18] = "Version";
			projectionColumns[19] = "Edition";
			// Placeholders @p0 to @p17 cover Index through CreateTime; the last two slots hold the
			// server strings, which are stored as literals.
			object[] projectionValues = new object[20];
			projectionValues[0] = new ParamValue("@p0");
			projectionValues[1] = new ParamValue("@p1");
			projectionValues[2] = new ParamValue("@p2");
			projectionValues[3] = new ParamValue("@p3");
			projectionValues[4] = new ParamValue("@p4");
			projectionValues[5] = new ParamValue("@p5");
			projectionValues[6] = new ParamValue("@p6");
			projectionValues[7] = new ParamValue("@p7");
			projectionValues[8] = new ParamValue("@p8");
			projectionValues[9] = new ParamValue("@p9");
			projectionValues[10] = new ParamValue("@p10");
			projectionValues[11] = new ParamValue("@p11");
			projectionValues[12] = new ParamValue("@p12");
			projectionValues[13] = new ParamValue("@p13");
			projectionValues[14] = new ParamValue("@p14");
			projectionValues[15] = new ParamValue("@p15");
			projectionValues[16] = new ParamValue("@p16");
			projectionValues[17] = new ParamValue("@p17");
			projectionValues[18] = this.ServerVersion;
			projectionValues[19] = this.ServerEdition;
			this.projection = this.BuildProjection(projectionColumns, projectionValues);
		}
		public QueryExecutor CreateColumnDescriptor(string catalog, string schema, string function)
		{
			SelectBuilder select = new SelectBuilder((SchemaOwner)null);
			select.sA(this.selectStatement.KR());
			select.sp(this.selectStatement.Kn());
			IValueSource parameters = new IValueSource();
			ExpressionList<FilterItem> filters = new ExpressionList<FilterItem>();
			if (catalog != null)
			{
				filters.Add(new Comparison(new ColumnRef("CatalogName"), ComparisonOperator.Equal, new ParamValue("@CatalogName")));
				parameters.Add(new NamedParameter("CatalogName", catalog));
			}
			if (schema != null)
			{
				filters.Add(new Comparison(new ColumnRef("SchemaName"), ComparisonOperator.Equal, new ParamValue("@SchemaName")));
				parameters.Add(new NamedParameter("SchemaName", schema));
			}
			if (function != null)
			{
				filters.Add(new Comparison(new ColumnRef("FunctionName"), ComparisonOperator.Equal, new ParamValue("@FunctionName")));
				parameters.Add(new NamedParameter("FunctionName", function));
			}
			if (filters.lA() > 0)
			{
				select.sU(ExpressionFactory.L(filters, ConnectorKind.And));
			}
			select.sl(this.selectStatement.KZ());
			QueryExecutor executor = new QueryExecutor(new ExecutableQuery(select), this.CollectParameters(select, parameters));
			return executor;
		}
		/// <summary>
		/// Applies the same three filters, but embeds each value as a string literal, so no
		/// parameters are passed. The AND group is always attached, starting with emptyFilter's
		/// existing part.
		/// </summary>
		public QueryExecutor FilterProcedureColumns(string catalog, string schema, string function)
		{
			FilterQuery query = new FilterQuery((SchemaOwner)null);
			query.sA(this.emptyFilter.KR());
			ExpressionList<FilterItem> filters = new ExpressionList<FilterItem>();
			filters.Add(this.emptyFilter.Kl());
			if (!(catalog == null))
			{
				filters.Add(new Comparison(new ColumnRef("CatalogName"), ComparisonOperator.Equal, new ParamValue(ValueKind.String, catalog)));
			}
			if (!(schema == null))
			{
				filters.Add(new Comparison(new ColumnRef("SchemaName"), ComparisonOperator.Equal, new ParamValue(ValueKind.String, schema)));
			}
			if (!(function == null))
			{
				filters.Add(new Comparison(new ColumnRef("FunctionName"), ComparisonOperator.Equal, new ParamValue(ValueKind.String, function)));
			}
			query.sU(ExpressionFactory.L(filters, ConnectorKind.And));
			QueryExecutor executor = new QueryExecutor(new ExecutableQuery(query), new IValueSource());
			return executor;
		}
		/// <summary>
		/// Each call wraps the same prepared projection in a new ExecutableQuery.
		/// </summary>
		public ExecutableQuery GetProjection()
		{
			ExecutableQuery query = new ExecutableQuery(this.projection);
			return query;
		}
		/// <summary>
		/// Reads by position in the select order above. Unlike ReadColumns, every field goes
		/// through a GetXOrDefault helper, so a DBNull cell takes a default instead of throwing.
		/// The cache-age check runs once, on the first row's CreateTime at 16.
		/// </summary>
		public MetadataRow[] ReadProcedureParams(DataRecord record)
		{
			ProcedureCollector collector = new ProcedureCollector();
			ValueReader reader = new ValueReader();
			bool flag = true;
			while (record.UV())
			{
				if (flag)
				{
					this.EnsureNotExpired(record.MT(16, 6));
					flag = false;
				}
				int ordinal = base.GetIntOrDefault(record, 0, 0);
				string id = base.GetStringOrDefault(record, 1, null);
				string catalog = base.GetStringOrDefault(record, 2, null);
				string schema = base.GetStringOrDefault(record, 3, null);
				string function = base.GetStringOrDefault(record, 4, null);
				string parameterName = base.GetStringOrDefault(record, 5, null);
				int paramType = base.GetIntOrDefault(record, 6, 0);
				// Defaults for missing cells are dataType 16, columnSize and precision 255, and
				// scale 0 on the next lines.
				int dataType = base.GetIntOrDefault(record, 7, 16);
				int columnSize = base.GetIntOrDefault(record, 8, 255);
				int precision = base.GetIntOrDefault(record, 9, 255);
				int scale = base.GetIntOrDefault(record, 10, 0);
				// A missing nullability cell counts as nullable, and a missing required cell as
				// not required.
				bool isNullable = base.GetBoolOrDefault(record, 11, true);
				bool isRequired = base.GetBoolOrDefault(record, 12, false);
				string dataTypeName = base.GetStringOrDefault(record, 13, null);
				string description = base.GetStringOrDefault(record, 14, null);
				string extraInfo = base.GetStringOrDefault(record, 15, null);
				// ExtraInfo passes through reader.v; otherwise the MetadataRow argument order
				// matches the read order.
				collector.AU(new MetadataRow(ordinal, id, catalog, schema, function, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, reader.v(extraInfo)));
			}
			MetadataRow[] result = collector.y();
			return result;
		}
	}
}
