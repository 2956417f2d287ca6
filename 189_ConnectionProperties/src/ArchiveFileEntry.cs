/*
 * Archive entry type used by ArchiveFile, adding an entryIndex that starts at -1 and a shallow
 * Clone.
 */
namespace ConnectionProperties
{
	internal sealed class ArchiveFileEntry : ArchiveEntry
	{
		private int entryIndex = -1;

        public ArchiveFileEntry()
            : base()
        {
        }

		public int GetEntryIndex() 
		{
			int val = this.entryIndex;
			return val;
		}

		/// <summary>Clones this object.</summary>
		public override object Clone()
		{
			object tmp = this.MemberwiseClone();
			return tmp;
		}
	}
}
