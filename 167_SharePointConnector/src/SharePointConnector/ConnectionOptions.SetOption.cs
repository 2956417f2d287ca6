/*
 * Routes a named option and an untyped value to one typed property of ConnectionOptions. SetOption
 * walks a fixed chain of name tests and picks the first branch whose name matches. That branch
 * converts the value with System.Convert to the property's type (string, bool or int), assigns it,
 * and reports through the return value that the name was taken. The branches share no state
 * besides the properties they write, and calls need no particular order, since each call sets at
 * most one property. A name that no branch takes leaves every property as it was and yields false.
 */
using System;
using System.Data.SqlTypes;
using System.Threading;
using System.Xml.Serialization;
	namespace SharePointConnector
	{
internal sealed partial class ConnectionOptions : OptionStore {
		/// <summary>
		/// Returns true once the matching property has been assigned and false when no name
		/// matches. A failed conversion throws out of the method before handled is set, so a known
		/// name with a bad value raises an exception rather than returning false. For example,
		/// "maxrows" with "abc" throws FormatException, and MaxRows keeps its prior value.
		/// </summary>
		public override bool SetOption(string name, object value) {

			// Every branch gives handled a value, including the final else, so it is definitely
			// assigned at the return.
			bool handled;
			// Each test counts a Compare result of 0 as a match. The else-if chain stops at the
			// first match, so one call writes at most one property. Every name here is spelled in
			// lower case, so whether a mixed-case name such as "AuthScheme" matches depends on how
			// StringMatcher.Compare compares.
			if (StringMatcher.Compare(name, "authscheme") == 0)
			{
				// Convert.ToString on a null value yields an empty string, not null, so AuthScheme
				// receives "" when the caller passes null. The same holds for every string branch
				// below.
				AuthScheme = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "autocache") == 0)
			{
				// Convert.ToBoolean accepts a bool, a number (non-zero is true) or the strings
				// "true" and "false" in any letter case. A string such as "1" or "yes" throws
				// FormatException, and null converts to false. Every bool branch below behaves the
				// same way.
				AutoCache = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "azureenvironment") == 0)
			{
				this.AzureEnvironment = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "azuretenant") == 0)
			{
				AzureTenant = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "batchsize") == 0)
			{
				// Convert.ToInt32 parses strings and narrows other numeric types. A double is
				// rounded to the nearest integer with ties to even, so 2.5 becomes 2 and 3.5
				// becomes 4. Values outside the Int32 range throw OverflowException, and null
				// gives 0. Every int branch below shares these rules.
				BatchSize = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "browsableschemas") == 0)
			{
				BrowsableSchemas = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "cacheconnection") == 0)
			{
				CacheConnection = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "cachedriver") == 0)
			{
				CacheDriver = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "cachelocation") == 0)
			{
				CacheLocation = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "cachemetadata") == 0)
			{
				// CacheMetadata is a bool, while the neighbouring cache options are strings. A
				// value like "on" therefore throws here, even though the string branches above
				// would pass it through as text.
				CacheMetadata = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "cacheprovider") == 0)
			{
				this.CacheProvider = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "cachetolerance") == 0)
			{
				// "60" parses to 60, but "60s" throws FormatException because ToInt32 accepts no
				// unit suffix.
				CacheTolerance = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "calculateddatatype") == 0)
			{
				CalculatedDataType = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "callbackurl") == 0)
			{
				CallbackURL = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "continueonerror") == 0)
			{
				ContinueOnError = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "createidcolumns") == 0)
			{
				CreateIDColumns = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "defaultdomain") == 0)
			{
				DefaultDomain = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "disablefilterlimit") == 0)
			{
				this.DisableFilterLimit = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "enableforeignkeydetection") == 0)
			{
				EnableForeignKeyDetection = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "firewallpassword") == 0)
			{
				// Convert.ToString returns a string argument as the same text, so empty or
				// whitespace values reach the setter without any trimming or check in this method.
				FirewallPassword = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "firewallport") == 0)
			{
				// "8080" parses to 8080. The string "80.5" throws FormatException, while the
				// double 80.5 rounds to 80. This method checks no range, so negative numbers or
				// values above 65535 reach the setter as given.
				FirewallPort = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "firewallserver") == 0)
			{
				FirewallServer = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "firewalltype") == 0)
			{
				FirewallType = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "firewalluser") == 0)
			{
				FirewallUser = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "folderoption") == 0)
			{
				this.FolderOption = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "getcolumnsmetadata") == 0)
			{
				// GetColumnsMetadata takes a string, not a bool, so a caller passing true sets it
				// to "True", the text Convert.ToString produces for a bool.
				GetColumnsMetadata = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "includedualtable") == 0)
			{
				IncludeDualTable = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "includelookupcolumns") == 0)
			{
				IncludeLookupColumns = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "includelookupdisplayvaluecolumns") == 0)
			{
				this.IncludeLookupDisplayValueColumns = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "initiateoauth") == 0)
			{
				InitiateOAuth = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "kerberoskdc") == 0)
			{
				this.KerberosKDC = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "kerberoskeytabfile") == 0)
			{
				KerberosKeytabFile = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "kerberosrealm") == 0)
			{
				KerberosRealm = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "kerberosservicekdc") == 0)
			{
				this.KerberosServiceKDC = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "kerberosservicerealm") == 0)
			{
				KerberosServiceRealm = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "kerberosspn") == 0)
			{
				KerberosSPN = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "kerberosticketcache") == 0)
			{
				KerberosTicketCache = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "kerberosuser") == 0)
			{
				KerberosUser = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "limitkeysize") == 0)
			{
				// LimitKeySize is converted like the other int options. A value of null sets it to
				// 0 rather than leaving the earlier value in place.
				LimitKeySize = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "location") == 0)
			{
				Location = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "logfile") == 0)
			{
				this.Logfile = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "logmodules") == 0)
			{
				this.LogModules = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "mapbiginttovarchar") == 0)
			{
				MapBigintToVarchar = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "maptoint") == 0)
			{
				MapToInt = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "maptolongvarchar") == 0)
			{
				// MapToLongVarchar is a string, although MapToInt and MapToWVarchar beside it are
				// bools. Passing true here stores the text "True" instead of throwing.
				MapToLongVarchar = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "maptowvarchar") == 0)
			{
				MapToWVarchar = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "maximumcolumnsize") == 0)
			{
				MaximumColumnSize = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "maxlogfilecount") == 0)
			{
				this.MaxLogFileCount = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "maxlogfilesize") == 0)
			{
				// MaxLogFileSize is a string, so a value such as "10MB" passes through unparsed.
				// The same text given for "maxlogfilecount" would throw FormatException, because
				// that option is converted to int.
				this.MaxLogFileSize = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "maxrows") == 0)
			{
				// MaxRows follows the int rules, so null sets it to 0 and "-1" sets it to -1. This
				// method accepts any Int32 value.
				this.MaxRows = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthaccesstoken") == 0)
			{
				OAuthAccessToken = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthclientid") == 0)
			{
				OAuthClientId = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthclientsecret") == 0)
			{
				this.OAuthClientSecret = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthexpiresin") == 0)
			{
				// OAuthExpiresIn is a string, so a numeric argument such as 3600 is stored as
				// "3600".
				OAuthExpiresIn = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthgranttype") == 0)
			{
				this.OAuthGrantType = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthjwtcert") == 0)
			{
				this.OAuthJWTCert = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthjwtcertpassword") == 0)
			{
				OAuthJWTCertPassword = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthjwtcerttype") == 0)
			{
				OAuthJWTCertType = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthjwtissuer") == 0)
			{
				this.OAuthJWTIssuer = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthrefreshtoken") == 0)
			{
				OAuthRefreshToken = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthsettingslocation") == 0)
			{
				this.OAuthSettingsLocation = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthtokentimestamp") == 0)
			{
				// OAuthTokenTimestamp is a string. A DateTime argument would be formatted by
				// Convert.ToString using the current culture, so the stored text can differ
				// between machines.
				OAuthTokenTimestamp = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "oauthverifier") == 0)
			{
				OAuthVerifier = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "offline") == 0)
			{
				this.Offline = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "other") == 0)
			{
				this.Other = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "pagesize") == 0)
			{
				// The option name "pagesize" maps to the property spelled Pagesize, with a
				// lower-case s.
				this.Pagesize = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "password") == 0)
			{
				// Password receives the text unchanged apart from the null-to-empty rule of
				// Convert.ToString.
				Password = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "proxyauthscheme") == 0)
			{
				ProxyAuthScheme = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "proxyautodetect") == 0)
			{
				ProxyAutoDetect = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "proxyexceptions") == 0)
			{
				this.ProxyExceptions = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "proxypassword") == 0)
			{
				ProxyPassword = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "proxyport") == 0)
			{
				// ProxyPort follows the same int conversion as FirewallPort, with no range check
				// in this method.
				ProxyPort = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "proxyserver") == 0)
			{
				ProxyServer = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "proxyssltype") == 0)
			{
				ProxySSLType = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "proxyuser") == 0)
			{
				ProxyUser = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "pseudocolumns") == 0)
			{
				PseudoColumns = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "readonly") == 0)
			{
				// A string such as "True" or "false" is accepted in any letter case, but "0" as a
				// string throws. The integer 0, by contrast, converts to false.
				ReadOnly = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "rtk") == 0)
			{
				this.RTK = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "schema") == 0)
			{
				this.Schema = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "scope") == 0)
			{
				Scope = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "sharepointedition") == 0)
			{
				this.SharePointEdition = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "showhiddencolumns") == 0)
			{
				ShowHiddenColumns = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "showpredefinedcolumns") == 0)
			{
				ShowPredefinedColumns = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "showversionviews") == 0)
			{
				ShowVersionViews = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "sslclientcert") == 0)
			{
				SSLClientCert = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "sslclientcertpassword") == 0)
			{
				SSLClientCertPassword = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "sslclientcertsubject") == 0)
			{
				this.SSLClientCertSubject = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "sslclientcerttype") == 0)
			{
				SSLClientCertType = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "sslservercert") == 0)
			{
				this.SSLServerCert = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "ssodomain") == 0)
			{
				this.SSODomain = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "ssologinurl") == 0)
			{
				SSOLoginURL = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "ssoproperties") == 0)
			{
				SSOProperties = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "state") == 0)
			{
				// The option named "state" is passed through as text like the other string
				// options.
				this.State = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "stsurl") == 0)
			{
				STSURL = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "tables") == 0)
			{
				this.Tables = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "timeout") == 0)
			{
				// Timeout follows the int rules, so "30" becomes 30 and null becomes 0. A
				// fractional double such as 29.5 rounds to 30 under ties-to-even rounding.
				Timeout = System.Convert.ToInt32(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "uppercaseidentifiers") == 0)
			{
				UpperCaseIdentifiers = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "url") == 0)
			{
				// URL is kept as given text. No branch here parses or validates it as a URI.
				URL = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "usedisplaynames") == 0)
			{
				UseDisplayNames = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "useentitytypename") == 0)
			{
				UseEntityTypeName = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "usentlmv1") == 0)
			{
				// UseNTLMV1 takes a bool, so a value of "yes" throws FormatException instead of
				// enabling it.
				UseNTLMV1 = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "user") == 0)
			{
				User = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "userdefinedviews") == 0)
			{
				this.UserDefinedViews = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "usesimplenames") == 0)
			{
				UseSimpleNames = System.Convert.ToBoolean(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "verbosity") == 0)
			{
				Verbosity = System.Convert.ToString(value);
				handled = true;
			}
			else if (StringMatcher.Compare(name, "views") == 0)
			{
				Views = System.Convert.ToString(value);
				handled = true;
			}
			else
			{
				// No branch took the name, so no property changes and the method reports false.
				// This method does not call base.SetOption, so any handling OptionStore provides
				// is not reached from here.
				handled = false;
			}
			// The result is true exactly when one branch assigned a property. An exception from a
			// conversion never reaches this return.
			return handled;
		}
	}
}
