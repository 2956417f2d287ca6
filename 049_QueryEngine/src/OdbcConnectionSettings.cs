/*
 * Holds per-connection driver options as typed fields and fills them from three sources:
 * name/value text through ApplySetting, raw native buffers keyed by numeric id through ReadField,
 * and defaults from the constructor or Reset. DescribeField turns the same ids back into
 * BindingEntry values, so an id added to ReadField needs a matching case in DescribeField.
 * ParseInt and ParseBool parse text and fall back to a per-setting default on null or unparseable
 * input. Static state adds host-specific behaviour: the static constructor sets IsExcelHost from
 * the process name, and HostApproved lets Reset switch two type mappings.
 */
using System;

namespace QueryEngine
{
	internal sealed class OdbcConnectionSettings
	{
		/// <summary>
		/// Each setting has two accepted spellings: an uppercase keyword with spaces and a
		/// camel-case name. ApplySetting compares both against the uppercased input.
		/// </summary>
		public static string LimitKeySizeKeyword = "LIMIT KEY SIZE";
		public static string MaximumColumnSizeKeyword = "MAXIMUM COLUMN SIZE";
		public static string QueryCacheKeyword = "QUERY CACHE";
		public static string MapToLongVarcharKeyword = "MAP TO LONG VARCHAR";
		public static string MapToWvarcharKeyword = "MAP TO WVARCHAR";
		public static string MapToIntKeyword = "MAP TO INT";
		public static string MapBigintToVarcharKeyword = "MAP BIGINT TO VARCHAR";
		public static string ReturnPersistKeyword = "RETURN PERSIST";
		public static string ClientCultureKeyword = "CLIENT CULTURE";
		public static string IgnoreSchemaKeyword = "IGNORE SCHEMA";
		public static string ExecuteStoredProcForSchemaKeyword = "EXECUTE STORED PROC FOR SCHEMA";
		public static string MaxLogFileSizeKeyword = "MAX LOG FILE SIZE";
		public static string LimitKeySizeName = "LimitKeySize";
		public static string MaximumColumnSizeName = "MaximumColumnSize";
		public static string QueryCacheName = "QueryCache";
		public static string MapToLongVarcharName = "MapToLongVarchar";
		public static string MapToWvarcharName = "MapToWVarchar";
		public static string MapToIntName = "MapToInt";
		public static string MapBigintToVarcharName = "MapBigintToVarchar";
		public static string ReturnPersistName = "ReturnPersist";
		public static string ClientCultureName = "ClientCulture";
		public static string IgnoreSchemaName = "IgnoreSchema";
		public static string ExecuteStoredProcForSchemaName = "ExecuteStoredProcForSchema";
		public static string MaxLogFileSizeName = "MaxLogFileSize";
		public static int DefaultLongVarcharSize = 60;
		/// <summary>
		/// Tri-state flag read only by Reset, which changes the mappings only when it is exactly
		/// true; null and false behave the same.
		/// </summary>
		public static bool? HostApproved = null;
		public static bool IsExcelHost = false;
		/// <summary>
		/// The Sql* and MSAccessLinkedMode settings below can be set only through ApplySetting,
		/// except MSAccessLinkedMode, which also has a ReadField id.
		/// </summary>
		public static string MSAccessLinkedModeKeyword = "MSACCESS LINKED MODE";
		public static string SqlCatalogUsageKeyword = "SQL CATALOG USAGE";
		public static string SqlSchemaUsageKeyword = "SQL SCHEMA USAGE";
		public static string SqlSchemaTermKeyword = "SQL SCHEMA TERM";
		public static string EncryptionAlgorithmKeyword = "ENCRYPTION ALGORITHM";
		public static string SqlQuoteCharacterKeyword = "SQL QUOTE CHARACTER";
		public static string SqlFetchDirectionKeyword = "SQL FETCH DIRECTION";
		public static string SqlMaxTableNameLenKeyword = "SQL MAX TABLE NAME LEN";
		public static string SqlMaxColumnNameLenKeyword = "SQL MAX COLUMN NAME LEN";
		public static string MSAccessLinkedModeName = "MSAccessLinkedMode";
		public static string SqlCatalogUsageName = "SqlCatalogUsage";
		public static string SqlSchemaUsageName = "SqlSchemaUsage";
		public static string SqlSchemaTermName = "SqlSchemaTerm";
		public static string EncryptionAlgorithmName = "EncryptionAlgorithm";
		public static string SqlQuoteCharacterName = "SqlQuoteCharacter";
		public static string SqlFetchDirectionName = "SqlFetchDirection";
		public static string SqlMaxTableNameLenName = "SqlMaxTableNameLen";
		public static string SqlMaxColumnNameLenName = "SqlMaxColumnNameLen";

		private int limitKeySize;
		private int maximumColumnSize;
		private int queryCache;
		private int maxLongVarcharSize;
		private bool mapToWvarchar;
		private bool mapToInt;
		private bool mapBigintToVarchar;
		private bool returnPersist;
		private string clientCulture;
		private bool ignoreSchema;
		private bool executeStoredProcForSchema;
		private string maxLogFileSize;
		/// <summary>
		/// Nullable fields stay null until a value is applied, so null means "never set".
		/// DescribeField reports a null msAccessLinkedMode as 0.
		/// </summary>
		private bool? msAccessLinkedMode;
		private int? sqlCatalogUsage;
		private int? sqlSchemaUsage;
		private string sqlSchemaTerm;
		private string encryptionAlgorithm;
		private string sqlQuoteCharacter;
		private int? sqlFetchDirection;
		private int? sqlMaxTableNameLen;
		private int? sqlMaxColumnNameLen;

		/// <summary>
		/// Runs once, before first use of the type. ApplicationName is compared case-insensitively
		/// against two host executable names; a null name matches neither and leaves IsExcelHost
		/// false.
		/// </summary>
		static OdbcConnectionSettings()
		{
			string applicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
			if ("EXCEL.EXE".Equals(applicationName, StringComparison.InvariantCultureIgnoreCase) || "Microsoft.Mashup.Container.Loader.exe".Equals(applicationName, StringComparison.InvariantCultureIgnoreCase))
			{
				IsExcelHost = true;
			}
		}

		public OdbcConnectionSettings()
		{
			limitKeySize = 0;
			maximumColumnSize = 0;
			// -1 is the starting value for queryCache and maxLongVarcharSize, unlike the 0 or 60
			// that ApplySetting falls back to on bad text.
			queryCache = -1;
			maxLongVarcharSize = -1;
			mapToWvarchar = true;
			mapToInt = false;
			mapBigintToVarchar = false;
			returnPersist = true;
			ignoreSchema = false;
			executeStoredProcForSchema = false;
			maxLogFileSize = null;
			clientCulture = null;
			sqlCatalogUsage = null;
			sqlSchemaUsage = null;
			sqlSchemaTerm = "schema";
			sqlQuoteCharacter = null;
			msAccessLinkedMode = null;
		}

		/// <summary>
		/// Restores defaults, but the two key/column sizes come from the connection builder's own
		/// property defaults instead of a fixed 0. Fields not assigned here, such as
		/// maxLogFileSize, msAccessLinkedMode and the Sql* values, keep their current values.
		/// </summary>
		public void Reset()
		{
			limitKeySize = GetBuilderDefaultInt(LimitKeySizeName, 0);
			maximumColumnSize = GetBuilderDefaultInt(MaximumColumnSizeName, 0);
			queryCache = -1;
			maxLongVarcharSize = -1;
			mapToWvarchar = true;
			mapToInt = false;
			mapBigintToVarchar = false;
			returnPersist = true;
			ignoreSchema = false;
			executeStoredProcForSchema = false;
			clientCulture = null;
			sqlSchemaTerm = "schema";
			sqlQuoteCharacter = null;
			// The overrides must come after the default assignments above, or those assignments
			// would undo them.
			if (HostApproved == true)
			{
				SetMapToWvarchar(false);
				SetMapBigintToVarchar(true);
			}
		}

		public int GetLimitKeySize()
		{
			return limitKeySize;
		}

		public int GetMaximumColumnSize()
		{
			return maximumColumnSize;
		}

		public int GetQueryCache()
		{
			return queryCache;
		}

		public int GetMaxLongVarcharSize()
		{
			return maxLongVarcharSize;
		}

		public bool GetMapToWvarchar()
		{
			return mapToWvarchar;
		}

		public void SetMapToWvarchar(bool value)
		{
			mapToWvarchar = value;
		}

		public bool GetMapToInt()
		{
			return mapToInt;
		}

		public bool GetMapBigintToVarchar()
		{
			return mapBigintToVarchar;
		}

		public void SetMapBigintToVarchar(bool value)
		{
			mapBigintToVarchar = value;
		}

		public bool GetReturnPersist()
		{
			return returnPersist;
		}

		public bool GetIgnoreSchema()
		{
			return ignoreSchema;
		}

		public bool GetExecuteStoredProcForSchema()
		{
			return executeStoredProcForSchema;
		}

		public string GetMaxLogFileSize()
		{
			return maxLogFileSize;
		}

		public string GetClientCulture()
		{
			return clientCulture;
		}

		public bool? GetMSAccessLinkedMode()
		{
			return msAccessLinkedMode;
		}

		public void SetMSAccessLinkedMode(bool? value)
		{
			msAccessLinkedMode = value;
		}

		public int? GetSqlCatalogUsage()
		{
			return sqlCatalogUsage;
		}

		public int? GetSqlSchemaUsage()
		{
			return sqlSchemaUsage;
		}

		public string GetSqlSchemaTerm()
		{
			return sqlSchemaTerm;
		}

		public string GetEncryptionAlgorithm()
		{
			return encryptionAlgorithm;
		}

		public string GetSqlQuoteCharacter()
		{
			return sqlQuoteCharacter;
		}

		public int? GetSqlFetchDirection()
		{
			return sqlFetchDirection;
		}

		public int? GetSqlMaxTableNameLen()
		{
			return sqlMaxTableNameLen;
		}

		public int? GetSqlMaxColumnNameLen()
		{
			return sqlMaxColumnNameLen;
		}

		/// <summary>
		/// Returns true when the name matched a setting and false otherwise, leaving state
		/// unchanged. The match ignores case because name is uppercased first, e.g. "limitkeysize"
		/// becomes "LIMITKEYSIZE" and equals LimitKeySizeName.ToUpper(). A null name throws on
		/// ToUpper. The first matching branch wins and returns immediately.
		/// </summary>
		public bool ApplySetting(string name, string value)
		{
			name = name.ToUpper();
			if (LimitKeySizeKeyword.Equals(name) || LimitKeySizeName.ToUpper().Equals(name))
			{
				limitKeySize = ParseInt(value, 0);
				return true;
			}
			if (MaximumColumnSizeKeyword.Equals(name) || MaximumColumnSizeName.ToUpper().Equals(name))
			{
				maximumColumnSize = ParseInt(value, 0);
				return true;
			}
			if (QueryCacheKeyword.Equals(name) || QueryCacheName.ToUpper().Equals(name))
			{
				queryCache = ParseInt(value, -1);
				return true;
			}
			if (MapToLongVarcharKeyword.Equals(name) || MapToLongVarcharName.ToUpper().Equals(name))
			{
				// Unparseable text gives 60 here, not -1 as in the constructor.
				maxLongVarcharSize = ParseInt(value, 60);
				return true;
			}
			if (MapToWvarcharKeyword.Equals(name) || MapToWvarcharName.ToUpper().Equals(name))
			{
				mapToWvarchar = ParseBool(value, true);
				return true;
			}
			if (MapToIntKeyword.Equals(name) || MapToIntName.ToUpper().Equals(name))
			{
				mapToInt = ParseBool(value, false);
				return true;
			}
			if (MapBigintToVarcharKeyword.Equals(name) || MapBigintToVarcharName.ToUpper().Equals(name))
			{
				mapBigintToVarchar = ParseBool(value, false);
				return true;
			}
			if (ReturnPersistKeyword.Equals(name) || ReturnPersistName.ToUpper().Equals(name))
			{
				returnPersist = ParseBool(value, true);
				return true;
			}
			if (IgnoreSchemaKeyword.Equals(name) || IgnoreSchemaName.ToUpper().Equals(name))
			{
				ignoreSchema = ParseBool(value, true);
				return true;
			}
			if (ExecuteStoredProcForSchemaKeyword.Equals(name) || ExecuteStoredProcForSchemaName.ToUpper().Equals(name))
			{
				executeStoredProcForSchema = ParseBool(value, true);
				return true;
			}
			if (MaxLogFileSizeKeyword.Equals(name) || MaxLogFileSizeName.ToUpper().Equals(name))
			{
				// String settings other than EncryptionAlgorithm and SqlQuoteCharacter store value
				// as given, including null.
				maxLogFileSize = value;
				return true;
			}
			if (ClientCultureKeyword.Equals(name) || ClientCultureName.ToUpper().Equals(name))
			{
				clientCulture = value;
				return true;
			}
			if (MSAccessLinkedModeKeyword.Equals(name) || MSAccessLinkedModeName.ToUpper().Equals(name))
			{
				msAccessLinkedMode = ParseBool(value, true);
				return true;
			}
			if (SqlCatalogUsageKeyword.Equals(name) || SqlCatalogUsageName.ToUpper().Equals(name))
			{
				sqlCatalogUsage = ParseInt(value, 0);
				return true;
			}
			if (SqlSchemaUsageKeyword.Equals(name) || SqlSchemaUsageName.ToUpper().Equals(name))
			{
				sqlSchemaUsage = ParseInt(value, 0);
				return true;
			}
			if (SqlSchemaTermKeyword.Equals(name) || SqlSchemaTermName.ToUpper().Equals(name))
			{
				sqlSchemaTerm = value;
				return true;
			}
			if (EncryptionAlgorithmKeyword.Equals(name) || EncryptionAlgorithmName.ToUpper().Equals(name))
			{
				// Trim needs a non-null value, so null input for this setting throws instead of
				// storing null.
				encryptionAlgorithm = value.Trim();
				return true;
			}
			if (SqlQuoteCharacterKeyword.Equals(name) || SqlQuoteCharacterName.ToUpper().Equals(name))
			{
				sqlQuoteCharacter = value.Trim();
				return true;
			}
			if (SqlFetchDirectionKeyword.Equals(name) || SqlFetchDirectionName.ToUpper().Equals(name))
			{
				sqlFetchDirection = ParseInt(value, 0);
				return true;
			}
			if (SqlMaxTableNameLenKeyword.Equals(name) || SqlMaxTableNameLenName.ToUpper().Equals(name))
			{
				sqlMaxTableNameLen = ParseInt(value, 0);
				return true;
			}
			if (SqlMaxColumnNameLenKeyword.Equals(name) || SqlMaxColumnNameLenName.ToUpper().Equals(name))
			{
				sqlMaxColumnNameLen = ParseInt(value, 0);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets one field from native memory chosen by id and returns whether the id was handled.
		/// Integer ids read an Int32 from buffer. Boolean ids are true only when that Int32 is
		/// exactly 1, so 2 reads as false. Unknown ids return false and change nothing.
		/// </summary>
		public bool ReadField(long id, IntPtr buffer, int length)
		{
			string text;
			switch (id)
			{
			case 20001L:
				limitKeySize = NativeMarshal.PointerToInt32(buffer);
				return true;
			case 20002L:
				maximumColumnSize = NativeMarshal.PointerToInt32(buffer);
				return true;
			case 20003L:
				queryCache = NativeMarshal.PointerToInt32(buffer);
				return true;
			case 20004L:
				maxLongVarcharSize = NativeMarshal.PointerToInt32(buffer);
				return true;
			case 20005L:
				mapToWvarchar = NativeMarshal.PointerToInt32(buffer) == 1;
				return true;
			case 20006L:
				// The string read counts as successful only when ReadStringWithLength returns
				// null. Any other result returns false and keeps the old clientCulture. The length
				// argument passes through unchanged.
				if (NativeMarshal.ReadStringWithLength(buffer, 0, -3, true, out text, length) == null)
				{
					clientCulture = text;
					return true;
				}
				return false;
			case 20007L:
				mapToInt = NativeMarshal.PointerToInt32(buffer) == 1;
				return true;
			case 20008L:
				returnPersist = NativeMarshal.PointerToInt32(buffer) == 1;
				return true;
			case 21001L:
				ignoreSchema = NativeMarshal.PointerToInt32(buffer) == 1;
				return true;
			case 21002L:
				executeStoredProcForSchema = NativeMarshal.PointerToInt32(buffer) == 1;
				return true;
			case 21003L:
				if (NativeMarshal.ReadStringWithLength(buffer, 0, -3, true, out text, length) == null)
				{
					maxLogFileSize = text;
					return true;
				}
				return false;
			case 21004L:
				msAccessLinkedMode = NativeMarshal.PointerToInt32(buffer) == 1;
				return true;
			case 21005L:
				if (NativeMarshal.ReadStringWithLength(buffer, 0, -3, true, out text, length) == null)
				{
					encryptionAlgorithm = text.Trim();
					return true;
				}
				return false;
			default:
				return false;
			}
		}

		/// <summary>
		/// Mirrors ReadField for the same ids. Booleans are encoded as 1/0 integers, which
		/// ReadField reads back as equal values. Unknown ids return null, so callers must check for
		/// it.
		/// </summary>
		public BindingEntry DescribeField(long id)
		{
			switch (id)
			{
			case 20001L:
				return new BindingEntry((int)id, ValueKind.Integer, limitKeySize);
			case 20002L:
				return new BindingEntry((int)id, ValueKind.Integer, maximumColumnSize);
			case 20003L:
				return new BindingEntry((int)id, ValueKind.Integer, queryCache);
			case 20004L:
				return new BindingEntry((int)id, ValueKind.Integer, maxLongVarcharSize);
			case 20005L:
				return new BindingEntry((int)id, ValueKind.Integer, mapToWvarchar ? 1 : 0);
			case 20006L:
				return new BindingEntry((int)id, ValueKind.String, clientCulture);
			case 20007L:
				return new BindingEntry((int)id, ValueKind.Integer, mapToInt ? 1 : 0);
			case 20008L:
				return new BindingEntry((int)id, ValueKind.Integer, returnPersist ? 1 : 0);
			case 21001L:
				return new BindingEntry((int)id, ValueKind.Integer, ignoreSchema ? 1 : 0);
			case 21002L:
				return new BindingEntry((int)id, ValueKind.Integer, executeStoredProcForSchema ? 1 : 0);
			case 21003L:
				return new BindingEntry((int)id, ValueKind.String, maxLogFileSize);
			case 21004L:
				return new BindingEntry((int)id, ValueKind.Integer, (!msAccessLinkedMode.HasValue || !msAccessLinkedMode.Value) ? 0 : 1);
			case 21005L:
				return new BindingEntry((int)id, ValueKind.String, encryptionAlgorithm);
			default:
				return null;
			}
		}

		/// <summary>
		/// Returns the parsed value, or defaultValue when text is null or Convert.ToInt32 throws.
		/// For example, "42" gives 42, while "abc" (FormatException) or "99999999999"
		/// (OverflowException) gives the default.
		/// </summary>
		private int ParseInt(string text, int defaultValue)
		{
			if (text != null)
			{
				try
				{
					return Convert.ToInt32(text);
				}
				catch
				{
				}
			}
			return 0 + defaultValue;
		}

		/// <summary>
		/// Returns true when StringUtil.Qn accepts "YES" and text. Otherwise Convert.ToBoolean
		/// accepts only "true" or "false" in any case. Null text, or text such as "1" that makes
		/// Convert.ToBoolean throw, yields defaultValue.
		/// </summary>
		private bool ParseBool(string text, bool defaultValue)
		{
			if (text != null)
			{
				try
				{
					if (StringUtil.Qn("YES", text))
					{
						return true;
					}
					return Convert.ToBoolean(text);
				}
				catch
				{
				}
			}
			return false | defaultValue;
		}

		/// <summary>
		/// Creates a new builder instance each call and reads the named property. A missing
		/// property, any exception, or a non-string property value yields defaultValue; in the last
		/// case that happens because the as cast gives null.
		/// </summary>
		private string GetBuilderDefault(string propertyName, string defaultValue)
		{
			try
			{
				object obj = Activator.CreateInstance(ProductSettings.ConnectionBuilderType);
				System.Reflection.PropertyInfo property = ProductSettings.ConnectionBuilderType.GetProperty(propertyName);
				if (property != null)
				{
					return property.GetValue(obj, new object[0]) as string;
				}
			}
			catch
			{
			}
			return defaultValue;
		}

		private int GetBuilderDefaultInt(string propertyName, int defaultValue)
		{
			// Passing null as the string default means any failure in GetBuilderDefault reaches
			// ParseInt as null, which then returns defaultValue.
			return ParseInt(GetBuilderDefault(propertyName, null), defaultValue);
		}
	}
}
