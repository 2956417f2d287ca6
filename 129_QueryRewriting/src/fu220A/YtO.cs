/*
 * Builds a request URL for a query and turns the response into rows, in either a JSON mode with
 * offset paging or a CSV export mode, chosen by the inherited flag base.L. ma assembles the URL
 * and request options. mG looks up the page provider and starts reading. mU copies at most F rows
 * to L, marks the F-th row with rows@next and stamps the configured extra values onto each row. Yl
 * handles each incoming row, renames fields through the shared internalNames table that
 * AddJsonParameters fills, and notifies the page provider when the F-th row arrives.
 */
using cdGk;
using cda3;
using czy7;
using cu1U;
using cVx7;
using cwWY;
using cWxY;
using cxOg;
using czh8;
using d39k;
using d7bh;
using d8xr;
using dbId;
using dCZB;
using DGxY;
using dHGq;
using dIkr;
using engw;
using Eq0g;
using Et95;
using f54q;
using FfRu;
using fiPp;
using flhk;
using FpkM;
using fqq5;
using frkg;
using frSB;
using fSIH;
using FXYi;
using fyPV;
using fZfJ;
using gfbY;
using GfSK;
using gHLB;
using gi8d;
using ggg6;
using Gvis;
using h1Mc;
using hHHU;
using hlb3;
using hPNK;
using HRwN;
using HyTC;
using i2wz;
using It5J;
using ivF9;
using iwAV;
using iXAZ;
using j3hE;
using jFka;
using jJfI;
using jlhU;
using Jo3e;
using jtjW;
using jxaK;
using K9BG;
using K9tG;
using KdAG;
using KFcQ;
using KOXv;
using KpY9;
using kuse;
using l1s2;
using lD08;
using lGf1;
using lM7P;
using LNJf;
using lPuD;
using LQ9q;
using lQuf;
using LTa2;
using lWmg;
using lzuu;
using m3q7;
using M7F5;
using MF6f;
using MfME;
using mKQo;
using MShE;
using MSuJ;
using MSvB;
using n6XW;
using N8FC;
using nhRU;
using nI1e;
using nilB;
using njRc;
using nm98;
using NPWV;
using NUPh;
using nY7D;
using ObRs;
using OHdk;
using ORq3;
using ORWT;
using oYeo;
using p3Fn;
using pap6;
using pav5;
using PBXq;
using pD5i;
using pGcz;
using pgg7;
using PHxj;
using pr2V;
using pugV;
using pwDL;
using pYzx;
using q4Dh;
using qBVx;
using qEfs;
using qexQ;
using QJAK;
using QKjU;
using qNhi;
using QNjy;
using qPAs;
using QzsX;
using r1r9;
using r8QE;
using rALz;
using rD8A;
using RFg2;
using rgcH;
using rNVu;
using rretg;
using RWnt;
using Rysg;
using S0EG;
using sahS;
using scse;
using Si6n;
using SjJ9;
using sMJ8;
using SVmB;
using T930;
using tOM9;
using tpyL;
using TS1W;
using Tva6;
using uH5q;
using uu7A;
using uwQ8;
using vyuI;
using WJHm;
using WY2D;
using xh70;
using XhV9;
using xhzE;
using xmjv;
using XpUY;
using xs7b;
using xVnE;
using XYvE;
using YFhJ;
using YHZ0;
using ypMm;
using YRx2;
using YTbY;
using Ytjz;
using yTNG;
using Yu0L;
using yuE6;
using YyGi;
using z7W3;
using Z8oT;
using ZBHA;
using zczW;
using Zdcu;
using Zeyk;
using ZHXJ;
using ZJFQ;
using zq5J;
using ZSzL;
using ZTid;
using zyN3;
using System;


namespace fu220A {
internal class YtO: YXp {
/// <summary>
/// These are parallel arrays filled by InitExtraHeaders: extraHeaders[i] is a key of n.s() and
/// headerValues[i] is its value. Both stay null while n.s() is empty.
/// </summary>
private string[] extraHeaders = null;
private string[] headerValues = null;
/// <summary>
/// Counts rows passed to Yl and is never reset, so the page-size check in Yl matches only the F-th
/// row.
/// </summary>
private int rowCount = 0;
/// <summary>
/// Assigned in mG; while it is null, Yl skips the page notification.
/// </summary>
private WWp pageProvider = null;
private cXs<string,string> internalNames = new cXs<string, string>();
private bool headersInitialized = false;
/// <summary>
/// The URL starts as l plus n.f(). Both branches append the encoded query string to r.
/// </summary>
public override void ma() {
r = ((YpO)(this)).l + n.f();
cvn queryString = n.k();
if (base.L) {
AddJsonParameters(queryString);
}
 else {
AddCsvExportParameters(queryString);
}
}
private void AddJsonParameters(cvn queryString) {
((YgI)(object)(din)).n("json");
((YpO)(this)).o = ((YpO)(this)).L.ic("repeatelementxpath");
// A rows@next value found on L is sent as the offset.
if (!pf.DY(((YpO)(this)).L.ic("rows@next"))) {
queryString.C("offset", ((YpO)(this)).L.ic("rows@next"));
}
queryString.C("count", F.ToString());
queryString.C("output_mode", "json");
// Records each column's other:internalname mapping so that Yl can rename the returned fields.
foreach (WuI column in dij.g())
 {
ME.X(column, internalNames, "other:internalname");
}
r = r + "?" + YpM.C(queryString);
dii.bY("ISSUBTABLE", n.M().ToString());
dii.bY("pushrepeatelementname", "true");
if (pf.vH(dik, "SearchJobs"))
 {
((YpO)(this)).p.P("fieldMetadataEvents", "/json/entry/content/fieldMetadataEvents/");
((YpO)(this)).p.P("fieldMetadataStatic", "/json/entry/content/fieldMetadataStatic/");
((YpO)(this)).p.P("fieldMetadataResults", "/json/entry/content/fieldMetadataResults/");
}
}
private void AddCsvExportParameters(cvn queryString) {
((YgI)(object)(din)).n("csv");
queryString.C("field_list", "*");
queryString.C("output_mode", "csv");
queryString.C("output_time_format", YpM.dip);
queryString.C("truncate_report", "0");
// The CSV mode uses an export path, and the finished URL is also stored in dii under url.
r = r + "/export?" + YpM.C(queryString);
dii.bY("requesttype", "get");
dii.bY("pagesize", F.ToString());
dii.bY("url", r);
dii.bY("RowDelimiter", "\n");
dii.bY("TrimSpaces", "true");
}
/// <summary>
/// The first row's map becomes dir and is renamed through internalNames. Each row, the first
/// included, goes to L.dU unless n.M() is set and dir lacks objectnamelist. For example, with F =
/// 50 the 50th row first calls pageProvider.Fm("50").
/// </summary>
public override void Yl(cQJ props) {
rowCount++;
if (dir == null)
 {
dir = (cvn)(object)props.te();
ME.Vq(dir, internalNames);
}
if (!(n.M() && !dir.ContainsKey("objectnamelist")))
 {
if (rowCount == F)
 {
if (pageProvider != null)
 {
pageProvider.Fm(rowCount.ToString());
}
}
((YpO)(this)).L.dU();
}
}
public override void mG() {
pageProvider = (WWp)((YpO)(this)).L.iS("pageprovider");
if (base.L && pageProvider is WcY)
 {
((WcY)(object)pageProvider).u(true);
}
if (base.L)
 {
o();
C((QY)din, dii, (vD)(this), ((YpO)(this)).p);
}
 else {
// Outside JSON mode, a true Ytg.p option (pf.vQ is given false as its default) puts a new Ytf on L
// instead of running the base read.
if (pf.vQ(dii.id(Ytg.p), false))
 {
((YpO)(this)).L.iY((QY)new Ytf());
}
 else {
base.mG();
}
}
}
/// <summary>
/// The post-increment test ends the loop before another tj() call once F rows are read. For
/// example, with F = 3 rows 1 to 3 are copied, and row 3 receives rows@next from pf.B(), the key
/// AddJsonParameters reads from L.
/// </summary>
public override void mU() {
InitExtraHeaders();
int rowIndex = 0;
while (rowIndex++ < F && ((YpO)(this)).y.u.tj())
 {
cQJ row = ((YpO)(this)).y.u.tS();
if (rowIndex == F)
 {
row.bY("rows@next", pf.B());
}
if (headersInitialized)
 {
ApplyExtraHeaders(row);
}
((YpO)(this)).y.u.dx(((YpO)(this)).L);
}
// If tQ() holds for the last row on L, that row's map is renamed using the table built by s.
cQJ lastRow = ((YpO)(this)).L.dG();
if (lastRow.tQ())
 {
ME.Vq((cvn)(object)lastRow.te(), s(dij, n));
}
}
/// <summary>
/// Maps each column name to pf.vb of its other:internalname value and the name. It then maps each
/// definition entry's first element under its lower-case form, so OwnerName is stored under
/// ownername.
/// </summary>
public static cXs<string,string> s(Qr table, YtM definition) {
cXs<string,string> names = new cXs<string, string>();
foreach (WuI column in table.g())
 {
string internalName = pf.vb(column.SU("other:internalname"), column.C());
names.em(column.C(), internalName);
}
cvc iterator = definition.L().R();
while (iterator.tm())
 {
string[] pair = definition.L().f((string)iterator.tt());
names.em(pair[0].ToLower(), pair[0]);
}
return names;
}
/// <summary>
/// Runs the base step only when YtM.T accepts n.v().
/// </summary>
protected internal override void mt() {
if (YtM.T(((YpO)(this)).n.v()))
 {
base.mt();
}
}
/// <summary>
/// Copies at most once. With an empty n.s() the flag stays false, so mU never applies the null
/// arrays.
/// </summary>
private void InitExtraHeaders() {
int count = n.s().P();
if (count > 0 && !headersInitialized)
 {
headersInitialized = true;
extraHeaders = new string[count];
headerValues = new string[count];
cXs<string,string> values = n.s();
cvc iterator = values.R();
int index = 0;
while (iterator.tm())
 {
extraHeaders[index] = (string)(iterator.tt());
headerValues[index] = values.f(extraHeaders[index]);
index++;
}
}
}
private void ApplyExtraHeaders(cQJ dynamicRow) {
// Writes the pairs onto the row from last to first.
for (int i = extraHeaders.Length - 1 ; i >= 0 ; i--) {
dynamicRow.bY(extraHeaders[i], headerValues[i]);
}
}
public override bool mO() {
bool result = false;
return result;
}
public YtO() {
}
}
}
