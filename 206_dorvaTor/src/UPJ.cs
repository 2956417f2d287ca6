/*
 * Adds three computed keys, MailChimpFilter, MailChimpOrder and MailChimpInsert, to the base
 * evaluator and builds their values from objs. GG tries these keys first and falls back to the
 * base class when the result is empty. Filter evaluation checks the WHERE tree and rejects
 * conditions on non-key columns. Order evaluation turns a single ORDER BY column into sort fields.
 * Insert evaluation writes a JSON object from the inserted values, nesting columns whose jsonpath
 * contains a slash.
 */
using System;
using dorvaTor;
using System.Globalization;

namespace dorvaTor {
	internal class UPJ : PS {

        /// <summary>
        /// Each EvaluateKey call sets this from the "culture" setting, and RectifyType uses it to
        /// parse doubles.
        /// </summary>
        string culture = null;
        public UPJ() { }

		public override UBF<string> RP() {
			UBF<String> joinCols = base.RP();
			joinCols.Add("MailChimpFilter");
			joinCols.Add("MailChimpOrder");
			joinCols.Add("MailChimpInsert");
			return joinCols;
		}
		
		public override string GG(string key, cM objs) {
			string result = EvaluateKey(key, objs);
			// Any other key, or any of the three that evaluates to empty, is answered by the base
			// class.
			if(result == null || result.Length == 0) {
				result = base.GG(key, objs);
			}
			return result;
		}
		
		private string EvaluateKey(string eValue, cM objs) {
			UBF<UQQ> pCols = objs.R;

			culture = objs.K.b("culture");
			
			if(UlQ.N(eValue, "MailChimpFilter")) {
				Ull sb = new Ull();

                if (objs.u != null && objs.u.c() != null && objs.u.c().bfn != null)
                {
                    getFilters(objs.u.c().bfn, objs.L, sb, pCols);
                }
				return sb.ToString();
			} else if(UlQ.N(eValue, "MailChimpInsert")) {
				Ull sb = new Ull();

                if (objs.u != null && objs.u.k() != null && objs.u.k().bfk != null)
                {
                    getRecord(sb, objs.L, pCols, objs.u.k().bfk);
                }
                // The fields are wrapped in braces to form one JSON object, for example
                // {"status":"subscribed"}.
                return "{\r\n" + sb.ToString() + "\r\n}";
			} else if(UlQ.N(eValue, "MailChimpOrder")) {

				String[] oClasues = Uni.r(GG("orderby", objs), true, ",");
				
				// Without ORDER BY the value is empty, and more than one column is rejected.
				if(oClasues.Length < 1) {
					return "";
				}
				if(oClasues.Length > 1) {
					throw new UgQ("MailChimpException", "MailChimp only supports ORDER BY with one column at a time.");
				}
				String[] orderClause = Uni.r(oClasues[0], true, " ");
				// Example: "name desc" gives "sort_field": "name" and "sort_dir": "DESC".
				return "  \"sort_field\": \"" + Uni.xF(orderClause[0], false) + "\",\r\n  \"sort_dir\": \"" + orderClause[1].Trim().ToUpper() + "\"";
			}
			return "";
		}

		
		private void getFilters(oB n, UBF<ck> cols, Ull qb, UBF<UQQ> pCols) {
			
			if(n == null) {
				return;
			}
			
			// ol nodes are walked into both children, and od conditions are checked against the
			// column list.
			if(n is ol) {
				ol c = (ol)n;
				getFilters(c.p, cols, qb, pCols);
				getFilters(c.bgc, cols, qb, pCols);
				
			} else if(n is od) {
				od c = (od)n;
				
				string o = c.bgf.ToUpper();
				string columnName = c.bge.g.ToLower();
				
				foreach(UQQ parmsCol in pCols) {
					// Only a condition on a key column passes; a condition on any other listed
					// column throws.
					if(parmsCol.GetAttr("ColumnName") != null && parmsCol.GetAttr("ColumnName").ToLower().Equals(columnName) && !parmsCol.GetAttr("ISKEY").ToLower().Equals("true")) {
                        throw new UgQ("MailChimp Exception", "Filtering is not supported by the MailChimp 3.0 API at this time.");
                    }

				}
			}

		}
		
		private void getRecord(Ull postData, UBF<ck> inputRec, UBF<UQQ> pCols, UBF<og> vals) {
			UBn cols = new UBn();
			foreach(og c in vals) {
				if(c is oh) {
					continue;
				}
				String name = c.Y;
				string jsonpath = "";
				string val = "";
				string dataType = "";
				bool hasSlash = false;
				
				// When c.i.N() holds, the value is looked up in inputRec by c.i.g; otherwise c.i.g
				// itself is the value.
				if(c.i.N() && inputRec != null) {
					ck inCol = cP.E(inputRec, c.i.g);
					if(inCol != null && inCol.R != null) {
						val = inCol.R.ToString();
						dataType = inCol.l.ToLower();
					}
				} else {
					val = c.i.g;
				}
				
				foreach(UQQ pCol in pCols) {
					if(Uiz.M(pCol.GetAttr("ColumnName"), name)) {
						jsonpath = pCol.GetAttr("other:jsonpath");
						// A matching column without a jsonpath ends the whole record, so no later
						// values are written.
						if(Uni.MB(jsonpath)) {
							return;
						}
						if(jsonpath.Contains("/")) {
							hasSlash = true;
						}
						// The column's datatype replaces any type taken from the input, and
						// "string" is the default.
						if(!Uni.MB(pCol.GetAttr("datatype"))) {
							dataType = pCol.GetAttr("datatype").ToLower();
						} else {
							dataType = "string";
						}
						break;
					}
				}

				// Empty values are left out of the body.
				if(Uni.MB(val)) {
					continue;
				}
				
				// Only string values are quoted; all other types are written bare.
				string q = (dataType.Equals("string") ? "\"" : "");
				
				if(hasSlash) {
					// Example: jsonpath "merge_fields/FNAME" with value "Ann" adds "fname":"Ann"
					// to the merge_fields group, which is later written as
					// "merge_fields":{"fname":"Ann"}. Only the first two path parts are used.
					String[] nameparts = Uni.r(jsonpath, true, "/");
					Ull sb;
					if(cols.ContainsKey(nameparts[0])) {
						sb = (Ull)cols.s(nameparts[0]);
					} else {
						sb = new Ull();
					}
					if(sb.j() > 0) {
						sb.SU(",");
					}
					sb.SU("\"" + Uni.xF(nameparts[1].ToLower(), false) + "\":" + q + Uni.xF(RectifyType(val, dataType), false) + q);
					cols.d(nameparts[0], sb);
						
				} else {
					if(postData.j() > 0) {
						postData.SU(",");
					}
					postData.SU("\"" + Uni.xF(jsonpath.ToLower(), false) + "\":" + q + Uni.xF(RectifyType(val, dataType), false) + q);
				}
			}

			// Grouped objects are written after all the flat fields.
			UBl kit = cols.r();

			while(kit.oT()) {
				string keyName = (string)kit.oB();
				if(postData.j() > 0) {
					postData.SU(",");
				}
				postData.SU("\"" + Uni.xF(keyName.ToLower(), false) + "\":{" + ((Ull)cols.s(keyName)).ToString() + "}");
			}
		}

		private string RectifyType(String val, String type) {
		
		    string value = val;

            // Dates are parsed and rewritten through Ung; a parse failure becomes a UgQ naming the
            // value.
            if (type.StartsWith("date"))
            {
                try
                {
                    Ung date = Ung.y(value, false, true);
                    value = date.d("", false);
                }
                catch (Exception e)
                {
                    throw new UgQ("Error", "Failed parsing date value [" + val + "]");
                }
            }
            else if (type.Equals("double"))
            {
                if (!Uni.MB(culture))
                {
                    // Example: with culture "de-DE", "1,5" becomes "1.5".
                    value = double.Parse(value, CultureInfo.GetCultureInfo(culture)).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    value = double.Parse(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                }
            }
            else if (type.StartsWith("bool"))
            {
                try
                {
                    // The result of Uni.l is written as lower-case true or false.
                    bool b = Uni.l(val, false);
                    value = b ? "true" : "false";
                }
                catch (Exception e)
                {
                    throw new UgQ("Error", "Failed parsing boolean value [" + val + "]");
                }
            }
            // Values of any other type are returned unchanged.
            return value;
		}

	}
}
