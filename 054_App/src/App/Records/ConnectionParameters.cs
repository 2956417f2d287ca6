/*
 * Copies OAuth, API key and transactional settings from the request's connection into the
 * parameter collection, under the names later requests read. It also settles the data center. The
 * order is the datacenter setting, then _persist_datacenter, then the API key's suffix, then a
 * lookup with the OAuth access token. A derived value is written back under _persist_datacenter,
 * the key checked second.
 */
using System;

namespace App.Records {
internal class ConnectionParameters {
public static void ApplyConnectionParameters(RequestContext context,ParameterCollection parameters){
ConnectionSettings settings=(ConnectionSettings)context.dZ("connection");
string accessToken="";
string apiKey="";
string dataCenter;
bool isEmpty=PropertyChecker.XE(settings.Oj("oauthclientid"));
if(!isEmpty)
{
parameters.Eu("client_id",settings.Oj("oauthclientid"));
}
isEmpty=PropertyChecker.XE(settings.Oj("oauthclientsecret"));
if(!isEmpty)
{
parameters.Eu("client_secret",settings.Oj("oauthclientsecret"));
}
isEmpty=PropertyChecker.XE(settings.Oj("oauthaccesstoken"));
if(!isEmpty)
{
accessToken=settings.Oj("oauthaccesstoken");
parameters.Eu("oauthaccesstoken",accessToken);
}
isEmpty=PropertyChecker.XE(settings.Oj("OAuthLaunchBrowserCmd"));
if(!isEmpty)
{
parameters.Eu("launch_browser_cmd",settings.Oj("OAuthLaunchBrowserCmd"));
}
isEmpty=PropertyChecker.XE(settings.Oj("callbackurl"));
if(!isEmpty)
{
parameters.Eu("callbackurl",settings.Oj("callbackurl"));
}
isEmpty=PropertyChecker.XE(settings.Oj("apikey"));
if(!isEmpty)
{
apiKey=settings.Oj("apikey");
parameters.Eu("apikey",apiKey);
}
// A datacenter value for which the NI check against "None" is true counts as absent and falls
// through to the persisted or derived value.
isEmpty=PropertyChecker.XE(settings.Oj("datacenter"))||PropertyChecker.NI("None",settings.Oj("datacenter"));
if(!isEmpty)
{
parameters.Eu("datacenter",settings.Oj("datacenter"));
}
else
{
isEmpty=PropertyChecker.XE(settings.Oj("_persist_datacenter"));
if(!isEmpty)
{
parameters.Eu("datacenter",settings.Oj("_persist_datacenter"));
}
else
{
dataCenter="";
isEmpty=PropertyChecker.XE(apiKey);
if(!isEmpty)
{
// isEmpty is reused here and is true when the key contains a hyphen; a key without one cannot
// yield a data center. For abc-us6, LastIndexOf gives 3, so TextUtil.g receives index 4.
isEmpty=!(apiKey.IndexOf('-')==-1);
if(!isEmpty)
{
throw new MailChimpException("MailChimpError","Failed to get data center from API key.");
}
dataCenter=TextUtil.g(apiKey,apiKey.LastIndexOf('-')+1);
}
else
{
isEmpty=PropertyChecker.XE(accessToken);
if(!isEmpty)
{
dataCenter=MailChimpClientBase.GetDataCenter(context,accessToken);
}
}
isEmpty=PropertyChecker.XE(dataCenter);
if(!isEmpty)
{
settings.ha("_persist_datacenter",dataCenter);
parameters.Eu("datacenter",dataCenter);
}
}
}
parameters.Eu("TransactionalAPIkey",settings.Oj("transactionalapikey"));
QueryHelper.J(parameters,settings);
}
}
}
