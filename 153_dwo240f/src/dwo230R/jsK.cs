/*
 * Lists storage buckets for a region. Exec copies the input into a request item and sets it up as
 * an XML GET with one row per Bucket element, plus owner id and display name. It then runs jsT
 * with this as callback. FireItem runs for each returned item, adds LocationConstraint through
 * jsm.o when present, and pushes to the saved context.
 */
using MelmeTro;

namespace dwo230R
{
    internal class jsK : RSBOperation, RSBCallback
    {
        /// <summary>
        /// Saved by Exec so FireItem, called back later through jsT, can push rows.
        /// </summary>
        private RSBContext currentContext;

        public string Info()
        {
            string s = null;
            return s;
        }

        public void Exec(RSBContext context)
        {
            this.currentContext = context;
            RSBItem item = context.CreateItem();
            KK.BU(context.GetInputItem(), item, false);
            string region = KK.Rx(item.GetAttr("Region"), "us-south");

            item.SetAttr("requesttype", "get");
            item.SetAttr("url", jsm.o(region, "", "", "?extended"));
            item.SetAttr("defaultcontenttype", "xml");
            item.SetAttr("repeatelementxpath", "/ListAllMyBucketsResult/Buckets/Bucket");
            // Each elementname# is set just before its elementpath#, and the two owner pairs keep
            // that order.
            item.SetAttr("elementname#", "ownerid");
            item.SetAttr("elementpath#", "/ListAllMyBucketsResult/Owner/ID");

            item.SetAttr("elementname#", "ownerdisplayname");
            item.SetAttr("elementpath#", "/ListAllMyBucketsResult/Owner/DisplayName");

            context.Call(new jsT(),item, this);
        }

        public void FireItem(RSBItem item)
        {
            string val = item.GetAttr("LocationConstraint");
            if (val != null)
	            this.currentContext.SetOutput("LocationConstraint", jsm.o(val));
	            
             this.currentContext.PushItem();
        }
    }
}
