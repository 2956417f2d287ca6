/*
 * Builds an Exchange Web Services GetFolder request for one folder id with the IdOnly shape, sends
 * it, and maps a single response value into the column "ews:FolderChangeKey". The request fills
 * five template slots from the inputs and PjO helpers. A response without "NoError" raises a PVQ
 * from its ResponseCode and MessageText. Any exception is checked for a SOAP fault, passed to
 * PjO.u and rethrown wrapped in a PgQ. JP returns the rsb:info markup from l.
 */
using System;
using System.Security;

using System.Xml.XPath;

namespace brarenex{
internal class Pjz:Ob
{
private PVI ob;

public void oP(PVI info){
ob=info;
OH client = new OH();
string request=RequestTemplate;
string response;
PXO writer = new PXO(info);
writer.nW("ews");

PMC reader=new PMC();
  PjO.g(info, client);
if(PgY.O()){
PgY.nC(info, null);
client.eQ("UsePlatformHTTPClient=true");
}

// Escaped and placed in the GetFolder Traversal attribute, slot {1}.
string traversal=PgY.nG(ob.vt("traversal"), "Shallow");
string itemShape="IdOnly"; 
// Only one folder is requested; the escaped value fills the Id attribute in slot {3}.
string folderid=ob.vt("folderid");
string platform=ob.vt("platform").Equals("Exchange_Online")?PjO.VS:ob.vt("platform");
string impersonationUser= ob.vt("ImpersonationUser");


string impersonation;
impersonation=PjO.C(impersonationUser,ob.vt("ImpersonationType"));

// Slots {0} version, {1} Traversal, {2} BaseShape, {3} folder id, {4} impersonation header.
request=PgY.nj(request, new string[]{ SecurityElement.Escape(platform), SecurityElement.Escape(traversal), itemShape, SecurityElement.Escape(folderid), impersonation });
client.ep(request);
try{
client.eu(client.Z());
response = PgY.pS(client.T());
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


// A new PMC holds exactly one mapping. Its path is ResponsePath plus the raw, unindexed
// fieldotherxpath, with no "{key}" removal. For example, "/Folders/Folder/FolderId@ChangeKey" is
// appended as is.
reader=new PMC();
reader.l(ResponsePath+ob.vt("fieldotherxpath"), "ews:FolderChangeKey");
writer.p(reader, ResponsePath, false);

writer.nG(response);
writer.s();

}catch(Exception exc){//parse error
// Re-read because response may not have been assigned before the failure.
response = PgY.pS(client.T());
// Only a response containing "<s:Fault>" replaces exc with a fault-derived PVQ.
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

public string JP()
{
string info=l();
return info;

}
/// <summary>
/// Virtual, so a subclass can replace the description that JP returns.
/// </summary>
protected internal virtual string l(){
string retVal= "<rsb:info desc='Gets the specified Folder on an Exchange Instance.'>"+PgP.O(PjO.h)
+PjO.E+
"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=traversal  \t\t        desc='Defines whether the search finds items in folders or the folders' dumpsters. This attribute is required.' default='Shallow'/><input name=select                desc='The columns to be selected.'/><input name=folderid              desc='The folder to search for items.'/><input name=platform              desc='The Exchange platform to use for the request.'/><input name=fieldotherxpath#      desc='The XPath of the column for the request/response.'/><output name=folderchangekey      desc='The ChangeKey of the Folder.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
return retVal;
}

public Pjz(){
}

private static string ResponsePath = "/Envelope/Body/GetFolderResponse/ResponseMessages/GetFolderResponseMessage";
private static string RootFolderPath=ResponsePath+"/RootFolder";

/// <summary>
/// Placeholders {0}–{4}; the folder id in {3} sits inside an attribute value, which is why it is
/// escaped.
/// </summary>
private static string RequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
"  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n" +
"  xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n" +
"  <soap:Header>\r\n" +
"    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
"{4}  </soap:Header>\r\n" +
"  <soap:Body>\r\n" +
"    <m:GetFolder Traversal=\"{1}\" >\r\n" +
"      <m:FolderShape>\r\n" +
"        <t:BaseShape>{2}</t:BaseShape>\r\n" +
"      </m:FolderShape>\r\n" +
"      <m:FolderIds>\r\n" +
"        <t:FolderId Id=\"{3}\" />\r\n" +
"      </m:FolderIds>\r\n" +
"    </m:GetFolder>\r\n" +
"  </soap:Body>\r\n" +
"</soap:Envelope>";

}
}
