/*
 * Static helpers for a query layer. They map between CLR types, DbType values and type-name
 * strings, and parse boolean and integer text. They turn connection-string entries and stored
 * settings into request parameters, and bind query parameters onto column definitions. They also
 * write trace messages, build short names for function-call expressions, and fetch column metadata
 * through a connection. The only shared data is the type-name table, which the static constructor
 * fills once and E reads afterwards. The metadata lookups chain: C calls p, which calls s, and l
 * calls n, which calls O, each level resolving one more input.
 */
namespace QueryEngine
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Text.RegularExpressions;

    internal class IntParser
    {

        static readonly Regex safeValuePattern = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);

        /// <summary>
        /// Maps a CLR type to a DbType. TimeSpan is tested before the switch because its TypeCode
        /// is Object, so the switch alone would give DbType.Object instead of DbType.Time. Type
        /// codes without an arm, such as Char, fall to the default arm and throw a SystemException,
        /// as TypeCode.Empty does.
        /// </summary>
        public static DbType G(Type type)
        {
            return (type == typeof(System.TimeSpan)) ? DbType.Time : (Type.GetTypeCode(type)) switch {
                TypeCode.Empty => throw new System.SystemException(ErrorFactory.G("Invalid data type", new object[0])),
                TypeCode.SByte => DbType.SByte,
                TypeCode.UInt16 => DbType.UInt16,
                TypeCode.UInt32 => DbType.UInt32,
                TypeCode.UInt64 => DbType.UInt64,
                TypeCode.Object => DbType.Object,
                TypeCode.DBNull => DbType.Object,
                TypeCode.Boolean => DbType.Boolean,
                TypeCode.Byte => DbType.Byte,
                TypeCode.Int16 => DbType.Int16,
                TypeCode.Int32 => DbType.Int32,
                TypeCode.Int64 => DbType.Int64,
                TypeCode.Single => DbType.Single,
                TypeCode.Double => DbType.Double,
                TypeCode.Decimal => DbType.Decimal,
                TypeCode.DateTime => DbType.DateTime,
                TypeCode.String => DbType.String,
                _ => throw new System.SystemException(ErrorFactory.G("Invalid data type", new object[0])),
            };
        }

        /// <summary>
        /// Lower-case type names mapped to CLR types, with plain and "xs:"-prefixed spellings side
        /// by side. The static constructor writes it and E only reads it.
        /// </summary>
        static readonly Dictionary<string, Type> typeMap;

        /// <summary>
        /// Runs once before first use of the class, so every caller of E sees the full table. Keys
        /// must be lower case, because E lowers its input before the lookup.
        /// </summary>
        static IntParser()
        {
            typeMap = new Dictionary<string, Type>();
            typeMap["string"] = typeof(string);
            typeMap["int"] = typeof(int);
            typeMap["int16"] = typeof(int);
            typeMap["xs:int"] = typeof(int);
            typeMap["integer"] = typeof(int);
            typeMap["xs:integer"] = typeof(int);
            typeMap["int32"] = typeof(int);
            typeMap["long"] = typeof(long);
            typeMap["xs:long"] = typeof(long);
            typeMap["int64"] = typeof(long);
            typeMap["bool"] = typeof(bool);
            typeMap["xs:bool"] = typeof(bool);
            typeMap["boolean"] = typeof(bool);
            typeMap["xs:boolean"] = typeof(bool);
            typeMap["datetime"] = typeof(DateTime);
            typeMap["xs:datetime"] = typeof(DateTime);
            typeMap["date"] = typeof(DateTime);
            typeMap["xs:date"] = typeof(DateTime);
            typeMap["decimal"] = typeof(decimal);
            typeMap["xs:decimal"] = typeof(decimal);
            typeMap["time"] = typeof(System.TimeSpan);
            typeMap["xs:time"] = typeof(System.TimeSpan);
            typeMap["double"] = typeof(double);
            typeMap["xs:double"] = typeof(double);
            typeMap["object"] = typeof(object);
            typeMap["type"] = typeof(Type);
        }

        /// <summary>
        /// Same as E with nullIfUnknown false, so it never returns null: an unknown name gives
        /// typeof(string).
        /// </summary>
        public static Type r(string typeName)
        {
            Type result = E(typeName, false);
            return result;
        }

        /// <summary>
        /// Resolves a type name in three steps: the table, then Type.GetType on the text as
        /// written, then a fallback. For example, "XS:Int" is lowered to "xs:int" and gives int. A
        /// name absent from the table, such as "System.Guid", is handed to Type.GetType. A name
        /// neither step resolves gives null or string, depending on nullIfUnknown.
        /// </summary>
        public static Type E(string typeName, bool nullIfUnknown)
        {
            // A null or empty name is treated as string and skips both lookups.
            if (string.IsNullOrEmpty(typeName))
                return typeof(string);
            string key = typeName.ToLower();
            Type type = typeMap.ContainsKey(key) ? typeMap[key] : null;
            if (type != null)
                return type;
            // Any exception from Type.GetType, for example on a malformed assembly-qualified name,
            // is swallowed, so the method falls through to the fallback instead of throwing.
            try
            {
                type = Type.GetType(typeName);
                if (type != null)
                    return type;
            }
            catch
            {
            }
            return nullIfUnknown ? null : typeof(string);
        }

        /// <summary>
        /// Turns a DbType back into a short type name. Every DbType without a case here, including
        /// String, Guid and Binary, gives "string".
        /// </summary>
        public static string w(DbType type)
        {
            switch (type)
            {
                case DbType.SByte:
                    return "int";
                case DbType.UInt16:
                    return "uint";
                case DbType.UInt32:
                    return "uint";
                case DbType.UInt64:
                    return "ulong";
                case DbType.Boolean:
                    return "boolean";
                case DbType.Byte:
                    return "uint";
                case DbType.Int16:
                    return "int";
                case DbType.Int32:
                    return "int";
                case DbType.Int64:
                    return "long";
                case DbType.Single:
                    return "float";
                case DbType.Double:
                    return "double";
                case DbType.Decimal:
                    return "decimal";
                case DbType.DateTime:
                    return "datetime";
                case DbType.Time:
                    return "time";
                default:
                    return "string";
            }
        }

        /// <summary>
        /// Plain casts between int and CommandBehavior, in D and in l. No value is checked, so any
        /// int becomes a flag combination and comes back unchanged.
        /// </summary>
        public static CommandBehavior D(int value)
        {
            CommandBehavior behavior = (CommandBehavior)value;
            return behavior;
        }

        public static int l(CommandBehavior behavior)
        {
            int value = (int)behavior;
            return value;
        }

        /// <summary>
        /// Reads loose boolean text. The text is trimmed and lowered first, so " Yes " and "TRUE"
        /// give true. Null, empty, "0", "n", "no", "false" and any unrecognised text such as
        /// "maybe" all give false, so the second test only documents the false words.
        /// </summary>
        public static bool s(string text)
        {
            if (text == null || text.Length <= 0)
                return false;
            text = text.Trim().ToLower();
            if (text.Equals("1") || text.Equals("y") || text.Equals("yes") || text.Equals("true"))
                return true;
            if (text.Equals("0") || text.Equals("n") || text.Equals("no") || text.Equals("false"))
                return false;
            return false;
        }

        /// <summary>
        /// Collects connection-string entries into a ColumnOptions, keyed by keyword. When a
        /// keyword repeats, the first occurrence wins because later ones fail the ContainsKey test.
        /// A null value is stored as "", and entries with a null keyword are dropped.
        /// </summary>
        public static ColumnOptions x(string connectionString)
        {
            ColumnOptions options = new ColumnOptions();
            ConnectionStringParser parser = new ConnectionStringParser(connectionString);
            for (ConnectionStringEntry entry = parser.NextEntry(); entry != null; entry = parser.NextEntry())
            {
                if (entry.Keyword != null && !options.ContainsKey(entry.Keyword))
                    options.r(entry.Keyword, entry.Value == null ? "" : entry.Value);
            }
            return options;
        }

        /// <summary>
        /// Copies connection settings from the store into request parameters. Each setting is
        /// passed on only when MetadataHelper.Hs returns false for it, and many are stored under a
        /// different parameter name. Cookies, settings whose names start with "intconfig", and
        /// custom headers get their own parsing at the end.
        /// </summary>
        public static void o(IRequestParameters parameters, ITableStore store)
        {
            if (!(MetadataHelper.Hs(store.GetStringSetting("SSLCert"))))
                parameters.SetParameter("SSLCert", store.GetStringSetting("SSLCert"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("SSLServerCert"))))
                parameters.SetParameter("SSLCert", store.GetStringSetting("SSLServerCert"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("Logfile"))))
                parameters.SetParameter("Logfile", store.GetStringSetting("Logfile"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("Verbosity"))))
                parameters.SetParameter("Verbosity", store.GetStringSetting("Verbosity"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("FirewallServer"))))
                parameters.SetParameter("firewall_server", store.GetStringSetting("FirewallServer"));
            string firewallType = store.GetStringSetting("FirewallType");
            // FirewallType is upper-cased before it is stored. It is not passed on at all when it
            // equals "NONE" in any letter case, so "none" and "None" both leave firewall_type
            // unset.
            if (!(MetadataHelper.Hs(firewallType) || firewallType.ToUpper().Equals("NONE")))
                parameters.SetParameter("firewall_type", firewallType.ToUpper());
            if (!(MetadataHelper.Hs(store.GetStringSetting("FirewallUser"))))
                parameters.SetParameter("firewall_user", store.GetStringSetting("FirewallUser"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("FirewallPassword"))))
                parameters.SetParameter("firewall_password", store.GetStringSetting("FirewallPassword"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("FirewallPort"))))
                parameters.SetParameter("firewall_port", store.GetStringSetting("FirewallPort"));
            // ProxyAutoDetect and ProxyAuthScheme are upper-cased on the way through; the other
            // settings are copied as written.
            if (!(MetadataHelper.Hs(store.GetStringSetting("ProxyAutoDetect"))))
                parameters.SetParameter("proxy_auto", store.GetStringSetting("ProxyAutoDetect").ToUpper());
            if (!(MetadataHelper.Hs(store.GetStringSetting("ProxyAuthScheme"))))
                parameters.SetParameter("proxy_authscheme", store.GetStringSetting("ProxyAuthScheme").ToUpper());
            if (!(MetadataHelper.Hs(store.GetStringSetting("ProxySSLType"))))
                parameters.SetParameter("proxy_ssltype", store.GetStringSetting("ProxySSLType"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("ProxyServer"))))
                parameters.SetParameter("proxy_server", store.GetStringSetting("ProxyServer"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("ProxyUser"))))
                parameters.SetParameter("proxy_user", store.GetStringSetting("ProxyUser"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("ProxyPassword"))))
                parameters.SetParameter("proxy_password", store.GetStringSetting("ProxyPassword"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("ProxyPort"))))
                parameters.SetParameter("proxy_port", store.GetStringSetting("ProxyPort"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("Timeout"))))
                parameters.SetParameter("timeout", store.GetStringSetting("Timeout"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("HTTPTestFile"))))
                parameters.SetParameter("__httptestfile", store.GetStringSetting("HTTPTestFile"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("GenerateHTTPTestFile"))))
                parameters.SetParameter("__genhttptestfile", store.GetStringSetting("GenerateHTTPTestFile"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("GenerateHTTPTestFileParams"))))
                parameters.SetParameter("__genhttptestfileparams", store.GetStringSetting("GenerateHTTPTestFileParams"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("UseHTTPLight"))))
                parameters.SetParameter("UsePlatformHTTP", store.GetStringSetting("UseHTTPLight"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("UseManagedSecurityAPI"))))
                parameters.SetParameter("usemanagedsecurityapi", store.GetStringSetting("UseManagedSecurityAPI"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("UseInternalSecurityAPI"))))
                parameters.SetParameter("useinternalsecurityapi", store.GetStringSetting("UseInternalSecurityAPI"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("UseHTTPKeepAlive"))))
                parameters.SetParameter("usehttpkeepalive", store.GetStringSetting("UseHTTPKeepAlive"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("RecordToFile"))))
                parameters.SetParameter("recordtofile", store.GetStringSetting("RecordToFile"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("OAuthTokenLeaseTime"))))
                parameters.SetParameter("OAuthTokenLeaseTime", store.GetStringSetting("OAuthTokenLeaseTime"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("SSLClientCertType"))))
                parameters.SetParameter("SSLClientCertType", store.GetStringSetting("SSLClientCertType"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("SSLClientCert"))))
                parameters.SetParameter("SSLClientCert", store.GetStringSetting("SSLClientCert"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("SSLClientCertPassword"))))
                parameters.SetParameter("SSLClientCertPassword", store.GetStringSetting("SSLClientCertPassword"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("SSLClientCertSubject"))))
                parameters.SetParameter("SSLClientCertSubject", store.GetStringSetting("SSLClientCertSubject"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("SupportEnhancedSQL"))))
                parameters.SetParameter("SupportEnhancedSQL", store.GetStringSetting("SupportEnhancedSQL"));
            if (!(MetadataHelper.Hs(store.GetStringSetting("ReturnEmptyCatalogAndSchema"))))
                parameters.SetParameter("ReturnEmptyCatalogAndSchema", store.GetStringSetting("ReturnEmptyCatalogAndSchema"));
            // The cookie string goes to I, which spreads it over the indexed cookiename and
            // cookievalue parameters.
            if (!(MetadataHelper.Hs(store.GetStringSetting("cookies"))))
                I(store.GetStringSetting("cookies"), parameters);
            // Scans all setting names for pass-through internal settings.
            ResultList<string> settingNames = store.GetSettingNames();
            using (Cursor<string> names = settingNames.B())
            {
                while (names.MoveNext())
                {
                    string settingName = names.Current;
                    // The prefix test is case-sensitive ("intconfig"). The cut uses the length of
                    // "IntConfig", which is also nine characters. For example, setting
                    // "intconfigFoo" with value "1" yields the parameter "internalconfig#" =
                    // "Foo=1".
                    if (settingName.StartsWith("intconfig"))
                    {
                        string name = StringUtil2.s(settingName, "IntConfig".Length);
                        string value = store.GetStringSetting(settingName);
                        // An internal setting whose stripped name or value fails the Hs test
                        // raises a MetadataException. The exception interrupts the loop, and the
                        // custom-header step below does not run.
                        if (!(MetadataHelper.Hs(name) || MetadataHelper.Hs(value)))
                            parameters.SetParameter("internalconfig#", name + "=" + value);
                        else
                            throw new MetadataException("Connection Exception", "Internal config name and value cannot be empty.");
                    }
                }
            }
            if (!(MetadataHelper.Hs(store.GetStringSetting("customheaders"))))
            {
                // Custom headers are split on '\n'. A trailing '\r' is removed from each line, so
                // CRLF-separated text works as well.
                string[] headers = MetadataHelper.HG(store.GetStringSetting("customheaders"), '\n');
                int index = 0;
                for (int count = headers.Length; index < count; index++)
                {
                    headers[index] = headers[index].Replace("\r", "");
                    int separator = headers[index].IndexOf(':');
                    // A line is used only if its colon is past index 0 and at least one character
                    // follows it. Lines without a colon, or starting with one, are skipped
                    // silently.
                    if (!(separator <= 0 || !(headers[index].Length > separator + 1)))
                    {
                        // The value is taken from two characters after the colon, which skips a
                        // "name: " space. For "X-Key: abc", the name is "X-Key" and the value is
                        // "abc".
                        parameters.SetParameter("header:name#", headers[index].Substring(0, separator));
                        parameters.SetParameter("header:value#", headers[index].Substring(separator + 2));
                    }
                }
            }
        }

        /// <summary>
        /// Splits the cookie text on ';' and trims each piece. Every piece holding '=' gets the
        /// cookiename and cookievalue slots that match its position in the split array. Pieces
        /// without '=' are skipped but still use up their index, so "a=1; b; c=2" fills slots 0 and
        /// 2.
        /// </summary>
        public static void I(string cookies, IRequestParameters parameters)
        {
            string[] pairs = MetadataHelper.HG(cookies, ';');
            int index = 0;
            for (int count = pairs.Length; index < count; index++)
            {
                string pair = pairs[index].Trim();
                if (pair.IndexOf('=') > -1)
                {
                    parameters.SetParameterAt("cookiename", StringUtil2.q(pair, 0, pair.IndexOf('=')), index);
                    // When '=' is the last character, as in "c=", the value is set to ""
                    // explicitly instead of reading past the end of the text.
                    if (pair.IndexOf('=') < pair.Length - 1)
                        parameters.SetParameterAt("cookievalue", StringUtil2.s(pair, pair.IndexOf('=') + 1), index);
                    else
                        parameters.SetParameterAt("cookievalue", "", index);
                }
            }
        }

        /// <summary>
        /// Quotes a value for use inside a key=value;... string when it holds '=' or ';'. The
        /// builder receives a '"', the text with each '"' doubled, and a closing '"', so a;b"c
        /// becomes "a;b""c". Null, empty and values without those characters come back unchanged.
        /// </summary>
        public static string U(string value)
        {
            if (value != null && value.Length > 0)
            {
                bool needsQuotes = value.IndexOf('=') > -1 || value.IndexOf(';') > -1;
                if (needsQuotes)
                {
                    SqlBuilder builder = new SqlBuilder();
                    builder.eW('"');
                    builder.eW(value.Replace("\"", "\"\""));
                    builder.eW('"');
                    return builder.ToString();
                }
            }
            return value;
        }

        /// <summary>
        /// Searches a condition tree for a comparison whose left side matches name, and returns
        /// that comparison's right side. Nodes are processed through the pending list. A node that
        /// is not a ComparisonCondition is cast to LogicalCondition, and both of its sides are
        /// queued. The result is null when the condition is null or no comparison matches.
        /// </summary>
        internal static SqlExpression M(Condition condition, string name)
        {
            if (condition == null)
                return null;
            SequenceView<SqlExpression> pending = new SequenceView<SqlExpression>();
            pending.Add(condition);
            while (pending.r() > 0)
            {
                SqlExpression expression = pending.r(0);
                if (expression is ComparisonCondition)
                {
                    ComparisonCondition comparison = (ComparisonCondition)expression;
                    if (comparison.Left() is CommandType && ((NamedExpression)(object)comparison.Left()).Equals(name))
                        return comparison.Right();
                }
                else
                {
                    LogicalCondition logical = (LogicalCondition)expression;
                    pending.Add(logical.Left());
                    pending.Add(logical.Right());
                }
            }
            return null;
        }

        /// <summary>
        /// Binds query parameters onto the query's column definitions. Each column receives a new
        /// DataValue built from the matched parameter and the given options. Nothing happens when
        /// the query, query.T() or its column list is null.
        /// </summary>
        public static void M(CacheQuery query, ResultList<QueryParameter> parameters, string[] options)
        {
            if (query != null && query.T() != null)
            {
                ExpressionList<ColumnDefinition2> columns = query.T().M();
                if (columns != null)
                    if (query.TO() != null || query.Tp() != null)
                    {
                        int index = 0;
                        using (ListEnumerator<ColumnDefinition2> items = columns.T())
                        {
                            while (items.MoveNext())
                            {
                                ColumnDefinition2 column = items.Current;
                                QueryParameter parameter = G(parameters, index);
                                // A column with no parameter at its position stops the binding
                                // with a MetadataException naming the column. Columns bound before
                                // it keep their new values.
                                if (parameter == null)
                                    throw new MetadataException("EvdeFenStatement", ErrorFactory.G("Unable to bind the parameter: {0}.", new object[] { column.y() }));
                                column.s(new DataValue(parameter.E(), parameter.q(), options));
                                index++;
                            }
                        }
                    }
                    else
                        using (ListEnumerator<ColumnDefinition2> items = columns.T())
                        {
                            while (items.MoveNext())
                            {
                                ColumnDefinition2 column = items.Current;
                                // Otherwise, each column is matched by its name through r, which
                                // ignores a leading '@' on either side.
                                QueryParameter parameter = r(parameters, column.y());
                                if (parameter == null)
                                    throw new MetadataException("EvdeFenStatement", ErrorFactory.G("Unable to bind the parameter: {0}.", new object[] { column.y() }));
                                column.s(new DataValue(parameter.E(), parameter.q(), options));
                            }
                        }
            }
        }

        /// <summary>
        /// CachedReaderBase row sets report GetCursorType. Any other row set reports its column
        /// count through the same long result.
        /// </summary>
        public static long I(IRowSet rowSet)
        {
            return rowSet is CachedReaderBase ? ((CachedReaderBase)rowSet).GetCursorType() : rowSet.GetColumnCount();
        }

        /// <summary>
        /// Writes a level-2 trace line for one fetched page: the result count and the time elapsed
        /// since startTime, measured against Clock.l(). The next-page token is appended only when
        /// it is non-null.
        /// </summary>
        public static void r(ConnectionBase connection, string nextPage, long resultCount, long startTime)
        {
            SqlBuilder message = new SqlBuilder();
            message.eW(MessageResources.Format("Page successful: {0} results ({1} ms)."
                , new object[] { resultCount, Clock.l() - startTime }));
            if (nextPage != null)
                message.eW(" ").eW(MessageResources.Format("NextPage: [{0}].", new object[] { nextPage }));
            connection.WriteTrace(message.ToString(), 2);
        }

        /// <summary>
        /// Writes a level-1 trace line for an executed query. A note is added when ModeBits reports
        /// bit 2 set in mode. The result count appears only when query.B() is non-null; otherwise
        /// only the elapsed time is shown.
        /// </summary>
        public static void r(ConnectionBase connection, CacheQuery query, int mode, long resultCount, long startTime)
        {
            SqlBuilder message = new SqlBuilder();
            message.eW(MessageResources.Format("Executed query: [{0}].", new object[] { query.C() }));
            if (ModeBits.IsBit2Set(mode))
                message.eW(" ").eW(MessageResources.Format("Mode: [Schema Only].", new object[0]));
            if (query.B() != null)
                message.eW(" ").eW(MessageResources.Format("Success: {0} results ({1} ms).", new object[] {resultCount,
           Clock.l() - startTime
                    }));
            else
                message.eW(" ").eW(MessageResources.Format("Success: ({0} ms).", new object[] {
           Clock.l() - startTime
                    }));
            connection.WriteTrace(message.ToString(), 1);
        }

        public static QueryParameter r(ResultList<QueryParameter> parameters, string name)
        {
            for (int index = 0; index < parameters.h(); index++)
            {
                QueryParameter parameter = parameters.Ru(index);
                string wanted = name.StartsWith("@") ? StringUtil2.s(name, 1) : name;
                string parameterName = parameter.B();
                parameterName = parameterName != null && parameterName.StartsWith("@") ? StringUtil2.s(parameterName, 1) : parameterName;
                if (MetadataHelper.HX(wanted, parameterName))
                    return parameter;
            }
            return null;
        }

        /// <summary>
        /// Positional lookup. It gives null for a null list or an index at or past the end, and
        /// callers treat that as an unbound parameter.
        /// </summary>
        public static QueryParameter G(ResultList<QueryParameter> parameters, int index)
        {
            return (parameters != null && index < parameters.h()) ? parameters.Ru(index) : null;
        }

        /// <summary>
        /// Adds up the character codes of the text and returns the sum as decimal text. For
        /// example, "ab" gives 97 + 98 = "195". Different strings can therefore give the same
        /// result.
        /// </summary>
        public static string y(string text)
        {
            long sum = 0;
            for (int i = 0, length = text.Length; i < length; i++)
            {
                char character = text[i];
                sum += (int)character;
            }
            return "" + sum;
        }

        /// <summary>
        /// Builds a name for a function-call expression from its function name and arguments. Names
        /// longer than 15 characters are replaced with "rsbexpr" followed by the character-code sum
        /// from y. For example, a 20-character name whose codes add to 1840 becomes "rsbexpr1840".
        /// </summary>
        public static string n(FunctionCall2 function)
        {
            SqlBuilder builder = new SqlBuilder();
            AppendExpression(function, builder);
            string result = builder.ToString();
            if (result.Length > 15)
                result = "rsbexpr" + y(result);
            return result;
        }

        /// <summary>
        /// Writes one function into the shared builder, recursing into nested calls. An underscore
        /// goes before the function's own part unless the builder is still empty, so nested calls
        /// join with '_'.
        /// </summary>
        static void AppendExpression(FunctionCall2 function, SqlBuilder builder)
        {
            if (builder.B() > 0)
                builder.eW("_");
            builder.eW(function.M());
            using (ListEnumerator<SqlExpression> arguments = function.GetArguments().T())
            {
                while (arguments.MoveNext())
                {
                    SqlExpression argument = arguments.Current;
                    // Star arguments contribute nothing. Named expressions contribute their name,
                    // and any other argument contributes its evaluated text.
                    if (argument is FunctionCall2)
                        AppendExpression((FunctionCall2)argument, builder);
                    else if (!(argument is StarColumn))
                    {
                        string text = "";
                        if (argument is NamedExpression)
                            text = ((NamedExpression)argument).Name();
                        else
                            try
                            {
                                // If evaluating an argument throws, its text stays "", but the "_"
                                // separator is still written, so the argument keeps its place in
                                // the name.
                                text = argument.Evaluate().GetText("");
                            }
                            catch (Exception)
                            {
                            }
                        builder.eW("_" + NormalizeToken(text));
                    }
                }
            }
        }

        static string NormalizeToken(string text)
        {
            string result = MetadataHelper.HB(text);
            return result;
        }

        /// <summary>
        /// True only for the eleven built-in numeric types, boxed. Char, bool, strings holding
        /// digits and null all give false.
        /// </summary>
        public static bool f(object value)
        {
            bool isNumeric = value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
            return isNumeric;
        }

        /// <summary>
        /// Parses an int with int.Parse. Any failure, including null, bad format or overflow, is
        /// rethrown as a MetadataException that quotes the text; the original exception is not
        /// attached.
        /// </summary>
        public static int q(string text)
        {
            try
            {
                return int.Parse(text);
            }
            catch (Exception)
            {
                throw new MetadataException("rsb:parseint", "Not a valid integer [" + text + "].");
            }
        }

        /// <summary>
        /// Builds a per-product folder path under the user's application-data folder. The product
        /// name comes from the assembly's AssemblyProductAttribute and falls back to the assembly's
        /// simple name. It is joined to a fixed prefix with the value from LocationResolver.D().
        /// Only the path is built; no folder is created here.
        /// </summary>
        public static string n()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            string product = null;
            if (attributes.Length > 0)
            {
                AssemblyProductAttribute productAttribute = attributes[0] as AssemblyProductAttribute;
                if (productAttribute != null)
                    product = productAttribute.Product;
            }
            if (product == null)
                product = assembly.GetName().Name;
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen" + LocationResolver.D() + product);
            return path;
        }

        /// <summary>
        /// Returns the application-data folder itself, without the product part that n adds.
        /// </summary>
        public static string B()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return folder;
        }

        /// <summary>
        /// Sorts a type name into a ParameterDirection2 group, matching names case-insensitively.
        /// Null gives NULL, and any unlisted name, including "string", gives STRING.
        /// </summary>
        public static ParameterDirection2 Z(string typeName)
        {
            if (typeName == null)
                return ParameterDirection2.NULL;
            string name = typeName.ToLower();
            if (name.Equals("int") || name.Equals("xs:int") || name.Equals("integer") || name.Equals("xs:integer") || name.Equals("int32"))
                return ParameterDirection2.INTEGER;
            if (name.Equals("decimal") || name.Equals("xs:decimal"))
                return ParameterDirection2.INTEGER;
            if (name.Equals("time") || name.Equals("xs:time"))
                return ParameterDirection2.DATETIME;
            if (name.Equals("long") || name.Equals("xs:long"))
                return ParameterDirection2.INTEGER;
            if (name.Equals("boolean") || name.Equals("xs:boolean"))
                return ParameterDirection2.BOOLEAN;
            if (name.Equals("datetime") || name.Equals("xs:datetime") || name.Equals("date") || name.Equals("xs:date"))
                return ParameterDirection2.DATETIME;
            if (name.Equals("double") || name.Equals("xs:double"))
                return ParameterDirection2.INTEGER;
            if (name.Equals("object"))
                return ParameterDirection2.OBJECT;
            return ParameterDirection2.STRING;
        }

        public static ColumnInfo[] C(IHostContext context, string table)
        {
            ColumnInfo[] columns = p(context, null, null, table);
            return columns;
        }

        public static ColumnInfo[] p(IHostContext context, string catalog, string schema, string table)
        {
            // Reads the "connection" entry from the host context and casts it to ConnectionBase. A
            // missing entry or a different type fails at this cast.
            ConnectionBase connection = (ConnectionBase)context.GetSetting("connection");
            ColumnInfo[] columns = s(connection, catalog, schema, table);
            return columns;
        }

        /// <summary>
        /// Fetches column metadata for a table. Any exception from the connection is rewrapped as a
        /// "ListColumns" MetadataException carrying MetadataHelper.QN's text. A null or empty
        /// result is also reported as an error naming the table, so callers never receive an empty
        /// array.
        /// </summary>
        public static ColumnInfo[] s(ConnectionBase connection, string catalog, string schema, string table)
        {
            ColumnInfo[] columns = null;
            try
            {
                columns = connection.GetColumns(catalog, schema, table);
            }
            catch (Exception ex)
            {
                throw new MetadataException("ListColumns", MetadataHelper.QN(ex));
            }
            if (columns == null || columns.Length == 0)
                throw ErrorFactory.w("ListColumns", "A table could not be found that matches {0}.", new object[] { table });
            return columns;
        }

        public static DescriptorCollection l(IHostContext context, string table)
        {
            DescriptorCollection descriptors = n(context, null, null, table);
            return descriptors;
        }

        public static DescriptorCollection n(IHostContext context, string catalog, string schema, string table)
        {
            ConnectionBase connection = (ConnectionBase)context.GetSetting("connection");
            DescriptorCollection descriptors = O(connection, catalog, schema, table);
            return descriptors;
        }

        /// <summary>
        /// Reads pseudo-columns for a table with the fixed argument "*=*". Exceptions are rewrapped
        /// as a "ListColumns" MetadataException. A null result, or one for which D() is true, is
        /// turned into a not-found error naming the table, as in s.
        /// </summary>
        public static DescriptorCollection O(ConnectionBase connection, string catalog, string schema, string table)
        {
            DescriptorCollection descriptors = null;
            try
            {
                descriptors = connection.ReadPseudoColumns(catalog, schema, table, "*=*");
            }
            catch (Exception ex)
            {
                throw new MetadataException("ListColumns", MetadataHelper.QN(ex));
            }
            if (descriptors == null || descriptors.D())
                throw ErrorFactory.w("ListColumns", "A table could not be found that matches {0}.", new object[] { table });
            return descriptors;
        }

    }
}
