/*
 * Defines the stored layout for table-column metadata and builds the queries that read and write
 * it. The constructor registers 26 column descriptors. It then prepares a select over 23 of them,
 * a filter query with no conditions, and a projection whose last two values are the server version
 * and edition. QueryColumns and FilterColumns copy those prepared parts and add equality filters
 * for catalog, schema and table. ReadColumns turns the rows of a read into ColumnInfo objects and
 * checks cache age on the first row, while ToDataTable lays ColumnInfo objects out as a DataTable
 * shaped by the descriptors. IndexesMetadata inherits these methods and replaces the prepared
 * parts.
 */
using System;
using System.Data;
namespace App.ConnectionMetadata
{
	internal class ColumnsMetadata : MetadataBase
	{
		/// <summary>
		/// Prepared select over the stored columns. QueryColumns copies its parts into a new
		/// builder on each call, so it is only assigned in constructors, and subclass constructors
		/// assign their own.
		/// </summary>
		protected internal SelectBuilder ColumnSelect;
		/// <summary>
		/// Prepared filter query with no conditions, built by BuildFilter(null, null).
		/// FilterColumns starts each call from its parts.
		/// </summary>
		protected internal FilterQuery EmptyFilter;
		/// <summary>
		/// Prepared projection with placeholder parameters for the row values; CreatePlainQuery
		/// wraps it.
		/// </summary>
		protected internal ProjectionBuilder ColumnProjection;
		/// <summary>
		/// Runs no setup, so a subclass that uses it must call Initialize and fill Columns,
		/// ColumnSelect, EmptyFilter and ColumnProjection itself, as IndexesMetadata does.
		/// </summary>
		protected internal ColumnsMetadata()
		{
		}
		public ColumnsMetadata(MetadataContext context)
		{
			// Initialize must run before the Add calls because it creates the Columns list; 26 is
			// its capacity, one slot per descriptor below.
			this.Initialize(context, 26);
			// Descriptor order sets the column order of the DataTable in ToDataTable. Index,
			// DataTypeName and TableType are described here but appear in neither the select nor
			// the projection lists below.
			base.Columns.Add(this.CreateColumnDescriptor("Index", "INTEGER", "10"));
			base.Columns.Add(this.CreateColumnDescriptor("Ordinal", "INTEGER", "10"));
			base.Columns.Add(this.CreateColumnDescriptor("CatalogName", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumnDescriptor("SchemaName", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumnDescriptor("TableName", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumnDescriptor("ColumnName", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumnDescriptor("ColumnSize", "INTEGER", "10"));
			base.Columns.Add(this.CreateColumnDescriptor("Precision", "INTEGER", "10"));
			base.Columns.Add(this.CreateColumnDescriptor("Scale", "INTEGER", "10"));
			base.Columns.Add(this.CreateColumnDescriptor("DataType", "INTEGER", "10"));
			base.Columns.Add(this.CreateColumnDescriptor("BinaryDataType", "INTEGER", "10"));
			base.Columns.Add(this.CreateColumnDescriptor("IsDbGenerated", "BIT", "5"));
			base.Columns.Add(this.CreateColumnDescriptor("IsOwnedByDB", "BIT", "512"));
			base.Columns.Add(this.CreateColumnDescriptor("IsHidden", "BIT", "5"));
			base.Columns.Add(this.CreateColumnDescriptor("IsNullable", "BIT", "5"));
			base.Columns.Add(this.CreateColumnDescriptor("IsReadonly", "BIT", "5"));
			base.Columns.Add(this.CreateColumnDescriptor("IsKey", "BIT", "5"));
			base.Columns.Add(this.CreateColumnDescriptor("IsAutoIncrement", "BIT", "5"));
			base.Columns.Add(this.CreateColumnDescriptor("DataTypeName", "VARCHAR", "512"));
			base.Columns.Add(this.CreateColumnDescriptor("Description", "TEXT", "5000"));
			base.Columns.Add(this.CreateColumnDescriptor("Reference", "VARCHAR", "2000"));
			base.Columns.Add(this.CreateColumnDescriptor("ExtraInfo", "TEXT", "10000"));
			base.Columns.Add(this.CreateColumnDescriptor("TableType", "VARCHAR", "50"));
			base.Columns.Add(this.CreateColumnDescriptor("CreateTime", "TIMESTAMP", null));
			base.Columns.Add(this.CreateColumnDescriptor("Version", "VARCHAR", "50"));
			base.Columns.Add(this.CreateColumnDescriptor("Edition", "VARCHAR", "50"));
			// Each name's position here is the index ReadColumns reads it from, for example
			// ExtraInfo at 19 and CreateTime at 20, so the two must be changed together.
			string[] selectColumns = new string[23];
			selectColumns[0] = "Ordinal";
			selectColumns[1] = "CatalogName";
			selectColumns[2] = "SchemaName";
			selectColumns[3] = "TableName";
			selectColumns[4] = "ColumnName";
			selectColumns[5] = "ColumnSize";
			selectColumns[6] = "Precision";
			selectColumns[7] = "Scale";
			selectColumns[8] = "DataType";
			selectColumns[9] = "BinaryDataType";
			selectColumns[10] = "IsDbGenerated";
			selectColumns[11] = "IsOwnedByDB";
			selectColumns[12] = "IsHidden";
			selectColumns[13] = "IsNullable";
			selectColumns[14] = "IsReadonly";
			selectColumns[15] = "IsKey";
			selectColumns[16] = "IsAutoIncrement";
			selectColumns[17] = "Description";
			selectColumns[18] = "Reference";
			selectColumns[19] = "ExtraInfo";
			selectColumns[20] = "CreateTime";
			selectColumns[21] = "Version";
			selectColumns[22] = "Edition";
			// No fixed filter and no ordering; QueryColumns adds its own filter on each call.
			this.ColumnSelect = this.BuildSelectStatement(selectColumns, null, null, null);
			this.EmptyFilter = this.BuildFilter(null, null);
			// Names line up one-to-one with projectionValues below.
			string[] projectionColumns = new string[23];
			projectionColumns[0] = "Ordinal";
			projectionColumns[1] = "CatalogName";
			projectionColumns[2] = "SchemaName";
			projectionColumns[3] = "TableName";
			projectionColumns[4] = "ColumnName";
			projectionColumns[5] = "ColumnSize";
			projectionColumns[6] = "Precision";
			projectionColumns[7] = "Scale";
			projectionColumns[8] = "DataType";
			projectionColumns[9] = "BinaryDataType";
			projectionColumns[10] = "IsDbGenerated";
			projectionColumns[11] = "IsOwnedByDB";
			projectionColumns[12] = "IsHidden";
			projectionColumns[13] = "IsNullable";
			projectionColumns[14] = "IsReadonly";
			projectionColumns[15] = "IsKey";
			projectionColumns[16] = "IsAutoIncrement";
			projectionColumns[17] = "Description";
			projectionColumns[18] = "Reference";
			projectionColumns[19] = "ExtraInfo";
			projectionColumns[20] = "CreateTime";
			projectionColumns[21] = "Version";
			projectionColumns[22] = "Edition";
			// Slots 0 to 20 are placeholders @p0 to @p20, which BuildProjection keeps as they are.
			// Slots 21 and 22 hold the server strings, which BuildProjection turns into string
			// literals, or into its null default when a property is null.
			object[] projectionValues = new object[23];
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
			projectionValues[18] = new ParamValue("@p18");
			projectionValues[19] = new ParamValue("@p19");
			projectionValues[20] = new ParamValue("@p20");
			projectionValues[21] = this.ServerVersion;
			projectionValues[22] = this.ServerEdition;
			this.ColumnProjection = this.BuildProjection(projectionColumns, projectionValues);
		}
		public QueryExecutor QueryColumns(string catalog, string schema, string table)
		{
			SelectBuilder select = new SelectBuilder((SchemaOwner)null);
			select.sA(this.ColumnSelect.KR());
			select.sp(this.ColumnSelect.Kn());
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
			if (table != null)
			{
				filters.Add(new Comparison(new ColumnRef("TableName"), ComparisonOperator.Equal, new ParamValue("@TableName")));
				parameters.Add(new NamedParameter("TableName", table));
			}
			if (filters.lA() > 0)
			{
				select.sU(ExpressionFactory.L(filters, ConnectorKind.And));
			}
			select.sl(this.ColumnSelect.KZ());
			QueryExecutor executor = new QueryExecutor(new ExecutableQuery(select), this.CollectParameters(select, parameters));
			return executor;
		}
		/// <summary>
		/// Applies the same catalog, schema and table conditions, but embeds each value as a string
		/// literal instead of a named parameter, so the executor gets an empty parameter source.
		/// The AND group is always attached, seeded with EmptyFilter's existing part, even when all
		/// three arguments are null.
		/// </summary>
		public QueryExecutor FilterColumns(string catalog, string schema, string table)
		{
			FilterQuery query = new FilterQuery((SchemaOwner)null);
			query.sA(this.EmptyFilter.KR());
			ExpressionList<FilterItem> filters = new ExpressionList<FilterItem>();
			filters.Add(this.EmptyFilter.Kl());
			if (!(catalog == null))
			{
				filters.Add(new Comparison(new ColumnRef("CatalogName"), ComparisonOperator.Equal, new ParamValue(ValueKind.String, catalog)));
			}
			if (!(schema == null))
			{
				filters.Add(new Comparison(new ColumnRef("SchemaName"), ComparisonOperator.Equal, new ParamValue(ValueKind.String, schema)));
			}
			if (!(table == null))
			{
				filters.Add(new Comparison(new ColumnRef("TableName"), ComparisonOperator.Equal, new ParamValue(ValueKind.String, table)));
			}
			query.sU(ExpressionFactory.L(filters, ConnectorKind.And));
			QueryExecutor executor = new QueryExecutor(new ExecutableQuery(query), new IValueSource());
			return executor;
		}
		/// <summary>
		/// Hides MetadataBase.CreatePlainQuery, which has the same parameters but a different
		/// return type. A call through a MetadataBase reference returns a QueryExecutor over
		/// PlainQuery instead of this query over ColumnProjection.
		/// </summary>
		public ExecutableQuery CreatePlainQuery()
		{
			ExecutableQuery query = new ExecutableQuery(this.ColumnProjection);
			return query;
		}
		/// <summary>
		/// Turns each row of record into a ColumnInfo, reading by position in the select order
		/// above; Version and Edition at 21 and 22 are not read. The casts are direct rather than
		/// through the GetXOrDefault helpers, so a DBNull cell in any of these positions throws
		/// InvalidCastException.
		/// </summary>
		public ColumnInfo[] ReadColumns(DataRecord record)
		{
			ExpressionList<ColumnInfo> columns = new ExpressionList<ColumnInfo>();
			ValueReader reader = new ValueReader();
			bool flag = true;
			while (record.UV())
			{
				// The cache-age check runs once per call, on the first row's CreateTime at
				// position 20. If it throws, no ColumnInfo is returned, and an empty read skips
				// the check.
				if (flag)
				{
					this.EnsureNotExpired(record.MT(20, 6));
					flag = false;
				}
				int ordinal = (int)record.MT(0, 11);
				string catalog = (string)record.MT(1, 16);
				string schema = (string)record.MT(2, 16);
				string table = (string)record.MT(3, 16);
				string column = (string)record.MT(4, 16);
				int columnSize = (int)record.MT(5, 11);
				int precision = (int)record.MT(6, 11);
				int scale = (int)record.MT(7, 11);
				int dataType = (int)record.MT(8, 11);
				int binaryDataType = (int)record.MT(9, 11);
				bool isDbGenerated = (bool)record.MT(10, 3);
				bool isOwnedByDb = (bool)record.MT(11, 3);
				bool isHidden = (bool)record.MT(12, 3);
				bool isNullable = (bool)record.MT(13, 3);
				bool isReadonly = (bool)record.MT(14, 3);
				bool isKey = (bool)record.MT(15, 3);
				bool isAutoIncrement = (bool)record.MT(16, 3);
				string description = (string)record.MT(17, 16);
				string reference = (string)record.MT(18, 16);
				string extraInfo = (string)record.MT(19, 16);
				// ColumnInfo takes dataType and binaryDataType before columnSize, precision and
				// scale, unlike the read order. ExtraInfo is passed through reader.v rather than
				// stored as read.
				columns.Add(new ColumnInfo(ordinal, catalog, schema, table, column, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, reader.v(extraInfo)));
			}
			ColumnInfo[] result = columns.d();
			return result;
		}
		/// <summary>
		/// Builds one DataColumn per descriptor in Columns, named by the descriptor and typed from
		/// its type name through DataTypeMapper.I and ScaleDefaults.J, then adds one row per
		/// ColumnInfo. The row assignments use ColumnsMetadata's column names, so Columns must
		/// contain every one of them or the row indexer throws ArgumentException. An empty array
		/// gives a table with columns and no rows.
		/// </summary>
		public DataTable ToDataTable(ColumnInfo[] columns)
		{
			DataTable table = new DataTable();
			for (int index = 0; index < base.Columns.Count; index++)
			{
				ColumnDescriptor descriptor = base.Columns[index];
				int typeCode = DataTypeMapper.I(descriptor.K);
				table.Columns.Add(new DataColumn(descriptor.l, ScaleDefaults.J(typeCode)));
			}
			ValueReader reader = new ValueReader();
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnInfo column = columns[index];
				DataRow row = table.NewRow();
				// Index, DataTypeName and TableType are never assigned, so they keep the new row's
				// DBNull default.
				row["Ordinal"] = column.y();
				row["CatalogName"] = column.v();
				row["SchemaName"] = column.m();
				row["TableName"] = column.N();
				row["ColumnName"] = column.e();
				row["ColumnSize"] = column.t();
				row["Precision"] = column.f();
				row["Scale"] = column.c();
				row["DataType"] = column.B();
				row["BinaryDataType"] = column.o();
				row["IsDbGenerated"] = column.L();
				row["IsOwnedByDB"] = column.k();
				row["IsHidden"] = column.jh();
				row["IsNullable"] = column.jj();
				row["IsReadonly"] = column.jy();
				row["IsKey"] = column.jv();
				row["IsAutoIncrement"] = column.jm();
				row["Description"] = column.jN();
				row["Reference"] = column.js();
				// ExtraInfo is produced from the whole ColumnInfo by reader.y.
				row["ExtraInfo"] = reader.y(column);
				// CreateTime is the local clock time of this call, not a value taken from the
				// ColumnInfo.
				row["CreateTime"] = DateTime.Now;
				row["Version"] = this.ServerVersion;
				row["Edition"] = this.ServerEdition;
				table.Rows.Add(row);
			}
			DataTable result = table;
			return result;
		}
	}
}
