namespace rno150J {
	/// <summary>
	/// 文法解析木における FLUSH 文を表します。
	/// </summary>
	internal sealed class XZH : YY {
		
		//////////////
		// fields

		private string keyWord;
		
		public XZH(MZ sql) {
			this.keyWord = XZY.j(sql, true);
			// USE takes exactly one database name; a missing name or any further token is a syntax error.
			if (!sql.Bj() || this.keyWord == null) {
				throw XSY.K(
					"sqlSyntaxException", "Syntax error.");
			}
		}
		
		public string v() {
			return this.keyWord;
		}
	}// class
}
