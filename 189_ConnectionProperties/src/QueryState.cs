/*
 * Holds a query record: an offset and depth plus seven text builders, of which prefix and suffix
 * have only setters and the other five have getters and setters. Reset, run by the constructor,
 * sets offset and depth to 0 and calls a() on all seven builders.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class QueryState : ICloneable
	{
		public QueryState()
		{
			Reset();
		}

		public void Reset()
		{
			offset = 0L;
			depth = 0;
			prefix.a();
			suffix.a();
			value.a();
			label.a();
			key.a();
			tag.a();
			raw.a();
		}

		/// <summary>
		/// Prefix and suffix can be set here but are not read back anywhere in this class.
		/// </summary>
		public void SetPrefix(string text)
		{
			prefix.B(text);
		}

		public void SetSuffix(string text)
		{
			suffix.B(text);
		}

		public string GetValue()
		{
			return value.w();
		}

		public void SetValue(string text)
		{
			value.B(text);
		}

		public string GetLabel()
		{
			return label.w();
		}

		public void SetLabel(string text)
		{
			label.B(text);
		}

		public string GetKey()
		{
			return key.w();
		}

		public void SetKey(string text)
		{
			key.B(text);
		}

		public string GetTag()
		{
			return tag.w();
		}

		public void SetTag(string text)
		{
			tag.B(text);
		}

		public string GetRaw()
		{
			return raw.w();
		}

		public void SetRaw(string text)
		{
			raw.B(text);
		}

		public long GetOffset()
		{
			return offset;
		}

		public void SetOffset(long newOffset)
		{
			offset = newOffset;
		}

		public int GetDepth()
		{
			return depth;
		}

		public void SetDepth(int newDepth)
		{
			depth = newDepth;
		}

		public object Clone()
		{
			// MemberwiseClone copies offset and depth by value but the seven builder fields by
			// reference, so the clone and source share them.
			return MemberwiseClone();
		}

		private long offset;

		private int depth;

		private TextBuilder prefix = new TextBuilder();

		private TextBuilder suffix = new TextBuilder();

		private TextBuilder value = new TextBuilder();

		private TextBuilder label = new TextBuilder();

		private TextBuilder key = new TextBuilder();

		private TextBuilder tag = new TextBuilder();

		private TextBuilder raw = new TextBuilder();
	}
}
