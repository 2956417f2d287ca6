/*
 * Holds the settings for a cache replication as public fields with defaults, and builds them from
 * a semicolon separated connection string plus optional component properties. Parse splits the
 * connection string into a key/value map, then reads the comma separated option list stored under
 * a context key into a second map. Connection-level settings are looked up in the connection map
 * and every other setting in the option-list map, with component properties searched first in both
 * cases and the parent options supplying each fallback. ToString writes most settings back in the
 * same name or name=value list form, and GetReplicateIntervalMinutes turns the interval and its
 * unit into minutes.
 */
using System;
using EvdeFen.Gaic.Buh;
using EvdeFen.Superjini.PHO;
using EvdeFen.Openjaw.WE.KGF.PhaCafe;
using EvdeFen.Dmbeh.KGF.Goph.KGPram.Pagoda.tl.dg;

namespace obdevan
{
	/// <summary>
	/// Provides information about the options.
	/// </summary>
	internal class CacheOptions
	{
		/// <summary>
		/// Names accepted for ReplicationType; ReplicationTypeCommon is its default, and Parse
		/// stores whatever string it reads without checking it against these.
		/// </summary>
		public static readonly string ReplicationTypeCommon = "Common";
		public static readonly string ReplicationTypeSqlChangeTracking = "SqlChangeTracking";
		public static readonly string ReplicationTypeOracleFlashback = "OracleFlashback";
		public static readonly string ReplicationTypeChangeDataCapture = "ChangeDataCapture";

		// Default Options
		public string CacheProvider;
		public string CacheConnection;
		public string CacheStatusProvider;
		public string CacheStatusConnection;
		public string ReplicateStartDate;
		public string ReplicateEndDate;
		public bool AlterSchema = true;
		public bool AutoCommit = false;
		public bool AutoTruncateStrings = false;
		public int BatchSize = 1000;
		public int BytesPerCharacter = 1;
		public bool ColumnNameIncludeVowels = true;
		public bool ContinueOnError = true;
		public bool ConvertDateToDateTime = false;
		public int CommandTimeout = 300;
		public int ClockSkewInterval = 0;
		/// <summary>
		/// For ColumnNameMaxSize, TransactionSize and LongTextSize, -1 acts as "not set": ToString
		/// leaves a setting out while it still holds -1.
		/// </summary>
		public int ColumnNameMaxSize = -1;
		public bool DropExisting = false;
		public bool EnforcePrimaryKeys = true;
		public bool IgnorePartialReplicate = false;
		public bool IgnoreUsingStatusTable = false;
		public bool MergeAlways = false;
		public bool ReplaceInvalidDatesWithNull = false;
		public bool ReplicateIgnoreDeletedErrors = false;
		/// <summary>
		/// Read together with ReplicateIntervalUnit; the defaults of 180 and "days" give 180 * 1440
		/// = 259200 from GetReplicateIntervalMinutes.
		/// </summary>
		public int ReplicateInterval = 180;
		public string ReplicateIntervalUnit = "days";
		public bool StoresUpperCaseIdentifiers = false;
		public bool StoresLowerCaseIdentifiers = false;
		public bool SkipDeleted = false;
		public int TransactionSize = -1;
		public bool UseTempTable = true;
		public bool UpgradeOnly = false;
		public bool TruncateTableData = false;
		public bool StoreGMTDateTime = false;
		public bool DisableBackup = false;
		public int LongTextSize = -1;
		public string TempTableSuffix = "";
		public string[] TreatWarningAsError = null;
		public string TableNamePrefix = "";
		public string CustomizedDatetimeFormat = "";
		public string Culture = "";
		public string StatusIdentifier = "_id";
		public string DeletionBehavior = "";
		public bool UseSourceSchemaInMerge = false;
		public string[] IncrementalCheckColumns = null;
		public string OnModified = null;
		public string Mask = null;
		public string TransferMode = "";
		public bool EnableDuplicateProtection = true;
		public string ReplicationType = ReplicationTypeCommon;
		public string LogicalReplicationSlot = "";
		public bool HistoryMode = false;
		public string MergeWithSourceKey = "";
		public string CreateWithoutPrimaryKey = "";
		/// <summary>
		/// These two flags record whether either spelling of the matching Stores...Identifiers key
		/// was supplied, independent of the boolean value parsed for it.
		/// </summary>
		public bool UpperCaseIdentifiersSet = false;
		public bool LowerCaseIdentifiersSet = false;
		/// <summary>
		/// TransactionBatchSize reads the same "TransactionSize" key as TransactionSize, and
		/// InsertBatchSize the same "BatchSize" key as BatchSize. They get the same value when the
		/// key is present and differ only in their defaults (50000 vs -1, 100 vs 1000).
		/// </summary>
		public int TransactionBatchSize = 50000;
		public int InsertBatchSize = 100;

		public CacheOptions()
		{
		}

		/// <summary>
		/// Gets the replicate interval in minutes.
		/// </summary>
		/// <returns>the replicate interval in minutes.</returns>
		public int GetReplicateIntervalMinutes()
		{
			// ReplicateIntervalUnit must not be null here because ToLower is called on it
			// directly.
			string toLower = ReplicateIntervalUnit.ToLower();
			int multiplier = 0;
			// Units match by prefix, so "min", "minutes" and "Minute" all give 1. "min" is tested
			// instead of a bare "m" so that "mon" can mean months; a unit matching none of the
			// prefixes leaves the multiplier at 0, and the result is 0.
			if (toLower.StartsWith("min"))
			{
				multiplier = 1;
			}
			if (toLower.StartsWith("h"))
			{
				multiplier = 60;
			}
			if (toLower.StartsWith("d"))
			{
				multiplier = 1440;
			}
			if (toLower.StartsWith("w"))
			{
				multiplier = 10080;
			}
			if (toLower.StartsWith("mon"))
			{
				// A month counts as 30 days (30 * 1440) and a year as 365 days (365 * 1440). For
				// example, ReplicateInterval 2 with unit "Months" gives 2 * 43200 = 86400.
				multiplier = 43200;
			}
			if (toLower.StartsWith("y"))
			{
				multiplier = 525600;
			}
			// Example: interval 3 with unit "Hours" lowercases to "hours", matches "h", and
			// returns 3 * 60 = 180.
			return ReplicateInterval * multiplier;
		}

		/// <summary>
		/// Builds the options from a connection string, reading the option list held in "cacheoptions".
		/// </summary>
		/// <param name="input">semicolon separated key/value pairs of the connection.</param>
		/// <param name="componentProperties">properties that take precedence over the connection string.</param>
		/// <param name="parent">the options that supply the defaults.</param>
		/// <returns>the parsed options</returns>
		public static CacheOptions Parse(string input, UTF<string, string> componentProperties, CacheOptions parent)
		{
			// Uses "cacheoptions" as the connection key whose value holds the option list.
			CacheOptions result = Parse(input, componentProperties, parent, "cacheoptions");
			return result;
		}

		/// <summary>
		/// Builds the options from a connection string, reading the option list held in the given key.
		/// </summary>
		/// <param name="input">semicolon separated key/value pairs of the connection.</param>
		/// <param name="componentProperties">properties that take precedence over the connection string.</param>
		/// <param name="parent">the options that supply the defaults.</param>
		/// <param name="context">the connection key whose value is a comma separated option list.</param>
		/// <returns>the parsed options</returns>
		public static CacheOptions Parse(string input, UTF<string, string> componentProperties, CacheOptions parent, string context)
		{
			UTF<string, string> connectionOptions;
			UTF<string, string> contextOptions;
			CacheOptions options;
			connectionOptions = new UTF<string, string>();
			// When the connection string repeats a key, the first occurrence is kept, and entries
			// nested under "other" are merged into the same map.
			ParseConnectionString(input, connectionOptions);
			contextOptions = new UTF<string, string>();
			// The context key is looked up exactly as passed, with no lowercasing. If the key is
			// absent, contextOptions stays empty and every option-list setting comes from
			// componentProperties or the parent.
			if (connectionOptions.ContainsKey(context)) {
				ParseOptionList(connectionOptions.Nk(context), contextOptions);
			}
			geN<UTF<string, string>> connectionLists, contextLists;
			connectionLists = new geN<UTF<string, string>>();
			// Component properties are added ahead of the parsed maps in both lookup lists, so a
			// key found there wins over the connection string and the option list alike.
			if (componentProperties != null && componentProperties.O() > 0) {
				connectionLists.Add(componentProperties);
			}
			connectionLists.Add(connectionOptions);
			contextLists = new geN<UTF<string, string>>();
			if (componentProperties != null && componentProperties.O() > 0) {
				contextLists.Add(componentProperties);
			}
			contextLists.Add(contextOptions);
			options = new CacheOptions();
			// Without a parent, the fallback values are the field initializers of the fresh
			// instance.
			if (parent == null)
			{
				parent = options;
			}
			// Provider and connection settings come from the connection-level map. Most of the
			// remaining settings are read from inside the option list.
			options.CacheProvider = GetString(connectionLists, "cacheprovider", parent.CacheProvider);
			// When the provider read above fails the Lc.hh check, "cachedriver" is tried with a
			// null default, so the parent's provider is not used as the fallback on this path.
			if (Lc.hh(options.CacheProvider)) {
				options.CacheProvider = GetString(connectionLists, "cachedriver", null);
			}
			options.CacheConnection = GetString(connectionLists, "cacheconnection", parent.CacheConnection);
			options.CacheStatusProvider = GetString(connectionLists, "cachestatusprovider", parent.CacheStatusProvider);
			options.CacheStatusConnection = GetString(connectionLists, "cachestatusconnection", parent.CacheStatusConnection);
			options.AlterSchema = GetBool(contextLists, "AlterSchema", parent.AlterSchema);
			options.AutoTruncateStrings = GetBool(contextLists, "AutoTruncateStrings", parent.AutoTruncateStrings);
			options.BatchSize = GetInt(contextLists, "BatchSize", parent.BatchSize);
			options.BytesPerCharacter = GetInt(contextLists, "BytesPerCharacter", parent.BytesPerCharacter);
			options.ColumnNameIncludeVowels = GetBool(contextLists, "ColumnNameIncludeVowels", parent.ColumnNameIncludeVowels);
			options.CommandTimeout = GetInt(contextLists, "CommandTimeout", parent.CommandTimeout);
			options.ColumnNameMaxSize = GetInt(contextLists, "ColumnNameMaxSize", parent.ColumnNameMaxSize);
			options.ContinueOnError = GetBool(contextLists, "ContinueOnError", parent.ContinueOnError);
			// When several names are given, they are tried in order and the first one present
			// decides the value. For example, "DropTable" is only consulted when "DropExisting" is
			// absent from every map.
			options.DropExisting = GetBool(contextLists, new string[] { "DropExisting", "DropTable" }, parent.DropExisting);
			options.IgnorePartialReplicate = GetBool(contextLists, new string[] { "IgnorePartialReplicate" }, parent.IgnorePartialReplicate);
			options.IgnoreUsingStatusTable = GetBool(contextLists, new string[] { "IgnoreUsingStatusTable" }, parent.IgnoreUsingStatusTable);
			options.MergeAlways = GetBool(contextLists, new string[] { "MergeAlways" }, parent.MergeAlways);
			options.ReplaceInvalidDatesWithNull = GetBool(contextLists, "ReplaceInvalidDatesWithNull", parent.ReplaceInvalidDatesWithNull);
			options.ReplicateStartDate = GetString(contextLists, "ReplicateStartDate", parent.ReplicateStartDate);
			options.ReplicateEndDate = GetString(contextLists, "ReplicateEndDate", parent.ReplicateEndDate);
			options.ReplicateIgnoreDeletedErrors = GetBool(contextLists, new string[] { "ReplicateIgnoreDeletedErrors", "IgnoreDeletedErrors" }, parent.ReplicateIgnoreDeletedErrors);
			// "StartInterval" and "StartIntervalUnit" are alternative spellings that are read only
			// when the "Replicate..." names are missing.
			options.ReplicateInterval = GetInt(contextLists, new string[] { "ReplicateInterval", "StartInterval" }, parent.ReplicateInterval);
			options.ReplicateIntervalUnit = GetString(contextLists, new string[] { "ReplicateIntervalUnit", "StartIntervalUnit" }, parent.ReplicateIntervalUnit);
			options.SkipDeleted = GetBool(contextLists, new string[] { "SkipDeleted", "ArchiveMode" }, parent.SkipDeleted);
			options.StoresUpperCaseIdentifiers = GetBool(contextLists, new string[] { "StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers" }, parent.StoresUpperCaseIdentifiers);
			options.StoresLowerCaseIdentifiers = GetBool(contextLists, new string[] { "StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers" }, parent.StoresLowerCaseIdentifiers);
			options.TransactionSize = GetInt(contextLists, "TransactionSize", parent.TransactionSize);
			options.UpgradeOnly = GetBool(contextLists, new string[] { "UpgradeOnly" }, parent.UpgradeOnly);
			options.TruncateTableData = GetBool(contextLists, new string[] { "WithTruncate", "TruncateTableData" }, parent.TruncateTableData);
			options.StoreGMTDateTime = GetBool(contextLists, new string[] { "StoreGMTDateTime" }, parent.StoreGMTDateTime);
			options.DisableBackup = GetBool(contextLists, new string[] { "DisableBackup" }, parent.DisableBackup);
			options.LongTextSize = GetInt(contextLists, new string[] { "LongTextSize" }, parent.LongTextSize);
			options.TempTableSuffix = GetString(contextLists, "TempTableSuffix", parent.TempTableSuffix);
			options.TreatWarningAsError = GetList(contextLists, new string[] { "TreatWarningAsError" }, parent.TreatWarningAsError);
			options.TableNamePrefix = GetString(contextLists, "TableNamePrefix", parent.TableNamePrefix);
			options.CustomizedDatetimeFormat = GetString(contextLists, "CustomizedDatetimeFormat", parent.CustomizedDatetimeFormat);
			options.Culture = GetString(contextLists, "Culture", parent.Culture);
			options.StatusIdentifier = GetString(contextLists, "StatusIdentifier", parent.StatusIdentifier);
			options.DeletionBehavior = GetString(contextLists, "DeletionBehavior", parent.DeletionBehavior);
			options.UseSourceSchemaInMerge = GetBool(contextLists, new string[] { "UseSourceSchemaInMerge" }, parent.UseSourceSchemaInMerge);
			options.IncrementalCheckColumns = GetList(contextLists, new string[] { "IncrementalCheckColumns" }, parent.IncrementalCheckColumns);
			options.ClockSkewInterval = GetInt(contextLists, "ClockSkewInterval", parent.ClockSkewInterval);
			options.MergeWithSourceKey = GetString(contextLists, "MergeWithSourceKey", parent.MergeWithSourceKey);
			options.CreateWithoutPrimaryKey = GetString(contextLists, "CreateWithoutPrimaryKey", parent.CreateWithoutPrimaryKey);
			// These flags depend only on the text found under either spelling, passed through
			// Lc.hh. They do not depend on the boolean value that was parsed for that text.
			options.UpperCaseIdentifiersSet = !Lc.hh(GetString(contextLists, new string[] { "StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers" }, null));
			options.LowerCaseIdentifiersSet = !Lc.hh(GetString(contextLists, new string[] { "StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers" }, null));
			// Same keys as TransactionSize and BatchSize above, so a supplied value sets both
			// fields of each pair.
			options.TransactionBatchSize = GetInt(contextLists, "TransactionSize", parent.TransactionBatchSize);
			options.InsertBatchSize = GetInt(contextLists, "BatchSize", parent.InsertBatchSize);
			options.UseTempTable = GetBool(contextLists, new string[] { "UseTempTable" }, parent.UseTempTable);
			options.EnforcePrimaryKeys = GetBool(contextLists, "EnforcePrimaryKeys", parent.EnforcePrimaryKeys);
			options.AutoCommit = GetBool(contextLists, "AutoCommit", parent.AutoCommit);
			options.ConvertDateToDateTime = GetBool(contextLists, "ConvertDateToDateTime", parent.ConvertDateToDateTime);
			// OnModified and Mask are looked up among the connection-level keys, not inside the
			// option list.
			options.OnModified = GetString(connectionLists, "OnModified", parent.OnModified);
			options.Mask = GetString(connectionLists, "Mask", parent.Mask);
			options.TransferMode = GetString(contextLists, "TransferMode", parent.TransferMode);
			options.EnableDuplicateProtection = GetBool(contextLists, new string[] { "EnableDuplicateProtection" }, parent.EnableDuplicateProtection);
			options.ReplicationType = GetString(contextLists, "ReplicationType", parent.ReplicationType);
			// The fallback here is "" rather than the parent's value, so a LogicalReplicationSlot
			// is not inherited from the parent options.
			options.LogicalReplicationSlot = GetString(contextLists, "LogicalReplicationSlot", "");
			options.HistoryMode = GetBool(contextLists, "HistoryMode", parent.HistoryMode);
			return options;
		}

		/// <summary>
		/// Returns a string representation of the object.
		/// </summary>
		/// <returns>
		/// A <see cref="string"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Builds an option list that uses the form ParseOptionList reads. A bare name stands
			// for true, and booleans that default to true are written either bare or as "=False".
			// Booleans that default to false appear only when set, numbers are skipped at -1, and
			// strings are skipped when they fail the Lc.hh check.
			Uhg builder;
			int index;
			string result;
			builder = new Uhg();
			// ColumnNameIncludeVowels, AlterSchema, BytesPerCharacter and ContinueOnError are
			// always written, whatever their value.
			builder.FT("ColumnNameIncludeVowels").FT(this.ColumnNameIncludeVowels ? "" : "=False").FT(",");
			builder.FT("AlterSchema").FT(AlterSchema ? "" : "=False").FT(",");
			builder.FT("BytesPerCharacter").FT("=").FT(BytesPerCharacter).FT(",");
			if (SkipDeleted) {
				builder.FT("SkipDeleted").FT(",");
			}
			if (this.AutoTruncateStrings) {
				builder.FT("AutoTruncateStrings").FT(",");
			}
			if (this.TruncateTableData) {
				builder.FT("TruncateTableData").FT(",");
			}
			if (this.ContinueOnError) {
				builder.FT("ContinueOnError").FT(",");
			}
			else {
				builder.FT("ContinueOnError").FT("=False").FT(",");
			}
			if (ReplaceInvalidDatesWithNull) {
				builder.FT("ReplaceInvalidDatesWithNull").FT(",");
			}
			if (DropExisting) {
				builder.FT("DropExisting").FT(",");
			}
			if (StoresUpperCaseIdentifiers) {
				builder.FT("StoresUpperCaseIdentifiers").FT(",");
			}
			if (StoresLowerCaseIdentifiers) {
				builder.FT("StoresLowerCaseIdentifiers").FT(",");
			}
			if (ColumnNameMaxSize != -1) {
				builder.FT("ColumnNameMaxSize").FT("=").FT(ColumnNameMaxSize).FT(",");
			}
			// ReplicateInterval defaults to 180, not -1, so it is normally written.
			if (ReplicateInterval != -1) {
				builder.FT("ReplicateInterval").FT("=").FT(ReplicateInterval).FT(",");
			}
			if (!Lc.hh(ReplicateIntervalUnit)) {
				builder.FT("ReplicateIntervalUnit").FT("=").FT(ReplicateIntervalUnit).FT(",");
			}
			if (TransactionSize != -1) {
				builder.FT("TransactionSize").FT("=").FT(TransactionSize).FT(",");
			}
			if (BatchSize != -1) {
				builder.FT("BatchSize").FT("=").FT(BatchSize).FT(",");
			}
			if (CommandTimeout != -1) {
				builder.FT("CommandTimeout").FT("=").FT(CommandTimeout).FT(",");
			}
			if (ConvertDateToDateTime) {
				builder.FT("ConvertDateToDateTime").FT(",");
			}
			if (!Lc.hh(ReplicateStartDate)) {
				builder.FT("ReplicateStartDate").FT("=").FT(ReplicateStartDate).FT(",");
			}
			if (!Lc.hh(ReplicateEndDate)) {
				builder.FT("ReplicateEndDate").FT("=").FT(ReplicateEndDate).FT(",");
			}
			if (StoreGMTDateTime) {
				builder.FT("StoreGMTDateTime").FT(",");
			}
			if (DisableBackup) {
				builder.FT("DisableBackup").FT(",");
			}
			if (LongTextSize != -1) {
				builder.FT("LongTextSize").FT("=").FT(LongTextSize).FT(",");
			}
			if (IgnorePartialReplicate) {
				builder.FT("IgnorePartialReplicate").FT(",");
			}
			if (this.IgnoreUsingStatusTable) {
				builder.FT("IgnoreUsingStatusTable").FT(",");
			}
			if (UpgradeOnly) {
				builder.FT("UpgradeOnly").FT(",");
			}
			if (!Lc.hh(TempTableSuffix)) {
				builder.FT("TempTableSuffix").FT("=").FT(TempTableSuffix).FT(",");
			}
			if (!Lc.hh(TableNamePrefix)) {
				builder.FT("TableNamePrefix").FT("=").FT(TableNamePrefix).FT(",");
			}
			if (TreatWarningAsError != null) {
				// List values are joined with commas inside one pair of double quotes. For
				// example, ["a", "b"] gives TreatWarningAsError="a,b".
				builder.FT("TreatWarningAsError").FT("=\"");
				for (index = 0; index < TreatWarningAsError.Length; index++) {
					if (index == TreatWarningAsError.Length - 1) {
						builder.FT(TreatWarningAsError[index]);
					}
					else {
						builder.FT(TreatWarningAsError[index]).FT(",");
					}
				}
				builder.FT("\"").FT(",");
			}
			if (MergeAlways) {
				builder.FT("MergeAlways").FT("=").FT(MergeAlways).FT(",");
			}
			if (!Lc.hh(CustomizedDatetimeFormat)) {
				builder.FT("CustomizedDatetimeFormat").FT("=").FT(CustomizedDatetimeFormat).FT(",");
			}
			if (!Lc.hh(Culture)) {
				builder.FT("Culture").FT("=").FT(Culture).FT(",");
			}
			if (!Lc.hh(StatusIdentifier)) {
				builder.FT("StatusIdentifier").FT("=").FT(StatusIdentifier).FT(",");
			}
			if (!Lc.hh(DeletionBehavior)) {
				builder.FT("DeletionBehavior").FT("=").FT(DeletionBehavior).FT(",");
			}
			if (UseSourceSchemaInMerge) {
				builder.FT("UseSourceSchemaInMerge").FT("=").FT(UseSourceSchemaInMerge).FT(",");
			}
			if (IncrementalCheckColumns != null) {
				builder.FT("IncrementalCheckColumns").FT("=\"");
				for (index = 0; index < IncrementalCheckColumns.Length; index++) {
					if (index == IncrementalCheckColumns.Length - 1) {
						builder.FT(IncrementalCheckColumns[index]);
					}
					else {
						builder.FT(IncrementalCheckColumns[index]).FT(",");
					}
				}
				builder.FT("\"").FT(",");
			}
			if (!Lc.hh(TransferMode)) {
				builder.FT("TransferMode").FT("=").FT(TransferMode).FT(",");
			}
			// EnableDuplicateProtection defaults to true, so it is written only when it has been
			// turned off.
			if (!EnableDuplicateProtection) {
				builder.FT("EnableDuplicateProtection").FT("=").FT(EnableDuplicateProtection).FT(",");
			}
			if (!Lc.hh(ReplicationType)) {
				builder.FT("ReplicationType").FT("=").FT(ReplicationType).FT(",");
			}
			if (!Lc.hh(LogicalReplicationSlot)) {
				builder.FT("LogicalReplicationSlot").FT("=").FT(LogicalReplicationSlot).FT(",");
			}
			// ClockSkewInterval is written only when positive, so 0 and negative values are both
			// left out.
			if (ClockSkewInterval > 0) {
				builder.FT("ClockSkewInterval").FT("=").FT(ClockSkewInterval).FT(",");
			}
			if (!Lc.hh(MergeWithSourceKey)) {
				builder.FT("MergeWithSourceKey").FT("=").FT(MergeWithSourceKey).FT(",");
			}
			if (!Lc.hh(CreateWithoutPrimaryKey)) {
				builder.FT("CreateWithoutPrimaryKey").FT("=").FT(CreateWithoutPrimaryKey).FT(",");
			}
			if (HistoryMode) {
				builder.FT("HistoryMode").FT("=").FT(HistoryMode).FT(",");
			}
			// UseTempTable is written unconditionally as the last entry.
			builder.FT("UseTempTable").FT("=").FT(UseTempTable).FT(",");
			// Every entry, including the unconditional UseTempTable entry, ends with a comma, so
			// this branch is taken on every call.
			if (builder.ToString().EndsWith(",")) {
				builder.Q(builder.p() - 1, builder.p());
			}
			result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Parses the connection string and adds its key/value pairs to the options.
		/// </summary>
		/// <param name="input">semicolon separated key/value pairs of the connection.</param>
		/// <param name="options">the options to add to; keys already present are kept.</param>
		private static void ParseConnectionString(string input, UTF<string, string> options)
		{
			// Appends into the map it is given instead of replacing entries, so the first value
			// seen for a key is kept across recursion as well.
			KX pair;
			string key;
			Ke parser = new Ke(input);
			while ((pair = parser.O()) != null)
			{
				key = pair.K;
				// Pairs with no key are skipped instead of being stored.
				if (key == null)
				{
					continue;
				}
				// The value of an "other" entry is itself parsed as a connection string, and its
				// pairs are merged into the same map. Any pair that comes earlier keeps
				// precedence.
				if (key.Equals("other"))
				{
					ParseConnectionString(pair.r, options);
				}
				else if (!options.ContainsKey(key))
				{
					// A key given without a value is stored as "" so the map never holds null.
					options.ik(key, (pair.r != null) ? (pair.r) : "");
				}
			}
		}

		/// <summary>
		/// Parses a comma separated option list and adds its key/value pairs to the options.
		/// </summary>
		/// <param name="input">comma separated options; an option without a value is "true".</param>
		/// <param name="options">the options to add to; keys already present are kept.</param>
		public static void ParseOptionList(string input, UTF<string, string> options)
		{
			Ke parser;
			KX pair;
			string key;
			string value;
			parser = new Ke(input);
			parser.J(',');
			parser.h(true);
			while ((pair = parser.O()) != null)
			{
				if (pair.K == null)
				{
					continue;
				}
				key = pair.K;
				// An option given without a value counts as "true", so "SkipDeleted" on its own is
				// the same as "SkipDeleted=true".
				value = (pair.r != null) ? pair.r : "true";
				// The first occurrence of a key wins. The value is passed through Lc.hs before it
				// is stored.
				if (!options.ContainsKey(key))
				{
					options.ik(key, Lc.hs(value));
				}
			}
		}

		/// <summary>
		/// A null from GetString means no map holds the key, so the default is returned without
		/// calling Lc.MN. A value that is present is converted by Lc.MN, with the default as its
		/// second argument.
		/// </summary>
		private static bool GetBool(geN<UTF<string, string>> lists, string name, bool defaultValue)
		{
			string value;
			bool result;
			value = GetString(lists, name, (string) null);
			if (value != null) {
				result = Lc.MN(value, defaultValue);
			}
			else {
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// Names are tried in order, and the first one found anywhere ends the search. If none is
		/// found, the default is returned.
		/// </summary>
		private static bool GetBool(geN<UTF<string, string>> lists, string[] names, bool defaultValue)
		{
			string value;
			foreach (string name in names) {
				value = GetString(lists, name, (string) null);
				if (value != null) {
					return Lc.MN(value, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Same lookup as GetBool, with Lc.MY converting the found text and receiving the default
		/// as its second argument.
		/// </summary>
		private static int GetInt(geN<UTF<string, string>> lists, string name, int defaultValue)
		{
			string value;
			int result;
			value = GetString(lists, name, (string) null);
			if (value != null) {
				result = Lc.MY(value, defaultValue);
			}
			else {
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// The first name found ends the search, even when its value is later turned into the
		/// default by Lc.MY.
		/// </summary>
		private static int GetInt(geN<UTF<string, string>> lists, string[] names, int defaultValue)
		{
			string value;
			foreach (string name in names) {
				value = GetString(lists, name, (string) null);
				if (value != null) {
					return Lc.MY(value, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Searches the maps in list order using the lowercased name and stops at the first map
		/// that contains the key, even when its value is an empty string. Example: if
		/// componentProperties holds "batchsize"="500" and the option list holds BatchSize=200, the
		/// result is "500".
		/// </summary>
		private static string GetString(geN<UTF<string, string>> lists, string name, string defaultValue)
		{
			string toLower;
			string value;
			int index;
			int count;
			UTF<string, string> map;
			toLower = name.ToLower();
			value = null;
			count = lists.DE();
			for (index = 0; index < count; index++)
			{
				map = lists.oH(index);
				if (map.ContainsKey(toLower))
				{
					value = map.Nk(toLower);
					break;
				}
			}
			return (value != null) ? value : defaultValue;
		}

		/// <summary>
		/// Unlike the single-name version, a value that is found is passed through Lc.MU together
		/// with the default before it is returned.
		/// </summary>
		private static string GetString(geN<UTF<string, string>> lists, string[] names, string defaultValue)
		{
			string value;
			foreach (string name in names) {
				value = GetString(lists, name, (string) null);
				if (value != null) {
					return Lc.MU(value, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Finds the value the same way GetString does, then trims it, splits it with Lc.RK on ","
		/// and trims each piece. The default is returned only when no map holds the key.
		/// </summary>
		private static string[] GetList(geN<UTF<string, string>> lists, string name, string[] defaultValue)
		{
			string toLower;
			string value;
			int index;
			int count;
			UTF<string, string> map;
			string[] items;
			toLower = name.ToLower();
			value = null;
			count = lists.DE();
			for (index = 0; index < count; index++)
			{
				map = lists.oH(index);
				if (map.ContainsKey(toLower))
				{
					value = map.Nk(toLower);
					break;
				}
			}
			items = null;
			if (value != null)
			{
				items = Lc.RK(value.Trim(), ",");
				for (index = 0; index < items.Length; index++)
				{
					items[index] = items[index].Trim();
				}
			}
			return (items != null) ? items : defaultValue;
		}

		/// <summary>
		/// Each name is tried in order, and the first name that yields a non-null array is
		/// returned.
		/// </summary>
		private static string[] GetList(geN<UTF<string, string>> lists, string[] names, string[] defaultValue)
		{
			string[] items;
			foreach (string name in names)
			{
				items = GetList(lists, name, (string[]) null);
				if (items != null) {
					return items;
				}
			}
			return defaultValue;
		}
	}
}
