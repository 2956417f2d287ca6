/*
 * Updates fields of one folder, named by folderid and folderchangekey, with an UpdateFolder SOAP
 * request. BuildFieldUpdates turns the indexed fieldname and fieldvalue inputs into SetFolderField
 * elements through a Px writer, and GetUpdateOptions supplies the conflict attribute. After
 * posting, a reply without the text NoError is read for its code and message and thrown as an
 * ExchangeError kU. Otherwise the folder's new id and change key are mapped into rows. In finally,
 * @affectedrows is set to 1 and evb.Ji runs whether or not the update succeeded.
 */
using System;
using System.Net.Mail;
using System.Security;
using ceo230;
using CDS;

namespace ceo230G {
	sealed class lSw :
		lem,
		Sw {
		public void EY(dSv dataSource) {

			this.evb = dataSource;
			Pm parser = new Pm(dataSource);
			parser.l("ews");
			llb columns = new llb();
			
			this.R();

			if(qd.O()) {
				qd.bq(dataSource, null);
				this.r.yO("UsePlatformHTTPClient=true");
			}

			// Read Parameters
			string folderName;
			string parentFolderName;
			string folderId;
			string folderChangeKey;
			string ceoVersion;
			string impersonationXML;
			folderName = this.evb.oJ("foldername");
			parentFolderName = this.evb.oJ("parentfoldername");
			folderId = this.evb.oJ("folderid");
			folderChangeKey = this.evb.oJ("folderchangekey");
			{
				string platform = this.evb.oJ("platform");
				if (platform.Equals("Exchange_Online")) {
					ceoVersion = "Exchange2013_SP1";
				} else {
					ceoVersion = this.evb.oJ("platform");
				}
			}
			// The text from ir fills placeholder {5} inside soap:Header.
			impersonationXML = this.ir(this.evb.oJ("ImpersonationUser"), this.evb.oJ("ImpersonationType"));

			// http://msdn.microsoft.com/en-us/library/office/aa563960(v=exchg.150).aspx
			string updates = this.BuildFieldUpdates(folderName);
			string updateOptions = this.GetUpdateOptions(folderName);

			lO request = new lO(this.r);

			// {1} goes raw into the UpdateFolder start tag and {4} raw into t:Updates. Only the
			// folder id and change key are escaped.
			request.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{5}  </soap:Header>\r\n  <soap:Body>\r\n    <m:UpdateFolder {1}>\r\n      <m:FolderChanges>\r\n        <t:FolderChange>\r\n          <t:FolderId Id=\"{2}\" ChangeKey=\"{3}\"/>\r\n          <t:Updates>\r\n{4}          </t:Updates>\r\n        </t:FolderChange>\r\n      </m:FolderChanges>\r\n    </m:UpdateFolder>\r\n  </soap:Body>\r\n</soap:Envelope>\r\n",
				new string[] {ceoVersion, updateOptions, SecurityElement.Escape(folderId), SecurityElement.Escape(folderChangeKey), updates, impersonationXML}
			));
			string response = "";
			try {
				response = new Yk().R(
				                                      argWebPost: request);
				string contentType = request.M();
				if (contentType.ToLower().Contains("xml")) {
parser.O(contentType);
				} else {
throw PH.B("500", "Invalid XML markup. Expected xml, but instead found [{0}].", contentType);
				}

				// A reply that lacks the literal text NoError counts as a failure, and its first
				// ResponseCode and MessageText are thrown. The catch wraps that kU in rq unless
				// the reply also holds <s:Fault>, in which case the fault text replaces it.
				if(response.IndexOf("NoError")<0){
					columns.K("/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage/ResponseCode", "ResponseCode");
					columns.K("/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage/MessageText", "MessageText");
parser.l("");
parser.aL(columns, "/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage");
parser.y(response);
var rows = parser.l();
					throw new kU("ExchangeError [" + rows.gY(0).Fb("ResponseCode") + "]", rows.gY(0).Fb("MessageText"));
				}

				// The single placeholder is filled with Folder, giving the path
				// .../Folders/Folder/FolderId.
				string strKeys = qd.bb("/Envelope/Body/UpdateFolderResponse/ResponseMessages/UpdateFolderResponseMessage/Folders/{0}/FolderId", "Folder");
				columns.K(strKeys + "@Id", "FolderId");
				columns.K(strKeys + "@ChangeKey", "ChangeKey");
				parser.aL(columns, strKeys);
				parser.y(response);
				parser.y();
			} catch (Exception error) {
				if (!qd.Ft(response) && response.IndexOf("<s:Fault>") > -1) {
					columns.K("/Envelope/Body/Fault/faultcode", "ResponseCode");
					columns.K("/Envelope/Body/Fault/faultstring", "MessageText");
parser.l("");
					parser.aL(columns, "/Envelope/Body/Fault");
parser.y(response);
var rows = parser.l();
					error = new kU("ExchangeError [" + rows.gY(0).Fb("ResponseCode") + "]", rows.gY(0).Fb("MessageText"));
				}
throw new rq(error);
			} finally {
				// These run even while an exception is propagating, so @affectedrows reads 1 after
				// a failed update too. request.B is called last.
				this.evb.PV("@affectedrows", "1");
				this.evb.Ji();
				request.B();
			}
		}

		/// <summary>
		/// Writes one SetFolderField for each fieldname entry, with the count taken from evb.oF.
		/// Entry i reads the i-th value of every indexed input through Pd and builds XPath-like
		/// paths that writer turns into XML.
		/// </summary>
		string BuildFieldUpdates(string folder) {
			Px writer = new Px();
			writer.u(false);

			string xpath = this.l(folder);
			for (int i = 0; i < this.evb.oF("fieldname"); i++) {
				string fieldPath = "t:SetFolderField[" + i + "]";
				string path = "";
				string keyPath = "";
				string fieldIndex = this.evb.Pd("fieldotherindex", i);
				string fieldXPath = this.evb.Pd("fieldotherxpath", i);
				string fieldUri = this.evb.Pd("fieldotheruri", i);
				string fieldValue = this.evb.Pd("fieldvalue", i);
				string fieldName = this.evb.Pd("fieldname", i);
				// Fields named Recurrence_Type or Recurrence_Duration get no SetFolderField.
				if ("Recurrence_Type,Recurrence_Duration".IndexOf(fieldName) < 0) {
					// Without an index, the field is named by FieldURI. With an index, it is named
					// by IndexedFieldURI plus a FieldIndex attribute. For i = 0 with no index, the
					// path is t:SetFolderField[0]/t:FieldURI@FieldURI.
					if (qd.Ft(fieldIndex)) {
						path = fieldPath + "/t:FieldURI@FieldURI";
						writer.B(path, fieldUri);
					} else {
						path = fieldPath + "/t:IndexedFieldURI@FieldURI";
						writer.B(path, fieldUri);
						path = fieldPath + "/t:IndexedFieldURI@FieldIndex";
						writer.B(path, fieldIndex);
					}
					// The value path starts as the element path from l. An _Aggregate field adds
					// its own name, and a non-empty fieldotherxpath replaces both through bi.
					path = fieldPath + "/" + xpath;
					if (fieldName.IndexOf("_Aggregate") > -1) {
						path = path + "/" + fieldName;
					}
					if (!qd.Ft(fieldXPath)) {
						path = fieldPath + "/" + this.bi(xpath, fieldXPath, fieldIndex);
					}
					// A trailing slash is cut so the path ends on an element name.
					if (lle.R(path, path.Length - 1).Equals("/")) {
						path = lle.R(path, 0, path.Length - 1);
					}
					// Every "/" becomes "/t:", so "t:SetFolderField[0]/Folder/DisplayName" becomes
					// "t:SetFolderField[0]/t:Folder/t:DisplayName". The first segment already
					// carries its prefix.
					path = this.AddPrefix("t", xpath, path);
					// Only the first marker found in this order is handled. {key} records the path
					// before it as keyPath and is removed, while {rec_type} and {rec_dur} are
					// replaced by v() and I().
					if (path.IndexOf("{key}") > -1) {
						keyPath = lle.R(path, 0, path.IndexOf("{key}"));
						path = path.Replace("{key}", "");
					} else if (path.IndexOf("{rec_type}") > -1) {
						path = path.Replace("{rec_type}", this.v());
					} else if (path.IndexOf("{rec_dur}") > -1) {
						path = path.Replace("{rec_dur}", this.I());
					}
					writer.B(path, fieldValue);
					// With an index, the Key attribute goes on keyPath when a {key} marker set it,
					// and otherwise on the value path itself.
					if (!qd.Ft(fieldIndex)) {
						if (!qd.Ft(keyPath)) {
							writer.B(keyPath + "@Key", fieldIndex);
						} else {
							writer.B(path + "@Key", fieldIndex);
						}
					}
				}
			}

			string result = writer.ToString();
			return result;
		}

		private string AddPrefix(string prefix, string folder, string forUri) {
			string prefixed = forUri.Replace("/", "/" + prefix + ":");
			var result = prefixed;
			return result;
		}
		/// <summary>
		/// Returns ConflictResolution="AlwaysOverwrite", which is inserted as-is into the
		/// UpdateFolder start tag.
		/// </summary>
		string GetUpdateOptions(string folder) {
			string options = "ConflictResolution=\"AlwaysOverwrite\"";
			var result = options;
			return result;
		}

		public string SU() {
			string result = "";
			{
				return result;
			}
		}
	}

}
