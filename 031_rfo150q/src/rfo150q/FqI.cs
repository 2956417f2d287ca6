/*
 * Builds a Salesforce user authorization URL from context inputs. Pm returns the XML description
 * of the inputs and the "url" output. Gm seeds an Fzm from Fzm.vJ(context) and passes it
 * oauth_client_id, callbackurl and, when given, scope and state, then hands FzD.o's result to
 * context.dO under "url".
 */
using System;
using ILUExecutionEngine;
using ILUExecutionEngine.Distribution;

using cdatajava;
using cdatajava.core;

namespace rfo150q
{ 
internal class FqI : Hs{ public string Pm() {
string stringXml = @"<rsb:info desc='Generate user authorization url.'><ns prefix='sf' name='http://www.vendor-ns.example/ns?SfOps/v1/'/><input name='callbackurl' desc='The callback url of the salesforce app, this must match the value in the Callback URL field in the remote access application definition exactly.' required='true'/><input name='oauth_client_id' desc='The client id.' required='true'/><input name='callbackurl' desc='The place to return the user after authorization is complete.'/><input name='scope' desc='The specific permissions request from the user. Refer to: http://help.salesforce.com/help/doc/en/remoteaccess_oauth_scopes.htm'/><input name='state' desc='Any value that you wish to be sent with the callback.'/><input name='grant_type' values='Code,Implicit' default='Code' desc='Authorization grant type.'/><output name='url' desc='The URL used to be user authorization.'/></rsb:info>";
return stringXml; } 
public void Gm( FDX context){
Fzm inits =  Fzm.vJ(context);
inits.M("2.0");
inits.U("https://login.salesforce.com/services/oauth2/authorize");
inits.x(((String)((context.WO("oauth_client_id")))));
inits.T(((String)((context.WO("callbackurl")))));
string scope = ( (String) ((context.WO("scope"))) );
// Scope and state are each added through inits.Ct().V only when FvE.Bj returns false for them, so
// a value for which FvE.Bj is true adds no entry.
if( ! (FvE.Bj((((String)(scope)))))) { 
inits.Ct().V("scope",scope);}
string state = ( (String) ((context.WO("state"))) );
if( ! (FvE.Bj((((String)(state)))))) { 
inits.Ct().V("state",state);}
context.dO("url",FzD.o(inits,context,true));
context.WP();
}}
}
