using System;
using System.Reflection;
using CalendarEvents;


namespace TorreDex
{
	/// <summary>
	/// Summary description for BehaviorSetting.
	/// </summary>
	internal sealed class BehaviorSetting
	{
		/// <summary>
		/// Starting values before any connection string is applied. The numeric -1 values mean "not
		/// set" and are reported as-is by Get.
		/// </summary>
		public BehaviorSetting()
		{
			attrLimitKeySize = 0;
			attrMaximumColumnSize = 0;
			attrQueryCache = -1;
			attrMapToLongVarchar = -1;
			attrMapToWVarchar = true;
			attrMapToInt = false;
			attrIgnoreSchema = false;
			attrExecuteSpSchema = false;
			attrMaximumLogSize = null;
            attrClientCulture = null;
		}

		/// <summary>
		/// Resets every setting except the log size and linked mode to its starting value. Key and
		/// column sizes are read from the builder's defaults rather than fixed at 0.
		/// </summary>
		public void Init()
		{
			this.attrLimitKeySize = GetConnStringDefaultInt(PROP_LIMITKEYSIZE, 0);
			this.attrMaximumColumnSize = GetConnStringDefaultInt(PROP_MAXIMUMCOLUMNSIZE, 0);
			// -1 leaves the query cache timeout unset. ODBC_ACCESS_DEFAULT_QUERYCACHE is not
			// applied here.
			this.attrQueryCache = -1;
			this.attrMapToLongVarchar = -1;
			this.attrMapToWVarchar = true;
			this.attrMapToInt = false;
			this.attrIgnoreSchema = false;
			this.attrExecuteSpSchema = false;
			this.attrClientCulture = null;
        }

		/// <summary>
		/// Check and update a behavior setting based on the connection string
		/// </summary>
		/// <param name="connName">Connection string key</param>
		/// <param name="value">Attribute value</param>
		/// <returns>True implies that the connection name refers to a 
		///          behavior setting; and was successfully handled</returns>
		public bool Set(String connName, String value)
		{
			// Keys are compared in upper case, so "limit key size" and "LIMIT KEY SIZE" both
			// match. The PROP_ names are upper-cased here as well, which lets their spaceless
			// forms match too, for example "IGNORESCHEMA". A null connName throws before any field
			// is touched.
			connName = connName.ToUpper();
			if (CONN_LIMITKEYSIZE.Equals(connName))
			{
				this.attrLimitKeySize = ToInt(value, 0);
				return true;
			}
			else if (CONN_MAXIMUMCOLUMNSIZE.Equals(connName))
			{
				this.attrMaximumColumnSize = ToInt(value, 0);
				return true;
			}
			else if (CONN_QUERYCACHE.Equals(connName))
			{
				this.attrQueryCache = ToInt(value, -1);
				return true;
			}
			else if (CONN_MAPTOLONGVARCHAR.Equals(connName))
			{
				// When the value is missing or cannot be parsed, this key falls back to 60. The
				// numeric-attribute path falls back to 0 for the same setting.
				this.attrMapToLongVarchar = ToInt(value, 60);
				return true;
			}
			else if (CONN_MAPTOWVARCHAR.Equals(connName))
			{
				this.attrMapToWVarchar = ToBool(value, true);
				return true;
			}
			else if (CONN_MAPTOINT.Equals(connName))
			{
				this.attrMapToInt = ToBool(value, false);
				return true;
			}
			else if (CONN_IGNORESCHEMA.Equals(connName) || PROP_IGNORESCHEMA.ToUpper().Equals(connName))
			{
				this.attrIgnoreSchema = ToBool(value, true);
				return true;
			}
			else if (CONN_EXECUTESPSCHEMA.Equals(connName) || PROP_EXECUTESPSCHEMA.ToUpper().Equals(connName))
			{
				this.attrExecuteSpSchema = ToBool(value, true);
				return true;
			}
			else if (CONN_MAXIMUMLOGSIZE.Equals(connName) || PROP_MAXIMUMLOGSIZE.ToUpper().Equals(connName))
			{
				this.attrMaximumLogSize = value;
				return true;
			}
			else if (CONN_CLIENTCULTURE.Equals(connName))
			{
				this.attrClientCulture = value;
				return true;
			}
			else if (CONN_MSACCESSLINKEDMODE.Equals(connName))
			{
				attrMSAccessLinkedModeCache = ToBool(value, true);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Sets the value of an attribute to be processed.
		/// </summary>
		/// <returns>True indicates that the attribute was successfully handled</returns>
		public bool Set(long attribute, String value)
		{
			switch (attribute)
			{
                case ATTR_LIMITKEYSIZE:
                    attrLimitKeySize = ToInt(value, 0);
                    break;
                case ATTR_MAXIMUMCOLUMNSIZE:
                    attrMaximumColumnSize = ToInt(value, 0);
                    break;
                case ATTR_QUERYCACHE:
                    attrQueryCache = ToInt(value, -1);
                    break;
                case ATTR_MAPTOLONGVARCHAR:
                    attrMapToLongVarchar = ToInt(value, 0);
                    break;
                case ATTR_MAPTOWVARCHAR:
                    attrMapToWVarchar = ToBool(value, true);
                    break;
                case ATTR_MAPTOINT:
                    attrMapToInt = ToBool(value, false);
                    break;
                case ATTR_IGNORESCHEMA:
                    attrIgnoreSchema = ToBool(value, true);
                    break;
                case ATTR_EXECUTESPSCHEMA:
                    attrExecuteSpSchema = ToBool(value, true);
                    break;
                case ATTR_MAXIMUMLOGSIZE:
                    attrMaximumLogSize = value;
                    break;
                case ATTR_CLIENTCULTURE:
                    // Only this path trims the culture, and it needs a non-null value: null throws
                    // here. The connection-string path stores the value as given.
                    attrClientCulture = value.Trim();
                    break;
                case ATTR_MSACCESSLINKEDMODE:
                    attrMSAccessLinkedModeCache = ToBool(value, true);
                    break;
                default:
					return false;
			}
			return true;
		}

        /// <summary>
        /// Sets the value of an attribute to be processed.
        /// </summary>
        public bool Set(long attribute, IntPtr value, int codepage)
        {
            switch (attribute)
            {
                case ATTR_LIMITKEYSIZE:
                    attrLimitKeySize = OdbcMarshal.PtrToInt32(value);
                    break;
                case ATTR_MAXIMUMCOLUMNSIZE:
                    attrMaximumColumnSize = OdbcMarshal.PtrToInt32(value);
                    break;
                case ATTR_QUERYCACHE:
                    attrQueryCache = OdbcMarshal.PtrToInt32(value);
                    break;
                case ATTR_MAPTOLONGVARCHAR:
                    attrMapToLongVarchar = OdbcMarshal.PtrToInt32(value);
                    break;
                case ATTR_MAPTOWVARCHAR:
                    // Only exactly 1 counts as true. Any other number, including 2 or -1, stores
                    // false.
                    attrMapToWVarchar = (OdbcMarshal.PtrToInt32(value) == 1);
                    break;
                case ATTR_MAPTOINT:
                    attrMapToInt = (OdbcMarshal.PtrToInt32(value) == 1);
                    break;
                case ATTR_IGNORESCHEMA:
                    attrIgnoreSchema = (OdbcMarshal.PtrToInt32(value) == 1);
                    break;
                case ATTR_EXECUTESPSCHEMA:
                    attrExecuteSpSchema = (OdbcMarshal.PtrToInt32(value) == 1);
                    break;
                case ATTR_MAXIMUMLOGSIZE:
                    String strValue;
                    // A non-null result from ReadMemory means the read failed. In that case the
                    // method returns false and keeps the previous string. The type code depends
                    // only on whether codepage is -1.
                    if (OdbcMarshal.ReadMemory(value, 0, (codepage == -1) ? -1003 : -3, out strValue, codepage) != null)
                        return false;

                    attrMaximumLogSize = strValue;
                    break;
                case ATTR_CLIENTCULTURE:
                    if (OdbcMarshal.ReadMemory(value, 0, (codepage == -1) ? -1003 : -3, out strValue, codepage) != null)
                        return false;

                    attrClientCulture = strValue;
                    break;
                case ATTR_MSACCESSLINKEDMODE:
                    attrMSAccessLinkedModeCache = OdbcMarshal.PtrToInt32(value) == 1;
                    break;
                default:
                    return false;
            }
            return true;
        }

		/// <summary>
		/// Converts the specified attribute to an OdbcAttribute object.
		/// </summary>
		/// <param name="attribute"></param>
		/// <returns>The OdbcAttribute object, or NULL if the attribute is
		///          not recognized by the behavior setting subsystem</returns>
		public OdbcAttribute Get(long attribute)
		{
			switch (attribute)
			{
				case ATTR_LIMITKEYSIZE:
					return new OdbcAttribute((int)attribute,
						AttrValType.Long, attrLimitKeySize);
				case ATTR_MAXIMUMCOLUMNSIZE:
					return new OdbcAttribute((int)attribute,
						AttrValType.Long, attrMaximumColumnSize);
				case ATTR_QUERYCACHE:
					return new OdbcAttribute((int)attribute,
						AttrValType.Long, attrQueryCache);
				case ATTR_MAPTOLONGVARCHAR:
					return new OdbcAttribute((int)attribute,
						AttrValType.Long, attrMapToLongVarchar);
				case ATTR_MAPTOWVARCHAR:
					return new OdbcAttribute((int)attribute,
						AttrValType.Long, attrMapToWVarchar ? 1 : 0);
				case ATTR_MAPTOINT:
					return new OdbcAttribute((int)attribute,
						AttrValType.Long, attrMapToInt ? 1 : 0);
				case ATTR_IGNORESCHEMA:
					return new OdbcAttribute((int)attribute,
						AttrValType.Long, attrIgnoreSchema ? 1 : 0);
				case ATTR_EXECUTESPSCHEMA:
					return new OdbcAttribute((int)attribute,
						AttrValType.Long, attrExecuteSpSchema ? 1 : 0);
				case ATTR_MAXIMUMLOGSIZE:
					return new OdbcAttribute((int)attribute,
						AttrValType.String, attrMaximumLogSize);
				case ATTR_CLIENTCULTURE:
					return new OdbcAttribute((int)attribute,
						AttrValType.String, attrClientCulture);
				case ATTR_MSACCESSLINKEDMODE:
					// Reports the cached linked-mode value, not MSAccessLinkedMode. A null cache
					// is reported as 0, the same as false.
					return new OdbcAttribute((int)attribute,
						AttrValType.Long,
						(attrMSAccessLinkedModeCache.HasValue && attrMSAccessLinkedModeCache.Value) ? 1 : 0);
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns def for null without attempting a parse.
		/// </summary>
		private int ToInt(string value, int def)
		{
			if (value != null)
			{
                try
                {
                    // Any conversion failure returns def. Examples: "" or "abc" (FormatException)
                    // and "2147483648" (OverflowException) all give def.
                    return Convert.ToInt32(value);
                }
                catch { }
			}
			return def;
		}

		private bool ToBool(string value, bool def)
		{
			if (value != null)
			{
                try
                {
                    // "YES" is checked first because Convert.ToBoolean accepts only "True" or
                    // "False", in any case and with surrounding spaces. Values such as "1" or "no"
                    // throw and fall back to def.
                    if (StringUtil2.NT("YES", value))
                        return true;
                    return Convert.ToBoolean(value);
                }
                catch { }
			}
			return def;
		}

        /// <summary>
        /// Determine behavior based on DSN settings
        /// </summary>
        /// <param name="key"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        private String GetConnStringDefault(String key, String def)
        {
            object builder;
            PropertyInfo prop;

            try
            {
                // Creates a fresh builder and reads the property's default value by reflection, so
                // the default comes from the configured builder type. A missing property, a
                // non-string value (the "as" cast gives null) or any exception all lead to def.
                builder = Activator.CreateInstance(OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER);
                prop = OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER.GetProperty(key);
                if (prop != null)
                    return prop.GetValue(builder, new object[0]) as String;
            }
            catch { }

            return def;
        }

        private int GetConnStringDefaultInt(String key, int def)
        {
            // With def = null passed down, a missing or non-string property reaches ToInt as null,
            // so the int default is used. For example, a missing "LimitKeySize" gives 0.
            return ToInt(GetConnStringDefault(key, null), def);
        }

        /// <summary>
        /// Maximum sizes for keys for use by Jet to create tables
        /// </summary>
        public const long ATTR_LIMITKEYSIZE = (long)20001;
        public static String CONN_LIMITKEYSIZE = "LIMIT KEY SIZE";
        public static String PROP_LIMITKEYSIZE = "LimitKeySize";
        private int attrLimitKeySize;

        /// <summary>
        /// Maximum sizes for character columns for use by Jet
        /// </summary>
        public const long ATTR_MAXIMUMCOLUMNSIZE = (long)20002;
        public static String CONN_MAXIMUMCOLUMNSIZE = "MAXIMUM COLUMN SIZE";
        public static String PROP_MAXIMUMCOLUMNSIZE = "MaximumColumnSize";
        private int attrMaximumColumnSize;

        /// <summary>
        ///  Timeout for flushing entries from query cache
        /// </summary>
        public const long ATTR_QUERYCACHE = (long)20003;
        public static String CONN_QUERYCACHE = "QUERY CACHE";
        public static String PROP_QUERYCACHE = "QueryCache";
        public static int ODBC_ACCESS_DEFAULT_QUERYCACHE = 60;
        private int attrQueryCache;

        /// <summary>
        ///  Maximum sizes for Long columns
        /// </summary>
        public const long ATTR_MAPTOLONGVARCHAR = (long)20004;
        public static String CONN_MAPTOLONGVARCHAR = "MAP TO LONG VARCHAR";
        public static String PROP_MAPTOLONGVARCHAR = "MapToLongVarchar";
        private int attrMapToLongVarchar;

        /// <summary>
        /// Indicate whether longs should be creted as varchar or WVarChar
        /// </summary>
        public const long ATTR_MAPTOWVARCHAR = (long)20005;
        public static String CONN_MAPTOWVARCHAR = "MAP TO WVARCHAR";
        public static String PROP_MAPTOWVARCHAR = "MapToWVarchar";
        private bool attrMapToWVarchar;

        /// <summary>
        /// Indicate whether int should be created as int or bigInt
        /// </summary>
        public const long ATTR_MAPTOINT = (long)20007;
        public static String CONN_MAPTOINT = "MAP TO INT";
        private bool attrMapToInt;

        /// <summary>
        /// Indicate 'language' for use by source driver
        /// </summary>
        public const long ATTR_CLIENTCULTURE = (long)20006;
        public static String CONN_CLIENTCULTURE = "CLIENT CULTURE";
        public static String PROP_CLIENTCULTURE = "ClientCulture";
        private String attrClientCulture;

        /// <summary>
        /// Indicate whether schema information should be ignored
        /// </summary>
        public const long ATTR_IGNORESCHEMA = (long)21001;
        public static String CONN_IGNORESCHEMA = "IGNORE SCHEMA";
        public static String PROP_IGNORESCHEMA = "IgnoreSchema";
        private bool attrIgnoreSchema;

        /// <summary>
        /// Indicate whether 'spschema' information should be ignored
        /// </summary>
        public const long ATTR_EXECUTESPSCHEMA = (long)21002;
        public static String CONN_EXECUTESPSCHEMA = "EXECUTE STORED PROC FOR SCHEMA";
        public static String PROP_EXECUTESPSCHEMA = "ExecuteStoredProcForSchema";
        private bool attrExecuteSpSchema;

        /// <summary>
        /// Maximum size of the log file
        /// </summary>
        public const long ATTR_MAXIMUMLOGSIZE = (long)21003;
        public static String CONN_MAXIMUMLOGSIZE = "MAX LOG FILE SIZE";
        public static String PROP_MAXIMUMLOGSIZE = "MaxLogFileSize";
        private String attrMaximumLogSize;

        /// <summary>
        /// Indicate whether the MS Access linked mode is enabled
        /// </summary>
        public const long ATTR_MSACCESSLINKEDMODE = (long)21004;
        public static String CONN_MSACCESSLINKEDMODE = "MSACCESS LINKED MODE";
        public static String PROP_MSACCESSLINKEDMODE = "MSAccessLinkedMode";
        /// <summary>
        /// Both linked-mode fields are static, so a value set through any instance is seen by every
        /// BehaviorSetting in the process. Init and the constructor never reset them.
        /// </summary>
        static private bool? attrMSAccessLinkedMode = null;
        static private bool? attrMSAccessLinkedModeCache = null;

        /// <summary>
        /// Get or set the current msaccess linked access mode
        /// </summary>
        public bool? MSAccessLinkedMode
        {
            get { return attrMSAccessLinkedMode; }
            set { attrMSAccessLinkedMode = value; }
        }

        public bool? MSAccessLinkedModeCache
        {
            get { return attrMSAccessLinkedModeCache; }
            set { attrMSAccessLinkedModeCache = value; }
        }

		/// <summary>
		/// Get the limit key size 
		/// </summary>
		public int LimitKeySize
		{
			get { return attrLimitKeySize; }
		}

		/// <summary>
		/// Get the maximum column size
		/// </summary>
		public int MaximumColumnSize
		{
			get { return attrMaximumColumnSize; }
		}


		/// <summary>
		/// Get the value for query cache attribute
		/// </summary>
		public int QueryCache
		{
			get { return attrQueryCache; }
		}

		/// <summary>
		/// Get the value for map to long varchar attribute
		/// </summary>
		public int MapToLongVarchar
		{
			get { return attrMapToLongVarchar; }
		}

		/// <summary>
		/// Get a boolean to indicate whether to map to WVarchar
		/// </summary>
		public bool MapToWVarchar
		{
			get { return attrMapToWVarchar; }
		}

		/// <summary>
		/// Get a boolean to indicate whether to map to integers
		/// </summary>
		public bool MapToInt
		{
			get { return attrMapToInt; }
		}

		/// <summary>
		/// Get a boolean to indicate whether to ignore schema information
		/// </summary>
		public bool IgnoreSchema
		{
			get { return attrIgnoreSchema; }
		}

		/// <summary>
		/// Get a boolean to indicate whether to execute 'spschema' information
		/// </summary>
		public bool ExecuteSPSchema
		{
			get { return attrExecuteSpSchema; }
		}

		/// <summary>
		/// Get the Max size of log file
		/// </summary>
		public String MaximumLogSize
		{
			get { return attrMaximumLogSize; }
		}

        /// <summary>
        /// Get the language setting that the source driver will use
        /// </summary>
        public String ClientCulture
        {
            get { return attrClientCulture; }
        }
    }

}
