/*
 * Runs a query through the /queries endpoint of ProjectId. It writes a queryRequest JSON with the
 * query text, an optional maxResults, the default dataset and timeoutMs, adds a pageToken
 * parameter to the URL when one is given, and sends the body as application/json. No table is
 * built here: sOAP.i(this) and E(this) hand this instance to the request and to the base class.
 * After s() returns, any exception held in U is rethrown so it goes through the same catch as a
 * failed request.
 */
namespace dbo150d
{
using System;
using System.Windows.Forms;
using Conversion = Microsoft.VisualBasic.CompilerServices.Conversions;
using Microsoft.VisualBasic.CompilerServices;
using dbg150d;
using dbx150d;
using serr150d;
using dbtr150d;
using dbtr150d.RestClient;
using tsp150d;
using tbut150d;
using tsdc150d;

    /*
     * QueryOperation - runs a synchronous Google BigQuery query page by page
     */
    internal class QueryOperation : tNt, va
    {
        /// <summary>
        /// Besides Query and DatasetId, the info block documents a Timeout in seconds with a stated
        /// default of 10, the same number JF passes as the fallback for timeoutMs.
        /// </summary>
        public string CS()
        {
            tXI sb = new tXI();

            sb.hL("<rsb:info                      desc='Lists all the Datasets for the specified Project.' >");
            sb.hL(tNt.i);
            sb.hL(tNt.n);
            sb.hL(tNt.ccp);
            sb.hL(tNt.S);
            sb.hL(tNt.C);
            sb.hL("<input name='ProjectId'        desc='Project ID of the datasets to be listed.' required='true' />");
            sb.hL("<input name='DatasetId'        desc='Dataset ID of the project to list tables of.' required='true' />");
            sb.hL("<input name='Timeout'          desc='The timeout to wait for the query to complete in seconds. default='10' />");
            sb.hL("<input name='Query'            desc='The query to submit to Google BigQuery.' required='true'/>");

            sb.hL("</rsb:info>");

            return sb.ToString();
        }

        public void JF(tuN N0)
        {
            tPk sOAP;

            N = N0;

            string szProjectId = taZ.fj(N.hX("ProjectId"), "");
            string szBQMethod = "/queries";
            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");

            /* JSON Request Body */
            tXI JSONRequest = new tXI();

            JSONRequest.hL("{\n");
            JSONRequest.hL("  \"kind\": \"bigquery#queryRequest\",\n");
            JSONRequest.hL("  \"query\": \"" + N.hX("Query") + "\",\n");

            // maxResults is written only when given, and without quotes, so it must already be
            // numeric text; when it is absent the key is left out and the defaultDataset lines
            // follow directly.
            bool notEmptyMaxResults = !taZ.Vw(N.hX("MaxResults"));
            if (notEmptyMaxResults)
            {
                JSONRequest.hL("  \"maxResults\": " + N.hX("MaxResults") + ",\n");
            }

            JSONRequest.hL("  \"defaultDataset\": {\n");
            JSONRequest.hL("    \"datasetId\": \"" + N.hX("DatasetId") + "\",\n");
            JSONRequest.hL("    \"projectId\": \"" + N.hX("ProjectId") + "\"\n");
            JSONRequest.hL("  },\n");
            // timeoutMs is the Timeout value times 1000, so Timeout 25 gives 25000; the 10 passed
            // to taZ.fv is the fallback argument.
            JSONRequest.hL("  \"timeoutMs\": " + (taZ.fv(N.hX("Timeout"), 10) * 1000) + "\n");

            JSONRequest.hL("}");

            /*
             * REST request steps:
             */

            /* 1) URI */

            tXq<string> QueryParamsArrayList = new tXq<string>();
            // This stays empty unless a pageToken is present, in which case it becomes "?"
            // followed by "pageToken=" and the token passed through taZ.VA; further entries would
            // be joined with "&".
            string QueryParamsString = "";

            bool hasPageToken = !taZ.Vw(N.hX("pageToken"));
            if (hasPageToken)
            {
                QueryParamsArrayList.Add("pageToken=" + taZ.VA(N.hX("pageToken")));
            }

            /* Append query */
            bool hasQueryParams = QueryParamsArrayList.o() > 0;
            if (hasQueryParams)
            {
                QueryParamsString += "?";

                for (int iLoop0 = 0; iLoop0 < QueryParamsArrayList.o(); iLoop0++)
                {
                    bool isNotFirst = iLoop0 > 0;
                    if (isNotFirst)
                    {
                        QueryParamsString += "&";
                    }
                    QueryParamsString += QueryParamsArrayList.l(iLoop0);
                }
            }

            E(this);

            /* If page token is set, we select a new page */
            if (hasPageToken)
            {
                // ccr is set to false only when a pageToken was supplied, and this happens after
                // E(this); on a first call it keeps whatever value it had.
                ccr = false;
            }

            sOAP = new tPk(N.rJ());

            /* We use QueryParamsString to modify the default method call */
            sOAP.s(tNt.k + szProjectId + szBQMethod + QueryParamsString);

            sOAP.x("Bearer " + szOAuthAccessToken);

            sOAP.G("application/json");

            /* Set ourselves as the container for results */
            sOAP.i(this);

            /* 6) Get URI Results */
            try
            {
                sOAP.k(JSONRequest.ToString());
                sOAP.s();

                // U is checked only after s() has finished, so an exception left there is rethrown
                // into the catch below and reported with sOAP.H() like a request failure.
                if (U != null)
                    throw U;
            }
            catch (Exception ex)
            {
                s(sOAP.H(), ex);
            }
            finally
            {
                if (sOAP.R() == false)
                    sOAP.x();
            }
        }
    }
}
