/*
 * Reads the role definition bindings of one role assignment through a REST GET. A
 * RoleDefinitionBindingsDeferred input is used directly as the URL. Otherwise HQ requires listname
 * and principalId and builds a list-level URL, or an item-level one when itemid is given. After
 * the request it throws any error the handler holds. BW writes id, name and description, takes
 * PermissionHigh and PermissionLow from the nested BasePermissions entry and adds type from
 * entry.B, one row per entry.
 */
using cefs;

namespace rxo220u
{
    internal class SOk : fV, SOp
    {

        private cef context;

        public void HQ(cef context)
        {
            // Stored before the request because BW writes its rows into this context.
            this.context = context;
            SGI handler = new SGI(this, false);
            SGR request = new SGR(context, handler);
            request.q();
            string url = context.kc("RoleDefinitionBindingsDeferred");
            string listName;
            // A non-empty deferred URL wins. listname, itemid and principalId are then not read or
            // checked at all.
            bool flag = !pO.YF(url);
            if (!flag)
            {
                listName = context.kc("listname");
                string itemId = context.kc("itemid");
                string principalId = context.kc("principalId");
                flag = !pO.YF(listName);
                if (!flag)
                {
                    throw SGd.R("SharePointException", "An list name must be specified.", new object[0]);
                }
                // principalId is required along with listname. itemid stays optional and only
                // picks the URL form.
                flag = !pO.YF(principalId);
                if (!flag)
                {
                    throw SGd.R("SharePointException", "An RoleAssignment principal id must be specified.", new object[0]);
                }
                flag = !pO.YF(itemId);
                string format;
                string[] args;
                if (!flag)
                {
                    // The principal id goes into getbyprincipalid({1}) without quotes, while list
                    // and item names are quoted. For list Docs, item 3 and principal 12, the item
                    // form reads
                    // .../getbytitle('Docs')/items('3')/roleassignments/getbyprincipalid(12)/RoleDefinitionBindings,
                    // using request.Y's result for those values.
                    format = request.T() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/RoleDefinitionBindings";
                    args = new string[2];
                    args[0] = listName;
                    args[1] = principalId;
                    url = pO.rr(format, request.Y(args));
                }
                else
                {
                    format = request.T() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/RoleDefinitionBindings";
                    args = new string[3];
                    args[0] = listName;
                    args[1] = itemId;
                    args[2] = principalId;
                    url = pO.rr(format, request.Y(args));
                }
            }
            request.Y(context, url, "GET", null);
            // The handler's error is checked only after the GET returns, and it is thrown as it
            // stands.
            flag = handler.R() == null;
            if (!flag)
            {
                throw handler.R();
            }
        }

        public string yg()
        {
            string description = "";

            return description;
        }

        public void BW(SGe entry)
        {
            // entry.u holds the keys and entry.n holds the values at the same index. Keys other
            // than those matched below are skipped.
            for (int index = 0; index < entry.u.O(); index++)
            {
                string key = (string)entry.u.C(index);
                object value = entry.n.C(index);

                bool flag = !pO.QN("BasePermissions", key);

                if (!flag)
                {
                    // The BasePermissions value must be an SGe, and its inner values must be
                    // strings, or these casts throw. Only its High and Low keys are written.
                    SGe permissions = (SGe)value;

                    for (int permissionIndex = 0; permissionIndex < permissions.u.O(); permissionIndex++)
                    {
                        string permissionKey = (string)permissions.u.C(permissionIndex);
                        string permissionValue = (string)permissions.n.C(permissionIndex);
                        flag = !pO.QN("High", permissionKey);
                        if (!flag)
                        {
                            this.context.aa("PermissionHigh", permissionValue);
                        }
                        else
                        {
                            flag = !pO.QN("Low", permissionKey);
                            if (!flag)
                            {
                                this.context.aa("PermissionLow", permissionValue);
                            }
                        }
                    }
                }
                else
                {
                    flag = !pO.QN("id", key);
                    if (!flag)
                    {
                        this.context.aa("id", (string)value);
                    }
                    else
                    {
                        flag = !pO.QN("name", key);
                        if (!flag)
                        {
                            this.context.aa("name", (string)value);
                        }
                        else
                        {
                            flag = !pO.QN("description", key);
                            if (!flag)
                            {
                                this.context.aa("description", (string)value);
                            }
                        }
                    }
                }
            }
            // type is taken from entry.B once, after every key has been scanned, and FL then emits
            // the row.
            this.context.aa("type", entry.B);
            this.context.FL();
        }
    }

}
