/*
 * Serves the sys_schema_files system table, listing schema files known to the connection behind a
 * MetadataQueryProvider. BuildRows reads optional CatalogName, SchemaName and Name filters from
 * the query and fetches matching CacheKey entries through connection.a. Each entry that passes the
 * Location check becomes one five-column row.
 */
using System;

namespace QueryEngine {
	internal sealed class SysSchemaFilesTable : SystemTableBase {
		public static readonly int CatalogNameColumn = 0;
		public static readonly int SchemaNameColumn = 1;
		public static readonly int NameColumn = 2;
		public static readonly int TypeColumn = 3;
		public static readonly int LocationColumn = 4;

		public SysSchemaFilesTable() : base("sys_schema_files") {
		}

		public override void InitializeColumns() {
			ColumnOffset = 5;
			ColumnSpecs = new ColumnDefinition[0];
			Columns = new ColumnMetadata[ColumnOffset + ColumnSpecs.Length];
			Columns [CatalogNameColumn] = CreateSizedColumn(CatalogNameColumn, "CatalogName", 255);
			Columns [SchemaNameColumn] = CreateSizedColumn(SchemaNameColumn, "SchemaName", 255);
			Columns [NameColumn] = CreateSizedColumn(NameColumn, "Name", 255);
			Columns [TypeColumn] = CreateSizedColumn(TypeColumn, "Type", 255);
			Columns [LocationColumn] = CreateSizedColumn(LocationColumn, "Location", 2000);
			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values) {
			// The provider must be a MetadataQueryProvider whose context is a DataConnection; any
			// other type makes these casts throw.
			DataConnection connection = (DataConnection)((MetadataQueryProvider)provider).GetContext();
			string catalog = ResolveName(source, "CatalogName", values);
			string schema = ResolveName(source, "SchemaName", values);
			string name = ResolveName(source, "Name", values);
			// Two options come from settings, each defaulting to true; the other three are fixed.
			OptionSetOne options = new OptionSetOne();
			options.IsEnabled = connection.Gy((SettingKey)53, true);
			options.AllowNull = false;
			options.IsDirty = true;
			options.IsStrict = true;
			options.IsCached = FeatureSwitches.Current2.i((SettingKey)118, true);
			CacheKey[] keys;
			try {
				keys = connection.a(catalog, schema, name, null, options);
			} catch (Exception ex) {
				throw new SinkException("", StringUtil.vb(ex), ex);
			}

			// A null result yields an empty table rather than an error.
			if (keys == null) {
				return new TypedList<ColumnSpec2>();
			}

			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
			for (int index = 0; index < keys.Length; index++) {
				CacheKey key = keys [index];
				string location = key.LookupValue("Location");
				// Entries for which StringUtil.yv(location) holds produce no row.
				if (StringUtil.yv(location)) {
					continue;
				}

				CellBatch cells = new CellBatch(Columns.Length);
				cells.u(Columns.Length);
				// Cells are filled from differently named getters: GetSchema gives CatalogName,
				// GetTable gives SchemaName, GetColumn gives Name and GetAlias gives Type.
				cells.p(CatalogNameColumn, key.GetSchema());
				cells.p(SchemaNameColumn, key.GetTable());
				cells.p(NameColumn, key.GetColumn());
				cells.p(TypeColumn, key.GetAlias());
				cells.p(LocationColumn, location);
				ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, Lookup, cells, null)), true);
				rows.Add(row);
			}

			return rows;
		}
	}
}
