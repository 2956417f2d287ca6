namespace rno150J {
	/// <summary>
	/// Define the syntax analysis bluff of SQL sentence.
	/// </summary>
	internal sealed class XZM {
		
		//////////////
		// fields

		private pWC engineInformation;
		private string tableName;
		private string strEscape;
		private string columnKey;
		private pWJ columnType;
		private pWJ columnAll;
		private string[] columnInConnect;
		private XSH database;
		private string previledgeName;
		
		
		/// <summary>
		/// The escape string is not set here; it stays null until l(string) is called.
		/// </summary>
		public XZM(pWC engineInformation, string[] columnInConnect, string tableName,
				string key, pWJ columnAll, pWJ columnType, XSH database, string previledgeName) {
			this.engineInformation = engineInformation;
			this.columnInConnect = columnInConnect;
			this.tableName = tableName;
			this.columnKey = key;
			this.columnType = columnType;
			this.columnAll = columnAll;
			this.database = database;
			this.previledgeName = previledgeName;
			
		}
		
		public string[] r() {
			return columnInConnect;
		}
		
		public string X() {
			return strEscape;
		}
		
		/// <summary>
		/// Escape character of set in character string pattern matching
		/// </summary>
		/// <param name="strEscape"></param>
		
		public void l(string strEscape) {
			this.strEscape = strEscape;
		}
		
		/// <summary>
		/// Table name writing part that MS.F is "table"
		/// Thing that is not "table", (OperTar)table
		/// </summary>
		/// <returns></returns>
		
		public string f() {
			return tableName;
		}
		
		/// <summary>
		/// Set in tableName
		/// </summary>
		/// <param name="tableName"></param>
		
		public void y(string tableName) {
			this.tableName = tableName;
		}
		
		/// <summary>
		/// Get in key
		/// </summary>
		/// <returns></returns>
		
		public string N() {
			return columnKey;
		}
		
		/// <summary>
		/// Set in key
		/// </summary>
		/// <param name="key"></param>
		
		public void f(string key) {
			this.columnKey = key;
		}
		
		/// <summary>
		/// Return type of column
		/// </summary>
		/// <returns></returns>
		
		public pWJ E() {
			return columnType;
		}
		
		/// <summary>
		/// Return all column information
		/// </summary>
		/// <returns></returns>
		
		public pWJ y() {
			return columnAll;
		}
		
		/// <summary>
		/// 返回database
		/// </summary>
		/// <returns></returns>
		
		public XSH i() {
			return database;
		}
		
		/// <summary>
		/// Return Previledge
		/// </summary>
		/// <returns></returns>
		
		public string T() {
			return previledgeName;
		}
		
		/// <summary>
		/// Return engineInformation
		/// </summary>
		/// <returns></returns>
		
		public pWC j() {
			return engineInformation;
		}
		
	}// class
}
