/*
 * Parses a variable reference such as @@category.name or @category.name into an uppercased
 * category and a name, then reads an optional LIMIT clause into startIndex and endIndex. Failures
 * in exprLimit, such as a non-numeric count that makes int.Parse throw, are caught and passed to
 * XSY.K.
 */
using System;



namespace rno150J {
	/// <summary>
	/// 文法解析木における SHOW 文を表します。
	/// </summary>
	internal sealed class XZv : YY {
		
		//////////////
		// fields

		private string varCategory;
		private string varName;
		private int startIndex;
		private int endIndex;
		
		
		public XZv(MZ sql) {
			startIndex = 0;
			this.endIndex = 0;
			string token = XZY.K(sql);
			
			if (token.StartsWith("@@") && token.Length > 2) {
				token = XFY.A(token, 2);
				string[] tmpVariable = XFY.u(token, ".");
				
				if (tmpVariable.Length == 2) {
					varCategory = tmpVariable[0].ToUpper();//変数名を絶対defaultに指定した時小文字になるの防止
					varName = tmpVariable[1];
				} else {
					varName = tmpVariable[0];
				}
			} else if (token.StartsWith("@") && token.Length > 1) {
				token = XFY.A(token, 1);
				string[] tmpVariable = XFY.u(token, ".");
				if (tmpVariable.Length == 2) {
					varCategory = tmpVariable[0].ToUpper();//変数名を絶対defaultに指定した時小文字になるの防止
					varName = tmpVariable[1];
				} else if (tmpVariable.Length > 0) {
					varName = tmpVariable[0];
				} else {
					varName = token;
				}
			}
			
			XZY.K(sql);
			
			try {
				this.exprLimit(sql);
			} catch (System.Exception) {
				XSY.K(
					"sqlSyntaxException", "Syntax error.");
			}
			if (varName == null) {
				XSY.K(
					"sqlSyntaxException", "Syntax error.");
			}
		}
		
		public string r() {
			return varCategory;
		}
		
		public string c() {
			return varName;
		}
		
		//////////////
		// private methods
		
		private void exprLimit(MZ sql) {
			MS token = sql.y(); 
			int tmpValue;
			// LIMIT 10 gives start 0 and end 10, and LIMIT 5, 10 gives start 5 and end 10. LIMIT
			// 10 OFFSET 5 also gives start 5 and end 10, because in that form the first number is
			// the count.
			if (token.Equals("LIMIT")) {
				token = sql.A();
				tmpValue = int.Parse(token.F);
				token = sql.A();
				if (token.Equals(",")) {
					token = sql.A();
					this.startIndex = tmpValue;
					this.endIndex = int.Parse(token.F);
				} else if (token.Equals("OFFSET")) {
					token = sql.A();
					this.startIndex = int.Parse(token.F); 
					this.endIndex = tmpValue;
				} else {
					this.startIndex = 0;
					this.endIndex = tmpValue;
				}
			}
		}
	}
}
