namespace mivavik170B {
	/// <summary>
	/// A data structure class that represents an object container of parsed field values of a 
	/// "find" type shell command.
	/// </summary>
	internal sealed class gDI : gDM {
		/// <summary>
		/// A JSON "Filter" doc that will be passed into the server. For example:
		/// 
		/// 		db.users.find({
		/// 			"userid": 19280090
		/// 		})
		/// </summary>
		private string filter;
		/// <summary>
		/// A JSON "Projection" doc that will be passed into the server. For example:
		/// 
		/// 		db.users.find({
		/// 			"userid": 19280090
		/// 		},{
		/// 			name:1
		/// 		})
		/// </summary>
		private string projection;
		public gDI(wgD<string> collectionParts, string arguments) : base(collectionParts) {
			// Missing arguments default to an empty filter and an empty projection; parts after
			// the second are ignored.
			filter = "{}";
			projection = "{}";
			string[] parts = gDP.h(arguments);

			bool flag = parts == null;
			if (!flag){
				flag = parts.Length <= 1;
				if (!flag){
					filter = parts[0];
					projection = parts[1];
				} else if (parts.Length > 0){
					filter = parts[0];
				}
			}
		}
		public gDI(wgD<string> collectionParts, string filter, string projection) : base(collectionParts){
			this.filter = filter;
			this.projection = projection;
		}
		/// <summary>
		/// A filter that will be passed into the server.
		/// </summary>
		public string v(){
			string result = filter;
			return result;
		}
		/// <summary>
		/// A projection that will be passed into the server.
		/// </summary>
		public string A(){
			string result = projection;
			return result;
		}
	}
}
