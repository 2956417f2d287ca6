using System;

namespace QueryEngine
{
	/// <summary>
	/// sys_catalogs has one fixed column, and the configured columns follow it.
	/// </summary>
	internal sealed class CatalogsTable : SystemTableBase
	{
		//===============================================================================
		//*	Methods
		//===============================================================================

		public CatalogsTable()
			: base("sys_catalogs")
		{
		}

		//===============================================================================
		//*	Public Methods
		//===============================================================================

		public override void InitializeColumns()
		{
			this.ColumnOffset = 1;
			this.ColumnSpecs = ParseColumnSpecs(SettingKey.SysCatalogsColumns);
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			this.Columns[CatalogsTable.CatalogNameOrdinal] = CreateSizedColumn(CatalogsTable.CatalogNameOrdinal, "CatalogName", 255);
			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider b, ColumnSource c, DataValueCollection d)
		{
			TypeNameKey[] i = null;
			try
			{
				// A failure that ShouldSwallow does not rethrow leaves the list null, so the
				// result is an empty row set.
				i = ((DataConnection)((MetadataQueryProvider)b).GetContext()).Hc();
			}
			catch (System.Exception j)
			{
				if (this.ShouldSwallow(b, j) is true)
				{
					throw;
				}
			}
			TypedList<ColumnSpec2> k = new TypedList<ColumnSpec2>();
			if ((i is null is false))
			{
				TypeNameKey[] x = i;
				for (int y = 0; y < x.Length; y++)
				{
					TypeNameKey m = x[y];
					CellBatch p = new CellBatch(this.Columns.Length);
					// Each row is sized to the full column count so that the configured columns
					// can be filled in by FillValues.
					p.u(this.Columns.Length);
					p.p(CatalogsTable.CatalogNameOrdinal, m.GetName());
					this.FillValues(p, m);
					ColumnSpec2 l = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, p, null)), true);
					k.Add(l);
				}
				return k;
			}
			TypedList<ColumnSpec2> r = k;
			return r;
		}

		public static readonly int CatalogNameOrdinal = 0;
	}
}
