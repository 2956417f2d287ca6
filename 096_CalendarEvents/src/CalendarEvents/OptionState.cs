/*
 * Holds an enabled flag and two text values. The constructor and Reset set the flag false and give
 * both buffers their O() call. Clone is a MemberwiseClone, so a clone shares the two TextBuffer
 * objects with its source.
 */
using System;

namespace CalendarEvents
{
	internal sealed class OptionState : ICloneable
	{

		private bool enabled;

		private TextBuffer first = new TextBuffer();

		private TextBuffer second = new TextBuffer();

		public OptionState()
		{
			Reset();
		}

		public void Reset()
		{
			enabled = false;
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

		public bool IsEnabled()
		{
			bool a = enabled;
			return a;
		}

		public void SetEnabled(bool a)
		{
			enabled = a;
		}

		public object Clone()
		{
			object a = MemberwiseClone();
			return a;
		}

	}
}
