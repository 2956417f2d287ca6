/*
 * Pushes one output row per version item for a list item. Exec reads versionfieldname, listid and
 * itemid, stops early when there are no fieldName inputs, and has the VqT client built around this
 * object fetch the items through w. It then copies each entry of client.M to the output item,
 * first copying its versionfieldname attribute into _uiversionstring. A VqD error is reported
 * through VqM and the output loop still runs, while a DNf is rethrown.
 */
using dwo240f;

namespace dwo240f
{
    using DNf = MelmeTro.RSBException;
    using J = MelmeTro.RSBOperation;
    using MB = MelmeTro.RSBContext;
    using MU = MelmeTro.RSBItem;

    internal class VOB : J, VWu
    {
        private MB context;
        private JAM<string> versions = new JAM<string>();
        private string versionFieldName = null;

        public void Exec(MB context)
        {
            this.context = context;
            VqT client = new VqT(this);
            VqM.y(context, client);
            if (LA.R())
            {
                LA.TL(context, null);
                client.ss("UsePlatformHTTPClient=true");
            }
            string versionfieldname = context.GetInput("versionfieldname");
            string listId = context.GetInput("listid");
            string itemid = context.GetInput("itemid");

            // verion fields to be retrieved
            int selectColumnLength = context.GetInputCount("fieldName");
            // A zero or negative count of fieldName inputs ends Exec before any request is made,
            // so nothing is pushed.
            if (selectColumnLength <= 0)
            {
                return;
            }

            try
            {
                // get all Item Versions by list id and item id
                versions.Clear();
                versionFieldName = versionfieldname;
                client.w(listId, itemid, versionfieldname);
            }
            catch (VqD ex)
            {
                // The VqD is reported and not rethrown, so the loop below still runs over whatever
                // client.M holds.
                VqM.y(context, client, ex);
                VqM.m(context, ex);
            }
            catch (DNf e)
            {
                VqM.y(context, client, e);
                throw;
            }

            for (int i = 0; i < client.M.Lq(); i++)
            {
                string versionlabel = client.M.EN(i).GetAttr(versionfieldname);
                // The label is copied into _uiversionstring only when LA.Gh returns false;
                // otherwise the item keeps its existing attribute.
                if(!LA.Gh(versionlabel))
                {
                    client.M.EN(i).SetAttr("_uiversionstring", versionlabel);
                }

                // Each entry is copied into the output item before PushItem, so client.M and the
                // output rows match one to one.
                context.GetOutputItem().UseVectorItem(true);
                context.GetOutputItem().CopyFrom(client.M.EN(i));
                context.PushItem();
            }
        }

        public string Info()
        {
            string info = null;
            return info;
        }

        /// <summary>
        /// fk, Lu and Jg have empty bodies, so a call to any of them has no effect on this class.
        /// </summary>
        public void fk(string value)
        {
        }

        public void Lu(int index, string name)
        {
        }

        public void Jg(int index, string name, string value, string type)
        {
        }

    }
}
