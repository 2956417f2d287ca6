/*
 * Provides three connector operations and two streaming metadata parsers. GetOnlineStsUrlOperation
 * picks a security token service address based on the server version, and can optionally ask an
 * online realm lookup for it. RetrieveEntityOperation and DescribeEntityOperation each send an
 * entity metadata request in a different SOAP shape and pass the raw reply on. Each operation
 * pairs GetDescriptor, which returns an rsb:info XML block describing its inputs and outputs, with
 * Run, which calls S(context) before its main work. The two describe-style operations store the
 * PricingDecimalPrecision input in the static SoapHelper.ced before sending, and both parsers pass
 * that static value to q when they settle precision for floating and currency columns. The parsers
 * receive one element at a time through OnStartElement and OnEndElement, gather one column's
 * fields in instance state, store an entry when that column's element closes, and then reset for
 * the next column.
 */
using System;




using System.Security.Cryptography.X509Certificates;






namespace CrmConnector {
  /// <summary>
  /// Resolves the security token service address for the configured server version and reports it
  /// together with a success flag.
  /// </summary>
  internal class GetOnlineStsUrlOperation : EntityOperationBase, IConnectorOperation {    

    /// <summary>
    /// Builds the descriptor as a single XML string. The parts go in this order: the rsb:info
    /// header, the shared SoapHelper fragments around the user and getOnlineSTS inputs, then
    /// timeout, proxy and firewall inputs, and finally the single stsurl output.
    /// </summary>
    public string GetDescriptor() {

      StringAccumulator info = new StringAccumulator();

      info.OC("<rsb:info" +

            "             desc='Get the address for security token services. This operation is used in Dynamics CRM 2011 with claim-based authentication and Dynamics CRM online version.'>");

      info.OC(SoapHelper.s);

      info.OC("<input name='user'    desc='Username to log in with.' source='mscrm2_user' />");
      info.OC("<input name='getOnlineSTS' desc='Get the sts url from online service.'/>");

      info.OC(SoapHelper.y);

      info.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +

            "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +

            "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +

            "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +

            "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +

            "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +

            "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +

            "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +

            "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");



      info.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +

            "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +

            "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +

            "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +


            "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

      info.OC("");

      // The output columns fo the operation

      info.OC("<output name='stsurl'  desc='The address for security token service.' />");

      info.OC("</rsb:info>");

      string op = info.ToString();

      return op;

    }



    /// <summary>
    /// Returns the STSAuthUrl text from the realm reply for the user. The loop walks the count
    /// items under /RealmInfo looking for one whose name compares equal to success and whose value
    /// passes the u check with default false. If no such item is found or reading fails, the result
    /// stays empty.
    /// </summary>
    private string RequestOnlineStsUrl(IExecutionContext context) {

      string userName = context.yJ(AttributeName.U);

      // The user name is required because it is the login field of the request, so an empty value
      // throws before any network call.
      if (AttributeHelper.dG(userName)) {

        throw ErrorFactory.j("CoreException", "The user attribute is null or empty");

      }



      string resp = SoapHelper.Q(cel, null, "https://login.microsoftonline.com/GetUserRealm.srf", "login=" + Uri.EscapeDataString(userName) + "&xml=1", "application/x-www-form-urlencoded");

      SoapXmlWriter realm = new SoapXmlWriter();

      realm.XH(resp);



      // op starts empty and is replaced only when a matching item exists and STSAuthUrl can be
      // read. Run applies the same dG test to this result and substitutes its default address when
      // the test holds.
      string op = "";

      try {

        realm.XT("/RealmInfo");

        int count = realm.q();

        int index = 0;

        // Only the first matching item is used: break ends the loop whether or not STSAuthUrl
        // could be read.
        while (index < count) {

          if (realm.L(index).ToLower().Equals("success") && AttributeHelper.u(realm.c(index).ToLower(), false)) {

            try {

              realm.XT("/RealmInfo/STSAuthUrl");

              op = realm.c();

            } catch (Exception ex) {

              // If moving to STSAuthUrl or reading it throws, the method returns an empty result
              // instead of raising an error.
              op = "";

            }

            break;

          }

          index++;

        }

      } catch (Exception ex) {

        // Any exception while walking the reply, outside the inner block, also ends with an empty
        // result, so this method never throws after the request returns.
        op = "";

      }

      return op;

    }



    /// <summary>
    /// Selects the address by the version from ConnectorBase.GetCrmVersion: two versions use the
    /// realm path with a default, one uses a fixed address, two derive the address through
    /// EntityOperationBase helpers, and any other version throws. Output follows: success false
    /// alone, or success true plus the address under AttributeName.x, then context.UN().
    /// </summary>
    public void Run(IExecutionContext context) {

      string version = ConnectorBase.GetCrmVersion(context.Uf());

      string address = "";



      S(context);

      if (version.Equals(AttributeName.bs) || version.Equals(AttributeName.bq)) {

        // The realm lookup runs only when getOnlineSTS passes the u check. Its result, or the
        // still-initial address when the lookup is skipped, is tested with dG and replaced by the
        // default address when the test holds.
        bool getOnline = AttributeHelper.u(context.yJ("getOnlineSTS"), false);

        if (getOnline) {

          address = this.RequestOnlineStsUrl(context);

        }

        if (AttributeHelper.dG(address)) {

          address = "https://login.microsoftonline.com/RST2.srf";
        }


      } else if(version.Equals(AttributeName.ba)) {

        // This version always gets the same fixed address and makes no request.
        address = "https://login.live.com/extSTS.srf";

      } else if (version.Equals(AttributeName.qz) || version.Equals(AttributeName.bU)) {

        address = EntityOperationBase.t(cel, EntityOperationBase.F(cem));

      } else {

        // Unsupported versions throw before any output is written, so UN is never reached for
        // them.
        throw ErrorFactory.j("GetSTSUrlException", "The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based " +

          "authentication or Dynamics CRM Online.");

      }



      // success is written as the text true or false, and the address value is written only on
      // success, so a failed resolution leaves no address column set.
      if (AttributeHelper.dG(address)) {

        context.vf("success", "false");

      } else {

        context.vf("success", "true");

        context.vf(AttributeName.x, address);

      }

      // UN runs only after both output values are in place.
      context.UN();

    }

  }
}
namespace CrmConnector {
  /// <summary>
  /// Describes one entity and its columns by posting a RetrieveEntity Execute request to the 2011
  /// organization service path under cem and handing the raw reply to EntityOperationBase.L.
  /// </summary>
  internal class RetrieveEntityOperation : EntityOperationBase, IConnectorOperation {    

    /// <summary>
    /// Uses the same fragment sequence as DescribeEntityOperation's descriptor: SoapHelper.A, the
    /// entityset input, timeout, proxy, firewall and logfile inputs, and SoapHelper.cec before the
    /// closing rsb:info.
    /// </summary>
    public string GetDescriptor() {

      StringAccumulator info = new StringAccumulator();

      info.OC("<rsb:info" +

            "                    desc='Returns information about a specific entity and its columns in MSCRM.'>");

      info.OC(SoapHelper.A);

      info.OC("<input name='entityset'       />");

      info.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +

            "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +

            "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +

            "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +

            "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +

            "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +

            "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +

            "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +

            "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");


      info.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +

            "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +

            "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +

            "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +

            "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

      info.OC("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");

      info.OC("");

      info.OC(SoapHelper.cec);



      info.OC("</rsb:info>");

      string op = info.ToString();

      return op;

    }



    /// <summary>
    /// PricingDecimalPrecision must be present, and a missing value throws before any request is
    /// made. Its value is parsed with du and stored in SoapHelper.ced ahead of the request, because
    /// the metadata parsers pass SoapHelper.ced to q when settling precision.
    /// </summary>
    public void Run(IExecutionContext context) {

      S(context);


      string precision = context.yJ(AttributeName.W);

      if (AttributeHelper.dG(precision)) {

        throw ErrorFactory.j("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");

      }



      // SoapHelper.ced is static, so the value is shared across the process and the last Run to
      // set it wins for every later reader.
      SoapHelper.ced = AttributeHelper.du(precision);

      EntityOperationBase.L(null, context, this.SendRetrieveRequest(context));

    }



    /// <summary>
    /// Holds the SOAP body for an Execute call carrying a RetrieveEntityRequest that asks for
    /// attribute-level metadata as if published. {0} is the only placeholder and receives the
    /// entity's logical name. The text starts at soap:Body and ends with the envelope's closing
    /// tag, so the caller must put the envelope opening in front of it.
    /// </summary>
    private static string RetrieveEntityTemplate = "\n  <soap:Body>\n    <Execute\n    xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\"\n    xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"a:RetrieveEntityRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>EntityFilters</b:key>\n            <b:value i:type=\"c:EntityFilters\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">Attributes</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>RetrieveAsIfPublished</b:key>\n            <b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">true</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>LogicalName</b:key>\n            <b:value i:type=\"c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{0}</b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>MetadataId</b:key>\n            <b:value i:type=\"ser:guid\"  xmlns:ser=\"http://schemas.microsoft.com/2003/10/Serialization/\">00000000-0000-0000-0000-000000000000</b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\"/>\n        <a:RequestName>RetrieveEntity</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";



    /// <summary>
    /// Posts to cem plus /XRMServices/2011/Organization.svc. When cen holds, the body goes through
    /// EntityOperationBase.A together with the value EntityOperationBase.q builds for the Execute
    /// action. Otherwise, the text from R, built from the AttributeName.r input, the action and the
    /// url, is prefixed to the body and sent through SoapHelper.Y. The reply text is returned
    /// unparsed.
    /// </summary>
    protected internal string SendRetrieveRequest(IExecutionContext context) {

      string url = cem + "/XRMServices/2011/Organization.svc";

      // The entity name from the AttributeName.P input passes through SoapHelper.g before it is
      // placed in the template. string.Format treats any brace as a format item, so the template
      // must contain no other braces.
      string body = string.Format(RetrieveEntityTemplate, SoapHelper.g(context.yJ(AttributeName.P)));

      string resp;

      if (cen) {

        resp = EntityOperationBase.A(cel, url, EntityOperationBase.q("Execute", false), body);

      } else {

        resp = SoapHelper.Y(cel, null, url, R(context.yJ(AttributeName.r), "Execute", url, false) + body);

      }



      return resp;

    }



  }
}
namespace CrmConnector {
  /// <summary>
  /// Turns a metadata reply in which each column is an AttributeMetadata element into entries for
  /// readable columns. Element text is taken from cfa as each element closes. The gathered fields
  /// are finalized and stored when AttributeMetadata closes, and a PrimaryIdAttribute element flags
  /// the matching entry already held in r.
  /// </summary>
  internal sealed class AttributeMetadataParser : MetadataParserBase {

    // The attributes of the attribute being read.

    private string primaryIdAttribute = "";

    /// <summary>
    /// For Picklist, Status and State columns, the allowed-values sentence is appended to this text
    /// when the column closes, after a single space, even if the label was empty.
    /// </summary>
    private string description = "";

    /// <summary>
    /// Set only for Owner, Lookup and Customer columns, where it names the companion
    /// schemaName_LogicalName column and its targets.
    /// </summary>
    private string targetInfo = "";

    private string displayName = "";
    private string logicalName = "";
    private string schemaName = "";
    private string attributeType = "";

    /// <summary>
    /// The three validity flags keep the raw element text, and only exact matches on true or false
    /// count in the checks below.
    /// </summary>
    private string validForCreate = "";

    private string validForRead = "";

    private string validForUpdate = "";

    /// <summary>
    /// Derived, not read from the reply: it is set when AttributeMetadata closes.
    /// </summary>
    private string isReadOnly = "";

    // The attribute options / state options list

    private StringAccumulator options = new StringAccumulator();

    // The list of entities, used to build the target info string

    private StringAccumulator valueList = new StringAccumulator();

    /// <summary>
    /// Read from MaxLength, then replaced by a fixed SoapHelper length for identifier, Status and
    /// State columns.
    /// </summary>
    private int maxLength = 0;

    /// <summary>
    /// Stays -1 unless the column type is numeric, in which case it is set from b with the range
    /// and precision.
    /// </summary>
    private int numericSize = -1;

    // The precision of the attribute

    private int precision = -1;

    /// <summary>
    /// Passed with precision and SoapHelper.ced to q for Money, Decimal and Double columns.
    /// </summary>
    private string precisionSource = "";

    private string entityLogicalName = "";

    // The range of the attribute

    private string maxValue = "";

    /// <summary>
    /// An empty range end is filled with a per-type default before numericSize is computed.
    /// </summary>
    private string minValue = "";

    private string lengthOverride = "";

    /// <summary>
    /// When set, the column is stored directly in f under its logical name instead of going through
    /// n.
    /// </summary>
    private string attributeOf = "";

    /// <summary>
    /// Returns every per-column field, primaryIdAttribute included, to its declared starting value
    /// and replaces both buffers with new ones, so nothing carries from one column into the next.
    /// It runs after each AttributeMetadata closes.
    /// </summary>
    private void Reset() {

      this.primaryIdAttribute = "";

      this.description = "";

      targetInfo = "";

      displayName = "";

      logicalName = "";

      schemaName = "";

      attributeType = "";

      validForCreate = "";

      validForRead = "";

      validForUpdate = "";

      isReadOnly = "";



      options = new StringAccumulator();

      valueList = new StringAccumulator();



      maxLength = 0;

      numericSize = -1;



      precision = -1;

      precisionSource = "";

      entityLogicalName = "";



      maxValue = "";

      minValue = "";



      lengthOverride = "";

      attributeOf = "";

    }



    /// <summary>
    /// The name is normalized with t first, so the root test and the path segment use the
    /// normalized form. M is set at AttributeMetadata or PrimaryIdAttribute, and only while M holds
    /// do "/" and the name go to H. OnEndElement compares H's text against full paths such as
    /// /AttributeMetadata/Targets/string.
    /// </summary>
    public override void OnStartElement(string uri, string name,
                        string qName, bool empty) {
      name = t(name);
      if (name.Equals("AttributeMetadata") || name.Equals("PrimaryIdAttribute")) {

        M = true;

      }



      if (M) {

        H.OC("/").OC(name);

      }



    }



    /// <summary>
    /// Does nothing unless M holds. Plain-name checks copy cfa's text into the matching field, and
    /// path checks on H separate elements that share a name, such as the two Label elements.
    /// Closing AttributeMetadata finalizes and stores the column, and the length computed at the
    /// end matches the /name segment added in OnStartElement.
    /// </summary>
    public override void OnEndElement(string uri, string name, string qName, bool empty) {

      if (M) {

        try {

          name = t(name);



          // Closing PrimaryIdAttribute ends capture and sets q to true on the entry held in r
          // under that name. A name that is not in r is ignored.
          if (name.Equals("PrimaryIdAttribute")) {

            M = false;

            this.primaryIdAttribute = cfa.ToString();

            if (r.ContainsKey(this.primaryIdAttribute)) {

              MetadataEntry entry = (MetadataEntry)r.D(this.primaryIdAttribute);

              entry.q = "true";

            }

          }



          if (name.Equals("EntityLogicalName")) {

            entityLogicalName = cfa.ToString();

          }
          if (name.Equals("LogicalName")) {

            logicalName = cfa.ToString();

          }
          if (name.Equals("SchemaName")) {

            this.schemaName = cfa.ToString();

          }
          if (name.Equals("AttributeType")) {

            attributeType = cfa.ToString();

          }

          if (name.Equals("IsValidForCreate")) {

            validForCreate = cfa.ToString();

          }

          if (name.Equals("IsValidForRead")) {

            validForRead = cfa.ToString();

          }

          if (name.Equals("IsValidForUpdate")) {

            validForUpdate = cfa.ToString();

          }



          // Description and DisplayName both end in a Label element, so they are told apart by
          // full path, and only the UserLocalizedLabel form is used.
          if (H.ToString().Equals("/AttributeMetadata/Description/UserLocalizedLabel/Label")) {

            this.description = cfa.ToString();

          }
          if (H.ToString().Equals("/AttributeMetadata/DisplayName/UserLocalizedLabel/Label")) {

            displayName = cfa.ToString();

          }



          if (name.Equals("Precision")) {

            precision = AttributeHelper.du(cfa.ToString());

          }

          if (name.Equals("PrecisionSource")) {

            precisionSource = cfa.ToString();

          }

          if (name.Equals("MaxValue")) {

            maxValue = cfa.ToString();

          }

          if (name.Equals("MinValue")) {

            minValue = cfa.ToString();

          }



          if (name.Equals("MaxLength")) {

            maxLength = AttributeHelper.du(cfa.ToString());

          }



          if (name.Equals("AttributeOf")) {

            attributeOf = cfa.ToString();

          }



          // Target names are collected for every type except PartyList, which must already be
          // known at this point. Each name goes into valueList with a comma separator for the
          // target sentence, and into options with one name per line.
          if (H.ToString().Equals("/AttributeMetadata/Targets/string") && !attributeType.Equals("PartyList")) {

            if (valueList.b() > 0) {

              valueList.OC(", ");

            }

            valueList.OC(cfa.ToString());



            options.OC(cfa.ToString());

            options.OC("\n");

          }



          // For option-set columns the text is written in the order elements close: label and tab,
          // then value, then for options carrying State a tab and the state, and a newline when
          // OptionMetadata closes. If Label closes before Value, an option Active with value 1 and
          // state 0 gives Active, tab, 1, tab, 0.
          if (attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State")) {

            if (H.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Label/UserLocalizedLabel/Label")) {

              if (valueList.b() > 0) {

                valueList.OC(", ");

              }

              valueList.OC(cfa.ToString());

              options.OC(cfa.ToString());
              options.OC("\t");

            }



            if (H.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/Value")) {

              options.OC(cfa.ToString());

            }



            if (H.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata/State")) {

              options.OC("\t");

              options.OC(cfa.ToString());

            }



            if (H.ToString().Equals("/AttributeMetadata/OptionSet/Options/OptionMetadata")) {

              options.OC("\n");

            }

          }



          // Finalizes the column. schemaName falls back to logicalName when TextHelper.V fails,
          // read-only is derived, numeric columns get precision, range defaults and numericSize,
          // fixed lengths are applied, the allowed-values text is built, and readable columns are
          // stored before Reset.
          if (name.Equals("AttributeMetadata")) {

            M = false;



            if (!TextHelper.V(logicalName, schemaName)) {

              schemaName = logicalName;

            }



            // Read-only means neither creatable nor updatable: create false with update true gives
            // false, and both false gives true. A column whose flag elements are absent keeps
            // empty flags and is reported as not read-only.
            isReadOnly = validForCreate.Equals("false") && validForUpdate.Equals("false") ? "true" : "false";



            // Floating and currency types settle their precision through q, using the parsed
            // Precision, the shared SoapHelper.ced from Run, and PrecisionSource.
            if (attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Double")) {

              precision = q(precision, SoapHelper.ced, precisionSource);

            }

            // Missing range ends are filled per type: BigInt gets the 64-bit signed limits,
            // Integer the 32-bit signed limits, and Double, Money and Decimal 0 to 1000000000. For
            // example, an Integer with MaxValue 100 and no MinValue passes 100 and -2147483648 to
            // b.
            if (attributeType.Equals("BigInt") || attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Integer")) {

              if (attributeType.Equals("BigInt")) {

                if (AttributeHelper.dG(maxValue)) {

                  maxValue = "9223372036854775807";

                }

                if (AttributeHelper.dG(minValue)) {

                  minValue = "-9223372036854775808";

                }

              } else if (attributeType.Equals("Double") || attributeType.Equals("Money") || attributeType.Equals("Decimal")) {

                if (AttributeHelper.dG(maxValue)) {

                  maxValue = "1000000000";

                }

                if (AttributeHelper.dG(minValue)) {

                  minValue = "0";

                }

              } else if (attributeType.Equals("Integer")) {

                if (AttributeHelper.dG(maxValue)) {

                  maxValue = "2147483647";

                }

                if (AttributeHelper.dG(minValue)) {

                  minValue = "-2147483648";

                }

              }



              numericSize = this.b(maxValue, minValue, precision);

            }



            if ((attributeType.Equals("Memo") || attributeType.Equals("String"))) {

              if (!AttributeHelper.dG(lengthOverride)) {

                maxLength = AttributeHelper.du(lengthOverride);

              }

            }



            // This runs after the Memo and String check, so identifier, Status and State columns
            // always end with their SoapHelper length regardless of MaxLength.
            if (attributeType.Equals("Uniqueidentifier") || attributeType.Equals("PrimaryKey")) {

              maxLength = SoapHelper.cee;

            } else if (attributeType.Equals("Status")) {

              maxLength = SoapHelper.ceh;

            } else if (attributeType.Equals("State")) {

              maxLength = SoapHelper.j;

            }





            // Lookup-style columns get a separate targetInfo sentence, while option-set columns
            // have the sentence appended to their description. For schemaName ParentId with the
            // single target account, targetInfo reads: The ParentId_LogicalName column should have
            // one of the following values (account).
            if (attributeType.Equals("Owner") || attributeType.Equals("Lookup") || attributeType.Equals("Customer")) {

              targetInfo = "The " + (schemaName + "_LogicalName") + " column should have one of the following values (" + valueList.ToString() + ").";

            } else if (attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State")) {

              description = description + " " + "The " + schemaName + " column should have one of the following values (" + valueList.ToString() + ").";

            }



            if (validForRead.Equals("true")) {

              // Columns with no AttributeOf parent go through n with the target note and the
              // primary id. Those that name a parent through AttributeOf are stored under their
              // logical name with key flag "false" and AttributeOf set.
              if (AttributeHelper.dG(attributeOf)) {

                n(entityLogicalName, isReadOnly, logicalName,

                  schemaName, attributeType, 

                  description, displayName, 

                  numericSize, precision,

                  maxLength, options.ToString(),

                  targetInfo, primaryIdAttribute);

              } else {

                MetadataEntry entry = new MetadataEntry(entityLogicalName, isReadOnly, "false", logicalName,

                   schemaName, attributeType, 

                   description, displayName, 

                   numericSize, precision,

                   maxLength, options.ToString());

                entry.l = attributeOf;

                f.b(logicalName, entry);

              }

            }



            Reset();

          }



          // The new length is H.b() less the name and its slash. For example, closing Label
          // removes six characters, the /Label added when it opened.
          int pathLength = H.b() - (name.Length + 1);

          H.q(pathLength);

        } catch (Exception ex) {

          // An exception while handling one element is recorded in cfb as text from
          // AttributeHelper.hB, and the parse goes on with the next element.
          cfb.OC(AttributeHelper.hB(ex));

        }

        finally {

          // cfa is replaced after every closing element while M holds, so one element's text never
          // runs into the next.
          cfa = new StringAccumulator();
        }

      }



    }

  }
}
namespace CrmConnector {
  /// <summary>
  /// Takes the same inputs as RetrieveEntityOperation but sends a differently shaped
  /// RetrieveEntityRequest to the DescribeEntity url from W, and hands the reply to D.
  /// </summary>
  internal class DescribeEntityOperation : OperationBase, IConnectorOperation {    



    /// <summary>
    /// Built from the same fragment sequence as RetrieveEntityOperation's descriptor, so both
    /// operations advertise the same inputs.
    /// </summary>
    public string GetDescriptor() {

      StringAccumulator info = new StringAccumulator();

      info.OC("<rsb:info" +

            "                    desc='Returns information about a specific entity and its columns in MSCRM.'>");

      info.OC(SoapHelper.A);

      info.OC("<input name='entityset'       />");

      info.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +

            "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +

            "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +

            "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +

            "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +

            "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +

            "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +

            "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +

            "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");


      info.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +

            "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +

            "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +

            "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +

            "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

      info.OC("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");

      info.OC("");

      info.OC(SoapHelper.cec);



      info.OC("</rsb:info>");

      string op = info.ToString();

      return op;

    }



    /// <summary>
    /// Has the same precondition and static side effect as RetrieveEntityOperation.Run:
    /// PricingDecimalPrecision must be present, and its parsed value replaces SoapHelper.ced for
    /// everything that reads it afterwards.
    /// </summary>
    public void Run(IExecutionContext context) {

      S(context);


      string precision = context.yJ(AttributeName.W);

      if (AttributeHelper.dG(precision)) {

        throw ErrorFactory.j("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");

      }



      SoapHelper.ced = AttributeHelper.du(precision);

      D(null, context, BuildDescribeRequest(context));

    }



    /// <summary>
    /// The web prefix used here is not declared in this text, so the envelope opening put before it
    /// has to declare it for the XML to be well formed. {0} receives the logical name, and
    /// attributes are requested through IncludeAttributes.
    /// </summary>
    private static string DescribeEntityTemplate = "\n  <soap:Body>\n      <web:Execute>\n         <web:Request xsi:type=\"web:RetrieveEntityRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <web:MetadataId>00000000-0000-0000-0000-000000000000</web:MetadataId>\n            <web:EntityItems>IncludeAttributes</web:EntityItems>\n            <web:LogicalName>{0}</web:LogicalName>\n            <web:RetrieveAsIfPublished>true</web:RetrieveAsIfPublished>\n         </web:Request>\n      </web:Execute>\n   </soap:Body>\n</soap:Envelope>";



    /// <summary>
    /// Builds the url through W from cem and DescribeEntity, fills the template with the entity
    /// name after SoapHelper.g, prefixes the text q builds from the AttributeName.r input, and
    /// posts through SoapHelper.Y. Unlike SendRetrieveRequest, there is no cen branch.
    /// </summary>
    protected internal string BuildDescribeRequest(IExecutionContext context) {

      string url = W(cem, "DescribeEntity");

      string body = string.Format(DescribeEntityTemplate, SoapHelper.g(context.yJ(AttributeName.P)));

      string resp = SoapHelper.Y(cel, null, url, 

                          q(context.yJ(AttributeName.r)) + body);

      return resp;

    }



  }
}
namespace CrmConnector {
  /// <summary>
  /// Handles a metadata reply in which columns are Attribute elements under Attributes, producing
  /// entries for readable columns. It works like AttributeMetadataParser, but with different
  /// element names and with option value and label paired in either order. The PrimaryKey text is
  /// remembered and applied to the matching entry in r when Attributes closes.
  /// </summary>
  internal sealed class EntityMetadataParser : MetadataParserBase {

    // The attributes of the attribute being read.

    private string optionValue = "";
    /// <summary>
    /// null means no label is waiting, while optionValue marks the same state with a value that
    /// fails dG.
    /// </summary>
    private string optionLabel = null;
    /// <summary>
    /// Reset does not clear this, so it stays set across columns and is passed to n for each
    /// readable column.
    /// </summary>
    private string primaryKey = "";

    private string description = "";
    private string displayName = "";
    private string logicalName = "";
    private string targetInfo = "";

    private string schemaName = "";

    private string attributeType = "";

    private string validForCreate = "";

    private string validForRead = "";

    private string validForUpdate = "";

    private string isReadOnly = "";

    private string entityLogicalName = "";



    private StringAccumulator options = new StringAccumulator();

    private StringAccumulator valueList = new StringAccumulator();

    private int numericSize = -1;

    private int precision = -1;

    /// <summary>
    /// Starts at -1 and is read from MaxLength only for Memo and String columns.
    /// </summary>
    private int maxLength = -1;

    private string precisionSource = "";

    private string maxValue = "";

    private string minValue = "";

    /// <summary>
    /// Holds Option, StatusOption or StateOption, chosen from attributeType when Options opens, and
    /// forms part of every option path below.
    /// </summary>
    private string optionElementName = "";

    private string attributeOf = "";



    /// <summary>
    /// Clears per-column state after each Attribute, including one that failed. primaryKey,
    /// optionValue and optionLabel are left as they are.
    /// </summary>
    private void Reset() {

      description = "";

      displayName = "";

      logicalName = "";

      targetInfo = "";

      schemaName = "";

      attributeType = "";

      validForCreate = "";

      validForRead = "";

      validForUpdate = "";

      isReadOnly = "";

      entityLogicalName = "";



      options = new StringAccumulator();

      valueList = new StringAccumulator();



      numericSize = -1;

      precision = -1;

      maxLength = -1;



      precisionSource = "";

      maxValue = "";

      minValue = "";



      optionElementName = "";



      attributeOf = "";

    }



    /// <summary>
    /// Root names are compared before t is applied, and only while M holds is the name normalized
    /// and sent to H. When Options opens, the element name is chosen from the attributeType already
    /// read, so AttributeType must close before Options for Status and State option paths to match.
    /// </summary>
    public override void OnStartElement(string uri, string name,

                        string qName, bool empty) {
      if (name.Equals("Attributes")) {

        M = true;

      }

      if (name.Equals("PrimaryKey")) {

        M = true;

      }



      if (M) {
        name = t(name);
        H.OC("/").OC(name);



        if (name.Equals("Options")) {
          optionElementName = "Option";
          if (attributeType.Equals("Status")) {
            optionElementName = "StatusOption";
          }
          if (attributeType.Equals("State")) {
            optionElementName = "StateOption";
          }
        }

      }
    }



    /// <summary>
    /// Plain-name checks here use the raw name, and path checks see H still ending in this element,
    /// because the trim happens in finally.
    /// </summary>
    public override void OnEndElement(string uri, string name, string qName, bool empty) {

      if (M) {

        try {

          // PrimaryKey text is stored and M is cleared. The entry is marked only later, when
          // Attributes closes.
          if (name.Equals("PrimaryKey")) {
            primaryKey = cfa.ToString();
            M = false;
          }



          // Closing Attributes sets q to true on the entry held in r under primaryKey, skipped
          // when primaryKey passes dG or is not in r, and then ends capture.
          if (name.Equals("Attributes")) {

            if (!AttributeHelper.dG(primaryKey)) {

              if (r.ContainsKey(primaryKey)) {

                MetadataEntry entry = (MetadataEntry)r.D(primaryKey);

                entry.q = "true";

              }

            }



            M = false;



          }



          if (name.Equals("EntityLogicalName")) {

            entityLogicalName = cfa.ToString();

          }

          if (name.Equals("LogicalName")) {

            logicalName = cfa.ToString();

          }
          if (name.Equals("SchemaName")) {

            schemaName = cfa.ToString();

          }



          if (name.Equals("ValidForCreate")) {

            validForCreate = cfa.ToString();

          }

          if (name.Equals("ValidForRead")) {

            validForRead = cfa.ToString();

          }

          if (name.Equals("ValidForUpdate")) {

            validForUpdate = cfa.ToString();

          }





          if (name.Equals("Precision")) {

            precision = AttributeHelper.du(cfa.ToString());

          }

          if (name.Equals("PrecisionSource")) {

            precisionSource = cfa.ToString();

          }

          if (name.Equals("MaxValue")) {

            maxValue = cfa.ToString();

          }

          if (name.Equals("MinValue")) {

            minValue = cfa.ToString();

          }

          // For types other than Memo and String, maxLength keeps -1 unless a fixed length is set
          // when the column closes. This relies on AttributeType having closed earlier.
          if (name.Equals("MaxLength") && (attributeType.Equals("Memo") || attributeType.Equals("String"))) {

            maxLength = AttributeHelper.du(cfa.ToString());

          }



          // Here the type comes from the Value child of AttributeType, not from the element's own
          // text.
          if (H.ToString().Equals("/Attributes/Attribute/AttributeType/Value")) {

            attributeType = cfa.ToString();

          }

          if (H.ToString().Equals("/Attributes/Attribute/Description/UserLocLabel/Label")) {

            description = cfa.ToString();

          }
          if (H.ToString().Equals("/Attributes/Attribute/DisplayName/UserLocLabel/Label")) {

            displayName = cfa.ToString();

          }



          // Target names count only for Owner, Lookup and Customer columns.
          if (name.Equals("Target")) {

            if (attributeType.Equals("Owner") || attributeType.Equals("Lookup") || attributeType.Equals("Customer")) {

              if (valueList.b() > 0) {

                valueList.OC(", ");

              }

              valueList.OC(cfa.ToString());



              options.OC(cfa.ToString());

              options.OC("\n");



            }



          }



          // Option paths include optionElementName, so labels match only inside an Options element
          // whose name was already chosen.
          if (H.ToString().Equals("/Attributes/Attribute/Options/" + optionElementName + "/Label/UserLocLabel/Label")) {

            if (valueList.b() > 0) {

              valueList.OC(", ");

            }

            valueList.OC(cfa.ToString());



            // Whichever of the option value and label closes first is held in optionValue or
            // optionLabel and written when the other closes. Each options line reads
            // "label<TAB>value".
            if (AttributeHelper.dG(optionValue)) {

              optionLabel = cfa.ToString();

            } else {

              options.OC(cfa.ToString());

              options.OC("\t");

              options.OC(optionValue);

              optionValue = "";

            }

          }



          // This mirrors the label case above: a waiting label is written now with a tab and this
          // value, and otherwise the value is held until the label closes.
          if (H.ToString().Equals("/Attributes/Attribute/Options/" + optionElementName + "/Value")) {

            if (optionLabel != null) {

              options.OC(optionLabel);

              options.OC("\t");

              options.OC(cfa.ToString());

              optionLabel = null;

            } else {

              optionValue = cfa.ToString();

            }

          }



          if (H.ToString().Equals("/Attributes/Attribute/Options/" + optionElementName)) {

            // A label still held because its option had no value is written with an empty value.
            if (optionLabel != null) {

              options.OC(optionLabel);

              options.OC("\t");

              optionLabel = null;

            }

            options.OC("\n");

          }



          // Only Status columns add a tab and the state. When State closes after Label and Value,
          // the line reads Active, tab, 1, tab, 0.
          if (H.ToString().Equals("/Attributes/Attribute/Options/" + optionElementName + "/State")) {

            if (attributeType.Equals("Status")) {

              options.OC("\t");

              options.OC(cfa.ToString());

            }

          }



          if (name.Equals("AttributeOf")) {

            attributeOf = cfa.ToString();

          }



          // Finalizes the column as in the other parser, but Float takes Double's place among the
          // numeric types and Integer skips the precision step. No range defaults are filled, so b
          // receives MaxValue and MinValue as read.
          if (name.Equals("Attribute")) {

            if (!TextHelper.V(logicalName, schemaName)) {

              schemaName = logicalName;

            }



            isReadOnly = validForCreate.Equals("false") && validForUpdate.Equals("false") ? "true" : "false";



            if (attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Float") || attributeType.Equals("Integer")) {

              if (!attributeType.Equals("Integer")) {

                precision = q(precision, SoapHelper.ced, precisionSource);

              }

              numericSize = this.b(maxValue, minValue, precision);

            }



            if (attributeType.Equals("UniqueIdentifier") || attributeType.Equals("PrimaryKey")) {

              maxLength = SoapHelper.cee;

            } else if (attributeType.Equals("Status")) {

              maxLength = SoapHelper.ceh;

            } else if (attributeType.Equals("State")) {

              maxLength = SoapHelper.cei;

            }



            if (attributeType.Equals("Owner") || attributeType.Equals("Lookup") || attributeType.Equals("Customer")) {

              targetInfo = "The " + (schemaName + "_LogicalName") + " column should have one of the following values (" + valueList.ToString() + ").";

            } else if (attributeType.Equals("Picklist") || attributeType.Equals("Status") || attributeType.Equals("State")) {

              description = description + " " + "The " + schemaName + " column should have one of the following values (" + valueList.ToString() + ").";

            }



            if (validForRead.Equals("true")) {

              // A returnedtypecode column on userquery or savedquery is reported as String with
              // length SoapHelper.cef, overriding the type and length derived above.
              if ((entityLogicalName.ToLower().Equals("userquery") || entityLogicalName.Equals("savedquery")) && logicalName.ToLower().Equals("returnedtypecode")) {

                attributeType = "String";

                maxLength = SoapHelper.cef;

              }

              if (AttributeHelper.dG(attributeOf)) {

                n(entityLogicalName, isReadOnly, logicalName,

                  schemaName, attributeType,

                  description, displayName,

                  numericSize, precision,

                  maxLength, options.ToString(),

                  targetInfo, primaryKey);

              } else {

                MetadataEntry entry = new MetadataEntry(entityLogicalName, isReadOnly, "false", logicalName,

                  schemaName, attributeType,

                  description, displayName,

                  numericSize, precision,

                  maxLength, options.ToString());

                entry.l = attributeOf;

                f.b(logicalName, entry);

              }

            }

            Reset();

          }

        } catch (Exception ex) {

          // On failure the error text goes to cfb. If the failing element was Attribute, its state
          // is still reset so the next column starts clean.
          cfb.OC(AttributeHelper.hB(ex));

          if (name.Equals("Attribute")) {

            Reset();

          }

        }

        finally {

          // The name is normalized only here, after the plain-name checks above have run, so the
          // length cut matches the segment that was pushed in OnStartElement. The path then loses
          // exactly "/name", even when handling throws.
          name = t(name);

          int pathLength = H.b() - (name.Length + 1);

          H.q(pathLength);

          // Replacing cfa here means element text never carries over, even after an error.
          cfa = new StringAccumulator();
        }

      }



    }



  }
}
