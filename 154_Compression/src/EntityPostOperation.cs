/*
 * Sends an update for one entity as JSON over OData 4.0: Execute configures the request, reads the
 * query from the context, requires an id in its WHERE clause and runs the base operation.
 * Not-found and bad-identifier errors are rewrapped as ODataServiceException, and other coded
 * errors pass through. WritePropertyValue leaves out columns whose other:includeinpostdata
 * attribute is false.
 */
namespace Compression {
    internal class EntityPostOperation : UpdateCommand, IRequestPart {
        public void Execute(IRequestContext p) {
            base.ConfigureRequest(p);
            ContentFormat = "json";
            ((ODataRequestWriter)this).SetDateTimeOffsetFormat("");
            ODataVersionSetting = "4.0";
            AzureAdConnection.ApplyDefaults(Parameters, Connection);
            Query = (QueryOperation)p.GetObject("query");
            // The id comes from the update's WHERE clause; without it the request fails before
            // anything is sent.
            string id = UriFormatter.GetFilterValue((ExpressionNode2)Query.GetUpdate().GetWhere(), "id");
            if (StringUtil.IsNullOrEmpty(id)) {
                throw OperationException.CreateError("500", "Column {0} is required", new object[] { "id" });
            }
            Parameters.Set("useetags", "false");
            UseIdUrl = false;
            try {
                base.ExecuteOperation(p);
            } catch (CodedException ex) {
                string message = StringUtil.GetMessage(ex);
                if (message.Contains("Resource could not be discovered.") || message.Contains("Invalid object identifier")) {
                    throw new ODataServiceException(message);
                }
                throw;
            }
        }

        protected internal virtual void WritePropertyValue(ColumnInfo p, string aa, ODataRequest ad, string ae, LookupTable<string, ColumnInfo> ag) {
            bool includeInPostData = StringUtil.ToBool(p.GetAttribute("other:includeinpostdata"), true);
            if (includeInPostData) {
                base.WritePropertyValue(p, aa, ad, ae, ag);
            }
        }

        protected internal QueryOperation Query = null;

        string IRequestPart.GetOperationName() {
            return this.GetEmptyString();
        }
    }
}
