/*
 * Reports the relations of one REST table as WHO.cM entries, built from the table and column
 * metadata that Hk.M and Hk.a load. When sR.TV is false for other:ownerTable, one relation runs
 * from the owner-kind column to that table's "Id" and carries the slicing-filter columns.
 * Otherwise a parent-sliced table gets one relation from its parent-kind column to
 * other:parentTable. Any other table, or any metadata load failure, yields an empty list.
 */
using System;

namespace alviNor
{
	internal class WorkdayCatalog : WHO
	{
		public WorkdayCatalog(DW connection, sL settings) : base(connection, settings)
		{
		}

		public override RCR<WHO.cM> gq(string catalog, string schema, string table, string filter)
		{
			RCR<WHO.cM> relations = new RCR<WHO.cM>();
			catalog = sR.RL(catalog, dpc.yz());
			schema = sR.RL(schema, "REST");
			xWP tableInfo;
			iF columns;
			try
			{
				tableInfo = Hk.M((DW)dpc, catalog, schema, table, true, true);
				columns = Hk.a((DW)dpc, tableInfo.f(), tableInfo.n(), tableInfo.Q());
			}
			catch (Exception)
			{
				// A failed metadata load is not passed on; the caller simply sees no relations.
				return relations;
			}
			string ownerTable = tableInfo.KO("other:ownerTable");
			bool parentSliced = sR.RY(tableInfo.KO("other:parentSliced"), false);
			if (!sR.TV(ownerTable))
			{
				string ownerColumn = null;
				RCR<string> slicingColumns = new RCR<string>();
				// If several columns are owner-kind, the last one wins, and owner columns never
				// enter the slicing list.
				for (int index = 0; index < columns.P(); index++)
				{
					bool isOwner = sR.Rj(columns.AF(index, "other:idkind"), "owner");
					bool isSlicing = sR.RY(columns.AF(index, "other:slicingfilter"), false);
					if (isOwner)
					{
						ownerColumn = columns.L(index);
					}
					else if (isSlicing)
					{
						slicingColumns.Add(columns.L(index));
					}
				}
				relations.Add(new WHO.cM(ownerColumn, ownerTable, "Id", slicingColumns.m()));
			}
			else if (parentSliced)
			{
				string parentTable = tableInfo.KO("other:parentTable");
				string parentColumn = null;
				RCR<string> filterColumns = new RCR<string>();
				// Non-parent columns count as filters here when sR.TV is false for their
				// other:internalname.
				for (int index = 0; index < columns.P(); index++)
				{
					bool isParent = sR.Rj(columns.AF(index, "other:idkind"), "parent");
					bool hasInternalName = !sR.TV(columns.AF(index, "other:internalname"));
					if (isParent)
					{
						parentColumn = columns.L(index);
					}
					else if (hasInternalName)
					{
						filterColumns.Add(columns.L(index));
					}
				}
				relations.Add(new WHO.cM(parentColumn, parentTable, "Id", filterColumns.m()));
			}
			return relations;
		}
	}
}
