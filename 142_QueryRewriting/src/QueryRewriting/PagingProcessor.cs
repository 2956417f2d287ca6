/*
 * Keyset paging: counts the rows and remembers the key value of the last processed row. On
 * Complete it rewrites the request's "url" so that the UrlParam parameter carries that value, and
 * hands the new url to the "pageprovider" object's qk. NeedsMoreRows stays true only while at
 * least one row has been seen and the row count has reached the page size, and never in single-row
 * mode.
 */
using System;

namespace QueryRewriting
{
    internal class PagingProcessor : RowProcessorBase
    {
        private static string pageSizeKey = "transform:pageSize";
        private string lastKeyValue;
        private string keyAttribute;
        private string urlParam;
        private int pageSize;
        internal bool hasMorePages = true;
        private int rowCount;
        private bool isSingleRow;

        public PagingProcessor()
        {
        }
        
        public override void Start(ImportRequest request)
        {
            // KeyAttr falls back to "Id".
            keyAttribute = ImportHelpers.Ce(request.WG("KeyAttr"), "Id");
            urlParam = request.WG("UrlParam");
            rowCount = 0;
            // The page size falls back to -1 when "transform:pageSize" gives none.
            pageSize = ImportHelpers.Cq(request.WG(pageSizeKey), -1);
            isSingleRow = ImportHelpers.CN(request.WG("isSingleRow"), false);
            hasMorePages = !isSingleRow;
        }

        public override void ObserveRow(ImportRecord row)
        {
            rowCount++;
            // A page as large as the page size implies another may follow; with the default -1
            // this is always true unless a single row was requested.
            hasMorePages = !isSingleRow && rowCount >= pageSize;
        }

        public override void ProcessRow(ImportRecord row)
        {
            // Overwritten for every row, so only the last row's key reaches Complete.
            lastKeyValue = row.pq(keyAttribute);
        }

        public override void Complete(ImportRequest request)
        {
            string url = request.WG("url");
            // With no key value, the url stays as it is and the page provider is not called.
            if (!ImportHelpers.dG(lastKeyValue))
            {
                string paramPrefix = "&" + urlParam + "=";
                // Only a match preceded by "&" at an index above 0 counts; a parameter placed
                // right after "?" falls to the append branch.
                int index = url.IndexOf(paramPrefix);
                string nextUrl;
                if (index > 0)
                {
                    nextUrl = StringHelper.i(url, 0, index + paramPrefix.Length) + lastKeyValue;
                }
                else
                {
                    // Example: url "a?x=1", UrlParam "after" and last key 9 give "a?x=1&after=9".
                    nextUrl = url + paramPrefix + lastKeyValue;
                }
                ((PageProvider) request.Wl("pageprovider")).qk(nextUrl);
            }
        }

        public override bool NeedsMoreRows()
        {
            // A page with no rows ends paging, whatever hasMorePages says.
            bool result = hasMorePages && rowCount > 0;
            return result;
        }
    }
}
