/*
 * Lists foreign-key relationships as rows of a fourteen-column result. HT registers the column
 * layout, and us asks the connection's provider for foreign keys, filters them by catalog, schema
 * and table, and turns each remaining key into a row. The ForeignKeyType criterion switches
 * between keys a table imports and keys it exports, which changes both the provider call and which
 * name fields the filters test.
 */
using System;

namespace ralvetro {
    internal sealed class SysForeignKeys : fDS {
      /// <summary>
      /// Each constant is both a slot in eli and a value index in every row, so they run 0 to 13
      /// without gaps and match C in HT.
      /// </summary>
      public static readonly int CatalogNameIndex = 0, SchemaNameIndex = 1, TableNameIndex = 2, ColumnNameIndex = 3, PrimaryKeyNameIndex = 4, ForeignKeyNameIndex = 5, ReferencedCatalogNameIndex = 6, ReferencedSchemaNameIndex = 7, ReferencedTableNameIndex = 8, ReferencedColumnNameIndex = 9, ForeignKeyTypeIndex = 10, KeySeqIndex = 11, UpdateRuleIndex = 12, DeleteRuleIndex = 13;
 public SysForeignKeys() : base("sys_foreignkeys") { }

public override void HT()
{
C = 14;
			base.T = new	fhe[0];
			// T is empty here, so eli holds exactly the 14 columns assigned below, and base.HT
			// runs only after every slot is filled.
			eli = new fYU[C + base.T.Length];
			eli[CatalogNameIndex] = U(CatalogNameIndex, "CatalogName", 255);
			eli[SchemaNameIndex] = U(SchemaNameIndex, "SchemaName", 255);
			eli[TableNameIndex] = U(TableNameIndex, "TableName", 512);
			eli[ColumnNameIndex] = U(ColumnNameIndex, "ColumnName", 512);
			eli[PrimaryKeyNameIndex] = U(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			eli[ForeignKeyNameIndex] = U(ForeignKeyNameIndex, "ForeignKeyName", 255);
			eli[ReferencedCatalogNameIndex] = U(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			eli[ReferencedSchemaNameIndex] = U(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			eli[ReferencedTableNameIndex] = U(ReferencedTableNameIndex, "ReferencedTableName", 512);
			eli[ReferencedColumnNameIndex] = U(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			eli[ForeignKeyTypeIndex] = U(ForeignKeyTypeIndex, "ForeignKeyType", 20);
			eli[KeySeqIndex] = e(KeySeqIndex, "KeySeq");
			eli[UpdateRuleIndex] = e(UpdateRuleIndex, "UpdateRule");
			eli[DeleteRuleIndex] = e(DeleteRuleIndex, "DeleteRule");
			base.HT();
		}

public override fQU<wjj> us(UnB connection, fBh criteria, fYz context)
{
			UBa provider = (UBa) ((fDQ) connection).BH();
			string foreignKeyType = n(criteria, "ForeignKeyType", context);
			mXR normalized = new mXR();
			UnV.Ie(foreignKeyType, normalized);
			foreignKeyType = normalized.ToString();
			fDS.wC catalogFilter;
			fDS.wC schemaFilter;
			fDS.wC tableFilter;
			int keyKind;
			// Only a value matching FOREIGNKEY_TYPE_EXPORT selects keyKind 2. A null, empty or any
			// other value falls to the import branch with keyKind 1.
			if(UnV.pm("FOREIGNKEY_TYPE_EXPORT", foreignKeyType)) {
				keyKind = 2;
				// For exports the filters come from the Referenced* criteria, so a request naming
				// ReferencedTableName tests the referenced side of each key.
				catalogFilter = h(criteria, "ReferencedCatalogName", context);
				schemaFilter = h(criteria, "ReferencedSchemaName", context);
				tableFilter = h(criteria, "ReferencedTableName", context);
			} else {
				keyKind = 1;
				catalogFilter = h(criteria, "CatalogName", context);
				schemaFilter = h(criteria, "SchemaName", context);
				tableFilter = h(criteria, "TableName", context);
			}

			fYI[] foreignKeys = null;
			try{
				// Only the y part of each filter goes to the provider; the M part is applied in
				// the loop below.
				foreignKeys = provider.v(catalogFilter.y, schemaFilter.y, tableFilter.y, keyKind);
			}
			catch(Exception ex) {
				if(t(connection, ex))
					throw;
			}
			// When t does not ask for a rethrow, the exception is swallowed, foreignKeys stays
			// null and an empty list is returned.
			if(foreignKeys==null)
                return new fQU<wjj>();

			fQU<wjj> list = new fQU<wjj>();
			for(int index = 0; index < foreignKeys.Length; index++) {
				fYI foreignKey = foreignKeys[index];
				if(catalogFilter.M != null) {
					// The name tested matches the side the filter came from: referenced names for
					// exports, own names for imports. A null name never excludes a key.
					string catalogName = (keyKind == 2) ? foreignKey.a() : foreignKey.J();
					if(catalogName != null && !UnV.In(catalogFilter.M, catalogName))
						continue;
				}

				if(schemaFilter.M != null) {
					string schemaName = (keyKind == 2) ? foreignKey.M() : foreignKey.t();
					if(schemaName != null && !UnV.In(schemaFilter.M, schemaName))
						continue;
				}

				if(tableFilter.M != null) {
					string tableName = (keyKind == 2) ? foreignKey.n() : foreignKey.K();
					if(tableName != null && !UnV.In(tableFilter.M, tableName))
						continue;
				}
				wzz row = new wzz(eli.Length);
				row.C(eli.Length);
				row.q(CatalogNameIndex, foreignKey.J());
				row.q(SchemaNameIndex, foreignKey.t());
				row.q(TableNameIndex, foreignKey.K());
				row.q(ColumnNameIndex, foreignKey.C());
				row.q(PrimaryKeyNameIndex, foreignKey.Y());
				row.q(ForeignKeyNameIndex, foreignKey.U());
				string referencedCatalog = foreignKey.a();
				// A null referenced catalog or schema falls back to provider.AN() or
				// provider.AA(), so these slots are filled even when the key leaves them out.
				row.q(ReferencedCatalogNameIndex, referencedCatalog != null ? referencedCatalog : provider.AN());
				string referencedSchema = foreignKey.M();
				row.q(ReferencedSchemaNameIndex, referencedSchema != null ? referencedSchema : provider.AA());
				row.q(ReferencedTableNameIndex, foreignKey.n());
				row.q(ReferencedColumnNameIndex, foreignKey.O());
				// The type is written as one of two fixed strings, whatever spelling the criterion
				// used.
				row.q(ForeignKeyTypeIndex, (keyKind == 2) ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
				row.q(KeySeqIndex, string.Concat(foreignKey.F()));
				string updateRule = foreignKey.Hl("UpdateRule");
				// When Hl returns null for UpdateRule or DeleteRule, the string "3" is stored
				// instead.
				row.q(UpdateRuleIndex, updateRule != null ? updateRule : "3");
				string deleteRule = foreignKey.Hl("DeleteRule");
				row.q(DeleteRuleIndex, deleteRule != null ? deleteRule : "3");
				M(row, foreignKey);
				wjj item = new wjY(new waI (String.Empty, new wjg(false, Y, row, null)), true);
				list.Add(item);
			}
			return list;
		}
    }

}
