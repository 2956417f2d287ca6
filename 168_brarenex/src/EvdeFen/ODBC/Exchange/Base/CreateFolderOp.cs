/*
 * Creates an Exchange folder by posting a SOAP CreateFolder request over EWS, then writes the new
 * folder's Id and ChangeKey as output columns. Exec reads every input from the provider and keeps
 * it in prov, so CreateFolderStanza can read the field lists. It configures the HTTP client
 * through EwsHelper, resolves the parent folder, builds the folder XML and fills the soapRequest
 * template. A response without NoError, or a SOAP fault found after a failed post, is parsed
 * through an XmlRecordset into ResponseCode and MessageText and raised as ExchangeError. Errors
 * inside the post-and-parse block are logged and rethrown wrapped in a ProviderException.
 */
using System;
using System.Data;
using System.Text;

namespace EvdeFen.ODBC.Exchange.Base
{
    /// <summary>
    /// An operation that creates a folder on Exchange. Operates over
    /// web services.
    /// </summary>
    internal class CreateFolderOp : Operation
    {
		#region member fields
		/// <summary>
		/// Assigned at the start of Exec and read by CreateFolderStanza, so the stanza can only be
		/// built after Exec has set it.
		/// </summary>
		private IProvider prov;
		#endregion
		#region Operation overrides
       
        public void Exec(IProvider provIn)
        {
        	
			this.prov = provIn;
			
			EwsHttpClient webServRef = new EwsHttpClient();

			XmlRecordset recordset = new XmlRecordset(this.prov);

			TempOutputSchema tempOutput = new TempOutputSchema();

			EwsHelper.SetCredentials(this.prov, webServRef);

			// The platform client is configured from provider settings and the EWS client is
			// switched to it only when Utilities reports it is in use.
			if (Utilities.UsePlatformHttpClient())
			{
				Utilities.ConfigurePlatformHttpClient(this.prov, null);
				webServRef.Config("UsePlatformHTTPClient=true");
			}

			string folderName = this.prov.GetValue("foldername");
			string parentFolderName = this.prov.GetValue("parentfoldername");
			string parentFolderId = this.prov.GetValue("parentfolderid");

			string parentFolder = "";
			// parentfolderid takes precedence over parentfoldername. Ids are emitted verbatim as
			// FolderId elements. A name is lowercased and kept only if listed in vsAllFolders, so
			// "Inbox,Foo" yields a single DistinguishedFolderId for inbox. With neither input set,
			// the ExchangeError is thrown before any request and is not wrapped in
			// ProviderException.
			if (!Utilities.IsNullOrWhitespaceCustom(parentFolderId))
			{
				parentFolder = EwsHelper.BuildFolderList(parentFolderId, false);
			}
			else if (!Utilities.IsNullOrWhitespaceCustom(parentFolderName))
			{
				parentFolder = EwsHelper.BuildFolderList(parentFolderName.ToLower(), true);
			}
			else
			{
				throw new ExchangeError("ExchangeError", "ParentFolderName must be specified to create a new folder.");
			}

			// "Exchange_Online" becomes Exchange2013_SP1; any other platform string is sent
			// verbatim as RequestServerVersion.
			string providerVersion = this.prov.GetValue("platform").Equals("Exchange_Online") ? EwsHelper.vsProvidersToVersionTable : this.prov.GetValue("platform");
			
			// Evaluates to an empty string when ImpersonationUser is blank, so the SOAP header
			// then carries only the version element.
			string impersonationStanza = 
				EwsHelper.GetImpersonationStanza(this.prov.GetValue("ImpersonationUser"), this.prov.GetValue("ImpersonationType"));
			
			// The same stanza text is placed both in the request body and in the XPath used to
			// read the response.
			string folderStanza = this.CreateFolderStanza(folderName);
			
			// Template slots: {0} server version, {1} extra CreateFolder attributes (passed
			// empty), {2} parent folder ids, {3} folder XML, {4} impersonation header.
			webServRef.SetPostData(
				String.Format(soapRequest
					, providerVersion 
					, "" 
					, parentFolder 
					, folderStanza
					, impersonationStanza
					));

			string output;
			RecordList<Record> result;
			try
			{
				webServRef.Post(webServRef.GetUrl());

				output = Utilities.GetNormalizedOutput(webServRef.GetTransferredData());

				// Any response text lacking "NoError" counts as a failure, and only the first
				// parsed record's code and message are reported. The throw lands in the catch
				// below, which logs it and wraps it.
				if (output.IndexOf("NoError") < 0)
				{
					tempOutput.SetColumnField(prop_pXP + @"/ResponseCode", "ResponseCode");
					tempOutput.SetColumnField(prop_pXP + @"/MessageText", "MessageText");
					recordset.SetFilter("");
					recordset.SetOutputSchema(tempOutput, prop_pXP, false);
					recordset.LoadData(output);

					result = recordset.GetRecords();
					throw new ExchangeError("ExchangeError [" + result.Get(0).GetString("ResponseCode") + "]"
							, result.Get(0).GetString("MessageText"));
				}
				
				// The success path is logged only after the NoError check; failures are logged in
				// the catch together with their exception.
				EwsHelper.LogRequestResponse(this.prov, webServRef);

				string outputXpath = String.Format(prop_outFolderDefPath, folderStanza);
				
				// The Id and ChangeKey attributes of the created folder element become the
				// FolderId and ChangeKey output columns.
				tempOutput.SetColumnField(outputXpath + @"@Id","FolderId");
				tempOutput.SetColumnField(outputXpath + @"@ChangeKey","ChangeKey");
                recordset.SetOutputSchema(tempOutput, outputXpath, false);
				recordset.LoadData(output);
				
                recordset.WriteOutput();
			} 
			catch (Exception e)
			{
				// The response is re-read after the failure. When it holds a SOAP fault, e is
				// replaced by an ExchangeError built from faultcode and faultstring; otherwise the
				// original exception is kept.
				output = Utilities.GetNormalizedOutput(webServRef.GetTransferredData());

				if (!Utilities.IsNullOrWhitespaceCustom(output)
						&& output.IndexOf("<s:Fault>") > -1)
				{
					tempOutput.SetColumnField(EwsHelper.XPathFault + @"/faultcode","ResponseCode");
					tempOutput.SetColumnField(EwsHelper.XPathFault + @"/faultstring","MessageText");
					recordset.SetFilter("");
					recordset.SetOutputSchema(tempOutput, EwsHelper.XPathFault, false);
					recordset.LoadData(output);

					result = recordset.GetRecords();
					e = new ExchangeError("ExchangeError [" + result.Get(0).GetString("ResponseCode") + "]"
							, result.Get(0).GetString("MessageText"));
				}

				EwsHelper.LogRequestResponse(this.prov, webServRef, e);
				throw new ProviderException(e);
			}
        }

		
		/// <summary>
		/// Builds one XML node per fieldname index. For example, foldername "inbox" gives record
		/// type Message, and fieldname "DisplayName" becomes path "t:Message/t:DisplayName" holding
		/// fieldvalue. A name ending in "_Aggregate" keeps only the record type, so its value goes
		/// on the type element itself. A non-blank fieldotherxpath replaces the computed path.
		/// </summary>
		private string CreateFolderStanza(string folderName)
		{
			XmlPathBuilder folderXml = new XmlPathBuilder();
			folderXml.SetPrettyPrint(false);
			String recordsetType = EwsHelper.GetRecordsetItemType(folderName);

			for (int x = 0; x < this.prov.GetValueCount("fieldname"); ++x)
			{
				string field = this.prov.GetValues("fieldname", x).Replace("_Aggregate", "");
				string otherXPath = this.prov.GetValues("fieldotherxpath", x);
				string otherIndex = this.prov.GetValues("fieldotherindex", x);

				// The test is a substring search in "Recurrence_Type,Recurrence_Duration", so
				// those two names and any other name found inside that text are skipped.
				if (EwsHelper.vsMiscFields.IndexOf(field) >= 0)
				{
					continue;
				}

				string fieldPath = recordsetType;
				if (this.prov.GetValues("fieldname", x).IndexOf("_Aggregate") < 0)
					fieldPath = fieldPath + "/" + field;

				if (!Utilities.IsNullOrWhitespaceCustom(otherXPath))
					fieldPath = EwsHelper.TrimFieldName(recordsetType, otherXPath, otherIndex);

				// The trailing slash is dropped so AddNamespacePrefix does not end the path with a
				// bare "t:".
				if (fieldPath.EndsWith("/"))
					fieldPath = fieldPath.Substring(0, fieldPath.Length - 1);

				fieldPath = this.AddNamespacePrefix("t", recordsetType, fieldPath);

				// These placeholders need the static recurrence values to be set beforehand;
				// otherwise the getters throw ExchangeError.
				if (fieldPath.IndexOf("{rec_type}") > -1)
					fieldPath = fieldPath.Replace("{rec_type}", EwsHelper.GetRecurrenceType());

				if (fieldPath.IndexOf("{rec_dur}") > -1)
					fieldPath = fieldPath.Replace("{rec_dur}", EwsHelper.GetRecurrenceDuration());

				// "{key}" is stripped from the value path. When fieldotherindex is set, a Key
				// attribute is added at the position of "{key}", or at the end of the path. For
				// example, "t:Contact/t:EmailAddresses/t:Entry{key}" with index "EmailAddress1"
				// yields the value at ".../t:Entry" and "@Key" = EmailAddress1.
				folderXml.Add(fieldPath.Replace("{key}", ""), this.prov.GetValues("fieldvalue", x));

				if (!Utilities.IsNullOrWhitespaceCustom(otherIndex))
				{
					if (fieldPath.IndexOf("{key}") > -1)
						folderXml.Add(fieldPath.Substring(0, fieldPath.IndexOf("{key}")) + "@Key", otherIndex);
					else
						folderXml.Add(fieldPath + "@Key", otherIndex);
				}
			}

			return folderXml.ToString();
        }

		/// <summary>
		/// Prefixes every path segment, e.g. "Message/Subject" with "t" becomes
		/// "t:Message/t:Subject".
		/// </summary>
		private string AddNamespacePrefix(string prefix, string recordsetType, string path)
		{
			return prefix + ":" + path.Replace("/", "/" + prefix + ":");
		}

		/// <summary>
		/// Uses case-sensitive matches: null, "contacts" or "tasks" get no attribute, "calendar"
		/// gets SendMeetingInvitations, and every other name gets MessageDisposition.
		/// </summary>
		private string AppendSendStatus(string parentFolderName)
		{
			string saveOnly = " MessageDisposition=\"SaveOnly\"";
			string sendToNone = " SendMeetingInvitations=\"SendToNone\"";

			if (parentFolderName == null
					|| parentFolderName.Equals("contacts")
					|| parentFolderName.Equals("tasks"))
				return "";
			else if (parentFolderName.Equals("calendar"))
				return sendToNone;
			else
				return saveOnly;
		}

		public string GetInputXml()
		{
			return GetInfo();
		}

		/// <summary>
		/// Virtual, so a derived operation can replace the input/output description that
		/// GetInputXml returns.
		/// </summary>
		protected internal virtual string GetInfo()
		{
			return "<rsb:info desc='Finds the specified Items on an Exchange Instance.'>" +
				InfoHelper.GetCommonInputs(EwsHelper.ServiceName) +
				EwsHelper.XmlConnection +
				"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
				"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
				"<input name=foldername          desc='The folder to insert the item(s) into.'/>" +
				"<input name=fieldname#          desc='The name of the field(s) being inserted.'/>" +
				"<input name=fieldotherxpath#    desc='The XPath for the field(s), specific to the request/response.'/>" +
				"<input name=fieldvalue#         desc='The value of the field(s) being inserted.' />" +
				"<output name=itemid             desc='The ID of the item.' />" +
				"<output name=itemchangekey      desc='The ChangeKey of the item.' />" +
				"<output name=*                    desc='Entities may be returned with many values.'/>" +
				"</rsb:info>";
		}

        /// <summary>
        /// Base XPath of the response message; the error path reads ResponseCode and MessageText
        /// beneath it.
        /// </summary>
        private static string prop_pXP = @"/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage";
        private static string prop_outFolderDefPath = prop_pXP + @"/Folders/{0}/Folderd";
        private static string prop_cFS = @"/Envelope/Body/CreateFolder";
        /// <summary>
        /// Slot {4} sits just before the closing Header tag, so an impersonation stanza must supply
        /// its own trailing line break, as EwsHelper's stanza does.
        /// </summary>
        private static string soapRequest =  "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" +
									  "\r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"" +
									  "\r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"" +
									  "\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" +
									  "\r\n               xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">" +
									  "\r\n  <soap:Header>" +
									  "\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
									  "{4}  </soap:Header>\r\n" +
									  "  <soap:Body>\r\n" +
									  "    <CreateFolder {1} >\r\n" +
									  "      <ParentFolderId>\r\n" +
									  "{2}      </ParentFolderId>\r\n" +
									  "      <Folders>\r\n        {3}" +
									  "\r\n      </Folders>" +
									  "\r\n    </CreateFolder>" +
									  "\r\n  </soap:Body>" +
									  "\r\n</soap:Envelope>";
		#endregion
    }
}
