/*
 * Runs three query operations against a SOAP lead service (activities, campaigns and channels) and
 * holds a connector class with callback hooks and shared input descriptions. Each query lists its
 * accepted inputs in GetDescription. Its Execute reads the request inputs, turns the WHERE text
 * into a params XML body, wraps that with BuildEnvelope and sends it through a SoapClient, or
 * parses ResponseXML in place of a live response. The response then goes to a ResponseParser that
 * is passed the query object itself, and WriteOutputs shapes the record it takes from the response
 * context. Paging and echo state (Offset, RemainingCount, Source and the saved filter strings)
 * sits in instance fields that Execute or BuildWhereXml set and WriteOutputs reads, so those calls
 * depend on Execute running first on the same instance.
 */
#region using
using System;
using System.IO;
using System.Security;

using System.Data.Common;


using System.Net.Sockets;

using System.Xml.Serialization;
using System.Xml.XPath;
#endregion
namespace App.MarketoLeads{internal class ActivitiesQuery:MarketoSoapClient,IOperationInfo,IOperation{protected internal KeyValueMap<string,string>Filters;
#region operation
/// <summary>
/// The rsb:info fragments go into one TextBuilder in order, and its ToString is the description.
/// The colAPIName#/colName# and XMLResponsePath#/XMLResponseAttrName# pairs listed here are the
/// collections whose counts Execute checks for equality. The wildcard output is used because the
/// columns depend on what the response holds.
/// </summary>
public string GetDescription(){TextBuilder info=new TextBuilder();
info.RJ("<rsb:info                                desc='Performs a SELECT on Marketo Activities.' >");
info.RJ(NamespaceDeclaration);
info.RJ("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
info.RJ("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
info.RJ("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
info.RJ("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");


info.RJ("<input name='ActivityType'               desc='The specific type of activity to query.' />");


info.RJ("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
info.RJ("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
info.RJ("<input name='XMLResponsePath#'           desc='Collection of XML Paths to be renamed, each path must have an XMLResponseAttrName matching it.' />");
info.RJ("<input name='XMLResponseAttrName#'       desc='Collection of XML Path attribute names (the attribute name the XMLResponsePath will be output as), each path must have an XMLResponsePath matching it.' />");
info.RJ("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");

info.RJ("<output name='*'                         desc='Entities may be returned with many values.' />");


info.RJ("</rsb:info>");
string result=info.ToString();return result;}
#endregion
#region DoSelect
/// <summary>
/// The request is kept in connection2 before anything else. The SOAP call is built and sent only
/// inside the Strings.LC(sResponse) branch. Offset, RemainingCount and the parse step run in both
/// cases, so a supplied ResponseXML is read exactly like a live response.
/// </summary>
public void Execute(ActivityContext request){this.connection2=request;
string sResponse=Strings.uL(request.YD("ResponseXML"),"");
// This record path has two uses: it anchors the relative rename paths below and it is the entity
// path handed to the parser.
string entityPath="/Envelope/Body/successGetLeadChanges/result/leadChangeRecordList/leadChangeRecord";
// The colAPIName and colName entries are paired by index, so any difference in their counts is
// rejected before BuildColumnNameMap runs.
if((request.Yo("colAPIName"))!=(request.Yo("colName")))
throw new MarketoException("MarketoOpsActivities","You must specify a colName for each colAPIName, and vice versa.");
// Filters keeps the column-name map for this call; WriteOutputs reads it to rename both response
// columns and attribute names.
Filters=this.BuildColumnNameMap(request);



RecordSink renamedCols=new RecordSink();
if((request.Yo("XMLResponsePath"))!=(request.Yo("XMLResponseAttrName")))
throw new MarketoException("MarketoOpsActivities","You must specify a XMLResponsePath for each XMLResponseAttrName, and vice versa.");
// An XMLResponsePath that starts with '/' is used as given. Any other path is joined under
// entityPath with a '/', so 'a/b' becomes entityPath + '/a/b'.
for(int i=0;i<request.Yo("XMLResponsePath");i++){string path=request.bY("XMLResponsePath",i);
if(path.StartsWith("/"))
renamedCols.i(request.bY("XMLResponsePath",i),request.bY("XMLResponseAttrName",i));
else
renamedCols.i((entityPath+"/")+request.bY("XMLResponsePath",i),request.bY("XMLResponseAttrName",i));}
if(Strings.LC(sResponse)){
userId=Strings.uL(request.YD("UserID"),"");
encryptionKey=Strings.uL(request.YD("EncryptionKey"),"");
string sOperation=request.YD("SOAPOperation");
string sEndpoint=Strings.uL(request.YD("SOAPEndpoint"),"");
activityType=Strings.uL(request.YD("ActivityType"),"");
// A new SoapClient is created on each call that sends, built from request.Yb(). Its endpoint and
// content settings are applied before the body is attached.
requestBuilder=new SoapClient(request.Yb());
requestBuilder.B(sEndpoint);
requestBuilder.r("application/xml");requestBuilder.V("UTF-8");
TextBuilder soapReq=new TextBuilder();
// Only GetLeadChanges produces a params element; for any other operation value soapReq stays empty
// and an envelope around nothing is sent.
if(sOperation.Equals("GetLeadChanges")){
soapReq.RJ("<ns1:params").RJ(sOperation).RJ(">");
string strSoapWhere=Strings.uL(request.YD("SoapWhere"),"");
this.Offset=Strings.uL(request.YD("Offset"),"");
// The Offset and ActivityType inputs are folded into the WHERE text as extra 'Name<EQ>value'
// terms. A ';' is added only when text is already present, so an empty SoapWhere with Offset 'x'
// gives 'Offset<EQ>x'. BuildWhereXml then handles them like user filters.
if(this.Offset.Length>0)
strSoapWhere=strSoapWhere+((strSoapWhere.Length>0?";":"")+"Offset<EQ>")+this.Offset;
if(activityType.Length>0)
strSoapWhere=strSoapWhere+((strSoapWhere.Length>0?";":"")+"ActivityNameFilter<EQ>")+activityType;
soapReq.RJ(BuildWhereXml(strSoapWhere));
// Strings.c falls back to 0 here, and the batchSize element is written only for a positive value.
BatchSize=Strings.c(request.YD("BatchSize"),0);
if(BatchSize>0){soapReq.RJ("<batchSize>");
soapReq.RJ(Strings.LY(BatchSize));
soapReq.RJ("</batchSize>");}
soapReq.RJ("</ns1:params").RJ(sOperation).RJ(">");
entityPath="/Envelope/Body/successGetLeadChanges/result/leadChangeRecordList/leadChangeRecord";}
if((this.Offset.Length)==0)
SoapClient.i();
string sFullSoapXML=BuildEnvelope(soapReq.ToString());
requestBuilder.O(sFullSoapXML);
// A failed send is passed to ThrowSoapFault together with requestBuilder.H() and this operation's
// label.
try{sResponse=requestBuilder.E();}
catch(MarketoException ex){ThrowSoapFault(this,ex,requestBuilder.H(),"MarketoOpsActivities");}}
// Offset is overwritten with the newStartPosition offset taken from the response. RemainingCount
// is parsed with a fallback of 0, and WriteOutputs emits nextpage only when it is above 0, so
// these two lines drive paging.
this.Offset=this.ExtractXmlValue(sResponse,"/Envelope/Body/successGetLeadChanges/result/newStartPosition/offset");
this.RemainingCount=Strings.c(this.ExtractXmlValue(sResponse,"/Envelope/Body/successGetLeadChanges/result/remainingCount"),0);
// The parser gets the rename paths and entityPath, which is the same path relative XMLResponsePath
// values were anchored to above.
ResponseParser rsbb=new ResponseParser(request);
rsbb.B(this);
rsbb.a(true);
rsbb.c(false);
rsbb.U(sResponse,renamedCols,entityPath,true);}
#endregion
/// <summary>
/// SplitNestedFields fills filters and operators keyed by column name. Each recognised key is
/// removed once it is written, so anything left at the end is reported as an invalid column. The
/// output holds an optional leadSelector, then a startPosition, then an optional include or exclude
/// activity filter, with every value passed through SecurityElement.Escape.
/// </summary>
public string BuildWhereXml(string where){TextBuilder sb=new TextBuilder();
if(where.Length>0){
KeyValueMap<string,string>filters=new KeyValueMap<string,string>();
KeyValueMap<string,string>operators=new KeyValueMap<string,string>();this.SplitNestedFields(where,filters,operators);
string[] values;
// A lead key selector (LeadId or Email) takes priority over a static list selector, so at most one
// leadSelector element is written.
if(filters.ContainsKey("LeadId")||filters.ContainsKey("Email")){
sb.RJ("<leadSelector xsi:type=\"ns1:LeadKeySelector\">");
if(filters.ContainsKey("LeadId")){
// Every filter handled here accepts only the EQ operator; any other operator throws.
if(!(operators.m("LeadId").Equals("EQ")))
throw new MarketoException("MarketoOpsActivities","Invalid operator. LeadId must be specified using the '=' operator.");
// If both LeadId and Email are present, the LeadId branch is taken and throws here, so the two
// never combine.
if(filters.ContainsKey("Email"))
throw new MarketoException("MarketoOpsActivities","LeadId and Email cannot both be specified in WHERE clause.");
sb.RJ("<keyType>IDNUM</keyType>");
values=Strings.um(filters.m("LeadId"),"|");filters.a("LeadId");}
else{
if(!(operators.m("Email").Equals("EQ")))
throw new MarketoException("MarketoOpsActivities","Invalid operator. Email must be specified using the '=' operator.");
// The raw Email filter text is kept so that WriteOutputs can echo it back as the email column.
emailFilter=filters.m("Email");
sb.RJ("<keyType>EMAIL</keyType>");
values=Strings.um(filters.m("Email"),"|");filters.a("Email");}
sb.RJ("<keyValues>");
// Each element that Strings.um returns for the value and the "|" separator becomes one escaped
// stringItem inside keyValues.
for(int i=0;i<values.Length;i++)sb.RJ("<stringItem>").RJ(SecurityElement.Escape(values[i])).RJ("</stringItem>");
sb.RJ("</keyValues>");
sb.RJ("</leadSelector>");}
else if(filters.ContainsKey("StaticListId")||filters.ContainsKey("StaticListName")){
sb.RJ("<leadSelector xsi:type=\"ns1:StaticListSelector\">");
if(filters.ContainsKey("StaticListId")){
if(!(operators.m("StaticListId").Equals("EQ")))
throw new MarketoException("MarketoOpsActivities","Invalid operator. StaticListId must be specified using the '=' operator.");
// StaticListId wins over StaticListName, and giving both is rejected.
if(filters.ContainsKey("StaticListName"))
throw new MarketoException("MarketoOpsActivities","StaticListId and StaticListName cannot both be specified in WHERE clause.");
sb.RJ("<staticListId>").RJ(SecurityElement.Escape(filters.m("StaticListId"))).RJ("</staticListId>");
filters.a("StaticListId");}
else{
if(!(operators.m("StaticListName").Equals("EQ")))
throw new MarketoException("MarketoOpsActivities","Invalid operator. StaticListName must be specified using the '=' operator.");
sb.RJ("<staticListName>").RJ(SecurityElement.Escape(filters.m("StaticListName"))).RJ("</staticListName>");filters.a("StaticListName");}
sb.RJ("</leadSelector>");}
sb.RJ("<startPosition>");
// OldestCreatedAt and ActivityCreatedAt can both be written. If neither is given, a fixed early
// activityCreatedAt default is used, so startPosition always carries a date. Offset, when present,
// follows the dates.
if(filters.ContainsKey("OldestCreatedAt")||filters.ContainsKey("ActivityCreatedAt")||filters.ContainsKey("Offset")){
bool hasStartDate=false;
if(filters.ContainsKey("OldestCreatedAt")){
if(!(operators.m("OldestCreatedAt").Equals("EQ")))
throw new MarketoException("MarketoOpsActivities","Invalid operator. OldestCreatedAt must be specified using the '=' operator.");
sb.RJ("<oldestCreatedAt>").RJ(SecurityElement.Escape(filters.m("OldestCreatedAt"))).RJ("</oldestCreatedAt>");filters.a("OldestCreatedAt");hasStartDate=true;}
if(filters.ContainsKey("ActivityCreatedAt")){
if(!(operators.m("ActivityCreatedAt").Equals("EQ")))
throw new MarketoException("MarketoOpsActivities","Invalid operator. ActivityCreatedAt must be specified using the '=' operator.");
sb.RJ("<activityCreatedAt>").RJ(SecurityElement.Escape(filters.m("ActivityCreatedAt"))).RJ("</activityCreatedAt>");filters.a("ActivityCreatedAt");hasStartDate=true;}
if(!(hasStartDate))
sb.RJ("<activityCreatedAt>1000-01-01T00:00:00-05:00</activityCreatedAt>");
if(filters.ContainsKey("Offset")){
sb.RJ("<offset>").RJ(SecurityElement.Escape(filters.m("Offset"))).RJ("</offset>");filters.a("Offset");}}
else
sb.RJ("<activityCreatedAt>1000-01-01T00:00:00-05:00</activityCreatedAt>");
sb.RJ("</startPosition>");
// ActivityNameFilter and ExcludeActivities cannot be combined. The include list is saved in
// activityNameFilter for WriteOutputs to echo.
if(filters.ContainsKey("ActivityNameFilter")){
if(!(operators.m("ActivityNameFilter").Equals("EQ")))
throw new MarketoException("MarketoOpsActivities","Invalid operator. ActivityNameFilter must be specified using the '=' operator.");
if(filters.ContainsKey("ExcludeActivities"))
throw new MarketoException("MarketoOpsActivities","ActivityNameFilter and ExcludeActivities cannot both be specified in WHERE clause.");
activityNameFilter=filters.m("ActivityNameFilter");
values=Strings.um(filters.m("ActivityNameFilter"),"|");
sb.RJ("<activityNameFilter>");
for(int i=0;i<values.Length;i++)sb.RJ("<stringItem>").RJ(SecurityElement.Escape(values[i])).RJ("</stringItem>");
sb.RJ("</activityNameFilter>");filters.a("ActivityNameFilter");}
else if(filters.ContainsKey("ExcludeActivities")){
if(!(operators.m("ExcludeActivities").Equals("EQ")))
throw new MarketoException("MarketoOpsActivities","Invalid operator. ExcludeActivities must be specified using the '=' operator.");
excludedActivities=filters.m("ExcludeActivities");
values=Strings.um(filters.m("ExcludeActivities"),"|");
sb.RJ("<activityFilter>");
sb.RJ("<excludeTypes>");
for(int i=0;i<values.Length;i++){string vActivityNameFilter=values[i];
// Spaces are removed from each excluded type before escaping, so 'Visit Webpage' is written as
// 'VisitWebpage'.
sb.RJ("<activityType>").RJ(SecurityElement.Escape(vActivityNameFilter.Replace(" ",""))).RJ("</activityType>");}
sb.RJ("</excludeTypes>");
sb.RJ("</activityFilter>");filters.a("ExcludeActivities");}
// When filters.w() is positive, the keys still left after all the handled ones were removed are
// listed through JoinKeys in the error.
if(filters.w()>0)
throw new MarketoException("MarketoOpsActivities","Invalid filter columns specified: "+JoinKeys(filters));}
else
sb.RJ("<startPosition><activityCreatedAt>1000-01-01T00:00:00-05:00</activityCreatedAt></startPosition>");
return sb.ToString();
}
/// <summary>
/// When faultRaised is set, only faultRecord is captured. Otherwise the record from response.Yl()
/// is given mapped columns, one column per activity attribute, a combined activityattributes
/// string, echoes of the saved filters and nextpage when rows remain. response.YR() is reached only
/// on the non-fault path.
/// </summary>
public void WriteOutputs(ActivityContext response){
IAttributeSource record;
if(faultRaised)
faultRecord=response.Yl();
else{
record=response.Yl();
KeyEnumerator keys=Filters.E();
while(keys.YI()){string key=(string)keys.Yh();
if(!(Strings.LC(record.Rl(key))))record.lu(Filters.m(key),record.Rl(key));}
#region columnPositions
// The two column indices are cached in fields, where -1 means not yet looked up. Later calls on
// the same instance reuse the positions found for the first record.
if(AttrNameIndex<0)AttrNameIndex=record.RM("activityattributes_attribute_attrname");
if(AttrValueIndex<0)AttrValueIndex=record.RM("activityattributes_attribute_attrvalue");
#endregion
TextBuilder attributes=new TextBuilder();
// The loop runs over the attribute-name entries at AttrNameIndex and reads the matching entry at
// AttrValueIndex. The combined name=value list, joined with ',', is built only when no
// ActivityType input was given.
for(int i=0;i<record.RG(AttrNameIndex);i++){string attrName=record.lA(AttrNameIndex,i);
if(activityType.Length==0){
if(attributes.a()>0)attributes.RJ(",");
attributes.RJ(attrName);attributes.RJ("=");
attributes.RJ(Strings.y(record.lA(AttrValueIndex,i),",","%2C"));}
string newname=attrName;
// Filters keys are compared case-insensitively with the attribute name. When several keys match,
// the last one enumerated decides the new name.
keys=Filters.E();
while(keys.YI()){string filterKey=(string)keys.Yh();
if((filterKey.ToLower()).Equals(attrName.ToLower()))
newname=Filters.m(filterKey);}
// Spaces are removed from the name, and only names that pass IsLetterOnly become columns; for
// example 'Lead Score' mapped to nothing becomes 'LeadScore'.
newname=newname.Replace(" ","");
if(this.IsLetterOnly(newname))
record.lu(newname,record.lA(AttrValueIndex,i));}
// activityattributes is written only when at least one pair was collected, so it is absent
// whenever ActivityType was set.
if(attributes.a()>0)
record.lu("activityattributes",attributes.ToString());

// These echoes return the filter values that BuildWhereXml saved, since the response does not
// carry them as columns in this form.
if(emailFilter.Length>0)
record.lu("email",emailFilter);

if(activityNameFilter.Length>0)
record.lu("activitynamefilter",activityNameFilter);

if(excludedActivities.Length>0)
record.lu("excludeactivities",excludedActivities);

// nextpage carries the offset from the response and is emitted only while RemainingCount is
// positive.
if(RemainingCount>0)
response.bR("nextpage",this.Offset);

response.YR();}
}
/// <summary>
/// The filter strings start empty so the Length checks in WriteOutputs work even when no such
/// filter was given. The index fields start at -1, which marks them as not yet looked up.
/// </summary>
private string activityType="";private string emailFilter="";private string activityNameFilter="";private string excludedActivities="";protected internal int RemainingCount=0;protected internal string Offset="";protected internal int BatchSize=0;protected internal int AttrNameIndex=-1;protected internal int AttrValueIndex=-1;}}

namespace App.MarketoLeads{internal class CampaignsQuery:MarketoSoapClient,IOperationInfo,IOperation{
#region operation
/// <summary>
/// Unlike the other queries, it lists the XMLRequestAttrName#/XMLRequestAttrValue# pair and no
/// column mapping inputs.
/// </summary>
public string GetDescription(){TextBuilder info=new TextBuilder();
info.RJ("<rsb:info                                desc='Performs a SELECT on Marketo Campaigns.' >");
info.RJ(NamespaceDeclaration);
info.RJ("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
info.RJ("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
info.RJ("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
info.RJ("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");




info.RJ("<input name='XMLRequestAttrName#'        desc='Collection of request attribute names, each name must have a XMLRequestAttrValue matching it.' />");
info.RJ("<input name='XMLRequestAttrValue#'       desc='Collection of request attribute values, each value must have an XMLRequestAttrName matching it.' />");
info.RJ("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");

info.RJ("<output name='*'                         desc='Entities may be returned with many values.' />");


info.RJ("</rsb:info>");
string result=info.ToString();return result;}
#endregion
#region DoSelect
/// <summary>
/// The envelope is built every time and only the send is skipped when ResponseXML is supplied. An
/// operation name other than the two handled ones throws before anything is sent.
/// </summary>
public void Execute(ActivityContext request){this.connection2=request;
string sResponse=Strings.uL(request.YD("ResponseXML"),"");
string entityPath="";
userId=Strings.uL(request.YD("UserID"),"");
encryptionKey=Strings.uL(request.YD("EncryptionKey"),"");
Operation=request.YD("SOAPOperation");
string sEndpoint=Strings.uL(request.YD("SOAPEndpoint"),"");
requestBuilder=new SoapClient(request.Yb());
requestBuilder.B(sEndpoint);
requestBuilder.r("application/xml");requestBuilder.V("UTF-8");
TextBuilder soapReq=new TextBuilder();

if(Operation.Equals("GetCampaignsForSource")){
soapReq.RJ("<ns1:params").RJ(Operation).RJ(">");
soapReq.RJ(this.BuildWhereXml(Strings.uL(request.YD("SOAPWhere"),"")));
soapReq.RJ("</ns1:params").RJ(Operation).RJ(">");
entityPath="/Envelope/Body/successGetCampaignsForSource/result/campaignRecordList/campaignRecord";}
else if(Operation.Equals("RequestCampaign")){
soapReq.RJ("<ns1:params").RJ(Operation).RJ(">");
soapReq.RJ(this.BuildWhereXml(Strings.uL(request.YD("SOAPWhere"),"")));
soapReq.RJ("</ns1:params").RJ(Operation).RJ(">");
// For RequestCampaign the parser reads the result element itself, not a record list.
entityPath="/Envelope/Body/successRequestCampaign/result";}
else
throw new MarketoException("MarketoOpsCampaigns","Invalid SoapOperation.");
string sFullSoapXML=BuildEnvelope(soapReq.ToString());
requestBuilder.O(sFullSoapXML);
if(Strings.LC(sResponse)){
try{sResponse=requestBuilder.E();}
catch(MarketoException ex){ThrowSoapFault(this,ex,requestBuilder.H(),"MarketoOpsCampaigns");}}
ResponseParser rsbb=new ResponseParser(request);
rsbb.B(this);
rsbb.a(true);
rsbb.c(false);
rsbb.U(sResponse,new RecordSink(),entityPath,true);
// When GetCampaignsForSource gets a returnCount of 0 (a missing value also parses as 0) and Source
// is still empty, Source is set to SALES and Execute runs again on the same request. BuildWhereXml
// then writes SALES into the source element.
if(((Operation.Equals("GetCampaignsForSource"))&&(Strings.c(this.ExtractXmlValue(sResponse,"/Envelope/Body/successGetCampaignsForSource/result/returnCount"),0)==0))&&(Source.Length==0)){
Source="SALES";
Execute(request);}
SoapClient.i();}
#endregion
/// <summary>
/// RequestCampaign needs a WHERE clause, while GetCampaignsForSource can run with none. In every
/// case the body starts with a source element.
/// </summary>
public string BuildWhereXml(string where){
if((Operation.Equals("RequestCampaign"))&&(where.Length==0))
throw new MarketoException("MarketoOpsCampaigns","A WHERE clause must be specified.");
KeyValueMap<string,string>filters=new KeyValueMap<string,string>();KeyValueMap<string,string>operators=new KeyValueMap<string,string>();
this.SplitNestedFields(where,filters,operators);TextBuilder sb=new TextBuilder();
sb.RJ("<source>");
// The source value is chosen in this order: the CampaignSource filter, then the Source filter
// (which is also stored in Source), then a Source already stored from an earlier pass, then
// MKTOWS.
if(filters.ContainsKey("CampaignSource")){
sb.RJ(SecurityElement.Escape(filters.m("CampaignSource")));filters.a("CampaignSource");}
else if(filters.ContainsKey("Source")){
Source=filters.m("Source");sb.RJ(SecurityElement.Escape(Source));filters.a("Source");}
else if(Source.Length>0)
sb.RJ(SecurityElement.Escape(Source));
else
sb.RJ("MKTOWS");
sb.RJ("</source>");

if(Operation.Equals("GetCampaignsForSource")){
if(filters.ContainsKey("Name")){
sb.RJ("<name>");
sb.RJ(SecurityElement.Escape(filters.m("Name")));sb.RJ("</name>");
// The operator is upper-cased, so 'like' and 'LIKE' both give exactName false, and EQ gives true.
if((operators.m("Name").ToUpper()).Equals("LIKE"))
sb.RJ("<exactName>false</exactName>");
else if((operators.m("Name").ToUpper()).Equals("EQ"))
sb.RJ("<exactName>true</exactName>");
else
throw new MarketoException("MarketoOpsCampaigns","Filtering by the Name column requires the use of the 'LIKE' or '=' operator.");
filters.a("Name");}}
else{
// CampaignId wins over CampaignName, and one of the two is required.
if(filters.ContainsKey("CampaignId")){
sb.RJ("<campaignId>");
sb.RJ(SecurityElement.Escape(filters.m("CampaignId")));sb.RJ("</campaignId>");filters.a("CampaignId");}
else if(filters.ContainsKey("CampaignName")){
sb.RJ("<campaignName>");
sb.RJ(SecurityElement.Escape(filters.m("CampaignName")));sb.RJ("</campaignName>");filters.a("CampaignName");}
else
throw new MarketoException("MarketoOpsCampaigns","CampaignId or CampaignName must be specified when performing a "+Operation+" operation.");
// Id and Email filters can both contribute leadKey entries, one per element of their "|" lists.
// foundOne makes sure at least one of the two filters was present.
bool foundOne=false;
sb.RJ("<leadList>");
if(filters.ContainsKey("Id")){
foundOne=true;
string[] ids=Strings.um(filters.m("Id"),"|");
for(int i=0;i<ids.Length;i++){
sb.RJ("<leadKey>");
sb.RJ("<keyType>IDNUM</keyType>");
sb.RJ("<keyValue>").RJ(SecurityElement.Escape(ids[i])).RJ("</keyValue>");
sb.RJ("</leadKey>");}
filters.a("Id");}

if(filters.ContainsKey("Email")){
foundOne=true;
string[] emails=Strings.um(filters.m("Email"),"|");
for(int i=0;i<emails.Length;i++){
sb.RJ("<leadKey>");
sb.RJ("<keyType>EMAIL</keyType>");
sb.RJ("<keyValue>").RJ(SecurityElement.Escape(emails[i])).RJ("</keyValue>");
sb.RJ("</leadKey>");}
filters.a("Email");}
if(!(foundOne))
throw new MarketoException("MarketoOpsCampaigns","Id or Email must be specified when performing a RequestCampaign operation.");
sb.RJ("</leadList>");}
if(filters.w()>0)
throw new MarketoException("MarketoOpsCampaigns","Invalid filter columns specified: "+JoinKeys(filters));
return sb.ToString();
}
/// <summary>
/// On the success path for GetCampaignsForSource with no Source set, the response gets source
/// MKTOWS and nextpage SALES, which points the next page at the SALES source used by the retry in
/// Execute. Otherwise source reports the stored Source.
/// </summary>
public void WriteOutputs(ActivityContext response){
if(faultRaised)
faultRecord=response.Yl();
else{
if((Operation.Equals("GetCampaignsForSource"))){if((Source.Length)==0){
response.bR("source","MKTOWS");
response.bR("nextpage","SALES");}else
response.bR("source",Source);}
response.YR();}
}
/// <summary>
/// Source persists on the instance, so a value set by BuildWhereXml or the retry in Execute carries
/// into WriteOutputs and into any later call.
/// </summary>
public string Operation="";public string Source="";}}

namespace App.MarketoLeads{internal class ChannelsQuery:MarketoSoapClient,IOperationInfo,IOperation{protected internal KeyValueMap<string,string>Filters;
#region operation
public string GetDescription(){TextBuilder info=new TextBuilder();
info.RJ("<rsb:info                                desc='Performs a SELECT on Marketo Channels.' >");
info.RJ(NamespaceDeclaration);
info.RJ("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
info.RJ("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
info.RJ("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
info.RJ("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");


info.RJ("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
info.RJ("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
info.RJ("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");

info.RJ("<output name='TagValue'                  desc='The tag value of the channel (such as Webinar, Blog, Tradeshow, etc).' />");
info.RJ("<output name='Status'                    desc='The progression status of the channel.' />");
info.RJ("<output name='Step'                      desc='The step number of each progression status used to sequence the order of the channel.' />");
info.RJ("<output name='Success'                   desc='Specifies whether the progression status results in a success.' />");
info.RJ("<output name='CheckInStatus'             desc='The check-in status for a roadshow event.  Valid values are: None, Registered, Attended.' />");
info.RJ("<output name='WebinarBehavior'           desc='The behavior performed during a webinar event.' />");
info.RJ("</rsb:info>");
string result=info.ToString();return result;}
#endregion
#region DoSelect
/// <summary>
/// The call follows the same pattern as the activities query: the counts are checked, the column
/// map is built, and a request is sent only inside the Strings.LC(sResponse) branch. The status
/// path is handed to the parser before the response itself.
/// </summary>
public void Execute(ActivityContext request){this.connection2=request;
string sResponse=Strings.uL(request.YD("ResponseXML"),"");
string entityPath="/Envelope/Body/successGetChannels/result/tags/tagStatus",
statusPath="/Envelope/Body/successGetChannels/result/tags/tagStatus/statusList/progressionStatusItem/progressionStatus";
if((request.Yo("colAPIName"))!=(request.Yo("colName")))
throw new MarketoException("MarketoOpsChannels","You must specify a colName for each colAPIName, and vice versa.");
Filters=this.BuildColumnNameMap(request);
// As in ActivitiesQuery, a params body is built only for GetChannels.
if(Strings.LC(sResponse)){
userId=Strings.uL(request.YD("UserID"),"");
encryptionKey=Strings.uL(request.YD("EncryptionKey"),"");
string sOperation=request.YD("SOAPOperation");
string sEndpoint=Strings.uL(request.YD("SOAPEndpoint"),"");
requestBuilder=new SoapClient(request.Yb());
requestBuilder.B(sEndpoint);
requestBuilder.r("application/xml");requestBuilder.V("UTF-8");
TextBuilder soapReq=new TextBuilder();
if(sOperation.Equals("GetChannels")){
soapReq.RJ("<ns1:params").RJ(sOperation).RJ(">");
soapReq.RJ(BuildTagWhereXml(Strings.uL(request.YD("SOAPWhere"),"")));
soapReq.RJ("</ns1:params").RJ(sOperation).RJ(">");
entityPath="/Envelope/Body/successGetChannels/result/tags/tagStatus";
statusPath="/Envelope/Body/successGetChannels/result/tags/tagStatus/statusList/progressionStatusItem/progressionStatus";}
string sFullSoapXML=BuildEnvelope(soapReq.ToString());
requestBuilder.O(sFullSoapXML);
try{sResponse=requestBuilder.E();}
catch(MarketoException ex){ThrowSoapFault(this,ex,requestBuilder.H(),"MarketoOpsChannels");}}
ResponseParser rsbb=new ResponseParser(request);
rsbb.B(this);
rsbb.a(true);
rsbb.c(false);
rsbb.U(statusPath);
rsbb.U(sResponse,new RecordSink(),entityPath,true);
SoapClient.i();}
#endregion
/// <summary>
/// An empty WHERE yields an empty string, meaning no tag filter. Any non-empty WHERE must include
/// TagValue with the EQ operator (compared upper-cased), and each element from its "|" list becomes
/// an escaped stringItem.
/// </summary>
public string BuildTagWhereXml(string where){TextBuilder sb=new TextBuilder();
if(where.Length>0){
KeyValueMap<string,string>filters=new KeyValueMap<string,string>();KeyValueMap<string,string>operators=new KeyValueMap<string,string>();
this.SplitNestedFields(where,filters,operators);string[] tagValues=new string[0];
if(filters.ContainsKey("TagValue"))
tagValues=Strings.um(filters.m("TagValue"),"|");
if(tagValues.Length>0){
if(!((operators.m("TagValue").ToUpper()).Equals("EQ")))
throw new MarketoException("MarketoOpsChannels","Invalid operator. TagValue must be specified using the '=' operator.");
sb.RJ("<tag>");
sb.RJ("<values>");
for(int i=0;i<tagValues.Length;i++){
sb.RJ("<stringItem>").RJ(SecurityElement.Escape(tagValues[i])).RJ("</stringItem>");}
sb.RJ("</values>");
sb.RJ("</tag>");}
else
throw new MarketoException("MarketoOpsChannels","Invalid filter columns specified. Only the TagValue column is allowed for filtering.");}
return sb.ToString();
}
/// <summary>
/// Each progression status name is mapped through Filters by exact, case-sensitive key, stripped of
/// spaces and lower-cased, then given with its value to record.lu; for example 'Web Visit' with no
/// mapping becomes 'webvisit'.
/// </summary>
public void WriteOutputs(ActivityContext response){
if(faultRaised)
faultRecord=response.Yl();
else{
IAttributeSource record=response.Yl();
#region columnPositions
// The index lookups are cached in fields like those in ActivitiesQuery, with -1 meaning not yet
// resolved.
if(StatusNameIndex<0)StatusNameIndex=record.RM("statuslist_progressionstatusitem_progressionstatus_attrib_name");
if(StatusValueIndex<0)StatusValueIndex=record.RM("statuslist_progressionstatusitem_progressionstatus_attrib_value");
#endregion
for(int i=0;i<record.RG(StatusNameIndex);i++){string name=record.lA(StatusNameIndex,i);
if(Filters.ContainsKey(name))
name=Filters.m(name);
name=name.Replace(" ","");
record.lu(name.ToLower(),record.lA(StatusValueIndex,i));}

response.YR();}
}
/// <summary>
/// Both status column indices start at -1 so the first WriteOutputs call resolves them.
/// </summary>
protected internal int StatusNameIndex=-1,StatusValueIndex=-1;}}

namespace App.MarketoLeads{internal class MarketoConnector:SslCertificateValidator,IConnectorCallbacks{protected internal ActivityContext Request;protected internal SoapClient Client;protected internal ConnectionHandle Connection;protected internal IAttributeSource ResultSet;protected internal bool Completed;
/// <summary>
/// The empty handlers satisfy IConnectorCallbacks; only OnStatus and OnChunk act, and they do so
/// only for operationType 1.
/// </summary>
public void OnRowStart(int operationType,string nodePath){}
public void OnFieldSet(string nodePath,int depth,string ownerNodePath){}
public void OnRowEnd(int operationType,string nodePath){}
/// <summary>
/// A MarketoException from Connection.i() is stored in LastError and not rethrown, so the caller
/// has to check LastError afterwards.
/// </summary>
public void OnStatus(int operationType){
if(operationType==1){
try{Connection.i();}
catch(MarketoException ex){this.LastError=ex;}}}
public void OnHeader(int operationType,string nodePath){}
public void OnMessage(string attrib,string val){}
public void OnNullFlags(string data,bool[] applied){}
public void OnBinary(byte[] bytes,string fileName,string fileExt,string ownerNodePath,bool[] ignore){}
public void OnText(string data){}
public void OnColumn(string data,string defaultNS,string nsPrefix,string nsName,string nsHttp,bool ignore){}
public void OnCount(int operationType){}
public void OnValue(string response,int operationType,string nodePath){}
/// <summary>
/// Each chunk's bytes go to the shared Parser through Parser.O, and Parser.U()'s result is passed
/// to Connection.H. A failure is recorded in LastError and not thrown.
/// </summary>
public void OnChunk(int operationType,long offset,int size,byte[] data){
if(operationType==1){
try{Parser.O(data);
Connection.H(Parser.U());}
catch(MarketoException ex){this.LastError=ex;}}}
#region buildRenameCols
/// <summary>
/// Entries are paired by index: the i-th colAttributeName is the key and the i-th colName,
/// lower-cased, is the value. The loop count comes from colAttributeName alone.
/// </summary>
protected internal KeyValueMap<string,string> BuildColumnMap(ActivityContext request){
KeyValueMap<string,string>map=new KeyValueMap<string,string>();
for(int i=0;i<request.Yo("colAttributeName");i++)
map.L(request.bY("colAttributeName",i),request.bY("colName",i).ToLower());
return map;}
#endregion
/// <summary>
/// One XmlParser instance is shared across every OnChunk call on this connector. LastError stays
/// null until a callback catches an exception.
/// </summary>
protected internal XmlParser Parser=new XmlParser();protected internal MarketoException LastError=null;




/// <summary>
/// NamespaceDeclaration is written into each query's GetDescription output. ConnectorInputs and
/// OAuthInputs hold ready-made input descriptions for the timeout, proxy, firewall, log and OAuth
/// settings.
/// </summary>
public static string NamespaceDeclaration="<ns name=http://ns.connector.example/ns?MarketoOps/v1/>",



ConnectorInputs="<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"+
"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"+
"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"+
"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"+
"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"+
"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"+
"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"+
"<input name='proxy_authtoken'   desc='The proxy authentication token.' />"+
"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"+
"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"+
"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"+
"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"+
"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"+
"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"+
"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>",
OAuthInputs="<input name='token' desc='The request token for OAuth.'/>"+

	  "<input name='client_id' desc='The client Id.'/>"+

	  "<input name='client_secret' desc='The client secret.'/>";
}
}
