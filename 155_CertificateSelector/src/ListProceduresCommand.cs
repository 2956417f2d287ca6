/*
 * Lists the stored procedure names of one cluster from the GetDBMetaData reply, emitting one
 * spName record per query. Each QuerySet whose name StringHelper.h matches against the Cluster
 * input is walked over querysetqueries_querysetquery_name, then _1_name, _2_name and onward. The
 * walk stops when StringUtil.vS holds for a key's value.
 */
namespace CertificateSelector
{
    // Implementation of Stored Procedure Names
    internal class ListProceduresCommand : CommandHelper, ICommand
    {
       
		public string Describe()
        {
            string info = null;
            return info;
        }

        public void Execute(CommandContext context)
        {
            string cluster = context.VR("Cluster");
            string text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n <soap:Body>\n  <GetDBMetaDataRequest>\n   <IncludeStoredProcedures>1</IncludeStoredProcedures>\n   <ClusterType/>\n  </GetDBMetaDataRequest>\n </soap:Body>\n</soap:Envelope>";
            string data = CommandHelper.f(context, "GetDBMetaData", text);
            XmlDocumentReader reader = new XmlDocumentReader(context);
            reader.k(null, "/Envelope/Body/GetDBMetaDataResponse/QuerySets/QuerySet", true);
            reader.i(data);
            XmlNodeList<XmlNode> nodes = reader.b();
            // When reader.b() returns null, the command throws "get schema error" before emitting
            // anything.
            bool flag = nodes == null;
            if (flag)
            {
                throw new ServiceException("get schema error");
            }
            for (int i = 0; i < nodes.b(); i++)
            {
                bool flag2 = true;
                int num = 0;
                string key = "querysetqueries_querysetquery_name";
                string text2 = nodes.u(i).Ap("name");
                flag = !StringHelper.h(cluster, text2);
                if (!flag)
                {
                    do
                    {
                        string text3 = nodes.u(i).Ap(key);
                        // num is raised before the next key is built, so after the unnumbered
                        // first key the second key read carries _1_.
                        num++;
                        flag = !StringUtil.vS(text3);
                        if (flag)
                        {
                            key = "querysetqueries_querysetquery_" + num + "_name";
                            context.MM("spName", text3);
                            context.VM();
                        }
                        else
                        {
                            flag2 = false;
                        }
                    } while (flag2);
                }
            }
        }
    }
}
