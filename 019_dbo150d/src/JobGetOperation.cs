/*
 * Fetches a single job by requesting tNt.k + ProjectId + "/jobs/" + JobId and passes the raw
 * response text to a tPF with no column map and the root path "/". The JobId is kept in the
 * inherited field l rather than in a local, so it stays on the instance after JF returns.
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
     * JobGetOperation - gets a Google BigQuery job by its JobId
     */
    internal class JobGetOperation : tNt, va
    {
        public string CS()
        {
            tXI sb = new tXI();

            sb.hL("<rsb:info                      desc='Lists all the Datasets for the specified Project.' >");
            sb.hL(tNt.i);
            sb.hL(tNt.n);
            sb.hL(tNt.C);
            sb.hL("<input name='ProjectId'        desc='Project ID of the datasets to be listed.' required='true' />");

            sb.hL("<input name='JobId'            desc='The JobId from the InsertJobs operation.' required='true'/>");

            sb.hL("</rsb:info>");

            return sb.ToString();
        }

        public void JF(tuN N0)
        {
            tPk sOAP;
            tPF dataTableTask;
            string jsonPart;

            N = N0;

            string szProjectId = taZ.fj(N.hX("ProjectId"), "");
            // l has to be set before the URL is built, so ProjectId "p1" and JobId "j9" give tNt.k
            // + "p1/jobs/j9".
            l = taZ.fj(N.hX("JobId"), "");
            string szBQMethod = "/jobs/";
            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");

            /*
             * REST request steps:
             */

            /* 1) URI */
            sOAP = new tPk(N.rJ());

            sOAP.s(tNt.k + szProjectId + szBQMethod + l);

            sOAP.x("Bearer " + szOAuthAccessToken);

            /* 2) Get URI Results */
            dataTableTask = new tPF(N);
            // The value is initialised here because the assignment inside try is not definite to
            // the compiler; if j() throws and the catch returns, tPF receives this empty string.
            jsonPart = "";

            try
            {
                jsonPart = sOAP.j();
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

            dataTableTask.H(jsonPart, null, "/", true);

        }
    }
}
