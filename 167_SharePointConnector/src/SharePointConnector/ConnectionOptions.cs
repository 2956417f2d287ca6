/*
 * Resets this partial class's connection options to fixed starting values by assigning one
 * property after another in a single override of the base store's method. It takes no input and
 * reads no current setting.
 */
using System.ComponentModel;
using System.Threading;

namespace SharePointConnector
{
  internal sealed partial class ConnectionOptions : OptionStore
  {
	/// <summary>
	/// No assignment depends on a condition or on another property, so the order of the lines
	/// carries no meaning. Calling this again overwrites any option set earlier.
	/// </summary>
	public override void ApplyDefaults() {
		this.AuthScheme="NTLM";
		this.UseSSO=false;
		this.AzureEnvironment="GLOBAL";
		// Text options without a default are given empty strings rather than null.
		this.AzureTenant="";
		this.FirewallPort=0;
		this.FirewallServer="";
		this.FirewallUser="";
		this.FirewallPassword="";
		// The %APPDATA% token stays in the value as literal text, because nothing here expands it.
		this.DataDirectory="%APPDATA%\\EvdeFen\\SharePoint Data Provider";
		this.AutoCache=false;
		this.CacheConnection="";
		this.CacheTolerance=600;
		this.CalculatedDataType="Calculated";
		this.CacheDriver="";
		this.IncludeLookupColumns=true;
		this.ShowPredefinedColumns=true;
		this.BrowsableSchemas="";
		this.CacheMetadata=false;
		this.Offline=false;
		this.CallbackUrl="";
		this.ConnectionLifetime=0;
		this.OAuthClientId="";
		this.FirewallType="NONE";
		this.OAuthClientSecret="";
		this.FolderOption="RecursiveAll";
		this.ListLoadMode="OnUse";
		this.IncludeDualTable=false;
		this.UseDisplayNames=true;
		this.ReadOnly=false;
		this.InitiateOAuth="GETANDREFRESH";
		this.LogModules="";
		this.Logfile="";
		this.OAuthAccessToken="";
		this.OAuthRefreshToken="";
		this.OAuthVerifier="";
		this.OAuthExpiresIn="";
		this.OAuthTokenTimestamp="";
		this.OAuthJWTCert="";
		this.DefaultColumnSize=255;
		this.Location="%APPDATA%\\EvdeFen\\SharePoint Data Provider\\Schema";
		this.Other="";
		this.Password="";
		this.UppercaseIdentifiers=false;
		this.UseSimpleNames=false;
		// MaxLogFileCount and MaxLogFileSize are held as strings, while MaxRows and MaxRecords
		// take the integer -1.
		this.MaxLogFileCount="-1";
		this.SupportEnhancedSql=true;
		this.MaxValueSize=16000;
		this.MaxRows=-1;
		this.MaxLogFileSize="100MB";
		this.MaxRecords=-1;
		this.OAuthJWTCertPassword="";
		this.OAuthJWTIssuer="";
		this.OAuthJWTSubject="";
		this.Scope="";
		this.OAuthGrantType="CODE";
		this.OAuthAuthorizationUrl="";
		this.OAuthAccessTokenUrl="";
		this.OAuthJWTCertType="USER";
		this.OAuthRefreshTokenUrl="";
		this.OAuthRequestTokenUrl="";
		// %DSN% is likewise kept as literal text inside the value.
		this.OAuthSettingsLocation="registry://%DSN%";
		this.PseudoColumns="";
		this.ProxyExceptions="";
		this.UseConnectionPooling=false;
		this.ProxyServer="";
		this.PageSize=1000;
		this.ProxyPassword="";
		this.ProxyAuthScheme="BASIC";
		this.ProxyAutoDetect=true;
		this.ProxyUser="";
		this.Rtk="";
		this.ProxyPort=80;
		this.SsoLoginUrl="";
		this.ProxySslType="AUTO";
		this.SsoProperties="";
		this.SslClientCert="";
		this.UseKerberosTicketCache=false;
		this.SslClientCertPassword="";
		this.Schema="SOAP";
		this.EncryptionMode="NONE";
		this.SharePointEdition="SharePoint OnPremise";
		this.IncludeSubfolders=false;
		this.RetryOnFailure=true;
		this.IgnoreUnknownTypes=false;
		this.SslServerCert="";
		this.Tables="";
		this.SslClientCertSubject="*";
		this.SslClientCertType="USER";
		this.Url="";
		this.User="";
		this.UserDefinedViews="";
		this.Views="";
		this.StsUrl="";
		this.AdfsServer="";
		this.KerberosKdc="";
		this.Timeout=60;
		this.UseLegacyTls=false;
		this.KerberosRealm="";
		this.UseLookupValues=true;
		this.ShowHiddenLists=false;
		this.ExpandUserFields=false;
		this.KerberosSpn="";
		this.KerberosKeytab="";
		this.KerberosUseCanonicalName=false;
		// Verbosity is also a string, set to the text "1" rather than a number.
		this.Verbosity="1";
		this.KerberosTicketCache="";
	}
  }
}
