/*
 * Provides a set of mail, calendar and folder operation handlers that build REST requests from
 * connection and input options, send them, and turn the responses into result rows. lIf picks the
 * handler for each named operation and passes it to the context through oN. The handlers derived
 * from lIa follow a fixed sequence: K prepares the options and the path prefix, Nd builds the
 * address and body, NV sends the request with a bearer token, and NW reports the result or parses
 * the response, which calls back into aq for each row. lIr fills default endpoint and OAuth
 * options and chooses the OAuth scope. lIn, lIb and lIm prepare parsed queries for their base
 * handlers; lIm also walks nested mail folders page by page. lIY sorts "name|count" style strings.
 */
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Comparer for items that are cast to string and passed to qd.Fv with "|": element 1 of each
    /// result, read through qd.yE with fallback 0, decides the order first, and element 0 breaks
    /// ties through qd.FP.
    /// </summary>
    internal sealed class lIY : System.Collections.IComparer
    {
        public int Compare(object first, object second)
        {
            int firstCount = 0;
            int secondCount = 0;
            string firstName = "";
            string secondName = "";
            string[] firstParts;
            string[] secondParts;
            // Only kU is caught here. Fields not yet assigned when it is thrown keep their
            // defaults of 0 and "", so such an item compares as count 0 with an empty name. A
            // non-string argument makes the cast throw InvalidCastException, which is not caught.
            try
            {
                firstParts = qd.Fv(((string)(first)), "|");
                secondParts = qd.Fv(((string)(second)), "|");
                firstName = firstParts[0];
                secondName = secondParts[0];
                firstCount = qd.yE(firstParts[1], 0);
                secondCount = qd.yE(secondParts[1], 0);
            }
            catch (kU)
            {
            }
            int result;
            // Worked example: counts 3 and 5 give -1, counts 5 and 3 give 1, and equal counts fall
            // through to the name comparison. The inner "<=" is reached only when the counts
            // differ, so it acts as "<".
            if ((firstCount != secondCount))
            {
                if ((firstCount <= secondCount))
                {
                    result = -1;
                }
                else
                {
                    result = 1;
                }
            }
            else
            {
                result = qd.FP(firstName, secondName);
            }
            return result;
        }
    } // class lIY
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Starts a one-item request against the folder "inbox" with select "*"; SU returns "" and SJ
    /// ignores every row it is given.
    /// </summary>
    internal class lIw : lOO, Sw, JJq
    {
        /// <summary>
        /// Stores the context in eti, calls y with false, and writes the request options into g. It
        /// then clears a and hands a new lee, g and this object to context.ro, so g must be
        /// complete before that last call.
        /// </summary>
        public virtual void EY(dSv context)
        {
            eti = context;
            y(context, false);
            string folderName = "inbox";
            // limit and pageSize are both 1; they are stored as the strings "1".
            int limit = 1;
            int pageSize = 1;
            string select = "*";
            g.gg("url", context.oJ("server"));
            g.gg("limit", (System.Convert.ToString(limit)));
            g.gg("pagesize", (System.Convert.ToString(pageSize)));
            g.gg("foldername", folderName);
            g.gg("select", select);
            this.a.Clear();
            context.ro(new lee(), g, this);
        }
        public virtual string SU()
        {
            string result = "";
            return result;
        }
        public virtual void SJ(lJY row)
        {
        }
    } // class lIw
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Updates one item: EY collects the folder, item id, change key and a group of "#"-suffixed
    /// field entries per updated column into g and hands them to context.ro with an lSP; SJ copies
    /// the response fields back to the context.
    /// </summary>
    internal class lIP : lOO, Sw, JJq
    {
        /// <summary>
        /// Kept so that SJ, which runs after the request, can write the response values to the same
        /// context.
        /// </summary>
        private dSv context;
        private string itemId;
        public virtual void EY(dSv request)
        {
            context = request;
            this.y(context, true);
            // options is a set separate from g that receives the table name and the
            // connectionobject value. etj is loaded from eth.l().dq() before any of the etj reads
            // below.
            lJY options = context.Jg();
            options.gg("query:table", this.t);
            options.gg("connectionobject", etg.rE("connectionobject"));
            etj.j(eth.l().dq());
            string changeKey;
            llb values;
            string columns;
            bool isEmpty;
            JZS[] columnInfos;
            int index;
            JZS column;
            string columnName;
            bool include;
            string xpath;
            g.gg("url", context.oJ("server"));
            g.gg("foldername", this.t.ToLower());
            itemId = (string)(etj.I().v("itemid"));
            g.gg("itemid", itemId);
            changeKey = (string)(etj.I().v("itemchangekey"));
            isEmpty = qd.Ft(changeKey);
            // When qd.Ft flags the supplied change key, O(this.t, itemId) looks one up from the
            // table name and item id, so the request carries a change key either way.
            if ((isEmpty == true))
            {
                changeKey = this.O(this.t, itemId);
            }
            g.gg("itemchangekey", changeKey);
            columns = etj.f();
            isEmpty = qd.Ft(columns);
            // The columns come from etj.f(). When qd.Ft flags them, a kU is thrown before any
            // field entry is added to g.
            if ((isEmpty == true))
            {
                throw new kU("ExchangeError", "You must specify column(s) to update");
            }
            values = etj.u();
            columnInfos = etr.s();
            
            for (index = 0; (index < columnInfos.Length); index = (index + 1))
            {
                column = columnInfos[index];
                columnName = column.A();
                // A column is updated only when values has an entry under its name and lOO.u(etk,
                // name) returns -1, so a column that lOO.u finds in etk is skipped even if a value
                // is supplied.
                include = (values.ContainsKey(columnName) && (lOO.u(etk, columnName) == -1));
                if ((include == true))
                {
                    xpath = column.it("other:XPath");
                    // include is reassigned here, but the new value only gates the removal of "#".
                    // The five entries below are still written for every column that passed the
                    // first test.
                    include = ((qd.Ft(xpath) == false) && (xpath.IndexOf('#') > -1));
                    if ((include == true))
                    {
                        xpath = xpath.Replace("#", "");
                    }
                    // Fallback when qd.Ft flags the XPath. Example: a table "Contacts" and a
                    // column "Email" with no other:XPath give lOO.I("Contacts") + "/Email".
                    xpath = (qd.Ft(xpath) ? (lOO.I(this.t) + ("/" + columnName)) : xpath);
                    // The five keys keep the same "#"-suffixed names for every included column, so
                    // g receives one such group per column.
                    g.gg("fieldotherxpath#", xpath);
                    g.gg("fieldotherindex#", qd.yq(column.it("other:FieldIndex"), ""));
                    g.gg("fieldotheruri#", column.it("other:FieldURI"));
                    g.gg("fieldname#", columnName);
                    // The value is cast to string, so a non-string value in values throws
                    // InvalidCastException here.
                    g.gg("fieldvalue#", ((string)(values.v(columnName))));
                }
            }
            // l() runs and a is cleared before the hand-off, and g now holds every entry written
            // above.
            this.l();
            this.a.Clear();
            context.ro(new lSP(), g, this);
        }
        public virtual string SU()
        {
            string result = "";
            return result;
        }
        public virtual void SJ(lJY row)
        {
            bool isEmpty;
            isEmpty = qd.Ft(row.Fb("ResponseCode"));
            if ((isEmpty == false))
            {
                context.PV("ResponseCode", row.Fb("ResponseCode"));
            }
            isEmpty = qd.Ft(row.Fb("MessageText"));
            if ((isEmpty == false))
            {
                context.PV("MessageText", row.Fb("MessageText"));
            }
            isEmpty = qd.Ft(row.Fb("ItemId"));
            if ((isEmpty == false))
            {
                context.PV("ItemId", row.Fb("ItemId"));
            }
            isEmpty = qd.Ft(row.Fb("ChangeKey"));
            if ((isEmpty == false))
            {
                context.PV("ChangeKey", row.Fb("ChangeKey"));
            }
            context.PV("@affectedrows", "1");
            context.Ji();
        }
    } // class lIP
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Base for single REST calls. EY runs K, Nd, NV and NW in that order: K prepares the options
    /// and the path prefix v, Nd (which subclasses must override) sets the address r, the body w
    /// and the method j, NV sends the request, and NW reports the outcome.
    /// </summary>
    internal class lIa : lGG, Sw
    {
        /// <summary>
        /// r holds the request address that Nd sets and that NV passes to request.bd.
        /// </summary>
        protected internal string r;
        /// <summary>
        /// w holds the body text; NV sends it only when qd.Ft does not flag it. lIq and lIH do not
        /// set it, so their requests carry no body here.
        /// </summary>
        protected internal string w;
        /// <summary>
        /// j holds the HTTP method. K sets "POST", and Nd, which runs afterwards, may change it
        /// (lIq uses "DELETE", lIt uses "GET").
        /// </summary>
        protected internal string j;
        /// <summary>
        /// C holds the response text that NV stores. It is a different member from base.C, the
        /// context that NW writes to.
        /// </summary>
        protected internal string C;
        /// <summary>
        /// v holds the path prefix chosen by ResolveResourcePath: "users/{UserId}/",
        /// "groups/{GroupId}/" or "me/".
        /// </summary>
        protected internal string v;
        /// <summary>
        /// H is an optional stream that NV attaches to the request through Fj when it is set.
        /// </summary>
        protected internal deS H;
        /// <summary>
        /// The order is required: Nd reads the options and the v that K prepares, and NV sends the
        /// r and w that Nd sets.
        /// </summary>
        public virtual void EY(dSv context)
        {
            this.K(context);
            this.Nd();
            this.NV();
            this.NW();
        }
        /// <summary>
        /// Calls base.j first, then fills default options into a through lIr.y, then resolves the
        /// path prefix from the connection. The method defaults to "POST" last, so any Nd override
        /// still wins.
        /// </summary>
        public virtual void K(dSv context)
        {
            base.j(context);
            lIr.y(this.a);
            this.ResolveResourcePath(((vS)(context.ox("connection"))));
            this.j = "POST";
        }
        /// <summary>
        /// Throws kU "500", so every subclass that is run through EY has to override this method.
        /// </summary>
        public virtual void Nd()
        {
            throw new kU("500", "Method must be overriden!");
        }
        /// <summary>
        /// Calls qd.yK on the options and builds the request with the address r, JSON accept and
        /// content types, and a bearer header taken from the oauthaccesstoken option. It then
        /// attaches H if present, sends w when it is set, and stores the response in C.
        /// connection.B() runs in the finally block, so it also runs when sending throws.
        /// </summary>
        public virtual void NV()
        {
            lJY options = this.a;
            qd.yK(options, lcc.s, lcc.j);
            Yt request = new Yt(options, OY.jM(base.C));
            lO connection;
            request.bd(this.r);
            request.w("application/json");
            request.yH("application/json");
            // The token is read from the options at send time, so oauthaccesstoken must be present
            // in a by the time NV runs.
            request.yb(("Bearer " + options.Fb("oauthaccesstoken")));
            if ((this.H != null))
            {
                request.Fj(this.H);
            }
            connection = new lO(request);
            if ((qd.Ft(this.w) == false))
            {
                connection.I(this.w);
            }
            try
            {
                this.C = new Yk().y(connection, this.j);
            }
            finally
            {
                connection.B();
            }
        }
        /// <summary>
        /// Base result: sets Success to "true" and calls Ji. This is reached only when NV returned
        /// without throwing.
        /// </summary>
        public virtual void NW()
        {
            base.C.PV("Success", "true");
            base.C.Ji();
        }
        /// <summary>
        /// Checks the UserId and GroupId connection properties and derives the path prefix v from
        /// them.
        /// </summary>
        private void ResolveResourcePath(vS connection)
        {
            bool check;
            // Passes when lxO.y(connection) is false, when the connection has a UserId, or when
            // the input row has userid. Otherwise it throws the "UserId is missing" error.
            check = (((lxO.y(connection) == false) || (qd.Ft(connection.rE("UserId")) == false)) || (qd.Ft(base.C.JE().Fb("userid")) == false));
            if ((check == false))
            {
                throw led.e("500", "Required Input or Connection Property: [{0}] is missing, or not supported by this query.", new object[] {
                                "UserId"});
            }
            // Passes unless neither UserId nor GroupId is flagged by qd.Ft, so a connection that
            // sets both is rejected.
            check = (qd.Ft(connection.rE("UserId")) || qd.Ft(connection.rE("GroupId")));
            if ((check == false))
            {
                throw led.e("500", "Only one of the properties UserId or GroupId should be specified in the connection string.", new object[] {
                });
            }
            // Example: UserId "u1" gives "users/u1/"; with no UserId, GroupId "g1" gives
            // "groups/g1/"; with neither, the prefix is "me/". The userid input checked above does
            // not feed this prefix.
            check = qd.Ft(connection.rE("UserId"));
            if ((check == false))
            {
                this.v = ("users/" + (connection.rE("UserId") + "/"));
            }
            else
            {
                check = qd.Ft(connection.rE("GroupId"));
                if ((check == false))
                {
                    this.v = ("groups/" + (connection.rE("GroupId") + "/"));
                }
                else
                {
                    this.v = "me/";
                }
            }
        }
        /// <summary>
        /// Returns null, while several of the other handlers here return "".
        /// </summary>
        public virtual string SU()
        {
            string result = null;
            return result;
        }
    } // class lIa
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Adds one file attachment to a message or an event by sending a JSON body to
    /// {url}{v}{messages|events}/{Id}/attachments with the default POST method; aq reports each
    /// parsed response row.
    /// </summary>
    internal class lIk : lIa, wn, JJq
    {
        public override void Nd()
        {
            string destinationType, url, id;
            string attachmentSpec = "";
            deS contentStream;
            Pr builder;
            string body;
            string[] parts;
            string localFile;
            byte[] bytes;
            destinationType = this.a.Fb("DestinationType");
            url = this.a.Fb("url");
            id = this.a.Fb("Id");
            bool check;
            bool other;
            // qd.yx maps "Message" to "messages" and "Event" to "events"; any other
            // DestinationType throws before any other input is checked.
            check = qd.yx(destinationType, "Message");
            if ((check == true))
            {
                destinationType = "messages";
            }
            else
            {
                other = qd.yx(destinationType, "Event");
                if ((other == true))
                {
                    destinationType = "events";
                }
                else
                {
                    throw led.e("500", "This source  is not supported for downloading attachmetns \'{0}\'. Allowed sources are: Message, Event.", new object[] {
                                    destinationType});
                }
            }
            // FileName is required first. The content then comes from the first source present, in
            // this order: LocalFile, ContentBytes, then the "stream:content" stream read through
            // qd.R and qd.by. Without any of them the "required" error is thrown.
            check = qd.Ft(this.a.Fb("FileName"));
            if ((check == false))
            {
                // Example: FileName "a.txt" with LocalFile "C:\in\a.txt" gives
                // "a.txt,@C:\in\a.txt", and with ContentBytes "QUJD" it gives "a.txt,QUJD".
                attachmentSpec = (this.a.Fb("FileName") + ",");
                check = qd.Ft(this.a.Fb("LocalFile"));
                if ((check == false))
                {
                    attachmentSpec = (attachmentSpec + ("@" + this.a.Fb("LocalFile")));
                }
                else
                {
                    check = qd.Ft(this.a.Fb("ContentBytes"));
                    if ((check == false))
                    {
                        attachmentSpec = (attachmentSpec + this.a.Fb("ContentBytes"));
                    }
                    else
                    {
                        other = (((lGG)this).C.ox("stream:content") != null);
                        if ((other == true))
                        {
                            contentStream = ((deS)(((lGG)this).C.ox("stream:content")));
                            attachmentSpec = (attachmentSpec + qd.by(qd.R(contentStream)));
                        }
                        else
                        {
                            throw led.e("500", "Columns {0} are required", new object[] {
                                            "LocalFile or ContentBytes or Content "});
                        }
                    }
                }
            }
            else
            {
                throw led.e("500", "Column {0} is required", new object[] {
                                "FileName"});
            }
            // Id is checked after the attachment inputs, so a missing FileName is reported before
            // a missing Id.
            check = qd.Ft(id);
            if ((check == true))
            {
                throw led.e("500", "Column {0} is required", new object[] {
                                "Id"});
            }
            builder = new Pr();
            builder.y(false);
            body = "";
            check = qd.Ft(attachmentSpec);
            if ((check == false))
            {
                parts = qd.Fv(attachmentSpec, ",");
                body = (body + ("{ \"@odata.type\": \"#microsoft.graph.fileAttachment\", \"Name\": \"" + (parts[0] + "\", \"contentBytes\": \"")));
                // A leading "@" marks a local file: the text after it is read through JdP.I with
                // mode 2, and the bytes go through qd.R and qd.by into contentBytes. Any other
                // text is placed in the body as given.
                check = parts[1].StartsWith("@");
                if ((check == true))
                {
                    localFile = parts[1].Substring(1);
                    bytes = qd.R(JdP.I(((lGG)this).C, localFile, 2));
                    body = (body + qd.by(bytes));
                }
                else
                {
                    body = (body + parts[1]);
                }
                body = (body + "\"},");
            }
            // The text assembled above, ending in "},", goes to builder.y under "/json". w then
            // becomes the builder's text, which NV sends.
            builder.y("/json", body, wI.b, false);
            // Example: url U, v "me/", destination "messages" and Id "m1" give U +
            // "me/messages/m1/attachments".
            this.r = (url + (this.v + (destinationType + ("/" + (id + "/attachments")))));
            this.w = builder.ToString();
        }
        /// <summary>
        /// Parses the response C from the path "/json/" with this object as the handler and
        /// yP(false), so each row reaches aq.
        /// </summary>
        public override void NW()
        {
            string path = "/json/";
            wc reader = new wc(((lGG)this).C);
            reader.yb(this);
            reader.yP(false);
            reader.D(this.C, path);
        }
        /// <summary>
        /// Replaces the returned content with the fixed text "Added Successfully" before calling
        /// Ji.
        /// </summary>
        public virtual void aq(dSv context)
        {
            context.PV("contentBytes", "Added Successfully");
            context.Ji();
        }
        public virtual void SJ(lJY row)
        {
        }
        public virtual void aN(Jbq<lJY> rows)
        {
        }
    } // class lIk
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Supplies connection defaults, OAuth scope selection, fixed strings chosen by schema, and
    /// table and column lookups used by the other handlers.
    /// </summary>
    internal class lIr : lxO
    {
        /// <summary>
        /// The name "AdminAuthURL" passed through the constructor selects the admin scope list in
        /// YU; the default is "AuthURL".
        /// </summary>
        protected internal string r = "AuthURL";
        /// <summary>
        /// Starts as "EWS" and is replaced by the connection's Schema property in YU. Nr and Nb
        /// choose their result by comparing it with "EWS" through qd.yx.
        /// </summary>
        protected internal string eul = "EWS";
        public lIr()
        {
        }
        public lIr(string authUrlName)
        {
            this.r = authUrlName;
        }
        /// <summary>
        /// Sets url, odataversion "4.0", version "2.0", the two OAuth endpoint options and format
        /// "JSON" only when qd.Ft flags their current value, so values the caller has already set
        /// are kept. FP is then called with "user" and "password".
        /// </summary>
        protected internal static void y(lJY options)
        {
            bool isEmpty;
            isEmpty = (qd.Ft(options.Fb("url")) == true);
            if ((isEmpty == true))
            {
                options.gg("url", "https://graph.microsoft.com/v1.0/");
            }
            isEmpty = (qd.Ft(options.Fb("odataversion")) == true);
            if ((isEmpty == true))
            {
                options.gg("odataversion", "4.0");
            }
            isEmpty = (qd.Ft(options.Fb("version")) == true);
            if ((isEmpty == true))
            {
                options.gg("version", "2.0");
            }
            isEmpty = (qd.Ft(options.Fb("OAuthAuthorizationUrl")) == true);
            if ((isEmpty == true))
            {
                options.gg("OAuthAuthorizationUrl", "https://login.microsoftonline.com/common/oauth2/v2.0/authorize");
            }
            isEmpty = (qd.Ft(options.Fb("OAuthAccessTokenUrl")) == true);
            if ((isEmpty == true))
            {
                options.gg("OAuthAccessTokenUrl", "https://login.microsoftonline.com/common/oauth2/v2.0/token");
            }
            isEmpty = (qd.Ft(options.Fb("format")) == true);
            if ((isEmpty == true))
            {
                options.gg("format", "JSON");
            }
            options.FP("user");
            options.FP("password");
        }
        /// <summary>
        /// Builds the OAuth options and chooses the scope. The connection scope is used when it is
        /// set; otherwise the context's "scope" value is used.
        /// </summary>
        public override lJY YU(dSv context)
        {
            lJY options = base.YU(context);
            fO connection = ((fO)(context.ox("connection")));
            string grantType = connection.rE("oauthgranttype");
            string scope = (qd.Ft(connection.rE("scope")) ? context.oJ("scope") : connection.rE("scope"));
            eul = connection.rE("Schema");
            // oauthendpointversion is set to "2.0" on every call, whatever the connection holds.
            options.gg("oauthendpointversion", "2.0");
            bool check;
            lJY result;
            bool isEws;
            // The check is false for a CLIENT grant type or an azureServicePrincipal or
            // azureServicePrincipalCert connection value. That case gets a ".default" scope, on
            // the Outlook resource when the schema matches "ews" and on Graph otherwise.
            check = ((((qd.Ft(grantType) == true) || (qd.yx(grantType, "CLIENT") == false)) && (qd.yx(connection.rE(""), "azureServicePrincipal") == false)) && (qd.yx(connection.rE(""), "azureServicePrincipalCert") == false));
            if ((check == false))
            {
                check = (qd.yx("ews", this.eul) == true);
                if ((check == true))
                {
                    options.gg("scope", "https://outlook.office.com/.default");
                }
                else
                {
                    options.gg("scope", "https://graph.microsoft.com/.default");
                }
            }
            else
            {
                check = (qd.Ft(scope) == false);
                if ((check == true))
                {
                    // A user-supplied scope gets " offline_access" appended when qd.yE returns
                    // false for it. Example: "Mail.Read" then becomes "Mail.Read offline_access".
                    options.gg("scope", (qd.yE(scope, "offline_access", true) ? scope : (scope + " offline_access")));
                }
                else
                {
                    // With no scope supplied, the admin list is used when r is "AdminAuthURL",
                    // then the EWS delegated scope when the schema is EWS, and otherwise the Graph
                    // list led by offline_access.
                    check = (qd.yx(this.r, "AdminAuthURL") == true);
                    if ((check == true))
                    {
                        options.gg("scope", "https://graph.microsoft.com/calendars.readwrite.Shared https://graph.microsoft.com/Contacts.ReadWrite https://graph.microsoft.com/Group.Read.All https://graph.microsoft.com/Group.ReadWrite.All https://graph.microsoft.com/User.ReadWrite.All https://graph.microsoft.com/Mail.ReadWrite.Shared");
                    }
                    else
                    {
                        isEws = (qd.yx(this.eul, "EWS") == true);
                        if ((isEws == true))
                        {
                            options.gg("scope", "https://outlook.office.com/EWS.AccessAsUser.All offline_access");
                        }
                        else
                        {
                            options.gg("scope", "offline_access https://graph.microsoft.com/calendars.readwrite.Shared https://graph.microsoft.com/Contacts.ReadWrite https://graph.microsoft.com/Group.Read.All https://graph.microsoft.com/Group.ReadWrite.All https://graph.microsoft.com/User.ReadWrite.All https://graph.microsoft.com/Mail.ReadWrite.Shared");
                        }
                    }
                }
            }
            result = options;
            return result;
        }
        /// <summary>
        /// Returns one of two fixed strings, chosen by whether eul matches "EWS".
        /// </summary>
        public override string Nr()
        {
            string result = (qd.yx(this.eul, "EWS") ? "ZeJ7cmyqFy8LwP+qMekxP/UUIUn34dCHVClkUg7vTMrhzRpC0ZQWzrYG1woc7ls6" : "AB7dGTxgghTbE6ZosLmL6fxIRguYVdgJAP6YXwcca8fDGsVv5tuhZC9ms4iLrh2F");
            return result;
        }
        /// <summary>
        /// Returns one of two fixed strings, chosen the same way as Nr.
        /// </summary>
        public override string Nb()
        {
            string result = (qd.yx(this.eul, "EWS") ? "Xr8LjKcLCm4aNbGF8uYkgMhoKXsypCEj/WSuDFVLZrNMrFbToh4LtVNQ+8tEF/bD" : "CW2eSz+i1dG9R6Easwni5OQ311IQiwCWSaaOmOZkfBQ=");
            return result;
        }
        /// <summary>
        /// Returns the fixed Graph base address.
        /// </summary>
        public override string NL()
        {
            string result = "https://graph.microsoft.com/";
            return result;
        }
        /// <summary>
        /// Returns the first column from OY.K(connection, tableName) whose he() is not flagged by
        /// qd.Ft, or null when there is none. lIb uses it to find the column that it skips when
        /// updating extended properties.
        /// </summary>
        public static JZS w(fO connection, string tableName)
        {
            JZS[] columns = OY.K(connection, tableName);
            JZS[] candidates = columns;
            for (
            int index = 0;
            (index < candidates.Length);
            index = (index + 1))
            {
                JZS column = candidates[index];
                bool isEmpty = qd.Ft(column.he());
                if ((isEmpty == false))
                {
                    return column;
                }
            }
            return null;
        }
        /// <summary>
        /// With exactly one index, returns that table's name without comparing it to tableName.
        /// Otherwise, a table whose name matches tableName is returned at once; failing that, the
        /// last table whose other:ExpansionUrl passes qd.yE with entityName + "Id" wins, and "" is
        /// returned when none does.
        /// </summary>
        public static string w(string tableName, string entityName, dJY[] tables, Jbq<int> indexes)
        {
            bool check;
            check = (indexes.dW() == 1);
            if ((check == true))
            {
                return tables[indexes.gY(0)].O();
            }
            string result = "";
            for (
            int index = 0;
            (index < indexes.dW());
            index = (index + 1))
            {
                dJY table = tables[indexes.gY(index)];
                // Example: indexes [2, 5], tableName "C" and entityName "Message", where only
                // tables[5] (named "B") has an ExpansionUrl that passes for "MessageId". No name
                // matches, so "B" is returned.
                check = qd.yx(tableName, table.O());
                if ((check == true))
                {
                    return table.O();
                }
                else
                {
                    check = qd.yE(table.it("other:ExpansionUrl"), (entityName + "Id"), true);
                    if ((check == true))
                    {
                        result = table.O();
                    }
                }
            }
            return result;
        }
    } // class lIr
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Deletes one attachment from a message. No body is sent, and the success flag is set once NV
    /// returns.
    /// </summary>
    internal class lIq : lIa
    {
        public override void Nd()
        {
            string url, attachmentId, messageId;
            url = this.a.Fb("url");
            attachmentId = this.a.Fb("attachmentID");
            messageId = this.a.Fb("MessageId");
            // Example: url U, v "me/", MessageId "m1" and attachmentID "a1" give U +
            // "me/messages/m1/attachments/a1". Neither id is checked before use.
            this.r = (url + (this.v + ("messages/" + (messageId + ("/attachments/" + attachmentId)))));
            this.j = "DELETE";
        }
        /// <summary>
        /// Same outcome as lIa.NW: Success is set to "true" and Ji is called on the context.
        /// </summary>
        public override void NW()
        {
            ((lGG)this).C.PV("Success", "true");
            ((lGG)this).C.Ji();
        }
    } // class lIq
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Dismisses an event reminder by posting with no body to
    /// {url}{v}events/{EventId}/dismissReminder, using NV and NW from lIa.
    /// </summary>
    internal class lIH : lIa
    {
        public override void Nd()
        {
            string url, eventId;
            url = this.a.Fb("url");
            eventId = this.a.Fb("EventId");
            bool isEmpty;
            isEmpty = qd.Ft(eventId);
            if ((isEmpty == true))
            {
                throw led.e("500", "Column {0} is required", new object[] {
                                "EventId"});
            }
            this.r = (url + (this.v + ("events/" + (eventId + "/dismissReminder"))));
        }
    } // class lIH
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Downloads attachments, or a whole message as .eml. Nd picks the address and response path,
    /// and NV either sends its own GET for the raw message or defers to lIa.NV. NW parses the
    /// attachment rows, and aq writes each one to a folder or a stream or returns it in the row.
    /// </summary>
    internal class lIt : lIa, wn, JJq
    {
        /// <summary>
        /// s is the response path that NW parses: "/json/value" for a list of attachments, or
        /// "/json" for a single one.
        /// </summary>
        internal string s;
        /// <summary>
        /// This j hides lIa's j. It holds the DownloadTo folder, while the HTTP method is set
        /// through base.j.
        /// </summary>
        internal string j;
        private bool keepBase64 = false;
        /// <summary>
        /// eum is true when DownloadInEmlFormat asks for the raw message from .../$value, in which
        /// case NV handles the whole result and NW does nothing.
        /// </summary>
        internal bool eum = false;
        private deS outputStream;
        public override void Nd()
        {
            bool check;
            string url;
            string source;
            string sourceId;
            string attachmentId;
            base.j = "GET";
            this.s = "/json/value";
            this.eum = qd.yv(this.a.Fb("DownloadInEmlFormat"), false);
            this.j = qd.yq(this.a.Fb("DownloadTo"), ((string)(null)));
            // The optional output stream comes from the context under "stream:FileStream".
            this.outputStream = ((deS)(((lGG)this).C.ox("stream:FileStream")));
            this.keepBase64 = qd.yx(this.a.Fb("Encoding"), "base64");
            // eln.M(Zt.bss, "DownloadAttachments") is called only when a DownloadTo folder is
            // supplied.
            check = qd.Ft(this.j);
            if ((check == false))
            {
                eln.M(Zt.bss, "DownloadAttachments");
            }
            url = this.a.Fb("url");
            source = this.a.Fb("AttachmentSource");
            check = qd.yx(source, "Message");
            if ((check == true))
            {
                source = "messages";
            }
            else
            {
                check = qd.yx(source, "Event");
                if ((check == true))
                {
                    source = "events";
                }
                else
                {
                    throw led.e("500", "This source  is not supported for downloading attachmetns \'{0}\'. Allowed sources are: Message, Event.", new object[] {
                                    source});
                }
            }
            sourceId = this.a.Fb("SourceId");
            attachmentId = this.a.Fb("AttachmentId");
            // A userId input replaces the prefix that ResolveResourcePath chose in K.
            check = qd.Ft(this.a.Fb("userId"));
            if ((check == false))
            {
                this.v = ("users/" + (this.a.Fb("userId") + "/"));
            }
            check = this.eum;
            if ((check == false))
            {
                // Without an AttachmentId every attachment of the source is listed, which a stream
                // cannot take, so that case throws "400". Example: url U, v "me/" and SourceId
                // "m1" give U + "me/messages/m1/attachments", read under "/json/value".
                check = qd.Ft(attachmentId);
                if ((check == true))
                {
                    check = this.outputStream != null;
                    if ((check == true))
                    {
                        throw led.e("400", "Stream is not supported for multiple attachments download", new object[] {
                        });
                    }
                    this.r = (url + (this.v + ("messages/" + (sourceId + "/attachments"))));
                }
                else
                {
                    // With an AttachmentId a single attachment is fetched, so NW parses the
                    // "/json" object rather than a list.
                    this.r = (url + (this.v + (source + ("/" + (sourceId + ("/attachments/" + attachmentId))))));
                    this.s = "/json";
                }
            }
            else
            {
                this.r = (url + (this.v + (source + ("/" + (sourceId + "/$value")))));
            }
        }
        /// <summary>
        /// For .eml the request is built here rather than in lIa.NV. Its content is written to a
        /// file when DownloadTo is set, or returned in contentBytes through qd.bd otherwise, and
        /// Success is set to "true" either way.
        /// </summary>
        public override void NV()
        {
            bool check;
            check = this.eum;
            if ((check == true))
            {
                Yt request = new Yt(this.a, eln.rJ());
                string filePath;
                char lastChar;
                byte[] content;
                request.bd(this.r);
                check = this.outputStream != null;
                if ((check == true))
                {
                    request.Fj(this.outputStream);
                }
                request.yb(("Bearer " + this.a.Fb("oauthaccesstoken")));
                lO connection = new lO(request);
                filePath = null;
                check = qd.Ft(this.j);
                if ((check == false))
                {
                    lastChar = this.j[(this.j.Length - 1)];
                    // When qd.yO accepts the trimmed DownloadTo against ".eml", it is used as the
                    // file path. Otherwise "Attachment.eml" is appended, after a "\" unless the
                    // value already ends in "\" or "/". Example: "C:\out" gives
                    // "C:\out\Attachment.eml".
                    filePath = this.ValidateDownloadPath((qd.yO(this.j.Trim(), ".eml", true) ? this.j : ((((lastChar == '\\') || (lastChar == '/')) ? this.j : (this.j + "\\")) + "Attachment.eml")));
                }
                content = new Yk().u(connection, "GET");
                check = qd.Ft(this.j);
                if ((check == false))
                {
                    JdP.p(((lGG)this).C, content, filePath, 2);
                }
                else
                {
                    ((lGG)this).C.PV("contentBytes", qd.bd(content));
                }
                ((lGG)this).C.PV("Success", "true");
                ((lGG)this).C.Ji();
            }
            else
            {
                // Every non-.eml download goes through lIa.NV with the GET method and the address
                // set in Nd.
                base.NV();
            }
        }
        /// <summary>
        /// Parses the response only when eum is false, because the .eml path in NV has already
        /// finished and called Ji.
        /// </summary>
        public override void NW()
        {
            wc reader;
            bool check = this.eum;
            if ((check == false))
            {
                reader = new wc(((lGG)this).C);
                reader.yb(this);
                reader.yP(false);
                reader.D(this.C, this.s);
            }
        }
        /// <summary>
        /// Handles one attachment row. When qd.bu returns null for contentBytes, the row is passed
        /// on through Ji unchanged.
        /// </summary>
        public virtual void aq(dSv context)
        {
            lJY row = context.JS();
            byte[] content;
            string downloadTo;
            string name;
            int counter;
            string filePath;
            content = qd.bu(row.Fb("contentBytes"));
            downloadTo = row.Fb("downloadTo");
            name = row.Fb("name");
            string fileName;
            fileName = "";
            bool check;
            if ((content != null))
            {
                check = (qd.Ft(downloadTo) == false);
                if ((check == true))
                {
                    counter = 1;
                    fileName = name;
                    // Picks a file name that qd.yF does not report as existing. Example: if qd.yt
                    // gives "report" and qd.yy gives ".pdf" for "report.pdf", the names tried are
                    // "report.pdf", then "report(1).pdf", "report(2).pdf" and so on.
                    while ((qd.yF((downloadTo + fileName)) == true))
                    {
                        try
                        {
                            fileName = ((((((qd.yt(name) + "(") + System.Convert.ToString(counter)) + ")") + qd.yy(name))));
                        }
                        catch (System.IO.IOException exception)
                        {
                            throw new rq(exception);
                        }
                        counter = (counter + 1);
                    }
                    // The final path must pass ValidateDownloadPath and lie inside downloadTo, or
                    // the "500" error is thrown before anything is written.
                    filePath = this.ValidateDownloadPath(qd.l(downloadTo, fileName));
                    if ((this.IsInsideFolder(downloadTo, filePath) == false))
                    {
                        throw led.e("500", "The download location is invalid : \'{0}\'", new object[] {
                                        filePath});
                    }
                    check = qd.Ft(downloadTo);
                    if ((check == false))
                    {
                        JdP.p(context, content, filePath, 2);
                        // After the file is written, the row reports "Downloaded Successfully" in
                        // place of the content.
                        row.gg("contentBytes", "Downloaded Successfully");
                    }
                }
                else
                {
                    check = this.outputStream != null;
                    if ((check == true))
                    {
                        try
                        {
                            // An IOException while writing to the stream is ignored, so the row is
                            // still returned.
                            this.outputStream.oV(qd.bu(row.Fb("contentBytes")));
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                    // Unless Encoding is "base64", contentBytes is replaced by qd.bb of its
                    // original value.
                    check = this.keepBase64;
                    if ((check == false))
                    {
                        row.gg("contentBytes", qd.bb(row.Fb("contentBytes")));
                    }
                }
            }
            context.Ji();
        }
        public virtual void aN(Jbq<lJY> rows)
        {
        }
        public virtual void SJ(lJY row)
        {
        }
        /// <summary>
        /// Appends one separator to the trimmed full folder path, so a sibling such as
        /// "C:\outside\a" does not match "C:\out". Example: for folder "C:\out", "C:\out\..\x.txt"
        /// resolves to "C:\x.txt" and is rejected; the comparison ignores case.
        /// </summary>
        private bool IsInsideFolder(string folder, string path)
        {
            string basePath = System.IO.Path.GetFullPath(folder).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Throws "500" unless qd.yq accepts the path; the path itself is returned unchanged.
        /// </summary>
        private string ValidateDownloadPath(string path)
        {
            bool isValid;
            isValid = (qd.yq(path) == true);
            if ((isValid == false))
            {
                throw led.e("500", "The download location is invalid : \'{0}\'", new object[] {
                                path});
            }
            string result;
            result = path;
            return result;
        }
    } // class lIt
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Prepares a query with the OData "4.0" timestamp format and default connection options, then
    /// runs base.YW.
    /// </summary>
    internal class lIn : lGI, Sw
    {
        public virtual void EY(dSv context)
        {
            base.j(context);
            this.c("yyyy-MM-dd\'T\'HH:mm:ss.fffZ");
            this.E = "4.0";
            lIr.y(((lGG)this).a);
            leU parser = new leU();
            // The parser reads C. useetags is set to "false" before YW runs, and a receives the
            // parser's c() result.
            parser.R(this.C);
            ((lGG)this).a.gg("useetags", "false");
            this.ell = false;
            this.a = parser.c();
            try
            {
                base.YW(context);
            }
            catch (kU exception)
            {
                string message = qd.bC(exception);
                if ((message.Contains("Resource could not be discovered.") == true))
                {
                    throw new JPJ(message);
                }
                throw;
            }
        }
        /// <summary>
        /// Explicit implementation of Sw.SU, so this result is reached only through an Sw
        /// reference.
        /// </summary>
        string Sw.SU()
        {
            string result = this.Q();
            return result;
        }
    } // class lIn
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Update handler. For the "ExtendedProperties" table it builds the target address, post data
    /// and link itself; any other table name, lowercased, goes through base.YW.
    /// </summary>
    internal class lIb : lGe, Sw
    {
        protected internal JZS k;
        internal string s = "";
        public virtual void EY(dSv context)
        {
            base.j(context);
            this.c("yyyy-MM-dd\'T\'HH:mm:ss.fffZ");
            this.E = "4.0";
            lIr.y(((lGG)this).a);
            leU parser = new leU();
            parser.R(this.C);
            this.s = parser.UO();
            this.ell = false;
            this.H = parser.c();
            string entity, entityId;
            bool isExtended;
            isExtended = qd.yx(this.s, "ExtendedProperties");
            if ((isExtended == true))
            {
                entity = parser.D("Entity", "");
                entityId = parser.D("EntityId", "");
                // Example: Entity "Message" and EntityId "x1" give B "messages" and append
                // "messages/x1" to H.
                this.B = (entity.ToLower() + "s");
                this.H = (this.H + (this.B + ("/" + entityId)));
                ((lGG)this).a.gg("postdata", this.BuildPostData(parser.UM(), parser.cp()));
                ((lGG)this).a.gg("useetags", "false");
                // K receives a null key map, a new lvG, B and H, with the operation "update".
                this.K(context, ((dbw<string, JZS>)(null)), new lvG(), this.B, "", this.H, "update", null);
            }
            else
            {
                this.B = this.s.ToLower();
                base.YW(context);
            }
        }
        /// <summary>
        /// Adds each query value to the post data under "json/" plus its column's
        /// other:insertxpath, typed by OY.jf. A column is included unless qd.yv, with default true,
        /// says other:includeinpostdata is false. The enumerator is disposed in finally, even when
        /// a lookup throws.
        /// </summary>
        private string BuildPostData(JvG query, SO columns)
        {
            Pq builder = new Pq();
            JGt<JGf> enumerator = query.l().dY().j();
            try
            {
                while (enumerator.MoveNext())
                {
                    JGf value = enumerator.Current;
                    JZS column = columns.j(value.K());
                    bool include;
                    include = qd.yv(column.it("other:includeinpostdata"), true);
                    if ((include == true))
                    {
                        builder.y(("json/" + column.it("other:insertxpath")), value.Vk().VC().I(""), OY.jf(column.j(), wZ.ame));
                    }
                }
            }
            finally
            {
                if ((enumerator != null))
                {
                    enumerator.Dispose();
                }
            }
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Does anything only for "ExtendedProperties". Each query value whose name is in columns
        /// is passed to R, except the column found by lIr.w and any column with other:reflectvalue.
        /// The link built from the columns, the query and the table is then stored under "link".
        /// </summary>
        public override void x(JvG query, SO columns, dJY table, string prefix, dbw<string, JZS> keyColumns)
        {
            bool isExtended;
            isExtended = qd.yx(this.s, "ExtendedProperties");
            if ((isExtended == true))
            {
                JGt<JGf> enumerator = query.l().dY().j();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        JGf current = enumerator.Current;
                        bool check;
                        check = columns.I(current.K());
                        if ((check == true))
                        {
                            JZS column = columns.j(current.K());
                            this.k = lIr.w(((fO)(this.eln)), table.O());
                            // A value that reports Vr() becomes "", and any other value is
                            // converted with the connection's settings.
                            string value = (current.Vr() ? "" : current.Vk().VC().G("", this.eln.bC().A()));
                            check = ((this.k != null) && (qd.yx(current.K(), this.k.A()) == true));
                            // check is reassigned. It now holds only when the value is not the
                            // lIr.w column and qd.yv, with default false, does not mark the column
                            // as reflectvalue.
                            check = ((check == false) && (qd.yv(column.it("other:reflectvalue"), false) == false));
                            if ((check == true))
                            {
                                this.R(column, value, table, prefix, keyColumns);
                            }
                        }
                    }
                }
                finally
                {
                    if ((enumerator != null))
                    {
                        enumerator.Dispose();
                    }
                }
                string link = this.T(this.O(columns, query), this.y(((JZI)(table))), "  ", prefix);
                ((lGG)this).a.gg("link", link);
            }
        }
        public virtual string SU()
        {
            string result = "";
            return result;
        }
    } // class lIb
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Chooses the handler for operationName and registers it through context.oN. Each name is
    /// compared on its own through qd.yx, and a name that matches none registers nothing.
    /// </summary>
    internal class lIf : lGG, Sw
    {
        public virtual void EY(dSv context)
        {
            string operationName = context.oJ("operationName");
            eln = ((vS)(context.ox("connection")));
            // eln is set from the connection, and M is called with the constraint types before any
            // handler is chosen.
            eln.M(context.oJ("constraintTypes"), operationName);
            bool matches;
            matches = qd.yx(operationName, "GetOAuthAuthorizationURL");
            if ((matches == true))
            {
                context.oN(new lIO());
            }
            matches = qd.yx(operationName, "GetOAuthAccessToken");
            if ((matches == true))
            {
                context.oN(new lIc());
            }
            matches = qd.yx(operationName, "GetAdminOAuthAuthorizationURL");
            if ((matches == true))
            {
                context.oN(new lIv());
            }
            matches = qd.yx(operationName, "RefreshOAuthAccessToken");
            if ((matches == true))
            {
                // Refreshing a token uses the same handler as GetOAuthAccessToken.
                context.oN(new lIc());
            }
            matches = qd.yx(operationName, "AddAttachments");
            if ((matches == true))
            {
                context.oN(new lIk());
            }
            matches = qd.yx(operationName, "DismissEventReminder");
            if ((matches == true))
            {
                context.oN(new lIH());
            }
            matches = qd.yx(operationName, "DownloadAttachments");
            if ((matches == true))
            {
                context.oN(new lIt());
            }
            matches = qd.yx(operationName, "ForwardMail");
            if ((matches == true))
            {
                context.oN(new lIx());
            }
            matches = qd.yx(operationName, "MoveMail");
            if ((matches == true))
            {
                context.oN(new lIZ());
            }
            matches = qd.yx(operationName, "ReplyToMessage");
            if ((matches == true))
            {
                context.oN(new lek());
            }
            matches = qd.yx(operationName, "RespondToEvent");
            if ((matches == true))
            {
                context.oN(new ler());
            }
            matches = qd.yx(operationName, "SendMail");
            if ((matches == true))
            {
                context.oN(new leq());
            }
            matches = qd.yx(operationName, "SnoozeEventReminder");
            if ((matches == true))
            {
                context.oN(new leH());
            }
            matches = qd.yx(operationName, "DeleteAttachment");
            if ((matches == true))
            {
                context.oN(new lIq());
            }
        }
        public virtual string SU()
        {
            string result = null;
            return result;
        }
    } // class lIf
} // namespace ceo230G
namespace ceo230G
{
    using System;
    using EvdeFen.ODBCm;
    using System.Data.Odbc;
    /// <summary>
    /// Query handler that also walks nested mail folders. For "mailfolders" with no id filter, each
    /// folder that reports child folders queues a childFolders page, and a depth map stored in the
    /// paging state limits how deep this recursion goes.
    /// </summary>
    internal class lIm : lGS, Sw
    {
        protected internal JvG s = null;
        protected internal string U = null;
        protected internal leU d = null;
        /// <summary>
        /// maxDepth is read from DirectoryRetrievalDepth with default 5; -1 removes the limit in
        /// AddChildFolderPage.
        /// </summary>
        private int maxDepth = 0;
        /// <summary>
        /// depthById maps a folder id to its depth. It is saved under "depthById" with each queued
        /// page and read back in EY when a later page arrives.
        /// </summary>
        private dbw<string, int> depthById = new dbw<string, int>();
        private int currentDepth = 0;
        private bool hasNoIdFilter = false;
        public virtual void EY(dSv context)
        {
            base.j(context);
            this.c("yyyy-MM-dd\'T\'HH:mm:ss.fffZ");
            ((lGG)this).E = "4.0";
            emz = 999;
            maxDepth = eln.kx("DirectoryRetrievalDepth", 5);
            lIr.y(this.a);
            s = ((JvG)(context.ox("query")));
            // hasNoIdFilter holds when qd.Ft flags the "id" value that OY.jP returns. Only such
            // queries expand child folders, so a query for a specific id is not recursed.
            hasNoIdFilter = qd.Ft(OY.jP(s.u().dq(), "id"));
            U = s.l().VL();
            ell = false;
            d = new leU(s.u().dq());
            emo = d;
            d.R(((lGG)this).C);
            // emp starts as the parser's base address; AddChildFolderPage later replaces it with a
            // child folder's address.
            emp = d.c();
            bool check;
            check = (d.UG() == true);
            if ((check == true))
            {
                emq = emp;
            }
            g = d.Up();
            ems = d.Uc();
            emo.gT(d.Uy());
            emo.gv(true);
            elq = d.UQ();
            check = (qd.Ft(d.Us()) == false);
            if ((check == true))
            {
                this.a.gg("customurlparams", d.Us());
            }
            check = ((s != null) && (qd.yx(U, "CalendarView") == true));
            if ((check == true))
            {
                emw = false;
            }
            // On a later mailfolders page, the folder id is taken from the rows@next address after
            // d.c() + "/". Its recorded depth then becomes currentDepth, so depth counting carries
            // on across pages.
            check = ((qd.yx(U, "mailfolders") && (qd.Ft(((lGG)this).C.oJ("rows@next")) == false)) && (qd.Fv(context.oJ("rows@next"), (d.c() + "/")).Length > 1));
            if ((check == true))
            {
                string folderId = qd.Fv(qd.Fv(context.oJ("rows@next"), (d.c() + "/"))[1], "/")[0];
                depthById = ((dbw<string, int>)(OY.jY(OY.jt(context), "depthById")));
                check = ((depthById != null) && (depthById.j() > 0));
                check = (check && depthById.ContainsKey(folderId));
                if ((check == true))
                {
                    check = (qd.yE(context.oJ("rows@next"), "skip", true) == false);
                    if ((check == true))
                    {
                        currentDepth = depthById.u(folderId);
                    }
                    else
                    {
                        currentDepth = depthById.y(folderId);
                    }
                }
            }
            try
            {
                this.y(context);
            }
            catch (kU exception)
            {
                string message = qd.bC(exception);
                check = ((message.Contains("Resource could not be discovered.") == true) || (message.Contains("REST API is not yet supported for this mailbox.") == true));
                if ((check == true))
                {
                    throw new JPJ(message);
                }
                check = (qd.yE(message, "ErrorInvalidId", true) == false);
                if ((check == true))
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// For "ExtendedProperties", expands emo.T() and maps json/id to the entityid column, with
        /// rows pushed from singleValueExtendedProperties.
        /// </summary>
        public override void Na()
        {
            bool isExtended;
            isExtended = (qd.yx(s.l().VL(), "ExtendedProperties") == true);
            if ((isExtended == true))
            {
                this.a.gg("expand", emo.T());
                this.a.gg("elementmap:path", "json/id");
                this.a.gg("elementmap:name", "entityid");
                this.a.gg("pushOnNavigation", "singleValueExtendedProperties");
                enc = "singleValueExtendedProperties";
            }
        }
        /// <summary>
        /// For mailfolders with a select list, appends childfoldercount unless qd.yE finds it,
        /// because SJ needs it to decide on recursion. Example: "id,displayName" becomes
        /// "id,displayName,childfoldercount".
        /// </summary>
        protected internal override string kU(string select, Jbq<JZS> columns, bool includeAll, bool includeKeys)
        {
            string selected = base.kU(select, columns, includeAll, includeKeys);
            string result;
            bool check;
            check = ((qd.yx(U, "mailfolders") == false) || qd.Ft(selected));
            if ((check == false))
            {
                check = (qd.yE(selected, "childFolderCount", true) == false);
                if ((check == true))
                {
                    selected = (selected + ",childfoldercount");
                }
            }
            result = selected;
            return result;
        }
        public override void SJ(lJY row)
        {
            bool check;
            check = (qd.yx(U, "mailfolders") && (hasNoIdFilter == true));
            if ((check == true))
            {
                // The count is read through qd.yE with fallback 0, so a missing or unreadable
                // count queues no child page.
                check = (qd.yE(row.Fb("childFolderCount"), 0) > 0);
                if ((check == true))
                {
                    this.AddChildFolderPage(row);
                }
            }
            // The row itself is passed on after any child page has been queued.
            base.SJ(row);
        }
        /// <summary>
        /// Queues a folder's childFolders page only when currentDepth is below maxDepth, or
        /// maxDepth is -1. Example: with maxDepth 5, currentDepth 0 and folder "f1", it records
        /// depth 1 for "f1" and passes d.c() + "/f1/childFolders" to the page provider through kW.
        /// </summary>
        private void AddChildFolderPage(lJY row)
        {
            bool check;
            check = ((currentDepth < maxDepth) || (maxDepth == -1));
            if ((check == true))
            {
                string folderId = row.Fb("id");
                emp = (d.c() + ("/" + (folderId + "/childFolders")));
                depthById.y(folderId, (currentDepth + 1));
                Jwq pageProvider = ((Jwq)(((lGG)this).C.ox("pageprovider")));

                pageProvider.kW(emp);
                // The map is stored back in the paging state so that EY can restore the depth when
                // the queued page is processed.
                OY.VG(OY.jt(((lGG)this).C), "depthById", depthById);
            }
        }
    } // class lIm
} // namespace ceo230G
