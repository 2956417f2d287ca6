/*
 * Sends an item that already exists, named by itemid and itemchangekey, with a SendItem SOAP
 * request. saveItemToFolder is read through qd.yv with true as its second argument. When it is
 * set, a SavedItemFolderId element is built by bg from saveditemfolder, for which qd.yq is given
 * SentItems. Impersonation XML from ir goes inside soap:Header. The reply is mapped at
 * SendItemResponsePath. A reply holding a SOAP fault becomes an ExchangeError kU, and every error
 * is wrapped in rq.
 */
using System;
using System.Net.Mail;
using System.Security;
using ceo230;
using CDS;

namespace ceo230G {
	sealed class lSl :
		lem,
		Sw {
		/// <summary>
		/// Shared by the three response columns and by the row path given to aL.
		/// </summary>
		const string SendItemResponsePath = "/Envelope/Body/SendItemResponse/ResponseMessages/SendItemResponseMessage";

		public void EY(dSv dataSource) {

			this.evb = dataSource;
			Pm parser = new Pm(dataSource);
			parser.l("ews");

			llb columns = new llb();
			this.R();
			if (qd.O()) {
				qd.bq(dataSource, null);
				this.r.yO("UsePlatformHTTPClient=true");
			}

			// Read Parameters
			string ceoVersion;
			string impersonationXml;
			{
				string platform = this.evb.oJ("platform");
				if (platform.Equals("Exchange_Online")) {
					ceoVersion = "Exchange2013_SP1";
				} else {
					ceoVersion = this.evb.oJ("platform");
				}
			}
			// The text from ir fills placeholder {5} inside soap:Header.
			impersonationXml = ir(this.evb.oJ("ImpersonationUser"), this.evb.oJ("ImpersonationType"));
			var saveItemToFolder = qd.yv(this.evb.oJ("saveItemToFolder"), true);
			string savedItemFolderXml = "";
			// When saving is off, savedItemFolderXml stays empty, so {4} adds nothing and SendItem
			// has no SavedItemFolderId child.
			if (saveItemToFolder) {
				var savedItemFolder = qd.yq(this.evb.oJ("saveditemfolder"), "SentItems");
				var lowerFolder = savedItemFolder.ToLower();
				// The three tests cover middle, last and first list entries. With the SentItems
				// value, the lowered name "sentitems" matches ",sentitems," in the first test.
				var isDistinguishedFolder = "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf("," + lowerFolder + ",") > -1 || "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf("," + lowerFolder) > -1 || "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf(lowerFolder + ",") > -1;
				if (isDistinguishedFolder) {
					// Only distinguished names are lowered. Other names reach bg unchanged,
					// together with the flag and the raw platform value.
					savedItemFolder = lowerFolder;
				}
				savedItemFolderXml = qd.bb("      <m:SavedItemFolderId>\r\n{0}      </m:SavedItemFolderId>\r\n", new string[] {
					this.bg(savedItemFolder, isDistinguishedFolder, 
					        this.evb.oJ("platform"))});
			}
			string itemId = this.evb.oJ("itemid");
			string itemChangeKey = this.evb.oJ("itemchangekey");

			lO request = new lO(this.r);

			// For {1}, String.Concat of true gives "True", and ToLower turns it into "true", the
			// lower-case form that XML boolean attributes use. The item id and change key are
			// escaped, while {4} and {5} are inserted as already-built XML.
			request.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\" >\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{5}  </soap:Header>\r\n  <soap:Body>\r\n    <m:SendItem SaveItemToFolder=\"{1}\">\r\n      <m:ItemIds>\r\n        <t:ItemId Id=\"{2}\" ChangeKey=\"{3}\" />\r\n      </m:ItemIds>\r\n{4}    </m:SendItem>\r\n  </soap:Body>\r\n</soap:Envelope>",
				new string[] {
					ceoVersion, 
					String.Concat(
						saveItemToFolder).ToLower(), 
					SecurityElement.Escape(itemId), 
					SecurityElement.Escape(itemChangeKey), 
					savedItemFolderXml, 
					impersonationXml}));

			// Starts empty so the catch block can tell whether any reply arrived.
			string response = "";
			try {
				response = new Yk().R(
					argWebPost: request);
				string contentType = request.M();
				// A content type without xml, checked case-insensitively, is raised as a 500 error
				// and then wrapped in rq by the catch.
				if (contentType.ToLower().Contains("xml")) {
					parser.O(contentType);
				} else {
					throw PH.B("500", "Invalid XML markup. Expected xml, but instead found [{0}].", contentType);
				}

				columns.K("" + SendItemResponsePath + "@ResponseClass", "ResponseClass");
				columns.K("" + SendItemResponsePath + "/ResponseCode", "ResponseCode");
				columns.K("" + SendItemResponsePath + "/MessageText", "MessageText");
				parser.aL(columns, SendItemResponsePath);
				parser.y(response);
				parser.y();
			} catch (Exception error) {
				// Only a reply containing <s:Fault> is parsed again, so its faultcode and
				// faultstring become the kU title and message. Other errors are wrapped as they
				// are.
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
				// Runs on success and on every thrown error.
				request.B();
			}
		}

		/// <summary>
		/// Returns an empty string, as lSw does, while lSY and lSd return null.
		/// </summary>
		public string SU() {
			string result = "";
			{
				return result;
			}
		}
	}
}
