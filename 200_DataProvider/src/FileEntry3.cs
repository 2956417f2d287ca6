/*
 * Holds one file record: five text fields (path, name, type, hash and owner), each in its own
 * TextBuilder, plus an int size and a long tick count. Getters return each builder's E result and
 * setters pass strings to C, while size and ticks are plain fields stored as given. Clone relies
 * on CopyText so the copy owns separate builders.
 */
using System;

namespace DataProvider
{
	internal sealed class FileEntry3 : ICloneable
	{
		private TextBuilder filePath = new TextBuilder();
		private TextBuilder fileName = new TextBuilder();
		private TextBuilder fileType = new TextBuilder();
		private TextBuilder fileHash = new TextBuilder();
		private TextBuilder fileOwner = new TextBuilder();

		/// <summary>
		/// This is an int, so sizes above int.MaxValue (2147483647) cannot be stored here.
		/// </summary>
		private int fileSize;
		private long modifiedTicks;

		public FileEntry3()
		{}

		public string GetFilePath()
		{
		   string s = filePath.E();
		   return (s);
		}

		public string GetFileName()
		{
		   string s = fileName.E();
		   return (s);
		}

		public string GetFileType()
		{
		   string s = fileType.E();
		   return (s);
		}

		public string GetFileHash()
		{
		   string s = fileHash.E();
		   return (s);
		}

		public string GetFileOwner()
		{
		   string s = this.fileOwner.E();
		   return (s);
		}

		public int GetFileSize()
		{
		   return fileSize;
		}

		public long GetModifiedTicks()
		{
		   return modifiedTicks;
		}

		public void SetFilePath(string As)
		{
			 filePath.C(As);
		}

		public void SetFileName(string As)
		{
			 fileName.C(As);
		}

		public void SetFileType(string As)
		{
			 fileType.C(As);
		}

		public void SetFileHash(string As)
		{
			 fileHash.C(As);
		}

		public void SetFileOwner(string As)
		{
			 this.fileOwner.C(As);
		}

		public void SetFileSize(int n)
		{
			 fileSize = n;
		}

		public void SetModifiedTicks(long n)
		{
			 modifiedTicks = n;
		}

		/// <summary>
		/// MemberwiseClone copies size and ticks by value; the five TextBuilder fields are given
		/// their own copies. A later Set call on either copy does not change the other.
		/// </summary>
		public object Clone()
		{
		   FileEntry3 o = (FileEntry3)MemberwiseClone();
		   o.filePath = CopyText(filePath);
		   o.fileName = CopyText(fileName);
		   o.fileType = CopyText(fileType);
		   o.fileHash = CopyText(fileHash);
		   o.fileOwner = CopyText(fileOwner);
		   return o;
		}

		/// <summary>
		/// Builds a new TextBuilder and hands it src's E result through C, so the returned builder
		/// is a separate object from src.
		/// </summary>
		private static TextBuilder CopyText(TextBuilder src)
		{
		   TextBuilder t = new TextBuilder();
		   t.C(src.E());
		   return t;
		}
	}
}
