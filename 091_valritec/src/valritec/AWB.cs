/*
 * Shared base for sign-in operations against the CRM service. It describes the sign-in outputs,
 * resolves the organization URL and the regional URN from the configured URL, and maps the version
 * setting to a canonical value. It also reads the security token from a token response, saves
 * device credentials to a file and generates random strings. Subclasses fill the string fields; s
 * fills L from a response, while AWA sets L directly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Text;
using rsbagent;
using evdefen.util;
namespace valritec
{
internal abstract class AWB : AeV
{
public string wD()
{
// The descriptor lists the timeout, proxy and firewall inputs and session outputs such as
// crmticket and organizationid.
AUm info=new AUm();
info.gE("<rsb:info                     desc='Adds a given entity.'>");
info.gE(AeV.r);
info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
info.gE("");
info.gE("<output name='success'                         desc='Whether or not the entity was deleted.' />");
info.gE("<output name='securitydata'                    desc='securitydata' />");
info.gE("<output name='crmticket'                       desc='crmticket' />");
info.gE("<output name='crmurl'                          desc='crmurl' />");
info.gE("<output name='organizationname'                desc='organizationname' />");
info.gE("<output name='organizationid'                  desc='organizationid' />");
info.gE("<output name='pricingdecimalprecision'         desc='pricingdecimalprecision' />");
info.gE("</rsb:info>");
string result=info.ToString();
return result;
}
protected internal static void I(Amj item,string name,string password)
{l(item,name,password);}
protected internal static void l(Amj item,string name,string password)
{
// When Any.Rx(path) holds, nothing is saved. An existing file is refused before the try block, so
// that error is not rewrapped as a save failure.
string path=item.Vf(AFi.Yq);
bool skip=!Any.Rx(path);
if(!skip)
{return;}
skip=!Any.H(path);
if(!skip)
{throw AWp.a("CoreException","The device credentials could not be saved. The file already exists.");}
string key=item.Vf(AFi.YY);
try{skip=!Any.Rx(key);
if(!skip)
{Any.U(item,string.Format(DeviceTemplate,System.Security.SecurityElement.Escape(name),System.Security.SecurityElement.Escape(password)),path);}
else
{
Any.U(item,string.Format(DeviceTemplate,System.Security.SecurityElement.Escape(name),System.Security.SecurityElement.Escape(Ti.s(key,Any.Qx(password)))),path);}
}
catch(System.Exception ex)
{throw AWp.a("CoreException","The device name and password could not be saved: {0}",Any.Qa(ex));}
}
protected internal static string v(string chars,int length)
{
char[] result=new char[length];
char[] source=chars.ToCharArray();
// space ends as the index of the last space in chars, or -1 when chars has none.
int space=-1;
int index=0;
while(index<source.Length)
{
bool skip=!(' '==source[index]);
if(!skip)
{space=index;}
index++;
}
System.Security.Cryptography.RandomNumberGenerator random=System.Security.Cryptography.RandomNumberGenerator.Create();
index=0;
while(index<length)
{
int count=source.Length;
bool skip=-1==space||(index!=0&&!(length==index+1));
if(!skip)
{count--;}
// Empty chars with a positive length make count 0; NextIndex returns 0 and indexing source throws.
// A length of 0 returns an empty string.
int pick=NextIndex(random,count);
skip=count==source.Length||pick<space;
if(!skip)
{pick++;}
result[index]=source[pick];
index++;
}
string text=new string(result);
return text;
}
private static int NextIndex(System.Security.Cryptography.RandomNumberGenerator random,int max)
{
// A non-positive max gives 0. Otherwise four random bytes, read as an unsigned 32-bit integer, are
// reduced modulo max; max 3 gives 0, 1 or 2.
if(max<=0){return 0;}
byte[] buffer=new byte[4];
random.GetBytes(buffer);
return (int)(BitConverter.ToUInt32(buffer,0)%(uint)max);
}
public static string t(Ayy settings)
{
string version=settings.GetAttr(AFi.s);
bool useServices;string result;
// When Any.Rx(version) holds, AFi.YH is returned without any further checks.
bool skip=!Any.Rx(version);
if(!skip)
{result=AFi.YH;}
else
{
// The setting is lower-cased and stripped of spaces before being compared with each lower-cased
// constant, so case and spacing in the setting do not matter.
version=version.ToLower().Replace(" ","");
skip=!version.Equals(AFi.YH.ToLower());
if(!skip)
{
// For AFi.YH, the boolean setting CRM4.0Services (default false) switches the result to AFi.YK.
useServices=Any.kg(settings.GetAttr("CRM4.0Services"),false);
skip=!useServices;
if(!skip)
{result=AFi.YK;}
else
{result=AFi.YH;}
}
else
{
skip=!version.Equals(AFi.rr.ToLower());
if(!skip)
{result=AFi.rr;}
else
{
skip=!version.Equals(AFi.YK.ToLower());
if(!skip)
{result=AFi.YK;}
else
{
skip=!version.Equals(AFi.YL.ToLower());
if(!skip)
{result=AFi.YL;}
else
{
skip=!version.Equals(AFi.rU.ToLower());
if(!skip)
{result=AFi.rU;}
else
{
skip=!version.Equals(AFi.rq.ToLower());
if(!skip)
{result=AFi.rq;}
else
{
skip=!version.Equals(AFi.rY.ToLower());
if(!skip)
{result=AFi.rY;}
else
{
skip=!version.Equals(AFi.Yz.ToLower());
if(!skip)
{result=AFi.Yz;}
else
{
skip=!version.Equals(AFi.rJ.ToLower());
if(!skip)
{result=AFi.rJ;}
else
{
// AFi.rE and AFi.rf act as aliases, returning AFi.rr and AFi.rJ rather than themselves; any value
// that matches nothing throws.
skip=!version.Equals(AFi.rE.ToLower());
if(!skip)
{result=AFi.rr;}
else
{
skip=!version.Equals(AFi.rf.ToLower());
if(!skip)
{result=AFi.rJ;}
else
{throw AWp.a("CoreException","Set the '{0}' connection string property to one of the following values: CRM 4.0, CRM 4.0 IFD, CRM 2011, CRM 2011IFD, CRM Online.");}
}
}
}
}
}
}
}
}
}
}
}
return result;
}
protected internal void s(string response)
{
try
{
// The token is read from the EncryptedData element under RequestedSecurityToken, and any failure
// while reading it lands in the catch.
Vk reader=new Vk();
reader.kb(response);
reader.kk("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/EncryptedData");
L=reader.a();
}
catch(System.Exception)
{
string message;
// When Any.Rx(response) is false and AeV.o yields a non-empty message, that message is thrown;
// otherwise a generic parse message is thrown.
bool skip=Any.Rx(response);
if(!skip)
{
message=AeV.o(response);
skip=message.Equals("");
if(!skip)
{throw AWp.a("CoreException",message);}
}
throw AWp.a("CoreException","The security response could not be parsed");
}
}
protected internal static string l(string url,string organization)
{
string rest="";
// The prefix test is case-insensitive. 7 and 8 are the lengths of the two prefixes, and a URL with
// neither prefix leaves rest empty.
bool skip=!url.ToLower().StartsWith("http://");
if(!skip)
{rest=AUB.v(url,7);}
else
{
skip=!url.ToLower().StartsWith("https://");
if(!skip)
{rest=AUB.v(url,8);}
}
string[] parts=AUB.I(rest,"/");
string name="";
// parts[1] is the second '/'-separated piece of rest, the segment after the host; fewer than two
// pieces leave name empty.
skip=parts.Length<2;
if(!skip){name=parts[1];}
// When Any.Rx(organization) holds, a segment found in the URL is returned in its place. Otherwise
// a found segment that AUB.m does not match to organization is an error, and the given
// organization is returned.
skip=!Any.Rx(organization);
if(!skip)
{
skip=Any.Rx(name);
if(!skip)
{return name;}
}
else
{
skip=Any.Rx(name)||AUB.m(organization,name);
if(!skip)
{throw AWp.a("CoreException","The specified organization name does not match the organization name in the URL {0}",url);}
}
return organization;
}
protected internal static string U(string url)
{
// The tests are lower-cased. crm.dynamics.com does not occur inside the numbered regional hosts,
// so each fragment matches alone, and a URL containing none of them throws.
bool skip=!url.ToLower().Contains("crm.dynamics.com");
if(!skip){return "urn:crmna:dynamics.com";}
skip=!url.ToLower().Contains("crm4.dynamics.com");
if(!skip){return "urn:crmemea:dynamics.com";}
skip=!url.ToLower().Contains("crm5.dynamics.com");
if(!skip){return "urn:crmapac:dynamics.com";}
skip=!url.ToLower().Contains("crm2.dynamics.com");
if(!skip){return "urn:crmsam:dynamics.com";}
skip=!url.ToLower().Contains("crm6.dynamics.com");
if(!skip){return "urn:crmoce:dynamics.com";}
skip=!url.ToLower().Contains("crm7.dynamics.com");
if(!skip){return "urn:crmjpn:dynamics.com";}
skip=!url.ToLower().Contains("crm9.dynamics.com");
if(!skip){return "urn:crmgcc:dynamics.com";}
throw AWp.a("CoreException","The URN address could not be obtained from the Dynamics CRM URL.");
}
protected internal static string k(string organization,string url)
{
string result="";string scheme="";
bool skip=!url.EndsWith("/");
if(!skip){url=AUB.k(url,0,url.Length-1);}
skip=!url.StartsWith("http://");
if(!skip)
{scheme="http://";}
else
{
skip=!url.StartsWith("https://");
if(!skip)
{scheme="https://";}
}
skip=Any.Rx(scheme);
if(!skip)
{
string rest=AUB.v(url,scheme.Length);
skip=rest.IndexOf("/")==-1;
if(!skip)
{result=scheme+AUB.k(rest,0,rest.IndexOf("/"));}
else
{result=scheme+rest;}
}
skip=Any.Rx(organization);
if(skip)
{return result;}
// The organization is appended only if result does not already end with it, ignoring case.
// Example: a URL of scheme, host and '/Sales/' with organization 'Sales' leaves result as scheme
// and host, which does not end with 'sales', so '/Sales' is appended.
skip=result.ToLower().EndsWith(organization.ToLower());
if(skip)
{return result;}
return(result+"/"+organization);
}
/// <summary>
/// {0} takes the escaped user name and {1} the escaped, possibly transformed password;
/// string.Format in l fills both.
/// </summary>
private static string DeviceTemplate="<?xml version=\"1.0\"?>\n<Data version=\"1\">\n  <User username=\"{0}\" type=\"Logical\">\n    <Pwd>{1}</Pwd>\n  </User>\n</Data>";
/// <summary>
/// Session values shared with subclasses: AWA sets H in LogOn, i and F from the sign-in client, and
/// cie from AeV.U().
/// </summary>
protected internal string w="";protected internal string H="";protected internal string F="";protected internal string i="";protected internal string y="";protected internal string cie="";
/// <summary>
/// Security token text, set by s or by AWA from the sign-in client.
/// </summary>
protected internal string L;
}}
