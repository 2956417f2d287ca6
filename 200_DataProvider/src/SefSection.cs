/*
 * A named container of elements, sub-items and labels. Its name, read through IsEnabled, is the
 * key SefDocument uses to store it.
 */
namespace DataProvider
{
	internal sealed class SefSection : BaseComponent
	{

		public SefSection() : base()
		{
		}

		public SefSection(string name) : this()
		{
			this.name = name;
		}

		public string IsEnabled()
		{
			string obj = this.name;
			return obj;
		}

		/// <summary>
		/// Returns the live list, so callers add elements to it directly.
		/// </summary>
		public ItemList GetElements()
		{
			ItemList obj = this.elements;
			return obj;
		}

		public ItemList GetSubItems()
		{
			ItemList obj = this.subItems;
			return obj;
		}

		public ItemList GetLabels()
		{
			ItemList obj = this.labels;
			return obj;
		}

		/// <summary>
		/// Sub-items and labels are kept in insertion order.
		/// </summary>
		public void AddSubItem(SefSubItem item)
		{
			this.subItems.Add(item);
		}

		public void AddLabel(string label)
		{
			this.labels.Add(label);
		}

		private string name = "";

		private ItemList elements = new ItemList();

		private ItemList subItems = new ItemList();

		private ItemList labels = new ItemList();
	}
}
