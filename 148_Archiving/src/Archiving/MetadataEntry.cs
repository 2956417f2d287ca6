/*
 * Holds one metadata name and value, each in its own TextBuffer. SetName stores the name and
 * handles two known header prefixes, and Clone gives the copy separate buffers.
 */
using System;

using System.IO.Compression;

namespace Archiving
{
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

			// 11 and 12 are the lengths of x-amz-meta- and x-goog-meta-. Because of the else, only
			// one prefix is handled per call.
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
			// The copy gets its own buffers holding the same name and value.
			MetadataEntry copy = (MetadataEntry)this.MemberwiseClone();
			copy.name = new TextBuffer();
			copy.name.dRo(name.y());
			copy.value = new TextBuffer();
			copy.value.dRo(value.y());
 			return copy;
		}
	}
}
