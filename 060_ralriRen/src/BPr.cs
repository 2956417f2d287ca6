/*
 * Builds a CRM assign request that hands an entity to a user or a team, and turns the SOAP reply
 * into a success output. Qh stores the request item, runs BPd's input handling, and then runs this
 * class's x. That x checks the Id, assignee id and assignee type inputs, maps the entity set to a
 * TargetOwned type name, fills the body template and passes the message to J. As the reply is
 * parsed, each end-element event is checked against the response path. Reaching that path writes
 * success as true, and reaching the envelope's end without it writes false.
 */
namespace ralriRen {
    using System;

    /// <summary>  Assigns an entity to a user or a team.  </summary>
    internal class BPr : BPl, wT {
        /// <summary>
        /// Set in Qh and used by HandleElement to write the success output and call YG, so Qh must
        /// run before any reply is parsed.
        /// </summary>
        private BuM request = null;

        /// <summary>
        /// Returns the procedure's self-description. The input names here must match the keys that
        /// x reads through InputNames, or required inputs will appear missing at run time.
        /// </summary>
        public string NV() {
            // Each tD call appends one piece of rsb:info markup, and ToString at the end joins
            // them into the string returned.
            BEA info = new BEA();

            info.tD("<rsb:info                     desc='Adds a given entity.'>");
            info.tD(BPd.ciy);

            // x reads this input through InputNames.c, and TargetOwnedType maps it, so only the
            // entity sets listed there are accepted at run time.
            info.tD(
              "<input name='entityset'       desc='Which entity type be assigned' required='true' />");
            info.tD(
              "<input name='Id'              desc='Guid of the item that is being assigned.' required='true' />");
            info.tD(
              "<input name='assigneeId'      desc='Guid of the assignee.' required='true' />");
            // BuildAssignBody ignores case for this value, so user, USER and Team are all taken,
            // and any other value throws.
            info.tD(
              "<input name='assigneetype'    desc='Type of assignee.  Accepted types are: [user, Team]'  value='User, Team' required='true'/>");

            info.tD(
              "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.tD(
              "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
              "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
              "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
              "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
              "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
              "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.' " +
              " values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
              "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
              "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.' " +
              " values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"                                          );

            info.tD(
              "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
              "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
              "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
              "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
              "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

            info.tD("");

            // HandleElement writes this output as the string true or false.
            info.tD(
              "<output name='success'  desc='Whether or not the entity was deleted.' />");

            info.tD("</rsb:info>");

            String result = info.ToString();
            return result;
        }

        public void Qh(BuM item) {
            // The request is stored first so the parse handlers can write to it. The cast makes
            // the next call run BPd's x, because BPr.x only hides it, and the plain call after
            // that runs this class's x.
            request = item;

            /* Parse the AssignHandler-specific input and set instance variables */
            (this as BPd).x(item);
            x(item);
        }

        protected internal void x(BuM item) {

            // All three required inputs are checked with BYn.kj before any message is built, so a
            // missing Id, assignee id or assignee type throws a CoreException and nothing reaches
            // J.
            String reqId = item.bQ(InputNames.xi);

            if (BYn.kj(reqId)) {
                throw Bni.i("CoreException", "The Id attribute is null or empty");
            }

            String reqAssignId = item.bQ(InputNames.xf);

            if (BYn.kj(reqAssignId)) {
                throw Bni.i("CoreException", "The assignee Id attribute is null or empty");
            }

            String assignType = item.bQ(InputNames.xc);

            if (BYn.kj(assignType)) {
                throw Bni.i("CoreException", "The assignee type attribute is null or empty");
            }

            // The action names the Execute operation, which matches the web:Execute element in
            // AssignBodyFormat.
            String soapAction = q(f, "Execute");
            // The entity set passes through BPd.y before it is mapped. BuildAssignBody can still
            // throw for an unknown assignee type or entity set, and that also happens before J
            // runs.
            String soapMessage = BuildAssignBody(BPd.y(item.bQ(InputNames.c)), reqId, assignType, reqAssignId);
            J(
              BPd.U(
              (this as BPd).I,
              null,
              soapAction,
              v(item.bQ(InputNames.Q)) + soapMessage
            )
            );
        }
        /// <summary>
        /// HandleElement runs before base.p, so it sees the state from before the base end-element
        /// handling changes it. An exception from either step is caught and written to cjd only
        /// while cjd is empty, so the first error is kept and later ones are dropped.
        /// </summary>
        public override void p(String uri, String qname, String localName, Boolean isEmpty) {
            try {
                v("" + h, cjg, "" + cjf);
                base.p(uri, qname, localName, isEmpty);
            }
            catch (System.Exception ex) {
                if (BYn.kj(cjd)) {
                    cjd = BYn.SJ("The XML could not be parsed: {0}", BYn.On(ex));
                }
            }
        }

        /// <summary>
        /// A thin protected internal entry point, so subclasses in the assembly can reach the check
        /// while HandleElement stays private.
        /// </summary>
        protected internal void v(String curr, String tname, String qname) {
            HandleElement(curr, tname, qname);
        }

        private void HandleElement(String curr, String tname, String qname) {
            // The path is lowercased before comparing, so any casing of
            // /Envelope/Body/ExecuteResponse/Response matches.
            if (curr.ToLower().Equals("/envelope/body/executeresponse/response")) {
                responseFound = true;
                request.mu("success", "true");
                request.YG();
            } else if (curr.ToLower().Equals(InputNames.WQ) && !responseFound) {
                request.mu("success", "false");
                request.YG();
            }
        }

        private String BuildAssignBody(String entitySet, String entityId, String assigneeType, String assigneeId) {
            // Lowercasing makes the check ignore case, and the value is then rewritten to the
            // casing placed in the Type element, so TEAM becomes Team.
            String type = assigneeType.ToLower();
            if (type.Equals("user")) {
                type = "User";

            }
            else if (type.Equals("team")) {
                type = "Team";
            }
            else {
                throw Bni.i("CoreException", "Input a value of User or Team for the assignee type.");
            }


            // Both ids are XML-escaped because they go inside element text. The target type and
            // assignee type come from fixed strings and are inserted as they are. The placeholders
            // take the target type as {0}, the entity id as {1}, the assignee type as {2} and the
            // assignee id as {3}.
            return String.Format(AssignBodyFormat, TargetOwnedType(entitySet),
              System.Security.SecurityElement.Escape(entityId), type,
              System.Security.SecurityElement.Escape(assigneeId));
        }


        /// <summary>
        /// Lowercases the entity set and maps it to its TargetOwned type name, so Account gives
        /// TargetOwnedAccount. A name that is not listed throws a CoreException naming the entity
        /// set as given, so a new entity set needs a branch here.
        /// </summary>
        private String TargetOwnedType(String entitySet) {
            String name = entitySet.ToLower();
            if (name.Equals("campaignresponse")) {
                return "TargetOwnedCampaignResponse";
            }
            if (name.Equals("email")) {
                return "TargetOwnedEmail";
            }
            if (name.Equals("serviceappointment")) {
                return "TargetOwnedServiceAppointment";
            }
            if (name.Equals("account")) {
                return "TargetOwnedAccount";
            }
            if (name.Equals("incident")) {
                return "TargetOwnedIncident";
            }
            if (name.Equals("salesorder")) {
                return "TargetOwnedSalesOrder";
            }
            if (name.Equals("importmap")) {
                return "TargetOwnedImportMap";
            }
            if (name.Equals("phonecall")) {
                return "TargetOwnedPhoneCall";
            }
            if (name.Equals("asyncoperation")) {
                return "TargetOwnedAsyncOperation";
            }
            if (name.Equals("import")) {
                return "TargetOwnedImport";
            }
            if (name.Equals("lead")) {
                return "TargetOwnedLead";
            }
            if (name.Equals("campaignactivity")) {
                return "TargetOwnedCampaignActivity";
            }
            if (name.Equals("opportunity")) {
                return "TargetOwnedOpportunity";
            }
            if (name.Equals("opportunityclose")) {
                return "TargetOwnedOpportunityClose";
            }
            if (name.Equals("list")) {
                return "TargetOwnedList";
            }
            if (name.Equals("appointment")) {
                return "TargetOwnedAppointment";
            }
            if (name.Equals("fax")) {
                return "TargetOwnedFax";
            }
            if (name.Equals("customeropportunityrole")) {
                return "TargetOwnedCustomerOpportunityRole";
            }
            if (name.Equals("importfile")) {
                return "TargetOwnedImportFile";
            }
            if (name.Equals("bulkoperation")) {
                return "TargetOwnedBulkOperation";
            }
            if (name.Equals("quote")) {
                return "TargetOwnedQuote";
            }
            if (name.Equals("quoteclose")) {
                return "TargetOwnedQuoteClose";
            }
            if (name.Equals("contact")) {
                return "TargetOwnedContact";
            }
            if (name.Equals("letter")) {
                return "TargetOwnedLetter";
            }
            if (name.Equals("customerrelationship")) {
                return "TargetOwnedCustomerRelationship";
            }
            if (name.Equals("mailmergetemplate")) {
                return "TargetOwnedMailMergeTemplate";
            }
            if (name.Equals("bulkdeleteoperation")) {
                return "TargetOwnedBulkDeleteOperation";
            }
            if (name.Equals("dynamic")) {
                return "TargetOwnedDynamic";
            }
            if (name.Equals("task")) {
                return "TargetOwnedTask";
            }
            if (name.Equals("report")) {
                return "TargetOwnedReport";
            }
            if (name.Equals("annotation")) {
                return "TargetOwnedAnnotation";
            }
            if (name.Equals("userquery")) {
                return "TargetOwnedUserQuery";
            }
            if (name.Equals("invoice")) {
                return "TargetOwnedInvoice";
            }
            if (name.Equals("incidentresolution")) {
                return "TargetOwnedIncidentResolution";
            }
            if (name.Equals("workflow")) {
                return "TargetOwnedWorkflow";
            }
            if (name.Equals("campaign")) {
                return "TargetOwnedCampaign";
            }
            if (name.Equals("template")) {
                return "TargetOwnedTemplate";
            }
            if (name.Equals("duplicaterule")) {
                return "TargetOwnedDuplicateRule";
            }
            if (name.Equals("orderclose")) {
                return "TargetOwnedOrderClose";
            }

            throw Bni.i("CoreException", "The TargetOwned type could not be found for the the entity set named {0}.", entitySet);
        }

        /// <summary>
        /// Set only when the response element closes. HandleElement reads it at the envelope's end
        /// to decide whether success is true or false.
        /// </summary>
        private bool responseFound = false;

        /// <summary>
        /// Holds only the body and the closing envelope tag, so it forms a whole message only after
        /// a prefix that opens the envelope and declares the soap and web prefixes. Placeholder {0}
        /// sits inside an xsi:type value, so it must be a bare type name like those TargetOwnedType
        /// returns.
        /// </summary>
        private static String AssignBodyFormat =
          "    <soap:Body>" +
          "      <web:Execute>" +
          "         <web:Request xsi:type=\"web:AssignRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
          "            <web:Target xsi:type=\"web:{0}\">" +
          "              <web:EntityId>{1}</web:EntityId>" +
          "            </web:Target>" +
          "            <Assignee xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">" +
          "               <cor1:PrincipalId xmlns:cor1=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">{3}</cor1:PrincipalId>" +
          "               <cor1:Type xmlns:cor1=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">{2}</cor1:Type>" +
          "            </Assignee>" +
          "         </web:Request>" +
          "      </web:Execute>" +
          "   </soap:Body>" +
          "</soap:Envelope>";
    }

}
