/*
 * Keeps start and end offsets and six strings in text builders. The offsets and the third, fifth
 * and sixth strings have setters only; the first, second and fourth have getters too. The
 * constructor runs Reset, setting both offsets to -1 and calling a() on the six builders.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class RangeState : ICloneable
	{
		public RangeState()
		{
			Reset();
		}

		public void Reset()
		{
			startOffset = -1L;
			endOffset = -1L;
			first.a();
			second.a();
			third.a();
			fourth.a();
			fifth.a();
			sixth.a();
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

		public void SetThird(string text)
		{
			third.B(text);
		}

		public string GetFourth()
		{
			return fourth.w();
		}

		public void SetFourth(string text)
		{
			fourth.B(text);
		}

		public void SetFifth(string text)
		{
			fifth.B(text);
		}

		public void SetSixth(string text)
		{
			sixth.B(text);
		}

		public void SetStartOffset(long offset)
		{
			startOffset = offset;
		}

		public void SetEndOffset(long offset)
		{
			endOffset = offset;
		}

		public object Clone()
		{
			// Shallow copy: the offsets are copied, while all six builder fields point at the
			// source's builders.
			return MemberwiseClone();
		}

		private long startOffset;

		private long endOffset;

		private TextBuilder first = new TextBuilder();

		private TextBuilder second = new TextBuilder();

		private TextBuilder third = new TextBuilder();

		private TextBuilder fourth = new TextBuilder();

		private TextBuilder fifth = new TextBuilder();

		private TextBuilder sixth = new TextBuilder();
	}
}
