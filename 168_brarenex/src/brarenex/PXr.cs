/*
 * Builds an Exchange Web Services GetItem SOAP request from the inputs held in a PVI, posts it
 * through an OH client, and maps the response XML to output columns. oP fills the nine numbered
 * slots of RequestTemplate from input values, BuildItemIds and PjO helpers, then sends the
 * request. A response without the text "NoError" raises a PVQ built from its ResponseCode and
 * MessageText. Otherwise each fieldname/fieldotherxpath pair becomes an XPath mapping under
 * ResponsePath, and the PXO writer processes the response. Any exception is checked for a SOAP
 * fault and rethrown wrapped in a PgQ, and JP returns the rsb:info markup built by e.
 */
using System;
using System.Security;

using System.Xml.XPath;

namespace brarenex{
internal class PXr:Ob{
/// <summary>
/// Assigned at the start of each oP call; every later vt and Jb lookup in that call reads through
/// it.
/// </summary>
private PVI ob;
public void oP(PVI info){
ob=info;
OH client = new OH();
string request=RequestTemplate;
string response;
PXO writer = new PXO(ob);

PMC reader=new PMC();
PjO.g(ob, client);
// Only when PgY.O() returns true does the client receive the "UsePlatformHTTPClient=true" setting
// through eQ.
if(PgY.O()){
PgY.nC(ob, null);
client.eQ("UsePlatformHTTPClient=true");
}

string foldername=ob.vt("foldername");

 // Goes into slot {1}, the BaseShape, so the request always asks for IdOnly; further fields can
 // only arrive through the AdditionalProperties block.
 string traversal="IdOnly";
string includemimecontent=PgY.rj(ob.vt("includemimecontent"))?"true":ob.vt("includemimecontent");
string bodytype=PgY.nG(ob.vt("bodytype"), "Text");
// Both flags are fixed to "true" and go into slots {4} and {5} without escaping.
string filterhtmlcontent="true";
string converthtmlcodepagetoutf8="true";
// Equals is case-sensitive, so only the exact text "Exchange_Online" is replaced by PjO.VS; any
// other value, such as "exchange_online", is sent as the RequestServerVersion unchanged.
string platform=ob.vt("platform").Equals("Exchange_Online")?PjO.VS:ob.vt("platform");
string impersonationUser= ob.vt("ImpersonationUser");

string impersonation;
impersonation=PjO.C(impersonationUser,ob.vt("ImpersonationType"));

        /** break apart item ids */
        // RAW item ids = (ITEMID='AABBCCDD','BBCCDDEE')
string itemid=ob.vt("itemid");
// For example, "('AA','BB')" becomes two t:ItemId lines, which fill slot {7}.
string itemids=BuildItemIds(itemid);




string am="";
am=PjO.A(ob);
// The AdditionalProperties wrapper is added only when PgY.rj does not flag am; otherwise slot {6}
// stays "" and the ItemShape has no AdditionalProperties element.
if(!(PgY.rj(am))){
am=PgY.nj(AdditionalPropertiesFormat, new string[]{ am });
}
// The array order must match the template: {0} version, {1} BaseShape, {2} IncludeMimeContent, {3}
// BodyType, {4} and {5} HTML flags, {6} additional properties, {7} item ids, {8} impersonation
// header. Item ids were already escaped in BuildItemIds, while am and impersonation are inserted
// as returned.
request=PgY.nj(request, new string[]{ SecurityElement.Escape(platform), traversal, SecurityElement.Escape(includemimecontent), SecurityElement.Escape(bodytype), 
 filterhtmlcontent,converthtmlcodepagetoutf8,
am, itemids, impersonation });
client.ep(request);

try{
client.eu(client.Z());
response = PgY.pS(client.T());
// This runs before the NoError check, so PjO.i receives the raw response for Calendar or Tasks
// folders even when it carries an error.
if(PgY.nu(foldername, "Calendar") || PgY.nu(foldername, "Tasks")){
PjO.i(ob, foldername, response);
}
// A plain substring test: a response lacking "NoError" anywhere counts as failed. The PVQ thrown
// here is caught below and rethrown wrapped in a PgQ.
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
int count=ob.vR("fieldname");
// A fresh PMC and PXO mean the result mapping starts with no columns from the error branch.
reader=new PMC();
PMC p=new PMC();
PMC attentionColumns=new PMC();
PMC relativeColumns=new PMC();
writer=new PXO(ob);
int i=0;
for(;i<count;++i){
  string fname=ob.Jb("fieldname", /* name */ i);
  string findex=ob.Jb("fieldindex",/* index */ i);
  string findexpath=ob.Jb("fieldotherxpath",/* OtherXPath */ i).Replace("{key}", "");
  // The aggregate test looks at the field name, while the removal acts on the path. For example,
  // name "X_Aggregate" with path "/Items/Message/X_Aggregate" maps ResponsePath+"/Items/Message/X"
  // to "ews:X_Aggregate"; a non-aggregate path such as "#/Items/Message/Y" loses every "#" and
  // goes to relativeColumns.
  if(fname.IndexOf("_Aggregate")>-1){
    findexpath=findexpath.Replace("_Aggregate","");
    attentionColumns.l(ResponsePath+findexpath, "ews:"+fname);
  }else{//Normal value, need to separate things with "#"
    if(findexpath.IndexOf("#")>-1){
        findexpath=findexpath.Replace("#","");
        relativeColumns.l(ResponsePath + findexpath, "ews:"+fname);
    }else{
        reader.l(ResponsePath+findexpath, "ews:"+fname);
    }
  }
}



writer.nL(relativeColumns);
writer.nP(attentionColumns);
writer.nH(false);
// The plain columns use ResponsePath plus PjO.m(foldername) as their base; the relative and
// aggregate sets were handed over through nL and nP just before.
writer.p(reader, ResponsePath+PjO.m(foldername), false);
writer.nG(response);
writer.s();

}catch(Exception exc){//parse error

 // response is not definitely assigned here, because the failure may come before it is set in the
 // try block, so it is read again from the client.
 response = PgY.pS(client.T());
// exc is replaced by a fault-derived PVQ only when the text contains "<s:Fault>"; otherwise the
// original exception is passed to PjO.u and wrapped.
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
/// Removes every "(", ")" and "'" and splits the rest on ','. Each piece is escaped and formatted
/// with ItemIdFormat, and the results are joined. For example, "('A1','B2')" becomes "A1,B2" and
/// then two ItemId lines; an apostrophe inside an id is removed as well.
/// </summary>
private string BuildItemIds(string s)
{
string retVal="";
 string[] arr= PgY.K(s.Replace("(", "").Replace(")","").Replace("'",""),true, ',');
foreach( string item in arr){
retVal+=PgY.nj(ItemIdFormat, new string[]{ SecurityElement.Escape(item) });
}

return retVal;

}
public string JP()
{
string info= e();
return info;

}
/// <summary>
/// Virtual, so a subclass can replace the description that JP returns.
/// </summary>
protected internal virtual string e(){
string retVal= "<rsb:info desc='Finds a single Item on an Exchange Instance. Returns more information than FindItem'>"+PgP.O(PjO.h)+
PjO.E+
"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=traversal  \t\t        desc='Defines whether the search finds items in folders or the folders' dumpsters. This attribute is required.' default='Shallow'/><input name=select                desc='The columns to be selected.'/><input name=foldername            desc='The folder to search for items.'/><input name=platform              desc='The Exchange platform to use for the request.'/><input name=limit                 desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><input name=filter                desc='The filter to send with the request. Used to limit the results to specific conditions.'/><input name=fieldname#            desc='The names of the columns to be returned.'/><input name=fieldotherxpath#      desc='The XPath of the column for the request/response.'/><input name=fielduri#             desc='The Exchange-specific URI for the column.'/><output name=itemid               desc='The ID of the item.' /><output name=itemchangekey        desc='The ChangeKey of the item.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
return retVal;
}

public PXr(){
}

/// <summary>
/// An absolute path with no namespace prefixes; every mapping in oP is built on it.
/// </summary>
private static string ResponsePath = "/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage";

/// <summary>
/// Placeholders {0}–{8}; {6}, {7} and {8} carry their own indentation and line breaks.
/// </summary>
private static string RequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n" +
"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n" +
"               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
"  <soap:Header>\r\n" +
"    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
"{8}  </soap:Header>\r\n" +
"  <soap:Body>\r\n" +
"    <m:GetItem>\r\n" +
"      <m:ItemShape>\r\n" +
"        <t:BaseShape>{1}</t:BaseShape>\r\n" +
"        <t:IncludeMimeContent>{2}</t:IncludeMimeContent>\r\n" +
"        <t:BodyType>{3}</t:BodyType>\r\n" +
"        <t:FilterHtmlContent>{4}</t:FilterHtmlContent>\r\n" +
"        <t:ConvertHtmlCodePageToUTF8>{5}</t:ConvertHtmlCodePageToUTF8>\r\n" +
"{6}      </m:ItemShape>\r\n" +
"      <m:ItemIds>\r\n" +
"{7}      </m:ItemIds>\r\n" +
"    </m:GetItem>\r\n" +
"  </soap:Body>\r\n" +
"</soap:Envelope>";


private static string AdditionalPropertiesFormat = "        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n";
private static string ItemIdFormat = "        <t:ItemId Id=\"{0}\" />\r\n";
}
}
