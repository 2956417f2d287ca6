namespace dbo150d
{
using System;
using System.Windows.Forms;

using tsq150d;
using tsdc150d;
using serr150d;
using tbut150d;
using tsp150d;
using tsr150d;
using sxp150d;

    internal class GoogleBigQueryMessages : SS
    {
        /*
         * Messages specific to this connector
         */

        private tXw<string, string> schMessage = null;
        protected internal GoogleBigQueryMessages()
        {
            schMessage = new tXw<string, string>();

            // Add standard messages
            schMessage.i("The operation {0} has not been mapped.", "操作{0}がマッピングされていません。");

            // Add custom messages
            schMessage.i("The operation '{0}' is not supported for Google BigQuery.", "操作'{0}'は、Google BigQueryでサポートされていません。");
            schMessage.i("Invalid data type '{0}' found in Google BigQuery response.", "Google BigQueryの応答に無効なデータ型'{0}'が存在します。");
            schMessage.i("Cannot insert records when QueryPassthrough is set to true.", "Cannot insert records when QueryPassthrough is set to true.");
            schMessage.i("Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.", "Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.");
        }

        /*
         * XLiffMessages
         * 
         * Allows for connector level message override.  This function uses a local dictionary to look up an error string.  If the string is 
         * found, then the local string is returned.  Otherwise the original message is returned.
         */
        public string Or(string szUnloc, string szMessage)
        {
            string szOutput = szMessage;

            if (szUnloc.Equals(taS.r))
            {
                string tempOut;

                tempOut = schMessage.i(szMessage);
                if ((tempOut != null))
                {
                    szOutput = tempOut;
                }
            }

            return szOutput;
        }

        /*
         * tryCatch - Localize exceptions
         */
        public static tuZ R(string className, string methodName, params object[] args)
        {
            return taS.c(i, className, methodName, args);
        }

        /*
         * i - Singleton SpecificMessage
         */
        public static GoogleBigQueryMessages i = new GoogleBigQueryMessages();
    }
}
