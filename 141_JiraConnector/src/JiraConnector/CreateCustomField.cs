/*
 * Creates a Jira custom field by posting a JSON body built from the Name, Type, optional
 * Description and SearcherKey inputs to the field endpoint. The reply is read through an nrx
 * reader that registers this object through AI. ReturnFieldInfo trims the current result row to
 * its id, key and name columns and then calls Tb.
 */
using System;

namespace JiraConnector
{
    internal class CreateCustomField : ExecutableOperation, xZ, gq
    {
        public string GetDefaultValue()
        {
            string result = null;
            return result;
        }

        public void Execute(OperationRequest request)
        {
            string text = request.NT("BaseApiUrl");
            // Only the Cloud branch passes the base URL through Ur, with api/2 and api/3 as
            // arguments; both branches then append field/.
            if (ConnectionStringParser.tn(request.NT("IsCloudInstance"), false))
            {
                text = ConnectionStringParser.Ur(text, "api/2", "api/3") + "field/";
            }
            else
            {
                text += "field/";
            }
            JiraRestRequest restRequest = new JiraRestRequest(request, CreateFieldReader(request));
            restRequest.sd(this.BuildRequestBody(request), text);
            restRequest.D("post");
        }

        public virtual void ReturnFieldInfo(OperationRequest request)
        {
            // The three values are read before the two Clear calls, because clearing would discard
            // them.
            string text = request.TM().gk("id");
            string text2 = request.TM().gk("key");
            string text3 = request.TM().gk("name");
            request.TM().Tv().Clear();
            request.TM().TF().Clear();
            request.TM().Iz("id", text);
            request.TM().Iz("key", text2);
            request.TM().Iz("name", text3);
            request.Tb();
        }

        public virtual void OnResults(BatchList<ResultRow> results)
        {
        }

        private string BuildRequestBody(OperationRequest request)
        {
            ResultRow values = request.Tj();
            string text = values.gk("Name");
            string text2 = values.gk("Type");
            string text3 = values.gk("SearcherKey");
            BulkBody body = new BulkBody();
            body.Q("/json/name", text, ValueSet<BulkValue>.t);
            body.Q("/json/type", text2, ValueSet<BulkValue>.t);
            // Description is written only when it passes the Kp guard; Name, Type and SearcherKey
            // are written unconditionally.
            if (!ConnectionStringParser.Kp(values.gk("Description")))
            {
                body.Q("/json/description", values.gk("Description"), ValueSet<BulkValue>.t);
            }
            body.Q("/json/searcherKey", text3, ValueSet<BulkValue>.t);
            return body.ToString();
        }

        /// <summary>
        /// Reader rooted at /json with this object registered through AI; wv is called last, after
        /// the root and the handler are set.
        /// </summary>
        private nrx CreateFieldReader(OperationRequest request)
        {
            nrx reader = new nrx(request, false);
            reader.M.Add("/json");
            reader.AI(this);
            reader.wv();
            return reader;
        }
    }
}
