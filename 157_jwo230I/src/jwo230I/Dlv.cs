using aF=System.Data.Common;
using System;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace jwo230I
{
	/// The connection for the REST service endpoints.
	internal
	class Dlv : Doo
	{
		/// Creates a Connection object with the given parent and properties.
		public
		Dlv
		(
			oI parent,
			PD properties
		) : base
		(
			parent,
			properties
		)
		{
		}

		/// Returns, for a table with an owner table or a sliced parent table, the
		/// column that takes the owner or parent ID, the table it comes from, its
		/// ID column, and the filter columns. Returns an empty list when the table
		/// metadata cannot be loaded.
		public
		override
		Egx<Doo.xo>
		iB
		(
			string catalog,
			string schema,
			string tableName,
			string columnName
		)
		{
			Egx<Doo.xo> result = new Egx<Doo.xo>();
			catalog = Hw.ayh(catalog, dss.Ao());
			schema = Hw.ayh(schema, "REST");
			fIq tableInfo;
			KI columns;
			try
			{
				tableInfo = lP.s(dss, catalog, schema, tableName, true, true);
				columns = lP.R((oI)dss, tableInfo.t(), tableInfo.k(), tableInfo.n());
			}
			catch (Exception)
			{
				return result;
			}

			string ownerTable = tableInfo.Lr("other:ownerTable");
			bool parentSliced = Hw.Hs(tableInfo.Lr("other:parentSliced"), false);
			if (! Hw.Fe(ownerTable))
			{
				string ownerColumn = null;
				Egx<string> filters = new Egx<string>(); // a list of filtering columns
				for (int index = 0; index < columns.O(); index++)
				{
					bool isOwner = Hw.HY(columns.qw(index, "other:idkind"), "owner");
					bool isSlicingFilter = Hw.Hs(columns.qw(index, "other:slicingfilter"), false);
					if (isOwner)
					{
						ownerColumn = columns.g(index);
					}
					else if (isSlicingFilter)
					{
						filters.Add(columns.g(index));
					}
				}

				result.Add(new Doo.xo(ownerColumn, ownerTable, "Id", filters.g()));
			}
			else if (parentSliced)
			{
				string parentTable = tableInfo.Lr("other:parentTable");
				string parentColumn = null;
				Egx<string> filters = new Egx<string>();
				for (int index = 0; index < columns.O(); index++)
				{
					bool isParent = Hw.HY(columns.qw(index, "other:idkind"), "parent");
					bool hasInternalName = ! Hw.Fe(columns.qw(index, "other:internalname"));
					if (isParent)
					{
						parentColumn = columns.g(index);
					}
					else if (hasInternalName)
					{
						filters.Add(columns.g(index));
					}
				}

				result.Add(new Doo.xo(parentColumn, parentTable, "Id", filters.g()));
			}

			return result;
		}
	}
}
