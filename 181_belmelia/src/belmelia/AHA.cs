/*
 * Builds a forward-message request. KN reads url, ToRecipients, Comment, MessageId and UserId
 * through N.BI. It puts a JSON body with the comment and one recipient entry into y, and points m
 * at messages/{MessageId}/forward, below /users/{UserId} or below ebs.
 */
using System.Text;
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia {
internal class AHA : AUe {
public override void KN() {
string baseUrl = this.N.BI("url");
string recipients = this.N.BI("ToRecipients");
string comment = this.N.BI("Comment");
string messageId = this.N.BI("MessageId");
// The whole ToRecipients string becomes the address of a single toRecipients entry, so the text is
// never split into several recipients here.
string body = "{\"comment\":\"" + JsonEscape(comment) + "\", \"toRecipients\": [{\"emailAddress\": {\"address\":\"" + JsonEscape(recipients) + "\"}}]}";
string userId = this.N.BI("UserId");
if (!rH.Le(userId)) {
m = baseUrl + "/users/" + rH.Lp(userId) + "/messages/" + messageId + "/forward";
} else {
m = baseUrl + ebs + "messages/" + messageId + "/forward";
}
y = body;
}

static string JsonEscape(string value) {
if (value == null) {
return null;
}
StringBuilder builder = new StringBuilder(value.Length);
foreach (char c in value) {
switch (c) {
case '\\':
builder.Append("\\\\");
break;
case '"':
builder.Append("\\\"");
break;
case '\n':
builder.Append("\\n");
break;
case '\r':
builder.Append("\\r");
break;
case '\t':
builder.Append("\\t");
break;
default:
if (c < ' ') {
builder.Append("\\u").Append(((int)c).ToString("x4"));
} else {
builder.Append(c);
}
break;
}
}
return builder.ToString();
}
}
}
