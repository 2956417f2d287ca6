/*
 * Holds shared schema property keys, the path template and formats, and static helpers for one
 * REST call. A caller builds a JsonStream with EnumerateJsonHttpStream or EnumerateHrefHttpStream,
 * then passes it to EnumerateResponse. EnumerateResponse builds an authenticated connection and
 * runs it through a pipeline, so the stream reports matches to its ISchemaProvider callback. The
 * fields are static, so ApiVersion and Url are shared by every caller.
 */
using System;

namespace EvdeFen.OracleHCM {

  internal class RestConnection {
    /// <summary>
    /// Overwritten on each CreateHttpConnection call from the apiversion setting, falling back to
    /// latest.
    /// </summary>
    public static string ApiVersion;
    public static string describe = "describe";
    public static string BaseTableName = "other:select";
    public static string ChildPath = "other:relativexpath";
    public static string ParentTableName = "other:parenttable";
    public static string ChildHref = "other:childhref";
    public static string ParentXPath = "other:parentxpath";
    public static string MetadataFixXPath = "other:metadataxpath";
    public static string FilterableColumns = "other:filterable";
    public static string SupportedOperators = "other:supportedoperators";
    public static string AggregateColumns = "other:aggregatecolumns";
    public static string Expand = "other:expand";
    public static string Mirror = "other:mirror";
    public static string FindingMapping = "other:findermapping";
    public static string ChildApiName = "other:childapiname";
    public static string FinderColumn = "other:findercolumn";
    public static string AddAsQueryParam = "other:addasqueryparam";
    public static string ExcludeSelect = "other:excludeselect";
    public static string FilterName = "other:filtername";
    public static string IsForeignKey = "other:isforeignkey";
    public static string ActualTableName = "other:actualtablename";
    /// <summary>
    /// {0} is filled with ApiVersion; HCMRestConnection.AddSiteAuth replaces this template with the
    /// HCM one.
    /// </summary>
    public static string Url = "/fscmRestApi/resources/{0}/";
    public static string Timestamp = "yyyy-MM-dd'T'HH:mm:ss.fffZ";
    public static string DateFormat = "yyyy-MM-dd";
    public static string __versionConstant = "9";
    public static int PageSize = 100;

    public static Http CreateHttpConnection(Setting settings, string requestId, bool useParameter) {

      Http connection = DriverUtility.CreateHttp(settings);

      string url = settings.GetString("url")[settings.GetString("url").Length - 1] == '/' ? settings.GetString("url")
                 .Substring(0, settings.GetString("url").Length - 1) : settings.GetString("url");

      CreateClientCredentials(settings, connection);
      connection.SetUserAgent("EvdeFen Data Provider Engine");
      ApiVersion = StringUtility.Coalesce(settings.GetString("apiversion"), "latest");
      // When useParameter is false, requestId is used as the whole URL, as for an href taken from
      // an earlier response.
      if (useParameter)
        connection.SetUrl(url + StringUtility.Format(Url, new string[] { ApiVersion }) + requestId);
      else
        connection.SetUrl(requestId);
      connection.SetProcessorConstants(CreateProcessorConstants());

      connection.GetRequestHeaders().Put("REST-Framework-Version", __versionConstant);

      return connection;
    }

    public static RestResponse CreateResponse(Connection connection, ResponseStream stream, JsonSubtree templatenode, ResponseMode responsemode) {
      RestResponse response = new RestResponse(connection, stream);
      response.SetTemplateNode(templatenode);
      response.SetSchemaMode(responsemode);
      return response;
    }

    /// <summary>
    /// Tells the response processor where an error's message and status code sit in a JSON error
    /// body.
    /// </summary>
    public static TupleList<string, string[]> CreateProcessorConstants() {

      TupleList<string, string[]> definitions = new TupleList<string, string[]>();

      definitions.Set("errormessagepath", new string[] { "/json/o:errorDetails/*/detail" });

      definitions.Set("errorcodepath", new string[] { "/json/status/" });

      return definitions;
    }

    /// <summary>
    /// Both user and password must be non-empty or a DriverException is thrown; the header is Basic
    /// plus the Base64 of user:password.
    /// </summary>
    public static void CreateClientCredentials(Setting connectionSettings, Http http) {

      bool hasBasicAuth = !String.IsNullOrEmpty(connectionSettings.GetString("user")) && !String.IsNullOrEmpty(connectionSettings.GetString("password"));

      if (!hasBasicAuth)
        throw new DriverException("500", "Username and Password must be specified.");

      http.SetAuthorization("Basic " + StringUtility.Base64Encode(connectionSettings.GetString("user") + ":" + connectionSettings.GetString("password")));
    }

    public static JsonStream EnumerateHrefHttpStream(
        Context table,
        ISchemaProvider consumer,
        string path,
        bool buffered) {

      return EnumerateJsonHttpStream(table, consumer, path, buffered, null);
    }
    public static JsonStream EnumerateJsonHttpStream(
        Context table,
        ISchemaProvider consumer,
        string path,
        bool buffered,
        PropertyMap mappings
    ) {
      JsonStream reader = new JsonStream(table);
      reader.SetCallback(consumer);
      reader.SetPathSeparator('.');
      reader.SetBuffered(buffered);
      reader.SetMode(StreamMode.Json);
      reader.SetValidate(false);
      // Path may list several JSON paths separated by semicolons, and each becomes one path the
      // reader matches.
      reader.SetPaths(StringUtility.ToList(StringUtility.Split(path, ";")));
      // Mappings expose the value at a JSON path under a given name in matched nodes, which is how
      // RestDataProvider reads tabledescription.
      if (mappings != null)
        reader.SetMappings(mappings);

      return reader;
    }
    /// <summary>
    /// Runs one request; with useParameter true, path is appended to the base URL, and the reader's
    /// callback fires as the response is streamed.
    /// </summary>
    public static void EnumerateResponse(Setting settings, JsonStream reader, string path, bool useParameter) {
      Http http = CreateHttpConnection(settings, path, useParameter);
      HttpPipeline engine = new HttpPipeline(http, reader);
      engine.SetErrorHandler(new RestResponseHandler());
      engine.Execute();
    }

    public virtual void AddSiteAuth() {
    }
  }
}
