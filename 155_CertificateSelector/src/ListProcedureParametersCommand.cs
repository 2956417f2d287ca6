/*
 * Lists the input and output parameters of a named stored procedure from the service's
 * GetDBMetaData reply. Execute walks each query set's aliases, whose keys are unnumbered for the
 * first and numbered from 1 onward, until StringUtil.vS holds for an alias value. Each alias that
 * StringHelper.h matches against the requested name passes its position to EmitParameters.
 * EmitParameters reads the query at that same position and emits one record per output parameter,
 * then one per input parameter, each with parameterName, sptype and spdirection.
 */
namespace CertificateSelector
{
    // Implementation of Stored Procedure Parameters
    internal class ListProcedureParametersCommand : CommandHelper, ICommand
    {
		public string Describe()
        {
            string info = "<rsb:info desc='Lists the parameters for specified stored procedure in the HPCC Service.'></rsb:info>";
            return info;
        }

        public void Execute(CommandContext context)
        {
            // The requested name is read under "sp" and passed through CommandHelper.O before
            // matching.
            string text = CommandHelper.O(context.VR("sp"));
            // The request names no cluster, so every QuerySet node in the reply is searched.
            string text2 = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n <soap:Body>\n  <GetDBMetaDataRequest>\n   <IncludeStoredProcedures>1</IncludeStoredProcedures>\n  </GetDBMetaDataRequest>\n </soap:Body>\n</soap:Envelope>";
            string data = CommandHelper.f(context, "GetDBMetaData", text2);
            XmlDocumentReader reader = new XmlDocumentReader(context);
            reader.k(null, "/Envelope/Body/GetDBMetaDataResponse/QuerySets/QuerySet", true);
            reader.i(data);
            XmlNodeList<XmlNode> nodes = reader.b();
            bool flag = nodes != null && nodes.b() != 0;
            if (flag)
            {
                for (int i = 0; i < nodes.b(); i++)
                {
                    // flag2 ends the walk. num counts the aliases seen and becomes the suffix of
                    // the next key: querysetaliases_querysetalias_name, then _1_name, _2_name and
                    // so on.
                    bool flag2 = true;
                    int num = 0;
                    string key = "querysetaliases_querysetalias_name";
                    XmlNode querySet = nodes.u(i);
                    do
                    {
                        string text3 = querySet.Ap(key);
                        bool flag3 = !StringUtil.vS(text3);
                        if (flag3)
                        {
                            // A match does not stop the walk, so several matching aliases each
                            // emit their own parameter list.
                            flag3 = StringHelper.h(text, text3);
                            if (flag3)
                            {
                                this.EmitParameters(context, querySet, num);
                            }
                            num++;
                            key = "querysetaliases_querysetalias_" + num + "_name";
                        }
                        else
                        {
                            flag2 = false;
                        }
                    } while (flag2);
                }
            }
        }

        /// <summary>
        /// Index 0 uses unnumbered querysetquery keys, while index 2, for example, uses
        /// querysetqueries_querysetquery_2_. All output parameters are emitted before all input
        /// parameters.
        /// </summary>
        private void EmitParameters(CommandContext context, XmlNode querySet, int index)
        {
            string text = "";
            string text2 = "";
            bool flag = index == 0;
            if (flag)
            {
                text = "querysetqueries_querysetquery_signature_resultsets_resultset_outparams_outparam_";
                text2 = "querysetqueries_querysetquery_signature_inparams_inparam_";
            }
            else
            {
                text = "querysetqueries_querysetquery_" + index + "_signature_resultsets_resultset_outparams_outparam_";
                text2 = "querysetqueries_querysetquery_" + index + "_signature_inparams_inparam_";
            }
            // The loop runs num + 1 times: i = 0 reads the unnumbered name and type keys, and
            // later values of i read keys with i inserted. With num 2 it visits outparam_name,
            // outparam_1_name and outparam_2_name.
            int num = querySet.AL(text + "*_name").Length;
            string text3 = "";
            string text4 = "";
            for (int i = 0; i <= num; i++)
            {
                flag = (i == 0);
                if (flag)
                {
                    text3 = querySet.Ap(text + "name");
                    text4 = querySet.Ap(text + "type");
                }
                else
                {
                    text3 = querySet.Ap(string.Concat(new object[]
                    {
                        text,
                        i,
                        "_name"
                    }));
                    text4 = querySet.Ap(string.Concat(new object[]
                    {
                        text,
                        i,
                        "_type"
                    }));
                }
                // Each output record carries the type mapped through CommandHelper.D and the
                // direction OUT, and ends with a VM call.
                context.MM("parameterName", text3);
                context.MM("sptype", CommandHelper.D(text4));
                context.MM("spdirection", "OUT");
                context.VM();
            }
            // Input parameters follow the same count and key pattern under the inparams prefix and
            // are tagged IN.
            int num2 = querySet.AL(text2 + "*_name").Length;
            for (int i = 0; i <= num2; i++)
            {
                flag = (i == 0);
                if (flag)
                {
                    text3 = querySet.Ap(text2 + "name");
                    text4 = querySet.Ap(text2 + "type");
                }
                else
                {
                    text3 = querySet.Ap(string.Concat(new object[]
                    {
                        text2,
                        i,
                        "_name"
                    }));
                    text4 = querySet.Ap(string.Concat(new object[]
                    {
                        text2,
                        i,
                        "_type"
                    }));
                }
                context.MM("parameterName", text3);
                context.MM("sptype", CommandHelper.D(text4));
                context.MM("spdirection", "IN");
                context.VM();
            }
        }
    }
}
