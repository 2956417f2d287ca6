/*
 * Turns connection settings into the option set a command passes to its handler. Configure must
 * run ApplySettings first, because SetAuthOptions and the SSO step both write into Options.
 * Options then receives auth values for the current AuthKind, and the optional SSO values, before
 * the OnConfigured hook runs. Property lookups go through a chain of overloads that fill in
 * defaults, ending in ResolveAndStore. That method can prefer an existing option value, strip one
 * trailing slash, check the value against a comma-separated list, and store it under the name
 * MapPropertyName returns.
 */
using System;
using System.Data.Common;

namespace ProviderMetadata
{
internal abstract partial class ConnectionBase : ConnectorBase
{
public virtual void Configure(ExecutionContext context, ConnectionSettings settings, OperationContext options)
{
this.ApplySettings(context, settings, options);
this.SetAuthOptions();
if (this.AuthKind == AuthMode.SSO)
{
this.ApplySsoProperties();
}
this.OnConfigured();
}
public virtual void ApplySettings(ExecutionContext context,ConnectionSettings settings,OperationContext options)
{
Settings = settings;
Options = options;
ConnectorUtil.A(options, settings);
}
public virtual void SetAuthOptions()
{
Options.Gv ("useEvdeFenCallback", StringHelper.Ak(this.UseCallback));
// OAuth2 writes the access token and authorize URLs. OAuth1 also writes the request token URL and
// the scope. Any other mode writes only the callback flag.
if (this.AuthKind == AuthMode.OAuth2)
{
OAuthHelper.C(Settings, Options, ClientId, ClientSecret, DefaultHost);
Options.Gv ("access_token_url", AccessTokenUrl);
Options.Gv ("authorize_url", AuthorizeUrl);
}
else
{
if (this.AuthKind == AuthMode.OAuth1)
{
OAuthHelper.X(Settings, Options, ClientId, ClientSecret, DefaultHost);
Options.Gv ("authorize_url", AuthorizeUrl);
Options.Gv ("request_token_url", RequestTokenUrl);
Options.Gv ("access_token_url", AccessTokenUrl);
Options.Gv ("scope", Scope);
}
}
}
/// <summary>
/// Each RequireProperty call passes required as false, so a missing SSO property is skipped instead
/// of raising an error.
/// </summary>
public virtual void ApplySsoProperties()
{
this.RequireProperty("usesso");
this.RequireProperty("SSOProvider");
this.RequireProperty("SSOLoginUrl");
this.RequireProperty("SSOUser");
this.RequireProperty("SSOPassword");

// Any exception while reading or walking the SSOProperties map is swallowed; entries copied before
// the failure stay in Options.
try
{
ElementMap properties = ConnectorUtil.e(Settings.Fb("SSOProperties"));
EntryEnumerator entries = properties.n();
while (entries.Ja())
{
string name = (string) entries.JD();
string value = (string) properties.t(name);
Options.Gv (name, value);
}
}
catch (System.Exception) {
}
}
public virtual void OnConfigured()
{
}
/// <summary>
/// Resolves with required false, no allowed list, no slash trimming and no default, and prefers an
/// existing option value.
/// </summary>
protected internal bool RequireProperty(string name)
{
bool result = this.RequireOrDefault(name, false);
return result;
}
protected internal bool RequireOrDefault(string name,bool required)
{
bool result = this.ResolveWithFilter(name, required, null, false);
return result;
}
protected internal bool ResolveWithFilter(string name,bool required,string allowedValues,bool trimSlash)
{
bool result = this.ResolvePropertyValue(name, required, allowedValues, trimSlash, null);
return result;
}
protected internal bool ResolvePropertyValue(string name,bool required,string allowedValues,bool trimSlash,string defaultValue)
{
bool result = this.ResolveAndStore (name, required, allowedValues, trimSlash, defaultValue, true);
return result;
}
/// <summary>
/// Empty setting: required with no default throws a "500" error naming the property; a default is
/// stored and true returned; otherwise false. Non-empty setting: the option value wins when
/// preferOptions is set and it is non-empty, else the setting is used, and the result is trimmed,
/// validated and stored. The option is read under the plain name but written under
/// MapPropertyName's name.
/// </summary>
protected internal virtual bool ResolveAndStore(string name,bool required,string allowedValues,bool trimSlash,string defaultValue,bool preferOptions)
{

bool stored = true;

string value;

if (StringHelper.Tm(Settings.Fb(name))) {

if (required && StringHelper.Tm(defaultValue)) {
string code = "500";
string format = "{0} connection property is required.";
string[] args = new string[1];
args[0] = name;
throw ErrorFactory.P(code, format, args);
}

if (!StringHelper.Tm(defaultValue)) {
Options.Gv (this.MapPropertyName(name), defaultValue);
} else {
stored = false;
}
} else {
value = preferOptions && !StringHelper.Tm(Options.ar(name)) ? Options.ar(name) : Settings.Fb(name);
value = this.TrimTrailingSlash(value, trimSlash);
ValidateAllowedValue(name, value, allowedValues);
Options.Gv (this.MapPropertyName(name), value);
}

bool result = stored;
return result;
}
protected internal virtual string TrimTrailingSlash(string value,bool trim)
{

string trimmed;

if (!trim) {
trimmed = value;
} else if (value.EndsWith("/")) {
trimmed = value.Substring(0, value.Length - 1);
} else {
trimmed = value;
}

string result = trimmed;
return result;
}
/// <summary>
/// Returns the name unchanged; an override can store options under different keys.
/// </summary>
protected internal virtual string MapPropertyName(string name)
{
string result = name;
return result;
}
/// <summary>
/// A null list accepts any value. Otherwise the list is split on commas and each entry is compared
/// with StringHelper.hJ. For example, with "basic,oauth" the value "sso" throws a "500" error.
/// </summary>
protected internal static void ValidateAllowedValue(string name,string value,string allowedValues){
if (allowedValues != null) {
bool allowed = false;
string[] candidates = StringHelper.Wh(allowedValues, ",");
for (int index = 0; index < candidates.Length; index++)
{
string candidate = candidates[index];
allowed = allowed || (StringHelper.hJ(candidate, value));
}
if (!allowed)
{
string code = "500";
string format = "The specified value: [{0}] is not valid for property: [{1}].";
string[] args = new string[2];
args[0] = value;
args[1] = name;
throw ErrorFactory.P(code, format, args);
}
}
}
/// <summary>
/// Defaults to the enum member whose value is 0.
/// </summary>
protected internal AuthMode AuthKind = 0;
protected internal string ClientId = null;
protected internal string ClientSecret = null;
protected internal bool UseCallback = false;
protected internal String RequestTokenUrl;
protected internal String AuthorizeUrl;
protected internal String AccessTokenUrl;
protected internal String Scope;
protected internal String DefaultHost = OAuthHelper.x;
protected internal ConnectionSettings Settings;
protected internal OperationContext Options;
}
}
