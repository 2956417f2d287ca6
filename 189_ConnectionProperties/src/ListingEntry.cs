/*
 * Holds one listing entry's name, path, directory flag, size and tag, of which only the tag is
 * readable here. Clone uses MemberwiseClone, so the copy shares the original's TextBuilder
 * objects.
 */
namespace ConnectionProperties
{
	internal sealed class ListingEntry : System.ICloneable
	{
		private long size;

		private bool isDirectory;

		private TextBuilder name = new TextBuilder();

		private TextBuilder path = new TextBuilder();

		private TextBuilder tag = new TextBuilder();

		public ListingEntry()
		{
			isDirectory = false;
			size = 0L;
		}

		public ListingEntry(string entryName, string entryPath, bool directory, long entrySize, string entryTag)
		{
			name.B(entryName);
			path.B(entryPath);
			isDirectory = directory;
			size = entrySize;
			tag.B(entryTag);
		}

		public string GetTag()
		{
			string result = tag.w();
			return result;
		}

		public object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}
	}
}
