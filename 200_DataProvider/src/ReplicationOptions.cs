using System;
using System.IO;
using System.Data.Common;

namespace DataProvider {
	/** The options
	 */
	internal class ReplicationOptions {
		/** The provider name **/
		public string CacheProvider;
		/** The connection string to the cache database **/
		public string CacheConnection;
		/** The status provider to check the cache status **/
		public string CacheStatusProvider;
		/** The connection string of the status provider **/
		public string CacheStatusConnection;
		/** The collation **/
		public string Collation;
		/** The replication start date **/
		public string ReplicateStartDate;
		/** The replication end date **/
		public string ReplicateEndDate;
		
		/** The keyword for the common replication type **/
		public static readonly string CommonProviderName = "Common";
		/** The keyword for deltasnapshot */
		public static readonly string DeltaSnapshotName = "DeltaSnapshot";
		/** The keyword for SQL change tracking **/
		public static readonly string SqlChangeTrackingName = "SqlChangeTracking";
		/** The keyword for Oracle flashback version query **/
		public static readonly string OracleFlashbackName = "OracleFlashback";
		/** The keyword for SQL CDC **/
		public static readonly string ChangeDataCaptureName = "ChangeDataCapture";
				
		/** Enable to expand the schema of target table 
		 * dynamically **/
		public bool AlterSchema = true;
		/** Enable auto commit **/
		public bool AutoCommit = false;
		/** Enable to truncate strings longer than the target column **/
		public bool AutoTruncateStrings = false;
		/** Enable to truncate the large binary**/
		public bool AutoTruncateBinary = false;
		/** The batch size **/
		public int BatchSize = 1000;
		/** The assumed bytes per character of the source table **/
		public int BytesPerCharacter = 1;
		/** Enable to include vowels in column names**/
		public bool ColumnNameIncludeVowels = true;
		/** Enable continue to execute the rest records if an error is 
		 * encountered. **/
		public bool ContinueOnError = true;
		/** Enable to convert date values to datetime **/
		public bool ConvertDateToDateTime = false;
		/** [target table] Maximum execution time of insert,update
		 * and delete. */
		public int CommandTimeout = 300;
		/** The clock skew interval **/
		public int ClockSkewInterval = 1;
		/** The maximum last modified time offset **/
		public int MaxLastModTimeOffset = 300;
		/** The minimum last modified time offset **/
		public int MinLastModTimeOffset = 1;
		/** The column name max size**/
		public int ColumnNameMaxSize = -1;
		/** [target table] Drop existing table **/
		public bool DropExisting = false;
		/** Enforce primary keys **/
		public bool EnforcePrimaryKeys = true;
		/** Ignore partial replicate **/
		public bool IgnorePartialReplicate = false;
		/** Ignore using the status table **/
		public bool IgnoreUsingStatusTable = false;
		/** Always merge into the target table **/
		public bool MergeAlways = false;
		/** Replace invalid dates with null **/
		public bool ReplaceInvalidDatesWithNull = false;
		/** Enable to ignore the deleted records errors**/
		public bool ReplicateIgnoreDeletedErrors = false;
		/** The replicate interval **/
		public int ReplicateInterval = 180;
		/** The replicate interval unit **/
		public string ReplicateIntervalUnit = "days";
		/** Store upper case identifiers **/
		public bool StoreUpperCaseIdentifiers = false;
		/** Store lower case identifiers **/
		public bool StoreLowerCaseIdentifiers = false;
		/** Skip deleted records **/
		public bool SkipDeleted = false;
		/** The transaction size **/
		public int TransactionSize = -1;
		/** Use a temp table **/
		public bool UseTempTable = true;
		/** Enable to upgrade target table only**/
		public bool UpgradeOnly = false;
		/** Enable to truncate target table data**/
		public bool TruncateTableData = false;
		/** Enable to store datetime in GMT**/
		public bool StoreGmtDateTime = false;
		/** Disable backup **/
		public bool DisableBackup = false;
		/** [target table] The customized long text size **/
		public int LongTextSize = -1;
		/** [target table] The customized long binary size **/
		public int LongBinarySize = -1;
		
		/** Temp. table suffix**/
		public string TempTableSuffix = "";
		/** The warning list that user wants to treat as errors */
		public String[] TreatWarningAsError = null;
		/** [target table]Table name prefix**/
		public string TableNamePrefix = "";
		/** The customized datetime format that user defines **/
		public System.String CustomizedDatetimeFormat = "";
		/** The culture **/
		public String Culture = "";
		/** The status identifier in source table **/
		public System.String StatusIdentifier = "_id";
		/** How to detect deletion event on source table **/
		public String DeletionBehavior = "";
		/** Use the source schema in Merge */
		public bool UseSourceSchemaInMerge = false;
		/** The incremental check columns */
		public string[] IncrementalCheckColumns = null;
		
		public bool CommitEachExecution = false;
		/** On modified */
		public String OnModified = null;
		/** The mask */
		public String Mask=null;
		/**File folder */
		public String Folder=null;
		/** Transfer mode */
		public String TransferMode = "";
		/** Enable duplicate protection **/
		public String EnableDuplicateProtection = "";
		/** The replication type */
		public String ReplicationType= CommonProviderName;
		/** Logical replication slot*/
		public String LogicalReplicationSlot = "";
		/** Retention period days for PostgreSQL**/
		public int PostgreSqlRetentionPeriodDays = 5;
		/** History mode */
		public bool HistoryMode = false;
		/** Include CDC meta */
		public bool IncludeCdcMeta = true;
		/** Insert only*/
		public bool InsertOnly = false;
		/** Use local date time */
		public bool UseLocalDateTime = false;
		/** The destination time zone*/
		public String DestinationTimeZone = null;
		/** Merge with source key*/
		public String MergeWithSourceKey = "";
		/** Create without primary key*/
		public String CreateWithoutPrimaryKey = "";
		
		/** The replicate version */
		public int ReplicateVersion = 1;
		/** The maximum snapshot size */
		public int SnapshotSize = 100000;
		/** The incremental check column precision*/
		public int IncrementalCheckColumnPrecision = 3;
		/** Remove unicode in identity column**/
		public bool RemoveUnicodeInIdentity = false;
		/** The load folder insert mode */
		public String LoadFolderInsertMode = null;
		
		/** Whether upper case identifiers was set */
		public bool UpperCaseIdentifiersSet = false;
		/** Whether lower case identifiers was set */
		public bool LowerCaseIdentifiersSet = false;
		
		public int TransactionRowLimit = 50000;
		public int BatchRowLimit = 100;

		/** Return the replication interval in minutes **/
		public int GetIntervalMinutes() {
			// Unit matching is by prefix and later checks win, so "months" first sets 1 via "min"?
			// No: "mon" overrides "m"-free checks; an unknown unit leaves v at 0 and the result is
			// 0.
			string i = ReplicateIntervalUnit.ToLower();
			int v=0;
			
			if(i.StartsWith("min")) v=1;
			if(i.StartsWith("h")) v=60;
			if(i.StartsWith("d")) v=24*60;
			if(i.StartsWith("w")) v=24*7*60;
			// "mon" must be tested after "min" only because both start with "m"; a month counts as
			// 30 days, e.g. 2 months gives 2*43200 = 86400 minutes.
			if(i.StartsWith("mon")) v=24*30*60;
			if(i.StartsWith("y")) v=24*365*60;

			// Large intervals can overflow int, e.g. 5000 years exceeds int.MaxValue.
			int r = ReplicateInterval*v;
			return r;
		}
		
		/** Create an option from the cache options of a conn option string */
		public static ReplicationOptions CreateFromSection(String i, ConnectionProperties<String, String> v, ReplicationOptions r) {
			ReplicationOptions b = Build(i, v, r, "cacheoptions");
			return b;
		}

		/** Create an option by overriding the default options using connOption
		 */
		public static ReplicationOptions Build(String cacheOption, ConnectionProperties<String, String> SrcOpt, ReplicationOptions opt, String fieldName) {
			ConnectionProperties<String, String> connMap = new ConnectionProperties<String, String>();
			ParseConnectionOptions(cacheOption, connMap);
			ConnectionProperties<String, String> sdOptMap = new ConnectionProperties<String, String>();
			// Only the value of fieldName is split into option pairs; other keys stay in connMap.
			if(connMap.ContainsKey(fieldName)) ParseOptionString(connMap.j(fieldName), sdOptMap);

			RecordList2<ConnectionProperties<String, String>> mapChain = new RecordList2<ConnectionProperties<String, String>>();
			// Source options are added first so that GetStringAny finds their value before the
			// parsed string's.
			if(SrcOpt!=null && SrcOpt.F() > 0) mapChain.Add(SrcOpt);
			mapChain.Add(connMap);

			RecordList2<ConnectionProperties<String, String>> mapChainSd = new RecordList2<ConnectionProperties<String, String>>();
			if(SrcOpt!=null && SrcOpt.F() > 0) mapChainSd.Add(SrcOpt);
			mapChainSd.Add(sdOptMap);

			
			ReplicationOptions r = new ReplicationOptions();
			// With no base options, defaults come from a fresh instance.
			if(opt==null) opt = r;
			r.CacheProvider = GetString(mapChain, "cacheprovider", opt.CacheProvider);
			// An empty cacheprovider falls back to cachedriver, and then to null rather than the
			// base value.
			if(StringUtil.vO(r.CacheProvider)) r.CacheProvider = GetString(mapChain, "cachedriver", null);
			r.CacheConnection = GetString(mapChain, "cacheconnection", opt.CacheConnection);
			r.CacheStatusProvider = GetString(mapChain, "cachestatusprovider", opt.CacheStatusProvider);
			r.CacheStatusConnection = GetString(mapChain, "cachestatusconnection", opt.CacheStatusConnection);
			
			r.AlterSchema = GetBool(mapChainSd, "AlterSchema", opt.AlterSchema);
			r.AutoTruncateStrings = GetBool(mapChainSd, "AutoTruncateStrings", opt.AutoTruncateStrings);
			r.AutoTruncateBinary = GetBool(mapChainSd, "AutoTruncateBinary", opt.AutoTruncateBinary);
			r.BatchSize = GetInt(mapChainSd, "BatchSize", opt.BatchSize);
			r.BytesPerCharacter = GetInt(mapChainSd, "BytesPerCharacter", opt.BytesPerCharacter);
			r.ColumnNameIncludeVowels = GetBool(mapChainSd, "ColumnNameIncludeVowels", opt.ColumnNameIncludeVowels);
			r.CommandTimeout = GetInt(mapChainSd, "CommandTimeout", opt.CommandTimeout);
			r.ColumnNameMaxSize = GetInt(mapChainSd, "ColumnNameMaxSize", opt.ColumnNameMaxSize);
			r.ContinueOnError = GetBool(mapChainSd, "ContinueOnError", opt.ContinueOnError);
			r.DropExisting = GetBoolAny(mapChainSd, new String[]{"DropExisting", "DropTable"}, opt.DropExisting);
			r.IgnorePartialReplicate = GetBoolAny(mapChainSd, new String[]{"IgnorePartialReplicate"}, opt.IgnorePartialReplicate);
			r.IgnoreUsingStatusTable = GetBoolAny(mapChainSd, new String[]{"IgnoreUsingStatusTable"}, opt.IgnoreUsingStatusTable); 
			r.MergeAlways = GetBoolAny(mapChainSd, new String[]{"MergeAlways"}, opt.MergeAlways);
			r.ReplaceInvalidDatesWithNull = GetBool(mapChainSd, "ReplaceInvalidDatesWithNull", opt.ReplaceInvalidDatesWithNull);
			r.ReplicateStartDate = GetString(mapChainSd, "ReplicateStartDate", opt.ReplicateStartDate);
			r.ReplicateEndDate = GetString(mapChainSd, "ReplicateEndDate", opt.ReplicateEndDate);
			r.ReplicateIgnoreDeletedErrors = GetBoolAny(mapChainSd, new String[]{"ReplicateIgnoreDeletedErrors","IgnoreDeletedErrors"}, opt.ReplicateIgnoreDeletedErrors);
			r.ReplicateInterval = GetIntAny(mapChainSd, new String[]{"ReplicateInterval", "StartInterval"}, opt.ReplicateInterval);
			r.ReplicateIntervalUnit = GetStringAny(mapChainSd, new String[]{"ReplicateIntervalUnit", "StartIntervalUnit"}, opt.ReplicateIntervalUnit);
			r.SkipDeleted = GetBoolAny(mapChainSd, new String[]{"SkipDeleted", "ArchiveMode"}, opt.SkipDeleted);
			r.StoreUpperCaseIdentifiers = GetBoolAny(mapChainSd, new String[]{"StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers"}, opt.StoreUpperCaseIdentifiers);
			r.StoreLowerCaseIdentifiers = GetBoolAny(mapChainSd, new String[]{"StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers"}, opt.StoreLowerCaseIdentifiers);
			r.TransactionSize = GetInt(mapChainSd, "TransactionSize", opt.TransactionSize);
			r.UpgradeOnly = GetBoolAny(mapChainSd, new String[]{"UpgradeOnly"}, opt.UpgradeOnly);
			r.TruncateTableData = GetBoolAny(mapChainSd, new String[]{"WithTruncate", "TruncateTableData"}, opt.TruncateTableData);
			r.StoreGmtDateTime = GetBoolAny(mapChainSd, new String[]{"StoreGMTDateTime"}, opt.StoreGmtDateTime);
			r.DisableBackup = GetBoolAny(mapChainSd, new String[]{"DisableBackup"}, opt.DisableBackup);
			r.LongTextSize = GetIntAny(mapChainSd, new String[]{"LongTextSize"}, opt.LongTextSize);
			r.LongBinarySize = GetIntAny(mapChainSd, new String[]{"LongBinarySize"}, opt.LongBinarySize);
			r.TempTableSuffix = GetString(mapChainSd, "TempTableSuffix", opt.TempTableSuffix);
			r.TreatWarningAsError = GetStringArray(mapChainSd, new String[]{"TreatWarningAsError"}, opt.TreatWarningAsError);
			r.TableNamePrefix = GetString(mapChainSd, "TableNamePrefix", opt.TableNamePrefix);
			r.CustomizedDatetimeFormat = GetString(mapChainSd, "CustomizedDatetimeFormat", opt.CustomizedDatetimeFormat);
			r.Culture = GetString(mapChainSd, "Culture", opt.Culture);
			r.StatusIdentifier = GetString(mapChainSd, "StatusIdentifier", opt.StatusIdentifier);
			r.DeletionBehavior = GetString(mapChainSd, "DeletionBehavior", opt.DeletionBehavior);
			r.UseSourceSchemaInMerge = GetBoolAny(mapChainSd, new String[]{"UseSourceSchemaInMerge"}, opt.UseSourceSchemaInMerge);
			r.IncrementalCheckColumns = GetStringArray(mapChainSd, new String[]{"IncrementalCheckColumns"}, opt.IncrementalCheckColumns);
			r.MaxLastModTimeOffset = GetInt(mapChainSd, "MaxLastModTimeOffset", opt.MaxLastModTimeOffset);
			
			// A non-default MinLastModTimeOffset wins; otherwise a non-default ClockSkewInterval
			// is used as the minimum offset.
			int i = GetInt(mapChainSd, "ClockSkewInterval", opt.ClockSkewInterval);
			int v  = GetInt(mapChainSd, "MinLastModTimeOffset", opt.MinLastModTimeOffset);
			if(v != 1) r.MinLastModTimeOffset = v;
			else if(i != 1) r.MinLastModTimeOffset = i;
			// Keeps Max at least Min, e.g. Min 600 with Max 300 raises Max to 600.
			if(r.MinLastModTimeOffset > r.MaxLastModTimeOffset) r.MaxLastModTimeOffset = r.MinLastModTimeOffset;
			
			r.MergeWithSourceKey = GetString(mapChainSd, "MergeWithSourceKey", opt.MergeWithSourceKey);
			
			r.CreateWithoutPrimaryKey = GetString(mapChainSd, "CreateWithoutPrimaryKey", opt.CreateWithoutPrimaryKey);
			r.ReplicateVersion = GetInt(mapChainSd, "ReplicateVersion", opt.ReplicateVersion);
			r.Collation = GetString(mapChainSd, "collation", opt.Collation);
			
			r.SnapshotSize = GetInt(mapChainSd, "SnapshotSize", opt.SnapshotSize);
			r.IncrementalCheckColumnPrecision = GetInt(mapChainSd, "IncrementalCheckColumnPrecision", opt.IncrementalCheckColumnPrecision);
			r.RemoveUnicodeInIdentity = GetBool(mapChainSd, "RemoveUnicodeInIdentity", opt.RemoveUnicodeInIdentity);
			r.LoadFolderInsertMode = GetString(mapChainSd, "LoadFolderInsertMode", opt.LoadFolderInsertMode);
			
			// These flags record whether the key was given at all, independent of its true or
			// false value.
			r.UpperCaseIdentifiersSet = !StringUtil.vO(GetStringAny(mapChainSd, new String[]{"StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers"}, null));
			r.LowerCaseIdentifiersSet = !StringUtil.vO(GetStringAny(mapChainSd, new String[]{"StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers"}, null));
			
			// TransactionRowLimit and BatchRowLimit read the same keys as TransactionSize and
			// BatchSize but fall back to their own defaults of 50000 and 100.
			r.TransactionRowLimit = GetInt(mapChainSd, "TransactionSize", opt.TransactionRowLimit);
			r.BatchRowLimit = GetInt(mapChainSd, "BatchSize", opt.BatchRowLimit);
			r.UseTempTable = GetBoolAny(mapChainSd, new String[]{"UseTempTable"}, opt.UseTempTable);
			r.EnforcePrimaryKeys = GetBool(mapChainSd, "EnforcePrimaryKeys", opt.EnforcePrimaryKeys);
			r.AutoCommit = GetBool(mapChainSd, "AutoCommit", opt.AutoCommit);
			r.ConvertDateToDateTime = GetBool(mapChainSd, "ConvertDateToDateTime", opt.ConvertDateToDateTime);
			
			// These three are read from the whole connection string, not from the options section.
			r.OnModified = GetString(mapChain, "OnModified", opt.OnModified);
			r.Mask = GetString(mapChain, "Mask", opt.Mask);
			r.Folder = GetString(mapChain, "Folder", opt.Folder);
			r.TransferMode = GetString(mapChainSd, "TransferMode", opt.TransferMode);
			r.EnableDuplicateProtection = GetStringAny(mapChainSd, new String[] {"EnableDuplicateProtection"}, opt.EnableDuplicateProtection);
			r.ReplicationType = GetString(mapChainSd, "ReplicationType", opt.ReplicationType);
			
			// Slot and retention days ignore the base options and always default to empty and 5.
			r.LogicalReplicationSlot = GetString(mapChainSd, "LogicalReplicationSlot", "");
			r.PostgreSqlRetentionPeriodDays = GetInt(mapChainSd, "PostgreSQLRetentionPeriodDays", 5);
			r.DestinationTimeZone = GetString(mapChainSd, "DestinationTimeZone", opt.DestinationTimeZone);
			r.HistoryMode = GetBool(mapChainSd, "HistoryMode", opt.HistoryMode);
			r.IncludeCdcMeta = GetBool(mapChainSd, "IncludeCDCMeta", opt.IncludeCdcMeta);
			r.InsertOnly = GetBool(mapChainSd, "InsertOnly", opt.InsertOnly);
			r.UseLocalDateTime = GetBool(mapChainSd, "UseLocalDateTime", opt.UseLocalDateTime);

			return r;
		}


		/** Convert the options to string
		 * */
		public override String ToString() {
			SqlBuilder sb = new SqlBuilder();
			// Boolean flags with a true default print bare when true and "=False" otherwise; flags
			// with a false default print only when set.
			sb.NM("ColumnNameIncludeVowels").NM(ColumnNameIncludeVowels==true?"":"=False").NM(",");

			sb.NM("AlterSchema").NM(AlterSchema==true?"":"=False").NM(",");
			sb.NM("BytesPerCharacter").NM("=").NM(BytesPerCharacter).NM(",");
			if(SkipDeleted) sb.NM("SkipDeleted").NM(",");//false is default, no need to display.
			if(AutoTruncateStrings) sb.NM("AutoTruncateStrings").NM(",");
			if(AutoTruncateBinary) sb.NM("AutoTruncateBinary").NM(",");
			if(TruncateTableData) sb.NM("TruncateTableData").NM(",");
			sb.NM("ContinueOnError").NM(ContinueOnError==true?"":"=False").NM(",");
			if(ReplaceInvalidDatesWithNull) sb.NM("ReplaceInvalidDatesWithNull").NM(",");
			if(DropExisting) sb.NM("DropExisting").NM(",");
			if(StoreUpperCaseIdentifiers) sb.NM("StoresUpperCaseIdentifiers").NM(",");
			if(StoreLowerCaseIdentifiers) sb.NM("StoresLowerCaseIdentifiers").NM(",");

			if(ColumnNameMaxSize!=-1) sb.NM("ColumnNameMaxSize").NM("=").NM(ColumnNameMaxSize).NM(",");
			if(ReplicateInterval != -1) sb.NM("ReplicateInterval").NM("=").NM(ReplicateInterval).NM(",");
			if(StringUtil.vO(ReplicateIntervalUnit)==false) sb.NM("ReplicateIntervalUnit").NM("=").NM(ReplicateIntervalUnit).NM(",");
			if(TransactionSize != -1) sb.NM("TransactionSize").NM("=").NM(TransactionSize).NM(",");
			if(BatchSize != -1) sb.NM("BatchSize").NM("=").NM(BatchSize).NM(",");
			if(CommandTimeout != -1) sb.NM("CommandTimeout").NM("=").NM(CommandTimeout).NM(",");
			if(ConvertDateToDateTime) sb.NM("ConvertDateToDateTime").NM(",");

			if(StringUtil.vO(ReplicateStartDate)==false) sb.NM("ReplicateStartDate").NM("=").NM(ReplicateStartDate).NM(",");
			if(StringUtil.vO(this.ReplicateEndDate)==false) sb.NM("ReplicateEndDate").NM("=").NM(ReplicateEndDate).NM(",");
			if(StoreGmtDateTime) sb.NM("StoreGMTDateTime").NM(",");
			if(DisableBackup) sb.NM("DisableBackup").NM(",");
			if(LongTextSize != -1) sb.NM("LongTextSize").NM("=").NM(LongTextSize).NM(",");
			if(LongBinarySize != -1) sb.NM("LongBinarySize").NM("=").NM(LongBinarySize).NM(",");
			if(IgnorePartialReplicate) sb.NM("IgnorePartialReplicate").NM(",");
			if(IgnoreUsingStatusTable) sb.NM("IgnoreUsingStatusTable").NM(",");
			if(UpgradeOnly) sb.NM("UpgradeOnly").NM(",");
			if(StringUtil.vO(TempTableSuffix)==false) sb.NM("TempTableSuffix").NM("=").NM(TempTableSuffix).NM(",");
			if(StringUtil.vO(TableNamePrefix)==false) sb.NM("TableNamePrefix").NM("=").NM(TableNamePrefix).NM(",");

			if(TreatWarningAsError != null){
				sb.NM("TreatWarningAsError").NM("=\"");
				for(int i=0;i<TreatWarningAsError.Length; i++) 
					if(i==TreatWarningAsError.Length-1) sb.NM(TreatWarningAsError[i]);
					else sb.NM(TreatWarningAsError[i]).NM(",");
				sb.NM("\"").NM(",");
			}
			
			if(MergeAlways) sb.NM("MergeAlways").NM("=").NM(MergeAlways).NM(",");
			if(StringUtil.vO(CustomizedDatetimeFormat)==false) sb.NM("CustomizedDatetimeFormat").NM("=").NM(CustomizedDatetimeFormat).NM(",");
			if(StringUtil.vO(Culture)==false) sb.NM("Culture").NM("=").NM(Culture).NM(",");
			if(StringUtil.vO(StatusIdentifier)==false) sb.NM("StatusIdentifier").NM("=").NM(StatusIdentifier).NM(",");
			if(StringUtil.vO(DeletionBehavior)==false) sb.NM("DeletionBehavior").NM("=").NM(DeletionBehavior).NM(",");
			if(UseSourceSchemaInMerge) sb.NM("UseSourceSchemaInMerge").NM("=").NM(UseSourceSchemaInMerge).NM(",");
			
			if(this.IncrementalCheckColumns != null){
				sb.NM("IncrementalCheckColumns").NM("=\"");
				for(int i=0;i<IncrementalCheckColumns.Length; i++) 
					if(i==IncrementalCheckColumns.Length-1) sb.NM(IncrementalCheckColumns[i]);
					else sb.NM(IncrementalCheckColumns[i]).NM(",");
				sb.NM("\"").NM(",");
			}
			
			if(StringUtil.vO(TransferMode)==false) sb.NM("TransferMode").NM("=").NM(TransferMode).NM(",");
			if(StringUtil.vO(EnableDuplicateProtection)==false) sb.NM("EnableDuplicateProtection").NM("=").NM(EnableDuplicateProtection).NM(",");
			if(StringUtil.vO(ReplicationType)==false) sb.NM("ReplicationType").NM("=").NM(ReplicationType).NM(",");
			if(StringUtil.vO(LogicalReplicationSlot)==false) sb.NM("LogicalReplicationSlot").NM("=").NM(LogicalReplicationSlot).NM(",");
			sb.NM("PostgreSQLRetentionPeriodDays").NM("=").NM(PostgreSqlRetentionPeriodDays).NM(",");
			if(this.MaxLastModTimeOffset > 0) sb.NM("MaxLastModTimeOffset").NM("=").NM(this.MaxLastModTimeOffset).NM(",");
			if(this.MinLastModTimeOffset > 0) sb.NM("MinLastModTimeOffset").NM("=").NM(this.MinLastModTimeOffset).NM(",");
			
			if(StringUtil.vO(this.MergeWithSourceKey)==false) sb.NM("MergeWithSourceKey").NM("=").NM(MergeWithSourceKey).NM(",");
			if(StringUtil.vO(this.CreateWithoutPrimaryKey)==false) sb.NM("CreateWithoutPrimaryKey").NM("=").NM(CreateWithoutPrimaryKey).NM(",");
			if(HistoryMode)  sb.NM("HistoryMode").NM("=").NM(HistoryMode).NM(",");
			if(IncludeCdcMeta)  sb.NM("IncludeCDCMeta").NM("=").NM(IncludeCdcMeta).NM(",");
			if(InsertOnly) sb.NM("InsertOnly").NM("=").NM(InsertOnly).NM(",");
			if(UseLocalDateTime) sb.NM("UseLocalDateTime").NM("=").NM(UseLocalDateTime).NM(",");
			if(StringUtil.vO(DestinationTimeZone)==false) sb.NM("DestinationTimeZone").NM("=").NM(DestinationTimeZone).NM(",");
			
			sb.NM("UseTempTable").NM("=").NM(UseTempTable).NM(",");
			sb.NM("ReplicateVersion").NM("=").NM(ReplicateVersion).NM(",");
			if(StringUtil.vO(Collation)==false) sb.NM("Collation").NM("=").NM(Collation).NM(",");
			// Any value of -1 or more is printed, so SnapshotSize is nearly always included.
			if(SnapshotSize >=-1) sb.NM("SnapshotSize").NM("=").NM(SnapshotSize).NM(",");
			if(IncrementalCheckColumnPrecision != 3) sb.NM("IncrementalCheckColumnPrecision").NM("=").NM(IncrementalCheckColumnPrecision).NM(",");
			if(RemoveUnicodeInIdentity) sb.NM("RemoveUnicodeInIdentity").NM("=").NM(RemoveUnicodeInIdentity).NM(",");
			// LoadFolderInsertMode is left out when empty or equal to SingleTable.
			if(!StringUtil.tA(this.LoadFolderInsertMode, "SingleTable") && StringUtil.vO(this.LoadFolderInsertMode)==false) sb.NM("LoadFolderInsertMode").NM("=").NM(LoadFolderInsertMode).NM(",");

			// Drops the trailing comma so the output can be parsed back as an option list.
			if(sb.ToString().EndsWith(",")) sb.g(sb.I()-1, sb.I());
			string r = sb.ToString();
			return r;
		}//end of toString
		
		/** Convert the option string into a map
		 */
		private static void ParseConnectionOptions(String optStr, ConnectionProperties<String, String> connMap) {
			// Nested "other" values are parsed recursively into the same map; the first occurrence
			// of a key wins.
			ConnectionStringParser tor = new ConnectionStringParser(optStr);
			SettingEntry entry;
			while((entry = tor.ReadPair()) != null){
				String key = entry.Value;
				if(key==null){
					//ignore
				}else if(key.Equals("other")){
					ParseConnectionOptions(entry.Label, connMap);
				}else if(!connMap.ContainsKey(key)){
					connMap.I(key, entry.Label==null?"":entry.Label);
				}
			}
		}
		
		/** Convert the option string into a map
		 */
		public static void ParseOptionString(String optStr, ConnectionProperties<String, String> connMap) {
			ConnectionStringParser tkr = new ConnectionStringParser(optStr);
			tkr.SetSeparator(',');
			tkr.SetAllowQuotedKeys(true);
			SettingEntry entry;
			while((entry = tkr.ReadPair()) != null){
				// A bare key with no value is stored as "true", so a flag name alone switches it
				// on.
				if(entry.Value==null) 
					continue;
				String key, value;
				if(entry.Label==null){
					key = entry.Value;
					value = "true";
				}else{
					key = entry.Value;
					value = entry.Label;
				}
				// An "other" entry holds a nested option list, parsed into the same map.
				if(StringUtil.tA("other", key)){
					ParseOptionString(entry.Label, connMap);
					continue;
				}
				if(connMap.ContainsKey(key)==false)
					connMap.I(key, StringUtil.vA(value));
			}
		}
		
		/**Get the boolean value from the option by the specified key, or the default*/
		private static bool GetBool(RecordList2<ConnectionProperties<String, String>> mapChain, String v, bool r) {
			bool t = GetBoolAny(mapChain, new String[]{v}, r);
			return t;
		}
		
		/** Get the boolean value from the option by the specified keys, or the default*/ 
		private static bool GetBoolAny(RecordList2<ConnectionProperties<String, String>> mapChain, String[] p, bool r) {
			String o = GetStringAny(mapChain, p, null);
			bool t = o==null?r:StringUtil.tX(o, r);
			return t;
		}
		
		/** Get the property in int type */
		private static int GetInt(RecordList2<ConnectionProperties<String, String>> mapChain, String v, int r) {
			int t = GetIntAny(mapChain, new String[]{v}, r);
			return t;
		}
		
		/** Get the property in int type */
		private static int GetIntAny(RecordList2<ConnectionProperties<String, String>> mapChain, String[] p, int r) {
			String o = GetStringAny(mapChain, p, null);
			int t = o==null?r:StringUtil.tk(o, r);
			return t;
		}
		
		/** Get the property from the map by the key, or the default if not found */
		private static String GetString(RecordList2<ConnectionProperties<String, String>> mapChain, String v, String s) {
			String t= GetStringAny(mapChain, new String[]{v}, s);
			return t;
		}
		
		/** Get the property from the map by the keys, or the default if not found */
		private static String GetStringAny(RecordList2<ConnectionProperties<String, String>> mapChain, String[] p, String s) {
			String v = null;
			bool i = false;
			for(int k=0; k<mapChain.Length(); k++){
				ConnectionProperties<String, String> map = mapChain.GetAt(k);
				foreach(String r in p){
					String t = r.ToLower();
					if(map.ContainsKey(t)){
						v = map.j(t);
						i = true;
						break;
					}
				}
				if(i)break;
			}
			String b;
			if(v==null) b = s;
			else {
				v = v.Trim();
				b = v.Length==0?s:v;
			}
			return b;
		}
		/** Get the option of string type from option, which is splitted by comma*/
		private static String[] GetStringArray(RecordList2<ConnectionProperties<String, String>> mapChain, String[] spls, String[] s) {
			String val = GetStringAny(mapChain, spls, null);
			String[] rs = null;
			if(val!=null){
				rs = StringUtil.UX(val.Trim(), ",");
				for(int i=0;i<rs.Length;i++){
					rs[i] = rs[i].Trim();
				}
			}
			String[] rt = rs!=null?rs:s;
			return rt;
		}
	}//end of ReplicationOptions
}//end of namespace
