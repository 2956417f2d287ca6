/*
 * Exposes HTTP cookies through the XHn item interface: DB reads a value, We writes one, Dc lists
 * names and Dr makes a filtered copy. An item of the form "name:key" addresses key inside cookie
 * name, and the cookie name is lower-cased. An item without a colon is read through the server
 * object's it().QW and written as a whole cookie value. Reads come from
 * HttpContext.Current.Request.Cookies and writes go to Response.Cookies, so DB, Dc and We all need
 * a current HTTP context.
 */
namespace rjo150g {
    
    using System;
    using System.Web;
    
    
    internal sealed class XHB : rjo150g.XHn {
        
        /// <summary>
        /// Name filter that Dc applies on top of its param. It is "*" by default, and copies made
        /// by Dr carry the param they were made with.
        /// </summary>
        public string w = "*";
        
        /// <summary>
        /// Fetched once from XTy.a() in the constructor. Dc and We do nothing while it is null.
        /// </summary>
        private Xso server = null;
        
        private Xay scriptContext = null;
        
        public XHB(Xay context) {
            this.e = "_cookies";
            this.server = rjo150g.XTy.a();
            this.scriptContext = context;
        }
        
        /// <summary>
        /// Returns a new instance over the same script context with w set to param, and leaves this
        /// one unchanged.
        /// </summary>
        public override XHC Dr(string param, bool rec) {
            XHB dup = new XHB(this.scriptContext);
            dup.w = param;
            return dup;
        }
        
        /// <summary>
        /// Returns "" rather than null when nothing is found: a missing cookie, a missing key or a
        /// null result from QW all leave the initial value.
        /// </summary>
        public override string DB(string item, bool rec) {
            string cname = "";
            string sitem = item;
            string value = "";
            // Only the first colon splits the item. For "Prefs:theme", cindex is 5: cname comes
            // from Xry.P over positions 0 to 5 and is lower-cased, and sitem comes from Xry.a
            // starting at 6.
            int cindex = item.IndexOf(':');
            if ((cindex != -1)) {
                cname = rjo150g.Xry.P(item, 0, cindex).ToLower();
                sitem = rjo150g.Xry.a(item, (cindex + 1));
            }
            if ((cname.Length == 0)) {
                // QW is called twice, once to test for null and once to take the value.
                if ((this.server.it().QW(sitem) != null)) {
                    value = this.server.it().QW(sitem);
                }
            }
            else {
                HttpContext context = HttpContext.Current;
                // Both the cookie and its Values collection are checked before indexing, so an
                // absent cookie yields "".
                if (((context.Request.Cookies[cname] != null) 
                            && (context.Request.Cookies[cname].Values != null))) {
                    value = context.Request.Cookies[cname].Values[sitem];
                }
            }
            return value;
        }
        
        public override rjo150g.Xms Dc(string param, bool rec) {
            if ((param == null)) {
                param = "*";
            }
            // Plain cookies without subkeys are added under their bare name without the yHC.b
            // checks. Only "cookie:key" entries must pass against both param and w.
            rjo150g.Xms list = new rjo150g.Xms();
            // Returns an empty list when server is null, even though the cookie data itself comes
            // from HttpContext.Current.
            if ((this.server != null)) {
                HttpContext context = HttpContext.Current;
                string[] cookies = context.Request.Cookies.AllKeys;
                for (int ci = 0; (ci < cookies.Length); ci = (ci + 1)) {
                    string nitem = cookies[ci];
                    string item = nitem;
                    HttpCookie cookie = context.Request.Cookies[nitem];
                    if (cookie.HasKeys) {
                        string[] vals = cookie.Values.AllKeys;
                        for (int vi = 0; (vi < vals.Length); vi = (vi + 1)) {
                            string varName = vals[vi];
                            item = (nitem + (":" + varName));
                            if (rjo150g.yHC.b(item, param)) {
                                if (rjo150g.yHC.b(item, this.w)) {
                                    list.Add(item);
                                }
                            }
                        }
                    }
                    else {
                        list.Add(nitem);
                    }
                }
            }
            return list;
        }
        
        /// <summary>
        /// Nothing is written when server is null. With no colon, cookie sitem gets the whole
        /// value. With a prefix, key sitem inside cookie cname is set. In both cases a new cookie
        /// is created and added when the response indexer gives null, and otherwise the existing
        /// one is updated in place.
        /// </summary>
        public override void We(string item, string value) {
            string cname = "";
            string sitem = item;
            HttpContext context = HttpContext.Current;
            int cindex = item.IndexOf(':');
            if ((cindex != -1)) {
                cname = rjo150g.Xry.P(item, 0, cindex).ToLower();
                sitem = rjo150g.Xry.a(item, (cindex + 1));
            }
            if ((this.server != null)) {
                HttpCookie cookie;
                if ((cname.Length == 0)) {
                    cookie = context.Response.Cookies[sitem];
                    if ((cookie == null)) {
                        cookie = new HttpCookie(sitem);
                        cookie.Value = value;
                        context.Response.Cookies.Add(cookie);
                    }
                    else {
                        cookie.Value = value;
                    }
                }
                else {
                    cookie = context.Response.Cookies[cname];
                    if ((cookie == null)) {
                        cookie = new HttpCookie(cname);
                        cookie.Values[sitem] = value;
                        context.Response.Cookies.Add(cookie);
                    }
                    else {
                        cookie.Values[sitem] = value;
                    }
                }
            }
        }
    }
}
