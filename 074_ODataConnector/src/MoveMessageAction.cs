/*
 * Moves a mail message to another folder. After Initialize, it sends a JSON body holding
 * DestinationId to Url + me/messages('id')/move. The connection's oauthaccesstoken is sent as a
 * bearer header, and the response is kept in resultFromCall.
 */
using System;
using System.Web;

namespace ODataConnector
{
    class MoveMessageAction : ODataOperationBase, IAction
    {
        #region IAction

        public void Execute(ActionContext context)
        {
            Initialize(context);
            string apiUrl = context.TJ("Url");
            string authToken = this.ConnectionSettings.WZ("oauthaccesstoken");
            string destinationId = context.TJ("DestinationId");
            string messageId = context.TJ("MessageId");

            RestClient oReqp = new RestClient(this.RequestSettings);

            // DestinationId is the only body field and is encoded so that quotes in it cannot
            // break the JSON string.
            string formData = "{\"DestinationId\":\"" + HttpUtility.JavaScriptStringEncode(destinationId) + "\"}";
            string resultFromCall = "";
            oReqp.K("Authorization", "Bearer " + authToken);
            oReqp.K("Accept", "application/json");
            oReqp.E("application/json");
            oReqp.Y(formData);

            oReqp.q(apiUrl + "me/messages('" + EscapeKey(messageId) + "')/move");
            resultFromCall = oReqp.q();

            context.ML("result", "result");
        }

        public string GetDescription()

        {
            return null;
        }

        private static string EscapeKey(string key)
        {
            // Escapes the key the same way as the forward action: single quotes are doubled for
            // the OData literal, then the result is percent-encoded. Null becomes empty.
            return Uri.EscapeDataString((key ?? "").Replace("'", "''"));
        }
        #endregion
    }
}
