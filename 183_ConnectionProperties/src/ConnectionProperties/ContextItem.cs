/*
 * Presents the request context's named items as one item called _context. QueryValues lists the
 * context item names that match both the requested pattern and the filter stored by CreateView.
 * GetAttribute flattens one named item into a comma-separated name=value string. SetAttr accepts
 * only two settings, and writes each one straight into the context options.
 */
namespace ConnectionProperties {
    using System;
    internal sealed class ContextItem : ReadOnlyItem {
        public override void SetAttr (string aname, string aval) {
            int settingsStart = aname.IndexOf("settings:");
            // Any name without the settings: text is rejected before anything is changed.
            if (-1 == settingsStart) {
              throw new QueueException("rsb:context", "You can only change the settings using the context object.");
            }
            string settingsSubName=StringHelper.y(aname ,"settings:".Length);
            settingsSubName = PropertyNameValidator.aO(settingsSubName);
            // After normalization only outputformat and outputformatoptions are accepted, compared
            // exactly; any other setting throws.
            if(settingsSubName.Equals("outputformat")){
                _context.Options.q = aval;
            }else if(settingsSubName.Equals("outputformatoptions")){
                _context.Options.dlj = aval;
            }else{
                throw new QueueException("rsb:context", "Invalid setting " + aname);
            }
        }
        public string ContextFilter = "*";
        RequestContext _context = null;
        public ContextItem(RequestContext ic) {
            _context = ic;
            DisplayName = "_context";
        }
        public override AttributeItem CreateView(string sname, bool aAtrs) {
            ContextItem item = new ContextItem(this._context);
            item.ContextFilter = sname;
            AttributeItem ret = item;
            return ret;
        }
        public override string GetAttribute(string aname, bool useParentRes) {
			AttributeItem valx;
			string retVal;
			// The name _context itself yields the marker CONTEXT instead of a lookup of an item
			// with that name.
			if(aname.Equals("_context")){
					retVal = "CONTEXT";
			}else{
				valx = _context.TryGetItem(aname);

				// An unknown item name gives an empty string, not null, so the inherited CountAttr
				// reports 1 for any name.
				retVal = "";
			if (valx != null) {
				ItemList namesVect = valx.Query("*");
				// Sorting fixes the order of the pairs, so the same item always flattens to the
				// same string.
				namesVect.Sort();
                for (int i = 0; i < namesVect.y(); i++) {
					if(0!=i){
						retVal+=",";
					}
                    string tmpVal = (string) namesVect.s(i);
					int vcnt = valx.GetAttrCount(tmpVal);
					// A single value is written as name=value. Several values are written as
					// name#j=value, with j counted from 1 as GetNthValue expects. For example, a=1
					// and b holding x and y give a=1,b#1=x,b#2=y.
					if(vcnt <= 1) {
						string wx = valx.GetAttr(tmpVal);
						if (wx == null) {
							wx = "";
						}
						retVal = retVal + tmpVal + "=" + wx;
						continue;
					}
					for (int j = 1;j <= vcnt; j++) {
						if(1!=j){
							retVal+=",";
						}
						string wx = valx.GetNthValue(tmpVal, j);
						if (wx == null) {
							wx = "";
						}
						retVal = retVal + tmpVal +"#"+ j +"=" + wx;
					}
                }
            }
				}
            return retVal;
        }
        public override ItemList QueryValues(string attrPattern, bool res) {
            ItemList ret;
            if (null == attrPattern) {
                attrPattern = "*";
            }
            ItemList retNames = new ItemList();
            ChildIterator enumContexts =  _context.GetItems().U();
            while (enumContexts.Xm()) {
                string contextName = (string) enumContexts.oz();
                // A name is kept only if it passes both the caller's pattern and ContextFilter,
                // and the result is sorted.
                if (!WildcardMatcher.g(contextName, attrPattern)) {
                    continue;
                }
                if (!WildcardMatcher.g(contextName, this.ContextFilter)) {
                    continue;
                }
                retNames.Add(contextName);
            }
            retNames.Sort();
            ret = retNames;
            return ret;
        }
    }
}
