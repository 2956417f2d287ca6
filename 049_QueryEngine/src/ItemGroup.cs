/*
 * Groups a list of item details under a label. The label serves as the group's text, and the list
 * can be replaced through Items(value).
 */
using System.Collections.Generic;
using System.Windows.Forms;
namespace QueryEngine
{
	internal class ItemGroup : TextHolder
	{
		private string label;
		private IList<ItemDetail> items;

		[System.Runtime.CompilerServices.SpecialName]
		public string Label()
		{
			return this.label;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IList<ItemDetail> Items()
		{
			return this.items;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Items(IList<ItemDetail> value)
		{
			this.items = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override string Text()
		{
			return this.label;
		}
	}
}
