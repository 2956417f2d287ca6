/*
 * Sends one Xero write as XML. The body is either built with jk from
 * xmlRequestPath/xmlRequestPathValue pairs or taken as-is from PostData. The operation and query
 * parameters choose the URL and client call, and then the response is either parsed by jv into
 * rows or returned as raw responseXml. fN builds the default URL, and CompactContactPersons
 * renumbers contact-person entries before the XML is built.
 */
namespace dxo230F {
internal class ksC : kHj, us {
  public string UJ() {
    string text = "";
    return text;
  }

  /// <summary>
  /// Starts from the API base and adds the payroll or accounting segment plus m. For any other f
  /// only the base is returned. A unitdp parameter is added only when AQ.HH does not return 2 for
  /// it.
  /// </summary>
  protected internal virtual string fN(CGt context, vHL<string> queryParams) {
    if (AQ.hL(m)) {
      throw new yw("XeroOpsSendData", "Resource must be set.");
    }
    string text = "https://api.xero.com/";
    if (f == kHj.Px.XeroPayroll) {
      text = text + "payroll.xro/1.0/" + m;
    } else if (f == kHj.Px.Xero) {
      text = text + "api.xro/2.0/" + m;
    }

    if (!AQ.hL(context.Yf("unitdp"))) {
      int num = AQ.HH(context.Yf("unitdp"), 2);
      if (num != 2) {
        queryParams.Add("unitdp=" + AQ.Mh(context.Yf("unitdp")));
      }
    }

    return text;
  }

  /// <summary>
  /// Reads from U, not from the context. Empty paths are skipped together with their value, so both
  /// lists stay aligned by index.
  /// </summary>
  private void AddRequestPaths(vHL<string> paths, vHL<string> values) {
    for (int num = 0; num < U.Yd("xmlRequestPath"); num++) {
      string text = U.dh("xmlRequestPath", num);
      if (!AQ.hL(text)) {
        paths.Add(U.dh("xmlRequestPath", num));
        values.Add(U.dh("xmlRequestPathValue", num));
      }
    }
  }

  /// <summary>
  /// Checks ContactPerson slots 0 to 3 and renumbers the slots with data to consecutive indices.
  /// For example, with data only in [1] and [3], i=1 renames [1] to [0] and target becomes 1, then
  /// i=3 renames [3] to [1]. Only paths change, because each value keeps its index.
  /// </summary>
  private void CompactContactPersons(vHL<string> paths, vHL<string> values) {
    if (!m.Equals("Contacts")) {
      return;
    }

    int target = 0;
    for (int i = 0; i < 4; i++) {
      string text = "/Contacts/Contact/ContactPersons/ContactPerson[" + i + "]";
      bool hasData = paths.Contains(text + "/FirstName") || paths.Contains(text + "/LastName") || paths.Contains(text + "/EmailAddress");
      int num = paths.IndexOf(text + "/IncludeInEmails");
      // An IncludeInEmails entry whose slot has no name or email is removed together with its
      // value, so the lists stay aligned.
      if (!hasData && num != -1) {
        paths.RemoveAt(num);
        values.RemoveAt(num);
        continue;
      }

      if (hasData) {
        if (target != i) {
          string targetPath = "/Contacts/Contact/ContactPersons/ContactPerson[" + target + "]";
          int index = paths.IndexOf(text + "/FirstName");
          if (-1 != index) {
            paths.P(index, targetPath + "/FirstName");
          }

          index = paths.IndexOf(text + "/LastName");
          if (-1 != index) {
            paths.P(index, targetPath + "/LastName");
          }

          index = paths.IndexOf(text + "/EmailAddress");
          if (-1 != index) {
            paths.P(index, targetPath + "/EmailAddress");
          }

          if (-1 != num) {
            paths.P(num, targetPath + "/IncludeInEmails");
          }
        }

        target++;
      }
    }
  }

  public void ki(CGt context) {
    l(context);
    if (AQ.hL(m)) {
      throw new yw("XeroOpsSendData", "Resource must be set.");
    }

    string text = context.Yf("ResourceId");
    vHL<string> queryParams = new vHL<string>();
    string url;
    // The URL uses ResourceId, and m is then replaced, so the later checks and D(request, m, true)
    // see "ContactGroups".
    if (m.Equals("ContactGroup#Contacts")) {
      url = "https://api.xero.com/api.xro/2.0/ContactGroups/" + AQ.hz(text) + "/Contacts";
      m = "ContactGroups";
    } else if (f == kHj.Px.Xero && m.Equals("ContactGroups") && !AQ.hL(text)) {
      url = "https://api.xero.com/api.xro/2.0/ContactGroups/" + AQ.hz(text);
    } else if (f == kHj.Px.XeroPayroll && m.Equals("PaySlip") && !AQ.hL(text)) {
      url = "https://api.xero.com/payroll.xro/1.0/PaySlip/" + AQ.hz(text);
    } else {
      url = fN(context, queryParams);
    }

    string body;
    if (AQ.hL(context.Yf("PostData"))) {
      jk xmlBuilder = new jk();
      xmlBuilder.u(false);
      // The counts checked here come from the context, while AddRequestPaths reads U.
      if (context.Yd("xmlRequestPath") != context.Yd("xmlRequestPathValue")) {
        throw new yw("XeroOpsSendData", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
      }

      vHL<string> paths = new vHL<string>();
      vHL<string> values = new vHL<string>();
      AddRequestPaths(paths, values);
      // Renumbering must happen before the loop below, so the XML gets gap-free indices.
      if (m.Equals("Contacts")) {
        CompactContactPersons(paths, values);
      }

      string aggregatePath = context.Yf("xmlRequestAggregatePath");
      if (!AQ.hL(aggregatePath)) {
        string aggregateValue = context.Yf("xmlRequestAggregateValue");
        // The aggregate path is written before any per-path value.
        xmlBuilder.x(aggregatePath, aggregateValue, false);
      }

      for (int i = 0; i < paths.ho(); i++) {
        string path = paths.fC(i);
        // Only paths beginning with "/Response/" followed by m are passed through kkx.n.
        string prefix = "/Response/" + m;
        if (path.StartsWith(prefix)) {
          path = kkx.n(path, prefix.Length);
        }

        string value = values.fC(i);
        // For quote LineAmountTypes, a value that AQ.Hb matches with "NONE" is sent as "NOTAX".
        if (AQ.Hb(path, "/Quotes/Quote/LineAmountTypes") && AQ.Hb(values.fC(i), "NONE")) {
          value = "NOTAX";
        }

        xmlBuilder.l(path, value);
      }

      body = xmlBuilder.ToString();
    } else {
      body = context.Yf("PostData");
      // Only raw PostData bodies get summarizeErrors=false.
      queryParams.Add("summarizeErrors=false");
    }

    // For example, the parameters ["unitdp=4", "summarizeErrors=false"] append
    // "?unitdp=4&summarizeErrors=false".
    if (queryParams.ho() > 0) {
      url += "?";
      for (int i = 0; i < queryParams.ho(); i++) {
        if (i > 0) {
          url += "&";
        }

        url += queryParams.fC(i);
      }
    }

    ktM settings = context.pd();
    settings.TR(context.ps());
    H(settings);
    ki request = new ki(settings, OH.ts(context));
    request.Gu(url);
    request.u("application/xml");
    request.Af("application/xml");
    request.Z("UTF-8");
    string operation = context.Yf("Operation");
    if (AQ.hL(operation)) {
      throw new yw("XeroOpsSendData", "Operation must be set");
    }

    // Payroll always uses r(), whatever the operation. Otherwise UPDATE uses r(), INSERT uses H(),
    // and anything else throws before sending.
    if (f == kHj.Px.XeroPayroll || kkx.l(operation, "UPDATE")) {
      request.D(x());
    } else {
      if (!kkx.l(operation, "INSERT")) {
        throw new yw("XeroOpsSendData", "Invalid operation type specified.");
      }

      request.D(x());
    }

    D(request, m, true);
    kj client = new kj(request);
    client.E(body.Trim());
    kL response = new kL();
    client.c(response);
    try {
      if (f == kHj.Px.XeroPayroll || kkx.l(operation, "UPDATE")) {
        client.r();
      } else if (kkx.l(operation, "INSERT")) {
        client.H();
      }
    } catch (yw ex) {
      if (kkx.l(operation, "INSERT")) {
        A = true;
      } else {
        A = false;
      }

      E(context, ex, response, client.N());
    } finally {
      kHr.G(context, client.N());
      client.O();
    }

    // Generated bodies are parsed using the xmlResponsePath/xmlResponseAttrName pairs and
    // RepeatElement, while PostData bodies return the raw response.
    if (!AQ.hL(context.Yf("PostData"))) {
      string repeatElement = AQ.HP(context.Yf("RepeatElement"), "");
      kCB responsePaths = new kCB();
      for (int i = 0; i < context.Yd("xmlResponsePath"); i++) {
        responsePaths.v(context.dh("xmlResponsePath", i), context.dh("xmlResponseAttrName", i));
      }

      jv parser = new jv(context);
      parser.y(client.v());
      parser.I(true);
      if (!AQ.hL(context.Yf("SubRepeatElement"))) {
        parser.a(context.Yf("SubRepeatElement"));
      }

      parser.b(response.M(), responsePaths, repeatElement, false);
    } else {
      context.@do("success", "true");
      context.@do("responseXml", response.M());
      context.pf();
    }
  }
}
}
