using System;

namespace QueryEngine
{
	/// <summary>
	/// sys_tables has six fixed columns. Configured columns start at ordinal 6.
	/// </summary>
	internal sealed class TablesTable : SystemTableBase
	{
		//===============================================================================
		//*	Methods
		//===============================================================================

		public TablesTable()
			: base("sys_tables")
		{
		}

		//===============================================================================
		//*	Public Methods
		//===============================================================================

		public override void InitializeColumns()
		{
			this.ColumnOffset = 6;
			this.ColumnSpecs = ParseColumnSpecs(SettingKey.SysTablesColumns);
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			this.Columns[TablesTable.CatalogNameOrdinal] = CreateSizedColumn(TablesTable.CatalogNameOrdinal, "CatalogName", 255);
			this.Columns[TablesTable.SchemaNameOrdinal] = CreateSizedColumn(TablesTable.SchemaNameOrdinal, "SchemaName", 255);
			this.Columns[TablesTable.TableNameOrdinal] = CreateSizedColumn(TablesTable.TableNameOrdinal, "TableName", 512);
			this.Columns[TablesTable.TableTypeOrdinal] = CreateSizedColumn(TablesTable.TableTypeOrdinal, "TableType", 512);
			this.Columns[TablesTable.DescriptionOrdinal] = CreateSizedColumn(TablesTable.DescriptionOrdinal, "Description", 512);
			this.Columns[TablesTable.IsUpdateableOrdinal] = CreateDefaultColumn(TablesTable.IsUpdateableOrdinal, "IsUpdateable");
			base.InitializeColumns();
		}

		public override TypedList<ColumnSpec2> BuildRows(BaseProvider c, ColumnSource d, DataValueCollection e)
		{
			DataConnection i = (DataConnection)((MetadataQueryProvider)c).GetContext();
			string j = this.ResolveName(d, "CatalogName", e);
			string k = this.ResolveName(d, "SchemaName", e);
			string l = this.ResolveName(d, "TableName", e);
			// TableType can hold several values, so each matching filter contributes one.
			string[] m = ResolveParameterValues(d, "TableType", e);
			OptionSetOne p = new OptionSetOne();
			// The listing option is read per connection, while the caching option is read from the
			// process-wide switches.
			p.IsEnabled = i.Gy(SettingKey.TableListingOption, true);
			p.AllowNull = false;
			p.IsDirty = true;
			p.IsStrict = true;
			p.IsCached = FeatureSwitches.Current2.i(SettingKey.TableCachingOption, true);
			CacheKey[] s = null;
			try
			{
				s = i.a(j, k, l, m, p);
			}
			catch (System.Exception x)
			{
				if (this.ShouldSwallow(c, x) is true)
				{
					throw;
				}
			}
			// A null result, whether from a swallowed error or from the source, gives an empty row
			// set.
			if ((s is null is true))
			{
				TypedList<ColumnSpec2> ao = new TypedList<ColumnSpec2>();
				return ao;
			}
			TypedList<ColumnSpec2> y = new TypedList<ColumnSpec2>();
			for (int ad = 0; ad < s.Length; ad++)
			{
				CacheKey af = s[ad];
				CellBatch aj = new CellBatch(this.Columns.Length);
				aj.u(this.Columns.Length);
				// The accessor names do not match the columns. This order is the column mapping in
				// use.
				aj.p(TablesTable.CatalogNameOrdinal, af.GetSchema());
				aj.p(TablesTable.SchemaNameOrdinal, af.GetTable());
				aj.p(TablesTable.TableNameOrdinal, af.GetColumn());
				aj.p(TablesTable.TableTypeOrdinal, af.GetAlias());
				aj.p(TablesTable.DescriptionOrdinal, af.GetDomain());
				aj.p(TablesTable.IsUpdateableOrdinal, GetUpdateableText(af, af.GetAlias()));
				this.FillValues(aj, af);
				ColumnSpec2 ab = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, aj, null)), true);
				y.Add(ab);
			}
			TypedList<ColumnSpec2> am = y;
			return am;
		}

		//===============================================================================
		//*	Private Methods
		//===============================================================================

		private static string GetUpdateableText(CacheKey c, string d)
		{
			if ((StringUtil.yv(d)) is true)
			{
				d = c.GetAlias();
			}
			bool e;
			if ((StringUtil.Qn("VIEW", d)) is true)
			{
				e = false;
			}
			else
			{
				e = true;
			}
			string i = ((StringUtil.QX(c.LookupValue("IsUpdateable"), e)) ? "true" : "false");
			return i;
		}

		//===============================================================================
		//*	Public Fields
		//===============================================================================

		public static readonly int CatalogNameOrdinal = 0;

		public static readonly int SchemaNameOrdinal = 1;

		public static readonly int TableNameOrdinal = 2;

		public static readonly int TableTypeOrdinal = 3;

		public static readonly int DescriptionOrdinal = 4;

		public static readonly int IsUpdateableOrdinal = 5;
	}
}
