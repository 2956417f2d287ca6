/*
 * Represents one storage entry by its path, storage kind, file name, optional byte offset and
 * length, and a bag of string properties. The path-only constructor takes the file name from the
 * path's last segment and leaves the entry kind as None. The longer constructors chain to the
 * six-argument one, passing -1 for an offset or length that was not given. Clone makes a shallow
 * copy.
 */
using System;
namespace AmazonS3Metadata
{
	internal class ConnectionContext : ICloneable
	{
		public ConnectionContext(ResultKind kind, string path)
		{
			this.kind = kind;
			this.path = path;
			// isLocal must be set before the split below, because GetSeparator reads it: local
			// paths split on the platform separator, all other kinds on "/".
			this.isLocal = (kind == ResultKind.LocalFile);
			// For a non-local path "a/b/c.txt" the last element, "c.txt", becomes the file name;
			// an empty split result gives "".
			string[] array = ResponseDecoder.Split(path, true, this.GetSeparator(), true);
			bool flag = array.Length == 0;
			if (flag)
			{
				this.fileName = "";
			}
			else
			{
				this.fileName = array[array.Length - 1];
			}
		}
		public ConnectionContext(ResultKind kind, string path, string fileName, bool isFile) : this(kind, path, fileName, isFile, -1L)
		{
		}
		public ConnectionContext(ResultKind kind, string path, string fileName, bool isFile, long offset) : this(kind, path, fileName, isFile, offset, -1L)
		{
		}
		public ConnectionContext(ResultKind kind, string path, string fileName, bool isFile, long offset, long length) : base()
		{
			this.kind = kind;
			this.path = path;
			this.entryKind = (isFile ? ConnectionContext.EntryKind.File : ConnectionContext.EntryKind.Directory);
			this.fileName = fileName;
			this.isLocal = (kind == ResultKind.LocalFile);
			this.offset = offset;
			this.length = length;
		}
		public string GetFileName()
		{
			string result = this.fileName;
			return result;
		}
		public string GetPath()
		{
			string result = this.path;
			return result;
		}
		private string GetSeparator()
		{
			string result = this.isLocal ? PathInfo.GetSeparator() : "/";
			return result;
		}
		public long GetOffset()
		{
			long result = this.offset;
			return result;
		}
		public long GetLength()
		{
			long result = this.length;
			return result;
		}
		/// <summary>
		/// Names are lowercased on both set and get, so "Size" and "size" address the same entry.
		/// </summary>
		public void SetProperty(string name, string value)
		{
			this.properties.Put(name.ToLower(), value);
		}
		public string GetProperty(string name)
		{
			string result = (string)this.properties.Get(name.ToLower());
			return result;
		}
		/// <summary>
		/// Entries built by the path-only constructor keep EntryKind.None, so both IsFile and
		/// IsDirectory return false for them.
		/// </summary>
		public bool IsFile()
		{
			bool result = this.entryKind == ConnectionContext.EntryKind.File;
			return result;
		}
		public bool IsDirectory()
		{
			bool result = this.entryKind == ConnectionContext.EntryKind.Directory;
			return result;
		}
		public void SetPath(string path)
		{
			this.path = path;
		}
		public ResultKind GetStorageKind()
		{
			ResultKind result = this.kind;
			return result;
		}
		/// <summary>
		/// MemberwiseClone is shallow: the clone shares the same properties dictionary, so
		/// SetProperty on either copy is seen by both, while SetPath on one copy leaves the other's
		/// path unchanged.
		/// </summary>
		public object Clone()
		{
			object result = this.MemberwiseClone();
			return result;
		}
		private readonly ResultKind kind;
		private string path;
		private readonly string fileName;
		private readonly bool isLocal;
		private long offset = -1L;
		private long length = -1L;
		private ConnectionContext.EntryKind entryKind = ConnectionContext.EntryKind.None;
		private readonly KeyDictionary properties = new KeyDictionary();
		internal enum EntryKind
		{
			None,
			File,
			Directory
		}
	}
}
