/*
 * Holds two strings in separate text builders behind get and set pairs, and its Clone gives the
 * copy builders of its own.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class DualBuffer : ICloneable
	{
		public DualBuffer()
		{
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

		public object Clone()
		{
			// The memberwise copy would share both builders, so each is replaced with a new
			// builder holding the source's text.
			DualBuffer copy = (DualBuffer)MemberwiseClone();
			copy.first = new TextBuilder();
			copy.first.B(first.w());
			copy.second = new TextBuilder();
			copy.second.B(second.w());
			return copy;
		}

		private TextBuilder first = new TextBuilder();

		private TextBuilder second = new TextBuilder();
	}
}
