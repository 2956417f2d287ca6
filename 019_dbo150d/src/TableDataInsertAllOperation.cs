/*
 * Inserts rows into one table through tNt.k + ProjectId +
 * /datasets/DatasetId/tables/TableId/insertAll. Cells arrive as parallel RowKey, RowValue and
 * RowNumber inputs. They are grouped by row number into key/value maps, written out as a
 * tableDataInsertAllRequest JSON whose rows each hold a json object, and sent as application/json.
 * The response text is then mapped so that each entry under /json/insertErrors becomes a row with
 * index, reason, location and message columns.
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
     * TableDataInsertAllOperation - inserts rows into a Google BigQuery table
     */
    internal class TableDataInsertAllOperation : tNt, va
    {
        /// <summary>
        /// The info block lists RowKey#, RowValue# and RowNumber# as repeating inputs that must
        /// line up index by index.
        /// </summary>
        public string CS()
        {
            tXI sb = new tXI();

            sb.hL("<rsb:info                      desc='Lists Table data for the specified Table.' >");
            sb.hL("<input name='ProjectId'        desc='Project ID of the Google Big Query project.' required='true' />");
            sb.hL("<input name='DatasetId'        desc='Dataset ID of the project to list tables of.' required='true' />");
            sb.hL("<input name='TableId'          desc='Table ID of the dataset to list table data for.' required='true' />");

            sb.hL("<input name='RowKey#'          desc='The column name for the inserted data. Must correspond to RowValue.' required='true' />");
            sb.hL("<input name='RowValue#'        desc='The column value for the inserted data. Must correspond to RowKey.' required='true' />");
            sb.hL("<input name='RowNumber#'       desc='The row number for the column of the inserted data. Must correspond to RowKey.' required='true' />");

            sb.hL("</rsb:info>");

            return sb.ToString();
        }

        public void JF(tuN N0)
        {
            N = N0;

            string szProjectId = taZ.fj(N.hX("ProjectId"), "");
            string szDatasetId = taZ.fj(N.hX("DatasetId"), "");
            string szTableId = taZ.fj(N.hX("TableId"), "");
            string szBQDataSet = "/datasets/" + szDatasetId;
            string szBQTable = "/tables/" + szTableId;
            string szBQMethod = "/insertAll";
            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");
            /*
             * To populate input variables.
             *
             * The most complex of our methods.  We need to pair up row numbers and combine columns into the same row in JSON.
             *
             *{
             *       "kind": "bigquery#tableDataInsertAllRequest",
             *       "rows": [
             *        {
             *         "json": {
             *          "string": {}
             *         }
             *        }
             *       ]
             *      }             
             */

            /* Collect distinct row numbers */
            tXJ colNumList = new tXJ();
            // Each RowNumber text is added with itself as both key and value, so a repeated row
            // number yields one entry; RowNumber values 0, 0, 1 give two entries and numRows 2.
            for (int iLoop0 = 0; iLoop0 < N.hQ("RowNumber"); iLoop0++)
            {
                colNumList.x(N.SF("RowNumber", iLoop0), N.SF("RowNumber", iLoop0));
            }

            /* Count number of rows by looking at distinct row numbers we have */
            int numRows = colNumList.f();

            /* Create rows list for row number pairing */
            tXw<string, string>[] rowList = new tXw<string, string>[numRows];
            // Every slot gets its own empty map before any cell is placed, so the placement loop
            // can add to any index below numRows.
            for (int iLoop0 = 0; iLoop0 < rowList.Length; iLoop0++)
            {
                rowList[iLoop0] = new tXw<string, string>();
            }

            /* Map column information to row lists */
            for (int iLoop0 = 0; iLoop0 < N.hQ("RowKey"); iLoop0++)
            {
                // The row number is used directly as the array index, so row numbers are expected
                // to run from 0 upward and stay below numRows; values 0 and 1 with numRows 2 fit.
                int rowLoc = taZ.fv(N.SF("RowNumber", iLoop0), -1);
                if (rowLoc < 0)
                {
                    // A RowNumber that does not give a non-negative number, with -1 as the
                    // fallback argument, stops the whole insert before any request is built.
                    throw new tuZ("GoogleBigQueryTableDataInsertAll", 
                        "No row number defined for RowKey, please make sure RowKey, " +
                        "RowValue, RowNumber all set for each cell.");
                }

                // The key, the value and the row number of a cell are all read at the same index
                // iLoop0 from the three repeating inputs.
                rowList[rowLoc].i(N.SF("RowKey", iLoop0), N.SF("RowValue", iLoop0));
            }

            tXI JSONRequest = new tXI();
            JSONRequest.hL("{\n");
            JSONRequest.hL("  \"kind\": \"bigquery#tableDataInsertAllRequest\",\n");
            JSONRequest.hL("  \"rows\": [\n");
            for (int iLoop0 = 0; iLoop0 < rowList.Length; iLoop0++)
            {

                tXG rowEnum = rowList[iLoop0].E();
                JSONRequest.hL("   {\n");
                JSONRequest.hL("    \"json\": {\n");
                bool startRow = true;
                // Each pair is written as the quoted key, a colon and an opening quote plus the
                // value after taZ.fd, with no closing quote. The next pass closes it with a quote,
                // comma and newline, and the line after the loop closes the last one. A row
                // holding a=1 and b=2 thus gives "a": "1", then "b": "2" before its closing
                // braces.
                while (rowEnum.rd())
                {
                    string key = (string)rowEnum.rI();

                    if (startRow == false)
                        JSONRequest.hL("\",\n");
                    else
                        startRow = false;

                    JSONRequest.hL("      \"" + key + "\": \"" + taZ.fd(rowList[iLoop0].i(key), false));
                }

                JSONRequest.hL("\"\n");
                JSONRequest.hL("    }\n");
                JSONRequest.hL("   }");
                // A comma follows every row object except the last, which keeps the rows array in
                // valid JSON form.
                if (iLoop0 < rowList.Length - 1)
                    JSONRequest.hL(",\n");
                else
                    JSONRequest.hL("\n");
            }

            JSONRequest.hL("  ]\n");
            JSONRequest.hL("}");

            /*
             * REST request steps:
             */

            /* 1) URI */
            string szHttpResponse2 = "";
            tPF dataTableTask = new tPF(N);

            string uri = tNt.k + szProjectId + szBQDataSet + szBQTable + szBQMethod;
            tPk rest = new tPk(N.rJ());
            rest.s(uri);
            rest.x("Bearer " + szOAuthAccessToken);
            rest.G("application/json");
            try
            {
                rest.k(JSONRequest.ToString());
                szHttpResponse2 = rest.s();
            }
            catch (Exception ex)
            {
                s(rest.H(), ex);
            }
            finally
            {
                if (rest.R() == false)
                    rest.x();
            }

            tXJ columnMap = new tXJ();
            columnMap.x("/json/insertErrors/index", "index");
            columnMap.x("/json/insertErrors/errors/reason", "reason");
            columnMap.x("/json/insertErrors/errors/location", "location");
            columnMap.x("/json/insertErrors/errors/message", "message");

            // The column map is handed to tPF through s before H is called, and H itself receives
            // null as its map argument and /json/insertErrors as the row path.
            dataTableTask.s(columnMap);
            dataTableTask.H(szHttpResponse2, null, "/json/insertErrors", true);
        }
    }
}
