/*
 * Base for every table alteration. It stores an hDM kind, a column list and three option flags
 * that each subclass constructor fixes. Only the column list can change afterwards, through
 * SetColumns.
 */
namespace ck200r
{
	public abstract class TableAlteration : hVa
	{
		protected readonly hDM kind;
		/// <summary>
		/// Not readonly, because SetColumns replaces the whole list.
		/// </summary>
		protected hDQ<hDz> columns;
		protected readonly bool firstOption;
		protected readonly bool secondOption;
		protected readonly bool thirdOption;
		public hDM GetKind()
		{
			hDM result = kind;
			return result;
		}
		public hDQ<hDz> GetColumns()
		{
			hDQ<hDz> result = columns;
			return result;
		}
		public bool GetFirstOption()
		{
			bool result = firstOption;
			return result;
		}
		public bool GetThirdOption()
		{
			bool result = thirdOption;
			return result;
		}
		public bool GetSecondOption()
		{
			bool result = secondOption;
			return result;
		}
		public void SetColumns(hDQ<hDz> value)
		{
			columns = value;
		}
		protected TableAlteration(hDM kind, hDQ<hDz> columns, bool firstOption, bool secondOption, bool thirdOption)
		{
			this.kind = kind;
            this.columns = columns;
            this.firstOption = firstOption;
            this.secondOption = secondOption;
            this.thirdOption = thirdOption;
		}
		/// <summary>
		/// Used by alterations that carry no columns; it gives them a new empty list rather than
		/// null.
		/// </summary>
		protected TableAlteration(hDM kind) : this(kind, new hDQ<hDz>(), false, false, false)
		{
			
		}
	}
}
