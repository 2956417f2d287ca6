/*
 * Builds a site's table catalog. iU runs an inner dWI operation with this object as its row
 * callback, so qP collects each list row into o, and AddTables then writes one TABLE row per
 * collected list. When the "showversionviews" property is true and vs.DC passes, o is cleared and
 * refilled the same way, and AddVersionViews writes a VIEW row per list with "_Versions" appended
 * to its name. Both passes read o, so each pass must refill it before it writes.
 */
namespace obdevan
{
	internal class dIF : dps, ce, Jp	{

		public void iU(Uqm context){
			G(context);
			bool showVersionViews;
			bool skip = !vs.DQ(context);
			if(!skip){
				// qP only appends to o, so clearing it first keeps rows from an earlier fill out
				// of this pass.
				o.Clear();
				((Uqc)context).sY((ce)new dWI(), M, (Jp)this);
				AddTables();
			}
			// The version pass has its own gate and runs whether or not the table pass ran.
			showVersionViews = q.YW("showversionviews", false);
			skip = !showVersionViews;
			if(!skip){
				skip = !vs.DC(context);
				if(!skip){
					o.Clear();
					((Uqc)context).sY((ce)new dWI(), M, (Jp)this);
					AddVersionViews();
				}
			}
		}

		public void AddTables(){
			// A fresh usedNames is created for each pass and shared by every list in that pass
			// when handed to dps.h.
			UJY usedNames = new UJY();
			bool useSimpleNames = Lc.MN(q.gP("usesimplenames"), false);
			for(int index = 0; index < o.O(); index++){
				UmW list = (UmW)o.e(index);
				string name = "";
				// When "usesimplenames" is on, the title goes through Lc.hl; otherwise it goes
				// through Lc.hP.
				bool flag = !useSimpleNames;
				if(!flag){
					name = Lc.hl(list.u("title"));
				}else{
					name = Lc.hP(list.u("title"));
				}
				name = dps.h(name, usedNames);
				c.TR("tablename", name);
				c.TR("TableType", "TABLE");
				c.TR("originaltablename", "");
				c.TR("isversionview", "false");
				c.TR("originaltableid", list.u("id"));
				c.TR("internaltablename", list.u("title"));
				c.TR("itemcount", list.u("itemcount"));
				// A missing basetemplate or defaultviewurl is written as an empty string, so every
				// row carries both values.
				flag = list.u("basetemplate") == null;
				if(!flag){
					c.TR("basetemplate", list.u("basetemplate"));
				}else{
					c.TR("basetemplate", "");
				}
				flag = list.u("defaultviewurl") == null;
				if(!flag){
					c.TR("defaultviewurl", list.u("defaultviewurl"));
				}else{
					c.TR("defaultviewurl", "");
				}
				c.TR("BaseCatalogName", q.sW());
				c.TR("BaseSchemaName", q.sY());
				c.FZ();
			}
		}

		public void AddVersionViews(){
			UJY usedNames = new UJY();
			bool useSimpleNames = Lc.MN(q.gP("usesimplenames"), false);
			for(int index = 0; index < o.O(); index++){
				UmW list = (UmW)o.e(index);
				string name;
				bool flag = !useSimpleNames;
				if(!flag){
					name = Lc.hl(list.u("title"));
				}else{
					name = Lc.hP(list.u("title"));
				}
				name = dps.h(name, usedNames);
				// originaltablename keeps the real list title, and dIO reads it back for version
				// views to query the underlying list.
				c.TR("internaltablename", list.u("title") + "_Versions");
				c.TR("tablename", name + "_Versions");
				c.TR("originaltablename", list.u("title"));
				c.TR("isversionview", "true");
				c.TR("originaltableid", list.u("id"));
				c.TR("TableType", "VIEW");
				c.TR("itemcount", list.u("itemcount"));
				flag = list.u("basetemplate") == null;
				if(!flag){
					c.TR("basetemplate", list.u("basetemplate"));
				}else{
					c.TR("basetemplate", "");
				}
				flag = list.u("defaultviewurl") == null;
				if(!flag){
					c.TR("defaultviewurl", list.u("defaultviewurl"));
				}else{
					c.TR("defaultviewurl", "");
				}
				c.TR("BaseCatalogName", q.sW());
				c.TR("BaseSchemaName", q.sY());
				c.FZ();
			}
		}

		public string qV(){
			string result = "";
			return result;
		}
		
		/// <summary>
		/// The inner operation calls this once per list row, and the row's t() result is appended
		/// to o.
		/// </summary>
		public void qP(UKX row){
			UmW list = ((UKO)row).t();
			o.Add(list);
		}
	}
}
