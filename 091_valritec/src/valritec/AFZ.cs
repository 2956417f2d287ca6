/*
 * Lists the entities of the CRM service with one request in the older metadata layout and writes
 * one output row per visible entity. fT stores the result item and sends the fixed request body
 * through SendRequest. The inherited XML callbacks then drive parsing: A passes each element's
 * path and value to ParseElement before the base handling, and h runs k after it. schemaName and
 * logicalName carry state between callbacks until the metadata element's own path is reached.
 */
using System;
using System.Data.SqlTypes;
using rsbagent;
using evdefen.util;
namespace valritec
{
internal class AFZ : AeF, VV
{
public string wD()
{
// Builds the descriptor text by appending fixed fragments in order; it declares the timeout,
// proxy, firewall and logfile inputs and a single entityset output.
AUm info=new AUm();
info.gE("<rsb:info                    desc='Returns the names of all entities in MSCRM.'>");
info.gE(AeV.f);
info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
info.gE("");
info.gE("<output name=entityset        desc='The entity set that contains the entity.' />");
info.gE("</rsb:info>");
string result=info.ToString();
return result;
}
public void fT(Amj item)
{
// ParseElement writes every row into resultItem, so it must be set before any response element is
// handled.
this.resultItem=item;
this.F(item);
this.SendRequest(item);
((AeV)this).H("ListTablesException");
}
private void SendRequest(Amj item)
{
// RequestBody holds only the body and the closing envelope tag, so it has to follow the prefix
// built by the inherited k.
string url=j(this.p,"ListEntities");
string body=RequestBody;
base.t(AeV.k(cgq,null,url,this.k(item.Vf(AFi.N))+body));
}
public override void A(string name,string uri,string value,bool flag)
{
try
{
// ParseElement runs before base.A, so a row is written from the element values before the base
// class processes the same element.
v(cgn.ToString(),cgp,cgo.ToString());
base.A(name,uri,value,flag);
}
catch(System.Exception ex)
{
// The exception is never rethrown. When Any.Rx(cgm) holds, its text is formatted into cgm;
// otherwise it is dropped and cgm keeps its earlier value.
bool skip=!Any.Rx(cgm);
if(!skip)
{AFZ self=this;string format="The XML could not be parsed: {0}";string[] args=new string[1];
args[0]=Any.Qa(ex);
self.cgm=Any.ky(format,args);}
}
}
public override void h(string name,string uri,string value,bool flag)
{
try
{
base.h(name,uri,value,flag);
// k runs after the base handling and only raises o when it is given ResultPath.
this.k(cgn.ToString(),cgp);
}
catch(System.Exception ex)
{
bool skip=!Any.Rx(cgm);
if(!skip)
{AFZ self=this;string format="The XML could not be parsed: {0}";string[] args=new string[1];
args[0]=Any.Qa(ex);
self.cgm=Any.ky(format,args);}
}
}
protected internal void v(string path,string uri,string value)
{ParseElement(path,uri,value);}
private void ParseElement(string path,string uri,string value)
{
// All paths are compared in lower case, which is why the static path constants are lower case. The
// branches exclude each other, so each call matches at most one path.
string current=path.ToLower();
bool skip=!current.Equals(SchemaNamePath);
if(!skip)
{
this.schemaName=value;
}
else
{
skip=!current.Equals(LogicalNamePath);
if(!skip)
{
logicalName=value;
}
else
{
skip=!current.Equals(DisplayNamePath);
// The display label goes straight into resultItem rather than into a field, so it is written for
// every entity that has one.
if(!skip)
{resultItem.Mu(AFi.g,value);}
else
{
skip=!current.Equals(MetadataPath);
if(!skip)
{skip=!IsVisibleEntity(logicalName);
if(!skip)
{skip=!this.schemaName.ToLower().Equals(logicalName.ToLower());
if(!skip)
{resultItem.Mu(AFi.v,this.schemaName);}
else
{resultItem.Mu(AFi.v,logicalName);}
resultItem.Nb();
this.schemaName="";
logicalName="";}
}
}
}
}
}
protected internal void k(string path,string uri)
{
// Only the exact lower-cased ResultPath sets o, and nothing in this class clears it again.
bool skip=!path.ToLower().Equals(ResultPath);
if(!skip)
{o=true;}
}
private bool IsVisibleEntity(string name)
{
// Returns false on the first of the 16 entries for which AUB.m(name, entry) holds, and true once
// all of them fail.
int index=0;
while(index<HiddenEntities.Length)
{
bool skip=!AUB.m(name,HiddenEntities[index]);
if(!skip)
{return false;}
index++;
}
return true;
}
/// <summary>
/// Names of the entity in progress, set by separate callbacks and reset to empty after a visible
/// entity is written.
/// </summary>
private string schemaName="";private string logicalName="";
private Amj resultItem;
private static string RequestBody;
private static string ResultPath;
private static string MetadataPath;
private static string SchemaNamePath;
private static string LogicalNamePath;
private static string DisplayNamePath;
/// <summary>
/// o records that k was handed ResultPath.
/// </summary>
internal bool o=false;internal bool U=false;
static AFZ()
{
// The request has no opening envelope tag and so depends on the prefix joined to it in
// SendRequest.
RequestBody="\n   <soap:Body>\n      <web:Execute>\n         <web:Request xsi:type=\"web:RetrieveAllEntitiesRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <web:MetadataItems>EntitiesOnly</web:MetadataItems>\n            <web:RetrieveAsIfPublished>true</web:RetrieveAsIfPublished>\n         </web:Request>\n      </web:Execute>\n   </soap:Body>\n</soap:Envelope>";
// ResultPath follows the newer results layout, while MetadataPath and the paths built on it follow
// the older layout.
ResultPath="/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype";
MetadataPath="/envelope/body/executeresponse/response/crmmetadata/crmmetadata";
SchemaNamePath=MetadataPath+"/schemaname";
LogicalNamePath=MetadataPath+"/logicalname";
DisplayNamePath=MetadataPath+"/displayname/loclabels/loclabel/label";
// Logical names that never become rows; the array size must match the 16 assignments below.
string[] hidden=new string[16];
hidden[0]="authorizationserver";
hidden[1]="businessprocessflowinstance";
hidden[2]="calendarrule";
hidden[3]="complexcontrol";
hidden[4]="imagedescriptor";
hidden[5]="integrationstatus";
hidden[6]="multientitysearch";
hidden[7]="multientitysearchentities";
hidden[8]="partnerapplication";
hidden[9]="postregarding";
hidden[10]="postrole";
hidden[11]="sqlencryptionaudit";
hidden[12]="systemapplicationmetadata";
hidden[13]="traceassociation";
hidden[14]="traceregarding";
hidden[15]="userapplicationmetadata";
HiddenEntities=hidden;
}
private static string[] HiddenEntities;
}}
