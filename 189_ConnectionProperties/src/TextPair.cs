namespace ConnectionProperties
{
	using System;

	/// <summary>
	/// A key and value pair with no Reset, so a fresh instance relies on new TextBuilder objects.
	/// </summary>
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
		/// Shallow copy: the key and value builders are shared with the clone.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		private TextBuilder key = new TextBuilder();

		private TextBuilder value = new TextBuilder();
	}
}
