/*
 * Sends an Execute call to the 2007 web service path under this.p and turns the reply into output
 * through the Amj passed to fT. fT rejects the "CRM 2011" setting and keeps the Amj in _response
 * and the entitypath input in sPath. ExecuteRequest builds the body from either a caller's
 * soapbody or a request name plus the parameter markup from o. The reply is stored whole or given
 * to this.t, after which A and h pass element paths to OnStartElement and OnEndElement, whose
 * shared isRecord flag marks each element matching sPath.
 */
namespace valritec {
  using System;
  using EvdeFen.Utilities;
  using EvdeFen.MelmeTro;
	
  internal class AFV : AeF, VV {
    /// <summary>
    /// Raised at an element matching sPath and cleared at its end. Values are written only while it
    /// is set.
    /// </summary>
    private bool isRecord = false;
    /// <summary>
    /// Kept so the element callbacks, which get no Amj, can call Mu and Nb.
    /// </summary>
    private Amj _response;
    /// <summary>
    /// Compared case-insensitively with each element path; its length also sets the offset for
    /// output keys.
    /// </summary>
    private string sPath = "";
		
    public AFV()
    {
    }
		
    public string wD()
    {
      AUm oResultBuilder = new AUm();
      oResultBuilder.gE("<rsb:info                      desc=\'Calls the Execute method on CRM Dynamics, building the request soap based on user inputs.\'>");
      oResultBuilder.gE(AeV.f);
      oResultBuilder.gE("<input name=\'entitypath\'       desc=\'A path to individual entities in the response. For example, using RetrieveMultiple in CRM 4.0 API, the xpath would be: /Envelope/Body/RetrieveMultipleResponse/RetrieveMultipleResult/BusinessEntities/BusinessEntity.\' />");
      oResultBuilder.gE("<input name=\'crmsdk\'           desc=\'The version of crm sdk your SOAP request has been created for.\' default=\'CRM 4.0\' values=\'CRM 4.0, CRM 2011\'/> ");
      oResultBuilder.gE("<input name=\'soapbody\'         desc=\'The body of the soap message.\' />");
      oResultBuilder.gE("<input name=\'requestname\'      desc=\'The name of the request. For example, AssociateRequest.\' />");
      oResultBuilder.gE("<input name=\'paramname#\'       desc=\'The name of an input parameter.\' />");
      oResultBuilder.gE("<input name=\'paramtype#\'       desc=\'A type of the input parameter.\' values=\'BigInt,Boolean,CalendarRules,DateTime,Decimal,Double,EntityName,Integer,Lookup,Owner,Customer,ManagedProperty,Memo,Money,PartyList,Picklist,State,Status,String,Uniqueidentifier,Virtual,Rawxml,Relationship\' />");
      oResultBuilder.gE("<input name=\'paramvalue#\'      desc=\'The value of the parameter.\' />");
      oResultBuilder.gE("<input name=\'paramlogicalname#\'  desc=\'The logical name for the entity. This is required for entity reference types such as Lookup. For instance: account, contact, lead.\' />");
      oResultBuilder.gE("<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />");
      oResultBuilder.gE("<input name=\'proxy_server\'      desc=\'IP Address or host name of the proxy server used for the request.\' source=\'proxy_server\' /><input name=\'proxy_auto\'        desc=\'Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' /><input name=\'proxy_port\'        desc=\'Port number of the proxy server.\' source=\'proxy_port\' /><input name=\'proxy_user\'        desc=\'User ID used to authenticate with the proxy server.\' source=\'proxy_user\' /><input name=\'proxy_password\'    desc=\'Password used to authenticate with the proxy server.\' source=\'proxy_password\' /><input name=\'proxy_authscheme\'  desc=\'The proxy server&apos;s authentication scheme.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' /><input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' /><input name=\'proxy_ssltype\'     desc=\'The proxy server&apos;s SSL type.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/>");
      oResultBuilder.gE("<input name=\'firewall_server\'   desc=\'IP Address or host name of the firewall.\' source=\'firewall_host\' /><input name=\'firewall_port\'     desc=\'Port number of the firewall.\' source=\'firewall_port\' /><input name=\'firewall_user\'     desc=\'User ID used to authenticate with the firewall.\' source=\'firewall_user\' /><input name=\'firewall_password\' desc=\'Password used to authenticate with the firewall.\' source=\'firewall_password\' /><input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/>");
      oResultBuilder.gE("<input name=\'logfile\'           desc=\'The connector will log the exchange/transferred data to this file.\'/>");
      oResultBuilder.gE("");      
      oResultBuilder.gE("<output name=\'*\'             desc=\'Output varies depending on the type of entity.\' />");
      oResultBuilder.gE("</rsb:info>");
      string oInfo = oResultBuilder.ToString();
      return oInfo;
    }
		
    public void fT(Amj a)
    {
      _response = a;
      base.F(a);
			
      string crmSDK = a.Vf("");
      // When AUB.m holds for this value and "CRM 2011", fT throws ExecuteRequestException before
      // building a request.
      if(AUB.m(crmSDK, "CRM 2011"))
      {
        throw AWp.a("ExecuteRequestException",  "Use CRM 4.0 requests for {0}. CRM 2011 requests are not compatible with {0} in this version.", a.Vf(AFi.s));
      }
			
      // Set before ExecuteRequest, since the element callbacks read it.
      sPath = a.Vf("entitypath");
			
      ExecuteRequest(a);
      H("ExecuteRequestException");
    }
		
    private void ExecuteRequest(Amj a)
    {
      string sNamespace = "";
      string sUrl = "";

      // The endpoint is always this.p plus the fixed 2007 service path, and sNamespace becomes the
      // Execute element's default namespace below.
      sUrl = this.p + "/mscrmservices/2007/CrmService.asmx";
      sNamespace = "http://schemas.microsoft.com/crm/2007/WebServices";

      string soapbody = a.Vf("soapbody");
      string indention = "  ";
      string requestname = a.Vf("requestname");
      // When Any.Rx(soapbody) is false, the caller's markup is only wrapped. Otherwise requestname
      // must be given, or CoreException is thrown.
      if(!Any.Rx(soapbody))
      {
        soapbody = "\r\n" + indention + "<soap:Body>\r\n" + soapbody + "\r\n" + indention + "</soap:Body>\r\n</soap:Envelope>";
      } else
      {
        if(Any.Rx(requestname)) {
          throw AWp.a("CoreException","Either the SoapBody or RequestName must be specified.");
        }
				
        // "Create" becomes "CreateRequest"; names that already end in "Request" are kept as they
        // are.
        if(!requestname.EndsWith("Request")) {
          requestname = requestname + "Request";
        }
				
        // With left-to-right evaluation, indention is 2 spaces at soap:Body, 4 at Execute and 6 at
        // Request. o gets the 6-space value and the closing Request uses it too. Cutting 2 each
        // time then gives 4, 2 and 0 for the closing Execute, soap:Body and envelope tags. No
        // RequestId or RequestName element is added here.
        soapbody = soapbody + "\r\n" + indention + "<soap:Body>\r\n" +
                                                (indention = indention + "  ") + "<Execute xmlns=\"" + sNamespace + "\">\r\n" +
                                                                              (indention = indention + "  ") + "<Request xsi:type=\"" + Any.Ru(requestname) + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
                                                                                                  o(a, indention) + indention +
                                                                              "</Request>\r\n" + (indention = AUB.k(indention, 0, indention.Length - 2)) +
                                                                  "</Execute>\r\n" + (indention = AUB.k(indention, 0, indention.Length - 2)) +
                                                          "</soap:Body>\r\n" + (indention = AUB.k(indention, 0, indention.Length - 2)) +
                                                  "</soap:Envelope>\r\n";
      }
      string xmlPath = "";
      // This class has one send path: this.k(a.Vf(AFi.N)) is prepended to the body and passed to
      // AeV.k with cgq and the URL.
      xmlPath = AeV.k(cgq, null, sUrl, this.k(a.Vf(AFi.N)) + soapbody);


      // When Any.Rx(entitypath) is false, the reply goes to this.t. Otherwise it is stored whole
      // as responsesoap with one Nb call.
      if(!Any.Rx(a.Vf("entitypath"))) {
        this.t(xmlPath);
      } else {
        a.Mu("responsesoap", xmlPath);
        a.Nb();
      }
    }
		
		/// <summary>
		/// OnEndElement runs before base.A, so it reads cgn, cgp and cgo before the base handles
		/// the end tag. A caught error sets cgm only while Any.Rx(cgm) holds.
		/// </summary>
		public override void A(string a, string str_t, string str_c, bool bw)
		{
			try
			{
				OnEndElement(cgn.ToString(), cgp, cgo.ToString());
				base.A(a, str_t, str_c, bw);
			}
			catch ( System.Exception aE )
			{
				if(Any.Rx(cgm)) {
					cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(aE));
				}
			}

		}
		
		/// <summary>
		/// base.h runs first, so OnStartElement sees cgn after the start tag is handled.
		/// </summary>
		public override void h(string strUri, string strLocalName, string strQName, bool bRecursed)
		{
			try
			{
				base.h(strUri, strLocalName, strQName, bRecursed);
				OnStartElement(cgn.ToString(), cgp);
			}
			catch ( System.Exception aE )
			{
				if(Any.Rx(cgm)) {
					cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(aE));
				}

			}			
		}
		
		protected internal void OnEndElement(string strPath, string strContent, string strContentValue)
		{
			if (isRecord) {		
				if (!Any.Rx(strContentValue))
				{
					// The key is taken from the path at offset sPath.Length + 1, with slashes
					// turned into underscores and # appended, so "a/b" becomes "a_b#".
					string newPath = AUB.v(strPath, sPath.Length + 1);

					newPath = newPath.Replace("/", "_");
					_response.Mu(newPath + "#", strContentValue);
				}
				// Reaching the matched element's own end calls Nb once and clears isRecord, giving
				// one Nb call per match.
				if (strPath.ToLower().Equals(sPath.ToLower())) {
					_response.Nb();
					isRecord = false;
				}
			}
		}

		protected internal void OnStartElement(string strPath, string strContent)
		{
			if (sPath.ToLower().Equals(strPath.ToLower())) { 
				isRecord = true;
			}
		}
  }
}
