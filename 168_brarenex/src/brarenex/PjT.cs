/*
 * Builds an Exchange Web Services GetAttachment request from a ';'-separated AttachmentIDs input
 * and an optional AttachmentShape, sends it, and maps FileAttachment data from the response to
 * fixed columns. oP escapes each id into a t:AttachmentId element and adds the shape when asked.
 * It then follows the same NoError check and SOAP-fault handling as the other request builders,
 * ending in a thrown PgQ on any failure. BodyTypeName maps the BodyType input to the value placed
 * in the shape, and JP returns an empty string.
 */
using System;
using System.Security;

using System.Xml.XPath;

namespace brarenex{
internal class PjT:Ob
{
private PVI ob;
public void oP(PVI info){
ob=info;
OH client = new OH();
PXO writer = new PXO(info);
writer.nW("ews");

PMC reader=new PMC();
PjO.g(info, client);
if(PgY.O()){
PgY.nC(info, null);
client.eQ("UsePlatformHTTPClient=true");
}
string platform = ob.vt("platform").Equals("Exchange_Online")?PjO.VS:ob.vt("platform");
string impersonation=PjO.C(ob.vt("ImpersonationUser"),ob.vt("ImpersonationType"));
//AttachmentIDs is all that is required
string[] AttachmentIDs=PgY.K(ob.vt("AttachmentIDs"), false,';');
string attachmentIDs="";//== concat these <t:AttachmentId Id="{0}"/>
//attachment shape values are: IncludeMimeContent and BodyType
foreach(string attID in AttachmentIDs){
// Each id is escaped into its own line. For example, "ATT:1;ATT:2" yields two AttachmentId
// elements.
attachmentIDs+="<t:AttachmentId Id=\""+SecurityElement.Escape(attID)+"\"/>\r\n";
} 
// The AttachmentIds wrapper is added whatever the number of ids.
attachmentIDs="<AttachmentIds>\r\n" +attachmentIDs+"</AttachmentIds>\r\n";   
/*

<AttachmentShape>
  <IncludeMimeContent>true</IncludeMimeContent>
  <BodyType>HTML</BodyType>
</AttachmentShape>
<AttachmentIds>
  <t:AttachmentId Id="ATT:13" />
</AttachmentIds>

 */
bool includemimecontent = PgY.O(ob.vt("IncludeMimeContent"), false);
string bt=ob.vt("BodyType");
string bodytype="";
// The shape is added when IncludeMimeContent is true or PgY.rj does not flag BodyType; otherwise
// slot {2} stays "".
if(includemimecontent||(!(PgY.rj(bt)))){

// For example, IncludeMimeContent=true with BodyType "html" gives
// <IncludeMimeContent>true</IncludeMimeContent> and <BodyType>HTML</BodyType>, since the
// bool is written in lower case.
bodytype=PgY.nj(AttachmentShapeFormat, new string[]{ includemimecontent ? "true" : "false", this.BodyTypeName(bt) });
}

// Slots {0} version, {1} attachment ids, {2} shape, {3} impersonation header. The ids come before
// the shape in the body.
string request=PgY.nj(RequestTemplate, new string[]{ SecurityElement.Escape(platform), attachmentIDs, bodytype, impersonation });
client.ep(request);
try{
client.eu(client.Z());
string response = PgY.pS(client.T());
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

//return Attachment
reader.l(ResponsePath+"@ResponseClass", "ResponseClass");
reader.l(ResponsePath+"/ResponseCode", "ResponseCode");
reader.l(ResponsePath+"/Attachments/FileAttachment/AttachmentId@Id", "AttachmentId");
reader.l(ResponsePath+"/Attachments/FileAttachment/Name", "Name");
reader.l(ResponsePath+"/Attachments/FileAttachment/ContentType", "ContentType");
reader.l(ResponsePath+"/Attachments/FileAttachment/ContentId", "ContentId");
reader.l(ResponsePath+"/Attachments/FileAttachment/ContentLocation", "ContentLocation");
reader.l(ResponsePath+"/Attachments/FileAttachment/Size", "Size");
reader.l(ResponsePath+"/Attachments/FileAttachment/LastModifiedTime", "LastModifiedTime");
reader.l(ResponsePath+"/Attachments/FileAttachment/IsInline", "IsInline");
reader.l(ResponsePath+"/Attachments/FileAttachment/IsContactPhoto", "IsContactPhoto");
reader.l(ResponsePath+"/Attachments/FileAttachment/Content", "Content");
writer.p(reader, ResponsePath+"/Attachments/FileAttachment", false);


writer.nG(response);
writer.s();

}catch(Exception exc){//parse error

// A new local, since the one in the try block is out of scope here.
string response = PgY.pS(client.T());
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
/// A value flagged by PgY.rj, or one matching "best", gives "Best"; one matching "html" gives
/// "HTML"; any other value gives "Text".
/// </summary>
private string BodyTypeName(string type)
{
string retVal="";
if(PgY.rj(type)){
retVal="Best";
}else if(PHI.j(type, "best")){
retVal="Best";
}else if(PHI.j(type, "html")){
retVal="HTML";
}else{
retVal="Text";
}
return retVal;
}
/// <summary>
/// Returns an empty string, so this operation publishes no rsb:info description.
/// </summary>
public string JP()
{
string info= "";
return info;
}

public PjT(){
}

private static string ResponsePath = "/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage";
/// <summary>
/// AttachmentShape and AttachmentIds carry no prefix, so they take the default messages namespace
/// declared on GetAttachment in RequestTemplate.
/// </summary>
private static string AttachmentShapeFormat = "<AttachmentShape>\r\n" +
"  <IncludeMimeContent>{0}</IncludeMimeContent>\r\n" +
"  <BodyType>{1}</BodyType>\r\n" +
"</AttachmentShape>\r\n";
private static string RequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
"<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n" +
"xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n" +
"xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
"xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n" +
"  <soap:Header>\r\n" +
"    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
"{3}  </soap:Header>\r\n" +
"  <soap:Body>\r\n" +
"    <GetAttachment xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n" +
"    xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n" +
"      {1}      {2}    </GetAttachment>\r\n" +
"  </soap:Body>\r\n" +
"</soap:Envelope>";
}
}
