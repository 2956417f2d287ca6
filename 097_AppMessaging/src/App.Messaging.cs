/*
 * Implements four connector pieces. An operation updates an Atom entry through connector calls,
 * either sending a caller-supplied entry or fetching the current one and patching its content,
 * title and subtitle text. Two operations build Google Maps directions and distance-matrix request
 * URLs from named context inputs, fetch the XML reply, check its status and pass one row back to
 * the context per step or per origin and destination pair. A Docs base class finds resource ids by
 * title and builds Atom entry and ACL bodies. Each operation's GetDescription returns an rsb:info
 * block listing the inputs and outputs its ProcessRequest uses.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Security.Cryptography;
using System.Management;
namespace App.Messaging {
#region "UpdateEntryOperation":"OperationBase","IOperation"
internal class UpdateEntryOperation : OperationBase, IOperation{
public void ProcessRequest(OperationContext sl4wm){ 
// v is the negation of FormatHelpers.Y(), so FormatHelpers.li is called with the context only when
// Y() returns true.
bool v=!FormatHelpers.Y();
if(!v)FormatHelpers.li(sl4wm,null);
// Stores the context in the inherited cfh field before either connector call below runs.
cfh=sl4wm;
// t comes from i with the context and the service input, and is passed to both D calls, so the
// fetch and the update share it.
string t=i(sl4wm,sl4wm.we("service"));
string kow=null;
string kpw=null;
// When the entry input is supplied, it is sent unchanged and the title, content and subtitle
// inputs are never read; otherwise the existing entry is fetched and patched below.
if (!FormatHelpers.jY(sl4wm.we("entry")))kow=sl4wm.we("entry");
else
{
// The first D call uses ConnectorBase.o with a null body and the editlink input; its result text
// is the base that gets patched.
try{kpw=D(ConnectorBase.o,null,t,sl4wm.we("editlink"));}
catch(ConnectorException2 kqw){if(!FormatHelpers.jY(kpw))throw new ConnectorException(kpw);
 throw new ConnectorException(kqw);}
// V, VP, Vu and VC are all called, with Vu given the fetched text, before k() is read, so the loop
// bound comes from the fully set up instance.
ResponseCache oow=new ResponseCache();
oow.V(true);
oow.VP("CacheContent=true");
oow.Vu(kpw);
oow.VC("/");
int dkd=oow.k();
// Visits indexes 0 to k()-1 and lowercases each D(ckd) before comparing, so Title and title both
// match.
for(int ckd=0;ckd<dkd;ckd++)
{
if(oow.D(ckd).ToLower().Equals("content"))
{
  // Content input is substituted as given, without the SecurityElement.Escape applied to title and
  // subtitle, and only when the input is present; otherwise the fetched content stays.
  if(!FormatHelpers.jY(sl4wm.we("content")))
kpw=kpw.Replace(oow.l(ckd)+"</content>",sl4wm.we("content")+"</content>");
}else if(oow.D(ckd).ToLower().Equals("title"))
{
  // Replace changes every occurrence of the old value followed by its closing tag; e.g. an old
  // title Draft with input A&B turns Draft</title> into A&amp;B</title>.
  if(!FormatHelpers.jY(sl4wm.we("title")))
kpw=kpw.Replace(oow.l(ckd)+"</title>",System.Security.SecurityElement.Escape(sl4wm.we("title"))+"</title>");
}
else if(oow.D(ckd).ToLower().Equals("subtitle"))
{
  // An absent subtitle input leaves the fetched subtitle untouched, like the title and content
  // branches.
  if(!FormatHelpers.jY(sl4wm.we("subtitle")))
kpw=kpw.Replace(oow.l(ckd)+"</subtitle>",System.Security.SecurityElement.Escape(sl4wm.we("subtitle"))+"</subtitle>");
}
}
  // The patched text becomes the body sent by the update call.
  kow=kpw;
}

// Cleared so that the catch below only reports text from this second call, never the entry fetched
// earlier.
kpw=null;
// The second D call uses ConnectorBase.q and sends kow to the same editlink with the same t.
try{kpw=D(ConnectorBase.q,kow,t,sl4wm.we("editlink"));}
catch(ConnectorException2 pdheu){if(!FormatHelpers.jY(kpw))throw new ConnectorException(kpw);
 throw new ConnectorException(pdheu);}
// success is set only after the update call returns without throwing; the returned text goes to Y
// with the message.
sl4wm.vL("success","true");
Y(sl4wm,"Entry updated",null,kpw);
return ;}
/// <summary>
/// Writes inherited shared declarations first, then this operation's own inputs and outputs, inside
/// one rsb:info element.
/// </summary>
public string GetDescription() {
var new_lavu=new XmlBuilder();
new_lavu.wN("<rsb:info desc='Update an existing entry.'>");
new_lavu.wN(P);
new_lavu.wN(f);
new_lavu.wN(cfk);
new_lavu.wN(F);
new_lavu.wN(cfl);
new_lavu.wN(v);
new_lavu.wN(w);
new_lavu.wN(N);
new_lavu.wN(R);
new_lavu.wN(c);
new_lavu.wN(L);
new_lavu.wN("<input  name=authorname     desc='The name of the author of the entry. Note that not all Google services support this.' />");
// The apostrophe is written as the &apos; entity because desc is single-quoted, and a raw one
// would end the attribute.
new_lavu.wN("<input  name=authoremail    desc='The author"+"&apos"+";s email address. Note that not all Google services support this.' />");
// editlink is the only input marked required, matching its use in both D calls.
new_lavu.wN("<input  name=editlink       desc='The edit link of the entry to update. This can be obtained from the googleDataSearch operation.' required='true' />");
new_lavu.wN("<input  name=title          desc='The title of the entry.' />");
new_lavu.wN("<input  name=content        desc='The content of the entry.' />");
new_lavu.wN("<input  name=contenttype    desc='The type of the content (TEXT, HTML, or XHTML).' values='TEXT,HTML,XHTML' default='TEXT' />");
new_lavu.wN("<input  name=subtitle       desc='The subtitle of the entry.'  />");
new_lavu.wN("<input  name=entry          desc='The atom entry to insert. If this is provided the other entry elements are ignored.' />");
new_lavu.wN("<output name=author_name    desc='The entry author"+"&apos"+";s name.' />");
new_lavu.wN("<output name=author_email   desc='The entry author"+"&apos"+";s email.' />");
new_lavu.wN("<output name=content        desc='The content for this entry.' />");
new_lavu.wN("<output name=title          desc='The title for this entry.' />");
new_lavu.wN("<output name=success        desc='Boolean indication of successful insert.' />");
new_lavu.wN("<output name=updated        desc='The date and time this entry was last updated.' />");
new_lavu.wN("<output name=*              desc='Other output is determined by the service being accessed.' />");
new_lavu.wN("</rsb:info>");
string hla=new_lavu.ToString();
return hla;
}
public UpdateEntryOperation(){
}
}
#endregion
#region "DirectionsOperation":"ConnectorBase","IOperation"
internal class DirectionsOperation : ConnectorBase, IOperation{
internal OperationContext Context = null;
public void ProcessRequest(OperationContext sl4wm){ 
bool v=!FormatHelpers.Y();
if(!v)FormatHelpers.li(sl4wm,null);
cfh=sl4wm;
XmlBuilder ila=new XmlBuilder();
// The base URL already carries sensor=false, so every later parameter is appended with a leading
// ampersand.
ila.wN("http"+"://maps.googleapis.com/maps/api/directions/xml?sensor=false");
// Both origin and destination must be present; if either is missing the operation throws before
// any network call.
if (!FormatHelpers.jY(sl4wm.we("origin")) && !FormatHelpers.jY(sl4wm.we("destination"))){
ila.wN("&origin=");
ila.wN(FormatHelpers.jC(sl4wm.we("origin")));
ila.wN("&destination=");
ila.wN(FormatHelpers.jC(sl4wm.we("destination")));}
else
throw ErrorFactory2.Y("DirectionsException","The origins and the destinations must be specified.");

// pla keeps the mode as typed for the travel_mode output while the URL gets it lowercased; e.g.
// Walking adds &mode= plus jC("walking") and reports Walking, and with no mode nothing is added
// and DRIVING is reported.
string pla=sl4wm.we("mode");
if (!FormatHelpers.jY(pla)){
ila.wN("&mode=");
ila.wN(FormatHelpers.jC(sl4wm.we("mode").ToLower()));}else{
pla="DRIVING";}
if (!FormatHelpers.jY(sl4wm.we("waypoints"))){
ila.wN("&waypoints=");
// optimize:true| is written outside jC, so it reaches the URL as typed ahead of the lowercased
// waypoints; e.g. waypoints A|B with TRUE gives &waypoints=optimize:true| followed by jC("a|b").
if (!FormatHelpers.jY(sl4wm.we("waypoints_optimize")) && sl4wm.we("waypoints_optimize").ToLower().Equals("true")){
ila.wN("optimize:true"+"|");}
ila.wN(FormatHelpers.jC(sl4wm.we("waypoints").ToLower()));}
// alternatives, avoid, units, region and language are each appended only when present, always
// lowercased before jC.
if (!FormatHelpers.jY(sl4wm.we("alternatives"))){
ila.wN("&alternatives=");
ila.wN(FormatHelpers.jC(sl4wm.we("alternatives").ToLower()));}
if (!FormatHelpers.jY(sl4wm.we("avoid"))){
ila.wN("&avoid=");
ila.wN(FormatHelpers.jC(sl4wm.we("avoid").ToLower()));}
if (!FormatHelpers.jY(sl4wm.we("units"))){
ila.wN("&units=");
ila.wN(FormatHelpers.jC(sl4wm.we("units").ToLower()));}
if (!FormatHelpers.jY(sl4wm.we("region"))){
ila.wN("&region=");
ila.wN(FormatHelpers.jC(sl4wm.we("region").ToLower()));}
if (!FormatHelpers.jY(sl4wm.we("language"))){
ila.wN("&language=");
ila.wN(FormatHelpers.jC(sl4wm.we("language").ToLower()));}
// The client is built from the context's CB() value and used for a single request.
HttpRequestClient dla=new HttpRequestClient(sl4wm.CB());
string ena=null;
try{
ena=dla.r(ila.ToString());
}finally{
// The finally block runs whether r returned or threw, so dla.A() is called whenever dla.p() is
// false.
if(!dla.p()) dla.A();}
AtomFeedReader fna=new AtomFeedReader(sl4wm,ena);
// The status is checked before any rows are produced, so an error status yields no partial output.
CheckStatus(fna.F("/DirectionsResponse/status",null));
// Loops start at 1 because the bracketed positional predicates in these XPath-style paths count
// from 1.
int gna=fna.H("/DirectionsResponse/route");
int hna=0;
for (int ila1 = 1;ila1<=gna;ila1++){
int jla=fna.H("/DirectionsResponse/route["+ila1+"]/leg");
for (int kla = 1;kla<=jla;kla++){
// Leg values are read once per leg and repeated on every step row of that leg.
string lla=fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/duration/text",null);
string mla=fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/distance/text",null);
string nla=fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/start_address",null);
string ola=fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/end_address",null);
// Coordinates are joined as lat,lng; e.g. 40.1 and -75.2 give 40.1,-75.2.
string pla1=(fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/start_location/lat",null)+","+fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/start_location/lng",null));
string qla=(fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/end_location/lat",null)+","+fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/end_location/lng",null));
// A leg with no step elements produces no row, so its leg values never appear.
int rla=fna.H("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/step");
for (int sla = 1;sla<=rla;sla++){
sl4wm.vL("duration",lla);
sl4wm.vL("distance",mla);
sl4wm.vL("start_address",nla);
sl4wm.vL("end_address",ola);
sl4wm.vL("start_location",pla1);
sl4wm.vL("end_location",qla);
sl4wm.vL("travel_mode",pla);
sl4wm.vL("step_html_instructions",fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/step["+sla+"]/html_instructions",null));
sl4wm.vL("step_distance",fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/step["+sla+"]/distance/text",null));
sl4wm.vL("step_duration",fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/step["+sla+"]/duration/text",null));
sl4wm.vL("step_start_location",(fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/step["+sla+"]/start_location/lat",null)+","+fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/step["+sla+"]/start_location/lng",null)));
sl4wm.vL("step_end_location",(fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/step["+sla+"]/end_location/lat",null)+","+fna.F("/DirectionsResponse/route["+ila1+"]/leg["+kla+"]/step["+sla+"]/end_location/lng",null)));
// hna counts steps across all routes and legs; with 3 steps in leg 1 and 2 in leg 2 the Ids run 1
// to 5 and the fifth row is labelled Leg2 Step2, while labels repeat for a second route.
hna=(hna+1);
sl4wm.vL("Id",FormatHelpers.jo(hna));
sl4wm.vI("Leg"+kla+" Step"+sla,null);}}}
return ;}
/// <summary>
/// Throws a DirectionsException for each listed status with the status as the {0} prefix; any other
/// value, including OK, returns normally.
/// </summary>
public void CheckStatus(string tf){
if (tf.Equals("NOT_FOUND"))
throw ErrorFactory2.Y("DirectionsException","{0}: At least one of the locations specified in the request's origin, destination, or waypoints could not be geocoded.",tf);
if (tf.Equals("ZERO_RESULTS"))
throw ErrorFactory2.Y("DirectionsException","{0}: No route could be found between the origin and destination.",tf);
if (tf.Equals("MAX_WAYPOINTS_EXCEEDED"))
throw ErrorFactory2.Y("DirectionsException","{0}: Too many waypoints were provided in the request. The maximum allowed waypoints is 8 plus the origin and destination.",tf);
if (tf.Equals("INVALID_REQUEST"))
throw ErrorFactory2.Y("DirectionsException","{0}: The request is invalid.",tf);
if (tf.Equals("OVER_QUERY_LIMIT"))
throw ErrorFactory2.Y("DirectionsException","{0}: The service has received too many requests from your application within the allowed time period.",tf);
if (tf.Equals("REQUEST_DENIED"))
throw ErrorFactory2.Y("DirectionsException","{0}: The service denied use of the directions service by your application.",tf);
if (tf.Equals("UNKNOWN_ERROR"))
throw ErrorFactory2.Y("DirectionsException","{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.",tf);}
/// <summary>
/// Declares the same input names ProcessRequest reads and the outputs it writes per step row.
/// </summary>
public string GetDescription() {
var new_qla=new XmlBuilder();
new_qla.wN("<rsb:info desc='Calculates directions between locations.'>");
new_qla.wN(P);
new_qla.wN(L);
new_qla.wN("<input name=origin                     desc='The address or textual latitude/longitude value from which you wish to calculate directions.' required='true'/>");
new_qla.wN("<input name=destination                desc='The address or textual latitude/longitude value from which you wish to calculate directions.' required='true'/>");
new_qla.wN("<input name=mode                       desc='specifies what mode of transport to use when calculating directions.' values='DRIVING,WALKING,BICYCLING'/>");
new_qla.wN("<input name=waypoints                  desc='Waypoints alter a route by routing it through the specified location(s). A waypoint is specified as either a latitude/longitude coordinate or as an address which will be geocoded. e"+"."+"g. Barossa Valley,SA"+"|"+"Clare,SA"+"|"+"Connawarra,SA"+"|"+"McLaren Vale' />");
new_qla.wN("<input name=waypoints_optimize         desc='If set to true, allow the Directions service to optimize the provided route by rearranging the waypoints in a more efficient order.' values='TRUE,FALSE' />");
new_qla.wN("<input name=alternatives               desc='If set to true, specifies that the Directions service may provide more than one route alternative in the response.' values='TRUE,FALSE'/>");
new_qla.wN("<input name=avoid                      desc='Indicates that the calculated route(s) should avoid the indicated features: tolls - indicates that the calculated route should avoid toll roads"+"/"+"bridges; highways - indicates that the calculated route should avoid highways.' values='TOLLS,HIGHWAYS'/>");
new_qla.wN("<input name=units                      desc='Specifies what unit system to use when displaying results.' values='METRIC,IMPERIAL'/>");
new_qla.wN("<input name=region                     desc='The region code, specified as a ccTLD (\"top"+"-"+"level domain\") two"+"-"+"character value.'/>");
new_qla.wN("<input name=language                   desc='The language in which to return results.'/>");
new_qla.wN("<output name=Id                        desc='The Id of the current step.' />");
new_qla.wN("<output name=duration                  desc='The total duration of this leg.' />");
new_qla.wN("<output name=distance                  desc='The total distance covered by this leg.' />");
new_qla.wN("<output name=start_location            desc='Contains the latitude/longitude coordinates of the origin of this leg.' />");
new_qla.wN("<output name=end_location              desc='contains the latitude/longitude coordinates of the given destination of this leg.' />");
new_qla.wN("<output name=start_address             desc='Contains the human"+"-"+"readable address (typically a street address) reflecting the start_location of this leg.' />");
new_qla.wN("<output name=end_address               desc='Contains the human"+"-"+"readable address (typically a street address) reflecting the end_location of this leg.' />");
new_qla.wN("<output name=travel_mode               desc='Mode of transport to use when calculating directions..' />");
new_qla.wN("<output name=step_html_instructions    desc='Contains formatted instructions for this step, presented as an HTML text string.' />");
new_qla.wN("<output name=step_distance             desc='Contains the distance covered by this step until the next step.' />");
new_qla.wN("<output name=step_duration             desc='Contains the typical time required to perform the step, until the next step.' />");
new_qla.wN("<output name=step_start_location       desc='Contains the location of the starting point of this step, as a single set of lat and lng fields.' />");
new_qla.wN("<output name=step_end_location         desc='Contains the location of the starting point of this step, as a single set of lat and lng fields.' />");
new_qla.wN("</rsb:info>");
string sla=new_qla.ToString();
return sla;
}
public DirectionsOperation(){
}
internal static string OperationName = "direction";
}
#endregion
#region "DistanceMatrixOperation":"ConnectorBase","IOperation"
internal class DistanceMatrixOperation : ConnectorBase, IOperation{
internal OperationContext Context = null;
public void ProcessRequest(OperationContext sl4wm){ 
bool v=!FormatHelpers.Y();
if(!v)FormatHelpers.li(sl4wm,null);
cfh=sl4wm;
// qla is built from the context, and its ff method takes the finished URL and returns the text
// parsed below.
MatrixRequestClient qla=new MatrixRequestClient(sl4wm);
XmlBuilder rla=new XmlBuilder();
rla.wN("http"+"://maps.googleapis.com/maps/api/distancematrix/xml?sensor=false");
// Both origins and destinations are required; either one missing throws before the request is
// sent.
if (!FormatHelpers.jY(sl4wm.we("origins")) && !FormatHelpers.jY(sl4wm.we("destinations"))){
rla.wN("&origins=");
rla.wN(FormatHelpers.jC(sl4wm.we("origins")));
rla.wN("&destinations=");
rla.wN(FormatHelpers.jC(sl4wm.we("destinations")));}else
throw ErrorFactory2.Y("DistanceException","The origins and the destinations must be specified.");

// mode is lowercased for the URL; unlike directions there is no default and no travel_mode output.
string sla=sl4wm.we("mode");
if (!FormatHelpers.jY(sla)){
rla.wN("&mode=");
rla.wN(FormatHelpers.jC(sl4wm.we("mode").ToLower()));}

// avoid, units and language go through jC without lowercasing, unlike the directions operation.
if (!FormatHelpers.jY(sl4wm.we("avoid"))){
rla.wN("&avoid=");
rla.wN(FormatHelpers.jC(sl4wm.we("avoid")));}
if (!FormatHelpers.jY(sl4wm.we("units"))){
rla.wN("&units=");
rla.wN(FormatHelpers.jC(sl4wm.we("units")));}
if (!FormatHelpers.jY(sl4wm.we("language"))){
rla.wN("&language=");
rla.wN(FormatHelpers.jC(sl4wm.we("language")));}
string tla=qla.ff(rla.ToString());
AtomFeedReader ula=new AtomFeedReader(sl4wm,tla);
// The status is checked before any rows are produced.
CheckStatus(ula.F("/DistanceMatrixResponse/status",null));
int vla=ula.H("/DistanceMatrixResponse/row");
// Row index wla is the origin position and element index yla the destination position; 2 origins
// and 3 destinations give 6 rows, the last pairing origin_address[2] with destination_address[3].
for (int wla = 1;wla<=vla;wla++){
int xla=ula.H("/DistanceMatrixResponse/row["+wla+"]/element");
for (int yla = 1;yla<=xla;yla++){
string zla=ula.F("/DistanceMatrixResponse/origin_address["+wla+"]",null);
string ala=ula.F("/DistanceMatrixResponse/destination_address["+yla+"]",null);
sl4wm.vL("origin_address",zla);
sl4wm.vL("destination_address",ala);
sl4wm.vL("duration",ula.F("/DistanceMatrixResponse/row["+wla+"]/element["+yla+"]/duration/text",null));
sl4wm.vL("distance",ula.F("/DistanceMatrixResponse/row["+wla+"]/element["+yla+"]/distance/text",null));
// Each row is labelled with its origin and destination addresses, so identical pairs get identical
// labels.
sl4wm.vI("Distance of "+zla+" to "+ala,null);}}
return ;}
/// <summary>
/// Same pattern as the directions check with distance-matrix statuses; unlisted values return
/// normally.
/// </summary>
public void CheckStatus(string ba){
if (ba.Equals("MAX_ELEMENTS_EXCEEDED"))
throw ErrorFactory2.Y("DistanceException","{0}: The directions from the given origins and destinations exceeds the per query limit.",ba);
if (ba.Equals("INVALID_REQUEST"))
throw ErrorFactory2.Y("DistanceException","{0}: The request is invalid.",ba);
if (ba.Equals("OVER_QUERY_LIMIT"))
throw ErrorFactory2.Y("DistanceException","{0}: The service has received too many requests from your application within the allowed time period.",ba);
if (ba.Equals("REQUEST_DENIED"))
throw ErrorFactory2.Y("DistanceException","{0}: The service denied use of the directions service by your application.",ba);
if (ba.Equals("UNKNOWN_ERROR"))
throw ErrorFactory2.Y("DistanceException","{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.",ba);}
/// <summary>
/// Lists the matrix inputs and the four outputs written for each origin and destination pair.
/// </summary>
public string GetDescription() {
var new_cb=new XmlBuilder();
new_cb.wN("<rsb:info desc='Calculates distance between locations.'>");
new_cb.wN(P);
new_cb.wN(L);
new_cb.wN("<input name=origins                    desc='One or more addresses and"+"/"+"or textual latitude"+"/"+"longitude values"+","+" separated with the pipe "+"("+"|"+")"+" character"+","+" from which to calculate distance and time.' required='true'/>");
new_cb.wN("<input name=destinations               desc='One or more addresses and"+"/"+"or textual latitude"+"/"+"longitude values"+","+" separated with the pipe "+"("+"|"+")"+" character"+","+" to which to calculate distance and time.' required='true'/>");
new_cb.wN("<input name=mode                       desc='Specifies what mode of transport to use when calculating distance.' values='Driving,Walking,Bicycling'/>");
new_cb.wN("<input name=avoid                      desc='Indicates that the calculated route(s) should avoid the indicated features: tolls - indicates that the calculated route should avoid toll roads"+"/"+"bridges; highways - indicates that the calculated route should avoid highways.' values='tolls,highways'/>");
new_cb.wN("<input name=units                      desc='Specifies what unit system to use when displaying results.' values='metric,imperial'/>");
new_cb.wN("<input name=language                   desc='The language in which to return results.'/>");
new_cb.wN("<output name=origin_address            desc='The origin address.' />");
new_cb.wN("<output name=destination_address       desc='The destination address.' />");
new_cb.wN("<output name=duration                  desc='The duration of this route.' />");
new_cb.wN("<output name=distance                  desc='The total distance of this route.' />");
new_cb.wN("</rsb:info>");
string ea=new_cb.ToString();
return ea;
}
public DistanceMatrixOperation(){
}
internal static string OperationName = "distance";
}
#endregion
#region "DocsServiceBase":"ConnectorBase"
/// <summary>
/// Shared base for Docs operations: a title-to-resource-id lookup, Atom body builders and the
/// namespace and feed constants they use.
/// </summary>
internal class DocsServiceBase : ConnectorBase{
/// <summary>
/// A supplied id input wins outright; otherwise the private feed is searched by exact title, in the
/// folder feed when qpc is true.
/// </summary>
protected internal string FindResourceId(OperationContext sl4wm,string p,bool qpc){string t;
 if (!FormatHelpers.jY(sl4wm.we("id"))){
string rpc=sl4wm.we("id");
// The start index is LastIndexOf("/")+1: for a/b/xyz it is 4, and for a value with no slash it is
// 0, keeping the whole string.
return FormatHelpers.jd(StringHelper.W(rpc,rpc.LastIndexOf("/")+1));}
// kro comes from i with the writely scope name and authorizes the feed query.
string kro=i(sl4wm,DocsScopeName);
string dqpc=PrivateFeedUrl+"?title="+FormatHelpers.jC(p);
// qpc true switches to the folder feed with showfolders=true; both forms then get
// title-exact=true.
if(qpc)dqpc=PrivateFeedUrl+"/-/folder?showfolders=true&title="+FormatHelpers.jC(p);
dqpc+="&title-exact=true";

t="";
try{
// n is called with ConnectorBase.o, an empty body, the built URL and the string 3.0.
t=n(ConnectorBase.o,"",kro,dqpc,"3.0");
}catch(ConnectorException2 ndpc){if(!FormatHelpers.jY(t))throw new ConnectorException(t);
 throw new ConnectorException(ndpc);}
AtomFeedReader opc=new AtomFeedReader(sl4wm,t);
string ppc="/feed/entry";
int qpc1=opc.H(ppc);
// Entries are scanned in order and the first whose title equals p ignoring case returns its
// gd:resourceId, so with duplicate titles the earliest wins.
for (int rpc1 = 1;rpc1<=qpc1;rpc1++){
if (opc.F(ppc+"["+rpc1+"]/title",null).ToLower().Equals(p.ToLower())){
return opc.F(ppc+"["+rpc1+"]/"+"gd"+":"+"resourceId",null);}
}
// Reached when no entry title matches, including an empty feed.
throw ErrorFactory2.Y("DocsCoreException","{0} is invalid or does not exist.",p);}
/// <summary>
/// sl4wm is the kind term and p the title; only the title goes through FormatHelpers.jI, and the
/// term is inserted as given.
/// </summary>
protected internal string BuildEntryXml(string sl4wm,string p){
string t;
XmlBuilder kqpc=new XmlBuilder();
kqpc.wN("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
kqpc.wN("<entry xmlns='"+AtomNamespace+"' xmlns:"+"docs"+"='"+DocsNamespace+"' >");
kqpc.wN("<category scheme='"+KindSchemeUrl+"' term='"+sl4wm+"'></category>");
kqpc.wN("<title>"+FormatHelpers.jI(p)+"</title>");
kqpc.wN("</entry>");
t=kqpc.ToString();
return t;}
/// <summary>
/// sl4wm is placed in the gd:etag attribute and p is the new title; no category element is written.
/// </summary>
protected internal string BuildEntryWithEtagXml(string sl4wm,string p){
string t;
XmlBuilder kqpc=new XmlBuilder();
kqpc.wN("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
kqpc.wN("<entry xmlns='"+AtomNamespace+"' xmlns:"+"docs"+"='"+DocsNamespace+"' xmlns:"+"gd"+"='"+GoogleDataNamespace+"' gd:etag='"+sl4wm+"'>");
kqpc.wN("<title>"+FormatHelpers.jI(p)+"</title>");
kqpc.wN("</entry>");
t=kqpc.ToString();
return t;}
/// <summary>
/// sl4wm is the role, qpc the scope type and p the scope value; a scope type of default writes no
/// value attribute, so p is ignored.
/// </summary>
protected internal string BuildAclRuleXml(string sl4wm,string p,string qpc){
string t;
XmlBuilder kqpc=new XmlBuilder();
kqpc.wN("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
kqpc.wN("<entry xmlns='"+AtomNamespace+"' xmlns:"+"gAcl"+"='"+AclNamespace+"' >");
kqpc.wN("<category scheme='"+KindSchemeUrl+"' term='"+AccessRuleTermUrl+"'></category>");
kqpc.wN("<gAcl:role value='"+sl4wm+"'/>");
if (qpc.Equals("default"))kqpc.wN("<"+"gAcl"+":"+"scope type='default'/>");else
kqpc.wN("<"+"gAcl"+":"+"scope type='"+qpc+"' value='"+FormatHelpers.jI(p)+"'/>");
kqpc.wN("</entry>");
t=kqpc.ToString();
return t;}
/// <summary>
/// Output declarations shared by Docs operations' descriptors.
/// </summary>
public static string IdOutputDeclaration = "<output name=id desc='The identifier of the entry.'/>";
public static string TitleOutputDeclaration = "<output name=title desc='The title of the entry.'/>";
/// <summary>
/// Scope name passed to i when FindResourceId builds its query.
/// </summary>
public static string DocsScopeName = "writely";
/// <summary>
/// Base feed for title lookups; the folder search appends /-/folder to it.
/// </summary>
public static string PrivateFeedUrl = "http"+"s://docs.google.com/feeds/default/private/full";
/// <summary>
/// Namespace and term URIs written into the entry and ACL bodies built above.
/// </summary>
public static string AtomNamespace = "http"+"://www.w3.org/2005/Atom";
public static string DocsNamespace = "http"+"://schemas.google.com/docs/2007";
public static string GoogleDataNamespace = "http"+"://schemas.google.com/g/2005";
public static string KindSchemeUrl = "http"+"://schemas.google.com/g/2005#kind";
public static string AclNamespace = "http"+"://schemas.google.com/acl/2007";
public static string AccessRuleTermUrl = "http"+"://schemas.google.com/acl/2007#accessRule";
public DocsServiceBase(){
}
}
#endregion
}
