/*
 * Builds a GetCampaignsForSource or RequestCampaign SOAP request from a WHERE text and sends it
 * unless ResponseXML is supplied. It then parses the records at an operation-specific path.
 * BuildCampaignFilter chooses the source and may record it in Source, which Run and WriteOutputs
 * both read. If a GetCampaignsForSource search returns nothing and no source was set, it is
 * repeated once with SALES. WriteOutputs reports the source used, and offers SALES as the next
 * page when none was set.
 */
using System;

namespace MarketoConnector
{
  internal class MarketoCampaignsQuery : SoapRequestBuilder, ActionBase, ISoapHandler
  {
    /// <summary>
    /// Set from SOAPOperation in Run and read by BuildCampaignFilter and WriteOutputs. Run must
    /// therefore set it before either of those uses it.
    /// </summary>
    public string SoapOperation = "";

    /// <summary>
    /// Empty until a Source filter column is given or the retry in Run assigns SALES. Once
    /// non-empty, it is used as the request source and reported as the source output.
    /// </summary>
    public string Source = "";

    public string Describe()
    {
      StringAccumulator sb = new StringAccumulator();
      sb.fD("<rsb:info                                desc='Performs a SELECT on Marketo Campaigns.' >");
      sb.fD(NamespaceDeclaration);
      sb.fD("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
      sb.fD("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
      sb.fD("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
      sb.fD("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
      sb.fD("<input name='XMLRequestAttrName#'        desc='Collection of request attribute names, each name must have a XMLRequestAttrValue matching it.' />");
      sb.fD("<input name='XMLRequestAttrValue#'       desc='Collection of request attribute values, each value must have an XMLRequestAttrName matching it.' />");
      sb.fD("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
      sb.fD("<output name='*'                         desc='Entities may be returned with many values.' />");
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

      // Each accepted operation sets its own record path. Any other operation throws before this
      // value is used.
      string responseXPath = "";

      UserId = StringSplitter.Y(
        context.Dk("UserID"),
        ""
      );
      EncryptionKey = StringSplitter.Y(
        context.Dk("EncryptionKey"),
        ""
      );
      SoapOperation = context.Dk("SOAPOperation");
      var endpoint = (StringSplitter.Y(
        context.Dk("SOAPEndpoint"),
        ""
      ));

      this.SoapClient = new HttpRequestClient(context.DB());
      this.SoapClient.u(endpoint); this.SoapClient.I("application/xml"); this.SoapClient.K("UTF-8");

      StringAccumulator sb = new StringAccumulator();
      // Both operations share the same params wrapper and filter builder, and only the record path
      // differs.
      if (SoapOperation.Equals("GetCampaignsForSource"))
      {
        sb.fD("<ns1:params").fD(SoapOperation).fD(">");
        sb.fD(BuildCampaignFilter(StringSplitter.Y(context.Dk("SOAPWhere"), "")));
        sb.fD("</ns1:params").fD(SoapOperation).fD(">");

        responseXPath = "/Envelope/Body/successGetCampaignsForSource/result/campaignRecordList/campaignRecord";
      }
      else
      {
        if (SoapOperation.Equals("RequestCampaign"))
        {
          sb.fD("<ns1:params").fD(SoapOperation).fD(">");
          sb.fD(BuildCampaignFilter(StringSplitter.Y(context.Dk("SOAPWhere"), "")));
          sb.fD("</ns1:params").fD(SoapOperation).fD(">");

          responseXPath = "/Envelope/Body/successRequestCampaign/result";
        }
        else
        {
          throw new ConnectorException("MarketoOpsCampaigns", "Invalid SoapOperation.");
        }
        
      }

      // The envelope is built and handed to SoapClient even when ResponseXML is supplied. Only the
      // SoapClient.b() call is skipped in that case.
      var envelope = BuildEnvelope(sb.ToString());
      this.SoapClient.R(envelope);
      
      if (StringSplitter.uV(ResponseXML))
      {
        try
        {
          ResponseXML = this.SoapClient.b();
        }
        catch (ConnectorException ex)
        {
          ThrowFault(this, ex, this.SoapClient.F(), "MarketoOpsCampaigns");
        }
      }

      var writer = new ReportWriter(context);
      writer.n(this);
      writer.A(true);
      writer.b(false);
      writer.A(ResponseXML, new JsonPathMap(), responseXPath, true);

      // With no campaigns found and no source given, the query runs once more with the source set
      // to SALES. Setting Source first is what stops a third run.
      if (SoapOperation.Equals("GetCampaignsForSource") && StringSplitter.h(EncryptValue(ResponseXML, "/Envelope/Body/successGetCampaignsForSource/result/returnCount"), 0) == 0 && this.Source.Length == 0)
      {
        this.Source = "SALES";
        Run(context);
      }

      // Reached at the end of every Run, including the nested one, so it is called twice when the
      // SALES retry happens.
      HttpRequestClient.T();
    }

    /// <summary>
    /// The source element is chosen in this order: CampaignSource, then a Source column (also
    /// stored in Source), then the stored Source, then MKTOWS. On the retry run with no source
    /// columns, this yields SALES.
    /// </summary>
    public string BuildCampaignFilter(string input)
    {
      // RequestCampaign requires a WHERE clause. GetCampaignsForSource accepts empty input and
      // still sends a source.
      if (SoapOperation.Equals("RequestCampaign") && input.Length == 0)
      {
        throw new ConnectorException("MarketoOpsCampaigns", "A WHERE clause must be specified.");
      }

      ParameterMap<string, string> filterColumns = new ParameterMap<string, string>();
      ParameterMap<string, string> filterOperators = new ParameterMap<string, string>();
      ParseColumnSpec(input, filterColumns, filterOperators);
      StringAccumulator sb = new StringAccumulator();

      sb.fD("<source>");
      if (filterColumns.ContainsKey("CampaignSource"))
      {
        sb.fD(filterColumns.A("CampaignSource"));
        filterColumns.b("CampaignSource");
      }
      else if (filterColumns.ContainsKey("Source"))
      {
        Source = filterColumns.A("Source");
        sb.fD(this.Source);
        filterColumns.b("Source");
      }
      else if (Source.Length > 0)
      {
        sb.fD(this.Source);
      }
      else
      {
        sb.fD("MKTOWS");
      }
      sb.fD("</source>");

      // For the Name filter, LIKE gives exactName false and EQ gives true, with both compared
      // after ToUpper. Any other operator throws.
      if (SoapOperation.Equals("GetCampaignsForSource"))
      {
        if (filterColumns.ContainsKey("Name"))
        {
          sb.fD("<name>");
          sb.fD(filterColumns.A("Name"));
          sb.fD("</name>");
          if (filterOperators.A("Name").ToUpper().Equals("LIKE"))
          {
            sb.fD("<exactName>false</exactName>");
          }
          else if (filterOperators.A("Name").ToUpper().Equals("EQ"))
          {
            sb.fD("<exactName>true</exactName>");
          }
          else
          {
            throw new ConnectorException("MarketoOpsCampaigns", "Filtering by the Name column requires the use of the 'LIKE' or '=' operator.");
          }
          filterColumns.b("Name");
        }
      }
      else
      {
        // CampaignId is used when both CampaignId and CampaignName are given. CampaignName is then
        // left for the final invalid-columns check.
        if (filterColumns.ContainsKey("CampaignId"))
        {
          sb.fD("<campaignId>");
          sb.fD(filterColumns.A("CampaignId"));
          sb.fD("</campaignId>");
          filterColumns.b("CampaignId");
        }
        else if (filterColumns.ContainsKey("CampaignName"))
        {
          sb.fD("<campaignName>");
          sb.fD(filterColumns.A("CampaignName"));
          sb.fD("</campaignName>");
          filterColumns.b("CampaignName");
        }
        else
        {
          throw new ConnectorException("MarketoOpsCampaigns", "CampaignId or CampaignName must be specified when performing a " + SoapOperation + " operation.");
        }

        // Id and Email may both be given. Their keys are combined in one leadList, IDNUM entries
        // first. If neither is present, an error is thrown.
        bool leadListCreated = false;
        sb.fD("<leadList>");
        if (filterColumns.ContainsKey("Id"))
        {
          leadListCreated = true;
          string[] idTokens = StringSplitter.Ki(filterColumns.A("Id"),"|");
          for (int i = 0; i < idTokens.Length; i++)
          {
            sb.fD("<leadKey>");
            sb.fD("<keyType>IDNUM</keyType>");
            sb.fD("<keyValue>").fD(idTokens[i]).fD("</keyValue>");
            sb.fD("</leadKey>");
          }
          filterColumns.b("Id");
        }
        if (filterColumns.ContainsKey("Email"))
        {
          leadListCreated = true;
          string[] emailTokens = StringSplitter.Ki(filterColumns.A("Email"),"|");
          for (int i = 0; i < emailTokens.Length; i++)
          {
            sb.fD("<leadKey>");
            sb.fD("<keyType>EMAIL</keyType>");
            sb.fD("<keyValue>").fD(emailTokens[i]).fD("</keyValue>");
            sb.fD("</leadKey>");
          }
          filterColumns.b("Email");
        }

        if (!(leadListCreated))
        {
          throw new ConnectorException("MarketoOpsCampaigns", "Id or Email must be specified when performing a " + SoapOperation + " operation.");
        }

        sb.fD("</leadList>");
      }

      if (filterColumns.S() > 0)
      {
        throw new ConnectorException("MarketoOpsCampaigns", "Invalid filter columns specified: " + JoinKeys(filterColumns));
      }

      var strInput = sb.ToString();
      return strInput;
    }

    /// <summary>
    /// Sets the source output only for GetCampaignsForSource. With no Source known, it reports
    /// MKTOWS and offers SALES as nextpage, matching the default and the retry used when building
    /// requests.
    /// </summary>
    public void WriteOutputs(ExecutionContext context)
    {
      if (this.FaultReported)
      {
        this.FaultData = context.DJ();
      }
      else
      {

        if (SoapOperation.Equals("GetCampaignsForSource"))
        {
          if (this.Source.Length == 0)
          {
            context.BC("source", "MKTOWS");
            context.BC("nextpage", "SALES");
          }
          else
          {
            context.BC("source", this.Source);
          }      
        }
        context.DC();
      }
    }
  }
}
