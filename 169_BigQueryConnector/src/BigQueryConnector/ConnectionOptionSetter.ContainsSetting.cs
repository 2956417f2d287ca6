/*
 * Recognises a connection setting by name and, on a match, assigns one fixed default value to one
 * property of the settings object. The method walks a single if/else-if chain, comparing the given
 * name against each known setting name through KeyComparer, and stops at the first branch whose
 * comparison returns zero. Each branch writes exactly one property and then falls through to the
 * shared return true. A name that matches no branch leaves the object untouched and returns false.
 * Callers therefore get a membership test and a reset in one call, and calling it twice with the
 * same name writes the same value again.
 */
using System;

namespace BigQueryConnector {
	internal sealed partial class ConnectionOptionSetter : ProviderSettings {
		/// <summary>
		/// Overrides the ProviderSettings member, so code holding the base type reaches this chain.
		/// Names are tested in the order written, and each name appears in one branch only. Order
		/// therefore changes only how many comparisons run before a match, not which branch wins.
		/// For example, "Workload Provider Id" is compared against every earlier name before it
		/// reaches its own branch.
		/// </summary>
		public override bool ContainsSetting(string settingName)
		{
			// KeyComparer.Compare follows the comparer convention where zero means equal, so any
			// negative or positive result moves on to the next test. Whatever case or culture
			// rules KeyComparer applies decide which spellings of a name reach a branch.
			if (KeyComparer.Compare(settingName, "Allow Aggregate Parameters") == 0)
			{
				// When adding a setting, keep the name test and its property write in the same
				// branch. The write must happen before control reaches the shared return true, or
				// the method reports a match without resetting anything.
				this.AllowBulkInsert = false;
			}
			else if (KeyComparer.Compare(settingName, "Allowed Table Types") == 0)
			{
				// A list-valued default is stored as one comma-separated string, here four
				// entries. Any splitting into separate values happens wherever the property is
				// read, not here.
				this.AuthScheme = "TABLE,EXTERNAL,VIEW,MATERIALIZED_VIEW";
			}
			else if (KeyComparer.Compare(settingName, "Allow Large Result Sets") == 0)
			{
				this.EnableLogging = false;
			}
			else if (KeyComparer.Compare(settingName, "Allow Updates Without Key") == 0)
			{
				this.UseCache = false;
			}
			else if (KeyComparer.Compare(settingName, "Application Name") == 0)
			{
				// Some defaults come from SettingDefaults members and not from literals. Their values are fixed
				// wherever SettingDefaults is defined, so check them there before changing a default.
				this.ProjectId = SettingDefaults.cj;
			}
			else if (KeyComparer.Compare(settingName, "Audit Limit") == 0)
			{
				// Numeric defaults for string properties are stored as text, such as "1000" here.
				// Parsing and range checks happen elsewhere, if at all, since this method only
				// assigns.
				this.DatasetName = "1000";
			}
			else if (KeyComparer.Compare(settingName, "Audit Mode") == 0)
			{
				// An empty string, not null, is the reset value for many string properties, so
				// after this branch the property holds a non-null value.
				this.TableName = "";
			}
			else if (KeyComparer.Compare(settingName, "Auth Scheme") == 0)
			{
				this.SchemaName = "OAuth";
			}
			else if (KeyComparer.Compare(settingName, "Auto Cache") == 0)
			{
				this.IncludeTables = false;
			}
			else if (KeyComparer.Compare(settingName, "AWS Workload Identity Config") == 0)
			{
				this.ServiceAccountEmail = SettingDefaults.bz;
			}
			else if (KeyComparer.Compare(settingName, "Big Query Options") == 0)
			{
				this.PrivateKeyPath = "";
			}
			else if (KeyComparer.Compare(settingName, "Billing Project Id") == 0)
			{
				this.OAuthClientId = "";
			}
			else if (KeyComparer.Compare(settingName, "Browsable Schemas") == 0)
			{
				this.OAuthClientSecret = "";
			}
			else if (KeyComparer.Compare(settingName, "Cache Connection") == 0)
			{
				this.OAuthAccessToken = "";
			}
			else if (KeyComparer.Compare(settingName, "Cache Driver") == 0)
			{
				this.OAuthRefreshToken = SettingDefaults.cy;
			}
			else if (KeyComparer.Compare(settingName, "Cache Location") == 0)
			{
				// The %APPDATA% token is stored literally; this method expands no environment
				// variables.
				this.ProxyHost = "%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider";
			}
			else if (KeyComparer.Compare(settingName, "Cache Metadata") == 0)
			{
				this.UseProxy = false;
			}
			else if (KeyComparer.Compare(settingName, "Cache Provider") == 0)
			{
				this.ProxyUser = SettingDefaults.da;
			}
			else if (KeyComparer.Compare(settingName, "Cache Tolerance") == 0)
			{
				// Integer properties receive literal numbers directly, here 600, with no
				// conversion from text.
				this.ProxyPort = 600;
			}
			else if (KeyComparer.Compare(settingName, "Callback URL") == 0)
			{
				this.ProxyPassword = SettingDefaults.cg;
			}
			else if (KeyComparer.Compare(settingName, "Dataset Id") == 0)
			{
				this.Timeout = "";
			}
			else if (KeyComparer.Compare(settingName, "Default Domain") == 0)
			{
				this.RetryCount = SettingDefaults.cu;
			}
			else if (KeyComparer.Compare(settingName, "Delegated Service Accounts") == 0)
			{
				this.PageSize = "";
			}
			else if (KeyComparer.Compare(settingName, "Destination Table") == 0)
			{
				this.MaxRows = "";
			}
			else if (KeyComparer.Compare(settingName, "Empty Arrays As Null") == 0)
			{
				// Most boolean branches reset to false. This one and a few others reset to true,
				// so check the literal rather than assuming false when editing a boolean default.
				this.TrackChanges = true;
			}
			else if (KeyComparer.Compare(settingName, "Enable Foreign Key Detection") == 0)
			{
				this.ShowDataTypes = false;
			}
			else if (KeyComparer.Compare(settingName, "Filter Columns") == 0)
			{
				this.LocationRegion = "";
			}
			else if (KeyComparer.Compare(settingName, "Firewall Password") == 0)
			{
				this.QueryPriority = SettingDefaults.ch;
			}
			else if (KeyComparer.Compare(settingName, "Firewall Port") == 0)
			{
				this.ConnectionPoolSize = 0;
			}
			else if (KeyComparer.Compare(settingName, "Firewall Server") == 0)
			{
				this.PoolTimeout = "";
			}
			else if (KeyComparer.Compare(settingName, "Firewall Type") == 0)
			{
				this.DefaultDataset = "NONE";
			}
			else if (KeyComparer.Compare(settingName, "Firewall User") == 0)
			{
				this.ApiEndpoint = "";
			}
			else if (KeyComparer.Compare(settingName, "Flatten Objects") == 0)
			{
				this.UseLegacySql = true;
			}
			else if (KeyComparer.Compare(settingName, "GCS Bucket") == 0)
			{
				this.TempTablePrefix = "";
			}
			else if (KeyComparer.Compare(settingName, "GCS Bucket Folder") == 0)
			{
				this.StorageBucket = SettingDefaults.ci;
			}
			else if (KeyComparer.Compare(settingName, "Generate Schema Files") == 0)
			{
				this.CharsetName = "Never";
			}
			else if (KeyComparer.Compare(settingName, "Hide Partition Columns") == 0)
			{
				this.EnableCompression = false;
			}
			else if (KeyComparer.Compare(settingName, "Include Dual Table") == 0)
			{
				this.AllowLargeResults = false;
			}
			else if (KeyComparer.Compare(settingName, "Initiate OAuth") == 0)
			{
				this.ResultCacheTable = "GETANDREFRESH";
			}
			else if (KeyComparer.Compare(settingName, "Insert Mode") == 0)
			{
				this.ReadTimeout = "Streaming";
			}
			else if (KeyComparer.Compare(settingName, "Limit Key Size") == 0)
			{
				// 255 is written as-is into an integer property; nothing here clamps or validates
				// it.
				this.MaxRetries = 255;
			}
			else if (KeyComparer.Compare(settingName, "Location") == 0)
			{
				this.BillingProject = "%APPDATA%\\EvdeFen\\GoogleBigQuery Data Provider\\Schema";
			}
			else if (KeyComparer.Compare(settingName, "Logfile") == 0)
			{
				this.QuotaProject = "";
			}
			else if (KeyComparer.Compare(settingName, "Log Modules") == 0)
			{
				this.KeyFilePassword = "";
			}
			else if (KeyComparer.Compare(settingName, "Map Bigint To Varchar") == 0)
			{
				this.UseServiceAccount = false;
			}
			else if (KeyComparer.Compare(settingName, "Map To Int") == 0)
			{
				this.UseSslConnection = false;
			}
			else if (KeyComparer.Compare(settingName, "Map To Long Varchar") == 0)
			{
				this.SslCertificatePath = "-1";
			}
			else if (KeyComparer.Compare(settingName, "Map To WVarchar") == 0)
			{
				this.VerifyServerCertificate = true;
			}
			else if (KeyComparer.Compare(settingName, "Maximum Billing Tier") == 0)
			{
				this.ServerHostname = "";
			}
			else if (KeyComparer.Compare(settingName, "Maximum Bytes Billed") == 0)
			{
				this.ServerPort = "";
			}
			else if (KeyComparer.Compare(settingName, "Maximum Column Size") == 0)
			{
				// Larger integer defaults such as 16000 are also plain literals.
				this.LoginTimeout = 16000;
			}
			else if (KeyComparer.Compare(settingName, "Max Log File Count") == 0)
			{
				// A negative default such as -1 is assigned without any range check, so anything
				// reading this property must accept negative values.
				this.CommandTimeout = -1;
			}
			else if (KeyComparer.Compare(settingName, "Max Log File Size") == 0)
			{
				// A size with a unit suffix, "100MB", stays a string here. Turning it into a byte
				// count is left to the reader of the property.
				this.LogFilePath = "100MB";
			}
			else if (KeyComparer.Compare(settingName, "Max Rows") == 0)
			{
				// Another -1 integer default, assigned like the one above without validation.
				this.LogLevel = -1;
			}
			else if (KeyComparer.Compare(settingName, "OAuth Access Token") == 0)
			{
				this.LogFileSize = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth Client Id") == 0)
			{
				this.UserAgentText = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth Client Secret") == 0)
			{
				this.RegionFilter = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth Expires In") == 0)
			{
				this.SchemaFilter = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth JWT Cert") == 0)
			{
				this.CatalogFilter = SettingDefaults.bX;
			}
			else if (KeyComparer.Compare(settingName, "OAuth JWT Cert Password") == 0)
			{
				this.TableFilter = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth JWT Cert Subject") == 0)
			{
				// A single "*" is stored as the default filter text. Nothing here interprets it as
				// a wildcard.
				this.ColumnFilter = "*";
			}
			else if (KeyComparer.Compare(settingName, "OAuth JWT Cert Type") == 0)
			{
				this.ViewHandling = "GOOGLEJSON";
			}
			else if (KeyComparer.Compare(settingName, "OAuth JWT Issuer") == 0)
			{
				this.ProcedureHandling = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth JWT Subject") == 0)
			{
				this.DefaultCollation = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth Refresh Token") == 0)
			{
				this.LocaleName = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth Settings Location") == 0)
			{
				// The %DSN% token inside this value is kept literally, as with the other
				// placeholder strings in this method.
				this.TimeZoneName = "registry://%DSN%";
			}
			else if (KeyComparer.Compare(settingName, "OAuth Token Timestamp") == 0)
			{
				this.DateFormat = "";
			}
			else if (KeyComparer.Compare(settingName, "OAuth Verifier") == 0)
			{
				this.TimeFormat = "";
			}
			else if (KeyComparer.Compare(settingName, "Offline") == 0)
			{
				this.UseBulkApi = false;
			}
			else if (KeyComparer.Compare(settingName, "Other") == 0)
			{
				this.BatchSize = "";
			}
			else if (KeyComparer.Compare(settingName, "Page Size") == 0)
			{
				// Numbers stored as text can be large, such as "100000" here. Since the value is a
				// string, no integer overflow can occur at this point.
				this.FetchDirection = "100000";
			}
			else if (KeyComparer.Compare(settingName, "Polling Interval") == 0)
			{
				this.ResultSetType = "1";
			}
			else if (KeyComparer.Compare(settingName, "Primary Key Identifiers") == 0)
			{
				this.ExecutionMode = "";
			}
			else if (KeyComparer.Compare(settingName, "Private Endpoint Name") == 0)
			{
				this.JobPriority = "";
			}
			else if (KeyComparer.Compare(settingName, "Project Id") == 0)
			{
				this.JobLabel = "";
			}
			else if (KeyComparer.Compare(settingName, "Proxy Auth Scheme") == 0)
			{
				this.JobPrefix = "BASIC";
			}
			else if (KeyComparer.Compare(settingName, "Proxy Auto Detect") == 0)
			{
				// Like every branch, this one ends after one assignment and then returns true.
				this.ProxyAutoDetect = true;
			}
			else if (KeyComparer.Compare(settingName, "Proxy Exceptions") == 0)
			{
				this.ExportFormat = "";
			}
			else if (KeyComparer.Compare(settingName, "Proxy Password") == 0)
			{
				this.ExportPath = SettingDefaults.ct;
			}
			else if (KeyComparer.Compare(settingName, "Proxy Port") == 0)
			{
				this.ExportChunkSize = 80;
			}
			else if (KeyComparer.Compare(settingName, "Proxy Server") == 0)
			{
				this.ImportFormat = "";
			}
			else if (KeyComparer.Compare(settingName, "Proxy SSL Type") == 0)
			{
				this.ImportPath = "AUTO";
			}
			else if (KeyComparer.Compare(settingName, "Proxy User") == 0)
			{
				this.ImportDelimiter = "";
			}
			else if (KeyComparer.Compare(settingName, "Pseudo Columns") == 0)
			{
				this.ImportHeaderRow = "";
			}
			else if (KeyComparer.Compare(settingName, "Query Passthrough") == 0)
			{
				this.SkipInvalidRows = false;
			}
			else if (KeyComparer.Compare(settingName, "Readonly") == 0)
			{
				this.AllowSchemaChanges = false;
			}
			else if (KeyComparer.Compare(settingName, "Refresh View Schemas") == 0)
			{
				this.AllowPartitioning = true;
			}
			else if (KeyComparer.Compare(settingName, "Requesting Service Account") == 0)
			{
				this.PartitionColumn = "";
			}
			else if (KeyComparer.Compare(settingName, "RTK") == 0)
			{
				// The value comes from a SettingDefaults member, so the existing note about
				// SettingDefaults applies here too.
				this.ClusterColumns = SettingDefaults.dm;
			}
			else if (KeyComparer.Compare(settingName, "Scope") == 0)
			{
				this.CacheDirectory = "";
			}
			else if (KeyComparer.Compare(settingName, "Show Table Descriptions") == 0)
			{
				this.UseQueryCache = false;
			}
			else if (KeyComparer.Compare(settingName, "SSL Server Cert") == 0)
			{
				this.MetadataSource = "";
			}
			else if (KeyComparer.Compare(settingName, "Storage Page Size") == 0)
			{
				// "10000" and the following "100000" and "300" are text defaults, not integers,
				// even though they look numeric.
				this.ExtraOptions = "10000";
			}
			else if (KeyComparer.Compare(settingName, "Storage Threshold") == 0)
			{
				this.FetchTimeout = "100000";
			}
			else if (KeyComparer.Compare(settingName, "Storage Timeout") == 0)
			{
				this.UploadTimeout = "300";
			}
			else if (KeyComparer.Compare(settingName, "Support Case Sensitive Tables") == 0)
			{
				this.AllowRetryOnTimeout = false;
			}
			else if (KeyComparer.Compare(settingName, "Tables") == 0)
			{
				this.KeepAliveInterval = "";
			}
			else if (KeyComparer.Compare(settingName, "Table Sample Percent") == 0)
			{
				this.IdleTimeout = "";
			}
			else if (KeyComparer.Compare(settingName, "Temp Table Dataset") == 0)
			{
				// The literal is assigned unchanged. No prefixing or joining with other settings
				// happens here.
				this.ReconnectDelay = "_EvdeFenTempTableDataset";
			}
			else if (KeyComparer.Compare(settingName, "Timeout") == 0)
			{
				this.StatusMessageText = "300";
			}
			else if (KeyComparer.Compare(settingName, "Upper Case Identifiers") == 0)
			{
				this.LogSqlStatements = false;
			}
			else if (KeyComparer.Compare(settingName, "Use Arrow Format") == 0)
			{
				this.LogParameterValues = false;
			}
			else if (KeyComparer.Compare(settingName, "Use Legacy SQL") == 0)
			{
				this.LogTimings = false;
			}
			else if (KeyComparer.Compare(settingName, "Use Query Cache") == 0)
			{
				this.LogWarnings = true;
			}
			else if (KeyComparer.Compare(settingName, "User Defined Views") == 0)
			{
				this.WarningText = "";
			}
			else if (KeyComparer.Compare(settingName, "Use Storage API") == 0)
			{
				this.StrictTypeChecking = true;
			}
			else if (KeyComparer.Compare(settingName, "Verbosity") == 0)
			{
				// A single-digit text default, "1", is stored as a string, just like "1" earlier
				// in the chain.
				this.CustomTypeMap = "1";
			}
			else if (KeyComparer.Compare(settingName, "Views") == 0)
			{
				this.CustomFunctionList = "";
			}
			else if (KeyComparer.Compare(settingName, "Wait For Batch Results") == 0)
			{
				this.UseAnsiQuotes = true;
			}
			else if (KeyComparer.Compare(settingName, "Workload Pool Id") == 0)
			{
				this.QuoteCharacter = "";
			}
			else if (KeyComparer.Compare(settingName, "Workload Project Id") == 0)
			{
				this.EscapeCharacter = "";
			}
			else if (KeyComparer.Compare(settingName, "Workload Provider Id") == 0)
			{
				// This is the final name tested. Any name not caught by this or an earlier branch
				// falls into the else below.
				this.ApplicationName = "";
			}
			else
			{
				// Unrecognised names end here, including any spelling that KeyComparer treats as
				// different. No property is changed, so a false result means the object is exactly
				// as it was.
				return false;
			}
			// This return is reached only after exactly one branch has assigned its property, so a
			// true result always means a write has happened.
			return true;
		}

	}
}
