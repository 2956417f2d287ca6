/*
 * Sends an existing Exchange item with an Exchange Web Services SendItem request, optionally
 * saving a copy to a folder, and returns the ResponseClass, ResponseCode and MessageText of the
 * reply. oP stores the RemotingProtocolInfo, takes the server version from the platform input and
 * the saved-item folder element from savetofolder and saveditemfolder, fills the six slots of
 * SendItemRequestBody and posts it. The reply is not checked for NoError, so an error reply comes
 * back as output columns. Only exceptions thrown during the post or the parse leave oP, with SOAP
 * Faults reparsed, always wrapped as ATGenericException.
 */
using System;
using System.Security.Cryptography;
using EvdeFen.ODBC.Internal;
using Microsoft.VisualBasic;
using EvdeFen.ODBC.Exchange;
using EvdeFen.ODBC.Exchange.Utilities;
using EvdeFen.ODBC.Exchange.Remoting;

namespace EvdeFen.ODBC.Exchange.Remoting {
  /// <summary>
  /// Send an item
  /// </summary>
  class SendItem : EvdeFen.ODBC.Ob {
    /// <summary>
    /// Root passed to EncodeDDX. The three response columns start with it, and one of them reads an
    /// attribute of the message element itself.
    /// </summary>
    private static string request_response_xpath = "/Envelope/Body/SendItemResponse/ResponseMessages/SendItemResponseMessage";

    /// <summary>
    /// Assigned at the start of oP; an instance keeps only the info from its latest call.
    /// </summary>
    private EvdeFen.ODBC.Exchange.RemotingProtocolInfo protocolInfo;
    public void oP(EvdeFen.ODBC.Exchange.RemotingProtocolInfo info) {
      protocolInfo = info;

      EvdeFen.ODBC.SoapClient client = new EvdeFen.ODBC.SoapClient();
      EvdeFen.ODBC.ConfigurationData configData = new EvdeFen.ODBC.ConfigurationData(info);
      configData.SetConfigurationType("ews");
      EvdeFen.ODBC.DDX ddx = new EvdeFen.ODBC.DDX();

      // Runs before any input is read, with the same info and client used for the rest of the
      // call.
      EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.PrepareDDXSchema(info, client);

      if (EvdeFen.ODBC.Internal.ATUtilities1.IsPINVOKEEnabled()) {
        EvdeFen.ODBC.Internal.ATUtilities1.AddConfigurationSettings(info, null);
        // Use the platform HTTP client.
        client.SetConfigurationSetting("UsePlatformHTTPClient=true");
      }

      // Exchange_Online maps to the Office 365 default version, and any other platform value is
      // sent verbatim as the version string. If the platform input comes back null, Equals throws
      // NullReferenceException here, before the try block, so that exception is not wrapped.
      string version = protocolInfo.GetInputParameter("platform")
      	.Equals("Exchange_Online") ? EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.CONFIGDATA_OFFICE365_VERSION_DEFAULT : protocolInfo.GetInputParameter("platform");

      string soapHeader = EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.FormatSOAPHeader(protocolInfo.GetInputParameter("ImpersonationUser"), protocolInfo.GetInputParameter("ImpersonationType"));

      // savetofolder defaults to true when it is absent or cannot be parsed.
      bool saveItem = EvdeFen.ODBC.Internal.ATUtilities1.ParseBoolean(protocolInfo.GetInputParameter("savetofolder"), true);
		
	  // Stays empty when saving is off, so slot {4} adds nothing to the request.
	  string savedFolderNode = "";
      if (saveItem == true) {
        // An empty or missing saveditemfolder falls back to SentItems.
        string folder = EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(protocolInfo.GetInputParameter("saveditemfolder"), "SentItems");
        string folderLower = folder.ToLower();
        // DISTINGUISHED_FOLDER_NAMES is searched as comma-separated text: ",name," finds a middle
        // entry, ",name" a last entry and "name," a first entry. With a list such as
        // "inbox,sentitems,drafts", SentItems lowers to sentitems and matches ",sentitems,".
        bool isDistinguished = EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.DISTINGUISHED_FOLDER_NAMES.IndexOf("," + folderLower + ",") > -1 ||
                 EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.DISTINGUISHED_FOLDER_NAMES.IndexOf("," + folderLower) > -1 ||
                 EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.DISTINGUISHED_FOLDER_NAMES.IndexOf(folderLower + ",") > -1;

        // Distinguished names are sent lowercased, while other values keep the case they were
        // given.
        if (isDistinguished == true) {
          folder = folderLower;
        }

        // FormatFolderIdExchangeMessageRequest gets the distinguished flag to choose the element
        // it builds; its result is wrapped in m:SavedItemFolderId by the template below.
        savedFolderNode = String.Format(savedItemFolderIdNode, new string[] {
          EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.FormatFolderIdExchangeMessageRequest(folder, isDistinguished) });
      }

      string itemId = protocolInfo.GetInputParameter("itemid");
      string itemChangeKey = protocolInfo.GetInputParameter("itemchangekey");


      // {0} is the version, {1} "true" or "false" (bool.ToString lowered to the xsd boolean form),
      // {2} the item ID, {3} the change key, {4} the saved-folder node and {5} the header. The
      // version and IDs are escaped, while the folder node and header are inserted as built.
      string request = String.Format(SendItemRequestBody, new string[] {
        System.Security.SecurityElement.Escape(version),
        saveItem.ToString().ToLower(),
        System.Security.SecurityElement.Escape(itemId),
        System.Security.SecurityElement.Escape(itemChangeKey),
        savedFolderNode,
        soapHeader });


      client.SetXMLtoPost(request);

      try {
        client.Post(client.GetURL());

        string response = EvdeFen.ODBC.Internal.ATUtilities1.GetDataToString(client.GetPostResponse());
        // Uses the two-argument form before parsing; the catch block uses the three-argument form
        // with the exception.
        EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SetProtocolInfo(protocolInfo, client);

        // No NoError test comes before this, so a reply whose ResponseClass is Warning or Error is
        // parsed and returned like a success.
        ddx.CreateColumn(request_response_xpath + "@ResponseClass", "ResponseClass");
        ddx.CreateColumn(request_response_xpath + "/ResponseCode", "ResponseCode");
        ddx.CreateColumn(request_response_xpath + "/MessageText", "MessageText");

        configData.EncodeDDX(ddx, request_response_xpath, false);
        configData.AccessObject(response);
        configData.SynthesizeResponse();
      }
      catch (Exception ex) {
        // The reply is read again for SOAP Fault parsing; ddx may already hold the three response
        // columns from the try block.
        String response = EvdeFen.ODBC.Internal.ATUtilities1.GetDataToString(client.GetPostResponse());
        // Only a reply containing <s:Fault> replaces the exception: faultcode X and faultstring Y
        // give ATException("ExchangeError [X]", Y).
        if (!EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(response) && response.IndexOf("<s:Fault>") > -1) {
          ddx.CreateColumn(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SOAP_FAULT_ENVELOPE_XPATH + "/faultcode", "ResponseCode");
          ddx.CreateColumn(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SOAP_FAULT_ENVELOPE_XPATH + "/faultstring", "MessageText");

          configData.SetConfigurationType("");
          configData.EncodeDDX(ddx, EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SOAP_FAULT_ENVELOPE_XPATH, false);
          configData.AccessObject(response);
          EvdeFen.ODBC.RDE<EvdeFen.ODBC.MXR> rows = configData.EncodeRDE();

          ex = new EvdeFen.ODBC.ATException("ExchangeError [" + rows.GetRowAt(0).GetColumnData("ResponseCode") + "]", rows.GetRowAt(0).GetColumnData("MessageText"));
        }

        // Pass the error to the protocol to handle.
        EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SetProtocolInfo(protocolInfo, client, ex);
        // Every failure leaves oP as an ATGenericException wrapping the chosen exception.
        throw new EvdeFen.ODBC.ATGenericException(ex);
      }
    }

    /// <summary>
    /// Delegates to the virtual ProtocolDescription, so a derived class can change the catalogue.
    /// </summary>
    public string GetProtocolDescription() {
      return ProtocolDescription();
    }

    protected internal virtual string ProtocolDescription() {
      string ret = "<rsb:info desc='Updates the specified Item on an Exchange Instance.'>" +
          ListFolders.string_BaseInput(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.CONFIGDATA_EXCHANGE_VERSION_DEFAULT) +
          RemotingUtils.PER_CALL_INPUTS +
          "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
          "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
          "<input name=itemid                desc='The ID of the item to be updated.' />" +
          "<input name=itemchangekey         desc='The ChangeKey of the item to be updated.' />" +
          "<input name=savetofolder          desc='Boolean value to determine whether or not to save the item.'/>" +
          "<input name=saveditemfolder       desc='The folder where the item will be saved. Defaults to SentItems.'/>" +
          "<output name=ResponseClass        desc='The overall class of the response for the SendItem operation (Success/Warning/Error).'/>" +
          "<output name=ResponseCode         desc='A response code for the SendItem operation.'/>" +
          "<output name=MessageText          desc='Specific message text describing any errors or warning for the SendItem operation.'/>" +
          "</rsb:info>";

      return ret;
    }

    /// <summary>
    /// The soap:Header is part of this template, with {5} after RequestServerVersion, and {4}
    /// follows ItemIds so the saved-folder element comes after the item list inside m:SendItem.
    /// </summary>
    private static string SendItemRequestBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
	 	"<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n" +
	 	"               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n" +
	 	"               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n" +
	 	"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n" +
	 	"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\" >\r\n" +
	 	"  <soap:Header>\r\n" +
	 	"    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
	 	"{5}" +
	 	"  </soap:Header>\r\n" +
	 	"  <soap:Body>\r\n" +
	 	"    <m:SendItem SaveItemToFolder=\"{1}\">\r\n" +
	 	"      <m:ItemIds>\r\n" +
	 	"        <t:ItemId Id=\"{2}\" ChangeKey=\"{3}\" />\r\n" +
	 	"      </m:ItemIds>\r\n" +
	 	"{4}" +
	 	"    </m:SendItem>\r\n" +
	 	"  </soap:Body>\r\n" +
	 	"</soap:Envelope>";

    /// <summary>
    /// Wraps the folder element from FormatFolderIdExchangeMessageRequest and is used only when
    /// savetofolder resolves to true.
    /// </summary>
    private static string savedItemFolderIdNode = "      <m:SavedItemFolderId>\r\n" +
      "{0}" +
      "      </m:SavedItemFolderId>\r\n";
  }
}
