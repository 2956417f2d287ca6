/*
 * Holds one record of three long values and seven text values, each text value kept in its own
 * TextBuffer. The constructor creates every buffer first and then calls Reset, which depends on
 * them. Reset puts start and end at -1, step at 0, and calls s() on all seven buffers. Most fields
 * have both a getter and a setter, but caption can only be written.
 */
namespace DataProvider
{
	internal sealed class ExtendedState : System.ICloneable
	{
		// Fields
		private long start;

		private long end;

		private long step;

		private TextBuffer title;

		private TextBuffer summary;

		private TextBuffer body;

		private TextBuffer footer;

		private TextBuffer caption;

		private TextBuffer remark;

		private TextBuffer note;

		// Constructors / destructors
		public ExtendedState()
		{
			title = new TextBuffer();
			summary = new TextBuffer();
			body = new TextBuffer();
			footer = new TextBuffer();
			caption = new TextBuffer();
			remark = new TextBuffer();
			note = new TextBuffer();
			// This call has to come after the seven buffers exist, because Reset calls s() on each
			// of them.
			Reset();
		}

		// Methods
		public void Reset()
		{
			// start and end begin at -1, not 0. A caller that reads them before any SetStart or
			// SetEnd gets -1, while step starts at 0.
			start = -1L;
			end = -1L;
			step = 0L;
			title.s();
			summary.s();
			body.s();
			footer.s();
			caption.s();
			remark.s();
			note.s();
		}

		public string GetTitle()
		{
			string result = title.E();
			return result;
		}

		public void SetTitle(string value)
		{
			title.C(value);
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

		public long GetStart()
		{
			long result = start;
			return result;
		}

		public void SetStart(long value)
		{
			start = value;
		}

		public string GetBody()
		{
			string result = body.E();
			return result;
		}

		public void SetBody(string value)
		{
			body.C(value);
		}

		public string GetFooter()
		{
			string result = footer.E();
			return result;
		}

		public void SetFooter(string value)
		{
			footer.C(value);
		}

		public void SetCaption(string value)
		{
			caption.C(value);
		}

		public long GetEnd()
		{
			long result = end;
			return result;
		}

		public void SetEnd(long value)
		{
			end = value;
		}

		public string GetRemark()
		{
			string result = remark.E();
			return result;
		}

		public void SetRemark(string value)
		{
			remark.C(value);
		}

		public string GetNote()
		{
			string result = note.E();
			return result;
		}

		public void SetNote(string value)
		{
			note.C(value);
		}

		public long GetStep()
		{
			long result = step;
			return result;
		}

		public void SetStep(long value)
		{
			step = value;
		}

		public object Clone()
		{
			// MemberwiseClone copies the three longs by value. The seven TextBuffer references are
			// shared with the original rather than duplicated.
			object result = MemberwiseClone();
			return result;
		}
	}
}
