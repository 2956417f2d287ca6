/*
 * Parses a SET statement into numbered assignments, each held as a category, a variable name and a
 * value string. setNameValue fills three temporary XAZ lists in step, so entry n of each list
 * describes the same assignment. It then copies them into arrays, and b, i, l and A read the
 * count, category, name and value. Categories come from a GLOBAL, SESSION or LOCAL keyword, an
 * @@category.name form, or "@" for user variables.
 */
using System;



namespace rno150J {
	/// <summary>
	/// 文法解析木における SET 文を表します。
	/// </summary>
	internal sealed class XZK : YY {

		//////////////
		// fields
		
		private string[] varCategories;
		private string[] varNames;
		private string[] exprs;
		private int columnSize = 0;
		
		
		public XZK(MZ sql) {
			this.columnSize = 0;
			
			// SET の読み飛ばし
			XZY.K(sql);
			
			setNameValue(sql);
			
			if (this.columnSize == 0) {
				// It could not be resolved as a set statement
				XSY.K(
					"sqlSyntaxException", "Syntax error.");
			}
		}
		
		//////////////
		// private methods
		
		
		/// <summary>
		/// Set var and value
		/// </summary>
		/// <param name="sql"></param>
		
		private void setNameValue(MZ sql) {
			
			string token = sql.S();
			// skip "OPTION"
			if (XFY.i(token, "OPTION")) {
				token = XZY.K(sql);
			}
			
			XAZ tmpVarCategories = new XAZ();
			XAZ tmpVarNames = new XAZ();
			XAZ tmpExprs = new XAZ();
			
			while (!sql.Bj()) {
				string varCategory = null;
				string varName = null;
				string value = null;
				// The loop does not stop at a match: once a keyword is taken, the following token
				// is still compared with the remaining entries.
				for (int i = 0; i < VARIBALE_CATEGORIES.Length; i++) {
					if (XFY.i(token, VARIBALE_CATEGORIES[i])) {
						token = XZY.K(sql);
						varCategory = VARIBALE_CATEGORIES[i].ToUpper();
					}
				}
				// Special forms (CHARACTER SET, NAMES, TRANSACTION, ONE_SHOT) carry no '=' sign,
				// so this flag makes them skip the operator read below.
				bool isspecialvariable = false;
				if (token.StartsWith("@@") && token.Length > 2) {
					token = XFY.A(token, 2);
					// XFY.u splits on '.'; with exactly two parts the first becomes the uppercased
					// category and the second the name, otherwise only the first part is kept as
					// the name.
					if (token.Contains(".")) {
						string[] variable = XFY.u(token, ".");
						if (variable.Length == 2) {
							varCategory = variable[0].ToUpper();
							varName = variable[1];
						} else {
							varName = variable[0];
						}
					} else {
						varName = token;
					}
				} else if (token.StartsWith("@") && token.Length > 1) {
					varCategory = "@";
					varName = XFY.A(token, 1);
				} else if (XFY.i(token, "CHARACTER")) {
					token = XZY.K(sql);
					if (XFY.i(token, "SET")) {
						// charset
						isspecialvariable = true;
						varName = "CHARACTER SET";
						value = XZY.j(sql, true);
					}
				} else if (XFY.i(token, "NAMES")) {
					isspecialvariable = true;
					varName = "NAMES";
					string charset = XZY.j(sql, true);
					XZY.v(sql);
					// COLLATE is optional; with it the value joins both names, so if the two reads
					// return utf8 and utf8_bin the stored value is "utf8.utf8_bin".
					if (!sql.Bj() && XFY.i(sql.l().F, "COLLATE")) {
						sql.A();
						string collate = XZY.j(sql, true);
						value = charset + "." + collate;
					} else {
						value = charset;
					}
				} else if (XFY.i(token, "TRANSACTION")) {
					isspecialvariable = true;
					varName = "TRANSACTION";
					// TRANSACTION stores an empty value rather than null, so it passes the null
					// check below.
					value = "";
				} else if (XFY.i(token, "ONE_SHOT")) {
					isspecialvariable = true;
				} else {
					varName = token;
				}
				
				if (!isspecialvariable) {
					string op = XZY.j(sql, true);
					if (op == null ) {
						throw XSY.K(
							"sqlSyntaxException", "Syntax error.");
					}
					if (!op.Equals("=")) {
						XSY.K(
							"sqlSyntaxException", "Syntax error.");
					}
					value = XZY.j(sql, true);
				}
				
				if (varName == null || value == null) {
					XSY.K(
						"sqlSyntaxException", "Syntax error.");
				}
				
				// All three lists grow together, even when varCategory is null, which keeps their
				// indexes aligned.
				tmpVarCategories.Add(varCategory);
				tmpVarNames.Add(varName);
				tmpExprs.Add(value);
				
				if (sql.Bj()) {
					break;
				}
				
				XZY.v(sql);
				string next = sql.l().F;
				// Only a comma continues to another assignment; any other next token ends the
				// loop.
				if (next.Equals(",")) {
					sql.A();	// skip ","
				} else {
					break;
				}
				
				token = XZY.j(sql, true);
			}// while
			
			this.columnSize = tmpVarNames.c();
			
			varCategories = new string[this.columnSize];
			varNames = new string[this.columnSize];
			exprs = new string[this.columnSize];
			for (int i = 0; i < this.columnSize; i++) {
				varCategories[i] = (string) tmpVarCategories.K(i);
				varNames[i] = (string) tmpVarNames.K(i);
				exprs[i] = (string) tmpExprs.K(i);
			}
		}
		
		
		//////////////
		// public methods
		
		
		public int b() {
			return this.columnSize;
		}
		
		
		/// <summary>
		/// Valid indexes run from 0 to b() - 1; any other index makes the array access throw
		/// IndexOutOfRangeException.
		/// </summary>
		public string i(int n) {
			return varCategories[n];
		}
		
		
		public string l(int n) {
			return varNames[n];
		}
		
		
		public string A(int n) {
			return exprs[n];
		}
		
		private static string[] VARIBALE_CATEGORIES = { "GLOBAL", "SESSION", "LOCAL" };
	} 

}
