/*
 * Decides whether a given string is one of a fixed set of setting names, by overriding W in the
 * partial class eT. The single method walks 107 if-blocks in sequence, and each block offers two
 * literal spellings of one name: a compact form and a form with spaces between words. Each
 * spelling is passed to wu.Compare together with the input, and a result of 0 counts as a match.
 * The first match returns true, and input that no block accepts reaches the closing else and
 * returns false. The method keeps no state and needs no other call to come first.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Data.Design;
using System.Drawing.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Net;
using System.Threading;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Transactions;
using System.Management;



namespace owo240q
{
    internal sealed partial class eT : eD 
	{
		/// <summary>
		/// Returns true only when wu.Compare gives 0 for the input and at least one of the 214
		/// literals. Because || short-circuits, the spaced literal is compared only after the
		/// compact one has failed. The result depends only on the argument and on wu.Compare.
		/// </summary>
		public override bool W(string config)
        {
			// For single-word names the two operands hold the same literal, so the second
			// comparison repeats the first. Such names have only one accepted spelling: here
			// "Account", with no spaced variant.
			if ((wu.Compare(config, @"Account") == 0) 
				|| (wu.Compare(config, @"Account") == 0) 
			) 
			{
				// Each matching block returns at once, so later blocks are never evaluated for
				// that input. Every block returns the same value, so the order of the blocks
				// changes only how many comparisons run, never the result.
				return true ;
			}
				
			// This is the first name with two different spellings. "AllowPreparedStatement"
			// matches the first operand and "Allow Prepared Statement" the second. A form such as
			// "Allow_Prepared_Statement" matches neither literal, so unless wu.Compare treats it
			// as equal to one of them it moves on to the next block.
			if ((wu.Compare(config, @"AllowPreparedStatement") == 0) 
				|| (wu.Compare(config, @"Allow Prepared Statement") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"AllowUserVariables") == 0) 
				|| (wu.Compare(config, @"Allow User Variables") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ApplicationName") == 0) 
				|| (wu.Compare(config, @"Application Name") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"AsyncQueryTimeout") == 0) 
				|| (wu.Compare(config, @"Async Query Timeout") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"AuthScheme") == 0) 
				|| (wu.Compare(config, @"Auth Scheme") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"AutoCache") == 0) 
				|| (wu.Compare(config, @"Auto Cache") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"AzureResource") == 0) 
				|| (wu.Compare(config, @"Azure Resource") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"AzureTenant") == 0) 
				|| (wu.Compare(config, @"Azure Tenant") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"BatchMode") == 0) 
				|| (wu.Compare(config, @"Batch Mode") == 0) 
			) 
			{
				return true ;
			}
				
			// Worked example: the input "Batch Size" fails both literals in each of the 10 blocks
			// above, which makes 20 failed comparisons. It then fails against "BatchSize" and gets
			// 0 for "Batch Size", so W returns true after 22 calls to wu.Compare.
			if ((wu.Compare(config, @"BatchSize") == 0) 
				|| (wu.Compare(config, @"Batch Size") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"BindingType") == 0) 
				|| (wu.Compare(config, @"Binding Type") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"BrowsableSchemas") == 0) 
				|| (wu.Compare(config, @"Browsable Schemas") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"CacheConnection") == 0) 
				|| (wu.Compare(config, @"Cache Connection") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"CacheDriver") == 0) 
				|| (wu.Compare(config, @"Cache Driver") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"CacheLocation") == 0) 
				|| (wu.Compare(config, @"Cache Location") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"CacheMetadata") == 0) 
				|| (wu.Compare(config, @"Cache Metadata") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"CacheProvider") == 0) 
				|| (wu.Compare(config, @"Cache Provider") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"CacheTolerance") == 0) 
				|| (wu.Compare(config, @"Cache Tolerance") == 0) 
			) 
			{
				return true ;
			}
				
			// The spaced spelling is written out by hand and is not derived from the compact one.
			// Capitalised runs such as "URL" stay together, so "Callback URL" is accepted but
			// "Callback U R L" is not. A new entry needs both literals typed in explicitly.
			if ((wu.Compare(config, @"CallbackURL") == 0) 
				|| (wu.Compare(config, @"Callback URL") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"CredentialsLocation") == 0) 
				|| (wu.Compare(config, @"Credentials Location") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"CustomStage") == 0) 
				|| (wu.Compare(config, @"Custom Stage") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Database") == 0) 
				|| (wu.Compare(config, @"Database") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"DefaultDomain") == 0) 
				|| (wu.Compare(config, @"Default Domain") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"EnableForeignKeyDetection") == 0) 
				|| (wu.Compare(config, @"Enable Foreign Key Detection") == 0) 
			) 
			{
				return true ;
			}
				
			// Here "AWS" is kept as one word in the spaced form as well. The three external-stage
			// blocks that follow split their names the same way, at word boundaries and not at
			// every capital letter.
			if ((wu.Compare(config, @"ExternalStageAWSAccessKey") == 0) 
				|| (wu.Compare(config, @"External Stage AWS Access Key") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ExternalStageAWSSecretKey") == 0) 
				|| (wu.Compare(config, @"External Stage AWS Secret Key") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ExternalStageAzureSASToken") == 0) 
				|| (wu.Compare(config, @"External Stage Azure SAS Token") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ExternalToken") == 0) 
				|| (wu.Compare(config, @"External Token") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"FirewallPassword") == 0) 
				|| (wu.Compare(config, @"Firewall Password") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"FirewallPort") == 0) 
				|| (wu.Compare(config, @"Firewall Port") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"FirewallServer") == 0) 
				|| (wu.Compare(config, @"Firewall Server") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"FirewallType") == 0) 
				|| (wu.Compare(config, @"Firewall Type") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"FirewallUser") == 0) 
				|| (wu.Compare(config, @"Firewall User") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"IgnoreCase") == 0) 
				|| (wu.Compare(config, @"Ignore Case") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"IncludeDualTable") == 0) 
				|| (wu.Compare(config, @"Include Dual Table") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"IncludeTableTypes") == 0) 
				|| (wu.Compare(config, @"Include Table Types") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"InitiateOAuth") == 0) 
				|| (wu.Compare(config, @"Initiate OAuth") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"LimitKeySize") == 0) 
				|| (wu.Compare(config, @"Limit Key Size") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Location") == 0) 
				|| (wu.Compare(config, @"Location") == 0) 
			) 
			{
				return true ;
			}
				
			// "Logfile" is treated as a single word, so both operands are identical. The split
			// spelling "Log File" appears in no block, which contrasts with "Log Modules" in the
			// next block.
			if ((wu.Compare(config, @"Logfile") == 0) 
				|| (wu.Compare(config, @"Logfile") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"LogModules") == 0) 
				|| (wu.Compare(config, @"Log Modules") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MapBigintToVarchar") == 0) 
				|| (wu.Compare(config, @"Map Bigint To Varchar") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MapToInt") == 0) 
				|| (wu.Compare(config, @"Map To Int") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MapToLongVarchar") == 0) 
				|| (wu.Compare(config, @"Map To Long Varchar") == 0) 
			) 
			{
				return true ;
			}
				
			// In the spaced form the "W" stays attached to "Varchar", giving "Map To WVarchar". An
			// input of "Map To W Varchar" is matched by neither literal here.
			if ((wu.Compare(config, @"MapToWVarchar") == 0) 
				|| (wu.Compare(config, @"Map To WVarchar") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MaximumColumnSize") == 0) 
				|| (wu.Compare(config, @"Maximum Column Size") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MaxLogFileCount") == 0) 
				|| (wu.Compare(config, @"Max Log File Count") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MaxLogFileSize") == 0) 
				|| (wu.Compare(config, @"Max Log File Size") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MaxRows") == 0) 
				|| (wu.Compare(config, @"Max Rows") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MaxThreads") == 0) 
				|| (wu.Compare(config, @"Max Threads") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MergeDelete") == 0) 
				|| (wu.Compare(config, @"Merge Delete") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MergeInsert") == 0) 
				|| (wu.Compare(config, @"Merge Insert") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"MergeUpdate") == 0) 
				|| (wu.Compare(config, @"Merge Update") == 0) 
			) 
			{
				return true ;
			}
				
			// "MFA" is an acronym and stays whole, as "MFA Passcode". The OAuth blocks below keep
			// "OAuth" whole in the same way, for example "OAuth Client Id".
			if ((wu.Compare(config, @"MFAPasscode") == 0) 
				|| (wu.Compare(config, @"MFA Passcode") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthAccessToken") == 0) 
				|| (wu.Compare(config, @"OAuth Access Token") == 0) 
			) 
			{
				return true ;
			}
				
			// "OAuthAccessTokenURL" has its own block, separate from "OAuthAccessToken" above. An
			// input that equals the longer literal fails both literals of the earlier block and is
			// accepted only when it reaches this one.
			if ((wu.Compare(config, @"OAuthAccessTokenURL") == 0) 
				|| (wu.Compare(config, @"OAuth Access Token URL") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthAuthenticator") == 0) 
				|| (wu.Compare(config, @"OAuth Authenticator") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthAuthorizationURL") == 0) 
				|| (wu.Compare(config, @"OAuth Authorization URL") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthClientId") == 0) 
				|| (wu.Compare(config, @"OAuth Client Id") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthClientSecret") == 0) 
				|| (wu.Compare(config, @"OAuth Client Secret") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthExpiresIn") == 0) 
				|| (wu.Compare(config, @"OAuth Expires In") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthRefreshToken") == 0) 
				|| (wu.Compare(config, @"OAuth Refresh Token") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthSettingsLocation") == 0) 
				|| (wu.Compare(config, @"OAuth Settings Location") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthTokenTimestamp") == 0) 
				|| (wu.Compare(config, @"OAuth Token Timestamp") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"OAuthVerifier") == 0) 
				|| (wu.Compare(config, @"OAuth Verifier") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Offline") == 0) 
				|| (wu.Compare(config, @"Offline") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Other") == 0) 
				|| (wu.Compare(config, @"Other") == 0) 
			) 
			{
				return true ;
			}
				
			// "Pagesize" is one word in both operands, so "Page Size" is not among the accepted
			// spellings. Compare the "Batch Size" block, which does list the spaced form.
			if ((wu.Compare(config, @"Pagesize") == 0) 
				|| (wu.Compare(config, @"Pagesize") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Password") == 0) 
				|| (wu.Compare(config, @"Password") == 0) 
			) 
			{
				return true ;
			}
				
			// "PKCE" is kept whole in the spaced form, "PKCE Verifier". The four private-key
			// blocks that follow split each capitalised word separately.
			if ((wu.Compare(config, @"PKCEVerifier") == 0) 
				|| (wu.Compare(config, @"PKCE Verifier") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"PrivateKey") == 0) 
				|| (wu.Compare(config, @"Private Key") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"PrivateKeyPassword") == 0) 
				|| (wu.Compare(config, @"Private Key Password") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"PrivateKeySubject") == 0) 
				|| (wu.Compare(config, @"Private Key Subject") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"PrivateKeyType") == 0) 
				|| (wu.Compare(config, @"Private Key Type") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProofKey") == 0) 
				|| (wu.Compare(config, @"Proof Key") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProxyAuthScheme") == 0) 
				|| (wu.Compare(config, @"Proxy Auth Scheme") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProxyAutoDetect") == 0) 
				|| (wu.Compare(config, @"Proxy Auto Detect") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProxyExceptions") == 0) 
				|| (wu.Compare(config, @"Proxy Exceptions") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProxyPassword") == 0) 
				|| (wu.Compare(config, @"Proxy Password") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProxyPort") == 0) 
				|| (wu.Compare(config, @"Proxy Port") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProxyServer") == 0) 
				|| (wu.Compare(config, @"Proxy Server") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProxySSLType") == 0) 
				|| (wu.Compare(config, @"Proxy SSL Type") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"ProxyUser") == 0) 
				|| (wu.Compare(config, @"Proxy User") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"QueryPassthrough") == 0) 
				|| (wu.Compare(config, @"Query Passthrough") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Readonly") == 0) 
				|| (wu.Compare(config, @"Readonly") == 0) 
			) 
			{
				return true ;
			}
				
			// Digits stay with the letters in front of them: "UTF8" here, and "S3" in the two S3
			// blocks that follow ("Retry On S3 Timeout", "S3 Domain").
			if ((wu.Compare(config, @"ReplaceInvalidUTF8Chars") == 0) 
				|| (wu.Compare(config, @"Replace Invalid UTF8 Chars") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"RetryOnS3Timeout") == 0) 
				|| (wu.Compare(config, @"Retry On S3 Timeout") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"RoleName") == 0) 
				|| (wu.Compare(config, @"Role Name") == 0) 
			) 
			{
				return true ;
			}
				
			// "RTK" is a single token with one spelling, so its two operands are identical, as in
			// the other one-word blocks.
			if ((wu.Compare(config, @"RTK") == 0) 
				|| (wu.Compare(config, @"RTK") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"S3Domain") == 0) 
				|| (wu.Compare(config, @"S3 Domain") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Schema") == 0) 
				|| (wu.Compare(config, @"Schema") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Scope") == 0) 
				|| (wu.Compare(config, @"Scope") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"SessionIdleTimeout") == 0) 
				|| (wu.Compare(config, @"Session Idle Timeout") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"SessionParameters") == 0) 
				|| (wu.Compare(config, @"Session Parameters") == 0) 
			) 
			{
				return true ;
			}
				
			// "SSL" and "SSO" stay whole in the spaced forms "SSL Server Cert" and "SSO
			// Properties". Only the words after the acronym are split.
			if ((wu.Compare(config, @"SSLServerCert") == 0) 
				|| (wu.Compare(config, @"SSL Server Cert") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"SSOProperties") == 0) 
				|| (wu.Compare(config, @"SSO Properties") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"State") == 0) 
				|| (wu.Compare(config, @"State") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Tables") == 0) 
				|| (wu.Compare(config, @"Tables") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Timeout") == 0) 
				|| (wu.Compare(config, @"Timeout") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"UpperCaseIdentifiers") == 0) 
				|| (wu.Compare(config, @"Upper Case Identifiers") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"URL") == 0) 
				|| (wu.Compare(config, @"URL") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"User") == 0) 
				|| (wu.Compare(config, @"User") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"UseVirtualHosting") == 0) 
				|| (wu.Compare(config, @"Use Virtual Hosting") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Verbosity") == 0) 
				|| (wu.Compare(config, @"Verbosity") == 0) 
			) 
			{
				return true ;
			}
				
			if ((wu.Compare(config, @"Views") == 0) 
				|| (wu.Compare(config, @"Views") == 0) 
			) 
			{
				return true ;
			}
				
			// This is the last block, and its else branch makes false the result for every
			// unmatched input. A new setting must be added as another if-block above this one,
			// because code placed after this if/else would never run. For an input of "Warehouse",
			// 212 comparisons fail before the first operand here returns 0.
			if ((wu.Compare(config, @"Warehouse") == 0) 
				|| (wu.Compare(config, @"Warehouse") == 0) 
			) 
			{
				return true ;
			}
				
			else 
			{
				// This is reached only after all 214 comparisons have returned nonzero. For
				// example, "Warehouses", "Batch_Size" or an empty string return false here, unless
				// wu.Compare reports 0 for one of them against some literal.
				return false ;
			}
		}
	}
	
}
