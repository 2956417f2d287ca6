/*
 * Generates an .rsd schema file for an Analytics reporting table from a table name, an optional
 * description and comma-separated dimension and metric lists. Execute first calls Initialize from
 * ScriptBase, which sets Context. It then resolves the output folder and validates the table name.
 * Next it renders one column line per dimension and per metric from columnTemplate and fills
 * schemaTemplate with those lines. The rendered text goes to StringHelper2.q with the target path,
 * and Success and SchemaFile are set on the request before req.vC is called.
 */
using System.IO;
using System.Management;
using System.Runtime;
using System.Security;
using System.Threading;

namespace DataAccess
{
  /// <summary>
  /// Inherits Context and Initialize from ScriptBase; Context stays null until Initialize runs, so
  /// Execute must call it before any Context lookup.
  /// </summary>
  internal class GoogleAnalyticsSchemaBuilder : ScriptBase, IOperation
  {
    /// <summary>
    /// Holds the _connection object taken from the language service in Execute; its location
    /// property supplies the default output folder.
    /// </summary>
    private ColumnDefinition connectionProperties;
    /// <summary>
    /// Filled by string.Format: {0} is the table title, {1} the description, {2} the dimension
    /// column lines and {3} the metric column lines. The table name and description are XML-escaped
    /// before insertion because they land inside attribute values. The four fixed attributes and
    /// the two inputs appear in every generated schema.
    /// </summary>
    private string schemaTemplate = @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2/"">
  <rsb:info title=""{0}""    desc=""{1}"">

    <!-- Column definitions -->
{2}{3}
    <attr  name=""StartDate""   xs:type=""string""     readonly=""true""    required=""false""  desc=""Start date for fetching Analytics data. Either a date string or a relative date (for example, today, yesterday, or #daysAgo)."" other:internalcolumn=""true"" />
    <attr  name=""EndDate""     xs:type=""string""     readonly=""true""    required=""false""  desc=""End date for fetching Analytics data. Either a date string or a relative date (for example, today, yesterday, or #daysAgo)."" other:internalcolumn=""true"" />
    <attr  name=""Dimensions""  xs:type=""string""     readonly=""true""    required=""false""  desc=""A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions."" other:internalcolumn=""true"" />
    <attr  name=""Metrics""     xs:type=""string""     readonly=""true""    required=""false""  desc=""A comma-separated list of metrics to retrieve in addition to the columns defined in the schema."" other:internalcolumn=""true"" />

    <!-- Psuedo-Column definitions -->
    <input name=""Rows@Next""           desc=""Identifier for the next page of results. Do not set this value manually."" />
    <input name=""Segments""            desc=""Segments the data returned for your request.  Either a SegmentID or a custom segment."" />
  </rsb:info>

  <!-- Important table information -->
  <rsb:set attr=""service"" value=""Reporting"" />

  <rsb:script method=""GET"">
    <rsb:set attr=""operation"" value=""googleanalyticsReportingList"" />
    <rsb:call op=""googleanalyticsadoGetAnalyticsData"" output=""gaout"" ignoreprefix=""ga"">
      <rsb:push item=""gaout""/>
    </rsb:call>
  </rsb:script>

</rsb:script>";

    /// <summary>
    /// {0} is the column name, {1} the type, {2} the other:dimension value (true for dimensions,
    /// false for metrics) and {3} an optional extra attribute. Each line ends with a newline, so
    /// the lines concatenate one per row.
    /// </summary>
    private string columnTemplate = @"    <attr  name=""{0}""  xs:type=""{1}""  readonly=""true""  required=""false"" other:dimension=""{2}"" {3} />
";

    /// <summary>
    /// Describes the operation's inputs and outputs; TableName and Metrics are marked required.
    /// </summary>
    public string GetDescriptor( )
    {
      ColumnListBuilder rsbScript = new ColumnListBuilder();

      rsbScript.CJ("<rsb:info                     desc='Perform a Google Analytics operation for the Core Reporting API.'>");
      rsbScript.CJ("<input name='TableName'       desc='The name for the new table.' required='true' />");
      rsbScript.CJ("<input name='Description'     desc='An optional description for the table.' />");
      rsbScript.CJ("<input name='OutputFolder'    desc='The path to output the new schema file to. The value for the Location connection string property will be used by default.' />");
      rsbScript.CJ("<input name='Dimensions'      desc='A comma-separated list of dimensions to include in the schema file.' />");
      rsbScript.CJ("<input name='Metrics'         desc='A comma-separated list of metrics to include in the schema file.' required='true' />");
      rsbScript.CJ("<output name='Success'        desc='Whether or not the schema was created successfully.' />");
      rsbScript.CJ("<output name='SchemaFile'     desc='The generated schema file.' />");
      rsbScript.CJ("</rsb:info>");

      return rsbScript.ToString();
    }

    public void Execute( ExecutionContext req )
    {
      // Must run first: it sets Context, which every following lookup reads.
      Initialize( req );

      ScriptingService gls = (ScriptingService) Context.vl( "language.service" );
      connectionProperties = (ColumnDefinition) gls.vv( "_connection" );

      // When StringHelper2.wU is true for the outputfolder input, the connection's location
      // property is used instead; if that also fails the check, the first validation below throws.
      string OutputFolder = StringHelper2.wU(Context.vD("outputfolder")) ? connectionProperties.CB("location") : Context.vD("outputfolder");
      string TableName = Context.vD("tablename");
      string Description = (Context.vD("description") == null) ? "" : Context.vD("description");
      int intCounter = 0; int intMetric = 0;

      if (StringHelper2.wU(OutputFolder)) { throw ErrorMessages.CreateException("CreateSchemaException", "An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", new object[0]); }
      if (StringHelper2.wU(TableName)) { throw ErrorMessages.CreateException("CreateSchemaException", "The table name is null or empty.", new object[0]); }
      // Rejects any character listed by Path.GetInvalidFileNameChars, because the table name
      // becomes the file name; a name such as a/b would otherwise point into another folder.
      if (TableName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1) { throw ErrorMessages.CreateException("CreateSchemaException", "The table name contains characters that are not allowed in a file name.", new object[0]); }

      // The file is named after the table with an .rsd extension, e.g. table Sessions gives
      // Sessions.rsd in the output folder.
      string SchemaFile = StringHelper2.b(OutputFolder, TableName + ".rsd");

      string[] Dimensions = StringHelper2.L(Context.vD("dimensions"), true, ",");
      string[] Metrics = StringHelper2.L(Context.vD("metrics"), true, ",");
      ColumnListBuilder StringBuilderDim = new ColumnListBuilder();
      ColumnListBuilder StringBuilderMetric = new ColumnListBuilder();

      #region Dimensions
      foreach(string Dimension in Dimensions)
        {
          // Only the first dimension (intCounter 0) is tagged other:defaultdimension; later ones
          // get an empty fourth argument.
          StringBuilderDim.CJ(string.Format(columnTemplate, SecurityElement.Escape(Dimension), "string", "true", ((intCounter < 1) ? "other:defaultdimension=\"true\"" : "")));
          intCounter++;
        }
      #endregion

      #region Metrics
      foreach(string Metric in Metrics)
        {
          // The first ten metrics (intMetric 0 to 9) are tagged other:defaultmetric; with 12
          // metrics, the last two are not tagged.
          StringBuilderMetric.CJ(string.Format(columnTemplate, SecurityElement.Escape(Metric), "string", "false", ((intMetric < 10) ? "other:defaultmetric=\"true\"" : "")));
          intMetric++;
        }
      #endregion

      // A ConversionException from the write sets Success to False, and req.vC is called before a
      // CreateSchemaException carrying the original message is thrown; other exception types
      // propagate without setting Success.
      try { StringHelper2.q(Context, string.Format(schemaTemplate, SecurityElement.Escape(TableName), SecurityElement.Escape(Description), StringBuilderDim.ToString(), StringBuilderMetric.ToString()), SchemaFile, false); }
      catch (ConversionException E) { req.kP("Success", "False"); req.vC(); throw ErrorMessages.CreateException("CreateSchemaException", "An error occurred when writing to the file: {0}", new object[] { E.Message }); }
      // Reached only when the write did not throw.
      req.kP("Success", "True");
      req.kP("SchemaFile", SchemaFile);
      req.vC();
    }
  }
}
