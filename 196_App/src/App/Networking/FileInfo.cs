namespace App.Networking
{
	/// <summary>
	/// 
	///  Represents the statistics of an open file.
	/// 
	/// </summary>
	internal class FileInfo {

		/// <summary>
		/// 
		///  The length of each record in the file.
		/// 
		/// </summary>
		public int RecordLength;

		/// <summary>
		/// 
		///  Represents the page size of the file.
		/// 
		/// </summary>
		public int PageSize;

		/// <summary>
		/// 
		///  The number of indexes on this file.
		/// 
		/// </summary>
		public int KeyCount;

		/// <summary>
		/// 
		///  The flags of the file.
		/// 
		/// </summary>
		public int FileFlags;

		/// <summary>
		/// 
		///  The number of records in the file.
		/// 
		/// </summary>
		public int RecordCount;

		/// <summary>
		/// 
		///  The number of pages of the file.
		/// 
		/// </summary>
		public int PageCount;

		/// <summary>
		/// 
		///  Specify a constructor for class {@code FileInfo}.
		/// 
		/// </summary>
		public FileInfo() {

		}
	}
}
