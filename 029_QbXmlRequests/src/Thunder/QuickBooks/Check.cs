/*
 * Fills a RequestProcessor for adding a check from the request's own, header and linked fields,
 * then picks one of two endings. When writetofile is true, the processor takes a flat response and
 * rows and arrays are processed. Otherwise the request is marked full and the processor's response
 * is stored on the request.
 */
using Thunder;

namespace Thunder.QuickBooks {
    internal class Check : ActionAdapter, IQueryAdapter2 {
        public void ExecuteAction(Request request) {
            RequestProcessor processor = new RequestProcessor();
            ProcessRequestFields(request, processor);
            ProcessHeaderFields(request, processor);
            ProcessLinkedFields(request, processor);
            bool writing = Utils.IsTrue(request.GetField("writetofile"));
            // The early return skips SetResponse, so in file mode the output comes only from the
            // flat response plus row and array processing.
            if (writing) {
                processor.ProcessFlatResponse();
                ProcessRows(request, processor);
                ProcessArrays(request, processor);
                return;
            }
            processor.AddValue("FullRequest=True");
            SetResponse(request, processor.GetResponse());
        }
        public string GetRsbXML() {
            RsbBuilder builder = new RsbBuilder();
            builder.Add("<rsb:info                   desc='Adds a Check in QuickBooks.'>");
            builder.Add(CommonInputs.CONN_FIELDS);
            builder.Add(CommonInputs.BASIC_FIELDS);
            // Defaults to transaction; lineitem and expenseitem are the other listed values.
            builder.Add("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
            builder.Add(GetLastProcessedIdInputs());
            builder.Add(CommonInputs.HEADER_FIELDS);
            builder.Add(GetSolroLinputs());
            builder.Add(GetArrayInputs());
            builder.Add(ROW_INPUTS);
            builder.Add(ROW_OUTPUTS);
            builder.Add(RECORD_OUTPUTS);
            builder.Add("</rsb:info>");
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Returns zero, meaning no query flags are set for checks.
        /// </summary>
        protected internal override int GetQueryFlags() {
            int flags = 0;
            return flags;
        }
    }
}
