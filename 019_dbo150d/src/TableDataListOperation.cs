/*
 * Reads one page of table rows from tNt.k + ProjectId + /datasets/DatasetId/tables/TableId/data.
 * TableId may carry the project and dataset in the project:dataset.table form, which overrides the
 * separate inputs. Before the request, the caller's schema inputs are copied into the inherited
 * lists c, t and G and passed through y. This instance is then handed to the request by i(this)
 * and to the base class by E(this). MaxResults, pageToken and StartIndex are appended as URL
 * parameters in that order.
 */
namespace dbo150d
{
using System;
using System.Windows.Forms;
using System.Data;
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
     * TableDataListOperation - lists the data of a Google BigQuery table page by page
     */
    internal class TableDataListOperation : tNt, va
    {
        /// <summary>
        /// The info block documents four repeating Schema inputs that have to follow the order of
        /// the result columns.
        /// </summary>
        public string CS()
        {
            tXI sb = new tXI();

            sb.hL("<rsb:info                       desc='Lists Table data for the specified Table.' >");
            sb.hL("<input name='ProjectId'         desc='Project ID of the Google Big Query project.' required='true' />");
            sb.hL("<input name='DatasetId'         desc='Dataset ID of the project to list tables of.' required='true' />");
            sb.hL("<input name='TableId'           desc='Table ID of the dataset to list table data for.' required='true' />");
            sb.hL("<input name='MaxResults'        desc='The maximum results to be returned by the server.' />");
            sb.hL("<input name='StartIndex'        desc='The start index of results to be returned by the server.' />");
            sb.hL("<input name='OAuthAccessToken'  desc='The access token returned after performing OAuth authentication.' required='true' />");

            sb.hL("<input name='SchemaColumnName#' desc='The column schema name, should match the order of the results.' required='true' />");
            sb.hL("<input name='SchemaType#'       desc='The column schema type, should match the order of the results.' required='true' />");
            sb.hL("<input name='SchemaMode#'       desc='The column schema mode, should match the order of the results.' required='true' />");
            sb.hL("<input name='SchemaIndex#'      desc='The column schema index, should match the order of the results.' required='true' />");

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
                // The colon split runs first: for "p2:d2.t2" the project becomes p2 and "d2.t2"
                // remains, and the dot split then sets dataset d2 and table t2.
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
            string szBQMethod = "/data";

            /* If page token is set, we select a new page */
            if (!taZ.Vw(N.hX("pageToken")))
            {
                // ccr is set to false only when pageToken is given, and this happens before the
                // schema lists are filled.
                ccr = false;
            }

            /* Map schema columns to output columns */
            for (int iLoop0 = 0; iLoop0 < N.hQ("SchemaColumnName"); iLoop0++)
            {
                // Entry iLoop0 of SchemaColumnName, SchemaType, SchemaMode and SchemaIndex is
                // added in the same pass, so the four inputs stay aligned by position; -1 is the
                // fallback argument for SchemaIndex.
                c.Add(N.SF("SchemaColumnName", iLoop0));
                t.Add(N.SF("SchemaType", iLoop0));
                G.Add(N.SF("SchemaMode", iLoop0));
                y(taZ.fv(N.SF("SchemaIndex", iLoop0), -1));
            }

            /* Optional values */

            tXq<string> QueryParamsArrayList = new tXq<string>();
            // Parameter order is fixed as maxResults, pageToken, startIndex, so MaxResults and
            // StartIndex alone give "?maxResults=..." followed by "&startIndex=...".
            if (!taZ.Vw(N.hX("MaxResults")))
            {
                QueryParamsArrayList.Add("maxResults=" + taZ.VA(N.hX("MaxResults")));
            }
            if (!taZ.Vw(N.hX("pageToken")))
            {
                QueryParamsArrayList.Add("pageToken=" + taZ.VA(N.hX("pageToken")));
            }
            if (!taZ.Vw(N.hX("StartIndex")))
            {
                QueryParamsArrayList.Add("startIndex=" + taZ.VA(N.hX("StartIndex")));
            }

            string uri = tNt.k + szProjectId + szBQDataset + szBQTable + szBQMethod;
            if (QueryParamsArrayList.o() > 0)
            {
                uri += "?";

                for (int iLoop0 = 0; iLoop0 < QueryParamsArrayList.o(); iLoop0++)
                {
                    if (iLoop0 > 0)
                    {
                        uri += "&";
                    }
                    uri += QueryParamsArrayList.l(iLoop0);
                }
            }
            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");

            tPk tGoogleBigQueryTableListRequest = new tPk(N.rJ());
            tGoogleBigQueryTableListRequest.s(uri);
            tGoogleBigQueryTableListRequest.x("Bearer " + szOAuthAccessToken);

            /* Set ourselves as the container for results */
            tGoogleBigQueryTableListRequest.i(this);
            E(this);

            try
            {
                tGoogleBigQueryTableListRequest.j();

                // Any exception left in U once j() returns is rethrown, so the catch reports it
                // together with the request's H() value.
                if (U != null)
                    throw U;
            }
            catch (Exception ex)
            {
                s(tGoogleBigQueryTableListRequest.H(), ex);
            }
            finally
            {
                if (tGoogleBigQueryTableListRequest.R() == false)
                    tGoogleBigQueryTableListRequest.x();
            }
        }
    }
}
