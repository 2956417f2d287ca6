/*
 * Plain record of an archive entry's metadata. The constructor fills the 8-byte Permissions array
 * from a three-byte default through ArchiveEntry.o.
 */
namespace ConnectionProperties
{
	internal sealed class FileEntryInfo
	{
		public string EntryName;

		public long ModifiedTime;

		public long Size;

		public long Offset;

		public long Checksum;

		public byte[] Permissions;

		public string Comment = "";

		public string Title = "";

		public bool IsDirectory = false;

		public bool IsEncrypted = false;

		public FileEntryInfo()
		{
			Permissions = new byte[8];
			byte[] mode = new byte[3];
			mode[0] = 54;
			mode[1] = 52;
			mode[2] = 52;
			SetPermissions(mode);
		}

		internal void SetPermissions(byte[] mode)
		{
			ArchiveEntry.o(mode, Permissions);
		}

		internal void AddExecuteBits()
		{
			// Each of bytes 4 to 6 is read as 48 plus a value. A non-zero value gets its lowest
			// bit set, so 54 becomes 55, while 48 stays 48.
			bool unset = Permissions[4] - 48 <= 0;
			if (!unset)
			{
				Permissions[4] = (byte)(48 + (Permissions[4] - 48 | 1));
			}
			unset = Permissions[5] - 48 <= 0;
			if (!unset)
			{
				Permissions[5] = (byte)(48 + (Permissions[5] - 48 | 1));
			}
			unset = Permissions[6] - 48 <= 0;
			if (!unset)
			{
				Permissions[6] = (byte)(48 + (Permissions[6] - 48 | 1));
			}
		}
	}
}
