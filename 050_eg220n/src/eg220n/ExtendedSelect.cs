/*
 * An ERm that also carries a list of extra columns plus an enabled flag and an option flag;
 * copying through XS keeps both flags and copies the list.
 */
namespace eg220n
{
	internal class ExtendedSelect : ERm
	{
		public EIT<EIJ> GetExtraColumns()
		{
			return this.extraColumns;
		}

		/// <summary>
		/// Copying an ExtendedSelect takes over its flags; any other ERm starts enabled, with
		/// option false.
		/// </summary>
		public ExtendedSelect(ERm select) : this(select, (select is ExtendedSelect) ? ((ExtendedSelect)select).IsEnabled() : true, (select is ExtendedSelect) ? ((ExtendedSelect)select).option : false)
		{
		}

		public ExtendedSelect(ERm select, bool enabled, bool option) : base(select.p())
		{
			this.disabled = !enabled;
			this.option = option;
			this.vI(select);
		}

		public override object XS()
		{
			return new ExtendedSelect(this);
		}

		/// <summary>
		/// Runs from the constructor and replaces the field-initialized list, either with a copy of
		/// the source's list made by its XS or with a new empty list.
		/// </summary>
		protected override void vI(EnZ source)
		{
			base.vI(source);
			bool flag = source is ExtendedSelect;
			if (flag)
			{
				this.extraColumns = (EIT<EIJ>)((ExtendedSelect)source).extraColumns.XS();
			}
			else
			{
				this.extraColumns = new EIT<EIJ>();
			}
		}

		public bool IsEnabled()
		{
			bool flag = this.disabled;
			return !flag;
		}

		public bool GetOption()
		{
			return this.option;
		}

		private bool disabled = false;

		private bool option = false;

		private EIT<EIJ> extraColumns = new EIT<EIJ>();
	}
}
