/*
 * Acts as the _log item. Writing info, error or warning stores the message in the matching field
 * and forwards it to the context's engine, together with the level and a value from the context
 * options. Reading one of those names returns the last stored message. Names are lowered before
 * they are compared, so their case does not matter.
 */
namespace ConnectionProperties {
    using System;
    internal sealed class LogItem : ReadOnlyItem {
        /// <summary>
        /// The logger is taken from Context.Engine on the first write and then reused. While it
        /// stays null, writes are ignored and the stored messages keep their values.
        /// </summary>
        internal ClockHelper Logger=null;
        internal String InfoMessage="";
        internal String ErrorMessage="";
        internal String WarningMessage="";
        public static string LogItemName = "_log";
        internal RequestContext Context = null;
        public LogItem(RequestContext ic) {
            DisplayName = LogItemName;
            this.Context = ic;
            
        }
        /// <summary>
        /// The same instance is returned, so every view shares the stored messages, and the pattern
        /// is not applied.
        /// </summary>
        public override AttributeItem CreateView(string sname, bool aAtrs) {
            AttributeItem item = this;

            return item;
        }
        public override string GetAttribute(string aname, bool useParentRes) {
            string aval;
            if(aname.ToLower().Equals("info")) {
                aval = InfoMessage;
            }else if(aname.ToLower().Equals("error")) {
                aval = ErrorMessage;
            }else if(aname.ToLower().Equals("warning")) {
                aval = WarningMessage;
            }else {
                // Any other name gives null, which makes CountAttr report 0 for it.
                aval = null;
            }

            return aval;
        }
        public override void SetAttr(string aname, string aval) {
            if ( this.Logger == null ) {
                this.Logger = this.Context.Engine;
            }
            if(this.Logger != null) {
                // A name other than the three levels is dropped without an error and without
                // logging.
                if(aname.ToLower().Equals("info")) {
                    this.InfoMessage = aval;
                    this.Logger.R( this.Context.Options.k,"info", aval );
                }else if(aname.ToLower().Equals("error")) {
                    this.ErrorMessage = aval;
                    this.Logger.R( this.Context.Options.k,"error", aval );
                }else if(aname.ToLower().Equals("warning")) {
                    this.WarningMessage = aval;
                    this.Logger.R( this.Context.Options.k,"warning", aval );
                }
            }
        }
        /// <summary>
        /// The three names come back in alphabetical order whatever pattern is passed.
        /// </summary>
        public override ItemList QueryValues(string attrPattern, bool res) {
            ItemList names = new ItemList();
            names.Add("error");
            names.Add("info");
            names.Add("warning");
            
            ItemList retAr = names;

            return retAr;
        }
    }
}
