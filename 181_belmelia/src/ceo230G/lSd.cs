/*
 * Moves one mail item, named by itemid and itemchangekey, into another folder with a MoveItem SOAP
 * request. The target comes from folderdisplayname. A name on the distinguished folder list is
 * sent in lower case as a DistinguishedFolderId. Any other name is turned into a FolderId by Q,
 * which runs a folder search with leI through dataSource.Po. EY posts the request, checks the
 * content type and maps the response into parser rows. A reply holding a SOAP fault becomes an
 * ExchangeError kU, and every error is wrapped in rq. request.B runs in finally on all paths.
 */
using System;
using System.Net.Mail;
using System.Security;
using ceo230;
using CDS;

namespace ceo230G {
	sealed class lSd :
		lem,
		Sw {

		public string SU() {
			string result = null;
			{
				return result;
			}
		}

		public void EY(dSv dataSource) {

			this.evb = dataSource;
			// The parser is tied to the data source and given "ews" before any parsing. The fault
			// path resets it with an empty string before it maps the fault.
			Pm parser = new Pm(dataSource);
			parser.l("ews");

			// Holds the XPath-to-column pairs. The catch block adds the fault columns to this same
			// object before parsing again.
			llb columns = new llb();
			this.R();
			if (qd.O()) {
				qd.bq(dataSource, null);
				this.r.yO("UsePlatformHTTPClient=true");
			}

			// Read Parameters
			string ceoVersion;
			string folderName;
			string lowerFolderName;
			bool isDistinguishedFolder;
			string itemId;
			string itemChangeKey;
			{
				string platform = this.evb.oJ("platform");
				if (platform.Equals("Exchange_Online")) {
					ceoVersion = "Exchange2013_SP1";
				} else {
					ceoVersion = this.evb.oJ("platform");
				}
			}
			{
				string displayName = qd.yq(this.evb.oJ("folderdisplayname"), null);
				folderName = displayName;
			}
			// If a user is not sure what folder is provided by default, you can look it up.You just need the "DistinguishedFolderId" of the desired outlook folder you want use. 
			// For example, if you want to set an item in Deleted Items folder, the DistinguishedFolderId you will need is "deleteditems".
			// Source: https://msdn.microsoft.com/en-us/library/office/aa580808.aspx
			lowerFolderName = folderName.ToLower();
			// Three IndexOf tests are needed because the first and last names in the list lack a
			// comma on one side. For "inbox", ",inbox," matches the first test. For "calendar",
			// only "calendar," matches, and for "adminauditlogs", only ",adminauditlogs" matches.
			isDistinguishedFolder = "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf("," + lowerFolderName + ",") > -1 || "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf("," + lowerFolderName) > -1 || "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf(lowerFolderName + ",") > -1;
			// Both values are XML-escaped before they go into the ItemId attributes.
			itemId = evb.oJ("itemid");
			itemChangeKey = evb.oJ("itemchangekey");

			lO request = new lO(this.r);

			// The two templates differ only in the element name at {1} and the folder id at {2}.
			// Here the lower-case distinguished name itself is the id.
			if (isDistinguishedFolder) {
				folderName = lowerFolderName;
				// The array gives, in order, the version, the element name, the folder id, the
				// item id and the change key for {0} to {4}. SecurityElement.Escape keeps quotes
				// and angle brackets in the values from breaking the attributes.
				request.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n  <soap:Header>\n    <t:RequestServerVersion Version=\"{0}\" />\n  </soap:Header>\n  <soap:Body>\n    <m:MoveItem>\n      <m:ToFolderId>\n        <t:{1} Id=\"{2}\" />\n      </m:ToFolderId>\n      <m:ItemIds>\n        <t:ItemId Id=\"{3}\"\n                  ChangeKey=\"{4}\" />\n      </m:ItemIds>\n    </m:MoveItem>\n  </soap:Body>\n</soap:Envelope>", new string[] {ceoVersion,
																													   "DistinguishedFolderId",
																													   SecurityElement.Escape(((folderName??"")).ToLower()),
																													   SecurityElement.Escape(itemId),
																													   SecurityElement.Escape(itemChangeKey)}));
			} else {
				// Q looks the folder up by display name and returns its id, or throws a 404 kU
				// when nothing is found.
				folderName = this.Q(dataSource, ceoVersion);
				request.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n  <soap:Header>\n    <t:RequestServerVersion Version=\"{0}\" />\n  </soap:Header>\n  <soap:Body>\n    <m:MoveItem>\n      <m:ToFolderId>\n        <t:{1} Id=\"{2}\" />\n      </m:ToFolderId>\n      <m:ItemIds>\n        <t:ItemId Id=\"{3}\"\n                  ChangeKey=\"{4}\" />\n      </m:ItemIds>\n    </m:MoveItem>\n  </soap:Body>\n</soap:Envelope>", new string[] {ceoVersion,
																													   "FolderId",
																													   SecurityElement.Escape(folderName ?? ""),
																													   SecurityElement.Escape(itemId),
																													   SecurityElement.Escape(itemChangeKey)}));
			}

			// Starts empty so the catch block can tell whether any reply came back before the
			// failure.
			string response = "";
			try {
				response = new Yk().R(
					argWebPost: request);
				string contentType = request.M();
				// The check is case-insensitive. A content type without xml is raised as a 500
				// error, which the catch then wraps in rq.
				if (contentType.ToLower().Contains("xml")) {
					parser.O(contentType);
				} else {
					throw PH.B("500", "Invalid XML markup. Expected xml, but instead found [{0}].", contentType);
				}

				// Five columns map the MoveItem reply: the result class, code and text, plus the
				// moved item's new id and change key.
				columns.K("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage@ResponseClass", "ResponseClass");
				columns.K("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage/ResponseCode", "ResponseCode");
				columns.K("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage/MessageText", "MessageText");
				columns.K("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage/Items/Message/ItemId@Id", "ItemId");
				columns.K("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage/Items/Message/ItemId@ChangeKey", "ChangeKey");
				parser.aL(columns, "/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage");
				parser.y(response);
				parser.y();
			} catch (Exception error) {
				// Only a reply that contains the literal text <s:Fault> is parsed again at
				// /Envelope/Body/Fault. The faultcode and faultstring of its first row become the
				// kU title and message. Any other error is wrapped in rq as it is.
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
				// Runs after success and after every thrown error.
				request.B();
			}
			// Reached only when the move and the parsing succeed.
			this.evb.Ji();
		}

		/// <summary>
		/// Builds a folder search from a copy of the inputs. foldername is set to the display name,
		/// DisplayName and FolderId are selected, and the filter requires DisplayName to equal the
		/// escaped name. The row is run with leI through dataSource.Po.
		/// </summary>
		public string Q(dSv dataSource, string ceoVersion) {
			string folderId = "";
			{
				lJY row = dataSource.Jg();
				qd.FE(dataSource.JE(), row, false);
				// Search keywords
				row.gg("foldername", row.Fb("folderdisplayname"));
				row.gg("select", "DisplayName,FolderId");
				// Each of fieldname#, fieldotherxpath# and fielduri# is set twice in the same
				// order. The first entry of each describes DisplayName and the second describes
				// FolderId.
				row.gg("fieldname#", "DisplayName");
				row.gg("fieldname#", "FolderId");
				row.gg("fieldotherxpath#", "/Folders/Folder/DisplayName");
				row.gg("fieldotherxpath#", "/Folders/Folder/FolderId@Id");
				row.gg("fielduri#", "folder:DisplayName");
				row.gg("fielduri#", "folder:FolderId");
				row.gg("filter", "<t:IsEqualTo><t:FieldURI FieldURI=\"folder:DisplayName\" /><t:FieldURIOrConstant><t:Constant Value=\"" + SecurityElement.Escape(row.Fb("folderdisplayname")) + "\" /></t:FieldURIOrConstant></t:IsEqualTo>");
				lJY[] folders = dataSource.Po(new leI(), argCeRow: row);
				// Process all records
				Int32 index = 0;
				// Each row whose displayname makes qd.Ft false overwrites folderId. When several
				// folders match, the last row's folderid is kept.
				while (index < folders.Length) {
					if (!qd.Ft(folders[index].Fb("displayname"))) {
						folderId = folders[index].Fb("folderid");
					}


					index++;
				}
				// folderId keeps its empty starting value when no row sets it. If qd.yx holds
				// against the empty string, the 404 kU is thrown.
				if (qd.yx(folderId, "")) {
					throw new kU("404", "The folder specified, does not exist.");
				}
				return folderId;
			}

		}
	}
}
