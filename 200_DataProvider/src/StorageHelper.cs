using System;

namespace DataProvider {
    internal class StorageHelper {
    private StorageHelper() {
    }
    public static ConnectionProperties<string, string> ParseSftpUri(string uri) {
        ConnectionProperties<string, string> result = new ConnectionProperties<string, string>();
        try {
            UrlParts url = new UrlParts(EscapeUri(uri));
            result.I("host", url.GetHost());
            // The port is stored only when UrlParts reports one other than -1; otherwise the entry
            // is absent.
            if (url.GetPort() != -1) result.I("port", "" + url.GetPort());
            SplitRemotePath(StringUtil.vE(url.GetPath()), result);
        } catch (System.Exception) {
            throw new DetailedException("", "The '" + uri + "' connection string is invalid. The only supported format is: sftp://server:port/remotePath");
        }
        return result;
    }
    public static ConnectionProperties<string, string> ParseFtpUri(string uri) {
        ConnectionProperties<string, string> result = new ConnectionProperties<string, string>();
        try {
            UrlParts url = new UrlParts(EscapeUri(uri));
            // secure holds the text true or false, true when the scheme starts with ftps.
            result.I("secure", url.GetScheme().ToLower().StartsWith("ftps") ? "true" : "false");
            result.I("host", url.GetHost());
            if (url.GetPort() != -1) result.I("port", "" + url.GetPort());
            SplitRemotePath(StringUtil.vE(url.GetPath()), result);
        } catch (System.Exception) {
            throw new DetailedException("", "The '" + uri + "' connection string is invalid. Possible formats are: ftp://server:port/path or ftps://server:port/path");
        }
        return result;
    }
    /// <summary>
    /// Returns the REST base URL and the path. The base URL uses https for webhdfss and http
    /// otherwise, followed by the authority and /webhdfs/v1; the authority is the host alone when
    /// no port is given.
    /// </summary>
    public static string[] ParseHdfsUri(string uri) {
        string[] result;
        bool secure;
        try {
            UrlParts url = new UrlParts(EscapeUri(uri));
            secure = url.GetScheme().ToLower().StartsWith("webhdfss");
            string host = url.GetHost();
            string port = StringUtil.vx(url.GetPort());
            string authority = port.Equals("-1") ? host : host + ":" + port;
            result = new string[2] {
                StringUtil.rb("http{0}://{1}/webhdfs/v1", new string[2] {
                    secure ? "s" : "",
                    authority
                }),
                url.GetPath()
            };
        } catch (System.Exception) {
            throw new DetailedException("", "The '" + uri + "' connection string is invalid. Possible formats are: webhdfs://server:port/path or webhdfss://server:port/path");
        }
        return result;
    }
    public static void SplitRemotePath(string path, ConnectionProperties<string, string> result) {
        string baseUrl = null;
        // A leading http or https address is removed first: the regex captures the scheme and the
        // dotted host, which is stored as url, and the path continues after the slash that follows
        // it.
        if (path.ToLower().StartsWith("http://") || path.ToLower().StartsWith("https://")) {
            RegexMatcher matcher = new RegexMatcher(@"(.+:\/\/(?:\w+\.)+\w+)\/.*");
            baseUrl = matcher.Matches(path).GetGroupByIndex(1);
        }
        if (baseUrl != null) {
            result.I("url", baseUrl);
            path = StringSlicer.j(path, baseUrl.Length + 1);
        }
        string folder = null;
        string file = null;
        int slash = path.LastIndexOf("/");
        int dot = path.LastIndexOf(".");
        // The split is decided by the last slash and the last dot: a.csv is a file, docs becomes
        // folder docs/, and an empty path becomes folder /.
        if (slash == -1) {
            if (dot == -1) folder = path + "/";
            else file = path;
        }
        else if (dot >= slash || (dot < 0 && !path.EndsWith("/"))) {
            folder = StringSlicer.g(path, 0, slash + 1);
            file = StringSlicer.j(path, slash + 1);
        }
        else
            folder = path.EndsWith("/") ? path : path + "/";
        if (folder != null) result.I("remotepath", StringUtil.ty(folder, @"\", "/"));
        if (file != null) result.I("remotefile", file);
    }
    public static ConnectionProperties<string, string> ParseStorageUri(EntryKind kind, string uri) {
        ConnectionProperties<string, string> result = new ConnectionProperties<string, string>();
        try {
            string rest = uri.Contains("://") ? StringSlicer.j(uri, uri.IndexOf("://") + 3) : uri;
            string[] parts = StringUtil.ti(rest, true, "?");
            if (parts.Length > 0) SplitRemotePath(parts[0], result);
            else if (kind == EntryKind.sp) result.I("remotepath", "Documents");
            if (parts.Length > 1)
                foreach(string pair in StringUtil.ti(parts[1], true, "&")) {
                    string[] keyValue = StringUtil.UX(pair, "=");
                    result.I(keyValue[0].ToLower(), keyValue[1]);
                }
        } catch (System.Exception) {
            throw new DetailedException("", "Invalid connection string. Possible formats are: gdrive://path or box://path or s3://path or sp://path");
        }
        return result;
    }
    public static string ToLocalPath(string path) {
        if (@"\".Equals(PathSeparators.B())) return path.Replace("/", @"\");
        return path;
    }
    public static void ValidateFilePath(string path) {
        if (PathUtils.IsFolderPath(path)) throw new DetailedException("500", "Invalid file path.");
    }
    /// <summary>
    /// Only 200, 202 and 204 count as success; 201 and every other code return false.
    /// </summary>
    public static bool IsSuccessStatus(int status) {
        switch (status) {
        case 200:
        case 202:
        case 204:
            return true;
        }
        return false;
    }
    /// <summary>
    /// Does nothing when no logger is given.
    /// </summary>
    public static void LogError(Logger logger, System.Exception error) {
        if (null != logger) logger.a(3, LogEntry.StorageLog, StringUtil.xB(error), new object[] {

        });
    }
    /// <summary>
    /// IncludeFiles falls back to the * pattern, while a missing ExcludeFiles gives an empty
    /// exclusion list. The last argument is true here and false in CreateEmptyFilter.
    /// </summary>
    public static FilteredNodeList CreateFilter(ConnectionSettings4 settings) {
        RecordList2<FilterRule> includes = ParseFilterRules(settings.GetPropertyOrDefault("IncludeFiles", "*"), settings.GetConnection());
        RecordList2<FilterRule> excludes = ParseFilterRules(settings.GetProperty("ExcludeFiles"), settings.GetConnection());
        return new FilteredNodeList(includes, excludes, true);
    }
    public static FilteredNodeList CreateEmptyFilter() {
        return new FilteredNodeList(null, null, false);
    }
    /// <summary>
    /// Items starting with CreatedDate or ModifiedDate become date rules and every other item is
    /// kept as a name pattern. A date item is parsed as the WHERE clause of a placeholder SELECT,
    /// so ModifiedDate &gt;= value goes through the SQL parser, and only the four ordering
    /// operators are accepted.
    /// </summary>
    public static RecordList2<FilterRule> ParseFilterRules(string filter, ConnectionContext connection) {
        RecordList2<FilterRule> rules = new RecordList2<FilterRule>();
        if (StringUtil.vO(filter)) return rules;
        RecordList2<string> items = SplitFilterList(filter);
        ItemEnumerator<string> e = items.CreateEnumerator();
        try {
            while (e.MoveNext()) {
                string item = e.Current;
                FilterRule rule = new FilterRule();
                if (item.StartsWith("CreatedDate") || item.StartsWith("ModifiedDate")) {
                    rule.isNameRule = true;
                    if (item.StartsWith("CreatedDate"))
                        rule.fieldName = "CreatedDate";
                    else rule.fieldName = "ModifiedDate";
                    try {
                        ParsedStatement statement = ParsedStatement.ParseSingle("SELECT * FROM [Table] WHERE " + item);
                        ComparePredicate predicate = (ComparePredicate)statement.AsSelect().Gy();
                        ComparisonKind op = predicate.d();
                        if (op != ComparisonKind.GreaterThan && op != ComparisonKind.GreaterThanOrEqual && op != ComparisonKind.LessThan && op != ComparisonKind.LessThanOrEqual)
                            throw new DetailedException("", "The operator '" + ConnectionHelper.ComparisonOperatorName(op) + "' for the '" + item + "' date time filter is not supported.");
                        rule.filterOperator = op;
                        Expression value = predicate.C();
                        // A function on the right side must resolve to one with 5 or 6 arguments.
                        // Its argument values are converted and it is evaluated once here, so the
                        // rule stores a fixed value, not the call.
                        if (value is FunctionCall) {
                            IDataNode function = connection.GetQueryPlan(statement.GetNode()).au((FunctionCall)value);
                            if (function.GetArgumentCount() == 6 || function.GetArgumentCount() == 5) {
                                ItemList2<Expression> arguments = ((FunctionCall)value).GP();
                                object[] values = new object[arguments.GetCount()];
                                for (int i = 0; i < arguments.GetCount(); i++)
                                    values[i] = SqlTypeMapper.ValueToObject(arguments.GetAt(i).GM());
                                rule.P = function.Evaluate(null, values);
                                rules.Add(rule);
                            }
                            else
                                throw new DetailedException("", "The function '" + function.GetName() + "' is not supported for filtering files.");
                        }
                        else if (value is ValueExpression) {
                            rule.P = DateTimeParser.j(value.GM().q(null), false, true);
                            rules.Add(rule);
                        }
                        else throw new DetailedException("", "The datetime filter '" + item + "' is not supported.");
                    } catch (System.Exception ex) {
                        throw new ParseException(ex);
                    }
                }
                else {
                    rule.isNameRule = false;
                    rule.P = item;
                    rules.Add(rule);
                }
            }
        } finally {
            if (e != null) ((IDisposable)e).Dispose();
        }
        return rules;
    }
    /// <summary>
    /// A comma is appended so the last item is emitted by the same branch as the others. Commas
    /// inside parentheses do not split, so *.csv,ModifiedDate &gt; F(1,2) yields two items.
    /// </summary>
    private static RecordList2<string> SplitFilterList(string filter) {
        RecordList2<string> items = new RecordList2<string>();
        if (null != filter) {
            char separator = ',';
            filter = filter + separator;
            filter = StringUtil.vA(filter);
            bool inParentheses = false;
            SqlBuilder current = new SqlBuilder();
            for (int i = 0; i < filter.Length; i ++) {
                char ch = filter[i];
                if (ch == separator && !inParentheses) {
                    if (current.I() > 0) items.Add(current.ToString());
                    current = new SqlBuilder();
                }
                else {
                    current.NM(ch);
                    if (ch == '(') inParentheses = true;
                    else if (ch == ')') inParentheses = false;
                }
            }
        }
        return items;
    }
    /// <summary>
    /// Each listed character is replaced by the escape at the same index before UrlParts sees the
    /// text, and all other characters are kept. Because % is in the list, an existing %20 becomes
    /// %2520.
    /// </summary>
    private static string EscapeUri(string uri) {
        if (StringUtil.vO(uri)) return "";
        char[] specials = new char[] {
            ' ',
            '<',
            '>',
            '%',
            '{',
            '}',
            '|',
            '\\',
            '^',
            '~',
            '‘'
        };
        string[] escapes = new string[] {
            "%20",
            "%3C",
            "%3E",
            "%25",
            "%7B",
            "%7D",
            "%7C",
            "%5C",
            "%5E",
            "%7E",
            "%60"
        };
        SqlBuilder builder = new SqlBuilder();
        for (int i = 0; i < uri.Length; i ++) {
            char ch = uri[i];
            int index = -1;
            for (int j = 0; j < specials.Length; j ++) {
                if (ch == specials[j]) {
                    index = j;
                    break;
                }
            }
            if (index >= 0) builder.NM(escapes[index]);
            else builder.NM(ch);
        }
        return builder.ToString();
    }
    /// <summary>
    /// Depth is the number of path parts below basePath minus one, clamped at 0: with base data/
    /// and full path data/x/y/a.csv the relative part x/y/a.csv has three parts, so the depth is 2.
    /// For object storage basePath gets a trailing slash first, and a trailing empty part, as from
    /// a folder key x/, is not counted, giving depth 0. When nothing remains after basePath, the
    /// file name is used instead.
    /// </summary>
    public static int GetDepth(string basePath, RemoteItem item) {
        bool objectStorage = ConnectorFactory.IsObjectStorage(item.GetServerType());
        if (objectStorage) basePath = PathUtils.EnsureTrailingSlash(basePath);
        string fullPath = item.GetFullPath();
        string relative = basePath.Length <= fullPath.Length ? StringSlicer.j(fullPath, basePath.Length) : "";
        if (relative.Length == 0) relative = item.GetFileName();
        // Local items are split on the platform separator and all other kinds on /.
        string separator = item.GetServerType() == EntryKind.local ? PathSeparators.B() : "/";
        string[] parts = StringUtil.ti(relative, !objectStorage, separator);
        int depth = parts.Length - 1;
        if (objectStorage && EndsWithEmpty(parts)) depth --;
        int result = System.Math.Max(depth, 0);
        return result;
    }
    private static bool EndsWithEmpty(string[] parts) {
        return parts.Length > 0 && parts[parts.Length - 1].Length == 0;
    }
    }
}
