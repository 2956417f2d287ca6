/*
 * Runs a search as a server-side job and pages through its results. When DK.cr holds for
 * rows@next, fK reuses a cached job whose wJJ key matches the query and has enough time left, or
 * else creates one through wJl.P and caches its key. It then stores the job id under sid and hands
 * 0 to the page provider. On later calls it reads sid back, works out the offset, trims the page
 * to the query's limit, and fetches that slice through wJl.y with itself as the row handler, so il
 * writes the job id into each row. LoadMaxPageSize first lowers the page size e to the server's
 * reported maximum.
 */
using System;
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJX : wKa, evdefen.odbc.core.oS, hhE
    {
        private string jobId;

        public string iU()
        {
            string result = "";
            return result;
        }

        public void fK(RoP context)
        {
            this.Kl(context);
            ddi.DD("transform:tableName", ((wKX)this).u);
            // Must run before e is read below, because it may lower e.
            this.LoadMaxPageSize();
            string nextPage = context.nn("rows@next");
            hEE pageProvider = (hEE)context.ng("pageprovider");
            hnf query = j.x();
            int limit = query.u();
            ddi.DD("OTHER:TABLEPATH", XS.y(context, ((hfX)query).c(), true).te("OTHER:TABLEPATH"));
            if (DK.cr(nextPage))
            {
                // A jobid from XS.Gt is used as it is; the cache lookup and job creation run only
                // when DK.cr holds for it.
                string sid = XS.Gt(j.u().qm(), "jobid");
                if (DK.cr(sid))
                {
                    ddr.d();
                    wwc parameters = ddr.P();
                    string search = (string)parameters.I("search");
                    // The timeout is multiplied by 1000 to match the units of a job's expiry, so a
                    // cached job is reused only with more than that left. For example, a timeout
                    // of 60 needs an expiry more than 60000 ahead.
                    long timeout = DK.cc(ddi.la("timeout"), 60L);
                    hmY<wJJ> cached = GetCachedSearches();
                    wJJ match = wJJ.YW(wJJ.w(query, search), cached, timeout * 1000L);
                    wJl job;
                    if (match != null)
                    {
                        job = new wJl(((wKX)this).y, ddi, (wnD)(object)ddn, match.u());
                    }
                    else
                    {
                        job = wJl.P(((wKX)this).y, ddi, (wnD)(object)ddn, parameters);
                        // Only newly created jobs are added to the cache; a reused match is
                        // already in it.
                        cached.Add(wJJ.Yi(query, search, job));
                    }

                    sid = job.N();
                }

                wBY.c(wBY.c(context), "sid", (object)sid);
                if (pageProvider is hUh)
                {
                    ((hUh)(object)pageProvider).L(e);
                }

                // The values handed to vR (0 here, offset + received later) are what GetOffset
                // parses back into an offset.
                pageProvider.vR("0");
            }
            else
            {
                jobId = (string)wBY.L(wBY.c(context), "sid");
                int offset = GetOffset(pageProvider, nextPage);
                // Stops once the offset reaches a positive limit. For example, limit 100 and
                // offset 100 returns without a request, while a limit of 0 or less puts no cap
                // here.
                if (limit > 0 && limit <= offset)
                {
                    return;
                }

                ((wKX)this).y.Kf().lW(true);
                ((wKX)this).y.Kf().DD("JobId", "");
                int count = e;
                // Shrinks the last page so no more than limit rows are read in total. For example,
                // limit 250, offset 200 and e 100 give count 50.
                if (limit > 0 && limit - offset < count)
                {
                    count = limit - offset;
                }

                int received = new wJl(((wKX)this).y, ddi, (wnD)(object)ddn, jobId).y(this, count, offset);
                if (received > 0)
                {
                    XS.GI((wwc)(object)context.Kf().Kn(), wnS.k(((wKX)this).T, ddr));
                }

                // A new marker is set only when a full page of e rows came back; a shorter page
                // sets none here.
                if (received == e)
                {
                    pageProvider.vR(DK.cu(offset + received));
                }
            }
        }

        /// <summary>
        /// Called by wJl for each fetched row; the job id is written into the row before y.KD()
        /// runs.
        /// </summary>
        public void il(wSl row)
        {
            row.DD("JobId", jobId);
            ((wKX)this).y.KD();
        }

        /// <summary>
        /// The page provider's type decides how nextPage is parsed: hUh.s for hUh providers,
        /// otherwise DK.cb with 0 as its fallback argument.
        /// </summary>
        private int GetOffset(hEE pageProvider, string nextPage)
        {
            if (pageProvider is hUh)
            {
                return hUh.s(nextPage, null);
            }
            else
            {
                return DK.cb(nextPage, 0);
            }
        }

        /// <summary>
        /// Fetches the server's max result rows once per store, using a check, then a lock on the
        /// object y.ng("connection") returns, then a second check. The second check stops a thread
        /// that waited on the lock from fetching again. Any exception stores 50000 instead.
        /// Afterwards e is lowered only if it is larger; for example, e 100000 with a maximum of
        /// 50000 sets both e and PageSize to 50000.
        /// </summary>
        private void LoadMaxPageSize()
        {
            hEK store = wBY.b(((wKX)this).y);
            if (store.WK(MaxPageSizeKey) == null)
            {
                lock (((wKX)this).y.ng("connection"))
                {
                    if (store.WK(MaxPageSizeKey) == null)
                    {
                        wSl request = ((wKX)this).y.KW();
                        DK.Rt(ddi, request, false);
                        request.DD("requesttype", "GET");
                        wnD provider = new wnD();
                        provider.N("raw");
                        request.DD("url", L + "services/properties/limits/restapi/maxresultrows");
                        string value;
                        try
                        {
                            wSl[] rows = ((wKX)this).y.Wn(provider, request);
                            value = rows[0].la("response").Trim();
                        }
                        catch (System.Exception)
                        {
                            value = "50000";
                        }

                        wBY.c(store, MaxPageSizeKey, value);
                    }
                }
            }

            int maxPageSize = DK.cb((string)wBY.L(store, MaxPageSizeKey), 50000);
            if (maxPageSize < e)
            {
                e = maxPageSize;
                ddi.DD("PageSize", "" + maxPageSize);
            }
        }

        /// <summary>
        /// Gets the cache list stored on y under cached_searches, or creates and stores it, then
        /// purges expired entries on every access before returning it.
        /// </summary>
        private hmY<wJJ> GetCachedSearches()
        {
            object stored = wBY.H(((wKX)this).y, "cached_searches");
            hmY<wJJ> searches;
            if (stored == null)
            {
                searches = new hmY<wJJ>();
                wBY.b(((wKX)this).y, "cached_searches", (object)searches);
            }
            else
            {
                searches = (hmY<wJJ>)stored;
            }

            wJJ.w(searches);
            return searches;
        }

        private static readonly string MaxPageSizeKey = "max_pagesize";
    }
}
