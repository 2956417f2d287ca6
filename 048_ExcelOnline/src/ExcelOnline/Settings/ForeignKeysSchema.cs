/*
 * Exposes foreign-key metadata as a fixed fourteen-column rowset read from the underlying
 * provider. Initialize lays out the column descriptors, and ReadRows later fills one row per key
 * entry the provider returns, writing each value into the slot named by the matching static index.
 * The ForeignKeyType filter chooses the direction. An export request looks up keys by the
 * referenced table and filters on the referenced names, and anything else looks up by the owning
 * table. A provider failure either propagates or, when swallowed, yields an empty rowset.
 */
using System;

namespace ExcelOnline.Settings
{
	sealed class ForeignKeysSchema : RowsetBase
	{
		
		/// <summary>
		/// Slot positions shared by Initialize and ReadRows. The fourteen values run 0 to 13 and
		/// must stay dense, because Columns is sized from FixedColumnCount and each index is used
		/// directly as an array position.
		/// </summary>
		public static readonly Int32 CatalogIndex = 0;

		public static readonly Int32 SchemaIndex = 1;

		public static readonly Int32 TableIndex = 2;

		public static readonly Int32 ColumnIndex = 3;

		public static readonly Int32 PrimaryKeyNameIndex = 4;

		public static readonly Int32 ForeignKeyNameIndex = 5;

		public static readonly Int32 ReferencedCatalogIndex = 6;

		public static readonly Int32 ReferencedSchemaIndex = 7;

		public static readonly Int32 ReferencedTableIndex = 8;

		public static readonly Int32 ReferencedColumnIndex = 9;

		public static readonly Int32 ForeignKeyTypeIndex = 10;

		public static readonly Int32 KeySeqIndex = 11;

		public static readonly Int32 UpdateRuleIndex = 12;

		public static readonly Int32 DeleteRuleIndex = 13;

		/// <summary>
		/// The base receives the rowset name this schema answers to.
		/// </summary>
		public ForeignKeysSchema ()
			: base ("sys_foreignkeys")
		{
		}

		public override void Initialize ()
		{
			// Fourteen matches the count of index fields, and with no extra columns Columns ends
			// up exactly fourteen long.
			this.FixedColumnCount = 14;
			ExtraColumns = new ColumnDefinition[0];
			// Sized as fixed plus extra so that FillExtraValues has room past the fixed slots;
			// here the extra part is empty.
			this.Columns = new FieldDescriptor[this.FixedColumnCount + ExtraColumns.Length];
			this.Columns[ForeignKeysSchema.CatalogIndex] = StringColumn (ForeignKeysSchema.CatalogIndex, "CatalogName", 255);
			this.Columns[ForeignKeysSchema.SchemaIndex] = StringColumn (ForeignKeysSchema.SchemaIndex, "SchemaName", 255);
			this.Columns[ForeignKeysSchema.TableIndex] = StringColumn (ForeignKeysSchema.TableIndex, "TableName", 512);
			this.Columns[ForeignKeysSchema.ColumnIndex] = StringColumn (ForeignKeysSchema.ColumnIndex, "ColumnName", 512);
			this.Columns[ForeignKeysSchema.PrimaryKeyNameIndex] = StringColumn (ForeignKeysSchema.PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			this.Columns[ForeignKeysSchema.ForeignKeyNameIndex] = StringColumn (ForeignKeysSchema.ForeignKeyNameIndex, "ForeignKeyName", 255);
			this.Columns[ForeignKeysSchema.ReferencedCatalogIndex] = StringColumn (ForeignKeysSchema.ReferencedCatalogIndex, "ReferencedCatalogName", 512);
			this.Columns[ForeignKeysSchema.ReferencedSchemaIndex] = StringColumn (ForeignKeysSchema.ReferencedSchemaIndex, "ReferencedSchemaName", 512);
			this.Columns[ForeignKeysSchema.ReferencedTableIndex] = StringColumn (ForeignKeysSchema.ReferencedTableIndex, "ReferencedTableName", 512);
			this.Columns[ForeignKeysSchema.ReferencedColumnIndex] = StringColumn (ForeignKeysSchema.ReferencedColumnIndex, "ReferencedColumnName", 512);
			this.Columns[ForeignKeysSchema.ForeignKeyTypeIndex] = StringColumn (ForeignKeysSchema.ForeignKeyTypeIndex, "ForeignKeyType", 20);
			this.Columns[ForeignKeysSchema.KeySeqIndex] = this.ShortColumn (ForeignKeysSchema.KeySeqIndex, "KeySeq");
			this.Columns[ForeignKeysSchema.UpdateRuleIndex] = this.ShortColumn (ForeignKeysSchema.UpdateRuleIndex, "UpdateRule");
			this.Columns[ForeignKeysSchema.DeleteRuleIndex] = this.ShortColumn (ForeignKeysSchema.DeleteRuleIndex, "DeleteRule");
			// Called only after every slot of Columns has been assigned.
			base.Initialize ();
		}

		public override IssueList<RowData> ReadRows (DataSourceBase source, QueryNode query, Options options)
		{
			// The casts assume the source is a ProviderWrapper whose provider is a DataProvider2;
			// any other type throws InvalidCastException here.
			DataProvider2 provider = (DataProvider2)((ProviderWrapper)source).GetProvider ();
			String foreignKeyType = this.GetFilterValue (query, "ForeignKeyType", options);
			TextWriter writer = new TextWriter ();
			// The filter value is normalized through a TextWriter before the comparison, so the
			// case-insensitive test below sees the normalized text.
			ValueHelper.Normalize (foreignKeyType, writer);
			foreignKeyType = writer.ToString ();
			RowsetBase.ColumnFilter catalogFilter;
			RowsetBase.ColumnFilter schemaFilter;
			RowsetBase.ColumnFilter tableFilter;
			Int32 direction;
			// flag is false only for an export request. Direction 2 then drives both the provider
			// lookup and which names the patterns are tested against. Every other value, including
			// a missing filter, gives direction 1 and filters on the owning table's names.
			Boolean flag = !ValueHelper.EqualsIgnoreCase ("FOREIGNKEY_TYPE_EXPORT", foreignKeyType);
			if (!flag) {
				direction = 2;
				catalogFilter = this.GetColumnFilter (query, "ReferencedCatalogName", options);
				schemaFilter = this.GetColumnFilter (query, "ReferencedSchemaName", options);
				tableFilter = this.GetColumnFilter (query, "ReferencedTableName", options);
			} else {
				direction = 1;
				catalogFilter = this.GetColumnFilter (query, "CatalogName", options);
				schemaFilter = this.GetColumnFilter (query, "SchemaName", options);
				tableFilter = this.GetColumnFilter (query, "TableName", options);
			}
			ForeignKeyInfo[] foreignKeys = null;
			try {
				// Only the plain Value of each filter reaches the provider; the patterns are
				// applied afterwards, entry by entry.
				foreignKeys = provider.GetForeignKeys (catalogFilter.Value, schemaFilter.Value, tableFilter.Value, direction);
			} catch (System.Exception ex) {
				// Throws only when ShouldRethrow returns true. Otherwise the exception is dropped,
				// foreignKeys stays null and the method returns an empty list.
				flag = !ShouldRethrow (source, ex);
				if (!flag) {
					throw;
				}
			}
			flag = (foreignKeys == null);
			if (!flag) {
				IssueList<RowData> rows = new IssueList<RowData>();
				for (Int32 index = 0; index < foreignKeys.Length; index++) {
					ForeignKeyInfo foreignKey = foreignKeys[index];
					// The checks run catalog, then schema, then table, and the first failing
					// pattern skips the entry. An entry is kept only if all three pass.
					flag = catalogFilter.Pattern == null;
					if (!flag) {
						// Rows with a null catalog, schema or table pass a pattern filter rather
						// than being dropped.
						String catalogName = direction == 2 ? foreignKey.GetReferencedCatalog () : foreignKey.GetCatalog ();
						flag = catalogName == null || ValueHelper.MatchesPattern (catalogFilter.Pattern, catalogName);
						if (!flag) {
							continue;
						}
					}
					flag = schemaFilter.Pattern == null;
					if (!flag) {
						String schemaName = direction == 2 ? foreignKey.GetReferencedSchema () : foreignKey.GetSchema ();
						flag = schemaName == null || ValueHelper.MatchesPattern (schemaFilter.Pattern, schemaName);
						if (!flag) {
							continue;
						}
					}
					flag = tableFilter.Pattern == null;
					if (!flag) {
						String tableName = direction == 2 ? foreignKey.GetReferencedTable () : foreignKey.GetTable ();
						flag = tableName == null || ValueHelper.MatchesPattern (tableFilter.Pattern, tableName);
						if (!flag) {
							continue;
						}
					}
					// SetCount makes every slot addressable before values are set by index.
					ColumnList values = new ColumnList (this.Columns.Length);
					values.SetCount (this.Columns.Length);
					values.SetValue (ForeignKeysSchema.CatalogIndex, foreignKey.GetCatalog ());
					values.SetValue (ForeignKeysSchema.SchemaIndex, foreignKey.GetSchema ());
					values.SetValue (ForeignKeysSchema.TableIndex, foreignKey.GetTable ());
					values.SetValue (ForeignKeysSchema.ColumnIndex, foreignKey.GetColumn ());
					values.SetValue (ForeignKeysSchema.PrimaryKeyNameIndex, foreignKey.GetPrimaryKeyName ());
					values.SetValue (ForeignKeysSchema.ForeignKeyNameIndex, foreignKey.GetForeignKeyName ());
					String referencedCatalog = foreignKey.GetReferencedCatalog ();
					// A missing referenced catalog or schema is replaced with the provider's
					// default, so these two columns are filled even when the key info leaves them
					// null.
					values.SetValue (ForeignKeysSchema.ReferencedCatalogIndex, referencedCatalog != null ? referencedCatalog : provider.GetDefaultCatalog ());
					String referencedSchema = foreignKey.GetReferencedSchema ();
					values.SetValue (ForeignKeysSchema.ReferencedSchemaIndex, referencedSchema != null ? referencedSchema : provider.GetDefaultSchema ());
					values.SetValue (ForeignKeysSchema.ReferencedTableIndex, foreignKey.GetReferencedTable ());
					values.SetValue (ForeignKeysSchema.ReferencedColumnIndex, foreignKey.GetReferencedColumn ());
					// The type column echoes the direction used for the lookup, not the raw filter
					// text.
					values.SetValue (ForeignKeysSchema.ForeignKeyTypeIndex, direction == 2 ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
					// String.Concat on a single value yields its string form, so a key sequence of
					// 2 is stored as "2".
					values.SetValue (ForeignKeysSchema.KeySeqIndex, String.Concat (foreignKey.GetKeySeq ()));
					String updateRule = foreignKey.GetProperty ("UpdateRule");
					// When the key info has no UpdateRule or DeleteRule property, the rule falls
					// back to the short value 3, written as "3".
					values.SetValue (ForeignKeysSchema.UpdateRuleIndex, updateRule != null ? updateRule : String.Concat ((Int16)3));
					String deleteRule = foreignKey.GetProperty ("DeleteRule");
					values.SetValue (ForeignKeysSchema.DeleteRuleIndex, deleteRule != null ? deleteRule : String.Concat ((Int16)3));
					// Fills any columns past the fixed fourteen from the key's metadata; this
					// schema defines none.
					FillExtraValues (values, (ColumnMetadata)foreignKey);
					RowData row = new RowResult (new RowEnvelope ("", new RowDefinition (false, RowSchema, values, null)), true);
					rows.Add (row);
				}
				return rows;
			}
			// Reached when the provider returned null or threw an exception that was swallowed.
			return new IssueList<RowData>();
		}
	}
}
