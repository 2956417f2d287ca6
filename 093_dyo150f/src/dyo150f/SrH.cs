/*
 * Replays a saved feed from a cache. The base URL and the feed name are joined into one location.
 * A memory location is read from the request's in-memory store, and a disk location is read
 * through an SPj cache file; the stored entries are then pushed back into the request. The first
 * stored entry becomes the feed-level info, and every later entry is emitted as an item through
 * request.iV. JO reads feedName when it is called, so qV must run first if a feed name is needed.
 * Unknown locations and missing feeds raise Srj, and qf never returns metadata.
 */
using System;
namespace dyo150f
{
    internal sealed class SrH : Sri
    {
        private string url;
        private string feedName = "";
        private string baseUrl = "";

        public SrH(string frm)
        {
            this.baseUrl = frm;
        }

        public void qV(string frm)
        {
            this.feedName = frm;

        }

        public void JO(SiM request, bool debug)
        {

            // Plain concatenation with no separator added, so baseUrl must end exactly where the
            // feed name begins.
            url = this.baseUrl + this.feedName;
            SPj cacheFile = null;
            SbO entries = null;
            string path = "";
            int mode = 0;
            // Both prefixes are searched anywhere in the URL, not only at its start, and the
            // memory check runs first, so a URL containing both is treated as a memory location.
            if (url.IndexOf("rsbcache://local/mem/") != -1)
            {
                // Memory cache
                entries = (SbO)request.bny.o(url);
            }
            else if (url.IndexOf("rsbcache://local/disk/") != -1)
            {
                // Disk cache
                path = Sun.E(url, "rsbcache://local/disk/".Length);
                mode = SPj.bmu;
                cacheFile = new SPj((string)request.S.v(), Stg.Xo(path));
                cacheFile.d = mode;
                cacheFile.S = SPj.I;
                cacheFile.D(request);
                entries = cacheFile.D();
            }
            else
            {
                // illegal location
                throw new Srj("rsb:saved_feed", "The URL specified '" + url + "', is not a valid MelmeTro saved feed URL.");
            }

            //to resend the output
            if (entries != null)
            {
                // An empty list writes nothing and raises no error. Example: three stored entries
                // put entry 0 into feedInfo and emit entries 1 and 2 as two items.
                if (entries.w() > 0)
                {
                    SPr feedInfo = request.G();
                    SPr item = request.n();
                    feedInfo.JI((SPr)entries.n(0), true);
                    for (int i = 1; i < entries.w(); i++)
                    {
                        SPr element = (SPr)entries.n(i);
                        // The same item object is reused for every entry; Nq("*") runs on it
                        // before each merge.
                        item.Nq("*");
                        item.JI(element, true);
                        request.iV(item);
                    }
                }
            }
            else
            {
                throw new Srj("rsb:saved_feed", "The feed '" + url +
                        "' is not one of the saved feeds.");
            }
        }

        public Sig qf(SiM request)
        {
            throw new Srj("info_not_available", "Info is not available for cached calls.");
        }
    }
}
