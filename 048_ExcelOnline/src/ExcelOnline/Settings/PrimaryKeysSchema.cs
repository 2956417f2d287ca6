/*
 * Builds a six-column rowset of primary-key columns from the provider for the requested catalog,
 * schema and table. Initialize fixes the layout. ReadRows passes the name filters to the provider,
 * then narrows the results by column name before writing each row by its static slot index. A
 * swallowed provider error produces an empty rowset.
 */
using System;

namespace ExcelOnline.Settings
{
	sealed class PrimaryKeysSchema : RowsetBase
	{
		
		/// <summary>
		/// Slot positions 0 to 5, shared by Initialize and ReadRows.
		/// </summary>
		public static readonly Int32 CatalogIndex = 0;

		public static readonly Int32 SchemaIndex = 1;

		public static readonly Int32 TableIndex = 2;

		public static readonly Int32 ColumnIndex = 3;

		public static readonly Int32 KeySeqIndex = 4;

		public static readonly Int32 KeyNameIndex = 5;

		public PrimaryKeysSchema ()
			: base ("sys_primarykeys")
		{
		}

		public override void Initialize ()
		{
			this.FixedColumnCount = 6;
			ExtraColumns = new ColumnDefinition[0];
			this.Columns = new FieldDescriptor[this.FixedColumnCount + ExtraColumns.Length];
			this.Columns[PrimaryKeysSchema.CatalogIndex] = StringColumn (PrimaryKeysSchema.CatalogIndex, "CatalogName", 255);
			this.Columns[PrimaryKeysSchema.SchemaIndex] = StringColumn (PrimaryKeysSchema.SchemaIndex, "SchemaName", 255);
			this.Columns[PrimaryKeysSchema.TableIndex] = StringColumn (PrimaryKeysSchema.TableIndex, "TableName", 512);
			this.Columns[PrimaryKeysSchema.ColumnIndex] = StringColumn (PrimaryKeysSchema.ColumnIndex, "ColumnName", 512);
			this.Columns[PrimaryKeysSchema.KeySeqIndex] = this.ShortColumn (PrimaryKeysSchema.KeySeqIndex, "KeySeq");
			this.Columns[PrimaryKeysSchema.KeyNameIndex] = StringColumn (PrimaryKeysSchema.KeyNameIndex, "KeyName", 255);
			base.Initialize ();
		}

		public override IssueList<RowData> ReadRows (DataSourceBase source, QueryNode query, Options options)
		{
			DataProvider2 provider = (DataProvider2)((ProviderWrapper)source).GetProvider ();
			string catalog = this.GetFilterValue (query, "CatalogName", options);
			string schema = this.GetFilterValue (query, "SchemaName", options);
			string table = this.GetFilterValue (query, "TableName", options);
			// The column filter is not sent to the provider; it is applied to each returned key
			// below.
			RowsetBase.ColumnFilter columnFilter = this.GetColumnFilter (query, "ColumnName", options);
			PrimaryKeyInfo[] primaryKeys = null;
			try {
				PrimaryKeyOptions keyOptions = new PrimaryKeyOptions ();
				// ResolveNames is the only option set on the key lookup.
				keyOptions.ResolveNames = true;
				primaryKeys = provider.GetPrimaryKeys (catalog, schema, table, keyOptions);
			} catch (System.Exception ex) {
				// rethrow is true when the exception is to be swallowed. The throw runs only when
				// ShouldRethrow returns true, and otherwise primaryKeys stays null.
				Boolean rethrow = !ShouldRethrow (source, ex);
				if (!rethrow) {
					throw;
				}
			}
			Boolean flag = (primaryKeys == null);
			if (!flag) {
				IssueList<RowData> rows = new IssueList<RowData>();
				for (Int32 index = 0; index < primaryKeys.Length; index++) {
					PrimaryKeyInfo primaryKey = primaryKeys[index];
					// A pattern takes precedence over an exact value. With a pattern set, the name
					// must match it; otherwise a non-null Value must equal the name ignoring case;
					// with neither, every key passes. For example, Value "ID" keeps a column named
					// "id".
					flag = columnFilter.Pattern == null;
					if (!flag) {
						flag = ValueHelper.MatchesPattern (columnFilter.Pattern, primaryKey.GetColumn ());
						if (!flag) {
							continue;
						}
					} else {
						flag = columnFilter.Value == null;
						if (!flag) {
							flag = ValueHelper.EqualsIgnoreCase (columnFilter.Value, primaryKey.GetColumn ());
							if (!flag) {
								continue;
							}
						}
					}
					ColumnList values = new ColumnList (this.Columns.Length);
					values.SetCount (this.Columns.Length);
					values.SetValue (PrimaryKeysSchema.CatalogIndex, primaryKey.GetCatalog ());
					values.SetValue (PrimaryKeysSchema.SchemaIndex, primaryKey.GetSchema ());
					values.SetValue (PrimaryKeysSchema.TableIndex, primaryKey.GetTable ());
					values.SetValue (PrimaryKeysSchema.ColumnIndex, primaryKey.GetColumn ());
					// The key sequence is written in its string form.
					values.SetValue (PrimaryKeysSchema.KeySeqIndex, String.Concat (primaryKey.GetKeySeq ()));
					values.SetValue (PrimaryKeysSchema.KeyNameIndex, primaryKey.GetKeyName ());
					FillExtraValues (values, (ColumnMetadata)primaryKey);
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
