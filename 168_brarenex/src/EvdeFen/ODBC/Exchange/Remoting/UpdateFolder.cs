/*
 * Updates fields of one Exchange folder with an Exchange Web Services UpdateFolder request and
 * returns the folder's new Id and ChangeKey. oP stores the RemotingProtocolInfo and derives the
 * server version. GetFieldURIForRequest builds one SetFolderField per fieldname entry,
 * GetOperationAttributeForRequest supplies the ConflictResolution attribute, and oP posts the
 * filled template. The repeating inputs fieldname, fieldvalue, fieldotherxpath, fieldotherindex
 * and fieldotheruri are read at the same position, so entry i of each describes the same field. A
 * reply without NoError raises an ATException, a SOAP Fault replaces it in the catch block, and
 * every failure leaves as ATGenericException.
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
  /// Update a Folder in an Exchange Instance
  /// </summary>
  class UpdateFolder : EvdeFen.ODBC.Ob {
  
  	/// <summary>
  	/// Root of the error columns read when the reply lacks NoError; it is also the root passed to
  	/// EncodeDDX in that branch.
  	/// </summary>
  	private static string string_request_response_xml_xpath = ("/Envelope/Body/UpdateItemResponse/ResponseMessages/UpdateItemResponseMessage");

  	/// <summary>
  	/// {0} is filled with the plain Folder element name in oP.
  	/// </summary>
  	private static string string_itemid_xpath = "/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage/Folders/{0}/FolderId";
  
  	private static string[] string_update_unsupported_fields = new String[] {
  		"contacts:PhysicalAddress"
  	};

    /// <summary>
    /// Assigned at the start of oP and read again by GetFieldURIForRequest, so that method is only
    /// valid during an oP call.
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

      // foldername chooses, through GetNestedNodeForFolder, the node that starts every field path
      // in the request.
      string folderName = protocolInfo.GetInputParameter("foldername");
      string parentFolderName = protocolInfo.GetInputParameter("parentfoldername");
      string folderId = protocolInfo.GetInputParameter("folderid");
      string folderChangeKey = protocolInfo.GetInputParameter("folderchangekey");

      // Exchange_Online maps to the Office 365 default version, and any other platform value is
      // sent verbatim. A null platform throws NullReferenceException here, before the try block,
      // so it is not wrapped.
      string version = protocolInfo.GetInputParameter("platform")
      	.Equals("Exchange_Online") ? EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.CONFIGDATA_OFFICE365_VERSION_DEFAULT : protocolInfo.GetInputParameter("platform");

      string soapHeader = EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.FormatSOAPHeader(protocolInfo.GetInputParameter("ImpersonationUser"), protocolInfo.GetInputParameter("ImpersonationType"));

      // Generate the 'FieldURI' node.
      string fieldUris = GetFieldURIForRequest(folderName);
      // Generate the 'operation' attribute.
      string operation = GetOperationAttributeForRequest(folderName);

      // {0} is the version, {1} the operation attribute, {2} the folder ID, {3} the change key,
      // {4} the SetFolderField fragments and {5} the header. Only the version and IDs are escaped;
      // the fragments and header are inserted as built.
      string request = String.Format(UpdateFolderRequestBody, new string[] {
        System.Security.SecurityElement.Escape(version),
        operation,
        System.Security.SecurityElement.Escape(folderId),
        System.Security.SecurityElement.Escape(folderChangeKey),
        fieldUris,
        soapHeader });
      client.SetXMLtoPost(request);

      try {
        client.Post(client.GetURL());
        
        string response = EvdeFen.ODBC.Internal.ATUtilities1.GetDataToString(client.GetPostResponse());
        
        // Any reply lacking the substring NoError anywhere is treated as a failure.
        if (response.IndexOf("NoError") < 0) {
          ddx.CreateColumn(string_request_response_xml_xpath + "/ResponseCode", "ResponseCode");
          ddx.CreateColumn(string_request_response_xml_xpath + "/MessageText", "MessageText");

          configData.SetConfigurationType("");
          configData.EncodeDDX(ddx, string_request_response_xml_xpath, false);
          configData.AccessObject(response);
          EvdeFen.ODBC.RDE<EvdeFen.ODBC.MXR> rows = configData.EncodeRDE();

          // Uses the first parsed row: code X and text Y give ATException("ExchangeError [X]", Y).
          // The catch block below catches this throw and wraps it.
          throw new EvdeFen.ODBC.ATException("ExchangeError [" + rows.GetRowAt(0).GetColumnData("ResponseCode") + "]", rows.GetRowAt(0).GetColumnData("MessageText"));
        }

        // The two-argument form runs only after the NoError check has passed; the catch block
        // passes the exception instead.
        EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SetProtocolInfo(protocolInfo, client);

        // The formatted path uses the plain Folder element as its path step.
        string itemIdXPath = String.Format(string_itemid_xpath, new string[] {
          "Folder" });
        // Both outputs read attributes of the FolderId element, whose path is
        // .../Folders/Folder/FolderId after formatting.
        ddx.CreateColumn(itemIdXPath + "@Id", "ItemId");
        ddx.CreateColumn(itemIdXPath + "@ChangeKey", "ChangeKey");

        // Parse response...
        configData.EncodeDDX(ddx, itemIdXPath, false);
        // The map rooted at itemIdXPath is registered before the reply is loaded, and
        // SynthesizeResponse runs last on both.
        configData.AccessObject(response);
        configData.SynthesizeResponse();
      }
      catch (Exception ex) {
        // The reply is read again for SOAP Fault parsing; ddx may already hold columns from the
        // try block.
        String response = EvdeFen.ODBC.Internal.ATUtilities1.GetDataToString(client.GetPostResponse());
        // Only a reply containing <s:Fault> replaces the exception, including the ATException from
        // the NoError check; other failures keep their exception.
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
        // Every failure leaves oP as an ATGenericException wrapping the chosen exception.
        throw new EvdeFen.ODBC.ATGenericException(ex);
      }
    }

    // Generate the 'FieldURI' node for the XML request schema documents.
    private string GetFieldURIForRequest(string folderName) {
      // All SetFolderField fragments go into one XmlFragmentManager, and its ToString becomes slot
      // {4} of the request.
      EvdeFen.ODBC.XmlFragmentManager xfm = new EvdeFen.ODBC.XmlFragmentManager();
      xfm.SetLiteral(false);

      // Computed once and reused as the base path of every field.
      string folderNode = EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.GetNestedNodeForFolder(folderName);
      int i = 0;
      // The fieldname count sets the loop length, and the other repeating inputs are read at the
      // same position i. With no fieldname entries the loop is skipped and the Updates element
      // stays empty.
      while (i < protocolInfo.GetRepeatingParameterCount("fieldname")) {
        // Each field's fragments stay under their own SetFolderField[i]: i = 2 gives
        // "t:SetFolderField[2]".
        string index = string.Concat(new object[] {
          "t:SetFolderField[", 
					i, 
					"]"
        });
        string s_1 = "";
        string s_2 = "";
        string chk_index = protocolInfo.GetRepeatingParameterByPosition("fieldotherindex", i);
        string xpath = protocolInfo.GetRepeatingParameterByPosition("fieldotherxpath", i);
        string chk_uri = protocolInfo.GetRepeatingParameterByPosition("fieldotheruri", i);
        string chk_val = protocolInfo.GetRepeatingParameterByPosition("fieldvalue", i);
        string chk_name = protocolInfo.GetRepeatingParameterByPosition("fieldname", i);
        // Names found in UPDATE_UNSUPPORTED_FIELDS add no fragments, but i still advances, so
        // positions stay aligned with the other inputs.
        if (EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.UPDATE_UNSUPPORTED_FIELDS.IndexOf(chk_name) < 0) {
          // Without an index the field is named by a plain FieldURI. With an index it uses
          // IndexedFieldURI carrying both the URI and the FieldIndex.
          if (EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(chk_index) == true) {
            s_1 = index + "/t:FieldURI@FieldURI";
            xfm.AddFragmentToDocument(s_1, chk_uri);
          }
          else {
            s_1 = index + "/t:IndexedFieldURI@FieldURI";
            xfm.AddFragmentToDocument(s_1, chk_uri);
            s_1 = index + "/t:IndexedFieldURI@FieldIndex";
            xfm.AddFragmentToDocument(s_1, chk_index);
          }
          // By default the value path is the folder node. Names containing _Aggregate add
          // themselves as a child step, so node N and name A_Aggregate give
          // "t:SetFolderField[0]/N/A_Aggregate".
          s_1 = index + "/" + folderNode;
          if (chk_name.IndexOf("_Aggregate") > -1) {
            s_1 = s_1 + "/" + chk_name;
          }
          // A non-empty fieldotherxpath replaces the whole path built above, including any
          // _Aggregate step, with the result of SplitPathByKeyContext.
          if (EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(xpath) == false) {
            s_1 = index + "/" + EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.SplitPathByKeyContext(folderNode, xpath, chk_index);
          }
          // A trailing "/" is removed.
          if (s_1.EndsWith("/")) {
            // "t:SetFolderField[0]/N/" becomes "t:SetFolderField[0]/N".
            s_1 = EvdeFen.ODBC.Internal.StringFunctions.Strings_Left(s_1, s_1.Length - 1);
          }
          // Every "/" gains the t: prefix. index already carries its prefix and has no leading
          // slash, so "t:SetFolderField[0]/N/A" becomes "t:SetFolderField[0]/t:N/t:A".
          s_1 = this.AddPrefixToEffectiveXPath("t", folderNode, s_1);
          // Only one marker kind is resolved per field, checked in the order {key}, {rec_type},
          // {rec_dur}. For {key}, s_2 is cut from s_1 by Strings_Mid up to the marker's position,
          // and the marker is then removed from s_1.
          if (s_1.IndexOf("{key}") > -1) {
            s_2 = EvdeFen.ODBC.Internal.StringFunctions.Strings_Mid(s_1, 0, s_1.IndexOf("{key}"));
            s_1 = s_1.Replace("{key}", "");
          }
          else if (s_1.IndexOf("{rec_type}") > -1) {
            s_1 = s_1.Replace("{rec_type}", EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.RecurringType());
          }
          else if (s_1.IndexOf("{rec_dur}") > -1) {
            s_1 = s_1.Replace("{rec_dur}", EvdeFen.ODBC.Exchange.Remoting.RemotingUtils.RecurringDuration());
          }
          // The field value is written at the final path, after markers are handled.
          xfm.AddFragmentToDocument(s_1, chk_val);
          // With an index, the Key attribute goes on the element that preceded {key} when there
          // was one, and otherwise on the value element itself.
          if (EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(chk_index) == false) {
            if (EvdeFen.ODBC.Internal.ATUtilities1.IsNullOrEmpty(s_2) == false) {
              xfm.AddFragmentToDocument(s_2 + "@Key", chk_index);
            }
            else {
              xfm.AddFragmentToDocument(s_1 + "@Key", chk_index);
            }
          }
        }
        // Advances for skipped fields too, keeping every repeating input on the same position.
        i++;
      }
      return xfm.ToString();
    }

    // Add a node name prefix to the XPath.
    private string AddPrefixToEffectiveXPath(string prefix, string node, string xpath) {
      // Replaces every slash, so "a/b/c" becomes "a/t:b/t:c"; the node argument does not change
      // the result.
      string ret = xpath.Replace("/", "/" + prefix + ":");
      return ret;
    }

    // Generate the 'operation' attribute for the XML request schema documents.
    private string GetOperationAttributeForRequest(string folderName) {
      // Returns ConflictResolution="AlwaysOverwrite" for every folder name; the template places it
      // inside the m:UpdateFolder start tag.
      string ret1 = "ConflictResolution=\"AlwaysOverwrite\"";
      string ret2 = ret1;
      return ret2;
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
          "<input name=folderid                desc='The ID of the item to be updated.' />" +
          "<input name=folderchangekey         desc='The ChangeKey of the item to be updated.' />" +
          "<input name=foldername            desc='The folder where the item to be updated is contained.'/>" +
          "<input name=platform              desc='The Exchange platform to use for the request.'/>" +
          "<input name=fieldname#            desc='The names of the columns to be updated.'/>" +
          "<input name=fieldvalue#           desc='The value of the columns to be updated.'/>" +
          "<input name=fieldotherxpath#      desc='The XPath of the column for the request/response.'/>" +
          "<input name=fieldotherindex#      desc='The index used to distinguished IndexedFields.'/>" +
          "<input name=fielduri#             desc='The Exchange-specific URI for the column.'/>" +
          "<output name=folderid               desc='The ID of the item.' />" +
          "<output name=folderchangekey        desc='The ChangeKey of the item.' />" +
          "<output name=*                    desc='Entities may be returned with many values.'/>" +
          "</rsb:info>";

      return ret;
    }

    // Request and response xml schema
    private static string UpdateFolderRequestBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
      "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n" +
      "               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n" +
      "               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
      "               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n" +
      "               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n" +
      "  <soap:Header>\r\n" +
      "    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
      "{5}" +
      "  </soap:Header>\r\n" +
				"  <soap:Body>\r\n" +
				"    <m:UpdateFolder {1}>\r\n" +
				"      <m:FolderChanges>\r\n" +
				"        <t:FolderChange>\r\n" +
				"          <t:FolderId Id=\"{2}\" ChangeKey=\"{3}\"/>\r\n" +
				"          <t:Updates>\r\n" +
				"{4}" +
				"          </t:Updates>\r\n" +
				"        </t:FolderChange>\r\n" +
				"      </m:FolderChanges>\r\n" +
				"    </m:UpdateFolder>\r\n" +
				"  </soap:Body>\r\n" +
				"</soap:Envelope>\r\n";

  }
}
