/*
 * Adds an item to a campaign through a legacy SOAP Execute call and reports whether it succeeded.
 * Initialize reads the campaign id, entity id and entity type from paired
 * propertyname/propertyvalue inputs and rejects a missing campaign or entity id. It then hands the
 * values to Put, which escapes them into a request body and sends it with Process. ParseResponse
 * later runs CloseTags on the current element path to set the success result, and the executed
 * flag keeps a later fault from overwriting a success. GetMetaData only describes the accepted
 * inputs and does not depend on the other calls.
 */
using System;
using System.IO;
using System.Management;
using System.Diagnostics;
using System.Threading;
using System.Web;

namespace valritec {
  /// <summary>
  /// A command to add a campaignitem to a campaign.
  /// </summary>
  internal class AddCampaignItemCommand : LegacySoapCommand, IConnectorCommand {

    #region Metadata Discovery
    #region Methods

    ///<summary>
    ///  Returns the metadata for this command, an XML document describing it.
    ///</summary>
    public string GetMetaData() {
      // The description is one XML string built from fixed fragments. Only the shared category
      // text from SoapHelper comes from elsewhere, and no input value is read here.
      TextBuffer buf = new TextBuffer();
      buf.Append("<rsb:info                    desc='Add campaignitem in list.'>");
      buf.Append(SoapHelper.CommandCategory);
      buf.Append("<input name='campaignid'         desc='campaignid' />");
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
      // The reader is kept in a field because CloseTags later writes the success result and rows
      // to it; this is the only place the field is assigned.
      In = inputReader;
      // This runs before the property scan, so it happens even when one of the id checks below
      // then throws.
      this.ExtractNetworkInput(inputReader);

      // Properties arrive as parallel lists: the name at index i in propertyname belongs with the
      // value at the same index in propertyvalue, so the count of names bounds the scan.
      int maxCount = inputReader.CountPropertyValues(
          "propertyname");

      string campaignId = "";
      string entityTypeId = "";
      string entityType = "";

      // Names are compared in lower case, so CampaignId_Id and campaignid_id both match. A
      // repeated name overwrites the earlier value, so the last one wins, and unknown names are
      // skipped. For example, names [EntityId, campaignid_id] with values [e1, c1] give campaignId
      // c1 and entityTypeId e1.
      for (int i = 0; i < maxCount; ++i) {
        if (inputReader.GetPropertyValue("propertyname",
            i).ToLower().Equals(
            "campaignid_id")) {
          campaignId = inputReader.GetPropertyValue(
              "propertyvalue", i);
        } else if (inputReader.GetPropertyValue("propertyname",
            i).ToLower().Equals(
            "entityid")) {
          entityTypeId = inputReader.GetPropertyValue(
              "propertyvalue", i);
        } else if (inputReader.GetPropertyValue("propertyname",
            i).ToLower().Equals(
            "entitytype")) {
          // entitytype is optional. If it is absent it stays empty and is still sent, which gives
          // an empty EntityName element.
          entityType = inputReader.GetPropertyValue("propertyvalue",
              i);
        }
      }

      // With no properties at all the loop does not run, both ids stay empty, and this check
      // throws before anything is sent. The campaign id is checked first, so it is the one
      // reported when both are missing.
      if (Any.IsNullOrEmpty(campaignId)) {
        throw Errors.Create("AddCampaignItem",
            "The CampaignId_Id is null or empty.");
      }

      if (Any.IsNullOrEmpty(entityTypeId)) {
        throw Errors.Create("AddCampaignItem",
            "The EntityId is null or empty.");
      }

      Put(inputReader, campaignId, entityTypeId, entityType);
    }

    ///<summary>
    ///  Sets up the internal arguments.
    ///</summary>
    protected internal void Put(CommandInput inputReader, string campaignId,
        string entityTypeId,
        string entityType) {
      // The value returned by Next for this connection and the Execute operation is passed as the
      // third argument of the envelope builder below.
      string nextSoapID = Next(this.Connection, "Execute");
      // Each value is XML-escaped before it is placed in the template, so an id such as a<b is
      // sent as a&lt;b. It cannot break the body markup.
      string postData = string.Format(RequestTemplate,
          System.Security.SecurityElement.Escape(campaignId),
          System.Security.SecurityElement.Escape(entityTypeId),
          System.Security.SecurityElement.Escape(entityType));
      // The text from NtlmString for the Url input is joined in front of the escaped body. The
      // combined string is wrapped by GenerateSoapEnvelope and sent through Process.
      this.Process(SoapHelper.GenerateSoapEnvelope(Soap, null,
          nextSoapID, this.NtlmString(inputReader.GetInputValue(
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
      // CloseTags runs first, on whatever path CurrentPath holds at this moment, and only then
      // does the base parser consume the stream.
      try {
        CloseTags(CurrentPath.ToString(), CurrentNamespace, CurrentName.ToString());
        base.ParseResponse(inputStream, encoding, contentType,
            bCloseResponse);
      } catch(System.Exception xmlE) {
        // Any exception from either call stops here and is not rethrown. It becomes ErrorMessage
        // only when no message was set earlier, so an existing message is kept.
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

      // The match is on the lower-cased full path, so /Envelope/Body/ExecuteResponse in any letter
      // case counts as success.
      if (localName.ToLower().Equals(
          "/envelope/body/executeresponse")) {
        // Because executed is set here, a fault path seen afterwards fails the !executed test, and
        // success is not turned back to false.
        executed = true;
        In.SetResult("success", "true");
        In.AddRow();
      } else if (localName.ToLower().Equals(
          InputNames.FaultPath) && !executed) {
        // A fault sets success to false and adds a row, like the success branch.
        In.SetResult("success", "false");
        In.AddRow();
      }
    }
    #endregion

    #endregion

    /// <summary>
    /// Holds the reader given to Initialize; CloseTags dereferences it, so Initialize has to have
    /// run before a matching path is closed.
    /// </summary>
    private CommandInput In;

    /// <summary>
    /// Starts false for each instance and is set only by the success branch of CloseTags.
    /// </summary>
    private bool executed = false;

    /// <summary>
    /// {0} is the campaign id, {1} the entity id and {2} the entity name, filled by string.Format
    /// in Put. The template has no other braces, which Format would otherwise treat as
    /// placeholders. It ends with the closing soap:Envelope tag but has no opening one, so it only
    /// forms a whole document after the text that Put places in front of it.
    /// </summary>
    private static string RequestTemplate = "\n"
      + "  <soap:Body>\n"
      + "      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n"
      + "         <Request xsi:type=\"AddItemCampaignRequest\""
      + " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n"
      + "            <CampaignId>{0}</CampaignId>\n"
      + "            <EntityId>{1}</EntityId>\n"
      + "            <EntityName>{2}</EntityName>\n"
      + "         </Request>\n"
      + "      </Execute>\n"
      + "   </soap:Body>\n"
      + "</soap:Envelope>";
  }
}
