/*
 * Builds the rows of the sys_keycolumns metadata table, merging key columns and foreign key
 * columns of the matched tables into one result. Wg uses the IsKey and IsForeignKey criteria to
 * decide which of two passes to run. The first pass lists columns from the provider's column
 * lookup that report qY() as true. The second lists foreign keys the table imports (direction 1).
 * Both passes share the ColumnName filter and write into the same twelve-slot layout from eP, with
 * IsKey and IsForeignKey telling the two kinds of row apart. Each pass catches and logs its own
 * failures, so one failing does not stop the other.
 */
using System;

using evdefen.util;

using rsdk.data;
using rsdk.data.schema;
using rsdk.data.metadata;
using rsdk.driver;
using rsdk.exceptions;

namespace rxo220u
{
	internal sealed class SYS_KeyColumnsTable : JSk
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int IsKeyIndex = 4;
		public static readonly int IsForeignKeyIndex = 5;
		public static readonly int PrimaryKeyNameIndex = 6;
		public static readonly int ForeignKeyNameIndex = 7;
		public static readonly int ReferencedCatalogNameIndex = 8;
		public static readonly int ReferencedSchemaNameIndex = 9;
		public static readonly int ReferencedTableNameIndex = 10;
		public static readonly int ReferencedColumnNameIndex = 11;

		public SYS_KeyColumnsTable() : base("sys_keycolumns")
		{
		}

		public override void eP()
		{
			base.F = 12;
			this.M = new JWR[0];

			base.X = new JOl[F + this.M.Length];
			this.X[CatalogNameIndex] = w(CatalogNameIndex, "CatalogName", 255);
			this.X[SchemaNameIndex] = w(SchemaNameIndex, "SchemaName", 255);
			this.X[TableNameIndex] = w(TableNameIndex, "TableName", 512);
			this.X[ColumnNameIndex] = w(ColumnNameIndex, "ColumnName", 512);
			this.X[IsKeyIndex] = b(IsKeyIndex, "IsKey");
			this.X[IsForeignKeyIndex] = b(IsForeignKeyIndex, "IsForeignKey");
			this.X[PrimaryKeyNameIndex] = w(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			this.X[ForeignKeyNameIndex] = w(ForeignKeyNameIndex, "ForeignKeyName", 255);
			this.X[ReferencedCatalogNameIndex] = w(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			this.X[ReferencedSchemaNameIndex] = w(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			this.X[ReferencedTableNameIndex] = w(ReferencedTableNameIndex, "ReferencedTableName", 512);
			this.X[ReferencedColumnNameIndex] = w(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			
			base.eP();
		}

		public override JQl<cOA> Wg(dd connection, JMt criteria, JGp context)
		{
			tB provider = (tB) ((JSO) connection).aa();
			string catalog = V(criteria, "CatalogName", context);
			string schema = V(criteria, "SchemaName", context);
			string table = V(criteria, "TableName", context);
			JQl<cOA> rows = new JQl<cOA>();
			// When pO.YF is false for the table and Jtp.i(table) holds, the method returns the
			// empty list before any provider call.
			if (!pO.YF(table) && Jtp.i(table))
            {
                return rows;
            }

            JSk.jP columnFilter = S(criteria, "ColumnName", context);
			string foreignKeyValue = V(criteria, "IsForeignKey", context);
			string keyValue = V(criteria, "IsKey", context);
			bool includeForeignKeys;
            bool includeKeys;
			// If both flags are given, each is parsed on its own. If only one is given, the other
			// kind of row is turned off. If neither is given, both passes run. For example,
			// IsKey=true alone gives includeKeys true and includeForeignKeys false, so only the
			// key pass runs; in that case pO.QH gets true rather than false as its second
			// argument.
			if (foreignKeyValue != null && keyValue != null)
			{
				includeForeignKeys = pO.QH(foreignKeyValue, false);
				includeKeys = pO.QH(keyValue, false);
			}
			else if (foreignKeyValue != null && keyValue == null)
			{
				includeForeignKeys = pO.QH(foreignKeyValue, false);
				includeKeys = false;
			}
			else if (foreignKeyValue == null && keyValue != null)
			{
				includeForeignKeys = false;
                includeKeys = pO.QH(keyValue, true);
			}
			else
			{
				includeForeignKeys = true;
				includeKeys = true;
			}

			if (includeKeys)
			{
				// These are the same option flags as the column lookup in sys_tablecolumns.
				Rk options = new Rk();
				options.s = true;
				options.X = false;
				options.t = true;
				options.H = true;
				try
				{
					JOl[] columns = provider.w(catalog, schema, table, options);
					for (int index = 0; columns != null && index < columns.Length; index++)
					{
						JOl column = columns[index];
						// Only columns whose qY() is true become rows, and the table's other
						// columns are skipped.
						if (!column.qY())
                        {
                            continue;
                        }

                        // A pattern in u takes precedence, and only without it is the plain T
                        // value compared by pO.QN. With neither set, every column passes.
                        if (columnFilter.u != null)
						{ 
							if (!pO.ry(columnFilter.u, column.T()))
                            {
                                continue;
                            }
                        }
						else if (columnFilter.T != null && !pO.QN(columnFilter.T, column.T()))
                        {
                            continue;
                        }

                        cup row = new cup(X.Length);
						row.V(X.Length);
						row.b(CatalogNameIndex, column.q());
						row.b(SchemaNameIndex, column.m());
						row.b(TableNameIndex, column.Y());
						row.b(ColumnNameIndex, column.T());
                        row.b(IsKeyIndex, "true");
                        row.b(IsForeignKeyIndex, "false");
                        string primaryKeyName = column.eu("PrimaryKeyName");
						// The key name comes from the column's PrimaryKeyName extra property and
						// is written only when pO.YF is false for it; otherwise the slot is not
						// set here.
						if (!pO.YF(primaryKeyName))
                        {
                            row.b(PrimaryKeyNameIndex, primaryKeyName);
                        }

                        // Key rows carry no foreign key data, so all the referencing slots are
                        // explicitly set to null.
                        row.b(ForeignKeyNameIndex, null);
                        row.b(ReferencedCatalogNameIndex, null);
                        row.b(ReferencedSchemaNameIndex, null);
                        row.b(ReferencedTableNameIndex, null);
                        row.b(ReferencedColumnNameIndex, null);
                        A(row, column);
						cOA record = new cOB(new cRI(CI.V, new cOS(false, base.P, row, null)), true);
						rows.Add(record);
					}
				}
				catch (Exception error)
				{
					// The error is logged and swallowed: rows this pass already added stay in the
					// result, and the foreign key pass still runs.
					provider.g(ckk.i(error), 1, "SQL ", "Transc");
				}
			}

			if (includeForeignKeys)
			{
				try
				{
					// This uses direction 1, as in the import case of sys_foreignkeys, with the
					// plain criteria values rather than patterns.
					JOI[] foreignKeys = provider.A(catalog, schema, table, 1);
					for (int index = 0; foreignKeys != null && index < foreignKeys.Length; index++)
					{
						JOI foreignKey = foreignKeys[index];
						// The same ColumnName rule as the key pass applies here, matched against
						// the foreign key's own column l().
						if (columnFilter.u != null)
						{
							if (!pO.ry(columnFilter.u, foreignKey.l()))
							{
								continue;
							}
						}
						else if (columnFilter.T != null && !pO.QN(columnFilter.T, foreignKey.l()))
						{
							continue;
						}

						cup row = new cup(X.Length);
						row.V(X.Length);
						row.b(CatalogNameIndex, foreignKey.q());
						row.b(SchemaNameIndex, foreignKey.Y());
						row.b(TableNameIndex, foreignKey.d());
						row.b(ColumnNameIndex, foreignKey.l());
                        row.b(IsKeyIndex, "false");
                        row.b(IsForeignKeyIndex, "true");
						row.b(PrimaryKeyNameIndex, foreignKey.K());
						row.b(ForeignKeyNameIndex, foreignKey.U());
						string referencedCatalog = foreignKey.m();
						// A null referenced catalog or schema falls back to provider.Is and
						// provider.IW, as in sys_foreignkeys.
						row.b(ReferencedCatalogNameIndex, referencedCatalog != null ? referencedCatalog : provider.Is());
						string referencedSchema = foreignKey.n();
						row.b(ReferencedSchemaNameIndex, referencedSchema != null ? referencedSchema : provider.IW());
						row.b(ReferencedTableNameIndex, foreignKey.h());
						row.b(ReferencedColumnNameIndex, foreignKey.S());
						A(row, foreignKey);
						cOA record = new cOB(new cRI(CI.V, new cOS(false, base.P, row, null)), true);
						rows.Add(record);
					}
				}
				catch (Exception error)
				{
					// The error is logged the same way, and whatever rows were built before the
					// failure are still returned.
					provider.g(ckk.i(error), 1, "SQL ", "Transc");
				}
			}

			return rows;
		}
	}
}
