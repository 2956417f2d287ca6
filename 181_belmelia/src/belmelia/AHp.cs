/*
 * Prepares a response to a calendar event invitation. KN requires EventId and maps ResponseType
 * Accept or Decline to the accept or decline path segment. It writes url + ebs +
 * events/{EventId}/{segment} to m and a JSON body to y. Any other ResponseType throws with the
 * value in the message.
 */
namespace belmelia
{
    internal class AHp : AUe
    {
        public AHp()
        {
        }

        public override void KN()
        {
            string url = this.N.BI("url");
            string responseType = this.N.BI("ResponseType");
            string eventId = this.N.BI("EventId");
            // rH.Do supplies "true" before rH.DF, and the body receives the literal true or false.
            string sendResponse = rH.DF(rH.Do(this.N.BI("SendResponse"), "true"), true) ? "true" : "false";
            string comment = this.N.BI("Comment");

            if (rH.Le(eventId))
            {
                throw AHS.t("500", "Column {0} is required", "EventId");
            }

            if (rH.Dm(responseType, "Accept"))
            {
                responseType = "accept";
            }
            else if (rH.Dm(responseType, "Decline"))
            {
                responseType = "decline";
            }
            else
            {
                throw AHS.t("500", "This response type is not valid: '{0}'. Allowed responses are: Accept, Decline.", responseType);
            }

            string body = "{\"sendResponse\":" + sendResponse;
            // Without a comment the body is {"sendResponse":true}; with one, an escaped "comment"
            // member is added before the closing brace.
            body += rH.Le(comment) ? "}" : ", \n \"comment\": \"" + JsonEscape(comment) + "\" }";

            this.m = url + ebs + "events/" + rH.Lp(eventId) + "/" + responseType;
            this.y = body;
        }

        private static string JsonEscape(string value)
        {
            if (value == null)
            {
                return "";
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }

            return builder.ToString();
        }
    }
}
