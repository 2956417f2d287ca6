/*
 * Returns the views of one list. HQ requires a list input. If a viewid is given, it loads that
 * single view into the SuG client and adds the client itself to views. Otherwise it calls
 * client.i(). sW builds a separate SuG from each view it is given, stamps it with the stored list
 * name and appends it to views. sL turns the current row into output columns. Because listName
 * lives in a field, HQ must run before sW or sL for them to carry the right list.
 */
using cefs;
using System;
using System.Collections.Generic;

namespace rxo220u
{
    internal class SGB : fV, Sfp, St
    {

        private cef context;


        public void HQ(cef context)
        {
            this.context = context;
            // Stored in a field so that sW and sL can put the list name on every view and row they
            // produce.
            this.listName = context.kc("list");
            string viewId = context.kc("viewid");
            bool flag = !pO.YF(this.listName);
            if (!flag)
            {
                // A missing list fails with code "07007" before any client is created or any
                // request is made.
                throw new cpS("07007", "SharePointException", SGd.n("The List must be specified to return Views.", new object[0]));
            }
            SuG client = new SuG(this);
            SuB.G(context, client);
            // When pO.S() is true, pO.rA runs and the client gets the UsePlatformHTTPClient=true
            // option before any request.
            flag = !pO.S();
            if (!flag)
            {
                pO.rA(context, null);
                client.mQ("UsePlatformHTTPClient=true");
            }
            try
            {
                ((SuS)client).mx(this);
                client.G(this.listName);
                // If a viewid is present, it is set with O, then x() runs, and the client object
                // itself becomes the single entry in views.
                flag = pO.YF(viewId);
                if (!flag)
                {
                    client.O(viewId);
                    client.x();
                    this.views.Add(client);
                }
                else
                {
                    // This repeats the list check from the top of HQ. With listName unchanged
                    // since then, the else path runs client.i().
                    flag = pO.YF(this.listName);
                    if (!flag)
                    {
                        client.i();
                    }
                }
                SuB.q(context, client);
            }
            catch (Exception error)
            {
                SuB.m(context, client, error);
                SuB.p(context, error);
            }
        }

        public string yg()
        {
            string description = "";

            return description;
        }

        public void ev(int code, string message)
        {
        }

        public void sW(string viewId, string displayName, string url, string type, bool isDefault)
        {
            // Each call creates its own SuG, so every reported view is a distinct object in views
            // rather than the shared client.
            SuG view = new SuG();
            view.O(viewId);
            view.S(displayName);
            view.i(url);
            view.j(isDefault);
            view.G(this.listName);
            this.views.Add(view);
        }

        public void sL(cef context)
        {
            cOA row = context.Jg();
            // defaultview goes through pO.QH with false as its second argument, and the result is
            // written as its string form.
            context.aa("IsDefault", string.Concat(pO.QH(row.MH("defaultview"), false)));
            context.aa("list", this.listName);
            context.aa("viewid", row.MH("name"));
            context.aa("name", row.MH("displayname"));
            // fields and query are written only when pO.YF rejects the row's value, so rows
            // without them leave those columns unset.
            bool flag = pO.YF(row.MH("viewfields"));
            if (!flag)
            {
                context.aa("fields", row.MH("viewfields"));
            }
            flag = pO.YF(row.MH("query"));
            if (!flag)
            {
                context.aa("query", row.MH("query"));
            }
            context.FL();
        }

        /// <summary>
        /// Collects the SuG views added by HQ's single-view path and by sW.
        /// </summary>
        private cup views = new cup();
        private string listName = "";
    }
}
