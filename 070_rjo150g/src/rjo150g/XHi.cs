/*
 * Holds the last info, error and warning messages written by the script and forwards each write to
 * a logger taken from the script context. DB returns the stored message by case-insensitive name.
 * We stores and logs a message only when a logger exists. Dr returns this same instance, so every
 * copy shares the stored messages.
 */
namespace rjo150g {
    
    
    internal sealed class XHi : rjo150g.XHn {
        
        /// <summary>
        /// Name assigned to the inherited e in the constructor.
        /// </summary>
        public static string s = "_log";
        
        /// <summary>
        /// Taken lazily from scriptContext.bki on the first We call and kept once non-null. While
        /// it stays null, writes are dropped and the stored messages are not updated.
        /// </summary>
        internal rjo150g.XaQ logger = null;
        
        internal Xay scriptContext = null;
        
        internal string infoMessage = "";
        
        internal string errorMessage = "";
        
        internal string warningMessage = "";
        
        public XHi(Xay con) {
            this.e = s;
            this.scriptContext = con;
        }
        
        public override XHC Dr(string param, bool rec) {
            return this;
        }
        
        public override string DB(string item, bool rec) {
            if (item.ToLower().Equals("info")) {
                return this.infoMessage;
            }
            else {
                if (item.ToLower().Equals("error")) {
                    return this.errorMessage;
                }
                else {
                    if (item.ToLower().Equals("warning")) {
                        return this.warningMessage;
                    }
                    else {
                        // Names other than the three give null.
                        return null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Unknown item names are ignored. The level passed to logger.y is always the lower-case
        /// name, with scriptContext.bke.P as the first argument.
        /// </summary>
        public override void We(string item, string value) {
            if ((this.logger == null)) {
                this.logger = this.scriptContext.bki;
            }
            if ((this.logger != null)) {
                if (item.ToLower().Equals("info")) {
                    this.infoMessage = value;
                    this.logger.y(this.scriptContext.bke.P, "info", value);
                }
                else {
                    if (item.ToLower().Equals("error")) {
                        this.errorMessage = value;
                        this.logger.y(this.scriptContext.bke.P, "error", value);
                    }
                    else {
                        if (item.ToLower().Equals("warning")) {
                            this.warningMessage = value;
                            this.logger.y(this.scriptContext.bke.P, "warning", value);
                        }
                    }
                }
            }
        }
        
        public override rjo150g.Xms Dc(string param, bool rec) {
            rjo150g.Xms list = new rjo150g.Xms();
            list.Add("error");
            list.Add("info");
            list.Add("warning");
            return list;
        }
    }
}
