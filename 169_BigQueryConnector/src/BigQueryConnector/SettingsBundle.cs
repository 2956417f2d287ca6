using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Keeps nine IDataHandler fields and one integer count; each string getter returns the L()
	/// result of its own field.
	/// </summary>
	internal sealed class SettingsBundle : ICloneable
	{
		/// <summary>
		/// Calls W() on each handler and sets count back to 0; the handler objects are kept in
		/// place, not replaced with new ones.
		/// </summary>
		public void ResetAll()
		{
			title.W();
			this.author.W();
			path.W();
			label.W();
			this.count = 0;
			url.W();
			host.W();
			this.footer.W();
			this.notes.W();
			this.tag.W();
		}

		public string GetTitle()
		{
			string b = this.title.L();
			return b;
		}

		public string GetAuthor()
		{
			string b = this.author.L();
			return b;
		}

		public string GetPath()
		{
			string b = this.path.L();
			return b;
		}

		public string GetLabel()
		{
			string b = this.label.L();
			return b;
		}

		public int GetCount()
		{
			int b = this.count;
			return b;
		}

		public string GetUrl()
		{
			string b = this.url.L();
			return b;
		}

		public string GetHost()
		{
			string b = this.host.L();
			return b;
		}

		public string GetFooter()
		{
			string b = this.footer.L();
			return b;
		}

		public string GetNotes()
		{
			string b = this.notes.L();
			return b;
		}

		public string GetTag()
		{
			string b = this.tag.L();
			return b;
		}

		/// <summary>
		/// MemberwiseClone copies field references, so the clone shares the same nine IDataHandler
		/// instances with the original; ResetAll on either one reaches both, while count is copied
		/// by value and stays separate.
		/// </summary>
		public object Clone()
		{
			object b = MemberwiseClone();
			return b;
		}

		/// <summary>
		/// Each field gets its own handler at construction, so no two fields share one.
		/// </summary>
		private IDataHandler title = new IDataHandler();

		private IDataHandler author = new IDataHandler();

		private IDataHandler path = new IDataHandler();

		private IDataHandler label = new IDataHandler();

		private int count = 0;

		private IDataHandler url = new IDataHandler();

		private IDataHandler host = new IDataHandler();

		private IDataHandler footer = new IDataHandler();

		private IDataHandler notes = new IDataHandler();

		private IDataHandler tag = new IDataHandler();
	}
}
