/*
 * Exposes profile entries as the _profile item through the named call rsbProfile, run on the
 * request context with this item as its host. Each read runs rsbProfile with action=get and then
 * answers from the profiles map. LoadProfiles rebuilds that map from the profile:* attributes of
 * an item, and reads see only what it last stored. Writes run rsbProfile with action=update, or
 * with action=delete when the value is null.
 */
namespace ConnectionProperties {
    using System;
    internal sealed class ProfileItem : ReadOnlyItem,IQueueHost {
        public string ProfileFilter = "*";
        RequestContext _context=null;
        CallDefinition _other=null;
        /// <summary>
        /// Holds the values from the latest LoadProfiles call. It is cleared and refilled on each
        /// load, and each view has its own map.
        /// </summary>
        PropertyMap profiles=new PropertyMap();
        public static string ProfileItemName = "_profile";
        public ProfileItem(RequestContext ic) {
            _context = ic;
            DisplayName = ProfileItemName;
        }
        /// <summary>
        /// The view starts with an empty map of its own and fills it only through its own calls.
        /// </summary>
        public override AttributeItem CreateView(string sname, bool aAtrs) {
            ProfileItem item = new ProfileItem(_context);
            item.ProfileFilter = sname;
            AttributeItem ret = item;
            return ret;
        }
        public override string GetAttribute(string aname, bool useParentRes) {
            AttributeItem ip = _context.NewItem();
            ip.SetAttr("action", "get");
            AttributeItem op = _context.NewItem();
            AttributeItem op_ex = _context.NewItem();
            // The op and op_ex items are not read afterwards. The answer comes only from profiles,
            // so a name absent after the get returns null.
            _context.RunNamed("rsbProfile", ip, this, op, op_ex);
            string attval = (string)profiles.a(aname);
            return attval;
        }
        public override void SetAttr(string aname, string aval) {
            AttributeItem ip = _context.NewItem();
            // Only a null value requests deletion; an empty string is sent as an update.
            if (null == aval){
                ip.SetAttr("action", "delete");
                ip.SetAttr("profile:"+aname, "");
            }else{
                ip.SetAttr("action", "update");
                ip.SetAttr("profile:"+aname, aval);
            }
            AttributeItem op = _context.NewItem();
            AttributeItem op_ex = _context.NewItem();
            _context.RunNamed("rsbProfile", ip, this, op, op_ex);
        }
        public override ItemList QueryValues(string attrPattern, bool res) {
            ItemList ret = new ItemList();
            if (attrPattern == null){
                attrPattern = "*";
            }
            // A filter other than * replaces the caller's pattern, and each name must still match
            // both.
            if (!this.ProfileFilter.Equals("*")){
                attrPattern = this.ProfileFilter;
            }
            try{
                AttributeItem ip = _context.NewItem();
                ip.SetAttr("action", "get");
                AttributeItem op = _context.NewItem();
                AttributeItem op_ex = _context.NewItem();
                _context.RunNamed("rsbProfile", ip, this, op, op_ex);
            }catch(Exception){}
            ChildIterator names = profiles.U();
            while(names.Xm()){
                string an = (string)names.oz();
                if(!WildcardMatcher.g(an,attrPattern) || !WildcardMatcher.g(an,this.ProfileFilter)){
                    continue;
                }
                ret.Add(an);
            }
            ret.Sort();
            return ret;
        }
        public void LoadProfiles(RequestContext c,AttributeItem op){
            ItemList names = op.Query("profile:*");
            // Clearing first means that names missing from op drop out of the map.
            profiles.Clear();
            for(int i=0;i<names.y();i++){
                string nv = (string)names.F(i);
                // The value is read while nv still holds the full attribute name returned by
                // Query, before nv is shortened.
                string av = op.GetAttr(nv);
                nv = StringHelper.y(nv,"profile:".Length);
                profiles.j(nv,av);
            }
        }
    }
}
