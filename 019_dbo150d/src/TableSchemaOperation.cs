/*
 * Gets one table's definition from tNt.k + ProjectId + /datasets/DatasetId/tables/TableId and
 * turns the returned text into rows, with /json/schema/fields as the row path. The full table
 * reference can be given in TableId, overriding ProjectId and DatasetId. The list-level kind,
 * etag, nextpagetoken and totalItems fields are mapped to List_ columns as in the list operations.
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
     * TableSchemaOperation - knows how to get schema data for a specific Google BigQuery table
     */
    internal class TableSchemaOperation : tNt, va
    {
        /// <summary>
        /// The info block declares only inputs and the shared tNt entries; it lists no Output
        /// columns for the schema fields.
        /// </summary>
        public string CS()
        {
            tXI sb = new tXI();

            sb.hL("<rsb:info                      desc='Gets a table schema for the specified table.' >");
            sb.hL(tNt.i);
            sb.hL(tNt.n);
            sb.hL(tNt.ccp);
            sb.hL(tNt.S);
            sb.hL("<input name='ProjectId'        desc='Project ID of the Google Big Query project.' required='true' />");
            sb.hL("<input name='DatasetId'        desc='Dataset ID of the project to list tables of.' required='true' />");
            sb.hL("<input name='TableId'          desc='Table ID to list schema data for.' required='true' />");

            sb.hL("</rsb:info>");

            return sb.ToString();
        }

        public void JF(tuN N0)
        {
            tPk sOAP;
            tPF dataTableTask;
            tXJ columnMap;

            N = N0;

            /*
             * To populate input variables
             *
             * TableId can be given in a ProjectId:DatasetId.TableId format,
             * allowing us to quickly override DatasetId and ProjectId.
             *
             */
            string szProjectId = taZ.fj(N.hX("ProjectId"), "");
            string szDatasetId = taZ.fj(N.hX("DatasetId"), "");
            string szTableId = taZ.fj(N.hX("TableId"), "");

            /* Check if we have a dataset in the projectId */
            if (szTableId.Contains(":"))
            {
                // The project part is taken first so that the remainder still carries the dataset
                // for the dot split, so "p4:d4.t4" becomes project p4, then dataset d4 and table
                // t4.
                string[] vals = taZ.fL(szTableId, ":");
                szProjectId = vals[0];
                szTableId = vals[1];
            }

            if (szTableId.Contains("."))
            {
                string[] vals = taZ.fL(szTableId, ".");
                szDatasetId = vals[0];
                szTableId = vals[1];
            }

            string szBQDataset = "/datasets/" + szDatasetId;
            string szBQTable = "/tables/" + szTableId;
            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");

            /*
             * REST request steps:
             */

            /* 1) URI */
            string szHttpResponse2 = "";
            // Unlike the list operations, the response text is kept from the value of j() rather
            // than read back through H(), and it stays empty if j() throws and the catch returns.
            sOAP = new tPk(N.rJ());
            sOAP.s(tNt.k + szProjectId + szBQDataset + szBQTable);
            sOAP.x("Bearer " + szOAuthAccessToken);

            /* 2) Get URI Results */
            try
            {
                szHttpResponse2 = sOAP.j();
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

            /* 3) Get results into Data Table */
            dataTableTask = new tPF(N);

            columnMap = new tXJ();

            /* map JSON columns to standard column */
            columnMap.x("/json/kind", "List_Kind");
            columnMap.x("/json/etag", "List_Etag");
            columnMap.x("/json/nextpagetoken", "List_NextPageToken");
            // This path spells totalItems in mixed case, while the other three paths in this map
            // are lower case.
            columnMap.x("/json/totalItems", "List_TotalItems");

            dataTableTask.H(szHttpResponse2, columnMap, "/json/schema/fields", true);
        }
    }
}
