/*
 * Queries channel tags with GetChannels and parses each tagStatus record, with progression
 * statuses read from a nested path. Run checks the colAPIName/colName pairing and builds the
 * TagValue filter through BuildTagFilter. It then either sends the request or parses a supplied
 * ResponseXML. WriteOutputs reads the status name and value columns of each row and writes every
 * value under its status name, renamed through ColumnMap when a mapping exists.
 */
using System;

namespace MarketoConnector
{
  internal class MarketoChannelsQuery : SoapRequestBuilder, ActionBase, ISoapHandler
  {
    /// <summary>
    /// Cached positions of the status name and value columns. The value -1 means they have not been
    /// looked up yet, so the lookup runs only on the first WriteOutputs call.
    /// </summary>
    protected internal int StatusNameIndex = -1;

    protected internal int StatusValueIndex = -1;

    /// <summary>
    /// An exact, case-sensitive mapping from status name to output name, built from the
    /// colAPIName/colName pairs.
    /// </summary>
    protected internal ParameterMap<string, string> ColumnMap;

    public string Describe()
    {
      StringAccumulator sb = new StringAccumulator();
      sb.fD("<rsb:info                                desc='Performs a SELECT on Marketo Channels.' >");
      sb.fD(NamespaceDeclaration);
      sb.fD("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
      sb.fD("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
      sb.fD("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
      sb.fD("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
      sb.fD("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
      sb.fD("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
      sb.fD("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
      sb.fD("<output name='TagValue'                  desc='The tag value of the channel (such as Webinar, Blog, Tradeshow, etc).' />");
      sb.fD("<output name='Status'                    desc='The progression status of the channel.' />");
      sb.fD("<output name='Step'                      desc='The step number of each progression status used to sequence the order of the channel.' />");
      sb.fD("<output name='Success'                   desc='Specifies whether the progression status results in a success.' />");
      sb.fD("<output name='CheckInStatus'             desc='The check-in status for a roadshow event.  Valid values are: None, Registered, Attended.' />");
      sb.fD("<output name='WebinarBehavior'           desc='The behavior performed during a webinar event.' />");
      sb.fD("</rsb:info>");
      return sb.ToString();
    }

    public void Run(ExecutionContext context)
    {
      Context2 = context;

      var ResponseXML = (StringSplitter.Y(
        context.Dk("ResponseXML"),
        ""
      ));

      // Both paths are set before the request branch, so they also apply when ResponseXML is
      // supplied.
      string responseXPath = "/Envelope/Body/successGetChannels/result/tags/tagStatus";
      string statusBaseXPath = "/Envelope/Body/successGetChannels/result/tags/tagStatus/statusList/progressionStatusItem/progressionStatus";

      if (context.DW("colAPIName") != context.DW("colName"))
      {
        throw new ConnectorException("MarketoOpsChannels", "You must specify a colName for each colAPIName, and vice versa.");
      }
      ColumnMap = BuildColumnMap(context);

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

        this.SoapClient = new HttpRequestClient(context.DB());
        this.SoapClient.u(endpoint); this.SoapClient.I("application/xml"); this.SoapClient.K("UTF-8");

        StringAccumulator sb = new StringAccumulator();
        // For any operation other than GetChannels, the envelope is sent with an empty body.
        if (Method.Equals("GetChannels"))
        {
          sb.fD("<ns1:params" + Method + ">");
          sb.fD(BuildTagFilter(StringSplitter.Y(
            context.Dk("SOAPWhere"),
            ""
          )));
          sb.fD("</ns1:params" + Method + ">");

          responseXPath = "/Envelope/Body/successGetChannels/result/tags/tagStatus";
          statusBaseXPath = "/Envelope/Body/successGetChannels/result/tags/tagStatus/statusList/progressionStatusItem/progressionStatus";
        }

        var envelope = BuildEnvelope(sb.ToString());
        this.SoapClient.R(envelope);

        try
        {
          ResponseXML = this.SoapClient.b();
        }
        catch (ConnectorException ex)
        {
          ThrowFault(this, ex, this.SoapClient.F(), "MarketoOpsChannels");
        }
      }

      var writer = new ReportWriter(context);
      writer.n(this);
      writer.A(true);
      writer.b(false);
      // The status path is passed to writer.E before the main parse reads the records at
      // responseXPath.
      writer.E(statusBaseXPath);
      writer.A(ResponseXML, new JsonPathMap(), responseXPath, true);

      HttpRequestClient.T();
    }

    /// <summary>
    /// Empty input gives an empty fragment. Otherwise TagValue is the only supported column, and it
    /// must use EQ, compared after ToUpper. Each "|" token becomes a stringItem, so "Webinar|Blog"
    /// gives two items.
    /// </summary>
    public string BuildTagFilter(string input)
    {
      StringAccumulator sb = new StringAccumulator();
      if (input.Length > 0)
      {
        ParameterMap<string, string> filterColumns = new ParameterMap<string, string>();
        ParameterMap<string, string> filterOperators = new ParameterMap<string, string>();
        ParseColumnSpec(input, filterColumns, filterOperators);

        string[] tagValues = new string[0];
        if (filterColumns.ContainsKey("TagValue"))
        {
          tagValues = StringSplitter.Ki(filterColumns.A("TagValue"),"|");
        }

        if (tagValues.Length > 0)
        {
          if (filterOperators.A("TagValue").ToUpper().Equals("EQ") == false)
          {
            throw new ConnectorException("MarketoOpsChannels", "Invalid operator. TagValue must be specified using the '=' operator.");
          }

          sb.fD("<tag>");
          sb.fD("<values>");
          for (int i = 0; i < tagValues.Length; i++)
          {
            sb.fD("<stringItem>").fD(tagValues[i]).fD("</stringItem>");
          }
          sb.fD("</values>");
          sb.fD("</tag>");
        }
        else
        {
          // Reached when TagValue is absent or produces no tokens.
          throw new ConnectorException("MarketoOpsChannels", "Invalid filter columns specified. Only the TagValue column is allowed for filtering.");
        }
      }

      var strInput = sb.ToString();
      return strInput;
    }

    public void WriteOutputs(ExecutionContext context)
    {
      if (this.FaultReported)
      {
        this.FaultData = context.DJ();
      }
      else
      {
        JsonResponse row = context.DJ();
        if (StatusNameIndex < 0)
        {
          StatusNameIndex = row.fr("statuslist_progressionstatusitem_progressionstatus_attrib_name");
        }

        if (StatusValueIndex < 0)
        {
          StatusValueIndex = row.fr("statuslist_progressionstatusitem_progressionstatus_attrib_value");
        }

        // Names and values are read together by index i. A mapped name replaces the raw one, then
        // spaces are removed and the name is lowercased, so an unmapped "Not Attended" becomes
        // notattended.
        for (int i = 0; i < row.CU(StatusNameIndex); i++)
        {
          var strKey = row.JJ(StatusNameIndex, i);
          if (ColumnMap.ContainsKey(strKey))
          {
            strKey = ColumnMap.A(strKey);
          }

          strKey = strKey.Replace(" ", "");
          row.Jv(strKey.ToLower(), row.JJ(StatusValueIndex, i));
        }
        context.DC();
      }
    }
  }
}
