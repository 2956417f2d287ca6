/*
 * Lists the items of one mailbox folder with an Exchange Web Services FindItem request using
 * Shallow traversal and the AllProperties shape, then maps the UserConfiguration entries of the
 * reply to output columns. oP stores the RemotingProtocolInfo and picks the parent folder element
 * from the DistinguishedFolderId input. It fills the template read through the virtual
 * string_GetAllUserConfigurationsRequestBody property, posts it, and parses the reply with
 * ConfigurationData and a DDX column map. A reply without NoError becomes an ATException, a SOAP
 * Fault caught later replaces it, and every failure leaves as ATGenericException.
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
  /// Get a list of a user's UserConfiguration instances.
  /// </summary>
  class ListUserConfigurations : EvdeFen.ODBC.Ob {
  	/// <summary>
  	/// Shared root of the error and success columns; EncodeDDX is given "/" in both cases, so each
  	/// column carries this full path.
  	/// </summary>
  	private static string request_response_xpath = "/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage";
  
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

      // Runs before any input is read or any request is built, with the same info and client used
      // for the rest of the call.
      EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.PrepareDDXSchema(info, client);

      if (EvdeFen.ODBC.Internal.ATUtilities1.IsPINVOKEEnabled()) {
        EvdeFen.ODBC.Internal.ATUtilities1.AddConfigurationSettings(info, null);
        client.SetConfigurationSetting("UsePlatformHTTPClient=true");
      }

      // This single input holds either a distinguished folder name or a folder ID, and the branch
      // below decides which element it becomes.
      string folderId = protocolInfo.GetInputParameter("DistinguishedFolderId");

      string parentfolderxml;
      // A value contained in ListFolders.distinguished_folder_names becomes a
      // DistinguishedFolderId element and any other value a FolderId element; both escape the
      // value because it sits inside a double-quoted attribute.
      if (ListFolders.distinguished_folder_names.Contains(folderId) == false) {
        parentfolderxml = "<t:FolderId Id=\"" + System.Security.SecurityElement.Escape(folderId) + "\" />\r\n";
      }
      else {
        parentfolderxml = "<t:DistinguishedFolderId Id=\"" + System.Security.SecurityElement.Escape(folderId) + "\" />\r\n";
      }

      string soapHeader = EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.FormatSOAPHeader(protocolInfo.GetInputParameter("ImpersonationUser"), protocolInfo.GetInputParameter("ImpersonationType"));
      // Element 0, the parent folder element, fills {0} and element 1, the header text from
      // FormatSOAPHeader, fills {1}.
      string request = String.Format(string_GetAllUserConfigurationsRequestBody, new string[] {
        parentfolderxml,
        soapHeader });
      client.SetXMLtoPost(request);

      try {
        client.Post(client.GetURL());
        string response = EvdeFen.ODBC.Internal.ATUtilities1.GetDataToString(client.GetPostResponse());

        // Failure means the reply lacks the substring NoError anywhere; these columns read the
        // response code and paging details of the message element.
        if (response.IndexOf("NoError") < 0) {
          ddx.CreateColumn(request_response_xpath + "/ResponseCode", "ResponseCode");
          ddx.CreateColumn(request_response_xpath + "/DescriptiveLinkKey", "DescriptiveLinkKey");
          ddx.CreateColumn(request_response_xpath + "/TotalItemsInView", "TotalItemsInView");
          ddx.CreateColumn(request_response_xpath + "/IncludesLastItemInRange", "IncludesLastItemInRange");

          configData.SetConfigurationType("");
          configData.EncodeDDX(ddx, "/", false);
          configData.AccessObject(response);
          EvdeFen.ODBC.RDE<EvdeFen.ODBC.MXR> rows = configData.EncodeRDE();

          string errorCode = "ExchangeError [<code>]";
          string errorMessage = "";

          // Only the first parsed row is read. When AInStr on its DescriptiveLinkKey gives a value
          // above -1, that key fills both the code and the message, so key K gives
          // ATException("ExchangeError [K]", "K"); otherwise the code keeps its literal <code>
          // marker and the message is empty.
          EvdeFen.ODBC.MXR row = rows.GetRowAt(0);
          if (EvdeFen.ODBC.Internal.ATUtilities1.AInStr(row.GetColumnData("DescriptiveLinkKey")) > -1) {
            errorCode = errorCode.Replace("<code>", row.GetColumnData("DescriptiveLinkKey"));
            errorMessage = row.GetColumnData("DescriptiveLinkKey");
          }

          // Caught by the catch block below, which may replace it with a SOAP Fault exception
          // before wrapping it.
          throw new EvdeFen.ODBC.ATException(errorCode, errorMessage);
        }

        EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SetProtocolInfo(protocolInfo, client);

        // TotalItemsInView and IncludesLastItemInRange reuse the column names of the error map,
        // but here they are read from RootFolder attributes.
        ddx.CreateColumn(request_response_xpath + "/RootFolder", "RootFolder");
        ddx.CreateColumn(request_response_xpath + "/RootFolder@TotalItemsInView", "TotalItemsInView");
        ddx.CreateColumn(request_response_xpath + "/RootFolder@IncludesLastItemInRange", "IncludesLastItemInRange");

        // ItemName and Id come from attributes of UserConfigurationName and ItemId, next to the
        // element values themselves.
        ddx.CreateColumn(request_response_xpath + "/RootFolder/Items/UserConfiguration/UserConfigurationName", "UserConfigurationName");
        ddx.CreateColumn(request_response_xpath + "/RootFolder/Items/UserConfiguration/UserConfigurationName@Name", "ItemName");

        ddx.CreateColumn(request_response_xpath + "/RootFolder/Items/UserConfiguration/ItemId", "ItemId");
        ddx.CreateColumn(request_response_xpath + "/RootFolder/Items/UserConfiguration/ItemId@Id", "Id");
        ddx.CreateColumn(request_response_xpath + "/RootFolder/Items/UserConfiguration/ItemId@ChangeKey", "ChangeKey");

        // Parse response...
        configData.SetConfigurationType("ews");
        // The error branch cleared the configuration type but always ends in a throw, so this path
        // runs only on success and sets the type back to ews.
        configData.EncodeDDX(ddx, "/", false);
        configData.AccessObject(response);
        configData.SynthesizeResponse();
      }
      catch (Exception ex) {
        // ddx may already hold columns from the try block when the SOAP Fault columns are added.
        string response = EvdeFen.ODBC.Internal.ATUtilities1.GetDataToString(client.GetPostResponse());
        // Only a reply containing <s:Fault> overrides the exception; others, including the
        // ATException from the NoError check, keep their original exception.
        if (!EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(response) && response.IndexOf("<s:Fault>") > -1) {
          ddx.CreateColumn(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SOAP_FAULT_ENVELOPE_XPATH + "/faultcode", "ResponseCode");
          ddx.CreateColumn(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SOAP_FAULT_ENVELOPE_XPATH + "/faultstring", "MessageText");

          configData.SetConfigurationType("");
          configData.EncodeDDX(ddx, "/", false);
          configData.AccessObject(response);
          EvdeFen.ODBC.RDE<EvdeFen.ODBC.MXR> rows = configData.EncodeRDE();

          // Built from the first fault row: faultcode X and faultstring Y give
          // ATException("ExchangeError [X]", Y).
          ex = new EvdeFen.ODBC.ATException("ExchangeError [" + rows.GetRowAt(0).GetColumnData("ResponseCode") + "]", rows.GetRowAt(0).GetColumnData("MessageText"));
        }

        // Pass the error to the protocol to handle.
        EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SetProtocolInfo(protocolInfo, client, ex);
        // Every failure leaves oP as an ATGenericException wrapping the chosen exception.
        throw new EvdeFen.ODBC.ATGenericException(ex);
      }
    }

    /// <summary>
    /// The catalogue is built directly here, with no virtual hook in between.
    /// </summary>
    public string GetProtocolDescription() {
      string ret = "<rsb:info desc='Get a list of a user&apos;s UserConfiguration instances.'>" +
          EvdeFen.ODBC.Exchange.Remoting.ListFolders.string_BaseInput(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.CONFIGDATA_EXCHANGE_VERSION_DEFAULT) +
          RemotingUtils.PER_CALL_INPUTS +
          "<input name=user          desc='The user whose UserConfiguration listing to retreive.' def='me' />" +
  	      "<output name=UserConfigurationName desc='The name of the UserConfiguration instance.'/>" +
      	  "<output name=ItemId desc='The ID of the UserConfiguration instance.'/>" +
      	  "<output name=Id desc='The ID of the UserConfiguration instance (proxied of hierarchy).'/>" +
      	  "<output name=ChangeKey desc='The ChangeKey of the UserConfiguration instance (proxied of hierarchy).'/>" +
          "</rsb:info>";

      return ret;
    }

    /// <summary>
    /// Virtual, so a derived class can supply its own template; oP reads the template only through
    /// this property.
    /// </summary>
    protected internal virtual string string_GetAllUserConfigurationsRequestBody {
      get {
        return GetAllUserConfigurationsRequestBody;
      }
    }

    /// <summary>
    /// {0} receives the FolderId or DistinguishedFolderId element and {1} the header text from
    /// FormatSOAPHeader; both are inserted without further escaping.
    /// </summary>
    internal static string GetAllUserConfigurationsRequestBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" + 
	 	"<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" + 
	 	"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n" + 
	 	"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n" + 
  		"{1}" +
	 	"  <soap:Body>\r\n" + 
	 	"    <m:FindItem Traversal=\"Shallow\">\r\n" + 
	 	"      <m:ItemShape>\r\n" + 
	 	"        <t:BaseShape>AllProperties</t:BaseShape>\r\n" + 
	 	"      </m:ItemShape>\r\n" + 
	 	"      <m:ParentFolderIds>\r\n" + 
	 	"        {0}" +
	 	"      </m:ParentFolderIds>\r\n" + 
	 	"    </m:FindItem>\r\n" + 
	 	"  </soap:Body>\r\n" + 
	 	"</soap:Envelope>";

  }
}
