/*
 * Lists the objects available to a Salesforce account through a describeGlobal SOAP call. Gm
 * clears the stored error fields, builds the request on a new FzG in g with a session header, and
 * reads the response body. It passes that body to an Fzq together with this object and an FJw that
 * maps fault and sobjects paths to names. IG reads those names from cx.Wt(): with no errorcode it
 * calls cx.WP(), otherwise it records the fault. Gm throws FDE after parsing if a fault was
 * recorded.
 */
using System;
using ILUExecutionEngine;
using ILUExecutionEngine.Distribution;

using cdatajava;
using cdatajava.core;
using cdatajava.sax;
using cdatajava.sax.source;
using cdatajava.sax.handlers;

namespace rfo150q
{ 
internal class Fql : FBq , Hs, qs{private Object errorcode = null;
private string exceptionMessage = null;
public string Pm() {
string stringXml = @"<rsb:info desc='Gets the names of all objects available to your Salesforce account.'><ns prefix='sf' name='http://www.vendor-ns.example/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name='objectcount'   desc='Count of the objects available.' /><output name='objectname#'   desc='Names of the objects available.' />" + FBq.m + "</rsb:info>";
return stringXml; } 
public void Gm( FDX context){
string body;
if(FvE.T()) { 
 { 
FvE.yy(context);
}}
e = context;
// Both error fields are reset on each call, so a fault kept from an earlier call on the same
// instance cannot trigger the throw below.
this.errorcode = null;
this.exceptionMessage = null;
g= new FzG(context);
if(( ! (FvE.Bj((((String)((context.WO("sessionid")))))))) && ( ! (FvE.Bj((((String)((context.WO("serverurl")))))))) ) { 
this.q= (((String)((context.WO("serverurl")))));
I= (((String)((context.WO("sessionid")))));} else { 
Y(context);}
g.h("urn:enterprise.soap.sforce.com");
g.L((this.q));
g.M("describeGlobal");
g.D("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + I + "</sessionId></SessionHeader>");
g.R("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result");
g.Y();
body = g.L(); 
Fzq opr =  new Fzq(context);
FJw pp =  new FJw();
// The names on the right are the keys IG reads back through xml.ve: errorcode and exceptionMessage
// from the fault, and tablename and queryable from each sobjects entry.
pp.V("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode","errorcode");
pp.V("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring","exceptionMessage");
pp.V("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/name","tablename");
pp.V("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/queryable","queryable");
opr.V(this);
// The path given is the sobjects element, the common parent of the name and queryable paths mapped
// in pp.
opr.E(body,pp,"/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects",false);
l= g.D();
((FBB)this).q=g.h();
// Apart from the reset at the start of Gm, only IG sets errorcode. The throw therefore comes after
// opr.E has processed the whole body, at most once per call.
if(this.errorcode!=null) { 
 { 
throw  new FDE("ListObjects",exceptionMessage) ;
}}
}
public void IG( FDX cx) {
FKE xml = cx.Wt();
// Without an errorcode entry, the current record goes to cx.WP(); with one, no WP call is made for
// it.
if((xml.ve("errorcode")==null)) {
 { 
cx.WP();
}
} else {
 { 
this.errorcode = xml.ve("errorcode");
this.exceptionMessage = xml.ve("exceptionMessage");
// When FvE.Bj is true for the fault string, a message is built from the code instead. With
// faultcode X1, the message ends "Error Code: X1".
if(FvE.Bj((((String)(exceptionMessage))))) { 
this.exceptionMessage = "Could not get the list of tables from Salesforce. Error Code: " + errorcode;}
}
}
}
}
}
