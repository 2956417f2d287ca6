/*
 * Lists the key columns of tables, combining primary-key columns and foreign-key columns in one
 * twelve-column result. us first uses the IsKey and IsForeignKey criteria to decide which of two
 * passes to run. The key pass reads table columns from the provider and keeps those for which yM()
 * is true; the foreign-key pass reads imported foreign keys. Key rows are appended before
 * foreign-key rows, and each pass has its own exception handling, so a swallowed failure in one
 * pass still lets the other add rows.
 */
using System;

namespace ralvetro {
    internal sealed class SysKeyColumns : fDS {
      public static readonly int CatalogNameIndex = 0, SchemaNameIndex = 1, TableNameIndex = 2, ColumnNameIndex = 3, IsKeyIndex = 4, IsForeignKeyIndex = 5, PrimaryKeyNameIndex = 6, ForeignKeyNameIndex = 7, ReferencedCatalogNameIndex = 8, ReferencedSchemaNameIndex = 9, ReferencedTableNameIndex = 10, ReferencedColumnNameIndex = 11;
 public SysKeyColumns() : base("sys_keycolumns") { }

public override void HT() {
			base.C = 12;
			T = new	fhe[0];
			eli = new fYU[base.C + T.Length];
			eli[CatalogNameIndex] = U(CatalogNameIndex, "CatalogName", 255);
			eli[SchemaNameIndex] = U(SchemaNameIndex, "SchemaName", 255);
			eli[TableNameIndex] = U(TableNameIndex, "TableName", 512);
			eli[ColumnNameIndex] = U(ColumnNameIndex, "ColumnName", 512);
			eli[IsKeyIndex] = p(IsKeyIndex, "IsKey");
			eli[IsForeignKeyIndex] = p(IsForeignKeyIndex, "IsForeignKey");
			eli[PrimaryKeyNameIndex] = U(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			eli[ForeignKeyNameIndex] = U(ForeignKeyNameIndex, "ForeignKeyName", 255);
			eli[ReferencedCatalogNameIndex] = U(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			eli[ReferencedSchemaNameIndex] = U(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			eli[ReferencedTableNameIndex] = U(ReferencedTableNameIndex, "ReferencedTableName", 512);
			eli[ReferencedColumnNameIndex] = U(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			base.HT();
		}

public override fQU<wjj> us(UnB connection, fBh criteria, fYz context)	{
			UBa provider = (UBa) ((fDQ) connection).BH();
			string catalog = n(criteria, "CatalogName", context);
			string schema = n(criteria, "SchemaName", context);
			string table = n(criteria, "TableName", context);
			fQU<wjj> list = new fQU<wjj>();
			// This exit happens before any provider call: when UnV.QF(table) is false and
			// fBY.R(table) is true, the result is an empty list.
			if(!UnV.QF(table) && fBY.R(table)) {
				return list;
			}
			fDS.wC columnFilter = h(criteria, "ColumnName", context);
			string foreignKeyValue = n(criteria, "IsForeignKey", context);
			string keyValue = n(criteria, "IsKey", context);
			bool isForeignKey;
			bool isKey;
			// With neither criterion given, both passes run. With only IsForeignKey="true", only
			// the foreign-key pass runs. With only IsKey given, only the key pass runs, and UnV.pH
			// defaults to true there but to false in every other parse.
			if(foreignKeyValue != null && keyValue != null) {
				isForeignKey = UnV.pH(foreignKeyValue, false);
				isKey = UnV.pH(keyValue, false);
			} else if(foreignKeyValue != null && keyValue == null) {
				isForeignKey = UnV.pH(foreignKeyValue, false);
				isKey = false;
			} else if(foreignKeyValue == null && keyValue != null) {
				isForeignKey = false;
				isKey = UnV.pH(keyValue, true);
			} else {
				isForeignKey = true;
				isKey = true;
			}

			if(isKey) {
				// These four option values are the same ones SysTableColumns passes for its column
				// query.
				UaQ options = new UaQ();
				options.F = true;
				options.a = false;
				options.r = true;
				options.Q = true;
				try {
					fYU[] columns = provider.M(catalog, schema, table, options);
					for(int index = 0; columns != null && index < columns.Length; index++) {
						fYU column = columns[index];
						// Only columns flagged as keys are listed here.
						if(!column.yM())
							continue;
						// A non-null M takes precedence. y with UnV.pm is checked only when M is
						// null, and a filter with both null keeps every column.
						if(columnFilter.M != null) {
							if(!UnV.In(columnFilter.M, column.p()))
								continue;
						} else if(columnFilter.y != null && !UnV.pm(columnFilter.y, column.p())) {
							continue;
						}

						wzz row = new wzz(eli.Length);
						row.C(eli.Length);
						row.q(CatalogNameIndex, column.X());
						row.q(SchemaNameIndex, column.e());
						row.q(TableNameIndex, column.F());
						row.q(ColumnNameIndex, column.p());
						// Key-pass rows are marked as key and not foreign key, and ForeignKeyName
						// and the four referenced slots are set to null.
						row.q(IsKeyIndex, "true");
						row.q(IsForeignKeyIndex, "false");
						string primaryKeyName = column.Hl("PrimaryKeyName");
						// PrimaryKeyName is written only when UnV.QF returns false for it;
						// otherwise that slot keeps its initial value.
						if(!UnV.QF(primaryKeyName))
							row.q(PrimaryKeyNameIndex, primaryKeyName);
						row.q(ForeignKeyNameIndex,	null);
						row.q(ReferencedCatalogNameIndex,	null);
						row.q(ReferencedSchemaNameIndex,	null);
						row.q(ReferencedTableNameIndex,	null);
						row.q(ReferencedColumnNameIndex,	null);
						M(row, column);
						wjj item = new wjY(new waI (String.Empty, new wjg(false, Y, row, null)), true);
						list.Add(item);
					}
				}
				catch(Exception ex) {
					if(t(connection, ex))
						throw;
				}
			}

			// A column that is both a key and a foreign key can produce one row from each pass.
			if(isForeignKey) {
				try {
					// Kind 1 is the same import query SysForeignKeys issues for a non-export
					// ForeignKeyType. Here the results are filtered only by ColumnName, tested
					// against foreignKey.C().
					fYI[] foreignKeys = provider.v(catalog, schema, table, 1);
					for(int index = 0; foreignKeys != null && index < foreignKeys.Length; index++) {
						fYI foreignKey = foreignKeys[index];
						if(columnFilter.M != null) {
							if(!UnV.In(columnFilter.M, foreignKey.C()))
								continue;
						} else if(columnFilter.y != null && !UnV.pm(columnFilter.y, foreignKey.C())) {
							continue;
						}

						wzz row = new wzz(eli.Length);
						row.C(eli.Length);
						row.q(CatalogNameIndex, foreignKey.J());
						row.q(SchemaNameIndex, foreignKey.t());
						row.q(TableNameIndex, foreignKey.K());
						row.q(ColumnNameIndex, foreignKey.C());
						row.q(IsKeyIndex, "false");
						row.q(IsForeignKeyIndex, "true");
						row.q(PrimaryKeyNameIndex, foreignKey.Y());
						row.q(ForeignKeyNameIndex, foreignKey.U());
						string referencedCatalog = foreignKey.a();
						// A null referenced catalog or schema falls back to provider.AN() or
						// provider.AA(), as in SysForeignKeys.
						row.q(ReferencedCatalogNameIndex, referencedCatalog != null ? referencedCatalog : provider.AN());
						string referencedSchema = foreignKey.M();
						row.q(ReferencedSchemaNameIndex, referencedSchema != null ? referencedSchema : provider.AA());
						row.q(ReferencedTableNameIndex, foreignKey.n());
						row.q(ReferencedColumnNameIndex, foreignKey.O());
						M(row, foreignKey);
						wjj item = new wjY(new waI (String.Empty, new wjg(false, Y, row, null)), true);
						list.Add(item);
					}
				}
				catch(Exception ex) {
					if(t(connection, ex))
						throw;
				}
			}
			return list;
		}
    }

}
