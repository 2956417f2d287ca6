/*
 * Stores one named connection setting at a time in the matching private field of
 * ConnectionProperties2, overriding SetProperty from ConnectionPropertiesBase. The caller passes a
 * key and a loosely typed value. The method tests the key against a fixed list of literal keys
 * with OrdinalStrings.Compare, converts the value with System.Convert to the field's declared kind
 * (bool, int or string), stores it and reports true. A key that matches none of the literals
 * leaves every field untouched and reports false. Each call stores at most one field, so repeated
 * calls for the same key keep only the last value.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace DataProviders {
  internal sealed partial class ConnectionProperties2 : ConnectionPropertiesBase {
		/// <summary>
		/// The result says whether the key was recognised, not whether the value was meaningful: a
		/// recognised key with a convertible value yields true even when the converted value is
		/// zero, false or empty. Conversion runs before assignment, so when System.Convert throws
		/// (FormatException, InvalidCastException or OverflowException) the exception leaves the
		/// method and the targeted field keeps its earlier value. The tests run in alphabetical
		/// order of key, and the first one whose Compare result is zero returns at once, so no
		/// later test runs.
		/// </summary>
		public override bool SetProperty(string name, object value) {
			// Each test is a separate if with an early return rather than an else chain. The
			// return true is what stops control from falling through to the remaining comparisons
			// and finally to return false.
			if (OrdinalStrings.Compare(name, "allowpreparedstatement") == 0) {
				// Convert.ToBoolean accepts a bool, a number or the text True/False in any letter
				// case. A nonzero number is true, so 1 gives true and 0 gives false, while text
				// such as "1" or "yes" throws FormatException. A null value converts to false.
				this.allowPreparedStatement = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "applicationname") == 0) {
				// Convert.ToString stores a null value as an empty string rather than null, so
				// code reading this field sees an empty string when null was passed.
				this.applicationName = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "asyncquerytimeout") == 0) {
				// Convert.ToInt32 parses text with the current culture and rejects fractions in
				// text, so "30" gives 30 while "30.5" throws. A double is rounded to the nearest
				// even integer: 30.5 becomes 30 and 31.5 becomes 32. Null converts to 0, and
				// anything beyond the Int32 range, such as 3000000000, throws OverflowException.
				this.asyncQueryTimeout = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "authscheme") == 0) {
				this.authScheme = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "autocache") == 0) {
				this.autoCache = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "awsaccesskey") == 0) {
				// This and the other credential-like settings below are stored with the same plain
				// string conversion as every other text setting. Nothing in this method masks or
				// transforms them.
				this.awsAccessKey = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "awsregion") == 0) {
				this.awsRegion = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "awss3bucket") == 0) {
				this.awsS3Bucket = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "awssecretkey") == 0) {
				this.awsSecretKey = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "azureaccesskey") == 0) {
				this.azureAccessKey = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "azureblobcontainer") == 0) {
				this.azureBlobContainer = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "azureclientid") == 0) {
				this.azureClientId = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "azureclientsecret") == 0) {
				this.azureClientSecret = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "azurestorageaccount") == 0) {
				this.azureStorageAccount = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "azuretenant") == 0) {
				// azuretenant and azuretenantid are separate keys feeding separate fields, so
				// setting one does not set the other.
				this.azureTenant = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "azuretenantid") == 0) {
				this.azureTenantId = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "batchsize") == 0) {
				// No range check follows the conversion, so zero or negative sizes are stored as
				// given. The same holds for every integer setting in this method.
				this.batchSize = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "browsableschemas") == 0) {
				this.browsableSchemas = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "cacheconnection") == 0) {
				this.cacheConnection = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "cachedriver") == 0) {
				this.cacheDriver = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "cachelocation") == 0) {
				this.cacheLocation = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "cachemetadata") == 0) {
				this.cacheMetadata = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "cacheprovider") == 0) {
				this.cacheProvider = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "cachetolerance") == 0) {
				this.cacheTolerance = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "callbackurl") == 0) {
				this.callbackUrl = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "catalog") == 0) {
				this.catalog = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "checksqlwarehouseavailability") == 0) {
				this.checkSqlWarehouseAvailability = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "cloudstoragetype") == 0) {
				this.cloudStorageType = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "connectretrywaittime") == 0) {
				// Although the key reads like a duration, the field takes text: a number passed in
				// becomes its string form, for example 5 becomes "5", and nothing here parses or
				// validates it. Convert.ToString formats numbers with the current culture, so a
				// double 1.5 may be stored as "1,5" under a culture that uses a comma.
				this.connectRetryWaitTime = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "database") == 0) {
				this.database = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "databricksaccountid") == 0) {
				this.databricksAccountId = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "defaultcolumnsize") == 0) {
				// defaultcolumnsize is kept as text, while maximumcolumnsize further down is
				// converted to an integer, so the two accept different inputs: "abc" is stored
				// here but would throw there.
				this.defaultColumnSize = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "defaultdomain") == 0) {
				this.defaultDomain = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "describecommand") == 0) {
				this.describeCommand = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "detectview") == 0) {
				this.detectView = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "enableforeignkeydetection") == 0) {
				this.enableForeignKeyDetection = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "firewallpassword") == 0) {
				this.firewallPassword = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "firewallport") == 0) {
				// Ports are converted to Int32 without a 0–65535 check, so 70000 is stored
				// unchanged. proxyport below behaves the same way.
				this.firewallPort = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "firewallserver") == 0) {
				this.firewallServer = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "firewalltype") == 0) {
				this.firewallType = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "firewalluser") == 0) {
				this.firewallUser = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "httppath") == 0) {
				this.httpPath = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "includedualtable") == 0) {
				this.includeDualTable = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "initiateoauth") == 0) {
				this.initiateOAuth = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "limitkeysize") == 0) {
				this.limitKeySize = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "location") == 0) {
				this.location = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "logfile") == 0) {
				this.logfile = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "logmodules") == 0) {
				this.logModules = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "mapbiginttovarchar") == 0) {
				this.mapBigintToVarchar = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "maptoint") == 0) {
				this.mapToInt = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "maptolongvarchar") == 0) {
				// Unlike the neighbouring maptoint and maptowvarchar flags, this setting is held
				// as text, so "true" is stored as the string and not parsed into a bool.
				this.mapToLongVarchar = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "maptowvarchar") == 0) {
				this.mapToWVarchar = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "maximumcolumnsize") == 0) {
				this.maximumColumnSize = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "maxlogfilecount") == 0) {
				this.maxLogFileCount = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "maxlogfilesize") == 0) {
				// Stored as text, unlike maxlogfilecount just above, which is converted to an
				// integer. A value such as "10MB" is accepted here, while the same text would
				// throw for the count.
				this.maxLogFileSize = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "maxrows") == 0) {
				this.maxRows = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthaccesstoken") == 0) {
				this.oauthAccessToken = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthclientid") == 0) {
				this.oauthClientId = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthclientsecret") == 0) {
				this.oauthClientSecret = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthexpiresin") == 0) {
				// Expiry and timestamp values here and in oauthtokentimestamp are stored as text.
				// A number or DateTime passed in becomes its current-culture string form, with no
				// parsing or check here.
				this.oauthExpiresIn = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthlevel") == 0) {
				this.oauthLevel = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthrefreshtoken") == 0) {
				this.oauthRefreshToken = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthsettingslocation") == 0) {
				this.oauthSettingsLocation = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthtokentimestamp") == 0) {
				this.oauthTokenTimestamp = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "oauthverifier") == 0) {
				this.oauthVerifier = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "offline") == 0) {
				this.offline = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "other") == 0) {
				// The whole value is stored as one string. Any inner structure it may carry is not
				// split or checked by this method, and the same holds for tables, views and
				// userdefinedviews below.
				this.other = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "primarykeyidentifiers") == 0) {
				this.primaryKeyIdentifiers = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "protocolversion") == 0) {
				this.protocolVersion = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "proxyauthscheme") == 0) {
				this.proxyAuthScheme = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "proxyautodetect") == 0) {
				this.proxyAutoDetect = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "proxyexceptions") == 0) {
				this.proxyExceptions = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "proxypassword") == 0) {
				this.proxyPassword = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "proxyport") == 0) {
				// As with firewallport, the port is stored as an Int32 without a range check. Text
				// that is not a whole number, such as "8080a", throws FormatException and leaves
				// the old port in place.
				this.proxyPort = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "proxyserver") == 0) {
				this.proxyServer = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "proxyssltype") == 0) {
				this.proxySslType = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "proxyuser") == 0) {
				this.proxyUser = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "pseudocolumns") == 0) {
				this.pseudoColumns = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "queryallmetadata") == 0) {
				this.queryAllMetadata = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "querypassthrough") == 0) {
				this.queryPassthrough = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "querytabledetails") == 0) {
				this.queryTableDetails = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "readonly") == 0) {
				this.readOnly = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "rtk") == 0) {
				this.rtk = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "server") == 0) {
				this.server = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "serverconfigurations") == 0) {
				this.serverConfigurations = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "servertimezone") == 0) {
				this.serverTimeZone = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "sslclientcert") == 0) {
				this.sslClientCert = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "sslclientcertpassword") == 0) {
				this.sslClientCertPassword = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "sslclientcertsubject") == 0) {
				this.sslClientCertSubject = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "sslclientcerttype") == 0) {
				this.sslClientCertType = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "sslservercert") == 0) {
				this.sslServerCert = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "storetableincloud") == 0) {
				this.storeTableInCloud = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "tables") == 0) {
				this.tables = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "timeout") == 0) {
				// Stored as an integer like asyncquerytimeout. A value of 0 or a negative number
				// is accepted and stored as is.
				this.timeout = System.Convert.ToInt32(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "token") == 0) {
				this.token = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "uppercaseidentifiers") == 0) {
				this.upperCaseIdentifiers = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "usecloudfetch") == 0) {
				this.useCloudFetch = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "usedesctablequery") == 0) {
				this.useDescTableQuery = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "useinsertselectsyntax") == 0) {
				this.useInsertSelectSyntax = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "uselegacydatamodel") == 0) {
				this.useLegacyDataModel = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "user") == 0) {
				// user is matched only as its own literal. The longer userdefinedviews key just
				// below is a separate test that sets a different field.
				this.user = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "userdefinedviews") == 0) {
				this.userDefinedViews = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "useuploadapi") == 0) {
				this.useUploadApi = System.Convert.ToBoolean(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "verbosity") == 0) {
				this.verbosity = System.Convert.ToString(value);
				return true;
			}
			if (OrdinalStrings.Compare(name, "views") == 0) {
				this.views = System.Convert.ToString(value);
				return true;
			}
			// Reached only when no literal key matched, so no field has been changed. The false
			// result lets the caller tell an unrecognised key from a stored one.
			return false;
		}
	}
}
