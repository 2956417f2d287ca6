/*
 * Routes named operations. Wf prepares N through L, then compares operationName with each known
 * name using rH.Dm and passes the matching handler to context.Oy. SendMail instead goes to
 * context.gJ with an Avp built with true and N. GetOAuthAccessToken and RefreshOAuthAccessToken
 * both use AHI.
 */
using EvdeFen.Extensions;

namespace belmelia {
internal class AUz : QFF, Yl {
public string WI() {
return null;
}
public void Wf(QQU context) {
L(context);
string operation = context.OO("operationName");
// The connection is read again here so that its L call receives constraintTypes and the operation
// name before dispatch.
dsu = (er)context.Ox("connection");
dsu.L(context.OO("constraintTypes"), operation);
if (rH.Dm(operation, "GetOAuthAuthorizationURL")) {
context.Oy((Yl)new AHO());
}
if (rH.Dm(operation, "GetOAuthAccessToken")) {
context.Oy((Yl)new AHI());
}
if (rH.Dm(operation, "GetAdminOAuthAuthorizationURL")) {
context.Oy((Yl)new AHd());
}
if (rH.Dm(operation, "RefreshOAuthAccessToken")) {
context.Oy((Yl)new AHI());
}
if (rH.Dm(operation, "DismissEventReminder")) {
context.Oy((Yl)new AUF());
}
if (rH.Dm(operation, "DownloadAttachments")) {
context.Oy((Yl)new AUY());
}
if (rH.Dm(operation, "ForwardMail")) {
context.Oy((Yl)new AHA());
}
if (rH.Dm(operation, "MoveMail")) {
context.Oy((Yl)new AHN());
}
if (rH.Dm(operation, "ReplyToMessage")) {
context.Oy((Yl)new AHY());
}
if (rH.Dm(operation, "RespondToEvent")) {
context.Oy((Yl)new AHp());
}
if (rH.Dm(operation, "SendMail")) {
context.gJ((Yl)new Avp(true), this.N);
}
if (rH.Dm(operation, "SnoozeEventReminder")) {
context.Oy((Yl)new AHG());
}
}

/// <summary>
/// N is taken from context.mU only when it is null. Its url is then reset to the environment's
/// Graph base plus v1.0/ on every call, with GLOBAL when AzureEnvironment fails rH.Do.
/// </summary>
protected internal void L(QQU context) {
dsn = context;
er connection = (er)context.Ox("connection");
if (this.N == null) {
this.N = context.mU();
}
rH.sr(context.mT(), this.N, false);
string environment = rH.Do(connection.aI("AzureEnvironment"), "GLOBAL");
string graphUrl = Qzz.j(environment);
this.N.gx("url", graphUrl + "v1.0/");
AUT.k(context, this.N);
}
}
}
