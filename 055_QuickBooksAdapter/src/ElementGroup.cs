/*
 * A line list whose AddItem creates Items on first use and appends a SalesItemLine built from the
 * given text. It then hands the list's item name, item tag, key name and value tag to the item
 * returned by Items.W().
 */
namespace QuickBooksAdapter
{
	internal class ElementGroup: LineList
	{
		internal static char[] Delimiters;

		internal ElementGroup( object owner, string name, string groupName, string retName, string groupRetName, int addUsage, int modUsage, int queryUsage)
			: base(owner, name, groupName, retName, groupRetName, addUsage, modUsage, queryUsage)
		{
		}

		public override void AddItem( string p )
		{
			if( this.Items == null )
			{
				this.Items = new ItemList();
			}

			SalesItemLine lineRet = new SalesItemLine(p);
			this.Items.Add( lineRet );

			((SalesItemLine)this.Items.W()).l(this.ListItemName);
			((SalesItemLine)this.Items.W()).A(this.ListItemTag);
			((SalesItemLine)this.Items.W()).g(this.ListKeyName);

			((LineBase)((SalesItemLine)this.Items.W())).O(this.ListItemValueTag);
		}

	}
}
