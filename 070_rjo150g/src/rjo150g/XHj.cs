/*
 * Exposes script metadata under "_rsb": the current script's path and, when scriptContext.bkk is
 * an XGT, the file and key held by the XGl from its f(). Only the two template cache entries can
 * be written, and any other write throws XHa. Dc lists the three names without filtering.
 */
namespace rjo150g {
    using System;
    
    
    internal sealed class XHj : rjo150g.XHn {
        
        public string s = "*";
        
        private Xay scriptContext = null;
        
        public XHj(Xay context) {
            scriptContext = context;
            this.e = "_rsb";
        }
        
        public override XHC Dr(string param, bool rec) {
            XHj dup = new XHj(scriptContext);
            dup.s = param;
            return dup;
        }
        
        public override string DB(string item, bool rec) {
            string value = null;
            // The cast to XGZ happens before the item is checked, so it runs for every item.
            rjo150g.XGZ script = ((rjo150g.XGZ)(scriptContext.bke.b.O()));
            // "script" is matched case-sensitively with Equals, while the other two names go
            // through Xry.K.
            if (item.Equals("script")) {
                string fpath = rjo150g.XXZ.MA(rjo150g.XXZ.R(script.a()));
                rjo150g.Xso ctx1 = rjo150g.XTy.a();
                value = fpath;
                if ((ctx1 != null)) {
                    string dir = rjo150g.XXZ.MA(scriptContext.bke.bft);
                    // When dir occurs in fpath and is shorter than it, the value becomes "~/"
                    // followed by Xry.a(fpath, dir.Length). If dir equals fpath, does not occur in
                    // it, or XTy.a() gives null, fpath is returned as is.
                    if (((fpath.IndexOf(dir) != -1) 
                                && (dir.Length < fpath.Length))) {
                        value = ("~/" 
                                    + rjo150g.Xry.a(fpath, dir.Length));
                    }
                }
            }
            else {
                // Without an XGT in bkk, both template cache reads give null.
                if (rjo150g.Xry.K(item, "templateCacheFile")) {
                    if ((scriptContext.bkk is rjo150g.XGT)) {
                        rjo150g.XGT td = ((rjo150g.XGT)(scriptContext.bkk));
                        rjo150g.XGl ci = td.f();
                        value = ci.j();
                    }
                }
                else {
                    if (rjo150g.Xry.K(item, "templateCacheKey")) {
                        if ((scriptContext.bkk is rjo150g.XGT)) {
                            rjo150g.XGT td = ((rjo150g.XGT)(scriptContext.bkk));
                            rjo150g.XGl ci = td.f();
                            value = ci.E();
                        }
                    }
                }
            }
            return value;
        }
        
        public override void We(string item, string value) {
            // When bkk is not an XGT, writes to these two names are ignored without error; other
            // names throw.
            if (rjo150g.Xry.K(item, "templateCacheFile")) {
                if ((scriptContext.bkk is rjo150g.XGT)) {
                    rjo150g.XGT td = ((rjo150g.XGT)(scriptContext.bkk));
                    rjo150g.XGl ci = td.f();
                    // The literal text "NULL" becomes a real null; any other value, including "",
                    // is passed as given.
                    if (value.Equals("NULL")) {
                        ci.b(null);
                    }
                    else {
                        ci.b(value);
                    }
                }
            }
            else {
                if (rjo150g.Xry.K(item, "templateCacheKey")) {
                    if ((scriptContext.bkk is rjo150g.XGT)) {
                        rjo150g.XGT td = ((rjo150g.XGT)(scriptContext.bkk));
                        rjo150g.XGl ci = td.f();
                        if (value.Equals("NULL")) {
                            ci.P(null);
                        }
                        else {
                            ci.P(value);
                        }
                    }
                }
                else {
                    throw new rjo150g.XHa("rsb", ("The attribute " + item) 
                                    + " cannot be set.");
                }
            }
        }
        
        public override rjo150g.Xms Dc(string param, bool rec) {
            rjo150g.Xms list = new rjo150g.Xms();
            string[] names = new string[3];
            names[0] = "script";
            names[1] = "templateCacheFile";
            names[2] = "templateCacheKey";
            for (int x = 0; (x < names.Length); x = (x + 1)) {
                list.Add(names[x]);
            }
            return list;
        }
    }
}
