/*
 * Fetches Xero Accounting or Payroll records and turns each XML element into a row. ReceiveData
 * builds the URL and query string through the virtual BuildRequestUrl and sends a GET with an
 * optional If-Modified-Since header, or skips the network when responseXML is supplied. It then
 * configures an XmlResponseReader from the xmlResponsePath family of parameters. LoadResponse runs
 * for each parsed row: it counts the row, lets ProcessRecord adjust it and adds paging hints.
 * RecordCount, CurrentPage and Offset are set in ReceiveData and read during those callbacks, so
 * ReceiveData must run first.
 */
using System;

namespace ProviderSettings {
    internal class PagedDataRequest : XeroOperationBase, IOperation, IOperationContext {
      protected internal int RecordCount = 0;
      /// <summary>
      /// A value of -1 means no page was requested. ReceiveData fills this from Page, and
      /// LoadResponse emits nextPage only when the value is above zero.
      /// </summary>
      protected internal int CurrentPage = -1;
      /// <summary>
      /// Stays -1 unless the resource is Journals. BuildRequestUrl sends offset only when this is
      /// above zero, and LoadResponse emits journalOffset when it is zero or more.
      /// </summary>
      protected internal int Offset = -1;

      public string GetDefaultValue() {
        return "";
      }

      /// <summary>
      /// The ResourceId property names the collection, while the resourceId argument is an optional
      /// single-record key. Filters are appended to queryParams rather than to the returned URL,
      /// and ReceiveData joins them with ? and &amp;.
      /// </summary>
      protected internal virtual String BuildRequestUrl(OperationContext c, String resourceId, ItemList<string> queryParams) {
        if (NameEncoder.IsNullOrEmpty(ResourceId)) {
          throw new XeroException("XeroOpsReceiveData", "Resource must be set.");
        }
          string url = "https://api.xero.com/";
          bool supressResourceId = false;
          // CISSettings is the one case where the key sits mid-path, as
          // /Contacts/{key}/CISSettings, so the generic /{key} suffix below is suppressed.
          if (this.schema == SchemaKind.ACCOUNTING && ResourceId.Equals("CISSettings")) {
            ValidateResourceId(resourceId);
            url += "api.xro/2.0/Contacts/" + resourceId + "/CISSettings";
            supressResourceId = true;
          } else if (this.schema == SchemaKind.PAYROLL) {
            url += "payroll.xro/1.0/" + ResourceId;
          } else if (this.schema == SchemaKind.ACCOUNTING) {
            url += "api.xro/2.0/" + ResourceId;
          }
          if (!NameEncoder.IsNullOrEmpty(resourceId) && !supressResourceId) {
            ValidateResourceId(resourceId);
            url += "/" + resourceId;
          }

          if (!NameEncoder.IsNullOrEmpty(c.Param("where"))) {
            queryParams.Add("where=" + NameEncoder.UrlEncode(c.Param("where")));
          }
          if (!NameEncoder.IsNullOrEmpty(c.Param("order"))) {
            queryParams.Add("order=" + NameEncoder.UrlEncode(c.Param("order")));
          }
          // pageSize is sent only alongside page and only when it differs from 100. PageSize 50
          // adds pageSize=50, while an absent PageSize parses as 100 and adds nothing.
          if (!NameEncoder.IsNullOrEmpty(c.Param("page"))) {
            queryParams.Add("page=" + NameEncoder.UrlEncode(c.Param("page")));
            int pageSize = NameEncoder.GetInt32(c.Param("PageSize"), 100);
            if (pageSize != 100) {
              queryParams.Add("pageSize=" + NameEncoder.UrlEncode(NameEncoder.GetDefaultString(c.Param("PageSize"), "100")));
            }
          }
          // Offset is above zero only for Journals with a positive offset, so an offset parameter
          // on any other resource is not forwarded.
          if (!NameEncoder.IsNullOrEmpty(c.Param("offset")) && Offset > 0) {
            queryParams.Add("offset=" + NameEncoder.UrlEncode(c.Param("offset")));
          }
          if (!NameEncoder.IsNullOrEmpty(c.Param("includeArchived"))) {
            // The value is passed through a bool and lowercased, so mixed-case input reaches the
            // query string in lowercase.
            queryParams.Add("includeArchived=" + NameEncoder.UrlEncode(NameEncoder.GetBoolAsString(NameEncoder.GetBool(c.Param("includeArchived"), false)).ToLower()));
          }
          if (!NameEncoder.IsNullOrEmpty(c.Param("unitdp"))) {
            // unitdp is forwarded only when it is not the default of 2, so unitdp 4 adds unitdp=4.
            int unitDp = NameEncoder.GetInt32(c.Param("unitdp"), 2);
            if (unitDp != 2) {
              queryParams.Add("unitdp=" + NameEncoder.UrlEncode(c.Param("unitdp")));
            }
          }
          // Resource-specific ID and status filters are mapped only when the query is not an OR
          // clause. Matching uses the lowercased ResourceId, so Invoices and invoices take the
          // same branch.
          if (!NameEncoder.GetBool(c.Param("isOrClause"), false)) {
            string resourceLower = ResourceId.ToLower();
            if (resourceLower.Equals("invoices")) {
              if (!NameEncoder.IsNullOrEmpty(c.Param("statusValue"))) {
                queryParams.Add("Statuses=" + NameEncoder.UrlEncode(c.Param("statusValue")));
              }
              if (!NameEncoder.IsNullOrEmpty(c.Param("contact.contactidValue"))) {
                queryParams.Add("ContactIDs=" + NameEncoder.UrlEncode(c.Param("contact.contactidValue")));
              }
              if (!NameEncoder.IsNullOrEmpty(c.Param("invoicenumberValue"))) {
                queryParams.Add("InvoiceNumbers=" + NameEncoder.UrlEncode(c.Param("invoicenumberValue")));
              }
              if (!NameEncoder.IsNullOrEmpty(c.Param("invoiceidValue"))) {
                queryParams.Add("IDs=" + NameEncoder.UrlEncode(c.Param("invoiceidValue")));
              }
            } else if (resourceLower.Equals("purchaseorders")) {
              if (!NameEncoder.IsNullOrEmpty(c.Param("statusValue"))) {
                queryParams.Add("status=" + NameEncoder.UrlEncode(c.Param("statusValue")));
              }
              if (!NameEncoder.IsNullOrEmpty(c.Param("datefromValue"))) {
                queryParams.Add("datefrom=" + NameEncoder.UrlEncode(c.Param("datefromValue")));
              }
              if (!NameEncoder.IsNullOrEmpty(c.Param("datetoValue"))) {
                queryParams.Add("dateto=" + NameEncoder.UrlEncode(c.Param("datetoValue")));
              }
            } else if (resourceLower.Equals("contacts")) {
              if (!NameEncoder.IsNullOrEmpty(c.Param("contactidValue"))) {
                queryParams.Add("IDs=" + NameEncoder.UrlEncode(c.Param("contactidValue")));
              }
            } else if (resourceLower.Equals("quotes")) {
              if (!NameEncoder.IsNullOrEmpty(c.Param("statusValue"))) {
                queryParams.Add("Status=" + NameEncoder.UrlEncode(c.Param("statusValue")));
              }
              if (!NameEncoder.IsNullOrEmpty(c.Param("contact.contactidValue"))) {
                queryParams.Add("ContactID=" + NameEncoder.UrlEncode(c.Param("contact.contactidValue")));
              }
              if (!NameEncoder.IsNullOrEmpty(c.Param("QuoteNumberValue"))) {
                queryParams.Add("QuoteNumber=" + NameEncoder.UrlEncode(c.Param("QuoteNumberValue")));
              }
            } else if (resourceLower.Equals("journals")) {
              if (!NameEncoder.IsNullOrEmpty(c.Param("PaymentsOnly"))) {
                queryParams.Add("paymentsOnly=" + NameEncoder.UrlEncode(c.Param("PaymentsOnly")));
              }
            } else if (resourceLower.Equals("budgets")) {
              if (!NameEncoder.IsNullOrEmpty(c.Param("datefromvalue"))) {
                queryParams.Add("DateFrom=" + NameEncoder.UrlEncode(c.Param("datefromvalue")));
              }
              if (!NameEncoder.IsNullOrEmpty(c.Param("datetovalue"))) {
                queryParams.Add("DateTo=" + NameEncoder.UrlEncode(c.Param("datetovalue")));
              }
            }
          }
          return url;
      }

      protected internal virtual void ProcessRecord(OperationContext c) {
      }

      public void ReceiveData(OperationContext c) {
	      LoadContext(c);

        String responseXML = NameEncoder.GetDefaultString(c.Param("responseXML"), "");

        // Journals page by offset and take the cutoff from modifiedafter, falling back to
        // createddateutc; every other resource uses updateddateutc.
        string lastMod;
        if(NameEncoder.AreEqual(c.Param("Resource"), "Journals")) {
          Offset = NameEncoder.GetInt32(c.Param("offset"), 0);
          lastMod = NameEncoder.GetDefaultString(c.Param("modifiedafter"), NameEncoder.GetDefaultString(c.Param("createddateutc"), ""));
        } else {
          lastMod = NameEncoder.GetDefaultString(c.Param("updateddateutc"), "");
        }

        bool lastModGmt = NameEncoder.GetBool(c.Param("ModifiedAfterIsGMT"), false);

        CurrentPage = NameEncoder.GetInt32(c.Param("Page"), -1);

        String resourceId = NameEncoder.GetDefaultString(c.Param("ResourceId"), "");
        String contentType = "text/xml";

        // A supplied responseXML bypasses the request entirely and is parsed as text/xml.
        if (NameEncoder.IsNullOrEmpty(responseXML)) {
          ItemList<string> queryParams = new ItemList<string>();
	        string resource = BuildRequestUrl(c, resourceId, queryParams);
	        if (queryParams.Size() > 0) {
            resource += "?";
            for (int i = 0 ; i < queryParams.Size() ; i++) {
	            if (i > 0) {
	              resource += "&";
	            }
		          resource += queryParams.Get(i);
            }
          }

          QueryParameters headers = c.NewParameters();
          headers.CopyFrom(c.GetConfigParameters());
          SetUserAgentHeader(headers);

          XeroRequest xwr = new XeroRequest(headers, XeroMetadata.GetRequestSettings(c));
          xwr.SetUrl(resource);
          xwr.SetAuthorization(BuildAuthorizationHeader());
          xwr.SetAuthMode("apikey");
          xwr.SetAllowAutoRedirect(true);
          xwr.SetAccept("application/xml");

          // The cutoff is parsed, with ModifiedAfterIsGMT telling how to read it, and is sent as
          // If-Modified-Since in yyyy-MM-dd'T'HH:mm:ss form.
          if (!NameEncoder.IsNullOrEmpty(lastMod)) {
            DateTimeParser dt = DateTimeParser.FromString(lastMod, lastModGmt, true);
            xwr.AddHeader("If-Modified-Since", dt.ToString("yyyy-MM-dd'T'HH:mm:ss", true));
          }

          ApplyTenantHeader(xwr, ResourceId, true);

          XeroHttpClient rawResponse = new XeroHttpClient(xwr);

          ResponseCollector rawResponseSB = new ResponseCollector();
          rawResponse.SetResponseCollector(rawResponseSB);
          try {
            rawResponse.Execute();
          } catch (XeroException se) {
            hasRetried = false;
            HandleErrorResponse(c, se, rawResponseSB, rawResponse.GetResponseHeaders());
            // After the error is handled the method returns, so no parsing follows a failed
            // request.
            return;
          } finally {
            RateLimitTracker.RecordRateLimits(c, rawResponse.GetResponseHeaders());
            rawResponse.Close();
          }

          responseXML = rawResponseSB.GetText();
          contentType = rawResponse.GetContentType();
        }

        String repeatElement = NameEncoder.GetDefaultString(c.Param("RepeatElement"), "");
        // A single-record fetch that is not an UPDATE uses SingularRepeatElement when one is
        // given, so fetching by key can target a different element name. The same rule applies to
        // the sub-repeat tag below.
        if (!NameEncoder.IsNullOrEmpty(resourceId) && !NameEncoder.AreEqual(c.Param("operation"), "UPDATE")) {
          repeatElement = NameEncoder.GetDefaultString(c.Param("SingularRepeatElement"), repeatElement);
        }

        HeaderCollection repOutputCols = new HeaderCollection();
        HeaderCollection repArrayOutputCols = new HeaderCollection();
        HeaderCollection aggValueOutputCols = new HeaderCollection();

        // Paths and attribute names are paired by index, so their counts must match. A path whose
        // valueFormat is aggregate is also registered among the aggregate columns.
        if (c.GetNumParam("xmlResponsePath") != c.GetNumParam("xmlResponseAttrName")) {
          throw new XeroException("XeroOpsReceiveData", "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
        }
        for (int i = 0; i < c.GetNumParam("xmlResponsePath"); i++) {
          string path = c.Param("xmlResponsePath", i);
          string attr = c.Param("xmlResponseAttrName", i);
          repOutputCols.Add(path, attr);
          if (!NameEncoder.IsNullOrEmpty(c.Param("valueFormat", i)) && c.Param("valueFormat", i).Equals("aggregate")) {
            aggValueOutputCols.Add(c.Param("xmlResponsePath", i), c.Param("xmlResponseAttrName", i));
          }
        }

        if (c.GetNumParam("xmlArrayResponsePath") != c.GetNumParam("xmlArrayResponseAttrName")) {
          throw new XeroException("XeroOpsReceiveData", "You must specify an xmlArrayResponsePath for each xmlArrayResponseAttrName, and vice versa.");
        }
        for (int i = 0 ; i < c.GetNumParam("xmlArrayResponsePath") ; i++) {
          repArrayOutputCols.Add(c.Param("xmlArrayResponsePath", i), c.Param("xmlArrayResponseAttrName", i));
        }

        XmlResponseReader xeb = new XmlResponseReader(c);

        xeb.SetContentType(contentType);
        xeb.SetOperationContext(this);
        xeb.SetArrayOutputCols(repArrayOutputCols);
        xeb.SetAggregateOutputCols(aggValueOutputCols);
        xeb.SetIgnoreSkipMetaAttribute(true);
        // PaySlip in Payroll is the only resource read without the row-count attribute.
        if ((this.schema == SchemaKind.PAYROLL) && NameEncoder.AreEqual(ResourceId, "PaySlip")) {
          xeb.SetIncludeRowCountAttribute(false);
        }

        if (!NameEncoder.IsNullOrEmpty(c.Param("SubRepeatElement"))) {
          String subRepeatElement = c.Param("SubRepeatElement");
          if (!NameEncoder.IsNullOrEmpty(resourceId) && !NameEncoder.AreEqual(c.Param("operation"), "UPDATE")) {
            subRepeatElement = NameEncoder.GetDefaultString(c.Param("SingularSubRepeatElement"), subRepeatElement);
          }
          xeb.SetSubRepeatTag(subRepeatElement);
        }

        try {
          xeb.ParseDocuments(responseXML, repOutputCols, repeatElement, false);
        } catch (XeroException e) {
          // An "Unbalanced element tag" parse error ends the read without an error, and any other
          // XeroException is rethrown.
          if (NameEncoder.GetMessage(e).Contains("Unbalanced element tag")) {
            return;
          }
          throw;
        }
      }

      public void SetResponseHandler(ItemList<QueryParameters> handler) {
      }

      public void LoadResponse(OperationContext c) {
        if(isExecuting) {
          base.LoadResponse(c);
        } else {
          // Each parsed record passes through the ProcessRecord hook, which subclasses override to
          // rewrite keys. Then CopyResource, if set, names a column that receives ResourceId.
          RecordCount++;
          ProcessRecord(c);
          String copyResource = c.Param("CopyResource");
          if (!NameEncoder.IsNullOrEmpty(copyResource)) {
            c.SetParam(copyResource, c.Param("ResourceId"));
          }
          // With Page 3, each row carries nextPage 4. Without Page, CurrentPage is -1 and no hint
          // is set.
          if (CurrentPage > 0) {
            c.SetParam("nextPage", NameEncoder.GetString(CurrentPage + 1));
          }
          // For Journals, this copies the row's JournalNumber into journalOffset.
          if (Offset >= 0) {
            c.SetParam("journalOffset", c.GetCurrentRow().Get("JournalNumber"));
          }
          c.SubmitRow();
        }
      }
    }
}
