/*
 * Lists index columns as rows of a ten-column result. HT registers the layout, and us passes the
 * catalog, schema and table criteria, with a fixed Ual option set, straight to the provider. It
 * then copies each returned entry into a row without further filtering. If the provider call
 * throws and t does not ask for a rethrow, the result is an empty list.
 */
using System;

namespace ralvetro {
    internal sealed class SysIndexes : fDS {
      public static readonly int CatalogNameIndex = 0, SchemaNameIndex = 1, TableNameIndex = 2, IndexNameIndex = 3, ColumnNameIndex = 4, IsUniqueIndex = 5, IsPrimaryIndex = 6, TypeIndex = 7, SortOrderIndex = 8, OrdinalPositionIndex = 9;
 public SysIndexes() : base("sys_indexes") { }

public override void HT() {
			C = 10;
			base.T = new	fhe[0];
			eli = new fYU[C + base.T.Length];
			eli[CatalogNameIndex] = U(CatalogNameIndex, "CatalogName", 255);
			eli[SchemaNameIndex] = U(SchemaNameIndex, "SchemaName", 255);
			eli[TableNameIndex] = U(TableNameIndex, "TableName", 512);
			eli[IndexNameIndex] = U(IndexNameIndex, "IndexName", 255);
			eli[ColumnNameIndex] = U(ColumnNameIndex, "ColumnName", 255);
			eli[IsUniqueIndex] = p(IsUniqueIndex, "IsUnique");
			eli[IsPrimaryIndex] = p(IsPrimaryIndex, "IsPrimary");
			eli[TypeIndex] = e(TypeIndex, "Type");
			eli[SortOrderIndex] = U(SortOrderIndex, "SortOrder", 255);
			eli[OrdinalPositionIndex] = e(OrdinalPositionIndex, "Ordinal_Position");
			base.HT();
		}

public override fQU<wjj> us(UnB connection, fBh criteria, fYz context) {
			UBa provider = (UBa) ((fDQ) connection).BH();
			string catalog = n(criteria, "CatalogName", context);
			string schema = n(criteria, "SchemaName", context);
			string table = n(criteria, "TableName", context);
			// These four option flags are fixed; no criterion changes them.
			Ual options = new Ual();
			options.d = false;
			options.J = false;
			options.U = true;
			options.P = true;
			fYQ[] indexes = null;
			try{
				indexes = provider.i(catalog, schema, table, options);
			}
			catch(Exception ex) {
				if(t(connection, ex))
					throw;
			}

			if(indexes==null)
                return new fQU<wjj>();
			fQU<wjj> list = new fQU<wjj>();
			// Entries are copied in provider order, one row each, and none are dropped.
			for(int index = 0; index < indexes.Length; index++) {
				fYQ indexColumn = indexes[index];
				wzz row = new wzz(eli.Length);
				row.C(eli.Length);
				row.q(CatalogNameIndex, indexColumn.M());
				row.q(SchemaNameIndex, indexColumn.X());
				row.q(TableNameIndex, indexColumn.e());
				row.q(IndexNameIndex, indexColumn.F());
				row.q(ColumnNameIndex, indexColumn.p());
				// string.Concat stores each bool or int as its ToString text, so a flag becomes
				// "True" or "False" and a type of 4 becomes "4".
				row.q(IsUniqueIndex, string.Concat(indexColumn.n()));
				row.q(IsPrimaryIndex, string.Concat(indexColumn.S()));
				row.q(TypeIndex, string.Concat(indexColumn.q()));
				row.q(SortOrderIndex, indexColumn.t());
				row.q(OrdinalPositionIndex, string.Concat(indexColumn.C()));
				wjj item = new wjY(new waI (String.Empty, new wjg(false, Y, row, null)), true);
				list.Add(item);
			}
			return list;
		}
    }

}
