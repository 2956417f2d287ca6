/*
 * Prepares a reply to a mail message. KN reads url, Comment, toAll and MessageId from N. It writes
 * url + ebs + messages/{MessageId}/reply to m, with All appended when toAll is true, and writes
 * the body {"comment":"..."} to y.
 */
namespace belmelia
{
    internal class AHY : AUe
    {
        public AHY()
        {
        }

        public override void KN()
        {
            string url = this.N.BI("url");
            string comment = this.N.BI("Comment");
            // rH.DF gets false as its second argument; only a true result turns the path ending
            // into replyAll.
            bool toAll = rH.DF(this.N.BI("toAll"), false);
            string messageId = this.N.BI("MessageId");
            string body = "{\"comment\":\"" + JsonEscape(comment) + "\"}";

            this.m = url + ebs + "messages/" + rH.Lp(messageId) + "/reply" + (toAll ? "All" : "");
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
