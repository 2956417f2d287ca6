/*
 * Prepares a request row for a mail-message table over IMAP or POP, and shapes each result row
 * afterwards. bU fills defaults, normalizes flag attributes and splits a stored paging cursor. It
 * then picks an operation name in y and a handler in base.p, based on the protocol in q and the
 * action in base.D. bI later restores the cursor, replaces absent body, header and attachment
 * values with notices, and joins part values back into columns. countMode, currentMailbox,
 * includeMessage and downloadAttachments are set while preparing and read while finishing, so bU
 * must run before bI on the same object.
 */
using System;
namespace reo150d
{
	internal class JBF : JBr
	{
		/// <summary>
		/// Set from the IncludeMessage attribute, or forced true when a request names a single
		/// message; bI reads it to decide whether body, headers and attachment data are kept or
		/// replaced by a notice.
		/// </summary>
		protected internal bool includeMessage = false;
		/// <summary>
		/// Set from DownloadAttachments; bI keeps AttachmentData only when this or existing
		/// AttachmentData values go together with includeMessage.
		/// </summary>
		protected internal bool downloadAttachments = false;
		/// <summary>
		/// countMode is filled only by an IMAP Get that carries a Count attribute, and it switches
		/// bI into copying a message count. currentMailbox is recorded at the end of PrepareImap
		/// for result rows that have no location.
		/// </summary>
		protected internal string currentMailbox = "", countMode = "";
		/// <summary>
		/// Paired by position with partColumns: entry i names the indexed attribute that holds the
		/// split values of column i. "part:filename" appears twice, so Attachments and
		/// PartFilenames share the same items, and bI rebuilds both columns from them.
		/// </summary>
		protected internal string[] partAttributes = new string[]
		{
			"part:filename",
			"AttachmentData",
			"part:contenttype",
			"part:filename",
			"part:id",
			"part:size"
		};
		protected internal string[] partColumns = new string[]
		{
			"Attachments",
			"AttachmentData",
			"PartContentTypes",
			"PartFilenames",
			"PartIds",
			"PartSizes"
		};
		protected internal string[] bodyAttributes = new string[]
		{
			"text",
			"html"
		};
		protected internal string[] bodyColumns = new string[]
		{
			"MessageBody",
			"MessageBody"
		};
		/// <summary>
		/// Order matters here. Defaults and the EmailService checks come before PrepareImap or
		/// PreparePop, which read isgmailspecial, IsHTML, uidmode and Mailbox.
		/// ResolveFullMailboxNames runs last so it sees the destination that a move sets.
		/// </summary>
		protected internal override void bU(JyC par)
		{
			// rows@next holds the cursor that bI writes as nextpageindex;messagestolist, or as
			// nextpageindex alone. Here it is split back at the first semicolon into
			// startpageindex and messagestolist.
			string next = par.GetAttr("rows@next");
			if (!JCC.Jq(next))
			{
				if (next.Contains(";"))
				{
					par.SetAttr("startpageindex", JMy.W(next, 0, next.IndexOf(";")));
					par.SetAttr("messagestolist", JMy.D(next, next.IndexOf(";") + 1));
				}
				else
				{
					par.SetAttr("startpageindex", next);
				}
			}
			// isgmailspecial comes from a user containing gmail.com or google.com, or from
			// EmailService gmail, and a label update requires it. Any other EmailService turns off
			// the three Gmail-only columns.
			if (par.GetAttr("user").ToLower().Contains("gmail.com") || par.GetAttr("user").ToLower().Contains("google.com"))
			{
				par.SetAttr("isgmailspecial", "true");
			}
			if (!JCC.Jq(par.GetAttr("EmailService")))
			{
				string service = par.GetAttr("EmailService").ToLower();
				if (service.Equals("gmail"))
				{
					par.SetAttr("isgmailspecial", "true");
				}
				else
				{
					par.SetAttr("ShowLabels", "FALSE");
					par.SetAttr("ShowThreadId", "FALSE");
					par.SetAttr("ShowMsgID", "FALSE");
				}
			}
			// Mailbox falls back to the requested table, and ItemsPerPage falls back to 25.
			if (JCC.Jq(par.GetAttr("Mailbox")))
			{
				par.SetAttr("Mailbox", par.GetAttr("table"));
			}
			if (JCC.Jq(par.GetAttr("ItemsPerPage")))
			{
				par.SetAttr("ItemsPerPage", "25");
			}
			// Each flag goes through JCC.Z with its default (false for uidmode and Overwrite, true
			// for the rest), then through JCC.Jk, and is written back upper-cased.
			string uidMode = JCC.Jk(JCC.Z(par.GetAttr("uidmode"), false)).ToUpper();
			par.SetAttr("uidmode", uidMode);
			string isHtml = JCC.Jk(JCC.Z(par.GetAttr("IsHTML"), true)).ToUpper();
			par.SetAttr("IsHTML", isHtml);
			string showLabels = JCC.Jk(JCC.Z(par.GetAttr("ShowLabels"), true)).ToUpper();
			par.SetAttr("ShowLabels", showLabels);
			string showThreadId = JCC.Jk(JCC.Z(par.GetAttr("ShowThreadId"), true)).ToUpper();
			par.SetAttr("ShowThreadId", showThreadId);
			string showMsgId = JCC.Jk(JCC.Z(par.GetAttr("ShowMsgId"), true)).ToUpper();
			par.SetAttr("ShowMsgId", showMsgId);
			string overwrite = JCC.Jk(JCC.Z(par.GetAttr("Overwrite"), false)).ToUpper();
			par.SetAttr("Overwrite", overwrite);
			// The instance fields change only when these attributes are present; otherwise they
			// keep whatever value they already hold.
			if (!JCC.Jq(par.GetAttr("IncludeMessage")))
			{
				includeMessage = JCC.Z(par.GetAttr("IncludeMessage"), false);
			}
			if (!JCC.Jq(par.GetAttr("DownloadAttachments")))
			{
				downloadAttachments = JCC.Z(par.GetAttr("DownloadAttachments"), false);
			}
			// JBs.K copies query clauses into the row first. IMAP passes count, maxitems,
			// searchcriteria and orderby, while POP passes only maxitems. A q that JMy.r matches
			// to neither IMAP nor POP throws JIC.
			if (JMy.r(q, "IMAP"))
			{
				JBs.K(base.W, par, "MailMessages", new string[] { "count", "maxitems", "searchcriteria", "orderby" });
				PrepareImap(par);
			}
			else
			{
				if (JMy.r(q, "POP"))
				{
					JBs.K(base.W, par, "MailMessages", new string[] { "maxitems" });
					PreparePop(par);
				}
				else
				{
					throw new JIC("EmailError", "Unsupported protocol: [" + q + "]. Valid values are IMAP,POP.");
				}
			}
			SplitToIndexed(par, this.partAttributes, this.partColumns);
			this.ResolveFullMailboxNames(par);
		}
		/// <summary>
		/// In count mode bI only copies messagecount (allmail) or unreadmessagecount (unread) into
		/// count, which the COUNT function returns. Otherwise it builds the displayed columns.
		/// </summary>
		protected internal override void bI(JyC par)
		{
			if (!JCC.Jq(countMode))
			{
				if (JMy.r(countMode, "allmail"))
				{
					par.SetAttr("count", par.GetAttr("messagecount"));
				}
				else
				{
					if (JMy.r(countMode, "unread"))
					{
						par.SetAttr("count", par.GetAttr("unreadmessagecount"));
					}
				}
			}
			else
			{
				// The context's location value wins; currentMailbox from PrepareImap is the
				// fallback.
				if (!JCC.Jq(base.W.mp("location")))
				{
					par.SetAttr("Mailbox", base.W.mp("location"));
				}
				else
				{
					par.SetAttr("Mailbox", currentMailbox);
				}
				// The notice appears only when the body is empty and includeMessage is false; with
				// includeMessage true, an empty body is copied as is.
				if (JCC.Jq(par.GetAttr("body")) && !includeMessage)
				{
					par.SetAttr("MessageBody", "Available when specifying only a single message Id.");
				}
				else
				{
					par.SetAttr("MessageBody", par.GetAttr("body"));
				}
				if (JCC.Jq(par.GetAttr("headers")) && !includeMessage)
				{
					par.SetAttr("Headers", "Available when specifying only a single message Id.");
				}
				// AttachmentData survives only when includeMessage is true and either the row
				// already has AttachmentData or downloadAttachments is set.
				if (!((par.GetAttrCount("AttachmentData") != 0 || downloadAttachments) && includeMessage))
				{
					par.SetAttr("AttachmentData", "Available when specifying only a single message Id and DownloadAttachments=true.");
				}
				// This rebuilds the cursor that bU splits on the next request, for example
				// nextpageindex 50 with messagestolist "7,8" gives "50;7,8".
				if (!JCC.Jq(par.GetAttr("nextpageindex")))
				{
					if (!JCC.Jq(par.GetAttr("messagestolist")))
					{
						par.SetAttr("rows@next", par.GetAttr("nextpageindex") + ";" + par.GetAttr("messagestolist"));
					}
					else
					{
						par.SetAttr("rows@next", par.GetAttr("nextpageindex"));
					}
				}
				this.JoinIndexed(par, this.partAttributes, this.partColumns);
			}
		}
		/// <summary>
		/// Chooses the IMAP operation for Get, Post, Merge or Delete and validates the row for it;
		/// any other base.D throws. At the end it records currentMailbox for bI.
		/// </summary>
		private void PrepareImap(JyC par)
		{
			if (base.D.Equals("Get"))
			{
				// A Count attribute turns the query into a mailbox lookup: the table name becomes
				// Id, and the count mode is kept for bI.
				if (!JCC.Jq(par.GetAttr("Count")))
				{
					countMode = par.GetAttr("Count");
					par.SetAttr("Id", par.GetAttr("table"));
					y = "emailadoMailboxes";
					base.p = new JBA();
				}
				else if (!JCC.Jq(base.W.mp("Id")))
				{
					// An existing messagestolist, restored by bU from a paging cursor, is kept, so
					// later pages reuse the list built on the first page.
					if (JCC.Jq(par.GetAttr("messagestolist")))
					{
						string ids = base.W.mp("Id");
						// Expands ranges in the Id list. The upper bound is included, so "1:4,9"
						// becomes "1,2,3,4,9". A reversed range adds nothing.
						if (ids.Contains(":"))
						{
							string[] items = ids.Split(',');
							string list = "";
							string separator = ",";
							for (int k = 0; k < items.Length; k++)
							{
								if (items[k].Contains(":"))
								{
									string[] range = items[k].Split(':');
									for (int id = JCC.JN(range[0]); id <= JCC.JN(range[1]); id++)
									{
										if (list.Length > 0)
										{
											list += separator;
										}
										list = list + id;
									}
								}
								else
								{
									if (list.Length > 0)
									{
										list += separator;
									}
									list += items[k];
								}
							}
							par.SetAttr("messagestolist", list);
						}
						else
						{
							// A single Id without a comma forces IncludeMessage, so bI keeps that
							// message's body, headers and attachment data.
							if (!ids.Contains(","))
							{
								par.SetAttr("IncludeMessage", "TRUE");
								includeMessage = true;
							}
							par.SetAttr("messagestolist", ids);
						}
					}
					y = "imapSearch";
					base.p = new JBk();
				}
				else if (!JCC.Jq(par.GetAttr("SearchCriteria")) || JCC.Z(par.GetAttr("uidmode"), false))
				{
					y = "imapSearch";
					base.p = new JBk();
				}
				else
				{
					y = "imapListMessages";
					base.p = new JBU();
				}
			}
			else if (base.D.Equals("Post"))
			{
				// This throws unless either To and Subject are both set or a Mailbox is set. For
				// example, To without Subject and no Mailbox throws, while a Mailbox alone passes
				// and leads to imapPut.
				if ((JCC.Jq(par.GetAttr("To")) || JCC.Jq(par.GetAttr("Subject"))) && JCC.Jq(par.GetAttr("Mailbox")))
				{
					throw JBO.M("MailMessages", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.", new object[0]);
				}
				if (!JCC.Jq(par.GetAttr("To")))
				{
					string to = par.GetAttr("To");
					par.SetAttr("To", JCC.B(to, ";", ","));
				}
				if (!JCC.Jq(par.GetAttr("MessageBody")))
				{
					// IsHTML was already normalized in bU, so the body goes to html only for a
					// true value and to text otherwise.
					if (par.GetAttr("IsHTML").ToLower().Equals("true"))
					{
						par.SetAttr("html", par.GetAttr("MessageBody"));
					}
					else
					{
						par.SetAttr("text", par.GetAttr("MessageBody"));
					}
				}
				else
				{
					throw JBO.M("MailMessages", "You must specify a MessageBody.", new object[0]);
				}
				// To and Subject together mean sending, which takes precedence over putting the
				// message into a Mailbox.
				if (!JCC.Jq(par.GetAttr("To")) && !JCC.Jq(par.GetAttr("Subject")))
				{
					y = "smtpSendMessage";
					base.p = new JvC();
				}
				else if (!JCC.Jq(par.GetAttr("Mailbox")))
				{
					y = "imapPut";
					base.p = new JBI();
				}
				if (!JCC.Jq(par.GetAttr("Attachments")))
				{
					SplitToIndexed(par, new string[]
					{
						"attachment"
					}, new string[]
					{
						"Attachments"
					});
				}
				if (!JCC.Jq(par.GetAttr("AttachmentData")))
				{
					SplitToIndexed(par, new string[]
					{
						"attachmentData"
					}, new string[]
					{
						"AttachmentData"
					});
					// The counts that GetAttrCount reports for the Attachments and AttachmentData
					// columns must be equal, or the insert throws.
					if (par.GetAttrCount("Attachments") != par.GetAttrCount("AttachmentData"))
					{
						throw JBO.M("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.", new object[0]);
					}
				}
			}
			else if (base.D.Equals("Merge"))
			{
				// The pending update says which column changes. The check passes only when at most
				// one of Labels, Flags and the update's Mailbox is set; for example, Flags plus
				// Mailbox leaves singleChange false. With none set, the final branch throws.
				JeW language = (JeW)base.W.mb("language.service");
				JyC update = language.sf("_update");
				bool singleChange;
				if ((JCC.Jq(base.W.mp("Labels")) || JCC.Jq(base.W.mp("Flags"))) && (JCC.Jq(update.GetAttr("Mailbox")) || JCC.Jq(base.W.mp("Labels"))))
				{
					singleChange = JCC.Jq(update.GetAttr("Mailbox")) || JCC.Jq(base.W.mp("Flags"));
				}
				else
				{
					singleChange = false;
				}
				if (!singleChange)
				{
					throw JBO.M("MailMessages", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.", new object[0]);
				}
				// Labels require isgmailspecial from bU, and a Mailbox change is handled as a
				// move.
				if (!JCC.Jq(base.W.mp("Labels")))
				{
					if (!JCC.Z(par.GetAttr("isgmailspecial"), false))
					{
						throw JBO.M("MailMessages", "This feature is limited to use with Google only.", new object[0]);
					}
					y = "imapSetLabels";
					base.p = new JBM();
				}
				else if (!JCC.Jq(base.W.mp("Flags")))
				{
					y = "imapSetFlags";
					base.p = new JBP();
				}
				else
				{
					if (JCC.Jq(update.GetAttr("Mailbox")))
					{
						throw JBO.M("MailMessages", "You cannot update this column.", new object[0]);
					}
					y = "imapMove";
					base.p = new JBW();
					// For a move, the new Mailbox becomes destination and the source comes from
					// the Table attribute. ResolveFullMailboxNames later maps both to full names.
					par.SetAttr("destination", update.GetAttr("Mailbox"));
					par.SetAttr("Mailbox", par.GetAttr("Table"));
					if (JCC.Jq(par.GetAttr("Mailbox")) || JCC.Jq(par.GetAttr("Id")))
					{
						throw JBO.M("MailMessages", "You must specify both the the Message Id of the message you want to move.", new object[0]);
					}
				}
			}
			else if (base.D.Equals("Delete"))
			{
				if (JCC.Jq(base.W.mp("Id")))
				{
					throw JBO.M("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]);
				}
				y = "imapDelete";
				base.p = new JvT();
			}
			else
			{
				throw JBO.M("MailMessages", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
			}
			// currentMailbox is taken from the row only when the context has no Mailbox value.
			if (JCC.Jq(base.W.mp("Mailbox")))
			{
				currentMailbox = par.GetAttr("Mailbox");
			}
		}
		/// <summary>
		/// POP counterpart of PrepareImap: Get lists messages, Delete needs an Id, Post can only
		/// send, and any other action throws.
		/// </summary>
		private void PreparePop(JyC par)
		{
			if (base.D.Equals("Get"))
			{
				// An id on Get turns the listing into a one-message fetch that starts at that id
				// and forces includeMessage.
				if (!JCC.Jq(par.GetAttr("id")))
				{
					par.SetAttr("startid", par.GetAttr("id"));
					par.SetAttr("maxitems", "1");
					par.SetAttr("IncludeMessage", "TRUE");
					includeMessage = true;
				}
				y = "popListMessages";
				base.p = new JvP();
			}
			else if (base.D.Equals("Delete"))
			{
				if (JCC.Jq(base.W.mp("Id")))
				{
					throw JvL.M("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]);
				}
				y = "popDelete";
				base.p = new JvN();
			}
			else if (base.D.Equals("Post"))
			{
				// POP has no put, so To and Subject are both required for an insert.
				if (JCC.Jq(par.GetAttr("To")) || JCC.Jq(par.GetAttr("Subject")))
				{
					throw JvL.M("MailMessages", "To send an email, you must specify the ToEmail and Subject.", new object[0]);
				}
				if (!JCC.Jq(par.GetAttr("To")))
				{
					string to = par.GetAttr("To");
					par.SetAttr("To", JCC.B(to, ";", ","));
				}
				if (!JCC.Jq(par.GetAttr("MessageBody")))
				{
					if (par.GetAttr("IsHTML").ToLower().Equals("true"))
					{
						par.SetAttr("html", par.GetAttr("MessageBody"));
					}
					else
					{
						par.SetAttr("text", par.GetAttr("MessageBody"));
					}
				}
				else
				{
					throw JvL.M("MailMessages", "You must specify a MessageBody.", new object[0]);
				}
				y = "smtpSendMessage";
				base.p = new JvC();
				if (!JCC.Jq(par.GetAttr("Attachments")))
				{
					SplitToIndexed(par, new string[]
					{
						"attachment"
					}, new string[]
					{
						"Attachments"
					});
				}
				if (!JCC.Jq(par.GetAttr("AttachmentData")))
				{
					SplitToIndexed(par, new string[]
					{
						"attachmentData"
					}, new string[]
					{
						"AttachmentData"
					});
					if (par.GetAttrCount("Attachments") != par.GetAttrCount("AttachmentData"))
					{
						throw JvL.M("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.", new object[0]);
					}
				}
			}
			else
			{
				throw JvL.M("MailMessages", "Action not supported. You must execute SELECT, INSERT, or DELETE.", new object[0]);
			}
		}
		/// <summary>
		/// For each column that has a value, this splits it on semicolons, trims each piece and
		/// stores it as item j of the paired attribute. For example, "a.txt; b.pdf" yields items
		/// "a.txt" and "b.pdf". PartFilenames pieces also pass through JCC.B with a double quote
		/// and an empty string.
		/// </summary>
		private void SplitToIndexed(JyC par, string[] attributes, string[] columns)
		{
			for (int i = 0; i < attributes.Length; i++)
			{
				if (par.GetAttrCount(columns[i]) > 0)
				{
					string[] array = par.GetAttr(columns[i]).Split(';');
					for (int j = 0; j < array.Length; j++)
					{
						string text = array[j].Trim();
						if (columns[i].Equals("PartFilenames"))
						{
							par.SetAttr(attributes[i], JCC.B(text, "\"", ""), j);
						}
						else
						{
							par.SetAttr(attributes[i], text, j);
						}
					}
				}
			}
		}
		/// <summary>
		/// For each attribute with items, this joins them with "; " into the paired column,
		/// wrapping PartFilenames items in double quotes. For example, items a.txt and b.pdf give
		/// "a.txt"; "b.pdf". Columns whose attribute has no items are left as they were.
		/// </summary>
		private void JoinIndexed(JyC par, string[] attributes, string[] columns)
		{
			for (int i = 0; i < attributes.Length; i++)
			{
				int attrCount = par.GetAttrCount(attributes[i]);
				string text = "";
				if (attrCount > 0)
				{
					for (int j = 0; j < attrCount; j++)
					{
						if (text.Length > 0)
						{
							text += "; ";
						}
						if (columns[i].Equals("PartFilenames"))
						{
							text = text + "\"" + par.GetAttr(attributes[i], j) + "\"";
						}
						else
						{
							text += par.GetAttr(attributes[i], j);
						}
					}
					par.SetAttr(columns[i], text);
				}
			}
		}
		/// <summary>
		/// Lists the tables of the current query through AU, passing the query's table and the
		/// connection object. When JMy.r matches mailbox or destination to a TableName, that value
		/// is replaced by the table's other:FullTableName.
		/// </summary>
		private void ResolveFullMailboxNames(JyC par)
		{
			JyC request = base.W.sb();
			JeW language = (JeW)base.W.mb("language.service");
			JyC query = language.sf("_query");
			request.SetAttr("query:table", JCC.QQ(query.GetAttr("Table"), ""));
			request.SetAttr("connectionobject", JCC.QQ(par.GetAttr("connectionobject"), ""));
			JyC[] tables = base.W.ea(new AU(), request);
			for (int i = 0; i < tables.Length; i++)
			{
				JyC table = tables[i];
				string tableName = table.GetAttr("TableName");
				string fullTableName = table.GetAttr("other:FullTableName");
				if (!JCC.Jq(par.GetAttr("mailbox")))
				{
					string mailboxName = par.GetAttr("mailbox");
					if (JMy.r(mailboxName, tableName))
					{
						par.SetAttr("mailbox", fullTableName);
					}
				}
				if (!JCC.Jq(par.GetAttr("destination")))
				{
					string destination = par.GetAttr("destination");
					if (JMy.r(destination, tableName))
					{
						par.SetAttr("destination", fullTableName);
					}
				}
			}
		}
	}
}
