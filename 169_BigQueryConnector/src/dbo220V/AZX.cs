/*
 * Chooses the execution mode for a query. WR clears two flags, and M scans the query's tables,
 * recursing into subqueries. The mode is NativeQuery if a NATIVEQUERY table with lf() appears,
 * otherwise Metadata if a metadata table name appears, otherwise Default.
 */
using dbo220V;
using System;

namespace dbo220V
{
	internal class aZx : wst
	{
		private bool hasNativeQuery;

		private bool hasMetadataTable;

		public static bool l(string tableName)
		{
			bool flag = Uv.CF(tableName, "Projects") || Uv.CF(tableName, "Datasets") || Uv.CF(tableName, "PartitionsList") || Uv.CF(tableName, "PartitionsValues");
			return flag;
		}

		protected internal void M(wji query)
		{
			if (!(query is wjb))
			{
				return;
			}
			wjb select = (wjb)query;
			wba<wjq> enumerator = select.A().I();
			try
			{
				while (enumerator.MoveNext())
				{
					wjq table = enumerator.Current;
					if (table.lf() && Uv.CF(table.U(), "NATIVEQUERY"))
					{
						this.hasNativeQuery = true;
					}
					// Only plain table references count, so a subquery, or an lf() or lW() table
					// named Projects, does not set the Metadata flag.
					bool flag = !table.ll() && !table.lW() && !table.lf() && l(table.U());
					if (flag)
					{
						this.hasMetadataTable = true;
					}
					if (!table.ll())
					{
						continue;
					}
					// Subqueries are scanned too, so a table nested inside one still sets the
					// flags.
					this.M(table.c());
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		protected internal override wsR WR(wji query)
		{
			this.hasMetadataTable = false;
			this.hasNativeQuery = false;
			this.M(query);
			wsR result;
			// NativeQuery takes precedence over Metadata when both flags are set.
			if (this.hasNativeQuery)
			{
				result = this.x(wpk.NativeQuery);
			}
			else if (!this.hasMetadataTable)
			{
				result = this.x(wpk.Default);
			}
			else
			{
				result = this.x(wpk.Metadata);
			}
			return result;
		}
	}
}
