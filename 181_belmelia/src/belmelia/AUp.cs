/*
 * Runs the same query setup as the other wrappers: OData 4.0, useetags passed to N.gx as false,
 * and H from AHK settings.r(). It then calls base.yv, rethrowing OW messages containing "Resource
 * could not be discovered." as HQK; WI returns c().
 */
using System;
using System.Data.SqlClient;
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia{
internal class AUp : QYU, Yl {
public void Wf(QQU context) {
base.D(context);
q("");
dsv = "4.0";
AUc.q(((QFF)this).N);
AHK settings = new AHK();
settings.A(dsn);
((QFF)this).N.gx("useetags", "false");
dsq = false;
H = settings.r();
try {
base.yv(context);
} catch (OW ex) {
string message = rH.sF(ex);
if (message.Contains("Resource could not be discovered.")) {
throw new HQK(message);
}
throw;
}
}
string Yl.WI() {
return this.c();
}
}
}
