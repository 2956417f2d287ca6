/*
 * Assigns an entity record to a user or a team through an Execute call that carries an Assign
 * request. Initialize keeps the input reader and hands off to ParseAssignInput, which requires the
 * Id, assignee id and assignee type inputs. It builds the body with BuildAssignRequest and sends
 * it in one of two envelope forms depending on isDynamicsOnline. ParseResponse then runs
 * CloseTags, which delegates to CloseAssignTags to set success and add a row for either the
 * ExecuteResult path or a fault. The executed flag keeps a fault from overriding a success.
 * GetMetaData returns a fixed description of the inputs and the success output.
 */
using System;
using System.IO;
using System.Management;
using System.Diagnostics;
using System.Threading;
using System.Web;

namespace valritec {
  /// <summary>
  /// A command to assign an entity to a user or a team.
  /// </summary>
  internal class AssignCommand : SoapCommand, IConnectorCommand {

    #region Metadata Discovery
    #region Methods

    ///<summary>
    ///  Returns the metadata for this command, an XML document describing it.
    ///</summary>
    public string GetMetaData() {
      // The inputs described here are read directly by name in ParseAssignInput rather than as
      // propertyname/propertyvalue pairs.
      TextBuffer buf = new TextBuffer();
      buf.Append("<rsb:info                     desc='Adds a given entity.'>");
      buf.Append(SoapHelper.CommandCategory);
      buf.Append("<input name='entityset'       desc='Which entity type "
      + "be assigned' required='true' />");
      buf.Append("<input name='Id'              desc='Guid of the item that "
      + "is being assigned.' required='true' />");
      buf.Append("<input name='assigneeId'      desc='Guid of the assignee.'"
      + " required='true' />");
      buf.Append("<input name='assigneetype'    desc='Type of assignee.  "
      + "Accepted types are: [user, Team]'  value='User, Team' "
      + "required='true'/>"
      + "<input name='timeout'           desc='Timeout, in seconds,"
      + " for the operation to complete."
      + " Zero (0) means no timeout.' default='60' />"
      + "<input name='proxy_server'      desc='IP Address or host"
      + " name of the proxy server used"
      + " for the request.'"
      + " source='proxy_server' />"
      + "<input name='proxy_auto'        desc='Whether or not Proxy"
      + " should be detected from Windows"
      + " system settings. This takes precedence"
      + " over other proxy settings and is"
      + " not available in Java.'"
      + " source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
      + "<input name='proxy_port'        desc='Port number of the proxy"
      + " server.' source='proxy_port' />"
      + "<input name='proxy_user'        desc='User ID used to"
      + " authenticate with the proxy"
      + " server.' source='proxy_user' />"
      + "<input name='proxy_password'    desc='Password used to"
      + " authenticate with the proxy"
      + " server.' source='proxy_password' />"
      + "<input name='proxy_authscheme'  desc='The proxy server&apos;s"
      + " authentication scheme.' "
      + " values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' "
      + "def='BASIC' />"
      + "<input name='proxy_authtoken'   desc='The proxy authentication"
      + " token.' />"
      + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL"
      + " type.' "
      + " values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
      + "<input name='firewall_server'   desc='IP Address or host name"
      + " of the firewall.'"
      + " source='firewall_host' />"
      + "<input name='firewall_port'     desc='Port number of the"
      + " firewall.' source='firewall_port' />"
      + "<input name='firewall_user'     desc='User ID used to"
      + " authenticate with the"
      + " firewall.' source='firewall_user' />"
      + "<input name='firewall_password' desc='Password used to"
      + " authenticate with the"
      + " firewall.' source='firewall_password' />"
      + "<input name='firewall_type'     desc='The type of the"
      + " firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5'"
      + " source='firewall_type' default='NONE'/>");
      buf.Append("");
      buf.Append("<output name='success'  desc='Whether or not the entity"
      + " was deleted.' />");
      buf.Append("</rsb:info>");
      string result = buf.ToString();
      return result;
    }

    ///<summary>
    ///  Parses the input arguments.
    ///</summary>
    public void Initialize(CommandInput inputReader) {
      // Stored for CloseAssignTags, which writes the success result and rows through it; it is
      // assigned only here.
      In = inputReader;
      this.ExtractNetworkInput(inputReader);
      // All validation and sending happen inside ParseAssignInput, so Initialize either reaches
      // Process or throws.
      ParseAssignInput(inputReader);
    }

    ///<summary>
    ///  Parses the input arguments represented as assignment input.
    ///</summary>
    protected internal void ParseAssignInput(CommandInput inputReader) {
      // The checks run in the order Id, assignee id, assignee type, so the first missing one is
      // the one reported.
      string targetId = inputReader.GetInputValue(InputNames.Id);
      string assigneeId, assigneeType;

      if (Any.IsNullOrEmpty(targetId)) {
        throw Errors.Create("CoreException", "The Id attribute is null" +
            " or empty");
      }

      assigneeId = inputReader.GetInputValue(InputNames.AssigneeId);
      if (Any.IsNullOrEmpty(assigneeId)) {
        throw Errors.Create("CoreException", "The assignee Id attribute" +
            " is null or empty");
      }

      // Only presence is checked here. Whether the type is User or Team is checked later, in
      // BuildAssignRequest, after the URL has been read.
      assigneeType = inputReader.GetInputValue(InputNames.AssigneeType);
      if (Any.IsNullOrEmpty(assigneeType)) {
        throw Errors.Create("CoreException", "The assignee type attribute" +
            " is null or empty");
      }

      // The service URL goes into the envelope in both branches and is also passed to HeaderString
      // in the second branch.
      String url = SoapCommand.GetUrl(this.Connection);
      // The entity set input is passed through SoapHelper.GetTypePrefix here and then lower-cased
      // and escaped in BuildAssignRequest to form the target LogicalName.
      String postData = this.BuildAssignRequest(SoapHelper.GetTypePrefix(inputReader.GetInputValue(
          InputNames.EntitySet)), targetId, assigneeType, assigneeId);
      // Online requests use a basic envelope with an Execute tag prefix. Otherwise a header built
      // from the Url input, Execute and the service URL is joined in front of the body. Because
      // BuildAssignRequest runs first, an invalid assignee type throws before either branch sends
      // anything.
      if (this.isDynamicsOnline) {
        this.Process(SoapCommand.GenerateBasicSoapEnvelope(Soap, url,
            SoapCommand.GenerateSoapTagPrefix("Execute", false), postData));
      } else {
        this.Process(SoapHelper.GenerateSoapEnvelope(Soap, null, url,
            this.HeaderString(inputReader.GetInputValue(
            InputNames.Url), "Execute", url, false) + postData));
      }
    }

    ///<summary>
    ///  Builds the body of the assign request.
    ///</summary>
    private string BuildAssignRequest(string entity, string targetId,
        string assigneeType, string assigneeId) {
      // Matching is case-insensitive through ToLower: User or USER becomes systemuser, Team or
      // TEAM becomes team, and any other value, such as group, throws.
      string sassigneeType = assigneeType.ToLower();

      if (sassigneeType.Equals("user")) {
        sassigneeType = "systemuser";
      } else if (sassigneeType.Equals("team")) {
        sassigneeType = "team";
      } else {
        throw Errors.Create("CoreException", "Input a value of User or Team" +
            " for the assignee type.");
      }

      // The arguments follow the template: {0} is the target logical name, {1} the target id, {2}
      // the assignee logical name and {3} the assignee id. The assignee type is inserted without
      // escaping because it can only be one of the two fixed words set above.
      return string.Format(RequestTemplate,
          System.Security.SecurityElement.Escape(entity.ToLower()),
          System.Security.SecurityElement.Escape(targetId),
          sassigneeType,
          System.Security.SecurityElement.Escape(assigneeId));
    }
    #endregion
    #endregion

    #region Parse Response
    #region Methods

    ///<summary>
    /// Closes the current tags and hands the response to the base parser.
    /// </summary>
    public override void ParseResponse(string inputStream,
        string encoding, string contentType, bool bCloseResponse) {
      try {
        // CloseTags sees the current path before the base parser reads the stream.
        CloseTags(CurrentPath.ToString(), CurrentNamespace, CurrentName.ToString());
        base.ParseResponse(inputStream, encoding, contentType,
            bCloseResponse);
      } catch(System.Exception xmlE) {
        // Any exception is caught and not rethrown. It becomes ErrorMessage only when none is set
        // yet, so an existing message is kept.
        if (Any.IsNullOrEmpty(ErrorMessage)) {
          ErrorMessage = Any.Format("The XML could not be parsed: {0}",
              Any.GetMessage(xmlE));
        }
      }

    }

    ///<summary>
    ///  Controls the closing of all tags.
    ///</summary>
    protected internal void CloseTags(string localName, string ns,
        string name) {
      // All path handling is delegated with the same arguments; ns and name are passed along but
      // not read by CloseAssignTags.
      CloseAssignTags(localName, ns, name);
    }

    ///<summary>
    ///  Controls the closing of all tags in an assign result.
    ///</summary>
    private void CloseAssignTags(string localName,
        string ns, string name) {
      // Unlike a match on ExecuteResponse alone, success here needs the deeper ExecuteResult
      // element, compared in lower case.
      if (localName.ToLower().Equals(
            "/envelope/body/executeresponse/executeresult")) {
        // Once executed is true, a fault path closed afterwards no longer matches the second
        // branch.
        this.executed = true;
        In.SetResult("success", "true");
        In.AddRow();
      } else if (localName.ToLower().Equals(
          InputNames.FaultPath) && !this.executed) {
        // A fault also adds a row, so either outcome produces one row carrying the success value.
        In.SetResult("success", "false");
        In.AddRow();
      }
    }
    #endregion
    #endregion

    #region Members

    /// <summary>
    /// Assigned only in Initialize and used by CloseAssignTags.
    /// </summary>
    private CommandInput In;

    /// <summary>
    /// Starts false for each instance and is set only when the ExecuteResult path is closed.
    /// </summary>
    private bool executed = false;

    /// <summary>
    /// Target and Assignee are each sent as an EntityReference with an Id and a LogicalName, and
    /// their Name is sent as nil. The template ends with the closing soap:Envelope tag and does not
    /// open it, so it depends on the envelope text that ParseAssignInput puts in front of it.
    /// </summary>
    private static string RequestTemplate = "\n"
      + "  <soap:Body>\n"
      + "    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" \n"
      + "        xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n"
      + "      <request i:type=\"b:AssignRequest\"\n"
      + "        xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\"\n"
      + "        xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n"
      + "      <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n"
      + "        <a:KeyValuePairOfstringanyType>\n"
      + "          <c:key>Target</c:key>\n"
      + "          <c:value i:type=\"a:EntityReference\">\n"
      + "            <a:Id>{1}</a:Id>\n"
      + "            <a:LogicalName>{0}</a:LogicalName>\n"
      + "            <a:Name i:nil=\"true\" />\n"
      + "          </c:value>\n"
      + "        </a:KeyValuePairOfstringanyType>\n"
      + "        <a:KeyValuePairOfstringanyType>\n"
      + "          <c:key>Assignee</c:key>\n"
      + "          <c:value i:type=\"a:EntityReference\">\n"
      + "            <a:Id>{3}</a:Id>\n"
      + "            <a:LogicalName>{2}</a:LogicalName>\n"
      + "            <a:Name i:nil=\"true\" />\n"
      + "          </c:value>\n"
      + "        </a:KeyValuePairOfstringanyType>\n"
      + "      </a:Parameters>\n"
      + "      <a:RequestId i:nil=\"true\" />\n"
      + "      <a:RequestName>Assign</a:RequestName>\n"
      + "      </request>\n"
      + "    </Execute>\n"
      + "  </soap:Body>\n"
      + "</soap:Envelope>";
    #endregion
  }
}
