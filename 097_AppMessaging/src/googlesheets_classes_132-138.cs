/*
 * Implements Google Docs operations, each as an IOperation class: adding, listing, updating and
 * deleting ACL entries, and creating, deleting and exporting documents. Each Execute follows the
 * same path. On the GAE platform it first initialises the platform, then stores the context in the
 * inherited Context, gets an authorization value from the base class, reads and checks its inputs,
 * builds a feed URL and sends its requests with protocol version "3.0". Atom replies are read with
 * AtomFeedReader and copied into named outputs, and the code sets those outputs before calling
 * PushItem, once per result item. Each Describe returns rsb:info XML naming the operation's inputs
 * and outputs, with the specific inputs placed between the shared standard inputs.
 */
namespace App.Messaging {
    /// <summary>
    /// Adds one ACL rule to a document or folder by POSTing a rule entry to that resource's ACL
    /// feed, then reports the entry the service returns.
    /// </summary>
    internal class AddAclEntry : DocsServiceBase, IOperation {
        public void Execute(OperationContext context) {
            string auth;
            string url;
            string id;
            string scope;
            string type;
            string role;
            bool sendEmails;
            string body;
            string response;
            string resourceId;
            AtomFeedReader reader;
            // Platform setup runs only when IsGaePlatform reports that platform, and it runs
            // before any input is read.
            if (FormatHelpers.IsGaePlatform()) {
                FormatHelpers.InitializePlatform(context, null);
            }
            // The inherited Context is stored before the base-class calls below, the same order
            // every operation in this namespace uses.
            this.Context = context;
            auth = GetAuthorization(context, DocsServiceBase.DocsScopeName);
            url = DocsServiceBase.PrivateFeedUrl;
            id = context.GetInput("id");
            scope = context.GetInput("scope");
            // type and role fall back to "" when missing, so the ToLower calls further down never
            // see null.
            type = FormatHelpers.ValueOrDefault(context.GetInput("type"), "");
            role = FormatHelpers.ValueOrDefault(context.GetInput("role"), "");
            // A missing sendemails counts as true, so notification emails are suppressed only when
            // the caller asks for that.
            sendEmails = FormatHelpers.ParseBool(context.GetInput("sendemails"), true);
            // Only id and scope are required. An empty type or role reaches BuildAclRuleXml as an
            // empty string.
            if (FormatHelpers.IsNullOrEmpty(id) || FormatHelpers.IsNullOrEmpty(scope)) {
                throw ErrorFactory2.Create("DocsACLAddException", "The Id and scope must be specified.", new object[0]);
            }
            // role and type are lowercased but scope is passed as given. For example, role
            // "Writer" and type "User" become "writer" and "user".
            body = BuildAclRuleXml(role.ToLower(), scope, type.ToLower());
            // The part of id from its last '/' is kept, slash included. For example,
            // ".../full/document%3Aabc" gives "/document%3Aabc", and the ACL URL becomes
            // PrivateFeedUrl + "/document%3Aabc/acl".
            resourceId = StringHelper.Substring(id, id.LastIndexOf("/"));
            string aclUrl = url + resourceId + "/acl";
            // The query flag is appended only to turn notifications off. Otherwise the service's
            // own default applies.
            if (!sendEmails) {
                aclUrl = aclUrl + "?send-notification-emails=false";
            }
            response = "";
            try {
                response = SendRequest(ConnectorBase.Post, body, auth, aclUrl, "3.0");
            } catch (ConnectorException2 e) {
                if (FormatHelpers.IsNullOrEmpty(response)) {
                    throw new ConnectorException(e);
                }
                throw new ConnectorException(response);
            }
            reader = new AtomFeedReader(context, response);
            // Outputs and the result item are produced only when the reply's root element is
            // entry. Any other root ends the call with no item and no exception.
            if (reader.GetRootName().Equals("entry")) {
                // The entry's edit link becomes aclid. DeleteAclEntry and UpdateAclEntry take this
                // same URL as their aclid input.
                context.SetOutput("aclid", reader.GetValue("/entry/link[@rel='edit']", "href"));
                context.SetOutput("updated", reader.GetValue("/entry/updated", null));
                context.SetOutput("title", reader.GetValue("/entry/title", null));
                context.SetOutput("role", reader.GetValue("/entry/gAcl:role", "value"));
                context.SetOutput("scope", reader.GetValue("/entry/gAcl:scope", "value"));
                // type comes from the type attribute of the same gAcl:scope element that supplies
                // scope.
                context.SetOutput("type", reader.GetValue("/entry/gAcl:scope", "type"));
                context.SetOutput("success", "True");
                context.PushItem(scope + " added success", null);
            }
        }

        /// <summary>
        /// StandardInput1 to StandardInput5 come before the operation's own inputs, and
        /// StandardInput6 comes after them. Every Describe in this namespace keeps this layout.
        /// </summary>
        public string Describe() {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info desc='Add an entry to the ACL of Google Docs.'>");
            builder.AppendLine(ConnectorBase.StandardInput1);
            builder.AppendLine(ConnectorBase.StandardInput2);
            builder.AppendLine(ConnectorBase.StandardInput3);
            builder.AppendLine(ConnectorBase.StandardInput4);
            builder.AppendLine(ConnectorBase.StandardInput5);
            builder.AppendLine("<input name='id'          desc='The id of the documents, folder.' required='true' />");
            builder.AppendLine("<input name='scope'       desc='The scope name to be added. It should be a user, group or an entire domain.' required='true' />");
            builder.AppendLine("<input name='type'        desc='The scope type of the ACL entry.' values='user,group,domain,default' def='user' />");
            builder.AppendLine("<input name='role'        desc='The role of the ACL entry.' values='owner,writer,reader' def='reader' />");
            builder.AppendLine("<input name='sendemails'  desc='True to send notification emails to these users who added to this ACL.' values='True,False' def='True' />");
            builder.AppendLine(ConnectorBase.StandardInput6);
            builder.AppendLine("<output name=aclid        desc='The id of the ACL entry.' />");
            builder.AppendLine("<output name=updated      desc='The updated time of the ACL entry.' />");
            builder.AppendLine("<output name=title        desc='The title of the ACL entry.' />");
            builder.AppendLine("<output name=role         desc='The role of the ACL entry.' />");
            builder.AppendLine("<output name=scope        desc='The scope of the ACL entry.' />");
            builder.AppendLine("<output name=success      desc='Indication that the operation was successfully completed.' />");
            builder.AppendLine("</rsb:info>");
            return builder.ToString();
        }
    }

    /// <summary>
    /// Removes one ACL rule by sending DELETE to the rule's own edit URL, which is the aclid that
    /// AddAclEntry or ListAclEntries reports.
    /// </summary>
    internal class DeleteAclEntry : DocsServiceBase, IOperation {
        public void Execute(OperationContext context) {
            string auth;
            string aclId;
            string url;
            string entryName;
            string response;
            if (FormatHelpers.IsGaePlatform()) {
                FormatHelpers.InitializePlatform(context, null);
            }
            this.Context = context;
            auth = GetAuthorization(context, DocsServiceBase.DocsScopeName);
            aclId = context.GetInput("aclid");
            if (FormatHelpers.IsNullOrEmpty(aclId)) {
                throw ErrorFactory2.Create("DocsACLDeleteException", "The ACL Id must be specified.", new object[0]);
            }
            // entryName is used only in the pushed item's label. It is the URL-decoded text after
            // the last '/'. For example, ".../acl/user%3Aabc" gives "user:abc".
            entryName = FormatHelpers.UrlDecode(StringHelper.Substring(aclId, aclId.LastIndexOf("/") + 1));
            url = aclId;
            response = "";
            try {
                // DELETE goes to aclId unchanged and without a body. The reply content is not
                // read.
                response = SendRequest(ConnectorBase.Delete, null, auth, url, "3.0");
                // The outputs sit inside the try, so they are set only after SendRequest returns
                // without throwing.
                context.SetOutput("success", "true");
                context.PushItem("Delete " + entryName, null);
            } catch (ConnectorException2 e) {
                if (!FormatHelpers.IsNullOrEmpty(response)) {
                    throw new ConnectorException(response);
                }
                throw new ConnectorException(e);
            }
        }

        public string Describe() {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info desc='Delete an entry from the ACL of Google Docs.'>");
            builder.AppendLine(ConnectorBase.StandardInput1);
            builder.AppendLine(ConnectorBase.StandardInput2);
            builder.AppendLine(ConnectorBase.StandardInput3);
            builder.AppendLine(ConnectorBase.StandardInput4);
            builder.AppendLine(ConnectorBase.StandardInput5);
            builder.AppendLine("<input name='aclid'       desc='The id of the ACL entry.' required='true' />");
            builder.AppendLine(ConnectorBase.StandardInput6);
            builder.AppendLine("<output name=success      desc='Indication that the operation was successfully completed.'  />");
            builder.AppendLine("</rsb:info>");
            return builder.ToString();
        }
    }

    /// <summary>
    /// Lists every rule in a resource's ACL feed, emitting one result item per entry.
    /// </summary>
    internal class ListAclEntries : DocsServiceBase, IOperation {
        public void Execute(OperationContext context) {
            string auth;
            string url;
            string id;
            string resourceId;
            string response;
            AtomFeedReader reader;
            string entryPath;
            int count;
            int i;
            if (FormatHelpers.IsGaePlatform()) {
                FormatHelpers.InitializePlatform(context, null);
            }
            this.Context = context;
            auth = GetAuthorization(context, DocsServiceBase.DocsScopeName);
            url = DocsServiceBase.PrivateFeedUrl;
            id = context.GetInput("id");
            if (FormatHelpers.IsNullOrEmpty(id)) {
                throw ErrorFactory2.Create("DocsACLListException", "The Id must be specified.", new object[0]);
            }
            // This uses the same slicing as AddAclEntry: the tail of id from the last '/' onward,
            // with the slash, followed by "/acl".
            resourceId = StringHelper.Substring(id, id.LastIndexOf("/"));
            url += resourceId + "/acl";
            response = "";
            try {
                // A plain GET of the ACL feed. Failures are rethrown in the same way as in
                // AddAclEntry.
                response = SendRequest(ConnectorBase.Get, null, auth, url, "3.0");
            } catch (ConnectorException2 e) {
                if (!FormatHelpers.IsNullOrEmpty(response)) {
                    throw new ConnectorException(response);
                }
                throw new ConnectorException(e);
            }
            reader = new AtomFeedReader(context, response);
            entryPath = "/feed/entry";
            // The XPath positions are 1-based, so the loop runs from 1 to count inclusive. With
            // count 3 it reads /feed/entry[1] through /feed/entry[3] and pushes "Item #1" to "Item
            // #3". An empty feed gives count 0, which produces no items and no error.
            count = reader.Count(entryPath);
            for (i = 1; i <= count; i++) {
                // All six outputs are overwritten on each pass. PushItem then captures them as one
                // item before the next entry replaces them.
                context.SetOutput("aclid", reader.GetValue(entryPath + "[" + i + "]/link[@rel='edit']", "href"));
                context.SetOutput("updated", reader.GetValue(entryPath + "[" + i + "]/updated", null));
                context.SetOutput("title", reader.GetValue(entryPath + "[" + i + "]/title", null));
                context.SetOutput("role", reader.GetValue(entryPath + "[" + i + "]/gAcl:role", "value"));
                context.SetOutput("scope", reader.GetValue(entryPath + "[" + i + "]/gAcl:scope", "value"));
                context.SetOutput("type", reader.GetValue(entryPath + "[" + i + "]/gAcl:scope", "type"));
                context.PushItem("Item #" + i, null);
            }
        }

        public string Describe() {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info desc='Get all ACL entries of the ACL for a document, file, or collection.'>");
            builder.AppendLine(ConnectorBase.StandardInput1);
            builder.AppendLine(ConnectorBase.StandardInput2);
            builder.AppendLine(ConnectorBase.StandardInput3);
            builder.AppendLine(ConnectorBase.StandardInput4);
            builder.AppendLine(ConnectorBase.StandardInput5);
            builder.AppendLine("<input name='id'          desc='The id of the documents, folder.' required='true' />");
            builder.AppendLine(ConnectorBase.StandardInput6);
            builder.AppendLine("<output name=aclid        desc='The id of the ACL entry.' />");
            builder.AppendLine("<output name=updated      desc='The updated time of the ACL entry.' />");
            builder.AppendLine("<output name=title        desc='The title of the ACL entry.' />");
            builder.AppendLine("<output name=role         desc='The role of the ACL entry.' />");
            builder.AppendLine("<output name=scope        desc='The scope of the ACL entry.' />");
            builder.AppendLine("<output name=type         desc='The scope type of the ACL entry.' />");
            builder.AppendLine("</rsb:info>");
            return builder.ToString();
        }
    }

    /// <summary>
    /// Changes the role of an existing ACL rule. It reads the rule's current values from the ACL
    /// feed, then PUTs a rebuilt rule to the rule's edit URL.
    /// </summary>
    internal class UpdateAclEntry : DocsServiceBase, IOperation {
        public void Execute(OperationContext context) {
            string auth;
            string aclId;
            string response;
            string role;
            string scope;
            string scopeType;
            AtomFeedReader reader;
            string entryPath;
            int count;
            int i;
            string body;
            if (FormatHelpers.IsGaePlatform()) {
                FormatHelpers.InitializePlatform(context, null);
            }
            this.Context = context;
            auth = GetAuthorization(context, DocsServiceBase.DocsScopeName);
            // aclid must be the full edit URL of the rule, as reported in the aclid output of
            // AddAclEntry or ListAclEntries.
            aclId = context.GetInput("aclid");
            if (FormatHelpers.IsNullOrEmpty(aclId)) {
                throw ErrorFactory2.Create("DocsACLUpdateException", "The ACL Id must be specified.", new object[0]);
            }
            // Cutting aclId at its last '/' gives the feed that holds the rule. For example,
            // ".../acl/user%3Aabc" becomes ".../acl".
            string url = StringHelper.Substring(aclId, 0, aclId.LastIndexOf("/"));
            response = "";
            try {
                response = SendRequest(ConnectorBase.Get, null, auth, url, "3.0");
            } catch (ConnectorException2 e) {
                if (!FormatHelpers.IsNullOrEmpty(response)) {
                    throw new ConnectorException(response);
                }
                throw new ConnectorException(e);
            }
            // These start empty so that an aclId matching no entry can be detected after the scan.
            role = "";
            scope = "";
            scopeType = "";
            reader = new AtomFeedReader(context, response);
            entryPath = "/feed/entry";
            count = reader.Count(entryPath);
            for (i = 1; i <= count; i++) {
                // The match compares each entry's edit href with aclId by exact, case-sensitive
                // string equality. The first match stops the scan.
                if (aclId.Equals(reader.GetValue(entryPath + "[" + i + "]/link[@rel='edit']", "href"))) {
                    role = reader.GetValue(entryPath + "[" + i + "]/gAcl:role", "value");
                    scope = reader.GetValue(entryPath + "[" + i + "]/gAcl:scope", "value");
                    scopeType = reader.GetValue(entryPath + "[" + i + "]/gAcl:scope", "type");
                    break;
                }
            }
            // Not-found is judged by scopeType alone. An entry that matched but has no scope type
            // attribute is treated the same as no match.
            if (FormatHelpers.IsNullOrEmpty(scopeType)) {
                throw ErrorFactory2.Create("DocsACLUpdateException", "The specified Id of the ACL entry cannot be found.", new object[0]);
            }
            // A non-empty role input replaces the current role, and an empty one keeps it. Scope
            // and scope type are always reused from the existing rule, so this operation cannot
            // change them.
            if (!FormatHelpers.IsNullOrEmpty(context.GetInput("role"))) {
                role = context.GetInput("role");
            }
            // The request body is rebuilt with the same builder AddAclEntry uses, so the PUT sends
            // a complete rule, not just the changed role.
            body = BuildAclRuleXml(role.ToLower(), scope, scopeType.ToLower());
            url = aclId;
            response = "";
            try {
                // PUT goes to the rule's own edit URL. Failures are rethrown in the same way as
                // the GET above.
                response = SendRequest(ConnectorBase.Put, body, auth, url, "3.0");
            } catch (ConnectorException2 e2) {
                if (!FormatHelpers.IsNullOrEmpty(response)) {
                    throw new ConnectorException(response);
                }
                throw new ConnectorException(e2);
            }
            reader = new AtomFeedReader(context, response);
            // As in AddAclEntry, outputs are produced only when the reply's root is entry.
            if (reader.GetRootName().Equals("entry")) {
                context.SetOutput("aclid", reader.GetValue("/entry/link[@rel='edit']", "href"));
                context.SetOutput("updated", reader.GetValue("/entry/updated", null));
                context.SetOutput("title", reader.GetValue("/entry/title", null));
                context.SetOutput("role", reader.GetValue("/entry/gAcl:role", "value"));
                context.SetOutput("scope", reader.GetValue("/entry/gAcl:scope", "value"));
                context.SetOutput("type", reader.GetValue("/entry/gAcl:scope", "type"));
                context.SetOutput("success", "True");
                context.PushItem(scope + " updated success", null);
            }
        }

        public string Describe() {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info desc='Update the ACL of Google Docs.'>");
            builder.AppendLine(ConnectorBase.StandardInput1);
            builder.AppendLine(ConnectorBase.StandardInput2);
            builder.AppendLine(ConnectorBase.StandardInput3);
            builder.AppendLine(ConnectorBase.StandardInput4);
            builder.AppendLine(ConnectorBase.StandardInput5);
            builder.AppendLine("<input name='aclid'       desc='The id of the ACL entry.' required='true' />");
            builder.AppendLine("<input name='role'        desc='The role of the ACL entry.' values='owner,writer,reader' def='reader' />");
            builder.AppendLine(ConnectorBase.StandardInput6);
            builder.AppendLine("<output name=acl          desc='The id of the ACL entry.' />");
            builder.AppendLine("<output name=updated      desc='The updated time of the ACL entry.' />");
            builder.AppendLine("<output name=title        desc='The title of the ACL entry.' />");
            builder.AppendLine("<output name=role         desc='The role of the ACL entry.' />");
            builder.AppendLine("<output name=scope        desc='The scope of the ACL entry.' />");
            builder.AppendLine("<output name=success      desc='Indication that the operation was successfully completed.'  />");
            builder.AppendLine("</rsb:info>");
            return builder.ToString();
        }
    }

    /// <summary>
    /// Creates an empty item of a given kind, such as a document, spreadsheet or folder, by POSTing
    /// an Atom entry. It posts either to the root private feed or to a folder's contents feed.
    /// </summary>
    internal class CreateDocument : DocsServiceBase, IOperation {
        public void Execute(OperationContext context) {
            string auth;
            string url;
            string folderResourceId;
            string name;
            string type;
            string kind;
            string body;
            string response;
            string entryPath;
            AtomFeedReader reader;
            if (FormatHelpers.IsGaePlatform()) {
                FormatHelpers.InitializePlatform(context, null);
            }
            this.Context = context;
            auth = GetAuthorization(context, DocsServiceBase.DocsScopeName);
            url = DocsServiceBase.PrivateFeedUrl;
            string folderId = context.GetInput("folderid");
            string folderName = context.GetInput("foldername");
            // folderid wins over foldername. When neither is given, the URL stays at the root feed
            // and the item is created at the top level.
            if (FormatHelpers.IsNullOrEmpty(folderId)) {
                if (!FormatHelpers.IsNullOrEmpty(folderName)) {
                    // A folder name is resolved to a resource id through FindResourceId with the
                    // folder flag set. That id is URL-encoded before it goes into the path.
                    folderResourceId = FindResourceId(context, folderName, true);
                    url += "/" + FormatHelpers.UrlEncode(folderResourceId) + "/contents";
                }
            } else {
                // A full folder URL is reduced to the text after its last '/'. For example,
                // ".../full/folder%3Aabc" becomes "folder%3Aabc". A folderid is placed in the path
                // without further encoding, unlike a resolved foldername.
                if (folderId.Contains("/")) {
                    folderId = StringHelper.Substring(folderId, folderId.LastIndexOf("/") + 1);
                }
                url += "/" + folderId + "/contents";
            }
            name = context.GetInput("name");
            type = context.GetInput("type");
            // type defaults to "Document" when missing, so a missing name is what trips the check
            // below.
            if (FormatHelpers.IsNullOrEmpty(type)) {
                type = "Document";
            }
            if (FormatHelpers.IsNullOrEmpty(name) || FormatHelpers.IsNullOrEmpty(type)) {
                throw ErrorFactory2.Create("DocsCreateException", "The name and the type of document must be specified.", new object[0]);
            }
            kind = "http://schemas.google.com/docs/2007#" + type.ToLower();
            body = BuildEntryXml(kind, name);
            response = "";
            try {
                response = SendRequest(ConnectorBase.Post, body, auth, url, "3.0");
            } catch (ConnectorException2 e) {
                if (FormatHelpers.IsNullOrEmpty(response)) {
                    throw new ConnectorException(e);
                }
                throw new ConnectorException(response);
            }
            // The reply is read as a single entry without checking its root element. success is
            // set whenever the request returns.
            entryPath = "/entry";
            reader = new AtomFeedReader(context, response);
            context.SetOutput("title", reader.GetValue(entryPath + "/title", null));
            context.SetOutput("id", reader.GetValue(entryPath + "/id", null));
            // rss:guid repeats id, and rss:link further down repeats weblink, so the same values
            // are also available under the rss names.
            context.SetOutput("rss:guid", reader.GetValue(entryPath + "/id", null));
            context.SetOutput("pdflink", reader.GetValue(entryPath + "/content", "src"));
            // MapOutputs maps the label attribute of each category in the labels scheme to the
            // label output, which Describe lists as label#.
            reader.MapOutputs("label", entryPath + "/category[@scheme='http://schemas.google.com/g/2005/labels']", "@label");
            context.SetOutput("kind", reader.GetValue(entryPath + "/category[@scheme='http://schemas.google.com/g/2005#kind']", "label"));
            // acllink is the entry's ACL feed link. It is found through the gd:feedLink element
            // whose rel is the accessControlList relation.
            context.SetOutput("acllink", reader.GetValue(entryPath + "/gd:feedLink[@rel='http://schemas.google.com/acl/2007#accessControlList']", "href"));
            context.SetOutput("weblink", reader.GetValue(entryPath + "/link[@rel='alternate']", "href"));
            context.SetOutput("rss:link", reader.GetValue(entryPath + "/link[@rel='alternate']", "href"));
            context.SetOutput("success", "true");
            context.PushItem("Document created", null);
        }

        public string Describe() {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info desc='Create a document to Google Docs.'>");
            builder.AppendLine(ConnectorBase.StandardInput1);
            builder.AppendLine(ConnectorBase.StandardInput2);
            builder.AppendLine(ConnectorBase.StandardInput3);
            builder.AppendLine(ConnectorBase.StandardInput4);
            builder.AppendLine(ConnectorBase.StandardInput5);
            builder.AppendLine("<input name='name'          desc='Name assigned to the new document on Google.' required='true' />");
            builder.AppendLine("<input name='type'          desc='The type of document (document, spreadsheet, presentation...). Possible values are: Document,Presentation,Spreadsheet,Drawing,Folder' default='Document' />");
            builder.AppendLine("<input name='folderid'      desc='The ID of the folder where the document is to be located. This can be obtained by a call to googleDocsListDocs with showfolders true. This should appear as folder:XXXXXXX and not the entire http:// url. You may also have to replace %3A with a : ' />");
            builder.AppendLine("<input name='foldername'    desc='Name of the folder where the document is to be located.' />");
            builder.AppendLine(ConnectorBase.StandardInput6);
            builder.AppendLine("<output name=acllink        desc='Link to the document&apos;s ACL feed.' />");
            builder.AppendLine("<output name=id             desc='The ID assigned to the document.' />");
            builder.AppendLine("<output name=kind           desc='The type of document (document, spreadsheet, presentation, pdf).' />");
            builder.AppendLine("<output name=label#         desc='Label associated with the document (i.e. starred, etc.).' />");
            builder.AppendLine("<output name=pdflink        desc='Link to the PDF version of the file.' />");
            builder.AppendLine("<output name=success        desc='Indication that the operation was successfully completed.'  />");
            builder.AppendLine("<output name=title          desc='The title for the document.' />");
            builder.AppendLine("<output name=weblink        desc='The URL that represents a web link to this document.' />");
            builder.AppendLine("</rsb:info>");
            return builder.ToString();
        }
    }

    /// <summary>
    /// Deletes a document or folder by resolving its resource id and sending a DELETE with an
    /// If-Match header.
    /// </summary>
    internal class DeleteDocument : DocsServiceBase, IOperation {
        public void Execute(OperationContext context) {
            string id;
            string name;
            string auth;
            string url;
            bool isFolder;
            string resourceId;
            string response;
            QueryParameters headers;
            if (FormatHelpers.IsGaePlatform()) {
                FormatHelpers.InitializePlatform(context, null);
            }
            this.Context = context;
            id = context.GetInput("id");
            name = context.GetInput("name");
            // Either name or id is enough, and the check runs before authorization, so a call with
            // neither fails without asking for auth.
            if (FormatHelpers.IsNullOrEmpty(name) && FormatHelpers.IsNullOrEmpty(id)) {
                throw ErrorFactory2.Create("DocsDeleteException", "You must specify either name or Id.", new object[0]);
            }
            auth = GetAuthorization(context, DocsServiceBase.DocsScopeName);
            url = DocsServiceBase.PrivateFeedUrl;
            // isfolder defaults to false. It is passed to FindResourceId to say whether a folder
            // is being resolved.
            isFolder = FormatHelpers.ParseBool(context.GetInput("isfolder"), false);
            resourceId = FindResourceId(context, name, isFolder);
            // The resolved id is URL-encoded into the path, and "?delete=true" is added as a query
            // flag.
            url = url + "/" + FormatHelpers.UrlEncode(resourceId) + "?delete=true";
            response = null;
            try {
                headers = new QueryParameters();
                // Without an etag, If-Match is "*", which under HTTP rules matches any current
                // version, so the delete is unconditional. With an etag, the server can refuse the
                // delete if the document has changed since that etag was read.
                if (FormatHelpers.IsNullOrEmpty(context.GetInput("etag"))) {
                    headers.Add("If-Match", "*");
                } else {
                    headers.Add("If-Match", context.GetInput("etag"));
                }
                // Unlike the other operations, this one calls the header-aware send, with an empty
                // body, so that If-Match reaches the server.
                response = SendRequestWithHeaders(ConnectorBase.Delete, "", auth, url, headers, "3.0");
            } catch (ConnectorException2 e) {
                if (!FormatHelpers.IsNullOrEmpty(response)) {
                    throw new ConnectorException(response);
                }
                throw new ConnectorException(e);
            }
            // The name and id outputs echo the inputs, with null turned into "", not values read
            // from the server.
            context.SetOutput("name", name == null ? "" : name);
            context.SetOutput("id", id == null ? "" : id);
            context.SetOutput("success", "true");
            context.PushItem("Document deleted", null);
        }

        public string Describe() {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info desc='Deletes the specified document from Google Docs.'>");
            builder.AppendLine(ConnectorBase.StandardInput1);
            builder.AppendLine(ConnectorBase.StandardInput2);
            builder.AppendLine(ConnectorBase.StandardInput3);
            builder.AppendLine(ConnectorBase.StandardInput4);
            builder.AppendLine(ConnectorBase.StandardInput5);
            builder.AppendLine("<input name='name'          desc='Name of the document to be deleted. Required if &apos;id&apos; is not specified.' />");
            builder.AppendLine("<input name='id'            desc='The ID of the document to be deleted. Required if &apos;name&apos; is not specified. Providing this reducing the traffic to the Google server.' />");
            builder.AppendLine("<input name='etag'          desc='The etag value for the document. This prevents deleting a documented updated since the etag value was retreived.' />");
            builder.AppendLine("<input name='isfolder'      desc='Set if delete a folder.' value='FALSE,TRUE' def='FALSE' />");
            builder.AppendLine(ConnectorBase.StandardInput6);
            builder.AppendLine("<output name=id             desc='The ID of the deleted document. Based on operation input.' />");
            builder.AppendLine("<output name=name           desc='The name of the deleted document. Based on operation input.' />");
            builder.AppendLine("<output name=success        desc='Indication that the operation was successfully completed.'  />");
            builder.AppendLine("</rsb:info>");
            return builder.ToString();
        }
    }

    /// <summary>
    /// Downloads a document's content in a requested format. It picks an export URL from the kind
    /// prefix of the resource id, fetches that URL, and optionally writes the bytes to a local
    /// file.
    /// </summary>
    internal class ExportDocument : DocsServiceBase, IOperation {
        public void Execute(OperationContext context) {
            string spreadsheetUrl;
            string scope;
            string exportUrl;
            string format;
            string charset;
            string response;
            string[] parts;
            byte[] data;
            // On GAE the operation fails at once, before reading any inputs.
            if (FormatHelpers.IsGaePlatform()) {
                throw ErrorFactory2.Create("DocsExportException", "This operation is not supported in the GAE platform.", new object[0]);
            }
            // There is one export base URL per kind. The spreadsheet URL takes the key parameter,
            // and the others take id.
            spreadsheetUrl = "https://spreadsheets.google.com/feeds/download/spreadsheets/Export?key=";
            string presentationUrl = "https://docs.google.com/feeds/download/presentations/Export?id=";
            string documentUrl = "https://docs.google.com/feeds/download/documents/export/Export?id=";
            string drawingUrl = "https://docs.google.com/feeds/download/drawings/Export?id=";
            this.Context = context;
            // The Docs scope is the default. Only the spreadsheet branch changes it.
            scope = DocsServiceBase.DocsScopeName;
            exportUrl = null;
            string id = context.GetInput("id");
            string name = context.GetInput("name");
            // format is lowercased for the comparisons below. The format output later echoes the
            // input in its original case.
            format = context.GetInput("format").ToLower();
            charset = context.GetInput("charset");
            if (FormatHelpers.IsNullOrEmpty(name) && FormatHelpers.IsNullOrEmpty(id)) {
                throw ErrorFactory2.Create("DocsExportException", "You must specify either name or Id.", new object[0]);
            }
            // The id is resolved through FindResourceId and must have the form kind:key. For
            // example, "spreadsheet:abc" splits into "spreadsheet" and "abc". An id with no colon,
            // or with more than one, is rejected.
            id = FindResourceId(context, name, false);
            parts = id.Split(':');
            if (parts.Length != 2) {
                throw ErrorFactory2.Create("DocsExportException", "The Id specified is invalid.", new object[0]);
            }
            if (parts[0].ToLower().Equals("spreadsheet")) {
                // Spreadsheet exports ask for authorization under the "wise" scope instead of the
                // Docs scope. The key is appended without URL-encoding.
                scope = "wise";
                exportUrl = spreadsheetUrl + parts[1];
                // xls and ods export the whole workbook. csv, pdf, tsv and html also send gid,
                // taken from the URL-encoded sheet input. Any other format leaves the URL without
                // an exportFormat parameter.
                if (format.Equals("xls")) {
                    exportUrl = exportUrl + "&exportFormat=xls";
                } else if (format.Equals("csv")) {
                    exportUrl = exportUrl + "&exportFormat=csv&gid=" + FormatHelpers.UrlEncode(context.GetInput("sheet"));
                } else if (format.Equals("pdf")) {
                    exportUrl = exportUrl + "&exportFormat=pdf&gid=" + FormatHelpers.UrlEncode(context.GetInput("sheet"));
                } else if (format.Equals("ods")) {
                    exportUrl = exportUrl + "&exportFormat=ods";
                } else if (format.Equals("tsv")) {
                    exportUrl = exportUrl + "&exportFormat=tsv&gid=" + FormatHelpers.UrlEncode(context.GetInput("sheet"));
                } else if (format.Equals("html")) {
                    exportUrl = exportUrl + "&exportFormat=html&gid=" + FormatHelpers.UrlEncode(context.GetInput("sheet"));
                }
            } else if (parts[0].ToLower().Equals("document")) {
                // Documents send the same value as both exportFormat and format. For example, key
                // "abc" with format "pdf" gives ...Export?id=abc&exportFormat=pdf&format=pdf.
                string documentExportUrl = documentUrl + FormatHelpers.UrlEncode(parts[1]);
                exportUrl = documentExportUrl + "&exportFormat=" + FormatHelpers.UrlEncode(format) + "&format=" + FormatHelpers.UrlEncode(format);
            } else if (parts[0].ToLower().Equals("presentation")) {
                // Presentations and drawings follow the same pattern, with the key and format
                // URL-encoded and sent as id and exportFormat.
                exportUrl = presentationUrl + FormatHelpers.UrlEncode(parts[1]);
                exportUrl = exportUrl + "&exportFormat=" + FormatHelpers.UrlEncode(format);
            } else if (parts[0].ToLower().Equals("drawing")) {
                exportUrl = drawingUrl + FormatHelpers.UrlEncode(parts[1]);
                exportUrl = exportUrl + "&exportFormat=" + FormatHelpers.UrlEncode(format);
            } else if (parts[0].ToLower().Equals("pdf") || parts[0].ToLower().Equals("file")) {
                string pdfLink = context.GetInput("pdflink");
                if (FormatHelpers.IsNullOrEmpty(pdfLink)) {
                    throw ErrorFactory2.Create("DocsExportException", "The PDF link must be specified for downloading a file.", new object[0]);
                }
                exportUrl = pdfLink;
            }
            // Authorization is requested only at this point, after the branch, because the scope
            // depends on the kind found in the id.
            string auth = GetAuthorization(context, scope);
            // This request is not wrapped in a try, so a failure propagates exactly as SendRequest
            // throws it.
            response = SendRequest(ConnectorBase.Get, "", auth, exportUrl, "3.0");
            // The response text is turned back into bytes with the given charset, or with the
            // helper's default when charset is empty.
            if (FormatHelpers.IsNullOrEmpty(charset)) {
                data = FormatHelpers.GetBytes(response);
            } else {
                data = FormatHelpers.GetBytes(response, charset);
            }
            // An empty result is treated as a failure, and no file is written.
            if (data.Length == 0) {
                throw ErrorFactory2.Create("DocsExportException", "No data was returned from the export.", new object[0]);
            }
            // The file is written only when localfile is given, even though Describe marks it as
            // required.
            if (!FormatHelpers.IsNullOrEmpty(context.GetInput("localfile"))) {
                FormatHelpers.WriteFile(context, data, context.GetInput("localfile"));
            }
            // size reports the character length of the response string. This can differ from
            // data.Length when the charset uses more than one byte per character.
            context.SetOutput("size", "" + response.Length);
            context.SetOutput("format", context.GetInput("format"));
            context.SetOutput("localfile", context.GetInput("localfile"));
            context.SetOutput("success", "true");
            context.PushItem("Document exported", null);
        }

        public string Describe() {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info desc='Export a document in a specific format.'>");
            builder.AppendLine(ConnectorBase.StandardInput1);
            builder.AppendLine(ConnectorBase.StandardInput2);
            builder.AppendLine(ConnectorBase.StandardInput3);
            builder.AppendLine(ConnectorBase.StandardInput4);
            builder.AppendLine(ConnectorBase.StandardInput5);
            builder.AppendLine("<input name='name'          desc='The name of the document. Required if &apos;id&apos; is not specified.' />");
            builder.AppendLine("<input name='id'            desc='The ID of the document to be exported. This value is returned from call to &apos;googleDocsListDocs&apos; and &apos;googleDocsUpload&apos;. Providing this instead of &apos;name&apos; saves on traffic to the Google server.' />");
            builder.AppendLine("<input name='localfile'     desc='The path where the downloaded file will be stored.' required='true' />");
            builder.AppendLine("<input name='format'        desc='The export format of the downloaded file.' required='true' />");
            builder.AppendLine("<input name='sheet'         desc='The # of the sheet to be exported. This is required when exporting a spreadsheet in &apos;HTML&apos;, &apos;PDF&apos;, &apos;CSV&apos; or &apos;TSV&apos; format. This is a 0-based index.' default='0' />");
            builder.AppendLine("<input name='pdflink'       desc='Link to download a PDF version of the document.' />");
            builder.AppendLine(ConnectorBase.StandardInput6);
            builder.AppendLine("<output name='format'       desc='The format of the downloaded file.' />");
            builder.AppendLine("<output name='localfile'    desc='The path where the downloaded file is stored.' />");
            builder.AppendLine("<output name='size'         desc='The size of the downloaded document.' />");
            builder.AppendLine("<output name='success'      desc='Indication that the operation was successfully completed.'  />");
            builder.AppendLine("</rsb:info>");
            return builder.ToString();
        }
    }
}
