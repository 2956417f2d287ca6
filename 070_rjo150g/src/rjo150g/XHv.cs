/*
 * Profile values are reached by running the "rsbProfile" operation through scriptContext.s, with
 * an action of get, update or delete in a fresh data object. The instance passes itself to that
 * call. It also implements XGX, whose Dx refills profileValues from "profile:*" attributes, and
 * profileValues is what DB and Dc read after the call. Dr copies carry a name filter in O.
 */
namespace rjo150g {
    using System;
    
    
    internal sealed class XHv : rjo150g.XHn, rjo150g.XGX {
        
        public static string V = "_profile";
        
        public string O = "*";
        
        private Xay scriptContext = null;
        
        /// <summary>
        /// Written only by Dx, which clears it first, so reads show the last batch of values Dx
        /// received.
        /// </summary>
        private Xmn profileValues = new Xmn();
        
        public XHv(Xay context) {
            scriptContext = context;
            this.e = V;
        }
        
        public override XHC Dr(string param, bool rec) {
            XHv dup = new XHv(scriptContext);
            dup.O = param;
            return dup;
        }
        
        public override string DB(string item, bool rec) {
            XHC data = scriptContext.l();
            data.We("action", "get");
            XHC ech = scriptContext.l();
            XHC rec1 = scriptContext.l();
            scriptContext.s("rsbProfile", data, this, ech, rec1);
            string value = ((string)(profileValues.g(item)));
            return value;
        }
        
        public override void We(string item, string value) {
            XHC data = scriptContext.l();
            // A null value turns the write into a delete with an empty "profile:item" attribute;
            // any other value, including "", is sent as an update.
            if ((value == null)) {
                data.We("action", "delete");
                data.We(("profile:" + item), "");
            }
            else {
                data.We("action", "update");
                data.We(("profile:" + item), value);
            }
            XHC ech = scriptContext.l();
            XHC rec = scriptContext.l();
            scriptContext.s("rsbProfile", data, this, ech, rec);
        }
        
        public override rjo150g.Xms Dc(string param, bool rec) {
            rjo150g.Xms list = new rjo150g.Xms();
            if ((param == null)) {
                param = "*";
            }
            // A non-"*" O replaces param, and each name must then pass yHC.b against both param
            // and O.
            if (!O.Equals("*")) {
                param = O;
            }
            // Any exception from the get is swallowed, and the list is built from whatever
            // profileValues already holds.
            try {
                XHC data = scriptContext.l();
                data.We("action", "get");
                XHC ech = scriptContext.l();
                XHC rec1 = scriptContext.l();
                scriptContext.s("rsbProfile", data, this, ech, rec1);
            }
            catch (Exception) {
            }
            
            rjo150g.Xmr cur = profileValues.m();
            while (cur.QB()) {
                string item = ((string)(cur.Qh()));
                if (rjo150g.yHC.b(item, param)) {
                    if (rjo150g.yHC.b(item, O)) {
                        list.Add(item);
                    }
                }
            }
            list.Sort();
            return list;
        }
        
        public void Dx(Xay context, XHC atts) {
            rjo150g.Xms pnames = atts.n("profile:*");
            profileValues.Clear();
            for (int ind = 0; (ind < pnames.f()); ind = (ind + 1)) {
                string name = ((string)(pnames.O(ind)));
                string val = atts.j(name);
                // The stored name is Xry.a(name, 8), 8 being the length of "profile:".
                name = rjo150g.Xry.a(name, "profile:".Length);
                profileValues.g(name, val);
            }
        }
    }
}
