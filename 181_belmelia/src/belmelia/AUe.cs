/*
 * Base for single-request operations: Wf calls r, KN, Kg and KS in that order. r prepares N,
 * resolves ebs to users/{UserId}/, groups/{GroupId}/ or me/, and sets ebr to POST. KN, which
 * subclasses must override, sets m and optionally y and ebr. Kg sends JSON with the bearer token,
 * y as the body when rH.Le does not hold for it, and the optional stream h, and stores the
 * response text in Q. KS records Success and emits the row.
 */
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia {
internal class AUe : QFF, Yl {
protected internal string m;
protected internal string y;

protected internal string ebr;

protected internal string Q;

protected internal string ebs;

protected internal Qvd h;

public void Wf(QQU context) {
r(context);
this.KN();

Kg();
this.KS();
}
public virtual void r(QQU context) {
base.D(context);
AUc.q(this.N);
ResolveOwnerPath((er)context.Ox("connection"));
ebr = "POST";
}
public virtual void KN() {
// Calling Wf on a class that does not override KN always fails here.
throw new OW("500", "Method must be overriden!");
}
public virtual void Kg() {
QdM settings = this.N;
rH.CH(settings, QzH.i, QzH.v);
QY request = new QY(settings, ez.XM(dsn));
request.VG(m);
request.h("application/json");
request.qy("application/json");
request.G("Bearer " + settings.BI("oauthaccesstoken"));
if (h != null) {
request.po(h);
}
QI client = new QI(request);
if (!rH.Le(y)) {
client.r(y);
}
try {
Q = new Qx().k(client, ebr);
} finally {
client.K();
}
}
public virtual void KS() {
dsn.gC("Success", "true");
dsn.mW();
}

void ResolveOwnerPath(er connection) {
// When QpH.s holds for the connection, a UserId is required either on the connection or as the
// row's userid.
if (QpH.s(connection) && rH.Le(connection.aI("UserId")) && rH.Le(dsn.mT().BI("userid"))) {
throw AHS.t("500", "Required Input or Connection Property: [{0}] is missing, or not supported by this query.", new object[] { "UserId" });
}
// UserId and GroupId are mutually exclusive; with neither, requests go under me/.
if (!rH.Le(connection.aI("UserId")) && !rH.Le(connection.aI("GroupId"))) {
throw AHS.t("500", "Only one of the properties UserId or GroupId should be specified in the connection string.", new object[0]);
}
if (!rH.Le(connection.aI("UserId"))) {
ebs = "users/" + connection.aI("UserId") + "/";
} else if (!rH.Le(connection.aI("GroupId"))) {
ebs = "groups/" + connection.aI("GroupId") + "/";
} else {
ebs = "me/";
}
}

public string WI() {
return null;
}
}
}
