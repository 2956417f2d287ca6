/*
 * Looks up an on-premise CRM organization and returns its properties as output attributes.
 * Initialize checks the user and password and posts a RetrieveOrganizations request to the 2007
 * discovery service. It takes the organization id whose name passes NameMatcher.J, then sends a
 * Retrieve for that organization with all columns. While that response is parsed, ProcessError
 * captures each property element's Name entry into currentName, and ProcessResponse writes the
 * property's value text under that name. Any failure during the lookup is rethrown as
 * DescribeOrgException.
 */
using System;
using rsbutil150j;
using rsbutil150k;
using rsbutil150g;
using rsbutil150d;
using rsbutil150i;	
using rsbutil150h;
using rsbutil150f;
using rsbutil150e;
using rsbutil150c;
using rsbutil150b;

namespace CrmConnector {
	internal class OnPremiseDiscoveryConnector: ConnectorBaseAlt, IConnector {

		public OnPremiseDiscoveryConnector() {
		}

		/// <summary>
		/// Advertises organizationname, timeout, proxy, firewall and log inputs, and a wildcard
		/// output of property name/value pairs.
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
			sb.qD("<output name='*' desc='Returns column name / value pairs relating to attributes of entities.' />");
			sb.qD(X);
			sb.qD("</rsb:info>");

			return sb.ToString();
		}
		/// <summary>
		/// Lowercase so it can match the lowercased tag path in ApplyValue and CaptureNameColumn.
		/// </summary>
		private static string PropertyPath = "/envelope/body/executeresponse/response/businessentity/properties/property";
		private static string PropertyValuePath = string.Concat(PropertyPath,"/value");
		/// <summary>
		/// RetrieveOrganizations body; {0} and {1} receive the escaped user and password from
		/// GetOrganizationId.
		/// </summary>
		private static string DiscoveryRequest = "\n"+
			"<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:crm=\"http://schemas.microsoft.com/crm/2007/CrmDiscoveryService\">\n"+
			"   <soap:Header/>\n"+
			"   <soap:Body>\n"+
			"      <crm:Execute>\n"+
			"         <crm:Request xsi:type=\"crm:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n"+
			"            <crm:UserId>{0}</crm:UserId>\n"+
			"            <crm:Password>{1}</crm:Password>\n"+
			"         </crm:Request>\n"+
			"      </crm:Execute>\n"+
			"   </soap:Body>\n"+
			"</soap:Envelope>";


		/// <summary>
		/// Starts at soap:Body and closes the envelope, so the envelope opening must come from the
		/// text prepended in SendRetrieve; {0} takes the organization id.
		/// </summary>
		private static string RetrieveRequest = "\n"+
			"  <soap:Body>\n"+
			"      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n"+
			"         <Request xsi:type=\"RetrieveRequest\" ReturnDynamicEntities=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n"+
			"            <Target xsi:type=\"TargetRetrieveOrganization\">\n"+
			"               <EntityId>{0}</EntityId>\n"+
			"            </Target>\n"+
			"            <ColumnSet xsi:type=\"q1:AllColumns\" xmlns:q1=\"http://schemas.microsoft.com/crm/2006/Query\"/>\n"+
			"         </Request>\n"+
			"      </Execute>\n"+
			"   </soap:Body>\n"+
			"</soap:Envelope>";

		private static string WebRetrieveRequest = "\n"+
			"<soap:Body>\n"+
			"      <web:Retrieve>\n"+
			"         <web:entityName>{0}</web:entityName>\n"+
			"         <web:id>{1}</web:id>\n"+
			"         <web:columnSet xsi:type=\"ns2:AllColumns\" xmlns:ns2=\"http://schemas.microsoft.com/crm/2006/Query\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"/>\n"+
			"      </web:Retrieve>\n"+
			"   </soap:Body>\n"+
			"</soap:Envelope>";

		/// <summary>
		/// Kept so ApplyValue can write outputs while the response is parsed.
		/// </summary>
		private ConnectorContext context = null;

		/// <summary>
		/// S runs first, the whole discovery and retrieve happen inside ReadCredentialsSafely, and
		/// Ks is reached only if that call did not throw.
		/// </summary>
		public void Initialize(ConnectorContext inArgs) {
			context = inArgs;
			S(inArgs);
			ReadCredentialsSafely(inArgs);
			inArgs.Ks();
		}

		/// <summary>
		/// The target comes from O(A, "Organization"); the qv text for the H input is placed in
		/// front of the Retrieve body.
		/// </summary>
		protected internal void SendRetrieve(ConnectorContext inArgs, string id) {
			string entity=O(A, "Organization");
			G(ConnectorBase.y(cpc, (SecureMessageBuilder)null, entity, qv(inArgs.no(AttributeNames.H))+BuildRetrieveRequest(id)));
		}

		/// <summary>
		/// Every exception, including the CoreException for a missing user or password, is
		/// rewrapped as DescribeOrgException carrying the response-parsing message.
		/// </summary>
		private void ReadCredentialsSafely(ConnectorContext inArgs) {
			try {
				ReadCredentials(inArgs);
			} catch(System.Exception e) {
				throw ExceptionFactory.u("DescribeOrgException", "An error ocurred during response XML parsing: {0}", new object[]{StringUtil.bU(e)});
			}
		}
		/// <summary>
		/// The user and password are checked in that order, each with its own CoreException, before
		/// any request is sent; discovery then yields the id used for the Retrieve.
		/// </summary>
		protected internal void ReadCredentials(ConnectorContext inArgs) {
			string user=inArgs.no(AttributeNames.c);
			string pass;
			string id;
			if(StringUtil.Na(user)) {
				throw ExceptionFactory.u("CoreException", "The user attribute is null or empty");
			}
			pass=inArgs.no(AttributeNames.v);
			if(StringUtil.Na(pass)) {
				throw ExceptionFactory.u("CoreException", "The password attribute is null or empty");
			}
			id=GetOrganizationId(user, pass);
			SendRetrieve(inArgs, id);
		}

		private string BuildRetrieveRequest(string id)
		{
			string fetch=string.Format(RetrieveRequest,id);
			return fetch;
		}

		private string GetOrganizationId(string user, string pass) {
			string id="";
			// origOrg is the name looked for; after a match it is replaced by the name as the
			// service spells it, and it appears in the error when nothing matches.
			string origOrg=EndpointBuilder.L(cpc.ns(AttributeNames.Q), cpc.ns(AttributeNames.M));
			// SecurityElement.Escape turns characters such as < or & in the credentials into
			// entities, so the request stays well-formed XML.
			string s=ConnectorBase.y(cpc, (SecureMessageBuilder)null, GetDiscoveryEndpoint(A), string.Format(DiscoveryRequest, System.Security.SecurityElement.Escape(user), System.Security.SecurityElement.Escape(pass)));
			string nameXP="/Envelope/Body/ExecuteResponse/Response/OrganizationDetails/OrganizationDetail/OrganizationName";
			string idXP="/Envelope/Body/ExecuteResponse/Response/OrganizationDetails/OrganizationDetail/OrganizationId";
			XmlResultSet tree = new XmlResultSet();
			tree.V(nameXP);
			tree.V(idXP);
			tree.f(s);
			// Names and ids are paired by index, so the id at the position of the first accepted
			// name is taken and the loop stops there.
			int count=tree.i(nameXP);

			for(int i=0;i<count;i++) {
				string nm=tree.L(nameXP,i);
				if(NameMatcher.J(origOrg,nm)) {
					origOrg=nm;
					id=tree.L(idXP,i);
					break;
					}
				}
			// With no match, id stays as initialised; the StringUtil.Na test on it decides whether
			// CoreException, naming origOrg, is thrown.
			if(StringUtil.Na(id)) {
				throw ExceptionFactory.u("CoreException", "Unable to obtain an id for the organization '{0}'", new object[]{origOrg});
				}
			return id;
			}

		/// <summary>
		/// The oauth setting decides between the SPLA discovery path and the AD path.
		/// </summary>
		private string GetDiscoveryEndpoint(string x) {
			string oauth=cpc.ns(AttributeNames.TU);
			string result;
			if(!StringUtil.Na(oauth)){
				result=BuildSplaUrl(x);
			}else{
				result=BuildAdUrl(x);
			}
			return result;
		}

		/// <summary>
		/// A base without a trailing slash gets one, so base and base/ yield the same endpoint.
		/// </summary>
		private string BuildSplaUrl(string x)
			{
			string orgOnline;
			if(!x.EndsWith("/"))
				{
				x+="/";
				}
			orgOnline=x + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";
			return orgOnline;
			}

		/// <summary>
		/// Same slash rule as BuildSplaUrl, with the AD path.
		/// </summary>
		private string BuildAdUrl(string x)
			{
			string orgOnline;
			if(!x.EndsWith("/"))
				{
				x+="/";
				}
			orgOnline=x + "mscrmservices/2007/AD/CrmDiscoveryService.asmx";
			return orgOnline;
			}
		/// <summary>
		/// Sends each tag path to ApplyValue before the base handling; exceptions become a parse
		/// message in coy under the StringUtil.Na check, and parsing continues.
		/// </summary>
		public override void ProcessResponse(string openTag, string currentTag, string data, bool wasEvdeFen) {
			try {
				ApplyValue(coz.ToString(), cpa, l.ToString());
				base.ProcessResponse(openTag, currentTag, data, wasEvdeFen);
			} catch(System.Exception e) {
				if(StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[]{StringUtil.bU(e)});
				}
			}
		}

		/// <summary>
		/// The base handling runs first; CaptureNameColumn then reads R's entries for property
		/// elements.
		/// </summary>
		public override void ProcessError(string openTag, string currentTag, string data, bool wasEvdeFen) {
			try {
				base.ProcessError(openTag, currentTag, data, wasEvdeFen);
				CaptureNameColumn(coz.ToString(), cpa);
			} catch(System.Exception e) {
				if(StringUtil.Na(coy)) {
					coy = StringUtil.Uw("The XML could not be parsed: {0}", new string[]{StringUtil.bU(e)});
				}
			}
		}
		/// <summary>
		/// Shared by both handlers: set at each property element and used for that property's value
		/// text.
		/// </summary>
		private string currentName = "";
		protected internal void ApplyValue(string tag, string curTag, string data) {
			string TAG = tag.ToLower();
			// A value whose property had no Name entry is written under an empty name.
			if(TAG.Equals(PropertyValuePath)) {
				context.aR(currentName, data);
			} 
		}

		protected internal void CaptureNameColumn(string tag, string currentTag) {
			string TAG = tag.ToLower();
			if(TAG.Equals(PropertyPath)) {
				// Cleared first, so a property without a Name entry does not reuse the previous
				// name. If several entries are called Name, the last one wins. This match is
				// case-sensitive, unlike the tag path.
				currentName = "";
				int count = R.Q();
				if (count > 0) {
					for (int i = 0; i < count; i++) {
						if (R.x(i).Equals("Name")) {
							currentName = R.r(i);
						}
					}
				}
			}
		}
	}

}
