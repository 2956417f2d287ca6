using System;

using System.IO.Compression;

namespace Archiving
{
	/// <summary>
	/// One name and value pair of object metadata.
	/// </summary>
	internal sealed class MetadataEntry : ICloneable
	{
		private TextBuffer	name = new TextBuffer();
		private TextBuffer	value = new TextBuffer();

		public MetadataEntry()
		{
			
		}

		public string Name()
		{
			string result = name.y();
			return result;
		}
			
		public void SetName(string text)
		{
			name.dRo(text);

			// The provider prefix is stripped from the name: 11 characters for "x-amz-meta-" and
			// 12 for "x-goog-meta-". For example "x-amz-meta-color" is stored as "color".
			if (name.dTh("x-amz-meta-"))
			{
				name.dTd(11);
			}
			else if (name.dTh("x-goog-meta-"))
			{
				name.dTd(12);
			}
		}

		public string Value()
		{
			string result = value.y();
			return result;
		}
			
		public void SetValue(string text)
		{
			value.dRo(text);
		}
		public object Clone()
		{
			// The copy is shallow and shares its buffers with the original.
			object copy = this.MemberwiseClone();
 			return copy;
		}
	}
}
