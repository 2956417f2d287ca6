/*
 * Lists index entries from the provider as a ten-column rowset, one row per entry returned for the
 * requested catalog, schema and table. Initialize fixes the column layout, and ReadRows fills each
 * row by the static slot indexes. Unlike the key rowsets, the filter values go straight to the
 * provider and no pattern or name matching is done on the results.
 */
using System;

namespace ExcelOnline.Settings
{
	sealed class IndexesSchema : RowsetBase
	{
		
		/// <summary>
		/// Slot positions 0 to 9, used by both Initialize and ReadRows as direct array positions.
		/// </summary>
		public static readonly Int32 CatalogIndex = 0;

		public static readonly Int32 SchemaIndex = 1;

		public static readonly Int32 TableIndex = 2;

		public static readonly Int32 IndexNameIndex = 3;

		public static readonly Int32 ColumnIndex = 4;

		public static readonly Int32 IsUniqueIndex = 5;

		public static readonly Int32 IsPrimaryIndex = 6;

		public static readonly Int32 TypeIndex = 7;

		public static readonly Int32 SortOrderIndex = 8;

		public static readonly Int32 OrdinalPositionIndex = 9;

		public IndexesSchema ()
			: base ("sys_indexes")
		{
		}

		public override void Initialize ()
		{
			// Ten fixed slots and no extra columns, so Columns has exactly ten entries.
			this.FixedColumnCount = 10;
			ExtraColumns = new ColumnDefinition[0];
			this.Columns = new FieldDescriptor[this.FixedColumnCount + ExtraColumns.Length];
			this.Columns[IndexesSchema.CatalogIndex] = StringColumn (IndexesSchema.CatalogIndex, "CatalogName", 255);
			this.Columns[IndexesSchema.SchemaIndex] = StringColumn (IndexesSchema.SchemaIndex, "SchemaName", 255);
			this.Columns[IndexesSchema.TableIndex] = StringColumn (IndexesSchema.TableIndex, "TableName", 512);
			this.Columns[IndexesSchema.IndexNameIndex] = StringColumn (IndexesSchema.IndexNameIndex, "IndexName", 255);
			this.Columns[IndexesSchema.ColumnIndex] = StringColumn (IndexesSchema.ColumnIndex, "ColumnName", 255);
			this.Columns[IndexesSchema.IsUniqueIndex] = this.BoolColumn (IndexesSchema.IsUniqueIndex, "IsUnique");
			this.Columns[IndexesSchema.IsPrimaryIndex] = this.BoolColumn (IndexesSchema.IsPrimaryIndex, "IsPrimary");
			this.Columns[IndexesSchema.TypeIndex] = this.ShortColumn (IndexesSchema.TypeIndex, "Type");
			this.Columns[IndexesSchema.SortOrderIndex] = StringColumn (IndexesSchema.SortOrderIndex, "SortOrder", 255);
			this.Columns[IndexesSchema.OrdinalPositionIndex] = this.ShortColumn (IndexesSchema.OrdinalPositionIndex, "Ordinal_Position");
			base.Initialize ();
		}

		public override IssueList<RowData> ReadRows (DataSourceBase source, QueryNode query, Options options)
		{
			DataProvider2 provider = (DataProvider2)((ProviderWrapper)source).GetProvider ();
			// Each filter is passed on as GetFilterValue returns it, and any narrowing is left to
			// the provider.
			string catalog = this.GetFilterValue (query, "CatalogName", options);
			string schema = this.GetFilterValue (query, "SchemaName", options);
			string table = this.GetFilterValue (query, "TableName", options);
			IndexOptions indexOptions = new IndexOptions ();
			// Requests a fresh lookup that bypasses the cache and excludes system objects, with
			// statistics entries included and names resolved.
			indexOptions.UseCache = false;
			indexOptions.IncludeSystemObjects = false;
			indexOptions.IncludeStatistics = true;
			indexOptions.ResolveNames = true;
			FieldInfo[] indexes = null;
			try {
				indexes = provider.GetIndexes (catalog, schema, table, indexOptions);
			} catch (System.Exception ex) {
				// Despite its name, rethrow is true when the exception is to be swallowed. The
				// throw runs only when ShouldRethrow returns true; otherwise indexes stays null
				// and an empty list is returned.
				Boolean rethrow = !ShouldRethrow (source, ex);
				if (!rethrow) {
					throw;
				}
			}
			Boolean flag = (indexes == null);
			if (!flag) {
				IssueList<RowData> rows = new IssueList<RowData>();
				for (Int32 index = 0; index < indexes.Length; index++) {
					FieldInfo indexInfo = indexes[index];
					ColumnList values = new ColumnList (this.Columns.Length);
					values.SetCount (this.Columns.Length);
					values.SetValue (IndexesSchema.CatalogIndex, indexInfo.GetCatalog ());
					values.SetValue (IndexesSchema.SchemaIndex, indexInfo.GetSchema ());
					values.SetValue (IndexesSchema.TableIndex, indexInfo.GetTable ());
					values.SetValue (IndexesSchema.IndexNameIndex, indexInfo.GetIndexName ());
					values.SetValue (IndexesSchema.ColumnIndex, indexInfo.GetColumn ());
					// Boolean and numeric values are stored in their string form through
					// String.Concat.
					values.SetValue (IndexesSchema.IsUniqueIndex, String.Concat (indexInfo.IsUnique ()));
					values.SetValue (IndexesSchema.IsPrimaryIndex, String.Concat (indexInfo.IsPrimary ()));
					values.SetValue (IndexesSchema.TypeIndex, String.Concat (indexInfo.GetIndexType ()));
					values.SetValue (IndexesSchema.SortOrderIndex, indexInfo.GetSortOrder ());
					values.SetValue (IndexesSchema.OrdinalPositionIndex, String.Concat (indexInfo.GetOrdinalPosition ()));
					RowData row = new RowResult (new RowEnvelope ("", new RowDefinition (false, RowSchema, values, null)), true);
					rows.Add (row);
				}
				return rows;
			}
			// Reached when the provider returned null or its exception was swallowed.
			return new IssueList<RowData>();
		}
	}
}
