/*
 * Reads the role assignments of a list, or of one item in it, through a REST GET. HQ builds an SGI
 * handler around itself and an SGR request over the context. It composes a
 * getbytitle(...)/roleassignments URL from the listname and itemid inputs, sends it, and throws
 * any error the handler holds afterwards. BW writes one row per entry it is given: the
 * principalid, plus the X values of the member and roledefinitionbindings entries, which go into
 * columns ending in "deferred".
 */
using cefs;

namespace rxo220u
{
    internal class SOO : fV, SOp
    {

        private cef context;

        public void HQ(cef context)
        {

            // Stored before the request so that BW, which has no context parameter, can write rows
            // into it.
            this.context = context;

            SGI handler = new SGI(this, false);
            SGR request = new SGR(context, handler);
            // q() runs before request.T() is read to build the URL.
            request.q();
            string listName = context.kc("listname");
            string itemId = context.kc("itemid");
            bool flag = !pO.YF(listName);
            if (!flag)
            {
                throw SGd.R("SharePointException", "An list name must be specified.", new object[0]);
            }
            // With no itemid the URL addresses the list. With an itemid it addresses that item.
            // For list Tasks and item 7, the item format is
            // .../lists/getbytitle('{0}')/items('{1}')/roleassignments, with {0} and {1} filled
            // from request.Y's result for those values.
            flag = !pO.YF(itemId);
            string url;
            string[] args;
            if (!flag)
            {
                string format = request.T() + "/lists/getbytitle('{0}')/roleassignments";
                args = new string[1];
                args[0] = listName;
                url = pO.rr(format, request.Y(args));
            }
            else
            {
                string format = request.T() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments";
                args = new string[2];
                args[0] = listName;
                args[1] = itemId;
                url = pO.rr(format, request.Y(args));
            }
            request.Y(context, url, "GET", null);
            // The handler's error is checked only after the request returns, and it is thrown as
            // it stands.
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
            // than the three matched here are skipped.
            for (int index = 0; index < entry.u.O(); index++)
            {
                string key = (string)entry.u.C(index);
                object value = entry.n.C(index);
                bool flag = !pO.QN("principalid", key);
                if (!flag)
                {
                    this.context.aa("principalid", (string)value);
                }
                else
                {
                    flag = !pO.QN("member", key);
                    if (!flag)
                    {
                        // The member and roledefinitionbindings values are cast to SGe, and only
                        // their X is written. A value of another type makes the cast throw.
                        this.context.aa("memberdeferred", ((SGe)value).X);
                    }
                    else
                    {
                        flag = !pO.QN("roledefinitionbindings", key);
                        if (!flag)
                        {
                            this.context.aa("roledefinitionbindingsdeferred", ((SGe)value).X);
                        }
                    }
                }
            }
            // FL runs once per entry, after all of its keys have been scanned.
            this.context.FL();
        }


    }
}
