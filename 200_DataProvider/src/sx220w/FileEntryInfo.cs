namespace sx220w
{
	/// <summary>
	/// Holds a file description as given; the constructor does not check that isDirectory and
	/// isFile agree or that length is non-negative.
	/// </summary>
	sealed class FileEntryInfo : FBE
	{
		protected internal string absolutePath;
		protected internal string canonicalPath;
		protected internal bool isDirectory;
		protected internal bool isFile;
		protected internal long length;
		protected internal string name;
		// 
		// * Constructs the information about a file.
		// 
		public FileEntryInfo(string absolutePathValue, string canonicalPathValue, bool isDirectoryValue, bool isFileValue, long lengthValue, string nameValue)
		{
			absolutePath = absolutePathValue;
			canonicalPath = canonicalPathValue;
			this.isDirectory = isDirectoryValue;
			isFile = isFileValue;
			length = lengthValue;
			this.name = nameValue;
		}
		
		// 
		// * Constructs a new instance.
		// 
		public FileEntryInfo()
		{
			// Empty strings rather than null, so the getters of a default instance never return
			// null.
			absolutePath = "";
			canonicalPath = "";
			this.isDirectory = false;
			isFile = false;
			length = 0L;
			this.name = "";
		}
		
		// 
		// * Gets the absolute file path.
		// 
		public string GetAbsolutePath()
		{
			string result = absolutePath;
			return result;
		}
		
		// 
		// * Gets the canonical name for this file.
		// 
		public string GetCanonicalPath()
		{
			string result = canonicalPath;
			return result;
		}
		
		// 
		// * Gets if this is a directory.
		// 
		public bool IsDirectory()
		{
			bool result = this.isDirectory;
			return result;
		}
		
		// 
		// * Gets if this is a regular file.
		// 
		public bool IsFile()
		{
			bool result = isFile;
			return result;
		}
		
		// 
		// * Gets the length in bytes of this file.
		// 
		public long GetLength()
		{
			long result = length;
			return result;
		}
		
		// 
		// * Gets the name for this file.
		// 
		public string GetName()
		{
			string result = this.name;
			return result;
		}
		
		// 
		// * Clones the object.
		// 
		public override object Clone()
		{
			// MemberwiseClone gives a shallow copy; every field is a string, bool or long, so the
			// copy shares nothing mutable with the source.
			object result = MemberwiseClone();
			return result;
		}
	}
}
