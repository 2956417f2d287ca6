/*
 * Lists the worksheets of one workbook on a pool thread and turns each one into an Extract that
 * ExcelOnlineSchemaDocument later emits as a table. Run sends the Graph request described by its
 * options, and the owner collects the results through GetTables and GetSeq once the task has
 * ended.
 */
using System;

namespace fx230n
{
    internal class SchemaTask : IWorkItem
    {
        private readonly IExecutionScope scope;
        private readonly DataMap options;
        private readonly DataMap file;
        private readonly string idField;
        private readonly string seq;
        private readonly string tenantId;
        private readonly string driveid;
        /// <summary>
        /// Filled by Run; sheets added before a failure stay in the list.
        /// </summary>
        private readonly ItemList<Extract> extraction = new ItemList<Extract>();
        private readonly string[] errorcodes = new string[] { "Invalid Id or Not Found" };

        internal SchemaTask(IExecutionScope scope, DataMap options, DataMap file, string idField, string seq, string tenantId, string driveid)
        {
            this.scope = scope;
            this.options = options;
            this.file = file;
            this.idField = idField;
            this.seq = seq;
            this.tenantId = tenantId;
            this.driveid = driveid;
        }

        public ItemList<Extract> GetTables()
        {
            return extraction;
        }

        public string GetSeq()
        {
            return seq;
        }

        public void Run(Node node)
        {
            GraphRequest request = new GraphRequest();
            try
            {
                RecordList<DataMap> sheets = ExcelOnlineSchemaDocument.GetList(scope, options, request);
                foreach (DataMap sheet in sheets)
                {
                    // Drops .xlsx and .xlsm from the file name, so Budget.xlsx becomes Budget.
                    string name = Utils.Replace(file.Get("name"), ".xlsx", "");
                    name = Utils.Replace(name, ".xlsm", "");
                    // Braces in the sheet id are percent-encoded as %7B and %7D so the id can be
                    // placed in URLs.
                    Extract extract = new Extract(file.Get(idField), name, sheet.Get("name"), sheet.Get("id").Replace("{", "%7B").Replace("}", "%7D"), tenantId, driveid);
                    extraction.Add(extract);
                }
            }
            catch (Exception ex)
            {
                string message = Utils.Message(ex);
                // An error is ignored when IsIgnorableError accepts the message and the response
                // body against errorcodes, or when the file belongs to an external tenant. In both
                // cases the task ends normally with whatever sheets it had collected.
                bool ignorable = request.Response != null && GraphTableDocument.IsIgnorableError(message, request.Response.ReadBody(), options, errorcodes);
                bool external = !Utils.IsNullOrBlank(tenantId);
                if (!(ignorable || external))
                {
                    // Any other error becomes a 500 RequestException carrying the file's id value
                    // for context.
                    throw new RequestException("500", string.Concat(message, " WorksheetId:", file.Get("id")));
                }
            }
        }
    }
}
