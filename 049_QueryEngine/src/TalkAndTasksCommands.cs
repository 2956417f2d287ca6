/*
 * Implements request commands for three areas: sending a chat message and reading a contact roster
 * over a chat channel, calls against the Google Tasks REST endpoints to create, read, update,
 * delete and list tasks and task lists, and reading the signed-in user's People profile plus a
 * login step. Each command's Execute reads named inputs from a RequestContext2, checks the
 * required ones, builds a channel or URL, sends the request and writes response fields back as
 * output rows. The two chat commands share ApplyConnectionSettings, which sets server, timeout,
 * domain, firewall and recording options before they connect. The Tasks commands share
 * TasksCommandBase, which supplies JSON body building, error translation and a Reader field that
 * each call replaces before it parses a response. Login rewrites JWT key-store inputs and then
 * hands the request to a token provider command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security;

namespace QueryEngine
{
    /// <summary>
    /// Base for the chat commands; it holds the connection defaults and the shared routine that
    /// applies request inputs to a channel before it connects.
    /// </summary>
    class TalkConnectionBase : GoogleServiceClient
    {
        /// <summary>
        /// Public static and writable, so a change here affects every later connection, because
        /// ApplyConnectionSettings reads this value on each call.
        /// </summary>
        public static String TalkServer = "talk.google.com";
        /// <summary>
        /// Read on every ApplyConnectionSettings call, like TalkServer, so changing it redirects
        /// all later chat connections.
        /// </summary>
        public static int TalkPort = 5222;
        /// <summary>
        /// Copies connection options from the context inputs onto the channel. Callers must run it
        /// before Connect so the channel is configured when the session opens. Inputs that are
        /// missing or empty are skipped, and the channel keeps whatever value it already had.
        /// </summary>
        internal static void ApplyConnectionSettings(RequestContext2 context, CookieRequestChannel client)
        {
            client.SetServer(TalkServer);
            client.SetPort(TalkPort);
            client.SetSslMode(0);
            // The timeout input is converted with 60 passed to StringUtil.ToInt as the fallback
            // for input that is missing or not numeric.
            client.SetTimeout(StringUtil.ToInt(context.GetInput("timeout"), 60));
            // A domain is set only when the input is non-empty. The send-message command sets it
            // again after this call.
            var flag = StringUtil.IsNullOrEmpty(context.GetInput("domain"));
            if (!flag)
            {
                client.SetDomain(context.GetInput("domain"));
            }
            // Every firewall setting depends on firewall_server. Without it, firewall_type,
            // firewall_port, firewall_user and firewall_password are ignored, even when they are
            // given.
            flag = StringUtil.IsNullOrEmpty(context.GetInput("firewall_server"));
            if (!flag)
            {
                client.InitFirewall();
                client.SetFirewallHost(context.GetInput("firewall_server"));
                // The type is lowercased and defaults to NONE, which makes the match
                // case-insensitive. For example, "SOCKS5" becomes "socks5" and maps to 3, and a
                // missing value becomes "none" and maps to 0.
                var firewallType = StringUtil.DefaultIfEmpty(context.GetInput("firewall_type"), "NONE").ToLower();
                flag = !firewallType.Equals("none");
                if (!flag)
                {
                    client.SetFirewallType(0);
                }
                else
                {
                    // Mapping continues as tunnel to 1 and socks4 to 2.
                    flag = !firewallType.Equals("tunnel");
                    if (!flag)
                    {
                        client.SetFirewallType(1);
                    }
                    else
                    {
                        flag = !firewallType.Equals("socks4");
                        if (!flag)
                        {
                            client.SetFirewallType(2);
                        }
                        else
                        {
                            // A value matching none of the four names leaves SetFirewallType
                            // uncalled.
                            flag = !firewallType.Equals("socks5");
                            if (!flag)
                            {
                                client.SetFirewallType(3);
                            }
                        }
                    }
                }
                flag = StringUtil.IsNullOrEmpty(context.GetInput("firewall_port"));
                if (!flag)
                {
                    // The port text goes through NumberParser.Parse and is cast to int before it
                    // reaches the channel.
                    client.SetFirewallPort((int)NumberParser.Parse(context.GetInput("firewall_port")));
                }
                flag = StringUtil.IsNullOrEmpty(context.GetInput("firewall_user"));
                if (!flag)
                {
                    client.SetFirewallUser(context.GetInput("firewall_user"));
                }
                flag = StringUtil.IsNullOrEmpty(context.GetInput("firewall_password"));
                if (!flag)
                {
                    client.SetFirewallPassword(context.GetInput("firewall_password"));
                }
            }
            // The file name is wrapped in double quotes inside a configuration string. For
            // example, recordtofile=log.txt produces RecordToFile="log.txt".
            var recordFile = context.GetInput("recordtofile");
            flag = StringUtil.IsNullOrEmpty(recordFile);
            if (!flag)
            {
                client.Configure("RecordToFile=\"" + recordFile + "\"");
            }
        }
    }
    /// <summary>
    /// Command that signs in to the chat service and writes one output row per roster contact. It
    /// passes itself to the channel as the callback target.
    /// </summary>
    class TalkRosterCommand : TalkConnectionBase, ICommand, CookieChannelOptions, CookieChannelOptionsBase
    {
        /// <summary>
        /// Order matters: the GAE check runs first, then inputs are checked, settings are applied,
        /// the channel connects, the roster is retrieved and read by index, and the channel
        /// disconnects.
        /// </summary>
        public void Execute(RequestContext2 context)
        {
            int index;

            // On the GAE platform the command throws before reading any input, so no connection is
            // attempted there.
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                throw new TimeParseException("Oops! This operation doesn't work in GAE platform.");
            }
            // Stores the request context in the inherited settings field ahead of the inherited
            // Report call below.
            settings = context;
            // The command itself is handed to the channel. Every callback method below has an
            // empty body, so any callback the channel makes into this object has no effect.
            var client = new CookieRequestChannel(this);
            var email = context.GetInput("email");
            var password = context.GetInput("password");
            // Both email and password must be non-empty; a null or empty value in either raises
            // the parameter error.
            flag = !StringUtil.IsNullOrEmpty(email) && !StringUtil.IsNullOrEmpty(password);
            if (!flag)
            {
                throw new TimeParseException("Email and password parameters must be specified");
            }
            flag = !(email.IndexOf('@') == -1);
            if (!flag)
            {
                email = email + "@gmail.com";
            }
            ApplyConnectionSettings(context, client);
            client.Connect(email, password);
            // The roster must be retrieved before GetBuddyCount and the per-index getters are read
            // in the loop.
            client.RetrieveRoster();

            // Each pass overwrites the same five output names, and Report then emits them as one
            // row. Three contacts give three rows, and an empty roster gives none.
            for (index = 0; index < client.GetBuddyCount(); index++)
            {
                context.SetOutput("group", client.GetBuddyGroup(index));
                context.SetOutput("id", client.GetBuddyId(index));
                context.SetOutput("name", client.GetBuddyName(index));
                context.SetOutput("nickname", client.GetBuddyNickname(index));
                // The subscription value is concatenated onto an empty string so it is stored as
                // text.
                context.SetOutput("subscription", "" + client.GetBuddySubscription(index));
                Report();
            }
            client.Disconnect();
        }
        /// <summary>
        /// Returns an empty string as the command name.
        /// </summary>
        public string GetName()
        {
            var name = "";
            return name;
        }
        /// <summary>
        /// The callbacks from here down to OnFileTransfer do nothing. They exist only to satisfy
        /// the channel option interfaces this class implements.
        /// </summary>
        public void OnConnectionStatus(int status)
        {
        }
        public void OnContactAdded(int code, string text)
        {
        }
        public void OnContactRemoved(int code, string text)
        {
        }
        public void OnPresenceUpdated(int index, string id, string status, bool online)
        {
        }
        public void OnChatInvite(string room, string from, string subject, string reason, bool[] accept)
        {
        }
        public void OnRosterBatch(string id, string user, string domain, string resource, int presence, string status, string name, string group, string nickname, string subscription)
        {
        }
        public void OnRosterEntry(string id, string name, string group, int subscription, string nickname)
        {
        }
        public void OnSessionStarted()
        {
        }
        public void OnMessageReceived(int messageType, string messageId, string from, string domain, string resource, string[] extra, string text, long timestamp, bool[] delete)
        {
        }
        public void OnGroupUpdated(string oldName, string newName, bool[] accept)
        {
        }
        public void OnSessionEnded()
        {
        }
        public void OnFileTransfer(int direction, string fileId, string fileName, long size, int count, byte[] data, bool[] cancel)
        {
        }
    }

    /// <summary>
    /// Command that signs in to the chat service and sends a single HTML-formatted message to one
    /// contact, then reports success.
    /// </summary>
    class TalkSendMessageCommand : TalkConnectionBase, ICommand, CookieChannelOptions, CookieChannelOptionsBase
    {
        /// <summary>
        /// Same GAE rejection and address completion as the roster command. The message is composed
        /// and the connection options are applied before Connect, and SendMessage runs only after
        /// the session is open.
        /// </summary>
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                throw new TimeParseException("Oops! This operation doesn't work in GAE platform.");
            }
            settings = context;
            var buddyId = context.GetInput("buddyid");
            var email = context.GetInput("email");
            var password = context.GetInput("password");
            var message = context.GetInput("message");
            // All four of buddyid, email, password and message are required. Any null or empty one
            // raises the single combined error.
            flag = !StringUtil.IsNullOrEmpty(buddyId) && !StringUtil.IsNullOrEmpty(email) && !StringUtil.IsNullOrEmpty(password) && !StringUtil.IsNullOrEmpty(message);
            if (!flag)
            {
                throw new TimeParseException("The buddyid, email, password and message parameters must be specified");
            }
            // Appends "@gmail.com" when the address has no '@', the same way the roster command
            // does.
            flag = !(email.IndexOf("@") == -1);
            if (!flag)
            {
                email = email + "@gmail.com";
            }
            var client = new CookieRequestChannel(this);
            ApplyConnectionSettings(context, client);
            // Message type 1 is used together with ParseHTML=true, and the text is wrapped in an
            // HTML body. For example, "hi" becomes "<html><body>hi</body></html>". The message is
            // concatenated as-is, so any markup in it becomes part of the body.
            client.SetMessageType(1);
            client.Configure("ParseHTML=true");
            client.SetMessageText("<html><body>" + message + "</body></html>");
            context.SetOutput("sender", email);
            context.SetOutput("recipient", buddyId);
            flag = StringUtil.IsNullOrEmpty(context.GetInput("domain"));
            if (!flag)
            {
                client.SetDomain(context.GetInput("domain"));
            }
            // Connect uses the address after completion. SendMessage then targets buddyid as it
            // was given.
            client.Connect(email, password);
            client.SendMessage(buddyId);
            context.SetOutput("recipient", buddyId);
            context.SetOutput("sender", email);
            // Execution reaches the success flag only if Connect and SendMessage both returned
            // without an exception.
            context.SetOutput("success", "true");

            // Emits the output row along with a text line naming the recipient. Disconnect follows
            // afterwards.
            ReportTo("Google Talk message sent to " + buddyId, null);
            client.Disconnect();
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
        public void OnConnectionStatus(int status)
        {
        }
        public void OnContactAdded(int code, string text)
        {
        }
        public void OnContactRemoved(int code, string text)
        {
        }
        public void OnPresenceUpdated(int index, string id, string status, bool online)
        {
        }
        public void OnChatInvite(string room, string from, string subject, string reason, bool[] accept)
        {
        }
        public void OnRosterBatch(string id, string user, string domain, string resource, int presence, string status, string name, string group, string nickname, string subscription)
        {
        }
        public void OnRosterEntry(string id, string name, string group, int subscription, string nickname)
        {
        }
        public void OnSessionStarted()
        {
        }
        public void OnMessageReceived(int messageType, string messageId, string from, string domain, string resource, string[] extra, string text, long timestamp, bool[] delete)
        {
        }
        public void OnGroupUpdated(string oldName, string newName, bool[] accept)
        {
        }
        public void OnSessionEnded()
        {
        }
        public void OnFileTransfer(int direction, string fileId, string fileName, long size, int count, byte[] data, bool[] cancel)
        {
        }
    }
    /// <summary>
    /// Base for the Tasks REST commands. It supplies the client name used for authorization, the
    /// endpoint root, JSON body serialization and error translation. Reader is shared mutable
    /// state: every command and ThrowApiError replace it with a fresh parser before use.
    /// </summary>
    class TasksCommandBase : GoogleServiceClient
    {
        /// <summary>
        /// Passed to AuthorizeService by every Tasks command to choose the authorization setup.
        /// </summary>
        public static String TasksClientName = "cl";
        public static String TasksApiBase = "https://www.googleapis.com/tasks/v1/";
        /// <summary>
        /// Content type sent with every request that carries a JSON body (insert and update).
        /// </summary>
        public static String JsonContentType = "application/json";
        /// <summary>
        /// Starts as null. ConvertDate reads from it, so it must be created and loaded with a
        /// response before ConvertDate is called.
        /// </summary>
        protected internal TextRequestChannel Reader = null;
        public TasksCommandBase(): base()
        {
            // Response compression is switched on once per command instance, before any request is
            // sent.
            SetCompressResponses(true);
        }
        /// <summary>
        /// Points Reader at the given path and returns its text. Any exception, including the one
        /// raised when Reader is still null, is swallowed and returns "". The list commands rely on
        /// this to get an empty next-page token when reading it fails.
        /// </summary>
        protected internal String ConvertDate(String path)
        {
            try
            {
                Reader.SetXPath(path);
                return Reader.GetXText();
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Turns a failed request into a TimeParseException and never returns normally, because
        /// every path ends in a throw. When the exception message looks like a JSON object, its
        /// /json/error children are flattened into the message. Otherwise the original exception is
        /// wrapped.
        /// </summary>
        protected internal void ThrowApiError(System.Exception error)
        {
            string message = error.Message.Trim();
            // Only a trimmed message that both starts with '{' and ends with '}' is parsed;
            // anything else goes straight to the wrapping throw at the end.
            if((message.StartsWith("{") && message.EndsWith("}")))
            {
                try
                {
                    // This replaces the shared Reader, so a command's earlier Reader contents are
                    // gone after an error.
                    Reader = new TextRequestChannel();
                    Reader.SetBuildDom(true);
                    Reader.Configure("CacheContent=true");
                    Reader.SendText(message);
                    Reader.SetXPath("/json/error");
                    var details = new TextBuilder();
                    int index;
                    for (index = 0; index < Reader.GetChildCount(); index++)
                    {
                        var name = Reader.GetChildName(index);
                        var value = Reader.GetChildText(index);
                        var empty = StringUtil.IsNullOrEmpty(value);
                        // Children with empty text are dropped. For example, children code=404 and
                        // message=Not Found give "error:  code:404 message:Not Found"; the doubled
                        // space comes from the leading space of each pair.
                        if (!empty)
                        {
                            details.Append(" ").Append(name).Append(":").Append(value);
                        }
                    }
                    throw new TimeParseException("error: " + details.ToString());
                }
                catch (ConnectionRefusedException){}
            }
            // Fallback that wraps the original exception, reached for messages that are not
            // JSON-shaped.
            throw new TimeParseException(error);
        }
		/// <summary>
		/// Builds a JSON object from a HeaderCollection. Keys and string values go through
		/// StringUtil.QuoteJson, while booleans, ints and doubles are appended directly. Nested
		/// collections recurse into this method, and CellBatch values become arrays. A null or
		/// empty collection gives "{}".
		/// </summary>
		protected internal String SerializeJson(HeaderCollection values)
        {
            var json = new TextBuilder();
            json.Append("{");
            var flag = values == null || !(values.Count() > 0);
            if (!flag)
            {
                var keys = values.Keys();
                // Keys are written in the order the enumeration returns them, and each pair is
                // written as key, colon, value.
                while (keys.HasMoreElements())
                {
                    var key = (string)keys.NextElement();
                    json.Append(StringUtil.QuoteJson(key)).Append(":");
                    var value = values.Get(key);
                    // Type checks run in a fixed order: string, then bool/int/double, then
                    // HeaderCollection, then CellBatch.
                    flag = !(value is string);
                    if (!flag)
                    {
                        var text = (string)value;
                        json.Append(StringUtil.QuoteJson(text));
                    }
                    else
                    {
                        flag = !(value is bool) && !(value is int) && !(value is double);
                        if (!flag)
                        {
                            json.Append(value);
                        }
                        else
                        {
                            flag = !(value is HeaderCollection);
                            if (!flag)
                            {
                                var nested = (HeaderCollection)value;
                                // Recursion handles objects nested to any depth, each one wrapped
                                // in its own braces.
                                json.Append (SerializeJson (nested));
                            }
                            else
                            {
                                flag = !(value is CellBatch);
                                if (!flag)
                                {
                                    var list = (CellBatch)value;
                                    json.Append("[");
                                    // Array elements accept strings, the three primitive types and
                                    // nested collections, but not nested CellBatch values.
                                    for (int index = 0; index < list.Size(); index++)
                                    {
                                        object element = list.ElementAt(index);
                                        flag = !(element is string);
                                        if (!flag)
                                        {
                                            json.Append(StringUtil.QuoteJson((string)element));
                                        }
                                        else
                                        {
                                            flag = !(element is bool) && !(element is int) && !(element is double);
                                            if (!flag)
                                            {
                                                json.Append(element);
                                            }
                                            else
                                            {
                                                flag = !(element is HeaderCollection);
                                                if (!flag)
                                                {
                                                    json.Append(SerializeJson((HeaderCollection)element));
                                                }
                                            }
                                        }
                                        // A comma follows every element except the last. With
                                        // three elements, commas come after indices 0 and 1,
                                        // giving [a,b,c].
                                        flag = index == list.Size() - 1;
                                        if (!flag)
                                        {
                                            json.Append(",");
                                        }
                                    }
                                    json.Append("]");
                                }
                            }
                        }
                    }
                    // The pair separator is decided by whether the enumeration has more keys. Two
                    // keys give {k1:v1,k2:v2}, with no trailing comma.
                    flag = !keys.HasMoreElements();
                    if (!flag)
                    {
                        json.Append(",");
                    }
                }
            }
            json.Append("}");
            var result = json.ToString();
            return result;
        }
    }
    /// <summary>
    /// Deletes one task identified by task list and task id, and reports whether the service
    /// answered with a 204 status line.
    /// </summary>
    class DeleteTaskCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            // Unlike the chat commands, the Tasks commands do not throw here; they pass GAE
            // handling to StringUtil.HandleGaePlatform and then carry on.
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            // Sets the inherited settings field before AuthorizeService and SendRequest run.
            settings = context;
            // Authorization runs before the inputs are checked, so it happens even when the ids
            // turn out to be missing.
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
               ;
            var url = TasksCommandBase.TasksApiBase + "lists/";
            var taskListId = context.GetInput("tasklistid");
            var taskId = context.GetInput("taskid");
            flag = !StringUtil.IsNullOrEmpty(taskListId) && !StringUtil.IsNullOrEmpty(taskId);
            if (!flag)
            {
                throw new TimeParseException("The 'tasklistid' and 'taskid' parameter must be specified.");
            }
            // For example, tasklistid=L1 and taskid=T9 give ".../tasks/v1/lists/L1/tasks/T9". The
            // ids are inserted as given.
            url = url + taskListId + "/tasks/" + taskId;
            String response = "";
            try
            {
                // The delete request sends no body.
                response = SendRequest(GoogleServiceClient.DeleteVerb, null, auth, url);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            // Success is true only when the inherited ResponseBody is exactly the 204 status line;
            // any other text produces false.
            context.SetOutput("success", StringUtil.BoolToString((ResponseBody.Equals("HTTP/1.1 204 No Content"))));
            // Writes the output row, labelled with the task id.
            context.WriteItem("Delete Task " + taskId, null);
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Fetches one task and copies every top-level field of the JSON reply into outputs, labelling
    /// the row with the task title.
    /// </summary>
    class GetTaskCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
               ;
            var url = TasksCommandBase.TasksApiBase + "lists/";
            var taskListId = context.GetInput("tasklistid");
            var taskId = context.GetInput("taskid");
            flag = !StringUtil.IsNullOrEmpty(taskListId) && !StringUtil.IsNullOrEmpty(taskId);
            if (!flag)
            {
                throw new TimeParseException("The 'tasklistid' and 'taskid' parameter must be specified.");
            }
            // Uses the same lists/{list}/tasks/{task} path as delete.
            url = url + taskListId + "/tasks/" + taskId;
            var response = "";
            try
            {
                response = SendRequest(GoogleServiceClient.GetVerb, null, auth, url);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            // A fresh Reader is built from the response text. DOM building lets the code below
            // walk child nodes by index.
            Reader = new TextRequestChannel();
            Reader.SetBuildDom(true);
            Reader.Configure("CacheContent=true");
            Reader.Configure("ReturnRawString=false");
            Reader.SendText(response);
            Reader.SetXPath("/json/");
            var count = Reader.GetChildCount();
            string title = "";
            // Each top-level JSON field becomes an output with the same name. The title value is
            // also kept for the row label, and stays "" if the reply has no title field.
            for (int index = 0; index < count; index++)
            {
                var value = Reader.GetChildText(index);
                context.SetOutput(Reader.GetChildName(index), value);
                flag = !Reader.GetChildName(index).Equals("title");
                if (!flag)
                {
                    title = value;
                }
            }
            context.WriteItem("Get Task " + title, null);
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Creates a task in a task list, optionally under a parent and after a sibling, and copies the
    /// returned task's fields to outputs.
    /// </summary>
    class InsertTaskCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
               ;
            var url = TasksCommandBase.TasksApiBase + "lists/";
            var taskListId = context.GetInput("tasklistid");
            flag = !StringUtil.IsNullOrEmpty(taskListId);
            if (!flag)
            {
                throw new TimeParseException("The 'tasklistid' parameter must be specified.");
            }
            // The path ends at "/tasks" without a task id, because the service assigns the id.
            url = url + taskListId + "/tasks";
            var parent = context.GetInput("parent");
            var previous = context.GetInput("previous");
            flag = StringUtil.IsNullOrEmpty(parent);
            if (!flag)
            {
                // The first optional parameter opens the query string.
                url = url + "?parent=" + parent;
            }
            flag = StringUtil.IsNullOrEmpty(previous);
            if (!flag)
            {
                // previous joins with '&' when parent already opened the query, and with '?'
                // otherwise. For example, parent=p1 and previous=t0 give "?parent=p1&previous=t0",
                // while previous alone gives "?previous=t0".
                url = url + ((url.IndexOf("?") > 0) ? "&" : "?") + "previous=" + previous;
            }
            var title = context.GetInput("title");
            // Title is required, but it is checked only after the URL is built. A missing title
            // still fails before any request is sent.
            flag = !StringUtil.IsNullOrEmpty(title);
            if (!flag)
            {
                throw new TimeParseException("The 'title' parameter must be specified.");
            }
            // The body always has title. notes and due are added only when non-empty, so empty
            // inputs leave those keys out of the body.
            var fields = new HeaderCollection();
            fields.Put("title", title);
            var notes = context.GetInput("notes");
            flag = StringUtil.IsNullOrEmpty(notes);
            if (!flag)
            {
                fields.Put("notes", notes);
            }
            var due = context.GetInput("due");
            flag = StringUtil.IsNullOrEmpty(due);
            if (!flag)
            {
                fields.Put("due",due);
            }
            // For example, title and notes give a two-key object with a comma between the pairs;
            // see SerializeJson.
            var json = SerializeJson(fields);
            String response = "";
            try
            {
                // Uses the insert verb with the JSON body and content type; the response text is
                // parsed below.
                response = SendRequestWithPayload(GoogleServiceClient.InsertVerb, json, auth, url, null, null, JsonContentType);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            Reader = new TextRequestChannel();
            Reader.SetBuildDom(true);
            Reader.Configure("CacheContent=true");
            Reader.Configure("ReturnRawString=false");
            Reader.SendText(response);
            Reader.SetXPath("/json/");
            var count = Reader.GetChildCount();
            // Every top-level field of the created task, such as its new id, is copied to outputs
            // under its JSON name.
            for (int index = 0; index < count; index++)
            {
                var value = Reader.GetChildText(index);
                context.SetOutput(Reader.GetChildName(index), value);
            }
            // The row is labelled with the requested title, not a value read back from the reply.
            context.WriteItem("Insert List " + title, null);
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Lists the tasks in one list with optional filters and paging. It writes one output row per
    /// task, and each row carries the next-page token.
    /// </summary>
    class ListTasksCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
               ;
            var url = TasksCommandBase.TasksApiBase + "lists/";
            var taskListId = context.GetInput("tasklistid");
            flag = !StringUtil.IsNullOrEmpty(taskListId);
            if (!flag)
            {
                throw new TimeParseException("The 'tasklistid' parameter must be specified.");
            }
            url = url + taskListId + "/tasks";
            // The optional filters are appended only when non-empty, and their values go into the
            // URL as given.
            string maxResults = context.GetInput("maxresults"), pageToken = context.GetInput("pagetoken"), completedMax = context.GetInput("completedmax"), completedMin = context.GetInput("completedmin"), dueMax = context.GetInput("duemax"), dueMin = context.GetInput("duemin"), updatedMin = context.GetInput("updatedmin");
            // Default values are passed to StringUtil.ToBool: true for showCompleted and false for
            // showDeleted and showHidden.
            var showCompleted = StringUtil.ToBool(context.GetInput("showcompleted"), true);
            var showDeleted = StringUtil.ToBool(context.GetInput("showdeleted"), false);
            var showHidden = StringUtil.ToBool(context.GetInput("showhidden"), false);
            // The three show flags are always sent, so the query is never empty and every later
            // parameter can start with '&'. For example, maxresults=10 gives
            // "?showCompleted=...&showDeleted=...&showHidden=...&maxResults=10".
            url = url + "?showCompleted=" + StringUtil.BoolToString(showCompleted);
            url = url + "&showDeleted=" + StringUtil.BoolToString(showDeleted);
            url = url + "&showHidden=" + StringUtil.BoolToString(showHidden);
            flag = StringUtil.IsNullOrEmpty(maxResults);
            if (!flag)
            {
                url = url + "&maxResults=" + maxResults;
            }
            flag = StringUtil.IsNullOrEmpty(pageToken);
            if (!flag)
            {
                url = url + "&pageToken=" + pageToken;
            }
            flag = StringUtil.IsNullOrEmpty(completedMax);
            if (!flag)
            {
                url = url + "&completedMax=" + completedMax;
            }
            flag = StringUtil.IsNullOrEmpty(completedMin);
            if (!flag)
            {
                url = url + "&completedMin=" + completedMin;
            }
            flag = StringUtil.IsNullOrEmpty(dueMax);
            if (!flag)
            {
                url = url + "&dueMax=" + dueMax;
            }
            flag = StringUtil.IsNullOrEmpty(dueMin);
            if (!flag)
            {
                url = url + "&dueMin=" + dueMin;
            }
            flag = StringUtil.IsNullOrEmpty(updatedMin);
            if (!flag)
            {
                url = url + "&updatedMin=" + updatedMin;
            }
            var response = "";
            try
            {
                response = SendRequest(GoogleServiceClient.GetVerb, null, auth, url);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            Reader = new TextRequestChannel();
            Reader.SetBuildDom(true);
            Reader.Configure("CacheContent=true");
            Reader.Configure("ReturnRawString=false");
            Reader.SendText(response);
            // The token is read before the Reader is pointed at items. If the lookup throws,
            // ConvertDate yields "", so an empty token can mean the last page.
            var nextPageToken = ConvertDate("/json/nextPageToken/");
            Reader.SetXPath("/json/items");
            var itemCount = Reader.GetChildCount();
            // Items are addressed with 1-based indices in the path, so the loop runs from 1 to the
            // count inclusive.
            for (int item = 1; item <= itemCount; item++)
            {
                Reader.SetXPath("/json/items/[" + item + "]");
                // Fields of the current item overwrite the outputs left by the previous item
                // before this row is written.
                for (int index = 0; index < Reader.GetChildCount(); index++)
                {
                    var value = Reader.GetChildText(index);
                    context.SetOutput(Reader.GetChildName(index), value);
                }
                // The same next-page token is attached to every row, so a caller can read it from
                // any row.
                context.SetOutput("nextpagetoken", nextPageToken);
                context.WriteItem("Task " + item, null);
                Reader.SetXPath("/json/items/[" + item + "]");
            }
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Deletes one task list by id. On success it writes no output row.
    /// </summary>
    class DeleteTaskListCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
               ;
            // Task-list paths use users/@me/lists/, unlike task paths. For example, id=X gives
            // ".../users/@me/lists/X".
            var url = TasksCommandBase.TasksApiBase + "users/@me/lists/";
            var listId = context.GetInput("id");
            flag = !StringUtil.IsNullOrEmpty(listId);
            if (!flag)
            {
                throw new TimeParseException("The 'id' parameter must be specified.");
            }
            url += listId;
            var response = "";
            try
            {
                // The DELETE response text is kept only for the error branch below; nothing reads
                // it after a successful call.
                response = SendRequest(GoogleServiceClient.DeleteVerb, null, auth, url);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Fetches one task list by id and copies its top-level JSON fields to outputs, labelling the
    /// row with its title.
    /// </summary>
    class GetTaskListCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
               ;
            var url = TasksCommandBase.TasksApiBase + "users/@me/lists/";
            var listId = context.GetInput("id");
            flag = !StringUtil.IsNullOrEmpty(listId);
            if (!flag)
            {
                throw new TimeParseException("The 'id' parameter must be specified.");
            }
            url += listId;
            var response = "";
            try
            {
                response = SendRequest(GoogleServiceClient.GetVerb, null, auth, url);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            Reader = new TextRequestChannel();
            Reader.SetBuildDom(true);
            Reader.Configure("CacheContent=true");
            Reader.Configure("ReturnRawString=false");
            Reader.SendText(response);
            Reader.SetXPath("/json/");
            var count = Reader.GetChildCount();
            string title = "";
            // As with tasks, the title is captured for the label and stays "" if the reply has
            // none.
            for (int index = 0; index < count; index++)
            {
                var value = Reader.GetChildText(index);
                context.SetOutput(Reader.GetChildName(index), value);
                flag = !Reader.GetChildName(index).Equals("title");
                if (!flag)
                {
                    title = value;
                }
            }
            context.WriteItem("Get List " + title, null);
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Creates a task list from a required title and copies the returned fields, including the
    /// assigned id, to outputs.
    /// </summary>
    class InsertTaskListCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
               ;
            var url = TasksCommandBase.TasksApiBase + "users/@me/lists/";
            var title = context.GetInput("title");
            flag = !StringUtil.IsNullOrEmpty(title);
            if (!flag)
            {
                throw new TimeParseException("The 'title' parameter must be specified.");
            }
            // The body holds only the title key.
            var fields = new HeaderCollection();
            fields.Put("title", title);
            var json = SerializeJson(fields);
            String response = "";
            try
            {
                response = SendRequestWithPayload(GoogleServiceClient.InsertVerb, json, auth, url, null, null, JsonContentType);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            Reader = new TextRequestChannel();
            Reader.SetBuildDom(true);
            Reader.Configure("CacheContent=true");
            Reader.Configure("ReturnRawString=false");
            Reader.SendText(response);
            Reader.SetXPath("/json/");
            var count = Reader.GetChildCount();
            for (int index = 0; index < count; index++)
            {
                var value = Reader.GetChildText(index);
                context.SetOutput(Reader.GetChildName(index), value);
            }
            context.WriteItem("Insert List " + title, null);
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Lists the user's task lists with optional maxResults and pageToken. It writes one output row
    /// per list, each carrying the next-page token.
    /// </summary>
    class ListTaskListsCommand : TasksCommandBase, ICommand
	{
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
               ;
            // There is no trailing slash here, so the query string attaches directly to "lists".
            var url = TasksCommandBase.TasksApiBase + "users/@me/lists";
            var maxResults = context.GetInput("maxresults");
            var pageToken = context.GetInput("pagetoken");
            flag = StringUtil.IsNullOrEmpty(maxResults);
            if (!flag)
            {
                // maxResults, when present, opens the query string.
                url = url + "?maxResults=" + maxResults;
            }
            flag = StringUtil.IsNullOrEmpty(pageToken);
            if (!flag)
            {
                // pageToken joins with '&' after maxResults, or with '?' when it is the only
                // parameter. For example, pagetoken=abc alone gives "lists?pageToken=abc".
                url = url + ((url.IndexOf("?") > 0) ? "&" : "?") + "pageToken=" + pageToken;
            }
            String response = "";
            try
            {
                response = SendRequest(GoogleServiceClient.GetVerb, null, auth, url);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            Reader = new TextRequestChannel();
            Reader.SetBuildDom(true);
            Reader.Configure("CacheContent=true");
            Reader.Configure("ReturnRawString=false");
            Reader.SendText(response);
            // Read through ConvertDate, so a failed lookup gives "" rather than an exception.
            var nextPageToken = ConvertDate("/json/nextPageToken/");
            Reader.SetXPath("/json/items");
            var itemCount = Reader.GetChildCount();
            // Item paths are 1-based, the same as in ListTasksCommand.
            for (int item = 1; item <= itemCount; item++)
            {
                Reader.SetXPath("/json/items/[" + item + "]");
                for (int index = 0; index < Reader.GetChildCount(); index++)
                {
                    var value = Reader.GetChildText(index);
                    context.SetOutput(Reader.GetChildName(index), value);
                }
                context.SetOutput("nextpagetoken", nextPageToken);
                context.WriteItem("List " + item, null);
                Reader.SetXPath("/json/items/[" + item + "]");
            }
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Renames a task list. Both id and title are required, and the body carries both; the fields
    /// returned by the service are copied to outputs.
    /// </summary>
    class UpdateTaskListCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            var flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
            ;
            var url = TasksCommandBase.TasksApiBase + "users/@me/lists/";
            var listId = context.GetInput("id");
            flag = !StringUtil.IsNullOrEmpty(listId);
            if (!flag)
            {
                throw new TimeParseException("The 'id' parameter must be specified.");
            }
            url += listId;
            var title = context.GetInput("title");
            flag = !StringUtil.IsNullOrEmpty(title);
            if (!flag)
            {
                throw new TimeParseException("The 'title' parameter must be specified.");
            }
            var fields = new HeaderCollection();
            // Title is already known to be non-empty here, so it is always added.
            flag = title == null;
            if (!flag)
            {
                fields.Put("title", title);
            }
            // The id is placed in the body as well as in the path.
            fields.Put("id", listId);
            var json = SerializeJson(fields);
            String response = "";
            try
            {
                // Uses the update verb with a JSON body.
                response = SendRequestWithPayload(GoogleServiceClient.UpdateVerb, json, auth, url, null, null, JsonContentType);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            Reader = new TextRequestChannel();
            Reader.SetBuildDom(true);
            Reader.Configure("CacheContent=true");
            Reader.Configure("ReturnRawString=false");
            Reader.SendText(response);
            Reader.SetXPath("/json/");
            var count = Reader.GetChildCount();
            // The title is reset so that the row label comes only from the service's reply.
            title = "";
            for (int index = 0; index < count; index++)
            {
                var value = Reader.GetChildText(index);
                context.SetOutput(Reader.GetChildName(index), value);
                flag = !Reader.GetChildName(index).Equals("title");
                if (!flag)
                {
                    title = value;
                }
            }
            context.WriteItem("Update List " + title, null);
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
    }
    /// <summary>
    /// Updates a task's title, notes, due date or status. It sends only the fields supplied as
    /// inputs, plus the id, and copies the returned task's fields to outputs.
    /// </summary>
    class UpdateTaskCommand : TasksCommandBase, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            bool flag;

            flag = !StringUtil.IsGaePlatform();
            if (!flag)
            {
                StringUtil.HandleGaePlatform(context, null);
            }
            settings = context;
            var auth = AuthorizeService(context, TasksCommandBase.TasksClientName)
    ;
            var url = TasksCommandBase.TasksApiBase + "lists/";
            var taskListId = context.GetInput("tasklistid");
            var taskId = context.GetInput("taskid");
            flag = !StringUtil.IsNullOrEmpty(taskListId) && !StringUtil.IsNullOrEmpty(taskId);
            if (!flag)
            {
                throw new TimeParseException("The 'tasklistid' and 'taskid' parameter must be specified.");
            }
            // Uses the same lists/{list}/tasks/{task} path as the get and delete commands.
            url = url + taskListId + "/tasks/" + taskId;
            var title = context.GetInput("title");
            var notes = context.GetInput("notes");
            var due = context.GetInput("due");
            var status = context.GetInput("status");
            // Status may be absent, or "needsaction" or "completed" compared case-insensitively.
            // Any other value is rejected before a request is made.
            flag = StringUtil.IsNullOrEmpty(status) || StringUtil.EqualsIgnoreCase(status, "needsaction") || StringUtil.EqualsIgnoreCase(status, "completed");
            if (!flag)
            {
                throw new TimeParseException("Status should be one of these values: needsAction, completed ");
            }
            // Each field goes into the body only when its input is not null. A non-null value,
            // even an empty one, is sent, which lets a caller set a field to "".
            var fields = new HeaderCollection();
            flag = title == null;
            if (!flag)
            {
                fields.Put("title", title);
            }
            flag = notes == null;
            if (!flag)
            {
                fields.Put("notes", notes);
            }
            flag = due == null;
            if (!flag)
            {
                fields.Put("due", due);
            }
            flag = status == null;
            if (!flag)
            {
                // Status is stored exactly as given, keeping the caller's casing.
                fields.Put("status", status);
            }
            // The id is always present, so the body is never just "{}".
            fields.Put("id", taskId);
            var json = SerializeJson(fields);
            String response = "";
            try
            {
                response = SendRequestWithPayload(GoogleServiceClient.UpdateVerb, json, auth, url, null, null, JsonContentType);
            }
            catch (SinkException ex)
            {
                flag = StringUtil.IsNullOrEmpty(response);
                if (!flag)
                {
                    throw new TimeParseException(response);
                }
                ThrowApiError(ex);
            }
            Reader = new TextRequestChannel();
            Reader.SetBuildDom(true);
            Reader.Configure("CacheContent=true");
            Reader.Configure("ReturnRawString=false");
            Reader.SendText(response);
            Reader.SetXPath("/json/");
            var count = Reader.GetChildCount();
            // The label uses the title from the reply, not the title input.
            title = "";
            for (int index = 0; index < count; index++)
            {
                var value = Reader.GetChildText(index);
                context.SetOutput(Reader.GetChildName(index), value);
                flag = !Reader.GetChildName(index).Equals("title");
                if (!flag)
                {
                    title = value;
                }
            }
            context.WriteItem("Update Task " + title, null);
        }
        public string GetName()
        {
            var name = "";
            return name;
        }
        
    }
    /// <summary>
    /// Holds static XML descriptor fragments and the JWT key-store input rewriting that runs before
    /// a command executes.
    /// </summary>
    class GoogleAuthHelper : SslCertificateChecker
    {
        /// <summary>
        /// Static descriptor strings: a namespace declaration and the email and password input
        /// descriptions.
        /// </summary>
        public static String NamespaceXml = "<ns prefix='ggl' name='http://ns.example/ns?GoogleauthOps/v1/' />";
        public static String EmailInputXml = "<input name=email            desc='The email adress used to authenticate with Google. ClientLogin required parameter.' />";
        public static String PasswordInputXml = "<input name=password         desc='The password used to authenticate with Google. ClientLogin required parameter.' />";
        /// <summary>
        /// Copies all context inputs into a new item, rewrites the store-type inputs where needed,
        /// and then runs the given command with that item. Execute never receives the context
        /// inputs directly.
        /// </summary>
        public static void ApplyJwtSettings(RequestContext2 context, ICommand command)
        {
            var item = context.CreateItem();
            StringUtil.CopyValues(context.GetInputs(), item, false);
            var storeType = item.GetValue("jwt_cert_store_type");
            // GOOGLEJSON becomes PEMKEY_FILE and GOOGLEJSONBLOB becomes PEMKEY_BLOB, each with
            // use_google_json_key set to "true". The match ignores case, and any other store type
            // is left as it is.
            var flag = !StringUtil.EqualsIgnoreCase(storeType, "GOOGLEJSON");
            if (!flag)
            {
                item.SetValue("jwt_cert_store_type", "PEMKEY_FILE");
                item.SetValue("use_google_json_key", "true");
            }
            else
            {
                flag = !StringUtil.EqualsIgnoreCase(storeType, "GOOGLEJSONBLOB");
                if (!flag)
                {
                    item.SetValue("jwt_cert_store_type", "PEMKEY_BLOB");
                    item.SetValue("use_google_json_key", "true");
                }
            }
            context.ExecuteCommand(command, item);
        }
    }
    /// <summary>
    /// Fetches the signed-in user's profile from the People endpoint with a bearer token. As the
    /// result sink, it reduces the parsed reply to one row with Emails, Name and PhotoUrl.
    /// </summary>
    class ProfileCommand : ICommand, IProfileProvider
    {
        /// <summary>
        /// personFields is appended URL-encoded at request time.
        /// </summary>
        string PeopleApiUrl = "https://people.googleapis.com/v1/people/me?personFields=";
        /// <summary>
        /// Returns null as the command name, unlike the Tasks commands, which return "".
        /// </summary>
        public string GetName()
        {
            string name = null;
            return name;
        }
        /// <summary>
        /// Builds a GET request from the context inputs, sends it, and streams the JSON reply
        /// through a JsonStream whose result sink is this object.
        /// </summary>
        public void Execute(RequestContext2 context)
        {
            var request = new HttpRequest(context.GetInputs());
            // The token input is used as-is after "Bearer "; a missing token still produces the
            // header.
            request.SetAuthorization("Bearer " + context.GetInput("token"));
            request.SetAccept("application/json");
            // An error message at this JSON path in the reply is treated as a request error.
            request.GetErrorPaths().Add("/json/error/message");
            // Asks for three person fields only: emailAddresses, names and photos.
            request.SetUrl(PeopleApiUrl + StringUtil.UrlEncode("emailAddresses,names,photos"));
            var handler = new HttpRequestHandler2(request);
            var writer = new ByteWriter();
            var response = writer.Request(handler, "GET");
            var stream = new JsonStream(context);
            stream.ProcessValue("/json");
            // The sink is set before ProcessNamedValue, so the parsed result can reach
            // WriteProfile.
            stream.SetResultSink(this);
            stream.ProcessNamedValue(response, "/json");
        }
        /// <summary>
        /// Collapses the parsed profile into three outputs. The current output item's values are
        /// copied into a multi-value item, and the output item's batch and headers are then reset
        /// so the row starts empty.
        /// </summary>
        public void WriteProfile(RequestContext2 context)
        {
            var item = context.CreateItem();
            item.SetAllowMultiple(true);
            StringUtil.CopyValues(context.GetOutputItem(), item, false);
            // These resets must follow the copy above; in the other order, the values being read
            // would already have been cleared.
            context.GetOutputItem().SetCellBatch(new CellBatch());
            context.GetOutputItem().SetHeaders(new HeaderCollection());
            var emails = "";
            // Joins every email value with commas and no trailing comma. For example, two
            // addresses a and b give "a,b", and no addresses give "".
            for (int index = 0; index < item.GetValueCount("emailAddresses.value"); index++)
            {
                var isLast = index == (item.GetValueCount("emailAddresses.value") - 1);
                if (!isLast)
                {
                    emails = emails + item.GetValueAt("emailAddresses.value", index) + ",";
                }
                else
                {
                    emails += item.GetValueAt("emailAddresses.value", index);
                }
            }
            context.SetOutput("Emails", emails);
            // Name and PhotoUrl come from GetValue and are not joined the way the emails are.
            context.SetOutput("Name", item.GetValue("names.displayName"));
            context.SetOutput("PhotoUrl", item.GetValue("photos.url"));
            // Pushes the single assembled row to the output.
            context.PushOutput();
        }
    }

    /// <summary>
    /// Login command that delegates to a token provider after rewriting the JWT key-store inputs.
    /// </summary>
    class LoginCommand : ICommand
    {
        /// <summary>
        /// Returns null as the command name.
        /// </summary>
        public string GetName()
        {
            string name = null;
            return name;
        }
        public void Execute(RequestContext2 context)
        {
            // A new token provider is created for each call and executed through ApplyJwtSettings,
            // so it sees the rewritten store-type values.
            GoogleAuthHelper.ApplyJwtSettings(context, new GoogleOAuthTokenProvider());
        }
    }
}
