/*
 * Holds the shared state and steps for calling the Dynamics GP web service. A subclass's Run calls
 * Initialize to read and check the request properties, then calls one operation method such as
 * GetList or GetByKey. That method checks a capability of the object, may fetch a policy, sets
 * OperationName and calls SendRequest. SendRequest calls the PrepareRequest hook so the subclass
 * fills RequestBody, sends it through SecurityTokenClient and stores ResponseXml. The other
 * virtual hooks are empty defaults for subclasses to override, and request bodies are logged with
 * the organization key masked.
 */
using System;
using System.Text.RegularExpressions;

namespace Aggregates {
  internal class GpOperationBase {
    /// <summary>
    /// Context fragment naming the company; {0} is the company id.
    /// </summary>
    private static String CompanyContextTemplate = "  <context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
                                "    <a:OrganizationKey i:type=\"a:CompanyKey\">\n" +
                                "      <a:Id>{0}</a:Id>\n" +
                                "    </a:OrganizationKey>\n" +
                                "  </context>";
    private static string PolicyRequestTemplate = "    <GetPolicyByOperation xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\n" +
                                  "      <operation>{0}</operation>\n" +
                                  "{1}    </GetPolicyByOperation>";
    /// <summary>
    /// {0} is the key element name and {1} its id, producing a fragment such as &lt;a:VendorKey&gt;
    /// with a nested &lt;a:Id&gt;.
    /// </summary>
    protected internal static string OrganizationKeyTemplate = "<a:{0}>\r\n" +
                                "  <a:Id>{1}</a:Id>\r\n" +
                                "</a:{0}>\r\n";
    protected internal RequestContext2 Request;
    protected internal string SecurityContext;
    protected internal string TokenId;
    protected internal string Identifier;
    protected internal string IssuerEntropy;
    protected internal string CompanyId;
    protected internal string GpObject;
    protected internal string ServiceUrl;
    protected internal string OperationName;
    protected internal string RequestBody;
    protected internal string ResponseXml;
    protected internal string PolicyXml;
    /// <summary>
    /// Initialize sets these from GpObject, and they tell GetByKeyOperation which raw XML blocks to
    /// copy from the reply.
    /// </summary>
    protected internal bool HasLineAggregate;
    protected internal bool HasDistributions;
    protected internal bool HasQuantities;
    protected internal CanonicalXmlWriter Results;
    protected internal bool ResponseOnly;
    protected internal void Initialize(RequestContext2 context) {
      this.Request = context;
      String value;
      // In WSS mode the security context, identifier, issuer entropy and token id are all
      // required; otherwise they stay null and are passed to SecurityTokenClient as null.
      if (StringUtil.EqualsIgnoreCase(context.GetProperty(""), "WSS")) {
        value = context.GetProperty("securitycontext");
        if (StringUtil.IsNullOrEmpty(value)) {
          throw new RequestException("The securitycontext is null or empty.");
        }
        SecurityContext = value;
        value = context.GetProperty("identifier");
        if (StringUtil.IsNullOrEmpty(value)) {
          throw new RequestException("The identifier is null or empty");
        }
        this.Identifier = value;
        value = context.GetProperty("issuerentropy");
        if (StringUtil.IsNullOrEmpty(value)) {
          throw new RequestException("The issuerentropy is null or empty");
        }
        IssuerEntropy = value;
        value = context.GetProperty("tokenid");
        if (StringUtil.IsNullOrEmpty(value)) {
          throw new RequestException("The tokenid is null or empty");
        }
        TokenId = value;
      }
      value = context.GetProperty("gpobject");
      if (StringUtil.IsNullOrEmpty(value)) {
        throw new RequestException("The gpobject is null or empty");
      }
      GpObject = value;
      // Company and Currency need no company id, so CompanyId stays null for them and
      // BuildContextXml sends an empty context.
      if (!GpObject.Equals("Company") && !GpObject.Equals("Currency")) {
      value = context.GetProperty("companyid");
      if (StringUtil.IsNullOrEmpty(value)) {
        throw new RequestException("The companyid is null or empty");
      }
      this.CompanyId = value;
      }
      value = context.GetProperty("url");
      if (StringUtil.IsNullOrEmpty(value)) {
        throw new RequestException("The url is null or empty");
      }
      // The flags are derived after GpObject is set, because each check compares it by exact,
      // case-sensitive name.
      ServiceUrl = NormalizeUrl(value);
      HasLineAggregate = IsSalesDocument();
      this.HasDistributions = IsCashReceipt();
      HasQuantities = IsItem();
    }
    protected internal String BuildContextXml() {
      String context;
      if (StringUtil.IsNullOrEmpty(this.CompanyId)) {
        context = "<context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"/>";
      }else {
        context = String.Format(CompanyContextTemplate, this.CompanyId);
      }
      return context;
    }
    /// <summary>
    /// Each operation method looks up the object's BusinessObjectInfo and throws RequestException
    /// naming the method when the checked flag is false. It then builds the operation URI from the
    /// verb and GpObject, for example GetSalesOrderList.
    /// </summary>
    protected internal void GetList() {
      BusinessObjectInfo info = BusinessObjectInfo.Lookup(GpObject);
      if (!info.IsReadable()) {
        throw new RequestException("Dynamics GP Object: " + GpObject + " doesn't support method GetList.");
      }
      OperationName = info.BuildOperationUri("Get" + GpObject + "List");
      SendRequest();
    }
    protected internal void GetByKey() {
      BusinessObjectInfo info = BusinessObjectInfo.Lookup(GpObject);
      if (!info.IsCreatable()) {
        throw new RequestException("Dynamics GP Object: " + GpObject + " doesn't support method GetByKey.");
      }
      OperationName = info.BuildOperationUri("Get" + GpObject + "ByKey");
      SendRequest();
    }
    protected internal void Create() {
      BusinessObjectInfo info = BusinessObjectInfo.Lookup(GpObject);
      if (!info.IsUpdatable()) {
        throw new RequestException("Dynamics GP Object: " + GpObject + " doesn't support method Create.");
      }
      // FetchPolicy overwrites OperationName, RequestBody and ResponseXml, so it must run before
      // OperationName is set here; PrepareRequest in SendRequest then rebuilds the body.
      if (info.IsEnabledFlag()) {
        FetchPolicy("Create");
      }
      OperationName = info.BuildOperationUri("Create" + GpObject);
      SendRequest();
    }
    protected internal void Update() {
      BusinessObjectInfo info = BusinessObjectInfo.Lookup(GpObject);
      if (!info.IsDeletable()) {
        throw new RequestException("Dynamics GP Object: " + GpObject + " doesn't support method Update.");
      }
      if (info.IsEnabledFlag()) {
        FetchPolicy("Update");
      }
      OperationName = info.BuildOperationUri("Update" + GpObject);
      SendRequest();
    }
    protected internal void Delete() {
      BusinessObjectInfo info = BusinessObjectInfo.Lookup(GpObject);
      if (!info.IsListable()) {
        throw new RequestException("Dynamics GP Object: " + GpObject + " doesn't support method Delete.");
      }
      if (info.IsEnabledFlag()) {
        FetchPolicy("Delete");
      }
      OperationName = info.BuildOperationUri("Delete" + GpObject);
      SendRequest();
    }
    protected internal void Void() {
      BusinessObjectInfo info = BusinessObjectInfo.Lookup(GpObject);
      if (!info.IsBatchable()) {
        throw new RequestException("Dynamics GP Object: " + GpObject + " doesn't support method Void.");
      }
      if (info.IsEnabledFlag()) {
        FetchPolicy("Void");
      }
      OperationName = info.BuildOperationUri("Void" + GpObject);
      SendRequest();
    }
    protected internal void SendRequest() {
      // PrepareRequest runs first so the subclass can build RequestBody from fields it set
      // earlier; each call replaces ResponseXml.
      PrepareRequest();
      LogTraffic(this.Request, this.RequestBody, true);
      SecurityTokenClient client = new SecurityTokenClient(ServiceUrl, OperationName, this.RequestBody, SecurityContext, this.Identifier, IssuerEntropy, TokenId);
      ResponseXml = client.SendSecureRequest(this.Request);
      LogTraffic(this.Request, ResponseXml, false);
      }
    /**
   * Writes the XML request/response body to the trace log when verbosity is 3 or higher,
   * for debugging traffic manually.
   */

public static void LogTraffic(RequestContext2 context, String body, bool isRequest) {
      if (StringUtil.ToInt(context.GetProperty("verbosity"), 0) >= 3) {
          // Logging needs a connection object of type ConnectionBase that has a trace writer;
          // without either, nothing is written.
          object connection = context.GetObject("connection");
          if (connection is ConnectionBase) {
              TraceWriter writer = ((ConnectionBase) connection).GetTraceWriter();
              if (writer != null) {
                  writer.Log(3, LogCategory.Traffic, "Dynamics GP Traffic: {0} \r\n{1}\r\n", (isRequest ? " [Request]" : " [Response]"), MaskOrganizationKey(body, isRequest));
              }
          }
      }
    }
    /**
   * Regex to swap out the organization key for asterisks when writing to the log,
   * so that the company id stays out of the logs.
   */
  private static readonly Regex OrganizationKeyPattern = new Regex("<a:OrganizationKey([^>]*)>[^.]*</a:OrganizationKey>", RegexOptions.IgnoreCase);
  /// <summary>
  /// $1 keeps the opening tag's attributes, so &lt;a:OrganizationKey i:type="a:CompanyKey"&gt;
  /// keeps its type and only the inner content becomes six asterisks.
  /// </summary>
  private static readonly string OrganizationKeyMask = "<a:OrganizationKey$1>******</a:OrganizationKey>";
/// <summary>
/// Only request bodies are masked; responses are logged unchanged.
/// </summary>
private static string MaskOrganizationKey(String xml, bool isRequest) {
      if (isRequest) {
          xml = OrganizationKeyPattern.Replace(xml, OrganizationKeyMask);
      }
      return xml;
  }
/// <summary>
/// Empty defaults; subclasses override the ones they need.
/// </summary>
protected internal virtual void PrepareRequest() {
    }
    protected internal virtual void ProcessResponse() {
    }
    protected internal virtual void OnElementStart(String name, bool skip) {
    }
    protected internal virtual void OnElementEnd(String name, bool skip) {
    }
    protected internal virtual void OnText(String text) {
    }
    /// <summary>
    /// Asks the policy service for the policy of operation plus object, such as CreateSalesOrder,
    /// using the context from BuildContextXml. The result element is then renamed to policy.
    /// Because start falls just after &lt;GetPolicyByOperationResult, the rest of its opening tag
    /// follows &lt;policy, so &lt;GetPolicyByOperationResult
    /// x="1"&gt;...&lt;/GetPolicyByOperationResult&gt; becomes &lt;policy
    /// x="1"&gt;...&lt;/policy&gt;.
    /// </summary>
    void FetchPolicy(String operation) {
      OperationName = "http://schemas.microsoft.com/dynamics/gp/2010/01/IPolicy/GetPolicyByOperation";
      this.RequestBody = String.Format(PolicyRequestTemplate, operation + GpObject, BuildContextXml());
      SecurityTokenClient client = new SecurityTokenClient(ServiceUrl, OperationName, this.RequestBody, SecurityContext, this.Identifier, IssuerEntropy, TokenId);
      ResponseXml = client.SendSecureRequest(this.Request);
      String startTag = "<GetPolicyByOperationResult";
      String endTag = "</GetPolicyByOperationResult>";
      int start = ResponseXml.IndexOf(startTag) + startTag.Length;
      int end = ResponseXml.IndexOf(endTag);
      String policyStart = "<policy";
      String policyEnd = "</policy>";
      this.PolicyXml = policyStart + StringSlicer.Substring(ResponseXml, start, end) + policyEnd;
    }
    /// <summary>
    /// True for the six sales document types and for PurchaseOrder and PurchaseInvoice; matching is
    /// exact and case-sensitive.
    /// </summary>
    protected internal bool IsSalesDocument() {
      bool retVal;
      if (GpObject.Equals("SalesBackorder") || GpObject.Equals("SalesFulfillmentOrder") || GpObject.Equals("SalesInvoice") || GpObject.Equals("SalesOrder") || GpObject.Equals("SalesQuote")|| GpObject.Equals("SalesReturn") || GpObject.Equals("PurchaseOrder") || GpObject.Equals("PurchaseInvoice")) {
        retVal = true;
      }else {
        retVal = false;
      }
      return retVal;
    }
    protected internal bool IsCashReceipt() {
          bool retVal;
          if (GpObject.Equals("CashReceipt")) {
              retVal = true;
          }else {
        retVal = false;
      }
      return retVal;
    }
    protected internal bool IsItem() {
          bool retVal;
          if (GpObject.Equals("Item")) {
              retVal = true;
          }else {
        retVal = false;
      }
      return retVal;
    }
    /// <summary>
    /// Strips one trailing slash, then appends /GPService when the URL ends in /gpservice in any
    /// case, but not when it already ends in /gpservice/gpservice. Example: host/GPService/ becomes
    /// host/GPService/GPService, while host/GPService/GPService and host/api stay as they are.
    /// </summary>
    protected internal static String NormalizeUrl(String url) {
      if (url.EndsWith("/")) {
        url = StringSlicer.Substring(url, 0, url.Length - 1);
      }
      String lower = url.ToLower();
      String result;
      if (lower.EndsWith("/gpservice")) {
          if (lower.EndsWith("/gpservice/gpservice")) {
          result = url;
        }else {
          result = url + "/GPService";
        }
      }else {
        result = url;
        }
        return result;
    }
  }
}
