/*
 * Lists primary-key columns as six-column rows. us asks the provider for keys of the given
 * catalog, schema and table with option P set, filters them by ColumnName, and copies each one
 * into a row with its sequence number and key name.
 */
using System;

namespace ralvetro {
    internal sealed class SysPrimaryKeys : fDS {
      public static readonly int CatalogNameIndex = 0, SchemaNameIndex = 1, TableNameIndex = 2, ColumnNameIndex = 3, KeySeqIndex = 4, KeyNameIndex = 5;
 public SysPrimaryKeys() : base("sys_primarykeys") { }

public override void HT() {
			C = 6;
			T = new fhe[0];
			eli = new fYU[C + T.Length];
			eli[CatalogNameIndex] = U(CatalogNameIndex, "CatalogName", 255);
			eli[SchemaNameIndex] = U(SchemaNameIndex, "SchemaName", 255);
			eli[TableNameIndex] = U(TableNameIndex, "TableName", 512);
			eli[ColumnNameIndex] = U(ColumnNameIndex, "ColumnName", 512);
			eli[KeySeqIndex] = e(KeySeqIndex, "KeySeq");
			eli[KeyNameIndex] = U(KeyNameIndex, "KeyName", 255);
			base.HT();
		}
public override fQU<wjj> us(UnB connection, fBh criteria, fYz context)
{
			UBa provider = (UBa) ((fDQ) connection).BH();
			string catalog = n(criteria, "CatalogName", context);
			string schema = n(criteria, "SchemaName", context);
			string table = n(criteria, "TableName", context);
			fDS.wC columnFilter = h(criteria, "ColumnName", context);
			fYj[] keys = null;
			try{
				Uap options = new Uap();
				options.P = true;
				keys = provider.h(catalog, schema, table, options);
			}
			catch(Exception ex) {
				// Exceptions for which t returns false are swallowed, leaving keys null so that an
				// empty list is returned.
				if(t(connection, ex))
					throw;
			}

			if(keys==null)
                return new fQU<wjj>();
			fQU<wjj> list = new fQU<wjj>();
			for(int index = 0; index < keys.Length; index++) {
				fYj key = keys[index];
				// The filter tests key.J(), the same value stored as ColumnName. M takes
				// precedence; y with UnV.pm applies only when M is null.
				if(columnFilter.M != null) {
					if(!UnV.In(columnFilter.M, key.J()))
						continue;
				} else if(columnFilter.y != null && !UnV.pm(columnFilter.y, key.J()))
					continue;

				wzz row = new wzz(eli.Length);
				row.C(eli.Length);
				row.q(CatalogNameIndex, key.M());
				row.q(SchemaNameIndex, key.n());
				row.q(TableNameIndex, key.O());
				row.q(ColumnNameIndex, key.J());
				// KeySeq is the text form of F(); for example, 2 is stored as "2".
				row.q(KeySeqIndex, string.Concat(key.F()));
				row.q(KeyNameIndex, key.a());
				M(row, key);
				wjj item = new wjY(new waI (String.Empty, new wjg(false, Y, row, null)), true);
				list.Add(item);
			}
			return list;
		}
    }

}
