/*
 * Builds the rows of the sys_primarykeys metadata table. Wg fetches the primary key columns for
 * the catalog, schema and table criteria in one provider call. It then filters them by the
 * ColumnName criterion and writes each one as a row in the six-slot layout set up by eP.
 */
using System;

using evdefen.util;

using rsdk.data;
using rsdk.data.metadata;
using rsdk.driver;
using rsdk.exceptions;

namespace rxo220u
{
	internal sealed class SYS_PrimaryKeysTable : JSk
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int KeySeqIndex = 4;
		public static readonly int KeyNameIndex = 5;

		public SYS_PrimaryKeysTable() : base("sys_primarykeys")
		{
		}

		public override void eP()
		{
			base.F = 6;
			this.M = new JWR[0];

			base.X = new JOl[base.F + this.M.Length];
			this.X[CatalogNameIndex] = w(CatalogNameIndex, "CatalogName", 255);
			this.X[SchemaNameIndex] = w(SchemaNameIndex, "SchemaName", 255);
			this.X[TableNameIndex] = w(TableNameIndex, "TableName", 512);
			this.X[ColumnNameIndex] = w(ColumnNameIndex, "ColumnName", 512);
			this.X[KeySeqIndex] = O(KeySeqIndex, "KeySeq");
			this.X[KeyNameIndex] = w(KeyNameIndex, "KeyName", 255);
			
			base.eP();
		}

		public override JQl<cOA> Wg(dd connection, JMt criteria, JGp context)
		{
			tB provider = (tB) ((JSO) connection).aa();
			string catalog = V(criteria, "CatalogName", context);
			string schema = V(criteria, "SchemaName", context);
			string table = V(criteria, "TableName", context);
			JSk.jP columnFilter = S(criteria, "ColumnName", context);
			JGA[] keys = null;
			try
			{
				RZ options = new RZ();
				options.K = true;
				keys = provider.x(catalog, schema, table, options);
			}
			catch (OR)
			{
				throw;
			}
			catch (Exception error)
			{
				if (provider.Ws("ReportMetadataExceptions", false))
                {
                    throw;
                }

                // Other failures are logged under META and Schema, and keys stays null, giving an
                // empty result.
                provider.g(ckk.i(error), 1, "META", "Schema");
			}

			if (keys == null)
            {
                return new JQl<cOA>();
            }

            JQl<cOA> rows = new JQl<cOA>();
			for (int index = 0; index < keys.Length; index++)
			{
				JGA key = keys[index];
				// Pattern u takes precedence over the plain value T; with neither set, every key
				// column passes.
				if (columnFilter.u != null)
				{ 
					if (!pO.ry(columnFilter.u, key.R()))
                    {
                        continue;
                    }
                }
				else if (columnFilter.T != null && !pO.QN(columnFilter.T, key.R()))
                {
                    continue;
                }

                cup row = new cup(X.Length);
				row.V(X.Length);
				row.b(CatalogNameIndex, key.U());
				row.b(SchemaNameIndex, key.h());
				row.b(TableNameIndex, key.j());
				row.b(ColumnNameIndex, key.R());
				// The key sequence is stored as its text form via string.Concat.
				row.b(KeySeqIndex, string.Concat(key.C()));
				row.b(KeyNameIndex, key.Y());
				A(row, key);
				cOA record = new cOB(new cRI(CI.V, new cOS(false, base.P, row, null)), true);
				rows.Add(record);
			}

			return rows;
		}
	}
}
