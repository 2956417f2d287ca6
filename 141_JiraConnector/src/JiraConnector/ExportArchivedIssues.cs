/*
 * Starts a Jira Cloud export of archived issues. Execute builds a JSON filter from the
 * comma-separated projects, archivedBy, issueTypes and reporters lists and the optional
 * ArchivedDateBefore and ArchivedDateAfter dates. It then passes the export URL, the PUT method
 * and the body to ArchiveTaskRunner through request.jz, with this object as callback. OnResponse
 * replaces the result row with a Success flag and, on failure, the task's result text as Error.
 */
namespace JiraConnector
{
    internal class ExportArchivedIssues : ExecutableOperation, IBatchItem
    {
        private OperationRequest request;
        private bool ignoreTaskResult;
        public void Execute(OperationRequest request)
        {
            this.request = request;
            this.ignoreTaskResult = ConnectionStringParser.tn(request.NT("IgnoreTaskResult"), false);
            ResultRow parameters = request.TP();
            ConnectionStringParser.mt(request.Tj(), parameters, false);
            BulkBody body = new BulkBody();
            AddArrayValues(parameters, "projects", "projects", body);
            AddArrayValues(parameters, "archivedBy", "archivedBy", body);
            AddArrayValues(parameters, "issueTypes", "issueTypes", body);
            AddArrayValues(parameters, "reporters", "reporters", body);
            string text = this.FormatDate(parameters.gk("ArchivedDateBefore"));
            string text2 = this.FormatDate(parameters.gk("ArchivedDateAfter"));
            // With both dates, a dateBefore/dateAfter pair goes under archivedDateRange. With only
            // one date, that single bound goes under archivedDate; for example, only
            // ArchivedDateAfter writes /json/archivedDate/dateAfter alone. With neither, the
            // filter carries no date.
            if (!ConnectionStringParser.Kp(text) && !ConnectionStringParser.Kp(text2))
            {
                body.Q("/json/archivedDateRange/dateBefore", text, ValueSet<BulkValue>.t);
                body.Q("/json/archivedDateRange/dateAfter", text2, ValueSet<BulkValue>.t);
            }
            else
            {
                if (!ConnectionStringParser.Kp(text))
                {
                    body.Q("/json/archivedDate/dateBefore", text, ValueSet<BulkValue>.t);
                }
                else
                {
                    if (!ConnectionStringParser.Kp(text2))
                    {
                        body.Q("/json/archivedDate/dateAfter", text2, ValueSet<BulkValue>.t);
                    }
                }
            }
            string text3 = request.NT("url") + "/rest/api/3/issues/archive/export";
            parameters.Iz("requesttype", "put");
            parameters.Iz("taskUrl", text3);
            parameters.Iz("postdata", ConnectionStringParser.tE(body.ToString(), "{}"));
            parameters.Mj("errormessagepath", "/json", parameters.gP("errormessagepath"));
            // The taskUrl, requesttype and postdata names set above match the inputs
            // ArchiveTaskRunner.Execute reads.
            request.jz(new ArchiveTaskRunner(), parameters, this);
        }

        /// <summary>
        /// Writes each entry of the split list to /json/{field}[i], where i is the entry's position
        /// in the split array. Entries rejected by Kp are skipped, but the index still counts them.
        /// </summary>
        private void AddArrayValues(ResultRow parameters, string name, string field, BulkBody body)
        {
            string[] value = ConnectionStringParser.Uv(parameters.gk(name), true, ",");
            // A list that splits to null adds nothing to the body.
            if (value == null)
            {
                return;
            }
            for (int i = 0; i < value.Length; i++)
            {
                string text = value[i];
                if (!ConnectionStringParser.Kp(text))
                {
                    string text2 = ConnectionStringParser.Uz("/json/{0}[{1}]", false, new object[]
                    {
                        field,
                        ConnectionStringParser.KW(i)
                    });
                    body.Q(text2, text, ValueSet<BulkValue>.t);
                }
            }
        }

        /// <summary>
        /// Reformats a date input with the yyyy-MM-dd pattern. It returns null when Kp rejects the
        /// input, so Execute leaves that bound out.
        /// </summary>
        private string FormatDate(string value)
        {
            string result;
            if (!ConnectionStringParser.Kp(value))
            {
                DateFormatter date = DateFormatter.R(value);
                string text = date.Ov("yyyy-MM-dd");
                result = text;
            }
            else
            {
                result = null;
            }
            return result;
        }

        public void OnResponse(ResultRow row)
        {
            string text = row.gk("status");
            string text2 = row.gk("result");
            // Success counts when the status is complete, or when task results are ignored and the
            // status is still running.
            bool flag = ConnectionStringParser.tQ(text, "complete") || (this.ignoreTaskResult && ConnectionStringParser.tQ(text, "running"));
            // The row is cleared first, so only Success and, on failure, Error remain before Tb.
            this.request.TM().Tv().Clear();
            this.request.TM().TF().Clear();
            this.request.TM().Iz("Success", ConnectionStringParser.Kq(flag));
            if (!flag)
            {
                this.request.TM().Iz("Error", text2);
            }
            this.request.Tb();
        }

        public string GetDefaultValue()
        {
            string result = null;
            return result;
        }
    }
}
