/*
 * Cav creates per-request contexts and fills their input. The constructor builds a resolver, then
 * a connection on that resolver, then a host on the connection. M wraps a new Caa in a Cov and
 * copies settings-derived proxy and logging options into the Caa's bte. B and u take such a Cov
 * back and fill its "_input" item. They then let kR read the "@" switches and set the feed title
 * and link. After l runs, N and r return null. Static helpers look up handler types and tables by
 * index in shared lists.
 */
namespace rpo150X {
using System;using System.Collections;using System.Collections.Specialized;using System.Diagnostics;using System.IO;using System.Reflection;using System.Security.Permissions;using System.Timers;using System.Web;using System.Web.SessionState;using System.Xml;using System.Text;using System.Text.RegularExpressions;using System.Collections.Generic;using System.Data;using System.Threading;using System.Security;using System.Security.Principal;using System.Runtime.InteropServices;using System.Net;

internal sealed class Cav {
private string settings = null;private string name = null;private Cap connection = null;private Cvf resolver = null;private string serialNumber = "INVALID_UNDEFINED_SNO";private int level = 0;private Can host = null;private static CHM knownHandlers = new CHM();private static CHM handlerTables = new CHM();private static CHM registrations = new CHM();public static bool y = false;public static string L = ".NET";private static void ApplyLink(Caa context) {
Col output = context.kA();string title = Ceq.f(output);Col meta = context.r("_meta");meta.nb("rss:link", (Ceq.B() + "?@html"));context.bte.T = title;}public Cav(string settings, string name) {
// A null settings string becomes empty, so O and the Cpo parse in M never receive null.
bool missing = (settings == null);if (missing) {
this.settings = "";} else {
this.settings = settings;}this.name = name;resolver = new Cvf(this);this.connection = new Cap(resolver);host = new Cuf(this.name, this.connection);}public Can e() {
return host;}public string O() {
return settings;}public Cap N() {
return this.connection;}public Cvf r() {
return resolver;}public void B(Coa request, Hashtable parameters) {
Caa context = ((Cov)(request)).k();Col input = context.r("_input");input.Gq("*");bool given = !(parameters == null);if (given) {
// Only string and IEnumerable<string> values are copied; other value types are skipped. A key for
// which Ceq.HE returns null is renamed with CXT.Oy. Each element of a sequence is added under the
// name plus "#", so a kept key "ids" mapped to ["1","2"] gives two "ids#" entries.
IEnumerator keys = parameters.Keys.GetEnumerator();while (keys.MoveNext()) {
string key = ((string)keys.Current);string itemName = key;given = (Ceq.HE(key) == null);if (given) {
itemName = CXT.Oy(key);}object value = parameters[key];given = (value is string);if (given) {
input.UZ(itemName, ((string)value));} else {
given = (value is IEnumerable<string>);if (given) {
IEnumerable<string> values = ((IEnumerable<string>)(value));using (IEnumerator<string> valueIterator = values.GetEnumerator()) {
while (valueIterator.MoveNext()) {
// kR runs only after the input is filled, because it reads the "@" names from it.
string entry = ((string)valueIterator.Current);input.UZ((itemName + "#"), entry);}}}}}}context.kR();ApplyLink(context);}public void u(Coa request, CaT source) {
// Same flow as B, except that all values come from the table's Cay item through UE.
Caa context = ((Cov)(request)).k();Col input = context.r("_input");input.Gq("*");Col values = ((Cay)(source)).c();input.UE(values, false);context.kR();ApplyLink(context);}public Coa M(CvM handler, Cqg output, Cqg stream) {
Caa context = null;context = new Caa(this, handler, output, stream);CSW service = Cpe.e();if (service != (CSW)null) {
// Each option present in the settings overwrites the matching bte field. An absent option leaves
// that field as the new context set it.
service.k();}context.bte.f = this.name;Cpo options = new Cpo(settings);string value = options.e("proxy_server");bool found = value != (string)null;if (found) {
context.bte.X = value;}value = options.e("proxy_port");found = value != (string)null;if (found) {
context.bte.bny = value;}value = options.e("proxy_user");found = value != (string)null;if (found) {
context.bte.O = value;}value = options.e("proxy_password");found = value != (string)null;if (found) {
context.bte.W = value;}value = options.e("proxy_ssl");found = value != (string)null;if (found) {
context.bte.Y = value;}value = options.e("");found = value != (string)null;if (found) {
context.bte.H = value;}value = options.e("proxy_auto");found = value != (string)null;if (found) {
context.bte.A = value;}value = options.e("logoperation");found = value != (string)null;if (found) {
context.bte.J = value;}context.bte.i = settings;context.bte.m = serialNumber;Coa result = new Cov(context);return result;}public void l() {
// Contexts created after this get a null connection and resolver. The finalizer calls this method
// and ignores any exception it throws.
bool open = resolver != (Cvf)null;if (open) {
resolver.a();}resolver = null;this.connection = null;}~Cav() {
try {
l();} catch {

}}private Jz state = null;public Jz g() {
return state;}public void u(Jz value) {
state = value;}public static int W(lJ handler) {
// The loop never stops early, so when several entries share the handler's runtime type, the last
// index wins. -1 means no match.
int index = -1;for (int i = 0; i<knownHandlers.N(); i++) {
lJ known = (lJ)knownHandlers.d(i);bool same = handler.GetType() == known.GetType();if (same) {
index = i;}}return index;}public static CaT[] r(int index) {
// -1, the not-found result of W, gives null, while a stored null becomes an empty array.
CaT[] tables = null;if (index != -1) {
tables = ((CaT[])handlerTables.d(index));bool missing = tables == (CaT[])null;if (missing) {
tables = new CaT[0];}}return tables;}public static void g(CaT table, int index) {
registrations.B(index, table);}}
}
