/*
 * Adds an entity to a list through a legacy SOAP Execute call and records whether the call
 * succeeded. Initialize keeps the input reader and collects the list and entity ids from paired
 * propertyname/propertyvalue inputs, throwing when either is empty. Put then escapes the ids into
 * the body and sends it inside an envelope that also carries NTLM header text. ParseResponse calls
 * CloseTags on the current path; the ExecuteResponse path sets success and adds a row, and the
 * executed flag keeps a later fault from replacing it. GetMetaData is a fixed description of the
 * inputs.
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
  internal class AddMemberListLegacyCommand : LegacySoapCommand, IConnectorCommand {

    #region Metadata Discovery
    #region Methods

    ///<summary>
    ///  Returns the metadata for this command, an XML document describing it.
    ///</summary>
    public string GetMetaData() {
      // The output is built entirely from literals plus the shared category text, so it does not
      // depend on any input or state.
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
      // The reader is stored for CloseTags, which sets the success result and adds rows through
      // it.
      this.In = inputReader;
      // Runs before the ids are validated, so it takes effect even when Initialize then throws.
      this.ExtractNetworkInput(inputReader);

      // propertyname and propertyvalue are read as parallel lists, pairing entries by index.
      int maxCount = inputReader.CountPropertyValues(
          "propertyname");

      string listId = "";
      string entityId = "";

      // Names match in any letter case, and the last of repeated names wins. For example, names
      // [listid_id, ListId_Id] with values [A, B] leave listId as B, while unknown names leave
      // both ids unchanged.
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

      // No properties at all leaves both ids empty, and this first check throws before any request
      // is built.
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
      // The value Next returns for this connection and the Execute operation becomes the third
      // argument of GenerateSoapEnvelope.
      string nextSoapID = Next(this.Connection, "Execute");
      // {0} gets the escaped list id and {1} the escaped entity id, so markup characters in an id
      // arrive as entities.
      string postData = string.Format(RequestTemplate,
          System.Security.SecurityElement.Escape(listId),
          System.Security.SecurityElement.Escape(entityId));
      // The NtlmString text for the Url input is placed directly before the body, and the whole
      // string is wrapped and sent in one Process call.
      this.Process(SoapHelper.GenerateSoapEnvelope(Soap, null, nextSoapID,
          this.NtlmString(inputReader.GetInputValue(
          InputNames.Url)) + postData));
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
        // The tag check uses the current path before the base parser runs on the stream.
        CloseTags(CurrentPath.ToString(), CurrentNamespace, CurrentName.ToString());
        base.ParseResponse(inputStream, encoding, contentType,
            bCloseResponse);
      } catch(System.Exception xmlE) {
        // The exception is swallowed. A parse message is stored only if no ErrorMessage exists
        // yet, so a message set earlier wins.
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
      // Only the lower-cased path /envelope/body/executeresponse counts as success.
      if (localName.ToLower().Equals(
          "/envelope/body/executeresponse")) {
        this.executed = true;
        this.In.SetResult("success", "true");
        this.In.AddRow();
      } else if (localName.ToLower().Equals(
          InputNames.FaultPath) && !this.executed) {
        // A fault sets success to false only while executed is still false, and no row is added in
        // this branch.
        this.In.SetResult("success", "false");
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Assigned only by Initialize; CloseTags relies on it.
    /// </summary>
    private CommandInput In;

    /// <summary>
    /// Becomes true only in the success branch and is never reset, so one success blocks any later
    /// fault result.
    /// </summary>
    private bool executed = false;

    /// <summary>
    /// The ids go into ListId and EntityId of a typed AddMemberListRequest. The template closes
    /// soap:Envelope without opening it, so it is completed only by the text prepended in Put.
    /// </summary>
    private static string RequestTemplate = "\n"
      + "  <soap:Body>\n"
      + "      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n"
      + "         <Request xsi:type=\"AddMemberListRequest\""
      + " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n"
      + "            <ListId>{0}</ListId>\n"
      + "            <EntityId>{1}</EntityId>\n"
      + "         </Request>\n"
      + "      </Execute>\n"
      + "   </soap:Body>\n"
      + "</soap:Envelope>";
  }
}
