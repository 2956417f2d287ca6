using System;

namespace Compression.Tables
{
    internal class CallService : QueryService, IClusterOperation
    {
        /// <summary>
        /// Describes the inputs and outputs of this service.
        /// </summary>
        /// <returns></returns>
        public new string GetInfo()
        {
            string req_content = "<rsb:info desc='Execute Call'><input name='query' desc='The query we want to execute.' required='true'/><input name='Cluster' desc='The name of target cluster.' required='true'/><output name=* desc='The query result.'/></rsb:info>";

            return req_content;
        }

        /// <summary>
        /// The implementation of Calling a Stored Procedure, is to invoke HPCC ws_sql service Execute SQL with a CALL statement.
        /// Thus, the return result is in fact the result of HPCC service.
        /// </summary>
        /// <param name="p"></param>
        public new void Execute(IServiceContext p)
        {
            string spName = ExtractProcedureName(p.hS("Query"));

            string cluster = p.hS("Cluster");
            string parameterValues = p.hS("parameterValues");

            string spqueryClause = BuildSPQueryClause(spName, parameterValues);
            //ExecuteSQL is the service call used for the sql

            string response = BuildCallHPCCRequest(spqueryClause, cluster);

            string returnResult = SendSoapRequest(p, "ExecuteSQL", response);

            string responseElementName = "ExecuteSQLResponse";

            string result = ExtractSoapResult(p, responseElementName, returnResult);

            string[] results = SplitSchemaAndData(result);
            string spschemaResult = results[0];
            string spDataResult = results[1];
            if (TextValidator.Tw(spschemaResult))
            {
                throw new SchemaException("get spschemaResult error");
            }
            if (TextValidator.Tw(spDataResult))
            {
                throw new SchemaException("get spDataResult error");
            }

            //Send the schema

            WriteSchemaColumns(p, spschemaResult, "", null);

            //Send the data
            WriteResultRows(p, spDataResult);
        }


        /// <summary>
        /// Build the content in request to support ExecuteSQL operation.
        /// </summary>
        /// <param name="spqueryClause"></param>
        /// <param name="cluster"></param>
        /// <returns></returns>
        private static string BuildCallHPCCRequest(string spqueryClause, string cluster)
        {
            string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n" +
" <soap:Body>\n" +
"  <ExecuteSQLRequest>\n" +
"   <SqlText>{0}</SqlText>\n" +
"   <TargetQuerySet>{1}</TargetQuerySet>\n" +
"  </ExecuteSQLRequest>\n" +
" </soap:Body>\n" +
"</soap:Envelope>";
            string response = String.Format(content, TextValidator.Ti(spqueryClause), cluster);
            return response;
        }

        /// <summary>
        /// Build the CALL statement that invokes the stored procedure.
        /// Format is like: CALL [spname]('param1','param2'...) or CALL [spname]().
        /// </summary>
        /// <param name="spname"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private String BuildSPQueryClause(string spname, String parameters)
        {

            TextBuilder tmp = new TextBuilder();
            TextBuilder tmp2 = new TextBuilder();

            if (TextValidator.Tw(parameters))
            {
                tmp.nc("CALL ");
                tmp.nc(spname).nc("()");
            }
            else
            {
                tmp.nc("CALL ");
                tmp.nc(spname).nc("('");

                String[] splitParams = TextValidator.g(parameters, false,',', true);

                for (int i = 0; i < splitParams.Length; i++)
                {
                    if (i == splitParams.Length - 1)
                    {
                        tmp2.nc(TextValidator.TH(splitParams[i])).nc("')");
                        break;
                    }
                    else
                    {
                        tmp2.nc(TextValidator.TH(splitParams[i])).nc("','");
                    }
                }
                tmp.nc(tmp2);
            }

            return tmp.ToString();
        }
    }
}
