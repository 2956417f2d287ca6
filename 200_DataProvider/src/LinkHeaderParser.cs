/*
 * Splits comma- or semicolon-separated address text such as `"Bob" <b@x>, c@d` into name and value
 * pairs, keeps them in an ItemList tagged by kind, and holds the settings of a WebDAV session that
 * passes transport events on to an optional listener. UpdateLinks replaces every entry of one kind
 * by running a LinkHeaderParser over the text, and FormatLinks joins that kind back into one
 * string. DavSessionHandler keeps lock settings, namespace bindings, property and resource lists,
 * and answers named configuration entries through GetPropertyValue. Its constructor takes the
 * listener from the owner, resets state through Initialize, and then creates the MultiStatusParser
 * that OnDataWritten feeds with response text.
 */
namespace DataProvider {
    internal sealed class LinkHeaderParser {
        /// <summary>
        /// Entries whose IsEnabled() equals kind are removed first, then one RecipientAddress per
        /// parsed token is appended with that kind, so entries of other kinds keep their place and
        /// the new ones go at the end; text with no tokens only removes.
        /// </summary>
        public static void UpdateLinks(ItemList list, string text, int kind) {
            // The walk runs from the end so RemoveAt does not shift entries still to be checked.
            for (int i = list.Count - 1; i >= 0; i--) {
                if (((RecipientAddress)list[i]).IsEnabled() == kind) {
                    list.RemoveAt(i);
                }
            }
            LinkHeaderParser parser = new LinkHeaderParser(text);
            while (parser.MoveNext()) {
                list.Add(new RecipientAddress(parser.GetName(), parser.GetValue(), "", kind));
            }
        }

        /// <summary>
        /// Only entries whose IsEnabled() equals kind are written, in list order, each through
        /// ToDisplayString.
        /// </summary>
        public static string FormatLinks(ItemList list, int kind) {
            TextBuilder2 builder = new TextBuilder2();
            for (int i = 0; i < list.Count; i++) {
                RecipientAddress address = (RecipientAddress)list[i];
                if (address.IsEnabled() == kind) {
                    // The separator is written before an entry only when I() is not 0.
                    if (builder.I() != 0) {
                        builder.byu(", ");
                    }
                    builder.byu(address.ToDisplayString());
                }
            }
            return builder.d();
        }

        /// <summary>
        /// Parse state kept across MoveNext calls: 0 skips separators and blanks before a token, 1
        /// reads a bare address or a display name, 2 reads the address that follows a name and
        /// starts at '&lt;'.
        /// </summary>
        private int state = 0;
        private int position = 0;
        private int length = 0;
        private char[] chars = null;
        private string value = "";
        private string name = "";
        internal LinkHeaderParser(string text) { chars = text.ToCharArray(); length = chars.Length; }

        /// <summary>
        /// Advances to the next token and returns false once the text is used up. Blanks are
        /// skipped, but end only moves past non-blank characters, so leading and trailing blanks
        /// fall outside start..end while inner ones stay. Example: for `"Bob" &lt;b@x&gt;, c@d` the
        /// first call yields name Bob and value b@x, the second an empty name and value c@d, the
        /// third false.
        /// </summary>
        public bool MoveNext() {
            if (position == length) {
                return false;
            }
            // Both results are cleared so a token without a display name reports "".
            this.name = value = "";
            int start = position;
            int end = position;
            bool inQuotes = false;
            while (position < length) {
                char ch = chars[position++];
                if (char.IsWhiteSpace(ch)) {
                    continue;
                }
                if (state == 0) {
                    if (ch == ',' || ch == ';') {
                        continue;
                    }
                    // The token starts at the character just read, not at the loop entry, because
                    // skipped blanks and separators come before it.
                    start = position - 1;
                    state = 1;
                }
                if (state == 1) {
                    // A '<' outside quotes after some text ends the display name; end > start
                    // fails when '<' is the token's first character, so `<a@b>` alone stays a bare
                    // address whose brackets are stripped later.
                    if (ch == '<' && end > start && !inQuotes) {
                        // One pair of surrounding double quotes is removed from the name; inner
                        // quotes remain.
                        if (chars[start] == '"') {
                            start++;
                        }
                        if (chars[end - 1] == '"') {
                            end--;
                        }
                        this.name = new string(chars, start, end - start);
                        // The address span now starts at the '<' itself, which is stripped when
                        // the value is cut.
                        start = position - 1;
                        state = 2;
                    }
                    else {
                        if (ch == '"') {
                            inQuotes = !inQuotes;
                        }
                        // A comma ends the token only outside quotes, a semicolon ends it
                        // anywhere; the separator is left out because end still points before it.
                        if ((!inQuotes && ch == ',') || ch == ';') {
                            if (chars[start] == '<') {
                                start++;
                            }
                            if (chars[end - 1] == '>') {
                                end--;
                            }
                            value = new string(chars, start, end - start);
                            state = 0;
                            return true;
                        }
                        // Inside quotes a backslash also consumes the next character, so an
                        // escaped quote or comma neither toggles quoting nor ends the token.
                        if (ch == '\\' && inQuotes && position < length) {
                            position++;
                        }
                    }
                    end = position;
                }
                else if (state == 2) {
                    // After a name the address runs to the next comma or semicolon; quotes are not
                    // tracked in this state.
                    if (ch == ',' || ch == ';') {
                        if (chars[start] == '<') {
                            start++;
                        }
                        if (chars[end - 1] == '>') {
                            end--;
                        }
                        value = new string(chars, start, end - start);
                        state = 0;
                        return true;
                    }
                    end = position;
                }
            }
            // Text reaching the end without a separator forms the last token; if no token began,
            // start still equals end and the call returns false. Only angle brackets are stripped
            // here, so a quoted bare token keeps its quotes.
            if (start != end) {
                if (chars[start] == '<') {
                    start++;
                }
                if (chars[end - 1] == '>') {
                    end--;
                }
                value = new string(chars, start, end - start);
            }
            return start != end;
        }

        public string GetValue() { string result = value; return result; }
        public string GetName() { string result = this.name; return result; }
    }

    /// <summary>
    /// Holds WebDAV request settings and result lists on top of DnsHttpTransportBase, and passes
    /// each overridden event to the IDavListener when the owner supplied one.
    /// </summary>
    internal sealed class DavSessionHandler : DnsHttpTransportBase {
        private string displayName = "";
        private string secondaryName = "";
        private string scope = "";
        private string owner = "";
        /// <summary>
        /// The constructor runs ResetState through Initialize, which sets this to "".
        /// </summary>
        private string lockType = "write";
        private string token = "";
        private string timeout = "";
        public bool isActive = false;
        private int depth = 0;
        private int requestMode = 0;
        private MultiStatusParser statusParser = null;
        /// <summary>
        /// GetNamespaces hands out this same list, so changes made through it are seen by
        /// AddDavNamespace and GetNamespacePrefix.
        /// </summary>
        protected internal ItemList namespaces = new ItemList();

        private ItemList properties = new ItemList(); // WebDavProperty items
        private ItemList resources = new ItemList(); // WebDavLock items, one per resource
        public StringList queryProperties = new StringList(); // Property names in the current resource

        /// <summary>
        /// -1 means no limit for AddResource, 0 or any other negative value keeps every resource
        /// out of the list, and a positive value caps its size.
        /// </summary>
        private int maxResources = -1; // MaxResources value
        private bool propFindMode = false;
        protected internal string currentLock = "";

        private string path = "";
        private string location = "";
        private IDavListener listener = null; // Handle to Callback Interface

        /// <summary>
        /// An ArchiveException from Initialize is swallowed so construction still completes;
        /// statusParser is created last, after the reset.
        /// </summary>
        public DavSessionHandler(object owner, object context) : base(owner, context) {
            if (owner is IDavListener) {
                listener = (IDavListener)owner;
            }
            try {
                this.Initialize();
            }
            catch (ArchiveException) {
            }
            pY(0L);
            statusParser = new MultiStatusParser(this, context);
        }

        public override void Dispose(bool disposing) {
            if (statusParser != null) {
                statusParser.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void SetDisplayName(string value) {
            displayName = StringHelper.B(value);
        }

        public override string GetDisplayName() {
            string result = displayName;
            return result;
        }

        public void SetDepth(int value) {
            depth = value;
        }

        public override string GetPath() {
            string result = path;
            return result;
        }

        public override void SetPath(string value) {
            path = StringHelper.C(value);
        }

        public override string GetLocation() {
            string result = location;
            return result;
        }

        public override void SetLocation(string value) {
            location = StringHelper.C(value);
        }

        public override string GetLockToken() {
            string result = currentLock;
            return result;
        }

        public override void SetLockToken(string value) {
            // The write is serialized with other code that locks the same P object.
            lock (((ByteConstants)this).P) {
                currentLock = StringHelper.C(value);
            }
        }

        /// <summary>
        /// The stored token is cleared only after the base call returns normally and only when a
        /// stream was passed.
        /// </summary>
        public override void UnlockResource(StreamWrapper stream) {
            base.UnlockResource(stream);
            if (stream != null) {
                currentLock = "";
            }
        }

        public override void RemoveLockResource(StreamWrapper stream) {
            base.RemoveLockResource(stream);
            // Here clearing depends on the inherited eoh field, not on the argument.
            if (eoh != null) {
                currentLock = "";
            }
        }

        /// <summary>
        /// These lock setters store "" in place of null.
        /// </summary>
        public void SetScope(string value) {
            scope = value != null ? value : "";
        }

        public void SetOwner(string value) {
            owner = value != null ? value : "";
        }

        public void SetType(string value) {
            lockType = value != null ? value : "";
        }

        public void SetToken(string value) {
            token = value != null ? value : "";
        }

        /// <summary>
        /// Builds the WebDAV Timeout header form: 0 gives "", -1 gives "Infinite", 300 gives
        /// "Second-300".
        /// </summary>
        public void SetTimeout(int seconds) {
            timeout = seconds == 0 ? "" : seconds == -1 ? "Infinite" : "Second-" + seconds;
        }

        /// <summary>
        /// Indexed by operation: 0 maps to "", 1 to "set", 2 to "remove".
        /// </summary>
        private static string[] propertyOperations = new string[] { "", "set", "remove" };

        public ItemList GetNamespaces() {
            ItemList result = namespaces;
            return result;
        }

        /// <summary>
        /// The binding is added only when no existing binding's s() equals "DAV:", so repeated
        /// calls add it at most once.
        /// </summary>
        protected internal void AddDavNamespace() {
            for (int i = 0; i < namespaces.Count; i++) {
                NameValuePair2 binding = (NameValuePair2)namespaces[i];
                if ("DAV:".Equals(binding.s())) {
                    return;
                }
            }
            namespaces.Add(new NameValuePair2("DAV:", "xmlns"));
        }

        public WebDavProperty GetProperty(int index) {
            EnsureProperty(index);
            WebDavProperty result = (WebDavProperty)properties[index];
            return result;
        }

        /// <summary>
        /// Throws ArchiveException 202 for an index outside 0..Count-1 and puts a new object into a
        /// null slot so the entry read next is not null.
        /// </summary>
        internal void EnsureProperty(int index) {
            if (!(index >= 0 && index < properties.Count)) {
                throw new ArchiveException(202, "Invalid DAVPropertyIndex.");
            }

            if (properties[index] == null) {
                properties.SetAt(new WebDavLock(), index);
            }
        }

        internal void ClearProperties() {
            properties.Clear();
        }

        public int PropertyCount() {
            int result = properties.Count;
            return result;
        }

        /// <summary>
        /// Growing appends fresh WebDavProperty objects, so from 3 entries a count of 5 adds two;
        /// an equal or smaller count goes to Resize.
        /// </summary>
        internal void ResizeProperties(int count) // Expand properties as needed.
        {
            if (count > properties.Count) {
                for (int i = properties.Count; i < count; i++) {
                    properties.Add(new WebDavProperty());
                }
            }
            else {
                properties.Resize(count);
            }
        }

        /// <summary>
        /// The same range check and null filling as EnsureProperty, for the resource list.
        /// </summary>
        private void EnsureResource(int index) {
            if (!(index >= 0 && index < this.ResourceCount())) {
                throw new ArchiveException(202, "Invalid DAVResourceIndex.");
            }

            if (resources[index] == null) {
                resources.SetAt(new WebDavLock(), index);
            }
        }

        public int ResourceCount() {
            int result = resources.Count;
            return result;
        }

        /// <summary>
        /// When IsBareKey() is false the entry's value is stored and "" returned; when true the
        /// current value comes back as text. Keys not handled here go to the base class.
        /// </summary>
        protected internal override string GetPropertyValue(ConfigEntry entry) {
            string result;
            if (entry.KeyIs("MaxResources")) {
                if (!entry.IsBareKey()) {
                    this.maxResources = entry.GetInt();
                    result = "";
                }
                else {
                    result = "" + this.maxResources;
                }
            }
            else if (entry.KeyIs("IsDir") && entry.IsBareKey()) {
                int index = entry.ParseIndex();
                EnsureResource(index);
                result = "" + ((WebDavLock)resources[index]).IsEnabled();
            }
            else if (entry.KeyIs("QueryPropertyNames")) {
                if (!entry.IsBareKey()) {
                    queryProperties.Clear();
                    // Previous names are dropped, then each piece yJ returns for the raw value and
                    // "," becomes one query name, in order.
                    string[] names = StringHelper.yJ(entry.GetRawValue(), ",", true);
                    for (int i = 0; i < names.Length; i++) {
                        queryProperties.Add(names[i]);
                    }
                    result = "";
                }
                else {
                    // Names are joined with "," and no spaces, so a and b give "a,b" and an empty
                    // list gives "".
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    if (queryProperties.Count() > 0) {
                        builder.Append(queryProperties.GetItem(0));
                        for (int i = 1; i < queryProperties.Count(); i++) {
                            builder.Append(",");
                            builder.Append(queryProperties.GetItem(i));
                        }
                    }
                    result = builder.ToString();
                }
            }
            else {
                result = base.GetPropertyValue(entry);
            }
            return result;
        }

        public override void Initialize() {
            ResetState();
        }

        /// <summary>
        /// Runs base.SM() first, then clears lock settings, depth, the PROPFIND flag, properties,
        /// namespaces and query names; resources, maxResources, path and location are kept.
        /// </summary>
        protected internal void ResetState() {
            base.SM();
            displayName = secondaryName = scope = owner = lockType = token = timeout = "";
            currentLock = "";
            depth = 0;
            propFindMode = false;
            properties.Clear();
            namespaces.Clear();
            queryProperties.Clear();
        }

        /// <summary>
        /// The last binding whose s() is "DAV:" with a non-empty B() other than "xmlns" gives B()
        /// plus ":", for example "D:"; with no such binding the result is "".
        /// </summary>
        protected internal string GetNamespacePrefix() {
            string prefix = "";
            for (int i = 0; i < namespaces.Count; i++) {
                NameValuePair2 binding = (NameValuePair2)namespaces[i];
                if (binding.s().Equals("DAV:") && binding.B().Length > 0 && !binding.B().Equals("xmlns")) {
                    prefix = ((NameValuePair2)namespaces[i]).B() + ":";
                }
            }
            return prefix;
        }

        /// <summary>
        /// Data is passed on only when a listener exists, and only then can response text reach
        /// statusParser.
        /// </summary>
        public override void OnDataWritten(int index, long offset, byte[] data) {
            if (listener != null) {
                listener.Rk(index, offset, eoj[index].x(offset), data);
                try {
                    // Body text goes to the status parser only for index 1, requestMode 1 and a
                    // GH(ms()) value starting with "2", compared ordinally.
                    if (index == 1 && requestMode == 1 && GH(ms()).StartsWith("2", System.StringComparison.Ordinal)) {
                        try {
                            string text = StringHelper.rO(data);
                            statusParser.AppendText(text);
                        }
                        catch (ArchiveException error) {
                            cM(error);
                        }
                    }
                }
                catch (ArchiveException) {
                }
            }
        }

        /// <summary>
        /// The detail argument is not passed on.
        /// </summary>
        public override void OnItemMoved(string status, int count, string reason, string detail) {
            if (listener != null) {
                listener.hh(status, count, reason);
            }
        }

        public override void OnDepthChanged(int index, string value) {
            if (listener != null) {
                listener.JR(index, value);
            }
        }

        public override void OnLinkChanged(int index, string value) {
            // The base handler runs whether or not a listener is set.
            base.OnLinkChanged(index, value);
            if (listener != null) {
                listener.JV(index, value);
            }
        }

        public override void OnRename(string errorType, string details) {
            // Skipped while ekk is set, as in OnLockCreated.
            if (listener != null && ekk == null) {
                listener.Jw(errorType, details);
            }
        }

        public override void OnFlagsChanged(string property, bool[] flags) {
            if (listener != null) {
                listener.JQ(property, flags);
            }
        }

        public override void OnEntryAdded(string name, int type, string status) {
            if (listener != null) {
                listener.hX(name, type, status);
            }
        }

        public override void OnEntryRemoved(int index, string name, string status) {
            if (listener != null) {
                listener.ha(index, name, status);
            }
        }

        public override void OnCountChanged(int count) {
            if (listener != null) {
                listener.bDD(count);
            }
        }

        public override void OnSizeChanged(int size) {
            if (listener != null) {
                listener.bDR(size);
            }
        }

        public override void OnValueChanged(int index, string value) {
            if (listener != null) {
                listener.JX(index, value);
            }
        }

        public override void OnLockCreated(string first, string second, string third, string fourth, string fifth, bool flag) {
            if (listener != null && ekk == null) {
                listener.bQ(first, second, third, fourth, fifth, flag);
            }
        }

        public void OnPropertyNotify(string name, string value) {
            if (listener != null) {
                listener.Jh(name, value);
            }
        }

        /// <summary>
        /// The resource is stored only when maxResources is -1 or a positive limit not yet reached;
        /// with a limit of 2 the third call stores nothing. The listener is told about every call,
        /// without the flag.
        /// </summary>
        public void AddResource(string first, string second, string third, string fourth, string fifth, string sixth, bool flag) {
            if (this.maxResources == -1 || (this.maxResources > 0 && resources.Count < this.maxResources)) {
                WebDavLock resource = new WebDavLock(first, second, third, fourth, fifth, sixth, flag);
                resources.Add(resource);
            }

            if (listener != null) {
                listener.bh(first, second, third, fourth, fifth, sixth);
            }
        }
    }
}
