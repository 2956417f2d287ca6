/*
 * Implements the MailMessages table on top of EmailAdoCore by turning each SQL action into one
 * remote email procedure. ExecuteQuery normalises the input tuple: it decodes the paging token,
 * detects Gmail, rewrites flags as YES/NO and fills defaults. It then adds query inputs, and the
 * IMAP or POP check chooses RemoteTableName and RemoteProcedure. Finally it splits attachment
 * lists into indexed values and resolves mailbox names to full table names. ExecuteSearch fills
 * output tuples with placeholder text, the re-encoded paging token and joined part lists. Instance
 * fields such as m_count, m_includeMessage and m_destination carry state from the query step into
 * the search step, so ExecuteQuery must run first.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using CPL = EvdeFen.Remoting.Rsb;
using MW = MelmeTro.modWork;
using PD = MelmeTro.modPublic;
using Str = MelmeTro.modString;
using rsbWD = EvdeFen.Remoting.Rsb.modProxyDataSet;
using WS = MelmeTro.modWorkspaceOps;
using AS = MelmeTro.modAddressSpace;
using CD = EvdeFen.Remoting.Rsb.modDataConversion;
using IO = System.IO;

namespace EvdeFen.ODBC.Email.Remoting.EmailadoOps 
{
  internal class MessageEntities : EmailAdoCore 
  {
    protected internal bool m_includeMessage = false;
    protected internal bool m_downloadAttachments = false;
    /// <summary>
    /// Index-aligned with m_attachmentColumns: entry i of this array is the tuple key for column i
    /// of that one. "part:filename" appears twice, so it feeds both Attachments and PartFilenames.
    /// </summary>
    protected internal string[] m_attachments = {"part:filename", "AttachmentData", "part:contenttype", "part:filename", "part:id", "part:size"};
    protected internal string[] m_attachmentColumns = {"Attachments", "AttachmentData", "PartContentTypes", "PartFilenames", "PartIds", "PartSizes"};
    protected internal string[] m_contentColumns = {"text", "html"};
    protected internal string[] m_bodyColumns = {"MessageBody", "MessageBody"};
    /// <summary>
    /// Set at the end of performIMAPQueryChecks when the query has no Mailbox location, and echoed
    /// as Mailbox by ExecuteSearch.
    /// </summary>
    protected internal string m_destination = "";
    /// <summary>
    /// A non-empty value, taken from the Count input on an IMAP Get, switches ExecuteSearch to
    /// count-only output.
    /// </summary>
    protected internal string m_count = "";
    
    protected internal override void ExecuteQuery(CPL.Tuple prmTuple) 
    {
      
      // The paging token has the form "start;list", split at the first semicolon. For example,
      // "26;5,6,7" gives startpageindex "26" and messagestolist "5,6,7"; a token without a
      // semicolon is used whole as startpageindex.
      if (!MW.isNull(prmTuple.GetValueString("rows@next"))) 
      {
        string strRows = prmTuple.GetValueString("rows@next");
        if (strRows.Contains(";")) 
        {
          prmTuple.Add("startpageindex", strRows.Substring(0, strRows.IndexOf(";")));
          prmTuple.Add("messagestolist", strRows.Substring(strRows.IndexOf(";") + 1));
        }
        else
          prmTuple.Add("startpageindex", strRows);
      }

      // A substring match on the user name is enough to mark the connection as Gmail;
      // EmailService=gmail below has the same effect.
      if(prmTuple.GetValueString("user").ToLower().Contains("gmail.com") || prmTuple.GetValueString("user").ToLower().Contains("google.com"))
        prmTuple.Add("isgmailspecial", "true");

      if(!MW.isNull(prmTuple.GetValueString("EmailService")))
      {
        string strService = prmTuple.GetValueString("EmailService").ToLower();
        if(strService.Equals("gmail"))
            prmTuple.Add("isgmailspecial", "true");
        else
        {   // old dll upgrade
            // For any other service these flags are forced to FALSE before the YES/NO
            // normalisation below, so they end up "NO" whatever the user supplied.
            prmTuple.Add("ShowLabels", "FALSE");
            prmTuple.Add("ShowThreadId", "FALSE");
            prmTuple.Add("ShowMsgID", "FALSE");
        }
      }
      
      if(MW.isNull(prmTuple.GetValueString("Mailbox"))) // old dll upgrade
        prmTuple.Add("Mailbox", prmTuple.GetValueString("table"));
      if (MW.isNull(prmTuple.GetValueString("ItemsPerPage"))) // old dll upgrade
      prmTuple.Add("ItemsPerPage", "25");

	  // Each flag is rewritten as upper-case "YES" or "NO", with the default given here. For
	  // example, a missing IsHTML becomes "YES" and a missing Overwrite becomes "NO". The later
	  // checks compare IsHTML against "yes", so they depend on this step.
	  string UIDMode = Str.booleanToYesNo(Str.booleanValue(prmTuple.GetValueString("uidmode"), false)).ToUpper();
      prmTuple.Add("uidmode", UIDMode);
      string strIsHTML = Str.booleanToYesNo(Str.booleanValue(prmTuple.GetValueString("IsHTML"),true)).ToUpper();
      prmTuple.Add("IsHTML", strIsHTML);
      string strShowLabels = Str.booleanToYesNo(Str.booleanValue(prmTuple.GetValueString("ShowLabels"), true)).ToUpper();
      prmTuple.Add("ShowLabels", strShowLabels);
      string strShowThreadId = Str.booleanToYesNo(Str.booleanValue(prmTuple.GetValueString("ShowThreadId"), true)).ToUpper();
      prmTuple.Add("ShowThreadId", strShowThreadId);
      string strShowMsgId = Str.booleanToYesNo(Str.booleanValue(prmTuple.GetValueString("ShowMsgId"), true)).ToUpper();
      prmTuple.Add("ShowMsgId", strShowMsgId);
      string strOverwrite = Str.booleanToYesNo(Str.booleanValue(prmTuple.GetValueString("Overwrite"), false)).ToUpper();
      prmTuple.Add("Overwrite", strOverwrite);
	  
      // These fields keep their earlier value unless the input is actually present.
      if (!MW.isNull(prmTuple.GetValueString("IncludeMessage"))) 
        m_includeMessage = Str.booleanValue(prmTuple.GetValueString("IncludeMessage"), false);

      if (!MW.isNull(prmTuple.GetValueString("DownloadAttachments")))
        m_downloadAttachments = Str.booleanValue(prmTuple.GetValueString("DownloadAttachments"), false);
    
      if(MW.equalsIgnoreCase(LocalProtocol,"IMAP"))
      {
        // IMAP also receives count, searchcriteria and orderby, each looked up in the query under
        // a "MailMessages" prefix where no special case applies.
        EmailAdoQueryInputs.addQueryInputs(WorkspaceOps, prmTuple, "MailMessages", new string[] {"count", "maxitems", "searchcriteria", "orderby"});
        performIMAPQueryChecks(prmTuple);
      }
      else if(MW.equalsIgnoreCase(LocalProtocol,"POP"))
      {
        EmailAdoQueryInputs.addQueryInputs(WorkspaceOps, prmTuple, "MailMessages", new string[] {"maxitems"});
        performPOPQueryChecks(prmTuple);
      }
      else
        throw Str.d("EmailError", "Unsupported protocol: [" + LocalProtocol + "]. Valid values are IMAP,POP.");

      // Runs after the protocol checks, which may already have split Attachments and
      // AttachmentData for a Post.
      addCoreInputs(prmTuple, m_attachments, m_attachmentColumns);
      // Runs last, so any mailbox or destination set by the checks above gets resolved to a full
      // table name.
      performAdditionalRedirectCheck(prmTuple);
    }

    protected internal override void ExecuteSearch(CPL.Tuple prmTuple) 
    {
      // In count mode only the count is produced; the message columns below are not filled.
      if (!MW.isNull(this.m_count))
      {
        // "allmail" maps to messagecount and "unread" maps to unreadmessagecount; any other Count
        // value adds nothing.
        if (MW.equalsIgnoreCase(m_count, "allmail"))
          prmTuple.Add("count", prmTuple.GetValueString("messagecount"));
        else if (MW.equalsIgnoreCase(m_count, "unread"))
          prmTuple.Add("count", prmTuple.GetValueString("unreadmessagecount"));
      }
      else
      {
        // A user may specify the Mailbox column in the WHERE clause, in which case we will just echo it to them, otherwise, set it to what we know.

        if (!MW.isNull(WorkspaceOps.getTupleValue("location")))
          prmTuple.Add("Mailbox", WorkspaceOps.getTupleValue("location"));
        else
          prmTuple.Add("Mailbox", m_destination);

        // The placeholder text replaces the body unless a body came back or a single message was
        // requested.
        if (MW.isNull(prmTuple.GetValueString("body")) && !m_includeMessage)
          prmTuple.Add("MessageBody", "Available when specifying only a single message Id.");
        else
          prmTuple.Add("MessageBody", prmTuple.GetValueString("body"));

        if(MW.isNull(prmTuple.GetValueString("headers")) && !m_includeMessage)
          prmTuple.Add("Headers", "Available when specifying only a single message Id.");

        // Real AttachmentData is kept only when the message is included and either data came back
        // or DownloadAttachments is true; in every other case the placeholder is written.
        if (!((prmTuple.AnyEx("AttachmentData") != 0 || m_downloadAttachments) && m_includeMessage))
          prmTuple.Add("AttachmentData", "Available when specifying only a single message Id and DownloadAttachments=true.");
        
        // Rebuilds the token in the same "start;list" form that ExecuteQuery splits apart.
        if (!MW.isNull(prmTuple.GetValueString("nextpageindex")))
        {
          if (!MW.isNull(prmTuple.GetValueString("messagestolist")))
            prmTuple.Add("rows@next", prmTuple.GetValueString("nextpageindex") + ";" + prmTuple.GetValueString("messagestolist"));
          else
            prmTuple.Add("rows@next", prmTuple.GetValueString("nextpageindex"));
        }

        // Turns the indexed part values back into semicolon-separated columns.
        getCoreOutputs(prmTuple, m_attachments, m_attachmentColumns);
      }
    }

    /// <summary>
    /// Chooses the remote procedure from Action, which is compared case-sensitively against "Get",
    /// "Post", "Merge" and "Delete".
    /// </summary>
    private void performIMAPQueryChecks(CPL.Tuple prmTuple)
    {
      if (Action.Equals("Get"))
      {
        // A Count input redirects the query to the Mailboxes procedure, with Id set to the table
        // name.
        if (!MW.isNull(prmTuple.GetValueString("Count")))
        {
          //IMAP Get allmail (COUNT) and IMAP Get unread have different outputs
          m_count = prmTuple.GetValueString("Count");
          prmTuple.Add("Id", prmTuple.GetValueString("table"));
          RemoteTableName = "emailadoMailboxes";
          RemoteProcedure = new Mailboxes();
        }
        else if (!MW.isNull(WorkspaceOps.getTupleValue("Id")))
        {
          // The Id list is expanded only when no message list has already been set from a paging
          // token.
          if (MW.isNull(prmTuple.GetValueString("messagestolist")))
          {
            //the id comes in form 1:100,101:103 --> 1,2,...,100,101,102,103
            string in_list = WorkspaceOps.getTupleValue("Id");

            // Ranges are expanded and plain ids are kept. For example, "1:3,7" becomes "1,2,3,7".
            // A reversed range such as "5:3" adds nothing, because the loop condition fails at
            // once.
            if (in_list.Contains(":")) 
            {
              string[] parts = in_list.Split(',');

              string out_list = "", separator = ",";

              for (int i = 0; i < parts.Length; i++) 
              {
                if (parts[i].Contains(":")) 
                {
                  string[] intervals = parts[i].Split(':');
                  long low = MW.lngValue(intervals[0]);

                  while (low <= MW.lngValue(intervals[1])) 
                  {
                    if (out_list.Length > 0)
                      out_list += separator;

                    out_list += low;
                    low++;
                  }
                }
                else 
                {
                  if (out_list.Length > 0)
                    out_list += separator;

                  out_list += parts[i];
                }
              }

              prmTuple.Add("messagestolist", out_list);
            }
            else
            {
              // A single id with no comma turns on full-message retrieval, which covers body,
              // headers and attachment data.
              if (!in_list.Contains(",")) 
              {
                prmTuple.Add("IncludeMessage", "TRUE");
                m_includeMessage = true;
              }
              prmTuple.Add("messagestolist", in_list);
            }
          }
          RemoteTableName = "imapSearch";
          RemoteProcedure = new ImapSearch();
        }
        else if(!MW.isNull(prmTuple.GetValueString("SearchCriteria")) || Str.booleanValue(prmTuple.GetValueString("uidmode"), false))
        {
          RemoteTableName = "imapSearch";
          RemoteProcedure = new ImapSearch();
        }
        else
        {
          RemoteTableName = "imapListMessages";
          RemoteProcedure = new ImapListMessages();
        } 
      } 
      else if (Action.Equals("Post"))
      {
        // A Post needs either To and Subject, which send the message, or a Mailbox, which stores
        // it.
        if ((MW.isNull(prmTuple.GetValueString("To")) || MW.isNull(prmTuple.GetValueString("Subject"))) && MW.isNull(prmTuple.GetValueString("Mailbox")))
          throw Str.d("MailMessages", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");

        if (!MW.isNull(prmTuple.GetValueString("To")))
        {
          string strTo = prmTuple.GetValueString("To");
          // Recipients separated by semicolons are sent with commas instead.
          prmTuple.Add("To", MW.replaceAll(strTo, ";", ","));
        }

        if (!MW.isNull(prmTuple.GetValueString("MessageBody")))
        {
          // This relies on IsHTML having been normalised to "YES" or "NO" in ExecuteQuery.
          if (prmTuple.GetValueString("IsHTML").ToLower().Equals("yes"))
            prmTuple.Add("html", prmTuple.GetValueString("MessageBody"));
          else
            prmTuple.Add("text", prmTuple.GetValueString("MessageBody"));
        }
        else
          throw Str.d("MailMessages", "You must specify a MessageBody.");
        
        // When both sets of inputs are present, sending takes precedence over putting the message
        // in a mailbox.
        if(!MW.isNull(prmTuple.GetValueString("To")) && !MW.isNull(prmTuple.GetValueString("Subject")))
        {
          RemoteTableName = "smtpSendMessage";
          RemoteProcedure = new SmtpSendMessage();
        }
        else if(!MW.isNull(prmTuple.GetValueString("Mailbox")))
        {
            RemoteTableName = "imapPut";
            RemoteProcedure = new ImapPut();
        }
        
        if (!MW.isNull(prmTuple.GetValueString("Attachments")))
          addCoreInputs(prmTuple, new string[] {"attachment"}, new string[] {"Attachments"});

        if (!MW.isNull(prmTuple.GetValueString("AttachmentData")))
        {
          addCoreInputs(prmTuple, new string[] { "attachmentData" }, new string[] { "AttachmentData" });
          // m_attachmentColumns[0] is "Attachments", so the file name list and the data list must
          // have the same number of entries.
          if (prmTuple.AnyEx(m_attachmentColumns[0]) != prmTuple.AnyEx("AttachmentData"))
            throw Str.d("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
        }
      } 
      else if (Action.Equals("Merge"))
      {
        // Once we have the desination mailbox, we need to do an imapMove

        CPL.Language lang = (CPL.Language)this.WorkspaceOps.getProxyObject("language.service");
        // The _update tuple holds the values from the UPDATE's SET list; Mailbox here is the
        // target mailbox.
        CPL.Tuple query = lang.newTuple("_update");


        // At most one of Labels, Flags and the target Mailbox may be set. For example, setting
        // both Labels and Flags makes the first clause false, and the update throws.
        if (!((MW.isNull(WorkspaceOps.getTupleValue("Labels")) || MW.isNull(WorkspaceOps.getTupleValue("Flags")))
              && (MW.isNull(query.GetValueString("Mailbox")) || MW.isNull(WorkspaceOps.getTupleValue("Labels")))
              && (MW.isNull(query.GetValueString("Mailbox")) || MW.isNull(WorkspaceOps.getTupleValue("Flags")))))
            throw Str.d("MailMessages", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.");

        if (!MW.isNull(WorkspaceOps.getTupleValue("Labels")))
        {
          if(!Str.booleanValue(prmTuple.GetValueString("isgmailspecial"), false))
              throw Str.d("MailMessages", "This feature is limited to use with Google only.");
          
          RemoteTableName = "imapSetLabels";
          RemoteProcedure = new ImapSetLabels();
        }
        else if (!MW.isNull(WorkspaceOps.getTupleValue("Flags")))
        {
          RemoteTableName = "imapSetFlags";
          RemoteProcedure = new ImapSetFlags();
        }
        else if (!MW.isNull(query.GetValueString("Mailbox")))
        {
          RemoteTableName = "imapMove";
          RemoteProcedure = new ImapMove();

          // The target mailbox becomes destination, and the source Mailbox is taken from the table
          // name.
          prmTuple.Add("destination", query.GetValueString("Mailbox"));
          prmTuple.Add("Mailbox", prmTuple.GetValueString("Table"));

          if (MW.isNull(prmTuple.GetValueString("Mailbox")) || MW.isNull(prmTuple.GetValueString("Id")))
            throw Str.d("MailMessages", "You must specify both the the Message Id of the message you want to move.");
        }
        else
        {
          throw Str.d("MailMessages", "You cannot update this column.");
        }
      } 
      else if (Action.Equals("Delete"))
      {
        if (MW.isNull(WorkspaceOps.getTupleValue("Id")))
          throw Str.d("MailMessages", "You must specify the Id of the mail item to delete.");

        RemoteTableName = "imapDelete";
        RemoteProcedure = new ImapDelete();
      } 
      else
        throw Str.d("MailMessages", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");

      // Records the mailbox so that ExecuteSearch can echo it when no Mailbox location was given.
      if (MW.isNull(WorkspaceOps.getTupleValue("Mailbox")))
        m_destination = prmTuple.GetValueString("Mailbox");
    }

    /// <summary>
    /// POP supports only Get, Delete and Post; Post always sends through SMTP.
    /// </summary>
    private void performPOPQueryChecks(CPL.Tuple prmTuple)
    {
        if (Action.Equals("Get"))
        {
            // A given id reads exactly one message: startid is set to the id, maxitems to 1, and
            // the full message is included.
            if (!MW.isNull(prmTuple.GetValueString("id")))
            {
                prmTuple.Add("startid", prmTuple.GetValueString("id"));
                prmTuple.Add("maxitems", "1");
                prmTuple.Add("IncludeMessage", "TRUE");
                m_includeMessage = true;
            }

            RemoteTableName = "popListMessages";
            RemoteProcedure = new PopListMessages();
        }
        else if (Action.Equals("Delete"))
        {
            if (MW.isNull(WorkspaceOps.getTupleValue("Id")))
                throw PD.makeException("MailMessages", "You must specify the Id of the mail item to delete.");

            RemoteTableName = "popDelete";
            RemoteProcedure = new PopDelete();
        }
        else if (Action.Equals("Post"))
        {
            // Unlike IMAP, POP has no put, so To and Subject are both mandatory.
            if (MW.isNull(prmTuple.GetValueString("To")) || MW.isNull(prmTuple.GetValueString("Subject")))
                throw PD.makeException("MailMessages", "To send an email, you must specify the ToEmail and Subject.");

            if (!MW.isNull(prmTuple.GetValueString("To")))
            {
                string strTo = prmTuple.GetValueString("To");
                prmTuple.Add("To", MW.replaceAll(strTo, ";", ","));
            }

            if (!MW.isNull(prmTuple.GetValueString("MessageBody")))
            {
                if (prmTuple.GetValueString("IsHTML").ToLower().Equals("yes"))
                    prmTuple.Add("html", prmTuple.GetValueString("MessageBody"));
                else
                    prmTuple.Add("text", prmTuple.GetValueString("MessageBody"));
            }
            else
                throw PD.makeException("MailMessages", "You must specify a MessageBody.");

            RemoteTableName = "smtpSendMessage";
            RemoteProcedure = new SmtpSendMessage();

            if (!MW.isNull(prmTuple.GetValueString("Attachments")))
                addCoreInputs(prmTuple, new string[] { "attachment" }, new string[] { "Attachments" });

            if (!MW.isNull(prmTuple.GetValueString("AttachmentData")))
            {
                addCoreInputs(prmTuple, new string[] { "attachmentData" }, new string[] { "AttachmentData" });
                if (prmTuple.AnyEx(m_attachmentColumns[0]) != prmTuple.AnyEx("AttachmentData"))
                    throw PD.makeException("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
            }
            
        }
        else
            throw PD.makeException("MailMessages", "Action not supported. You must execute SELECT, INSERT, or DELETE.");
    }

    //Make a list with tuples to retrieve the attachments and the attachmentsdata
    private void addCoreInputs(CPL.Tuple prmTuple, string[] prmList, string[] prmOutputList)
    {
        // Splits each semicolon list into indexed tuple values. For example, Attachments "a.txt;
        // b.pdf" gives attachment[0]="a.txt" and attachment[1]="b.pdf". Values are trimmed, and
        // PartFilenames loses its double quotes.
        for (int a = 0; a < prmList.Length; a++)
        {
            // Columns with no values are skipped, so a missing column adds nothing.
            if (prmTuple.AnyEx(prmOutputList[a]) > 0)
            {
                string list = prmTuple.GetValueString(prmOutputList[a]);
                string[] tmp_list = list.Split(';');
                
                for (int i = 0; i < tmp_list.Length; i++)
                {
                    string value = tmp_list[i].Trim();

                    if (prmOutputList[a].Equals("PartFilenames"))
                    {
                        prmTuple.AddEx(prmList[a], value.Replace("\"", ""), i);
                    }
                    else
                    {
                        prmTuple.AddEx(prmList[a], value, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The inverse of addCoreInputs: indexed values are joined with "; ", and PartFilenames entries
    /// are wrapped in double quotes. For example, part:filename values a.txt and b.pdf become
    /// PartFilenames "\"a.txt\"; \"b.pdf\"". A key with no values leaves its column unset.
    /// </summary>
    private void getCoreOutputs(CPL.Tuple prmTuple, string[] prmList, string[] prmOutputList)
    {
        for (int a = 0; a < prmList.Length; a++)
        {
            int count = prmTuple.AnyEx(prmList[a]);
            string output = "";
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (output.Length > 0)
                        output += "; ";

                    if (prmOutputList[a].Equals("PartFilenames"))
                    {
                        output = output + "\"" + prmTuple.GetValue(prmList[a], i) + "\"";
                    }
                    else
                    {
                        output += prmTuple.GetValue(prmList[a], i);
                    }
                }

                prmTuple.Add(prmOutputList[a], output);
            }
        }
    }

    //modify mailbox and destination values to absolute values
    private void performAdditionalRedirectCheck(CPL.Tuple prmTuple)
    {
        // Lists tables through the SystemTables procedure, using the query's table and connection
        // object, then swaps a matching mailbox or destination name for the full table name.
        CPL.Tuple tmp_tuple = this.WorkspaceOps.newTuple();
        CPL.Language lang = (CPL.Language)this.WorkspaceOps.getProxyObject("language.service");
        CPL.Tuple query_tuple = lang.newTuple("_query");

        tmp_tuple.Add("query:table", MW.nvlNull(query_tuple.GetValueString("Table"),""));
        tmp_tuple.Add("connectionobject", MW.nvlNull(prmTuple.GetValueString("connectionobject"), ""));

        CPL.Tuple[] tables = this.WorkspaceOps.executeProcedure(new AS.SystemTables(), tmp_tuple);

        foreach (CPL.Tuple table in tables) //check name and assign it the full-table name if we have it - ignore miss-capitalizations
        {
            string table_name = table.GetValueString("TableName");
            string mod_name = table.GetValueString("other:FullTableName");

            if(!MW.isNull(prmTuple.GetValueString("mailbox")))
            {
                string mailbox = prmTuple.GetValueString("mailbox");
                if(MW.equalsIgnoreCase(mailbox, table_name))
                {
                    // A value that has already been replaced is compared against the remaining
                    // tables' short names.
                    prmTuple.Add("mailbox", mod_name);
                }
            }

            if(!MW.isNull(prmTuple.GetValueString("destination")))
            {
                string dest = prmTuple.GetValueString("destination");
                if(MW.equalsIgnoreCase(dest, table_name))
                {
                    prmTuple.Add("destination", mod_name);
                }
            }

        }
    }
  }
}
