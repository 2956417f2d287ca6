using System;
using System.Web;
using EvdeFen.Sql;

namespace QueryRewriting {
    /// <summary>
    /// Base class of handlers for SAP BAPI/RFC
    /// </summary>
    internal class SapMetadataBase {

        /// <summary>
        /// Cached settings of the table reader
        /// </summary>
        protected internal TableSettings TableCache;

        /// <summary>
        /// Prepares the handler for the current execution
        /// </summary>
        /// <param name="Exchange">Context of current execution</param>
        public void Initialize(RequestContext Exchange) {
            // Fields are filled in this order because the later steps read Connection and
            // RequestContext.
            Command = Exchange;
            RequestContext = Exchange.ex();
            Connection = (Connection)Exchange.Bn("connection");
            profileName = Connection.GetProfileName();
            StringUtil2.BA(Exchange.eh(), RequestContext, false);
            // Connection settings must be copied onto the row before the table settings lookup,
            // which runs a command against that row.
            SapConnectionSettingsWriter.ApplyConnectionSettings(RequestContext, Connection);
            InitialValueMode = Connection.GetSettingString("InitialValueMode");
            CheckDecimalNotation = Connection.GetSettingBool("CheckDecimalNotation", false);
            LoadTableSettings(Command, Connection, RequestContext);
            // The log file entry is removed unless file logging is enabled for the connection.
            if (!Connection.HasFlag(TraceFlags.LoggingToFile)) {
                RequestContext.BT("logfile");
            }
            string separator = RequestContext.Br("BAPINameSeparator");
            // An empty separator keeps the default "_".
            if (!StringUtil2.CZ(separator)) {
                NameSeparator = separator;
            }
            // The type mapping is built only once per instance; NUMC defaults to varchar, RAW to
            // binary.
            if (TypeMapping == null) {
                TypeMapping = new ToggleState();
                TypeMapping.SetActive(Connection.GetSettingBool("MapNUMCToVarchar", true));
                TypeMapping.SetVisible(Connection.GetSettingBool("MapRAWToVarchar", false));
            }
            // Loads the cached table settings for this profile; LoadTableSettings above has
            // already stored them under the same key.
            if (TableCache == null) {
                string cacheKey = CacheKeyPrefix + "_" + profileName;
                TableCache = (TableSettings)Connection.GetNotifier().GetHandler(cacheKey);
            }
        }

        /// <summary>
        /// Reads the supported table reader options once per profile and writes them to the row
        /// </summary>
        private void LoadTableSettings(RequestContext Exchange, Connection conn, ResultRow row) {
            // The key is shared per profile, so the system check runs only once per profile and
            // connection registry.
            string cacheKey = CacheKeyPrefix + "_" + profileName;
            TableSettings settings = (TableSettings)conn.GetNotifier().GetHandler(cacheKey);
            if (settings == null) {
                settings = new TableSettings();
                SupportSettings support = new SupportSettings();
                Exchange.oM(new SapTableMetadataCommand(), row, support);
                string options = conn.GetSettingString("RFCReadTableOptions");
                // A missing option list defaults to USE_ET_DATA_4_RETURN alone; an empty string
                // leaves both options off.
                if (options == null) {
                    options = "USE_ET_DATA_4_RETURN";
                }
                string[] optionList = StringUtil2.ky(options, ",");
                for (int i = 0; i < optionList.Length; i++) {
                    if (StringUtil2.uQ(optionList[i], "USE_ET_DATA_4_RETURN")) {
                        // Each option is set only when it is listed and also supported by the
                        // server.
                        settings.IsServerSideCounted = support.UseEtDataForReturn;
                    } else if (StringUtil2.uQ(optionList[i], "GET_SORTED")) {
                        settings.IsAggregated = support.GetSorted;
                    }
                }
                // These flags copy the server support directly, whatever options are listed.
                settings.IsVisible = support.MandtFilter;
                settings.IsTransparentTable = support.OrderBy;
                settings.IsCached = support.GetSorted;
                conn.GetNotifier().SetHandler(cacheKey, settings);
            }
            // Every flag is written to the row on every call, cached or not.
            row.sf("USE_ET_DATA_4_RETURN", StringUtil2.CD(settings.IsServerSideCounted));
            row.sf("GET_SORTED", StringUtil2.CD(settings.IsAggregated));
            row.sf("SupportMANDTFilter", StringUtil2.CD(settings.IsVisible));
            row.sf("SupportOrderBy", StringUtil2.CD(settings.IsTransparentTable));
            row.sf("SUPPORT_GET_SORTED", StringUtil2.CD(settings.IsCached));
        }

        /// <summary>
        /// Converts a two-letter language code to the SAP language code
        /// </summary>
        public static char GetLanguageCode(string escRule) {
            // Looks up the paired letter at the same index; the two arrays must stay aligned.
            for (int i = 0; i < LanguageCodes.Length; i++) {
                if (escRule.Equals(LanguageCodes[i])) {
                    return LanguageCodeLetters[i];
                }
            }

            // Unknown codes fall back to 'E'; a null code throws.
            return 'E';
        }

        /// <summary>
        /// Gets imports from the function
        /// </summary>
        /// <param name="Exchange">Context of current execution</param>
        /// <param name="functionName">Name of RFCFunction</param>
        /// <returns>Array of RFCParameterMetaCache</returns>
        protected internal static ColumnInfo2[] GetTableFields(RequestContext Exchange, string functionName) {
            return ColumnMapRewriter.J(Exchange, functionName);
        }

        /// <summary>
        /// GetRFCAttributes
        /// </summary>
        protected internal static ColumnList2 GetTableMetadata(RequestContext Exchange, string functionName) {
            return ColumnMapRewriter.H(Exchange, functionName);
        }

        /// <summary>
        /// Gets the parameter name
        /// </summary>
        public static string GetInternalName(ColumnInfo2 param) {
            // Falls back from the internal name to the properties text and then to J().
            string name = param.ResolveText("other:internalname");
            if (StringUtil2.CZ(name)) {
                name = param.ResolveText("properties");
            }
            if (StringUtil2.CZ(name)) {
                name = param.J();
            }
            return name;
        }

        /// <summary>
        /// Strips the invalid characters
        /// </summary>
        public static string StripNonIdentifierChars(string name) {
            // Keeps only ASCII letters, digits and underscore; "A-b c" becomes "Abc", and null
            // stays null.
            if (name == null) {
                return null;
            }
            char[] nameArray = name.ToCharArray();
            string result = "";
            for (int i = 0; i < nameArray.Length; i++) {
                if ((nameArray[i] >= 'A' && nameArray[i] <= 'Z') ||
                    (nameArray[i] >= 'a' && nameArray[i] <= 'z') ||
                    (nameArray[i] >= '0' && nameArray[i] <= '9') ||
                    (nameArray[i] == '_')) {
                    result += nameArray[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Checks whether a string is numberic
        /// </summary>
        protected internal static bool IsAllDigits(string str) {
            // Empty input is false; only ASCII digits count, so a sign or decimal point fails.
            bool ret = false;
            if (!StringUtil2.CZ(str)) {
                ret = true;
                for (int i = 0; i < str.Length; i++) {
                    char thisChar = str[i];
                    if (thisChar >= '0' && thisChar <= '9') {
                        // This is an integer
                    } else {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Adapts number for SAP SQL query string
        /// </summary>
        public static string NormalizeSortOrder(string number) {
            // A leading '*' gives an empty string; a trailing '-' or '/' and a leading '/' give a
            // leading minus, so "12-" becomes "-12" and "/5" becomes "-5".
            if (StringUtil2.CZ(number)) {
                return number;
            }
            if (number[0] == '*') {
                number = "";
            } else if (number[number.Length - 1] == '-' || number[number.Length - 1] == '/') {
                number = StringHelper.Y(number, 0, number.Length - 1);
                number = '-' + number.Trim();
            } else if (number[0] == '/') {
                number = '-' + StringHelper.N(number, 1).Trim();
            }
            return number;
        }

        /// <summary>
        /// Converts number to valid SAP NUM value
        /// </summary>
        public static string FormatDecimal(string number, int decPlaces) {
            // Rebuilds the number from its digits alone, right to left, adding a point after
            // decPlaces digits and dropping every other character.
            if (StringUtil2.CZ(number)) {
                return number;
            }

            int numLen = number.Length;
            bool bNeg = false;
            TextBuilder sb = new TextBuilder();
            char thisChar;

            int decCount = 0;

            // Digits are appended in reverse, and sb.N() is expected to reverse them at the end.
            for (int i = numLen - 1; i >= 0; i--) {
                thisChar = number[i];
                if (char.IsDigit(thisChar)) {
                    // Example: "12345" with 2 places gives "123.45".
                    if (decPlaces > 0 && decCount == decPlaces) {
                        sb.Md('.');
                    }
                    sb.Md(thisChar);
                    decCount++;
                } else if (thisChar == '*' && i == 0) {
                    return "";
                } else if ((thisChar == '-' || thisChar == '/') &&
                    (i == 0 || i == numLen - 1)) {
                    bNeg = true;
                }
            }

            // When there are no more digits than places, zeros are padded and "0." is added, so
            // "5" with 2 places gives "0.05".
            if (decPlaces > 0 && decCount <= decPlaces) {
                while (decCount < decPlaces) {
                    sb.Md('0');
                    decCount++;
                }
                sb.Md('.');
                sb.Md('0');
            }

            if (bNeg) {
                sb.Md('-');
            }

            return sb.N().ToString();
        }

        /// <summary>
        /// Converts the input string to valid SAP date string
        /// </summary>
        public string ConvertSapDate(string date, int centurybreak, int decYear) {
            // Expects at least eight characters in yyyyMMdd form; non-numeric parts throw; the two
            // last parameters are not used.
            int year = int.Parse(StringHelper.Y(date, 0, 4));
            int month = int.Parse(StringHelper.Y(date, 4, 6));
            int day = int.Parse(StringHelper.Y(date, 6, 8));

            // A date that passes these checks but does not exist, like month 2 day 31, throws from
            // the DateTime constructor.
            if (year > 0 && month > 0 && month < 13 && day > 0 && day < 32) {
                DateTime dtTmp = new DateTime(year, month, day);
                date = FormatIsoDate(dtTmp);
            }
            else {
                date = null;
            }

            return date;
        }

        /// <summary>
        /// Converts the string to a valid SAP time string
        /// </summary>
        public static string ConvertSapTime(string strTime) {
            // Expects at least six characters in HHmmss form; out-of-range parts give null.
            int hours = int.Parse(StringHelper.Y(strTime, 0, 2));
            int minutes = int.Parse(StringHelper.Y(strTime, 2, 4));
            int seconds = int.Parse(StringHelper.Y(strTime, 4, 6));

            if (hours >= 0 && hours <= 23 && minutes >= 0 && minutes < 60 && seconds >= 0 && seconds < 60) {
                strTime = FormatTime(hours, minutes, seconds);
            } else {
                strTime = null;
            }

            return strTime;
        }

        /// <summary>
        /// Converts DateTime to a valid SAP date string
        /// </summary>
        public string FormatIsoDate(DateTime date) {
            // Example: 2024-03-05 is written as "2024-03-05"; years above 9999 are not supported.
            char[] charDate = new char[10];
            WriteFourDigits(charDate, 0, date.Year);
            charDate[4] = '-';
            WriteTwoDigits(charDate, 5, date.Month);
            charDate[7] = '-';
            WriteTwoDigits(charDate, 8, date.Day);
            string ret = new string(charDate);
            return ret;
        }

        /// <summary>
        /// Converts hours, minutes and seconds to a valid SAP time string
        /// </summary>
        public static string FormatTime(int hours, int minutes, int seconds) {
            // Example: 7, 5, 9 gives "07:05:09"; values above 99 give wrong characters.
            char[] charTime = new char[8];
            WriteTwoDigits(charTime, 0, hours);
            charTime[2] = ':';
            WriteTwoDigits(charTime, 3, minutes);
            charTime[5] = ':';
            WriteTwoDigits(charTime, 6, seconds);
            string ret = new string(charTime);
            return ret;
        }

        /// <summary>
        /// Resolves the table targeted by the current query
        /// </summary>
        protected internal TableInfo BuildQueryTable(RequestContext Exchange) {

            var conn = (Connection)Exchange.Bn("connection");

            var query = (ICommandText)Exchange.Bn("query");

            var qMetaCache = query.c();
            // A query with no parsed metadata is reported as invalid SQL with its text.
            if (qMetaCache == null) {
                throw ExceptionConverter.WrapRecord(new ErrorRecord("Invalid SQL: " + query.k()));
            }

            var rsRequest = qMetaCache.Tv();

            return ColumnMapRewriter.X(conn, rsRequest.GetCatalog(), rsRequest.GetSchema(), rsRequest.GetName());
        }

        /// <summary>
        /// Gets the SAP language code of the configured language
        /// </summary>
        protected internal string GetSapLanguageCode() {
            string language = RequestContext.Br("Language");
            string retl = "E"; //default to English
            // Empty or "EN" gives "E" without the map lookup; other codes are looked up in upper
            // case.
            if (!(StringUtil2.CZ(language) || StringUtil2.uQ("EN", language))) {
                var decodeMap = GetLanguageMap();
                retl = decodeMap.Y(language.ToUpper());
            }
            return retl;
        }

        /// <summary>
        /// Type 6 is reformatted as a timestamp, 5 as yyyyMMdd, 17 as HHmmss; other types pass
        /// through; empty input gives "".
        /// </summary>
        protected internal string ConvertSapDateValue(string strDate, int ivSAPDataType) {
            if (StringUtil2.CZ(strDate)) {
                return "";
            }

            string retDate = strDate;
            
            if (ivSAPDataType == 6) {
                retDate = ReformatDate(strDate, "yyyy-MM-dd HH:mm:ss.fffffff");
            } else {
                if (ivSAPDataType == 5) {
                    retDate = ReformatDate(strDate, "yyyyMMdd");
                }
                else {
                    if (ivSAPDataType == 17) {
                        retDate = ReformatDate(strDate, "HHmmss");
                    }
                }
            }
            return retDate;
        }

        protected internal bool IsTransparentTable(string tblName) {
            var tblInfo = ColumnMapRewriter.X(Connection, null, null, tblName);
            var retval = tblInfo.vs("other:tableClass");
            
            // Only TRANSP and CLUSTER tables count as transparent here.
            return StringUtil2.uQ(retval, "TRANSP") || StringUtil2.uQ(retval, "CLUSTER");
        }

        protected internal bool IsSapStandardName(string tblName) {
            // Names starting with Z or Y are treated as customer names.
            return (!StringUtil2.uW(tblName, "Z")) && (!StringUtil2.uW(tblName, "Y"));
        }

        protected internal bool IsSapSystemName(string tblName) {
            // Same as above, but names starting with CI_ are also excluded.
            return (!StringUtil2.uW(tblName, "Z")) && (!StringUtil2.uW(tblName, "Y")) && (!StringUtil2.uW(tblName, "CI_"));
        }

        /// <summary>
        /// Converts SAP's response string value into a valid .NET date time value 
        /// </summary>
        private string ReformatDate(string strDate, string strFormatter) 
        {
            DateValue tsDate = null;
            try
            {
                // A failed exact parse falls back to general parsing; if that fails too, the final
                // call throws.
                tsDate = DateValue.I(strDate, strFormatter);
            }
            catch (Exception){
                //do nothing
            }

            if (tsDate == null) {
                tsDate = DateValue.F(strDate);
            }

            return tsDate.gu(strFormatter);
        }

        /// <summary>
        /// Converts two-digit character language codes into SAP-defined language codes
        /// </summary>
        private PropertyDictionary<string, string> GetLanguageMap() {
            // The shared static map is filled on first use; the fill itself is not locked.
            if (languageMap.Y() == 0) {
            //http://help.sap.com/saphelp_nw04/helpdata/en/22/ef82f8690811d2948c0000e80dd6ee/frameset.htm
                languageMap.W("SR", "0");
                languageMap.W("ZH", "1");
                languageMap.W("TH", "2");
                languageMap.W("KO", "3");
                languageMap.W("RO", "4");
                languageMap.W("SL", "5");
                languageMap.W("HR", "6");
                languageMap.W("MS", "7");
                languageMap.W("UK", "8");
                languageMap.W("ET", "9");
                languageMap.W("AR", "A");
                languageMap.W("HE", "B");
                languageMap.W("CS", "C");
                languageMap.W("DE", "D");
                languageMap.W("EN", "E");
                languageMap.W("FR", "F");
                languageMap.W("EL", "G");
                languageMap.W("HU", "H");
                languageMap.W("IT", "I");
                languageMap.W("JA", "J");
                languageMap.W("DA", "K");
                languageMap.W("PL", "L");
                languageMap.W("ZF", "M");
                languageMap.W("NL", "N");
                languageMap.W("NO", "O");
                languageMap.W("PT", "P");
                languageMap.W("SK", "Q");
                languageMap.W("RU", "R");
                languageMap.W("ES", "S");
                languageMap.W("TR", "T");
                languageMap.W("FI", "U");
                languageMap.W("SV", "V");
                languageMap.W("BG", "W");
                languageMap.W("LT", "X");
                languageMap.W("LV", "Y");
                languageMap.W("Z1", "Z");
                languageMap.W("AF", "a");
                languageMap.W("IS", "b");
                languageMap.W("CA", "c");
                languageMap.W("SH", "d");
                languageMap.W("ID", "i");
                languageMap.W("HI", "묩");
                languageMap.W("KK", "뱋");
                languageMap.W("VI", "쁩");
            }
            
            return languageMap;
        }

        /// <summary>
        /// Converts time to a char array and inserts it 
        /// at index into given char array
        /// </summary>
        private static void WriteTwoDigits(char[] charTime, int i, int time) {
            // Writes exactly two digits, so values must be in 0 to 99.
            charTime[i] = ToDigitChar(time / 10);
            charTime[i + 1] = ToDigitChar(time % 10);
        }

        /// <summary>
        /// Converts year to a char array and inserts it 
        /// at index into given char array
        /// </summary>
        private static void WriteFourDigits(char[] charDate, int i, int year) {
            // Writes exactly four digits, so the year must be in 0 to 9999.
            charDate[i] = ToDigitChar(year / 1000);
            charDate[i + 1] = ToDigitChar(year / 100 % 10);
            charDate[i + 2] = ToDigitChar(year / 10 % 10);
            charDate[i + 3] = ToDigitChar(year % 10);
        }

        /// <summary>
        /// Converts digit to char
        /// </summary>
        private static char ToDigitChar(int i) {
            // Adds the code of '0', so only 0 to 9 give digit characters.
            char ch = (char) (i + 48);
            return ch;
        }

        /// <summary>
        /// The connection
        /// </summary>
        protected internal Connection Connection = null;

        /// <summary>
        /// The SQL query result
        /// </summary>
        protected internal ResultRow RequestContext = null;

        /// <summary>
        /// Context of current execution
        /// </summary>
        protected internal RequestContext Command = null;

        /// <summary>
        /// Delimiter for marked out BAPI names
        /// </summary>
        protected internal string NameSeparator = "_";

        /// <summary>
        /// Mapping options for NUMC and RAW fields
        /// </summary>
        protected internal ToggleState TypeMapping = null;

        /// <summary>
        /// Initial value for null import fields with same data type as its parent, "PARENT" or
        /// Default value for null import fields, "NULL", "EMPTY"
        /// </summary>
        protected internal string InitialValueMode = "";

        /// <summary>
        /// Indicate whether to check separator in DECIMALS, true or false
        /// </summary>
        protected internal bool CheckDecimalNotation = false;

        private string profileName = "";
        
        /// <summary>
        /// Letters line up by index with LanguageCodes below; change both together.
        /// </summary>
        public static char[] LanguageCodeLetters = new char[] { 'a', 'A', 'W', 'c', '1', 'M', '6', 'C', 'K', 'N', 'E', '9', 'U', 'F', 'D', 'G', 'B', 'H', 'b', 'i', 'I', 'J', '3', 'Y', 'X', '7', 'O', 'L', 'P', 'Z', '4', 'R', '0', 'd', 'Q', '5', 'S', 'V', '2', 'T', '8' };

        public static string[] LanguageCodes = new string[] { "AF", "AR", "BG", "CA", "ZH", "ZF", "HR", "CS", "DA", "NL", "EN", "ET", "FI", "FR", "DE", "EL", "HE", "HU", "IS", "ID", "IT", "JA", "KO", "LV", "LT", "MS", "NO", "PL", "PT", "Z1", "RO", "RU", "SR", "SH", "SK", "SL", "ES", "SV", "TH", "TR", "UK" };

        public static string CacheKeyPrefix = "HAS_UPDATE_SYS_INFO";

        public static string DefaultValue = "Default";

        public static string KeyColumnName = "Key";

        public static string MaxRowsKey = "MaxRows";

        public static string ChangeDataCaptureKey = "ChangeDataCapture";

        private static PropertyDictionary<string,string> languageMap = new PropertyDictionary<string,string>();

        public sealed class ColumnMetadata {
            public string Alias;
            
            public string SourceType;
            
            public string Label;

            public string AbapType;

            /// <summary>
            /// SAP DataType
            /// </summary>
            public string DomainName;

            public string ShortType;

            /// <summary>
            /// SAP Length
            /// </summary>
            public string LengthText;

            /// <summary>
            /// SAP Length as Int
            /// </summary>
            public int Precision;

            /// <summary>
            /// SAP Length as Int (for C and N only)
            /// </summary>
            public int MaxWidth;

            public int DisplayWidth;

            public bool IsKey = false;

            public bool IsNullable = true;

            /// <summary>
            /// Indicate whether description column should be caught in current parsing
            /// </summary>
            public bool IsIncluded = true;
            
            public string DataTypeName = "";

            public ToggleState Mapping;

            public int Scale;
            
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="dc"></param>
            public ColumnMetadata(ToggleState dc) {
                Mapping = dc;
            }

            /// <summary>
            /// Gets sqlTypeName
            /// </summary>
            public string GetDataTypeName() {
                // An empty type name means the type has not been resolved yet; unknown ABAP types
                // stay empty and are resolved again on every call.
                if ("".Equals(this.DataTypeName)) {
                    ResolveDataType(); // if this has not been initiated yet
                }
                return this.DataTypeName;
            }

            /// <summary>
            /// Gets scale
            /// </summary>
            public int GetScale() {
                if ("".Equals(this.DataTypeName)) {
                    ResolveDataType(); // if this has not been initiated yet
                }
                return this.Scale;
            }

            /// <summary>
            /// Converts the field mean-SAP-DataType+length
            /// to suitable SQL-Type (sqlTypeName) and length (Precision) + scale value
            /// </summary>
            private void ResolveDataType() {
                int len = StringUtil2.CG(this.LengthText);
                
                if ("C".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "string";
                } 
                else if ("N".Equals(this.AbapType)) 
                {
                    if (this.Mapping.GetActive()) {
                        this.DataTypeName = "string";
                    }
                    else {
                        // Without NUMC mapping: above 18 digits gives decimal, 10 to 18 gives
                        // bigint, fewer gives int.
                        this.DataTypeName = this.Precision > 18 ? "decimal" : (this.Precision >= 10 ? "bigint" : "int");
                    }
                } 
                else if ("D".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "date";
                } 
                else if ("T".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "time";
                } 
                else if ("X".Equals(this.AbapType)) 
                {
                    if (this.Mapping.GetVisible()) {
                        this.DataTypeName = "string";
                    }
                    else {
                        this.DataTypeName = "binary";
                    }
                    
                } 
                else if ("I".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "int";
                    this.Scale = 0;
                    this.DisplayWidth = 10;
                } 
                else if ("P".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "double";
                    this.Scale = len;
                    // A packed field holds two digits per byte minus a sign nibble: 8 bytes give
                    // 15 digits.
                    this.DisplayWidth = this.DisplayWidth * 2 - 1;
                    if (this.DomainName.Equals("QUAN") || this.DomainName.Equals("DEC") || this.DomainName.Equals("CURR")) {
                        this.DataTypeName = "decimal";
                    }

                    // When the digit count is no larger than the scale, the declared width is used
                    // instead.
                    if (this.DisplayWidth <= this.Scale && this.MaxWidth > this.Scale) {
                        this.DisplayWidth = this.MaxWidth;
                    }
                } 
                else if ("a".Equals(this.AbapType)) 
                {
                    // A fixed scale marks this decimal float type; the width follows the packed
                    // rule above.
                    this.Scale = -369;
                    this.DisplayWidth = this.DisplayWidth * 2 - 1;
                    this.DataTypeName = "decimal";
                    if (this.MaxWidth > this.DisplayWidth) {
                        this.DisplayWidth = this.MaxWidth;
                    }
                } 
                else if ("e".Equals(this.AbapType)) 
                {
                    this.Scale = -6111;
                    this.DisplayWidth = this.DisplayWidth * 2 - 1;
                    this.DataTypeName = "decimal";
                    if (this.MaxWidth > this.DisplayWidth) {
                        this.DisplayWidth = this.MaxWidth;
                    }
                } 
                else if ("F".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "double";
                    this.Scale = 16;
                    this.DisplayWidth = 32;
                } 
                else if ("b".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "int";
                    this.DisplayWidth = 3;
                } 
                else if ("s".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "int";
                    this.DisplayWidth = 6;
                } 
                else if ("8".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "bigint";
                    this.DisplayWidth = 8;
                } 
                else if ("p".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "timestamp";
                } 
                else if ("g".Equals(this.AbapType) || "y".Equals(this.AbapType) || "u".Equals(this.AbapType) || "v".Equals(this.AbapType) || "h".Equals(this.AbapType) || "l".Equals(this.AbapType)) 
                {
                    this.DataTypeName = "string";
                }
            }
        }
    }
}
