/*
 * Prepares an attachment request for one list item and emits rows through the gY callback. Exec
 * resolves the list, with library as a substitute, plus ListDisplayName and itemId. It throws
 * error 07007 when a list or item id is missing, then configures a VqT client and runs nX and b
 * under the usual VqM error handling. gY reads the fields that Exec set, so it depends on Exec
 * having run first on the same instance. It also takes url and name from the output item's "."
 * attribute.
 */
using System;
using dwo240f;

namespace dwo240f
{
    using DNf = MelmeTro.RSBException;
    using J = MelmeTro.RSBOperation;
    using MB = MelmeTro.RSBContext;
    using MU = MelmeTro.RSBItem;

    internal class VOC : J, WA
    {
        string list;
        string ListDisplayName;
        string itemId;
        string url;
        string name;

        public void Exec(MB context)
        {
            // get the name and value of the individual inputs
            list = context.GetInput("list");

            // this parameter is only here because of ODBC and will enable the method to find the correct
            // https://sharepoint/_vti_bin/_api/webs('{0}')/lists(guid'{1}')/... 
            // this value will come from ListDisplayName or directly prompted as Name
            ListDisplayName = LA.LU(context.GetInput("ListDisplayName"), list);


            if (LA.Gh(list))
            {
                list = context.GetInput("library"); //library를 지정했을경우 list와 동일하게 처리
            }

            itemId = context.GetInput("itemid");

            // ensure the required parameters are set
            if (LA.Gh(list) || LA.Gh(itemId))
            {
                throw new DNf("07007", "SharePointException",
                    VAB.U("Both a List and an ItemId must be specified to return Attachments."));
            }

            VqT client = new VqT(this);
            VqM.y(context, client);

            if (LA.R())
            {
                LA.TL(context, null);
                client.ss("UsePlatformHTTPClient=true");
            }

            client.p(list);
            string cookies = client.ss("HttpCookies");
            if (!LA.Gh(cookies))
            {
                client.ss("HttpCookies=" + cookies);
            }

            try
            {
                client.nX(this);
                client.b(itemId);
            }
            catch (VqD ex)
            {
                // A VqD is reported and not rethrown, so Exec still reaches VqM.w. A rethrown DNf
                // skips VqM.w.
                VqM.y(context, client, ex);
                VqM.m(context, ex);
            }
            catch (DNf e)
            {
                VqM.y(context, client, e);
                throw;
            }
            VqM.w(context, client);
        }

        public String Info()
        {
            // Info returns whatever the virtual p returns; here that is an empty string, and a
            // subclass can override p to change it.
            string info = p();
            return info;
        }

        protected internal virtual string p()
        {
            string info = "";
            return info;
        }

        protected internal virtual string a()
        {
            string info = "";
            return info;
        }


        public void gY(MB context)
        {
            MU item = context.GetOutputItem();
            item.SetAttr("list", list);
            item.SetAttr("ListDisplayName", ListDisplayName);
            item.SetAttr("itemid", itemId);
            // SetUrl must run before the url and name attributes are written, because it assigns
            // both fields.
            SetUrl(item.GetAttr("."));
            item.SetAttr("url", url);
            item.SetAttr("name", name);
            context.PushItem();
        }

        private void SetUrl(String value)
        {
            // set the item name
            url = value;
            // url is always overwritten, but name changes only when LA.Gh rejects the value;
            // otherwise it keeps the name from an earlier gY call.
            if (!LA.Gh(value))
            {
                String[] parts = LA.NS(value, "/");
                name = parts[parts.Length - 1];
            }
        }
    }
}
