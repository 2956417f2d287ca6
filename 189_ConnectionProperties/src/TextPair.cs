/*
 * Holds a key and a value string, each in its own text builder, behind get and set pairs.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class TextPair : ICloneable
	{
		public TextPair()
		{
		}

		public string GetKey()
		{
			return key.w();
		}

		public void SetKey(string newKey)
		{
			key.B(newKey);
		}

		public string GetValue()
		{
			return value.w();
		}

		public void SetValue(string newValue)
		{
			value.B(newValue);
		}

		/// <summary>
		/// The clone gets its own key and value builders.
		/// </summary>
		public object Clone()
		{
			// Both builders from the memberwise copy are swapped for new ones filled from the
			// source's text, so the pair and its clone share none.
			TextPair copy = (TextPair)MemberwiseClone();
			copy.key = new TextBuilder();
			copy.key.B(key.w());
			copy.value = new TextBuilder();
			copy.value.B(value.w());
			return copy;
		}

		private TextBuilder key = new TextBuilder();

		private TextBuilder value = new TextBuilder();
	}
}
