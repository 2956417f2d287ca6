using System;




namespace rno150J {
	/// <summary>
	/// Useful method is defined in the standard syntax analysis.
	/// </summary>
	internal sealed class XZY {
			
		
		//////////////
		// public static methods
		
		public static MS T(MZ sql) {
			// Returns the first token that is not quoted, or a quoted token beginning with "!";
			// MS.U is returned when input runs out.
			while (!sql.Bj()) {
				MS token = sql.A();
				if (c(token)) {
					// Quote exception
					return token;
				}
				if (token.S != Sq.QUOTED && !sql.j()) {
					// Quotation of the function is other than the target
					return token;
				}
			}
			return MS.U;
		}
		
		public static void A(MZ sql) {
			if (!object.ReferenceEquals(sql.y(), MS.U)) {
				while (!sql.Bj()) {
					T(sql);
				}
			}
		}
		
		public static string K(MZ sql) {
			MS token = T(sql);
			return (token == null) ? "" : token.F;
		}
		
		public static void v(MZ sql) {
			while (!sql.Bj()) {
				MS token = sql.l();
				if (token.S == Sq.QUOTED) {
					sql.A();
					continue;
				}
				break;
			}
		}
		
		/// <summary>
		/// Skips quoted tokens and returns the next one's text, or null at the end of input; the
		/// flag is not used.
		/// </summary>
		public static string j(MZ sql, bool isMayBeIdentifier) {
			while (!sql.Bj()) {
				MS token = sql.A();
				if (token.S == Sq.QUOTED) {
					continue;
				}
				return token.F;
			}
			return null;
		}
		
		/// <summary>
		/// LIKE handling
		/// </summary>
		/// <param name="str"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		
		
		public static bool y(string str ,string value){
			// Translates a LIKE pattern into an anchored, case-insensitive regex: '%' becomes ".*"
			// and '_' becomes ".". For example "a_b%" becomes "^a.b.*$".
			XOW sb = new XOW();
			sb.CB("^");
			bool isNext = false;
			char escaped = '\\';
			//添加需要转义的字符
			string reservedChars = "-$^[]()?";
			for(int i = 0; i < str.Length; i++){
                char character = str[i];
                // A backslash makes the next character literal, so "\%" matches only a percent
                // sign.
                bool theLastIsEscape = isNext;
                if (!isNext && character == escaped) {
                    isNext = true;
                } else {
                    isNext = false;
                }
                if (!isNext) {
                    if (!theLastIsEscape && character == '%') {
                        sb.CB(".*");
                    } else if (!theLastIsEscape && character == '_') {
                        sb.CB(".");
                    } else {
                        //需要转义的字符进行相应操作,用/转义
                        if (reservedChars.IndexOf(character) > -1){
                            //作为转义字符进行添加
                            sb.CB('\\');
                        }
                        //普通字符
                        sb.CB(character);
                    }//if
                }//if
            }//for
			sb.CB("$");
			try {
				return new System.Text.RegularExpressions.Regex(sb.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase).IsMatch(value);
			} catch (System.Exception) {
				return false;
			}
		}
		
		/// <summary>
		/// SHOW特殊设置中，凡是涉及到where条件的都走这里
		/// </summary>
		/// <param name="cInfos"></param>
		/// <param name="colName"></param>
		/// <param name="expr"></param>
		/// <param name="result"></param>
		
		public static void H(XCW[] cInfos, string colName, MG expr, XAZ result) {
			if (cInfos != null) {
				for (int i = 0; i < cInfos.Length; i++) {
					// With no WHERE expression every row is kept.
					if (expr == null) {
						result.Add(cInfos[i]);
						continue;
					}
					try {
						XCW cInfo = cInfos[i];
						//特定的情况包含此条件判断
						if (expr is MJ && ((MJ) expr).R.H()) {
							string value = cInfo.LP(colName);
							if(r(expr, value)){
								result.Add(cInfo);
							}
						} else if (X(expr, cInfo, colName)) {
							result.Add(cInfo);
						}
					} catch (XeW) {
						// Doing nothing
					}
				}
			}
		}
		
		/// <summary>
		/// SHOW特殊设置中，凡是涉及到where条件的都走这里
		/// </summary>
		/// <param name="cInfos"></param>
		/// <param name="expr"></param>
		/// <param name="result"></param>
		
		public static void S(string[] cInfos, MG expr, XAZ result) {
			if (cInfos != null) {
				for (int i = 0; i < cInfos.Length; i++) {
					string value = cInfos[i];
					if (r(expr, value)) {
						result.Add(value);
					}
				}
			}
		}
		
		/// <summary>
		/// 凡是涉及到where条件的都走这里，但是这里有一个特殊的设置
		/// 就是设置了expr就一定能判断=的值，不设定expr根据true判断
		/// </summary>
		/// <param name="expr"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		
		public static bool G(MG expr, string value, XZp known) {
			bool result = false;
			// Only "=" and LIKE are evaluated; any other operator yields false, while a node that
			// is neither a comparison nor AND/OR yields true.
			if (expr is MJ) {
				MJ comparison = (MJ) expr;
				string colName = v(comparison, known);
				if ("=".Equals(comparison.tormenex)) {
					result = XFY.i(value, colName);
				} else if ("LIKE".Equals(comparison.tormenex.ToUpper())) {
					result = y(colName, value);
				}
			} else if (expr is Mq) {
				Mq logop = (Mq) expr;
				if (logop.r == MK.AND) {
					result = G(logop.V, value, known) && G(logop.R, value, known);
				} else if (logop.r == MK.OR) {
					result = G(logop.V, value, known) || G(logop.R, value, known);
				}
			} else {
				result = true;
			}
			return result;
		}
		
		/// <summary>
		/// 传入特定情况，为了show设计的
		/// 就是设置了expr就一定能判断=的值，不设定expr根据true判断
		/// </summary>
		/// <param name="expr"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		
		public static bool r(MG expr, string value) {
			return G(expr, value, null);
		}
		
		public static bool X(MG expr, XCW cInfo, string colName) {
			return u(expr, cInfo, colName, null);
		}
		
		/// <summary>
		/// 凡是涉及到where条件的都走这里
		/// </summary>
		/// <param name="expr"></param>
		/// <param name="cInfo"></param>
		/// <returns></returns>
		
		public static bool u(MG expr, XCW cInfo, string colName, XZp known) {
			bool result = false;
			if (expr is MJ) {
				MJ comparison = (MJ) expr;
				string value = "";
				
				try {
					//需要考虑到不同客户端身上同样的字段有不同写法的情况，
					//这时就用真正的colName
					if (comparison.R.F != null && comparison.R.F != "") {
						value = cInfo.LP(comparison.R.F);
					} else {
						value = cInfo.LP(colName);
					}
				} catch (XeW) {
					// Doing nothing
				}
				string colValue = v(comparison, known);
				if ("=".Equals(comparison.tormenex)) {
					result = XFY.i(value, colValue);
				} else if ("!=".Equals(comparison.tormenex) || "<>".Equals(comparison.tormenex)) {
					result = !XFY.i(value, colValue);
				} else if ("LIKE".Equals(comparison.tormenex.ToUpper())) {
					result = y(colValue, value);
				}
			} else if (expr is Mq) {
				Mq logop = (Mq) expr;
				if (logop.r == MK.AND) {
					result = u(logop.V, cInfo, colName, known) && u(logop.R, cInfo, colName, known);
				} else if (logop.r == MK.OR) {
					result = u(logop.V, cInfo, colName, known) || u(logop.R, cInfo, colName, known);
				}
			} else {
				result = true;
			}
			return result;
		}
		
		/// <summary>
		/// 凡是涉及到where条件的都走这里
		/// </summary>
		/// <param name="expr"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		
		public static string Q(MG expr, string name, XZp known) {
			if (expr != null && name != null) {
				if (expr is MJ) {
					MJ comparison = (MJ) expr;
					// Returns the compared value of the first comparison whose column matches
					// name, searching the left side of AND/OR before the right.
					if (XFY.i(name, comparison.R.F)) {
						return v(comparison, known);
					}
				} else if (expr is Mq) {
					Mq logop = (Mq) expr;
					String ret = Q(logop.V, name, known);
					if (ret != null) {
						return ret;
					} else {
						ret = Q(logop.R, name, known);
						if (ret != null) {
							return ret;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Value comparison portion is returned (expression)
		/// </summary>
		/// <param name="comparison"></param>
		/// <param name="known"></param>
		/// <returns></returns>
		
		public static string v(MJ comparison, object known) {
			string colValue = comparison != null && comparison.a != null ? comparison.a.F : "";
			if (known != null && known is XZq) {
				XZq expressionList = (XZq) known;
				// A value "@k" is a 1-based reference into the known expression list: "@2"
				// resolves to entry 1. A non-numeric suffix leaves the value as it is.
				if (colValue.StartsWith("@")) {
					try {
						int k = int.Parse(XFY.A(colValue, 1));
						object value = expressionList.RR(k - 1);
						colValue = value == null ? null : value.ToString();
					} catch (System.Exception) {
						// skip
					}
				}
			}
			return colValue;
		}
		
		/// <summary>
		/// Parse the character string of the database dot table name.
		/// 0 = "table-name"
		/// 1 = "database" , "table-name"
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		
		public static string[] l(string str) {
			// Splits at the last dot, so "a.b.c" gives "a.b" and "c".
			int p = str.LastIndexOf(".");
			if (p > -1) {
				return new string[] { 
						XFY.E(str, 0, p), 
						XFY.E(str, p + 1, str.Length) 
			    };
			} else {
				return new string[] { str };
			}
		}
		
		/// Analyze the meta-name and the table name of the input character string.
		/// When it fails with an analysis, it returns the input character string.
		/// 0 = "meta-name", 1 = "table-name"
		/// 0 = null, 1 = "table-name"

		
		public static string[] T(string strTableName, string[] databaseName, string metaname) {
			string[] result = new string[2];
			String metanameNull;
			String tableName;
			// A null or empty input returns a two-element array with both entries null.
			if (strTableName != null && strTableName.Length > 0) {
				string[] tmpTableName = strTableName.Split(new char[]{'.'});
				
				// With three parts the first is the meta name and the rest is the table; with two
				// parts the first counts as the meta name only if it is a known database or
				// INFORMATION_SCHEMA.
				if (tmpTableName.Length == 3) {
					metanameNull = tmpTableName[0];
					tableName = tmpTableName[1] + "." + tmpTableName[2];
				} else if (tmpTableName.Length == 2) {
				    String metaData = "INFORMATION_SCHEMA";
					if (T(databaseName, tmpTableName[0]) || XFY.i(metaData, tmpTableName[0])) {
						metanameNull = tmpTableName[0];
						tableName = tmpTableName[1];
					} else {
						metanameNull = metaname;
						tableName = tmpTableName[0] + "." + tmpTableName[1];
					}
				} else {
					metanameNull = null;
					tableName = strTableName;
				}
				result[0] = metanameNull;
				result[1] = tableName;
			}
			return result;
		}
		
		/// <summary>
		/// If it belongs to the token string of the array, true is returned.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		
		private static bool T(string[] array, string param) {
			for (int i = 0; array != null && i < array.Length; i++) {
				string tmp = array[i];
				if (tmp != null && XFY.i(tmp, param)) {
					return true;
				} 
			} 
			return false;
		}
		
		/// <summary>
		/// 検索対象のトークンが「!」で始まる MSTokenType.QUOTED か否かを判定します。
		/// </summary>
		/// <param name="token">検査対象</param>
		/// <returns>判定結果</returns>
		
		public static bool c(MS token) {
			// Quoted tokens starting with "!" are returned by T(MZ) rather than skipped.
			return token.S == Sq.QUOTED && token.F.StartsWith("!");
		}
		
		
	}// class
	
}
