/*
 * Sets the state and status of one CRM record through an Execute SOAP request and reports the
 * outcome. Qh requires the entity set, status and state inputs, then q requires the id, builds the
 * request body and passes the assembled request to J. The body is either a generic SetState
 * request or, for some entity and state pairs, a close request derived from CloseTemplate. The
 * static constructor fills CloseTemplate first and builds the opportunity, incident and quote
 * templates from it with a first string.Format pass, leaving {0} to {3} for a second pass. During
 * parsing, p hands each end-element path to c, which writes the success outputs.
 */
using System;
using System.Data;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using EvdeFen.Streams;
using EvdeFen.Connector;
using System.Threading;

using ralriRen.Org.Xml.Sax;
using ralriRen.Org.Xml.Sax.Ext;

namespace ralriRen
{
 internal class Bnd : BPk, wT
 {
  private BuM input;
  private static string SetStateTemplate;
  private static string CloseTemplate;
  private static string OpportunityCloseTemplate;
  private static string IncidentCloseTemplate;
  private static string QuoteCloseTemplate;

  public string NV()
  {
   // Builds the rsb:info descriptor for this operation, with the shared BPd.ciy block after the
   // opening tag.
   BEA a = new BEA();
   a.tD("<rsb:info                    desc='State entity' statue and state.'>");
   a.tD(BPd.ciy);
   a.tD("<input name='id'             desc='The guid of the item that is being set statue and state' required='true' />");
   a.tD("<input name='entityset'      desc='The entity set to add to.' required='true' />");
   a.tD("<input name='statuscode'     desc='statuecode' required='true'/>");
   a.tD("<input name='statecode'      desc='statecode'  required='true'/>");
   a.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
   a.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
    + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
    + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
    + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
    + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
    + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
    + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
    + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
   a.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
    + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
    + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
    + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
    + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
   a.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
   a.tD("");
   a.tD("<output name='id'            desc='Id of the entity.' />");
   a.tD("</rsb:info>");
   string info = a.ToString();
   return info;
  }

  public void Qh(BuM a)
  {
   // input is kept so c can read the id and write the success outputs while the response is
   // parsed.
   input = a;
   this.x(a);
   entitySet = a.bQ(InputNames.c);
   string status, state, subject;
   bool hasValue = !BYn.kj(entitySet);
   if (!hasValue) { throw Bni.i("SetStateException", "The EntitySet attribute is null or empty"); }
   // status comes from InputNames.S and state from InputNames.d, and both are required; subject
   // from InputNames.P is not checked and only appears in the close templates.
   status = a.bQ(InputNames.S);
   hasValue = !BYn.kj(status);
   if (!hasValue) { throw Bni.i("SetStateException", "The StateCode is null or empty."); }
   state = a.bQ(InputNames.d);
   hasValue = !BYn.kj(state);
   if (!hasValue) { throw Bni.i("SetStateException", "The StateCode is null or empty."); }
   subject = a.bQ(InputNames.P);
   q(a, emptyValue, entitySet, status, state, subject);
  }

  protected internal void q(BuM a, string extra, string entityName, string status, string state, string subject)
  {
   // A missing id raises CoreException before any request is built.
   string id = a.bQ(InputNames.xi);
   string action, body;
   bool flag = !BYn.kj(id);
   if (!flag) { throw Bni.i("CoreException", "The Id attribute is null or empty"); }
   action = BPk.k(((BPd)this).f);
   body = BuildRequestBody(extra, entityName, id, state, status, subject);
   // R selects how the request is assembled: either through BPk.x with the Execute value from
   // BPk.U, or through BPd.U over the text from w followed by body. Both results go to J.
   flag = !((BPd)this).R;
   if (!flag)
   {
    J(BPk.x(((BPd)this).I, action, BPk.U("Execute", false), body));
   }
   else
   {
    J(BPd.U(((BPd)this).I, null, action, this.w(a.bQ(InputNames.Q), "Execute", action, false) + body));
   }
  }

  private string BuildRequestBody(string extra, string entityName, string id, string state, string status, string subject)
  {
   // Every value is escaped for XML, but the entity and state comparisons below use the raw
   // strings and are case-sensitive.
   string xmlId = System.Security.SecurityElement.Escape(id);
   string xmlSubject = System.Security.SecurityElement.Escape(subject);
   string xmlStatus = System.Security.SecurityElement.Escape(status);
   string xmlState = System.Security.SecurityElement.Escape(state);
   string xmlEntityName = System.Security.SecurityElement.Escape(entityName);
   // Opportunity with state 1 or 2 becomes WinOpportunity or LoseOpportunity, incident with state
   // 1 becomes CloseIncident, and quote with state 3 becomes CloseQuote. These requests carry id,
   // subject and status but not the state value.
   bool notOpportunity = !entityName.Equals("opportunity");
   if (!notOpportunity)
   {
    // For id abc, subject Won, status 3 and state 1, the result is an Execute named WinOpportunity
    // whose opportunityclose entity references opportunity abc, with subject Won and Status 3.
    if (state.Equals("1")) { return string.Format(OpportunityCloseTemplate, xmlId, xmlSubject, xmlStatus, "WinOpportunity"); }
    if (state.Equals("2")) { return string.Format(OpportunityCloseTemplate, xmlId, xmlSubject, xmlStatus, "LoseOpportunity"); }
   }
   else if (entityName.Equals("incident"))
   {
    if (state.Equals("1")) { return string.Format(IncidentCloseTemplate, xmlId, xmlSubject, xmlStatus); }
   }
   else if (entityName.Equals("quote"))
   {
    if (state.Equals("3")) { return string.Format(QuoteCloseTemplate, xmlId, xmlSubject, xmlStatus); }
   }
   // Any entity and state not matched above, including opportunity with states other than 1 or 2,
   // uses the generic SetState request.
   return string.Format(SetStateTemplate, xmlEntityName, xmlId, xmlState, xmlStatus);
  }

  public override void p(string a, string e, string j, bool l)
  {
   try
   {
    // c reads h before base.p runs. Exceptions are caught and not rethrown, and the message goes
    // into cjd only while BYn.kj(cjd) holds, so an earlier message is kept.
    c(h.ToString(), cjg, cjf.ToString());
    base.p(a, e, j, l);
   }
   catch (System.Exception ex)
   {
    bool hasError = !BYn.kj(cjd);
    if (!hasError)
    {
     Bnd self = this;
     string message = "The XML could not be parsed: {0}";
     string[] args = new string[1];
     args[0] = BYn.On(ex);
     self.cjd = BYn.SJ(message, args);
    }
   }
  }

  /// <summary>
  /// An executeresponse element marks success and emits one row with the input id. Reaching the
  /// InputNames.WQ path without that element records success=false instead.
  /// </summary>
  protected internal void c(string a, string e, string j)
  {
   // The path is lowercased, so matching ignores case; an executeresponse end copies the input id
   // to the output, sets success=true and calls input.YG.
   bool flag = !a.ToLower().Equals("/envelope/body/executeresponse");
   if (!flag)
   {
    succeeded = true;
    input.mu(InputNames.xi, input.bQ(InputNames.xi));
    input.mu("success", "true");
    input.YG();
   }
   else
   {
    // succeeded is only ever set to true, so after an executeresponse the InputNames.WQ path no
    // longer writes success=false; this branch writes no id and calls no YG.
    flag = !a.ToLower().Equals(InputNames.WQ) || succeeded;
    if (!flag) { input.mu("success", "false"); }
   }
  }

  private bool succeeded = false;
  private string emptyValue = "";
  private string entitySet = "";

  public Bnd() { }

  /// <summary>
  /// Runs before the first use of Bnd; CloseTemplate must be assigned before the three derived
  /// templates, which format it.
  /// </summary>
  static Bnd()
  {
   // {0} entity logical name, {1} id, {2} state, {3} status; State and Status are both sent as
   // option-set values.
   SetStateTemplate = "\n<soap:Body>\n  <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n    <request xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n        <a:KeyValuePairOfstringanyType>\n          <c:key>EntityMoniker</c:key>\n          <c:value i:type=\"a:EntityReference\">\n            <a:Id>{1}</a:Id>\n            <a:LogicalName>{0}</a:LogicalName>\n            <a:Name i:nil=\"true\" />\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>State</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{2}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>Status</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{3}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n      </a:Parameters>\n      <a:RequestId i:nil=\"true\" />\n      <a:RequestName>SetState</a:RequestName>\n    </request>\n  </Execute>\n</soap:Body>\n</soap:Envelope>";
   // {0} parameter key, {1} reference attribute, {2} record id, {3} record logical name, {4}
   // subject, {5} close entity logical name, {6} status, {7} request name. The template has no
   // other braces, so it can be formatted twice.
   CloseTemplate = "\n<soap:Body>\n  <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n    <request xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n        <a:KeyValuePairOfstringanyType>\n          <c:key>{0}</c:key>\n          <c:value i:type=\"a:Entity\">\n            <a:Attributes>\n              <a:KeyValuePairOfstringanyType>\n                <c:key>{1}</c:key>\n                <c:value i:type=\"a:EntityReference\">\n                  <a:Id>{2}</a:Id>\n                  <a:LogicalName>{3}</a:LogicalName>\n                  <a:Name i:nil=\"true\" />\n                </c:value>\n              </a:KeyValuePairOfstringanyType>\n              <a:KeyValuePairOfstringanyType>\n                <c:key>subject</c:key>\n                <c:value i:type=\"d:string\" xmlns:d=\"http://www.w3.org/2001/XMLSchema\">{4}</c:value>\n              </a:KeyValuePairOfstringanyType>\n            </a:Attributes>\n            <a:EntityState i:nil=\"true\" />\n            <a:FormattedValues />\n            <a:Id>00000000-0000-0000-0000-000000000000</a:Id>\n            <a:LogicalName>{5}</a:LogicalName>\n            <a:RelatedEntities />\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n        <a:KeyValuePairOfstringanyType>\n          <c:key>Status</c:key>\n          <c:value i:type=\"a:OptionSetValue\">\n            <a:Value>{6}</a:Value>\n          </c:value>\n        </a:KeyValuePairOfstringanyType>\n      </a:Parameters>\n      <a:RequestId i:nil=\"true\" />\n      <a:RequestName>{7}</a:RequestName>\n    </request>\n  </Execute>\n</soap:Body>\n</soap:Envelope>";
   // Passing '{0}' to '{3}' as arguments writes those placeholders back. OpportunityCloseTemplate
   // therefore keeps {0} id, {1} subject, {2} status and {3} request name, while the incident and
   // quote versions fix the request name and keep {0} to {2}.
   OpportunityCloseTemplate = string.Format(CloseTemplate, "OpportunityClose", "opportunityid", "{0}", "opportunity", "{1}", "opportunityclose", "{2}", "{3}");
   IncidentCloseTemplate = string.Format(CloseTemplate, "IncidentResolution", "incidentid", "{0}", "incident", "{1}", "incidentresolution", "{2}", "CloseIncident");
   QuoteCloseTemplate = string.Format(CloseTemplate, "QuoteClose", "quoteid", "{0}", "quote", "{1}", "quoteclose", "{2}", "CloseQuote");
  }
 }
}
