/*
 * Holds one record of a long position, an int depth and seven text values, each text value kept in
 * its own TextBuffer. The constructor creates every buffer and then calls Reset. Reset puts
 * position and depth at 0 and calls s() on all seven buffers. Title and author have only setters,
 * while the other fields can be read back.
 */
namespace DataProvider
{
	internal sealed class PageState : System.ICloneable
	{
		// Fields
		private long position;

		private int depth;

		private TextBuffer title;

		private TextBuffer author;

		private TextBuffer summary;

		private TextBuffer keywords;

		private TextBuffer category;

		private TextBuffer tag;

		private TextBuffer comment;

		// Constructors / destructors
		public PageState()
		{
			title = new TextBuffer();
			author = new TextBuffer();
			summary = new TextBuffer();
			keywords = new TextBuffer();
			category = new TextBuffer();
			tag = new TextBuffer();
			comment = new TextBuffer();
			// Reset calls s() on each buffer, so it must follow the seven constructions above.
			Reset();
		}

		// Methods
		public void Reset()
		{
			// Unlike ExtendedState and ReferenceState, this class starts its numeric fields at 0
			// rather than -1.
			position = 0L;
			depth = 0;
			title.s();
			author.s();
			summary.s();
			keywords.s();
			category.s();
			tag.s();
			comment.s();
		}

		public void SetTitle(string value)
		{
			title.C(value);
		}

		public void SetAuthor(string value)
		{
			author.C(value);
		}

		public string GetSummary()
		{
			string result = summary.E();
			return result;
		}

		public void SetSummary(string value)
		{
			summary.C(value);
		}

		public string GetKeywords()
		{
			string result = keywords.E();
			return result;
		}

		public void SetKeywords(string value)
		{
			keywords.C(value);
		}

		public string GetCategory()
		{
			string result = category.E();
			return result;
		}

		public void SetCategory(string value)
		{
			category.C(value);
		}

		public string GetTag()
		{
			string result = tag.E();
			return result;
		}

		public void SetTag(string value)
		{
			tag.C(value);
		}

		public string GetComment()
		{
			string result = comment.E();
			return result;
		}

		public void SetComment(string value)
		{
			comment.C(value);
		}

		public long GetPosition()
		{
			long result = position;
			return result;
		}

		public void SetPosition(long value)
		{
			position = value;
		}

		public int GetDepth()
		{
			int result = depth;
			return result;
		}

		public void SetDepth(int value)
		{
			depth = value;
		}

		public object Clone()
		{
			// MemberwiseClone copies position and depth by value. All seven TextBuffer references
			// stay shared with the original.
			object result = MemberwiseClone();
			return result;
		}
	}
}
