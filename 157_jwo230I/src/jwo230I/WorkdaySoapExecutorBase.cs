/*
 * Shared base for SOAP executors. It checks URL settings, works out the WSDL version, WSDL URL,
 * service endpoint and metadata cache key, and flattens parsed WSDL types into a column signature.
 * BuildSignature walks DMI/DME trees recursively. It looks up each field's type in mxU under the
 * bsvc URN prefix and grows and shrinks one shared DDv path as it descends. Each leaf goes both to
 * Signature and to the XSDPath group chosen by GetFieldKey. GetWsdlVersion feeds both LoadWsdl and
 * GetMetadataCacheKey, so both agree on the version. Static helpers pick request-reference and
 * criteria columns, build a security header, and resolve page sizes and service names.
 */
using System;
using System.Linq;




namespace jwo230I {
  internal class WorkdaySoapExecutorBase : DgP {

    protected internal override void vZ(fbM asdfasd, bool useAll) {
      base.vZ(asdfasd, useAll);

      Hw.gI(this.Y, DlM.j, DlM.n);
    }

    /// <summary>
    /// The checks run in order. An APIURL must start with 'http' in any case. Without APIURL, both
    /// the base URL from J and Tenant are needed. With APIURL, WSDLURL or WSDLVersion is needed.
    /// </summary>
    protected internal override void jN(bool validateAuthFields) {
      g(validateAuthFields);
      string baseUrl = J();
      string tenant = this.A.AP("Tenant");
      string apiUrl = this.A.AP("APIURL");
      string version = this.A.AP("WSDLVersion");
      string wsdlUrl = this.A.AP("WSDLURL");
 
      // The lowercased prefix test accepts both http and https in any case.
      if (!Hw.Fe(apiUrl) && !apiUrl.ToLower().StartsWith("http")) {
        throw DND.H("When specifying the URL, please make sure to begin the url with https://", new string[0]);
      }

      if (Hw.Fe(apiUrl)) {
        if (Hw.Fe(baseUrl) || Hw.Fe(tenant)) {
          throw DND.H("Either BaseURL and Tenant, or URL must be specified to connect to Workday.", new string[0]);
        }
      } else {
        if (Hw.Fe(wsdlUrl) && Hw.Fe(version)) {
          throw DND.H("Either WsdlVersion and Service must be specified, or WsdlUrl must be specified.", new string[0]);
        }
      }
    }

    protected internal string GetWsdlVersion() {
      return WorkdaySoapExecutorBase.ParseWsdlVersion(this.A.AP("WSDLURL"), this.A.AP("WSDLVersion"));
    }

    /// <summary>
    /// The version comes from the URL first, then from WSDLVersion, then from the built-in 'v34.2'.
    /// A WSDLVersion of '35.1' becomes 'v35.1', and 'v35.1' stays as it is.
    /// </summary>
    public static string ParseWsdlVersion(string wsdlUrl, string wsdlVersion) {
      string parsedVersion = null;
 
      // Attempt to pull the version out of the WSDL URL
      if (!Hw.Fe(wsdlUrl) && wsdlUrl.IndexOf("/v") > -1) {
        parsedVersion = DDE.vj(wsdlUrl, wsdlUrl.IndexOf("/v") + 2);
 
        if (parsedVersion.IndexOf('/') > -1) {
          parsedVersion = DDE.M(parsedVersion, 0, parsedVersion.IndexOf('/'));
        }
 
        // A candidate that fails Hw.Fm is dropped, so WSDLVersion or the built-in default takes
        // over.
        if (!Hw.Fm(parsedVersion)) {
          parsedVersion = null;
        } else {
          // The 'v' skipped by the +2 offset is put back.
          parsedVersion = "v" + parsedVersion;
        }
      }
 
      if (parsedVersion == null && !Hw.Fe(wsdlVersion)) {
        parsedVersion = wsdlVersion;
 
        if (!parsedVersion.StartsWith("v")) {
          parsedVersion = "v" + parsedVersion;
        }
      } else if (parsedVersion == null) {
        parsedVersion = "v34.2";
      }

      return parsedVersion;
    }

    protected internal void LoadWsdl(string table) {
      Dlz WSDLParser = new Dlz();
 
      string wsdlVersion = this.GetWsdlVersion();
      string wsdlUrl = this.A.AP("WSDLURL");
      // A WSDLURL setting wins; otherwise the URL is built from the table and the resolved
      // version.
      wsdlUrl = Hw.ayh(wsdlUrl, this.GetDefaultWsdlUrl(table, wsdlVersion));
      string metadataPath = this.A.AP("MetadataFolder");
      string cacheKey = this.GetMetadataCacheKey(table);

      // The parser's H receives Y, the table, the URL, the metadata folder and a cache key from
      // GetMetadataCacheKey, which reuses the same version.
      WSDLParser.H(s, this.Y, table, wsdlUrl, metadataPath, cacheKey);
 
      return;
    }

    protected internal string GetServiceUrl(string table) {
      string baseUrl = J(); 
      string tenant = this.A.AP("Tenant");
      string apiUrl = this.A.AP("APIURL");

      if (Hw.Fe(apiUrl)) {
        // Only the prefix tests use the lowercased copy; the rest of baseUrl keeps its case.
        string formattedBaseUrl = baseUrl.ToLower();
        if (formattedBaseUrl.StartsWith("http://")) {
          baseUrl = "https://" + DDE.vj(baseUrl, 7);
        } else if (!formattedBaseUrl.StartsWith("https://")) {
          if(baseUrl.IndexOf('.') == -1) {
            baseUrl += ".workday.com";
          }
          baseUrl = "https://" + baseUrl;
        }

        apiUrl = Hw.VB("{0}/ccx/service/{1}/{2}", new string[] {baseUrl, Hw.FX(tenant), Hw.FX(table)});
      } else {
        // With APIURL, the table is appended only when the URL's last '/' is at index 52 or less;
        // a URL whose last '/' lies further in is returned unchanged. Either way, exactly one '/'
        // separates URL and table.
        if (apiUrl.LastIndexOf("/") <= 52) {
          if (!apiUrl.EndsWith("/")) {
            apiUrl = apiUrl + "/" + table;
          } else {
            apiUrl += table;
          }
        }
      }
 
      return apiUrl;
    }

    /// <summary>
    /// Takes the first direct field named Request_Criteria and resolves its C type from mxU. If
    /// none is found and N is set, the search goes on through FindResponseData on N, so at deeper
    /// levels it looks for Response_Data instead.
    /// </summary>
    public DMI FindRequestCriteria(fgH<string, DMI> mxU, DMI vbx) {
      DMI requestCriteria = null;
      DME complexType = null;

      if (vbx != null) {
        if (vbx is DME) {
          complexType = (DME)vbx;

          foreach (DMI field in complexType.D) {
            if (field.d.Equals("Request_Criteria")) {
              requestCriteria = mxU.t("urn:com.workday/bsvc:" + field.C);
              break;
            }
          }
        }
        if (requestCriteria == null && vbx.N != null) {
          requestCriteria = FindResponseData(mxU, vbx.N);
        }
      }
 
      return requestCriteria;
    }

    // Response_Data extent.
    public DMI FindResponseData(fgH<string, DMI> mxU, DMI yso) {
        DMI responseFilter = null;
        DME complexType = null;

        // A null yso gives null. Otherwise the first direct Response_Data field wins, and the
        // search follows N until a match is found or N is null.
        if (yso != null) {
          if (yso is DME) {
            complexType = (DME)yso;

            foreach (DMI field in complexType.D) {
              if (field.d.Equals("Response_Data")) {
                responseFilter = mxU.t("urn:com.workday/bsvc:" + field.C);
                break;
              }
            }
          }
          if (responseFilter == null && yso.N != null) {
            responseFilter = FindResponseData(mxU, yso.N);
          }
        }
 
      return responseFilter;
    }

    // Recursively generates the meta data for the table.
    protected internal void BuildSignature(fgH<string, DMI> mxU, DMI vbx,  Egx<Dlg> Signature, fgH<string, Egx<Dlg>> XSDPath, Dlg Parent, DDv baseKey, DDv propertyKey, string typeForSingleEntry, string fieldForSingleEntry, bool allowSingleValuesToBe1to1, bool allowNestedComplexTypesInSingleEntry) {
      // propertyKey is one shared buffer. Each field is appended before its Dlg is created and
      // removed after its subtree, so every Dlg stores its slash path as it was at creation time.
      DME complexType = null;
      DMI field = null;
      Dlg fieldSignature = null;
      bool allowMultiValuesToBe1to1 = false;
      bool allowNestedComplexTypesInSingleEntryFlag = false;

      //if there is a sequence at the root, map the element and move down.
      if (vbx.N != null) {
        // An N part is walked first, under a new Dlg for N with the current path, before the
        // direct fields are visited.
        this.BuildSignature(mxU, vbx.N, Signature, XSDPath, new Dlg(vbx.N, Parent, propertyKey.ToString()), baseKey, propertyKey, typeForSingleEntry, fieldForSingleEntry, allowSingleValuesToBe1to1, allowNestedComplexTypesInSingleEntry);
      }

      if (vbx is DME) {
        complexType = (DME)vbx;
 
        foreach(DMI childVbx in complexType.D) {
          field = childVbx;
 
          this.AppendPropertyKey(propertyKey, field.d);
          fieldSignature = new Dlg(field, Parent, propertyKey.ToString());

          // Check to see if this is a requestReferences
          allowMultiValuesToBe1to1 = field.d.Equals("ID") && field.K.Equals("unbounded");

          // Check if we have different recursion logic
          allowNestedComplexTypesInSingleEntryFlag = !field.K.Equals("unbounded") || allowNestedComplexTypesInSingleEntry;

          // A field recurses only if it is not unbounded or nested types are still allowed, and it
          // is not an unbounded ID list. An unbounded ID list becomes a single leaf.
          if (allowNestedComplexTypesInSingleEntryFlag && !allowMultiValuesToBe1to1) {
            // Pass down
            if (field.K.Equals("unbounded")) {
              // Assigning to the parameter keeps it false for later siblings in this call and for
              // the recursion below. As a result, only one unbounded level is expanded.
              allowNestedComplexTypesInSingleEntry = false;
            }

            if (field.V.Equals("xsd")) {
              //Don't recurse
              this.AddField(fieldSignature, Signature, XSDPath, baseKey);
            } else {
              bool found = false;
              // In the single-entry type, a *_Data field other than fieldForSingleEntry is kept as
              // one leaf.
              if (!Hw.Fe(typeForSingleEntry) && complexType.d.Equals(typeForSingleEntry) && !field.d.Equals(fieldForSingleEntry) && field.d.EndsWith("_Data")) {
                //Don't recurse
                this.AddField(fieldSignature, Signature, XSDPath, baseKey);
                found = true;
              }

              // When allowSingleValuesToBe1to1 is set, such a leaf is not expanded. Otherwise it
              // is both added as a leaf and walked.
              if (!allowSingleValuesToBe1to1 || !found) {
 
                DMI responseData = mxU.t("urn:com.workday/bsvc:" + field.C);
                // A type missing from mxU ends this branch without adding anything.
                if (responseData != null) {
                  //Recurse
                  this.BuildSignature(mxU, responseData, Signature, XSDPath, fieldSignature, baseKey, propertyKey, typeForSingleEntry, fieldForSingleEntry, allowSingleValuesToBe1to1, allowNestedComplexTypesInSingleEntry);
                }
              }
            }
          } else {
            // Don't Recurse
            this.AddField(fieldSignature, Signature, XSDPath, baseKey);
          }
 
          // This must mirror AppendPropertyKey above so that the next sibling starts from the same
          // path.
          this.RemovePropertyKey(propertyKey, field.d);
        }
      }
      return;
    }

    /// <summary>
    /// Leaves keep their visit order in Signature. They are also grouped in XSDPath under their
    /// key, in a list created on first use, so fields with the same key share one list.
    /// </summary>
    protected internal void AddField(Dlg field, Egx<Dlg> Signature, fgH<string, Egx<Dlg>> XSDPath, DDv baseKey) {
      Egx<Dlg> fieldList = null;
      string key = GetFieldKey(field, baseKey);
 
      if (XSDPath.ContainsKey(key)) {
        fieldList = XSDPath.t(key);
      } else {
        fieldList = new Egx<Dlg>();
        XSDPath.xK(key, fieldList);
      }
      fieldList.Add(field);
      Signature.Add(field);
    }
 
    protected internal string GetFieldKey(Dlg field, DDv baseKey) {
      baseKey.Q(0);
 
      // An unbounded, non-xsd ID field with a parent has the parent's name and '_' put ahead of
      // its own name, which keeps ID lists under different parents apart. Other fields use only
      // their own name.
      if (field.k.d.Equals("ID") && !field.k.V.Equals("xsd") && field.k.K.Equals("unbounded") && field.p != null) {
        baseKey.Kh(field.p.k.d).Kh("_").Kh(field.k.d);
      } else {
        baseKey.Kh(field.k.d);
      }
      return baseKey.ToString();
    }

    protected internal string GetSuffixedName(string name, string suffix) {
      // A name equal to the suffix is returned as it is. Otherwise every '_Data' is removed and
      // the suffix is joined with '_', so ('Worker_Data', 'ID') gives 'Worker_ID'.
      if (name.Equals(suffix)) {
        return name;
      } else {
        return name.Replace("_Data","") + "_" + suffix;
      }
    }
 
    protected internal void AppendPropertyKey(DDv propertyKey, string field) {
      if (propertyKey.b() > 1) {
        propertyKey.Kh("/");
      }
      propertyKey.Kh(field);
    }
 
    protected internal void RemovePropertyKey(DDv propertyKey, string field) {
      // The extra 1 covers the '/' that AppendPropertyKey placed before the field. Equal lengths
      // mean the field was the only entry.
      if (propertyKey.b() > field.Length) {
        propertyKey.Q(propertyKey.b() - field.Length - 1);
      } else if (propertyKey.b() == field.Length) {
        propertyKey.Q(0);
      }
    }
 
    protected internal string GetMetadataCacheKey(string tableName) {
      string wsdlUrl = this.A.AP("WSDLURL");
 
      string parserVersion = this.GetWsdlVersion();

      // Without WSDLURL, the key joins table and version, for example 'Human_Resources | v34.2'.
      // With WSDLURL, the URL alone is the key, so every table read from it shares one key.
      return Hw.Fe(wsdlUrl) ? tableName + " | " + parserVersion : wsdlUrl;
    }

    protected internal string GetDocumentation(DMI spdDoc) {
      string foundDocumentation = spdDoc.h;
      // If Hw.Fe holds for the field's own h and N is set, N's h is used instead.
      if (Hw.Fe(foundDocumentation) && spdDoc.N != null) {
        foundDocumentation = spdDoc.N.h;
      }
      return foundDocumentation;
    }

    public static fgH<string, Ezf> GetRequestReferenceColumns(fIq zd, Ezf[] es) {
      fgH<string, Ezf> outMap = new fgH<string, Ezf>();

      for (int i = 0; i < es.Length; i++) {
        // A column is kept when Hw.Fe does not hold for its 'other:requestref' value, and it is
        // keyed by its lowercased e() name.
        string isRequestReference = es[i].Lr("other:requestref");
        if (Hw.Fe(isRequestReference)) {
          continue;
        }

        outMap.xK(es[i].e().ToLower(), es[i]);
      }

      return outMap;
    }

    public static fgH<string, Ezf> GetCriteriaColumns(fIq zd, Ezf[] es) {
      fgH<string, Ezf> outMap = new fgH<string, Ezf>();

      for (int i = 0; i < es.Length; i++) {
        // A column is kept only when Hw.Hs reads 'other:iscriteria' as true, with false as the
        // fallback.
        bool isCriteria = Hw.Hs(es[i].Lr("other:iscriteria"), false);
        if (!isCriteria) {
          continue;
        }

        outMap.xK(es[i].e().ToLower(), es[i]);
      }

      return outMap;
    }

    public static string GetServices(string service, oI connection) {
      // An explicit service is returned unchanged. Otherwise a single Service setting with no
      // comma is used, and a comma list or an absent setting gives the full built-in list.
      if (Hw.Fe(service)) {
        string cleanedText = connection.AP("Service");
        service = "Absence_Management,Academic_Advising,Academic_Foundation,Admissions,Adoption,Benefits_Administration,Campus_Engagement,Cash_Management,Compensation,Compensation_Review,Dynamic_Document_Generation,Financial_Aid,Financial_Management,Human_Resources,Identity_Management,Integrations,Inventory,Learning,Payroll,Payroll_CAN,Payroll_GBR,Payroll_Interface,Performance_Management,Recruiting,Resource_Management,Revenue_Management,Scheduling,Settlement_Services,Staffing,Student_Core,Student_Finance,Student_Recruiting,Talent,Time_Tracking,Workday_Connect,Workday_Extensibility,Workforce_Planning";

        if (!Hw.Fe(cleanedText) && cleanedText.IndexOf(',') == -1) {
          service = cleanedText;
        }
      }
      return service;
    }

    protected internal string GetDefaultWsdlUrl(string tableName, string wsdlVersion) {
      // A missing leading 'v' is added before the table and version fill the template.
      if (!wsdlVersion.StartsWith("v")) {
        wsdlVersion = "v" + wsdlVersion;
      }

      return Hw.VB("https://community.workday.com/sites/default/files/file-hosting/productionapi/{0}/{1}/{0}.wsdl", new string[] {Hw.FX(tableName), Hw.FX(wsdlVersion)});
    }
 
    protected internal int GetTablePageSize(string tableName) {
        // Without the setting, or with no matching entry, the page size is 100. The first entry
        // whose lowercased text starts with 'table=' decides, so 'Workers=250,Jobs=50' gives 50
        // for 'jobs'.
        string pageSizes = this.A.AP("TablePageSizes");
        if (Hw.Fe(pageSizes)) {
          return 100;
        }
        pageSizes = pageSizes.ToLower();
        // The '=' in the prefix keeps a table such as 'job' from matching an entry for 'jobs'.
        String lowerTable = tableName.ToLower() + "=";

        foreach (string curPageSizeString in Hw.Io(pageSizes, ',')) {
          if (!curPageSizeString.StartsWith(lowerTable)) {
            continue;
          }

          string intStr = DDE.vj(curPageSizeString, lowerTable.Length);

          int pageSize = 0;
          try {
           pageSize = Hw.Hg(intStr, 100);
          } catch (wv) {
            throw DND.H("Invalid page size {0} for table [{1}]. Must be number in range 1-999.", new string[] {intStr, tableName});
          }
          if (pageSize < 1 || pageSize > 999) {
            throw DND.H("Invalid page size {0} for table [{1}]. Must be number in range 1-999.", new string[] {intStr, tableName});
          }
          return pageSize;
        }

        return 100;
    }

    public static string BuildSecurityHeader(string username, string password, string tenant) {
      // A username without '@' gets '@' and the tenant, so 'user' with tenant 't1' gives
      // 'user@t1'. Both values pass through Hw.Pl before going into the header.
      if (!Hw.Fe(username) && !username.Contains("@")) {
        username = username + "@" + tenant;
      }
      return Hw.VB("  <soapenv:Header>\r\n    <wsse:Security>\r\n      <wsse:UsernameToken>\r\n        <wsse:Username>{0}</wsse:Username>\r\n         <wsse:Password>{1}</wsse:Password>\r\n      </wsse:UsernameToken>\r\n    </wsse:Security>\r\n  </soapenv:Header>\r\n", new string[] { Hw.Pl(username), Hw.Pl(password)});
    }

    protected internal string NormalizeServiceName(string service) {
      // Each name that matches under Hw.HY is replaced by its listed spelling, and unmatched names
      // are returned as given. This list also has Professional_Services_Automation and
      // Tenant_Data_Translation, which are not in the default list in GetServices.
      if (Hw.HY(service, "Absence_Management")) {
        service = "Absence_Management";
      } else if (Hw.HY(service, "Academic_Advising")) {
        service = "Academic_Advising";
      } else if (Hw.HY(service, "Academic_Foundation")) {
        service = "Academic_Foundation";
      } else if (Hw.HY(service, "Admissions")) {
        service = "Admissions";
      } else if (Hw.HY(service, "Adoption")) {
        service = "Adoption";
      } else if (Hw.HY(service, "Benefits_Administration")) {
        service = "Benefits_Administration";
      } else if (Hw.HY(service, "Campus_Engagement")) {
        service = "Campus_Engagement";
      } else if (Hw.HY(service, "Cash_Management")) {
        service = "Cash_Management";
      } else if (Hw.HY(service, "Compensation")) {
        service = "Compensation";
      } else if (Hw.HY(service, "Compensation_Review")) {
        service = "Compensation_Review";
      } else if (Hw.HY(service, "Dynamic_Document_Generation")) {
        service = "Dynamic_Document_Generation";
      } else if (Hw.HY(service, "Financial_Aid")) {
        service = "Financial_Aid";
      } else if (Hw.HY(service, "Financial_Management")) {
        service = "Financial_Management";
      } else if (Hw.HY(service, "Human_Resources")) {
        service = "Human_Resources";
      } else if (Hw.HY(service, "Identity_Management")) {
        service = "Identity_Management";
      } else if (Hw.HY(service, "Integrations")) {
        service = "Integrations";
      } else if (Hw.HY(service, "Inventory")) {
        service = "Inventory";
      } else if (Hw.HY(service, "Learning")) {
        service = "Learning";
      } else if (Hw.HY(service, "Payroll")) {
        service = "Payroll";
      } else if (Hw.HY(service, "Payroll_CAN")) {
        service = "Payroll_CAN";
      } else if (Hw.HY(service, "Payroll_GBR")) {
        service = "Payroll_GBR";
      } else if (Hw.HY(service, "Payroll_Interface")) {
        service = "Payroll_Interface";
      } else if (Hw.HY(service, "Performance_Management")) {
        service = "Performance_Management";
      } else if (Hw.HY(service, "Professional_Services_Automation")) {
        service = "Professional_Services_Automation";
      } else if (Hw.HY(service, "Recruiting")) {
        service = "Recruiting";
      } else if (Hw.HY(service, "Resource_Management")) {
        service = "Resource_Management";
      } else if (Hw.HY(service, "Revenue_Management")) {
        service = "Revenue_Management";
      } else if (Hw.HY(service, "Settlement_Services")) {
        service = "Settlement_Services";
      } else if (Hw.HY(service, "Scheduling")) {
        service = "Scheduling";
      } else if (Hw.HY(service, "Staffing")) {
        service = "Staffing";
      } else if (Hw.HY(service, "Student_Core")) {
        service = "Student_Core";
      } else if (Hw.HY(service, "Student_Finance")) {
        service = "Student_Finance";
      } else if (Hw.HY(service, "Student_Recruiting")) {
        service = "Student_Recruiting";
      } else if (Hw.HY(service, "Talent")) {
        service = "Talent";
      } else if (Hw.HY(service, "Tenant_Data_Translation")) {
        service = "Tenant_Data_Translation";
      } else if (Hw.HY(service, "Time_Tracking")) {
        service = "Time_Tracking";
      } else if (Hw.HY(service, "Workday_Connect")) {
        service = "Workday_Connect";
      } else if (Hw.HY(service, "Workday_Extensibility")) {
        service = "Workday_Extensibility";
      } else if (Hw.HY(service, "Workforce_Planning")) {
        service = "Workforce_Planning";
      }
      return service;
    }
  }
}
