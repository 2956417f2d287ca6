/*
 * Sends SOAP requests to a web service for a named business object and turns the XML replies into
 * values passed to a shared dms context. GPServiceOperation checks the settings in Initialize.
 * Each operation method then checks, through BnT, that the object supports the operation, sets the
 * SOAP action and calls Execute. Execute builds the body through the virtual BuildRequest, sends
 * it with BnC and keeps the reply in responseBody. GPGetByKeyOperation rebuilds the reply as a
 * ResponseNode tree through its element hooks and flattens it into underscore-joined keys, while
 * GPGetListOperation tracks depth and a column path to write one row per record. Initialize must
 * run before any operation method, since the URL, object name and flags come from it.
 */
namespace dpp230u {
    using System;
    using System.Net.Security;
    using System.Security.Cryptography;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;

    internal class GPServiceOperation {
        /// <summary>
        /// The settings object given to Initialize; each request, each log call and each value
        /// written through GD in the subclasses goes through it.
        /// </summary>
        protected internal dms context;
        /// <summary>
        /// securityContext, identifier, issuerEntropy and tokenId are filled only in WSS mode and
        /// otherwise stay null, yet all four are passed to each BnC request either way.
        /// </summary>
        protected internal string securityContext;
        protected internal string tokenId;
        protected internal string identifier;
        protected internal string issuerEntropy;
        /// <summary>
        /// Initialize does not set this for the Company and Currency objects, so BuildContext then
        /// emits the empty context element.
        /// </summary>
        protected internal string companyId;
        protected internal string gpObject;
        protected internal string serviceUrl;
        /// <summary>
        /// soapAction, requestBody and responseBody are shared by LoadPolicy and Execute, so a
        /// policy call overwrites all three before the main request sets them again.
        /// </summary>
        protected internal string soapAction;
        protected internal string requestBody;
        protected internal string responseBody;
        /// <summary>
        /// Filled by LoadPolicy with the policy result wrapped in a policy element; only the
        /// Create, Update, Delete and Void paths fetch it.
        /// </summary>
        protected internal string policy;
        /// <summary>
        /// The three flags are derived from gpObject at the end of Initialize, and ProcessResponse
        /// reads them to decide which raw XML sections to copy out of the reply.
        /// </summary>
        protected internal bool hasLines;
        protected internal bool hasDistributions;
        protected internal bool hasQuantities;
        protected internal pWp attributes;
        protected internal bool responseOnly;
        
        /// <summary>
        /// Checks and copies the settings in a fixed order: the security values (WSS mode only),
        /// then gpObject, then companyid (skipped for two objects), then url. The first value that
        /// fails the YW.AW test raises an, which leaves later fields unset.
        /// </summary>
        protected internal void Initialize(dms settings) {
            this.context = settings;
            string value;
            // When YW.QK matches the value read under an empty key against "WSS", all four
            // security values become required.
            if (YW.QK(settings.NG(""), "WSS")){
                value = settings.NG("securitycontext");
                if (YW.AW(value)) {
                    throw new an("The securitycontext is null or empty.");
                }

                this.securityContext = value;
                value = settings.NG("identifier");
                if (YW.AW(value)) {
                    throw new an("The identifier is null or empty");
                }

                this.identifier = value;
                value = settings.NG("issuerentropy");
                if (YW.AW(value)) {
                    throw new an("The issuerentropy is null or empty");
                }

                this.issuerEntropy = value;
                value = settings.NG("tokenid");
                if (YW.AW(value)) {
                    throw new an("The tokenid is null or empty");
                }

                this.tokenId = value;
            }

            value = settings.NG("gpobject");
            if (YW.AW(value)) {
                throw new an("The gpobject is null or empty");
            }

            this.gpObject = value;
            // Company and Currency requests carry no company key, so companyid is required only
            // for the other objects.
            if (!gpObject.Equals("Company") && !gpObject.Equals("Currency")) {
                value = settings.NG("companyid");
                if (YW.AW(value)) {
                    throw new an("The companyid is null or empty");
                }

                this.companyId = value;
            }

            value = settings.NG("url");
            if (YW.AW(value)) {
                throw new an("The url is null or empty");
            }

            // The URL is normalized once here, and every later BnC request reuses the stored form.
            this.serviceUrl = NormalizeUrl(value);
            // These calls read gpObject, so they must stay after it has been assigned.
            this.hasLines = IsLineObject();
            this.hasDistributions = IsCashReceipt();
            this.hasQuantities = this.IsItem();
        }
        
        /// <summary>
        /// Picks the request context: an empty context element when companyId fails YW.AW,
        /// otherwise the company key template filled with companyId, e.g. "001" becomes
        /// &lt;a:Id&gt;001&lt;/a:Id&gt; inside the OrganizationKey element.
        /// </summary>
        protected internal string BuildContext() {
            string result;
            if (YW.AW(this.companyId)) {
                result = "<context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"/>";
            }
            else {
                result = string.Format(CompanyContextTemplate, this.companyId);
            }

            return result;
        }
        
        /// <summary>
        /// Every operation method follows this pattern: look up the object's capabilities, pass the
        /// operation name to methods.i to get the SOAP action (e.g. "GetCustomerList" for gpObject
        /// "Customer"), or raise an if the flag is false, then run Execute.
        /// </summary>
        protected internal void GetList() {
            BnT methods = BnT.s(this.gpObject);
            if (methods.c()) {
                this.soapAction = methods.i("Get" + this.gpObject + "List");
            }
            else {
                throw new an("Dynamics GP Object: " + this.gpObject + " doesn't support method GetList.");
            }

            this.Execute();
        }
        
        protected internal void GetByKey() {
            BnT methods = BnT.s(this.gpObject);
            if (methods.p()) {
                this.soapAction = methods.i("Get" + this.gpObject + "ByKey");
            }
            else {
                throw new an("Dynamics GP Object: " + this.gpObject + " doesn't support method GetByKey.");
            }

            this.Execute();
        }
        
        protected internal void Create() {
            BnT methods = BnT.s(this.gpObject);
            if (methods.i()) {
                // LoadPolicy must come before the soapAction assignment, because it sets
                // soapAction to the policy action itself; Execute then replaces requestBody
                // through BuildRequest.
                this.LoadPolicy("Create");
                this.soapAction = methods.i("Create" + this.gpObject);
            }
            else {
                throw new an("Dynamics GP Object: " + this.gpObject + " doesn't support method Create.");
            }

            this.Execute();
        }
        
        protected internal void Update() {
            BnT methods = BnT.s(this.gpObject);
            if (methods.W()) {
                this.LoadPolicy("Update");
                this.soapAction = methods.i("Update" + this.gpObject);
            }
            else {
                throw new an("Dynamics GP Object: " + this.gpObject + " doesn't support method Update.");
            }

            this.Execute();
        }
        
        protected internal void Delete() {
            BnT methods = BnT.s(this.gpObject);
            if (methods.d()) {
                this.LoadPolicy("Delete");
                this.soapAction = methods.i("Delete" + this.gpObject);
            }
            else {
                throw new an("Dynamics GP Object: " + this.gpObject + " doesn't support method Delete.");
            }

            this.Execute();
        }
        
        protected internal void Void() {
            BnT methods = BnT.s(this.gpObject);
            if (methods.s()) {
                this.LoadPolicy("Void");
                this.soapAction = methods.i("Void" + this.gpObject);
            }
            else {
                throw new an("Dynamics GP Object: " + this.gpObject + " doesn't support method Void.");
            }

            this.Execute();
        }
        
        /// <summary>
        /// BuildRequest runs first so that the logged request and the sent request are the same
        /// text. The reply is logged after it has been stored in responseBody.
        /// </summary>
        protected internal void Execute() {
            this.BuildRequest();
            GPServiceOperation.LogTraffic(this.context, this.requestBody, true);
            BnC request = new BnC(this.serviceUrl, this.soapAction, this.requestBody, this.securityContext, this.identifier, this.issuerEntropy, this.tokenId);
            this.responseBody = request.W(this.context);
            GPServiceOperation.LogTraffic(this.context, this.responseBody, false);
        }
        
        /// <summary>
        /// Writes a request or reply to the connection's logger only when YW.Qa gives a verbosity
        /// of at least 3, the "connection" object is a qz and its eS result is not null; otherwise
        /// it does nothing.
        /// </summary>
        public static void LogTraffic(dms settings, string message, bool isRequest) {
            object connection;
            if (YW.Qa(settings.NG("verbosity"), 0) >= 3) {
                connection = settings.Nr("connection");
                if (connection is qz) {
                    rG logger = ((qz)connection).eS();
                    if (logger != null) {
                        logger.D(3, (rm)rJ.N, "Dynamics GP Traffic: {0} \r\n{1}\r\n", isRequest ? " [Request]" : " [Response]",
                            GPServiceOperation.MaskTraffic(message, isRequest));
                    }
                }
            }
        }
        
        /// <summary>
        /// Only requests are masked, because they carry the company key inside OrganizationKey.
        /// Replies are returned unchanged.
        /// </summary>
        private static string MaskTraffic(string message, bool isRequest) {
            string result;
            if (!isRequest) {
                result = message;
            }
            else {
                message = System.Text.RegularExpressions.Regex.Replace(message, GPServiceOperation.OrganizationKeyPattern, GPServiceOperation.OrganizationKeyMask,
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                result = message;
            }

            return result;
        }
        
        /// <summary>
        /// The base versions do nothing; subclasses override BuildRequest to fill requestBody and
        /// the element hooks to gather the parsed reply.
        /// </summary>
        protected internal virtual void BuildRequest() {
        }
        
        protected internal virtual void ProcessResponse() {
        }
        
        protected internal virtual void StartElement(string name, bool ignored) {
        }
        
        protected internal virtual void EndElement(string name, bool ignored) {
        }
        
        protected internal virtual void ElementText(string text) {
        }
        
        /// <summary>
        /// Sends a GetPolicyByOperation request for the operation name joined to the object name,
        /// e.g. "Create" + "SalesOrder" gives "CreateSalesOrder", using the same URL and security
        /// values as the main request.
        /// </summary>
        private void LoadPolicy(string operation) {
            this.soapAction = "http://schemas.microsoft.com/dynamics/gp/2010/01/IPolicy/GetPolicyByOperation";
            this.requestBody = string.Format(PolicyRequestTemplate, operation + this.gpObject, this.BuildContext());
            BnC request = new BnC(this.serviceUrl, this.soapAction, this.requestBody, this.securityContext, this.identifier, this.issuerEntropy, this.tokenId);
            this.responseBody = request.W(this.context);
            string startTag = "<GetPolicyByOperationResult";
            string endTag = "</GetPolicyByOperationResult>";
            // start is the index just past the opening tag name, and end is the index of the
            // closing tag. Bdz.X is given these bounds, and the result is wrapped between
            // "<policy" and "</policy>", so the result element is renamed policy. For example,
            // <GetPolicyByOperationResult x="1"><A/></GetPolicyByOperationResult> would give
            // <policy x="1"><A/></policy>.
            int start = this.responseBody.IndexOf(startTag) + startTag.Length;
            int end = this.responseBody.IndexOf(endTag);
            string policyOpen = "<policy";
            string policyClose = "</policy>";
            this.policy = policyOpen + Bdz.X(this.responseBody, start, end) + policyClose;
        }
        
        /// <summary>
        /// True only for the eight sales and purchase document objects listed, whose replies carry
        /// an &lt;a:Lines&gt; section that ProcessResponse keeps.
        /// </summary>
        protected internal bool IsLineObject() {
            bool result;
            if (!gpObject.Equals("SalesBackorder") &&
                !gpObject.Equals("SalesFulfillmentOrder") &&
                !gpObject.Equals("SalesInvoice") &&
                !gpObject.Equals("SalesOrder") &&
                !gpObject.Equals("SalesQuote") &&
                !gpObject.Equals("SalesReturn") &&
                !gpObject.Equals("PurchaseOrder") &&
                !gpObject.Equals("PurchaseInvoice")){
                result = false;
            }
            else {
                result = true;
            }

            return result;
        }
        
        protected internal bool IsCashReceipt() {
            bool result;
            if (!gpObject.Equals("CashReceipt")){
                result = false;
            }
            else {
                result = true;
            }

            return result;
        }
        
        protected internal bool IsItem() {
            bool result;
            if (!gpObject.Equals("Item")){
                result = false;
            }
            else {
                result = true;
            }

            return result;
        }
        
        /// <summary>
        /// Strips one trailing slash, then adds "/GPService" when the lowercased URL ends in
        /// "/gpservice" but not "/gpservice/gpservice". For example, "x/GPService/" becomes
        /// "x/GPService/GPService", while "x/GPService/GPService" and "x/Other" are kept as they
        /// are.
        /// </summary>
        protected internal static string NormalizeUrl(string url) {
            string lower, result;
            if (url.EndsWith("/")) {
                url = Bdz.X(url, 0, url.Length - 1);
            }

            lower = url.ToLower();
            if (lower.EndsWith("/gpservice")){
                if (lower.EndsWith("/gpservice/gpservice")){
                    result = url;
                }
                else {
                    result = url + "/GPService";
                }
            }
            else {
                result = url;
            }

            return result;
        }
        
        /// <summary>
        /// Its {0} receives companyId from BuildContext.
        /// </summary>
        private static string CompanyContextTemplate =
            "  <context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n    <a:OrganizationKey i:type=\"a:CompanyKey\">\n      <a:Id>{0}</a:Id>\n    </a:OrganizationKey>\n  </context>";
        
        /// <summary>
        /// {0} is the operation name and {1} the context XML from BuildContext.
        /// </summary>
        private static string PolicyRequestTemplate =
            "    <GetPolicyByOperation xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\n      <operation>{0}</operation>\n{1}    </GetPolicyByOperation>";
        
        /// <summary>
        /// {0} is the key element name, used for both the open and close tags, and {1} the id; e.g.
        /// "VendorKey" and "V1" give &lt;a:VendorKey&gt; around &lt;a:Id&gt;V1&lt;/a:Id&gt;.
        /// </summary>
        protected internal static string KeyTemplate =
            "<a:{0}>\r\n  <a:Id>{1}</a:Id>\r\n</a:{0}>\r\n";
        
        /// <summary>
        /// Group 1 captures the tag's attributes, so the mask keeps them and replaces only the
        /// content, e.g. &lt;a:OrganizationKey
        /// i:type="a:CompanyKey"&gt;&lt;a:Id&gt;7&lt;/a:Id&gt;&lt;/a:OrganizationKey&gt; becomes
        /// &lt;a:OrganizationKey i:type="a:CompanyKey"&gt;******&lt;/a:OrganizationKey&gt;.
        /// </summary>
        private static readonly string OrganizationKeyPattern = "<a:OrganizationKey([^>]*)>[^.]*</a:OrganizationKey>";
        
        private static readonly string OrganizationKeyMask = "<a:OrganizationKey$1>******</a:OrganizationKey>";
    }

    /// <summary>
    /// One element of a parsed reply, with parallel name and value lists for its attributes and
    /// parallel lists of children and their same-name occurrence numbers.
    /// </summary>
    internal class ResponseNode {
        internal Bda attributeNames;
        internal Bda attributeValues;
        internal ResponseNode parent = null;
        internal Bda children = null;
        internal Bda childIndexes = null;
        internal string name = "";
        internal string text = "";
        
        public ResponseNode(string name) {
            this.children = new Bda();
            this.childIndexes = new Bda();
            this.name = name;
            this.attributeNames = new Bda();
            this.attributeValues = new Bda();
        }
        
        internal void SetText(string value) {
            this.text = value;
        }
        
        /// <summary>
        /// Records how many earlier siblings share the child's name. Adding A, B and A in turn
        /// stores indexes 0, 0 and 1, which WriteNode turns into the names A, B and A1.
        /// </summary>
        internal void AddChild(ResponseNode child) {
            int index = 0;
            int i = 0;
            ResponseNode existing;
            for (; i < this.children.m(); i++) {
                existing = (ResponseNode)this.children.H(i);
                if (existing.name.Equals(child.name)) {
                    index++;
                }
            }

            this.children.Add(child);
            this.childIndexes.Add(index);
        }
        
        internal ResponseNode GetChild(int position) {
            ResponseNode child = (ResponseNode)this.children.H(position);
            return child;
        }
        
        internal Bda GetChildren() {
            Bda result = this.children;
            return result;
        }
        
        internal void SetParent(ResponseNode node) {
            this.parent = node;
        }
        
        internal ResponseNode GetParent() {
            ResponseNode result = this.parent;
            return result;
        }
        
        internal void AddAttribute(string attributeName, string attributeValue) {
            this.attributeNames.Add(attributeName);
            this.attributeValues.Add(attributeValue);
        }
        
        internal Bda GetAttributeNames() {
            Bda result = this.attributeNames;
            return result;
        }
        
        internal Bda GetAttributeValues() {
            Bda result = this.attributeValues;
            return result;
        }
        
        /// <summary>
        /// The index is stored as an object in the Bda, so it is turned back into an int through
        /// its string form.
        /// </summary>
        internal int GetChildIndex(int position) {
            int result = int.Parse(this.childIndexes.H(position).ToString());
            return result;
        }
    }

    /// <summary>
    /// Static XML fragments for building request contexts; the private constructor keeps the class
    /// from being instantiated.
    /// </summary>
    internal class ContextTemplates {
        private ContextTemplates() {
        }
        
        /// <summary>
        /// {0} receives the inner elements, such as the CultureName, CurrencyType, OrganizationKey
        /// or RoleKey fragments below.
        /// </summary>
        public static string Context =
            "  <context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:s=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Security\">\n{0}  </context>";
        
        public static string CultureName =
            "    <a:CultureName>{0}</a:CultureName>\r\n";
        
        public static string CurrencyType =
            "    <a:CurrencyType>{0}</a:CurrencyType>\r\n";
        
        public static string OrganizationKey =
            "    <a:OrganizationKey i:type=\"a:CompanyKey\">\r\n      <a:Id>{0}</a:Id>\r\n    </a:OrganizationKey>\r\n";
        
        public static string RoleKey =
            "    <a:RoleKey i:type=\"s:RoleKey\">\r\n      <s:Id>{0}</s:Id>\r\n    </a:RoleKey>\r\n";
        
        public static string CurrencyTypeValue =
            "    <a:CurrencyType>{0}</a:CurrencyType>\r\n";
    }

    /// <summary>
    /// Fetches one object by its key and writes each leaf value of the reply under a path-style
    /// name, plus raw Lines, Distributions or Quantities XML for the object types that have them.
    /// </summary>
    internal class GPGetByKeyOperation : GPServiceOperation, ma {
        private string id;
        private string subKey;
        private string subId;
        private string requestContext;
        private bool isItemKey;

        /// <summary>
        /// Always returns null.
        /// </summary>
        public string ut() {
            string result = null;
            return result;
        }
        
        /// <summary>
        /// context and id are checked before Initialize, so a missing value raises an before any
        /// request is sent.
        /// </summary>
        public void La(dms settings) {
            this.id = settings.NG("id");
            this.subKey = settings.NG("subkey");
            this.subId = settings.NG("subid");
            this.responseOnly = YW.Qb(settings.NG("ResponseOnly"), false);
            this.isItemKey = YW.Qb(settings.NG("isItemkey"), false);
            this.requestContext = settings.NG("context");
            if (YW.AW(this.requestContext)) {
                throw new an("Context is null or empty.");
            }

            if (YW.AW(this.id)) {
                throw new an("Id is null or empty");
            }

            this.Initialize(settings);
            this.GetByKey();
            // After the request, the reply text and the "repeatpath" setting go to a Wh instance;
            // "subrepeatpath" is passed only when it is present.
            Wh parser = new Wh(settings);
            parser.c(true);
            if (!YW.AW(settings.NG("subrepeatpath"))){
                parser.g(settings.NG("subrepeatpath"));
            }

            parser.U(this.responseBody, settings.NG("repeatpath"));
        }
        
        protected internal override void BuildRequest() {
            string subKeyXml = "";
            // The sub-key fragment is built only when neither subKey nor subId fails YW.AW;
            // otherwise an empty string fills the {3} slot.
            if (!YW.AW(this.subKey) && !YW.AW(this.subId)){
                subKeyXml = string.Format(GPServiceOperation.KeyTemplate, this.subKey, this.subId);
            }

            // isItemKey takes precedence over the VendorKey case: the id is wrapped in an ItemKey
            // element through YW.fJ.
            if (this.isItemKey){
                this.requestBody = YW.fJ(GPGetByKeyOperation.ItemKeyTemplate, this.gpObject, this.id, this.requestContext, subKeyXml);
            }
            else if (this.subKey != null && Bdz.l(this.subKey, "VendorKey")){
                this.requestBody = string.Format(GPGetByKeyOperation.SubKeyTemplate, this.gpObject, this.id, this.requestContext, subKeyXml);
            }
            else {
                // In the default case, id is inserted as given directly before the context, so it
                // must already be complete key XML.
                this.requestBody = string.Format(GPGetByKeyOperation.ByKeyTemplate, this.gpObject, this.id, this.requestContext);
            }
        }

        /// <summary>
        /// Takes the first child of current, flattens each of its children with an empty prefix,
        /// then copies the raw XML sections the object type carries and calls Sy on the context.
        /// </summary>
        protected internal override void ProcessResponse() {
            ResponseNode root = this.current.GetChild(0);
            int count = root.GetChildren().m();
            for (int i = 0; i < count; i++) {
                this.WriteNode("", root.GetChild(i), root.GetChildIndex(i));
            }

            if (this.hasLines) {
                // The added 9, 17 and 14 are the lengths of "<a:Lines>", "<a:Distributions>" and
                // "<a:Quantities>", so each slice starts just after its opening tag.
                int start = this.responseBody.IndexOf("<a:Lines>") + 9;
                int end = this.responseBody.IndexOf("</a:Lines>");
                if (start != -1 &&
                    end != -1 &&
                    end > start){
                    this.context.GD(this.gpObject + "LineAggregate", Bdz.X(this.responseBody, start, end));
                }
            }

            if (this.hasDistributions) {
                int start = this.responseBody.IndexOf("<a:Distributions>") + 17;
                int end = this.responseBody.IndexOf("</a:Distributions>");
                if (start != -1 &&
                    end != -1 &&
                    end > start){
                    this.context.GD(this.gpObject + "Distributions", Bdz.X(this.responseBody, start, end));
                }
            }

            if (this.hasQuantities) {
                int start = this.responseBody.IndexOf("<a:Quantities>") + 14;
                int end = this.responseBody.IndexOf("</a:Quantities>");
                if (start != -1 &&
                    end != -1 &&
                    end > start){
                    this.context.GD(this.gpObject + "Quantities", Bdz.X(this.responseBody, start, end));
                }
            }

            this.context.Sy();
        }
        
        /// <summary>
        /// Writes attributes as node_attribute and leaf text as the node name, joining ancestors
        /// with underscores, e.g. a Name leaf under Customer with text "Ann" gives the key
        /// "Customer_Name" and the value "Ann"; a second Name sibling becomes "Name1".
        /// </summary>
        private void WriteNode(string prefix, ResponseNode node, int index) {
            string nodeName = node.name + (index == 0 ? "" : string.Concat(index));
            Bda names = node.GetAttributeNames();
            Bda values = node.GetAttributeValues();
            for (int i = 0; i < names.m(); i++) {
                string attributeName = (string)names.H(i);
                string attributeValue = (string)values.H(i);
                // When an attribute value holds a colon, such as "a:CompanyKey", Bdz.V is applied
                // from the position after the first colon.
                int colon = attributeValue.IndexOf(":");
                if (colon != -1){
                    attributeValue = Bdz.V(attributeValue, colon + 1);
                }

                this.context.GD(prefix + nodeName + "_" + attributeName, attributeValue);
            }

            int childCount = node.GetChildren().m();
            // Only nodes with no children write their text; parent elements contribute only to the
            // names of their descendants.
            if (childCount == 0) {
                this.context.GD(prefix + nodeName, node.text);
            }

            for (int i = 0; i < childCount; i++) {
                this.WriteNode(prefix + nodeName + "_", node.GetChild(i), node.GetChildIndex(i));
            }
        }

        protected internal override void ElementText(string text) {
            this.node.SetText(text);
        }

        /// <summary>
        /// Builds the tree: each element that is not ignored becomes a node, copies the attribute
        /// pairs currently held in attributes, hangs under current and then becomes current itself.
        /// </summary>
        protected internal override void StartElement(string name, bool ignored) {
            if (ignored) {
            }
            else {
                this.node = new ResponseNode(name);
                int count = this.attributes.J();
                for (int i = 0; i < count; i++) {
                    string attributeName = this.attributes.l(i);
                    string attributeValue = this.attributes.d(i);
                    this.node.AddAttribute(attributeName, attributeValue);
                }

                if (this.current != null) {
                    this.current.AddChild(this.node);
                    this.node.SetParent(this.current);
                }

                this.current = this.node;
            }
        }

        /// <summary>
        /// Moves back up one level. The top node has no parent, so current stays on it after the
        /// last end tag, which is the node that ProcessResponse reads.
        /// </summary>
        protected internal override void EndElement(string name, bool ignored) {
            if (ignored) {
            }
            else {
                if (this.node.GetParent() != null) {
                    this.current = this.node.GetParent();
                    this.node = this.current;
                }
            }
        }
        
        /// <summary>
        /// Top of the partly built tree while parsing; after parsing it is the outermost node.
        /// </summary>
        protected internal ResponseNode current = null;
        
        private ResponseNode node = null;

        public GPGetByKeyOperation() {
        }
        
        private static string ByKeyTemplate =
            "<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n{1}{2}</Get{0}ByKey>";
        
        /// <summary>
        /// Unlike ByKeyTemplate, the id goes into &lt;a:Id&gt; inside a key element, with the
        /// sub-key fragment {3} after it and the context {2} after the key.
        /// </summary>
        private static string SubKeyTemplate =
            "<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n  <key xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n    <a:Id>{1}</a:Id>\r\n{3}  </key>\r\n{2}</Get{0}ByKey>";
        
        private static string ItemKeyTemplate =
            "<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n  <key xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n    <a:ItemKey>\r\n      <a:Id>{1}</a:Id>\r\n    </a:ItemKey>\r\n    {3}  </key>\r\n  {2}\r\n</Get{0}ByKey>";
    }

    /// <summary>
    /// Runs a GetList query with criteria and context XML supplied by the caller, and writes each
    /// record's text values under underscore-joined column paths.
    /// </summary>
    internal class GPGetListOperation : GPServiceOperation, ma {
        private string criteria;
        private string requestContext;

        public string ut() {
            string result = null;
            return result;
        }
        
        /// <summary>
        /// criteria and context are inserted into the request as given, so both must already be XML
        /// fragments; either one failing YW.AW raises an before Initialize runs.
        /// </summary>
        public void La(dms settings) {
            this.criteria = settings.NG("criteria");
            if (YW.AW(this.criteria)) {
                throw new an("Criteria is null or empty.");
            }

            this.requestContext = settings.NG("context");
            if (YW.AW(this.requestContext)) {
                throw new an("Context is null or empty.");
            }

            this.Initialize(settings);
            this.GetList();
            Wh parser = new Wh(settings);
            parser.c(true);
            parser.U(base.responseBody, settings.NG("repeatpath"));
        }

        protected internal override void BuildRequest() {
            this.requestBody = string.Format(GPGetListOperation.GetListTemplate, this.gpObject, this.criteria, this.requestContext);
        }

        /// <summary>
        /// Tracks nesting depth and builds the column path. Elements named ...ListResult or
        /// ...ListResponse add nothing to the path. The element at depth 3 starts a record and
        /// clears the path, and deeper elements append their names.
        /// </summary>
        protected internal override void StartElement(string name, bool ignored) {
            if (ignored) {
            }
            else {
                this.depth++;
                if (name.EndsWith("ListResult") || name.EndsWith("ListResponse")){
                }
                else if (this.depth == 3){
                    this.columnPath = "";
                }
                else if (this.columnPath.Equals("")){
                    this.columnPath = name;
                }
                else {
                    this.columnPath = this.columnPath + "_" + name;
                }
            }
        }

        protected internal override void EndElement(string name, bool ignored) {
            if (ignored) {
            }
            else {
                // The end of a depth-3 record element calls Sy on the context, once per record.
                if (this.depth == 3){
                    this.context.Sy();
                }
                else if (this.columnPath.Equals(name)){
                    this.columnPath = "";
                }
                else if (this.columnPath.EndsWith("_" + name, System.StringComparison.Ordinal)) {
                    this.columnPath = this.columnPath.Substring(0, this.columnPath.Length - name.Length - 1);
                }

                this.depth--;
            }
        }

        /// <summary>
        /// Text is written under the current path, e.g. "Key_Id" for an Id nested in a Key within a
        /// record.
        /// </summary>
        protected internal override void ElementText(string text) {
            this.context.GD(this.columnPath, text);
        }

        private string columnPath = "";
        
        private int depth = 0;

        public GPGetListOperation() {
        }
        
        private static string GetListTemplate =
            "<Get{0}List xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">{1}{2}</Get{0}List>";
    }
}
