/*
 * Deletes one table by calling q() on a request to tNt.k + ProjectId +
 * /datasets/DatasetId/tables/TableId, where TableId may carry the project and dataset as
 * project:dataset.table. No response body is parsed. Once the request block is done, JF writes a
 * Success value of "True" to N and calls N.rF().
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
     * TableDeleteOperation - deletes a Google BigQuery table
     */
    internal class TableDeleteOperation : tNt, va
    {
        public string CS()
        {
            tXI sb = new tXI();

            // The info block names only the three id inputs besides the shared tNt.i and tNt.n
            // entries.
            sb.hL("<rsb:info                      desc='Deletes the specified table in the Dataset.' >");
            sb.hL(tNt.i);
            sb.hL(tNt.n);
            sb.hL("<input name='ProjectId'        desc='Project ID of the Google Big Query project.' required='true' />");
            sb.hL("<input name='DatasetId'        desc='Dataset ID of the project to list tables of.' required='true' />");
            sb.hL("<input name='TableId'          desc='Table ID to list schema data for.' required='true' />");

            sb.hL("</rsb:info>");

            return sb.ToString();
        }

        public void JF(tuN N0)
        {
            N = N0;

            string szProjectId = taZ.fj(N.hX("ProjectId"), "");
            string szDatasetId = taZ.fj(N.hX("DatasetId"), "");
            string szTableId = taZ.fj(N.hX("TableId"), "");

            /* Check if we have a dataset in the projectId */
            if (szTableId.Contains(":"))
            {
                // With TableId "p3:d3.t3", the colon split sets project p3 and the dot split then
                // sets dataset d3 and table t3. With a plain "t3" neither branch runs, and the
                // ProjectId and DatasetId inputs are used.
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

            tPk sGoogleBigQueryTableDeleteRequest = new tPk(N.rJ());
            sGoogleBigQueryTableDeleteRequest.s(tNt.k + szProjectId + szBQDataset + szBQTable);
            sGoogleBigQueryTableDeleteRequest.x("Bearer " + szOAuthAccessToken);
            try
            {
                sGoogleBigQueryTableDeleteRequest.q();
            }
            catch (Exception ex)
            {
                s(sGoogleBigQueryTableDeleteRequest.H(), ex);
            }
            finally
            {
                if (sGoogleBigQueryTableDeleteRequest.R() == false)
                    sGoogleBigQueryTableDeleteRequest.x();
            }

            // Success is written only when control gets past the try block, so if the catch
            // handler throws, no Success value is produced.
            N.SK("Success", "True");
            N.rF();
        }
    }
}
