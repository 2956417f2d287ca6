/*
 * Lists the datasets of one project by requesting tNt.k + ProjectId + "/datasets" with the
 * caller's access token, then turns the response into result rows. CS returns the operation's info
 * text, while JF does the work. JF stores N0 in N, builds and runs the request object, then hands
 * the text held by that object to a tPF built on the same N. The list-level fields kind, etag and
 * nextpagetoken are mapped to List_ columns, and the node /json/datasets is given as the row path.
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
     * DatasetListOperation - lists the Google BigQuery datasets of a project
     */
    internal class DatasetListOperation : tNt, va
    {
        /// <summary>
        /// Builds the info block line by line, with the shared tNt entries placed between the
        /// opening tag and the ProjectId input, followed by the Output columns that the mapping in
        /// JF fills.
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

            sb.hL("<Output name='List_Kind'                  desc='The type of list.' />");
            sb.hL("<Output name='List_Etag'                  desc='A hash of the page results' />");
            sb.hL("<Output name='List_NextPageToken'         desc='A token to request the next page of results' />");

            sb.hL("<Output name='Kind'                       desc='The resource type.' />");
            sb.hL("<Output name='Id'                         desc='The fully-qualified, unique, opaque ID of the dataset.' />");
            sb.hL("<Output name='datasetReference_projectId' desc='A unique reference to the container project.' />");
            sb.hL("<Output name='datasetReference_datasetId' desc='A unique reference to this dataset, without the project name.' />");
            sb.hL("<Output name='FriendlyName'               desc='A descriptive name for this dataset, if one exists.' />");

            sb.hL("</rsb:info>");

            return sb.ToString();
        }

        public void JF(tuN N0)
        {
            tPk sOAP;

            N = N0;

            // The URL is plain concatenation, so ProjectId "p1" gives tNt.k + "p1/datasets".
            string szProjectId = taZ.fj(N.hX("ProjectId"), "");
            string szBQMethod = "/datasets";
            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");

            /*
             * REST request steps:
             */

            /* 1) URI */
            sOAP = new tPk(N.rJ());

            sOAP.s(tNt.k + szProjectId + szBQMethod);

            sOAP.x("Bearer " + szOAuthAccessToken);

            /* 2) Get URI Results */
            try
            {
                sOAP.j();
            }
            catch (Exception ex)
            {
                // The request object is read through H() here and again after the finally block,
                // so it has to stay in scope until the table is built.
                s(sOAP.H(), ex);
            }
            finally
            {
                if (sOAP.R() == false)
                    sOAP.x();
            }

            /* 4) Get results into Data Table */
            tPF dataTableTask = new tPF(N);
            tXJ columnMap = new tXJ();

            /* map JSON columns to standard column */
            columnMap.x("/json/kind", "List_Kind");
            columnMap.x("/json/etag", "List_Etag");
            columnMap.x("/json/nextpagetoken", "List_NextPageToken");

            // The response is read back from sOAP.H() rather than taken from the value of j(), and
            // rows are taken from the /json/datasets node.
            dataTableTask.H(sOAP.H(), columnMap, "/json/datasets", true);
        }
    }
}
