/*
 * Chooses how a query is run. It uses pass-through when EWY.Q(bpp) holds or any FROM item is a
 * NATIVEQUERY call, the metadata path when a plain table is named Projects, Datasets,
 * PartitionsList or PartitionsValues, and the default path otherwise. Q walks the FROM items
 * recursively and sets two flags, which Dn resets before each scan.
 */
using System;
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class Exf : SEK
	{
		private bool usesNativeQuery;
		
		private bool usesMetadataTable;
		
		public static bool E(string tableName)
		{
			return aa.PV(tableName, "Projects") || aa.PV(tableName, "Datasets") || aa.PV(tableName, "PartitionsList") || aa.PV(tableName, "PartitionsValues");
		}
		
		protected internal void Q(SOa query)
		{
			// Nodes that are not SOC are not scanned, so Dn picks the default path for them.
			bool flag = !(query is SOC);
			if (!flag)
			{
				SOC select = (SOC)(object)query;
				SfZ<SOi> tables = select.E().P();
				try
				{
					while (tables.MoveNext())
					{
						SOi current = tables.get_Current();
						// NATIVEQUERY only counts on items where xY() holds.
						flag = (!current.xY() || !aa.PV(current.Q(), "NATIVEQUERY"));
						if (!flag)
						{
							this.usesNativeQuery = true;
						}
						bool isPlainTable = !current.nE() && !current.nz() && !current.xY();
						flag = !(isPlainTable && Exf.E(current.Q()));
						if (!flag)
						{
							this.usesMetadataTable = true;
						}
						// Subqueries in FROM are scanned too, so a metadata table inside a derived
						// table still selects the metadata path.
						flag = current.nE();
						if (flag)
						{
							this.Q(current.E());
						}
					}
				}
				finally
				{
					if (tables != null)
					{
						((System.IDisposable)tables).Dispose();
					}
				}
			}
		}
		
		protected internal override SEE Dn(SOa query)
		{
			bool flag = EWY.Q(bpp);
			SEE result;
			if (flag)
			{
				result = this.Fp(hqG.PassThrough);
			}
			else
			{
				this.usesMetadataTable = false;
				this.usesNativeQuery = false;
				this.Q(query);
				// When both flags are set, the native query takes precedence over metadata.
				flag = this.usesNativeQuery;
				if (flag)
				{
					result = this.Fp(hqG.PassThrough);
				}
				else
				{
					flag = this.usesMetadataTable;
					if (flag)
					{
						result = this.Fp(hqG.Metadata);
					}
					else
					{
						result = this.Fp(hqG.Default);
					}
				}
			}
			return result;
		}
	}
}
