/*
 * Fetches a page of results for an existing query job from tNt.k + ProjectId + "/queries/" +
 * JobId, after checking that ProjectId, JobId and OAuthAccessToken are all present. The optional
 * pageToken, startIndex, maxResults and timeout inputs become URL parameters in that fixed order.
 * Like the query operation, it hands itself to the request and the base class and rethrows any
 * exception left in U instead of building a table itself. CS returns null.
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
     * QueryResultsOperation - gets the results of a Google BigQuery query job page by page
     */
    internal class QueryResultsOperation : tNt, va
    {
        public string CS()
        {
            return null;
        }

        public void JF(tuN N0)
        {
            tPk sOAP;

            N = N0;

            /*
             * To populate input variables
             *
             */
            /* Check if required fields exist (ProjectId, JobId, OAuthAccessToken) and return exception if not */
            bool hasProjectId = !taZ.Vw(N.hX("ProjectId"));
            // Each missing input raises a tuZ tagged GoogleBigQueryOpsGetQueryResultsJobs before
            // any URL is built, so no request is made without a project, job or token.
            if (!hasProjectId)
            {
                throw new tuZ("GoogleBigQueryOpsGetQueryResultsJobs", "You must specify the ProjectId for the Google BigQuery project you want to get results for.");
            }

            bool hasJobId = !taZ.Vw(N.hX("JobId"));
            if (!hasJobId)
            {
                throw new tuZ("GoogleBigQueryOpsGetQueryResultsJobs", "You must specify the JobId for the Google BigQuery job you want to get results for.");
            }

            bool hasOAuthAccessToken = !taZ.Vw(N.hX("OAuthAccessToken"));
            if (!hasOAuthAccessToken)
            {
                throw new tuZ("GoogleBigQueryOpsGetQueryResultsJobs", "You must specify the OAuthAccessToken to authenticate with Google BigQuery.");
            }

            /* Fill local variables with the method inputs */
            string szProjectId = taZ.fj(N.hX("ProjectId"), "");
            // The job id goes into the inherited field l and forms the last path segment, so JobId
            // "j9" with ProjectId "p1" gives tNt.k + "p1/queries/j9".
            l = taZ.fj(N.hX("JobId"), "");
            string szBQMethod = "/queries/";
            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");

            tXq<string> QueryParamsArrayList = new tXq<string>();
            string QueryParamsString = "";

            bool hasPageToken = !taZ.Vw(N.hX("pageToken"));
            if (hasPageToken)
            {
                QueryParamsArrayList.Add("pageToken=" + taZ.VA(N.hX("pageToken")));
            }

            bool hasStartIndex = !taZ.Vw(N.hX("startIndex"));
            if (hasStartIndex)
            {
                QueryParamsArrayList.Add("startIndex=" + taZ.VA(N.hX("startIndex")));
            }

            bool hasMaxResults = !taZ.Vw(N.hX("maxResults"));
            if (hasMaxResults)
            {
                QueryParamsArrayList.Add("maxResults=" + taZ.VA(N.hX("maxResults")));
            }

            bool hasTimeout = !taZ.Vw(N.hX("timeout"));
            if (hasTimeout)
            {
                // timeout is read in seconds and sent in milliseconds, so timeout 5 gives
                // timeoutMs=5000; 30 is the fallback argument given to taZ.fv.
                int timeoutMs = taZ.fv(N.hX("timeout"), 30) * 1000;
                QueryParamsArrayList.Add("timeoutMs=" + taZ.VA(taZ.Vq(timeoutMs)));
            }

            /* Append query */
            bool hasQueryParams = QueryParamsArrayList.o() > 0;
            if (hasQueryParams)
            {
                QueryParamsString += "?";

                // With pageToken and maxResults given, the loop yields "?", the pageToken entry,
                // "&" and the maxResults entry; the first entry never gets an "&" in front of it.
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

            /*
             * REST request steps:
             */

            /* 1) URI */
            sOAP = new tPk(N.rJ(), tNt.q(N));

            /* Append QueryParams to URI */
            sOAP.s(tNt.k + szProjectId + szBQMethod + l + QueryParamsString);

            sOAP.x("Bearer " + szOAuthAccessToken);

            /* Set ourselves as the container for results */
            sOAP.i(this);
            E(this);

            /* If page token is set, we select a new page */
            if (hasPageToken)
            {
                // ccr is cleared only when a pageToken was supplied, after E(this) has run.
                ccr = false;
            }

            /* 2) Get URI Results */
            try
            {
                sOAP.j();

                // An exception left in U once j() returns is rethrown here, so the catch reports
                // it together with sOAP.H().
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
