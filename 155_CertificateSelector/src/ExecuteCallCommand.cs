/*
 * Runs a stored procedure through the ws_sql SOAP service. The procedure name and the parameter
 * values are built into a CALL statement, which is sent in an ExecuteSQL request that targets a
 * query set. The reply goes through the inherited ExtractResultData and SplitSchemaAndData, then
 * AddSchemaColumns and AddResultRows emit the schema records and the data rows. No table name and
 * no aliases are used. Because the class lists ICommand again, its new Describe and Execute
 * replace the inherited ones for calls made through ICommand.
 */
namespace CertificateSelector
{
    // Implementation of Execute Call
    internal class ExecuteCallCommand : ExecuteQueryCommand, ICommand
    {
        // Declare the parameter set the sp accepts
		public new string Describe()
        {
            // This hides the inherited Describe, so a caller holding the object as an
            // ExecuteQueryCommand still gets the base text.
            string info = "<rsb:info desc='Execute Call'>" +
                "<input name='query' desc='The query we want to execute.' required='true'/>" +
                "<input name='Cluster' desc='The name of target cluster.' required='true'/>" +
                "<output name=* desc='The query result.'/>" +
            "</rsb:info>";

            return info;
        }

        // Recieves the Stored procedure input from the user and sends back the results.
        public new void Execute(CommandContext context)
        {
            // The procedure name is read under "Query" and passed through CommandHelper.O. The
            // "parameterValues" input feeds only BuildCallStatement.
            string storedProcedureName = CommandHelper.O(context.VR("Query"));
            string cluster = context.VR("Cluster");
            string parameterValues = context.VR("parameterValues");

            // The CALL text is wrapped in a request, sent under the action "ExecuteSQL", and its
            // payload is read from the ExecuteSQLResponse element.
            string callSentence = this.BuildCallStatement(storedProcedureName, parameterValues);
            string spbody = ExecuteCallCommand.BuildCallRequest(callSentence, cluster);
            string dataSoap = CommandHelper.f(context, "ExecuteSQL", spbody);
            string spdataxml = this.ExtractResultData(context, "ExecuteSQLResponse", dataSoap);
            string[] array = this.SplitSchemaAndData(spdataxml);
            string text = array[0];
            string text2 = array[1];
            bool flag = StringUtil.vS(text);
            if (flag)
            {
                throw new ServiceException("get spschemaResult error");
            }
            flag = !StringUtil.vS(text2);
            if (flag)
            {
				// An empty table name and null aliases mean each column is reported under the name
				// it has in the schema, and resultColumnMap maps each lower-cased name to itself.
				this.AddSchemaColumns(context, text, "", null);
                this.AddResultRows(context, text2);
            }
            else
            {
                throw new ServiceException("get spDataResult error");
            }
        }
        // To create the SOAP request for the call statement and target query set
        private static string BuildCallRequest(string callStatement, string cluster)
        {
            // Unlike the query request, this envelope names the target with TargetQuerySet.
            // Statement and cluster are each passed through StringUtil.Of and given to
            // StringUtil.mI in placeholder order {0}, {1}.
            string text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n <soap:Body>\n  <ExecuteSQLRequest>\n   <SqlText>{0}</SqlText>\n   <TargetQuerySet>{1}</TargetQuerySet>\n  </ExecuteSQLRequest>\n </soap:Body>\n</soap:Envelope>";
            string request = StringUtil.mI(text, new string[] {
                StringUtil.Of(callStatement),
                StringUtil.Of(cluster)
            });
            string result = request;
            return result;
        }
        // To create the call statement by its name and map the parameter with known value
        private string BuildCallStatement(string storedProName, string parameterValues)
        {
            // When StringUtil.vS(parameterValues) is true the result is "CALL name()". Otherwise
            // each item StringUtil.g returns for ',' goes through StringUtil.vR and is quoted,
            // with "','" between items; items a and b give CALL proc('a','b').
            StringBuilder sentence = new StringBuilder();
            StringBuilder parameter = new StringBuilder();

            bool flag = StringUtil.vS(parameterValues);
            string result;
            if (flag)
            {
                sentence.co("CALL ");
                sentence.co(storedProName).co("()");
                result = sentence.ToString();
                return result;
            }
            sentence.co("CALL ");
            sentence.co(storedProName).co("('");
            string[] array = StringUtil.g(parameterValues, false, ',', true);
            for (int i = 0; i < array.Length; i++)
            {
                // The last item closes the list with "')" and the loop stops there.
                bool flag2 = i == array.Length - 1;
                if (flag2)
                {
                    parameter.co(StringUtil.vR(array[i])).co("')");
                    break;
                }
                parameter.co(StringUtil.vR(array[i])).co("','");
            }
            sentence.co(parameter);
            result = sentence.ToString();
            return result;
        }
    }
}
