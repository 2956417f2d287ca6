/*
 * Runs mailbox and message operations over an IMAP client, reading every input through the request
 * context's tE and writing results back through ps and WriteValue. Most public operations follow
 * the same shape: Connect obtains and prepares `client`, a fixed sequence of client calls runs,
 * any exception is rethrown as OperationException, and ReleaseClient runs in finally. With
 * keepalive on, clients live in a static pool shared by all instances, keyed by server, port and
 * credentials, guarded by poolLock, with clientsInUse marking borrowed ones. Listing and fetching
 * share instance fields (`messages`, `parts`, `attachmentNames`, `textPartId`, the paging fields)
 * that AddMessage and AddPartRecord fill, and OutputMessage then writes one record per summary.
 */
using System;
using System.Collections.Generic;

namespace GmailConnector
{
    /// <summary>
    /// Holds per-request state in instance fields, so one instance is meant to serve one context
    /// (passed to the constructor), while the static pool at the end of the class is shared by
    /// every instance in the process.
    /// </summary>
    class ImapConnector 
        :GmailConnectorBase
        ,IImapCallback
    {
        /// <summary>
        /// Null until GetMessagePart reads "partid"; AddPartRecord overwrites it with the id of
        /// each part it accepts, which is how a request naming only a partfilename ends up with an
        /// id for the later Un call.
        /// </summary>
        private string partId=null;
        /// <summary>
        /// Matched against each part's file name in AddPartRecord when parts are not being
        /// collected wholesale.
        /// </summary>
        private string partFileName=null;
        /// <summary>
        /// Set by AddPartRecord to the id of the last accepted part that has no file name and a
        /// text/plain or text/html content type; a non-empty value makes GetMessage and
        /// FetchMessagesByIds try that part's content as the body. Nothing shown resets it to "".
        /// </summary>
        private string textPartId="";
        /// <summary>
        /// Re-read from the context on every WriteLog call, so the field only holds the last value
        /// read.
        /// </summary>
        private string logFile="";
        /// <summary>
        /// Comma-separated message ids: taken from the request's "messagestolist" or built from a
        /// search in ListMailboxMessages, and echoed on every output record so a later request can
        /// page through the same list.
        /// </summary>
        private string messagesToList="";
        /// <summary>
        /// When true, AddPartRecord drops every part that arrives while collectingParts is false;
        /// GetMessagePart sets it false so only the requested part is kept.
        /// </summary>
        private bool includeAllParts=false;
        /// <summary>
        /// Set true by GetMessage so AddMessage builds no summaries; nothing shown sets it back to
        /// false.
        /// </summary>
        private bool skipMessageList=false;
        /// <summary>
        /// Counts accepted parts that carry a file name; it is never reset, so GetMessage reports
        /// the total seen by this instance.
        /// </summary>
        private int attachmentCount=0;
        /// <summary>
        /// "; "-joined file names of the parts gathered since the last AddMessage; AddMessage hands
        /// it to the summary and clears it.
        /// </summary>
        private string attachmentNames="";
        private int startId=0;
        /// <summary>
        /// Cap on messages kept by AddMessage and on ids built by the list methods; values of 0 or
        /// below are replaced by the mailbox count from m().
        /// </summary>
        private int maxItems=0;
        /// <summary>
        /// Number of summaries AddMessage has stored since FetchMessagesByIds last reset it;
        /// compared against maxItems.
        /// </summary>
        private int messageCount=0;
        /// <summary>
        /// 0 initially; -1 marks the last page, and OutputMessage writes "nextpageindex" only when
        /// the value is above 0.
        /// </summary>
        private int nextPageIndex=0;
        /// <summary>
        /// Gate for WriteLog; false means log lines are dropped.
        /// </summary>
        private bool showLog=false;
        /// <summary>
        /// True only for the span of FindMailboxes (reset in its finally), making OutputMessage add
        /// a "location" value.
        /// </summary>
        private bool includeLocation=false;
        /// <summary>
        /// While true, AddPartRecord accepts every part regardless of partId, partFileName and
        /// includeAllParts; fetch methods set it just around the LV or search call.
        /// </summary>
        private bool collectingParts=false;
        /// <summary>
        /// Filled by AddMailboxName with names only; ListMailboxes replaces it with a fresh array
        /// before listing.
        /// </summary>
        private JsonArray mailboxNames=new JsonArray();
        /// <summary>
        /// Selects pooled clients in Connect and ReleaseClient; read once in the constructor.
        /// </summary>
        private bool keepAlive=false;
        /// <summary>
        /// Changed only through EnableGmailExtensions, so it must be set before Connect and before
        /// any fetch to take effect.
        /// </summary>
        private bool gmailExtensions=false;
        private bool showLabels=false;
        private bool showThreadId=false;
        private bool showMsgId=false;
        private string currentMailbox="";
        private JsonArray folders=new JsonArray();
        /// <summary>
        /// MessageSummary objects built by AddMessage; fetch methods clear it before their LV or
        /// search call and read it afterwards.
        /// </summary>
        private JsonArray messages=new JsonArray();
        /// <summary>
        /// Parts gathered for the message AddMessage will build next; AddMessage copies them into
        /// the summary and clears this list.
        /// </summary>
        private JsonArray parts=new JsonArray();
        /// <summary>
        /// Read from "pagewisepush" in FetchMessagesByIds; picks forward or reverse output order.
        /// </summary>
        private bool pageWisePush=false;
        /// <summary>
        /// The client for the operation in progress; ReleaseClient sets it back to null, and
        /// AcquireClient relies on it being null on entry to borrow a pooled one.
        /// </summary>
        private ImapClient client=null;
        /// <summary>
        /// -1, "" and -1 mean "not set"; when set, the values act as fallbacks for server, port and
        /// sslmode in Connect and BuildPoolKey.
        /// </summary>
        private int sslMode=-1;
        private string server="";
        private int port=-1;

        /// <summary>
        /// Reads only "showlog" and "keepalive" up front; each is parsed with IntParser.S only when
        /// OperationHelper.Bh returns false for its raw tE value, otherwise the flag stays false.
        /// </summary>
        public ImapConnector(IRequestContext context)
        {
            base.connection=context;
            bool isEmpty=OperationHelper.Bh(context.tE("showlog"));
            if(!isEmpty){
                showLog=IntParser.S(context.tE("showlog"));
            }
            isEmpty=OperationHelper.Bh(context.tE("keepalive"));
            if(!isEmpty){
                keepAlive=IntParser.S(context.tE("keepalive"));
            }
        }

        /// <summary>
        /// With keepAlive, a client is borrowed from or added to the shared pool under poolLock;
        /// otherwise a fresh client is created on every call. Settings that apply to every client
        /// (uidmode, the Gmail check) are passed each time, but ConfigureClient, the setter
        /// overrides and LE run only when client.y() is false, so a pooled client for which y() is
        /// true keeps its earlier configuration.
        /// </summary>
        private void Connect()
        {
            bool flag;
            if(keepAlive){
                // Built outside the lock because it only reads this instance's context and fields.
                string key=BuildPoolKey();
                lock(poolLock){
                    AcquireClient(key);
                }
            }else{
                client=new ImapClient(this);
            }
            // Only a non-null "uidmode" reaches UC here; GetMessagePart and ListMessages pass it
            // to UC again themselves.
            flag=base.connection.tE("uidmode")!=null;
            if(flag){
                client.UC(IntParser.S(base.connection.tE("uidmode")));
            }
            flag=gmailExtensions;
            // Passed on every Connect, even to a pooled client that already had it.
            if(!flag){
                client.US("CheckGmailExtensions=false");
            }
            flag=client.y();
            if (!flag){
                // Context values are applied first so that the setter values below, where they
                // apply, replace them.
                ConfigureClient(base.connection,client);
                // The SetSslMode value replaces the one from GetSslMode only when Bh is true for
                // the request's "sslmode" and a value other than -1 was stored.
                flag=OperationHelper.Bh(base.connection.tE("sslmode"))==true&&sslMode!=-1;
                if(flag){
                    client.UL(sslMode);
                }
                // Same rule for the host: used only when Bh is true for the request's "server" and
                // Bh is false for the stored one.
                flag=OperationHelper.Bh(base.connection.tE("server"))==true&&OperationHelper.Bh(server)==false;
                if(flag){
                    client.h(server);
                }
                flag=OperationHelper.Bh(base.connection.tE("port"))==true&&port!=-1;
                if(flag){
                    client.V(port);
                }
                // Runs last, after every setting above has been handed over.
                client.LE();
            }
        }

        /// <summary>
        /// Walks the pool keys for this instance's connection values and drops every pooled client
        /// for which US("Idle") matches "true" and that no request has borrowed. The returned text
        /// joins, for each dropped client, its h() and Lt() values; it is "" when nothing was
        /// dropped. The whole walk runs under poolLock so no Connect can borrow a client while it
        /// is being dropped.
        /// </summary>
        public string CloseIdleSessions()
        {
            lock(poolLock){
                string baseKey=BuildPoolKey();
                string key=baseKey;
                string result="";
                // Keys form a numbered chain: with a base key K the walk checks K, K+"1", K+"2"
                // and so on, and stops at the first key not in the pool. For example if K, K1 and
                // K2 exist it visits those three and stops at K3.
                for(int index=1;clientPool.ContainsKey(key);index++){
                    ImapClient pooled=(ImapClient) clientPool.g(key);
                    string idle=pooled.US("Idle");
                    // Clients listed in clientsInUse are skipped even when idle, because another
                    // request holds them.
                    if(StringHelper.V(idle,"true")&&!clientsInUse.Contains(pooled)){
                        // The client is given this connector through U before LO and Dispose.
                        pooled.U(this);
                        pooled.LO();
                        // The entry is removed before Dispose so the pool never holds a disposed
                        // client.
                        clientPool.K(key);
                        result=result+"Disconnected: "+pooled.h()+" for user: "+pooled.Lt()+" ";
                        pooled.Dispose();
                    }
                    // The next key is derived from the loop counter, not from the removed entry,
                    // so the walk goes on after a removal.
                    key=baseKey+index;
                }
                return result;
            }
        }

        /// <summary>
        /// Called by Connect with poolLock held. The first idle, unborrowed pooled client becomes
        /// `client` and is marked in use; every further idle, unborrowed client met on the same
        /// walk is logged out when y() is true, disposed and removed from the pool. When none
        /// qualifies, a new client is created at the key where the walk stopped, which is the first
        /// gap in the numbered chain.
        /// </summary>
        private void AcquireClient(string baseKey)
        {
            string key=baseKey;
            for(int index=1;clientPool.ContainsKey(key);index++){
                ImapClient pooled=(ImapClient) clientPool.g(key);
                string idle=pooled.US("Idle");
                if(StringHelper.V(idle,"true")&&!clientsInUse.Contains(pooled)){
                    // `client` is null here only for the first qualifying entry, so exactly one
                    // pooled client is borrowed per call.
                    if(client==null){
                        client=pooled;
                        clientsInUse.Add(client);
                        client.U(this);
                    }else{
                        if(pooled.y()){
                            pooled.LO();
                        }
                        pooled.Dispose();
                        clientPool.K(key);
                    }
                }
                key=baseKey+index;
            }
            if(client==null){
                // `key` now holds the first key absent from the pool, e.g. K1 when only K exists.
                CreatePooledClient(key);
            }
        }

        /// <summary>
        /// Must run under poolLock: it both registers the new client under the key and marks it
        /// borrowed, so CloseIdleSessions and other requests skip it.
        /// </summary>
        private void CreatePooledClient(string key)
        {
            client=new ImapClient(this);
            clientPool.g(key,client);
            clientsInUse.Add(client);
        }

        /// <summary>
        /// Ends the current operation's hold on `client`. A non-pooled client gets LO when y() is
        /// true; a pooled client stays in the pool untouched and is only removed from clientsInUse
        /// (under poolLock), so a later Connect can borrow it. In both cases `client` becomes null.
        /// </summary>
        private void ReleaseClient()
        {
            if(client!=null&&!keepAlive&&client.y()){
                client.LO();
            }
            if(client!=null&&keepAlive){
                lock(poolLock){
                    clientsInUse.Remove(client);
                }
            }
            client=null;
        }

        /// <summary>
        /// Builds the pool key from five pieces handed to Dt in this order, separated by "&amp;"
        /// pieces and closed with "|": server, port, email, password and OAuth token. Each piece
        /// comes from the request when Bh is false for it; server and port fall back to the setter
        /// values, and any piece still unset becomes "*". Because password and token are pieces,
        /// requests with different credentials map to different keys. For example server "srv", no
        /// request port but SetPort(993), email "me", password "pw" and no token give the pieces
        /// srv, 993, me, pw and *.
        /// </summary>
        private string BuildPoolKey()
        {
            DescriptionBuilder builder=new DescriptionBuilder();
            bool flag;
            flag=OperationHelper.Bh(base.connection.tE("server"))==false;
            if(flag){
                builder.Dt(base.connection.tE("server"));
            }else{
                flag=OperationHelper.Bh(server)==false;
                if(flag){
                    builder.Dt(server);
                }else{
                    builder.Dt("*");
                }
            }
            builder.Dt("&");
            flag=OperationHelper.Bh(base.connection.tE("port"))==false;
            if(flag){
                builder.Dt(base.connection.tE("port"));
            }else{
                flag=port!=-1;
                if(flag){
                    builder.Dt(port);
                }else{
                    builder.Dt("*");
                }
            }
            builder.Dt("&");
            flag=OperationHelper.Bh(base.connection.tE("email"))==false;
            if(flag){
                builder.Dt(base.connection.tE("email"));
            }else{
                builder.Dt("*");
            }
            builder.Dt("&");
            flag=OperationHelper.Bh(base.connection.tE("password"))==false;
            if(flag){
                builder.Dt(base.connection.tE("password"));
            }else{
                builder.Dt("*");
            }
            builder.Dt("&");
            flag=OperationHelper.Bh(base.connection.tE("OAuthAccessToken"))==false;
            if(flag){
                builder.Dt(base.connection.tE("OAuthAccessToken"));
            }else{
                builder.Dt("*");
            }
            builder.Dt("|");
            string key=builder.ToString();
            return key;
        }

        /// <summary>
        /// When the address holds a "&lt;", the text before the first "&lt;" is taken with
        /// StringHelper.U and passed through OperationHelper.KY; without "&lt;" the input comes
        /// back as it is. A null address throws NullReferenceException from IndexOf.
        /// </summary>
        private string ExtractSenderName(string address)
        {
            bool flag=address.IndexOf("<")<0;
            if(!flag){
                string name=StringHelper.U(address,0,address.IndexOf("<"));
                name=OperationHelper.KY(name);
                return name;
            }
            return address;
        }

        /// <summary>
        /// Writes one log line when showLog is on, prefixed by type: 0 gives "Client: ", 1 "Server:
        /// ", 2 "Status: ", any other type no prefix. When "logfile" is set (Bh false) the line
        /// goes to FileLogger.o for that path, otherwise to the context as a "log#" value.
        /// </summary>
        private void WriteLog(IRequestContext context,int type,string message)
        {
            bool flag=!showLog;
            if(!flag){
                string prefix="";
                flag=type!=0;
                if(!flag){
                    prefix="Client: ";
                }else{
                    flag=type!=1;
                    if(!flag){
                        prefix="Server: ";
                    }else{
                        flag=type!=2;
                        if(!flag){
                            prefix="Status: ";
                        }
                    }
                }
                // Every exception from logging is caught and dropped, so a logging problem never
                // ends the operation that produced the line.
                try{
                    flag=context==null;
                    if(!flag){
                        logFile=context.tE("logfile");
                        flag=OperationHelper.Bh(logFile);
                        if(!flag){
                            // A null logger means the line is dropped without falling back to the
                            // context.
                            FileLogger logger=FileLogger.o(logFile);
                            flag=logger==null;
                            if(!flag){
                                logger.L(-1,"{0}{1}",prefix,message);
                            }
                        }else{
                            context.ps("log#",prefix+message);
                        }
                    }
                }catch(System.Exception){}
            }
        }

        /// <summary>
        /// When a "&lt;" is present, the position just after the first "&lt;" is passed to
        /// StringHelper.c and the result is passed to StringHelper.U with length minus one, which
        /// relies on the address ending in "&gt;"; with no "&lt;" the input is returned unchanged.
        /// Null input throws NullReferenceException.
        /// </summary>
        public string ExtractSenderEmail(string address)
        {
            if(address.IndexOf("<")>=0){
                address=StringHelper.c(address,address.IndexOf("<")+1);
                address=StringHelper.U(address,0,address.Length-1);
            }
            return address;
        }

        /// <summary>
        /// Sequence shared by the single-message operations: quoted mailbox to P, then Lz, then the
        /// message id to UB, then the action. Here Lq precedes Ug with the request's "flags".
        /// "success" is written inside the try, and WriteValue runs after finally only when nothing
        /// threw.
        /// </summary>
        public void SetMessageFlags()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                client.UB(base.connection.tE("id"));
                client.Lq();
                client.Ug(base.connection.tE("flags"));
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Message flags set correctly.",null);
        }

        /// <summary>
        /// Differs from AddMessageLabels only by the LB call before Uw.
        /// </summary>
        public void ReplaceMessageLabels()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                client.UB(base.connection.tE("id"));
                client.LB();
                client.Uw(base.connection.tE("labels"));
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Message labels set correctly.",null);
        }

        /// <summary>
        /// Same steps as ReplaceMessageLabels minus LB: the labels go straight to Uw.
        /// </summary>
        public void AddMessageLabels()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                client.UB(base.connection.tE("id"));
                client.Uw(base.connection.tE("labels"));
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Message labels set correctly.",null);
        }

        /// <summary>
        /// Passes the labels to o and then calls cy, where the add and replace variants use Uw.
        /// </summary>
        public void DeleteMessageLabels()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                client.UB(base.connection.tE("id"));
                client.o(base.connection.tE("labels"));
                client.cy();
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Message labels delete correctly.",null);
        }

        /// <summary>
        /// Only stores the flag; Connect, GetMessage, FetchMessagesByIds and OutputMessage read it
        /// later, so it must be called before those.
        /// </summary>
        public void EnableGmailExtensions(bool enabled)
        {
            gmailExtensions=enabled;
        }

        /// <summary>
        /// Quoted mailbox name to P, then Lu.
        /// </summary>
        public void CreateMailbox()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lu();
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Mailbox created successfully.",null);
        }

        /// <summary>
        /// Lx runs for the selected id; Lw follows only when IntParser.S of "purge" is true.
        /// </summary>
        public void DeleteMessage()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                client.UB(base.connection.tE("id"));
                client.Lx();
                bool flag=!IntParser.S(base.connection.tE("purge"));
                if(!flag){
                    client.Lw();
                }
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Message Successfully Deleted",null);
        }

        /// <summary>
        /// Quoted mailbox name to P, then Lr.
        /// </summary>
        public void DeleteMailbox()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lr();
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Mailbox deleted successfully.",null);
        }

        /// <summary>
        /// Unlike most operations the mailbox is passed to P without surrounding quotes. Counts
        /// come from m() and LS() and are written as strings.
        /// </summary>
        public void GetMailboxInfo()
        {
            try{
                Connect();
                client.P(base.connection.tE("mailbox"));
                client.Lz();
                base.connection.ps("mailbox",client.c());
                base.connection.ps("messagecount",client.m()+"");
                base.connection.ps("unreadmessagecount",client.LS()+"");
                base.connection.ps("mailboxflags",client.g());
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            // The written value is the request's mailbox, not client.c().
            WriteValue(base.connection.tE("mailbox"),null);
        }

        /// <summary>
        /// Fetches one message and writes its headers, addresses, body, flags and parts.
        /// skipMessageList stops AddMessage from building summaries, so every value is read
        /// straight from the client after LV; parts arrive in `parts` because collectingParts is
        /// true around that LV. With Gmail extensions, labels and thread id each get their own LV
        /// with a narrowed FetchOption before the full fetch.
        /// </summary>
        public void GetMessage()
        {
            string subject="";
            try{
                Connect();
                client.T(true);
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                // includeAllParts only matters while collectingParts is false; it is set here so a
                // stray part outside the main LV is dropped.
                includeAllParts=true;
                skipMessageList=true;
                client.LD();
                client.UB(base.connection.tE("id"));
                bool flag=gmailExtensions;
                if(flag){
                    showLabels=OperationHelper.j(base.connection.tE("showlabels"),false);
                    showThreadId=OperationHelper.j(base.connection.tE("showthreadid"),false);
                    flag=showLabels==true;
                    if(flag){
                        currentMailbox=client.c();
                        client.US("FetchOption=(X-GM-LABELS)");
                        // Each extra LV runs before "FetchOption=FULL" is restored at the end of
                        // this block, so the main LV below uses the full fetch.
                        client.LV();
                    }
                    flag=showThreadId==true;
                    if(flag){
                        client.US("FetchOption=(X-GM-THRID)");
                        client.LV();
                    }
                    client.US("FetchOption=FULL");
                }
                collectingParts=true;
                client.LV();
                collectingParts=false;
                // With Gmail extensions an empty result from Ly() is treated as an unknown id;
                // without them no such check is made.
                flag=gmailExtensions==true&&client.Ly()==0;
                if(flag){
                    throw new OperationException("No mail found. Please specify a valid id and try again.");
                }
                client.LA();
                client.Lj();
                base.connection.ps("id",base.connection.tE("id"));
                base.connection.ps("headers",client.q());
                base.connection.ps("fromname",ExtractSenderName(client.j()));
                base.connection.ps("fromemail",ExtractSenderEmail(client.j()));
                string toEmails="";
                string toNames="";
                string ccEmails="";
                string ccNames="";
                // First pass: "," joined emails and names for types 0 and 1 (written as "to" and
                // "cc"), each entry followed by a comma that is trimmed below.
                for(int index=0;index<client.Lc();index++){
                    int type=client.UU(index);
                    switch(type){
                        case 0:
                            toEmails=toEmails+client.Z(index)+",";
                            toNames=toNames+client.UI(index)+",";
                        break;
                        case 1:
                            ccEmails=ccEmails+client.Z(index)+",";
                            ccNames=ccNames+client.UI(index)+",";
                        break;
                    }
                }
                string to="";
                string cc="";
                string bcc="";
                // Second pass builds display strings per type 0, 1 and 2 ("to", "cc", "bcc"),
                // joined with "; ", quoting a non-empty name before the address in angle brackets.
                // For example two type-0 entries with name "A"/email "a" and empty name/email "b"
                // give to = "\"A\" <a>; b", toEmails "a,b" and toNames "A," after trimming.
                for(int index=0;index<client.Lc();index++){
                    int type=client.UU(index);
                    switch(type){
                        case 0:
                            flag=to.Length>0;
                            if(flag){
                                to+="; ";
                            }
                            flag=client.UI(index).Length>0;
                            if(flag){
                                to=to+"\""+client.UI(index)+"\" <"+client.Z(index)+">";
                            }else{
                                to+=client.Z(index);
                            }
                        break;
                        case 1:
                            flag=cc.Length>0;
                            if(flag){
                                cc+="; ";
                            }
                            flag=client.UI(index).Length>0;
                            if(flag){
                                cc=cc+"\""+client.UI(index)+"\" <"+client.Z(index)+">";
                            }else{
                                cc+=client.Z(index);
                            }
                        break;
                        case 2:
                            flag=bcc.Length>0;
                            if(flag){
                                bcc+="; ";
                            }
                            flag=client.UI(index).Length>0;
                            if(flag){
                                bcc=bcc+"\""+client.UI(index)+"\" <"+client.Z(index)+">";
                            }else{
                                bcc+=client.Z(index);
                            }
                        break;
                    }
                }
                flag=OperationHelper.Bh(client.j())==false;
                if(flag){
                    base.connection.ps("from",client.j());
                }
                flag=OperationHelper.Bh(to)==false;
                if(flag){
                    base.connection.ps("to",to);
                }
                flag=OperationHelper.Bh(cc)==false;
                if(flag){
                    base.connection.ps("cc",cc);
                }
                flag=OperationHelper.Bh(bcc)==false;
                if(flag){
                    base.connection.ps("bcc",bcc);
                }
                // Trims the single trailing comma the first pass left; an empty string stays
                // empty.
                flag=toEmails.Length>0;
                if(flag){
                    toEmails=StringHelper.U(toEmails,0,toEmails.Length-1);
                }
                flag=toNames.Length>0;
                if(flag){
                    toNames=StringHelper.U(toNames,0,toNames.Length-1);
                }
                base.connection.ps("toemail",toEmails);
                base.connection.ps("toname",toNames);
                flag=ccEmails.Length>0;
                if(flag){
                    ccEmails=StringHelper.U(ccEmails,0,ccEmails.Length-1);
                }
                flag=ccNames.Length>0;
                if(flag){
                    ccNames=StringHelper.U(ccNames,0,ccNames.Length-1);
                }
                base.connection.ps("ccemail",ccEmails);
                base.connection.ps("ccname",ccNames);
                base.connection.ps("date",client.r());
                base.connection.ps("size",client.Lg()+"");
                base.connection.ps("subject",client.Lp());
                subject=client.Lp();
                base.connection.ps("flags",client.V());
                // Without a known text part the whole LK() value is the body. With one,
                // Un(textPartId) is called and LK() is read again; if that is empty the value
                // saved before Un is used instead.
                flag=textPartId.Equals("")==false;
                if(!flag){
                    base.connection.ps("body",client.LK());
                }else{
                    string fullBody=client.LK();
                    includeAllParts=true;
                    client.Un(textPartId);
                    flag=client.LK().Equals("")==false;
                    if(flag){
                        base.connection.ps("body",client.LK());
                    }else{
                        base.connection.ps("body",fullBody);
                    }
                }
                // attachmentCount is never reset, so on a reused instance it includes parts from
                // earlier fetches.
                base.connection.ps("attachments",attachmentCount+"");
                flag=gmailExtensions;
                if(flag){
                    flag=showLabels;
                    if(flag){
                        base.connection.ps("labels",client.LL());
                    }
                    flag=showThreadId;
                    if(flag){
                        base.connection.ps("threadid",client.Lh());
                    }
                    flag=showThreadId;
                    if(flag){
                        base.connection.ps("msgid",client.N());
                    }
                }
                // Writes one set of part values per collected part, in collection order.
                for(int index=0;index<parts.X();index++){
                    MessagePart part=(MessagePart)parts.W(index);
                    base.connection.ps("part:contenttype#",part.v);
                    base.connection.ps("part:filename#",part.a);
                    base.connection.ps("part:id#",part.u);
                    base.connection.ps("part:size#",part.cvu+"");
                }
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            // Reached only when the try finished, so subject is the one read from the client.
            WriteValue(subject,"Message id "+base.connection.tE("id")+" ("+subject+").");
        }

        /// <summary>
        /// Fetches one part, chosen by "partid" or "partfilename", at least one of which must be
        /// set. With includeAllParts false and collectingParts false, AddPartRecord keeps only a
        /// part whose id matches partId or whose file name matches partFileName, and stores that
        /// part's id in partId. That id is then passed to Un, so a file-name request resolves to
        /// the matching part's id.
        /// </summary>
        public void GetMessagePart()
        {
            try{
                Connect();
                partId=base.connection.tE("partid");
                partFileName=base.connection.tE("partfilename");
                // The check runs after Connect, so a request with neither value still connects and
                // is released by the finally.
                bool flag=OperationHelper.Bh(partId)==true&&OperationHelper.Bh(partFileName)==true;
                if(flag){
                    throw new OperationException("Either partid or partfilename must be defined.");
                }
                includeAllParts=false;
                client.T(true);
                client.UC(IntParser.S(base.connection.tE("uidmode")));
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                client.UB(base.connection.tE("id"));
                // Cleared so the count check below sees only summaries from this LV.
                messages.Clear();
                client.LV();
                // The summary is written only when exactly one arrived.
                flag=messages.X()==1;
                if(flag){
                    OutputMessage((MessageSummary)messages.W(0));
                }
                // When "localfile" is set it is passed to client.r before Un, and the written
                // "content" is the path itself; otherwise "content" is LK() after Un.
                flag=OperationHelper.Bh(base.connection.tE("localfile"))==false;
                if(flag){
                    client.r(base.connection.tE("localfile"));
                }
                client.Un(partId);
                flag=OperationHelper.Bh(base.connection.tE("localfile"))==false;
                if(flag){
                    base.connection.ps("content",base.connection.tE("localfile"));
                }else{
                    base.connection.ps("content",client.LK());
                }
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Message Part "+base.connection.tE("partid"),"Message part "+base.connection.tE("partid"));
        }

        /// <summary>
        /// Lists mailbox names and, unless "outputMailboxOnly" is true, their counts and flags. The
        /// search value goes to P unquoted, then LI for "subscribedonly" or Lf otherwise; names are
        /// collected into mailboxNames by AddMailboxName. Only the connect-and-list part converts
        /// errors to OperationException; the finally still releases the client for the output loop.
        /// </summary>
        public void ListMailboxes()
        {
            try{
                try{
                    Connect();
                    // Fresh array so names from an earlier call on this instance are not listed
                    // again.
                    mailboxNames=new JsonArray();
                    client.P(base.connection.tE("searchcriteria"));
                    bool flag=IntParser.S(base.connection.tE("subscribedonly"));
                    if(flag){
                        client.LI();
                    }else{
                        client.Lf();
                    }
                }catch(System.Exception ex){
                    throw new OperationException(ex);
                }
                for(int index=0;index<mailboxNames.X();index++){
                    string mailbox=(string) mailboxNames.W(index);
                    base.connection.ps("mailbox",mailbox);
                    bool mailboxOnly=OperationHelper.j(base.connection.tE("outputMailboxOnly"),false);
                    if(!mailboxOnly){
                        // A failure reading one mailbox's counts is swallowed, so that record is
                        // written without them and the loop goes on.
                        try{
                            client.P(mailbox);
                            client.Lz();
                            base.connection.ps("messages",client.m()+"");
                            base.connection.ps("recent",client.LS()+"");
                            base.connection.ps("flags",client.g());
                        }catch(System.Exception){
                        }
                    }
                    // One WriteValue per mailbox, after its values were written.
                    WriteValue(mailbox,null);
                }
            }finally{
                ReleaseClient();
            }
        }

        /// <summary>
        /// Lists messages by sequence number, newest numbers first: it selects the mailbox, turns
        /// maxItems and the paging values into a descending id list, and hands it to
        /// FetchMessagesByIds. maxItems of 0 or below, or above the count from m(), becomes m().
        /// </summary>
        public void ListMessages()
        {
            try{
                Connect();
                bool uidMode=IntParser.S(base.connection.tE("uidmode"));
                int count;
                int offset;
                bool flag=OperationHelper.Bh(base.connection.tE("startid"))==false;
                if(flag){
                    startId=OperationHelper.j(base.connection,"startid","_imap:listmessages");
                }
                flag=OperationHelper.Bh(base.connection.tE("maxitems"))==false;
                if(flag){
                    maxItems=OperationHelper.j(base.connection,"maxitems","_imap:listmessages");
                }
                client.UC(uidMode);
                client.UT(base.connection.tE("sortcriteria"));
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                offset=0;
                // maxItems may also carry a value from an earlier call on this instance when
                // "maxitems" is not given.
                flag=maxItems>0==false;
                if(flag){
                    maxItems=client.m();
                }else{
                    flag=maxItems<= client.m()==false;
                    if(flag){
                        maxItems=client.m();
                    }
                }
                // Paging applies only when BM of "itemsperpage" is above 0. Example with m() 100,
                // itemsperpage 20, startpageindex 2: offset 40, startId 60, nextPageIndex 3, and
                // since 40+20 < 100 count is 20, giving ids 60 down to 41.
                flag=OperationHelper.Bh(base.connection.tE("itemsperpage"))==false&&OperationHelper.BM(base.connection.tE("itemsperpage"))>0;
                if(flag){
                    flag=OperationHelper.Bh(base.connection.tE("startpageindex"))==false;
                    if(flag){
                        offset=OperationHelper.BM(base.connection.tE("startpageindex"))*OperationHelper.BM(base.connection.tE("itemsperpage"));
                        startId=client.m()-offset;
                        nextPageIndex=OperationHelper.BM(base.connection.tE("startpageindex"))+1;
                    }else{
                        startId=client.m();
                        nextPageIndex=1;
                    }
                    // The last page is reached when offset plus page size is not below maxItems;
                    // e.g. startpageindex 4 gives offset 80, 80+20 is not below 100, so count is
                    // 100-80 = 20 and nextPageIndex becomes -1.
                    flag=offset+OperationHelper.BM(base.connection.tE("itemsperpage"))< maxItems==false;
                    if(flag){
                        count=maxItems-offset;
                        nextPageIndex=-1;
                    }else{
                        count=OperationHelper.BM(base.connection.tE("itemsperpage"));
                    }
                }else{
                    // Without paging, ids run from the mailbox count down for maxItems entries,
                    // and nextPageIndex -1 suppresses the "nextpageindex" output.
                    startId=client.m();
                    nextPageIndex=-1;
                    count=maxItems;
                }
                string ids="";
                string separator="";
                int id=startId;
                // Stops at id 1 even when count is larger, so a count beyond the mailbox size
                // yields fewer ids; a startId of 0 or less yields "", which FetchMessagesByIds
                // fetches nothing for.
                for(int added=0;id>0&&added<count;added++){
                    ids+=separator;
                    ids+=id;
                    separator=",";
                    id--;
                }
                FetchMessagesByIds(ids);
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
        }

        /// <summary>
        /// The id set is given to UB while the source mailbox name was last passed to P; only then
        /// is the destination passed to P and LN called, so this order must be kept.
        /// </summary>
        public void MoveMessages()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                client.UB(base.connection.tE("id"));
                client.P("\"" + base.connection.tE("destination") + "\"");
                client.LN();
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Message(s) moved successfully.",null);
        }

        /// <summary>
        /// Appends a message to the mailbox after passing "flags" to d. Raw "data" is sent as is;
        /// otherwise headers and a body are assembled here from importance, priority, sensitivity,
        /// addresses, subject, text, html and attachments, and the combined text is sent to UQ,
        /// followed by Lm.
        /// </summary>
        public void AppendMessage()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Lz();
                client.d(base.connection.tE("flags"));
                bool flag=OperationHelper.Bh(base.connection.tE("data"))==false;
                if(flag){
                    client.UQ(base.connection.tE("data"));
                }else{
                    string headers="";
                    string body="";
                    MailHeaders mailHeaders=new MailHeaders();
                    // ToLower is called on the raw tE value, so this path needs "importance",
                    // "priority" and "sensitivity" to be non-null; a value outside the four listed
                    // leaves that header unset.
                    string importance=base.connection.tE("importance").ToLower();
                    flag=importance.Equals("unspecified")!=true;
                    if(!flag){
                        mailHeaders.c(0);
                    }else{
                        flag=importance.Equals("high")!=true;
                        if(!flag){
                            mailHeaders.c(1);
                        }else{
                            flag=importance.Equals("normal")!=true;
                            if(!flag){
                                mailHeaders.c(2);
                            }else{
                                flag=importance.Equals("low")!=true;
                                if(!flag){
                                    mailHeaders.c(3);
                                }
                            }
                        }
                    }
                    // Maps unspecified, normal, urgent and nonurgent to 0 to 3 through V.
                    string priority=base.connection.tE("priority").ToLower();
                    flag=priority.Equals("unspecified")!=true;
                    if(!flag){
                        mailHeaders.V(0);
                    }else{
                        flag=priority.Equals("normal")!=true;
                        if(!flag){
                            mailHeaders.V(1);
                        }else{
                            flag=priority.Equals("urgent")!=true;
                            if(!flag){
                                mailHeaders.V(2);
                            }else{
                                flag=priority.Equals("nonurgent")!=true;
                                if(!flag){
                                    mailHeaders.V(3);
                                }
                            }
                        }
                    }
                    // Maps unspecified, personal, private and companyconfidential to 0 to 3
                    // through o.
                    string sensitivity=base.connection.tE("sensitivity").ToLower();
                    flag=sensitivity.Equals("unspecified")!=true;
                    if(!flag){
                        mailHeaders.o(0);
                    }else{
                        flag=sensitivity.Equals("personal")!=true;
                        if(!flag){
                            mailHeaders.o(1);
                        }else{
                            flag=sensitivity.Equals("private")!=true;
                            if(!flag){
                                mailHeaders.o(2);
                            }else{
                                flag=sensitivity.Equals("companyconfidential")!=true;
                                if(!flag){
                                    mailHeaders.o(3);
                                }
                            }
                        }
                    }
                    string ccList=base.connection.tE("cc");
                    flag=OperationHelper.Bh(ccList)==false;
                    if(flag){
                        mailHeaders.g(ccList);
                    }
                    flag=OperationHelper.Bh(base.connection.tE("from"))==false;
                    if(flag){
                        mailHeaders.K(base.connection.tE("from"));
                    }
                    flag=OperationHelper.Bh(base.connection.tE("to"))==false;
                    if(flag){
                        mailHeaders.W(base.connection.tE("to"));
                    }
                    flag=OperationHelper.Bh(base.connection.tE("subject"))==false;
                    if(flag){
                        mailHeaders.N(base.connection.tE("subject"));
                    }
                    // "Bcc" is added after g() renders the headers, as a raw line ending in CRLF.
                    headers=mailHeaders.g();
                    flag=OperationHelper.Bh(base.connection.tE("bcc"))==false;
                    if(flag){
                        headers=headers+"Bcc: "+base.connection.tE("bcc")+"\r\n";
                    }
                    string text=base.connection.tE("text");
                    string html=base.connection.tE("html");
                    int attachmentTotal=base.connection.tx("attachment");
                    IRecord[] records=null;
                    // With html, a multipart/alternative pair is built: a text/plain part from the
                    // converter's c() output after Z(html), and the html itself, both as UTF-8
                    // bytes with charset UTF-8. Any "text" value is not used on this path.
                    flag=OperationHelper.Bh(html)==false;
                    if(flag){
                        IRecord[] alternatives=new IRecord[2];
                        SmtpSession converter=new SmtpSession();
                        converter.Z(html);
                        IRecord plainRecord=alternatives[0]=new IRecord();
                        plainRecord.S(OperationHelper.Kv(converter.c(),"utf-8"));
                        plainRecord.g("text/plain");
                        plainRecord.K(1);
                        plainRecord.m("charset=\"UTF-8\"");
                        IRecord htmlRecord=alternatives[1]=new IRecord();
                        htmlRecord.S(OperationHelper.Kv(html,"utf-8"));
                        htmlRecord.g("text/html");
                        htmlRecord.K(1);
                        htmlRecord.m("charset=\"UTF-8\"");
                        ResultData alternative=ResponseBuilder.BuildNamed(alternatives,"multipart/alternative");
                        // Slot 0 holds the body and slots 1 onward the attachments; e.g. 2
                        // attachments give 3 records.
                        records=new IRecord[attachmentTotal+1];
                        IRecord firstRecord=records[0]=new IRecord();
                        flag=attachmentTotal>0;
                        // With attachments the alternative becomes record 0 (K(4), with its
                        // GetName text passed to r); without them its GetName text is appended to
                        // the headers and its bytes become the body after a fixed preamble line.
                        if(flag){
                            firstRecord.S(alternative.GetBytes());
                            firstRecord.K(4);
                            firstRecord.r(alternative.GetName());
                        }else{
                            headers+=alternative.GetName();
                            body="This is a message encoded in MIME format.\r\n\r\n"+OperationHelper.KL(alternative.GetBytes(),"utf-8");
                        }
                    }else{
                        // Without html, a text record is made only when there are attachments and
                        // text; otherwise the body is the plain text, possibly null when neither
                        // text nor attachments exist.
                        flag=attachmentTotal>0&&OperationHelper.Bh(text)== false;
                        if(flag){
                            records=new IRecord[attachmentTotal+1];
                            IRecord textRecord=records[0]=new IRecord();
                            textRecord.S(OperationHelper.Kv(text,"utf-8"));
                            textRecord.g("text/plain");
                            textRecord.K(1);
                            textRecord.m("charset=\"UTF-8\"");
                        }else{
                            body=text;
                        }
                    }
                    // Attachment records start at index 1 when slot 0 is taken by a body record,
                    // else at 0 in an array sized to the attachment count.
                    flag=attachmentTotal>0;
                    if(flag){
                        int recordIndex=0;
                        flag=records==null;
                        if(flag){
                            records=new IRecord[attachmentTotal];
                        }else{
                            recordIndex=1;
                        }
                        for(int attachmentIndex=0;attachmentIndex<attachmentTotal;recordIndex++,attachmentIndex++){
                            IRecord attachment=records[recordIndex]=new IRecord();
                            // Each attachment record gets the request's attachment value through h
                            // and the two OperationHelper.K results through L and y.
                            attachment.h(base.connection.pB("attachment",attachmentIndex));
                            attachment.L(OperationHelper.K(base.connection,base.connection.pB("attachment",attachmentIndex)));
                            attachment.y(OperationHelper.K(base.connection,base.connection.pB("attachment",attachmentIndex)));
                            attachment.c("attachment");
                        }
                        // The combined records replace any body chosen above, with their GetName
                        // text appended to the headers.
                        ResultData mime=ResponseBuilder.Build(records);
                        headers+=mime.GetName();
                        body=OperationHelper.KL(mime.GetBytes(),"utf-8");
                    }
                    // Headers and body are joined with a blank line, i.e. "\r\n\r\n".
                    client.UQ(headers+"\r\n\r\n"+body);
                }
                client.Lm();
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Message successfully put to "+base.connection.tE("mailbox"),null);
        }

        /// <summary>
        /// Quoted old name to P, then the new name to Ur unquoted.
        /// </summary>
        public void RenameMailbox()
        {
            try{
                Connect();
                client.P("\"" + base.connection.tE("mailbox") + "\"");
                client.Ur(base.connection.tE("newname"));
                base.connection.ps("success","true");
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }finally{
                ReleaseClient();
            }
            WriteValue("Mailbox renamed successfully.",null);
        }

        /// <summary>
        /// Lists messages either from every mailbox matching a pattern or from a single mailbox,
        /// writing a "location" value with each message record because includeLocation is set until
        /// the finally. The mailbox is passed to P unquoted here, and the sort criteria go to UT.
        /// </summary>
        public void FindMailboxes()
        {
            string mailbox=base.connection.tE("mailbox");
            try{
                try{
                    Connect();
                    includeLocation=true;
                    client.P(mailbox);
                    client.Lz();
                    client.UT(base.connection.tE("sortcriteria"));
                }catch(System.Exception ex){
                    throw new OperationException(ex);
                }
                // A name ending in ".*" or matched by StringHelper.V against "*" is treated as a
                // pattern; anything else lists only the mailbox named by client.c().
                bool flag=mailbox.EndsWith(".*")==true||StringHelper.V(mailbox,"*")==true;
                if(flag){
                    ListMatchingMailboxes(client,mailbox);
                }else{
                    ListMailboxMessages(client.c());
                }
            }finally{
                includeLocation=false;
                ReleaseClient();
            }
        }

        /// <summary>
        /// For a pattern such as "Inbox.*" the parent "Inbox" (the pattern less its last two
        /// characters) is listed first, then each of the K() names returned by j(index) after Lf. A
        /// bare "*" does not end in ".*", so no parent is listed.
        /// </summary>
        private void ListMatchingMailboxes(ImapClient imap,string pattern)
        {
            imap.P("\"" + pattern + "\"");
            imap.Lf();
            bool flag=pattern.EndsWith(".*")==false;
            if(!flag){
                ListMailboxMessages(StringHelper.U(pattern,0,pattern.Length-2));
            }
            for(int index=0;index<imap.K();index++){
                ListMailboxMessages(imap.j(index));
            }
        }

        /// <summary>
        /// Builds an id list for one mailbox, either from the request's "messagestolist" or by
        /// running the search criteria, then cuts one page from it and fetches that page. The built
        /// list is stored in messagesToList and echoed on every record, so a later request can pass
        /// it back with another startpageindex and skip the search.
        /// </summary>
        private void ListMailboxMessages(string mailbox)
        {
            try{
                client.P("\"" + mailbox + "\"");
                string ids="";
                messagesToList=base.connection.tE("messagestolist");
                bool flag=OperationHelper.Bh(messagesToList);
                if(flag){
                    // The search branch passes "FetchAfterSearch=False", clears `messages` and
                    // runs LD and UY with collectingParts on, so `messages` holds the search hits
                    // afterwards.
                    client.US("FetchAfterSearch=False");
                    collectingParts=true;
                    messages.Clear();
                    client.LD();
                    client.UY(base.connection.tE("searchcriteria"));
                    collectingParts=false;
                    flag=OperationHelper.Bh(base.connection.tE("maxitems"))==false;
                    if(flag){
                        maxItems=OperationHelper.j(base.connection,"maxitems","imap:listmessages");
                    }
                    // Replaced by m() when not above 0; if m() is 0 as well, the check below lifts
                    // the cap.
                    flag=maxItems>0==false;
                    if(flag){
                        maxItems=client.m();
                    }
                    string separator="";
                    // Walks the hits from the end so the list starts with the last hit, stopping
                    // once maxItems ids were taken. For example hits with ids 5,6,7,8,9 and
                    // maxItems 3 give "9,8,7".
                    for(int index=messages.X()-1,count=0;index>=0;index--,count++){
                        flag=count<maxItems||maxItems<=0;
                        if(!flag){
                            break;
                        }
                        ids=ids+separator;
                        ids=ids+((MessageSummary)messages.W(index)).D;
                        separator=",";
                    }
                    messagesToList=ids;
                }else{
                    ids=messagesToList;
                }
                string pageIds="";
                // Paging here does not check that the page size is above 0; a size that BM turns
                // into 0 gives an empty page. Example list "9,8,7,6,5" with itemsperpage 2:
                // startpageindex 1 gives first 2, last 4, page "7,6", nextPageIndex 2;
                // startpageindex 2 gives last clipped to 5, page "5", nextPageIndex -1.
                flag=OperationHelper.Bh(base.connection.tE("itemsperpage"))==false;
                if(flag){
                    flag=OperationHelper.Bh(base.connection.tE("startpageindex"))==false;
                    int first;
                    if(flag){
                        first=OperationHelper.BM(base.connection.tE("startpageindex"))*OperationHelper.BM(base.connection.tE("itemsperpage"));
                        nextPageIndex=OperationHelper.BM(base.connection.tE("startpageindex"))+1;
                    }else{
                        first=0;
                        nextPageIndex=1;
                    }
                    int last=first+OperationHelper.BM(base.connection.tE("itemsperpage"));
                    // Splitting "" gives one empty entry, so an empty list yields an empty page,
                    // for which FetchMessagesByIds skips LV.
                    string[] idList=ids.Split(',');
                    flag=last <  idList.Length;
                    if(!flag){
                        last= idList.Length;
                        nextPageIndex=-1;
                    }
                    string pageSeparator="";
                    for(int index=first;index<last&&index< idList.Length;index++){
                        pageIds+=pageSeparator;
                        pageIds+=idList[index];
                        pageSeparator=",";
                    }
                }else{
                    pageIds=ids;
                }
                FetchMessagesByIds(pageIds);
            }catch(System.Exception ex){
                throw new OperationException(ex);
            }
        }

        /// <summary>
        /// Fetches the given comma-separated ids into `messages` and writes one record per summary.
        /// With "IncludeMessage" it also fetches each message fully for headers and body, can save
        /// it as an .eml file, and can fetch or save attachments. collectingParts is true only
        /// around the LV, and messageCount is reset so AddMessage's maxItems cap starts from zero.
        /// </summary>
        public void FetchMessagesByIds(string ids)
        {
            bool includeMessage=OperationHelper.j(base.connection.tE("IncludeMessage"),false);
            bool downloadAttachments=OperationHelper.j(base.connection.tE("DownloadAttachments"),false);
            bool overwrite=OperationHelper.j(base.connection.tE("Overwrite"),false);
            client.US("FetchOption=FULL");
            client.UB(ids);
            // With Gmail extensions the fetch items are listed explicitly; e.g. labels and message
            // id requested give "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE
            // X-GM-LABELS X-GM-MSGID)".
            bool flag=gmailExtensions;
            if(flag){
                showLabels=OperationHelper.j(base.connection.tE("showlabels"),false);
                showThreadId=OperationHelper.j(base.connection.tE("showthreadid"),false);
                showMsgId=OperationHelper.j(base.connection.tE("showmsgid"),false);
                string fetchOptions="FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE";
                flag=showLabels==true;
                if(flag){
                    fetchOptions+=" X-GM-LABELS";
                }
                flag=showThreadId==true;
                if(flag){
                    fetchOptions+=" X-GM-THRID";
                }
                flag=showMsgId==true;
                if(flag){
                    fetchOptions+=" X-GM-MSGID";
                }
                client.US("FetchOption=("+fetchOptions+")");
            }
            collectingParts=true;
            messages.Clear();
            messageCount=0;
            flag=ids.Equals("")==false;
            if(flag){
                client.LV();
            }
            collectingParts=false;
            // With Gmail extensions an empty result from Ly() ends the call silently, writing no
            // records.
            flag=gmailExtensions==true&&client.Ly()==0;
            if(flag){
                return;
            }
            flag=includeMessage==true;
            if(flag){
                // includeAllParts is set so parts arriving during the per-message calls outside
                // collectingParts are dropped instead of joining `parts`.
                client.T(true);
                includeAllParts=true;
                for(int index=0;index<messages.X();index++){
                    MessageSummary summary=(MessageSummary)messages.W(index);
                    string attachmentFolder=OperationHelper.a(base.connection.tE("AttachmentFolder"),"");
                    string emlFolder=OperationHelper.a(base.connection.tE("EMLFolder"),"");
                    string subFolder="";
                    // Pairs of backslashes become "/", and a "/" is then appended unless Bh
                    // reports the folder empty or it already ends with "/".
                    flag=attachmentFolder.Contains("\\")==true;
                    if(flag){
                        attachmentFolder=attachmentFolder.Replace("\\\\","/");
                    }
                    flag=OperationHelper.Bh(attachmentFolder)==true||attachmentFolder.EndsWith("/")==true;
                    if(!flag){
                        attachmentFolder+="/";
                    }
                    flag=emlFolder.Contains("\\")==true;
                    if(flag){
                        emlFolder=emlFolder.Replace("\\\\","/");
                    }
                    flag=OperationHelper.Bh(emlFolder)==true||emlFolder.EndsWith("/")==true;
                    if(!flag){
                        emlFolder+="/";
                    }
                    // A per-message subfolder is used only when several messages are fetched,
                    // named by the Gmail message id (K) with extensions or the id (D) otherwise;
                    // the .eml file name uses the same choice.
                    flag=messages.X()>1==true;
                    if(flag){
                        flag=gmailExtensions==true;
                        if(flag){
                            subFolder=summary.K+"/";
                        }else{
                            subFolder=summary.D+"/";
                        }
                    }
                    string fileName="";
                    flag=gmailExtensions==true;
                    if(flag){
                        fileName=summary.K;
                    }else{
                        fileName=summary.D;
                    }
                    // Each message is fetched again on its own with UB(summary.D), LA and Lj, so
                    // the q() and LK() values read below belong to this message.
                    client.UF(overwrite);
                    client.UB(summary.D);
                    client.LA();
                    client.Lj();
                    // The .eml is written only when Bh is false for the folder path and the file
                    // name, and is skipped when "Overwrite" is off and OperationHelper.q returns
                    // true for the target path; headers go to T and the body to K with true on
                    // that same path.
                    flag=OperationHelper.Bh(emlFolder+subFolder)==false&&OperationHelper.Bh(fileName)==false;
                    if(flag){
                        OperationHelper.r(emlFolder+subFolder);
                        flag=overwrite==false&&OperationHelper.q(emlFolder+subFolder+fileName+".eml")==true;
                        if(!flag){
                            OperationHelper.T(base.connection,client.q(),emlFolder+subFolder+fileName+".eml");
                            OperationHelper.K(base.connection,client.LK(),emlFolder+subFolder+fileName+".eml",true);
                        }
                    }
                    base.connection.ps("headers",client.q());
                    string fullBody=client.LK();
                    string body="";
                    // Same body choice as GetMessage: the text part's content after Un when
                    // non-empty, otherwise the full LK() value read before Un.
                    flag=textPartId.Equals("")==false;
                    if(!flag){
                        body=fullBody;
                    }else{
                        client.Un(textPartId);
                        flag=client.LK().Equals("")==false;
                        if(flag){
                            body=client.LK();
                        }else{
                            body=fullBody;
                        }
                    }
                    flag=downloadAttachments==true;
                    if(flag){
                        // Only parts with a file name count. Without an attachment folder the part
                        // is fetched with Un and KW of client.S() becomes its attachment data;
                        // with a folder the target path is passed to client.r just before Un and
                        // "" right after, and the data is the text "Saved to: " plus the folder.
                        int partCount=summary.cvr.X();
                        for(int partIndex=0;partIndex<partCount;partIndex++){
                            MessagePart part=(MessagePart)summary.cvr.W(partIndex);
                            flag=OperationHelper.Bh(part.a)==false;
                            if(flag){
                                string attachmentData;
                                flag=OperationHelper.Bh(attachmentFolder)==true;
                                if(flag){
                                    client.Un(part.u);
                                    attachmentData=OperationHelper.KW(client.S());
                                }else{
                                    OperationHelper.r(attachmentFolder+subFolder);
                                    // AttachmentFileName drops any directory part of the part's
                                    // name, so a name such as "a/b/c.pdf" is written as "c.pdf"
                                    // inside the folder.
                                    client.r(attachmentFolder+subFolder+AttachmentFileName(part.a));
                                    attachmentData="Saved to: "+attachmentFolder;
                                    client.Un(part.u);
                                    client.r("");
                                }
                                flag=OperationHelper.Bh(attachmentData)==false;
                                if(flag){
                                    part.DB(attachmentData);
                                }
                            }
                        }
                    }
                    // Checked for every message in the loop; messages.P() being true ends the
                    // whole call with a GoogleApiException.
                    flag=messages.P()==true;
                    if(flag){
                        throw new GoogleApiException("Error in IMAP.","Id specified is not valid.");
                    }
                    MessageSummary message=(MessageSummary)messages.W(index);
                    // The body and headers are attached to the summary so OutputMessage can write
                    // them.
                    message.y(new PartContent(body,client.q()));
                }
            }
            pageWisePush=OperationHelper.j(base.connection.tE("pagewisepush"),false);
            // "pagewisepush" writes the summaries in list order; otherwise they are written from
            // the last to the first.
            flag=pageWisePush==true;
            if(flag){
                for(int index=0;index<messages.X();index++){
                    MessageSummary message=(MessageSummary)messages.W(index);
                    OutputMessage(message);
                    WriteValue(message.P,"Message id "+message.D+" ("+message.P+")");
                }
            }else{
                for(int index=messages.X()-1;index>=0;index--){
                    MessageSummary message=(MessageSummary)messages.W(index);
                    OutputMessage(message);
                    WriteValue(message.P,"Message id "+message.D+" ("+message.P+")");
                }
            }
        }

        /// <summary>
        /// Keeps the text after the last "/" or "\\", whichever comes later; e.g.
        /// "dir\\sub/file.txt" gives "file.txt", and a name with neither is returned as is. A null
        /// name throws NullReferenceException.
        /// </summary>
        private static string AttachmentFileName(string name)
        {
            int index=Math.Max(name.LastIndexOf('/'),name.LastIndexOf('\\'));
            return index>=0?name.Substring(index+1):name;
        }

        /// <summary>
        /// Writes one message record from a summary; a null summary writes nothing. Addresses
        /// appear both as split name/email lists and, when Bh is false for them, as full "from",
        /// "to", "cc" and "bcc" strings.
        /// </summary>
        private void OutputMessage(MessageSummary summary)
        {
            bool flag=summary==null;
            if(!flag){
                base.connection.ps("id",summary.D);
                base.connection.ps("fromname",ExtractSenderName(summary.v));
                base.connection.ps("fromemail",ExtractSenderEmail(summary.v));
                base.connection.ps("subject",summary.P);
                base.connection.ps("date",summary.J);
                base.connection.ps("size",summary.u+"");
                base.connection.ps("flags",summary.l);
                base.connection.ps("toname",summary.cvt);
                base.connection.ps("toemail",summary.E);
                base.connection.ps("ccname",summary.x);
                base.connection.ps("ccemail",summary.c);
                base.connection.ps("attachments",summary.U);
                flag=OperationHelper.Bh(summary.v)==false;
                if(flag){
                    base.connection.ps("from",summary.v);
                }
                flag=OperationHelper.Bh(summary.o)==false;
                if(flag){
                    base.connection.ps("to",summary.o);
                }
                flag=OperationHelper.Bh(summary.f)==false;
                if(flag){
                    base.connection.ps("cc",summary.f);
                }
                flag=OperationHelper.Bh(summary.B)==false;
                if(flag){
                    base.connection.ps("bcc",summary.B);
                }
                // The location is read from client.c() at output time, so it reflects the mailbox
                // the client was last given; a value of at least two characters that starts and
                // ends with a double quote is passed to U with 1 and Length-1.
                flag=includeLocation==true;
                if(flag){
                    string location=client.c();
                    flag=location!=null&&location.Length >= 2==true&&location.StartsWith("\"")==true&&location.EndsWith("\"")== true;
                    if(flag){
                        location=StringHelper.U(location,1,location.Length-1);
                    }
                    base.connection.ps("location",location);
                }
                flag=gmailExtensions;
                if(flag){
                    flag=showLabels==true;
                    if(flag){
                        base.connection.ps("labels",summary.w);
                    }
                    flag=showThreadId==true;
                    if(flag){
                        base.connection.ps("threadid",summary.N);
                    }
                    flag=showMsgId==true;
                    if(flag){
                        base.connection.ps("msgid",summary.K);
                    }
                }
                // attachmentData# carries whatever FetchMessagesByIds stored through DB, if
                // anything.
                JsonArray summaryParts=summary.cvr;
                for(int index=0;index<summaryParts.X();index++){
                    MessagePart part=(MessagePart)summaryParts.W(index);
                    base.connection.ps("part:contenttype#",part.v);
                    base.connection.ps("part:filename#",part.a);
                    base.connection.ps("part:id#",part.u);
                    base.connection.ps("part:size#",part.cvu+"");
                    base.connection.ps("attachmentData#",part.h);
                }
                flag=OperationHelper.Bh(summary.cvs.v)==false;
                if(flag){
                    base.connection.ps("headers",summary.cvs.v);
                }
                flag=OperationHelper.Bh(summary.cvs.u)==false;
                if(flag){
                    base.connection.ps("body",summary.cvs.u);
                }
                // messagesToList and nextPageIndex are written on every record, so each record
                // carries the paging state.
                flag=OperationHelper.Bh(messagesToList)==false;
                if(flag){
                    base.connection.ps("messagestolist",messagesToList);
                }
                flag=nextPageIndex>0;
                if(flag){
                    base.connection.ps("nextpageindex",OperationHelper.Bj(nextPageIndex));
                }
            }
        }

        /// <summary>
        /// The three setters only store values; Connect and BuildPoolKey read them, so they must be
        /// called before the operation that connects.
        /// </summary>
        public void SetSslMode(int mode)
        {
            sslMode=mode;
        }

        public void SetServer(string host)
        {
            server=host;
        }

        public void SetPort(int value)
        {
            port=value;
        }

        /// <summary>
        /// The FolderInfo keeps only delimiter and flags; the mailbox name is not stored.
        /// </summary>
        public void AddFolder(string mailbox,string delimiter,string flags)
        {
            FolderInfo folder=new FolderInfo(delimiter,flags);
            folders.Add(folder);
        }

        /// <summary>
        /// Only the name is kept; delimiter and flags are not stored.
        /// </summary>
        public void AddMailboxName(string mailbox,string delimiter,string flags)
        {
            mailboxNames.Add(mailbox);
        }

        /// <summary>
        /// Turns the state gathered for one message into a MessageSummary appended to `messages`.
        /// Nothing is stored when skipMessageList is set or when maxItems is above 0 and
        /// messageCount has reached it; e.g. with maxItems 3 the fourth and later calls are
        /// dropped, and then `parts` and attachmentNames are left as they are. Addresses are read
        /// from the client's entries at the time of the call through Lc, UU, UI and Z.
        /// </summary>
        public void AddMessage(string messageId,string subject,string messageDate,string from,string flags,long size,string labels,string threadId,string gmailMessageId)
        {
            bool skip= skipMessageList==true||maxItems>0&& messageCount>= maxItems;
            if(!skip){
                // The pending parts are copied into a new array because `parts` is cleared below
                // and reused for the next message.
                JsonArray messageParts=new JsonArray();
                for(int index=0;index<parts.X();index++){
                    messageParts.Add(parts.W(index));
                }
                string toNames="";
                string toEmails="";
                string ccNames="";
                string ccEmails="";
                string to="";
                string cc="";
                string bcc="";
                for(int index=0;index<client.Lc();index++){
                    // Split lists use ", " between entries, unlike GetMessage's ","; type 0 feeds
                    // the to lists and type 1 the cc lists.
                    bool flag= client.UU(index)==0;
                    if(flag){
                        flag=toNames.Equals("");
                        if(!flag){
                            toNames+=", ";
                        }
                        flag=toEmails.Equals("");
                        if(!flag){
                            toEmails+=", ";
                        }
                        toNames+=client.UI(index);
                        toEmails+=client.Z(index);
                    }else{
                        flag=client.UU(index)==1;
                        if(flag){
                            flag=ccNames.Equals("");
                            if(!flag){
                                ccNames+=", ";
                            }
                            flag=ccEmails.Equals("");
                            if(!flag){
                                ccEmails+=", ";
                            }
                            ccNames+=client.UI(index);
                            ccEmails+=client.Z(index);
                        }
                    }
                    // Display strings follow the same rule as in GetMessage: "; " between entries
                    // and a quoted name before the address in angle brackets when the name is
                    // non-empty.
                    int type=client.UU(index);
                    switch(type){
                        case 0:
                            flag=to.Length>0;
                            if(flag){
                                to+="; ";
                            }
                            flag=client.UI(index).Length>0;
                            if(flag){
                                to=to+"\""+client.UI(index)+"\" <"+client.Z(index)+">";
                            }else{
                                to+=client.Z(index);
                            }
                        break;
                        case 1:
                            flag=cc.Length>0;
                            if(flag){
                                cc+="; ";
                            }
                            flag=client.UI(index).Length>0;
                            if(flag){
                                cc=cc+"\""+client.UI(index)+"\" <"+client.Z(index)+">";
                            }else{
                                cc+=client.Z(index);
                            }
                        break;
                        case 2:
                            flag=bcc.Length>0;
                            if(flag){
                                bcc+="; ";
                            }
                            flag=client.UI(index).Length>0;
                            if(flag){
                                bcc=bcc+"\""+client.UI(index)+"\" <"+client.Z(index)+">";
                            }else{
                                bcc+=client.Z(index);
                            }
                        break;
                    }
                }
                MessageSummary summary=new MessageSummary(messageId,subject,messageDate,from,flags,size,attachmentNames,messageParts,toNames,toEmails,ccNames,ccEmails,to,cc,bcc,gmailMessageId,threadId,labels);
                messages.Add(summary);
                // Reset so the next message starts with no names and no parts.
                attachmentNames="";
                parts.Clear();
                messageCount++;
            }
        }

        /// <summary>
        /// The parameters and contentId arguments are not forwarded.
        /// </summary>
        public void AddMessagePart(string id,long size,string contentType,string fileName,string encoding,string disposition,string description,string parameters,string contentId)
        {
            AddPartRecord(id,size,contentType,fileName,encoding,disposition,description);
        }

        /// <summary>
        /// A part is kept when collectingParts is true, or, outside collection, when
        /// includeAllParts is false and StringHelper.V matches its id to partId or its file name to
        /// partFileName. The kept part's id becomes partId. A part without a file name and of type
        /// text/plain or text/html becomes textPartId, the last such part winning; a part with a
        /// file name is added to attachmentNames and attachmentCount.
        /// </summary>
        public void AddPartRecord(string id,long size,string contentType,string fileName,string encoding,string disposition,string description)
        {
            bool skip= collectingParts==false&&(includeAllParts==true||StringHelper.V(id,partId)==false&&StringHelper.V(fileName,partFileName)==false);
            if(!skip){
                partId=id;
                MessagePart part=new MessagePart(id,size,contentType,fileName);
                parts.Add(part);
                skip=fileName.Equals("")==false;
                if(!skip){
                    // Content type is compared case-insensitively through ToLower.
                    skip=contentType.ToLower().Equals("text/plain")==false&&contentType.ToLower().Equals("text/html")==false;
                    if(!skip){
                        textPartId=id;
                    }
                }else{
                    skip=attachmentNames.Equals("");
                    if(!skip){
                        attachmentNames+="; ";
                    }
                    attachmentNames+=fileName;
                    attachmentCount++;
                }
            }
        }

        /// <summary>
        /// Applies every connection setting from the context to a new or not-yet-ready client: SSL
        /// mode, server, port, credentials, OAuth token, timeout, firewall, recording, internal
        /// configuration lines and fixed options. It reads only its arguments, which is why it can
        /// be static.
        /// </summary>
        private static void ConfigureClient(IRequestContext context,ImapClient imap)
        {
            imap.UL(GetSslMode(context));
            imap.h(context.tE("server"));
            // IntParser.y's result is cast to int before V.
            imap.V((int)IntParser.y(context.tE("port")));
            imap.T(true);
            bool flag=OperationHelper.Bh(context.tE("email"))==false;
            if(flag){
                imap.Um(context.tE("email"));
            }
            flag=OperationHelper.Bh(context.tE("password"))==false;
            if(flag){
                imap.Ua(context.tE("password"));
            }
            flag=OperationHelper.Bh(context.tE("OAuthAccessToken"))==false;
            // A token is passed to a as "Bearer " plus the token, followed by F(7); this runs
            // after any password was set.
            if(flag){
                imap.a("Bearer "+context.tE("OAuthAccessToken"));
                imap.F(7);
            }
            // int.Parse throws ArgumentNullException for a missing "timeout" and FormatException
            // for a non-numeric one, so Connect fails before LE in those cases.
            int timeout=int.Parse(context.tE("timeout"));
            imap.UK(timeout);
            // Firewall settings apply only when "firewall_server" is set; the type maps none,
            // tunnel, socks4 and socks5 to 0 to 3 case-insensitively, and any other type leaves
            // L(int) uncalled.
            flag=OperationHelper.Bh(context.tE("firewall_server"))==false;
            if(flag){
                imap.L();
                imap.K(context.tE("firewall_server"));
                flag=OperationHelper.a(context.tE("firewall_type"),"").ToLower().Equals("none")==true;
                if(flag){
                    imap.L(0);
                }else{
                    flag=OperationHelper.a(context.tE("firewall_type"),"").ToLower().Equals("tunnel")==true;
                    if(flag){
                        imap.L(1);
                    }else{
                        flag=OperationHelper.a(context.tE("firewall_type"),"").ToLower().Equals("socks4")==true;
                        if(flag){
                            imap.L(2);
                        }else{
                            flag=OperationHelper.a(context.tE("firewall_type"),"").ToLower().Equals("socks5")==true;
                            if(flag){
                                imap.L(3);
                            }
                        }
                    }
                }
                flag=OperationHelper.Bh(context.tE("firewall_port"))==false;
                if(flag){
                    imap.g((int)IntParser.y(context.tE("firewall_port")));
                }
                flag=OperationHelper.Bh(context.tE("firewall_user"))==false;
                if(flag){
                    imap.S(context.tE("firewall_user"));
                }
                flag=OperationHelper.Bh(context.tE("firewall_password"))==false;
                if(flag){
                    imap.m(context.tE("firewall_password"));
                }
            }
            string recordFile=context.tE("recordtofile");
            flag=OperationHelper.Bh(recordFile)==false;
            if(flag){
                imap.US("RecordToFile=\""+recordFile+"\"");
            }
            // The guard uses tx while the loop bound comes from lA().GetAttrCount; each
            // "internalconfig" value is passed to US as it is.
            flag=context.tx("internalconfig")>0;
            if(flag){
                int configCount=context.lA().GetAttrCount("internalconfig");
                for(int index=0;index<configCount;index++){
                    imap.US(context.pB("internalconfig",index));
                }
            }
            // These fixed values are passed after the request's internalconfig lines.
            imap.US("SynchronizeEvents=false");           
            imap.US("SSLIncludeCertChain=true");
            flag=OperationHelper.j(context.tE("UseManagedSecurityAPI"),false);
            if(flag){
                 imap.US("UseManagedSecurityAPI=true");
            }else{
                imap.US("UseManagedSecurityAPI=false");                    
            }
        }

        /// <summary>
        /// Port "993" forces result 1 whatever "sslmode" says. Otherwise a null mode gives 3, and
        /// "explicit", "implicit" and "none" (any case) give 2, 1 and 3; any other text gives 0.
        /// For example port 143 with no sslmode gives 3, and port 993 with "none" gives 1.
        /// </summary>
        private static int GetSslMode(IRequestContext context)
        {
            string mode=context.tE("sslmode");
            string portValue=context.tE("port");
            bool flag=portValue==null||portValue.Equals("")==true||!portValue.Equals("993");
            int result;
            if(!flag){
                result=1;
            }else{
                flag=mode==null;
                if(!flag){
                    flag=mode.ToLower().Equals("explicit")==false;
                    if(!flag){
                        result=2;
                    }else{
                        flag=mode.ToLower().Equals("implicit")==false;
                        if(!flag){
                            result=1;
                        }else{
                            flag=mode.ToLower().Equals("none")==false;
                            if(!flag){
                                result=3;
                            }else{
                                result=0;
                            }
                        }
                    }
                }else{
                    result=3;
                }
            }
            return result;
        }

        /// <summary>
        /// The empty interface members ignore what they receive; only AddLog does anything.
        /// </summary>
        public void ReportEvent(string name,int code,string description){}

        public void ReportCount(int count){}

        public void AddError(int code,string description){}

        public void OnUntaggedNotice(string type,string message){}

        /// <summary>
        /// Forwards to WriteLog with the context given to the constructor, so showlog and logfile
        /// from that context apply.
        /// </summary>
        public void AddLog(int type,string message)
        {
            this.WriteLog(base.connection,type,message);
        }

        public void ReportProgress(int value){}

        public void OnFetchProgress(int direction,long bytes,int percent,string text){}

        /// <summary>
        /// Static, so pooled clients outlive a single connector and are shared by every instance in
        /// the process; keys follow BuildPoolKey plus an optional number.
        /// </summary>
        static JsonObject clientPool=new JsonObject();
        /// <summary>
        /// Borrowed pooled clients; anything listed here is skipped by AcquireClient and
        /// CloseIdleSessions until ReleaseClient removes it.
        /// </summary>
        static HashSet<ImapClient> clientsInUse=new HashSet<ImapClient>();
        /// <summary>
        /// Guards both pool collections; Connect, CloseIdleSessions and ReleaseClient take it
        /// before touching them.
        /// </summary>
        static object poolLock=new object();
    }
}
