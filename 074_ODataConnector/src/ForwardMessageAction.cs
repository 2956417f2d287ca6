/*
 * Forwards an existing mail message. After Initialize, it builds a small JSON body from the
 * Comment and ToRecipients values. It sends the body to Url + me/messages('id')/forward, using the
 * connection's oauthaccesstoken as a bearer header.
 */
using System;
using System.Web;

namespace ODataConnector
{
    class ForwardMessageAction : ODataOperationBase, IAction
    {
        #region IAction

        public void Execute(ActionContext context)
        {
            Initialize(context);
            string apiUrl = context.TJ("Url");
            string authToken = this.ConnectionSettings.WZ("oauthaccesstoken");
            string toRecipients = context.TJ("ToRecipients");
            string comment = context.TJ("Comment");
            string messageId = context.TJ("MessageId");

            RestClient oReqp = new RestClient(this.RequestSettings);

            // The whole ToRecipients value becomes one EmailAddress entry. Both values are
            // JavaScript-string-encoded, so quotes or backslashes in them cannot end the JSON
            // strings early.
            string formData = "{\"Comment\":\"" + HttpUtility.JavaScriptStringEncode(comment) + "\", \"ToRecipients\": [{\"EmailAddress\": {\"Address\":\"" + HttpUtility.JavaScriptStringEncode(toRecipients) + "\"}}]}";
            string resultFromCall = "";
            oReqp.K("Authorization", "Bearer " + authToken);
            oReqp.K("Accept", "application/json");
            oReqp.E("application/json");
            oReqp.Y(formData);

            oReqp.q(apiUrl + "me/messages('" + EscapeKey(messageId) + "')/forward");
            resultFromCall = oReqp.q();

            context.ML("result", "result");
        }

        public string GetDescription()
        {
            return null;
        }

        private static string EscapeKey(string key)
        {
            // Doubling single quotes keeps the key valid inside the quoted OData literal, e.g.
            // ab'c becomes ab''c before percent-encoding. A null key becomes an empty string.
            return Uri.EscapeDataString((key ?? "").Replace("'", "''"));
        }
        #endregion
    }
}
