/*
 * Obtains a CRM ticket from the discovery service and returns it, with connection details, as
 * output values. execute validates the URL, user and password inputs, normalizes the base path and
 * takes the source URI. retrieveTicket then posts a RetrieveCrmTicketRequest built from
 * requestTemplate and stores the CrmTicket from the reply in the inherited ticket field. execute
 * outputs that field afterwards.
 */
using System;
using System.Data.Odbc;
using System.Security;
using System.Xml.Xsl;
using System.Xml.XPath;



namespace pelnoFen
{
	internal class XMLAuthentication : SoapAuthentication, IStoredProcedure
    {

        /// <summary>
        /// Adds a trailing slash only if it is missing, so 'crm' and 'crm/' both give
        /// 'crm/mscrmservices/2007/SPLA/CrmDiscoveryService.asmx'.
        /// </summary>
        private string getDiscoveryUrl(string url)
        {
            string callUrl;
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            callUrl = url + "mscrmservices/2007/SPLA/CrmDiscoveryService.asmx";
            return callUrl;
        }

        /// <summary>
        /// Retrieve the CRM ticket through the discovery service.
        /// </summary>
        private void retrieveTicket(string user, string password, string organization)
        {
            // SecurityElement.Escape turns XML-special characters such as < and & into entities,
            // so the values cannot break the envelope. The template slots are {0} user, {1}
            // password and {2} organization.
            string wsResponse = WebServices.PostSoap(SOURCE_URI, null, getDiscoveryUrl(basepath), String.Format(requestTemplate, SecurityElement.Escape(user), SecurityElement.Escape(password), SecurityElement.Escape(organization)), "text/xml");

            pelnoFen.XPathParser xml = new pelnoFen.XPathParser();
            xml.SetXmlPath("/Envelope/Body/ExecuteResponse/Response/CrmTicket");
            xml.Read(wsResponse);

            ticket = xml.GetXmlString("/Envelope/Body/ExecuteResponse/Response/CrmTicket");

        }

		/// <summary>
		/// Execute the authentication request.
		/// </summary>
		/// <param name="procedure">The input Stored Procedure.</param>
		public void execute(Procedure procedure) {
			base.execute(procedure);
			string url = procedure.getInputParameter("URL");

		    if (string.IsNullOrEmpty(url))
		    {
		        throw new CoreException("The URL attribute is null or empty.");
		    }

			// basepath has to be set here, before retrieveTicket, which builds the discovery
			// address from it.
			basepath = convertBaseUrl(null, url);
			string user = procedure.getInputParameter("User");
			string password = procedure.getInputParameter("Password");

		    if (string.IsNullOrEmpty(user))
		    {
		        throw new CoreException("The user attribute is null or empty");
		    }

		    if (string.IsNullOrEmpty(password))
		    {
		        throw new CoreException("The password attribute is null or empty");
		    }

		    // The second element of the source URI parts becomes SourceUri and is returned in the
		    // source column.
		    string[] parts = WebServices.getSourceUriParts();
		    SourceUri = parts[1];

		    // The organization name comes from the raw URL input plus Org, not from the normalized
		    // basepath.
		    retrieveTicket(user, password, getOrganizationName(procedure.getInputParameter("URL"), procedure.getInputParameter("Org")));

		    procedure.setOutputValue(SchemaUtilities.TICKET_COL, ticket);
		    // crmUser, crmPassword and crmOrganization are inherited fields that this method does
		    // not assign.
		    procedure.setOutputValue(SchemaUtilities.USER_COL, crmUser);
		    procedure.setOutputValue(SchemaUtilities.SOURCE_COL, SourceUri);
		    procedure.setOutputValue(SchemaUtilities.PASSWORD_COL, crmPassword);
		    procedure.setOutputValue(SchemaUtilities.ORGANIZATION_COL, crmOrganization);
		    
		    procedure.notifyRequestFinished();
		}

        /// <summary>
        /// The three placeholders must be XML-escaped before formatting, as retrieveTicket does.
        /// </summary>
        private static string requestTemplate =
@"
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
   <soap:Body>
      <Execute xmlns=""http://schemas.microsoft.com/crm/2007/CrmDiscoveryService"">
         <Request xsi:type=""RetrieveCrmTicketRequest"">
            <OrganizationName>{2}</OrganizationName>
            <UserId>{0}</UserId>
            <Password>{1}</Password>
         </Request>
      </Execute>
   </soap:Body>
</soap:Envelope>";
	}
}
