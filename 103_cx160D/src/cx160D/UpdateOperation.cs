/*
 * Updates one row with a PATCH. The URL is built from the base Url, the query table and the id
 * from a.si(). Conversations go to "groups/{groupid}/conversations/{id}" with
 * BuildConversationBody and need both ids. Files go to "me/drive/items/{id}" and other tables to
 * "me/{table}/{id}", both with a body from BuildJsonBody.
 */
using evdefen.util;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class UpdateOperation : GraphOperationBase,
        cr
    {
        public void vs(Fia a)
        {
            Initialize(a);

            FJv language = (FJv)a.jK("language.service");
            Fxq query = language.sw("_query");
            string table;
            string id, path, method;

            table = query.GetAttr("table");
            id = a.si().GetAttr("id");
            path = "";
            method = "PATCH";

            string baseUrl = requestProps.GetAttr("Url");
            string url;

            url = baseUrl + "me/" + table + '/' + id;
            if (FKy.Yb (table, "conversations")) {
                string groupId;

                groupId = a.se("groupid");
                // If either id is missing, a 500 error is thrown before any body is built.
                if (FKy.Ov (id) || FKy.Ov (groupId))
                    throw FbW.U ("500", "Not enough parameters in the condition", new object[0]);

                url = baseUrl + "groups/" + groupId + '/' + table + '/' + id;
                requestProps.SetAttr ("postdata", BuildConversationBody ());
            }
            else {
                if (FKy.Yb (table, "files")) {
                    path = "drive/items";
                    url = baseUrl + "me/" + path + '/' + id;
                }
                // BuildJsonBody leaves out read-only and empty columns, so only supplied writable
                // fields are sent in the patch.
                requestProps.SetAttr ("postdata", BuildJsonBody (table));
            }

            requestProps.SetAttr("url", url);
            requestProps.SetAttr("requesttype", method);

            context.uQ(new Fbr(), requestProps);
        }

        public string iY()
        {
            FDx info = new FDx();

            info.jO("<rsb:info                     desc='Executes a request against Hubspot.'>");
            info.jO("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            info.jO("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            info.jO("</rsb:info>");

            return info.ToString();
        }
    }
}
