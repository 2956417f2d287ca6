/*
 * Reads, writes and lists values in the HTTP session, reached through the server object's ik()
 * member, under the name "_session". Item names are lower-cased on read and write, so "UserId" and
 * "userid" address the same entry. Reads and writes throw XHa when there is no session, while
 * listing returns an empty list instead.
 */
namespace rjo150g {
    
    
    internal sealed class XHW : rjo150g.XHn {
        
        /// <summary>
        /// This public e hides the inherited e. The constructor sets base.e to "_session", while Dr
        /// sets this field, which Dc uses as a second name filter.
        /// </summary>
        public string e = "*";
        
        private Xso server = null;
        
        public XHW() {
            this.server = rjo150g.XTy.a();
            base.e = "_session";
        }
        
        public override XHC Dr(string param, bool rec) {
            XHW dup = new XHW();
            dup.e = param;
            return dup;
        }
        
        public override string DB(string item, bool rec) {
            string value = null;
            if (((this.server != null) 
                        && (this.server.ik() != null))) {
                value = this.server.ik().Qr(item.ToLower());
            }
            else {
                throw new rjo150g.XHa("rsb:session", "An http session is not associated with the current request.");
            }
            return value;
        }
        
        public override rjo150g.Xms Dc(string param, bool rec) {
            if ((param == null)) {
                param = "*";
            }
            rjo150g.Xms list = new rjo150g.Xms();
            if (((this.server != null) 
                        && (this.server.ik() != null))) {
                // Each session name must pass yHC.b against both param and e to be listed.
                string[] items = this.server.ik().QS();
                for (int x = 0; (x < items.Length); x = (x + 1)) {
                    if (rjo150g.yHC.b(items[x], param)) {
                        if (rjo150g.yHC.b(items[x], this.e)) {
                            list.Add(items[x]);
                        }
                    }
                }
            }
            return list;
        }
        
        public override void We(string item, string value) {
            if (((this.server != null) 
                        && (this.server.ik() != null))) {
                this.server.ik().WQ(item.ToLower(), value);
            }
            else {
                throw new rjo150g.XHa("rsb:session", "An http session is not associated with the current request.");
            }
        }
    }
}
