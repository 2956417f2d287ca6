/*
 * Reads Marketo tags through the SOAP GetTags call, or parses XML supplied in ResponseXML without
 * sending a request. ExecuteTagQuery builds the SOAP body, with BuildTagFilterXml turning the
 * SOAPWhere filter into a tagList element, posts it, and hands the reply to a ResponseProcessor
 * along with the tag and value paths. ProcessTagResponse handles each parsed row, copying the
 * values column into value, or storing the row in FaultAttributes once FaultOccurred is set.
 * ValueColumnIndex carries over between rows, so the column position found on an earlier row is
 * reused.
 */
namespace CertificateHelpers
{
  using System;
  using dko;

  internal class MarketoTagReader : SoapRequestBuilder, ConnectorBase, IRequestContext
  {
    /// <summary>
    /// A value of -1 means the values_stringitem column has not been found yet. It is never reset,
    /// so later queries on the same instance reuse the first column position found.
    /// </summary>
    protected internal int ValueColumnIndex = -1;

    /// <summary>
    /// Returns the descriptor markup for the tag query: the SOAP credential and endpoint inputs,
    /// the ResponseXML shortcut, and the Type and Value outputs.
    /// </summary>
    public string GetTagsDescriptor()
    {
      TextBuilder retVal = new TextBuilder();
      retVal.mN("<rsb:info                                desc='Performs a SELECT on Marketo Tags.' >");
      retVal.mN(SoapRequestBuilder.NamespaceDeclaration);
      retVal.mN("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
      retVal.mN("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
      retVal.mN("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
      retVal.mN("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
      retVal.mN("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
      retVal.mN("<output name='Type'                      desc='The tag type.' />");
      retVal.mN("<output name='Value'                     desc='The tag value.' />");
      retVal.mN("</rsb:info>");
      return retVal.ToString();
    }

    public void ExecuteTagQuery(RequestContext cachedRset)
    {
      Context = cachedRset;
      string Response;
      Response = Text2.G(cachedRset.pJ("ResponseXML"), "");
      string Xpath;
      Xpath = "/Envelope/Body/successGetTags/result/tagList/tag";
      string ValueXpath;
      ValueXpath = "/Envelope/Body/successGetTags/result/tagList/tag/values/stringItem";
      // A request is sent only when no ResponseXML was supplied; otherwise that XML is parsed
      // directly with the default tag paths set above.
      if ((Text2.xD(Response) == true))
      {
        UserId = Text2.G(cachedRset.pJ("UserID"), "");
        EncryptionKey = Text2.G(cachedRset.pJ("EncryptionKey"), "");
        string SOAPOperation;
        SOAPOperation = cachedRset.pJ("SOAPOperation");
        string Endpoint;
        Endpoint = Text2.G(cachedRset.pJ("SOAPEndpoint"), "");
        // POST
        this.Handler = new HttpConnection(cachedRset.pS());
        this.Handler.SetUrl(Endpoint);
        this.Handler.SetRawHeader("application/xml");
        this.Handler.SetCharset("UTF-8");
        {
          TextBuilder UrlBuilder;
          UrlBuilder = new TextBuilder();
          {
            bool IsTags;
            // Only an exact, case-sensitive GetTags gets a params element. For any other operation
            // the body stays empty, and the GetTags paths are still used for parsing.
            IsTags = SOAPOperation.Equals("GetTags");
            if ((IsTags == true))
            {
              // The element name is built from the operation, so GetTags yields a
              // <ns1:paramsGetTags> element wrapping the filter XML.
              UrlBuilder.mN("<ns1:params").mN(SOAPOperation).mN(">");
              UrlBuilder.mN(this.BuildTagFilterXml(Text2.G(cachedRset.pJ("SOAPWhere"), "")));
              UrlBuilder.mN("</ns1:params").mN(SOAPOperation).mN(">");
              Xpath = "/Envelope/Body/successGetTags/result/tagList/tag";
              ValueXpath = "/Envelope/Body/successGetTags/result/tagList/tag/values/stringItem";

            }

          }

          {
            string SOAPRequest;
            SOAPRequest = this.BuildEnvelope(UrlBuilder.ToString());
            this.Handler.SetPostData(SOAPRequest);
            try
            {
              Response = this.Handler.Post();
            }
            catch (MarketoException2 E)
            {
              // Transport failures are passed to ThrowFault together with the raw response text
              // and the MarketoTags name.
              this.ThrowFault(this, E, this.Handler.ResponseText(), "MarketoTags");
            }

          }

        }

      }

      // Parse Response
      ResponseProcessor Parser;
      Parser = new ResponseProcessor(cachedRset);
      Parser.O(this);
      Parser.H(true);
      Parser.j(false);
      Parser.V(ValueXpath);
      Parser.O(Response, new ColumnMap(), Xpath, true);
      HttpConnection.ResetSequence();
    }

    /// <summary>
    /// Turns the SOAPWhere filter into a tagList/tag element. Only Type and Value are accepted, and
    /// both must use EQ. Each key is removed from FilterMaps once it has been used, and an empty
    /// filter yields an empty string. For example, a Type alone produces
    /// &lt;tagList&gt;&lt;tag&gt;&lt;type&gt;...&lt;/type&gt;&lt;/tag&gt;&lt;/tagList&gt;.
    /// </summary>
    public string BuildTagFilterXml(string cvR)
    {
      TextBuilder WhereXml = new TextBuilder();
      if ((cvR.Length > 0))
      {
        StringMap<string, string> FilterMaps;
        FilterMaps = new StringMap<string, string>();
        StringMap<string, string> OperatorMaps;
        OperatorMaps = new StringMap<string, string>();
        this.SplitNestedValues(cvR, FilterMaps, OperatorMaps);
        string type;
        type = Text2.G(FilterMaps.G("Type"), "");
        FilterMaps.I("Type");
        string[] values;
        values = new string[0];
        {
          bool HasFilter;
          HasFilter = FilterMaps.ContainsKey("Value");
          if ((HasFilter == true))
          {
            {
              bool NotEqOp;
              // The Value operator is compared case-insensitively, so 'eq' passes, while any other
              // operator throws before any XML is written.
              NotEqOp = (OperatorMaps.G("Value").ToUpper().Equals("EQ") == false);
              if ((NotEqOp == true))
              {
                throw new MarketoException2("MarketoOpsTags", "Invalid operator. Value must be specified using the \'=\' operator.");
              }

            }

            values = Text2.Fd(FilterMaps.G("Value"), "|");
            FilterMaps.I("Value");
          }

        }

        {
          bool HasFilter;
          // The tag element is written only when a type or at least one value is present; with
          // neither, WhereXml stays empty.
          HasFilter = ((type.Length > 0) 
                || (values.Length > 0));
          if ((HasFilter == true))
          {
            WhereXml.mN("<tagList>");
            WhereXml.mN("<tag>");
            {
              bool HasType;
              HasType = type.Length > 0;
              if ((HasType == true))
              {
                {
                  bool NotEqOp;
                  // The Type operator is checked here, after the Value operator, so a bad Value
                  // operator is the one reported when both are wrong.
                  NotEqOp = (OperatorMaps.G("Type").ToUpper().Equals("EQ") == false);
                  if ((NotEqOp == true))
                  {
                    throw new MarketoException2("MarketoOpsTags", "Invalid operator. Type must be specified using the \'=\' operator.");
                  }

                }

                WhereXml.mN("<type>").mN(type).mN("</type>");
              }

            }

            {
              bool HasValues;
              HasValues = values.Length > 0;
              if ((HasValues == true))
              {
                WhereXml.mN("<values>");
                {
                  int i;
                  for (i = 0; (i < values.Length); i++)
                  {
                    WhereXml.mN("<stringItem>").mN(values[i]).mN("</stringItem>");
                  }

                }

                WhereXml.mN("</values>");
              }

            }

            WhereXml.mN("</tag>");
            WhereXml.mN("</tagList>");
          }

        }

        {
          bool ExtraFilters;
          // Type and Value were removed above, so this check covers the remaining filter keys,
          // which JoinKeys lists in the error.
          ExtraFilters = FilterMaps.e() > 0;
          if ((ExtraFilters == true))
          {
            throw new MarketoException2("MarketoOpsTags", ("Invalid filter columns specified: " + this.JoinKeys(FilterMaps)));
          }

        }

      }

      return WhereXml.ToString();
    }

    /// <summary>
    /// Handles one parsed tag row. After a fault it only stores the row in FaultAttributes.
    /// Otherwise it copies the values_stringitem column into value, reusing the index found
    /// earlier, so later rows must keep that row's column order.
    /// </summary>
    public void ProcessTagResponse(RequestContext cachedRset)
    {
      if ((this.FaultOccurred == true))
      {
        FaultAttributes = cachedRset.pd();
      }
      else
      {
        AttributeBag Row;
        Row = cachedRset.pd();
        {
          bool HasIndex;
          HasIndex = ValueColumnIndex >= 0;
          if ((HasIndex == false))
          {
            ValueColumnIndex = Row.GetAttrIndex("values_stringitem");
          }

        }

        Row.SetAttr("value", Row.GetAttr(ValueColumnIndex));
        cachedRset.pm();
      }

    }
  }
}
