/*
 * Builds the rows of the sys_foreignkeys metadata table from foreign keys that the connection's
 * provider reports. eP lays out twelve column definitions in X, indexed by the static index
 * fields, and then calls the base setup. Wg reads the criteria and uses ForeignKeyType to decide
 * whether to look up keys the named table imports or exports. It fetches them in one provider call
 * and filters the results by any patterns. Each key that survives becomes a row whose slots follow
 * the same index fields, so eP's layout and Wg's writes must stay in step.
 */
using System;

using evdefen.util;

using rsdk.data;
using rsdk.data.metadata;
using rsdk.driver;
using rsdk.exceptions;

namespace rxo220u
{
	internal sealed class SYS_ForeignKeysTable : JSk
	{
		/// <summary>
		/// These are the positions in X and in every row Wg writes, so changing one means changing
		/// both eP and the row-building code.
		/// </summary>
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int PrimaryKeyNameIndex = 4;
		public static readonly int ForeignKeyNameIndex = 5;
		public static readonly int ReferencedCatalogNameIndex = 6;
		public static readonly int ReferencedSchemaNameIndex = 7;
		public static readonly int ReferencedTableNameIndex = 8;
		public static readonly int ReferencedColumnNameIndex = 9;
		public static readonly int ForeignKeyTypeIndex = 10;
		public static readonly int KeySeqIndex = 11;

		public SYS_ForeignKeysTable() : base("sys_foreignkeys")
		{
		}

		public override void eP()
		{
			// There are twelve fixed columns, and M is emptied on the next line, so X ends up with
			// exactly F slots, 0 to 11.
			base.F = 12;
			this.M = new JWR[0];

			base.X = new JOl[base.F + this.M.Length];
			this.X[CatalogNameIndex] = w(CatalogNameIndex, "CatalogName", 255);
			this.X[SchemaNameIndex] = w(SchemaNameIndex, "SchemaName", 255);
			this.X[TableNameIndex] = w(TableNameIndex, "TableName", 512);
			this.X[ColumnNameIndex] = w(ColumnNameIndex, "ColumnName", 512);
			this.X[PrimaryKeyNameIndex] = w(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			this.X[ForeignKeyNameIndex] = w(ForeignKeyNameIndex, "ForeignKeyName", 255);
			this.X[ReferencedCatalogNameIndex] = w(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			this.X[ReferencedSchemaNameIndex] = w(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			this.X[ReferencedTableNameIndex] = w(ReferencedTableNameIndex, "ReferencedTableName", 512);
			this.X[ReferencedColumnNameIndex] = w(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			this.X[ForeignKeyTypeIndex] = w(ForeignKeyTypeIndex, "ForeignKeyType", 20);
			this.X[KeySeqIndex] = O(KeySeqIndex, "KeySeq");
			
			// The base is called only after every slot of X is assigned, so it sees the full
			// layout.
			base.eP();
		}

		public override JQl<cOA> Wg(dd connection, JMt criteria, JGp context)
		{
			tB provider = (tB) ((JSO) connection).aa();
			// The raw ForeignKeyType criterion is passed through pO.rD into a builder, and only
			// the builder's text is compared below.
			string keyType = V(criteria, "ForeignKeyType", context);
			ckS builder = new ckS();
			pO.rD(keyType, builder);
			keyType = builder.ToString();
			JSk.jP catalogFilter, schemaFilter, tableFilter;
            int direction;
			// Only a value matching FOREIGNKEY_TYPE_EXPORT selects direction 2, where the filters
			// come from the Referenced* criteria. Any other text gives direction 1 and filters on
			// the key's own catalog, schema and table.
			if (pO.QN("FOREIGNKEY_TYPE_EXPORT", keyType))
			{
				direction = 2;
				catalogFilter = S(criteria, "ReferencedCatalogName", context);
				schemaFilter = S(criteria, "ReferencedSchemaName", context);
				tableFilter = S(criteria, "ReferencedTableName", context);
			}
			else
			{
				direction = 1;
				catalogFilter = S(criteria, "CatalogName", context);
				schemaFilter = S(criteria, "SchemaName", context);
				tableFilter = S(criteria, "TableName", context);
			}

			JOI[] foreignKeys = null;
			try
			{
				// Only the plain T values reach the provider; u patterns are applied to the rows
				// below, including the table pattern.
				foreignKeys = provider.A(catalogFilter.T, schemaFilter.T, tableFilter.T, direction);
			}
			catch (Exception error)
			{
				// With ReportMetadataExceptions on, the error propagates. Otherwise it is logged
				// and foreignKeys stays null, so the method returns an empty result instead of
				// failing.
				if (provider.Ws("ReportMetadataExceptions", false))
                {
                    throw;
                }

                provider.g(ckk.i(error), 1, "SQL ", "Transc");
			}

			if (foreignKeys == null)
            {
                return new JQl<cOA>();
            }

            JQl<cOA> rows = new JQl<cOA>();
			for (int index = 0; index < foreignKeys.Length; index++)
			{
				JOI foreignKey = foreignKeys[index];
				// Rows with a null catalog, schema or table on the filtered side pass the pattern check.
				if (catalogFilter.u != null)
				{
					// For direction 2 the pattern is matched against the referenced side (m, n,
					// h), otherwise against the owning side (q, Y, d), the same side the filters
					// were read for.
					string catalogName = direction == 2 ? foreignKey.m() : foreignKey.q();
					if (catalogName != null && !pO.ry(catalogFilter.u, catalogName))
                    {
                        continue;
                    }
                }

                if (schemaFilter.u != null)
				{
					string schemaName = direction == 2 ? foreignKey.n() : foreignKey.Y();
					if (schemaName != null && !pO.ry(schemaFilter.u, schemaName))
                    {
                        continue;
                    }
                }

                if (tableFilter.u != null)
				{
					string tableName = direction == 2 ? foreignKey.h() : foreignKey.d();
					if (tableName != null && !pO.ry(tableFilter.u, tableName))
                    {
                        continue;
                    }
                }

                cup row = new cup(X.Length);
				row.V(X.Length);
				row.b(CatalogNameIndex, foreignKey.q());
				row.b(SchemaNameIndex, foreignKey.Y());
				row.b(TableNameIndex, foreignKey.d());
				row.b(ColumnNameIndex, foreignKey.l());
				row.b(PrimaryKeyNameIndex, foreignKey.K());
				row.b(ForeignKeyNameIndex, foreignKey.U());
				string referencedCatalog = foreignKey.m();
				// A null referenced catalog or schema is filled from provider.Is and provider.IW
				// rather than left null.
				row.b(ReferencedCatalogNameIndex, referencedCatalog != null ? referencedCatalog : provider.Is());
				string referencedSchema = foreignKey.n();
				row.b(ReferencedSchemaNameIndex, referencedSchema != null ? referencedSchema : provider.IW());
				row.b(ReferencedTableNameIndex, foreignKey.h());
				row.b(ReferencedColumnNameIndex, foreignKey.S());
				// The type column echoes the direction that was used, not the criterion text as
				// given.
				row.b(ForeignKeyTypeIndex, direction == 2 ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
				// string.Concat turns the sequence value into its text form before it is stored.
				row.b(KeySeqIndex, string.Concat(foreignKey.R()));
				A(row, foreignKey);
				cOA record = new cOB(new cRI(CI.V, new cOS(false, base.P, row, null)), true);
				rows.Add(record);
			}

			return rows;
		}
	}
}
