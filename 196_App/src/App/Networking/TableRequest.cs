namespace App.Networking
{
	/// <summary>
	/// 
	///  Represents the description of cursor.
	/// 
	/// </summary>
	internal class TableRequest {

		/// <summary>
		/// 
		///  The name of file.
		/// 
		/// </summary>
		public string FileName;

		/// <summary>
		/// 
		///  The description of the data file.
		/// 
		/// </summary>
		public ObjectList<FieldDefinition> Fields;

		/// <summary>
		/// 
		///  The description of the key filters.
		/// 
		/// </summary>
		public ObjectList<KeyFilter> Keys;

		/// <summary>
		/// 
		///  The get first/next method.
		/// 
		/// </summary>
		public QueryCriteria Query;

		/// <summary>
		/// 
		///  Specify the constructor for class {@code BtrieveCursor};
		/// 
		/// </summary>
		public TableRequest(string tableName) {
			this.FileName = tableName;
			this.Fields = new ObjectList<FieldDefinition>();
			this.Keys = new ObjectList<KeyFilter>();
		}
	}
}
