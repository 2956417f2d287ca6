/*
 * Groups several service helpers. Peg assembles SharePoint view web-service calls (AddView,
 * DeleteView, GetView, GetViewCollection, UpdateView) from string fields set through short
 * accessors. It validates those fields and reports results and settings through the ivw property
 * hook. PeY gets sign-in cookies by posting a WS-Trust username-token request to a token service,
 * then a WS-Federation sign-in form to the site. Peu prepares an Sbv request with a bearer token,
 * a shared-key signature built from a canonical string, or an appended access signature. Peo
 * layers persisted views, stored as files in a configured directory, over its base class's table
 * and column metadata, and caches one reader until aj resets it.
 */
namespace rvp220H {
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Each public operation stores an action code, checks the fields it needs and then calls
    /// ExecuteAction, which also requires a list name; all text state lives in PSt buffers that ivj
    /// empties.
    /// </summary>
    internal class Peg : Pel {
        
        /// <summary>
        /// Sent as makeViewDefault on AddView and as the DefaultView attribute on UpdateView; ivj
        /// resets it to false.
        /// </summary>
        private bool makeViewDefault;
        
        /// <summary>
        /// Operation code from 1 to 5, chosen by the public methods and read by ExecuteAction's
        /// switch; ivj sets it to 0.
        /// </summary>
        private int action;

        /// <summary>
        /// Row count written into the paged RowLimit element; ivj sets it to 100, and the RowLimit
        /// property can read or change it.
        /// </summary>
        private int rowLimit;
        
        /// <summary>
        /// When true, GetViewCollection empties the five view lists before the request; it is set
        /// and read through the StoreViews property, and ivj does not touch it.
        /// </summary>
        private bool storeViews;

        public Peg() : 
                this(null, null) {
        }
        
        public Peg(object owner) : 
                this(owner, null) {
        }

        /// <summary>
        /// The field initializers create every PSt buffer, and ivj recreates any that are null
        /// before emptying them all.
        /// </summary>
        private PSt listName = new PSt();
        
        private PSt viewName = new PSt();

        private PSt viewId = new PSt();
        
        private PSt viewUrl = new PSt();
        
        private PSt viewType = new PSt();
        
        private PSt viewFields = new PSt();
        
        private PSt query = new PSt();

        /// <summary>
        /// Passed to C with each operation, and prefixed to the paths that GetView and
        /// GetViewCollection give to J and q.
        /// </summary>
        private PSt responsePath = new PSt();

        /// <summary>
        /// CalendarViewData and CalendarViewStyles expose these two for reading only; the only
        /// write shown here is ivj emptying them.
        /// </summary>
        private PSt calendarViewData = new PSt();
        
        private PSt calendarViewStyles = new PSt();
        
        private PSt rawEntry = new PSt();

        /// <summary>
        /// Per-view lists read by index through ViewId, ViewName, ViewType, ViewURL and
        /// ViewIsDefault, with ViewCount taken from viewIds; here only GetViewCollection clears
        /// them, and only with storeViews on.
        /// </summary>
        private PSo viewIds = new PSo();

        private PSo viewNames = new PSo();

        private PSo viewTypes = new PSo();

        private PSo viewUrls = new PSo();

        private PSo viewDefaults = new PSo();
        
        /// <summary>
        /// Set only when the constructor's owner argument implements IZe; otherwise it stays null.
        /// </summary>
        private IZe owner = null;
        
        /// <summary>
        /// The shorter constructors forward here with a null owner and context; ivj runs last, so
        /// every field starts from its reset value.
        /// </summary>
        public Peg(object owner, object context) : 
                base(context) {
            if ((owner is IZe)) {
                this.owner = ((IZe)(owner));
            }
            this.ivj();
        }
        
        public string D() {
            string value = this.listName.S();
            return value;
        }
        
        public string e() {
            string value = this.query.S();
            return value;
        }
        
        public string A() {
            string value = this.viewName.S();
            return value;
        }
        
        public string y() {
            string value = this.viewId.S();
            return value;
        }

        public string H() {
            string value = this.viewType.S();
            return value;
        }

        public string l() {
            string value = this.viewFields.S();
            return value;
        }
        
        /// <summary>
        /// Setters replace the whole buffer text through PSt.H, the same call the Append helpers
        /// use to start a fresh buffer.
        /// </summary>
        public void T(string value) {
            this.listName.H(value);
        }
        
        public void x(string value) {
            this.query.H(value);
        }
        
        public void I(string value) {
            this.viewName.H(value);
        }
        
        public void m(string value) {
            this.viewId.H(value);
        }
        
        public void e(string value) {
            this.viewType.H(value);
        }
        
        public void q(string value) {
            this.viewFields.H(value);
        }
        
        public bool I() {
            bool value = this.makeViewDefault;
            return value;
        }
        
        public void r(bool value) {
            this.makeViewDefault = value;
        }
        
        /// <summary>
        /// Each Check method throws PSY with its own code, such as 903 here, when its required
        /// buffer is empty (q() returns 0); the public operations run them before ExecuteAction, so
        /// nothing is sent while a value is missing.
        /// </summary>
        private void CheckList() {
            if ((this.listName.q() == 0)) {
                throw new PSY(903, "List not specified.");
            }
        }
        
        private void CheckViewName() {
            if ((this.viewName.q() == 0)) {
                throw new PSY(901, "ViewName not specified.");
            }
        }
        
        private void CheckViewId() {
            if ((this.viewId.q() == 0)) {
                throw new PSY(902, "ViewId not specified.");
            }
        }

        private void CheckViewFields() {
            if ((this.viewFields.q() == 0)) {
                throw new PSY(904, "ViewFields not specified.");
            }
        }

        /// <summary>
        /// Passes only when GH matches viewType to Calendar, Grid or Html; an empty viewType fails,
        /// so AddView and UpdateView both need a type.
        /// </summary>
        private void CheckViewType() {
            if ((((this.viewType.GH("Calendar") == false) 
                        && (this.viewType.GH("Grid") == false)) 
                        && (this.viewType.GH("Html") == false))) {
                throw new PSY(906, 
                        "Invalid ViewType. ViewType must be one of the values \"Calendar\", \"Grid\" or \"Html\".");
            }
        }
        
        /// <summary>
        /// Builds a ViewFields element with one FieldRef per comma-separated entry; "Title,Author"
        /// gives &lt;ViewFields&gt;&lt;FieldRef Name="Title" /&gt;&lt;FieldRef Name="Author"
        /// /&gt;&lt;/ViewFields&gt;. H replaces the buffer text first, so a buffer reused from an
        /// earlier step is overwritten rather than extended.
        /// </summary>
        private void AppendViewFields(PSt buffer) {
            ICa fields = new ICa(this.viewFields.S(), ",");
            buffer.H("<ViewFields>");
            while (fields.n()) {
                buffer.F("<FieldRef Name=\"");
                buffer.F(fields.D());
                buffer.F("\" />");
            }
            buffer.F("</ViewFields>");
        }
        
        /// <summary>
        /// Replaces the buffer with a paged RowLimit element; the default of 100 gives &lt;RowLimit
        /// Paged='TRUE'&gt;100&lt;/RowLimit&gt;.
        /// </summary>
        private void AppendRowLimit(PSt buffer) {
            buffer.H("<RowLimit Paged=\'TRUE\'>");
            buffer.P(this.rowLimit);
            buffer.F("</RowLimit>");
        }
        
        /// <summary>
        /// Appends name='value' with a leading space only when W reports a positive length, so
        /// empty fields drop out; DefaultView always appears because its value is TRUE or FALSE.
        /// </summary>
        private void AppendAttribute(string name, string value, PSt buffer) {
            if ((this.W(value) > 0)) {
                buffer.F(" ");
                buffer.F(name);
                buffer.F("=\'");
                buffer.F(value);
                buffer.F("\'");
            }
        }
        
        /// <summary>
        /// Collects the view attributes into one string and passes it to n under View for
        /// UpdateView; viewId v1 and type Grid, with nothing else set, give " Name='v1'
        /// DefaultView='FALSE' Type='Grid'".
        /// </summary>
        private void AddViewProperties() {
            PSt buffer = new PSt();
            this.AppendAttribute("Name", this.viewId.S(), buffer);
            this.AppendAttribute("DefaultView", this.makeViewDefault ? "TRUE" : "FALSE", buffer);
            this.AppendAttribute("Type", this.viewType.S(), buffer);
            this.AppendAttribute("DisplayName", this.viewName.S(), buffer);
            this.AppendAttribute("Url", this.viewUrl.S(), buffer);
            this.n("View", buffer.S(), "");
        }
        
        /// <summary>
        /// Calls base.I before the list check, then names the operation with C and adds its
        /// parameters in order. Delete, get and update send viewId under the viewName parameter,
        /// while AddView sends viewName. One buffer is reused for viewFields and then rowLimit, and
        /// each b call takes its text before the next Append helper replaces it.
        /// </summary>
        private void ExecuteAction() {
            PSt buffer = new PSt();
            base.I();
            this.CheckList();
            int currentAction = this.action;
            switch (currentAction) {
                case 1:
                    this.C("AddView", this.responsePath);
                    this.n("listName", this.listName.S());
                    this.n("viewName", this.viewName.S());
                    this.AppendViewFields(buffer);
                    this.b("viewFields", buffer.S());
                    this.b("query", this.query.S());
                    this.AppendRowLimit(buffer);
                    this.b("rowLimit", buffer.S());
                    this.n("type", this.viewType.S());
                    this.n("makeViewDefault", this.makeViewDefault ? "true" : "false");
                    // Add, delete and update finish by handing the text gathered in Y to yC; the
                    // two get operations pass Y to q together with the path their results sit
                    // under.
                    this.yC(this.Y.S());
                    break;
                case 2:
                    this.C("DeleteView", this.responsePath);
                    this.n("listName", this.listName.S());
                    this.n("viewName", this.viewId.S());
                    this.yC(this.Y.S());
                    break;
                case 3:
                    this.C("GetView", this.responsePath);
                    this.n("listName", this.listName.S());
                    this.n("viewName", this.viewId.S());
                    // The Query and ViewFields subtrees of the reply are registered with J under
                    // the names query and viewfields before q runs.
                    this.J((this.responsePath.S() + "/View/Query/"), "query");
                    this.J((this.responsePath.S() + "/View/ViewFields/"), "viewfields");
                    this.q(this.Y.S(), (this.responsePath.S() + "/View/"));
                    break;
                case 4:
                    // With storeViews on, the five view lists are emptied before the collection
                    // request is made.
                    if (this.storeViews) {
                        this.viewIds.H();
                        this.viewNames.H();
                        this.viewTypes.H();
                        this.viewUrls.H();
                        this.viewDefaults.H();
                    }
                    this.C("GetViewCollection", this.responsePath);
                    this.n("listName", this.listName.S());
                    this.q(this.Y.S(), (this.responsePath.S() + "/Views/*/"));
                    break;
                case 5:
                    this.C("UpdateView", this.responsePath);
                    this.n("listName", this.listName.S());
                    this.n("viewName", this.viewId.S());
                    this.AddViewProperties();
                    this.b("query", this.query.S());
                    this.AppendViewFields(buffer);
                    this.b("viewFields", buffer.S());
                    this.AppendRowLimit(buffer);
                    this.b("rowLimit", buffer.S());
                    this.yC(this.Y.S());
                    break;
            }
        }
        
        /// <summary>
        /// Runs base.ivj, recreates any null buffer, empties every buffer and resets
        /// makeViewDefault, action and rowLimit; storeViews and the view lists keep their values.
        /// </summary>
        public override void ivj() {
            base.ivj();
            if ((this.listName == null)) {
                this.listName = new PSt();
            }
            if ((this.viewName == null)) {
                this.viewName = new PSt();
            }
            if ((this.viewId == null)) {
                this.viewId = new PSt();
            }
            if ((this.viewUrl == null)) {
                this.viewUrl = new PSt();
            }
            if ((this.viewType == null)) {
                this.viewType = new PSt();
            }
            if ((this.rawEntry == null)) {
                this.rawEntry = new PSt();
            }
            if ((this.viewFields == null)) {
                this.viewFields = new PSt();
            }
            if ((this.query == null)) {
                this.query = new PSt();
            }
            if ((this.responsePath == null)) {
                this.responsePath = new PSt();
            }
            if ((this.calendarViewData == null)) {
                this.calendarViewData = new PSt();
            }
            if ((this.calendarViewStyles == null)) {
                this.calendarViewStyles = new PSt();
            }
            this.listName.P();
            this.viewName.P();
            this.viewId.P();
            this.viewUrl.P();
            this.viewType.P();
            this.viewFields.P();
            this.query.P();
            this.rawEntry.P();
            this.responsePath.P();
            this.calendarViewData.P();
            this.calendarViewStyles.P();
            this.makeViewDefault = false;
            this.action = 0;
            this.rowLimit = 100;
        }
        
        /// <summary>
        /// AddView needs viewName, viewFields and a valid viewType, as well as the list.
        /// </summary>
        public void Ge() {
            this.action = 1;
            this.CheckViewName();
            this.CheckViewFields();
            this.CheckViewType();
            this.ExecuteAction();
        }
        
        /// <summary>
        /// DeleteView needs only viewId, plus the list that ExecuteAction checks.
        /// </summary>
        public void GA() {
            this.action = 2;
            this.CheckViewId();
            this.ExecuteAction();
        }

        /// <summary>
        /// GetView needs only viewId, plus the list.
        /// </summary>
        public void Gy() {
            this.action = 3;
            this.CheckViewId();
            this.ExecuteAction();
        }

        /// <summary>
        /// GetViewCollection needs only the list name.
        /// </summary>
        public void GH() {
            this.action = 4;
            this.ExecuteAction();
        }

        /// <summary>
        /// UpdateView needs viewId and a valid viewType; viewName, viewUrl and viewFields are not
        /// checked.
        /// </summary>
        public void Gl() {
            this.action = 5;
            this.CheckViewId();
            this.CheckViewType();
            this.ExecuteAction();
        }
        
        /// <summary>
        /// Property hook in which b() selects a read. RowLimit and StoreViews can be read and
        /// written: writes take property.l() or property.V() and return an empty string. The other
        /// names here answer reads only, and writes to them fall through to base.ivw. Indexed names
        /// take their index from property.P() and return an empty string when it is above the list
        /// count.
        /// </summary>
        protected internal override string ivw(PSK property) {
            int index;
            if (property.P("RowLimit")) {
                if (property.b()) {
                    return this.rowLimit.ToString();
                }
                this.rowLimit = property.l();
                return "";
            }
            if ((property.P("CalendarViewData") && property.b())) {
                return this.calendarViewData.S();
            }
            if ((property.P("CalendarViewStyles") && property.b())) {
                return this.calendarViewStyles.S();
            }
            if (property.P("StoreViews")) {
                if (property.b()) {
                    return this.storeViews.ToString();
                }
                this.storeViews = property.V();
                return "";
            }
            if ((property.P("ViewCount") && property.b())) {
                return this.viewIds.o().ToString();
            }
            if ((property.P("ViewId") && property.b())) {
                index = property.P();
                if ((index > this.viewIds.o())) {
                    return "";
                }
                return this.viewIds.q(index);
            }
            if ((property.P("ViewName") && property.b())) {
                index = property.P();
                if ((index > this.viewNames.o())) {
                    return "";
                }
                return this.viewNames.q(index);
            }
            if ((property.P("ViewType") && property.b())) {
                index = property.P();
                if ((index > this.viewTypes.o())) {
                    return "";
                }
                return this.viewTypes.q(index);
            }
            if ((property.P("ViewURL") && property.b())) {
                index = property.P();
                if ((index > this.viewUrls.o())) {
                    return "";
                }
                return this.viewUrls.q(index);
            }
            if ((property.P("ViewIsDefault") && property.b())) {
                index = property.P();
                if ((index > this.viewDefaults.o())) {
                    return "";
                }
                return this.viewDefaults.q(index);
            }
            if ((property.P("RawEntry") && property.b())) {
                return this.rawEntry.S();
            }
            return base.ivw(property);
        }
    }
    
    /// <summary>
    /// Static helpers for a two-step sign-in: a token request to a security token service, then a
    /// form post of the issued token to the site.
    /// </summary>
    internal class PeY {

        /// <summary>
        /// Reduces site to https plus the host ShP.hi extracts, dropping any path. It returns the
        /// cookie string and token expiry from SignIn. Both steps reuse the same Sbv request, and
        /// each sets its own content type and target.
        /// </summary>
        public static string[] q(string user, string password, string site, IlW settings, string tokenServiceUrl, string appliesTo) {
            string[] result;
            Sbv request = new Sbv(settings);
            string host = ShP.hi(site);
            site = ("https://" + host);
            request.og(site);
            string response = PeY.RequestSecurityToken(request, tokenServiceUrl, appliesTo, user, password);
            string[] tokens = PeY.SignIn(request, site, response);
            string[] pair = new string[] {
                    tokens[0],
                    tokens[1]};
            result = pair;
            return result;
        }

        /// <summary>
        /// Sets the SOAP content type, takes the created time from SFP and moves that clock by W(5)
        /// to get the expiry. It then writes a WS-Trust Issue request carrying a username token.
        /// Endpoint, user and password go through SecurityElement.Escape, so characters such as
        /// &amp; or &lt; become XML entities. The body is posted to endpoint with client.e, and the
        /// reply text is returned unchanged.
        /// </summary>
        private static string RequestSecurityToken(Sbv request, string endpoint, string appliesTo, string user, string password) {
            string response;
            request.wQ("application/soap+xml");
            SFP clock = new SFP();
            // The zzz part keeps the clock's offset, so Created and Expires carry its zone.
            string format = "yyyy-MM-dd\'T\'HH:mm:sszzz";
            string created = clock.cf(format);
            clock.W(5);
            string expires = clock.cf(format);
            ICu envelope = new ICu();
            envelope.sw("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            envelope.sw("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
            envelope.sw("\r\n  <s:Header>");
            envelope.sw("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
            envelope.sw("\r\n    <a:ReplyTo>");
            envelope.sw("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
            envelope.sw("\r\n    </a:ReplyTo>");
            envelope.sw("\r\n    <a:To s:mustUnderstand=\"1\">").sw(System.Security.SecurityElement.Escape(endpoint)).sw("</a:To>");
            envelope.sw("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
            envelope.sw("\r\n      <u:Timestamp Id=\"Timestamp\">");
            envelope.sw("\r\n        <u:Created>").sw(created).sw("</u:Created>");
            envelope.sw("\r\n        <u:Expires>").sw(expires).sw("</u:Expires>");
            envelope.sw("\r\n      </u:Timestamp>");
            envelope.sw("\r\n      <o:UsernameToken>");
            envelope.sw("\r\n        <o:Username>").sw(System.Security.SecurityElement.Escape(user)).sw("</o:Username>");
            envelope.sw("\r\n        <o:Password>").sw(System.Security.SecurityElement.Escape(password)).sw("</o:Password>");
            envelope.sw("\r\n      </o:UsernameToken>");
            envelope.sw("\r\n    </o:Security>");
            envelope.sw("\r\n  </s:Header>");
            envelope.sw("\r\n  <s:Body>");
            envelope.sw("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
            envelope.sw("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
            envelope.sw("\r\n        <a:EndpointReference>");
            envelope.sw("\r\n          <a:Address>").sw(appliesTo).sw("</a:Address>");
            envelope.sw("\r\n        </a:EndpointReference>");
            envelope.sw("\r\n      </wsp:AppliesTo>");
            envelope.sw("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
            envelope.sw("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
            envelope.sw("\r\n    </t:RequestSecurityToken>");
            envelope.sw("\r\n  </s:Body>");
            envelope.sw("\r\n</s:Envelope>");
            SaW body = new SaW(request);
            body.T(envelope.ToString());
            request.og(endpoint);
            request.wM(true);
            SbM client = new SbM();
            response = client.e(body, "POST");
            return response;
        }

        /// <summary>
        /// Requires both the Assertion and Lifetime/Expires in the token response. If either is
        /// missing, it throws SFC 500 with the fault detail text when the reply has one, and a
        /// generic credentials message otherwise. It then posts the selected
        /// RequestSecurityTokenResponse node's document.n() text as wresult to the site's /_trust/
        /// address, with wctx set to the site and wa set to wsignin1.0.
        /// </summary>
        private static string[] SignIn(Sbv request, string site, string response) {
            string[] result;
            SXY document = new SXY();
            document.SI(response);
            if ((document.SS("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion") == false)) {
                if (document.SS("/Envelope/Body/Fault/Detail/Text")) {
                    document.m("/Envelope/Body/Fault/Detail/Text");
                    throw new SFC("500", document.g());
                }
                throw new SFC("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
            }
            if ((document.SS("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires") == false)) {
                if (document.SS("/Envelope/Body/Fault/Detail/Text")) {
                    document.m("/Envelope/Body/Fault/Detail/Text");
                    throw new SFC("500", document.g());
                }
                throw new SFC("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
            }
            document.m("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");
            string expires = document.g();
            document.m("/Envelope/Body/RequestSecurityTokenResponse");
            request.wQ("application/x-www-form-urlencoded");
            request.og((site + "/_trust/"));
            SaW form = new SaW(request);
            form.o("wresult", document.n());
            form.o("wctx", site);
            form.o("wa", "wsignin1.0");
            // Any exception from sending is discarded and K still runs in finally, so cookies are
            // read from form.T() whatever happened to the post.
            try {
                try {
                    form.o();
                }
                catch (System.Exception) {
                }
            }
            finally {
                form.K();
            }
            // Joins every received cookie as name=value separated by ';', with each side passed
            // through ShP.hG; cookies a=1 and b=2 give "a=1;b=2". This string is the first element
            // of the returned pair and the expiry text the second.
            ICu cookies = new ICu();
            ICb received = form.T();
            ICI names = received.P();
            int count = 0;
            while (names.Zv()) {
                if ((count > 0)) {
                    cookies.sw(";");
                }
                string name = ShP.hG(names.sZ());
                string value = ShP.hG(received.A(name));
                cookies = cookies.sw(name).sw("=").sw(value);
                count = (count + 1);
            }
            string[] pair = new string[] {
                    cookies.ToString(),
                    expires};
            result = pair;
            return result;
        }
    }
    
    internal class PeQ {
    }
    
    /// <summary>
    /// Holds one shared instance I, filled once by the static constructor with fixed single-letter
    /// values for n, Q and C; other instances start with all three null.
    /// </summary>
    internal class Per {
        
        public static Per I;

        public string n;
        
        public string Q;
        
        public string C;
        
        static Per() {
            Per.I = new Per();
            Per.I.n = "a";
            Per.I.Q = "b";
            Per.I.C = "c";
        }
        
        public Per() {
        }
    }
    
    internal class Pet {
    }
    
    /// <summary>
    /// Builds authorized requests: e picks one scheme by precedence, and the private helpers
    /// produce the shared-key signature.
    /// </summary>
    internal class Peu {
        
        /// <summary>
        /// A non-empty token wins and becomes a Bearer value through wj. Otherwise an AccessKey
        /// yields a SharedKey value, and failing that a non-empty access signature is appended to
        /// the URL. With none set, no authorization is added. At the end every header, including
        /// those added for shared key, is copied onto the request with UO.
        /// </summary>
        public static Sbv e(IlW settings, string url, string account, string verb, ICb headers, int contentLength) {
            Sbv result;
            Sbv request = new Sbv(settings);
            request.og(url);
            request.wQ(null);
            request.oL(10000000);
            string token = settings.jE("token");
            string accessKey = settings.jE("AccessKey");
            string signature = settings.jE("AzureSharedAccessSignature");
            if ((ShP.wL(token) == false)) {
                request.wj(("Bearer " + token));
            }
            else {
                if ((ShP.wL(accessKey) == false)) {
                    if ((headers == null)) {
                        headers = new ICb();
                    }
                    // Missing date and version headers are added before signing because they
                    // become part of the signed string; values the caller supplied are kept.
                    if ((headers.ContainsKey("x-ms-date") == false)) {
                        headers.l("x-ms-date", (SFP.S().cf("ddd, dd MMM yyyy HH:mm:ss") + " GMT"));
                    }
                    if ((headers.ContainsKey("x-ms-version") == false)) {
                        headers.l("x-ms-version", "2018-03-28");
                    }
                    // A contentLength of -1 signs an empty length line, and any other value signs
                    // its text from ShP.hs; content type is always signed as empty.
                    request.wj(Peu.BuildSharedKeyAuthorization(accessKey, account, url, verb, ((contentLength == -1) ? "" : ShP.hs(contentLength)), "", headers));
                }
                else {
                    if ((ShP.wL(signature) == false)) {
                        // A leading '?' is dropped, then the URL gets '?' if DA finds none yet and
                        // '&' otherwise, so a URL already holding ?a=1 ends in ?a=1& plus the
                        // signature; og is called again because the target was set earlier.
                        if (signature.StartsWith("?")) {
                            signature = ICY.J(signature, 1);
                        }
                        if ((ShP.DA(url, "?", true) == false)) {
                            url = (url + "?");
                        }
                        else {
                            url = (url + "&");
                        }
                        url = (url + signature);
                        request.og(url);
                    }
                }
            }
            if ((headers != null)) {
                ICI names = ShP.Xt(headers);
                while (names.Zv()) {
                    string name = ((string)(names.sZ()));
                    request.UO(name, ((string)(headers.A(name))));
                }
            }
            result = request;
            return result;
        }
        
        /// <summary>
        /// Signs the canonical string with SPv, keyed by bytes from ShP.Yp(accessKey) over
        /// ShP.YG(stringToSign), and encodes the digest with ShP.YL. Any failure while building or
        /// signing is rethrown as SFC wrapping the original exception. The result has the form
        /// SharedKey account:signature.
        /// </summary>
        private static string BuildSharedKeyAuthorization(string accessKey, string account, string url, string verb, string contentLength, string contentType, ICb headers) {
            string signature;
            string stringToSign;
            SPv hmac;
            try {
                stringToSign = Peu.BuildStringToSign(account, url, verb, contentLength, contentType, headers);
                hmac = new SPv();
                hmac.u(13);
                hmac.P(false);
                hmac.b(ShP.Yp(accessKey));
                hmac.o(ShP.YG(stringToSign));
                hmac.S();
                signature = ShP.YL(hmac.P());
            }
            catch (System.Exception ex) {
                throw new SFC("", ShP.YR(ex), ex);
            }
            string authorization = ("SharedKey " + (account + (":" + signature)));
            return authorization;
        }
        
        /// <summary>
        /// Only verb, content length and content type are filled; every other standard slot is
        /// signed as an empty line.
        /// </summary>
        private static string BuildStringToSign(string account, string url, string verb, string contentLength, string contentType, ICb headers) {
            string stringToSign = Peu.BuildCanonicalString(account, url, verb, "", "", contentLength, "", contentType, "", "", "", "", "", "", headers);
            return stringToSign;
        }
        
        /// <summary>
        /// Writes the twelve standard values, each followed by a newline, then each header as
        /// name:value plus a newline in the order ShP.hv returns. Next comes the resource
        /// /account/path, then each query parameter as a newline, name, colon and value. For
        /// account acct, path /c/b and query ?comp=list, the tail is /acct/ plus ShP.wk("c/b"),
        /// then a newline and comp:list.
        /// </summary>
        private static string BuildCanonicalString(string account, string url, string verb, string contentEncoding, string contentLanguage, string contentLength, string contentMd5, string contentType, string date, string ifModifiedSince, string ifMatch, string ifNoneMatch, string ifUnmodifiedSince, string range, ICb headers) {
            ICu builder = new ICu();
            Peu.AppendLine(builder, verb);
            Peu.AppendLine(builder, contentEncoding);
            Peu.AppendLine(builder, contentLanguage);
            Peu.AppendLine(builder, contentLength);
            Peu.AppendLine(builder, contentMd5);
            Peu.AppendLine(builder, contentType);
            Peu.AppendLine(builder, date);
            Peu.AppendLine(builder, ifModifiedSince);
            Peu.AppendLine(builder, ifMatch);
            Peu.AppendLine(builder, ifNoneMatch);
            Peu.AppendLine(builder, ifUnmodifiedSince);
            Peu.AppendLine(builder, range);
            if ((headers != null)) {
                string[] names = ShP.hv(headers);
                for (int index = 0; index < names.Length; index++) {
                    string name = names[index];
                    Peu.AppendHeader(builder, name, ((string)(headers.A(name))));
                }
            }
            // The leading slash is cut so that exactly one '/' separates account and path; an
            // empty path yields /account/.
            string path = new ShI(url).o();
            if ((ShP.wL(path) == false)) {
                if (path.StartsWith("/")) {
                    path = ICY.J(path, 1);
                }
            }
            builder.sw("/").sw(account);
            if ((ShP.wL(path) == false)) {
                builder.sw("/").sw(ShP.wk(path));
            }
            else {
                builder.sw("/");
            }
            eKe<ShC> parameters = Peu.ParseQueryParameters(url);
            ICM<ShC> enumerator = parameters.l();
            try {
                while (enumerator.MoveNext()) {
                    ShC parameter = enumerator.Current;
                    builder.sw('\n').sw(parameter.e).sw(':').sw(parameter.i);
                }
            }
            finally {
                if ((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            string canonical = builder.ToString();
            return canonical;
        }
        
        /// <summary>
        /// Keeps only name=value pairs after the first '?', lowercasing names and passing both
        /// parts through ShP.wt, then sorts them by name with ParameterNameComparer. A pair without
        /// '=' is skipped, and a URL with no '?' gives an empty list.
        /// </summary>
        private static eKe<ShC> ParseQueryParameters(string url) {
            eKe<ShC> parameters = new eKe<ShC>();
            if ((ShP.wL(url) == false)) {
                int start = url.IndexOf('?');
                if ((start > -1)) {
                    url = ICY.J(url, (start + 1));
                    string[] pairs = ShP.DP(url, true, '&');
                    for (int index = 0; index < pairs.Length; index++) {
                        string pair = pairs[index];
                        int separator = pair.IndexOf('=');
                        if ((separator > -1)) {
                            string[] parts = ShP.DP(pair, true, '=');
                            parameters.Add(new ShC(ShP.wt(parts[0].ToLower()), ShP.wt(parts[1])));
                        }
                    }
                }
                ShP.uZ(parameters, new ParameterNameComparer());
            }
            return parameters;
        }
        
        private static void AppendLine(ICu builder, string value) {
            builder.sw(value).sw('\n');
        }
        
        private static void AppendHeader(ICu builder, string name, string value) {
            builder.sw(name).sw(':').sw(value).sw('\n');
        }
        
        private sealed class ParameterNameComparer : IComparer<ShC> {

            #region IComparer Members
            
            /// <summary>
            /// Compares parameter names only, through ShP.ua, which fixes the order parameters take
            /// in the canonical string.
            /// </summary>
            public int Compare(ShC first, ShC second) {
                int order = ShP.ua(first.e, second.e);
                return order;
            }
            
            #endregion
        }
    }
    
    /// <summary>
    /// Adds persisted views, named by PCl.A.P(CSj.PersistedViews) and stored as files under
    /// PersistingViewLocation, to its base's tables and columns. viewTable and tableIndex pick the
    /// view the next reader opens, and viewReader caches that reader until aj.
    /// </summary>
    internal class Peo : StW {
        
        /// <summary>
        /// The base constructor's connection again, held as Stu for its wL setting lookups.
        /// </summary>
        private Stu connection;

        private PeW viewReader;
        
        /// <summary>
        /// Index from the query's table source, handed to PeW in aR; aj sets it to -1.
        /// </summary>
        private int tableIndex;

        private etK viewTable;

        public Peo(Sgu connection, ShY context) : 
                base(connection, context) {
            this.connection = ((Stu)(connection));
        }
        
        /// <summary>
        /// Returns the first view table whose isinternallypersisted value is true (false when
        /// absent) and whose name matches table by ShP.yW; returns null when none does.
        /// </summary>
        public Ceb H(string catalog, string schema, string table) {
            string[] types = new string[] {
                    "VIEW"};
            Ceb[] tables = this.GetViewTables(catalog, schema, table, types);
            for (int index = 0; index < tables.Length; index++) {
                Ceb candidate = tables[index];
                if ((ShP.yO(candidate.BL("isinternallypersisted"), false) && ShP.yW(candidate.D(), table))) {
                    return candidate;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Adds the view tables once for each VIEW entry in types, passing the whole types array
        /// on; with no VIEW entry the result is empty.
        /// </summary>
        public override Ceb[] iB(string catalog, string schema, string table, string[] types) {
            eKa result = new eKa();
            for (int index = 0; index < types.Length; index++) {
                string type = types[index];
                if ((ShP.yW("VIEW", type) == true)) {
                    result.b(this.GetViewTables(catalog, schema, table, types));
                }
            }
            Ceb[] tables = result.K();
            return tables;
        }
        
        /// <summary>
        /// Metadata columns win when they load, and a table that H cannot find goes to base.LO. For
        /// a known view, viewTable is switched only long enough for GetViewFilePath to point at its
        /// file. That file is opened with index 0 and its columns read; then viewTable is restored
        /// and the reader closed. A reader failure is ignored and the search goes on; if no view
        /// yields columns, SFC 300 reports the table as not initialized.
        /// </summary>
        public override CSe[] LO(string catalog, string schema, string table) {
            CSe[] columns = this.TryLoadColumns(catalog, schema, table);
            if ((columns != null)) {
                return columns;
            }
            string[] views = PCl.A.P(CSj.PersistedViews);
            if ((this.H(catalog, schema, table) == null)) {
                return base.LO(catalog, schema, table);
            }
            for (int index = 0; index < views.Length; index++) {
                string view = views[index];
                if ((ShP.yW(view, table) == true)) {
                    etK previous = this.viewTable;
                    this.viewTable = new etK(catalog, schema, table);
                    PeW reader = null;
                    try {
                        reader = new PeW(this.connection, this.GetViewFilePath(), 0, null);
                        return reader.cZ();
                    }
                    catch (System.Exception) {
                    }
                    finally {
                        this.viewTable = previous;
                        if ((reader != null)) {
                            reader.cs();
                        }
                    }
                }
            }
            string message = ("Internal table [" + (table + "] not yet initialized."));
            throw new SFC("300", message);
        }
        
        /// <summary>
        /// Returns null instead of throwing when the metadata lookup fails or finds nothing.
        /// </summary>
        private CSe[] TryLoadColumns(string catalog, string schema, string table) {
            CSe[] columns;
            try {
                columns = this.LoadColumnsFromMetadata(catalog, schema, table);
                if ((columns != null)) {
                    return columns;
                }
            }
            catch (System.Exception) {
            }
            return null;
        }
        
        /// <summary>
        /// Asks edm for the columns. When the file at SoS.r(table) is missing or has zero length by
        /// ShP.cQ and ShP.cd, it writes the column names into it through PIC, using settings from
        /// edv.u() with OutputStreamURI set, and closes the writer in finally. An existing
        /// non-empty file is left alone.
        /// </summary>
        private CSe[] LoadColumnsFromMetadata(string catalog, string schema, string table) {
            CSe[] columns = this.edm.LO(catalog, schema, table);
            string path;
            if ((columns == null)) {
                return null;
            }
            path = SoS.r(table);
            if ((!ShP.cQ(path) || ShP.cd(path) == 0)) {
                PIC writer = new PIC();
                IlW settings = this.edv.u();
                settings.cY("OutputStreamURI", SoS.r(table));
                writer.m(settings);
                eKe<string> names = new eKe<string>();
                for (int index = 0; index < columns.Length; index++) {
                    CSe column = columns[index];
                    names.Add(column.x());
                }
                try {
                    writer.J(names, null);
                }
                finally {
                    writer.C();
                }
            }
            return columns;
        }
        
        /// <summary>
        /// Table commands reuse the cached viewReader when there is one. Otherwise the base handles
        /// the command unless the source has a table reference, a persisted-view list exists and
        /// the source name is in it. For a view, this sets tableIndex and viewTable, calls LO so
        /// columns or the view file exist, and calls aR to open the reader; SFC 300 is thrown if
        /// the reader is still null.
        /// </summary>
        public override SdX LE(SYn statement, Cel context, int options) {
            string[] views = PCl.A.P(CSj.PersistedViews);
            CeX command = statement.wc();
            if ((command.o().W() == eub.Table)) {
                if ((this.viewReader != null)) {
                    return this.viewReader;
                }
                etb source = ((etb)(command.o().D()));
                if (((source.BU() == null) 
                            || (views == null))) {
                    return base.LE(statement, context, options);
                }
                bool found = false;
                for (int index = 0; index < views.Length; index++) {
                    string view = views[index];
                    if ((ShP.yW(source.n(), view) == true)) {
                        found = true;
                        break;
                    }
                }
                if ((found == false)) {
                    return base.LE(statement, context, options);
                }
                this.tableIndex = source.H();
                this.viewTable = source.BU();
                if ((this.viewReader == null)) {
                    this.LO(source.BU().u(), source.BU().n(), source.n());
                    this.aR();
                }
                if ((this.viewReader == null)) {
                    string message = ("Internal table [" + (this.viewTable + "] not yet initialized."));
                    throw new SFC("300", message);
                }
                return this.viewReader;
            }
            return base.LE(statement, context, options);
        }
        
        /// <summary>
        /// Takes the path from the filename setting, falling back to _connection when that is
        /// empty, and switches to the view file when a view is selected. A reader opens only when
        /// that path exists, with columns from TryLoadColumns, which may be null. base.aR runs in
        /// every case.
        /// </summary>
        public override void aR() {
            string path = this.connection.wL("filename");
            if ((ShP.wL(path) == true)) {
                path = this.connection.wL("_connection");
            }
            if ((this.viewTable != null)) {
                path = this.GetViewFilePath();
            }
            if (((path != null) 
                        && ShP.cQ(path))) {
                this.viewReader = new PeW(this.connection, path, this.tableIndex, this.TryLoadColumns(this.viewTable.u(), this.viewTable.n(), this.viewTable.D()));
            }
            base.aR();
        }
        
        /// <summary>
        /// A set PersistingViewLocation that is missing or is not a directory raises SFC with the
        /// location in its message; otherwise the path joins the location and the selected view
        /// table's name through SoS.J.
        /// </summary>
        private string GetViewFilePath() {
            string location = this.connection.wL("PersistingViewLocation");
            if (((location != null) 
                        && ((ShP.cQ(location) && ShP.hp(location)) == false))) {
                string source = "CSVReadContext";
                string format = "Cannot find location or location is not a directory [{0}].";
                string[] arguments = new string[] {
                        location};
                throw new SFC(source, ShP.by(format, arguments));
            }
            string path = SoS.J(location, this.viewTable.D());
            return path;
        }
        
        /// <summary>
        /// Closes and drops the cached reader and clears the view selection, so the next LE starts
        /// a fresh lookup.
        /// </summary>
        public override void aj() {
            if ((this.viewReader != null)) {
                this.viewReader.cs();
            }
            this.viewReader = null;
            this.viewTable = null;
            this.tableIndex = -1;
        }
        
        /// <summary>
        /// Starts from edm's tables when edm is set, then adds one VIEW entry per persisted view
        /// name. If no persisted-view list exists, the base tables are returned and the edm entries
        /// are dropped.
        /// </summary>
        private Ceb[] GetViewTables(string catalog, string schema, string table, string[] types) {
            eKa tables = new eKa();
            if ((this.edm != null)) {
                Ceb[] existing = this.edm.iB(catalog, schema, table, types);
                if ((existing != null)) {
                    for (int index = 0; index < existing.Length; index++) {
                        Ceb entry = existing[index];
                        tables.e(entry);
                    }
                }
            }
            string[] views = PCl.A.P(CSj.PersistedViews);
            if ((views != null)) {
                for (int index = 0; index < views.Length; index++) {
                    string view = views[index];
                    tables.e(new Ceb(catalog, schema, view, "VIEW", null, null, false, null));
                }
                Ceb[] result = tables.K();
                return result;
            }
            Ceb[] fallback = base.iB(catalog, schema, table, types);
            return fallback;
        }
    }
}
