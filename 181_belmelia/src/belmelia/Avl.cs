/*
 * Sends an existing Exchange item, addressed by its id and change key, with an Exchange Web
 * Services SendItem request, and can save the sent copy to a chosen folder. Wf works out the
 * SavedItemFolderId element, builds the envelope and sends it. It then maps ResponseClass,
 * ResponseCode and MessageText from the response message at ResponseMessagePath. Failures,
 * including a SOAP fault in the reply, are rethrown wrapped in Bd. AvS passes a new instance to
 * its context after creating a draft, with the item id and change key set as itemid and
 * itemchangekey.
 */
using System;

namespace belmelia
{
using System;

	internal class Avl : Avv, Yl
	{
		/// <summary>
		/// Shared root for the three response mappings, so they all point under the same
		/// SendItemResponseMessage element.
		/// </summary>
		private static string ResponseMessagePath = "/Envelope/Body/SendItemResponse/ResponseMessages/SendItemResponseMessage";
		
		public void Wf(QQU context)
		{
			c = context;
			IH parser = new IH(context);
			parser.A("ews");
			QOF mappings = new QOF();
			this.X();
			if (rH.o())
			{
				rH.pX(context, null);
				this.S.qp("UsePlatformHTTPClient=true");
			}
			string serverVersion = this.e();
			string impersonationHeader = b(c.OO("ImpersonationUser"), c.OO("ImpersonationType"));
			bool saveItemToFolder = rH.DF(c.OO("saveItemToFolder"), true);
			bool useInPlaceArchive = rH.DF(c.OO("useinplacearchive"), false);
			string archiveTableName = null;
			if (useInPlaceArchive)
			{
				archiveTableName = rH.Do(c.mI().BI("ArchiveTableName"), null);
			}
			string savedItemFolder = "";
			// A SavedItemFolderId element is produced only when saving is requested; otherwise
			// savedItemFolder stays empty and the template's {4} slot adds nothing.
			if (saveItemToFolder)
			{
				string folderName = rH.Do(c.OO("saveditemfolder"), "SentItems");
				string lower = folderName.ToLower();
				bool isDistinguished = false;
				// The lowercased name counts as distinguished when it appears in the list next to
				// a comma; for example, Inbox becomes inbox, and ,inbox, is found.
				if ("calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf(string.Concat(",", lower, ",")) > -1 || "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf(string.Concat(",", lower)) > -1 || "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs".IndexOf(string.Concat(lower, ",")) > -1)
				{
					isDistinguished = true;
				}
				if (isDistinguished)
				{
					// Distinguished names are passed on lowercased, so SentItems becomes
					// sentitems, while other folder names keep their case.
					folderName = lower;
				}
				// The folder element is built by j from the name, the distinguished flag, the
				// platform input, the archive flag and ArchiveTableName, which is read only when
				// the in-place archive is used.
				savedItemFolder = rH.py("      <m:SavedItemFolderId>\r\n{0}      </m:SavedItemFolderId>\r\n", new string[] { this.j(folderName, isDistinguished, c.OO("platform"), useInPlaceArchive, archiveTableName) });
			}
			string itemId = System.Security.SecurityElement.Escape(c.OO("itemid"));
			string itemChangeKey = System.Security.SecurityElement.Escape(c.OO("itemchangekey"));
			QI request = new QI(this.S);
			// SaveItemToFolder receives the lowercased bool text, true or false, and {5} carries
			// the impersonation header inside soap:Header.
			request.r(rH.py("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" \r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\" >\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{5}  </soap:Header>\r\n  <soap:Body>\r\n    <m:SendItem SaveItemToFolder=\"{1}\">\r\n      <m:ItemIds>\r\n        <t:ItemId Id=\"{2}\" ChangeKey=\"{3}\" />\r\n      </m:ItemIds>\r\n{4}    </m:SendItem>\r\n  </soap:Body>\r\n</soap:Envelope>", new string[] { serverVersion, string.Concat(saveItemToFolder).ToLower(), itemId, itemChangeKey, savedItemFolder, impersonationHeader }));
			// Stays empty if sending throws, which lets the catch block skip the fault parsing.
			string responseText = "";
			try
			{
				try
				{
					responseText = (new Qx()).A(request);
					string markup = request.D();
					if (!markup.ToLower().Contains("xml"))
					{
						throw dY.k("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { markup });
					}
					parser.o(markup);
					// Mappings are added only after the markup check passes, so the parser reads
					// these three fields from the SendItem response message.
					mappings.F(string.Concat(Avl.ResponseMessagePath, "@ResponseClass"), "ResponseClass");
					mappings.F(string.Concat(Avl.ResponseMessagePath, "/ResponseCode"), "ResponseCode");
					mappings.F(string.Concat(Avl.ResponseMessagePath, "/MessageText"), "MessageText");
					parser.D(mappings, Avl.ResponseMessagePath, false);
					parser.X(responseText);
					parser.q();
				}
				catch (Exception caught)
				{
					Exception exception = caught;
					// A SOAP fault in the reply replaces the caught exception with one built from
					// faultcode and faultstring, and the result is always rethrown wrapped in Bd.
					if (!rH.Le(responseText) && responseText.IndexOf("<s:Fault>") > -1)
					{
						mappings.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
						mappings.F("/Envelope/Body/Fault/faultstring", "MessageText");
						parser.A("");
						parser.D(mappings, "/Envelope/Body/Fault", false);
						parser.X(responseText);
						HBv<QdM> rows = parser.u();
						exception = new OW(string.Concat("ExchangeError [", rows.gm(0).BI("ResponseCode"), "]"), rows.gm(0).BI("MessageText"));
					}
					throw new Bd(exception);
				}
			}
			finally
			{
				// Runs whether or not the send succeeded.
				request.K();
			}
			return;
		}
		
		public string WI()
		{
			return "";
		}
		
		public Avl()
		{
		}
	}
}
