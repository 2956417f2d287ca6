/*
 * Serves a fixed set of read-only environment values as the item named _about. QueryValues hands
 * back the name list built in the constructor, and GetAttribute maps each recognized name to a
 * value from the request context's options or from NodeInfo and EnvironmentInfo, giving an empty
 * string when the source is null. Writes are accepted and dropped.
 */
namespace ConnectionProperties {
    internal sealed class AboutItem : ReadOnlyItem {
        private RequestContext _context=null;
        public string NameFilter = "*";
        internal ItemList Fields = new ItemList();
        /// <summary>
        /// The names are added once here, and QueryValues returns this same Fields list object
        /// rather than a copy.
        /// </summary>
        public AboutItem(RequestContext ic) {
            DisplayName = "_about";
            _context = ic;
            this.Fields.Add("nodeid");
            this.Fields.Add("ec2nodeid");
            this.Fields.Add("ec2instanceid");
            this.Fields.Add("sno");
            this.Fields.Add("approot");
            this.Fields.Add("appbin");
            this.Fields.Add("env");
        }
        /// <summary>
        /// The view is a fresh AboutItem on the same context that records the pattern in
        /// NameFilter; no values are copied, because each read computes its value again.
        /// </summary>
        public override AttributeItem CreateView(string sname, bool aAtrs) {
            AboutItem item = new AboutItem(_context);
            item.NameFilter = sname;
            AttributeItem ret = item;
            return ret;
        }
        /// <summary>
        /// A recognized name never yields null. Any other name yields null, which
        /// ReadOnlyItem.CountAttr turns into a count of 0 and FindValues into a null list.
        /// </summary>
        public override string GetAttribute(string aname, bool useParentRes) {
            string ret;
            if(StringHelper.L(aname,"nodeid")){
                ret = ConnectionProperties.NodeInfo.q()==null?"":ConnectionProperties.NodeInfo.q();
            } else if (StringHelper.L(aname,"sno")) {
                ret = _context.Options.s==null?"":_context.Options.s;
            } else if (StringHelper.L(aname,"approot")) {
                ret = _context.Options.dlt==null?"":_context.Options.dlt;
            } else if (StringHelper.L(aname,"appbin")) {
                ret = _context.Options.f==null?"":_context.Options.f;
            } else if (StringHelper.L(aname,"env")) {
                ret = EnvironmentInfo.s==null?"":EnvironmentInfo.s;
            } else {
                ret = null;
            }
            return ret;
        }
        public override ItemList QueryValues(string attrPattern, bool res) {
            ItemList ret;
            if (attrPattern == null) {
                attrPattern = "*";
            }
            ret = Fields;
            return ret;
        }
        /// <summary>
        /// The empty body means writes through SetAttr, SetAttribute, SetAttrValues or TrySetAttr
        /// do nothing, and TrySetAttr reports true.
        /// </summary>
        public override void SetAttr(string aname, string aval) {
        }
    }
}
