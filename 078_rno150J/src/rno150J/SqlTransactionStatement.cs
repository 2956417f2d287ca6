using System;



namespace rno150J {
	/// <summary>
	/// 文法解析木における XA 文を表します。
	/// </summary>
	internal sealed class XZD : YY {
		
		//////////////
		// fields
		
		private string type;
		
		public XZD(MZ sql) {
			MS token = sql.y();
			
			// Only LOCK, COMMIT, ROLLBACK and UNLOCK are accepted; the type field is never
			// assigned here, so w() returns null.
			if (!token.Equals("LOCK") && !token.Equals("COMMIT") && !token.Equals("ROLLBACK") && !token.Equals("UNLOCK")) {
				throw XSY.K(
					"Macro", "Unrecognized keyword: '{0}'.", token.F);
			}
		}
		
		public string w() {
			return type;
		}
	}// class
    
    /// <summary>
	/// 文法解析木における COMMIT 文を表します。
	/// </summary>
	internal sealed class XZR : YY {
		
		public XZR(string value) {
		}
	}// class

}
