/*
 * Builds an Exchange Web Services GetUserOofSettingsRequest for one mailbox, posts it with
 * SoapClient, and maps the OofSettings element of the reply to output columns through
 * ConfigurationData and a DDX column map. oP is the only operation method. It stores the
 * RemotingProtocolInfo in a field and reads every input from it, so the request, the parse and the
 * error report all use the same info object. A reply without the text NoError is parsed for a
 * fault or response code and raised as an ATException. The catch block reports any failure through
 * RemotingUtils.SetProtocolInfo and rethrows it as an ATGenericException.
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
  /// Get the OofSetting object for a certain user.
  /// </summary>
  class GetUserOofSettings : EvdeFen.ODBC.Ob {
  
  	/// <summary>
  	/// Root for all six success columns; it is also passed as the root to EncodeDDX, so every
  	/// success column path starts with it.
  	/// </summary>
  	private static string request_response_xpath = "/Envelope/Body/GetUserOofSettingsResponse/OofSettings";
  	
    /// <summary>
    /// Assigned at the start of oP and read by every later step of the same call, so an instance
    /// holds only the info from its latest call.
    /// </summary>
    private EvdeFen.ODBC.Exchange.RemotingProtocolInfo protocolInfo;
    /// <summary>
    /// Fetches the out-of-office settings for the mailbox named by OofUser or user and maps state,
    /// audience, duration and both reply messages into one row.
    /// </summary>
    public void oP(EvdeFen.ODBC.Exchange.RemotingProtocolInfo info) {
      protocolInfo = info;

      // Each call starts with a new client, parser and column map; the column map is shared by the
      // try and catch blocks below.
      EvdeFen.ODBC.SoapClient client = new EvdeFen.ODBC.SoapClient();
      EvdeFen.ODBC.ConfigurationData configData = new EvdeFen.ODBC.ConfigurationData(info);
      configData.SetConfigurationType("ews");
      EvdeFen.ODBC.DDX ddx = new EvdeFen.ODBC.DDX();

      EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.PrepareDDXSchema(info, client);

      // With platform invoke enabled, settings from info are applied and the client is switched to
      // the platform HTTP client, all before the request is built or posted.
      if (EvdeFen.ODBC.Internal.ATUtilities1.IsPINVOKEEnabled()) {
        EvdeFen.ODBC.Internal.ATUtilities1.AddConfigurationSettings(info, null);
        client.SetConfigurationSetting("UsePlatformHTTPClient=true");
      }

      // OofUser takes priority; the generic user input is read only when OofUser is null or empty,
      // so OofUser "" with user X posts the request for X.
      string oofUser = protocolInfo.GetInputParameter("OofUser");
      if (EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(oofUser)) {
        oofUser = protocolInfo.GetInputParameter("user");
      }
      // Only the inner header content comes from FormatSOAPHeader, so it is wrapped in soap:Header
      // lines here before it fills slot {1} of the template.
      string soapHeader = "  <soap:Header>\r\n" + 
      		 EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.FormatSOAPHeader(protocolInfo.GetInputParameter("ImpersonationUser"), protocolInfo.GetInputParameter("ImpersonationType")) +
      		 "  </soap:Header>\r\n";
      // The string array binds as String.Format's params array, so element 0, the escaped mailbox
      // address, fills {0} and the header fills {1}; Escape turns characters such as < and & into
      // entities inside the Address element.
      string request = String.Format(oofRequestBody, new string[] {
        System.Security.SecurityElement.Escape(oofUser),
        soapHeader });
      client.SetXMLtoPost(request);

      try {
        client.Post(client.GetURL());
        string response = EvdeFen.ODBC.Internal.ATUtilities1.GetDataToString(client.GetPostResponse());

        // Any reply lacking the substring NoError anywhere is treated as a failure and parsed for
        // error details instead of settings.
        if (response.IndexOf("NoError") < 0) {
          // These columns use absolute paths from the envelope, so the configuration type is
          // cleared and EncodeDDX gets "/" as its root.
          ddx.CreateColumn("/Envelope/Body/Fault/detail/ErrorCode", "FaultCode");
          ddx.CreateColumn("/Envelope/Body/Fault/faultstring", "FaultString");
          
      	  ddx.CreateColumn("/Envelope/Body/GetUserOofSettingsResponse/ResponseMessage/ResponseCode", "ResponseCode");
      	  ddx.CreateColumn("/Envelope/Body/GetUserOofSettingsResponse/ResponseMessage/MessageText", "MessageText");
      
          configData.SetConfigurationType("");
          configData.EncodeDDX(ddx, "/", false);
          configData.AccessObject(response);
          EvdeFen.ODBC.RDE<EvdeFen.ODBC.MXR> rows = configData.EncodeRDE();

          string errorCode = "ExchangeError [<code>]";
          string errorMessage = "";

          // Only the first parsed row is read. A fault code wins over a response code, and with
          // neither the code keeps its literal <code> marker and the message stays empty;
          // FaultCode X gives "ExchangeError [X]" with FaultString as the message.
          EvdeFen.ODBC.MXR row = rows.GetRowAt(0);
          if (EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(row.GetColumnData("FaultCode")) == false) {
            errorCode = errorCode.Replace("<code>", row.GetColumnData("FaultCode"));
            errorMessage = row.GetColumnData("FaultString");
          }
          else if (EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(row.GetColumnData("ResponseCode")) == false) {
            errorCode = errorCode.Replace("<code>", row.GetColumnData("ResponseCode"));
            errorMessage = row.GetColumnData("MessageText");
          }

          // Thrown inside the try block, so the catch block below still handles it and wraps it
          // before it reaches the caller.
          throw new EvdeFen.ODBC.ATException(errorCode, errorMessage);
        }

        // The two-argument form runs only after the NoError check has passed; the catch block uses
        // the three-argument form that carries the exception.
        EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SetProtocolInfo(protocolInfo, client);

        ddx.CreateColumn(request_response_xpath + "/OofState", "OofState");
        ddx.CreateColumn(request_response_xpath + "/ExternalAudience", "ExternalAudience");
        ddx.CreateColumn(request_response_xpath + "/Duration/StartTime", "StartTime");
        ddx.CreateColumn(request_response_xpath + "/Duration/EndTime", "EndTime");
        ddx.CreateColumn(request_response_xpath + "/InternalReply/Message", "InternalReply");
        ddx.CreateColumn(request_response_xpath + "/ExternalReply/Message", "ExternalReply");

        // The map is registered under the settings root first, then the reply is loaded, and
        // SynthesizeResponse runs last on both.
        configData.EncodeDDX(ddx, request_response_xpath, false);
        configData.AccessObject(response);
        configData.SynthesizeResponse();
      }
      catch (Exception ex) {
        // The reply is read again because the try block's local is out of scope here; ddx may
        // already hold columns added inside the try block.
        string response = EvdeFen.ODBC.Internal.ATUtilities1.GetDataToString(client.GetPostResponse());
        // Only a reply containing <s:Fault> replaces the caught exception. Any other failure,
        // including the ATException thrown above, keeps its original exception.
        if (!EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(response) && response.IndexOf("<s:Fault>") > -1) {
          ddx.CreateColumn(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SOAP_FAULT_ENVELOPE_XPATH + "/faultcode", "ResponseCode");
          ddx.CreateColumn(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SOAP_FAULT_ENVELOPE_XPATH + "/faultstring", "MessageText");

          configData.SetConfigurationType("");
          configData.EncodeDDX(ddx, EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SOAP_FAULT_ENVELOPE_XPATH, false);
          configData.AccessObject(response);
          EvdeFen.ODBC.RDE<EvdeFen.ODBC.MXR> rows = configData.EncodeRDE();

          // Built from the first fault row: faultcode X and faultstring Y give
          // ATException("ExchangeError [X]", Y).
          ex = new EvdeFen.ODBC.ATException("ExchangeError [" + rows.GetRowAt(0).GetColumnData("ResponseCode") + "]", rows.GetRowAt(0).GetColumnData("MessageText"));
        }

        // Pass the error to the protocol to handle.
        EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SetProtocolInfo(protocolInfo, client, ex);
        // Every failure leaves oP as an ATGenericException that wraps the chosen exception.
        throw new EvdeFen.ODBC.ATGenericException(ex);
      }
    }

    /// <summary>
    /// Delegates to the virtual ProtocolDescription, so a derived class can change the catalogue
    /// without changing this public entry point.
    /// </summary>
    public string GetProtocolDescription() {
      return ProtocolDescription();
    }

    protected internal virtual string ProtocolDescription() {
      // Base inputs use the default Exchange version and the per-call inputs are shared with the
      // other operations; the outputs name the six columns that oP maps.
      string ret = "<rsb:info desc='Updates the specified Item on an Exchange Instance.'>" +
          ListFolders.string_BaseInput(EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.CONFIGDATA_EXCHANGE_VERSION_DEFAULT) +
          RemotingUtils.PER_CALL_INPUTS +
          "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
          "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
          "<input  name=user              desc='The email address of the user whose OOF settings to retreive.' />" +
          "<output name=OofState          desc='The user&apos;s Out of Office (OOF) state. (Disabled or Enabled or Scheduled)' />" +
          "<output name=ExternalAudience  desc='The value that determines to whom external Out of Office (OOF) messages are sent. (None or Known or All)' />" +
          "<output name=StartTime         desc='Represents the start of the time span set with an OOF status.' />" +
          "<output name=EndTime           desc='Represents the end of the time span set with an OOF status.' />" +
          "<output name=InternalReply     desc='The out of office (OOF) response sent to other users in the user&apos;s domain or trusted domains.' />" +
          "<output name=ExternalReply     desc='The out of office (OOF) response that is sent to addresses outside the recipient&apos;s domain or trusted domains.' />" +
          "</rsb:info>";
      return ret;
    }

    /// <summary>
    /// {0} is the escaped mailbox address and {1} the complete soap:Header block, which sits
    /// between the Envelope start tag and the Body.
    /// </summary>
    private static string oofRequestBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
	 	"<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n" +
	 	"               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n" +
	 	"               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
	 	"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n" +
	 	"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n" +
    	"{1}" +
	 	"  <soap:Body>\r\n" +
	 	"    <m:GetUserOofSettingsRequest>\r\n" +
	 	"      <t:Mailbox>\r\n" +
	 	"        <t:Address>{0}</t:Address>\r\n" +
	 	"      </t:Mailbox>\r\n" +
	 	"    </m:GetUserOofSettingsRequest>\r\n" +
	 	"  </soap:Body>\r\n" +
	 	"</soap:Envelope>";

  }
}
