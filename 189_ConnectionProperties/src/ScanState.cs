/*
 * Keeps a position and three strings, name, value and text, in builders with get and set pairs;
 * Reset, run by the constructor, zeroes position and extra and calls a() on each builder.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class ScanState : ICloneable
	{
		public ScanState()
		{
			Reset();
		}

		public void Reset()
		{
			position = 0;
			extra = 0;
			name.a();
			value.a();
			text.a();
		}

		public string GetName()
		{
			return name.w();
		}

		public void SetName(string newName)
		{
			name.B(newName);
		}

		public string GetValue()
		{
			return value.w();
		}

		public void SetValue(string newValue)
		{
			value.B(newValue);
		}

		public string GetText()
		{
			return text.w();
		}

		public void SetText(string newText)
		{
			text.B(newText);
		}

		public int GetPosition()
		{
			return position;
		}

		public void SetPosition(int newPosition)
		{
			position = newPosition;
		}

		public object Clone()
		{
			// The clone copies position and extra but shares the three builders with the source.
			return MemberwiseClone();
		}

		private int position;

		private int extra;

		private TextBuilder name = new TextBuilder();

		private TextBuilder value = new TextBuilder();

		private TextBuilder text = new TextBuilder();
	}
}
