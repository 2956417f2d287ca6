/*
 * Static helpers and attribute keys shared by the REST operations. Build makes an authenticated
 * request with the base URL, version path, error paths and framework header. CreateReader
 * configures a JSON reader, and Execute combines both to run one request. ApiVersion is a static
 * field rewritten by every Build call, so it holds the value from the most recent connection
 * built.
 */
using EvdeFen.ODBCStream.Base;
using System;

internal class RestApiSharedInstance
{
    /// <summary>
    /// Written by Build and shared by every connection in the process.
    /// </summary>
    public static string ApiVersion;

    /// <summary>
    /// {0} is replaced with ApiVersion when the URL is built.
    /// </summary>
    public static string ResourcePath = "/fscmRestApi/resources/{0}/";
    public static string Describe = "describe";
    public static string Select = "other:select";
    public static string RelativeXPath = "other:relativexpath";
    public static string ParentTable = "other:parenttable";
    public static string ChildHref = "other:childhref";
    public static string ParentXPath = "other:parentxpath";
    public static string MetadataXPath = "other:metadataxpath";
    public static string Filterable = "other:filterable";
    public static string SupportedOperators = "other:supportedoperators";
    public static string ChildApiName = "other:childapiname";
    public static string IsForeignKey = "other:isforeignkey";
    public static string ActualTableName = "other:actualtablename";
    public static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffZ";
    public static string DateFormat = "yyyy-MM-dd";
    public static string FrameworkVersion = "9";
    public static int PageSize = 100;

    public virtual void Initialize()
    {
    }

    public static RestRequest Build(ConnectionProperties connectionProperties, string path, bool useResourcePath)
    {
        RestRequest request = Utils.CreateHttpRequest(connectionProperties);
        string url = connectionProperties.Get("url");
        // Strips one trailing slash so that joining with ResourcePath gives no double slash.
        string baseUrl = url[url.Length - 1] == '/' ? url.Substring(0, url.Length - 1) : url;
        // Runs before the URL is set, so a missing user fails here.
        Authenticate(connectionProperties, request);
        // Falls back to latest when the property gives no value.
        ApiVersion = StringUtils.Coalesce(connectionProperties.Get("apiversion"), "latest");

        if (useResourcePath)
        {
            request.SetUrl(baseUrl + StringUtils.Format(ResourcePath, new string[] { ApiVersion }) + path);
        }
        else
        {
            // Without the resource path, path is used as the whole URL.
            request.SetUrl(path);
        }
        // Failed responses have their message and code read from these JSON paths.
        request.SetErrorPaths(GetErrorPaths());
        request.GetHeaders().Set("REST-Framework-Version", FrameworkVersion);
        return request;
    }

    public static RestApiOperation CreateOperation(Request request, DataformatService dataformatService, SelectQuery query, StatementType statementType)
    {
        RestApiOperation operation = new RestApiOperation(request, dataformatService);
        operation.SetQuery(query);
        operation.SetStatementType(statementType);
        return operation;
    }

    public static Map<string, string[]> GetErrorPaths()
    {
        Map<string, string[]> errorPaths = new Map<string, string[]>();
        errorPaths.Add("errormessagepath", new string[] { "/json/o:errorDetails/*/detail" });
        errorPaths.Add("errorcodepath", new string[] { "/json/status/" });
        return errorPaths;
    }

    public static void Authenticate(ConnectionProperties connectionProperties, RestRequest request)
    {
        if (StringUtils.IsNullOrEmpty(connectionProperties.Get("user")))
        {
            throw new ProviderException("500", "Username and Password must be specified.");
        }
        // Sends Basic credentials as base64 of user:password. Only the user is required, so the
        // password may be empty.
        request.SetAuthorization("Basic " + StringUtils.Base64Encode(connectionProperties.Get("user") + ":" + connectionProperties.Get("password")));
    }

    public static JsonReader CreateReader(InputParameters input, IResultWriter writer, string paths, bool flatten)
    {
        return CreateReader(input, writer, paths, flatten, null);
    }

    public static JsonReader CreateReader(InputParameters input, IResultWriter writer, string paths, bool flatten, ColumnSet columns)
    {
        JsonReader reader = new JsonReader(input);
        reader.SetWriter(writer);
        reader.SetPathSeparator('.');
        reader.SetFlatten(flatten);
        reader.SetFormat(JsonPathReader.DefaultFormat);
        // Path list is semicolon-separated, and '.' separates the steps inside each path.
        reader.SetPaths(StringUtils.ToList(StringUtils.Split(paths, ";")));
        if (columns != null)
        {
            reader.SetColumns(columns);
        }
        return reader;
    }

    public static void Execute(ConnectionProperties connectionProperties, JsonReader reader, string path, bool useResourcePath)
    {
        // Every call builds a fresh request and executor, and failures go through
        // OracleERPErrorHandler.
        RestRequest request = Build(connectionProperties, path, useResourcePath);
        HttpExecutor executor = new HttpExecutor(request, reader);
        executor.SetErrorHandler(new OracleERPErrorHandler());
        executor.Execute();
    }
}
