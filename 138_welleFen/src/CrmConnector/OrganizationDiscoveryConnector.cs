/*
 * Finds an organization through the 2011 discovery service and returns all of its columns as
 * output attributes. Initialize runs ReadOrganization, which posts RetrieveOrganizations to a
 * discovery endpoint derived from A. It takes the id whose unique name is accepted by
 * NameMatcher.J and sends a Retrieve for the organization entity. That response arrives as
 * key/value pairs: ResetState clears currentKey at each pair, and ApplyResult stores the key text
 * and then writes the value text under it. Failures anywhere in the lookup are rethrown as
 * DescribeOrgException.
 */
using System;
using rsbutil150j;
using rsbutil150k;
using rsbutil150g;
using rsbutil150i;

namespace CrmConnector {
	internal class OrganizationDiscoveryConnector: ConnectorBase2 , IConnector {

		private static string PropertyPath = "/envelope/body/executeresponse/response/businessentity/properties/property";
		private static string PropertyValuePath = string.Concat(PropertyPath,"/value");
		/// <summary>
		/// Links each pair's key element to its value element; ResetState clears it at every pair.
		/// </summary>
		private string currentKey = "";
		/// <summary>
		/// Lowercase to match the lowercased tag path tested in ApplyResult and ResetState.
		/// </summary>
		private static string AttributePath = "/envelope/body/retrieveresponse/retrieveresult/attributes/keyvaluepairofstringanytype";
		private static string AttributeKeyPath = string.Concat(AttributePath,"/key");
		private static string AttributeValuePath = string.Concat(AttributePath,"/value");

		//defaults for CRM Discovery web service
		private static string DiscoveryRequest = "\n"+
			"  <soap:Body>\n"+
			"      <dis:Execute xmlns:dis=\"http://schemas.microsoft.com/xrm/2011/Contracts/Discovery\">\n"+
			"         <dis:request xsi:type=\"dis:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n"+
			"            <dis:AccessType>Default</dis:AccessType>\n"+
			"            <dis:Release>Current</dis:Release>\n"+
			"         </dis:request>\n"+
			"      </dis:Execute>\n"+
			"   </soap:Body>\n"+"</soap:Envelope>";

		/// <summary>
		/// Begins at soap:Body and closes the envelope, so the opening part has to come from
		/// whatever RetrieveEntity adds; {0} is the entity name and {1} the id.
		/// </summary>
		private static string RetrieveRequest = "\n"+
			"   <soap:Body>\n"+
			"     <Retrieve xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n"+
			"         <entityName>{0}</entityName>\n"+
			"         <id>{1}</id>\n"+
			"         <columnSet xmlns:con=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n"+
			"            <con:AllColumns>true</con:AllColumns>\n"+
			"         </columnSet>\n"+
			"      </Retrieve>\n"+
			"   </soap:Body>\n"+
			"</soap:Envelope>";


		public OrganizationDiscoveryConnector() {
		    }

		/// <summary>
		/// Same inputs as the on-premise discovery description, with the output described as column
		/// and field pairs.
		/// </summary>
		public string Describe() {
			DescriptionBuilder sb=new DescriptionBuilder();
			sb.qD("<rsb:info  desc='Returns information about a specific entity and its columns in MSCRM.'>");
			sb.qD(H);
			sb.qD("<input name='organizationname'       />");
			sb.qD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.qD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"+
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"+
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"+
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"+
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"+
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"+
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />"+
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.qD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"+
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"+
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"+
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"+
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.qD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			sb.qD("<output name='*' desc='Returns column name / value pairs relating to entity particular columns and fields.' />");
			sb.qD(X);
			sb.qD("</rsb:info>");

			return sb.ToString();
		}

		/// <summary>
		/// Kept so ApplyResult can write outputs while the Retrieve response is parsed.
		/// </summary>
		private ConnectorContext context = null;
		/// <summary>
		/// Ks runs only if ReadOrganizationSafely returns without throwing.
		/// </summary>
		public void Initialize(ConnectorContext inArgs) {
			context = inArgs;
			S(inArgs);
			ReadOrganizationSafely(inArgs);
			inArgs.Ks();
		}
		/// <summary>
		/// The c flag picks the inherited send path; both paths name the Retrieve action and carry
		/// the same request body.
		/// </summary>
		protected internal void RetrieveEntity(ConnectorContext inArgs, string entityName, string id)
			{
			string entity = ConnectorBase2.E(A);
			string fetch = BuildRetrieveRequest(entityName, id);
			if(((ConnectorBase) this).c) {
				G(ConnectorBase2.y(cpc, entity, ConnectorBase2.r("Retrieve", false), fetch));
				} else {
				G(ConnectorBase.y(cpc, (SecureMessageBuilder)null, entity, i(inArgs.no(AttributeNames.H), "Retrieve", entity, false) + fetch));
				}
			}
		private string BuildRetrieveRequest(string an, string s)
			{
			string fetch=String.Format(RetrieveRequest,an,s);
			return fetch;
			}

		/// <summary>
		/// Every exception from discovery or retrieval becomes DescribeOrgException carrying the
		/// parse-error message.
		/// </summary>
		private void ReadOrganizationSafely(ConnectorContext inArgs) {
			try {
				ReadOrganization(inArgs);
			} catch(System.Exception e) {
				throw ExceptionFactory.u("DescribeOrgException", "An error ocurred during response XML parsing: {0}", new object[]{StringUtil.bU(e)});
			}
		}

		/// <summary>
		/// Discovery has to succeed first, because its id is what the Retrieve for the organization
		/// entity needs.
		/// </summary>
		protected internal void ReadOrganization(ConnectorContext inArgs) {
			string id=GetOrganizationId(inArgs);
			this.RetrieveEntity(inArgs, "organization", id);
		}
		private string GetOrganizationId(ConnectorContext inArgs) {
			string id="";
			// origOrgName comes from EndpointBuilder.L over A and the M input; it is overwritten
			// with the matched unique name and reported when nothing matches.
			string origOrgName=EndpointBuilder.L(A, inArgs.no(AttributeNames.M));
			// The discovery endpoint is computed twice: once as the send target and once as an
			// argument to i for the Execute action.
			string response=ConnectorBase.y(cpc, (SecureMessageBuilder)null, GetDiscoveryEndpoint(A), i(inArgs.no(AttributeNames.H), "Execute", GetDiscoveryEndpoint(A), true)+DiscoveryRequest);
			string nameXPath="/Envelope/Body/ExecuteResponse/ExecuteResult/Details/OrganizationDetail/UniqueName";
			string idXPath="/Envelope/Body/ExecuteResponse/ExecuteResult/Details/OrganizationDetail/OrganizationId";
			XmlResultSet tree = new XmlResultSet();
			tree.V(nameXPath);
			tree.V(idXPath);
			tree.f(response);
			// Unique names and ids are paired by index; the first name accepted by NameMatcher.J
			// decides the id.
			int count=tree.i(nameXPath);

			for(int i=0;i<count;i++) {
				string nm=tree.L(nameXPath,i);
				if(NameMatcher.J(origOrgName,nm)) {
					origOrgName=nm;
					id=tree.L(idXPath,i);
					break;
					}
				}
			// An id left as initialised after the loop leads, through the StringUtil.Na test, to
			// CoreException.
			if(StringUtil.Na(id)) {
				throw ExceptionFactory.u("CoreException", "Unable to obtain an id for the organization '{0}'",new object[]{origOrgName});
				}

			return id;
			}

		private string GetDiscoveryEndpoint(string entity)
			{
			string oauth=cpc.ns(AttributeNames.x);
			// When the StringUtil.Na test on oauth passes, live is false without checking the
			// prefix; otherwise live depends on the Windows Live login prefix.
			bool live=(StringUtil.Na(oauth))?false:oauth.StartsWith("https://login.live.com");
			return BuildDiscoveryUrl(entity,live);
			}

		private string BuildDiscoveryUrl(string entity, bool D)
			{
			string crmOnline;
			if(entity.ToLower().IndexOf("crm.dynamics.com")!=-1)
				{
				if(D)
					{
					crmOnline="https://dev.crm.dynamics.com/XRMServices/2011/Discovery.svc";
					}
				else
					{
					crmOnline="https://disco.crm.dynamics.com/XRMServices/2011/Discovery.svc";
					}
				}
			else if(entity.ToLower().IndexOf("crm4.dynamics.com")!=-1)
				{
				if(D)
					{
					crmOnline="https://dev.crm4.dynamics.com/XRMServices/2011/Discovery.svc";
					}
				else
					{
					crmOnline="https://disco.crm4.dynamics.com/XRMServices/2011/Discovery.svc";
					}
				}
			else if(entity.ToLower().IndexOf("crm5.dynamics.com")!=-1)
				{
				if(D)
					{
					crmOnline="https://dev.crm5.dynamics.com/XRMServices/2011/Discovery.svc";
					}
				else
					{
					crmOnline="https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc";
					}
				}
			else
				{
				// Any other host is treated as on-premise: the 2011 discovery path is appended to
				// entity as given, with no slash added or removed.
				crmOnline=entity+ "/XRMServices/2011/Discovery.svc";
				}
			return crmOnline;
			}

		/// <summary>
		/// ApplyResult sees each tag path before the base handling; exceptions are kept as a parse
		/// message in coy and do not stop parsing.
		/// </summary>
		public override void ProcessResponse(string openTag, string currentTag, string data, bool wasEvdeFen) {
			try {
				ApplyResult(coz.ToString(), cpa, l.ToString());
				base.ProcessResponse(openTag, currentTag, data, wasEvdeFen);
			} catch(System.Exception e) {
				if(StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[]{StringUtil.bU(e)});
				}
			}
		}

		/// <summary>
		/// ResetState runs before the base handling, so currentKey is cleared as each pair element
		/// is reached.
		/// </summary>
		public override void ProcessError(string openTag, string currentTag, string data, bool wasEvdeFen) {
			try {
				ResetState(coz.ToString(), cpa);
				base.ProcessError(openTag, currentTag, data, wasEvdeFen);
			} catch(System.Exception e) {
				if(StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[]{StringUtil.bU(e)});
				}
			}
		}

		protected internal void ApplyResult(string tag, string curTag, string data) {
			string TAG = tag.ToLower();
			if(TAG.Equals(AttributeKeyPath)) {
				currentKey = data;
			} else if(TAG.Equals(AttributeValuePath)) {
				// A value whose pair had no key element is written under an empty name.
				context.aR(currentKey, data);
			}
		}

		protected internal void ResetState(string tag, string currentTag) {
			string TAG = tag.ToLower();
			if(TAG.Equals(AttributePath)) {
				currentKey = "";
			}
		}
	}
}
