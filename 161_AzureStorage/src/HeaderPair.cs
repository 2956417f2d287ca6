/*
 * Holds one name/value pair in two TextBuffers. StorageRequest keeps these in queryPairs and looks
 * them up by name.
 */
using System;

namespace Azure.Storage
{
	internal sealed class HeaderPair : ICloneable
	{
		private TextBuffer name = new TextBuffer();

		private TextBuffer value = new TextBuffer();

		public HeaderPair()
		{
		}

		public string GetName()
		{
			string result = this.name.d();
			return result;
		}

		public string GetValue()
		{
			string result = this.value.d();
			return result;
		}

		public void SetName(string a)
		{
			this.name.J(a);
		}

		public void SetValue(string a)
		{
			this.value.J(a);
		}

		/// <summary>
		/// The clone shares this instance's two TextBuffer objects rather than copying them.
		/// </summary>
		public object Clone()
		{
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
