/*
 * Builds an Exchange Web Services FindItem request, sends it, and maps the response in two passes.
 * The first pass reads paging attributes of RootFolder; the second reads the requested fields. The
 * target folder comes from parentfolderid, else foldername, else "*". A filter that
 * IsCalendarRestriction accepts is turned into a CalendarView, with start and end values cut out
 * of the filter text, and the restriction and sort slots are cleared. Any other request gets an
 * IndexedPageItemView built from nextpage and pagesize, plus a Restriction when a filter is given.
 * Error responses and SOAP faults end in a thrown PgQ, and JP returns the markup from u.
 */
using System;
using System.Security;

using System.Xml.XPath;

namespace brarenex{
internal class Pjb: Ob{
private PVI ob;
public void oP(PVI info)
{
ob=info;
OH client = new OH();
PXO writer = new PXO(ob);
PMC reader = new PMC();
string request = RequestTemplate;
string response;

PjO.g(ob, client);
if(PgY.O()){
PgY.nC(ob, null);
client.eQ("UsePlatformHTTPClient=true");
}
// Escaped and placed in the FindItem Traversal attribute, slot {1}.
string traversal = PgY.nG(ob.vt("traversal"), "Shallow");
string itemShape="IdOnly";
string foldername=ob.vt("foldername");
string parentfolderid=ob.vt("parentfolderid");
string foldershape="";

string platform=ob.vt("platform").Equals("Exchange_Online")?PjO.VS:ob.vt("platform");
string filter=ob.vt("filter");

string sortorder=ob.vt("sortorder");
string additionalProperties = "";
string restriction = "";
// Fills slot {6} directly after the view and restriction; it is emptied for calendar views.
string sortorderfield = PgY.nG(ob.vt("sortorder"), "");
string view = "";

// parentfolderid takes priority and is passed with false; foldername, or "*" when both are absent,
// is passed with true.
if(!(PgY.rj(parentfolderid))){
foldershape=PjO.O(parentfolderid, false);
}else{
if(!(PgY.rj(foldername))){
foldershape=PjO.O(foldername, true);
}else{
foldershape=PjO.O("*", true);
}
}

string impersonation;
impersonation=PjO.C(ob.vt("ImpersonationUser"),ob.vt("ImpersonationType"));
// The "pagesize" input feeds the paged view's MaxEntriesReturned, while the "limit" input is used
// only by the calendar view.
int limit = PgY.C(ob.vt("pagesize"), -1);
int maxItems = PgY.C(ob.vt("limit"), -1);
int nextpage = PgY.C(ob.vt("nextpage"), 0);

additionalProperties=PjO.A(ob);
if(!(PgY.rj(additionalProperties))){
additionalProperties=PgY.nj(AdditionalPropertiesFormat, new string[]{ additionalProperties });
}
if(!(PgY.rj(filter))){
// The filter is inserted unescaped because it is itself request markup.
restriction=PgY.nj(RestrictionFormat, new string[]{ filter });
}
// The filter is passed through PgY.rW and lowercased before CalendarView so that it matches the
// lowercase marker strings; the restriction and sort are dropped so that only the CalendarView
// limits the search.
if(!(PgY.rj(filter))&&IsCalendarRestriction(filter)){
filter=PgY.rW(filter).ToLower();
view=CalendarView(maxItems, filter);
restriction="";
sortorderfield="";
} else {
view=PagedView(nextpage, limit);
}
// The array order must match the template: {0} version, {1} Traversal, {2} BaseShape, {3}
// additional properties, {4} view, {5} restriction, {6} sort, {7} folder ids, {8} impersonation
// header.
string soapbody=PgY.nj(request, new string[]{ SecurityElement.Escape(platform), SecurityElement.Escape(traversal), itemShape, additionalProperties, view, restriction, sortorderfield, foldershape, impersonation });
client.ep(soapbody);
try{
int lastItemIndex = -1;
bool includesLastItemInRange = false;
client.eu(client.Z());

response=PgY.pS(client.T());

if(response.IndexOf("NoError")<0){
reader.l(ResponsePath+"/ResponseCode", "ResponseCode");
reader.l(ResponsePath+"/MessageText", "MessageText");
writer.nW("");
writer.p(reader, ResponsePath, false);
writer.nG(response);
PMb<PUQ> rows=writer.l();
throw new PVQ("ExchangeError [" + rows.Y(0).IU("ResponseCode") + "]", rows.Y(0).IU("MessageText"));
}
PjO.u(ob, client);
//parse RootFolder to see if more pages
if(response.IndexOf("<t:Message>")>0){
  lastItemIndex=response.IndexOf(LastItemAttribute);
  if(lastItemIndex>0){
  string lastItemValue = PHI.T(response, lastItemIndex+LastItemAttribute.Length+2);
  lastItemValue = PHI.g(lastItemValue,0, lastItemValue.IndexOf("\""));
  includesLastItemInRange=PgY.O(lastItemValue, false);
  }
}

// The attribute paths are appended with "@" and no slash. The writer processes the response and
// s() runs for these paging columns before the field mapping starts.
reader.l(RootFolderPath+"@TotalItemsInView", "TotalItemsInView");
reader.l(RootFolderPath+"@IncludesLastItemInRange", "IncludesLastItemInRange");
reader.l(RootFolderPath+"@IndexedPagingOffset", "IndexedPagingOffset");
writer.p(reader, RootFolderPath, false);
writer.nG(response);
writer.s();

/** done with paging info fields, now need to do the normal field mapping again to get aggregate columns so that
 * they are valid for selection */
int count=ob.vR("fieldname");
reader=new PMC();
PMC aggregateColumns=new PMC();
writer=new PXO(ob);
int i=0;
for(;i<count;++i){
  string fname=ob.Jb("fieldname", /* name */ i);
  string findex=ob.Jb("fieldindex",/* index */ i);
  string findexpath=ob.Jb("fieldotherxpath",/* OtherXPath */ i).Replace("{key}","");
  // Same name-based aggregate test and "_Aggregate" removal as for GetItem, but there is no "#"
  // branch; every other field maps under RootFolderPath.
  if(fname.IndexOf("_Aggregate")>-1){
    findexpath=findexpath.Replace("_Aggregate","");//Get rid of aggregate qualifier
    aggregateColumns.l(RootFolderPath+findexpath, "ews:"+fname);
  }else{
    reader.l(RootFolderPath+findexpath, "ews:"+fname);
  }
}
writer.nP(aggregateColumns);
writer.p(reader, RootFolderPath+PjO.m(foldername), false);
writer.nG(response);
writer.s();

}catch(Exception exc){//parse error

// Re-read because response may not have been assigned before the failure.
response = PgY.pS(client.T());
// Only a response containing "<s:Fault>" replaces exc; PjO.u always sees the exception before it
// is wrapped in PgQ.
if(!(PgY.rj(response))&&(response.IndexOf("<s:Fault>")>-1)){
//parse s:Fault
reader.l(PjO.Y+"/faultcode", "ResponseCode");
reader.l(PjO.Y+"/faultstring", "MessageText");
writer.nW("");
writer.p(reader,PjO.Y,false);
writer.nG(response);
PMb<PUQ> rows=writer.l();
exc=new PVQ("ExchangeError [" + rows.Y(0).IU("ResponseCode") + "]", rows.Y(0).IU("MessageText"));
}
PjO.u(ob, client,exc);

throw new PgQ(exc);
}
}


/// <summary>
/// Expects the lowercased filter. Each index points just past the first quoted "calendar:start" or
/// "calendar:end" marker. The value is the text between the next value=" and the closing `"
/// /&gt;&lt;/t:fielduriorconstant&gt;`. ToUpper restores the 'T' and 'Z' letters that lowercasing
/// changed in a timestamp. MaxEntriesReturned appears only when the count is above 0.
/// </summary>
private string CalendarView(int maxEntriesReturned, string filter)
{
string result = "";
string maxAttribute="";
string valueEnd="\" /></t:fielduriorconstant>";
string valuePrefix="value=\"";
string format;
    if(maxEntriesReturned>0){
        maxAttribute="MaxEntriesReturned=\"" + maxEntriesReturned + "\" ";
    }
    format="      <m:CalendarView {0}StartDate=\"{1}\" EndDate=\"{2}\" />\r\n";
    int startIndex=filter.IndexOf(CalendarStartField) + CalendarStartField.Length;
    int endIndex=filter.IndexOf(CalendarEndField) + CalendarEndField.Length;
    string startDate=PHI.T(filter,startIndex);
    startDate=PHI.g(startDate, startDate.IndexOf(valuePrefix)+valuePrefix.Length, startDate.IndexOf(valueEnd));
    string endDate=PHI.T(filter,endIndex);
    endDate=PHI.g(endDate,endDate.IndexOf(valuePrefix)+valuePrefix.Length, endDate.IndexOf(valueEnd));
    result=PgY.nj(format, new string[]{ maxAttribute, startDate.ToUpper(), endDate.ToUpper() });
    return result;

}


/// <summary>
/// For example, offset 20 and max 50 give `&lt;m:IndexedPageItemView MaxEntriesReturned="50"
/// Offset="20" BasePoint="Beginning"/&gt;`; a max of 0 or below omits the attribute, leaving no
/// page size on the request.
/// </summary>
private string PagedView(int offset, int maxEntriesReturned)
{
string retVal = "";
string maxAttribute="";//MaxEntriesReturnedAttribute


if(maxEntriesReturned>0){
maxAttribute="MaxEntriesReturned=\"" + maxEntriesReturned + "\" ";
}
string format="      <m:IndexedPageItemView {0}Offset=\"" + offset + "\" BasePoint=\"Beginning\"/>\r\n";

retVal=PgY.nj(format, new string[]{ maxAttribute });

return retVal;

}

/// <summary>
/// True only when exactly one lower bound on calendar:start appears (strictly greater or
/// greater-or-equal, not both), exactly one upper bound on calendar:end appears, and an isrecurring
/// equals "true" test is present. For example, greater-or-equal on start with less-than on end but
/// no isrecurring test returns false, so the paged view is used.
/// </summary>
private bool IsCalendarRestriction(string andRestriction)
{
andRestriction=PgY.rW(andRestriction).ToLower();
bool retVal=true;

retVal&=((andRestriction.IndexOf(GreaterThanStart)>-1)^(andRestriction.IndexOf(GreaterOrEqualStart)>-1))
             &&((andRestriction.IndexOf(LessThanEnd)>-1)^(andRestriction.IndexOf(LessOrEqualEnd)>-1))
             && (andRestriction.IndexOf(IsRecurringTrue)>-1);
return retVal;
}
public string JP()
{
string info=u();
return info;

}
protected internal virtual string u(){
 string retVal= "<rsb:info desc='Finds the specified Items on an Exchange Instance.'>"+PgP.O(PjO.h)+PjO.E+
"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=traversal  \t\t        desc='Defines whether the search finds items in folders or the folders' dumpsters. This attribute is required.' default='Shallow'/><input name=select                desc='The columns to be selected.'/><input name=foldername            desc='The folder to search for items.'/><input name=platform              desc='The Exchange platform to use for the request.'/><input name=limit                 desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><input name=filter                desc='The filter to send with the request. Used to limit the results to specific conditions.'/><input name=fieldname#            desc='The names of the columns to be returned.'/><input name=fieldotherxpath#      desc='The XPath of the column for the request/response.'/><input name=fieldotherindex#      desc='The index used to distinguished IndexedFields.'/><input name=fielduri#             desc='The Exchange-specific URI for the column.'/><output name=itemid               desc='The ID of the item.' /><output name=itemchangekey        desc='The ChangeKey of the item.' /><output name=nextpage             desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
return retVal;
}

public Pjb(){
}

private static string ResponsePath = "/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage";

/// <summary>
/// Base for the paging attributes and for every field mapping.
/// </summary>
private static string RootFolderPath=ResponsePath+"/RootFolder";
private static string RequestTemplate =
"<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n" +
"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n" +
"               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
"  <soap:Header>\r\n" +
"    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
"{8}  </soap:Header>\r\n" +
"  <soap:Body>\r\n" +
"    <m:FindItem Traversal=\"{1}\">\r\n" +
"      <m:ItemShape>\r\n" +
"        <t:BaseShape>{2}</t:BaseShape>\r\n" +
"{3}      </m:ItemShape>\r\n" +
"{4}{5}{6}      <m:ParentFolderIds>\r\n" +
"{7}      </m:ParentFolderIds>\r\n" +
"    </m:FindItem>\r\n" +
"  </soap:Body>\r\n" +
"</soap:Envelope>";

/// <summary>
/// Holds no quotes or "=", which is why the value offset adds 2.
/// </summary>
private static string LastItemAttribute = "IncludesLastItemInRange";
private static string RestrictionFormat = "      <m:Restriction>{0}</m:Restriction>\r\n";
private static string AdditionalPropertiesFormat = "        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n";

//____________CalendarView
private static string CalendarStartField = "\"calendar:start\"";
private static string CalendarEndField    = "\"calendar:end\"";

/// <summary>
/// Lowercase, because they are compared only against lowercased filter text; each includes the
/// single space in "&lt;t:fielduri fielduri".
/// </summary>
private static string GreaterThanStart   = "<t:isgreaterthan><t:fielduri fielduri=\"calendar:start\"";
private static string LessThanEnd   = "<t:islessthan><t:fielduri fielduri=\"calendar:end\"";
private static string GreaterOrEqualStart  = "<t:isgreaterthanorequalto><t:fielduri fielduri=\"calendar:start\"";
private static string LessOrEqualEnd  = "<t:islessthanorequalto><t:fielduri fielduri=\"calendar:end\"";
private static string IsRecurringTrue = "<t:isequalto><t:fielduri fielduri=\"calendar:isrecurring\" /><t:fielduriorconstant><t:constant value=\"true\" /></t:fielduriorconstant></t:isequalto>";

}
}
