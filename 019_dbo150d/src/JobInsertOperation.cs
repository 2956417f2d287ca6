/*
 * Submits a query job. It reads the project, dataset and destination inputs, works out the
 * destination table's project and dataset, and picks a job id. It then writes the job as
 * hand-built JSON text and sends it as application/json to tNt.k + ProjectId + "/jobs". The
 * response text is turned into rows by a tPF with no column map, inside the same try as the send,
 * so a failure in either step reaches the same catch. The job id is stored in the inherited field
 * l.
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
     * JobInsertOperation - inserts a Google BigQuery query job
     */
    internal class JobInsertOperation : tNt, va
    {
        /// <summary>
        /// The info text lists the job inputs; WriteDisposition offers three values and states
        /// WRITE_TRUNCATE as its default.
        /// </summary>
        public string CS()
        {
            tXI sb = new tXI();

            sb.hL("<rsb:info                      desc='Inserts a Query job for the specified Project.' >");
            sb.hL(tNt.i);
            sb.hL(tNt.n);
            sb.hL(tNt.C);
            sb.hL("<input name='ProjectId'        desc='Project ID of the datasets to be listed.' required='true' />");
            sb.hL("<input name='DatasetId'        desc='Dataset ID of the project to list tables of.' required='true' />");
            sb.hL("<input name='Query'            desc='The query to submit to Google BigQuery.' required='true'/>");
            sb.hL("<input name='DestinationTable' desc='The destination table for the query, in the format DestProjectId:DestDatasetId.DestTable'/>");
            sb.hL("<input name='WriteDisposition' desc='How to write data to the destination table, such as truncate existing results, appending existing results, or writing only when the table is empty.' values='WRITE_TRUNCATE,WRITE_APPEND,WRITE_EMPTY' default='WRITE_TRUNCATE'/>");
            sb.hL("<input name='DryRun'           desc='Whether or not this execution is a dry run. default='false' />");

            sb.hL("</rsb:info>");

            return sb.ToString();
        }

        public void JF(tuN N0)
        {
            tPk sOAP;
            string szHttpResponse;
            tPF dataTableTask;

            N = N0;

            string szProjectId = taZ.fj(N.hX("ProjectId"), "");
            string szBQMethod = "/jobs";
            string szOAuthAccessToken = taZ.fj(N.hX("OAuthAccessToken"), "");
            // This starts as the ProjectId input and is replaced only when DestinationTable holds
            // a colon, and it is used solely inside destinationTable. The request URL and
            // jobReference keep ProjectId.
            string szProjectId_old = taZ.fj(N.hX("ProjectId"), "");
            string szDatasetId = taZ.fj(N.hX("DatasetId"), "");
            string szDestinationTable = taZ.fj(N.hX("DestinationTable"), "");

            /*
             * To populate input variables
             *
             */

            /* Check if we have a destination table in Google BigQuery */
            if (szDestinationTable.Contains(":"))
            {
                // The colon step has to run before the dot step: for "dp:dd.dt" it takes "dp" as
                // the project and leaves "dd.dt" for the next check.
                string[] vals = taZ.fL(szDestinationTable, ":");
                szProjectId_old = vals[0];
                szDestinationTable = vals[1];
            }

            if (szDestinationTable.Contains("."))
            {
                // Continuing "dd.dt", dd becomes the destination dataset and dt the table id;
                // without a dot, the DatasetId input stays the destination dataset.
                string[] vals = taZ.fL(szDestinationTable, ".");
                szDatasetId = vals[0];
                szDestinationTable = vals[1];
            }

            taL LocalDate = taL.a();
            string szID = N.hX("JobId");
            // The generated id joins "EvdeFen", the yyyyMMdd text of LocalDate, "T",
            // LocalDate.N("") and "_" plus the managed thread id. It goes to taZ.fj alongside the
            // JobId input, and l receives the result.
            l = taZ.fj(szID, "EvdeFen" + LocalDate.N("yyyyMMdd") + "T" + LocalDate.N("") + "_" + System.Threading.Thread.CurrentThread.ManagedThreadId);

            // isDryRun is lower-cased below so that it fits as the bare JSON literal after
            // "dryRun".
            string isDryRun = taZ.Vy(taZ.fh(N.hX("dryrun"), false));

        tXI JSONRequest = new tXI();

            // The body sets createDisposition CREATE_IF_NEEDED, priority INTERACTIVE and
            // allowLargeResults true. defaultDataset uses the raw DatasetId and ProjectId inputs,
            // not the values split from DestinationTable.
            JSONRequest.hL("{\n");
            JSONRequest.hL("\"kind\": \"bigquery#job\",\n");
            JSONRequest.hL("\"jobReference\": {\n");
            JSONRequest.hL("  \"projectId\": \"" + N.hX("ProjectId") + "\",\n");
            JSONRequest.hL("  \"jobId\": \"" + l + "\"\n");
            JSONRequest.hL("},\n");
            JSONRequest.hL("\"configuration\": {\n");
            JSONRequest.hL("  \"query\": {\n");
            JSONRequest.hL("    \"query\": \"" + N.hX("Query") + "\",\n");
            JSONRequest.hL("    \"destinationTable\": {\n");
            JSONRequest.hL("      \"projectId\": \"" + szProjectId_old + "\",\n");
            JSONRequest.hL("      \"datasetId\": \"" + szDatasetId + "\",\n");
            JSONRequest.hL("      \"tableId\": \"" + szDestinationTable + "\"\n");
            JSONRequest.hL("    },\n");
            JSONRequest.hL("    \"createDisposition\": \"CREATE_IF_NEEDED\",\n");
            JSONRequest.hL("    \"writeDisposition\": \"" + N.hX("WriteDisposition") + "\",\n");
            JSONRequest.hL("    \"defaultDataset\": {\n");
            JSONRequest.hL("      \"datasetId\": \"" + N.hX("DatasetId") + "\",\n");
            JSONRequest.hL("      \"projectId\": \"" + N.hX("ProjectId") + "\"\n");
            JSONRequest.hL("    },\n");
            JSONRequest.hL("    \"priority\": \"INTERACTIVE\",\n");
            JSONRequest.hL("    \"allowLargeResults\": true\n");
            JSONRequest.hL("  },\n");
            JSONRequest.hL("  \"dryRun\": " + isDryRun.ToLower() + "\n");
            JSONRequest.hL("}\n");
            JSONRequest.hL("}");

            /*
             * REST request steps:
             */

            /* 1) URI */
            sOAP = new tPk(N.rJ());

            /* POST */
            sOAP.s(tNt.k + szProjectId + szBQMethod);

            sOAP.x("Bearer " + szOAuthAccessToken);

            /* Content is JSON */
            sOAP.G("application/json");

            /* 2) Get URI Results */
            szHttpResponse = "";
            dataTableTask = new tPF(N);

            try
            {
                // The body is handed over with k before s() is called, and the string that s()
                // returns is what tPF parses from the root "/".
                sOAP.k(JSONRequest.ToString());
                szHttpResponse = sOAP.s();

                /* Get results and place in Data Table */
                dataTableTask.H(szHttpResponse, null, "/", true);
            }
            catch (Exception ex)
            {
                s(sOAP.H(), ex);
            }
            finally
            {
                // The finally block checks R() on every path, so x() runs whenever R() reports
                // false, after success and failure alike.
                if (sOAP.R() == false)
                    sOAP.x();
            }
        }
    }
}
