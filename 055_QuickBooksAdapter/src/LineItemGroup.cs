/*
 * Variant of ElementGroup whose AddItem appends CreditMemoLine objects and skips the four name
 * calls; CreditMemoLine.InitializeFields makes those calls itself with fixed strings.
 */
namespace QuickBooksAdapter
{
	internal sealed class LineItemGroup: ElementGroup
	{
		internal LineItemGroup( object owner, string name, string groupName, string retName, string groupRetName, int addUsage, int modUsage, int queryUsage)
			: base(owner, name, groupName, retName, groupRetName, addUsage, modUsage, queryUsage)
		{
		}

		public override void AddItem( string p)
		{
			if( this.Items == null )
			{
				this.Items = new ItemList();
			}

			CreditMemoLine lineRet = new CreditMemoLine(p);
			this.Items.Add( lineRet );
		}

	}
}
