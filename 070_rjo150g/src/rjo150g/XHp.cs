/*
 * Gives scripts a view of the script context's items under "_context". DB renders all attributes
 * of a named item as one comma-separated string. Dc lists the context's item names, and We allows
 * only the output format setting to change, stored in scriptContext.bke.c. Both DB and Dc sort
 * names, so output order does not depend on insertion order.
 */
namespace rjo150g {
    using System;
    
    
    internal sealed class XHp : rjo150g.XHn {
        
        public string c = "*";
        
        private Xay scriptContext = null;
        
        public XHp(Xay context) {
            scriptContext = context;
            this.e = "_context";
        }
        
        public override XHC Dr(string param, bool rec) {
            XHp dup = new XHp(scriptContext);
            dup.c = param;
            return dup;
        }
        
        public override string DB(string item, bool rec) {
            // The name "_context" itself gives the fixed text "CONTEXT" rather than a listing.
            if (item.Equals("_context")) {
                return "CONTEXT";
            }
            else {
                XHC item1 = scriptContext.C(item);
                string names = "";
                // An item that scriptContext.C does not find gives "".
                if ((item1 != null)) {
                    rjo150g.Xms nlist = item1.n("*");
                    nlist.Sort();
                    for (int ind = 0; (ind < nlist.f()); ind = (ind + 1)) {
                        if ((ind != 0)) {
                            names = (names + ",");
                        }
                        string nitem = ((string)(nlist.K(ind)));
                        int cnt = item1.I(nitem);
                        // A count of 0 or 1 gives "name=value", with null shown as "". Larger
                        // counts give one entry per index from 1. For example, a with values x and
                        // y plus b=z gives "a#1=x,a#2=y,b=z".
                        if ((cnt <= 1)) {
                            string val = item1.j(nitem);
                            if ((val == null)) {
                                val = "";
                            }
                            names = ((names + nitem) 
                                        + ("=" + val));
                        }
                        else {
                            for (int i = 1; (i <= cnt); i = (i + 1)) {
                                if ((i != 1)) {
                                    names = (names + ",");
                                }
                                string cur = item1.q(nitem, i);
                                if ((cur == null)) {
                                    cur = "";
                                }
                                names = (((((names + nitem) 
                                                + "#") 
                                                + i) 
                                                + "=") 
                                                + cur);
                            }
                        }
                    }
                }
                return names;
            }
        }
        
        public override rjo150g.Xms Dc(string param, bool rec) {
            if ((param == null)) {
                param = "*";
            }
            rjo150g.Xms values = new rjo150g.Xms();
            rjo150g.Xmr clist = scriptContext.P().m();
            while (clist.QB()) {
                string item = ((string)(clist.Qh()));
                // Each name must pass yHC.b against both param and the filter c set by Dr.
                if ((rjo150g.yHC.b(item, param) 
                            && rjo150g.yHC.b(item, this.c))) {
                    values.Add(item);
                }
            }
            values.Sort();
            return values;
        }
        
        public override void We(string item, string value) {
            // Any item containing "settings:" passes this check. The setting name is then taken as
            // Xry.a(item, 9), 9 being the length of "settings:", and lower-cased, so
            // "settings:OutputFormat" matches.
            int nind = item.IndexOf("settings:");
            if ((nind == -1)) {
                throw new rjo150g.XHa("rsb:context", "You can only change the settings using the context object.");
            }
            string setting = rjo150g.Xry.a(item, "settings:".Length);
            setting = setting.ToLower();
            // Every setting other than outputformat throws XHa.
            if (setting.Equals("outputformat")) {
                scriptContext.bke.c = value;
            }
            else {
                throw new rjo150g.XHa("rsb:context", ("Invalid setting " + item));
            }
        }
    }
}
