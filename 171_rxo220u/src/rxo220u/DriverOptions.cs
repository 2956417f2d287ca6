/*
 * Holds a set of driver settings that can be filled in two ways: from name/value strings, or from
 * numeric option codes that come with native pointers. Callers read the settings back through
 * getters, or through GetOption as ARS values keyed by the same codes. Static fields hold the
 * option names that the string SetOption matches and the property names that ReadDefault looks up
 * on R.V. The static constructor also records whether the host application name matches either of
 * two executable names. A new instance starts from the constructor's defaults. Reset restores most
 * of them, rereads two sizes from R.V, and then applies overrides when CompatibilityMode is true.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace rxo220u
{
	internal sealed class DriverOptions
	{
		/// <summary>
		/// Upper-case option names containing spaces. The string SetOption also accepts each name
		/// with the spaces removed, so both "LIMIT KEY SIZE" and "LIMITKEYSIZE" select the same
		/// option.
		/// </summary>
		public static string LimitKeySizeKey;
		public static string MaximumColumnSizeKey;
		public static string QueryCacheKey;
		public static string MapToLongVarcharKey;
		public static string MapToWVarcharKey;
		public static string MapToIntKey;
		public static string MapBigintToVarcharKey;
		public static string ReturnPersistKey;
		public static string ClientCultureKey;
		public static string IgnoreSchemaKey;
		public static string ExecuteStoredProcForSchemaKey;
		public static string MaxLogFileSizeKey;
		public static string MSAccessLinkedModeKey;
		public static string SqlCatalogUsageKey;
		public static string SqlSchemaUsageKey;
		public static string SqlSchemaTermKey;
		public static string EncryptionAlgorithmKey;
		public static string SqlQuoteCharacterKey;
		public static string SqlFetchDirectionKey;
		public static string SqlMaxTableNameLenKey;
		public static string SqlMaxColumnNameLenKey;
		/// <summary>
		/// Property names that ReadDefault looks up by reflection on R.V. Reset reads only
		/// LimitKeySizeProperty and MaximumColumnSizeProperty this way.
		/// </summary>
		public static string LimitKeySizeProperty;
		public static string MaximumColumnSizeProperty;
		public static string QueryCacheProperty;
		public static string MapToLongVarcharProperty;
		public static string MapToWVarcharProperty;
		public static string MapToIntProperty;
		public static string MapBigintToVarcharProperty;
		public static string ReturnPersistProperty;
		public static string ClientCultureProperty;
		public static string IgnoreSchemaProperty;
		public static string ExecuteStoredProcForSchemaProperty;
		public static string MaxLogFileSizeProperty;
		public static string MSAccessLinkedModeProperty;
		public static string SqlCatalogUsageProperty;
		public static string SqlSchemaUsageProperty;
		public static string SqlSchemaTermProperty;
		public static string EncryptionAlgorithmProperty;
		public static string SqlQuoteCharacterProperty;
		public static string SqlFetchDirectionProperty;
		public static string SqlMaxTableNameLenProperty;
		public static string SqlMaxColumnNameLenProperty;
		/// <summary>
		/// Set to 60 by the static constructor. The string SetOption uses the same number, 60, as
		/// its literal fallback for MAP TO LONG VARCHAR.
		/// </summary>
		public static int DefaultLongVarcharSize;
		/// <summary>
		/// Reset applies its overrides only when this holds true, so null and false have the same
		/// effect there.
		/// </summary>
		public static bool? CompatibilityMode;
		/// <summary>
		/// Set once by the static constructor and never cleared by this class.
		/// </summary>
		public static bool IsExcelHost;
		private int limitKeySize;
		private int maximumColumnSize;
		/// <summary>
		/// queryCache and mapToLongVarchar start at -1 in both the constructor and Reset. When the
		/// string SetOption cannot parse a value, it falls back to -1 for queryCache but to 60 for
		/// mapToLongVarchar.
		/// </summary>
		private int queryCache;
		private int mapToLongVarchar;
		private bool mapToWVarchar;
		private bool mapToInt;
		private bool mapBigintToVarchar;
		private bool returnPersist;
		private string clientCulture;
		private bool ignoreSchema;
		private bool executeStoredProcForSchema;
		private string maxLogFileSize;
		/// <summary>
		/// The nullable fields stay null until an option sets them, which lets callers tell a value
		/// that was never set from one that was.
		/// </summary>
		private bool? msAccessLinkedMode;
		private int? sqlCatalogUsage;
		private int? sqlSchemaUsage;
		private string sqlSchemaTerm;
		/// <summary>
		/// Neither the constructor nor Reset assigns this field or the three int? fields below it,
		/// so they start as null. Once SetOption gives them a value, Reset leaves it in place.
		/// </summary>
		private string encryptionAlgorithm;
		private string sqlQuoteCharacter;
		private int? sqlFetchDirection;
		private int? sqlMaxTableNameLen;
		private int? sqlMaxColumnNameLen;
		static DriverOptions()
		{
			LimitKeySizeKey = "LIMIT KEY SIZE";
			MaximumColumnSizeKey = "MAXIMUM COLUMN SIZE";
			QueryCacheKey = "QUERY CACHE";
			MapToLongVarcharKey = "MAP TO LONG VARCHAR";
			MapToWVarcharKey = "MAP TO WVARCHAR";
			MapToIntKey = "MAP TO INT";
			MapBigintToVarcharKey = "MAP BIGINT TO VARCHAR";
			ReturnPersistKey = "RETURN PERSIST";
			ClientCultureKey = "CLIENT CULTURE";
			IgnoreSchemaKey = "IGNORE SCHEMA";
			ExecuteStoredProcForSchemaKey = "EXECUTE STORED PROC FOR SCHEMA";
			MaxLogFileSizeKey = "MAX LOG FILE SIZE";
			MSAccessLinkedModeKey = "MSACCESS LINKED MODE";
			SqlCatalogUsageKey = "SQL CATALOG USAGE";
			SqlSchemaUsageKey = "SQL SCHEMA USAGE";
			SqlSchemaTermKey = "SQL SCHEMA TERM";
			EncryptionAlgorithmKey = "ENCRYPTION ALGORITHM";
			SqlQuoteCharacterKey = "SQL QUOTE CHARACTER";
			SqlFetchDirectionKey = "SQL FETCH DIRECTION";
			SqlMaxTableNameLenKey = "SQL MAX TABLE NAME LEN";
			SqlMaxColumnNameLenKey = "SQL MAX COLUMN NAME LEN";
			LimitKeySizeProperty = "LimitKeySize";
			MaximumColumnSizeProperty = "MaximumColumnSize";
			QueryCacheProperty = "QueryCache";
			MapToLongVarcharProperty = "MapToLongVarchar";
			MapToWVarcharProperty = "MapToWVarchar";
			MapToIntProperty = "MapToInt";
			MapBigintToVarcharProperty = "MapBigintToVarchar";
			ReturnPersistProperty = "ReturnPersist";
			ClientCultureProperty = "ClientCulture";
			IgnoreSchemaProperty = "IgnoreSchema";
			ExecuteStoredProcForSchemaProperty = "ExecuteStoredProcForSchema";
			MaxLogFileSizeProperty = "MaxLogFileSize";
			MSAccessLinkedModeProperty = "MSAccessLinkedMode";
			SqlCatalogUsageProperty = "SqlCatalogUsage";
			SqlSchemaUsageProperty = "SqlSchemaUsage";
			SqlSchemaTermProperty = "SqlSchemaTerm";
			EncryptionAlgorithmProperty = "EncryptionAlgorithm";
			SqlQuoteCharacterProperty = "SqlQuoteCharacter";
			SqlFetchDirectionProperty = "SqlFetchDirection";
			SqlMaxTableNameLenProperty = "SqlMaxTableNameLen";
			SqlMaxColumnNameLenProperty = "SqlMaxColumnNameLen";
			DefaultLongVarcharSize = 60;
			CompatibilityMode = null;
			// ApplicationName may be null. String.Equals then returns false, so IsExcelHost keeps
			// its default of false.
			string applicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
			if ("EXCEL.EXE".Equals(applicationName, StringComparison.InvariantCultureIgnoreCase) || "Microsoft.Mashup.Container.Loader.exe".Equals(applicationName, StringComparison.InvariantCultureIgnoreCase))
			{
				DriverOptions.IsExcelHost = true;
			}
		}
		/// <summary>
		/// Unlike Reset, the constructor assigns a literal 0 to both sizes instead of reading R.V.
		/// It also clears maxLogFileSize, sqlCatalogUsage, sqlSchemaUsage and msAccessLinkedMode,
		/// which Reset does not touch, and it never applies the CompatibilityMode overrides.
		/// </summary>
		public DriverOptions()
		{
			this.limitKeySize = 0;
			this.maximumColumnSize = 0;
			this.queryCache = -1;
			this.mapToLongVarchar = -1;
			this.mapToWVarchar = true;
			this.mapToInt = false;
			this.mapBigintToVarchar = false;
			this.returnPersist = true;
			this.ignoreSchema = false;
			this.executeStoredProcForSchema = false;
			this.maxLogFileSize = null;
			this.clientCulture = null;
			this.sqlCatalogUsage = null;
			this.sqlSchemaUsage = null;
			this.sqlSchemaTerm = "schema";
			this.sqlQuoteCharacter = null;
			this.msAccessLinkedMode = null;
		}
		/// <summary>
		/// Fields that Reset leaves unchanged: maxLogFileSize, msAccessLinkedMode, sqlCatalogUsage,
		/// sqlSchemaUsage, encryptionAlgorithm, sqlFetchDirection and both name lengths.
		/// </summary>
		public void Reset()
		{
			// If R.V cannot be created, lacks the property, or returns something that does not
			// parse as a number, the value falls back to 0.
			this.limitKeySize = this.ReadDefaultInt(DriverOptions.LimitKeySizeProperty, 0);
			this.maximumColumnSize = this.ReadDefaultInt(DriverOptions.MaximumColumnSizeProperty, 0);
			this.queryCache = -1;
			this.mapToLongVarchar = -1;
			this.mapToWVarchar = true;
			this.mapToInt = false;
			this.mapBigintToVarchar = false;
			this.returnPersist = true;
			this.ignoreSchema = false;
			this.executeStoredProcForSchema = false;
			this.clientCulture = null;
			this.sqlSchemaTerm = "schema";
			this.sqlQuoteCharacter = null;
			// The pattern match unwraps the nullable, so the block runs only for true. It has to
			// come after the plain assignments above, or those would overwrite it. Traced: with
			// CompatibilityMode true, mapToWVarchar ends false and mapBigintToVarchar ends true.
			if (DriverOptions.CompatibilityMode is bool valueOrDefault && valueOrDefault)
			{
				this.SetMapToWVarchar(false);
				this.SetMapBigintToVarchar(true);
			}
		}
		[SpecialName]
		public int GetLimitKeySize()
		{
			return this.limitKeySize;
		}
		[SpecialName]
		public int GetMaximumColumnSize()
		{
			return this.maximumColumnSize;
		}
		[SpecialName]
		public int GetQueryCache()
		{
			return this.queryCache;
		}
		[SpecialName]
		public int GetMapToLongVarchar()
		{
			return this.mapToLongVarchar;
		}
		[SpecialName]
		public bool GetMapToWVarchar()
		{
			return this.mapToWVarchar;
		}
		[SpecialName]
		public void SetMapToWVarchar(bool value)
		{
			this.mapToWVarchar = value;
		}
		[SpecialName]
		public bool GetMapToInt()
		{
			return this.mapToInt;
		}
		[SpecialName]
		public bool GetMapBigintToVarchar()
		{
			return this.mapBigintToVarchar;
		}
		[SpecialName]
		public void SetMapBigintToVarchar(bool value)
		{
			this.mapBigintToVarchar = value;
		}
		[SpecialName]
		public bool GetReturnPersist()
		{
			return this.returnPersist;
		}
		[SpecialName]
		public bool GetIgnoreSchema()
		{
			return this.ignoreSchema;
		}
		[SpecialName]
		public bool GetExecuteStoredProcForSchema()
		{
			return this.executeStoredProcForSchema;
		}
		[SpecialName]
		public string GetMaxLogFileSize()
		{
			return this.maxLogFileSize;
		}
		[SpecialName]
		public string GetClientCulture()
		{
			return this.clientCulture;
		}
		[SpecialName]
		public bool? GetMSAccessLinkedMode()
		{
			return this.msAccessLinkedMode;
		}
		[SpecialName]
		public void SetMSAccessLinkedMode(bool? value)
		{
			this.msAccessLinkedMode = value;
		}
		[SpecialName]
		public int? GetSqlCatalogUsage()
		{
			return this.sqlCatalogUsage;
		}
		[SpecialName]
		public int? GetSqlSchemaUsage()
		{
			return this.sqlSchemaUsage;
		}
		[SpecialName]
		public string GetSqlSchemaTerm()
		{
			return this.sqlSchemaTerm;
		}
		[SpecialName]
		public string GetEncryptionAlgorithm()
		{
			return this.encryptionAlgorithm;
		}
		[SpecialName]
		public string GetSqlQuoteCharacter()
		{
			return this.sqlQuoteCharacter;
		}
		[SpecialName]
		public int? GetSqlFetchDirection()
		{
			return this.sqlFetchDirection;
		}
		[SpecialName]
		public int? GetSqlMaxTableNameLen()
		{
			return this.sqlMaxTableNameLen;
		}
		[SpecialName]
		public int? GetSqlMaxColumnNameLen()
		{
			return this.sqlMaxColumnNameLen;
		}
		/// <summary>
		/// Returns true when name matches a known option and false otherwise. A matched option is
		/// always assigned, and a value that fails to parse stores that option's fallback. The name
		/// must not be null, because ToUpper is called on it first.
		/// </summary>
		public bool SetOption(string name, string value)
		{
			name = name.ToUpper();
			if (DriverOptions.LimitKeySizeKey.Equals(name) || "LIMITKEYSIZE".Equals(name))
			{
				this.limitKeySize = this.ParseInt(value, 0);
				return true;
			}
			if (DriverOptions.MaximumColumnSizeKey.Equals(name) || "MAXIMUMCOLUMNSIZE".Equals(name))
			{
				this.maximumColumnSize = this.ParseInt(value, 0);
				return true;
			}
			if (DriverOptions.QueryCacheKey.Equals(name) || "QUERYCACHE".Equals(name))
			{
				this.queryCache = this.ParseInt(value, -1);
				return true;
			}
			if (DriverOptions.MapToLongVarcharKey.Equals(name) || "MAPTOLONGVARCHAR".Equals(name))
			{
				// The fallback here is 60, not the -1 that the constructor and Reset use. For
				// example, "abc" stores 60.
				this.mapToLongVarchar = this.ParseInt(value, 60);
				return true;
			}
			if (DriverOptions.MapToWVarcharKey.Equals(name) || "MAPTOWVARCHAR".Equals(name))
			{
				this.mapToWVarchar = this.ParseBool(value, true);
				return true;
			}
			if (DriverOptions.MapToIntKey.Equals(name) || "MAPTOINT".Equals(name))
			{
				this.mapToInt = this.ParseBool(value, false);
				return true;
			}
			if (DriverOptions.MapBigintToVarcharKey.Equals(name) || "MAPBIGINTTOVARCHAR".Equals(name))
			{
				this.mapBigintToVarchar = this.ParseBool(value, false);
				return true;
			}
			if (DriverOptions.ReturnPersistKey.Equals(name) || "RETURNPERSIST".Equals(name))
			{
				this.returnPersist = this.ParseBool(value, true);
				return true;
			}
			if (DriverOptions.IgnoreSchemaKey.Equals(name) || "IGNORESCHEMA".Equals(name))
			{
				// This branch and the next one fall back to true on a null or unparsable value,
				// even though both fields default to false.
				this.ignoreSchema = this.ParseBool(value, true);
				return true;
			}
			if (DriverOptions.ExecuteStoredProcForSchemaKey.Equals(name) || "EXECUTESTOREDPROCFORSCHEMA".Equals(name))
			{
				this.executeStoredProcForSchema = this.ParseBool(value, true);
				return true;
			}
			if (DriverOptions.MaxLogFileSizeKey.Equals(name) || "MAXLOGFILESIZE".Equals(name))
			{
				// Stored exactly as given, including null, with no trimming and no checking.
				this.maxLogFileSize = value;
				return true;
			}
			if (DriverOptions.ClientCultureKey.Equals(name) || "CLIENTCULTURE".Equals(name))
			{
				this.clientCulture = value;
				return true;
			}
			if (DriverOptions.MSAccessLinkedModeKey.Equals(name) || "MSACCESSLINKEDMODE".Equals(name))
			{
				// After this branch the nullable always holds a value. A value that fails to parse
				// stores true.
				this.msAccessLinkedMode = new bool?(this.ParseBool(value, true));
				return true;
			}
			if (DriverOptions.SqlCatalogUsageKey.Equals(name) || "SQLCATALOGUSAGE".Equals(name))
			{
				this.sqlCatalogUsage = new int?(this.ParseInt(value, 0));
				return true;
			}
			if (DriverOptions.SqlSchemaUsageKey.Equals(name) || "SQLSCHEMAUSAGE".Equals(name))
			{
				this.sqlSchemaUsage = new int?(this.ParseInt(value, 0));
				return true;
			}
			if (DriverOptions.SqlSchemaTermKey.Equals(name) || "SQLSCHEMATERM".Equals(name))
			{
				this.sqlSchemaTerm = value;
				return true;
			}
			if (DriverOptions.EncryptionAlgorithmKey.Equals(name) || "ENCRYPTIONALGORITHM".Equals(name))
			{
				// value must not be null here, because it is trimmed directly rather than passed
				// through ParseInt or ParseBool.
				this.encryptionAlgorithm = value.Trim();
				return true;
			}
			if (DriverOptions.SqlQuoteCharacterKey.Equals(name) || "SQLQUOTECHARACTER".Equals(name))
			{
				this.sqlQuoteCharacter = value.Trim();
				return true;
			}
			if (DriverOptions.SqlFetchDirectionKey.Equals(name) || "SQLFETCHDIRECTION".Equals(name))
			{
				this.sqlFetchDirection = new int?(this.ParseInt(value, 0));
				return true;
			}
			if (DriverOptions.SqlMaxTableNameLenKey.Equals(name) || "SQLMAXTABLENAMELEN".Equals(name))
			{
				this.sqlMaxTableNameLen = new int?(this.ParseInt(value, 0));
				return true;
			}
			if (DriverOptions.SqlMaxColumnNameLenKey.Equals(name) || "SQLMAXCOLUMNNAMELEN".Equals(name))
			{
				this.sqlMaxColumnNameLen = new int?(this.ParseInt(value, 0));
				return true;
			}
			return false;
		}
		/// <summary>
		/// Binary form of SetOption, keyed by the same numeric codes that GetOption uses. Integer
		/// options store the int that ARk.w returns for value. Flags count as true only when that
		/// int is exactly 1, so 2 gives false. Options with no code here, such as
		/// MapBigintToVarchar and the Sql options, return false.
		/// </summary>
		public bool SetOption(long option, IntPtr value, int length)
		{
			// Shared out-parameter for the three string cases. A field is assigned and true
			// returned only when ARk.O returns null; otherwise the field keeps its old value and
			// the method returns false.
			string text;
			switch (option)
			{
			case 20001L:
				this.limitKeySize = ARk.w(value);
				return true;
			case 20002L:
				this.maximumColumnSize = ARk.w(value);
				return true;
			case 20003L:
				this.queryCache = ARk.w(value);
				return true;
			case 20004L:
				this.mapToLongVarchar = ARk.w(value);
				return true;
			case 20005L:
				this.mapToWVarchar = (ARk.w(value) == 1);
				return true;
			case 20006L:
				if (ARk.O(value, 0, -3, true, out text, length) == null)
				{
					this.clientCulture = text;
					return true;
				}
				return false;
			case 20007L:
				this.mapToInt = (ARk.w(value) == 1);
				return true;
			case 20008L:
				this.returnPersist = (ARk.w(value) == 1);
				return true;
			case 21001L:
				this.ignoreSchema = (ARk.w(value) == 1);
				return true;
			case 21002L:
				this.executeStoredProcForSchema = (ARk.w(value) == 1);
				return true;
			case 21003L:
				if (ARk.O(value, 0, -3, true, out text, length) == null)
				{
					this.maxLogFileSize = text;
					return true;
				}
				return false;
			case 21004L:
				this.msAccessLinkedMode = new bool?(ARk.w(value) == 1);
				return true;
			case 21005L:
				if (ARk.O(value, 0, -3, true, out text, length) == null)
				{
					this.encryptionAlgorithm = text.Trim();
					return true;
				}
				return false;
			default:
				return false;
			}
		}
		/// <summary>
		/// Wraps the field for a code in an ARS tagged ARc.Integer or ARc.String, with flags
		/// reported as 1 or 0, and returns null for an unknown code. Traced: if SetOption(20005)
		/// read 2, the flag stored false, so GetOption(20005) reports 0 rather than 2.
		/// </summary>
		public ARS GetOption(long option)
		{
			switch (option)
			{
			case 20001L:
				return new ARS((int)option, ARc.Integer, this.limitKeySize);
			case 20002L:
				return new ARS((int)option, ARc.Integer, this.maximumColumnSize);
			case 20003L:
				return new ARS((int)option, ARc.Integer, this.queryCache);
			case 20004L:
				return new ARS((int)option, ARc.Integer, this.mapToLongVarchar);
			case 20005L:
				return new ARS((int)option, ARc.Integer, this.mapToWVarchar ? 1 : 0);
			case 20006L:
				return new ARS((int)option, ARc.String, this.clientCulture);
			case 20007L:
				return new ARS((int)option, ARc.Integer, this.mapToInt ? 1 : 0);
			case 20008L:
				return new ARS((int)option, ARc.Integer, this.returnPersist ? 1 : 0);
			case 21001L:
				return new ARS((int)option, ARc.Integer, this.ignoreSchema ? 1 : 0);
			case 21002L:
				return new ARS((int)option, ARc.Integer, this.executeStoredProcForSchema ? 1 : 0);
			case 21003L:
				return new ARS((int)option, ARc.String, this.maxLogFileSize);
			case 21004L:
				// A null value counts as 0 here, the same as false.
				return new ARS((int)option, ARc.Integer, (this.msAccessLinkedMode.HasValue && this.msAccessLinkedMode.Value) ? 1 : 0);
			case 21005L:
				return new ARS((int)option, ARc.String, this.encryptionAlgorithm);
			default:
				return null;
			}
		}
		/// <summary>
		/// The explicit null check is needed because Convert.ToInt32(null) returns 0 instead of
		/// throwing. An empty, non-numeric or out-of-range string throws and is caught, so
		/// "99999999999" gives the fallback.
		/// </summary>
		private int ParseInt(string value, int fallback)
		{
			if (value == null)
			{
				return fallback;
			}
			int result;
			try
			{
				result = Convert.ToInt32(value);
			}
			catch
			{
				result = fallback;
			}
			return result;
		}
		/// <summary>
		/// A null value returns the fallback before any parsing. Convert.ToBoolean accepts only
		/// "true" or "false" in any letter case, so a string such as "NO" or "1" throws and gives
		/// the fallback.
		/// </summary>
		private bool ParseBool(string value, bool fallback)
		{
			if (value == null)
			{
				return fallback;
			}
			bool result;
			try
			{
				if (pO.QN("YES", value))
				{
					result = true;
				}
				else
				{
					result = Convert.ToBoolean(value);
				}
			}
			catch
			{
				result = fallback;
			}
			return result;
		}
		/// <summary>
		/// Builds a new R.V instance on every call and reads the named property by reflection. Any
		/// exception, or a missing property, returns the fallback. A property whose value is not a
		/// string returns null rather than the fallback.
		/// </summary>
		private string ReadDefault(string propertyName, string fallback)
		{
			try
			{
				object instance = Activator.CreateInstance(R.V);
				PropertyInfo property = R.V.GetProperty(propertyName);
				if (property != null)
				{
					return property.GetValue(instance, new object[0]) as string;
				}
			}
			catch
			{
			}
			return fallback;
		}
		private int ReadDefaultInt(string propertyName, int fallback)
		{
			// Passing a null fallback makes every failure in ReadDefault come back as null, and
			// ParseInt then turns that null into the caller's fallback.
			return this.ParseInt(this.ReadDefault(propertyName, null), fallback);
		}
	}
}
