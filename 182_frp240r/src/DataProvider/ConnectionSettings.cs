/*
 * Copies one named connection option into the matching typed field of ConnectionSettings and
 * reports whether the name was recognised. SetProperty walks an if/else chain of lower-case option
 * names, tests each against the incoming name through StringHelper.Compare, and converts the value
 * with System.Convert to the field's type: bool, int or string. Exactly one field is written per
 * successful call, and setting the same name again overwrites the earlier value. An unknown name
 * changes nothing and yields false, and a value Convert cannot turn into the target type throws
 * before any field is assigned.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;

namespace DataProvider {
	sealed partial class ConnectionSettings :  ConnectionPropertyHandler {
		/// <summary>
		/// Returns true only when name matched one of the listed keys and the converted value was
		/// stored. Conversion exceptions are not caught here, so a caller sees either a stored
		/// value and true, an untouched object and false, or an exception with the target field
		/// unchanged.
		/// </summary>
		public override bool SetProperty(string name, object value) {
			// Every branch sets result, and the method has a single return at the end, so the
			// compiler's definite-assignment check guarantees a value on every path.
			bool result;
			// A zero from StringHelper.Compare is treated as a match. Keys are tested in
			// alphabetical order and the first match wins, so a name near the end of the alphabet
			// such as "visibility" is compared against every earlier key before it is found.
			if (0 == StringHelper.Compare(name, "allowpreparedstatement")) {
				// Convert.ToBoolean turns null into false and accepts a boxed bool or the strings
				// "True"/"false" in any case. A string such as "1" or "yes" throws
				// FormatException, while a boxed integer 1 gives true.
				allowPreparedStatement = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "authscheme")) {
				// Convert.ToString turns null into an empty string rather than null, so
				// string-typed fields set through this method never hold null.
				authScheme = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "autocache")) {
				autoCache = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "autocreate")) {
				autoCreate = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "awsaccesskey")) {
				// Credential values are stored exactly as given, with no trimming, validation or
				// transformation in this method.
				awsAccessKey = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "awsprincipalarn")) {
				awsPrincipalArn = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "awsregion")) {
				awsRegion = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "awsrolearn")) {
				awsRoleArn = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "awssecretkey")) {
				awsSecretKey = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "awssessiontoken")) {
				awsSessionToken = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "azuretenant")) {
				azureTenant = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "batchsize")) {
				// Convert.ToInt32 parses a string like "500" to 500, and rounds a boxed double to
				// even, so 2.5 gives 2 and 3.5 gives 4. Text such as "abc" throws FormatException,
				// and values outside the Int32 range throw OverflowException. No range check
				// follows, so zero or negative sizes are stored as given.
				batchSize = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "browsableschemas")) {
				browsableSchemas = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "cacheconnection")) {
				cacheConnection = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "cachedriver")) {
				cacheDriver = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "cachelocation")) {
				cacheLocation = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "cachemetadata")) {
				cacheMetadata = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "cacheprovider")) {
				cacheProvider = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "cachetolerance")) {
				// Same integer conversion rules as batchSize: null becomes 0 and unparsable text
				// throws before the field changes.
				cacheTolerance = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "callbackurl")) {
				callbackUrl = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "copyconversionparameters")) {
				copyConversionParameters = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "database")) {
				database = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "dbgroups")) {
				dbGroups = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "defaultdomain")) {
				defaultDomain = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "enableforeignkeydetection")) {
				enableForeignKeyDetection = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "fetchresultsetmetadata")) {
				fetchResultSetMetadata = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "firewallpassword")) {
				firewallPassword = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "firewallport")) {
				// firewallPort is parsed to an int, unlike the string-typed port and sshPort
				// further down, so a bad firewall port fails here while a bad main port is only
				// noticed wherever that string is later read.
				firewallPort = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "firewallserver")) {
				firewallServer = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "firewalltype")) {
				firewallType = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "firewalluser")) {
				firewallUser = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "ignoredschemas")) {
				ignoredSchemas = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "includedualtable")) {
				// Boolean options like this one take null as false, so explicitly passing null
				// clears the flag instead of leaving the previous value.
				includeDualTable = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "includetabletypes")) {
				includeTableTypes = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "initiateoauth")) {
				initiateOAuth = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "insertmode")) {
				insertMode = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "isserverless")) {
				isServerless = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "limitkeysize")) {
				// limitKeySize is stored as an int without bounds checking; any value
				// Convert.ToInt32 accepts, including negatives, is kept.
				limitKeySize = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "location")) {
				location = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "logfile")) {
				logFile = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "logmodules")) {
				logModules = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "lz4compression")) {
				lz4Compression = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "mapbiginttovarchar")) {
				mapBigintToVarchar = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "maptoint")) {
				mapToInt = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "maptolongvarchar")) {
				mapToLongVarchar = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "maptowvarchar")) {
				mapToWVarchar = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "maximumcolumnsize")) {
				// maximumColumnSize follows the same unchecked integer conversion as the other
				// int-typed options.
				maximumColumnSize = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "maxlogfilecount")) {
				maxLogFileCount = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "maxlogfilesize")) {
				// maxLogFileSize is kept as text, unlike maxLogFileCount just above, which is
				// parsed to an int; any interpretation of this value happens outside this method.
				maxLogFileSize = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "maxrows")) {
				// maxRows is parsed like the other int options; a string "100" becomes 100, and a
				// missing value passed as null becomes 0.
				maxRows = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "oauthaccesstoken")) {
				oauthAccessToken = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "oauthclientid")) {
				oauthClientId = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "oauthclientsecret")) {
				oauthClientSecret = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "oauthexpiresin")) {
				// oauthExpiresIn is held as a string rather than a number, so no numeric
				// validation happens when it is set.
				oauthExpiresIn = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "oauthsettingslocation")) {
				oauthSettingsLocation = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "oauthtokentimestamp")) {
				// oauthTokenTimestamp is also kept as raw text; nothing here parses it as a date
				// or number.
				oauthTokenTimestamp = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "oauthverifier")) {
				oauthVerifier = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "offline")) {
				offline = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "other")) {
				// "other" stores its whole value as a single string; any splitting of its contents
				// is not done here.
				other = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "password")) {
				password = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "pkceverifier")) {
				pkceVerifier = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "port")) {
				// The main port is stored as a string, so a value such as "5439" is kept verbatim,
				// and non-numeric text is accepted without error, in contrast to proxyPort, which
				// is parsed below.
				port = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "proxyauthscheme")) {
				proxyAuthScheme = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "proxyautodetect")) {
				proxyAutoDetect = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "proxyexceptions")) {
				proxyExceptions = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "proxypassword")) {
				proxyPassword = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "proxyport")) {
				// proxyPort goes through Convert.ToInt32, so "8080" becomes 8080 and "http" throws
				// FormatException with the field unchanged.
				proxyPort = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "proxyserver")) {
				proxyServer = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "proxyssltype")) {
				proxySslType = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "proxyuser")) {
				proxyUser = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "querypassthrough")) {
				queryPassthrough = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "readonly")) {
				readOnly = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "redshifttos3rolearn")) {
				redshiftToS3RoleArn = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "rtk")) {
				// rtk is stored as a plain string, with the same null-to-empty conversion as the
				// other text options.
				rtk = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "s3bucket")) {
				s3Bucket = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "s3bucketfolder")) {
				s3BucketFolder = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "scope")) {
				scope = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "server")) {
				server = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshauthmode")) {
				sshAuthMode = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshclientcert")) {
				// sshClientCert, sshClientCertPassword, sshClientCertSubject and sshClientCertType
				// are matched as separate keys, and each branch writes only its own field.
				sshClientCert = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshclientcertpassword")) {
				sshClientCertPassword = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshclientcertsubject")) {
				sshClientCertSubject = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshclientcerttype")) {
				sshClientCertType = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshpassword")) {
				sshPassword = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshport")) {
				// sshPort is string-typed like port, so it is not validated as a number when set.
				sshPort = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshserver")) {
				sshServer = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshserverfingerprint")) {
				sshServerFingerprint = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sshuser")) {
				sshUser = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sslclientcert")) {
				// The SSL client certificate options mirror the SSH ones, with one string field
				// per key.
				sslClientCert = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sslclientcertpassword")) {
				sslClientCertPassword = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sslclientcertsubject")) {
				sslClientCertSubject = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sslclientcerttype")) {
				sslClientCertType = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "sslservercert")) {
				sslServerCert = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "ssoexchangeurl")) {
				ssoExchangeUrl = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "ssologinurl")) {
				ssoLoginUrl = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "ssoproperties")) {
				ssoProperties = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "stripoutnulls")) {
				stripOutNulls = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "tables")) {
				tables = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "timeout")) {
				// timeout is parsed to an int; passing a boxed double like 30.5 rounds to even and
				// stores 30.
				timeout = Convert.ToInt32(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "timezone")) {
				timezone = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "uppercaseidentifiers")) {
				uppercaseIdentifiers = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "user")) {
				user = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "usessh")) {
				// useSsh and useSsl are independent flags; setting one never changes the other.
				useSsh = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "usessl")) {
				useSsl = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "useuidforstaging")) {
				useUidForStaging = Convert.ToBoolean(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "verbosity")) {
				verbosity = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "views")) {
				views = Convert.ToString(value);
				result = true;
			} else if (0 == StringHelper.Compare(name, "visibility")) {
				visibility = Convert.ToString(value);
				result = true;
			} else  {
				result = false;
			}
			// The single exit returns the flag set by whichever branch ran.
			return result;
		}
	}
}
