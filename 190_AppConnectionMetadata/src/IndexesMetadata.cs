/*
 * Defines the stored layout for index metadata by reusing ColumnsMetadata's query methods with
 * index-specific prepared parts. The constructor registers 15 descriptors and replaces
 * ColumnSelect, EmptyFilter and ColumnProjection. As a result, the inherited QueryColumns,
 * FilterColumns and CreatePlainQuery work on index rows filtered by catalog, schema and table.
 * ReadIndexes turns the rows of a read into IndexInfo objects and checks cache age on the first
 * row.
 */
namespace App.ConnectionMetadata
{
	internal sealed class IndexesMetadata : ColumnsMetadata
	{
		/// <summary>
		/// The implicit base call goes to ColumnsMetadata's empty protected constructor, so all
		/// setup happens here. Initialize must come first because it creates Columns.
		/// </summary>
		public IndexesMetadata(MetadataContext context)
		{
			this.Initialize(context, 15);
			this.Columns.Add(this.CreateColumnDescriptor("Index", "INTEGER", null));
			this.Columns.Add(this.CreateColumnDescriptor("Ordinal", "INTEGER", null));
			this.Columns.Add(this.CreateColumnDescriptor("CatalogName", "VARCHAR", "512"));
			this.Columns.Add(this.CreateColumnDescriptor("SchemaName", "VARCHAR", "512"));
			this.Columns.Add(this.CreateColumnDescriptor("TableName", "VARCHAR", "512"));
			this.Columns.Add(this.CreateColumnDescriptor("ColumnName", "VARCHAR", "512"));
			this.Columns.Add(this.CreateColumnDescriptor("IndexName", "VARCHAR", "512"));
			this.Columns.Add(this.CreateColumnDescriptor("SortOrder", "VARCHAR", "20"));
			this.Columns.Add(this.CreateColumnDescriptor("IsUnique", "BIT", null));
			this.Columns.Add(this.CreateColumnDescriptor("IsPrimary", "BIT", null));
			this.Columns.Add(this.CreateColumnDescriptor("Type", "INTEGER", null));
			this.Columns.Add(this.CreateColumnDescriptor("ExtraInfo", "TEXT", "10000"));
			this.Columns.Add(this.CreateColumnDescriptor("CreateTime", "TIMESTAMP", null));
			this.Columns.Add(this.CreateColumnDescriptor("Version", "VARCHAR", "50"));
			this.Columns.Add(this.CreateColumnDescriptor("Edition", "VARCHAR", "50"));
			// Index is left out of the select list but used below for ascending order. The
			// positions here are the ones ReadIndexes reads from, with ExtraInfo at 10 and
			// CreateTime at 11.
			string[] selectColumns = new string[14];
			selectColumns[0] = "Ordinal";
			selectColumns[1] = "CatalogName";
			selectColumns[2] = "SchemaName";
			selectColumns[3] = "TableName";
			selectColumns[4] = "ColumnName";
			selectColumns[5] = "IndexName";
			selectColumns[6] = "SortOrder";
			selectColumns[7] = "IsUnique";
			selectColumns[8] = "IsPrimary";
			selectColumns[9] = "Type";
			selectColumns[10] = "ExtraInfo";
			selectColumns[11] = "CreateTime";
			selectColumns[12] = "Version";
			selectColumns[13] = "Edition";
			string[] orderColumns = new string[1];
			orderColumns[0] = "Index";
			this.ColumnSelect = this.BuildSelectStatement(selectColumns, null, null, orderColumns);
			this.EmptyFilter = this.BuildFilter(null, null);
			// Unlike ColumnsMetadata's projection, this one includes Index as placeholder @p0,
			// which shifts every later placeholder by one.
			string[] projectionColumns = new string[15];
			projectionColumns[0] = "Index";
			projectionColumns[1] = "Ordinal";
			projectionColumns[2] = "CatalogName";
			projectionColumns[3] = "SchemaName";
			projectionColumns[4] = "TableName";
			projectionColumns[5] = "ColumnName";
			projectionColumns[6] = "IndexName";
			projectionColumns[7] = "SortOrder";
			projectionColumns[8] = "IsUnique";
			projectionColumns[9] = "IsPrimary";
			projectionColumns[10] = "Type";
			projectionColumns[11] = "ExtraInfo";
			projectionColumns[12] = "CreateTime";
			projectionColumns[13] = "Version";
			projectionColumns[14] = "Edition";
			object[] projectionValues = new object[15];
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
			projectionValues[13] = this.ServerVersion;
			projectionValues[14] = this.ServerEdition;
			this.ColumnProjection = this.BuildProjection(projectionColumns, projectionValues);
		}
		/// <summary>
		/// Reads columns by position in the select order above. The direct casts mean a DBNull cell
		/// throws InvalidCastException. The cache-age check runs once, on the first row's
		/// CreateTime.
		/// </summary>
		public IndexInfo[] ReadIndexes(DataRecord record)
		{
			IndexInfoList indexes = new IndexInfoList();
			ValueReader reader = new ValueReader();
			bool flag = true;
			while (record.UV())
			{
				if (flag)
				{
					this.EnsureNotExpired(record.MT(11, 6));
					flag = false;
				}
				int ordinal = (int)record.MT(0, 11);
				string catalog = (string)record.MT(1, 16);
				string schema = (string)record.MT(2, 16);
				string table = (string)record.MT(3, 16);
				string column = (string)record.MT(4, 16);
				string indexName = (string)record.MT(5, 16);
				string sortOrder = (string)record.MT(6, 16);
				bool isUnique = (bool)record.MT(7, 3);
				bool isPrimary = (bool)record.MT(8, 3);
				int type = (int)record.MT(9, 11);
				string extraInfo = (string)record.MT(10, 16);
				// IndexInfo takes indexName before column and type before sortOrder, with ordinal
				// near the end, so its argument order differs from the read order.
				indexes.AU(new IndexInfo(catalog, schema, table, indexName, column, isUnique, isPrimary, type, sortOrder, ordinal, reader.v(extraInfo)));
			}
			IndexInfo[] result = indexes.u();
			return result;
		}
	}
}
