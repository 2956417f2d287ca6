/*
 * Updates one column of a list in three phases, all sharing the WriteColumnResult handler, with
 * two flags selecting the phase. While listing lists, a record whose title matches "list" sets
 * listFound. While reading the list, a record whose column name matches "ColumnName" sets
 * columnFound. A missing list or column throws before any change is sent. The field edits are then
 * applied at index 0 and UpdateList is called. Its results write a Result row, and a default
 * Success row is written if none arrives.
 */
namespace AmazonS3Metadata
{
    internal class UpdateColumnAction : ActionBase, IExecutable
    {
        private IActionContext context;

        public void Execute(IActionContext input)
        {
            context = input;
            client = new ListRequestBuilder(this);
            RequestHelper.Configure(input, client);
            // The handler is registered before the first request, so records from all three phases
            // reach WriteColumnResult.
            client.SetHandler(this);
            listName = input.GetInput("list");
            columnName = input.GetInput("ColumnName");
            // searchingLists starts true from its initializer, so records from this call go to the
            // list-matching branch.
            client.GetListCollection();
            if (!listFound)
            {
                throw ErrorMessages.CreateException("500", "The list {0} was not found.", listName);
            }
            // The phase is switched before GetList so its records are matched against the column
            // name.
            searchingLists = false;
            searchingColumns = true;
            client.GetList(listName);
            if (!columnFound)
            {
                throw ErrorMessages.CreateException("500", "The {0} column is not found.", columnName);
            }
            searchingColumns = false;
            if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("DisplayName")))
            {
                client.SetFieldTitle(0, input.GetInput("DisplayName"));
            }
            if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("DefaultValue")))
            {
                client.SetFieldDefault(0, input.GetInput("DefaultValue"));
            }
            if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("ColumnType")))
            {
                client.SetFieldFormula(0, RequestHelper.MapColumnType(input.GetInput("ColumnType")));
            }
            if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("MaxLength")))
            {
                // A MaxLength value that cannot be parsed becomes 2000.
                int maxLength = ResponseDecoder.ParseInt(input.GetInput("MaxLength"), 2000);
                client.SetFieldOrder(0, maxLength);
            }
            if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("PrimaryKey")))
            {
                bool primaryKey = ResponseDecoder.ParseBool(input.GetInput("PrimaryKey"), false);
                client.SetFieldRequired(0, primaryKey);
            }
            if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("ReadOnly")))
            {
                bool readOnly = ResponseDecoder.ParseBool(input.GetInput("ReadOnly"), false);
                client.SetFieldHidden(0, readOnly);
            }
            if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("Required")))
            {
                bool required = ResponseDecoder.ParseBool(input.GetInput("Required"), false);
                client.SetFieldReadOnly(0, required);
            }
            client.SetFieldWidth(0, 2);
            // Results are read from the UpdateFields element of the UpdateList response.
            client.SetResponsePath("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields");
            try
            {
                client.UpdateList(listName);
            }
            catch (ClientException ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                RequestHelper.ReportError(input, ex);
            }
            catch (FlattenException ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                throw;
            }
            // If the handler already wrote a row during UpdateList, this default row is skipped,
            // which avoids a duplicate.
            if (!resultPushed)
            {
                input.SetOutput("Result", "Success");
                input.WriteRow();
            }
        }

        public string GetStatusText()
        {
            string status = null;
            return status;
        }

        public void WriteColumnResult(IActionContext output)
        {
            IPropertyBag record = output.GetCurrentRecord();
            // Once a match is found, later records in the same phase are ignored because of the
            // !listFound and !columnFound guards.
            if (searchingLists)
            {
                if (!listFound && ResponseDecoder.EqualsIgnoreCase(listName, record.GetValue("title")))
                {
                    listFound = true;
                }
            }
            else if (searchingColumns)
            {
                // The column name falls back to "displayname" when "colname" is empty.
                if (!columnFound && ResponseDecoder.TextEquals(ResponseDecoder.DefaultIfEmpty(record.GetValue("colname"), record.GetValue("displayname")), columnName, true))
                {
                    columnFound = true;
                }
            }
            else
            {
                // In the result phase columnFound is reused to mean failure. For example, an
                // errortext of "failed" gives Result "Failed", and any other text gives "Success".
                columnFound = ResponseDecoder.TextEquals(record.GetValue("method.errortext"), "failed", true);
                // The record's values and attributes are cleared so that only the Result output is
                // written for this row.
                record.RemoveValues("*");
                record.SetAttributes(new KeyDictionary());
                if (columnFound)
                {
                    output.SetOutput("Result", "Failed");
                }
                else
                {
                    output.SetOutput("Result", "Success");
                }
                output.WriteRow();
                // Stops Execute from writing its default Success row.
                resultPushed = true;
            }
        }

        internal ListRequestBuilder client = null;
        private bool columnFound = false;
        private bool listFound = false;
        private string columnName = "";
        private string listName = "";
        private bool searchingLists = true;
        private bool searchingColumns = false;
        private bool resultPushed = false;
    }
}
