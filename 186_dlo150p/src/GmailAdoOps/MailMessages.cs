/*
 * Translates SQL-style actions on the MailMessages table into Gmail operations. Execute copies the
 * request input, applies pseudocolumn defaults, normalizes boolean flags and checks credentials.
 * It then picks an operation object per action: Get lists, searches or counts; Post sends or puts;
 * Merge sets labels or flags or moves; Delete removes. Attachment lists are split into indexed
 * attributes and mailbox names are resolved through the table catalog, then so.Execute runs the
 * operation with this object as the result handler. ProcessResults relies on the count,
 * includeMessage, dlAttachments and rsbFolder fields that Execute sets, so Execute must run first.
 */
using System;
using System.Data;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Xml;
using System.Net.Security;
using System.Web;

using EvdeFen.Java;
using MelmeTro;
using Microsoft.Win32;
using System.IO.IsolatedStorage;

namespace GmailAdoOps
{
	class MailMessages : BusObject, ISource
	{
		/// <summary>
		/// Request object kept from Execute. ProcessResults reads location from it and pushes rows
		/// through it, and the mailbox lookup queries the catalog through it.
		/// </summary>
		protected internal StoredProcs obj;
		/// <summary>
		/// Name of the chosen operation; it is cleared at the start of each Execute.
		/// </summary>
		protected internal string query;
		/// <summary>
		/// Operation object chosen per action and handed to so.Execute.
		/// </summary>
		protected internal BusObject mp;

		/// <summary>
		/// Returns fixed rsb:info markup declaring wildcard inputs and outputs plus an id output.
		/// </summary>
		public string GetDescription()
		{
			StringBuilder rsbDescription = new StringBuilder();

			rsbDescription.Append("<rsb:info                     desc='Perform an operation on Gmail messages.'>");

			rsbDescription.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			rsbDescription.Append("<output name='id'             desc='Id of the returned entity.' />");
			rsbDescription.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			rsbDescription.Append("</rsb:info>");

			string description = rsbDescription.ToString();
			return (description);
		}

		public new void Execute(StoredProcs so)
		{
			query = "";

			obj = so;
			Xml input = so.NewXml();
			// All later edits go to input, a new node filled from the request input.
			input.CopyFrom(so.GetInput());
			string action = so.Get("action");

			Global.Init(so, input);

			// Because the table name is MailMessages, maxitems falls back to 100. searchcriteria
			// and count come from MailMessagessearchcriteria and MailMessagescount on the query
			// node.
			AdoQuery.SetupMaxResultsAndPseudoCols(so, input, "MailMessages", new string[]
				{
					"count",
					"maxitems",
					"searchcriteria",
					"orderby"
				});

			if (input.GetAttr("ItemsPerPage") == "")
				input.SetAttr("ItemsPerPage", "25");

			// rows@next is the paging token built in ProcessResults: a page index, optionally
			// followed by a semicolon and an id list. For example, "3;5,6,7" gives startpageindex
			// 3 and messagestolist "5,6,7".
			string rows_next = input.GetAttr("rows@next");
			if(!rows_next.Equals(""))
			{
				if (rows_next.Contains(";"))
				{
					input.SetAttr("startpageindex", rows_next.Substring(0, rows_next.IndexOf(";")));
					input.SetAttr("messagestolist", rows_next.Substring(rows_next.IndexOf(";") + 1));
				}
				else
					input.SetAttr("startpageindex", rows_next);
			}

            // When no Mailbox value is given, the table name is used as the mailbox.
            if (so.Get("Mailbox").Equals(""))
                input.SetAttr("Mailbox", so.Get("table"));

            // Email is required in every case, and either a password or an OAuth access token must
            // accompany it.
            if (input.GetAttr("Email").Equals(""))
				throw new RSBException("MailMessages", "You must specify the User connection property to connect to Gmail.");
			if (input.GetAttr("password").Equals("") && input.GetAttr("OAuthAccessToken").Equals(""))
				throw new RSBException("MailMessages", "You must specify the Password property for the corresponding User, or obtain an OAuthAccessToken from the GetOAuthAccessToken stored procedure.");

            // Flag pseudocolumns are normalized to upper-cased boolean text with defaults: UIDMode
            // and Overwrite default to false; IsHTML, ShowLabels, ShowThreadId and ShowMsgId
            // default to true. Later checks, such as the IsHTML test in Post, rely on this form.
            string uidmode = Global.ToString(Global.ToBoolean(input.GetAttr("uidmode"), false)).ToUpper();
            input.SetAttr("uidmode", uidmode);

            string ishtml = Global.ToString(Global.ToBoolean(input.GetAttr("IsHTML"), true)).ToUpper();
            input.SetAttr("IsHTML", ishtml);

            string showlabels = Global.ToString(Global.ToBoolean(input.GetAttr("ShowLabels"), true)).ToUpper();
            input.SetAttr("ShowLabels", showlabels);

            string showthreadid = Global.ToString(Global.ToBoolean(input.GetAttr("ShowThreadId"), true)).ToUpper();
            input.SetAttr("ShowThreadId", showthreadid);

            string showmsgid = Global.ToString(Global.ToBoolean(input.GetAttr("ShowMsgId"), true)).ToUpper();
            input.SetAttr("ShowMsgId", showmsgid);

            string overwrite = Global.ToString(Global.ToBoolean(input.GetAttr("Overwrite"), false)).ToUpper();
            input.SetAttr("Overwrite", overwrite);

            // Without these attributes the fields keep their current values.
            if (!input.GetAttr("IncludeMessage").Equals(""))
				includeMessage = Global.ToBoolean(input.GetAttr("IncludeMessage"), false);

            if (!input.GetAttr("DownloadAttachments").Equals(""))
                dlAttachments = Global.ToBoolean(input.GetAttr("DownloadAttachments"), false);

            // Get picks one of four routes in this order: Count reads mailbox totals, Id searches
            // for the listed messages, SearchCriteria or UIDMode runs a search, and anything else
            // lists the mailbox.
            if (action.Equals("Get"))
			{
				if (!input.GetAttr("Count").Equals(""))
				{
					count = input.GetAttr("Count");
					// The mailbox query takes the table as its Id. ProcessResults later maps its
					// message counts to the count column.
					input.SetAttr("Id", input.GetAttr("table"));
					query = "gmailadoMailboxes";
					mp = new StoredProceduresGetMailboxes();
				}
				else if (!so.Get("Id").Equals(""))
				{
                    // A messagestolist already taken from rows@next is kept, so later pages reuse
                    // the first page's list.
                    if (input.GetAttr("messagestolist").Equals(""))
                    {
						string id = so.Get("Id");
						// Ranges include both ends: "5:8" expands to 5,6,7,8, and "5:8,20" gives
						// "5,6,7,8,20". A range whose end is below its start adds nothing.
						if (id.Contains(":"))
						{
							string[] ids = id.Split(',');
							string messages_to_list = "";
							string delim = ",";
							for (int i = 0; i < ids.Length; i++)
							{
								if (ids[i].Contains(":"))
								{
									string[] range = ids[i].Split(':');
									for (int j = Global.ToNumeric(range[0]); j <= Global.ToNumeric(range[1]); j++)
									{
										if (messages_to_list.Length > 0)
											messages_to_list += delim;
										messages_to_list += j;
									}
								}
								else
								{
									if (messages_to_list.Length > 0)
										messages_to_list += delim;
									messages_to_list += ids[i];
								}
							}

							input.SetAttr("messagestolist", messages_to_list);
						}
						else
						{
							// A single plain Id such as "42" turns on IncludeMessage so the body
							// and headers come back; a list such as "4,5" does not.
							if (!id.Contains(","))
							{
								input.SetAttr("IncludeMessage", "TRUE");
								includeMessage = true;
							}
							input.SetAttr("messagestolist", id);
						}
					}
					query = "gmailMailSearch";
					mp = new MailMessagesMessagesSearch();
				}
				else if (!so.Get("SearchCriteria").Equals("") || Global.ToBoolean(uidmode, false))
				{
					query = "gmailMailSearch";
					mp = new MailMessagesMessagesSearch();
				}
				else
				{
					query = "gmailMailListMessages";
					mp = new MailMessagesMailboxMessages();
				}
			}
			else if (action.Equals("Post"))
			{
				// Post needs either To and Subject, which sends the message, or a Mailbox, which
				// puts it there. When both hold, sending wins below.
				if (!((!input.GetAttr("To").Equals("") && !input.GetAttr("Subject").Equals("")) || !input.GetAttr("Mailbox").Equals("")))
					throw new RSBException("MailMessages", "To send an email, you must specify the ToEmail and Subject fields.  To put an email, you must specify a mailbox.");

				if (!input.GetAttr("To").Equals(""))
				{
					string to = input.GetAttr("To");
					// Semicolon-separated recipients become comma-separated, so "a;b" becomes
					// "a,b".
					input.SetAttr("To", Global.StringReplace(to, ";", ","));
				}

				// Both send and put require a body. It goes to html or text depending on IsHTML,
				// which is already normalized to TRUE or FALSE.
				if (!input.GetAttr("MessageBody").Equals(""))
				{
                    if (input.GetAttr("IsHTML").ToLower().Equals("true"))
                        input.SetAttr("html", input.GetAttr("MessageBody"));
                    else
                        input.SetAttr("text", input.GetAttr("MessageBody"));
                }
				else
					throw new RSBException("MailMessages", "You must specify the MessageBody field.");

				if (!input.GetAttr("To").Equals("") && !input.GetAttr("Subject").Equals(""))
				{
					query = "gmailMailSend";
					mp = new MailMessagesSend();
				}
				else if (!input.GetAttr("Mailbox").Equals(""))
				{
					query = "gmailMailPut";
					mp = new MailMessagesPut();
				}

                // Semicolon lists of file names and of base-64 data are split into indexed
                // attachment and attachmentData attributes; the error below demands equal item
                // counts.
                if (!input.GetAttr("Attachments").Equals(""))
                    FormatAttachedOutput(input,
                        new string[] { "attachment" },
                        new string[] { "Attachments" });

                if (!input.GetAttr("AttachmentData").Equals(""))
                {
                    FormatAttachedOutput(input,
                        new string[] { "attachmentData" },
                        new string[] { "AttachmentData" });

                    if (input.GetAttrCount("Attachments") != input.GetAttrCount("AttachmentData"))
						throw new RSBException("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
				}
			}
			else if (action.Equals("Merge"))
			{
				LanguageService updateInput = (LanguageService)so.GetObj("language.service");
				Xml rsbUpdate = updateInput.GetNode("_update");
				// Rejects any update that sets two of Labels, Flags and the new Mailbox at once;
				// in each pair at least one member must be empty.
				if (!((so.Get("Labels").Equals("") || so.Get("Flags").Equals("")) &&
					(rsbUpdate.GetAttr("Mailbox").Equals("") || so.Get("Labels").Equals("")) &&
					(rsbUpdate.GetAttr("Mailbox").Equals("") || so.Get("Flags").Equals(""))))
					throw new RSBException("MailMessages", "You cannot update multiple Labels, Flags, and Mailboxes at the same time.");

				// Only one of the three is handled, checked in the order Labels, Flags, Mailbox.
				// If none is set, the update fails.
				if (!so.Get("Labels").Equals(""))
				{
					query = "gmailMailSetLabels";
					mp = new MailMessagesSetLabels();
				}
				else if (!so.Get("Flags").Equals(""))
				{
					query = "gmailMailSetFlags";
					mp = new MailMessagesSetFlags();
				}
				else if (!rsbUpdate.GetAttr("Mailbox").Equals(""))
				{
					query = "gmailMailMove";
					mp = new MailMessagesMailboxMove();
					// A move sends the message from the table's mailbox to the Mailbox value in
					// the update set, and needs both a source mailbox and the message Id.
					input.SetAttr("destination", rsbUpdate.GetAttr("Mailbox"));
					input.SetAttr("Mailbox", so.Get("table"));

                    if (input.GetAttr("Mailbox").Equals("") || input.GetAttr("Id").Equals(""))
                        throw new RSBException("MailMessages", "You must specify the message Id of the message you want to move.");
				}
				else
					throw new RSBException("MailMessages", "You cannot update this column.");
			}
			else if (action.Equals("Delete"))
			{
				if (so.Get("Id").Equals(""))
					throw new RSBException("MailMessages", "You must specify the Id of the mail item to delete.");

				query = "gmailMailDelete";
				mp = new MailMessagesDelete();
			}
			else
				throw new RSBException("MailMessages", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");

            // Runs for every action. Semicolon lists held under column names such as PartIds are
            // split into the indexed part: attributes.
            FormatAttachedOutput(input, inputFileAttrs, outputFileAttrs);

			// Mailbox names are resolved to full names before rsbFolder captures Mailbox, so
			// results report the resolved name.
			SetRsbFolderAndMailboxValues(input);

			if (!input.GetAttr("Mailbox").Equals(""))
				rsbFolder = input.GetAttr("Mailbox");

			// The chosen operation runs with this object as its handler, and results come back
			// through ProcessResults.
			so.Execute(mp, input, this);
		}

		/// <summary>
		/// Shapes a result. For a count query it copies messagecount or unreadmessagecount into
		/// count, depending on whether Count was allmail or unread. Otherwise it fills Mailbox,
		/// placeholders for fields that need a single message, the paging token and the joined part
		/// lists. In both cases the result is pushed.
		/// </summary>
		public void ProcessResults(Xml top)
        {
            if (!count.Equals(""))
            {
				if (ReBus.EqualsIgnoreCase(count, "allmail"))
                    top.SetAttr("count", top.GetAttr("messagecount"));
				else if (ReBus.EqualsIgnoreCase(count, "unread"))
                    top.SetAttr("count", top.GetAttr("unreadmessagecount"));
            }
            else
            {
				if (!obj.Get("location").Equals(""))
					top.SetAttr("Mailbox", obj.Get("location"));
				else
					top.SetAttr("Mailbox", rsbFolder);

                // Body, headers and attachment data come back only when one message was requested,
                // so other rows get explanatory text instead.
                if (!top.GetAttr("body").Equals("") || includeMessage)
                    top.SetAttr("MessageBody", top.GetAttr("body"));
                else
					top.SetAttr("MessageBody", "Only available when specifying a single message Id.");   

                if (top.GetAttr("headers").Equals("") && !includeMessage)
                    top.SetAttr("Headers", "Only available when specifying a single message Id.");

                // Attachment data is kept only when IncludeMessage is on and either data exists or
                // DownloadAttachments is on.
                if (!((top.GetAttrCount("AttachmentData") != 0 || dlAttachments) && includeMessage))
                    top.SetAttr("AttachmentData", "Only available when specifying a single message Id and DownloadAttachments=true.");

				// Builds the token that Execute parses from rows@next on the next page request.
				if (!top.GetAttr("nextpageindex").Equals(""))
				{
					if (!top.GetAttr("messagestolist").Equals(""))
						top.SetAttr("rows@next", top.GetAttr("nextpageindex") + ";" + top.GetAttr("messagestolist"));
					else
						top.SetAttr("rows@next", top.GetAttr("nextpageindex"));
				}

                // Joins the indexed part: values back into semicolon column values, the reverse of
                // the split done in Execute.
                FormatOutput(top, inputFileAttrs, outputFileAttrs);
            }
            obj.Push();
        }

        /// <summary>
        /// Parallel arrays: entry i of inputFileAttrs is the indexed attribute behind column entry
        /// i of outputFileAttrs, so both must keep the same length and order.
        /// </summary>
        protected internal string[] inputFileAttrs = new string[] { "part:filename", "AttachmentData", "part:contenttype", "part:filename", "part:id", "part:size" };
        protected internal string[] outputFileAttrs = new string[] { "Attachments", "AttachmentData", "PartContentTypes", "PartFilenames", "PartIds", "PartSizes" };
        protected internal string[] colUID = new string[] { "text", "html" };
        protected internal string[] colFullBody = new string[] { "MessageBody", "MessageBody" };

		protected internal bool includeMessage = false;
        protected internal bool dlAttachments = false;
		protected internal string rsbFolder = "";
		/// <summary>
		/// Empty unless Count was given in a Get; a non-empty value selects the count branch of
		/// ProcessResults.
		/// </summary>
		protected internal string count = "";

        /// <summary>
        /// Splits each listed column value on semicolons and writes each trimmed piece at index j
        /// of the matching indexed attribute. For example, Attachments "a.txt; b.pdf" gives
        /// attachment "a.txt" at 0 and "b.pdf" at 1. PartFilenames pieces lose their double quotes,
        /// and columns with no value are skipped.
        /// </summary>
        private void FormatAttachedOutput(Xml input, string[] fileAttrs, string[] dataAttrs)
        {
            for (int i = 0; i < fileAttrs.Length; i++)
            {
                if (input.GetAttrCount(dataAttrs[i]) > 0)
                {
					string[] attachments = input.GetAttr(dataAttrs[i]).Split(';');
					for (int j = 0; j < attachments.Length; j++)
                    {
						string attachment = attachments[j].Trim();
						if (dataAttrs[i].Equals("PartFilenames"))
							input.SetAttr(fileAttrs[i], Global.StringReplace(attachment, "\"", ""), j);
						else
							input.SetAttr(fileAttrs[i], attachment, j);
					}
                }
            }
        }

        /// <summary>
        /// Joins all values of each indexed attribute with "; " into its column, quoting
        /// PartFilenames items: file names a.txt and b.pdf give "a.txt"; "b.pdf". A column is
        /// written only when its attribute has values. The local count hides the field of the same
        /// name.
        /// </summary>
        private void FormatOutput(Xml input, string[] fileAttrs, string[] dataAttrs)
        {
            for (int i = 0; i < fileAttrs.Length; i++)
            {
                int count = input.GetAttrCount(fileAttrs[i]);
                string val = "";
                if (count > 0)
                {
                    for (int j = 0; j < count; j++)
                    {
                        if (val.Length > 0)
                            val += "; ";
						if (dataAttrs[i].Equals("PartFilenames"))
							val += "\"" + input.GetAttr(fileAttrs[i], j) + "\"";
						else
							val += input.GetAttr(fileAttrs[i], j);
                    }

                    input.SetAttr(dataAttrs[i], val);
                }
            }
        }

		/// <summary>
		/// Asks the table catalog for the tables of the current query and connection. A mailbox or
		/// destination that matches a catalog TableName, ignoring case, is replaced with that
		/// entry's full table name. Values with no match stay as given.
		/// </summary>
		private void SetRsbFolderAndMailboxValues(Xml input)
		{
			Xml tables = obj.NewXml();
			LanguageService language = (LanguageService)obj.GetObj("language.service");
			Xml query = language.GetNode("_query");
			tables.SetAttr("query:table", Global.GetIfNotNull(query.GetAttr("Table"), ""));

			tables.SetAttr("connectionobject", Global.GetIfNotNull(input.GetAttr("connectionobject"), ""));

			Xml[] listTables = obj.Select(new TableCatalog(), tables);
			foreach (Xml tab in listTables)
			{
				String table = tab.GetAttr("TableName");
				String realTableName = tab.GetAttr("other:FullTableName");

				if (!input.GetAttr("mailbox").Equals(""))
				{
					String mailbox = input.GetAttr("mailbox");
					if (ReBus.EqualsIgnoreCase(mailbox, table))
						input.SetAttr("mailbox", realTableName);
				}
				if (!input.GetAttr("destination").Equals(""))
				{
					String destination = input.GetAttr("destination");
					if (ReBus.EqualsIgnoreCase(destination, table))
						input.SetAttr("destination", realTableName);
				}
			}
		}
	}
}
