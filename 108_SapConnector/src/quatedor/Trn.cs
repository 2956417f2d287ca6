/*
 * Streams items as JSON into the buffer S and flushes the buffer to the response after each step.
 * Gn must run first: it reads the options, sets a Content-Disposition file name and opens
 * '{"items":[', with a leading '(' when addparen is set. KI then appends one object per item,
 * separated through separator, and Gt closes the array with ']}' or ']})'. Kh writes an error
 * object with rsb:ecode and rsb:emessage. Names and values pass through k for JSON escaping.
 */
using System;
namespace quatedor {
	/// <summary>
	/// JsonResponseWriter implementation that writes responses to a Json response
	/// </summary>
    internal class Trn : TYV, TYL {
        /// <summary>
        /// Set by Gn when the ex_non_rss option is present; while it is true, attributes with the
        /// 'rss' prefix are left out of each item.
        /// </summary>
        private bool exNonRss = false;
        /// <summary>
        /// Empty before the first item and ',\n' after it, so objects are separated without a
        /// leading comma.
        /// </summary>
        private string separator = "";
        protected internal TOE S = new TOE();
        private void e(TqC item) {
            ObjectList names = item.Kb(null, false);
            if (names.x() > 0) {
				// Sorting keeps the keys of each object in a stable order.
				names.Sort();
			}
            bool first = true;
            int i = 0;
			while (i < names.x())
			{
				string name = (string)names.T(i);
				TCL parsed = TCs.sI(name);
				// Skips names that TCs.sI cannot parse, and skips 'rss'-prefixed names only when
				// exNonRss is set.
				if (parsed != null && (parsed.U == null || !parsed.U.Equals("rss") || !exNonRss)) {
					if (!first) {
						S.Yb(",");
					}
					first = false;
					S.Yb("\"" + this.k(name) + "\":");
					ObjectList list = item.Kd(name, true);
					// A single value is written as a JSON string. Any other count, including none,
					// is written as an array; e.g. values a and b give ["a","b"].
					if (list.x() == 1) {
						S.Yb("\"" + this.k((string)list.T(0)) + "\"");
					} else {
						S.Yb("[");
						int j = 0;
						while (j < list.x()) {
							if (j != 0) {
								S.Yb(",");
							}
							S.Yb("\"" + this.k((string)list.T(j)) + "\"");
	                        j++;
	                    }
	                    S.Yb("]");
	                }
				}
                i++;
            }
        }
        /// <summary>
        /// Each call writes one object and flushes it, so output reaches the response item by item.
        /// </summary>
        public virtual void KI(TrV response, TqC item) {
            S.Yb(separator + "{");
            e(item);
            S.Yb("}");
            separator = ",\n";
            H(response);
        }
        public virtual void Gt(TrV response) {
            if (TCs.V("addparen", response.K)) {
                S.Yb("]})");
            } else {
                S.Yb("]}");
            }
            H(response);
        }
        /// <summary>
        /// Encodes the buffer with TUO.a, writes it to bxy when that is present, then calls S.q(0).
        /// Any failure is rethrown as Tdm carrying the text from TUU.V.
        /// </summary>
        protected internal void H(TrV response) {
            try {
                byte[] data = TUO.a(S.ToString());
                if (response.bxy != null) {
                    response.bxy.Gz(data);
                    response.bxy.GF();
                }
                S.q(0);
            } catch (Exception ex) {
				throw new Tdm("rsb:json_repsonse", "Unable to write JSON to the response." + "The write failed because of the following error." + TUU.V(ex));
            }
        }
        /// <summary>
        /// Like an item object, the error object is preceded by separator.
        /// </summary>
        public virtual void Kh(TrV response, Tdm error) {
            S.Yb(separator + "{");
            S.Yb("\"" + this.k("rsb:ecode") + "\":\"" + this.k(error.f()) + "\",");
            S.Yb("\"" + this.k("rsb:emessage") + "\":\"" + this.k(error.j()) + "\"");
            S.Yb("}");
            H(response);
        }
        /// <summary>
        /// Escapes quote, backslash, slash, newline, carriage return, tab, backspace and form feed,
        /// and copies other characters as they are; null or empty input gives an empty string. E.g.
        /// a"b becomes a\"b.
        /// </summary>
        protected internal string k(string text) {
            TOE builder = new TOE();
            if (text == null || text.Length <= 0) {
                return builder.ToString();
            }
            int i = 0;
            while (i < text.Length) {
                char ch = text[i];
                if (ch == '\"') {
                    builder.Yb("\\\"");
                } else if (ch == '\n') {
                    builder.Yb("\\n");
                } else if (ch == '\r') {
                    builder.Yb("\\r");
                } else if (ch == '\t') {
                    builder.Yb("\\t");
                } else if (ch == '\b') {
                    builder.Yb("\\b");
                } else if (ch == '\f') {
                    builder.Yb("\\f");
                } else if (ch == '/') {
                    builder.Yb("\\/");
                } else if (ch == '\\') {
                    builder.Yb("\\\\");
                } else {
                    builder.Yb(ch);
                }
                i++;
            }
            return builder.ToString();
        }
        public virtual void Gn(TrV response) {
            if (TCs.V("ex_non_rss", response.K)) {
                exNonRss = true;
            }
            string fileName = "melmetro.json";
            TqC item = response.e();
            string title = item.a("rss:title");
            if (title != null) {
                fileName = title + ".json";
            }
            // The header is set only when response.a("") returns an item; the file name comes from
            // rss:title when it is present.
            if (response.a("") != null) {
                response.a("").Kz("Content-Disposition", "attachment; filename=" + fileName);
            }
            if (TCs.V("addparen", response.K)) {
                S.Yb("({\"items\":[");
            } else {
                S.Yb("{\"items\":[");
            }
        }
    }
}
