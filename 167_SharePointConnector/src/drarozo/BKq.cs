/*
 * Writes table metadata rows for lists. It goes on only when schemaname is empty or SOAP: R
 * prepares state, then a BOT request fills i through qu, and U writes one TABLE row per list. When
 * showversionviews is on and NB.Ds passes, i is refilled and s writes a matching "_Versions" VIEW
 * row for each list.
 */
namespace drarozo {
	class BKq : BEu, yB, GGf {
		public void Xv(AyI input) {
			bool cond = lT.ks(input.kj("schemaname")) || lT.DW("SOAP", input.kj("schemaname"));
			if (!cond) {
				return;
			}
			R(input);
			cond = !NB.DD(input);
			if (!cond) {
				// Cleared first because qu only appends, so a second fill would otherwise stack
				// lists.
				i.Clear();
				input.Wf(new BOT(), T, this);
				U();
			}
			bool showVersionViews = a.td("showversionviews", false);
			cond = !showVersionViews;
			if (!cond) {
				cond = !NB.Ds(input);
				if (!cond) {
					i.Clear();
					input.Wf(new BOT(), T, this);
					s();
				}
			}
		}
		public void U() {
			BBv usedNames = new BBv();
			// usesimplenames chooses lT.kg over lT.ke for turning titles into names.
			bool useSimpleNames = lT.Ds(a.WX("usesimplenames"), false);
			AZp list;
			int p = 0;
			while (p < i.T()) {
				list = (AZp)i.F(p);
				string tableName="";
				bool cond = !useSimpleNames;
				if (!cond) {
					tableName = lT.kg(list.V("title"));
				} else {
					tableName = lT.ke(list.V("title"));
				}
				// usedNames is new on each call and shared across all lists of that pass, so BEu.h
				// sees every name given so far in the pass.
				tableName = BEu.h(tableName, usedNames);
				M.IC("tablename", tableName); 
				M.IC("TableType", "TABLE");
				// Plain tables carry an empty originaltablename and isversionview false; version
				// views set both.
				M.IC("originaltablename", "");
				M.IC("isversionview", "false");
				M.IC("originaltableid", list.V("id"));
				M.IC("internaltablename", list.V("title"));
				M.IC("itemcount", list.V("itemcount"));
				// A missing basetemplate or defaultviewurl is written as an empty string instead
				// of null.
				cond = list.V("basetemplate") == null;
				if (!cond) {
				    M.IC("basetemplate", list.V("basetemplate"));
				} else {
				    M.IC("basetemplate", "");
				}
				cond = list.V("defaultviewurl") == null;
				if (!cond) {
					M.IC("defaultviewurl", list.V("defaultviewurl"));
				} else {
					M.IC("defaultviewurl", "");
				}
				M.IC("BaseCatalogName", a.WM());
				M.IC("BaseSchemaName", a.Wf());
				// Each list's fields are committed as one row before the next list starts.
				M.ub();
				p++;
			}
		}
		public void s() {
			BBv usedNames = new BBv();
			bool useSimpleNames = lT.Ds(a.WX("usesimplenames"), false);
			AZp list;
			int p = 0;
			while (p < i.T()) {
				list = (AZp)i.F(p);
				string tableName="";
				bool cond = !useSimpleNames;
				if (!cond) {
					tableName = lT.kg(list.V("title"));
				} else {
					tableName = lT.ke(list.V("title"));
				}
				tableName = BEu.h(tableName, usedNames);
				// The internal and visible names both get "_Versions", while originaltablename
				// keeps the list title so the view can be traced back to its list.
				M.IC("internaltablename", list.V("title") + "_Versions");
				M.IC("tablename", tableName + "_Versions");
				M.IC("originaltablename", list.V("title"));
				M.IC("isversionview", "true");
				M.IC("originaltableid", list.V("id"));
				M.IC("TableType", "VIEW");
				M.IC("itemcount", list.V("itemcount"));
				cond = list.V("basetemplate") == null;
				if (!cond) {
				    M.IC("basetemplate", list.V("basetemplate"));
				} else {
				    M.IC("basetemplate", "");
				}
				cond = list.V("defaultviewurl") == null;
				if (!cond) {
					M.IC("defaultviewurl", list.V("defaultviewurl"));
				} else {
					M.IC("defaultviewurl", "");
				}
				M.IC("BaseCatalogName", a.WM());
				M.IC("BaseSchemaName", a.Wf());
				M.ub();
				p++;
			}
		}
		public string qf() {
			string pz = "";
			return pz;
		}
		public void qu(BGA column) {
			// Each BGB column handed back by the request adds its list to i.
			AZp list = ((BGB)column).U();
			i.Add(list);
		}
		private int index = -1;
	}
}
