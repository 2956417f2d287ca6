using System;

namespace QueryEngine
{
	/// <summary>
	/// sys_procedures has five fixed columns, and the configured columns follow it.
	/// </summary>
	internal sealed class ProceduresTable : SystemTableBase
	{
		//===============================================================================
		//*	Methods
		//===============================================================================

		public ProceduresTable()
			: base("sys_procedures")
		{
		}

		//===============================================================================
		//*	Public Methods
		//===============================================================================

		public override void InitializeColumns()
		{
			this.ColumnOffset = 5;
			this.ColumnSpecs = ParseColumnSpecs(SettingKey.SysProceduresColumns);
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			this.Columns[ProceduresTable.CatalogNameOrdinal] = CreateSizedColumn(ProceduresTable.CatalogNameOrdinal, "CatalogName", 255);
			this.Columns[ProceduresTable.SchemaNameOrdinal] = CreateSizedColumn(ProceduresTable.SchemaNameOrdinal, "SchemaName", 255);
			this.Columns[ProceduresTable.ProcedureNameOrdinal] = CreateSizedColumn(ProceduresTable.ProcedureNameOrdinal, "ProcedureName", 255);
			this.Columns[ProceduresTable.DescriptionOrdinal] = CreateSizedColumn(ProceduresTable.DescriptionOrdinal, "Description", 512);
			this.Columns[ProceduresTable.ProcedureTypeOrdinal] = CreateSizedColumn(ProceduresTable.ProcedureTypeOrdinal, "ProcedureType", 512);
			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider b, ColumnSource c, DataValueCollection d)
		{
			DataConnection j = (DataConnection)((MetadataQueryProvider)b).GetContext();
			string k = this.ResolveName(c, "CatalogName", d);
			string l = this.ResolveName(c, "SchemaName", d);
			string m = this.ResolveName(c, "ProcedureName", d);
			// ProcedureType is not passed to the source query. It is applied as a filter on each
			// returned row below.
			string p = this.ResolveName(c, "ProcedureType", d);
			OptionSetFour r = new OptionSetFour();
			r.Visible = false;
			r.Enabled = false;
			r.Locked = true;
			r.Hidden = FeatureSwitches.Current2.i(SettingKey.ProcedureListingOption, true);
			ModuleDescriptor[] s = null;
			try
			{
				s = j.KN(k, l, m, r);
			}
			catch (System.Exception x)
			{
				if (this.ShouldSwallow(b, x) is true)
				{
					throw;
				}
			}
			if ((s is null is true))
			{
				TypedList<ColumnSpec2> ao = new TypedList<ColumnSpec2>();
				return ao;
			}
			TypedList<ColumnSpec2> y = new TypedList<ColumnSpec2>();
			for (int ad = 0; ad < s.Length; ad++)
			{
				ModuleDescriptor af = s[ad];
				CellBatch aj = new CellBatch(this.Columns.Length);
				aj.u(this.Columns.Length);
				// A row that does not match the type is skipped after its batch has been
				// allocated. That batch is then discarded.
				if ((p is null is false && (StringUtil.Qn(p, af.GetOwner()) is false)) is true)
				{
					continue;
				}
				aj.p(ProceduresTable.CatalogNameOrdinal, af.GetName());
				aj.p(ProceduresTable.SchemaNameOrdinal, af.GetTitle());
				aj.p(ProceduresTable.ProcedureNameOrdinal, af.GetCategory());
				aj.p(ProceduresTable.DescriptionOrdinal, af.GetComment());
				// The procedure type comes from the descriptor's owner field, the same field the
				// filter above compares against.
				aj.p(ProceduresTable.ProcedureTypeOrdinal, af.GetOwner());
				this.FillValues(aj, af);
				ColumnSpec2 ab = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, aj, null)), true);
				y.Add(ab);
			}
			TypedList<ColumnSpec2> am = y;
			return am;
		}

		//===============================================================================
		//*	Public Fields
		//===============================================================================

		public static readonly int CatalogNameOrdinal = 0;

		public static readonly int SchemaNameOrdinal = 1;

		public static readonly int ProcedureNameOrdinal = 2;

		public static readonly int DescriptionOrdinal = 3;

		public static readonly int ProcedureTypeOrdinal = 4;
	}
}
