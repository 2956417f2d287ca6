/*
 * Adds an entity to a list through an Execute call that carries an AddMemberList request, and
 * chooses one of two envelope forms by isDynamicsOnline. Initialize keeps the input reader, reads
 * the list and entity ids from paired propertyname/propertyvalue inputs, and rejects either one
 * when empty. It then passes them to Put, which escapes them into the request body and sends it
 * through Process. ParseResponse later runs CloseTags on the current element path: the
 * ExecuteResponse path sets success to true and adds a row, and the executed flag stops a later
 * fault from changing that. GetMetaData is a fixed description of the inputs.
 */
using System;
using System.IO;
using System.Management;
using System.Diagnostics;
using System.Threading;
using System.Web;

namespace valritec {
  /// <summary>
  /// A command to add a memberlist to a list.
  /// </summary>
  internal class AddMemberListCommand : SoapCommand, IConnectorCommand {

    #region Metadata Discovery
    #region Methods

    ///<summary>
    ///  Returns the metadata for this command, an XML document describing it.
    ///</summary>
    public string GetMetaData() {
      // Only the category text comes from SoapHelper; every other fragment is a literal, so the
      // output is the same on every call.
      TextBuffer buf = new TextBuffer();
      buf.Append("<rsb:info                    desc='Add memberlist in list.'>");
      buf.Append(SoapHelper.CommandCategory);
      buf.Append("<input name='listid'         desc='listid' />");
      buf.Append("<input name='entityid'       desc='entityid' />"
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
      + " authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, "
      + "NONE, NTLM' def='BASIC' />"
      + "<input name='proxy_authtoken'   desc='The proxy authentication"
      + " token.' />"
      + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL"
      + " type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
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
      buf.Append("<input name='logfile'           desc='The connector will log"
      + " the exchange/transferred data"
      + " to this file.'/>");
      buf.Append("");
      buf.Append("</rsb:info>");
      string result = buf.ToString();
      return result;
    }

    ///<summary>
    ///  Parses the input arguments.
    ///</summary>
    public void Initialize(CommandInput inputReader) {
      // Kept for CloseTags, which writes results through this reader; it is assigned only here.
      this.In = inputReader;
      // This happens before the property scan, so it runs even if a required id turns out to be
      // missing.
      this.ExtractNetworkInput(inputReader);

      // Names and values are parallel lists indexed together, so the number of propertyname
      // entries sets how many pairs are read.
      int maxCount = inputReader.CountPropertyValues(
          "propertyname");

      string listId = "";
      string entityId = "";

      // Only listid_id and entityid_id are recognised, in any letter case, and the last occurrence
      // of a name wins. For example, names [ListId_Id, EntityId_Id] with values [L1, E1] give
      // listId L1 and entityId E1. Any other name, such as entityid, is ignored.
      for (int i = 0; i < maxCount; ++i) {
        if (inputReader.GetPropertyValue("propertyname",
            i).ToLower().Equals(
            "listid_id")) {
          listId = inputReader.GetPropertyValue(
              "propertyvalue", i);
        } else if (inputReader.GetPropertyValue("propertyname",
            i).ToLower().Equals(
            "entityid_id")) {
          entityId = inputReader.GetPropertyValue(
              "propertyvalue", i);
        }
      }

      // The list id is checked first, so when both ids are missing the error reports the list id.
      if (Any.IsNullOrEmpty(listId)) {
        throw Errors.Create("AddMemberListException",
            "The ListId_Id is null or empty");
      }

      if (Any.IsNullOrEmpty(entityId)) {
        throw Errors.Create("AddMemberListExceptionn",
            "The EntityId is null or empty.");
      }
      Put(inputReader, listId, entityId);
    }

    ///<summary>
    ///  Sets up the internal arguments.
    ///</summary>
    protected internal void Put(CommandInput inputReader, string listId,
        string entityId) {
      // The service URL is read once. It goes into the envelope in both branches and is also given
      // to HeaderString in the second branch.
      String url = SoapCommand.GetUrl(this.Connection);
      // Both ids are XML-escaped before insertion, so a character such as & or < arrives as an
      // entity rather than as markup. {0} takes the list id and {1} the entity id.
      String postData = string.Format(RequestTemplate,
          System.Security.SecurityElement.Escape(listId),
          System.Security.SecurityElement.Escape(entityId));
      // In the online case the body goes into a basic envelope with an Execute tag prefix.
      // Otherwise HeaderString builds a header from the Url input, Execute and the service URL,
      // which is joined in front of the body before the envelope is generated.
      if (this.isDynamicsOnline) {
        this.Process(SoapCommand.GenerateBasicSoapEnvelope(Soap, url,
            SoapCommand.GenerateSoapTagPrefix("Execute", false), postData));
      } else {
        this.Process(SoapHelper.GenerateSoapEnvelope(Soap, null, url,
            this.HeaderString(inputReader.GetInputValue(
            InputNames.Url), "Execute", url, false) + postData));
      }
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
      // CloseTags is called with the current path before the base parser reads the stream, so it
      // sees the state held at this moment.
      try {
        CloseTags(CurrentPath.ToString(), CurrentNamespace, CurrentName.ToString());
        base.ParseResponse(inputStream, encoding, contentType,
            bCloseResponse);
      } catch(System.Exception xmlE) {
        // Exceptions are not rethrown. The parse message is recorded only when ErrorMessage is
        // still empty, so an earlier message takes priority.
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
      // Success is recognised by the lower-cased full path /envelope/body/executeresponse. Setting
      // executed first means a later fault cannot reset the result.
      if (localName.ToLower().Equals(
          "/envelope/body/executeresponse")) {
        this.executed = true;
        this.In.SetResult("success", "true");
        this.In.AddRow();
      } else if (localName.ToLower().Equals(
          InputNames.FaultPath) && !this.executed) {
        // This branch only sets success to false; unlike the success branch it does not call
        // AddRow.
        this.In.SetResult("success", "false");
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Assigned only in Initialize and read by CloseTags.
    /// </summary>
    private CommandInput In;

    /// <summary>
    /// Starts false for each instance and becomes true only when the ExecuteResponse path is
    /// closed.
    /// </summary>
    private bool executed = false;

    /// <summary>
    /// Each id is sent as a guid-typed value in a key/value parameter list under the keys ListId
    /// and EntityId, with RequestName AddMemberList. The template ends with the closing
    /// soap:Envelope tag but does not open it, so it relies on the text put in front of it in Put.
    /// </summary>
    private static string RequestTemplate = "\n"
      + "  <soap:Body>\n"
      + "    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\""
      + " xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n"
      + "      <request i:type=\"b:AddMemberListRequest\""
      + " xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\""
      + " xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n"
      + "        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n"
      + "          <a:KeyValuePairOfstringanyType>\n"
      + "            <c:key>ListId</c:key>\n"
      + "            <c:value i:type=\"d:guid\""
      + " xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{0}</c:value>\n"
      + "          </a:KeyValuePairOfstringanyType>\n"
      + "          <a:KeyValuePairOfstringanyType>\n"
      + "            <c:key>EntityId</c:key>\n"
      + "            <c:value i:type=\"d:guid\""
      + " xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{1}</c:value>\n"
      + "          </a:KeyValuePairOfstringanyType>\n"
      + "        </a:Parameters>\n"
      + "        <a:RequestId i:nil=\"true\" />\n"
      + "        <a:RequestName>AddMemberList</a:RequestName>\n"
      + "      </request>\n"
      + "    </Execute>\n"
      + "  </soap:Body>\n"
      + "</soap:Envelope>";
  }
}
