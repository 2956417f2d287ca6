/*
 * Parses a table reference, optionally prefixed by a name and '.', followed by a parenthesized
 * list of columns that may carry ':=' values. Columns and values go into two parallel XAZ lists,
 * with null where no value is given. j, S and RR return the table, the column list and the prefix.
 * Any exception while parsing is caught and passed to XSY.K.
 */
using System;



namespace rno150J {
	/// <summary>
	/// 文法解析木における USE 文を表します。
	/// </summary>
	internal sealed class XZi : YY, XZF {
		
		//////////////
		// fields
		
		private string metaname = null;
		private string tableName = null;
		private XAZ columnList = new XAZ();
		private XAZ var = new XAZ();
		
		//////////////
		// constructors
		
		public XZi(MZ sql) {
			try {
				// table 名を取得
				string token = XZY.K(sql);
				tableName = token;
				
				int p;
				if (tableName != null) {
					p = tableName.IndexOf(".");
					// p > 0 requires the '.' to follow at least one character, so a name with a
					// leading dot is kept whole.
					if (p > 0) {
						metaname = XFY.E(tableName, 0, p);
						tableName = XFY.A(tableName, p + 1);
					}
				}
				
				// カラム名（式で指定も可能）のリストを取得
				
				bool isBracket = false;
				while (!sql.Bj()) {
					token = XZY.j(sql, true);
					if (token.Equals("(")) {
						isBracket = true;
						continue;
					}
					if (token.Equals(")")) {
						isBracket = false;
						break;
					}
					if (!isBracket) {
						continue;
					}
					
					if (token.Equals(",")) {
						continue;
					}
					// A separate ':' then '=' sets the value of the last column read; for the
					// tokens ( a , b : = 5 ) the lists end as columns a, b and values null, 5.
					if (token.Equals(":")) {
						token = XZY.j(sql, true);
						if (token.Equals("=")) {
							token = XZY.j(sql, true);
							if (this.var.c() > 0) {
								this.var[this.var.c() - 1] = token;
							}
							continue;
						}
						XSY.K(
							"sqlSyntaxException", "Syntax error.");
					}
					string column = token;
					string value = null;
					if (column.EndsWith(":")) {
						column = XFY.E(column, 0, column.Length - 1);
						token = XZY.j(sql, true);
						if (token.Equals("=")) {
							value = XZY.j(sql, true);
						} else {
							XSY.K(
								"sqlSyntaxException", "Syntax error.");
						}
					}
					this.columnList.Add(column);
					this.var.Add(value);
				}
			} catch (System.Exception) {
				XSY.K(
					"sqlSyntaxException", "Syntax error.");
			}
		}
		
		public string j() {
			return tableName;
		}
		
		public XAZ S() {
			return columnList;
		}
		
		public string RR() {
			return this.metaname;
		}
		
		public void RR(string metaname) {
		}
		
		public bool RM() {
			return true;
		}
		
	}// class
}
