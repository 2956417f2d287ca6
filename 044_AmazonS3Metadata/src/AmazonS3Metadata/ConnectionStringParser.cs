/*
 * Turns connection strings into lower-case key/value parts for SFTP, FTP/FTPS, WebHDFS and cloud
 * schemes. The keys include host, port, secure, url, remotepath, remotefile and query options.
 * URI-based parsers percent-escape listed characters before parsing and replace any failure with a
 * FlattenException naming the accepted format. AddRemotePathParts is the shared step that splits a
 * path into directory and file name. The class also maps exceptions and HTTP status codes to the
 * storage exception types, and builds include/exclude file filters from settings. Filter text is
 * split on commas outside parentheses, and date conditions are parsed as SQL WHERE clauses.
 */
using System;
using AmazonS3Metadata;

namespace AmazonS3Metadata
{
    internal class ConnectionStringParser
    {
        /// <summary>
        /// Every member is static, so the class is never instantiated.
        /// </summary>
        private ConnectionStringParser()
        {
        }
        /// <summary>
        /// A port of -1 means the URI had none, so no "port" entry is added. The path is
        /// URL-decoded before splitting; a path of "/data/file.csv" yields remotepath "/data/" and
        /// remotefile "file.csv". Any exception, including from escaping or decoding, becomes the
        /// format error.
        /// </summary>
        public static MessageDictionary<string, string> ParseSftpConnection(string connection)
        {
            MessageDictionary<string, string> parts = new MessageDictionary<string, string>();
            UriParts uri;
            MessageDictionary<string, string> result;
            try
            {
                uri = new UriParts(EscapeUri(connection));
                parts.Put("host", uri.GetHost());
                if (uri.GetPort() != -1)
                {
                    parts.Put("port", string.Concat((object)uri.GetPort()));
                }
                AddRemotePathParts(ResponseDecoder.DecodeUrl(uri.GetPath()), parts);
            }
            catch (Exception)
            {
                throw new FlattenException("", "The '" + connection + "' connection string is invalid. The only supported format is: sftp://server:port/remotePath");
            }
            result = parts;
            return result;
        }
        public static MessageDictionary<string, string> ParseFtpConnection(string connection)
        {
            MessageDictionary<string, string> parts = new MessageDictionary<string, string>();
            UriParts uri;
            MessageDictionary<string, string> result;
            try
            {
                uri = new UriParts(EscapeUri(connection));
                // Scheme "ftps" (any case) sets "true"; "ftp" sets "false".
                parts.Put("secure", uri.GetScheme().ToLower().StartsWith("ftps") ? "true" : "false");
                parts.Put("host", uri.GetHost());
                if (uri.GetPort() != -1)
                {
                    parts.Put("port", string.Concat((object)uri.GetPort()));
                }
                AddRemotePathParts(ResponseDecoder.DecodeUrl(uri.GetPath()), parts);
            }
            catch (Exception)
            {
                throw new FlattenException("", "The '" + connection + "' connection string is invalid. Possible formats are: ftp://server:port/path or ftps://server:port/path");
            }
            result = parts;
            return result;
        }
        public static string[] ParseWebHdfsConnection(string connection)
        {
            UriParts uri;
            bool secure;
            string host, port, authority;
            string[] parts, result;
            try
            {
                uri = new UriParts(EscapeUri(connection));
                secure = uri.GetScheme().ToLower().StartsWith("webhdfss");
                host = uri.GetHost();
                port = ResponseDecoder.ToText(uri.GetPort());
                authority = port.Equals("-1") ? host : host + ":" + port;

                parts = new string[2];
                string format = "http{0}://{1}/webhdfs/v1";
                string[] args = new string[2];
                args[0] = secure ? "s" : "";
                args[1] = authority;
                parts[0] = ResponseDecoder.Format(format, args);
                parts[1] = uri.GetPath();
                result = parts;
            }
            catch (Exception)
            {
                throw new FlattenException("", "The '" + connection + "' connection string is invalid. Possible formats are: webhdfs://server:port/path or webhdfss://server:port/path");
            }
            return result;
        }
        /// <summary>
        /// First moves an "http(s)://host" prefix into "url". It then decides where the file name
        /// starts. With no slash, a name without a dot is a directory and a name with a dot is a
        /// file. A dot after the last slash, or no dot at all and no trailing slash, splits at the
        /// last slash, so "docs/readme" gives "docs/" plus "readme". Otherwise the whole path is a
        /// directory, so "a.b/dir" becomes remotepath "a.b/dir/".
        /// </summary>
        public static void AddRemotePathParts(string path, MessageDictionary<string, string> parts)
        {
            string url = null;
            RegexMatcher matcher;
            string remotePath, remoteFile;
            int lastSlash, lastDot;
            if (path.ToLower().StartsWith("http://") || path.ToLower().StartsWith("https://"))
            {
                matcher = new RegexMatcher("(.+:\\/\\/(?:\\w+\\.)+\\w+)\\/.*");
                url = matcher.Match(path).GetGroup(1);
            }
            if (url != null)
            {
                parts.Put("url", url);
                path = PathMatch.Substring(path, url.Length + 1);
            }
            remotePath = null;
            remoteFile = null;
            lastSlash = path.LastIndexOf("/");
            lastDot = path.LastIndexOf(".");

            if (lastSlash == -1)
            {
                if (lastDot == -1)
                {
                    remotePath = path + "/";
                }
                else
                {
                    remoteFile = path;
                }

            }
            else if (lastDot >= lastSlash || lastDot < 0 && !path.EndsWith("/"))
            {
                remotePath = PathMatch.Slice(path, 0, lastSlash + 1);
                remoteFile = PathMatch.Substring(path, lastSlash + 1);
            }
            else
            {
                remotePath = path.EndsWith("/") ? path : path + "/";
            }

            if (remotePath != null)
            {
                // Only the directory part has backslashes turned into "/"; the file name is stored
                // unchanged.
                parts.Put("remotepath", ResponseDecoder.ReplaceText(remotePath, "\\", "/"));
            }
            if (remoteFile != null)
            {
                parts.Put("remotefile", remoteFile);
            }
        }
        public static MessageDictionary<string, string> ParseCloudConnection(ResultKind kind, string connection)
        {
            MessageDictionary<string, string> parts = new MessageDictionary<string, string>();
            string body;
            string[] sections, pairs;
            string[] pair;
            MessageDictionary<string, string> result;
            try
            {
                body = connection.Contains("://") ? PathMatch.Substring(connection, connection.IndexOf("://") + 3) : connection;

                sections = ResponseDecoder.Split(body, true, "?");
                if (sections.Length > 0)
                {
                    AddRemotePathParts(sections[0], parts);
                }
                else
                {
                    // The SharePoint default path applies only when splitting the body yields no
                    // sections at all.
                    if (kind == ResultKind.SharePoint)
                    {
                        parts.Put("remotepath", "Documents");
                    }
                }
                if (sections.Length > 1)
                {
                    pairs = ResponseDecoder.Split(sections[1], true, "&");

                    for (int i = 0; i < pairs.Length; i++)
                    {
                        pair = ResponseDecoder.SplitOnce(pairs[i], "=");
                        parts.Put(pair[0].ToLower(), pair[1]);
                    }
                }
            }
            catch (Exception)
            {
                throw new FlattenException("", "Invalid connection string. Possible formats are: gdrive://path or box://path or s3://path or sp://path");
            }
            result = parts;
            return result;
        }
        /// <summary>
        /// Only platforms whose separator is a backslash get "/" rewritten; elsewhere the path is
        /// returned as is.
        /// </summary>
        public static string NormalizePathSeparator(string path)
        {
            string result;
            if ("\\".Equals(PathInfo.GetSeparator()))
            {
                result = path.Replace("/", "\\");
            }
            else
            {
                result = path;
            }
            return result;
        }
        /// <summary>
        /// A path ending in "/" or the platform separator names a directory, so it is rejected with
        /// code "500".
        /// </summary>
        public static void ValidateFilePath(string path)
        {
            if (path.EndsWith("/") || path.EndsWith(PathInfo.GetSeparator()))
            {
                throw new FlattenException("500", "Invalid file path.");
            }
        }
        /// <summary>
        /// FlattenException instances pass through untouched. Other errors are checked in order for
        /// "HTTP protocol error." with 429, 502, 503, 504 or 524 and become a FilterCondition, a
        /// FlattenException subtype, carrying that code. Anything else becomes code "500" with the
        /// original message.
        /// </summary>
        public static FlattenException ToStorageException(Exception error)
        {
            string message;
            FlattenException result;
            if (error is FlattenException)
            {
                result = (FlattenException)error;
            }
            else
            {
                message = ResponseDecoder.GetMessage(error);
                if (ResponseDecoder.ContainsText(message, "HTTP protocol error. 429", true))
                {
                    result = new FilterCondition("429", message);
                }
                else if (ResponseDecoder.ContainsText(message, "HTTP protocol error. 502", true))
                {
                    result = new FilterCondition("502", message);
                }
                else if (ResponseDecoder.ContainsText(message, "HTTP protocol error. 503", true))
                {
                    result = new FilterCondition("503", message);
                }
                else if (ResponseDecoder.ContainsText(message, "HTTP protocol error. 504", true))
                {
                    result = new FilterCondition("504", message);
                }
                else if (ResponseDecoder.ContainsText(message, "HTTP protocol error. 524", true))
                {
                    result = new FilterCondition("524", message);
                }
                else
                {
                    result = new FlattenException("500", message);
                }
            }
            return result;
        }
        /// <summary>
        /// Only 200, 202 and 204 count as success, so 201 or 206 return false.
        /// </summary>
        public static bool IsSuccessStatusCode(int statusCode)
        {
            bool success;
            switch (statusCode)
            {
                case 200:
                case 202:
                    success = true;
                    break;

                default:
                    success = statusCode == 204;
                    break;
            }
            bool result = success;
            return result;
        }
        /// <summary>
        /// A null logger makes this a no-op. Otherwise the message is logged at level 3 under the
        /// "[Storage]" tag.
        /// </summary>
        public static void LogError(ExecutionLogger logger, Exception error)
        {
            if (logger != null)
            {
                logger.Log(3, "[Storage]", ResponseDecoder.GetMessage(error));
            }
        }
        public static FileFilter CreateFilterFromSettings(ConnectionSettings settings)
        {
            // Includes default to "*" when IncludeFiles is absent. A missing or empty ExcludeFiles
            // produces an empty exclude list.
            StringCollection<FileFilterRule> includes = BuildFilters(settings.GetPropertyOr("IncludeFiles", "*"), settings.GetConnection());
            StringCollection<FileFilterRule> excludes = BuildFilters(settings.GetProperty("ExcludeFiles"), settings.GetConnection());
            FileFilter filter = new FileFilter(includes, excludes, true);
            return filter;
        }
        public static FileFilter CreateEmptyFilter()
        {
            // Passes null lists and false where CreateFilterFromSettings passes built lists and
            // true.
            FileFilter filter = new FileFilter(null, null, false);
            return filter;
        }
        /// <summary>
        /// Null or empty text returns an empty list. A condition beginning with exactly
        /// "CreatedDate" or "ModifiedDate" (case-sensitive) becomes a date rule; anything else,
        /// such as "*.csv", is stored verbatim as a name pattern rule.
        /// </summary>
        public static StringCollection<FileFilterRule> BuildFilters(string filters, S3Connection connection)
        {
            StringCollection<FileFilterRule> rules = new StringCollection<FileFilterRule>();
            StringCollection<string> conditions;
            string condition;
            FileFilterRule rule;
            StatementText statement;
            ComparisonCondition comparison;
            ComparisonOperator comparisonOperator;
            ParameterValue operand;
            SqlFunction function;
            ParameterCollection<ParameterValue> arguments;
            object[] values;
            StringCollection<FileFilterRule> result;
            if (!ResponseDecoder.IsNullOrEmpty(filters))
            {
                conditions = SplitConditions(filters);
                ListItemEnumerator<string> enumerator = conditions.Iterate();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        condition = enumerator.Current;
                        rule = new FileFilterRule();

                        if (condition.StartsWith("CreatedDate") || condition.StartsWith("ModifiedDate"))
                        {
                            rule.IsDateFilter = true;
                            if (condition.StartsWith("CreatedDate"))
                            {
                                rule.Column = "CreatedDate";
                            }
                            else
                            {
                                rule.Column = "ModifiedDate";
                            }
                            try
                            {
                                // The condition is wrapped in a SELECT so the SQL parser can read
                                // it, and the first WHERE criterion is taken as a comparison.
                                statement = StatementText.Parse(string.Concat("SELECT * FROM [Table] WHERE ", condition));
                                comparison = (ComparisonCondition)statement.GetCriteria().GetFirst();
                                comparisonOperator = comparison.GetOperator();
                                // Only <, <=, > and >= are accepted for dates, so "=" or "<>"
                                // throws.
                                if (!(comparisonOperator == ComparisonOperator.GreaterThan || comparisonOperator == ComparisonOperator.GreaterThanOrEqual || comparisonOperator == ComparisonOperator.LessThanOrEqual || comparisonOperator == ComparisonOperator.LessThan))
                                {
                                    string code = "";
                                    string[] message = new string[5];
                                    message[0] = "The operator '";
                                    message[1] = OperatorNames.ToText(comparisonOperator);
                                    message[2] = "' for the '";
                                    message[3] = condition;
                                    message[4] = "' date time filter is not supported.";
                                    throw new FlattenException(code, string.Concat(message));
                                }
                                rule.Operator = comparisonOperator;
                                operand = comparison.GetRightOperand();
                                // A function operand is resolved through the connection and
                                // accepted only in categories 5 or 6. It is then invoked with null
                                // and its literal arguments to compute the bound. A NamedParameter
                                // operand is parsed from its literal text with DateParser, and any
                                // other operand is rejected.
                                if (operand is FunctionCall)
                                {
                                    function = connection.GetFunctionResolver(statement.GetSource()).Resolve((FunctionCall)operand);
                                    if (function.GetCategory() == 6 || function.GetCategory() == 5)
                                    {
                                        arguments = ((FunctionCall)operand).GetArguments();
                                        values = new object[arguments.Count()];
                                        for (int i = 0; i < arguments.Count(); i++)
                                        {
                                            values[i] = LiteralConverter.ToValue(arguments.Get(i).GetLiteral());
                                        }

                                        rule.Value = function.Invoke(null, values);
                                        rules.Add(rule);
                                    }
                                    else
                                    {
                                        throw new FlattenException("", string.Concat("The function '", function.GetName(), "' is not supported for filtering files."));
                                    }
                                }
                                else
                                {
                                    if (operand is NamedParameter)
                                    {
                                        rule.Value = DateParser.Parse(operand.GetLiteral().ToText(null), false, true);
                                        rules.Add(rule);
                                    }
                                    else
                                    {
                                        throw new FlattenException("", string.Concat("The datetime filter '", condition, "' is not supported."));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors raised inside the date branch, including the
                                // FlattenExceptions just above, reach the caller wrapped in
                                // TypeDetectionException.
                                throw new TypeDetectionException(ex);
                            }
                        }
                        else
                        {
                            rule.IsDateFilter = false;
                            rule.Value = condition;
                            rules.Add(rule);
                        }
                    }
                }
                finally
                {
                    // Disposes the enumerator even when a condition throws partway through the
                    // list.
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            result = rules;
            return result;
        }

        /// <summary>
        /// A trailing comma is appended so the last condition is flushed by the same branch as the
        /// others. Commas split only outside parentheses, and empty pieces are skipped. For
        /// example, "*.csv,CreatedDate&gt;F(1,2),," gives "*.csv" and "CreatedDate&gt;F(1,2)".
        /// </summary>
        private static StringCollection<string> SplitConditions(string filters)
        {
            StringCollection<string> conditions = new StringCollection<string>();
            char separator;
            bool inParentheses;
            IntStack current;
            char ch;
            StringCollection<string> result;

            if (filters != null)
            {
                separator = ',';
                filters = string.Concat((object)filters, (object)separator);
                filters = ResponseDecoder.Trim(filters);
                inParentheses = false;
                current = new IntStack();
                for (int i = 0; i < filters.Length; i++)
                {
                    ch = filters[i];
                    if (ch == separator && !inParentheses)
                    {
                        if (current.GetLength() > 0)
                        {
                            conditions.Add(current.ToString());
                        }
                        current = new IntStack();
                    }
                    else
                    {
                        current.Append(ch);
                        if (ch == '(')
                        {
                            inParentheses = true;
                        }
                        else if (ch == ')')
                        {
                            inParentheses = false;
                        }
                    }
                }
            }
            result = conditions;
            return result;
        }

        private static string EscapeUri(string value)
        {
            char[] specialChars;
            string[] escapes;
            IntStack builder;
            char ch;
            int index;
            string result;
            if (ResponseDecoder.IsNullOrEmpty(value))
            {
                result = "";
            }
            else
            {
                specialChars = new char[]{' ', '<', '>', '%', '{', '}', '|', '\\', '^', '~', '‘'};
                string[] codes = new string[11];
                codes[0] = "%20";
                codes[1] = "%3C";
                codes[2] = "%3E";
                codes[3] = "%25";
                codes[4] = "%7B";
                codes[5] = "%7D";
                codes[6] = "%7C";
                codes[7] = "%5C";
                codes[8] = "%5E";
                codes[9] = "%7E";
                codes[10] = "%60";
                escapes = codes;
                builder = new IntStack();
                for (int i = 0; i < value.Length; i++)
                {
                    ch = value[i];
                    index = -1;
                    for (int j = 0; j < specialChars.Length; j++)
                    {
                        if (ch == specialChars[j])
                        {
                            index = j;
                            break;
                        }
                    }
                    if (index >= 0)
                    {
                        builder.Append(escapes[index]);
                    }
                    else
                    {
                        builder.Append(ch);
                    }
                }
                result = builder.ToString();
            }
            return result;
        }
        /// <summary>
        /// Removes as many leading characters as basePath has, without checking that they match,
        /// and falls back to the file name when nothing remains. It returns the segment count minus
        /// one. For example, base "data/" and path "data/a/b" leave "a/b", which gives 1. Local
        /// connections split on the platform separator and all others on "/".
        /// </summary>
        public static int CountRemotePathParts(string basePath, ConnectionContext context)
        {
            string path = context.GetPath();

            string relative = basePath.Length <= path.Length ? PathMatch.Substring(path, basePath.Length) : "";

            bool empty;

            empty = relative.Length == 0;
            if (empty)
            {
                relative = context.GetFileName();
            }

            var separator = context.GetStorageKind() == ResultKind.FileConnection ? PathInfo.GetSeparator() : "/";
            var result = ResponseDecoder.Split(relative, true, separator).Length - 1;
            return result;
        }
    }
}
