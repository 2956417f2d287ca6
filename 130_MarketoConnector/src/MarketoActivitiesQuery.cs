/*
 * Builds a GetLeadChanges SOAP query for lead activity records and turns the returned records into
 * output rows. Run checks the paired colAPIName/colName and XMLResponsePath/XMLResponseAttrName
 * inputs and builds the request body through BuildActivityFilter. It then parses either a supplied
 * ResponseXML or the reply from SoapClient. BuildActivityFilter records the email, activity-name
 * and exclude-activity filter values in fields that WriteOutputs later adds to each row. Run
 * stores the next offset and remaining count from the reply, and WriteOutputs uses them for
 * nextpage, so Run must complete before WriteOutputs runs.
 */
using System;
using System.IO;

namespace MarketoConnector
{
  internal class MarketoActivitiesQuery : SoapRequestBuilder, ActionBase, ISoapHandler
  {
    /// <summary>
    /// Set from the ActivityType input in Run. When non-empty, it is added to the filter as
    /// ActivityNameFilter, and WriteOutputs then skips building the combined activityattributes
    /// column.
    /// </summary>
    private string activityType = "";
    /// <summary>
    /// Holds the raw Email filter value, including any "|" separators, so WriteOutputs can repeat
    /// it as an email column. It stays empty when the filter uses LeadId or a static list.
    /// </summary>
    private string email = "";

    /// <summary>
    /// Raw ActivityNameFilter value kept for the activitynamefilter output column. It is set only
    /// when that filter column is present.
    /// </summary>
    private string activityNameFilter = "";

    /// <summary>
    /// Raw ExcludeActivities value kept for the excludeactivities output column. It can only be set
    /// when ActivityNameFilter is absent, because the two filters are mutually exclusive.
    /// </summary>
    private string excludeActivities = "";

    /// <summary>
    /// Parsed from the reply's remainingCount, and 0 when that value cannot be parsed. Only a
    /// positive value makes WriteOutputs emit nextpage.
    /// </summary>
    protected internal int RemainingCount = 0;

    /// <summary>
    /// Holds the Offset input while the request is built. It is then overwritten with the reply's
    /// newStartPosition offset, which is returned as nextpage.
    /// </summary>
    protected internal string NextOffset = "";

    /// <summary>
    /// Written to the request only when greater than zero. A missing or unparsable BatchSize leaves
    /// it at 0, and no batchSize element is sent.
    /// </summary>
    protected internal int batchSize = 0;

    /// <summary>
    /// Column positions are cached across WriteOutputs calls. The value -1 means the lookup by
    /// column name has not run yet, so it runs only on the first call.
    /// </summary>
    protected internal int attrNameIndex = -1;

    protected internal int attrValueIndex = -1;

    /// <summary>
    /// Holds the colAPIName to colName pairs from BuildColumnMap. It is used for top-level row
    /// columns and, ignoring case, for activity attribute names.
    /// </summary>
    protected internal ParameterMap<string, string> ColumnMappings;

    /// <summary>
    /// Returns a fixed metadata block listing the accepted inputs and the wildcard output. It reads
    /// no instance state.
    /// </summary>
    public string Describe()
    {
      StringAccumulator sb = new StringAccumulator();
      sb.fD("<rsb:info                                desc='Performs a SELECT on Marketo Activities.' >");
      sb.fD(NamespaceDeclaration);
      sb.fD("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
      sb.fD("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
      sb.fD("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
      sb.fD("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
      sb.fD("<input name='ActivityType'               desc='The specific type of activity to query.' />");
      sb.fD("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
      sb.fD("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
      sb.fD("<input name='XMLResponsePath#'           desc='Collection of XML Paths to be renamed, each path must have an XMLResponseAttrName matching it.' />");
      sb.fD("<input name='XMLResponseAttrName#'       desc='Collection of XML Path attribute names (the attribute name the XMLResponsePath will be output as), each path must have an XMLResponsePath matching it.' />");
      sb.fD("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
      sb.fD("<output name='*'                         desc='Entities may be returned with many values.' />");
      sb.fD("</rsb:info>");
      return sb.ToString();
    }

    public void Run(ExecutionContext context)
    {
      Context2 = context;

      // ResponseXML decides the path. When the check before the request branch passes, a request
      // is built and sent, and the reply replaces this value. Otherwise the supplied XML is parsed
      // directly, and no credentials or filter inputs are read.
      var ResponseXML = (StringSplitter.Y(
        context.Dk("ResponseXML"),
        ""
      ));

      // This is the default record path. Relative XMLResponsePath entries are anchored to it, so
      // it must be set before the path loop runs.
      string responseXPath = "/Envelope/Body/successGetLeadChanges/result/leadChangeRecordList/leadChangeRecord";

      // The two collections are paired by index, so differing counts are rejected before any
      // mapping is built.
      if (context.DW("colAPIName") != context.DW("colName"))
      {
        throw new ConnectorException("MarketoOpsActivities", "You must specify a colName for each colAPIName, and vice versa.");
      }
      this.ColumnMappings = BuildColumnMap(context);

      // XMLPathMap is filled before the request branch, so the renames also apply when ResponseXML
      // is supplied.
      JsonPathMap XMLPathMap = new JsonPathMap();
      if (context.DW("XMLResponsePath") != context.DW("XMLResponseAttrName"))
      {
        throw new ConnectorException("MarketoOpsActivities", "You must specify a XMLResponsePath for each XMLResponseAttrName, and vice versa.");
      }
      for (int i = 0; i < context.DW("XMLResponsePath"); i++)
      {
        var attrPath = context.BD("XMLResponsePath", i);
        // Absolute paths are used as given. A relative entry such as "activityAttributes/x"
        // becomes responseXPath + "/activityAttributes/x".
        if (attrPath.StartsWith("/"))
        {
          XMLPathMap.n(context.BD("XMLResponsePath", i), context.BD("XMLResponseAttrName", i));
        }
        else
        {
          XMLPathMap.n(responseXPath + "/" + context.BD("XMLResponsePath", i), context.BD("XMLResponseAttrName", i));
        }
      }

      if (StringSplitter.uV(ResponseXML))
      {
        UserId = StringSplitter.Y(
          context.Dk("UserID"),
          ""
        );
        EncryptionKey = StringSplitter.Y(
          context.Dk("EncryptionKey"),
          ""
        );
        var Method = context.Dk("SOAPOperation");
        var endpoint = (StringSplitter.Y(
          context.Dk("SOAPEndpoint"),
          ""
        ));

        activityType = StringSplitter.Y(
          context.Dk("ActivityType"),
          ""
        );

        this.SoapClient = new HttpRequestClient(context.DB());
        this.SoapClient.u(endpoint); this.SoapClient.I("application/xml"); this.SoapClient.K("UTF-8");

        StringAccumulator sb = new StringAccumulator();
        // Only GetLeadChanges writes a params body. For any other SOAPOperation, sb stays empty.
        if (Method.Equals("GetLeadChanges"))
        {
          sb.fD("<ns1:params" + Method + ">");


          var SoapWhere = (StringSplitter.Y(
            context.Dk("SoapWhere"),
            ""
          ));

          NextOffset = StringSplitter.Y(
            context.Dk("Offset"),
            ""
          );

          // Offset and ActivityType are folded into the WHERE text as Column<EQ>value pairs joined
          // by ";", so BuildActivityFilter handles them like user filters. For example, an empty
          // SoapWhere with Offset abc and ActivityType Visit becomes
          // "Offset<EQ>abc;ActivityNameFilter<EQ>Visit".
          if (NextOffset.Length > 0)
          {
            SoapWhere += (SoapWhere.Length > 0 ? ";" : "") + "Offset<EQ>" + NextOffset;
          }

          if (activityType.Length > 0)
          {
            SoapWhere += (SoapWhere.Length > 0 ? ";" : "") + "ActivityNameFilter<EQ>" + activityType;
          }

          sb.fD(BuildActivityFilter(SoapWhere));

          batchSize = StringSplitter.h(
            context.Dk("BatchSize"),
            0
          );
          if (batchSize > 0)
          {
            sb.fD("<batchSize>");
            sb.fD(StringSplitter.uJ(batchSize));
            sb.fD("</batchSize>");
          }
          sb.fD("</ns1:params" + Method + ">");

          responseXPath = "/Envelope/Body/successGetLeadChanges/result/leadChangeRecordList/leadChangeRecord";
        }

        // HttpRequestClient.T is called only for a first page, when no Offset was given. Later
        // pages skip it.
        if (NextOffset.Length == 0)
        {
          HttpRequestClient.T();
        }

        var envelope = BuildEnvelope(sb.ToString());
        this.SoapClient.R(envelope);

        try
        {
          // If this call throws a ConnectorException, ThrowFault receives the exception together
          // with SoapClient.F() and the action name.
          ResponseXML = this.SoapClient.b();
        }
        catch (ConnectorException ex)
        {
          ThrowFault(this, ex, this.SoapClient.F(), "MarketoOpsActivities");
        }
      }

      // Both values are read from ResponseXML whether it came from the request or from the input,
      // so paging is refreshed in both cases. An unreadable remainingCount gives 0, which
      // suppresses nextpage.
      NextOffset = EncryptValue(ResponseXML, "/Envelope/Body/successGetLeadChanges/result/newStartPosition/offset");
      RemainingCount = StringSplitter.h(EncryptValue(ResponseXML, "/Envelope/Body/successGetLeadChanges/result/remainingCount"), 0);

      // The writer is given this handler through n before the final parse. That parse receives
      // XMLPathMap and the record path.
      var writer = new ReportWriter(context);
      writer.n(this);
      writer.A(true);
      writer.b(false);
      writer.A(ResponseXML, XMLPathMap, responseXPath, true);
    }

    /// <summary>
    /// Turns the WHERE text into the GetLeadChanges body, in this order: an optional leadSelector,
    /// a required startPosition, then an optional activity name or exclude filter. Every supported
    /// column must use the EQ operator. Handled columns are passed to filterColumns.b, and a
    /// nonzero filterColumns.S() at the end raises the invalid-columns error.
    /// </summary>
    public string BuildActivityFilter(string input)
    {
      StringAccumulator sb = new StringAccumulator();
      if (input.Length > 0)
      {
        ParameterMap<string, string> filterColumns = new ParameterMap<string, string>();
        ParameterMap<string, string> filterOperators = new ParameterMap<string, string>();
        ParseColumnSpec(input, filterColumns, filterOperators);
        // LeadId/Email take precedence over StaticListId/StaticListName. If both groups are given,
        // only the key selector is built, and the static list columns reach the final
        // invalid-columns check.
        if (filterColumns.ContainsKey("LeadId") || filterColumns.ContainsKey("Email"))
        {
          sb.fD("<leadSelector xsi:type=\"ns1:LeadKeySelector\">");
          //Throw an error if both LeadId and Email are specified
          if (filterColumns.ContainsKey("LeadId"))
          {
            if (filterOperators.A("LeadId").Equals("EQ") == false)
            {
              throw new ConnectorException("MarketoOpsActivities", "Invalid operator. LeadId must be specified using the '=' operator.");
            }
            if (filterColumns.ContainsKey("Email"))
            {
              throw new ConnectorException("MarketoOpsActivities", "LeadId and Email cannot both be specified in WHERE clause.");
            }
            sb.fD("<keyType>IDNUM</keyType>");
            // Each token that StringSplitter.Ki returns for "|" becomes its own stringItem. For
            // example, "5|9" yields two stringItem entries.
            string[] leadIdTokens = StringSplitter.Ki(filterColumns.A("LeadId"), "|");
            //Remove LeadId from the collection
            filterColumns.b("LeadId");
            
            sb.fD("<keyValues>");
            for (int i = 0; i < leadIdTokens.Length; i++)
            {
              sb.fD("<stringItem>").fD(leadIdTokens[i]).fD("</stringItem>");
            }
            sb.fD("</keyValues>");
          }
          else
          {
            if (filterOperators.A("Email").Equals("EQ") == false)
            {
              throw new ConnectorException("MarketoOpsActivities", "Invalid operator. Email must be specified using the '=' operator.");
            }
            // The unsplit value is kept so that output rows show the filter exactly as given.
            email = filterColumns.A("Email");
            sb.fD("<keyType>EMAIL</keyType>");
            string[] emailTokens = StringSplitter.Ki(filterColumns.A("Email"), "|");
            //Remove Email from the collection
            filterColumns.b("Email");

            sb.fD("<keyValues>");
            for (int i = 0; i < emailTokens.Length; i++)
            {
              sb.fD("<stringItem>").fD(emailTokens[i]).fD("</stringItem>");
            }
            sb.fD("</keyValues>");
          }
          sb.fD("</leadSelector>");
        }
        else
        {
          if (filterColumns.ContainsKey("StaticListId") || filterColumns.ContainsKey("StaticListName"))
          {
            sb.fD("<leadSelector xsi:type=\"ns1:StaticListSelector\">");

            //Throw an error if both StaticListId and StaticListName are specified
            if (filterColumns.ContainsKey("StaticListId"))
            {
              if (filterOperators.A("StaticListId").Equals("EQ") == false)
              {
                throw new ConnectorException("MarketoOpsActivities", "Invalid operator. StaticListId must be specified using the '=' operator.");
              }
              if (filterColumns.ContainsKey("StaticListName"))
              {
                throw new ConnectorException("MarketoOpsActivities", "StaticListId and StaticListName cannot both be specified in WHERE clause.");
              }
              sb.fD("<staticListId>").fD(filterColumns.A("StaticListId")).fD("</staticListId>");
              filterColumns.b("StaticListId");
            }
            else
            {
              if (filterOperators.A("StaticListName").Equals("EQ") == false)
              {
                throw new ConnectorException("MarketoOpsActivities", "Invalid operator. StaticListName must be specified using the '=' operator.");
              }
              sb.fD("<staticListName>").fD(filterColumns.A("StaticListName")).fD("</staticListName>");
              filterColumns.b("StaticListName");
            }
            sb.fD("</leadSelector>");
          }
        }

        sb.fD("<startPosition>");
        // startPosition is always written. OldestCreatedAt and ActivityCreatedAt are used when
        // given, and both may appear. Otherwise a fixed early activityCreatedAt is written,
        // including when only Offset is present.
        if (filterColumns.ContainsKey("OldestCreatedAt") || filterColumns.ContainsKey("ActivityCreatedAt") || filterColumns.ContainsKey("Offset"))
        {
          bool blnStartPositionWritten = false;
          if (filterColumns.ContainsKey("OldestCreatedAt"))
          {
            if (filterOperators.A("OldestCreatedAt").Equals("EQ") == false)
            {
              throw new ConnectorException("MarketoOpsActivities", "Invalid operator. OldestCreatedAt must be specified using the '=' operator.");
            }

            sb.fD("<oldestCreatedAt>").fD(filterColumns.A("OldestCreatedAt")).fD("</oldestCreatedAt>");
            filterColumns.b("OldestCreatedAt");
            blnStartPositionWritten = true;
          }
          if (filterColumns.ContainsKey("ActivityCreatedAt"))
          {
            if (filterOperators.A("ActivityCreatedAt").Equals("EQ") == false)
            {
              throw new ConnectorException("MarketoOpsActivities", "Invalid operator. ActivityCreatedAt must be specified using the '=' operator.");
            }

            sb.fD("<activityCreatedAt>").fD(filterColumns.A("ActivityCreatedAt")).fD("</activityCreatedAt>");
            filterColumns.b("ActivityCreatedAt");
            blnStartPositionWritten = true;
          }


          if (!(blnStartPositionWritten))
          {
            sb.fD("<activityCreatedAt>").fD("1000-01-01T00:00:00-05:00").fD("</activityCreatedAt>");
          }
          if (filterColumns.ContainsKey("Offset"))
          {
            sb.fD("<offset>").fD(filterColumns.A("Offset")).fD("</offset>");
            filterColumns.b("Offset");
          }
        }
        else
        {
          sb.fD("<activityCreatedAt>").fD("1000-01-01T00:00:00-05:00").fD("</activityCreatedAt>");
        }
        sb.fD("</startPosition>");

        // ActivityNameFilter items are written as given. ExcludeActivities items go under
        // activityFilter/excludeTypes instead.
        if (filterColumns.ContainsKey("ActivityNameFilter"))
        {
          if (filterOperators.A("ActivityNameFilter").Equals("EQ") == false)
          {
            throw new ConnectorException("MarketoOpsActivities", "Invalid operator. ActivityNameFilter must be specified using the '=' operator.");
          }

          if (filterColumns.ContainsKey("ExcludeActivities"))
          {
            throw new ConnectorException("MarketoOpsActivities", "ActivityNameFilter and ExcludeActivities cannot both be specified in WHERE clause.");
          }
          activityNameFilter = filterColumns.A("ActivityNameFilter");
          string[] ActivityNameFilterTokens = StringSplitter.Ki(filterColumns.A("ActivityNameFilter"),"|");
          sb.fD("<activityNameFilter>");
          for (int i = 0; i < ActivityNameFilterTokens.Length; i++)
          {
            sb.fD("<stringItem>").fD(ActivityNameFilterTokens[i]).fD("</stringItem>");
          }
          sb.fD("</activityNameFilter>");
          filterColumns.b("ActivityNameFilter");
        }
        else
        {
          if (filterColumns.ContainsKey("ExcludeActivities"))
          {
            if (filterOperators.A("ExcludeActivities").Equals("EQ") == false)
            {
              throw new ConnectorException("MarketoOpsActivities", "Invalid operator. ExcludeActivities must be specified using the '=' operator.");
            }
            excludeActivities = filterColumns.A("ExcludeActivities");
            string[] ExcludeActivitiesTokens = StringSplitter.Ki(filterColumns.A("ExcludeActivities"),"|");
            sb.fD("<activityFilter>");
            sb.fD("<excludeTypes>");
            for (int i = 0; i < ExcludeActivitiesTokens.Length; i++)
            {
              var idxToken = ExcludeActivitiesTokens[i];
              // Spaces are removed from each exclude type, so "Visit Web Page" is sent as
              // VisitWebPage.
              sb.fD("<activityType>").fD(idxToken.Replace(" ", "")).fD("</activityType>");
            }
            sb.fD("</excludeTypes>");
            sb.fD("</activityFilter>");
            filterColumns.b("ExcludeActivities");
          }
        }

        if (filterColumns.S() > 0)
        {
          throw new ConnectorException("MarketoOpsActivities", "Invalid filter columns specified: " + JoinKeys(filterColumns));
        }
      }
      else
      {
        // With no WHERE text at all, only the default startPosition is sent, and no filter columns
        // are validated.
        sb.fD("<startPosition><activityCreatedAt>1000-01-01T00:00:00-05:00</activityCreatedAt></startPosition>");
      }

      var strInput = sb.ToString();
      return strInput;
    }

    /// <summary>
    /// Adds derived columns to the row from context.DJ() and finishes with context.DC(). When a
    /// fault was reported, it only stores that object in FaultData.
    /// </summary>
    public void WriteOutputs(ExecutionContext context)
    {
      if (this.FaultReported)
      {
        this.FaultData = context.DJ();
      }
      else
      {
        JsonResponse row = context.DJ();
        // First pass: for each mapping whose source column passes the row.CG check, the value is
        // written again under its mapped colName.
        KeyEnumerator keys = this.ColumnMappings.Q();
        while (keys.Cx())
        {
          var key = (string)keys.CU();
          if (StringSplitter.uV(row.CG(key)) == false)
          {
            row.Jv(this.ColumnMappings.A(key), row.CG(key));
          }
        }

        if (attrNameIndex < 0)
        {
          attrNameIndex = row.fr("activityattributes_attribute_attrname");
        }

        if (attrValueIndex < 0)
        {
          attrValueIndex = row.fr("activityattributes_attribute_attrvalue");
        }

        // Second pass: walks the attribute name and value columns together by index i, so both
        // columns must hold the same number of entries.
        StringAccumulator sb = new StringAccumulator();
        for (int i = 0; i < row.CU(attrNameIndex); i++)
        {
          var strKey = row.JJ(attrNameIndex, i);
          // The combined string is built only when no ActivityType was given. For example,
          // Campaign=A and Score=3 give "Campaign=A,Score=3", with each value first passed through
          // StringSplitter.Y with "," and "%2C".
          if (activityType.Length == 0)
          {
            if (sb.j() > 0)
            {
              sb.fD(",");
            }
            sb.fD(strKey);
            sb.fD("=");
            sb.fD(StringSplitter.Y(row.JJ(attrValueIndex, i), ",", "%2C"));
          }

          // Attribute names are matched against mapping keys ignoring case, and a later matching
          // key overrides an earlier one. Spaces are then removed, so an unmapped "Web Page"
          // becomes WebPage. Names rejected by IsLetters get no column of their own.
          var baseKey = strKey;

          keys = this.ColumnMappings.Q();
          while (keys.Cx())
          {
            var key = (string)keys.CU();
            if (key.ToLower().Equals(strKey.ToLower()))
            {
              baseKey = this.ColumnMappings.A(key);
            }
          }

          baseKey = baseKey.Replace(" ", "");
          if (IsLetters(baseKey))
          {
            row.Jv(baseKey, row.JJ(attrValueIndex, i));
          }
        }
        if (sb.j() > 0)
        {
          row.Jv("activityattributes", sb.ToString());
        }
        // Filter values captured in BuildActivityFilter are repeated on every row.
        if (email.Length > 0)
        {
          row.Jv("email", email);
        }
        if (activityNameFilter.Length > 0)
        {
          row.Jv("activitynamefilter", activityNameFilter);
        }
        if (excludeActivities.Length > 0)
        {
          row.Jv("excludeactivities", excludeActivities);
        }

        // nextpage carries the reply's offset only while the reply reports records remaining.
        if (RemainingCount > 0)
        {
          context.BC("nextpage", NextOffset);
        }
        context.DC();
      }
    }
  }
}
