/*
 * Implements an IMAP client session on top of HttpClientBase. Public setters and the string-keyed
 * GetOption handler fill fields, and RunAction numbers drive Execute, which builds one or more
 * tagged commands and sends them through SendCommand. SendCommand reads each reply into est and
 * uses currentAction and responseMode to route untagged lines to a parser (select, list, fetch,
 * headers, body, ACL). The parsers fill the message, part, folder and header lists and fire
 * IImapListener callbacks. Only one action runs at a time: Execute checks currentAction under
 * SyncRoot and clears it in its finally block. ReadResponseLiteral joins {n} literals into one
 * reply before parsing, except during text and part fetches, where ParseBodyResponse reads the
 * literal line by line.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;

namespace ConnectionProperties
{
   /// <summary>
   /// Session state lives in plain fields that persist between actions unless an action or
   /// ClearMessageInfo resets them. ResetState restores most fields to their declared values;
   /// profile, charsetAliases, disconnectAfterIdle, idleDoneTag and the Gmail search and label
   /// fields are left as they are.
   /// </summary>
   class ImapConnection : HttpClientBase
   {
      private string aclIdentifier = "";
      private string aclRights = "";
      /// <summary>
      /// Number of the action Execute is running, or 0 when none is. Besides choosing how
      /// SendCommand parses replies, the values 52, 53 and 55 are checked by the IDLE code in
      /// Execute, GetOption and OnDataReceived.
      /// </summary>
      private int currentAction = 0;
      /// <summary>
      /// Takes priority over currentAction for untagged replies. 29 sends each line to
      /// ParseFetchResponse during the per-message fetches of a search, 30 takes a SORT result, and
      /// 56 marks the repeat header-plus-BODYSTRUCTURE fetch of action 19. Execute sets it to 0 at
      /// the start and end of every action.
      /// </summary>
      private int responseMode = 0;
      private string rawCommand = "";
      private string folder = "Inbox";
      private string folderFlags = "";
      private string messageContentEncoding = "";
      private string messageCharset = "";
      private string messageContentType = "";
      private int messageCount = 0;
      private string messageDate = "";
      private string messageInternalDate = "";
      private string messageFlags = "";
      private string messageFrom = "";
      /// <summary>
      /// -1 means no limit; otherwise AddHeader stops adding new fields once this many are stored.
      /// </summary>
      private int headerLimit = -1;
      private ObjectList messageHeaders = new ObjectList();
      private string messageId = "";
      private string messageInReplyTo = "";
      private string messageIdHeader = "";
      private string messageReplyTo = "";
      private string messageSender = "";
      private string messageSet = "";
      private string gmailMessageId = "";
      private string gmailThreadId = "";
      private string gmailLabels = "";
      private long messageSize = (long)0;
      private long messageSizeLong = (long)0;
      private string messageSubject = "";
      private ByteBuffer messageText = new ByteBuffer();
      private string textCharset = "";
      /// <summary>
      /// Flat array of alias pairs: even slots hold the name to match and odd slots the
      /// replacement, so "a=b,c=d" becomes [a, b, c, d]. It is null when no aliases are set.
      /// </summary>
      private string[] charsetAliases = null;
      private string newFolderName = "";
      private string partId = "";
      private string password = "";
      private int recentCount = 0;
      private string partHeaders = "";
      private string searchCriteria = "";
      private string sortCriteria = "";
      private string capabilities = "";
      private string lastFetchResponse = "";
      /// <summary>
      /// Item list sent by the per-result fetches of a search and, through GetFetchItems, by action
      /// 19. SetServerProfile swaps in a list that adds the X-GM items.
      /// </summary>
      private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
      private bool idleEnabled = false;
      private bool disconnectAfterIdle = false;
      private bool suppressEvents = false;
      private bool useUids = false;
      private bool peek = false;
      private string userName = "";
      /// <summary>
      /// Raw untagged SEARCH or SORT line captured during action 9; its first two tokens are
      /// skipped when the numbers are read.
      /// </summary>
      private string searchResponse = null;
      private bool folderSelected = false;
      private bool captureResponses = false;
      private bool foldedHeaders = false;
      private long rangeStart = (long)0;
      private long rangeEnd = (long)0;
      private bool ignoreEmptyHeaders = false;
      private bool autoDecodeText = false;
      private bool autoDecodeParts = false;
      private bool autoDecodeHeaders = true;
      private bool alwaysReturnUids = false;
      private string uidValidity = "";
      /// <summary>
      /// When true, a search only records the matched numbers instead of fetching each message. The
      /// FetchAfterSearch option exposes the inverse.
      /// </summary>
      private bool skipFetchAfterSearch = false;
      private string authorizationIdentity = "";
      private string partEncoding = "";
      private string partCharset = "";
      /// <summary>
      /// Incremented before each command so every command gets a new numeric tag. SendContinuation
      /// checks replies against its current value.
      /// </summary>
      private int commandTag = 0;
      private IImapListener listener = null;
      /// <summary>
      /// For these three limits, -1 means unlimited, 0 stores nothing but still notifies the
      /// listener, and a positive value caps the list.
      /// </summary>
      private int messagePartLimit = -1;
      private int messageInfoLimit = -1;
      private int mailboxLimit = -1;
      private ObjectList recipients = new ObjectList();
      private ObjectList messageParts = new ObjectList();
      private ObjectList messageInfos = new ObjectList();
      private ObjectList folders = new ObjectList();
      private bool utf7FolderNames = true;
      /// <summary>
      /// A single AsnReader instance serves both folder-name conversion and DecodeContent, so
      /// DecodeContent sets its state again on every call.
      /// </summary>
      private AsnReader utf7Codec = new AsnReader(null, new object());
      private string appendDateTime = "";
      private bool useAttachmentNameParam = false;
      /// <summary>
      /// When non-empty, BuildStoreItems stores this item with StoreItemValue instead of FLAGS. The
      /// Gmail label methods set both and clear them in finally.
      /// </summary>
      protected internal string StoreItemName = "";
      protected internal string StoreItemValue = "";
      private bool includeHeaders = false;
      private bool fetchTextAndHeaders = false;
      private bool sendIdCommand = false;
      private string profile = "";
      /// <summary>
      /// Tag whose completion line OnDataReceived treats as the end of IDLE after DONE has been
      /// sent.
      /// </summary>
      private string idleDoneTag = "";
      private string gmailSearchRaw = "";
      private string gmailSearchId = "";
      private string gmailSearchThreadId = "";
      private string gmailSearchLabels = "";
      private string lastGmailMessageId = "";
      private string lastGmailThreadId = "";
      private string gmailMessageLabels = "";

      /// <summary>
      /// An owner that implements IImapListener becomes the listener at once, so callbacks reach it
      /// without a SetListener call.
      /// </summary>
      public ImapConnection(object owner,object context):base(owner,context)
      {
         if (owner is IImapListener)
         {
            this.listener=(IImapListener)owner;
         }
         ResetState();
      }

      public override void Reset()
      {
         ResetState();
      }

      /// <summary>
      /// The lists and the message buffer are replaced by new instances rather than cleared, so a
      /// reference a caller kept to an old list no longer follows session state.
      /// </summary>
      private void ResetState()
      {
         this.aclIdentifier="";
         this.aclRights="";
         this.currentAction=0;
         this.responseMode=0;
         this.rawCommand="";
         this.folder="Inbox";
         this.folderFlags="";
         this.messageContentEncoding="";
         this.messageCharset="";
         this.messageContentType="";
         this.messageCount=0;
         this.messageDate="";
         this.messageInternalDate="";
         this.messageFlags="";
         this.messageFrom="";
         this.headerLimit=-1;
         this.messageHeaders=new ObjectList();
         this.messageId="";
         this.messageInReplyTo="";
         this.messageIdHeader="";
         this.messageReplyTo="";
         this.messageSender="";
         this.messageSet="";
         this.gmailMessageId="";
         this.gmailThreadId="";
         this.gmailLabels="";
         this.messageSize=(long)0;
         this.messageSizeLong=(long)0;
         this.messageSubject="";
         this.messageText=new ByteBuffer();
         this.textCharset="";
         this.newFolderName="";
         this.partId="";
         this.password="";
         this.recentCount=0;
         this.partHeaders="";
         this.searchCriteria="";
         this.sortCriteria="";
         this.capabilities="";
         this.lastFetchResponse="";
         this.fetchOption="(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
         this.idleEnabled=false;
         this.useUids=false;
         this.peek=false;
         this.userName="";
         this.searchResponse=null;
         this.folderSelected=false;
         this.captureResponses=false;
         this.foldedHeaders=false;
         this.suppressEvents=false;
         this.rangeStart=(long)0;
         this.rangeEnd=(long)0;
         this.ignoreEmptyHeaders=false;
         this.autoDecodeParts=false;
         this.autoDecodeText=false;
         this.autoDecodeHeaders=true;
         this.alwaysReturnUids=false;
         this.uidValidity="";
         this.skipFetchAfterSearch=false;
         this.authorizationIdentity="";
         this.partEncoding="";
         this.partCharset="";
         this.commandTag=0;
         this.messagePartLimit=-1;
         this.messageInfoLimit=-1;
         this.mailboxLimit=-1;
         this.recipients=new ObjectList();
         this.messageParts=new ObjectList();
         this.messageInfos=new ObjectList();
         this.folders=new ObjectList();
         this.utf7FolderNames=true;
         this.utf7Codec=new AsnReader((object)null,new object());
         this.appendDateTime="";
         this.useAttachmentNameParam=false;
         this.StoreItemName="";
         this.StoreItemValue="";
         this.includeHeaders=false;
         this.fetchTextAndHeaders=false;
         this.sendIdCommand=false;
         // wX may throw PgpException, which is swallowed so that Reset itself never fails; etb is
         // assigned afterwards whether wX succeeded or not.
         this.wr(ConfigurableBase.CrLfBytes);
         this.utf7Codec.RU(true);
				 try
				 {
					 wX(143);
				 }
				 catch (PgpException)
				 {
				 }
         base.etb=143;
      }

      /// <summary>
      /// The listener field is only replaced when the value implements IImapListener. Any other
      /// value still goes to the base, and the old IMAP listener stays in place.
      /// </summary>
      public override void SetListener(object value)
      {
         if (value is IImapListener)
         {
            this.listener=(IImapListener)value;
         }
         base.SetListener(value);
      }

      /// <summary>
      /// base.B is set before the base call and is not cleared here if another mechanism is chosen
      /// later.
      /// </summary>
      public override void SetAuthMechanism(int mechanism)
      {
         if (mechanism==6)
         {
            base.B=true;
         }
         base.SetAuthMechanism(mechanism);
      }

      /// <summary>
      /// Mode 0 clears the Config charset with D(null) and mode 1 sets ISO-2022-JP; other modes
      /// leave Config as the base call set it.
      /// </summary>
      public override void SetCharsetEncoding(int mode)
      {
         base.SetCharsetEncoding(mode);
         if (mode==0)
         {
            base.Config.D(null);
         }
         else if (mode==1)
         {
            base.Config.D("ISO-2022-JP");
         }
      }

      /// <summary>
      /// Each key works as both getter and setter. A name-only entry returns the current value as
      /// text, while an entry with a value stores it and falls through to the final return of an
      /// empty string. Booleans are rendered by string concatenation, giving "True" or "False".
      /// Some keys act instead of storing: PrivateSimpleSearch runs a search,
      /// FetchMessageMIMEPartHeaders fetches and returns part headers, and the Gmail label keys
      /// send STORE commands. Keys not matched here go to the base handler.
      /// </summary>
      protected internal override string GetOption(SettingEntry entry)
      {
         if (entry.MatchesKey("AlwaysReturnUIDs"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.alwaysReturnUids);
            }
             this.alwaysReturnUids=entry.GetBool();
         }else if (entry.MatchesKey("PrivateSimpleSearch"))
         {
            if (entry.IsNameOnly())
            {
               return this.SimpleSearch();
            }
         }else if (entry.MatchesKey("FetchOption"))
         {
            if (entry.IsNameOnly())
            {
               return this.fetchOption;
            }
             this.fetchOption=entry.GetValue();
         }else if (entry.MatchesKey("EnableIMAPIDLE"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.idleEnabled);
            }
             this.idleEnabled=entry.GetBool();
         }else if (entry.MatchesKey("MessagePartLimit"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.messagePartLimit);
            }
             this.messagePartLimit=entry.GetInteger();
         }else if (entry.MatchesKey("MessageInfoLimit"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.messageInfoLimit);
            }
             this.messageInfoLimit=entry.GetInteger();
         }else if (entry.MatchesKey("MailboxLimit"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.mailboxLimit);
            }
             this.mailboxLimit=entry.GetInteger();
         }else if (entry.MatchesKey("HeaderLimit"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.headerLimit);
            }
             this.headerLimit=entry.GetInteger();
         }else if (entry.MatchesKey("IgnoreEmptyHeaderFields"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.ignoreEmptyHeaders);
            }
             this.ignoreEmptyHeaders=entry.GetBool();
         }else if (entry.MatchesKey("AuthorizationIdentity"))
         {
            if (entry.IsNameOnly())
            {
               return this.authorizationIdentity ?? "";
            }
             this.authorizationIdentity=entry.GetValue();
         }else if (entry.MatchesKey("AutoDecodeText"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.autoDecodeText);
            }
             this.autoDecodeText=entry.GetBool();
         }else if (entry.MatchesKey("AutoDecodeHeaders"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.GetAutoDecodeHeaders());
            }
             this.SetAutoDecodeHeaders(entry.GetBool());
         }else if (entry.MatchesKey("FetchAfterSearch"))
         {
            if (entry.IsNameOnly())
            {
               // FetchAfterSearch is the inverse of skipFetchAfterSearch, so setting it to False
               // makes searches record bare message numbers.
               return ""+(!this.skipFetchAfterSearch);
            }
             this.skipFetchAfterSearch=!( entry.GetBool());
         }else if (entry.MatchesKey("MessageSizeLong"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.messageSizeLong);
            }
             this.messageSizeLong=entry.GetLong();
         }else if (entry.MatchesKey("FetchMessageMIMEPartHeaders"))
         {
            if (entry.IsNameOnly())
            {
               // Reading this key alone gives an empty string. The value given is the part
               // specifier, and the fetched header block is returned right away.
               return "";
            }
             this.FetchPartHeaders(entry.GetValueAsString());
            return this.partHeaders;
         }else if (entry.MatchesKey("UTF7MailboxNames"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.utf7FolderNames);
            }
             this.utf7FolderNames=entry.GetBool();
         }else if (entry.MatchesKey("AppendToMailboxDateTime"))
         {
            if (entry.IsNameOnly())
            {
               return this.appendDateTime;
            }
             this.appendDateTime=entry.GetValue();
         }else if (entry.MatchesKey("UseAttachmentNameParam"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.useAttachmentNameParam);
            }
             this.useAttachmentNameParam=entry.GetBool();
         }else if (entry.MatchesKey("AuthMechanism"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.BI());
            }
             this.SetAuthMechanism(entry.GetInteger());
         }else if (entry.MatchesKey("IncludeHeaders"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.includeHeaders);
            }
             this.includeHeaders=entry.GetBool();
         }else if (entry.MatchesKey("FetchTextAndHeaders"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.fetchTextAndHeaders);
            }
             this.fetchTextAndHeaders=entry.GetBool();
         }else if (entry.MatchesKey("SendIDCommand"))
         {
            if (entry.IsNameOnly())
            {
               return ""+(this.sendIdCommand);
            }
             this.sendIdCommand=entry.GetBool();
         }else if (entry.MatchesKey("CharsetAlias"))
         {
            if (entry.IsNameOnly())
            {
               return this.GetCharsetAliases();
            }
             this.SetCharsetAliases(entry.GetValue());
         }else if (entry.MatchesKey("FetchMessageInfoResp"))
         {
            if (entry.IsNameOnly())
            {
               return this.GetLastFetchResponse();
            }
				// Parses a FETCH reply line supplied by the caller without firing listener events,
				// refilling the message fields as if the server had sent it.
				this.ParseFetchResponseText(entry.GetValue());
            }else if (entry.MatchesKey("MessageHeadersStringFolded"))
         {
            if (entry.IsNameOnly())
            {
               return (this.foldedHeaders ? "True" : "False");
            }
             this.foldedHeaders=entry.GetBool();
         }else if (entry.MatchesKey("IsIDLING") && entry.IsNameOnly())
         {
               // True only while BY() holds and the current action is one of the IDLE values 52 or
               // 53.
               if (this.BY() && (this.currentAction == 52 || this.currentAction == 53))
               {
                  return "True";
               }
               return "False";
         }else if (entry.MatchesKey("Profile"))
         {
            if (entry.IsNameOnly())
            {
               return this.profile;
            }
				this.SetServerProfile(entry.GetValueAsString());
            }else if (entry.MatchesKey("GmailMessageLabels"))
         {
            if (entry.IsNameOnly())
            {
               return this.gmailMessageLabels;
            }
             this.gmailMessageLabels=entry.GetValueAsString();
         }else if (entry.MatchesKey("GmailMessageId"))
         {
            if (entry.IsNameOnly())
            {
               return this.lastGmailMessageId;
            }
             this.lastGmailMessageId=entry.GetValueAsString();
         }else if (entry.MatchesKey("GmailMessageThreadId"))
         {
            if (entry.IsNameOnly())
            {
               return this.lastGmailThreadId;
            }
             this.lastGmailThreadId=entry.GetValueAsString();
         }else if (entry.MatchesKey("GmailSearchCriteriaString"))
         {
            if (entry.IsNameOnly())
            {
               return this.gmailSearchRaw;
            }
             this.gmailSearchRaw=entry.GetValueAsString();
         }else if (entry.MatchesKey("GmailSearchCriteriaId"))
         {
            if (entry.IsNameOnly())
            {
               return this.gmailSearchId;
            }
             this.gmailSearchId=entry.GetValueAsString();
         }else if (entry.MatchesKey("GmailSearchCriteriaThreadId"))
         {
            if (entry.IsNameOnly())
            {
               return this.gmailSearchThreadId;
            }
             this.gmailSearchThreadId=entry.GetValueAsString();
         }else if (entry.MatchesKey("GmailSearchCriteriaLabels"))
         {
            if (entry.IsNameOnly())
            {
               return this.gmailSearchLabels;
            }
             this.gmailSearchLabels=entry.GetValueAsString();
         }else if (entry.MatchesKey("GmailResetMessageLabels") && entry.IsNameOnly())
         {
               this.ResetGmailLabels();
         }else if (entry.MatchesKey("GmailAddMessageLabels") && !entry.IsNameOnly())
         {
				this.AddGmailLabels(entry.GetValueAsString());
            }else if (entry.MatchesKey("GmailUnsetMessageLabels") && entry.IsNameOnly())
         {
               this.UnsetGmailLabels();
         }else if (entry.MatchesKey("GmailId") && entry.IsNameOnly())
         {
               // The entry's index selects a record in messageInfos. GetAuthor, GetNote and
               // GetSummary are the DirectoryRecord accessors this code maps to the Gmail id,
               // labels and thread id.
               return ((DirectoryRecord)this.messageInfos[entry.GetIndex()]).GetAuthor();
         }else if (entry.MatchesKey("GmailLabels") && entry.IsNameOnly())
         {
               return ((DirectoryRecord)this.messageInfos[entry.GetIndex()]).GetNote();
         }else if (entry.MatchesKey("GmailThreadId") && entry.IsNameOnly())
         {
               return ((DirectoryRecord)this.messageInfos[entry.GetIndex()]).GetSummary();
         }else
         {
            return base.GetOption(entry);
         }
         return "";
      }

      /// <summary>
      /// Runs action 2 first, so the session is connected and authenticated before any capability
      /// test. HasCapability then fetches CAPABILITY once if nothing is cached.
      /// </summary>
      public override void CheckCapabilities()
      {
         this.RunAction(2);
         // Send the "ID" command if configured to do so and supported by the server.
         if (this.sendIdCommand && this.HasCapability("ID")) {
            String id;
            // The client identifies itself with a fixed name list. The reply goes through the
            // raw-command path, which only logs untagged lines.
            id = "ID (\"name\" \"IPWorksIMAP\")";
            this.SendRawCommand(id);
         }
         // If Gmail Profile is set, verify X-GM-EXT-1 capability is supported.
         if ((this.profile).Contains("gmail") && !this.HasCapability("X-GM-EXT-1")) {
            this.Logout();
            throw new PgpException(635, "Gmail extensions are not supported: Connection aborted.");
         }
      }

      /// <summary>
      /// Runs searchCriteria without the per-message fetch and returns the text after the second
      /// space of the raw untagged line. For "* SEARCH 2 5 9" the result is "2 5 9". For "* SEARCH"
      /// with no matches, the second space is missing and "" is returned.
      /// </summary>
      private string SimpleSearch()
      {
         this.skipFetchAfterSearch=true;
         try {
            this.SearchMessages(this.searchCriteria);
            int position;
            
            position = this.searchResponse.IndexOf(" ", StringComparison.Ordinal);
            if (position== -1)
            {
               return "";
            }
             position = this.searchResponse.IndexOf(" ", position + 1, StringComparison.Ordinal);
            if (position== -1)
            {
               return "";
            }
             return StringUtil.DB(this.searchResponse, position + 1);
         } finally{
			this.skipFetchAfterSearch = false;
		}
      }

      public override void Logout()
      {
         this.RunAction(3);
      }

      /// <summary>
      /// Replaces the flags of messageSet with messageFlags, or with the StoreItemName item,
      /// through a STORE with no sign.
      /// </summary>
      public void SetFlags()
      {
         this.RunAction(23);
      }

      /// <summary>
      /// Null becomes empty criteria. Action 9 then searches, or sorts when sortCriteria is set.
      /// </summary>
      public void SearchMessages(string criteria)
      {
         this.searchCriteria=(criteria!=null?criteria : "");
         this.RunAction(9);
      }

      public void AddFlags(string flags)
      {
         this.messageFlags=flags;
         this.RunAction(24);
      }

      /// <summary>
      /// Unlike AddFlags, this uses whatever messageFlags already holds.
      /// </summary>
      public void RemoveFlags()
      {
         this.RunAction(25);
      }

      /// <summary>
      /// partSpec is placed between BODY[ and .MIME] as given, so "2.1" yields BODY[2.1.MIME], or
      /// BODY.PEEK[2.1.MIME] when peek is set. The header text ends up in partHeaders and
      /// messageHeaders.
      /// </summary>
      public void FetchPartHeaders(string partSpec)
      {
        this.Execute(51,partSpec);
      }

      /// <summary>
      /// A command matched as IDLE runs as action 52 only when IDLE is enabled. Otherwise it runs
      /// as a raw command, whose untagged replies match no parser case and are only logged.
      /// </summary>
      public void SendRawCommand(string command)
      {
         this.rawCommand=(command!=null?command : "");
         if (this.idleEnabled && StringUtil.DP(command,"IDLE"))
         {
            this.RunAction(52);
         }else 
         {
            this.RunAction(28);
         }
			
      }

      /// <summary>
      /// Only stores the name; the next folder action encodes and sends it.
      /// </summary>
      public void SetFolder(string name)
      {
        this.folder=(name!=null?name : "");
        
      }

      /// <summary>
      /// These counts reflect the lists as filled by the latest action, capped by the matching
      /// limit fields.
      /// </summary>
      public int GetFetchedCount()
      {
         return this.messageInfos.Count;
      }

      public int GetBodyPartCount()
      {
         return this.messageParts.Count;
      }

      public int GetFolderCount()
      {
         return this.folders.Count;
      }

      public string GetHostName()
      {
         return this.Bm();
      }

      /// <summary>
      /// Passes the text to eI unchanged, with no tag and no reply parsing.
      /// </summary>
      public void SendRaw(string text)
      {
        this.eI(text);
      }

      public string GetFlags()
      {
         return this.messageFlags;
      }

      public string GetMessageSet()
      {
         return this.messageSet;
      }

      /// <summary>
      /// Any change of set, including null, clears the message and part transfer encodings. This
      /// stops a later text or part fetch from decoding with an encoding learned for other
      /// messages. Setting the same value again keeps them.
      /// </summary>
      public void SetMessageSet(string value)
      {
        if (!(value!=null && value.Equals(this.messageSet)))
        {
            this.messageContentEncoding=this.partEncoding="";
         }
          this.messageSet=(value!=null?value : "");
       
      }

      /// <summary>
      /// Decodes the raw bytes with textCharset, mapped through the alias table, when a charset is
      /// known; otherwise it uses the Config charset. If decoding throws, the error is reported
      /// through NotifyStatus and the bytes are decoded again with no charset, so the getter
      /// returns text instead of throwing.
      /// </summary>
      public string GetBodyText()
      {
         try {
            if (this.textCharset.Length > 0)
            {
               return StringUtil.Dn(this.messageText.ToArray(),this.ResolveCharsetAlias(this.textCharset));
            }
            return base.Config.T(this.messageText.ToArray());
         }
         catch (System.Exception ex) {
            PgpException error;
            error = new PgpException(ex);
            this.NotifyStatus(error.w(),error.N());
            return StringUtil.Dn(this.messageText.ToArray(),null);
         }
      }

      /// <summary>
      /// textCharset is cleared because the text is now encoded with the Config charset, which
      /// GetBodyText uses when no charset is set.
      /// </summary>
      public void SetBody(string text)
      {
         string body = text != null?text : "";
         this.messageText.AssignAll(base.Config.a(body));
         this.textCharset="";
      }

      /// <summary>
      /// Sets part and text decoding together; the AutoDecodeText option can later change the text
      /// flag alone.
      /// </summary>
      public void SetDecodeEnabled(bool value)
      {
         this.autoDecodeParts=value;
         this.autoDecodeText=value;
      }

      public void SetAutoDecodeHeaders(bool value)
      {
        this.autoDecodeHeaders=value;
      }

      public bool GetAutoDecodeHeaders()
      {
         return this.autoDecodeHeaders;
      }

      public void SetCaptureResponses(bool value)
      {
        this.captureResponses=value;
      }

      public void SetPassword(string value)
      {
        this.password=value != null?value : "";
       
      }

      public string GetSortCriteria()
      {
         return this.sortCriteria;
      }

      /// <summary>
      /// Strips outer parentheses one pair per pass, because the SORT command adds its own:
      /// "((DATE))" becomes "(DATE)" and then "DATE". A leading "(" with no closing ")" is also
      /// dropped, as in "(DATE" to "DATE", while a trailing ")" without a leading "(" stays.
      /// </summary>
      public void SetSortCriteria(string criteria)
      {
         if (criteria == null)
         {
            criteria = "";
         }
		
         while (criteria.StartsWith("(", StringComparison.Ordinal))
         {
            int length;
            length = criteria.Length;
            if (criteria[length - 1] == ')')
            {
               length--;
            }
             criteria = StringUtil.wt(criteria,1,length);
         }
          this.sortCriteria=criteria;
       
      }

      public void SetUserName(string value)
      {
        this.userName=value != null?value : "";
       
      }

      /// <summary>
      /// Always reports zero pending bytes.
      /// </summary>
      protected internal override int GetPendingBytes()
      {
         int pending;
         pending = 0;
         return pending;
      }

      /// <summary>
      /// Reads one logical reply into est and pulls in every {n} literal, so parsers see a whole
      /// FETCH item at once. Actions 21 and 22 skip this and get a single line, because
      /// ParseBodyResponse reads their literal line by line.
      /// </summary>
      internal override void ReadResponseLiteral()
      {
         object syncRoot = default(object);
         try {
            eqa.Yfo(true);
            TextBuilder response;
            if (this.currentAction == 21 || this.currentAction == 22)
            {
               base.ReadResponseLiteral();
               return;
            }
            response = new TextBuilder();
            while (true)
            {
               base.ReadResponseLiteral();
               response.YIA(this.est);
               // A line ending in '}' announces a literal. For "* 1 FETCH (BODY[HEADER] {120}" the
               // size is 120; those 120 bytes are read next, then the loop reads the rest of the
               // reply, such as ")". est then holds the line, CRLF, the literal and the tail.
               if (this.est.EndsWith("}", StringComparison.Ordinal))
               {
                  int sizeStart;
                  int literalSize;
                  sizeStart = (this.est.LastIndexOf("{", StringComparison.Ordinal) + 1);
                  literalSize = int.Parse(StringUtil.wt(this.est,sizeStart,(this.est.Length - 1)));
                  response.YIA("\r\n");
                  // eta[1].h is set to the size before the notification; NotifyAppendProgress
                  // later reads eta[1] when it reports progress.
                  this.eta[1].h=literalSize;
                  if (literalSize > 0)
                  {
                     int received;
                     // Literal size, progress and end events are suppressed during action 19, the
                     // message info fetch.
                     if (this.currentAction != 19)
                     {
                        this.NotifyLiteralSize(1);
                     }
                      this.wr(ConfigurableBase.EmptyBytes);
                     bool lockTaken;
                     lockTaken = false;
                     try {
                        // The raw read holds SyncRoot, the same lock Execute takes, and asks for
                        // at most Db() bytes per pass. Text is appended only for bytes that
                        // actually arrived, so the loop runs until received reaches literalSize.
                        System.Threading.Monitor.Enter(syncRoot = (object)this.SyncRoot, ref lockTaken);
                        received = 0;
                        while (received < literalSize)
                        {
                           int chunk;
                           chunk = (literalSize - received);
                           chunk = System.Math.Min(chunk,this.Db());
                           this.eqa.YfS(chunk);
                           this.eh(true);
                           this.Jh();
                           // Only as many buffered bytes as the chunk allows are taken; any later
                           // bytes stay in ess for the next read.
                           if (this.ess.GetLength() > 0)
                           {
                              int count;
                              string text;
                              count = System.Math.Min(chunk,this.ess.GetLength());
                              received = (received + count);
                              text = StringUtil.nM(this.ess.Slice(0,count));
                              this.ess.RemoveRange(0,count);
                              if (this.currentAction != 19)
                              {
                                 this.NotifyAppendProgress(1,received,text);
                              } 
                              response.YIA(text);
                           } 
                        }
                         this.eh(false);
                        
                     }  finally { 
						if (lockTaken)
							System.Threading.Monitor.Exit(syncRoot);
					}
                     if (this.currentAction != 19)
                     {
                        this.NotifyEndLiteral(1);
                     } 
                      // eqa.YfS(0) and wr(CrLfBytes) undo the settings made just before the raw
                      // read.
                      this.eqa.YfS(0);
                     this.wr(ConfigurableBase.CrLfBytes);
                  } 
               }else 
               {
                  break;
               } 
            }
             // est receives the joined text only after a line that doesn't end in '}'.
             this.est=response.g();
         }  finally { 
				// eqa.Yfo is reset in finally, so a failed read doesn't leave it set.
				eqa.Yfo(false);
			}
      }

      /// <summary>
      /// Any parse failure yields 0, including null, non-digits or overflow, so callers can't tell
      /// a real 0 from bad input.
      /// </summary>
      internal static int ParseIntOrZero(string text)
      {
         try {
            return int.Parse(text);
         } catch (System.Exception) {
         } 	    
		 return 0;
      }

      /// <summary>
      /// Same rule as ParseIntOrZero for 64-bit values.
      /// </summary>
      internal static long ParseLongOrZero(string text)
      {
         try {
            return long.Parse(text);
         } catch (System.Exception) {
         } 	    
		 return (long)0;
      }

      /// <summary>
      /// Reads the list as alternating key and value tokens and returns the decoded value of the
      /// first key that StringUtil.DP matches to name. No match, or a key with no value after it,
      /// yields "". For ("CHARSET" "UTF-8" "NAME" "a.txt") and name NAME, the result is a.txt.
      /// </summary>
      private string FindParameter(byte[] data,string name)
      {
         TokenReader reader;
         reader = new TokenReader(data,true);
         while (reader.HasMore())
         {
            string key;
            string value;
            key = this.DecodeText(reader.ReadValue());
            if (!reader.HasMore())
            {
               return "";
            } 
            value = this.DecodeText(reader.ReadValue());
            if (StringUtil.DP(key,name))
            {
               return this.DecodeHeaderValue(value);
            } 
         }
         
			
         return "";
      }

      /// <summary>
      /// Skips the leading child parts, each a token starting with '(', and reads the next token as
      /// the subtype. For (("TEXT" ...)("TEXT" ...) "ALTERNATIVE" ...) it returns ALTERNATIVE.
      /// </summary>
      private string GetMultipartSubtype(byte[] data)
      {
         byte[] token = null ;
         ByteBuffer subtype;
         subtype = new ByteBuffer();
         TokenReader reader = new TokenReader(data,true);
		 while (reader.HasMore() && (token == null || token[0] == '('))
		 {
			token = reader.ReadValue(false);
		 }
         if (token != null)
         {
            TokenReader.ReadQuotedString(token,0,subtype);
         } 
         return subtype.ToDefaultText();
      }

      /// <summary>
      /// Uses Config.E when Config.a() is non-empty and StringUtil.nM otherwise. The token parsers
      /// here all call it, so this choice governs how reply tokens become strings.
      /// </summary>
      private string DecodeText(byte[] data)
      {
         string text;
         if (base.Config.a().Length > 0)
         {
            text = base.Config.E(data,0,data.Length);
         }else 
         {
            text = StringUtil.nM(data);
         } 
         return text;
      }

      /// <summary>
      /// Handles one untagged SELECT, EXAMINE, NOOP or IDLE line by its second and third tokens. "*
      /// FLAGS (...)" fills folderFlags, "* 12 EXISTS" sets messageCount to 12, "* 3 RECENT" sets
      /// recentCount, and an "* OK" line is searched for UIDVALIDITY.
      /// </summary>
      private void ParseSelectResponse()
      {
         TokenReader reader = new TokenReader(StringUtil.nF(this.est));
         reader.ReadValue();
         string first = this.DecodeText(reader.ReadValue());
         string second = this.DecodeText(reader.ReadValue());
         if (StringUtil.DP(first,"FLAGS"))
         {
            this.folderFlags=second;
         }
         else  if (StringUtil.DP(second,"EXISTS"))
         {
            this.messageCount=ParseIntOrZero(first);
         }
         else  if (StringUtil.DP(second,"RECENT"))
         {
            this.recentCount=ParseIntOrZero(first);
         }
         else  if (StringUtil.DP(first,"OK"))
         {
            int start;
            // The keyword is found case-insensitively and the value runs up to the next ']', so "*
            // OK [UIDVALIDITY 42] ok" gives "42". Without the keyword or a closing bracket,
            // uidValidity stays as it was.
            start = this.est.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("uidvalidity",StringComparison.Ordinal);
            if (start == -1)
            {
               return ;
            } 
            start = (start + "uidvalidity".Length);
            int end;
            end = this.est.IndexOf("]",start,StringComparison.Ordinal);
            if (end == -1)
            {
               return ;
            } 
            this.uidValidity=StringUtil.wt(this.est,start,end).Trim();
         }
      }

      /// <summary>
      /// Status lines such as "* 5 EXISTS" are consumed first. Otherwise the tokens after "*" and
      /// LIST or LSUB are the flags, the hierarchy delimiter and the name; the name passes through
      /// DecodeFolderName.
      /// </summary>
      private void ParseListResponse()
      {
         TokenReader reader;
		 if (this.IsStatusResponse())
		 {
			return;
		 }
         reader = new TokenReader(StringUtil.nF(this.est));
         reader.ReadValue();
         reader.ReadValue();
         string flags = this.DecodeText(reader.ReadValue());
         string delimiter = this.DecodeText(reader.ReadValue());
         string name = this.DecodeFolderName(this.DecodeText(reader.ReadValue()));
         this.AddFolderEntry(name,delimiter,flags);
      }

      /// <summary>
      /// A null or empty value, or one with no '=', clears the table. Otherwise the value is split
      /// on commas and each entry on '=', so "x-a=utf-8,x-b=iso-8859-1" fills four slots in entry
      /// order.
      /// </summary>
      private void SetCharsetAliases(string value)
      {
         if (StringUtil.qR(value) || !value.Contains("="))
         {
            this.charsetAliases=null;
         }
		 else
		 {
			string[] entries = StringUtil.P(value,",",true,false);
			this.charsetAliases=new string[entries.Length * 2];
			for (int index = 0; index < entries.Length; index++)
			{
				string[] pair = StringUtil.P(entries[index],"=",true,false);
				if (pair.Length == 2 || pair.Length == 1 && !StringUtil.qR(pair[0]))
				{
				this.charsetAliases[index * 2]=pair[0];
				this.charsetAliases[index * 2 + 1]=pair[1];
				}
			}
		 }
      }

      /// <summary>
      /// Joins the stored pairs back into the comma-separated name=value form that
      /// SetCharsetAliases accepts.
      /// </summary>
      private string GetCharsetAliases()
      {
         if (this.charsetAliases == null || this.charsetAliases.Length < 2)
         {
            return "";
         }
         string result;
         result = "";
         for (int index = 0; index < this.charsetAliases.Length - 1; index = index + 2)
         {
            if (result.Length > 0)
            {
               result = result + ",";
            }
             if (!StringUtil.qR(this.charsetAliases[index]))
            {
               result = result + this.charsetAliases[index];
               result = result + "=";
               result = result + this.charsetAliases[index + 1];
            }
         }
         return result;
      }

      /// <summary>
      /// AddFetchedMessage and AddBodyPart skip their listener calls while this runs, but still add
      /// records to the lists. The flag is cleared in finally even if parsing throws.
      /// </summary>
      private void ParseFetchResponseText(string response)
      {
         this.suppressEvents=true;
         try {
            this.ParseFetchResponse(response);
         } finally {
            this.suppressEvents=false;
         }
      }

      private string GetLastFetchResponse()
      {
         return this.lastFetchResponse;
      }

      /// <summary>
      /// Returns the odd slot paired with the first even slot equal to charset, compared
      /// case-sensitively. charset itself comes back when nothing matches or no table is set.
      /// </summary>
      private string ResolveCharsetAlias(string charset)
      {
         if (this.charsetAliases == null || this.charsetAliases.Length < 2 || charset == null)
         {
            return charset;
         }
         for (int index = 0; index < this.charsetAliases.Length - 1; index = index + 2)
         {
            if (charset.Equals(this.charsetAliases[index]))
            {
               return (string)this.charsetAliases[index + 1];
            }
         }
         return charset;
      }

      /// <summary>
      /// An IMAP address is (name route mailbox host). The name is header-decoded, the route is
      /// skipped, and mailbox and host are joined with '@'.
      /// </summary>
      private LabeledValue ParseAddress(byte[] data)
      {
         TokenReader reader = new TokenReader(data,true);
         string rawName = this.DecodeText(reader.ReadValue());
         string name = this.DecodeHeaderValue(rawName);
         reader.ReadValue();
         string address = this.DecodeText(reader.ReadValue()) + "@" + this.DecodeText(reader.ReadValue());
         LabeledValue result = new LabeledValue(name,address,"",0);
         return result;
      }

      /// <summary>
      /// NIL or an empty list yields "". Otherwise each address is formatted and joined with ", ",
      /// stopping when ReadValue returns an empty token.
      /// </summary>
      private string FormatAddressList(byte[] data)
      {
         data = this.NormalizeNil(data);
         if (data.Length <= 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')'))
         {
            return "";
         }
          TokenReader reader = new TokenReader(data,true);
         byte[] item = reader.ReadValue(false);
         TextBuilder list = new TextBuilder((this.ParseAddress(item)).Format());
         while ((item = reader.ReadValue(false)).Length > 0)
         {
            list.YIA(", ").YIA((this.ParseAddress(item)).Format());
         }
         
			
         return list.g();
      }
      
      /// <summary>
      /// Same walk as FormatAddressList, but it keeps each address object so ParseEnvelope can set
      /// a priority on it.
      /// </summary>
      private ObjectList ParseAddressList(byte[] data)
      {
         ObjectList addresses = new ObjectList();
         data = this.NormalizeNil(data);
         if (data.Length <= 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')'))
         {
            return addresses;
         }
         TokenReader reader;
		 byte[] item;
         reader = new TokenReader(data,true);
         item = reader.ReadValue(false);
         addresses.Add((System.Object)(this.ParseAddress(item)));
         while ((item = reader.ReadValue(false)).Length > 0)
         {
             addresses.Add((System.Object)(this.ParseAddress(item)));
         }
		 return addresses;
      }

      /// <summary>
      /// Reads the envelope fields in protocol order: date, subject, from, sender, reply-to, to,
      /// cc, bcc, in-reply-to and message-id. From, sender and reply-to become display strings; to,
      /// cc and bcc are appended to recipients with priorities 0, 1 and 2. Recipients are appended
      /// rather than replaced, so ClearMessageInfo has to run before each message to keep lists
      /// from mixing.
      /// </summary>
      private void ParseEnvelope(byte[] data)
      {
         TokenReader reader;
		 reader = new TokenReader(data,true);
         this.messageDate=this.NormalizeNil(this.DecodeText(reader.ReadValue()));
         this.messageSubject=this.DecodeHeaderValue(this.DecodeText(reader.ReadValue()));
         this.messageFrom=this.FormatAddressList(reader.ReadValue(false));
         this.messageSender=this.FormatAddressList(reader.ReadValue(false));
         this.messageReplyTo=this.FormatAddressList(reader.ReadValue(false));
         ObjectList to = this.ParseAddressList(reader.ReadValue(false));
         for (int index = 0; index < to.Count; index++)
         {
            LabeledValue recipient = (LabeledValue)to[index];
			recipient.SetPriority(0);
			this.recipients.Add((System.Object)recipient);
         }
		 
         ObjectList cc = this.ParseAddressList(reader.ReadValue(false));
         for (int index = 0; index < cc.Count; index++)
         {
            LabeledValue recipient = (LabeledValue)cc[index];
			recipient.SetPriority(1);
			this.recipients.Add((System.Object)recipient);
         }
		 
         ObjectList bcc = this.ParseAddressList(reader.ReadValue(false));
         for (int index = 0; index < bcc.Count; index++)
         {
            LabeledValue recipient = (LabeledValue)bcc[index];
			recipient.SetPriority(2);
			this.recipients.Add((System.Object)recipient);
         }
		 
         this.messageInReplyTo=this.NormalizeNil(this.DecodeText(reader.ReadValue()));
         this.messageIdHeader=this.NormalizeNil(this.DecodeText(reader.ReadValue()));
      }

      /// <summary>
      /// The no-argument form recognizes only EXISTS, RECENT and EXPUNGE.
      /// </summary>
      private bool IsStatusResponse()
      {
         return this.IsStatusResponse("");
      }

      /// <summary>
      /// Looks at the second and third tokens of est. "* 7 EXISTS" sets messageCount to 7 and "* 2
      /// RECENT" sets recentCount. Those lines, EXPUNGE, or a keyword found in extraKeywords are
      /// reported as status, so the caller's parser skips them. Action 9 passes "FETCH" so that an
      /// unsolicited "* 4 FETCH (FLAGS ...)" doesn't replace the search result.
      /// </summary>
      private bool IsStatusResponse(string extraKeywords)
      {
         TokenReader reader;
         reader = new TokenReader(StringUtil.nF(this.est));
         reader.ReadValue();
         string number = this.DecodeText(reader.ReadValue());
         string keyword = this.DecodeText(reader.ReadValue());
         if (StringUtil.DP(keyword, "EXISTS"))
         {
            this.messageCount=ParseIntOrZero(number);
            return true;
         }
         if (StringUtil.DP(keyword, "RECENT"))
         {
            this.recentCount=ParseIntOrZero(number);
            return true;
         }
         if (StringUtil.DP(keyword, "EXPUNGE"))
         {
            return true;
         }
         // This is a substring search of extraKeywords for the keyword, not a token-by-token
         // match.
         if (!StringUtil.qR(extraKeywords) && extraKeywords.IndexOf(keyword,StringComparison.Ordinal) >= 0)
         {
            return true;
         }
			
         return false;
      }

      /// <summary>
      /// A leading '(' means multipart: the content type becomes multipart/ plus the subtype, and
      /// each child list is parsed as part 1, 2, 3 and so on. Otherwise the single-part fields are
      /// read in order: type, subtype, parameters, id, description (skipped), encoding and size.
      /// ("TEXT" "PLAIN" ("CHARSET" "UTF-8") NIL NIL "7BIT" 120 4) gives TEXT/PLAIN, charset UTF-8,
      /// encoding 7BIT and size 120. messageParts is cleared first, so it only describes the latest
      /// structure.
      /// </summary>
      private void ParseBodyStructure(byte[] data)
      {
         TokenReader reader;
         reader = new TokenReader(data,true);
         this.messageParts.Clear();
         byte[] token = reader.ReadValue(false);
         if (token.Length > 0 && token[0] == '(')
         {
            string subtype;
            subtype = this.GetMultipartSubtype(data);
            this.messageContentType="multipart/" + subtype;
            for (int partIndex = 1; token.Length > 0 && token[0] == '('; token = reader.ReadValue(false))
            {
               this.ParseBodyPart(token,partIndex++ +"",subtype);
            }
            
         }else 
         {
            string contentId;
            this.messageContentType = this.DecodeText(token) + "/" + this.DecodeText(reader.ReadValue());
            byte[] parameters;
            parameters = reader.ReadValue();
            this.messageCharset=this.FindParameter(parameters,"CHARSET");
            contentId = this.NormalizeNil(this.DecodeText(reader.ReadValue()));
            reader.ReadValue();
            this.messageContentEncoding=this.DecodeText(reader.ReadValue());
            token = reader.ReadValue();
            this.messageSizeLong = (this.messageSize = ParseLongOrZero(this.DecodeText(token)));
            // A single-part message becomes a body part only in mode 56, the repeat fetch of
            // action 19 that adds RFC822.HEADER. The Content-Disposition is read from
            // messageHeaders, so the header item must be parsed before BODYSTRUCTURE in the same
            // reply.
            if (this.responseMode == 56)
            {
               string fileName;
               string disposition;
               fileName="";
               disposition="";
               for (int index = 0; index < this.messageHeaders.Count; index++)
               {
                  HeaderField header = (HeaderField)this.messageHeaders[index];
                  if (header.O().Equals("Content-Disposition"))
                  {
                     disposition=header.g();
                     // Only an attachment disposition supplies a file name, and the search stops
                     // at the first Content-Disposition header of any kind.
                     if (disposition.StartsWith("attachment", StringComparison.Ordinal))
                     {
                        ObjectList dispositionParameters;
                        dispositionParameters=ContentParameter.a(disposition);
                        for (int parameterIndex = 0; parameterIndex < dispositionParameters.Count; parameterIndex++)
                        {
                           ContentParameter parameter = (ContentParameter)dispositionParameters[parameterIndex];
                           if (parameter.K("filename"))
                           {
                              fileName=parameter.s();
                           } 
                        }
                        
                     }  
                     break;
                  } 
               }
               string parameterText;
               parameterText=this.DecodeText(this.ResolveLiterals(parameters));
               this.AddBodyPart("1",this.messageSize,this.messageContentType,fileName,this.messageContentEncoding,parameterText,"",contentId,disposition);
            } 
         } 
      }

      /// <summary>
      /// Returns data unchanged when it has no '{' or no '}'. Otherwise it copies the bytes while
      /// removing {n} literal markers. A marker with a positive size and a following CRLF is
      /// dropped along with the CRLF, and the literal's bytes are copied. Any other marker is
      /// copied as it stands, and a '{' with no later '}' is copied as a single byte.
      /// </summary>
      private byte[] ResolveLiterals(byte[] data)
      {
         int position=0;
         byte[] openBrace = {
            (byte)'{'
         }
         ;
         byte[] closeBrace = {
            (byte)'}'
         }
         ;
         if (data.Length == 0 || ByteBuffer.IndexOfFrom(data,openBrace,0) < 0 || ByteBuffer.IndexOfFrom(data,closeBrace,0) < 0)
         {
            return data;
         }
         ByteBuffer result = new ByteBuffer();
		 while (position < data.Length)
		 {
			int open = ByteBuffer.IndexOfFrom(data,openBrace,position);
			if (open < position)
			{
				result.AppendRange(data,position,data.Length);
				break;
			}
			result.AppendRange(data,position,open);
			int close = ByteBuffer.IndexOfFrom(data,closeBrace,open);
			if (close > open)
			{
				position = (close + 1);
				string sizeText = StringUtil.wM(data,open + 1,close - open - 1);
				int size = ParseIntOrZero(sizeText);
				if (size > 0 && data[position] == '\r' && data[position + 1] == '\n')
				{
					result.AppendRange(data,position + 2,position + size);
					position = (position + size);
				}
				else
				{
					result.AppendRange(data,open,position);
					continue;
				}
			}
			else
			{
				result.AppendRange(data,open,open + 1);
				position = (open + 1);
			} 
		}


               return result.ToArray();
      }

      /// <summary>
      /// Names parts recursively by dotted path: the children of part "2" are "2.1", "2.2" and so
      /// on, and each receives this part's multipart subtype as parentSubtype. Leaf type and
      /// subtype are lower-cased, so "TEXT" "HTML" becomes text/html.
      /// </summary>
      private void ParseBodyPart(byte[] data,string partId,string parentSubtype)
      {
         TokenReader reader = new TokenReader(data,true);
         byte[] token = reader.ReadValue(false);
         if (token.Length > 0 && token[0] == '(')
         {
            string subtype;
            subtype=this.GetMultipartSubtype(data);
            for (int index = 1; token.Length > 0 && token[0] == '('; token = reader.ReadValue(false))
            {
               string prefix;
               prefix=partId.Length != 0?partId + "." : partId;
               this.ParseBodyPart(token,prefix + index++,subtype);
            }
            
         }else 
         {
            string contentType;
            contentType=this.DecodeText(token).ToLower(System.Globalization.CultureInfo.InvariantCulture)+'/'+ this.DecodeText(reader.ReadValue()).ToLower(System.Globalization.CultureInfo.InvariantCulture);
            byte[] parameters;
            parameters=this.ResolveLiterals(reader.ReadValue());
            string parameterText;
            parameterText=this.DecodeText(parameters);
            string contentId;
            contentId=this.NormalizeNil(this.DecodeText(reader.ReadValue()));
            reader.ReadValue();
            string encoding;
            encoding=this.DecodeText(reader.ReadValue());
            long size;
            size = (ParseLongOrZero(this.DecodeText(reader.ReadValue())));
            byte[] disposition = ConfigurableBase.EmptyBytes;
            // For message/rfc822, the envelope is skipped and the embedded structure is parsed
            // after this part is added. If the embedded body is multipart, it keeps this part's id
            // as prefix, giving children "3.1" and "3.2" under part "3". A single-part embedded
            // body is named "3.1".
            if (StringUtil.DP(contentType,"message/rfc822"))
            {
               byte[] embedded;
               reader.ReadValue();
               embedded=reader.ReadValue(false);
               reader.ReadValue();
               if (reader.HasMore())
               {
                  reader.ReadValue();
               } 
               if (reader.HasMore())
               {
                  disposition=this.NormalizeNil(reader.ReadValue());
               } 
               disposition=this.ResolveLiterals(disposition);
               this.AddBodyPart(partId,size,contentType,"",encoding,parameterText,parentSubtype,contentId,(this.DecodeText(disposition)));
               if (embedded.Length == 0)
               {
                  return ;
               } 
               string embeddedId;
               embeddedId=embedded.Length <= 1 || embedded[1] == '('?partId : partId + ".1";
               this.ParseBodyPart(embedded,embeddedId,"");
            }else 
            {
               byte[] innerParameters = ConfigurableBase.EmptyBytes;
               // innerParameters drops the list's first and last bytes, its parentheses, so
               // FindParameter sees the key and value tokens directly. A list of two bytes or
               // fewer gives an empty array.
               if ((parameters.Length - 2) >= 0)
               {
                  innerParameters=new byte[(parameters.Length - 2)];
                  IoUtil.CopyArray(parameters,1,innerParameters,0,(parameters.Length - 2));
               } 
               // Text parts carry a line count before the extension fields; it is skipped here,
               // and the MD5 field after it, so the disposition is read from the right slot.
               if (contentType.StartsWith("text/",StringComparison.Ordinal))
               {
                  reader.ReadValue();
               } 
               if (reader.HasMore())
               {
                  reader.ReadValue();
               } 
               if (reader.HasMore())
               {
                  disposition=this.NormalizeNil(reader.ReadValue());
               } 
               string name;
               name=this.FindParameter(innerParameters,"NAME");
               bool useFileName;
               // With useAttachmentNameParam off, a disposition filename always replaces the NAME
               // parameter when one is found. With it on, the disposition is consulted only when
               // NAME is empty.
               useFileName=(!this.useAttachmentNameParam || name.Length == 0 && disposition.Length > 0);
               if (useFileName)
               {
                  string fileName;
                  fileName="";
                  bool extended = false;
                  // The first pass looks for FILENAME and the second for FILENAME*. The extended
                  // value is decoded only when autoDecodeHeaders is on, and the loop ends after
                  // the second pass.
                  while (true)
                  {
                     TokenReader dispositionReader;
                     dispositionReader=new TokenReader(disposition,true);
                     while (dispositionReader.HasMore() && fileName.Length == 0)
                     {
                        fileName=this.FindParameter(dispositionReader.ReadValue(),"FILENAME" + (extended ?"*" : ""));
                     }
                      if (fileName.Length > 0)
                     {
                        if (extended && this.autoDecodeHeaders)
                        {
                           fileName=this.DecodeExtendedValue(fileName);
                        } 
                        break;
                     }
                     if (extended)
                     {
                        break;
                     } 
                     extended = true;
                  }
                  
                  if (fileName.Length > 0)
                  {
                     name=fileName;
                  } 
               } 
               disposition=this.ResolveLiterals(disposition);
               this.AddBodyPart(partId,size,contentType,name,encoding,parameterText,parentSubtype,contentId,(this.DecodeText(disposition)));
            } 
         } 
      }

      /// <summary>
      /// Handles the charset'language'value form. With two distinct quote positions, the text
      /// before the first quote is the charset and the text after the last is the value:
      /// "utf-8'en'a%20b" gives charset utf-8 and value a%20b. Each '%' followed by two more
      /// characters becomes one byte made from them through StringUtil.nL, masked to 8 bits; a '%'
      /// in the last two positions is copied as is. The bytes are then decoded with the charset,
      /// which is "" when no quotes were found.
      /// </summary>
      private string DecodeExtendedValue(string value)
      {
         if (StringUtil.qR(value))
         {
            return value;
         }
          int firstQuote = value.IndexOf("'",StringComparison.Ordinal);
         int lastQuote = value.LastIndexOf("'",StringComparison.Ordinal);
         string charset;
         charset="";
         if (firstQuote != lastQuote && firstQuote != - 1 && lastQuote != - 1)
         {
            charset=StringUtil.wt(value,0,firstQuote);
            value=StringUtil.DB(value,lastQuote + 1);
         } 
         if (StringUtil.qR(value))
         {
            return value;
         } 
         byte[] bytes = StringUtil.DQ(value,base.Config.a());
         ByteBuffer decoded = new ByteBuffer();
         for (int index = 0; index < bytes.Length; index++)
         {
            byte current = bytes[index];
            if (current == '%' && (index + 2) < bytes.Length)
            {
               decoded.AppendByte((byte)(StringUtil.nL(base.Config.E(bytes,index + 1,2)) & 255));
               index += 2;
            }
            else 
            {
               decoded.AppendByte(current);
            } 
         }
         
			 return StringUtil.Dn(decoded.ToArray(),charset);
      }

      /// <summary>
      /// Parses the reply currently held in est.
      /// </summary>
      private void ParseFetchResponse()
      {
         this.ParseFetchResponse(this.est);
      }

      /// <summary>
      /// Status lines are skipped. Otherwise the reply is saved in lastFetchResponse and the item
      /// list after "* n FETCH" is parsed; for action 50 it is read as part MIME headers.
      /// </summary>
      private void ParseFetchResponse(string response)
      {
         TokenReader reader;
		 if (this.IsStatusResponse())
		 {
			return;
		 }
         this.lastFetchResponse=response;
         reader = new TokenReader(StringUtil.nF(response),false);
         reader.ReadValue();
         string messageNumber = this.DecodeText(reader.ReadValue());
         reader.ReadValue();
         TokenReader items =  new TokenReader(reader.ReadValue(false),true);
		 if (this.currentAction == 50)
		 {  
			this.ParsePartMimeHeaders(items);
		 }
		 else if (!this.fetchOption.Contains("BODY") || response.Contains("BODY"))
		 {
			// When fetchOption asks for BODY items, a FETCH reply without BODY, such as an
			// unsolicited flag update, is ignored so it can't wipe the message fields already
			// parsed.
			this.ParseFetchItems(messageNumber,items);
		 }
      }

      /// <summary>
      /// Headers are read only when autoDecodeParts is on and the item is BODY[partId.MIME]. The
      /// transfer encoding goes to partEncoding and a Content-Type charset to partCharset;
      /// AppendBodyLine and ParseBodyResponse use these for later part text.
      /// </summary>
      private void ParsePartMimeHeaders(TokenReader items)
      {
		string itemName;
		while ((itemName = this.DecodeText(items.ReadValue())).Length > 0)
		{
			string value = this.DecodeText(items.ReadValue(false));
			if (this.autoDecodeParts && StringUtil.DP(itemName,"BODY[" + this.partId + ".MIME]"))
			{
				HeaderReader headers;
				string field;
				headers=new HeaderReader(value);
				for (int index = 0; index < headers.HeaderCount(); index++)
				{
					field=headers.GetValue(index);
					if (StringUtil.DP(field,"Content-Transfer-Encoding"))
					{
						this.partEncoding=headers.GetName(index);
					}else 
					{
						if (StringUtil.DP(field,"Content-Type"))
						{
							ObjectList parameters = ContentParameter.a(headers.GetName(index));
							for (int parameterIndex = 0; parameterIndex < parameters.Count; parameterIndex++)
							{
								ContentParameter parameter = (ContentParameter)parameters[parameterIndex];
								if (parameter.K("charset"))
								{
									this.partCharset=parameter.s();
								} 
							}
                            
						} 
					} 
				}
                
			} 
		}


      }

      /// <summary>
      /// Skips "*", the number and FETCH, then takes the first item whose name starts with BODY as
      /// the header block. It stores the block trimmed in partHeaders and parses it into
      /// messageHeaders, which were cleared first.
      /// </summary>
      private void ParsePartHeadersResponse()
      {
         this.messageHeaders.Clear();
         TokenReader reader = new TokenReader(StringUtil.nF(this.est));
         reader.ReadValue();
         reader.ReadValue();
         reader.ReadValue();
         TokenReader items = new TokenReader(reader.ReadValue(false),true);
         string itemName;
         while ((itemName = this.DecodeText(items.ReadValue())).Length > 0)
         {
            if (itemName.StartsWith("BODY",StringComparison.Ordinal))
            {
               string value;
               value=this.DecodeText(items.ReadValue(false));
               this.partHeaders=value.Trim();
               this.ParseHeaderText(this.partHeaders);
               break;
            } 
         }

      }

      /// <summary>
      /// Called before each parsed FETCH and at the start of action 19, so fields from the previous
      /// message don't carry over. recipients gets a new list, while the header and part lists are
      /// cleared in place.
      /// </summary>
      private void ClearMessageInfo()
      {
         this.messageId="";
         this.messageSubject="";
         this.messageContentType="";
         this.messageCharset="";
         this.messageContentEncoding="";
         this.messageInReplyTo="";
         this.messageIdHeader="";
         this.messageFlags="";
         this.messageFrom="";
         this.messageSender="";
         this.messageReplyTo="";
         this.messageDate="";
         this.messageInternalDate="";
         this.messageText=new ByteBuffer();
         this.textCharset="";
         this.gmailMessageId="";
         this.gmailThreadId="";
         this.gmailLabels="";
         this.messageHeaders.Clear();
         this.messageSize=0L;
         this.recipients=new ObjectList();
         this.messageParts.Clear();
      }

      /// <summary>
      /// messageId starts as the sequence number and is replaced by the UID item when present, so
      /// UID fetches or AlwaysReturnUIDs give records that carry UIDs. Items with names not listed
      /// here are read and dropped.
      /// </summary>
      private void ParseFetchItems(string messageNumber,TokenReader items)
      {
         this.ClearMessageInfo();
         this.messageId=messageNumber;
         string itemName;
         while ((itemName = this.DecodeText(items.ReadValue())).Length > 0)
         {
            byte[] valueData;
            valueData=items.ReadValue(false);
            string value;
            value=this.DecodeText(valueData);
            if (StringUtil.DP(itemName,"UID"))
            {
               this.messageId=value;
               continue;
            } 
            if (StringUtil.DP(itemName,"FLAGS"))
            {
               this.messageFlags=this.NormalizeNil(value);
               continue;
            } 
            if (StringUtil.DP(itemName,"INTERNALDATE"))
            {
               this.messageInternalDate=this.NormalizeNil(value);
               continue;
            } 
            if (StringUtil.DP(itemName,"RFC822.SIZE"))
            {
               this.messageSizeLong = (this.messageSize = ParseLongOrZero(value));
               continue;
            } 
            if (StringUtil.DP(itemName,"ENVELOPE"))
            {
               this.ParseEnvelope(valueData);
               continue;
            } 
            if (StringUtil.DP(itemName,"BODY") || StringUtil.DP(itemName,"BODYSTRUCTURE"))
            {
               this.ParseBodyStructure(valueData);
               continue;
            } 
            if (StringUtil.DP(itemName,"X-GM-THRID"))
            {
               this.gmailThreadId=this.NormalizeNil(value);
               continue;
            } 
            if (StringUtil.DP(itemName,"X-GM-MSGID"))
            {
               this.gmailMessageId=this.NormalizeNil(value);
               continue;
            } 
            if (StringUtil.DP(itemName,"X-GM-LABELS"))
            {
               this.gmailLabels=this.DecodeFolderName(this.NormalizeNil(value));
               continue;
            } 
            if (StringUtil.DP(itemName,"RFC822.HEADER"))
            {
               this.ParseHeaderText(this.NormalizeNil(value));
               continue;
            } 
         }
		 
         // Mode 56 is the repeat fetch of action 19, and the first fetch has already recorded this
         // message, so no second record is added.
         if (this.responseMode != 56)
         {
            this.AddFetchedMessage(this.messageId,this.messageSubject,this.messageDate,this.messageFrom,this.messageFlags,this.messageSize,this.gmailMessageId,this.gmailThreadId,this.gmailLabels);
         } 
      }

      /// <summary>
      /// Item names are upper-cased before comparing. A UID item sets messageId, and any item
      /// starting with BODY or RFC822, such as BODY[HEADER] or RFC822.HEADER, is parsed as header
      /// text into messageHeaders, which is cleared for each reply.
      /// </summary>
      private void ParseHeadersResponse()
      {
		 if (this.IsStatusResponse())
		 {
			return;
		 }
         this.messageHeaders.Clear();
         TokenReader reader;
         reader=new TokenReader(StringUtil.nF(this.est),false);
         reader.ReadValue();
         reader.ReadValue();
         reader.ReadValue();
         reader =  new TokenReader(reader.ReadValue(false),true);
         string itemName;
         while ((itemName = this.DecodeText(reader.ReadValue()).ToUpper(System.Globalization.CultureInfo.InvariantCulture)).Length > 0)
         {
            string value;
            value=this.DecodeText(reader.ReadValue(false));
            if (itemName.Equals("UID"))
            {
               this.messageId=value;
               continue;
            } 
            if (itemName.StartsWith("BODY",StringComparison.Ordinal) || itemName.StartsWith("RFC822",StringComparison.Ordinal))
            {
               this.ParseHeaderText(value.Trim());
               continue;
            } 
         }
      }

      /// <summary>
      /// Blank text or NIL adds nothing. The text passes through StringUtil.R and is split on CRLF.
      /// A line starting with a non-space character is split at its first colon into name and
      /// value. A line starting with whitespace gets an empty name, so AddHeader appends it to the
      /// previous field. With IgnoreEmptyHeaderFields, a line starting with ':' keeps the rest as
      /// the name and an empty value.
      /// </summary>
      private void ParseHeaderText(string text)
      {
         if (text == null || text.Trim().Length == 0 || text.Trim().Equals("NIL"))
         {
			return;
         } 
         int transferred;
         transferred = 0;
         // When includeHeaders and s() both hold, each line is also written through F with CRLF.
         // Progress counts each line plus two bytes, and the announced size is the text length
         // plus four.
         if (this.includeHeaders && this.s())
         {
            this.eta[1].h=text.Length + 4;
            this.NotifyLiteralSize(1);
         } 
         string unfolded;
         unfolded = StringUtil.R(text);
         string[] lines;
         lines = StringUtil.Dm(unfolded,"\r\n");
         for (int index = 0; index < lines.Length; index++)
         {
            string value;
            if (this.includeHeaders && this.s())
            {
               try {
                  this.F(StringUtil.DQ(lines[index],base.Config.a()),ConfigurableBase.CrLfBytes);
               }  catch (PgpException error) { 
					this.SetError(error);
					this.ReportError(error); 
				} 
               
               transferred = (transferred + lines[index].Length + 2);
               this.NotifyAppendProgress(1,transferred,lines[index] + "\r\n");
            } 
            string name;
            name="";
            value=lines[index];
            // A line with no colon keeps an empty name and its whole text as the value, so it is
            // handled like a continuation line.
            if (!(Char.IsWhiteSpace(lines[index] [0])))
            {
               int colon;
               colon=lines[index].IndexOf(":",StringComparison.Ordinal);
               if (colon > 0)
               {
                  name=StringUtil.wt(value,0,colon);
                  value=StringUtil.DB(value,colon + 1);
               }
               else 
               {
                  if (colon == 0 && this.ignoreEmptyHeaders)
                  {
                     name=StringUtil.DB(value,colon + 1).Trim();
                     value="";
                  } 
               } 
            } 
            string decoded;
            decoded=this.DecodeHeaderValue(value);
            // The third argument tells AddHeader whether decoding left the value equal to its
            // trimmed original.
            this.AddHeader(name,decoded,decoded.Equals(value.Trim()));
         }
         if (this.includeHeaders && this.s())
		 {
			try
			{
				this.F(ConfigurableBase.EmptyBytes,ConfigurableBase.CrLfBytes);
			}
			catch (PgpException error)
			{
				this.SetError(error);
				this.ReportError(error);
			}
			transferred = (transferred + 2);
			this.NotifyAppendProgress(1,transferred,"\r\n");
			this.NotifyEndLiteral(1);
		 }
      }

      /// <summary>
      /// Encoding 1 goes to StringUtil.x; AppendBodyLine passes 1 for base64. Other values load the
      /// shared utf7Codec with the text and the encoding number and run it. A PgpException during
      /// that run yields an empty array instead of an error.
      /// </summary>
      private byte[] DecodeContent(int encoding,string text)
      {
         if (encoding == 1)
         {
            return StringUtil.x(text);
         }
          this.utf7Codec.R(false);
         this.utf7Codec.s(base.Config.a(text));
         this.utf7Codec.j(encoding);
		
         try {
            this.utf7Codec.Rs(1);
            
         }  catch (PgpException) { 
				return ConfigurableBase.EmptyBytes; 
			} 
         return this.utf7Codec.F();
      }

      /// <summary>
      /// Adds one line of fetched text, decoded when autoDecodeParts is on. Action 21 uses
      /// messageContentEncoding only if autoDecodeText is also on; other actions use partEncoding
      /// from a MIME header fetch. Quoted-printable keeps the line break unless the line ends in
      /// '=', a soft break, and base64 never adds one. 7bit, 8bit and binary are kept raw. Any
      /// other encoding is reported through NotifyStatus and also kept raw.
      /// </summary>
      private void AppendBodyLine(string line,int transferred)
      {
         byte[] data = null;
         bool appendNewLine = true;
         try {
            if (this.autoDecodeParts)
            {
               string encoding;
               encoding="";
               if (this.currentAction == 21)
               {
                  if (this.autoDecodeText)
                  {
                     encoding=this.messageContentEncoding;
                  } 
               }else 
               {
                  encoding=this.partEncoding;
               } 
               if (encoding != null && encoding.Length > 0)
               {
                  if (StringUtil.DP(encoding,"quoted-printable"))
                  {
                     data=this.DecodeContent(2,line);
                     appendNewLine=!line.EndsWith("=",StringComparison.Ordinal);
                  }
                  else 
                  {
                     if (StringUtil.DP(encoding,"base64"))
                     {
                        data=this.DecodeContent(1,line);
                        appendNewLine = false;
                     }
                     else 
                     {
                        if (!(StringUtil.DP(encoding,"7bit") || StringUtil.DP(encoding,"8bit") || StringUtil.DP(encoding,"binary")))
                        {
						    NotifyStatus(317, "Unknown content encoding \"" + encoding + "\".");
                        } 
                     } 
                  } 
               } 
            } 
         }  catch (PgpException error) { 
				this.ReportError(error);
				this.SetError(error);
				return;
			} 
		 
         // Lines that were not decoded are encoded with the Config charset.
         if (data == null)
         {
            data = base.Config.a(line);
         } 
         if (appendNewLine)
         {
            byte[] extended = new byte[(data.Length + 2)];
            IoUtil.CopyArray(data,0,extended,0,data.Length);
            IoUtil.CopyArray(ConfigurableBase.CrLfBytes,0,extended,data.Length,2);
            data = extended;
            line=line + "\r\n";
         } 
         // When s() holds, the bytes are written through F instead of going into messageText,
         // which ParseBodyResponse had just emptied.
         if (s())
         {
            try {
               this.F((byte[])data,ConfigurableBase.EmptyBytes);
            }  catch (PgpException error) { 
					this.SetError(error);
					this.ReportError(error); 
				} 
         }
         else
         {
            if (this.messageText != null)
            {
               this.messageText.Put(data);
            } 
         } 
         // In the literal case, the count passed in is the running total computed by
         // ParseBodyResponse and already includes this line.
         this.NotifyAppendProgress(1,transferred,line);
      }

      /// <summary>
      /// Gets message or part text from one untagged reply. A trailing {n} gives the literal size,
      /// and the following lines are read one at a time; otherwise the text has to be on the same
      /// line.
      /// </summary>
      private void ParseBodyResponse()
      {
		 if (this.IsStatusResponse())
		 {
			return;
		 }
         int literalSize;
         int received;
         int depth;
         bool quoted;
         literalSize = -1;
         received = 0;
         if (this.est.EndsWith("}", StringComparison.Ordinal))
         {
            literalSize = int.Parse(StringUtil.wt(this.est,(this.est.LastIndexOf("{", StringComparison.Ordinal) + 1),(this.est.Length - 1)));
         }else 
         {
            // Parentheses are counted outside quotes, and backslash escapes are skipped inside
            // them. Only a balanced line, depth 0, is reduced to its quoted value, which must sit
            // right after a '"' in est; an empty quoted value stores nothing. An unbalanced line
            // is used whole.
            depth = 0;
            quoted = false;
            for (int index = 0; index < this.est.Length; index++)
            {
               char current;
               current=this.est[index];
               if (current == '"')
               {
                  quoted = !quoted;
                  continue;
               } 
               if (quoted && current == '\\')
               {
                  index++;
                  continue;
               } 
               if (current == '(')
               {
                  depth++;
                  continue;
               } 
               if (current == ')')
               {
                  depth--;
               } 
               
            }
            TokenReader reader;
            string quotedValue;
            reader=new TokenReader(StringUtil.nF(this.est));
            quotedValue=this.DecodeText(reader.ReadQuotedValue());
            if (depth == 0)
            {
               if (StringUtil.qR(quotedValue))
               {
                  return;
               } 
                int position;
               position=this.est.LastIndexOf(quotedValue,StringComparison.Ordinal);
               if (position <= 0 || this.est[position - 1] != '"')
               {
                  return;
               }
               else
               {
                  this.est=quotedValue;
               } 
            } 
         } 
         this.messageText=new ByteBuffer();
         if (this.s() && !(this.includeHeaders))
         {
            try {
               if (base.V.Length != 0)
               {
                  this.w((long)0);
               } 
               
            }  catch (PgpException error) { 
					this.SetError(error);
					this.ReportError(error); 
				} 
         } 
         
         this.eta[1].h=literalSize;
         this.NotifyLiteralSize(1);
         bool splitHeaders;
         // Header splitting applies only to action 21 with FetchTextAndHeaders and without
         // includeHeaders. Lines are buffered until a blank line appears; the part before it goes
         // to ParseHeaderText, and only the rest reaches the body.
         splitHeaders=this.fetchTextAndHeaders && !(this.includeHeaders) && this.currentAction == 21;
         if (literalSize < 0)
         {
            if (splitHeaders && this.est.Contains("\r\n\r\n"))
            {
               int headerEnd;
               headerEnd=this.est.IndexOf("\r\n\r\n",StringComparison.Ordinal);
               this.ParseHeaderText(StringUtil.wt(this.est,0,headerEnd));
               this.est=StringUtil.DB(this.est,headerEnd + 4);
            } 
            this.AppendBodyLine(this.est,received);
         }else 
         {
            System.Text.StringBuilder headerBuffer;
            headerBuffer=splitHeaders ? new System.Text.StringBuilder()  : null;
            while (received < literalSize)
            {
               this.ReadResponseLiteral();
               // A final line reaching past the literal is cut to the remaining count, and each
               // line adds two bytes for its CRLF. With a 10-byte literal, lines "abc" and "defgh"
               // bring received to 5 and then 12, which ends the loop.
               if ((received + this.est.Length) > literalSize)
               {
                  this.est=StringUtil.wt(this.est,0,(literalSize - received));
               } 
               received = (received + this.est.Length + 2);
               if (splitHeaders)
               {
                  headerBuffer.Append(this.est + "\r\n");
                  int headerEnd;
                  headerEnd=headerBuffer.ToString().IndexOf("\r\n\r\n",StringComparison.Ordinal);
                  if (headerEnd >= 0)
                  {
                     this.est=headerBuffer.ToString();
                     this.ParseHeaderText(StringUtil.wt(this.est,0,headerEnd));
                     this.est=StringUtil.DB(this.est,headerEnd + 4);
                     splitHeaders=false;
                     if (this.est.Length <= 0)
                     {
                        continue;
                     }

                  }else
				  {
					  continue;
				  } 
               } 
               this.AppendBodyLine(this.est,received);
            }
             
         } 
         this.NotifyEndLiteral(1);
         // textCharset comes from the message charset for action 21, or from the part charset when
         // autoDecodeParts is on. Otherwise it is cleared and GetBodyText falls back to the Config
         // charset.
         if (this.currentAction == 21 && this.messageCharset.Length > 0)
         {
            this.textCharset=this.messageCharset;
         }else 
         {
            if (this.autoDecodeParts && this.partCharset.Length > 0)
            {
               this.textCharset=this.partCharset;
            }else 
            {
               this.textCharset="";
            } 
         } 
      }

      /// <summary>
      /// After "*", ACL and the folder name, the rest is read as identifier and rights pairs. Each
      /// pair is reported through NotifyAclEntry, and nothing is stored.
      /// </summary>
      private void ParseAclResponse()
      {
		 if (this.IsStatusResponse())
		 {
			return;
		 }
         TokenReader reader;
            string folderName;
            string identifier;
         reader=new TokenReader(StringUtil.nF(this.est));
         reader.ReadValue();
         reader.ReadValue();
         folderName=this.DecodeFolderName(this.DecodeText(reader.ReadValue()));
         identifier="";
         string rights;
         rights="";
         while (reader.HasMore())
         {
            identifier=this.DecodeText(reader.ReadValue());
            rights=this.DecodeText(reader.ReadValue());
            this.NotifyAclEntry(folderName,identifier,rights);
         }
      }

      /// <summary>
      /// Sends one step of an authentication exchange through U, then logs the reply found in est.
      /// With checkOk, the reply must be the tagged OK for the current commandTag, which marks the
      /// last step; earlier steps pass false.
      /// </summary>
      private void SendContinuation(string text,bool checkOk)
      {
         this.NotifyLog(0,text);
         this.U(text,"\r\n");
         this.NotifyLog(1,this.est);
         if (checkOk && !(this.est.StartsWith(this.commandTag + " OK ",StringComparison.Ordinal)))
         {
            throw new PgpException(311,"IMAP protocol error. " + this.est + ".");
         }
      }

      /// <summary>
      /// Builds "tag command arg1 arg2 {n}" with a fresh tag and sends it. When readResponse is
      /// set, it reads replies up to the tagged completion and routes untagged lines to the
      /// parsers. An empty argument is sent as a quoted empty string, and a null one is left out.
      /// </summary>
      private void SendCommand(string command,string argument,string secondArgument,string literal,bool readResponse)
      {
         TextBuilder line;
         TextBuilder maskedLine;
         string tag;
         line=new TextBuilder();
         maskedLine=new TextBuilder();
         tag = ""+(++this.commandTag);
            line.YIA(tag).YIA(' ');
         line.YIA(command);
         if (argument!=null)
         {
            line.YIA(" ").YIA(argument.Length > 0?argument : "\"\"");
         } 
         if (secondArgument!=null)
         {
            line.YIA(" ");
            // For LOGIN with Jr() set, the logged copy shows one asterisk per password character,
            // or two when the password is empty; the line actually sent carries the password.
            if (command.Equals("LOGIN") && this.Jr())
            {
               maskedLine.YIA(line.g());
               int maskLength;
               maskLength=secondArgument.Length > 0?secondArgument.Length : 2;
               for (int index = 0; index < maskLength; index++)
               {
                  maskedLine.YIA('*');
               }
               
            }
             line.YIA(secondArgument.Length > 0?secondArgument : "\"\"");
         } 
         // {n} is the length of the literal as encoded by Config.a, not its character count.
         if (literal!=null)
         {
					int literalLength;
					literalLength=base.Config.a(literal).Length;
					line.YIA(" {").YIA(literalLength).YIA("}");
         } 
         string commandLine;
         commandLine=line.g();
         if (command.Equals("LOGIN") && this.Jr())
         {
				NotifyLog(0, maskedLine.g());
         }
         else
         {
				NotifyLog(0,commandLine);
         } 
         base.R(commandLine + "\r\n");
         if (readResponse)
         {
            this.ReadResponseLiteral();
         }
          // For APPEND, the first reply read above is the server's continuation; only after it is
          // the literal sent and closed with CRLF.
          if (literal!=null)
         {
            this.NotifyLog(1,this.est);
				NotifyLog(0,literal);
            base.R(literal);
            this.c(ConfigurableBase.CrLfBytes);
         } 
         while (readResponse)
         {
				NotifyLog(1,this.est);
            // Untagged lines go to SORT handling in mode 30, to ParseFetchResponse in mode 56, and
            // otherwise to the parser for currentAction. Actions with no case here, such as raw
            // commands, only log them.
            if (this.est.StartsWith("*",StringComparison.Ordinal))
            {
               if (this.responseMode == 30)
               {
                  if (this.currentAction == 9)
                  {
                     this.searchResponse=this.est;
                  }
                  else
                  {
                     // A SORT reply becomes the new message set with spaces turned into commas, so
                     // "* SORT 3 1 2" gives "3,1,2". A line without that prefix clears the set.
                     this.SetMessageSet(this.est.StartsWith("* SORT ",StringComparison.Ordinal) ? StringUtil.DB(this.est,7).Replace(' ' ,',') : "");
                  }
                 
               }else 
               {
                  if (this.responseMode == 56)
                  {
                     this.ParseFetchResponse();
                  }else 
                  {
                     switch (this.currentAction)
                     {
                        case 1:
                        case 4:
                        case 5:
                        case 52:
                           this.ParseSelectResponse();
                           break;
                        case 19:
                        case 50:
                           this.ParseFetchResponse();
                           break;
                        case 20:
                           this.ParseHeadersResponse();
                           break;
                        case 21:
                        case 22:
                           this.ParseBodyResponse();
                           break;
                        case 31:
                           this.ParseAclResponse();
                           break;
                        case 54:
                           this.capabilities=this.est;
                           break;
                        case 51:
                           this.ParsePartHeadersResponse();
                           break;
                        case 9:
                           if (this.responseMode == 29)
                           {
                              this.ParseFetchResponse();
                           }else 
                           {
                              if (!(this.IsStatusResponse("FETCH")))
                              {
                                 this.searchResponse=this.est;
                              } 
                           } 
                           break;
                        case 15:
                        case 16:
                           this.ParseListResponse();
                           break;
                        default:
                           break;
                        
                     }
                
                 } 
               } 
            }
			else  if (this.est.StartsWith("+",StringComparison.Ordinal))
            {
               // During action 2, a continuation request returns control so the authentication
               // code can send its next step. For other actions it is skipped and reading goes on.
               if (this.currentAction == 2)
               {
                  return;
               }
            }
			else if (this.est.StartsWith(tag,StringComparison.Ordinal))
			{
				// The tagged line ends the loop; anything but OK is thrown as a protocol error
				// that includes the server's line.
				if (!this.est.StartsWith(tag + " OK ",StringComparison.Ordinal))
				{
					throw new PgpException(311,"IMAP protocol error. " + this.est + ".");
				}
				return;
			}
			
            this.ReadResponseLiteral();
         }
         
		 			
      }

      /// <summary>
      /// These overloads fill the missing arguments with null and always read the reply.
      /// </summary>
      private void SendCommand(string command)
      {
        this.SendCommand(command,null,null,null);  
      }

      private void SendCommand(string command,string argument)
      {
        this.SendCommand(command,argument,null,null);
      }

      private void SendCommand(string command,string argument,string secondArgument)
      {
        this.SendCommand(command,argument,secondArgument,null);
      }

      private void SendCommand(string command,string argument,string secondArgument,string literal)
      {
        this.SendCommand(command,argument,secondArgument,literal,true);
      }

      /// <summary>
      /// Sends DONE with currentAction set to 55, so OnDataReceived treats the next lines as the
      /// end of IDLE. With wait, it loops on Jh() until OnDataReceived sets currentAction back to
      /// 0. Then, if disconnectAfterIdle is set, it calls N(false,false) and ignores PgpException.
      /// </summary>
      private void StopIdle(bool wait)
      {
         this.eh(false);
         this.currentAction=55;
         base.R("DONE\r\n");
         this.NotifyLog(0,"DONE");
         this.eh(true);
         while (!(this.currentAction == 0) && wait)
         {
            this.Jh();
         }
			
         if (this.disconnectAfterIdle && wait)
         {
            try {
               this.N(false,false);
            }  catch (PgpException) { } 
         } 
         
			
      }

      /// <summary>
      /// folderSelected is set by SELECT or EXAMINE and cleared when action 2 reconnects.
      /// </summary>
      internal void RequireSelected()
      {
         if (!(this.folderSelected))
         {
            throw new PgpException(314,"Please select a mailbox first.");
         } 
      }

      /// <summary>
      /// When sort criteria are set, a SORT runs first and can replace messageSet; only then is the
      /// set checked for emptiness.
      /// </summary>
      private void RequireMessageSet()
      {
         this.SortMessageSet();
         if (this.messageSet.Length == 0)
         {
            throw new PgpException(315,"MessageSet cannot be empty for this Action.");
         } 
      }

      /// <summary>
      /// Only the start is checked: "\Seen" becomes "(\Seen)", while "(\Seen" is returned
      /// unchanged.
      /// </summary>
      private string Parenthesize(string value)
      {
         string result;
         if (value.StartsWith("(", StringComparison.Ordinal))
         {
            result=value;
         }else 
         {
            result="(" + value + ")";
         } 
         return result;
      }

      /// <summary>
      /// Adds UID to the item list when AlwaysReturnUIDs is on and the list doesn't already contain
      /// the text UID. "(FLAGS ENVELOPE)" becomes "(FLAGS ENVELOPE UID)", and "FLAGS" becomes
      /// "(FLAGS UID)".
      /// </summary>
      private string GetFetchItems()
      {
         string items;
         if (!(this.alwaysReturnUids))
         {
            return this.fetchOption;
         } 
         if (this.fetchOption.IndexOf("UID",StringComparison.Ordinal) != - 1)
         {
            return this.fetchOption;
         } 
         items=this.Parenthesize(this.fetchOption);
         if (items.EndsWith(")",StringComparison.Ordinal))
         {
            items=StringUtil.wt(items,0,(items.Length - 1));
         } 
         items=items + " UID)";
         return items;
      }

      /// <summary>
      /// Each number selects one case of Execute; 0 instead calls JI() without taking the lock.
      /// </summary>
      public void RunAction(int action)
      {
         
         this.Execute(action);
         
      }

      internal override void SetActionDelay()
      {
         this.esa=3;
      }

      private void Execute(int action)
      {
         this.Execute(action,"");
      }

      /// <summary>
      /// Runs one numbered action under a single-action rule. The busy check and state change
      /// happen under SyncRoot, the command exchange runs outside the lock, and a finally block
      /// takes the lock again to clear state and raise pending errors.
      /// </summary>
      private void Execute(int action,string partSpec)
      {
         object syncRoot = default(object);
         if (action == 0)
         {
            this.JI();
            return ;
         } 
         bool lockTaken;
         lockTaken = false;
         try {
            System.Threading.Monitor.Enter(syncRoot = (object)this.SyncRoot, ref lockTaken);
            // A second action while one is running throws, except during IDLE (52). In that case
            // any call sends DONE and returns, and the requested action is not run.
            if (this.currentAction != 0 && action != 0 && this.currentAction != 52)
            {
               throw new PgpException(312,"Busy performing current action.");
            } 
			
            if (this.currentAction == 52)
            {
               base.R("DONE\r\n");
               this.NotifyLog(0,"DONE");
               return ;
            } 
            

            this.JG();
            // Any action other than 2 and 3 connects and logs in first when BY() is false. The
            // nested Execute(2) re-enters the same lock, which Monitor allows on one thread, and
            // resets currentAction to 0 before this call sets its own.
            if (!(this.BY()) && action != 2 && action != 3)
            {
               this.Execute(2);
            } 
            
            this.currentAction=action;
            this.responseMode=0;
         }  finally { 
				if (lockTaken)
					System.Threading.Monitor.Exit(syncRoot);
			} 
         try {
            string messageNumber;
            messageNumber="";
            string fetchItems;
            object[] rangeParts;
            string[] sectionParts;
            switch (action)
            {
               case 1:
                  this.SendCommand("NOOP");
                  break;
               case 52:
                  // IDLE runs with XB(0), and the Jp() value is restored in finally. The thread
                  // taken from epk is passed to F afterwards, whether IDLE ends normally or with
                  // an error.
                  int timeout;
                  timeout=this.Jp();
                  this.XB(0);
                  System.Threading.Thread idleThread = this.epk;
                  this.Jl();
                  try {
                     this.SendCommand("IDLE");
                  } finally {
                     this.XB(timeout);
                     this.F(idleThread);
                  }
                  break;
               case 2:
                  // The connect steps run only when BY() is false. The authentication switch below
                  // runs on every action 2, including the one issued by CheckCapabilities.
                  if (!(BY()))
                  {
                     this.NotifyLog(2,"Connecting to IMAP server.");
                     this.capabilities="";
                     this.folderSelected=false;
                     this.Bh();
                     bool greetingRead;
                     greetingRead = false;
                     // In case 0 with DT() equal to 143, control jumps to case 2, which reads the
                     // greeting, sends an empty tagged command and calls WE(). Cases 0 and 1
                     // otherwise call WE(), and case 3 does nothing. The greeting is read
                     // afterwards if it has not been read yet.
                     switch (this.Gv())
                     {
                        case 0:
                           if (this.DT() == 143)
                           {
                              goto case 2;
                           } 
						 
                           this.WE();
                           break;
                        case 2:
                           this.ReadResponseLiteral();
                           greetingRead = true;
                           this.NotifyLog(1,this.est);
                           this.SendCommand("");
                           this.WE();
                           break;

                        case 1:
                           this.WE();
                           break;

                        case 3:
                           break;
                        default:
                           break;

                     }
                    
                     if (!(greetingRead))
                     {
                        this.ReadResponseLiteral();
                        this.NotifyLog(1,this.est);
                     } 

                  }

                     // esy selects plain LOGIN or one of the AUTHENTICATE exchanges; a value with
                     // no case sends no credentials.
                     switch (this.esy)
                     {
                        case 0:
                           this.SendCommand("LOGIN",TokenReader.QuoteString(this.userName,true),TokenReader.QuoteString(this.password,false));
                           break;
                        case 1:
                          this.SendCommand("AUTHENTICATE CRAM-MD5");
                           string challenge;
                           // The challenge is the text after the first space of the continuation
                           // line, and the computed reply must be answered with the tagged OK.
                           challenge=StringUtil.DB(this.est,this.est.IndexOf(" ",StringComparison.Ordinal) + 1);
                           string cramResponse;
                           cramResponse=StringUtil.nM(this.y(StringUtil.nx(challenge),this.userName,this.password));
                           this.SendContinuation(cramResponse,true);
                           break;
                        case 2:
                           this.SendCommand("AUTHENTICATE NTLM");
                           // NTLM takes two rounds: an initial message, then one built from the
                           // server's continuation text. Only the second round checks for OK.
                           this.SendContinuation(this.O("NTLM",this.userName,this.password,this.Bm(),""),false);
                           this.SendContinuation(this.O("NTLM",this.userName,this.password,this.Bm(),StringUtil.DB(this.est,this.est.IndexOf(" ",StringComparison.Ordinal))),true);
                           break;
                        case 3:
                        case 4:
                           this.SendCommand("AUTHENTICATE PLAIN");
                           PlainAuthenticator plainAuth = new PlainAuthenticator();
                           plainAuth.F(1);
                           this.SendContinuation(plainAuth.pC(this.userName,this.password,this.authorizationIdentity),true);
                           break;
                        case 7:
                           OAuth2SaslAuth oauthAuth;
                           oauthAuth=new OAuth2SaslAuth();
                           oauthAuth.F(1);
                           // XOAUTH2 sends the initial response as the command argument. A "+ "
                           // reply instead of OK carries error details, which are decoded by
                           // StringUtil.x. An empty line is then sent to end the exchange, and the
                           // error is thrown.
                           this.SendCommand("AUTHENTICATE XOAUTH2",oauthAuth.pC(this.userName,this.password,this.authorizationIdentity));
                           if (this.est.StartsWith("+ ", StringComparison.Ordinal))
                           {
                              string errorText;
                              errorText=StringUtil.DB(this.est,2);
                              errorText=errorText.Trim();
                              errorText=StringUtil.nM(StringUtil.x(errorText));
                              this.SendContinuation("\r\n",false);
                              throw new PgpException(311,"IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + errorText + ".");
                           } 
                          
                           break;
                        case 5:
                           DigestAuthenticator2 digestAuth;
                           digestAuth=new DigestAuthenticator2();
                           digestAuth.F(1);
                           // DIGEST-MD5 uses "imap/" plus the host as its service URI. The server
                           // challenge is fed to the authenticator, the response is sent with line
                           // breaks removed, and an empty line finishes the exchange.
                           digestAuth.y("imap/" + this.GetHostName());
                           this.SendCommand("AUTHENTICATE DIGEST-MD5");
                           digestAuth.F(StringUtil.DB(this.est,this.est.IndexOf(" ",StringComparison.Ordinal) + 1));
                           string digestResponse;
                           digestResponse=digestAuth.pC(this.userName,this.password,this.authorizationIdentity);
                           this.SendContinuation(digestResponse.Replace("\r\n",""),false);
                           this.SendContinuation("",true);
                           break;
                        case 6:
                           this.SendCommand("AUTHENTICATE GSSAPI");
                           string servicePrincipal;
                           // GSSAPI uses the principal from JS() or, when that is empty, "IMAP4/"
                           // plus the host name.
                           servicePrincipal=this.JS();
                           if (servicePrincipal == null || servicePrincipal.Length == 0)
                           {
                              servicePrincipal="IMAP4/" + this.Bm();
                           }
                           this.SendContinuation(this.O("Kerberos",this.userName,this.password,servicePrincipal,""),false);
                           this.SendContinuation(this.s(StringUtil.DB(this.est,this.est.IndexOf(" ",StringComparison.Ordinal) + 1),this.userName),true);
                           break;
                     }
                   
                  break;
               case 3:
                  // LOGOUT is sent only when BY() holds, and eA(false) follows it.
                  if (this.BY())
                  {
                     this.SendCommand("LOGOUT");
                     this.NotifyLog(2,"Forcing disconnection from IMAP server.");
                     this.eA(false);
                  } 
                  break;
               case 4:
                  // The mailbox counters are cleared before SELECT so that values from the
                  // previous mailbox don't survive if the reply omits them. EXAMINE clears the
                  // same ones except uidValidity.
                  this.folderFlags="";
                  this.messageCount =this.recentCount = 0;
                  this.uidValidity="";
                  this.SendCommand("SELECT",this.EncodeFolderName(this.folder));
                  // folderSelected is set only after SendCommand returns, which happens only on a
                  // tagged OK.
                  this.folderSelected=true;
                  break;
               case 5:
                  this.folderFlags="";
                  this.messageCount = this.recentCount = 0;
                  this.SendCommand("EXAMINE",this.EncodeFolderName(this.folder));
                  this.folderSelected=true;
                  break;
               case 6:
                  this.SendCommand("CREATE",this.EncodeFolderName(this.folder));
                  break;
               case 7:
                  this.SendCommand("DELETE",this.EncodeFolderName(this.folder));
                  break;
               case 8:
                  this.SendCommand("RENAME",this.EncodeFolderName(this.folder),this.EncodeFolderName(this.newFolderName));
                  break;
               case 9:
                  this.RequireSelected();
                  this.searchResponse="";
                  this.messageInfos.Clear();
                  string searchCommand;
                  searchCommand="";
                  string criteria;
                  criteria=this.searchCriteria;
                  // With sort criteria, the command is SORT (keys) charset criteria, falling back
                  // to UTF-8 and to ALL. Sort "DATE" with no charset and no criteria sends "SORT
                  // (DATE) UTF-8 ALL". Gmail terms are added only to a plain SEARCH.
                  if (this.sortCriteria.Length > 0)
                  {
                     string charset;
                     charset=this.GetCharset();
                     if (charset.Length == 0)
                     {
                        charset="UTF-8";
                     } 
                     searchCommand="SORT (" + this.sortCriteria + ") " + charset;
                     if (criteria.Length == 0)
                     {
                        criteria="ALL";
                     } 
                  }else 
                  {
                     searchCommand="SEARCH";
                     criteria=this.AddGmailCriteria(criteria);
                  } 
                  if (this.useUids || this.alwaysReturnUids)
                  {
                     searchCommand="UID " + searchCommand;
                  } 
                  this.SendCommand(searchCommand,criteria);
                  // Without per-message fetches, the message fields are cleared and one id-only
                  // record is added for each number in the reply, after skipping "*" and the
                  // SEARCH or SORT keyword.
                  if (this.skipFetchAfterSearch)
                  {
                     this.messageSubject = this.messageContentType = this.messageContentEncoding = this.messageId = this.messageInReplyTo = this.messageIdHeader = this.messageFlags = this.messageFrom = this.messageSender = this.messageReplyTo = this.messageDate = this.messageInternalDate = this.gmailMessageId = this.gmailThreadId = (this.gmailLabels = "");
                     this.SetBody("");
                     this.messageSize = 0L;
                     this.messageHeaders.Clear();
                     this.recipients.Clear();
                     TokenReader results;
                     results=new TokenReader(StringUtil.nF(this.searchResponse));
                     results.ReadValue();
                     results.ReadValue();
                     while ((messageNumber = this.DecodeText(results.ReadValue())).Length > 0)
                     {
                        this.messageId=messageNumber;
                        this.AddFetchedMessage(this.messageId,"","","","",0L,"","","");
                     }
                      this.messageId="";
                  }
                  else
                  {
                     TokenReader results;
                     results=new TokenReader(StringUtil.nF(this.searchResponse));
                     results.ReadValue();
                     results.ReadValue();
                     // Otherwise each number is fetched with its own command in mode 29, and each
                     // reply is parsed and recorded; a search matching 50 messages sends 50 FETCH
                     // commands.
                     this.responseMode=29;
                     string fetchCommand;
                     fetchCommand=this.useUids || this.alwaysReturnUids ? "UID FETCH" : "FETCH";
                     while ((messageNumber = this.DecodeText(results.ReadValue())).Length > 0)
                     {
                        this.SendCommand(fetchCommand,messageNumber,this.fetchOption);
                     }
                     
                  } 
                  break;
               case 10:
                  this.RequireSelected();
                  string appendText;
                  // The appended text is the folded headers, a blank line and the body; with no
                  // headers, only the body is sent.
                  appendText=(this.messageHeaders.Count > 0 ? this.BuildHeaderText(true) + "\r\n" : "") + this.GetBodyText();
                  string appendOptions;
                  appendOptions=null;
                  // The options are the parenthesized flags and the date-time, quoted if not
                  // already quoted, separated by a space. With neither, null leaves them out of
                  // the command.
                  if (this.messageFlags!=null && this.messageFlags.Length > 0)
                  {
                     appendOptions=this.Parenthesize(this.messageFlags);
                  } 
                  if (this.appendDateTime!=null && this.appendDateTime.Length > 0)
                  {
                     if (appendOptions!=null && appendOptions.Length > 0)
                     {
                        appendOptions+=" ";
                     }
                     else
                     {
                        appendOptions="";
                     }
                      if (!(this.appendDateTime.StartsWith("\"",StringComparison.Ordinal)))
                     {
                        appendOptions+="\"";
                     } 
                      appendOptions+=this.appendDateTime;
                     
                     if (!(this.appendDateTime.EndsWith("\"",StringComparison.Ordinal)))
                     {
                        appendOptions+="\"";
                     } 
                      
                  } 
                  this.SendCommand("APPEND",this.EncodeFolderName(this.folder),appendOptions,appendText);
                  break;
               case 11:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  this.SendCommand(this.useUids ? "UID COPY" : "COPY",this.messageSet,this.EncodeFolderName(this.folder));
                  break;
               case 26:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  // With a gmail profile and no UIDs the command is MOVE. Otherwise the messages
                  // are copied and flagged \Deleted, and they stay in the source until an expunge.
                  if (this.profile.Contains("gmail") && !this.useUids)
                  {
                     this.SendCommand("MOVE",this.messageSet,this.EncodeFolderName(this.folder));
                  }
                  else 
                  {
                     this.SendCommand(this.useUids ? "UID COPY" : "COPY",this.messageSet,this.EncodeFolderName(this.folder));
                     this.SendCommand(this.useUids ? "UID STORE" : "STORE",this.messageSet,"+FLAGS (\\Deleted)");
                  } 
                  break;
               case 27:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  this.SendCommand(this.useUids ? "UID STORE" : "STORE",this.messageSet,"+FLAGS (\\Deleted)");
                  break;
               case 12:
                  this.RequireSelected();
                  this.SendCommand("CHECK");
                  break;
               case 13:
                  this.RequireSelected();
                  this.SendCommand("EXPUNGE");
                  break;
               case 14:
                  this.RequireSelected();
                  this.SendCommand("CLOSE");
                  break;
               case 15:
                  this.folders.Clear();
                  this.SendCommand("LIST \"\"",this.EncodeFolderName(this.folder));
                  break;
               case 16:
                  this.folders.Clear();
                  this.SendCommand("LSUB \"\"",this.EncodeFolderName(this.folder));
                  break;
               case 17:
                  this.SendCommand("SUBSCRIBE",this.EncodeFolderName(this.folder));
                  break;
               case 18:
                  this.SendCommand("UNSUBSCRIBE",this.EncodeFolderName(this.folder));
                  break;
               case 19:
                  this.messageInfos.Clear();
                  this.ClearMessageInfo();
                  this.RequireSelected();
                  this.RequireMessageSet();
                  fetchItems=this.GetFetchItems();
                  this.SendCommand(this.useUids ? "UID FETCH" : "FETCH",this.messageSet,fetchItems);
                  // A single-part message adds no body part on the first fetch. So when
                  // BODYSTRUCTURE was requested and no part was found, the same set is fetched
                  // again in mode 56 with RFC822.HEADER in front, which lets ParseBodyStructure
                  // use the headers to add part 1.
                  if (this.messageParts.Count == 0 && fetchItems.Contains(" BODYSTRUCTURE"))
                  {
                     this.responseMode = 56;
                     if (fetchItems.StartsWith("(", StringComparison.Ordinal))
                     {
                        // The leading '(' is replaced, so "(FLAGS BODYSTRUCTURE)" becomes
                        // "(RFC822.HEADER FLAGS BODYSTRUCTURE)".
                        fetchItems=StringUtil.DB(fetchItems,1);
                     } 
                      fetchItems="(RFC822.HEADER " + fetchItems;
                     this.SendCommand(this.useUids ? "UID FETCH" : "FETCH",this.messageSet,fetchItems);
                  } 
                  break;
               case 20:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  // peek selects the BODY.PEEK form. AlwaysReturnUIDs wraps the item with UID, as
                  // in "(RFC822.HEADER UID)".
                  fetchItems = this.peek ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";

                  if (this.alwaysReturnUids)
                  {
                     fetchItems="(" + fetchItems + " UID)";
                  } 
                  this.SendCommand(this.useUids ? "UID FETCH" : "FETCH",this.messageSet,fetchItems);
                  break;
               case 21:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  // Range positions are 1-based and inclusive: rangeStart 1 and rangeEnd 100 send
                  // BODY.PEEK[]<0.100>, and rangeStart 5 with rangeEnd 0 sends <4.0>. A ranged
                  // fetch always uses the peek form.
                  if (this.rangeStart > (long)0 || this.rangeEnd > (long)0)
                  {
                     rangeParts=new object[5];
                     rangeParts[0]="BODY.PEEK[]<";
                     rangeParts[1]=this.rangeStart == (long)0 ? 0L : (this.rangeStart - 1);
                     rangeParts[2]=".";
                     rangeParts[3]=this.rangeEnd > (long)0 ? (this.rangeEnd - this.rangeStart + 1) : 0L;
                     rangeParts[4]=">";
                     fetchItems=string.Concat(rangeParts);
                  }
                  else 
                  {
                     // Without a range, FetchTextAndHeaders fetches the whole message and
                     // ParseBodyResponse splits off the headers; otherwise only the text section
                     // is fetched.
                     if (this.fetchTextAndHeaders)
                     {
                        fetchItems = this.peek ? "BODY.PEEK[]" : "RFC822";
                     }
                     else 
                     {
                        fetchItems = this.peek ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
                     } 
                  } 
                  if (this.alwaysReturnUids)
                  {
                     fetchItems="(" + fetchItems + " UID)";
                  } 
                  this.SendCommand(this.useUids ? "UID FETCH" : "FETCH",this.messageSet,fetchItems);
                  break;
               case 50:
                  this.RequireSelected();
                  // A part id is required and rangeEnd may not be below rangeStart, so a start
                  // given without an end is refused here as well.
                  if (this.partId.Length == 0 || this.rangeEnd < this.rangeStart)
                  {
                     throw new PgpException(315,"A valid PartId is required for this Action.");
                  } 
                  sectionParts=new string[5];
                  sectionParts[0]="BODY";
                  sectionParts[1]=this.peek ? ".PEEK" : "";
                  sectionParts[2]="[";
                  sectionParts[3]=this.partId;
                  sectionParts[4]=".MIME]";
                  fetchItems=string.Concat(sectionParts);
                  this.SendCommand(this.useUids ? "UID FETCH" : "FETCH",this.messageSet,fetchItems);
                  break;
               case 22:
                  this.RequireSelected();
                  if (this.partId.Length == 0 || this.rangeEnd < this.rangeStart)
                  {
                     throw new PgpException(315,"A valid PartId is required for this Action.");
                  } 
                  sectionParts=new string[5];
                  sectionParts[0]="BODY";
                  sectionParts[1]=this.peek ? ".PEEK" : "";
                  sectionParts[2]="[";
                  sectionParts[3]=this.partId;
                  sectionParts[4]="]";
                  fetchItems=string.Concat(sectionParts);
                  // The byte range follows the section as in action 21: part "2" with range 11 to
                  // 20 gives BODY[2]<10.10>.
                  if (this.rangeStart > (long)0 || this.rangeEnd > (long)0)
                  {
                     object section = (object)fetchItems;
                     rangeParts=new object[6];
                     rangeParts[0]=section;
                     rangeParts[1]="<";
                     rangeParts[2]=this.rangeStart == (long)0 ? 0L : (this.rangeStart - 1);
                     rangeParts[3]=".";
                     rangeParts[4]=this.rangeEnd > (long)0 ? (this.rangeEnd - this.rangeStart + 1) : 0L;
                     rangeParts[5]=">";
                     fetchItems=string.Concat(rangeParts);
                  } 
                  this.SendCommand(this.useUids ? "UID FETCH" : "FETCH",this.messageSet,fetchItems);
                  break;
               case 23:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  // Actions 23, 24 and 25 replace, add and remove, through the sign
                  // BuildStoreItems puts before the item name.
                  this.SendCommand(this.useUids ? "UID STORE" : "STORE",this.messageSet,this.BuildStoreItems(23));
                  break;
               case 24:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  this.SendCommand(this.useUids ? "UID STORE" : "STORE",this.messageSet,this.BuildStoreItems(24));
                  break;
               case 25:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  this.SendCommand(this.useUids ? "UID STORE" : "STORE",this.messageSet,this.BuildStoreItems(25));
                  break;
               case 31:
                  this.SendCommand("GETACL",this.EncodeFolderName(this.folder));
                  break;
               case 32:
                  this.SendCommand("DELETEACL",this.EncodeFolderName(this.folder),this.aclIdentifier);
                  break;
               case 33:
                  // SETACL sends the identifier and rights as one argument joined by a space.
                  this.SendCommand("SETACL",this.EncodeFolderName(this.folder),this.aclIdentifier + " " + this.aclRights);
                  break;
               case 51:
                  this.RequireSelected();
                  this.RequireMessageSet();
                  this.partHeaders="";
                  sectionParts=new string[5];
                  sectionParts[0]="BODY";
                  sectionParts[1]=this.peek ? ".PEEK" : "";
                  sectionParts[2]="[";
                  // The section comes from the partSpec argument of FetchPartHeaders, not from
                  // partId.
                  sectionParts[3]=partSpec;
                  sectionParts[4]=".MIME]";
                  fetchItems=string.Concat(sectionParts);
                  this.SendCommand(this.useUids ? "UID FETCH" : "FETCH",this.messageSet,fetchItems);
                  break;
               case 28:
                  this.SendCommand(this.rawCommand);
                  break;
               case 54:
                  this.SendCommand("CAPABILITY");
                  break;
            }
         }  finally { 
				// Cleanup takes the lock again: currentAction returns to 0, Jl() runs and
				// responseMode is cleared before pending errors are raised, so a thrown error
				// still leaves the session ready for the next action. A pending error with code
				// 201 first triggers N(false,false), ignoring PgpException.
				bool relockTaken;
				relockTaken = false;
				try {
					System.Threading.Monitor.Enter(syncRoot = (object)this.SyncRoot, ref relockTaken);
					this.currentAction=0;
					this.Jl();
					this.responseMode=0;
					if (((ConfigurableBase)this).PendingError!=null)
					{
						if (((ConfigurableBase)this).PendingError.w() == 201)
						{
							try {
								this.N(false,false);
							}  catch (PgpException) { } 
						} 
						((ConfigurableBase)this).ThrowPendingErrors();
					} 
                    
					switch (action)
					{
						case 21:
						case 22:
							base.GetError();
							break;
					}                    
				}  finally { 
					if (relockTaken)
						System.Threading.Monitor.Exit(syncRoot);
				} 
			} 
      }

      /// <summary>
      /// Builds the STORE item. Action 24 with messageFlags "\Seen" gives "+FLAGS (\Seen)", action
      /// 25 gives "-FLAGS (\Seen)", and other actions get no sign. With StoreItemName "X-GM-LABELS"
      /// and value "Work", action 24 gives "+X-GM-LABELS (Work)".
      /// </summary>
      private string BuildStoreItems(int action)
      {
         string items;
         items = "";
         if (action == 24)
         {
            items = items + "+";
         }else 
         {
            if (action == 25)
            {
               items = items + "-";
            } 
         } 
         if (this.StoreItemName.Length == 0)
         {
            items = items + "FLAGS " + this.Parenthesize(this.messageFlags);
         }
         else
         {
            items = items + this.StoreItemName + " " + this.Parenthesize(this.StoreItemValue);
         } 
         string result;
         result = items;
         return result;
      }

      /// <summary>
      /// Quotes the name first and then, when utf7FolderNames is on, converts it with utf7Codec.RO.
      /// An IOException from the conversion surfaces as a PgpException.
      /// </summary>
      private string EncodeFolderName(string name)
      {
         name=TokenReader.QuoteString(name,true);
         if (this.utf7FolderNames)
         {
            try {
               name=this.utf7Codec.RO(name);
            } catch (System.IO.IOException ex) {
               throw new PgpException(ex);
            }  
         } 
         return name;
      }

      /// <summary>
      /// Applies utf7Codec.RP to names read from LIST, ACL and Gmail label replies when
      /// utf7FolderNames is on, wrapping IOException the same way.
      /// </summary>
      private string DecodeFolderName(string name)
      {
         if (this.utf7FolderNames)
         {
            try {
               name=this.utf7Codec.RP(name);
            } catch (System.IO.IOException ex) {
               throw new PgpException(ex);
            }  
         } 
         return name;
      }
      
      /// <summary>
      /// With sort criteria, sends SORT in mode 30 so the untagged reply replaces messageSet,
      /// clearing the stored encodings when the set text changes. The keys get parentheses if
      /// missing and the charset defaults to UTF-8. The search key is the current set, else the
      /// search criteria, else ALL: set "1:5" with keys "DATE" sends SORT (DATE) UTF-8 1:5. Every
      /// action that calls RequireMessageSet therefore re-sorts first.
      /// </summary>
      private void SortMessageSet()
      {
         if (this.sortCriteria.Length > 0)
         {
            this.RequireSelected();
            this.searchResponse="";
            string sortKeys;
            sortKeys=(this.GetSortCriteria().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + this.sortCriteria + (this.GetSortCriteria().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
            string charset;
            charset=this.GetCharset().Length > 0?this.GetCharset() : "UTF-8";
            string criteria;
            criteria=this.GetMessageSet().Length > 0?this.messageSet : this.searchCriteria.Length > 0?this.searchCriteria : "ALL";
            this.responseMode = 30;
            string sortCommand = (this.useUids ? "UID SORT" : "SORT");

            string[] arguments = {
               sortKeys,
               " ",
               charset,
               " ",
               criteria

            }
            ;
            this.SendCommand(sortCommand,string.Concat(arguments));
            this.responseMode = 0;
         } 
      }

      /// <summary>
      /// With fold, each header goes through Config.a with the "Name: " prefix and 72. Without it,
      /// each header is written as "Name: value" and CRLF. Either way the text ends with CRLF, and
      /// APPEND adds one more for the blank line.
      /// </summary>
      internal string BuildHeaderText(bool fold)
      {
         string text;
         text="";
         for (int index = 0; index < this.messageHeaders.Count; index++)
         {
            HeaderField header = (HeaderField)this.messageHeaders[index];
            if (fold)
            {
               text=text + base.Config.a(header.O() + ": ",header.g(),72) + "\r\n";
            }
            else 
            {
               string previous = text;
               string[] parts= {
                  previous,
                  header.O(),
                  ": ",
                  header.g(),
                  "\r\n"
               };
               text=string.Concat(parts);
            } 
         }
         
         return text;

      }

      /// <summary>
      /// NIL or null gives "". With autoDecodeHeaders, the value passes through Config.g and then
      /// HeaderReader.Unfold; otherwise it is returned as read.
      /// </summary>
      private string DecodeHeaderValue(string value)
      {
         value=this.NormalizeNil(value);
            if (value.Length <= 0)
            {
               return value;
            }
             if (this.autoDecodeHeaders)
            {
               return HeaderReader.Unfold(base.Config.g(value));
            } 
            return value;

         }

      /// <summary>
      /// Lets the base handle the data, then handles IDLE lines left in est. While idling (53),
      /// each line goes to NotifyResponse, and a listener that sets handled[0] stops IDLE without
      /// waiting. est is cleared either way, so each line is handled once. After DONE (55), the
      /// line with idleDoneTag ends IDLE and records an error if it isn't OK; other lines still
      /// reach the listener.
      /// </summary>
      public override void OnDataReceived(byte[] data,bool last)
      {
         base.OnDataReceived(data,last);
         bool[] handled;
         if (this.currentAction == 53)
         {
            if (this.est != null)
            {
               handled=new bool[1];
               try {
                  this.NotifyResponse(this.est,handled);
               } finally {
                  this.est = null;
                  if (handled[0])
                  {
                     this.StopIdle(false);
                  }else 
                  {
                     this.eh(true);
                  } 
               }
            } 
         }else 
         {
            if (this.currentAction == 55)
            {
               if (this.est != null)
               {
                  if (this.est.StartsWith(this.idleDoneTag + " ",StringComparison.Ordinal))
                  {
                     this.NotifyLog(1,this.est);
                     if (!this.est.StartsWith(this.idleDoneTag + " OK ",StringComparison.Ordinal))
                     {
                        this.SetError(new PgpException(311,"IMAP protocol error. " + this.est + "."));
                     } 
                     this.idleDoneTag="";
                     this.currentAction=0;
                  }else 
                  {
                     handled=new bool[1];
                     this.NotifyResponse(this.est,handled);
                     this.eh(true);
                  } 
                  this.est=null;
               } 
            } 
         } 
         if (this.eqa.Ynu() > 0)
         {
            this.eqa.YfS(this.eqa.Ynu() - data.Length);
            if (this.eqa.Ynu() == 0)
            {
               this.eh(false);
            } 
         } 
      }

      /// <summary>
      /// handled is a one-slot array so the listener can report back through uh.
      /// </summary>
      public virtual void NotifyResponse(string response,bool[] handled)
      {
         if (this.listener!=null)
         {
            this.listener.uh(response,handled);
         } 
      }

      /// <summary>
      /// The extra argument is not passed to the listener.
      /// </summary>
      public override void NotifyProgress(string message,int code,string detail,string extra)
      {
         if (this.listener!=null)
         {
            this.listener.Gl(message,code,detail);
         } 
      }

      public override void NotifyLiteralSize(int direction)
      {
         if (this.listener!=null)
         {
            this.listener.YYf(direction);
         } 
      }

      public override void NotifyEndLiteral(int direction)
      {
         if (this.listener!=null)
         {
            this.listener.YYn(direction);
         } 
      }

      public virtual void NotifyStatus(string name,string value)
      {
         if (this.listener!=null)
         {
            this.listener.ut(name,value);
         } 
      }

      /// <summary>
      /// A line with an empty name is joined to the last stored header while the count is within
      /// headerLimit. A named line is added only while the count is below the limit, so with limit
      /// 2 a third field is dropped. NotifyStatus fires for every line, whether stored or not.
      /// </summary>
      private void AddHeader(string name,string value,bool unchanged)
      {
         if (name.Length == 0 && this.messageHeaders.Count > 0 && (this.headerLimit == -1 || this.messageHeaders.Count <= this.headerLimit))
         {
            ((HeaderField)ListHelper.a(this.messageHeaders)).g(value,unchanged);
         }
         else 
         {
            if (name.Length > 0 && (this.headerLimit == -1 || this.messageHeaders.Count < this.headerLimit))
            {
               this.messageHeaders.Add((System.Object)(new HeaderField(name,value)));
            } 
         } 
         this.NotifyStatus(name,value);
      }

      /// <summary>
      /// XV(0) runs on every log call, even when there is no listener.
      /// </summary>
      public override void NotifyLog(int direction,string text)
      {
         this.XV(0);
         if (this.listener!=null)
         {
            this.listener.uI(direction,text);
         } 
      }

      public void NotifyAclEntry(string folderName,string identifier,string rights)
      {
         if (this.listener!=null)
         {
            this.listener.Gp(folderName,identifier,rights);
         } 
      }

      /// <summary>
      /// mailboxLimit -1 stores every folder, 0 stores none, and a positive value stores up to that
      /// many; the listener hears about each folder regardless.
      /// </summary>
      public virtual void AddFolderEntry(string name,string delimiter,string flags)
      {
         if (this.mailboxLimit == - 1 || (this.mailboxLimit > 0 && this.GetFolderCount() < this.mailboxLimit))
         {
            StringTriple entry;
            entry=new StringTriple(name,delimiter,flags);
            this.folders.Add((System.Object)entry);
         } 
         if (this.listener!=null)
         {
            this.listener.GG(name,delimiter,flags);
         } 
      }

      /// <summary>
      /// The last Gmail id, thread and labels are kept even when messageInfoLimit stops the record
      /// from being stored. The listener call is skipped while suppressEvents is set.
      /// </summary>
      public virtual void AddFetchedMessage(string id,string subject,string date,string from,string flags,long size,string gmailId,string gmailThread,string labels)
      {
		 this.lastGmailMessageId = gmailId;
		 this.lastGmailThreadId = gmailThread;
		 this.gmailMessageLabels = labels;
         if (this.messageInfoLimit == - 1 || (this.messageInfoLimit > 0 && this.GetFetchedCount() < this.messageInfoLimit))
         {
            DirectoryRecord record;
            record=new DirectoryRecord(id,subject,date,from,flags,size,gmailId,gmailThread,labels);
            this.messageInfos.Add((System.Object)record);
         } 
         if (this.listener!=null && !(this.suppressEvents))
         {
            this.listener.B(id,subject,date,from,flags,size);
         } 
      }

      /// <summary>
      /// messagePartLimit follows the same -1, 0 and positive rule as the other limits.
      /// </summary>
      public virtual void AddBodyPart(string id,long size,string contentType,string fileName,string encoding,string parameters,string multipartMode,string contentId,string disposition)
      {
         if (this.messagePartLimit == - 1 || (this.messagePartLimit > 0 && this.GetBodyPartCount() < this.messagePartLimit))
         {
            RawRecord record;
            record=new RawRecord(id,size,contentType,fileName,encoding,parameters,multipartMode,contentId,disposition);
            this.messageParts.Add((System.Object)record);
         } 
         if (this.listener!=null && !(this.suppressEvents))
         {
            this.listener.n(id,size,contentType,fileName,encoding,parameters,multipartMode,contentId,disposition);
         } 
      }

      /// <summary>
      /// Passes eta[direction].g(transferred) along with the count and text.
      /// </summary>
      public virtual void NotifyAppendProgress(int direction,int transferred,string text)
      {
         if (this.listener!=null)
         {
            this.listener.Wm(direction,transferred,this.eta[direction].g(transferred),text);
         } 
      }

      /// <summary>
      /// Returns the empty array when the token decodes to NIL or to nothing, otherwise the
      /// original bytes unchanged.
      /// </summary>
      private byte[] NormalizeNil(byte[] data)
      {
         return this.NormalizeNil(this.DecodeText(data)).Equals("") ? ConfigurableBase.EmptyBytes : data;
      }

      /// <summary>
      /// Null, or a value StringUtil.DP matches to NIL, becomes ""; everything else is returned as
      /// is.
      /// </summary>
      private string NormalizeNil(string value)
      {
         return (value == null || StringUtil.DP(value,"NIL")) ? "" : value;
      }

      /// <summary>
      /// Runs CAPABILITY once when nothing is cached, then looks for the name as a whole
      /// space-separated word. For "* CAPABILITY IMAP4rev1 ID IDLE", ID matches the " ID " test and
      /// IDLE matches the ending test, while IDL matches neither.
      /// </summary>
      private bool HasCapability(string capability)
      {
         if (this.capabilities.Length == 0)
         {
            this.RunAction(54);
         } 
         return (this.capabilities.Contains(" " + capability + " ") || this.capabilities.EndsWith(" " + capability,StringComparison.Ordinal)) ? true : false;
      }

      /// <summary>
      /// Empty labels throw before anything is sent. The labels are kept in gmailMessageLabels and
      /// stored as +X-GM-LABELS (labels) through AddFlags. The item name and value are cleared in
      /// finally, so later flag actions use FLAGS again.
      /// </summary>
      public void AddGmailLabels(string labels)
      {
         if (((ConfigurableBase)this).MeasureLength(labels) == 0)
         {
            throw new PgpException(630,"Labels should not be empty.");
         } 
         
         this.gmailMessageLabels=labels;
         this.StoreItemName="X-GM-LABELS";
         this.StoreItemValue=this.gmailMessageLabels;
         try {
            this.AddFlags(this.GetFlags());
         } finally {
            this.StoreItemName="";
            this.StoreItemValue="";
         }
      }
      /// <summary>
      /// Replaces the labels of messageSet with gmailMessageLabels through a STORE with no sign.
      /// </summary>
      public void ResetGmailLabels()
      {
         this.StoreItemName="X-GM-LABELS";
         this.StoreItemValue=this.gmailMessageLabels;
         try {
            this.SetFlags();
         } finally {
            this.StoreItemName="";
            this.StoreItemValue="";
         }
      }
      /// <summary>
      /// Removes gmailMessageLabels from messageSet through -X-GM-LABELS.
      /// </summary>
      public void UnsetGmailLabels()
      {
         this.StoreItemName="X-GM-LABELS";
         this.StoreItemValue=this.gmailMessageLabels;
         try {
            this.RemoveFlags();
         } finally {
            this.StoreItemName="";
            this.StoreItemValue="";
         }
      }

      /// <summary>
      /// A profile containing gmail switches fetchOption to the list with X-GM-MSGID, X-GM-THRID
      /// and X-GM-LABELS, and an empty profile restores the default list. Any other value throws,
      /// after profile has already been stored.
      /// </summary>
      public void SetServerProfile(string value)
      {
         
         this.profile=value;
         if (this.profile.Contains("gmail"))
         {
            this.fetchOption="(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
         }
         else  if (StringUtil.qR(this.profile))
         {
            this.fetchOption="(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
         }
         else 
         {
            throw new PgpException(202,"Invalid Profile value: " + value);
         } 
         
      }

      /// <summary>
      /// With a gmail profile, appends X-GM-RAW, X-GM-MSGID, X-GM-THRID and X-GM-LABELS terms for
      /// each non-empty search field, adding a space only when needed. The raw text is quoted, with
      /// backslashes and quotes escaped and line breaks turned into spaces. Labels lose one outer
      /// pair of parentheses, so criteria "UNSEEN" and labels "(Work)" give "UNSEEN X-GM-LABELS
      /// Work".
      /// </summary>
      private string AddGmailCriteria(string criteria)
      {
         if (this.profile.Contains("gmail"))
         {
            if (this.gmailSearchRaw.Length > 0)
            {
               criteria = criteria + (((criteria.Length > 0) && !(criteria.EndsWith(" ",StringComparison.Ordinal))) ? " " : "") + "X-GM-RAW \"" + this.gmailSearchRaw.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ") + "\"";
            } 
            if (this.gmailSearchId.Length > 0)
            {
               criteria = criteria + (((criteria.Length > 0) && !(criteria.EndsWith(" ",StringComparison.Ordinal))) ? " " : "") + "X-GM-MSGID " + this.gmailSearchId;
            } 
            if (this.gmailSearchThreadId.Length > 0)
            {
               criteria = criteria + (((criteria.Length > 0) && !(criteria.EndsWith(" ",StringComparison.Ordinal))) ? " " : "") + "X-GM-THRID " + this.gmailSearchThreadId;
            } 
            string labels;
            if (this.gmailSearchLabels.StartsWith("(", StringComparison.Ordinal))
            {
               labels=StringUtil.DB(this.gmailSearchLabels,1);
            }else 
            {
               labels=this.gmailSearchLabels;
            } 
             if (labels.EndsWith(")",StringComparison.Ordinal))
            {
               labels=StringUtil.wt(labels,0,(labels.Length - 1));
            } 
            if (labels.Length > 0)
            {
               criteria = criteria + (((criteria.Length > 0)  && !(criteria.EndsWith(" ",StringComparison.Ordinal)))? " " : "") + "X-GM-LABELS " + labels;
            } 
         } 
         return criteria;
      }
   }

}
