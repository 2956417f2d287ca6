/*
 * Lists the entity sets and singletons of an OData service as rows of name, href and kind. vs runs
 * L and then nY. nY passes a handler and the attributes in n to context.KO, with this object as
 * the receiver, and vn collects each item into e. nY then filters e and emits the matching items
 * through AddItem. The flag d picks the handler, the attribute names read from each item and the
 * way each href is built.
 */
using System;
namespace cx160D
{
    class FNT : FNy, cr, vP
    {
        public void vs(Fia context)
        {
            L(context);
            nY(context);
        }
        public void nY(Fia context)
        {
            // FmF is used when d is false, and Fvb replaces it when d is true.
            cr handler = new FmF();
            bool check = !d;
            if (!check)
            {
                handler = new Fvb();
            }
            context.KO(handler, n, this);
            // The base url is made to end in a slash so that entity set names can be appended
            // directly; for example "svc" becomes "svc/".
            string url = n.GetAttr("url");
            check = url.EndsWith("/");
            if (!check)
            {
                url += "/";
            }
            for (int index = 0; index < e.d(); index++)
            {
                Fxq item = (Fxq)e.I(index);
                // Items are skipped when FKy.Ov is true for the kind, or when the kind is anything
                // other than exactly "EntitySet" or "Singleton". The match is case-sensitive.
                string kind = d ? item.GetAttr("entitykind") : item.GetAttr("kind");
                check = FKy.Ov(kind) || !kind.Equals("EntitySet") && !kind.Equals("Singleton");
                if (!check)
                {
                    check = !d;
                    if (!check)
                    {
                        // When d is true, the href is built from the entity set name, so "People"
                        // gives "svc/People".
                        AddItem(item.GetAttr("entityset"), url + item.GetAttr("entityset"), kind);
                    }
                    else
                    {
                        AddItem(item.GetAttr("name"), item.GetAttr("href"), kind);
                    }
                }
            }
        }
        public string iY()
        {
            FDx info = new FDx();
            info.jO("<rsb:info                     desc='Lists the entities in OData.'>");
            info.jO("<input name='*'               desc='There may be several inputs.' />");
            info.jO("<output name='name'     desc='The name of the item.' />");
            info.jO("<output name='href'     desc='The URL to the item.' />");
            info.jO("<output name='kind'     desc='The kind of item.' />");
            info.jO("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        /// <summary>
        /// Each uw call sets one output value on cki, and sn is called after all three are set.
        /// </summary>
        private void AddItem(string name, string href, string kind)
        {
            cki.uw("name", name);
            cki.uw("href", href);
            cki.uw("kind", kind);
            cki.sn();
        }
        /// <summary>
        /// KO calls this back for each item it produces, and each item is appended to e for the
        /// loop in nY.
        /// </summary>
        public void vn(Fxq item)
        {
            e.Add((object)item);
        }
        protected internal bool d = false;
        protected internal FoJ e = new FoJ();
    }
}
