/*
 * Holds one entry's name, path, title and caption, all fixed at construction, plus a list of item
 * details that can be swapped later. Its shown text is the title.
 */
using System.Collections.Generic;
namespace QueryEngine
{
	internal class EntryRecord : TextHolder
	{
		private string name;
		private string path;
		private string title;
		private string caption;
		private IList<ItemDetail> items;

		[System.Runtime.CompilerServices.SpecialName]
		public override string Text()
		{
			return this.title;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Name()
		{
			return this.name;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Path()
		{
			return this.path;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Title()
		{
			return this.title;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Caption()
		{
			return this.caption;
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

		public EntryRecord(string name, string path, string title, string caption) : base()
		{
			this.name = name;
			this.path = path;
			this.title = title;
			this.caption = caption;
			// Items stays null until a list is set through Items(value), so readers must handle
			// null.
			this.Items(null);
		}
	}
}
