/*
 * Builds the rows of the sys_indexes metadata table from index entries returned by the
 * connection's provider. eP lays out ten column definitions in X. Wg passes the catalog, schema
 * and table criteria straight to one provider call and turns each returned entry into one row,
 * with no further filtering.
 */
using System;

using evdefen.util;

using rsdk.data;
using rsdk.data.metadata;
using rsdk.driver;
using rsdk.exceptions;

namespace rxo220u
{
	internal sealed class SYS_IndexesTable : JSk
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int IndexNameIndex = 3;
		public static readonly int ColumnNameIndex = 4;
		public static readonly int IsUniqueIndex = 5;
		public static readonly int IsPrimaryIndex = 6;
		public static readonly int TypeIndex = 7;
		public static readonly int SortOrderIndex = 8;
		public static readonly int OrdinalPositionIndex = 9;

		public SYS_IndexesTable() : base("sys_indexes")
		{
		}

		public override void eP()
		{
			// There are ten fixed columns and an empty M, so X has slots 0 to 9 only.
			base.F = 10;
			this.M = new JWR[0];

			base.X = new JOl[base.F + this.M.Length];
			this.X[CatalogNameIndex] = w(CatalogNameIndex, "CatalogName", 255);
			this.X[SchemaNameIndex] = w(SchemaNameIndex, "SchemaName", 255);
			this.X[TableNameIndex] = w(TableNameIndex, "TableName", 512);
			this.X[IndexNameIndex] = w(IndexNameIndex, "IndexName", 255);
			this.X[ColumnNameIndex] = w(ColumnNameIndex, "ColumnName", 255);
			this.X[IsUniqueIndex] = b(IsUniqueIndex, "IsUnique");
			this.X[IsPrimaryIndex] = b(IsPrimaryIndex, "IsPrimary");
			this.X[TypeIndex] = O(TypeIndex, "Type");
			this.X[SortOrderIndex] = w(SortOrderIndex, "SortOrder", 255);
			this.X[OrdinalPositionIndex] = O(OrdinalPositionIndex, "Ordinal_Position");
			
			base.eP();
		}

		public override JQl<cOA> Wg(dd connection, JMt criteria, JGp context)
		{
			tB provider = (tB) ((JSO) connection).aa();
			string catalog = V(criteria, "CatalogName", context);
			string schema = V(criteria, "SchemaName", context);
			string table = V(criteria, "TableName", context);
			fc options = new fc();
			options.W = false;
			options.r = false;
			options.y = true;
			options.U = true;
			JOO[] indexes;
			try
			{
				// Unlike the foreign key, primary key and table column lookups, a failure here is
				// wrapped in an Af and always thrown. ReportMetadataExceptions is not consulted.
				indexes = provider.h(catalog, schema, table, options);
			}
			catch (Exception error)
			{ 
				throw new Af(JTA.Gd, pO.Fh(error), error);
			}

			// A null result gives an empty set of rows rather than an error.
			if (indexes == null)
            {
                return new JQl<cOA>();
            }

            JQl<cOA> rows = new JQl<cOA>();
			// Rows keep the order the provider returned, and nothing is deduplicated or sorted
			// here.
			for (int position = 0; position < indexes.Length; position++)
			{
				JOO indexInfo = indexes[position];
				cup row = new cup(X.Length);
				row.V(X.Length);
				row.b(CatalogNameIndex, indexInfo.n());
				row.b(SchemaNameIndex, indexInfo.w());
				row.b(TableNameIndex, indexInfo.j());
				row.b(IndexNameIndex, indexInfo.U());
				row.b(ColumnNameIndex, indexInfo.S());
				// Boolean and numeric fields are stored as text via string.Concat, while names and
				// sort order are stored as returned.
				row.b(IsUniqueIndex, string.Concat(indexInfo.R()));
				row.b(IsPrimaryIndex, string.Concat(indexInfo.Y()));
				row.b(TypeIndex, string.Concat(indexInfo.A()));
				row.b(SortOrderIndex, indexInfo.m());
				row.b(OrdinalPositionIndex, string.Concat(indexInfo.f()));
				cOA record = new cOB(new cRI(CI.V, new cOS(false, base.P, row, null)), true);
				rows.Add(record);
			}

			return rows;
		}
	}
}
