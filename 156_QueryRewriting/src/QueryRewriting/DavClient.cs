/*
 * Issues WebDAV-style requests such as LOCK, UNLOCK, MKCOL, COPY, MOVE, DELETE, PROPFIND,
 * PROPPATCH and HEAD, plus plain get, put and post transfers, on top of its base connection.
 * Headers and XML bodies are built from its own fields. Each operation calls PrepareRequest,
 * builds its header text from CreateRequestBuffer, hands the target and method name to the base,
 * sends with base.dnd, and resets the method and body in a finally block. Lock fields, the
 * namespace list and the property list are shared by the body builders and the response side:
 * SendXmlRequest empties properties and namespaces, and 2xx body chunks in OnDataReceived go to
 * the ResponseHandler while parseState is 1. Most connection events are also forwarded to an
 * optional IRecordWriter2.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace QueryRewriting {
    internal sealed class DavClient : IProviderConnection {
        private               string requestHeader = "";
        private               string copyBody = "";
        /// <summary>
        /// Lock fills this from the server's response, and it is sent back in the If header by Lock
        /// and CopyOrMove and in the Lock-Token header by Unlock. An empty token makes Lock send a
        /// lockinfo body instead of an If header.
        /// </summary>
        private               string lockToken = "";
        private               string lockScope = "";
        /// <summary>
        /// ResetState assigns "" here, and the constructor calls Reset, so this "write" survives
        /// only if Reset throws before that assignment.
        /// </summary>
        private               string lockType = "write";
        private               string lockOwner = "";
        /// <summary>
        /// Holds header text rather than seconds: "", "Infinite" or "Second-n", as written by
        /// SetLockTimeout or copied from a Lock response.
        /// </summary>
        private               string lockTimeout = "";
        public                bool PropFindActive = false;
        /// <summary>
        /// Depth code read by WriteDepthHeader: 1, 2 and 3 send Depth 0, 1 and infinity; any other
        /// value sends no Depth header.
        /// </summary>
        private               int depth = 0;
        /// <summary>
        /// Set to 1 only while SendXmlRequest's send runs. OnDataReceived passes body chunks to the
        /// ResponseHandler only in that state.
        /// </summary>
        private               int parseState = 0;
        private               ResponseHandler responseHandler = null;
        protected internal    ObjectList2 Namespaces = new ObjectList2();
        private               DavXmlReader xmlReader = null;
        private               ObjectList2 properties = new ObjectList2();
        private               ObjectList2 resources = new ObjectList2();
        public                StringList3 RequestedProperties = new StringList3();
        /// <summary>
        /// Cap on stored resources in AddResource: -1 means unlimited, 0 stores none, and n &gt; 0
        /// stores at most n.
        /// </summary>
        private               int maxResources = -1;
        /// <summary>
        /// Text of the offset from the most recent AddResource call, updated even when the cap
        /// keeps the resource out of the list.
        /// </summary>
        private               string dirListContentLength = "";
        private               bool overwrite = false;
        protected internal    string ResourcePath = "";
        protected internal    byte[] RequestBody = CryptoSettings.a;
        private               string acceptHeader = "";
        private               string contentLanguage = "";
        private               IRecordWriter2 recordWriter = null;

        //////////////////////////////////////////////////////////////////
        //
        // Constructor
        //

        public DavClient(object z, object ap) : base(z, ap) {
            // Only a z that implements IRecordWriter2 is kept. Otherwise every forwarding handler
            // below does nothing.
            if (z is IRecordWriter2) {
                recordWriter = (IRecordWriter2)z;
            }
            // A PgpException from Reset is swallowed so construction still creates the handler and
            // reader below.
            try {
                Reset();
            }
            catch (PgpException) {
            }
            // RX is the same setter the TransferredDataLimit property writes, so the limit starts
            // at 0 here.
            RX(0L);
            responseHandler = new ResponseHandler(this, ap);
            xmlReader = new DavXmlReader(z, ap);
        }

        //////////////////////////////////////////////////////////////////
        //
        // Methods defined by DavClient
        //

        public override void Dispose(bool disposing) {
            if (responseHandler != null) {
                responseHandler.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void SetRequestHeader(string value) {
            // Every CreateRequestBuffer call starts from this text, so whatever is stored here
            // goes out with each request built in this class.
            requestHeader = StringHelper2.J(value);
        }

        public override string GetRequestHeader() {
            return requestHeader;
        }

        public void SetDepth(int z) {
            depth = z;
        }

        public int GetDepth() {
            return depth;
        }

        /// <summary>
        /// Maps the depth code to a header. For example, SetDepth(2) writes "Depth: 1\r\n", and
        /// depth 0, negative values or values above 3 write nothing.
        /// </summary>
        private void WriteDepthHeader(HeaderWriter ap) {
            switch (depth) {
                case 1: {
                    ap.dCL("Depth: 0\r\n");
                    break;
                }
                case 2: {
                    ap.dCL("Depth: 1\r\n");
                    break;
                }
                case 3: {
                    ap.dCL("Depth: infinity\r\n");
                    break;
                }
            }
        }

        public override string GetAcceptHeader() {
            return acceptHeader;
        }

        public override void SetAcceptHeader(string value) {
            acceptHeader = StringHelper2.H(value);
        }

        public override string GetContentLanguage() {
            return contentLanguage;
        }

        public override void SetContentLanguage(string value) {
            contentLanguage = StringHelper2.H(value);
        }

        public override string GetResourcePath() {
            return ResourcePath;
        }

        public override void SetResourcePath(string value) {
            // The assignment is done while holding the lock on x.
            lock (((CryptoSettings)this).x) {
                ResourcePath = StringHelper2.H(value);
            }
        }

        public byte[] GetRequestBody() {
            return RequestBody;
        }

        public void SetRequestBody(byte[] value) {
            RequestBody = value;
        }

        public override void OnRequestStarting(CmsContent content) {
            base.OnRequestStarting(content);
            // A non-null content clears the path, so a path set for one request is not reused by
            // the next request that starts with content.
            if (content != null) {
                ResourcePath = "";
            }
        }

        public override void OnRequestFinished(CmsContent content) {
            base.OnRequestFinished(content);
            // The path is cleared at the end of a request only when B is non-null.
            if (B != null) {
                ResourcePath = "";
            }
        }

        public void SetLockToken(string value) {
            // Null is stored as "", so the Length checks in Lock, Unlock and CopyOrMove never meet
            // a null.
            lockToken = value != null ? value : "";
        }

        public string GetLockToken() {
            return lockToken;
        }

        public void SetLockScope(string value) {
            lockScope = value != null ? value : "";
        }

        public string GetLockScope() {
            return lockScope;
        }

        public void SetLockType(string value) {
            lockType = value != null ? value : "";
        }

        public string GetLockType() {
            return lockType;
        }

        public void SetLockOwner(string value) {
            lockOwner = value != null ? value : "";
        }

        public string GetLockOwner() {
            return lockOwner;
        }

        public void SetLockTimeout(int z) {
            // Converts seconds to header text: 0 gives "", -1 gives "Infinite", and 300 gives
            // "Second-300".
            lockTimeout = z == 0 ? "" : z == -1 ? "Infinite" : "Second-" + z;
        }

        /// <summary>
        /// Reverses SetLockTimeout, ignoring case. "Second-3600" gives 3600 and "Infinite" gives
        /// -1. Anything else, including "", gives 0. A non-numeric tail after "second-" makes
        /// long.Parse throw.
        /// </summary>
        public int GetLockTimeoutSeconds() {
            int ap;
            if (lockTimeout.ToLower(CultureInfo.InvariantCulture).StartsWith("second-", StringComparison.Ordinal)) {
                ap = (int)long.Parse(StringHelper2.Gb(lockTimeout, "second-".Length));
            }
            else if (lockTimeout.ToLower(CultureInfo.InvariantCulture).Equals("infinite")) {
                ap = -1;
            }
            else {
                ap = 0;
            }
            return ap;
        }

        public ObjectList2 GetNamespaces() {
            return Namespaces;
        }

        /// <summary>
        /// Scans for an entry whose p() is "DAV:" and adds ("DAV:", "xmlns") only when none exists,
        /// so repeated calls add at most one entry.
        /// </summary>
        protected internal void EnsureDavNamespace() {
            int ap = 0;
            while (ap < Namespaces.Count) {
                XmlElementNode ky = (XmlElementNode)Namespaces[ap];
                if ("DAV:".Equals(ky.p())) {
                    return;
                }
                ap++;
            }
            Namespaces.Add(new XmlElementNode("DAV:", "xmlns"));
        }

        /// <summary>
        /// Each entry's ToString() is preceded by a space so that callers can paste the result
        /// straight into a root start tag. Calling EnsureDavNamespace here adds the DAV entry to
        /// Namespaces as a side effect.
        /// </summary>
        protected internal string BuildNamespaceDeclarations() {
            HeaderWriter ap = new HeaderWriter();
            EnsureDavNamespace();
            // Loop through the namespaces.
            try {
                for (int i = 0; i < Namespaces.Count; i++) {
                    XmlElementNode uw = (XmlElementNode)Namespaces[i];
                    ap.dCL(" " + uw.ToString());
                }
            }
            catch (PgpException) {
            }
            return ap.W();
        }

        public DavProperty GetProperty(int index) {
            // Throws PgpException 202 for an index outside 0..Count-1 and fills a null slot before
            // the cast.
            EnsurePropertyAt(index);
            return (DavProperty)properties[index];
        }

        internal void EnsurePropertyAt(int index) {
            if (index < 0 || index >= properties.Count) {
                throw new PgpException(202, "Invalid DAVPropertyIndex.");
            }
            if (properties[index] == null) {
                properties.I(new LockEntry(), index);
            }
        }

        internal void ClearProperties() {
            properties.Clear();
        }

        public ObjectList2 GetProperties() {
            return properties;
        }

        public int PropertyCount() {
            return properties.Count;
        }

        /// <summary>
        /// Shrinking or keeping the size calls N(z). Growing appends default DavProperty objects
        /// until Count equals z.
        /// </summary>
        internal void ResizeProperties(int z) {
            if (z <= properties.Count) {
                properties.N(z);
            }
            else {
                int ap = properties.Count;
                while (ap < z) {
                    properties.Add(new DavProperty());
                    ap++;
                }
            }
        }

        /// <summary>
        /// Same bounds rule as EnsurePropertyAt, reporting error 202 with the resource message.
        /// </summary>
        private void EnsureResourceAt(int z) {
            if (z < 0 || z >= ResourceCount()) {
                throw new PgpException(202, "Invalid DAVResourceIndex.");
            }
            if (resources[z] == null) {
                resources.I(new LockEntry(), z);
            }
        }

        public ObjectList2 GetResources() {
            return resources;
        }

        public int ResourceCount() {
            return resources.Count;
        }

        /// <summary>
        /// Named-property dispatch: config.U tests the name and config.k selects the read side. A
        /// name not handled here is passed to base.dji.
        /// </summary>
        protected internal override string dji(ConfigReader config) {
            // Reading returns the cap as text; writing stores config.l() unchanged.
            if (config.U("MaxResources")) {
                if (config.k()) {
                    return String.Concat(maxResources);
                }
                else {
                    maxResources = config.l();
                    return "";
                }
            }
            // Read-only. Writing IsDir matches none of the later names either, so it reaches
            // base.dji.
            if (config.U("IsDir") && config.k()) {
                int z = config.S();
                EnsureResourceAt(z);
                return String.Concat(((LockEntry)resources[z]).IsExclusive());
            }
            if (config.U("QueryPropertyNames")) {
                // Writing replaces the list. For example, "a,b" is split on commas and stores a
                // and b, and reading it back joins them as "a,b".
                if (!config.k()) {
                    RequestedProperties.t();
                    string[] names = StringHelper2.U(config.m(), ",", true);
                    for (int i = 0; i < names.Length; i++) {
                        RequestedProperties.F(names[i]);
                    }
                    return "";
                }
                else {
                    StringBuilder ap = new StringBuilder();
                    if (RequestedProperties.X() > 0) {
                        ap.Append(RequestedProperties.c(0));
                        for (int i = 1; i < RequestedProperties.X(); i++) {
                            ap.Append(",");
                            ap.Append(RequestedProperties.c(i));
                        }
                    }
                    return ap.ToString();
                }
            }
            // These X properties read the xmlReader that Query fills. An index outside 0..nA()-1
            // returns "" instead of throwing.
            if (config.U("XChildCount")) {
                if (config.k()) {
                    return String.Concat(xmlReader.nA());
                }
            }
            else if (config.U("XChildName")) {
                if (config.k()) {
                    int index = config.S();
                    if ((index >= 0) && (index < xmlReader.nA())) {
                        return ((JsonNode)xmlReader.YI()[index]).A();
                    }
                }
            }
            else if (config.U("XChildXText")) {
                if (config.k()) {
                    int index = config.S();
                    if ((index >= 0) && (index < xmlReader.nA())) {
                        return ((JsonNode)xmlReader.YI()[index]).W();
                    }
                }
            }
            else if (config.U("XElement")) {
                if (config.k()) {
                    return xmlReader.Yz();
                }
            }
            else if (config.U("XParent")) {
                if (config.k()) {
                    return xmlReader.nU();
                }
            }
            else if (config.U("XPath")) {
                if (config.k()) {
                    return xmlReader.nH();
                }
                // XPath is the only X property with a write side: the value goes to xmlReader.qR
                // and the method then returns "".
                xmlReader.qR(config.J());
            }
            else if (config.U("XSubTree")) {
                if (config.k()) {
                    return xmlReader.YJ();
                }
            }
            else if (config.U("XText")) {
                if (config.k()) {
                    return xmlReader.nW();
                }
            }
            else if (config.U("TransferredDataLimit")) {
                if (config.k()) {
                    return String.Concat(IA());
                }
                // Writes the limit through RX, the same setter the constructor calls with 0.
                RX(config.H());
            }
            else if (config.U("DirListContentLength") && config.k()) {
                return dirListContentLength;
            }
            else {
                return base.dji(config);
            }
            // Reached when a recognised name is written but has no write action, such as XText. It
            // returns "" without consulting the base.
            return "";
        }

        /// <summary>
        /// Returns the first index whose local name matches through StringHelper2.GM, or -1.
        /// </summary>
        public int IndexOfProperty(string findName) {
            for (int i = 0; i < properties.Count; i++) {
                if (StringHelper2.GM(findName, GetProperty(i).GetLocalName())) {
                    return i;
                }
            }
            return -1;
        }

        public int FindEmptyPropertySlot() {
            for (int i = 0; i < properties.Count; i++) {
                if (StringHelper2.GM("", GetProperty(i).GetLocalName())) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// An existing name is updated in place. Otherwise the method tries a slot found by
        /// FindEmptyPropertySlot whose data is also empty. Failing that, it appends a new property
        /// in the "DAV:" namespace.
        /// </summary>
        public void SetProperty(string name, string value) {
            int index = IndexOfProperty(name);
            if (index == -1) {
                for (int i = 0; i < properties.Count; i++) {
                    i = FindEmptyPropertySlot();
                    if (i == -1) {
                        break;
                    }
                    if (GetProperty(i).GetData().Equals("")) {
                        index = i;
                        break;
                    }
                }
            }
            if (index == -1) {
                properties.Add(new DavProperty("DAV:", name, 0, "", value, ""));
            }
            else {
                GetProperty(index).SetLocalName(name);
                GetProperty(index).SetData(value);
            }
        }

        public void AddNamespace(string name, string value) {
            Namespaces.Add(new XmlElementNode(value, name));
        }

        /// <summary>
        /// Uses exact Equals, unlike IndexOfProperty, and throws PgpException 472 when no property
        /// has this name.
        /// </summary>
        public string GetPropertyValue(string name) {
            for (int i = 0; i < properties.Count; i++) {
                if (GetProperty(i).GetLocalName().Equals(name)) {
                    return GetProperty(i).GetData();
                }
            }
            throw new PgpException(472, "No such property: " + name + ".");
        }

        /**
         * Initializes this class.
         */
        public override void Reset() {
            ResetState();
        }

        /**
         * Resets this class' state.
         */
        protected internal void ResetState() {
            // base.BC and djf(60) run first. The lock fields, path, depth, properties, namespaces
            // and requested names are then emptied. Resources, maxResources, acceptHeader,
            // contentLanguage and RequestBody are left as they are.
            base.BC();
            djf(60);
            requestHeader = copyBody = lockToken = lockScope = lockType = lockOwner = lockTimeout = "";
            ResourcePath = "";
            depth = 0;
            overwrite = false;
            properties.Clear();
            Namespaces.Clear();
            RequestedProperties.t();
            dirListContentLength = "";
        }

        /// <summary>
        /// With an empty token this asks for a new lock and sends a lockinfo body. With a token it
        /// sends only the If header. The fields are then refreshed from the response.
        /// </summary>
        public void Lock(string name) {
            HeaderWriter ap = CreateRequestBuffer();
            WriteDepthHeader(ap);
            if (lockTimeout.Length > 0) {
                ap.dCL("Timeout: ").dCL(lockTimeout).dCL("\r\n");
            }
            if (lockToken.Length > 0) {
                ap.dCL("If: (<").dCL(lockToken).dCL(">)\r\n");
            }
            // As in every operation here, the header text is handed to the base only after
            // PrepareRequest has run.
            PrepareRequest();
            base.Nd(name);
            Rg("LOCK");
            base.SetRequestHeader(ap.W());
            if (lockToken.Length == 0) {
                NA(StringHelper2.al(BuildLockInfo()));
            }
            try {
                base.dnd(2);
            }
            finally {
                Rg("");
                NA(CryptoSettings.a);
            }
            // Only "200" or "201" from Nb(ID()) is treated as success. Any other value throws
            // PgpException 9999 with ID() in the message.
            if (Nb(ID()).Equals("200") || Nb(ID()).Equals("201")) {
                DavXmlReader reader = new DavXmlReader(null, ((CryptoSettings)this).x);
                reader.W(Ascii.V(IK()), true);
                // Each lock field is overwritten from the response, and a missing element sets it
                // to "". A later Unlock or CopyOrMove therefore uses the server's values.
                if (reader.qh("/prop/lockdiscovery/activelock/locktype/[1]")) {
                    reader.qR("/prop/lockdiscovery/activelock/locktype/[1]");
                    lockType = reader.nk();
                }
                else {
                    lockType = "";
                }
                if (reader.qh("/prop/lockdiscovery/activelock/lockscope/[1]")) {
                    reader.qR("/prop/lockdiscovery/activelock/lockscope/[1]");
                    lockScope = reader.nk();
                }
                else {
                    lockScope = "";
                }
                if (reader.qh("/prop/lockdiscovery/activelock/owner/href")) {
                    reader.qR("/prop/lockdiscovery/activelock/owner/href");
                    lockOwner = reader.nW();
                }
                else {
                    lockOwner = "";
                }
                if (reader.qh("/prop/lockdiscovery/activelock/timeout")) {
                    reader.qR("/prop/lockdiscovery/activelock/timeout");
                    lockTimeout = reader.nW();
                }
                else {
                    lockTimeout = "";
                }
                // A success response without a lock token throws 476, leaving the token from
                // before the call.
                if (reader.qh("/prop/lockdiscovery/activelock/locktoken/href")) {
                    reader.qR("/prop/lockdiscovery/activelock/locktoken/href");
                    lockToken = reader.nW();
                }
                else {
                    throw new PgpException(476, "Server did not return a locktoken value.");
                }
            }
            else {
                throw new PgpException(9999, "Unknown server response: " + ID() + ".");
            }
        }

        public void Unlock(string name) {
            HeaderWriter ap = CreateRequestBuffer();
            // The token is not cleared after the send, so it stays set for later requests.
            if (lockToken.Length > 0) {
                ap.dCL("Lock-Token: <").dCL(lockToken).dCL(">\r\n");
            }
            PrepareRequest();
            base.SetRequestHeader(ap.W());
            base.Nd(name);
            Rg("UNLOCK");
            try {
                base.dnd(2);
            }
            finally {
                Rg("");
            }
        }

        public void MakeCollection(string name) {
            PrepareRequest();
            base.SetRequestHeader(CreateRequestBuffer().W());
            base.Nd(name);
            Rg("MKCOL");
            try {
                base.dnd(2);
            }
            finally {
                Rg("");
            }
            // A "207" result is turned into PgpException 471. The same check appears in Delete and
            // CopyOrMove.
            if (Nb(ID()).Equals("207")) {
                throw new PgpException(471, "Server error: " + ID());
            }
        }

        public void Get(string name) {
            try {
                PrepareRequest();
                // The path is set on the base only for this send and is set back to "" in finally.
                base.SetResourcePath(ResourcePath);
                base.SetRequestHeader(CreateRequestBuffer().W());
                base.Nd(name);
                base.dnd(1);
                // IK() is stored in RequestBody, so a later Put or Post without SetRequestBody
                // sends it.
                RequestBody = IK();
            }
            finally {
                base.SetResourcePath("");
            }
        }

        public void Put(string name) {
            PrepareRequest();
            // Sends RequestBody through base.b rather than dnd. The base body is set back in
            // finally.
            NA(RequestBody);
            base.SetRequestHeader(CreateRequestBuffer().W());
            try {
                base.b(name);
            }
            finally {
                NA(CryptoSettings.a);
            }
        }

        public void Post(string name) {
            try {
                PrepareRequest();
                // The path is handed to p for this send only and is set back to "" in finally,
                // along with the body.
                p(ResourcePath);
                NA(RequestBody);
                base.SetRequestHeader(CreateRequestBuffer().W());
                base.dda(name);
            }
            finally {
                p("");
                NA(CryptoSettings.a);
            }
        }

        public void Copy(string source, string dest) {
            CopyOrMove("COPY", source, dest);
        }

        public void Move(string source, string dest) {
            CopyOrMove("MOVE", source, dest);
        }

        public void Delete(string name) {
            PrepareRequest();
            base.SetRequestHeader(CreateRequestBuffer().W());
            base.Nd(name);
            Rg("DELETE");
            try {
                base.dnd(2);
            }
            finally {
                Rg("");
            }
            if (Nb(ID()).Equals("207")) {
                throw new PgpException(471, "Server error: " + ID());
            }
        }

        public void PropFindPropNames(string name) {
            // The prefix is read before BuildNamespaceDeclarations adds any DAV entry. With
            // ("DAV:", "D") in Namespaces, the elements are D:propfind and D:propname; with no
            // prefixed DAV entry they have no prefix.
            string ap = GetNamespacePrefix();
            string results = "<?xml version=\"1.0\" encoding=\"utf-8\"?><" + ap + "propfind" + BuildNamespaceDeclarations() + "><" + ap + "propname/></" + ap + "propfind>";
            SendXmlRequest(name, "PROPFIND", results);
        }

        public void PropFindProps(string name) {
            SendXmlRequest(name, "PROPFIND", BuildPropFindBody());
        }

        public void PropPatch(string name) {
            SendXmlRequest(name, "PROPPATCH", BuildPropertyUpdateBody());
        }

        public void PropFindAllProps(string name) {
            // The flag and the cleared resource list frame the response parsing. The flag goes
            // back to false only when SendXmlRequest returns normally.
            PropFindActive = true;
            resources.Clear();
            string results = "";
            // With no requested names the body is "". Otherwise it is allprop followed by one
            // empty element per name.
            if (RequestedProperties.X() > 0) {
                HeaderWriter ap = new HeaderWriter();
                ap.dCL("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                string d = GetNamespacePrefix();
                ap.dCL("<" + d + "propfind" + BuildNamespaceDeclarations() + ">").dCL("<" + d + "allprop/>");
                for (int i = 0; i < RequestedProperties.X(); i++) {
                    // Names are inserted verbatim, so a name such as "Z:foo" must carry its own
                    // prefix and a matching declaration.
                    ap.dCL("<").dCL(RequestedProperties.c(i)).dCL("/>");
                }
                ap.dCL("</" + d + "propfind>");
                results = ap.W();
            }
            SendXmlRequest(name, "PROPFIND", results);
            PropFindActive = false;
        }

        /// <summary>
        /// Returns true only for "200" and false for a PgpException with "404". Other failures, or
        /// an empty ID(), are rethrown.
        /// </summary>
        public bool ResourceExists(string name) {
            PrepareRequest();
            base.SetRequestHeader(CreateRequestBuffer().W());
            base.Nd(name);
            Rg("HEAD");
            try {
                base.dnd(3);
            }
            catch (PgpException ex) {
                if (StringHelper2.Ha(ID()) || !Nb(ID()).Equals("404")) {
                    throw ex;
                }
                return false;
            }
            finally {
                Rg("");
            }
            return Nb(ID()).Equals("200");
        }

        /// <summary>
        /// Sends any method with an optional body encoded by Ascii.E. When MN() mentions an XML
        /// type, the response text is loaded into xmlReader for the X properties in dji.
        /// </summary>
        public void Query(string method, string name, string body) {
            try {
                PrepareRequest();
                Rg(method);
                p(ResourcePath);
                base.SetRequestHeader(CreateRequestBuffer().W());
                base.Nd(name);
                if (body.Length > 0) {
                    NA(Ascii.E(body));
                }
                base.dnd(2);
                // The reader is reset before the response type is checked, so a non-XML or empty
                // response leaves no earlier result behind.
                xmlReader.dni();
                if (MN().Contains("text/xml") || MN().Contains("application/xml")) {
                    TextBuilder2 h = new TextBuilder2();
                    h.V(Ascii.V(IK()));
                    // Empty response text returns early; the finally block still resets the path,
                    // method and body.
                    if (h.S() == 0) {
                        return;
                    }
                    xmlReader.qm(true);
                    xmlReader.duf(h.b());
                }
            }
            finally {
                p("");
                Rg("");
                NA(CryptoSettings.a);
            }
        }

        protected internal HeaderWriter CreateRequestBuffer() {
            // Starts from requestHeader and adds Cache-Control: no-cache when MK().V() is
            // non-empty.
            HeaderWriter ap = new HeaderWriter(requestHeader);
            if (this.MK().V().Length > 0) {
                ap.dCL("Cache-Control: no-cache\r\n");
            }
            return ap;
        }

        private void CopyOrMove(string method, string source, string dest) {
            HeaderWriter ap = CreateRequestBuffer();
            // When MO() is true, the destination passes through StringHelper2.Ui before it is
            // written.
            if (MO()) {
                ap.dCL("Destination: ").dCL(StringHelper2.Ui(dest)).dCL("\r\n");
            }
            else {
                ap.dCL("Destination: ").dCL(dest).dCL("\r\n");
            }
            WriteDepthHeader(ap);
            // Overwrite: T is written only when overwrite is true, and ResetState sets it to
            // false.
            if (overwrite) {
                ap.dCL("Overwrite: ").dCL("T").dCL("\r\n");
            }
            if (lockToken.Length > 0) {
                ap.dCL("If: (<").dCL(lockToken).dCL(">)\r\n");
            }
            if (copyBody.Length > 0) {
                NA(StringHelper2.al(copyBody));
            }
            PrepareRequest();
            Rg(method);
            base.Nd(source);
            base.SetRequestHeader(ap.W());
            try {
                base.dnd(2);
            }
            finally {
                Rg("");
            }
            if (Nb(ID()).Equals("207")) {
                throw new PgpException(471, "Server error: " + ID());
            }
        }

        /// <summary>
        /// Only "exclusive" and "shared" as scope, and "write" as type, get the DAV prefix; other
        /// values are written as given. For example, with prefix "D:" the scope "exclusive" becomes
        /// &lt;D:lockscope&gt;&lt;D:exclusive/&gt;&lt;/D:lockscope&gt;. An owner element is always
        /// written, even when lockOwner is empty.
        /// </summary>
        private string BuildLockInfo() {
            HeaderWriter ap = new HeaderWriter();
            string d = GetNamespacePrefix();
            ap.dCL("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + "<" + d + "lockinfo" + BuildNamespaceDeclarations() + ">");
            if (lockScope.Length > 0) {
                string value = lockScope;
                if (value.Equals("exclusive") || value.Equals("shared")) {
                    value = d + value;
                }
                ap.dCL("<" + d + "lockscope>" + "<" + value + "/>" + "</" + d + "lockscope>");
            }
            if (lockType.Length > 0) {
                string value = lockType;
                if (value.Equals("write")) {
                    value = d + value;
                }
                ap.dCL("<" + d + "locktype>" + "<" + value + "/>" + "</" + d + "locktype>");
            }
            ap.dCL("<" + d + "owner>" + "<" + d + "href>" + lockOwner + "</" + d + "href>" + "</" + d + "owner>");
            ap.dCL("</" + d + "lockinfo>");
            return ap.W();
        }

        /// <summary>
        /// Uses the last DAV entry whose U() is neither empty nor "xmlns". ("DAV:", "D") gives
        /// "D:", while a DAV entry stored only as "xmlns" gives "", so elements go unprefixed.
        /// </summary>
        protected internal string GetNamespacePrefix() {
            string ap = "";
            for (int i = 0; i < Namespaces.Count; i++) {
                XmlElementNode z = (XmlElementNode)Namespaces[i];
                if (z.p().Equals("DAV:") && z.U().Length > 0) {
                    if (!z.U().Equals("xmlns")) {
                        ap = ((XmlElementNode)Namespaces[i]).U() + ":";
                    }
                }
            }
            return ap;
        }

        private string BuildPropFindBody() {
            HeaderWriter ap = new HeaderWriter();
            ap.dCL("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            string d = GetNamespacePrefix();
            ap.dCL("<" + d + "propfind" + BuildNamespaceDeclarations() + ">");
            // An empty property list requests allprop. Otherwise each property is named under its
            // own namespace prefix, or under the DAV prefix when its namespace is empty.
            if (properties.Count == 0) {
                ap.dCL("<" + d + "allprop/>");
            }
            else {
                ap.dCL("<" + d + "prop>");
                for (int i = 0; i < properties.Count; i++) {
                    DavProperty vr = GetProperty(i);
                    ap.dCL("<").dCL(vr.GetNamespace().Length > 0 ? GetPrefixForNamespace(vr.GetNamespace()) : d).dCL(vr.GetLocalName() + "/>");
                }
                ap.dCL("</" + d + "prop>");
            }
            ap.dCL("</" + d + "propfind>");
            return ap.W();
        }

        /// <summary>
        /// Returns the first prefix declared for this namespace other than "xmlns". "" means the
        /// element is written without a prefix.
        /// </summary>
        private string GetPrefixForNamespace(string name) {
            for (int i = 0; i < Namespaces.Count; i++) {
                XmlElementNode z = (XmlElementNode)Namespaces[i];
                if (z.p().Equals(name) && !z.U().Equals("xmlns")) {
                    return z.U() + ":";
                }
            }
            return "";
        }

        private string BuildPropertyUpdateBody() {
            HeaderWriter t = new HeaderWriter();
            string z = GetNamespacePrefix();
            t.dCL("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            t.dCL("<" + z + "propertyupdate" + BuildNamespaceDeclarations() + ">");
            bool valuesSet = false;
            for (int i = 0; i < properties.Count; i++) {
                // GetDepth on a property is used as the operation code: 0 skips it, and 1 and 2
                // index "set" and "remove" in PatchOperationNames.
                int v = GetProperty(i).GetDepth();
                if (v == 0) {
                    continue;
                }
                valuesSet = true;
                DavProperty vr = GetProperty(i);
                // For example, with prefix "D:", "displayname" with data "Report" and code 1 gives
                // <D:set><D:prop><D:displayname>Report</D:displayname></D:prop></D:set>. Empty
                // data gives <D:displayname/>.
                HeaderWriter ap = t.dCL("<" + z + PatchOperationNames[v] + ">" + "<" + z + "prop>" + "<").dCL(vr.GetNamespace().Length > 0 ? GetPrefixForNamespace(vr.GetNamespace()) : z).dCL(vr.GetLocalName());
                if (vr.GetData().Length > 0) {
                    ap.dCL(">" + vr.GetData() + "</").dCL(vr.GetNamespace().Length > 0 ? GetPrefixForNamespace(vr.GetNamespace()) : z).dCL(vr.GetLocalName() + ">");
                }
                else {
                    ap.dCL("/>");
                }
                ap.dCL("</" + z + "prop>" + "</" + z + PatchOperationNames[v] + ">");
            }
            // Throws 477 when every property has code 0, so no empty propertyupdate is sent.
            if (!valuesSet) {
                throw new PgpException(477, "PatchProperties cannot be performed when no property operations are specified.");
            }
            t.dCL("</" + z + "propertyupdate>");
            return t.W();
        }

        /**
         * Send protocol method.
         * @param name Full path and filename of file to send.
         * @param reqtype Method type, for example TRACE.
         * @throws PgpException An error has occurred.
         */
        protected internal void SendXmlRequest(string name, string reqtype, string body) {
            // The body argument is built by the caller before this method runs, so clearing
            // properties and Namespaces below does not change it. Those lists are emptied before
            // the response handler sees the reply.
            PrepareRequest();
            HeaderWriter request = CreateRequestBuffer();
            WriteDepthHeader(request);
            base.SetRequestHeader(request.W());
            this.dnn("text/xml; charset=\"utf-8\"");
            Rg(reqtype);
            base.Nd(name);
            NA(StringHelper2.aY(body));
            // parseState 1 lets OnDataReceived feed 2xx body chunks to responseHandler. It is set
            // back to 0 in finally.
            parseState = 1;
            properties.N(0);
            Namespaces.Clear();
            responseHandler.dnv();
            try {
                base.dnd(2);
            }
            finally {
                NA(CryptoSettings.a);
                Rg("");
                parseState = 0;
            }
        }

        /// <summary>
        /// Connection settings are read into locals before base.BC() and written back after it,
        /// together with the accept header and content language. They are therefore in place
        /// whatever BC does to them.
        /// </summary>
        protected internal void PrepareRequest() {
            ProxyDetector proxy = null;
            string ap = A();
            try {
                proxy = (ProxyDetector)this.MK().Clone();
            }
            catch (Exception) {
            }
            int port = this.MU();
            string selector = MA();
            string headers = this.Mb();
            string userinfo = base.BT();
            ObjectList2 requestlines = new ObjectList2();
            requestlines.AddRange((ICollection)Ib());
            base.BC();
            N(ap);
            base.SetAcceptHeader(this.acceptHeader);
            base.SetContentLanguage(contentLanguage);
            Nh(port);
            NS(selector);
            Nk(headers);
            base.ddw(userinfo);
            Rd(requestlines);
            if (proxy != null) {
                Nl(proxy);
            }
        }

        public override void OnDataReceived(int fieldindex, long position, byte[] block) {
            if (recordWriter != null) {
                recordWriter.WriteBinaryChunk(fieldindex, position, base.f[fieldindex].p(position), block);
            }
            try {
                // Only field 1 is parsed, only during SendXmlRequest, and only when Nb(ID())
                // starts with "2". Parse errors go to djv, and any other PgpException is
                // swallowed.
                if (fieldindex == 1 && parseState == 1 && Nb(ID()).StartsWith("2", StringComparison.Ordinal)) {
                    string s;
                    try {
                        s = StringHelper2.aH(block);
                        responseHandler.due(s);
                    }
                    catch (PgpException ex) {
                        this.djv(ex);
                    }
                }
            }
            catch (PgpException) {
            }
        }

        public override void OnMessage(string fieldname, int arrayindex, string value, string extra) {
            if (recordWriter != null) {
                recordWriter.WriteNamedValue(fieldname, arrayindex, value);
            }
        }

        public override void OnHeaderReceived(int fieldindex, string value) {
            if (recordWriter != null) {
                recordWriter.WriteHeaderText(fieldindex, value);
            }
        }

        public override void OnResponseStatus(int fieldindex, string value) {
            base.OnResponseStatus(fieldindex, value);
            if (recordWriter != null) {
                recordWriter.WriteCodeText(fieldindex, value);
            }
        }

        public override void OnRedirect(string name, string value) {
            // Forwarded only when Q is null. OnFileTransferred applies the same condition.
            if (recordWriter != null && ((CryptoSettings)this).Q == null) {
                recordWriter.WriteKeyPair(name, value);
            }
        }

        public override void OnAuthFlags(string name, bool[] flags) {
            if (recordWriter != null) {
                recordWriter.WriteFlagList(name, flags);
            }
        }

        public override void OnServerInfo(string fieldname, int arrayindex, string value) {
            if (recordWriter != null) {
                recordWriter.WriteTaggedValue(fieldname, arrayindex, value);
            }
        }

        public override void OnDetail(int fieldindex, string value, string type) {
            if (recordWriter != null) {
                recordWriter.WriteIndexedPair(fieldindex, value, type);
            }
        }

        public override void OnStepBegin(int fieldindex) {
            if (recordWriter != null) {
                recordWriter.WriteCountMarker(fieldindex);
            }
        }

        public override void OnStepEnd(int fieldindex) {
            if (recordWriter != null) {
                recordWriter.WriteEndMarker(fieldindex);
            }
        }

        public override void OnTrace(int fieldindex, string value) {
            if (recordWriter != null) {
                recordWriter.WriteCodedText(fieldindex, value);
            }
        }

        public override void OnFileTransferred(string findex, string key, string value, string mimeType, string fileName, bool isMime) {
            if (recordWriter != null && ((CryptoSettings)this).Q == null) {
                recordWriter.WriteRecordFields(findex, key, value, mimeType, fileName, isMime);
            }
        }

        public void OnUpdate(string name, string value) {
            if (recordWriter != null) {
                recordWriter.WriteLabelPair(name, value);
            }
        }

        public void AddResource(string name, string resourceType, string reserved, long offset, string value, string language, bool isHref) {
            // For example, with maxResources 2 a third call stores nothing, but it still updates
            // dirListContentLength and still reaches recordWriter.
            if (maxResources == -1 || maxResources > 0 && resources.Count < maxResources) {
                LockEntry z = new LockEntry(name, resourceType, reserved, offset, value, language, isHref);
                resources.Add(z);
            }
            dirListContentLength = String.Concat(offset);
            if (recordWriter != null) {
                recordWriter.WriteTimedRecord(name, resourceType, reserved, offset, value, language);
            }
        }

        /// <summary>
        /// Indexed by a property's GetDepth value in BuildPropertyUpdateBody. Index 0 is unused
        /// because code 0 is skipped.
        /// </summary>
        private static string[] PatchOperationNames = new string[] { "", "set", "remove" };
    }
}
