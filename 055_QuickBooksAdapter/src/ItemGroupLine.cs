/*
 * A line list whose items switch between group and inventory-assembly form. SetInventoryAssembly
 * picks the element name and the flag, and BuildXml pushes the flag into every item before the
 * base class builds the output.
 */
namespace QuickBooksAdapter
{
	internal sealed class ItemGroupLine : LineList
	{
		internal ItemGroupLine(object owner, string itemTag, string groupTag, string itemReturnTag, string groupReturnTag, int addMode, int modifyMode, int queryMode) : base(owner, itemTag, groupTag, itemReturnTag, groupReturnTag, addMode, modifyMode, queryMode)
		{
		}

		public override void AddItem(string value)
		{
			this.Items.Add(new ItemGroupLine2(value, this.IsInventoryAssembly));
		}

		internal override string BuildXml()
		{
			int i = 0;
			// Items added before the flag changed still carry the old mode, so each build updates
			// every item.
			while (i < this.Items.v())
			{
				((ItemGroupLine2)this.Items.q(i)).ApplyInventoryMode(this.IsInventoryAssemblyFlag());
				i++;
			}
			return base.BuildXml();
		}

		public bool IsInventoryAssemblyFlag()
		{
			return this.IsInventoryAssembly;
		}

		public void SetInventoryAssembly(bool isAssembly)
		{
			if (isAssembly)
			{
				this.SetCurrentValue("ItemInventoryAssemblyLine");
				base.g("ItemInventoryAssemblyLine");
			}
			else
			{
				this.SetCurrentValue("ItemGroupLine");
				base.g("ItemGroupLine");
			}
			// The flag starts false and is stored only after both names are set.
			this.IsInventoryAssembly = isAssembly;
		}

		internal void SetLineAssembly(QbXmlParser parser, bool isAssembly)
		{
			this.SetInventoryAssembly(isAssembly);
			this.l(parser);
		}

		internal bool IsInventoryAssembly = false;
	}
}
