/*
 * Lists CRM entities with a RetrieveAllEntities request in the newer key/value result layout and
 * writes one row per visible, supported entity. fT stores the result item, and SendRequest picks
 * one of two request builders depending on base.T. The inherited XML callbacks drive parsing: A
 * passes each element to ParseElement before base.A, and h calls k after base.h. ParseElement
 * reads entity names only while H is true. H is set by a key element whose value is EntityMetadata
 * and cleared at ResultPath. chy, set by k, lets ParseElement flag a response that reaches AFi.YN
 * without any result.
 */
using System;
using System.Data.SqlTypes;
using rsbagent;
using evdefen.util;
namespace valritec
{
internal class AFg : AeT, VV
{
public string wD()
{
// Same descriptor as the older listing: timeout, proxy, firewall and logfile inputs and one
// entityset output.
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
// resultItem must be set before any response element is handled, because ParseElement writes rows
// into it.
this.resultItem=item;
this.F(item);
this.SendRequest(item);
((AeV)this).H("ListTablesException");
}
private void SendRequest(Amj item)
{
string url=AeT.k(this.p);
string body=RequestBody;
bool flag=!base.T;
if(!flag){this.t(AeT.G(cgq,url,AeT.m("Execute",false),body));}
else
{
this.t(AeV.k(cgq,null,url,v(item.Vf(AFi.N),"Execute",url,false)+body));
}
}
public override void A(string name,string uri,string value,bool flag)
{
try
{
// ParseElement sees each element before base.A handles it.
a(cgn.ToString(),cgp,cgo.ToString());
base.A(name,uri,value,flag);
}
catch(System.Exception ex)
{
// Parse errors are swallowed. When Any.Rx(cgm) holds the exception text is stored in cgm;
// otherwise the earlier cgm stays.
bool skip=!Any.Rx(cgm);
if(!skip)
{AFg self=this;string format="The XML could not be parsed: {0}";string[] args=new string[1];
args[0]=Any.Qa(ex);
self.cgm=Any.ky(format,args);}
}
}
public override void h(string name,string uri,string value,bool flag)
{
try
{
base.h(name,uri,value,flag);
// k runs after the base handling and only sets chy when the path is ResultPath.
this.k(cgn.ToString(),cgp);
}
catch(System.Exception ex)
{
bool skip=!Any.Rx(cgm);
if(!skip)
{AFg self=this;string format="The XML could not be parsed: {0}";string[] args=new string[1];
args[0]=Any.Qa(ex);
self.cgm=Any.ky(format,args);}
}
}
protected internal void a(string path,string uri,string value)
{this.ParseElement(path,uri,value);}
private void ParseElement(string path,string uri,string value)
{
string current=path.ToLower();
// A key element with the exact, case-sensitive value EntityMetadata opens the section holding
// entity metadata. Other result keys leave H false, so their values are ignored.
bool skip=!current.Equals(KeyPath)||!value.Equals("EntityMetadata");
if(!skip)
{
H=true;
}
else
{
skip=!current.Equals(ResultPath);
// Reaching ResultPath closes the section, so the next key/value pair must announce EntityMetadata
// again before any names are read.
if(!skip)
{H=false;}
else
{skip=!H;
if(!skip)
{
skip=!current.Equals(SchemaNamePath);
if(!skip)
{
schemaName=value;
}
else
{
skip=!current.Equals(LogicalNamePath);
if(!skip)
{
this.logicalName=value;
}
else
{
skip=!current.Equals(DisplayNamePath);
// The display label is matched against a path under the legacy layout, not under the newer
// MetadataPath, and is written straight into resultItem.
if(!skip)
{resultItem.Mu(AFi.g,value);}
else
{
skip=!current.Equals(MetadataPath);
if(!skip)
{skip=!IsVisibleEntity(this.logicalName);
if(!skip)
{skip=!schemaName.ToLower().Equals(this.logicalName.ToLower());
if(!skip)
{resultItem.Mu(AFi.v,schemaName);}
else
{resultItem.Mu(AFi.v,this.logicalName);}
resultItem.Nb();
schemaName="";
this.logicalName="";}
}
}
}
}
}
}
}
// Runs for every element, whatever the branches above did. Reaching AFi.YN while chy is still
// false means k never saw ResultPath, so cgm is overwritten with a fixed message.
skip=!current.Equals(AFi.YN)||chy;
if(!skip){cgm="Parse XML failed.";}
}
protected internal void k(string path,string uri)
{
// Only the exact lower-cased ResultPath sets chy, and nothing here clears it, so one result is
// enough for the check in ParseElement to pass.
bool skip=!path.ToLower().Equals(ResultPath);
if(!skip)
{chy=true;}
}
private bool IsVisibleEntity(string name)
{
// An entity is shown only if AUB.m matches it against none of the 16 hidden names and none of the
// 14 unsupported names; the first match returns false.
int index=0;
while(index<HiddenEntities.Length)
{
bool skip=!AUB.m(name,HiddenEntities[index]);
if(!skip)
{return false;}
index++;
}
index=0;
while(index<UnsupportedEntities.Length)
{
bool skip=!AUB.m(name,UnsupportedEntities[index]);
if(!skip)
{return false;}
index++;
}
return true;
}
/// <summary>
/// Names of the entity in progress, kept across callbacks until a visible entity is written.
/// </summary>
private string schemaName="";private string logicalName="";
private Amj resultItem;
private static string RequestBody;
private static string ResultPath;
private static string KeyPath;
private static string MetadataPath;
private static string SchemaNamePath;
private static string LogicalNamePath;
private static string LegacyMetadataPath;
private static string DisplayNamePath;
/// <summary>
/// chy means k has seen ResultPath; H means the current result pair holds entity metadata.
/// </summary>
internal bool chy=false;internal bool H=false;
static AFg()
{
// Holds the body and closing envelope tag only, so it is appended after a prefix in SendRequest.
// It asks for entity-level metadata, retrieved as if published.
RequestBody="\n  <soap:Body>\n    <Execute\n    xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\"\n    xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"a:RetrieveAllEntitiesRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>EntityFilters</b:key>\n            <b:value i:type=\"c:EntityFilters\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">Entity</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>RetrieveAsIfPublished</b:key>\n            <b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">true</b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\"/>\n        <a:RequestName>RetrieveAllEntities</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
ResultPath="/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype";
// Every path except the legacy one is derived from ResultPath, and all are lower case to match the
// lowered input path.
KeyPath=ResultPath+"/key";
MetadataPath=ResultPath+"/value/entitymetadata";
SchemaNamePath=MetadataPath+"/schemaname";
LogicalNamePath=MetadataPath+"/logicalname";
// Older response layout, used here only as the base of DisplayNamePath.
LegacyMetadataPath="/envelope/body/executeresponse/response/crmmetadata/crmmetadata";
DisplayNamePath=LegacyMetadataPath+"/displayname/loclabels/loclabel/label";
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
// Entities excluded in addition to the hidden list; the array size must equal the 14 assignments
// below.
string[] unsupported=new string[14];
unsupported[0]="lookupmapping";
unsupported[1]="organizationui";
unsupported[2]="principalattributeaccessmap";
unsupported[3]="principalentitymap";
unsupported[4]="principalobjectaccessreadsnapshot";
unsupported[5]="recordcountsnapshot";
unsupported[6]="rollupjob";
unsupported[7]="subscription";
unsupported[8]="subscriptionclients";
unsupported[9]="subscriptionmanuallytrackedobject";
unsupported[10]="subscriptionsyncinfo";
unsupported[11]="subscriptiontrackingdeletedobject";
unsupported[12]="teamtemplate";
unsupported[13]="workflowwaitsubscription";
UnsupportedEntities=unsupported;
}
private static string[] HiddenEntities;
private static string[] UnsupportedEntities;
}}
