namespace App.Networking
{
	/// <summary>
	/// 
	///  Represents a table record of the data dictionary.
	/// 
	/// </summary>
	internal class TableInfo {

		/// <summary>
		/// 
		///  The id of the table.
		/// 
		/// </summary>
		public readonly int TableId;

		/// <summary>
		/// 
		///  The name of the table.
		/// 
		/// </summary>
		public readonly string TableName;

		/// <summary>
		/// 
		///  The description of the table.
		/// 
		/// </summary>
		public readonly string Description;

		/// <summary>
		/// 
		///  The attribute bits of the table.
		/// 
		/// </summary>
		public readonly int Attributes;

		/// <summary>
		/// 
		///  Specify a constructor for class {@code TableInfo}.
		/// 
		/// </summary>
		public TableInfo(int tableId, string tableName, string description, int attributes) {
			this.TableId = tableId;
			this.TableName = tableName;
			this.Description = description;
			this.Attributes = attributes;
		}

		/// <summary>
		/// 
		///  Returns whether a table with the given attributes is visible.
		/// 
		/// </summary>
		public static bool IsVisible(int attributes) {
			return ((attributes & 16) == 0);
		}
	}
}
