/*
 * Maps script reads and writes onto the HTTP response, reached through the iJ() member of the
 * server object from XTy.a(). Reads answer only "redirect" and "buffer". Writes dispatch on the
 * part after an optional colon: they set a status code or description, redirect, write a file or
 * change buffering, and a "header:" prefix sends the remainder as a header name. IOExceptions from
 * redirect and file writing are rethrown as XHa naming the item. Every action is skipped when the
 * server object is null.
 */
namespace rjo150g {
    
    using System;
    using System.Web;
    
    
    internal sealed class XHT : rjo150g.XHn {
        
        public string Y = "*";
        
        private Xay scriptContext = null;
        
        private Xso server = null;
        
        public XHT(Xay context) {
            scriptContext = context;
            server = rjo150g.XTy.a();
            this.e = "_response";
        }
        
        public override XHC Dr(string param, bool rec) {
            XHT dup = new XHT(scriptContext);
            dup.Y = param;
            return dup;
        }
        
        /// <summary>
        /// Unknown items and a null server give null. The prefix is lower-cased into cname, but
        /// only sitem is compared, and case-sensitively: "x:redirect" reads like "redirect", while
        /// "Redirect" gives null.
        /// </summary>
        public override string DB(string item, bool rec) {
            string cname = "";
            string sitem = item;
            string value = null;
            int cindex = item.IndexOf(':');
            if ((cindex != -1)) {
                cname = rjo150g.Xry.P(item, 0, cindex).ToLower();
                sitem = rjo150g.Xry.a(item, (cindex + 1));
            }
            if (sitem.Equals("redirect")) {
                if ((this.server != null)) {
                    value = this.server.iJ().Qk();
                }
            }
            else {
                if (sitem.Equals("buffer")) {
                    if ((this.server != null)) {
                        // Qt()'s result is turned into a string by concatenating it with "".
                        value = (this.server.iJ().Qt() + "");
                    }
                }
            }
            return value;
        }
        
        /// <summary>
        /// Returns the four fixed names in this order and ignores param.
        /// </summary>
        public override rjo150g.Xms Dc(string param, bool rec) {
            if ((param == null)) {
                param = "*";
            }
            rjo150g.Xms list = new rjo150g.Xms();
            string[] names = new string[4];
            names[0] = "writefile";
            names[1] = "header";
            names[2] = "redirect";
            names[3] = "statuscode";
            for (int x = 0; (x < names.Length); x = (x + 1)) {
                list.Add(names[x]);
            }
            return list;
        }
        
        public override void We(string item, string value) {
            string cname = "";
            string sitem = item;
            string lvalue = null;
            int lcindex = sitem.IndexOf(':');
            if ((lcindex != -1)) {
                cname = rjo150g.Xry.P(sitem, 0, lcindex).ToLower();
                sitem = rjo150g.Xry.a(sitem, (lcindex + 1));
            }
            // The header branch does not end the method. The same sitem is then matched against
            // the action names below, so "header:buffer" both sends a header and sets buffering.
            if (cname.Equals("header")) {
                if ((this.server != null)) {
                    this.server.iJ().WW(sitem, value);
                }
            }
            if (sitem.Equals("statuscode")) {
                if ((this.server != null)) {
                    // The value is converted by XvZ.q, and the result is cast to int before QS
                    // receives it.
                    this.server.iJ().QS(((int)(rjo150g.XvZ.q(value))));
                }
            }
            else {
                if (sitem.Equals("statusdescription")) {
                    if ((this.server != null)) {
                        this.server.iJ().Qo(value);
                    }
                }
                else {
                    if (sitem.Equals("redirect")) {
                        if ((this.server != null)) {
                            // Only IOException is translated here; the message appends XDj.l's
                            // text for the cause.
                            try {
                                this.server.iJ().QM(value);
                            }
                            catch (System.IO.IOException e) {
                                throw new rjo150g.XHa("_response.redirect", ("Could not redirect." 
                                                + rjo150g.XDj.l(e)));
                            }
                        }
                    }
                    else {
                        if (sitem.Equals("writefile")) {
                            if ((this.server != null)) {
                                // The value is first passed through XXZ.X together with the script
                                // context, and Qu receives the result.
                                lvalue = rjo150g.XXZ.X(this.scriptContext, value);
                                try {
                                    this.server.iJ().Qu(lvalue);
                                }
                                catch (System.IO.IOException e) {
                                    throw new rjo150g.XHa("_response.writefile", ("Could not write the file to response." 
                                                    + rjo150g.XDj.l(e)));
                                }
                            }
                        }
                        else {
                            // Any sitem not matched by this chain is ignored without error.
                            if (sitem.Equals("buffer")) {
                                if ((this.server != null)) {
                                    this.server.iJ().QG(rjo150g.XvZ.a(value));
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
