/*
 * Fills a key-value collection with default connection settings, skipping any key the caller
 * already supplied. It also provides an ADO.NET provider factory that hands out the provider's
 * connection, command, parameter, adapter and builder objects. The factory reports product details
 * for a named platform and, through reflection, finds an Entity Framework provider-services object
 * when one can be loaded. ProtocolSession owns a ProtocolEngine that it configures with fixed
 * starting settings. It turns the engine's StreamWriteException into ClientException and forwards
 * write callbacks to an optional record writer.
 */
using System;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.CData.Databricks;
using ZenraRa;
using DataProviders;

namespace DataProviders
{
	internal sealed partial class ConnectionProperties2 : ConnectionPropertiesBase
	{
		//
		//Adds each connection property with its current value when the collection does not hold it yet.
		//
		public override void PopulateDefaults(RetryPolicy f)
		{
			// Membership is tested on the ToLookupKey form of a name while the entry is written
			// under its ToStoredKey form. For a second call to skip entries the first call added,
			// a key written by ToStoredKey must be found by ContainsKey on the ToLookupKey form of
			// the same name.
			bool l = f.ContainsKey(KeywordValidator.ToLookupKey("AllowPreparedStatement"));

			// A value the caller already placed in f always wins. For example, if f already holds
			// a Timeout entry, the Timeout property below is never read and the caller's text
			// stays.
			if (!l)
			{
				// The value is stored as the text from ToString. If a reference-typed property
				// held null, this call would throw and end the method, leaving only the entries
				// written before it in f.
				f.Put(KeywordValidator.ToStoredKey("AllowPreparedStatement"), AllowPreparedStatement.ToString());
			}
			// The one flag is reused for every name, so each block must assign it before its if.
			// Copying a block without its ContainsKey line would test the previous name's result.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ApplicationName"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ApplicationName"), ApplicationName.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AsyncQueryTimeout"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AsyncQueryTimeout"), AsyncQueryTimeout.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AuthScheme"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AuthScheme"), AuthScheme.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AutoCache"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AutoCache"), AutoCache.ToString());
			}
			// Credential entries such as access and secret keys get no special handling. When
			// missing, their values are copied into f as plain text like every other setting.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AWSAccessKey"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AWSAccessKey"), AWSAccessKey.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AWSRegion"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AWSRegion"), AWSRegion.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AWSS3Bucket"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AWSS3Bucket"), AWSS3Bucket.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AWSSecretKey"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AWSSecretKey"), AWSSecretKey.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AzureAccessKey"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AzureAccessKey"), AzureAccessKey.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AzureBlobContainer"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AzureBlobContainer"), AzureBlobContainer.ToString());
			}
			// Each Azure name is checked and filled on its own, so a caller who supplied only some
			// of these keys gets defaults just for the missing ones.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AzureClientId"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AzureClientId"), AzureClientId.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AzureClientSecret"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AzureClientSecret"), AzureClientSecret.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AzureStorageAccount"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AzureStorageAccount"), AzureStorageAccount.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AzureTenant"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AzureTenant"), AzureTenant.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("AzureTenantId"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("AzureTenantId"), AzureTenantId.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("BatchSize"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("BatchSize"), BatchSize.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("BrowsableSchemas"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("BrowsableSchemas"), BrowsableSchemas.ToString());
			}
			// The cache settings are independent entries, and nothing here checks that they agree
			// with each other. For example, CacheLocation can be filled from its default while a
			// caller-supplied CacheConnection is kept.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CacheConnection"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CacheConnection"), CacheConnection.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CacheDriver"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CacheDriver"), CacheDriver.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CacheLocation"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CacheLocation"), CacheLocation.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CacheMetadata"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CacheMetadata"), CacheMetadata.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CacheProvider"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CacheProvider"), CacheProvider.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CacheTolerance"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CacheTolerance"), CacheTolerance.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CallbackURL"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CallbackURL"), CallbackURL.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Catalog"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Catalog"), Catalog.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CheckSQLWarehouseAvailability"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CheckSQLWarehouseAvailability"), CheckSQLWarehouseAvailability.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("CloudStorageType"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("CloudStorageType"), CloudStorageType.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ConnectRetryWaitTime"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ConnectRetryWaitTime"), ConnectRetryWaitTime.ToString());
			}
			// Database and Catalog are separate keys, and each is defaulted only on its own
			// absence.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Database"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Database"), Database.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("DatabricksAccountId"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("DatabricksAccountId"), DatabricksAccountId.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("DefaultColumnSize"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("DefaultColumnSize"), DefaultColumnSize.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("DefaultDomain"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("DefaultDomain"), DefaultDomain.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("DescribeCommand"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("DescribeCommand"), DescribeCommand.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("DetectView"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("DetectView"), DetectView.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("EnableForeignKeyDetection"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("EnableForeignKeyDetection"), EnableForeignKeyDetection.ToString());
			}
			// The firewall group follows the same rule: FirewallPort and the others are written as
			// text, so any parsing back to numbers happens wherever f is read, not here.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("FirewallPassword"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("FirewallPassword"), FirewallPassword.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("FirewallPort"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("FirewallPort"), FirewallPort.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("FirewallServer"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("FirewallServer"), FirewallServer.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("FirewallType"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("FirewallType"), FirewallType.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("FirewallUser"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("FirewallUser"), FirewallUser.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("HTTPPath"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("HTTPPath"), HTTPPath.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("IncludeDualTable"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("IncludeDualTable"), IncludeDualTable.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("InitiateOAuth"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("InitiateOAuth"), InitiateOAuth.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("LimitKeySize"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("LimitKeySize"), LimitKeySize.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Location"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Location"), Location.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Logfile"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Logfile"), Logfile.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("LogModules"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("LogModules"), LogModules.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("MapBigintToVarchar"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("MapBigintToVarchar"), MapBigintToVarchar.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("MapToInt"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("MapToInt"), MapToInt.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("MapToLongVarchar"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("MapToLongVarchar"), MapToLongVarchar.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("MapToWVarchar"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("MapToWVarchar"), MapToWVarchar.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("MaximumColumnSize"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("MaximumColumnSize"), MaximumColumnSize.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("MaxLogFileCount"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("MaxLogFileCount"), MaxLogFileCount.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("MaxLogFileSize"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("MaxLogFileSize"), MaxLogFileSize.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("MaxRows"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("MaxRows"), MaxRows.ToString());
			}
			// The OAuth token, refresh token, timestamp and expiry are copied as text from the
			// current property values at the moment of this call. A later change to those
			// properties does not update f.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthAccessToken"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthAccessToken"), OAuthAccessToken.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthClientId"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthClientId"), OAuthClientId.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthClientSecret"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthClientSecret"), OAuthClientSecret.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthExpiresIn"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthExpiresIn"), OAuthExpiresIn.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthLevel"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthLevel"), OAuthLevel.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthRefreshToken"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthRefreshToken"), OAuthRefreshToken.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthSettingsLocation"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthSettingsLocation"), OAuthSettingsLocation.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthTokenTimestamp"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthTokenTimestamp"), OAuthTokenTimestamp.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("OAuthVerifier"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("OAuthVerifier"), OAuthVerifier.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Offline"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Offline"), Offline.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Other"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Other"), Other.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("PrimaryKeyIdentifiers"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("PrimaryKeyIdentifiers"), PrimaryKeyIdentifiers.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProtocolVersion"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProtocolVersion"), ProtocolVersion.ToString());
			}
			// Proxy settings are filled one by one, so f can end up mixing a caller's ProxyServer
			// with default ProxyPort and credential values.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProxyAuthScheme"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProxyAuthScheme"), ProxyAuthScheme.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProxyAutoDetect"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProxyAutoDetect"), ProxyAutoDetect.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProxyExceptions"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProxyExceptions"), ProxyExceptions.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProxyPassword"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProxyPassword"), ProxyPassword.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProxyPort"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProxyPort"), ProxyPort.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProxyServer"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProxyServer"), ProxyServer.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProxySSLType"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProxySSLType"), ProxySSLType.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ProxyUser"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ProxyUser"), ProxyUser.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("PseudoColumns"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("PseudoColumns"), PseudoColumns.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("QueryAllMetadata"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("QueryAllMetadata"), QueryAllMetadata.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey(""));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey(""), QuerySetting.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("QueryTableDetails"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("QueryTableDetails"), QueryTableDetails.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Readonly"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Readonly"), Readonly.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("RTK"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("RTK"), RTK.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Server"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Server"), Server.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ServerConfigurations"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ServerConfigurations"), ServerConfigurations.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("ServerTimeZone"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("ServerTimeZone"), ServerTimeZone.ToString());
			}
			// The certificate entries, including SSLClientCertPassword, are stored as text in the
			// same way when the caller left them out.
			l = f.ContainsKey(KeywordValidator.ToLookupKey("SSLClientCert"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("SSLClientCert"), SSLClientCert.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("SSLClientCertPassword"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("SSLClientCertPassword"), SSLClientCertPassword.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("SSLClientCertSubject"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("SSLClientCertSubject"), SSLClientCertSubject.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("SSLClientCertType"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("SSLClientCertType"), SSLClientCertType.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("SSLServerCert"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("SSLServerCert"), SSLServerCert.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("StoreTableInCloud"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("StoreTableInCloud"), StoreTableInCloud.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Tables"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Tables"), Tables.ToString());
			}
			// Timeout is stored as text here. For example, if the property holds 30 and f has no
			// Timeout key, f gains a Timeout entry with the text "30".
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Timeout"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Timeout"), Timeout.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Token"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Token"), Token.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("UpperCaseIdentifiers"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("UpperCaseIdentifiers"), UpperCaseIdentifiers.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("UseCloudFetch"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("UseCloudFetch"), UseCloudFetch.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("UseDescTableQuery"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("UseDescTableQuery"), UseDescTableQuery.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("UseInsertSelectSyntax"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("UseInsertSelectSyntax"), UseInsertSelectSyntax.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("UseLegacyDataModel"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("UseLegacyDataModel"), UseLegacyDataModel.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("User"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("User"), User.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("UserDefinedViews"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("UserDefinedViews"), UserDefinedViews.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("UseUploadApi"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("UseUploadApi"), UseUploadApi.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Verbosity"));

			if (!l)
			{
				f.Put(KeywordValidator.ToStoredKey("Verbosity"), Verbosity.ToString());
			}
			l = f.ContainsKey(KeywordValidator.ToLookupKey("Views"));

			if (!l)
			{
				// After this last block, f has an entry for every name checked above, each taken
				// either from the caller or from the matching property.
				f.Put(KeywordValidator.ToStoredKey("Views"), Views.ToString());
			}
		}
		/// <summary>
		/// Leaves every property at its declared initial value, and those values are what
		/// PopulateDefaults copies into the collection.
		/// </summary>
		public ConnectionProperties2()
		{
		}
	}
}
namespace System.Data.CData.Databricks
{
	/// <summary>
	/// Each Create method returns a new object on every call, so callers never share connections or
	/// commands through the factory. The two unsupported Create methods throw instead of returning
	/// null.
	/// </summary>
	public class DatabricksProviderFactory : ProviderFactoryBase, System.IServiceProvider
	{
		/// <summary>
		/// The static constructor assigns this field, so it is set before any code can read it.
		/// ADO.NET's DbProviderFactories reads a public static field named Instance when it
		/// resolves a registered factory.
		/// </summary>
		public static DatabricksProviderFactory Instance;
		/// <summary>
		/// This is null when the named DbProviderServices type cannot be resolved. In that case
		/// GetService never matches a real service type.
		/// </summary>
		private static System.Type dbProviderServicesType;
		static DatabricksProviderFactory()
		{
		  DatabricksProviderFactory.Instance = new DatabricksProviderFactory();
			// With throwOnError set to false, Type.GetType returns null instead of throwing if the
			// assembly or type is missing, so type initialization still succeeds.
			DatabricksProviderFactory.dbProviderServicesType = System.Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
		}
		public override System.Data.Common.DbConnection CreateConnection()
		{
			System.Data.Common.DbConnection result = new DatabricksConnection();
			return result;
		}
		public override System.Data.Common.DbCommand CreateCommand()
		{
			System.Data.Common.DbCommand result = new DatabricksCommand();
			return result;
		}
		public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			// The connection string builder comes from the ZenraRa namespace, unlike the other
			// objects, which come from the provider namespace.
			System.Data.Common.DbConnectionStringBuilder result = new ZenraRa.DatabricksConnectionStringBuilder();
			return result;
		}
		public override System.Data.Common.DbParameter CreateParameter()
		{
			System.Data.Common.DbParameter result = new DatabricksParameter();
			return result;
		}
		public override System.Data.Common.DbDataAdapter CreateDataAdapter()
		{
			System.Data.Common.DbDataAdapter result = new DatabricksDataAdapter();
			return result;
		}
		public override System.Data.Common.DbCommandBuilder CreateCommandBuilder()
		{
			System.Data.Common.DbCommandBuilder result = new DatabricksCommandBuilder();
			return result;
		}
		/// <summary>
		/// Callers cannot enumerate data sources through this factory and must handle
		/// NotSupportedException.
		/// </summary>
		public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			throw new System.NotSupportedException();
		}
		/// <summary>
		/// Permission creation is likewise unsupported and throws for every PermissionState value.
		/// </summary>
		public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state)
		{
			throw new System.NotSupportedException();
		}
		/// <summary>
		/// Builds a new dictionary on each call from ProductInfo values, so callers can change it
		/// freely. The platform argument controls only the data-sync entries and the License entry.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, string> GetInformation(string platform)
		{
			System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
			dictionary.Add("Product", DataProviders.ProductInfo.GetProductProperty("Product"));
			dictionary.Add("Version", DataProviders.ProductInfo.GetProductProperty("Version"));
			dictionary.Add("Datasource", DataProviders.ProductInfo.GetProductProperty("Datasource"));
			dictionary.Add("NodeId", DataProviders.ProductInfo.GetProductProperty("NodeId"));
			dictionary.Add("HelpURL", DataProviders.ProductInfo.GetProductProperty("HelpURL"));
			dictionary.Add("SKU", DataProviders.ProductInfo.GetProductProperty("SKU"));
			dictionary.Add("Location", DataProviders.ProductInfo.GetProductProperty("Location"));
			dictionary.Add("Environment", DataProviders.ProductInfo.GetProductProperty("Environment"));
			dictionary.Add("AppCfg", DataProviders.ProductInfo.GetProductProperty("AppCfg"));
			dictionary.Add("MarketingCategory", DataProviders.ProductInfo.GetProductProperty("MarketingCategory"));
			dictionary.Add("RealDB", DataProviders.ProductInfo.GetProductProperty("RealDB"));
			// The comparison ignores case, so "Sync" and "SYNC" select the same branch as "sync".
			bool flag = DataProviders.KeywordValidator.EqualsIgnoreCase("sync", platform);
			if (flag)
			{
				// Dictionary.Add throws ArgumentException on a repeated key, so the text from
				// DataSyncKey.ToString() must differ from every literal key added above.
				dictionary.Add(DataProviders.OptionKey.DataSyncKey.ToString(), DataProviders.DatabricksConfiguration.OptionStore.GetValue(DataProviders.OptionKey.DataSyncKey));
				dictionary.Add("DataSyncVersion", DataProviders.ProductInfo.GetProductProperty("DataSyncVersion"));
				dictionary.Add("DataSyncCategory", DataProviders.ProductInfo.GetProductProperty("DataSyncCategory"));
			}
			// License is left out for three platforms. For example, "sync" gets the three
			// data-sync entries and no License, and "CloudHub" gets neither. Any other value, such
			// as "desktop", gets License but no data-sync entries.
			flag = (DataProviders.KeywordValidator.EqualsIgnoreCase("cloudhub", platform) || DataProviders.KeywordValidator.EqualsIgnoreCase("enterprisehub", platform) || DataProviders.KeywordValidator.EqualsIgnoreCase("sync", platform));
			if (!flag)
			{
				dictionary.Add("License", DataProviders.ProductInfo.GetProductProperty("License"));
			}
			return dictionary;
		}
		/// <summary>
		/// As an explicit interface member, this is reachable only through an IServiceProvider
		/// reference. It returns an object only when serviceType is exactly the DbProviderServices
		/// type resolved by the static constructor, and returns null in every other case.
		/// </summary>
		object System.IServiceProvider.GetService(System.Type serviceType)
		{
			bool flag = serviceType == DatabricksProviderFactory.dbProviderServicesType;
			object result;
			if (flag)
			{
				// The assembly is loaded by full name on every matching call. Assembly.Load throws
				// if it cannot be found, and that exception is not caught here.
				System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("System.Data.CData.Databricks.Entities.EF6, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
				// Assembly.GetType with a name alone returns null when the type is absent, and the
				// check below turns that into a null result.
				Type type = assembly.GetType("System.Data.CData.Databricks.DatabricksProviderServices");
				flag = (type != null);
				if (flag)
				{
					// GetField finds only a public field named Instance. Passing null to GetValue
					// reads it as a static field.
					System.Reflection.FieldInfo field = type.GetField("Instance");
					flag = (field != null);
					if (flag)
					{
						result = field.GetValue(null);
						return result;
					}
				}
			}
			// This is reached when the service type does not match or when the type or field
			// lookup fails.
			result = null;
			return result;
		}
	}
}
namespace DataProviders
{
	/// <summary>
	/// Has no members of its own. The protected constructor means it can be created only through a
	/// subclass such as the provider factory.
	/// </summary>
	public abstract class ProviderFactoryBase : System.Data.Common.DbProviderFactory
	{
		protected ProviderFactoryBase()
		{
		}
	}
}
namespace DataProviders
{
	using System.Security.Cryptography;
	using System.Security.Permissions;
	using System.Collections.Generic;
	using System;

	/// <summary>
	/// Passes itself to the engine as the event and writer sink, then forwards each write callback
	/// to the optional record writer. The engine reference is held until Dispose.
	/// </summary>
	internal class ProtocolSession : IProtocolEvents, IWriterExtended, IPacketWriter2, System.IDisposable
	{
		/// <summary>
		/// This is null after Dispose, and also when construction fails before the engine is
		/// created. Send and Query use it without a check, so they must be called before Dispose.
		/// </summary>
		ProtocolEngine inner = null;
		IRecordWriter writer = null;
		/// <summary>
		/// With no record writer, every Write method below does nothing, because each one checks
		/// for null first.
		/// </summary>
		public ProtocolSession() : this(null)
		{
		}
		public ProtocolSession(IRecordWriter recordWriter) : this(recordWriter, null)
		{
		}
		/// <summary>
		/// When owner is null, the session itself becomes the owner passed to the engine.
		/// </summary>
		public ProtocolSession(IRecordWriter recordWriter, object owner)
		{
			writer = recordWriter;
			try
			{
				// If a StreamWriteException is thrown here or in a later setter, the catch below
				// swallows it. The engine then either stays null or keeps only the settings
				// applied before the throw.
				inner = new ProtocolEngine(this, owner == null ? (object)this : owner);
				// These calls set the engine's starting values: empty text for server, user,
				// password, domain, identity, certificate and proxy details, and zero for state,
				// ports, proxy type and flags.
				inner.SetState(0);
				inner.SetServer("");
				inner.SetUser("");
				inner.SetPassword("");
				// The cipher and hash algorithm are fixed by name here, and the constructor offers
				// no parameter to change them.
				inner.SetCipher("3DES");
				inner.SetDomain("");
				inner.SetPort(0);
				inner.SetEnabled(true);
				inner.SetCompression(false);
				inner.SetIdentity("");
				inner.SetCertificate("");
				inner.SetCertificatePassword("");
				inner.SetValidateServer(true);
				inner.SetProxyType(0);
				inner.SetProxyServer("");
				inner.SetProxyUser("");
				inner.SetProxyPassword("");
				inner.SetProxyPort(0);
				inner.SetHashAlgorithm("SHA256");
				inner.SetFlags(0);
				// The retry count of 3 and timeout of 60 are starting values only. The units and
				// meaning of the timeout depend on ProtocolEngine.
				inner.SetRetryCount(3);
				inner.SetLogFile("");
				inner.SetTimeout(60);
			}
			catch (StreamWriteException ex) {}
		}
		/// <summary>
		/// Calling Dispose a second time does nothing, because the reference is cleared after the
		/// first call.
		/// </summary>
		public void Dispose()
		{
			if (inner != null)
			{
				inner.Dispose();
				inner = null;
			}
		}
		/// <summary>
		/// Only StreamWriteException is wrapped as ClientException. Any other exception from the
		/// engine reaches the caller unchanged.
		/// </summary>
		public void Send(string mex)
		{
			try
			{
				inner.Submit(new ProxyEntry(mex));
			}
			catch (StreamWriteException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// This overload packs the locale id, message and names into one ProxyEntry and follows the
		/// same exception rule as the string overload.
		/// </summary>
		public void Send(int localeid, string sysmess, string serverName, string procName)
		{
			try
			{
				inner.Submit(new ProxyEntry(localeid, sysmess, serverName, procName));
			}
			catch (StreamWriteException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the engine's reply text unchanged, and turns StreamWriteException into
		/// ClientException the same way Send does.
		/// </summary>
		public string Query(string query)
		{
			try
			{
				return inner.Query(query);
			}
			catch (StreamWriteException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Each Write method is virtual, so a subclass can replace the forwarding. In the base
		/// form, a call with no writer is dropped silently.
		/// </summary>
		public virtual void WriteExtended(string name, int value, string text)
		{
			if(writer != null) { writer.WriteExtended(name, value, text); }
		}
		public virtual void WriteMarker(int marker)
		{
			if(writer != null) { writer.WriteMarker(marker); }
		}
		public virtual void WriteCodeText(int code, string text)
		{
			if(writer != null) { writer.WriteCodeText(code, text); }
		}
		public virtual void WriteLabel(int code, string label)
		{
			if(writer != null) { writer.WriteLabel(code, label); }
		}
		/// <summary>
		/// The byte array and flag array are passed to the writer as references, without copying.
		/// The writer sees the caller's arrays, and changes either side makes are visible to the
		/// other.
		/// </summary>
		public virtual void WritePacketBlob(byte[] data, string first, string second, string third, bool[] flags)
		{
			if(writer != null) { writer.WritePacketBlob(data, first, second, third, flags); }
		}
		public virtual void WritePacket(string STR)
		{
			if(writer != null) { writer.WritePacket(STR); }
		}
		public virtual void WriteCode(int cmd)
		{
			if(writer != null) { writer.WriteCode(cmd); }
		}
		/// <summary>
		/// Arguments are passed to the writer in the order received, with no checks or changes.
		/// </summary>
		public virtual void WriteBlockExtended(int RPCid, long nextrow, int nRETURNVALUE, byte[] rpcname)
		{
			if(writer != null) { writer.WriteBlockExtended(RPCid, nextrow, nRETURNVALUE, rpcname); }
		}
	}
}
