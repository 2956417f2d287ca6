using System;

namespace QueryEngine
{
	/// <summary>
	/// sys_schemas has two fixed columns and allows no configured columns.
	/// </summary>
	internal sealed class SchemasTable : SystemTableBase
	{
		//===============================================================================
		//*	Methods
		//===============================================================================

		public SchemasTable()
			: base("sys_schemas")
		{
		}

		//===============================================================================
		//*	Public Methods
		//===============================================================================

		public override void InitializeColumns()
		{
			this.ColumnOffset = 2;
			this.ColumnSpecs = new ColumnDefinition[0];
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			this.Columns[SchemasTable.CatalogNameOrdinal] = this.CreateSizedColumn(SchemasTable.CatalogNameOrdinal, "CatalogName", 255);
			this.Columns[SchemasTable.SchemaNameOrdinal] = this.CreateSizedColumn(SchemasTable.SchemaNameOrdinal, "SchemaName", 255);
			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider b, ColumnSource c, DataValueCollection d)
		{
			NamedDescriptor[] e = null;
			try
			{
				// A CatalogName filter, if there is one, narrows the schema list at the source.
				string i = this.ResolveName(c, "CatalogName", d);
				e = ((DataConnection)((MetadataQueryProvider)b).GetContext()).Hw(i);
			}
			catch (System.Exception j)
			{
				if (this.ShouldSwallow(b, j) is true)
				{
					throw;
				}
			}
			TypedList<ColumnSpec2> k = new TypedList<ColumnSpec2>();
			if ((e is null is false))
			{
				NamedDescriptor[] x = e;
				for (int y = 0; y < x.Length; y++)
				{
					NamedDescriptor m = x[y];
					CellBatch p = new CellBatch(this.Columns.Length);
					p.u(this.Columns.Length);
					p.p(SchemasTable.CatalogNameOrdinal, m.GetName());
					// The schema name comes from the descriptor's description field.
					p.p(SchemasTable.SchemaNameOrdinal, m.GetDescription());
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

		public static readonly int SchemaNameOrdinal = 1;
	}
}
