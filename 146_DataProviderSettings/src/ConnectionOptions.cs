/*
 * Holds the driver-specific connection options and converts them between three forms: name/value
 * pairs from a connection string, numeric attribute codes read from a native buffer, and
 * ParameterBinding objects built for those same codes. TrySetOption and TryReadNativeOption write
 * the private fields, CreateOptionValue reads them back, and the public properties expose them.
 * Only MapToWVarchar and MSAccessLinkedMode can also be set through a property. The constructor
 * and ReloadDefaults set starting values, and ReloadDefaults pulls the two size limits from a
 * settings object through reflection. The parse helpers never throw on bad text; they return a
 * default chosen separately for each option.
 */
using System;
using System.Reflection;

namespace DataProviderSettings
{
	//Properties that are specific to this driver.
	sealed class ConnectionOptions
	{
		//Properties.
		static public string LimitKeySizeKeyword = "LIMIT KEY SIZE";
		/// <summary>
		/// Each keyword is already upper-case because TrySetOption upper-cases the incoming name
		/// and compares with Equals, so a keyword containing a lower-case letter could never match.
		/// </summary>
		static public string MaximumColumnSizeKeyword = "MAXIMUM COLUMN SIZE";
		static public string QueryCacheKeyword = "QUERY CACHE";
		static public string MapToLongVarcharKeyword = "MAP TO LONG VARCHAR";
		static public string MapToWVarcharKeyword = "MAP TO WVARCHAR";
		static public string MapToIntKeyword = "MAP TO INT";
		static public string ReturnPersistKeyword = "RETURN PERSIST";
		static public string ClientCultureKeyword = "CLIENT CULTURE";
		static public string IgnoreSchemaKeyword = "IGNORE SCHEMA";
		static public string ExecuteStoredProcForSchemaKeyword = "EXECUTE STORED PROC FOR SCHEMA";
		static public string MaxLogFileSizeKeyword = "MAX LOG FILE SIZE";
		static public string MSAccessLinkedModeKeyword = "MSACCESS LINKED MODE";
		static public string SqlCatalogUsageKeyword = "SQL CATALOG USAGE";
		static public string SqlSchemaUsageKeyword = "SQL SCHEMA USAGE";
		static public string SqlSchemaTermKeyword = "SQL SCHEMA TERM";
		static public string EncryptionAlgorithmKeyword = "ENCRYPTION ALGORITHM";
		static public string SqlQuoteCharacterKeyword = "SQL QUOTE CHARACTER";
		static public string SqlFetchDirectionKeyword = "SQL FETCH DIRECTION";
		static public string SqlMaxTableNameLenKeyword = "SQL MAX TABLE NAME LEN";

		/// <summary>
		/// These names are upper-cased before comparison, so "limitkeysize", "LimitKeySize" and
		/// "LIMIT KEY SIZE" all select the same option.
		/// </summary>
		static public string LimitKeySizeProperty = "LimitKeySize";
		static public string MaximumColumnSizeProperty = "MaximumColumnSize";
		static public string QueryCacheProperty = "QueryCache";
		static public string MapToLongVarcharProperty = "MapToLongVarchar";
		static public string MapToWVarcharProperty = "MapToWVarchar";
		static public string MapToIntProperty = "MapToInt";
		static public string ReturnPersistProperty = "ReturnPersist";
		static public string ClientCultureProperty = "ClientCulture";
		static public string IgnoreSchemaProperty = "IgnoreSchema";
		static public string ExecuteStoredProcForSchemaProperty = "ExecuteStoredProcForSchema";
		static public string MaxLogFileSizeProperty = "MaxLogFileSize";
		static public string MSAccessLinkedModeProperty = "MSAccessLinkedMode";
		static public string SqlCatalogUsageProperty = "SqlCatalogUsage";
		static public string SqlSchemaUsageProperty = "SqlSchemaUsage";
		static public string SqlSchemaTermProperty = "SqlSchemaTerm";
		static public string EncryptionAlgorithmProperty = "EncryptionAlgorithm";
		static public string SqlQuoteCharacterProperty = "SqlQuoteCharacter";
		static public string SqlFetchDirectionProperty = "SqlFetchDirection";
		static public string SqlMaxTableNameLenProperty = "SqlMaxTableNameLen";

		//Default values for properties.
		static public int DefaultLongVarcharSize = 60;

		//Private variables.
		private int limitKeySize;
		private int maximumColumnSize;
		private int queryCache;
		private int mapToLongVarchar;
		private bool mapToWVarchar;
		private bool mapToInt;
		private bool returnPersist;
		private String clientCulture;
		private bool ignoreSchema;
		private bool executeStoredProcForSchema;
		private String maxLogFileSize;
		/// <summary>
		/// The nullable fields can hold null to mean that no value was supplied, which is different
		/// from an explicit false or 0.
		/// </summary>
		private bool? msAccessLinkedMode;
		private int? sqlCatalogUsage;
		private int? sqlSchemaUsage;
		private String sqlSchemaTerm;
		private String encryptionAlgorithm;
		private String sqlQuoteCharacter;
		private int? sqlFetchDirection;
		private int? sqlMaxTableNameLen;

		//Constructor.
		public ConnectionOptions()
		{
			// encryptionAlgorithm, sqlFetchDirection and sqlMaxTableNameLen are not assigned here,
			// so they start as null, the field default.
			this.limitKeySize = 0;
			this.maximumColumnSize = 0;
			this.queryCache = -1;
			this.mapToLongVarchar = -1;
			this.mapToWVarchar = true;
			this.mapToInt = false;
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
		/// Resets options to their starting values, with the two size limits read from the settings
		/// object rather than fixed at 0. Fields not assigned here, such as maxLogFileSize or
		/// msAccessLinkedMode, keep their current values.
		/// </summary>
		public void ReloadDefaults()
		{
			// GetDefaultInt yields 0 when the settings property is missing, is not a string, is
			// not numeric, or reading it throws.
			this.limitKeySize = this.GetDefaultInt(LimitKeySizeProperty, 0);
			this.maximumColumnSize = this.GetDefaultInt(MaximumColumnSizeProperty, 0);
			this.queryCache = -1;
			this.mapToLongVarchar = -1;
			this.mapToWVarchar = true;
			this.mapToInt = false;
			this.returnPersist = true;
			this.ignoreSchema = false;
			this.executeStoredProcForSchema = false;
			this.clientCulture = null;
			this.sqlSchemaTerm = "schema";
			this.sqlQuoteCharacter = null;
		}

		/// <summary>
		/// Most properties are read-only, so these options change only through the constructor,
		/// ReloadDefaults, TrySetOption or TryReadNativeOption.
		/// </summary>
		public int LimitKeySize { get { return this.limitKeySize; } }
		public int MaximumColumnSize { get { return this.maximumColumnSize; } }
		public int QueryCache { get { return this.queryCache; } }
		public int MapToLongVarchar { get { return this.mapToLongVarchar; } }
		public bool MapToWVarchar { get { return this.mapToWVarchar; } set { this.mapToWVarchar = value; } }
		public bool MapToInt { get { return this.mapToInt; } }
		public bool ReturnPersist { get { return this.returnPersist; } }
		public bool IgnoreSchema { get { return this.ignoreSchema; } }
		public bool ExecuteStoredProcForSchema { get { return this.executeStoredProcForSchema; } }
		public String MaxLogFileSize { get { return this.maxLogFileSize; } }
		public String ClientCulture { get { return this.clientCulture; } }
		public bool? MSAccessLinkedMode { get { return this.msAccessLinkedMode; } set { this.msAccessLinkedMode = value; } }
		public int? SqlCatalogUsage { get { return this.sqlCatalogUsage; } }
		public int? SqlSchemaUsage { get { return this.sqlSchemaUsage; } }
		public String SqlSchemaTerm { get { return this.sqlSchemaTerm; } }
		public String EncryptionAlgorithm { get { return this.encryptionAlgorithm; } }
		public String SqlQuoteCharacter { get { return this.sqlQuoteCharacter; } }
		public int? SqlFetchDirection { get { return this.sqlFetchDirection; } }
		public int? SqlMaxTableNameLen { get { return this.sqlMaxTableNameLen; } }

		/// <summary>
		/// Matches the name against both the spaced keyword and the property name, parses the value
		/// for that option, and reports whether the name was recognized. The name must not be null,
		/// because ToUpper is called on it first.
		/// </summary>
		public bool TrySetOption(string name, string value)
		{
			//Convert to upper-case for a case-insensitive compare.
			name = name.ToUpper();

			// Example: "Limit Key Size" upper-cases to "LIMIT KEY SIZE" and matches the keyword,
			// while "limitkeysize" becomes "LIMITKEYSIZE" and matches the upper-cased property
			// name.
			if (LimitKeySizeKeyword.Equals(name) || LimitKeySizeProperty.ToUpper().Equals(name))
			{
				this.limitKeySize = this.ParseInt(value, 0);
				return true;
			}
			else if (MaximumColumnSizeKeyword.Equals(name) || MaximumColumnSizeProperty.ToUpper().Equals(name))
			{
				this.maximumColumnSize = this.ParseInt(value, 0);
				return true;
			}
			else if (QueryCacheKeyword.Equals(name) || QueryCacheProperty.ToUpper().Equals(name))
			{
				// A value that does not parse still counts as a match: "abc" returns true and sets
				// queryCache to -1.
				this.queryCache = this.ParseInt(value, -1);
				return true;
			}
			else if (MapToLongVarcharKeyword.Equals(name) || MapToLongVarcharProperty.ToUpper().Equals(name))
			{
				this.mapToLongVarchar = this.ParseInt(value, 60);
				return true;
			}
			else if (MapToWVarcharKeyword.Equals(name) || MapToWVarcharProperty.ToUpper().Equals(name))
			{
				this.mapToWVarchar = this.ParseBool(value, true);
				return true;
			}
			else if (MapToIntKeyword.Equals(name) || MapToIntProperty.ToUpper().Equals(name))
			{
				// ParseBool does not accept "1", so MAP TO INT=1 falls back to the default and
				// leaves mapToInt false.
				this.mapToInt = this.ParseBool(value, false);
				return true;
			}
			else if (ReturnPersistKeyword.Equals(name) || ReturnPersistProperty.ToUpper().Equals(name))
			{
				this.returnPersist = this.ParseBool(value, true);
				return true;
			}
			else if (IgnoreSchemaKeyword.Equals(name) || IgnoreSchemaProperty.ToUpper().Equals(name))
			{
				this.ignoreSchema = this.ParseBool(value, true);
				return true;
			}
			else if (ExecuteStoredProcForSchemaKeyword.Equals(name) || ExecuteStoredProcForSchemaProperty.ToUpper().Equals(name))
			{
				this.executeStoredProcForSchema = this.ParseBool(value, true);
				return true;
			}
			else if (ClientCultureKeyword.Equals(name) || ClientCultureProperty.ToUpper().Equals(name))
			{
				// String options are stored exactly as given, with no trimming or validation.
				this.clientCulture = value;
				return true;
			}
			else if (MaxLogFileSizeKeyword.Equals(name) || MaxLogFileSizeProperty.ToUpper().Equals(name))
			{
				this.maxLogFileSize = value;
				return true;
			}
			else if (MSAccessLinkedModeKeyword.Equals(name) || MSAccessLinkedModeProperty.ToUpper().Equals(name))
			{
				this.msAccessLinkedMode = this.ParseBool(value, true);
				return true;
			}
			else if (SqlCatalogUsageKeyword.Equals(name) || SqlCatalogUsageProperty.ToUpper().Equals(name))
			{
				this.sqlCatalogUsage = this.ParseInt(value, 0);
				return true;
			}
			else if (SqlSchemaUsageKeyword.Equals(name) || SqlSchemaUsageProperty.ToUpper().Equals(name))
			{
				this.sqlSchemaUsage = this.ParseInt(value, 0);
				return true;
			}
			else if (SqlSchemaTermKeyword.Equals(name) || SqlSchemaTermProperty.ToUpper().Equals(name))
			{
				this.sqlSchemaTerm = value;
				return true;
			}
			else if (EncryptionAlgorithmKeyword.Equals(name) || EncryptionAlgorithmProperty.ToUpper().Equals(name))
			{
				// The value is trimmed, so it must be non-null here or Trim throws
				// NullReferenceException.
				this.encryptionAlgorithm = value.Trim();
				return true;
			}
			else if (SqlQuoteCharacterKeyword.Equals(name) || SqlQuoteCharacterProperty.ToUpper().Equals(name))
			{
				this.sqlQuoteCharacter = value.Trim();
				return true;
			}
			else if (SqlFetchDirectionKeyword.Equals(name) || SqlFetchDirectionProperty.ToUpper().Equals(name))
			{
				this.sqlFetchDirection = this.ParseInt(value, 0);
				return true;
			}
			else if (SqlMaxTableNameLenKeyword.Equals(name) || SqlMaxTableNameLenProperty.ToUpper().Equals(name))
			{
				this.sqlMaxTableNameLen = this.ParseInt(value, 0);
				return true;
			}

			// An unrecognized name returns false and changes no field.
			return false;
		}

		/// <summary>
		/// Fills one option from a native buffer selected by attribute code. It returns true when
		/// the value was stored, and false for an unknown code or a failed string read. It handles
		/// the same codes that CreateOptionValue produces.
		/// </summary>
		public bool TryReadNativeOption(long attribute, IntPtr buffer, int length)
		{
			switch (attribute)
			{
				case 20001:
					this.limitKeySize = HandleInvoker.T(buffer);
					return true;
				case 20002:
					this.maximumColumnSize = HandleInvoker.T(buffer);
					return true;
				case 20003:
					this.queryCache = HandleInvoker.T(buffer);
					return true;
				case 20004:
					this.mapToLongVarchar = HandleInvoker.T(buffer);
					return true;
				case 20005:
					// Only exactly 1 reads as true; 0, 2 or -1 all become false.
					this.mapToWVarchar = (HandleInvoker.T(buffer) == 1);
					return true;
				case 20007:
					this.mapToInt = (HandleInvoker.T(buffer) == 1);
					return true;
				case 20008:
					this.returnPersist = (HandleInvoker.T(buffer) == 1);
					return true;
				case 21001:
					this.ignoreSchema = (HandleInvoker.T(buffer) == 1);
					return true;
				case 21002:
					this.executeStoredProcForSchema = (HandleInvoker.T(buffer) == 1);
					return true;
				case 21003:
					string logSize;
					// The string is stored only when R returns null. Any other result returns
					// false and leaves maxLogFileSize unchanged.
					if (HandleInvoker.R(buffer, 0, -3, true, out logSize, length) == null)
					{
						this.maxLogFileSize = logSize;
						return true;
					}
					return false;
				case 20006:
					string culture;
					if (HandleInvoker.R(buffer, 0, -3, true, out culture, length) == null)
					{
						this.clientCulture = culture;
						return true;
					}
					return false;
				case 21004:
					this.msAccessLinkedMode = (HandleInvoker.T(buffer) == 1);
					return true;
				case 21005:
					string algorithm;
					if (HandleInvoker.R(buffer, 0, -3, true, out algorithm, length) == null)
					{
						// Trimmed in the same way as the TrySetOption path, so both routes store
						// the same form.
						this.encryptionAlgorithm = algorithm.Trim();
						return true;
					}
					return false;
			}

			// Unknown attribute codes fall through to false without touching any field.
			return false;
		}

		/// <summary>
		/// Builds the outgoing value for one attribute code. Numbers and booleans use
		/// AttributeKind.Integer, while the log size, culture and encryption algorithm use
		/// AttributeKind.String. The attribute is cast to int, so codes outside the int range would
		/// wrap.
		/// </summary>
		public ParameterBinding CreateOptionValue(long attribute)
		{
			switch (attribute)
			{
				case 20001:
					return new ParameterBinding((int)attribute, AttributeKind.Integer, this.limitKeySize);
				case 20002:
					return new ParameterBinding((int)attribute, AttributeKind.Integer, this.maximumColumnSize);
				case 20003:
					return new ParameterBinding((int)attribute, AttributeKind.Integer, this.queryCache);
				case 20004:
					return new ParameterBinding((int)attribute, AttributeKind.Integer, this.mapToLongVarchar);
				case 20005:
					// Booleans are encoded as 1 or 0, matching the == 1 test in
					// TryReadNativeOption, so a value written and read back keeps its meaning.
					return new ParameterBinding((int)attribute, AttributeKind.Integer, (this.mapToWVarchar ? 1 : 0));
				case 20007:
					return new ParameterBinding((int)attribute, AttributeKind.Integer, (this.mapToInt ? 1 : 0));
				case 20008:
					return new ParameterBinding((int)attribute, AttributeKind.Integer, (this.returnPersist ? 1 : 0));
				case 21001:
					return new ParameterBinding((int)attribute, AttributeKind.Integer, (this.ignoreSchema ? 1 : 0));
				case 21002:
					return new ParameterBinding((int)attribute, AttributeKind.Integer, (this.executeStoredProcForSchema ? 1 : 0));
				case 21003:
					return new ParameterBinding((int)attribute, AttributeKind.String, this.maxLogFileSize);
				case 20006:
					return new ParameterBinding((int)attribute, AttributeKind.String, this.clientCulture);
				case 21004:
					// A null msAccessLinkedMode is sent as 0, the same as an explicit false.
					return new ParameterBinding((int)attribute, AttributeKind.Integer, (this.msAccessLinkedMode.HasValue && this.msAccessLinkedMode.Value ? 1 : 0));
				case 21005:
					return new ParameterBinding((int)attribute, AttributeKind.String, this.encryptionAlgorithm);
			}
			// Callers must check for null, which is returned for any code not listed above.
			return null;
		}

		/// <summary>
		/// Returns defaultValue for null, for text that Convert.ToInt32 rejects ("12a") and for
		/// overflow ("2147483648"). Because Convert.ToInt32 permits surrounding whitespace, " 42 "
		/// gives 42.
		/// </summary>
		private int ParseInt(string value, int defaultValue)
		{
			if (value != null)
			{
				try
				{
					return Convert.ToInt32(value);
				}
				catch
				{
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Returns defaultValue for null or unrecognized text, swallowing any exception from the
		/// checks below.
		/// </summary>
		private bool ParseBool(string value, bool defaultValue)
		{
			if (value != null)
			{
				try
				{
					if (KeywordHelper.nF("YES", value))
					{
						return true;
					}
					// Convert.ToBoolean accepts "true" or "false" in any case, including
					// surrounding whitespace. Values such as "1" or "no" throw and fall through to
					// defaultValue.
					return Convert.ToBoolean(value);
				}
				catch
				{
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Creates an instance of the AppConstants.aau type with Activator and reads the named
		/// public property from it by reflection. A missing property or any thrown exception yields
		/// defaultValue.
		/// </summary>
		private string GetDefaultSetting(string propertyName, string defaultValue)
		{
			try
			{
				Object settings = Activator.CreateInstance(AppConstants.aau);
				PropertyInfo property = AppConstants.aau.GetProperty(propertyName);
				if (property != null)
				{
					// When the property exists but its value is not a string, "as" produces null,
					// and null is returned instead of defaultValue.
					String result = property.GetValue(settings, null) as String;
					return result;
				}
			}
			catch
			{
			}
			return defaultValue;
		}

		/// <summary>
		/// Passes null as the fallback so that ParseInt applies defaultValue; for example, a
		/// missing property gives null, and ParseInt(null, 0) gives 0.
		/// </summary>
		private int GetDefaultInt(string propertyName, int defaultValue)
		{
			return this.ParseInt(this.GetDefaultSetting(propertyName, null), defaultValue);
		}
	}
}
