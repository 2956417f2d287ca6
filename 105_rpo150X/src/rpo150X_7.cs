/*
 * Defines three request-processing types. Cao is a handler that ignores items and writes either
 * the context's prepared byte buffer or an "ERROR:" line to the output stream. CaS turns an info
 * node's attributes and script children into an XML fragment held in a Caq. Caa is the per-request
 * context: a named-item table, stacks of handlers, input, output and meta items balanced around
 * each run, format switches parsed by kR, and helpers for services, reflection calls and unique
 * names.
 */
using System;
namespace rpo150X {
using System.Collections;using System.Collections.Generic;using System.Diagnostics;using System.IO;using System.Reflection;using System.Runtime.Versioning;using System.Security.Claims;using System.Security.Cryptography;using System.Security.Cryptography.X509Certificates;using System.Security.Permissions;using System.Text;using System.Text.RegularExpressions;internal sealed class Cao : Cqa, CqS {
public void Un(Caa context, Col item) {
}public void DY(Caa context) {
// Nothing is written when the stream or bte.bnv is null. An IOException is rethrown as CoT
// "rsb:write_response".
byte[] data = context.bte.bnv;try {
bool canWrite = !((context.btj == null) || (data == null));if (canWrite) {
context.btj.Gv(data);context.btj.DD();}} catch (IOException ex) {
throw new CoT("rsb:write_response", ("The MelmeTro Engine failed to write to the response because of the following error. " + Cyk.u(ex)));}
}public void Um(Caa context, CoT error) {
try {
// The error text is prefixed with "ERROR:" and encoded by CTf.u. IOException handling is the same
// as in DY.
bool canWrite = !((context.btj == null) || (error == null));if (canWrite) {
context.btj.Gv(CTf.u(("ERROR:" + Cyk.u(error))));context.btj.DD();}} catch (IOException ex) {
throw new CoT("rsb:write_response", ("The MelmeTro Engine failed to write to the response because of the following error. " + Cyk.u(ex)));}
}public void DF(Caa context) {
}}internal sealed class CaS : Cql {
private string description = "";private Caq info = null;private string keywords = "";private string title = "";private string treatAs = "list";private string url = "";private string properties = "";private CyH node;public CaS(CyH owner) {

// Attribute names are tested in order. "desc", "title" and "url" are case-sensitive prefixes;
// "treatas" and "keywords" are whole names ignoring case; "prop" is a prefix ignoring case. Any
// other name throws Coy, so "Title" fails because its lowercase form passes none of the later
// tests. A repeated attribute overwrites the earlier value.
node = owner;int count = 0;Cad.d(node.a());CHi attributes = node.clg.g();while (attributes.Do()) {
Cyv attribute = (Cyv)attributes.DL();string attrName = attribute.B();string attrValue = attribute.g();bool matched = (attrName.StartsWith("desc"));
if (matched) {
this.description = attrValue;} else {matched = (attrName.StartsWith("title"));if (matched) {
title = attrValue;} else {matched = (attrName.StartsWith("url"));if (matched) {
this.url = attrValue;}else {matched = (attrName.ToLower().Equals("treatas"));if (matched) {
treatAs = attrValue;}else {matched = (attrName.ToLower().Equals("keywords"));if (matched) {
keywords = attrValue;}else {matched = (attrName.ToLower().StartsWith("prop"));if (matched) {
properties = attrValue;} else {
throw new Coy("rsb:info", ("Attribute " + attrName + " is not recognized by Info keyword."), node);}}}}}}count++;}try {
// Only children whose b is a CvS contribute, each after its q flag is set. A CoT raised while
// building or loading the fragment becomes a Coy tied to this node.
string xml = ("<rsb:info description=\"" + this.description + "\" keywords=\"" + keywords + "\" title=\"" + title + "\" treatas=\"" + treatAs + "\" url=\"" + this.url + "\" properties=\"" + properties + "\">");CHM children = node.r();CHi childIterator = children.g();while (childIterator.Do()) {
CyH child = (CyH)childIterator.DL();bool isScript = (child.b is CvS);if (isScript) {
CvS script = (CvS)child.b;script.q = true;xml += script.h(null);}}xml += "</rsb:info>";info = new Caq(Ceq.UW(node.E.cmh));info.O(xml);} catch (CoT ex) {
throw new Coy("rsb:info", ex.M(), node);}
}public void DC(Caa context) {
// Notifies btc through u when btc is set, then stores the node's clj in btf.
context.u();context.OX(node.clj);}public Caq Q() {
return info;}
}internal sealed class Caa {
internal CHW Y;internal Can belvilor;internal CHW btb = new CHW();internal Cea btc = null;internal string btd = "\n";public CeH bte = new CeH();internal CHW o = new CHW();internal int btf = 0;internal bool bti = false;internal bool K = false;public Cqg btj = null;public Cap btl = null;internal string V = "";internal Cqg A = null;internal Cvf btm = null;internal CHW btn = new CHW();private CHz handlers;private CHz outputs;private CHz metas;private CHz items;private Cav engine = null;internal CpM btk;internal CHz n;public Caa(Cav owner, CqS handler, Cqg output, Cqg stream) {
// The constructor lays the base of each stack. outputs and items both start with "_output", which
// is passed "_input" through Gp. metas starts with "_meta", handlers with the given handler, and n
// with null. InitWriter reads the engine's Jz state once, so that state has to be set before the
// context is built.
engine = owner;btl = owner.N();belvilor = owner.e();btm = owner.r();btk = new CpM();OP(stream);btj = output;Y = new CHW();outputs = new CHz();items = new CHz();metas = new CHz();handlers = new CHz();this.n = new CHz();this.n.X(null);Col input = this.r("_input");N().a("_input", input);Col meta = this.r("_meta");Col result = this.r("_output");result.Gp(input);N().a("_output", result);this.z(result);Ob(result);ON(meta);handlers.X(handler);Col current = new Cvo(this);N().a("_", current);CSW service = Cpe.e();CSk settings = new CSk(this);N().a(CSk.P, settings);CoJ about = new CoJ(this);N().a("_about", about);CSC contextItem = new CSC(this);N().a("_context", contextItem);Coz extra = new Coz(this);N().a(Coz.A, extra);CSe rsb = new CSe(this);N().a("_rsb", rsb);this.InitWriter();}public void O(CeJ entry) {
o.a(Ceq.UQ(entry.F), entry);}public void N(CeJ entry) {
bool exists = o.a(Ceq.UQ(entry.F)) != null;if (exists) {
o.l(Ceq.UQ(entry.F));}}public void t(string script, Col input, CqS handler, Col output, Col meta) {
Cqp runner = Ceq.S(this, ((string)this.n.k()), script);Execute(runner, input, handler, output, meta, script);}public void c(lJ source, Col input, CqS handler, Col output, Col meta) {
Cqp runner = new CaW(source);Execute(runner, input, handler, output, meta, Ceq.t(source));}void Execute(Cqp runner, Col input, CqS handler, Col output, Col meta, string name) {
// Each non-null argument is pushed before the run and popped in finally. Input goes onto outputs
// (z/kF), output onto items (Ob/kx), meta onto metas (ON/kL) and handler onto handlers (f/kW). The
// stacks stay balanced even when the runner throws. bte.u takes name only while it is still null.
try {
bool given = !(input == (Col)null);if (given) {
this.z(input);}given = !(output == (Col)null);if (given) {
Ob(output);}given = !(meta == (Col)null);if (given) {
ON(meta);}given = !(handler == (CqS)null);if (given) {
f(handler);}given = !(bte.u != null);if (given) {
bte.u = name;}runner.Up(this, true);} finally {
bool pushed = !(input == (Col)null);if (pushed) {
kF();}pushed = !(output == (Col)null);if (pushed) {
kx();}pushed = !(meta == (Col)null);if (pushed) {
kL();}pushed = !(handler == (CqS)null);if (pushed) {
kW();}}
}public Col k() {
return new Col();}private void InitWriter() {
Caf writer = new Caz(this.belvilor, engine.g());Caf wrapped = new Cvk(writer, this.belvilor);bte.v = wrapped;}public void X(string name) {
try {
// Names that normalize to a leading '_' are never removed. A removed item has its bri cleared, and
// a CoT is ignored.
string key = Ceq.Hb(name);bool reserved = (key[0] == '_');if (reserved) {
return ;}Col item = (Col)N().a(key);bool exists = !(item == (Col)null);if (exists) {
N().l(key);item.bri = "";}} catch (CoT) {
}}public void u() {
bool hasListener = btc != null;if (hasListener) {
btc.B(this);}}public CqS I() {
return (CqS)handlers.u(0);}public Col h() {
return (Col)metas.u(0);}public CHW N() {
return Y;}public Ceg P(string name) {
return btk.S(name, this);}public fi J(string name) {
return btk.d(name, this);}public object g(string typeName, string methodName, string[] args) {
object result = null;try {
// Calls a static method that btk.P finds. Given args ["a","b"], a two-parameter method receives
// them unchanged, and a three-parameter method receives [Cov(this),"a","b"]. Any other parameter
// count returns null without a call. Every exception is rethrown as CoT "rsb:invoke_function".
MethodInfo method = btk.P(typeName, methodName, args, this);ParameterInfo[] parameters = method.GetParameters();bool match = (parameters.Length == args.Length);if (match) {
result = method.Invoke(null, ((object[])(args)));} else {
match = (parameters.Length == args.Length + 1);if (match) {
object[] callArgs = new object[parameters.Length];callArgs[0] = new Cov(this);CHa.L(args, 0, callArgs, 1, args.Length);result = method.Invoke(null, callArgs);}}} catch (Exception ex) {
throw new CoT("rsb:invoke_function", ("The function '" + typeName + "." + methodName + "' could not be found. The error was: " + Cyk.u(ex)));}return result;}public Col a(string name) {
return e(name);}public Col t(string name) {
// Unlike r, this normalizes the name with Ceq.Hb and refuses to create a '_' item. An existing
// reserved item is still returned.
string key = Ceq.Hb(name);Col item = (Col)N().a(key);bool missing = (item == (Col)null);if (missing) {
bool reserved = (key[0] == '_');if (reserved) {
throw new CoT("rsb:create_item", "Item names starting with the character \'_\' are reserved for internal items.Such items cannot be created.");}item = new Col();N().a(key, ((object)item));item.bri = key;}return item;}public Col r(string name) {
Col item = (Col)N().a(name);bool missing = (item == (Col)null);if (missing) {
item = new Col();N().a(name, ((object)item));item.bri = name;}return item;}public Cef y(string name) {
return btk.h(name, this);}public Col e(string name) {
try {
return (Col)N().a(Ceq.Hb(name));} catch (CoT) {
return null;}}public Col k(string name) {
return (Col)N().a(name);}public Caf Q() {
return bte.v;}public lJ h(string name) {
return btk.y(name, this);}public Cqg M() {
return ko();}public string l(string prefix) {
// Returns the first of prefix1, prefix2 and so on that is absent from Y, so "row" with "row1"
// taken gives "row2". A null or empty prefix becomes "_default". The name is not reserved, so a
// second call before the item exists returns the same name.
bool empty = ((prefix == null) || (prefix.Equals("")));if (empty) {
prefix = "_default";}bool locked = false;Caa owner = this;try {
System.Threading.Monitor.Enter(owner, ref locked);int counter = 1;do {
string candidate = (prefix + counter++);bool taken = (this.k(candidate) != (Col)null);if (taken) {
continue;}return candidate;} while (true);} finally {
if (locked) {
System.Threading.Monitor.Exit(owner);}}}public Caa Q(CqS handler, Cqg output, Cqg stream) {
// The child gets its own item table and stacks but shares o with this context.
Caa child = new Caa(engine, handler, output, stream);child.o = this.o;return child;}public object d(string serviceName) {
// Each call makes a new service object. A null or unknown name gives null.
bool match = serviceName == null;if (match) {
return null;}match = serviceName.Equals("file.service");if (match) {
return new Ceu(this);}match = serviceName.Equals("language.service");if (match) {
return new CqC(this);}match = serviceName.Equals("log.service");if (match) {
return new Cqq(this);}match = serviceName.Equals("event.service");if (match) {
return new Cey(this);}return null;}public CqS z() {
return (CqS)handlers.k();}public Col kA() {
return (Col)outputs.k();}public Col kk() {
return (Col)metas.k();}public Col ks() {
return (Col)items.k();}public CqS kW() {
// These pops return null instead of throwing when the stack cannot yield a value.
CqS handler;try {
handler = (CqS)handlers.B();} catch (Exception) {
return null;}return handler;}public Col kF() {
Col item;try {
item = (Col)outputs.B();} catch (Exception) {
return null;}return item;}public Col kL() {
Col item;try {
item = (Col)metas.B();} catch (Exception) {
return null;}return item;}public Col kx() {
Col item;try {
item = (Col)items.B();} catch (Exception) {
return null;}return item;}public void kR() {
// Only input names starting with "@" are handled, each with its first value. The first matching
// test wins, so exact "@odata" and "@odataj" are checked before the "@odata" prefix. "@format"
// turns its value into the name, so @format=json is handled as "@json". A format value that
// matches no switch is copied into bte.bnu by the formatGiven test. Each "-x" variant also passes
// "ex_non_rss" to Ceq.I.
Col input = this.r("_input");Col meta = kk();CHM names = input.V("*");bool formatGiven = false;for (int i = 0; i<names.N(); i++) {
string name = ((string)names.M(i));string value = ((string)input.UL(name, true).M(0));bool match = (name.StartsWith("@"));if (match) {
match = (name.Equals("@format"));if (match) {
formatGiven = true;name = ("@" + value);}match = (name.Equals("@html"));if (match) {
bte.bnu = "html";continue;}match = (name.Equals("@html-x"));if (match) {
bte.bnu = "html";Ceq.I("ex_non_rss", bte);continue;}match = (name.Equals("@info"));if (match) {
bte.g = "info";continue;}match = (name.Equals("@x-http-method"));if (match) {
// The lowercased override is stored only when the current method is absent or CMo.N matches it to
// post or get.
string method = meta.Uo("", false);match = !((method != null) && !CMo.N(method, "post") && !CMo.N(method, "get"));if (match) {
meta.nb("data:httpmethod", value.ToLower());}continue;}match = (name.Equals("@odata"));if (match) {
bte.bnu = "odata";continue;}match = (name.Equals("@odataj"));if (match) {
bte.bnu = "odata_json";continue;}match = (name.Equals("@infoxml"));if (match) {
bte.bnu = "infoxml";bte.g = "info";continue;}match = (name.Equals("@json"));if (match) {
bte.bnu = "json";continue;}match = (name.Equals("@json-x"));if (match) {
bte.bnu = "json";Ceq.I("ex_non_rss", bte);continue;}match = (name.Equals("@jsonp") || name.Equals("@callback"));if (match) {
// While Ceq.a(value) holds, the callback name falls back to the first "callback" input, then the
// first "jsonp" input, then "jsonpResponse".
bte.bnu = "jsonp";match = Ceq.a(value);if (match) {
CHM callbacks = input.UL("callback", true);match = (callbacks != null);if (match) {
value = ((string)callbacks.M(0));}}match = Ceq.a(value);if (match) {
CHM jsonpNames = input.UL("jsonp", true);match = (jsonpNames != null);if (match) {
value = ((string)jsonpNames.M(0));}}match = Ceq.a(value);if (match) {
value = "jsonpResponse";}bte.b = value;continue;}match = (name.Equals("@rss"));if (match) {
bte.bnu = "rss";continue;}match = (name.Equals("@csv"));if (match) {
bte.bnu = "csv";continue;}match = (name.Equals("@console"));if (match) {
bte.bnu = "console";continue;}match = (name.Equals("@csv-x"));if (match) {
bte.bnu = "csv";Ceq.I("ex_non_rss", bte);continue;}match = (name.Equals("@tsv"));if (match) {
bte.bnu = "tsv";continue;}match = (name.Equals("@tsv-x"));if (match) {
bte.bnu = "tsv";Ceq.I("ex_non_rss", bte);continue;}match = (name.Equals("@ctable"));if (match) {
bte.G = true;continue;}match = (name.Equals("@infocon"));if (match) {
bte.g = "info";bte.bnu = "infocon";continue;}match = (name.Equals("@igoogle"));if (match) {
match = value.Equals("info");if (match) {
bte.g = "info";bte.bnu = "googlegadgetinfo";} else {
bte.n = true;}continue;}match = (name.Equals("@xls"));if (match) {
bte.bnu = "iqy";bte.g = "info";continue;}match = (name.Equals("@xls-x"));if (match) {
bte.bnu = "iqy";bte.g = "info";Ceq.I("ex_non_rss", bte);continue;}match = (name.Equals("@atom"));if (match) {
bte.bnu = "atom";continue;}match = (name.Equals("@csize"));if (match) {
bte.c = value;continue;}match = (name.Equals("@soap"));if (match) {
bte.bnu = "soap";continue;}match = (name.Equals("@fmtoptions"));if (match) {
Ceq.I(value, bte);continue;}match = (name.Equals("@wsdl"));if (match) {
bte.g = "info";bte.bnu = "wsdl";continue;}match = (name.StartsWith("@odata"));if (match) {
bte.bnu = "odata";continue;}match = (name.StartsWith("@dsdefault"));if (match) {
bte.bnu = "dsdefault";continue;}match = (name.Equals("@phone"));if (match) {
bte.bnu = "phone";continue;}match = (name.Equals("@phoneinfo"));if (match) {
bte.bnu = "phoneinfo";bte.g = "info";continue;}match = (name.Equals("@" + Cee.c));if (match) {
bte.bnz = value;continue;}match = (formatGiven);if (match) {
bte.bnu = value;continue;}match = (name.StartsWith("@ns:"));if (match) {
// Ceo parses both namespace forms, and the result is added to the input only when its Q is
// non-null. Any other "@" name is passed to nb with null.
Ceo ns = new Ceo();ns.B("xml" + CMo.X(name, 1) + "=" + value);match = (ns.Q != null);if (match) {
input.nw(ns.Q, ns.bns);}continue;}match = (name.StartsWith("@xmlns:"));if (match) {
Ceo xmlns = new Ceo();xmlns.B(CMo.X(name, 1) + "=" + value);match = (xmlns.Q != null);if (match) {
input.nw(xmlns.Q, xmlns.bns);}continue;}input.nb(name, (CHM)null);}}}public void f(CqS handler) {
handlers.X(handler);}public void z(Col item) {
outputs.X(item);}public void OG(Col item) {
// OG sends the item to the top handler, while OO sends it to the handler at index 0.
CqS handler = this.z();handler.Un(this, item);}public void OO(Col item) {
CqS handler = (CqS)handlers.u(0);handler.Un(this, item);}public void ON(Col item) {
metas.X(item);}public void Ob(Col item) {
items.X(item);}public void Ow(CqS handler) {
handlers.k(((object)handler), 0);}public void OX(int value) {
btf = value;}public void OP(Cqg stream) {
A = stream;}public Cqg ko() {
return this.A;}public CeH kb() {
return bte;}}}
