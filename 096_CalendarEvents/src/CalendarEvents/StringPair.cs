/*
 * Holds two text values in TextBuffer objects, reset at construction. Clone is a MemberwiseClone,
 * so the clone and its source share both buffers.
 */
using System;

namespace CalendarEvents
{
	internal sealed class StringPair : ICloneable
	{

		private TextBuffer first = new TextBuffer();

		private TextBuffer second = new TextBuffer();

		public StringPair()
		{
			Reset();
		}

		public void Reset()
		{
			first.O();
			second.O();
		}

		public string GetFirst()
		{
			string a = first.g();
			return a;
		}

		public void SetFirst(string a)
		{
			first.F(a);
		}

		public string GetSecond()
		{
			string a = second.g();
			return a;
		}

		public void SetSecond(string a)
		{
			second.F(a);
		}

		public object Clone()
		{
			object a = MemberwiseClone();
			return a;
		}

	}
}
