/*
 * Lists the parameters of one stored procedure published on HPCC. Execute normalizes the sp input
 * with ExtractProcedureName, fetches stored-procedure metadata with GetDBMetaData and walks the
 * aliases of every QuerySet. Each alias that NameMatcher.a accepts against the name makes
 * BuildSPParameters output the parameters of the query at the same index, OUT parameters first and
 * then IN parameters, each with its name, mapped type and direction.
 */
using System;

namespace Compression.Tables
{
    internal class StoredProcedureParamsService : SqlServiceBase, IClusterOperation
    {

        /// <summary>
        /// Describes this service.
        /// </summary>
        /// <returns></returns>
        public string GetInfo()
        {
            string req_content = "<rsb:info desc='Lists the parameters for specified stored procedure in the HPCC Service.'></rsb:info>";

            return req_content;
        }

        /// <summary>
        /// According to the sp name, query out all the input and output parameters and their types
        /// </summary>
        /// <param name="p"></param>
        public void Execute(IServiceContext p)
        {
            string spName = ExtractProcedureName(p.hS("sp"));

            string content = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n" +
" <soap:Body>\n" +
"  <GetDBMetaDataRequest>\n" +
"   <IncludeStoredProcedures>1</IncludeStoredProcedures>\n" +
"  </GetDBMetaDataRequest>\n" +
" </soap:Body>\n" +
"</soap:Envelope>";
            string response = SendSoapRequest(p, "GetDBMetaData", content);


            SoapResponseReader eva = new SoapResponseReader(p);
            eva.B((XmlNamespaceMap)null, "/Envelope/Body/GetDBMetaDataResponse/QuerySets/QuerySet", true);
            eva.F(response);

            ResultSet<ResultRow> table = eva.E();


            if(table!=null&&table.d()!=0){
                for (int i = 0; i < table.d(); i++)
                {
                    bool hasMore = true;
                    int queryIndex = 0;
                    // Alias attributes use numbered keys: the first alias is read from
                    // querysetaliases_querysetalias_name and later ones insert their index, so the
                    // third alias is read from querysetaliases_querysetalias_2_name.
                    string aliasKey = "querysetaliases_querysetalias_name";
                    ResultRow dr = table.Q(i);
                    do
                    {
                        string alias = dr.GetAttr(aliasKey);
                        // The walk stops at the first index whose alias fails the Tw test, so a
                        // gap in the numbering ends it.
                        if (!TextValidator.Tw(alias))
                        {
                            // The same index picks the query in BuildSPParameters; when several
                            // aliases match, the parameters of each matching query are written.
                            if (NameMatcher.a(spName, alias))
                            {
                                BuildSPParameters(p, dr, queryIndex);
                            }
                            queryIndex++;
                            aliasKey = "querysetaliases_querysetalias_" + queryIndex + "_name";
                        }
                        else
                        {
                            hasMore = false;
                        }
                    } while (hasMore);
                }
            }   
        }

        /// <summary>
        /// Output the output parameters and then the input parameters of the query at the given index.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="dr"></param>
        /// <param name="queryIndex"></param>
        private void BuildSPParameters(IServiceContext p, ResultRow dr, int queryIndex)
        {
            String outParamKey="";
            String inParamKey="";
            // Query 0 uses unnumbered keys, and query n inserts _n_ after querysetquery, the same
            // numbering scheme as for the aliases.
            if (queryIndex == 0)
            {
                outParamKey = "querysetqueries_querysetquery_signature_resultsets_resultset_outparams_outparam_";
                inParamKey = "querysetqueries_querysetquery_signature_inparams_inparam_";
            }
            else
            {
                outParamKey = "querysetqueries_querysetquery_" + queryIndex + "_signature_resultsets_resultset_outparams_outparam_";
                inParamKey = "querysetqueries_querysetquery_" + queryIndex + "_signature_inparams_inparam_";
            }

            //Get the Output Parameter Count
            int outCount = dr.ListAttrs(outParamKey + "*_name").Length;

            String parameterName = "";
            String parameterType = "";
            for (int i = 0; i <= outCount; i++)
            {
                if (i == 0)
                {
                    parameterName = dr.GetAttr(outParamKey + "name");
                    parameterType = dr.GetAttr(outParamKey + "type");
                }
                else
                {
                    parameterName = dr.GetAttr(outParamKey + i + "_name");
                    parameterType = dr.GetAttr(outParamKey + i + "_type");
                }

                p.YY("parameterName", parameterName);
                p.YY("sptype", SqlServiceBase.MapXsdToSystemType(parameterType));
                p.YY("spdirection", "OUT");
                p.hY();
            }

            //Get the Input Parameter Count
            int inCount = dr.ListAttrs(inParamKey + "*_name").Length;
            // Input parameters use the same numbering as the outputs and are written only after
            // all outputs.
            for (int i = 0; i <= inCount; i++)
            {
                if (i == 0)
                {
                    parameterName = dr.GetAttr(inParamKey + "name");
                    parameterType = dr.GetAttr(inParamKey + "type");
                }
                else
                {
                    parameterName = dr.GetAttr(inParamKey+i + "_name");
                    parameterType = dr.GetAttr(inParamKey+i + "_type");
                }

                p.YY("parameterName", parameterName);
                p.YY("sptype", SqlServiceBase.MapXsdToSystemType(parameterType));
                p.YY("spdirection", "IN");
                p.hY();
            }
        }
    }
}
