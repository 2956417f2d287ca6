/*
 * Lists entity names: builds a RequestBuilder from the context inputs, validates the returned
 * text, then maps each type element's typename attribute and text into records. The operation
 * input picks plain tables (sys_tables) or detail-entry views (sys_views), and each accepted name
 * is written back through context.RR and context.bR.
 */
using System;
using System.Linq;
using System.Threading;

namespace App.Labels {
    class EntityListCommand : ServiceOperationBaseImpl, IHandler {
        private static string TypePath = "/response/operation/result/data/type";
        private static string TablesOperation = "sys_tables";
        private static string ViewsOperation = "sys_views";

        public void ListTables(IRequestContext c) {
            context = c;
            RequestBuilder h;
            ResponseParser d = new ResponseParser(context);
            FieldMap a = new FieldMap();
            RecordList<string> g = new RecordList<string>();
            h = new RequestBuilder(context.OZ(), GetConnectionId(context));
            h.C(context.bP("contenttype"));

            if (!(ValueParser.lY(context.bP("logfile"))))
            {
                h.N("TransferredRequest=On");
            }
            
            string o;
            o = context.bP("recordtofile");
            
            if (!(ValueParser.lY(o)))
            {
                h.N("RecordToFile=\"" + o + "\"");
            }
            
            if (ValueParser.Q())
            {
                ValueParser.Hv(context, null);
                h.N("UsePlatformHTTPClient=true");
            }
            
            string n, t, e;
            // Read here but only tested in the loop; any value other than sys_tables or sys_views
            // lets no entity through.
            n = context.bP("operation");

            h.G(context.bP("data"));
            h.a(context.bP("url"));
            e = h.G();
            // The raw reply e is checked before the parser below receives it.
            this.ValidateResponse(e, context);
            
            // The typename attribute becomes the tablename field and the element text becomes
            // desc.
            a.U(EntityListCommand.TypePath + "@typename", "tablename");
            a.U(EntityListCommand.TypePath, "desc");
            d.N(a, EntityListCommand.TypePath, false);
            d.H(e);
            
            using (RecordCursor<IRecordReader> cursor = d.W().U())
            {
                while (cursor.MoveNext())
                {
                    IRecordReader e2 = cursor.Current;
                    t = e2.bZ("tablename");
                    
                    // A name passes when it is not in SupportedTables, is not already in g, and
                    // fits the operation: under sys_views it must be in DetailEntryTables, under
                    // sys_tables it must not. For example, a detail-entry name seen twice under
                    // sys_views is emitted once, and under sys_tables not at all.
                    if (  (this.IndexOfKey(ServiceOperationBaseImpl.SupportedTables, t, false) < 0 && !(g.Contains(t)))  && (   (n.Equals(EntityListCommand.ViewsOperation) && this.IndexOfKey(ServiceOperationBaseImpl.DetailEntryTables, t, false) > -1) || (n.Equals(EntityListCommand.TablesOperation) && this.IndexOfKey(ServiceOperationBaseImpl.DetailEntryTables, t, false) < 0)   ) )
                    {
                        g.Add(t);
                        // The ToPropertyName form is emitted, while g keeps the raw name for the
                        // duplicate check.
                        context.RR("tablename", this.ToPropertyName(t));
                        context.bR();
                    }
                }
            }
            
        }


        public string GetDocumentation() {
            return BuildDescriptionXml();
        }


        protected internal virtual string BuildDescriptionXml() {
            string a = "<rsb:info desc='Lists the available entities on the Intacct server.'>" + ServiceOperationBaseImpl.ProxyInputDefinitions + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/><input name=Data                  desc='The POST data required to list the entities.'/><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return a;
        }
    }
}
