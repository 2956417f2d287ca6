/*
 * Reads HTTP request data through the XsC returned by the server object's it(), keyed by an
 * optional prefix. No prefix means "body" or a general lookup; the prefixes are
 * "qstring"/"querystring", "form", "server", "auth" and "other". Dc lists query, form and server
 * names with their prefixes plus "body", and We accepts only "transfer", handing the value to
 * it().Qk. When the server object from XTy.a() is null, reads give null and lists are empty.
 */
namespace rjo150g {
    
    
    internal sealed class XHl : rjo150g.XHn {
        
        private Xso server = null;
        
        public XHl() {
            this.server = rjo150g.XTy.a();
            this.e = "_request";
        }
        
        /// <summary>
        /// Ignores param, so the copy behaves exactly like this instance.
        /// </summary>
        public override XHC Dr(string param, bool rec) {
            XHl dup = new XHl();
            return dup;
        }
        
        public override string DB(string item, bool rec) {
            string cname = "";
            string sitem = item;
            string value = null;
            // The prefix is lower-cased before the comparisons below, so "QString:id" and
            // "qstring:id" take the same branch; sitem keeps its case.
            int cindex = item.IndexOf(':');
            if ((cindex != -1)) {
                cname = rjo150g.Xry.P(item, 0, cindex).ToLower();
                sitem = rjo150g.Xry.a(item, (cindex + 1));
            }
            if ((this.server != null)) {
                rjo150g.XsC cur = this.server.it();
                if (cname.Equals("")) {
                    // The body test uses the whole lower-cased item, so "Body" also reads the
                    // body. This branch returns at once, and an IOException becomes XHa naming
                    // _request.body.
                    if (item.ToLower().Equals("body")) {
                        try {
                            string data = cur.QY();
                            return data;
                        }
                        catch (System.IO.IOException e) {
                            throw new rjo150g.XHa("_request.body", ("Could not read request body." 
                                            + rjo150g.XDj.l(e)));
                        }
                    }
                    // Any other item without a prefix goes to QQ.
                    value = cur.QQ(sitem);
                }
                else {
                    if (cname.Equals("qstring") 
                                || cname.Equals("querystring")) {
                        value = cur.Qt(sitem);
                    }
                    else {
                        if (cname.Equals("form")) {
                            value = cur.QJ(sitem);
                        }
                        else {
                            if (cname.Equals("server")) {
                                value = cur.Qi(sitem);
                            }
                            else {
                                if (cname.Equals("auth")) {
                                    // Only isauthenticated is answered under auth; the iM() result
                                    // is turned into text by concatenation.
                                    if (sitem.ToLower().Equals("isauthenticated")) {
                                        value = (cur.iM() + "");
                                    }
                                }
                                else {
                                    if (cname.Equals("other")) {
                                        if (sitem.ToLower().Equals("applicationpath")) {
                                            value = cur.iu();
                                            // A null application path becomes "", while
                                            // unrecognised names under any prefix stay null.
                                            if ((value == null)) {
                                                value = "";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return value;
        }
        
        public override rjo150g.Xms Dc(string param, bool rec) {
            if ((param == null)) {
                param = "*";
            }
            rjo150g.Xms list = new rjo150g.Xms();
            string item = "";
            string[] names = new string[1];
            names[0] = "body";
            // Entries are added in a fixed order: query names, form names, server variables, then
            // body. Each must pass yHC.b against param, and nothing is added when server is null,
            // not even body.
            if ((this.server != null)) {
                rjo150g.XsC cur = this.server.it();
                string[] qNames = cur.QW();
                for (int x = 0; (x < qNames.Length); x = (x + 1)) {
                    item = ("qstring:" + qNames[x]);
                    if (rjo150g.yHC.b(item, param)) {
                        list.Add(item);
                    }
                }
                string[] pNames = cur.QD();
                for (int x = 0; (x < pNames.Length); x = (x + 1)) {
                    item = ("form:" + pNames[x]);
                    if (rjo150g.yHC.b(item, param)) {
                        list.Add(item);
                    }
                }
                string[] sNames = cur.iF();
                for (int x = 0; (x < sNames.Length); x = (x + 1)) {
                    item = ("server:" + sNames[x]);
                    if (rjo150g.yHC.b(item, param)) {
                        list.Add(item);
                    }
                }
                for (int x = 0; (x < names.Length); x = (x + 1)) {
                    string nname = names[x];
                    if (rjo150g.yHC.b(nname, param)) {
                        list.Add(nname);
                    }
                }
            }
            return list;
        }
        
        public override void We(string item, string value) {
            string cname = "";
            string sitem = item;
            int cindex = item.IndexOf(':');
            if ((cindex != -1)) {
                cname = rjo150g.Xry.P(item, 0, cindex).ToLower();
                sitem = rjo150g.Xry.a(item, (cindex + 1));
            }
            // Only sitem is tested, so any prefix is accepted and "x:transfer" acts like
            // "transfer". A null server skips the write without error, while any other name
            // throws.
            if (sitem.Equals("transfer")) {
                if ((this.server != null)) {
                    this.server.it().Qk(value);
                }
            }
            else {
                throw new rjo150g.XHa("rsb:item", "You cannot set this attribute of the http request.");
            }
        }
    }
}
