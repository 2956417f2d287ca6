/*
 * Archives the issues matched by the jql input. It posts {jql} to /rest/api/3/issue/archive under
 * the url input through ArchiveTaskRunner, with this object as callback. The elementname and
 * elementpath pairs map the task's numOfIssuesArchived and numOfSubtasksArchived to columns.
 * OnResponse clears the row and writes only those two counts, passing "0" as the second argument
 * to tE.
 */
namespace JiraConnector
{
    internal class IssueArchiveOperation : ExecutableOperation, IBatchItem
    {
        private OperationRequest request;

        public void Execute(OperationRequest request)
        {
            this.request = request;
            ResultRow parameters = request.TP();
            ConnectionStringParser.mt(request.Tj(), parameters, false);
            string text = request.NT("jql");
            BulkBody body = new BulkBody();
            body.Q("/json/jql", text, ValueSet<BulkValue>.t);
            string text2 = request.NT("url") + "/rest/api/3/issue/archive";
            parameters.Iz("taskUrl", text2);
            parameters.Iz("postdata", body.ToString());
            // Indexes 1 and 2 pair each elementname with the elementpath of the same index.
            parameters.Mj("elementname", "NumberOfIssuesArchived", 1);
            parameters.Mj("elementpath", "/json/result/numOfIssuesArchived", 1);
            parameters.Mj("elementname", "NumberOfSubtasksArchived", 2);
            parameters.Mj("elementpath", "/json/result/numOfSubtasksArchived", 2);
            parameters.Iz("requesttype", "post");
            request.jz(new ArchiveTaskRunner(), parameters, this);
        }

        public void OnResponse(ResultRow row)
        {
            string text = ConnectionStringParser.tE(row.gk("NumberOfIssuesArchived"), "0");
            string text2 = ConnectionStringParser.tE(row.gk("NumberOfSubtasksArchived"), "0");
            this.request.TM().Tv().Clear();
            this.request.TM().TF().Clear();
            this.request.TM().Iz("NumberOfIssuesArchived", text);
            this.request.TM().Iz("NumberOfSubtasksArchived", text2);
            this.request.Tb();
        }

        public string GetDefaultValue()
        {
            string result = null;
            return result;
        }
    }
}
