/*
 * Pairs an enabled flag with one text buffer, both reset at construction. Clone uses
 * MemberwiseClone, so the copy shares the same TextBuffer with its source.
 */
using System;

namespace CalendarEvents
{
	internal sealed class FlaggedBuffer : ICloneable
	{

		private bool enabled;

		private TextBuffer buffer = new TextBuffer();

		public FlaggedBuffer()
		{
			Reset();
		}

		public void Reset()
		{
			enabled = false;
			buffer.O();
		}

		public string GetBuffer()
		{
			string a = buffer.g();
			return a;
		}

		public void SetBuffer(string a)
		{
			buffer.F(a);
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
