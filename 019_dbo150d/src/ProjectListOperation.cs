/*
 * Lists the projects for the supplied access token. The request goes to tNt.k alone, with no
 * project segment, and the text read back through sOAP.H() is passed to a tPF. Four list-level
 * fields, including totalitems, map to List_ columns, with /json/projects as the row path.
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
     * ProjectListOperation - lists the Google BigQuery projects of the authorized user
     */
    internal class ProjectListOperation : tNt, va
    {
        /// <summary>
        /// Unlike the dataset list, this info block omits tNt.C and declares NumericId and
        /// List_TotalItems among its outputs.
        /// </summary>
        public string CS()
        {
            tXI sb = new tXI();

            sb.hL("<rsb:info desc='Lists all the Projects for the user authorized by OAuthAccessToken.' >");
            sb.hL(tNt.i);
            sb.hL(tNt.n);
            sb.hL(tNt.ccp);
            sb.hL(tNt.S);

            sb.hL("<Output name='List_Kind'                  desc='The type of list.' />");
            sb.hL("<Output name='List_Etag'                  desc='A hash of the page results' />");
            sb.hL("<Output name='List_NextPageToken'         desc='A token to request the next page of results' />");

            sb.hL("<Output name='Kind'                       desc='The resource type.' />");
            sb.hL("<Output name='Id'                         desc='An opaque Id of this project.' />");
            sb.hL("<Output name='ProjectReference_ProjectId' desc='A unique reference to this project.' />");
            sb.hL("<Output name='FriendlyName'               desc='A descriptive name for this project.' />");
            sb.hL("<Output name='NumericId'                  desc='The numeric Id of this project.' />");
            sb.hL("<Output name='List_TotalItems'            desc='The total number of projects in the list.' />");

            sb.hL("</rsb:info>");

            return sb.ToString();
        }

        public void JF(tuN N0)
        {
            tPk sOAP;
            tPF dataTableTask;
            tXJ columnMap;

            N = N0;

            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");

            /*
             * REST request steps:
             */

            /* 1) URI */
            sOAP = new tPk(N.rJ());

            // The URL carries no ProjectId, so OAuthAccessToken is the only input JF reads.
            sOAP.s(tNt.k);

            sOAP.x("Bearer " + szOAuthAccessToken);

            /* 2) Get URI Results */
            try
            {
                sOAP.j();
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

            /* 4) Get results into Data Table */
            dataTableTask = new tPF(N);
            // Each JSON path is paired with the output column name given as the second argument,
            // and these paths are written in lower case.
            columnMap = new tXJ();

            /* map JSON columns to standard column */
            columnMap.x("/json/kind", "List_Kind");
            columnMap.x("/json/etag", "List_Etag");
            columnMap.x("/json/nextpagetoken", "List_NextPageToken");
            columnMap.x("/json/totalitems", "List_TotalItems");

            // The body is read from sOAP.H() after the finally block has run, not from the value
            // returned by j().
            dataTableTask.H(sOAP.H(), columnMap, "/json/projects", true);
        }
    }
}
