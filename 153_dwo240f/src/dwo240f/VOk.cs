/*
 * Fetches the member of a SharePoint role assignment and emits its id, login name, title,
 * description and type. Exec builds a VAh helper around a VAY that calls back into this object.
 * Exec uses the memberdeferred URI when one is given. Otherwise it builds a list-level or
 * item-level roleassignments URI from listname, principalId and the optional itemid. It then sends
 * a GET and afterwards throws any error held by the VAY. fP writes through the context field,
 * which Exec assigns first.
 */
using System;

namespace dwo240f
{
    using DNf = MelmeTro.RSBException;
    using IH = MelmeTro.RSBContext;
    using J = MelmeTro.RSBOperation;

    internal class VOk : J, VOM
    {
        IH context;

        public void Exec(IH context)
        {
            this.context = context;
            VAY listType = new VAY(this, true);
            VAh sharePointHelper = new VAh(context, listType);
            sharePointHelper.U();

            // let us try to figure out whether it is list or item contribution id
            string memberDeferredUri = context.GetInput("memberdeferred");
            // A memberdeferred URI is used as is, and listname, itemid and principalId are then
            // neither read nor checked.
            if (LA.Gh(memberDeferredUri))
            {
                string listName = context.GetInput("listname");
                string itemId = context.GetInput("itemid");
                string principalId = context.GetInput("principalId");

                if (LA.Gh(listName))
                {
                    throw VAB.y("SharePointException", "An list name must be specified.");
                }
                if (LA.Gh(principalId))
                {
                    throw VAB.y("SharePointException", "An RoleAssignment principal id must be specified.");
                }

                // Without itemid, {0} and {1} take the list name and principal id and the URI
                // targets the list's role assignments. With itemid, three values fill {0} to {2}
                // and the URI targets that item. All values pass through sharePointHelper.fZ
                // first.
                if (LA.Gh(itemId))
                {
                    string query = sharePointHelper.e() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/member";
                    memberDeferredUri = LA.EV(query, sharePointHelper.fZ(new string[] { listName, principalId }));
                }
                else
                {
                    string query = sharePointHelper.e() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/member";
                    memberDeferredUri = LA.EV(query, sharePointHelper.fZ(new string[] { listName, itemId, principalId }));
                }
            }

            sharePointHelper.i(context, memberDeferredUri, "GET", null);

            // The error is checked only after the GET call returns; a non-null value is thrown
            // here.
            if (listType.b() != null)
            {
                throw listType.b();
            }
        }

        public String Info()
        {
            string info = "";
            return info;
        }

        public void fP(VAX entry)
        {
            for (int i = 0; i < entry.d.m(); i++)
            {
                string nodeName = (string)entry.d.m(i);
                Object content = entry.v.m(i);
                // Only these four node names are written, and any other name is skipped. The type
                // output is set from entry.q for every entry, and one item is pushed per entry.
                if (LA.NL("id", nodeName))
                {
                    context.SetOutput("id", (String)content);
                }
                else if (LA.NL("loginname", nodeName))
                {
                    context.SetOutput("loginname", (String)content);
                }
                else if (LA.NL("title", nodeName))
                {
                    context.SetOutput("title", (String)content);
                }
                else if (LA.NL("description", nodeName))
                {
                    context.SetOutput("description", (String)content);
                }

            }
            context.SetOutput("type", entry.q);
            context.PushItem();
        }
    }
}
