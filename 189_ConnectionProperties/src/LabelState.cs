/*
 * Stores an index and three strings held in text builders, with get and set pairs. The constructor
 * runs Reset, which sets the index to -1 and calls a() on each builder.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class LabelState : ICloneable
	{
		public LabelState()
		{
			Reset();
		}

		public void Reset()
		{
			index = -1L;
			first.a();
			second.a();
			third.a();
		}

		public string GetFirst()
		{
			return first.w();
		}

		public void SetFirst(string text)
		{
			first.B(text);
		}

		public string GetSecond()
		{
			return second.w();
		}

		public void SetSecond(string text)
		{
			second.B(text);
		}

		public string GetThird()
		{
			return third.w();
		}

		public void SetThird(string text)
		{
			third.B(text);
		}

		public long GetIndex()
		{
			return index;
		}

		public void SetIndex(long newIndex)
		{
			index = newIndex;
		}

		public object Clone()
		{
			// Shallow copy: the clone copies the index but keeps the source's three builder
			// objects.
			return MemberwiseClone();
		}

		private long index;

		private TextBuilder first = new TextBuilder();

		private TextBuilder second = new TextBuilder();

		private TextBuilder third = new TextBuilder();
	}
}
