/*
 * Sends a delete for one row of the query table. Initialize prepares requestProps, and the target
 * URL is built from three parts: the base Url, the table name from the "_query" property set and
 * the id from a.si(). After url and requesttype are set, requestProps goes to context.uQ with a
 * new Fbr.
 */
using evdefen.os;
using evdefen.util;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class DeleteOperation : GraphOperationBase,
        cr
    {
        public void vs(Fia a)
        {
            Initialize(a);

            FJv language = (FJv)a.jK("language.service");
            Fxq query = language.sw("_query");
            string table = query.GetAttr("table");
            Fxq item = a.si();
            string id = item.GetAttr("id");
            string path = "";
            string baseUrl = requestProps.GetAttr("Url");

            // The default form is base + "me/{table}/{id}". With table "files" and id "42" it
            // becomes base + "me/drive/items/42"; with "conversations" it becomes base +
            // "groups/{groupid}/conversations/42".
            string url = baseUrl + "me/" + table + '/' + id;
            if (FKy.Yb(table, "files"))
            {
                path = "drive/items";
                url = baseUrl + "me/" + path + '/' + id;
            }
            else if (FKy.Yb(table, "conversations")) {
                string groupId = a.se("groupid");
                url = baseUrl + "groups/" + groupId + '/' + table + '/' + id;
            }

            requestProps.SetAttr("url", url);
            requestProps.SetAttr("requesttype", "DELETE");
            
            context.uQ(new Fbr(), requestProps);
        }

        /// <summary>
        /// Returns descriptor XML whose input and output entries both use the wildcard name.
        /// </summary>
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
