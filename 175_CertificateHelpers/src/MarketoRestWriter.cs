/*
 * Sends an insert, update or delete to a Marketo REST resource and turns the JSON reply into rows.
 * ExecuteRequest reads the request inputs, builds the endpoint URL, attaches query or form
 * parameters and the bearer token, and either posts a JSON body from BuildRequestBody or sends a
 * bulk upload. ProcessResponse handles each parsed row, checking the success and reason columns
 * and storing any failure in LastError instead of throwing. ExecuteRequest rethrows that stored
 * error once the call has returned, so the two methods share LastError, Record and IsComplete for
 * the length of one request.
 */
namespace CertificateHelpers
{
  using dko;
  using System;

  internal class MarketoRestWriter : ConnectorSettings, ConnectorBase, IRestOperation
  {
    /// <summary>
    /// When true, a row that carries any reason code counts as a failed request; ExecuteRequest
    /// sets it again from the ErrorOnReason input on every call, with a default of true.
    /// </summary>
    protected internal bool FailOnReasonCode = true;

    /// <summary>
    /// Returns the descriptor markup for the inputs ExecuteRequest reads. The names ending in '#'
    /// are indexed collections whose names and values pair up by position, and the checks in
    /// ExecuteRequest and BuildRequestBody reject collections that do not match.
    /// </summary>
    public string GetRestDescriptor()
    {
      TextBuilder retVal = new TextBuilder();
      retVal.mN("<rsb:info                                desc='Performs an INSERT, UPDATE, or DELETE on the desired Marketo REST API object.' >");
      retVal.mN(XmlNamespace);
      retVal.mN(ProxyInputDefinitions);
      retVal.mN("<input name='RESTEndpoint'               desc='The Endpoint of the Marketo REST web service.' />");
      retVal.mN("<input name='Resource'                   desc='The resource to retrieve from the Marketo REST web service. This value is appended to the RESTEndpoint.' />");
      retVal.mN("<input name='Token'                      desc='The OAuth access token used to authenticate with Marketo.' required=true />");
      retVal.mN("<input name='QueryParamName#'            desc='Collection of query parameter names, each name must have a QueryParamValue matching it.' />");
      retVal.mN("<input name='QueryParamValue#'           desc='Collection of query parameter values, each value must have an QueryParamName matching it.' />");
      retVal.mN("<input name='JSONRequestPath#'           desc='Collection of JSON XPaths to be sent in the request, each xpath must have an JSONRequestValue matching it.' />");
      retVal.mN("<input name='JSONRequestValue#'          desc='Collection of JSON XPath values, each value must have an JSONRequestPath matching it.' />");
      retVal.mN("<input name='Operation'                  desc='The type of operation you wish to perform when submitting the Marketo data.' values='INSERT,UPDATE,DELETE' required=true />");
      retVal.mN("<input name='ErrorOnReason'              desc='Determines whether an exception will be thrown if a ReasonCode is found.' values='TRUE,FALSE' default='TRUE'  />");
      retVal.mN("<input name='UseBulk'                    desc='Determines whether the bulk API should be used.' values='TRUE,FALSE' default='FALSE'  />");
      retVal.mN("<output name='*'                         desc='Entities may be returned with many values.' />");
      retVal.mN("</rsb:info>");
      return retVal.ToString();
    }

    /// <summary>
    /// Runs one write. It reads UseBulk (default false) and ErrorOnReason (default true), maps the
    /// JSON success, error and reason paths to row columns, checks parameter pairing, builds the
    /// URL and request, sends it, and turns failures into MarketoException2.
    /// </summary>
    public void ExecuteRequest(RequestContext cachedRset)
    {
      Request = cachedRset;
      bool useBulk = Text2.e(cachedRset.pJ("UseBulk"), false);
      string operation = cachedRset.pJ("Operation");
      FailOnReasonCode = Text2.e(cachedRset.pJ("ErrorOnReason"), true);
      ColumnMap ColumnMaps = new ColumnMap();
      // ProcessResponse reads these columns by their lower-case names (requestsuccess, errorcode,
      // errormessage, reasoncode, reasonmessage), so renaming a column here needs the same change
      // there.
      ColumnMaps.k("/json/success", "RequestSuccess");
      ColumnMaps.k("/json/errors/code", "ErrorCode");
      ColumnMaps.k("/json/errors/message", "ErrorMessage");
      ColumnMaps.k("/json/result/reasons/code", "ReasonCode");
      ColumnMaps.k("/json/result/reasons/message", "ReasonMessage");
      Transport = new ResponseParser(Request);
      Transport.G(true);
      Transport.R(this);
      Transport.e(false);
      Transport.n(ResponseParser.chm);
      {
        bool HasColumn;
        // Query parameter names and values pair up by position, so the two collections must agree;
        // a mismatch stops the request before any URL is built.
        HasColumn = cachedRset.pv("QueryParamName") == cachedRset.pv("QueryParamValue");
        if ((HasColumn == false))
        {
          throw new MarketoException2("MarketoOpsReceiveData", "You must specify a QueryParamName for each QueryParamValue, and vice versa.");
        }
      }

      // URI
      {
        TextBuilder UrlBuilder;
        UrlBuilder = new TextBuilder();
        UrlBuilder.mN(Text2.G(cachedRset.pJ("RESTEndpoint"), ""));
        {
          int NameIndex;
          NameIndex = UrlBuilder.L("rest");
          if (((NameIndex == (UrlBuilder.w() - 4))
                || (NameIndex == (UrlBuilder.w() - 5))))
          {
            if (useBulk)
            {
              {
                string BaseUrl;
                // For bulk calls the trailing 'rest' segment is swapped for 'bulk', so '.../rest'
                // becomes '.../bulk' before the version and resource are added.
                BaseUrl = StringHelper.n(UrlBuilder, 0, NameIndex);
                UrlBuilder.D(0);
                UrlBuilder.mN(BaseUrl).mN("bulk");
              }
            }
          }
          else
          {
            throw new MarketoException2("MarketoOpsReceiveData", "Invalid URL specified.  Please ensure that you the Marketo REST API Endpoint URL is properly specified (the URL should end with 'rest').");
          }
        }

        {
          string Resource;
          Resource = Text2.G(cachedRset.pJ("Resource"), "");
          {
            bool EndsWithSlach;
            // Ensures there is exactly one separator before 'v1/': '.../rest' gets a slash added,
            // while '.../rest/' is left as it is.
            EndsWithSlach = UrlBuilder.L("/") == (UrlBuilder.w() - 1);
            if ((EndsWithSlach == false))
            {
              UrlBuilder.mN("/");
            }
          }

          UrlBuilder.mN("v1/");
          {
            bool StartsWithSlach;
            // A leading slash on Resource is dropped to avoid a double slash after 'v1/'; for
            // example '/leads.json' yields 'v1/leads.json'.
            StartsWithSlach = (Resource.IndexOf('/') == 0);
            if ((StartsWithSlach == true))
            {
              UrlBuilder.mN(StringHelper.j(Resource, 1));
            }
            else
            {
              UrlBuilder.mN(Resource);
            }
          }

        }

        // attach query params
        HttpRequest = new HttpConnection(cachedRset.pS());
        HttpRequest.SetListener(this);
        // The access token goes in a Bearer Authorization header on both the bulk path and the
        // JSON path.
        HttpRequest.AddRequestHeader("Authorization", "Bearer " + cachedRset.pJ("token"));
        if ((useBulk == true))
        {
          HttpRequest.SetUrl(UrlBuilder.ToString());
          {
            int i;
            for (i = 0; (i < cachedRset.pv("QueryParamName")); i++)
            {
              // Replace QueryParams with form params in bulk
              if ((cachedRset.Sp("QueryParamName", i).ToLower().Equals("file") == true))
              {
                HttpRequest.UploadFile("file", cachedRset.Sp("QueryParamValue", i));
              }
              else
              {
                HttpRequest.AddFormField(cachedRset.Sp("QueryParamName", i), cachedRset.Sp("QueryParamValue", i));
              }

            }

          }

        }
        else
        {
          UrlBuilder.mN("?");
          {
            bool isDelete;
            // Deletes are still posted, with the verb carried in the _method=DELETE query
            // parameter. It is written first, ending in '&', so the first real parameter follows
            // it directly.
            isDelete = StringHelper.M(operation, "DELETE");
            if ((isDelete == true))
            {
              UrlBuilder.mN("_method=DELETE&");
            }
          }

          // Append query params
          {
            int i;
            for (i = 0; (i < cachedRset.pv("QueryParamName")); i++)
            {
              // Separators go only between pairs, so two pairs give 'a=1&b=2'.
              if ((i > 0))
              {
                UrlBuilder.mN("&");
              }

              UrlBuilder.mN(cachedRset.Sp("QueryParamName", i)).mN("=").mN(cachedRset.Sp("QueryParamValue", i));
            }

          }

          HttpRequest.SetUrl(UrlBuilder.ToString());
          HttpRequest.SetCharset("UTF-8");
          HttpRequest.SetRawHeader("application/json");
        }

      }

      // Path to detect and parse API errors
      ItemList<string> ErrorXpaths;
      ErrorXpaths = new ItemList<string>();
      ErrorXpaths.Add("/json/result");
      ErrorXpaths.Add("/json/errors");
      Transport.T(ColumnMaps, ErrorXpaths, true);
      string Response = null;
      try
      {
        if ((useBulk == true))
        {
          // Bulk requests send the collected form fields and file through Upload, while JSON
          // requests post the body built from the JSONRequest pairs.
          Response = HttpRequest.Upload();
        }
        else
        {
          HttpRequest.SetPostData(this.BuildRequestBody());
          Response = HttpRequest.Post();
        }

      }
      catch (MarketoException2 E)
      {
        if ((Text2.xD(HttpRequest.ResponseText()) == true))
        {
          throw new MarketoException2("MarketoOpsReceiveData", E.e());
        }

        // With IsComplete set, ProcessResponse only stores its row in Record, and the checks below
        // read the code and message from that row.
        this.IsComplete = true;
        ResponseParser Parser;
        Parser = new ResponseParser(cachedRset);
        Parser.V(null, "/json/errors", true);
        Parser.s(HttpRequest.ResponseText());
        Parser.O();
        if ((Record == null))
        {
          throw new MarketoException2("MarketoOpsReceiveData", (E.e() + (":" + Text2.xG(HttpRequest.ResponseText()))));
        }

        if ((Text2.xD(Record.GetAttr("message")) == false))
        {
          throw new MarketoException2("MarketoOpsReceiveData", (Record.GetAttr("code") + (":" + Record.GetAttr("message"))));
        }

        throw new MarketoException2("MarketoOpsReceiveData", (E.e() + (":" + Text2.xG(HttpRequest.ResponseText()))));
      }

      // Row-level failures found by ProcessResponse wait in LastError and are raised here, after
      // the HTTP call has returned.
      if ((LastError != null))
      {
        throw LastError;
      }

      if ((Text2.xD(Request.pJ("")) == false))
      {
        Transport.T(Response, ColumnMaps, ErrorXpaths, true);
      }

    }

    /// <summary>
    /// Builds the JSON body from the JSONRequestPath and JSONRequestValue pairs, matched by
    /// position. Unequal collections throw before any JSON is built.
    /// </summary>
    private string BuildRequestBody()
    {
      string JsonString;
      {
        bool HasColumn;
        HasColumn = Request.pv("JSONRequestPath") == Request.pv("JSONRequestValue");
        if ((HasColumn == false))
        {
          throw new MarketoException2("MarketoOpsSendData", "You must specify an JSONRequestPath for each JSONRequestValue, and vice versa.");
        }
      }

      {
        JsonBodyBuilder JsonMaker;
        JsonMaker = new JsonBodyBuilder();
        {
          int i;
          for (i = 0; (i < Request.pv("JSONRequestPath")); i++)
          {
            JsonMaker.k(Text2.G(Request.Sp("JSONRequestPath", i), ""), Text2.G(Request.Sp("JSONRequestValue", i), ""), JsonOptions.d);
          }

        }

        JsonString = JsonMaker.ToString();
      }

      return JsonString;
    }

    /// <summary>
    /// Handles one parsed row. In error-capture mode it only stores the row in Record. Otherwise it
    /// records a failure in LastError when the success flag does not read as true, or, with
    /// FailOnReasonCode set, when a reason code is present; in both cases it returns without
    /// calling pm for that row.
    /// </summary>
    public void ProcessResponse(RequestContext cachedRset)
    {
      if ((this.IsComplete == true))
      {
        Record = cachedRset.pd();
      }
      else
      {
        AttributeBag Row;
        Row = cachedRset.pd();
        {
          bool IsSuccess;
          IsSuccess = Text2.e(Row.GetAttr("requestsuccess"), false);
          if ((IsSuccess == false))
          {
            LastError = new MarketoException2("MarketoOpsReceiveData", ("Marketo Request Failed - " + (Row.GetAttr("errorcode") + (": " + Row.GetAttr("errormessage")))));
            return;
          }

        }

        {
          bool ReasonError;
          // With ErrorOnReason=FALSE, rows that carry reason codes are passed on instead of
          // failing the request.
          ReasonError = ((FailOnReasonCode == true) 
                && (Text2.xD(Row.GetAttr("reasoncode")) == false));
          if ((ReasonError == true))
          {
            LastError = new MarketoException2("MarketoOpsReceiveData", ("Marketo Request Failed - " + (Row.GetAttr("reasoncode") + (": " + Row.GetAttr("reasonmessage")))));
            return;
          }

        }

        cachedRset.pm();
      }

    }
  }
}
