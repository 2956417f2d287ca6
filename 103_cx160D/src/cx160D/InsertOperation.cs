/*
 * Creates a row in the query table. Files get a PUT of the raw Content value to a child path under
 * the parent item. Conversations get a POST of BuildConversationBody under a group, and every
 * other table gets a POST of BuildJsonBody under "me/". The finished requestProps goes to
 * context.uQ with a new Fbr.
 */
using evdefen.util;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class InsertOperation : GraphOperationBase,
        cr
    {
        public void vs(Fia a)
        {
            Initialize(a);

            string baseUrl = requestProps.GetAttr("Url");
            FJv language = (FJv)a.jK("language.service");
            Fxq query = language.sw("_query");
            string table = query.GetAttr("table");
            string url = baseUrl;
            string parentId, name, groupId;

            // Example: parent "p1" and Name "a.txt" give base +
            // "me/drive/items/p1/children/a.txt/content". A missing parent id throws a 500 error
            // before any URL is built.
            if (FKy.Yb(table, "files"))
            {
                parentId = a.se("parentreference_id");
                if (FKy.Ov(parentId))
                    throw FbW.U("500", "Column {0} is required", new object[] { "ParentReference_Id" });

                name = a.se("Name");
                url = url + "me/drive/items/" + parentId + "/children/" + name + "/content";

                requestProps.SetAttr("requesttype", "PUT");
                requestProps.SetAttr("postdata", a.se("Content"));
            }
            else if (FKy.Yb(table, "conversations")) {
                groupId = a.se("groupid");
                // A missing group id throws a 500 error naming GroupID before the body is built.
                if (FKy.Ov(groupId))
                    throw FbW.U("500", "Column {0} is required", new object[] { "GroupID" });
                url = url + "groups/" + groupId + '/' + table;
                requestProps.SetAttr("postdata", BuildConversationBody());
                requestProps.SetAttr("requesttype", "POST");
            }
            else {
                url = url + "me/" + table;
                // BuildJsonBody calls GetColumns, which also sets the table, sysresults and
                // connectionobject keys on requestProps before it is sent.
                requestProps.SetAttr("postdata", BuildJsonBody(table));
                requestProps.SetAttr("requesttype", "POST");
            }

            requestProps.SetAttr("url", url);

            context.uQ(new Fbr(), requestProps);
        }

        /// <summary>
        /// Besides the wildcard entries, the descriptor lists an id output.
        /// </summary>
        public string iY()
        {
            FDx info = new FDx();

            info.jO("<rsb:info                     desc='Executes a request against Hubspot.'>");
            info.jO("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            info.jO("<output name='id'             desc='Id of the returned entity.' />");
            info.jO("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            info.jO("</rsb:info>");

            return info.ToString();
        }
    }
}
