/*
 * Runs Twitter table queries and named Twitter operations. TwitterOperation.Execute checks the
 * OAuth settings first. It then either runs a named operation directly, or loads the queried
 * table's columns and remaps the table's operation name with ResolveOperation. From there it
 * either pages a stream connection kept in a static table keyed by connectionid, or turns id
 * filters and the row limit into request inputs before one request. TwitterAttributeBuilder walks
 * a query's condition tree into name/value filters and clears its pushedDown flag, or throws, for
 * parts the API cannot take. TwitterTestConnection makes one authenticated call to prove the
 * credentials. TwitterOperationRegistry holds the operation types by name, the connector's default
 * settings and the enumerator chain used on results.
 */
namespace TwitterConnector {
    /// <summary>
    /// StartStreaming fills the stream fields below and PageThroughConnection reads them. Execute
    /// sets columns before MapColumns, ApplyIdFilters or StartStreaming read it, and
    /// ResolveOperation is the only place that sets isStreaming.
    /// </summary>
    internal class TwitterOperation : ConnectorOperation, CommandBase, IFileOperation {
        /// <summary>
        /// This is the most times PageThroughConnection calls BP on the stream in one request.
        /// StartStreaming sets it from streampagesize, or to 1 whenever a positive stream timeout
        /// is in effect.
        /// </summary>
        private int pageSize;
        private ColumnDefinition[] columns;
        /// <summary>
        /// This is the stream for the current request. It is either taken from the static
        /// StreamConnections table under the request's connectionid, or newly created and stored
        /// there.
        /// </summary>
        protected internal StreamConnection Connection2;
        /// <summary>
        /// The Follow, Track, Language and Locations inputs are kept here so PageThroughConnection
        /// can copy them onto the stream's row before every page.
        /// </summary>
        private string follow;
        private string track;
        private string language;
        private string locations;
        /// <summary>
        /// A value above 0 limits streaming to one page per request. StartStreaming turns anything
        /// else into 0 before it is handed to Bo.
        /// </summary>
        private int streamTimeout;
        /// <summary>
        /// InitializeRequest runs before anything reads Connection, Request or Query. Throughout,
        /// an input counts as given when StringUtil.Pl returns false for it. When Query.l() is
        /// true, the operation name runs unchanged through RunOperation. Otherwise the table path
        /// loads columns, remaps the name, and then either streams or runs a filtered, limited
        /// query.
        /// </summary>
        public void Execute(OperationContext context) {
            InitializeRequest(context, true);
            string accessToken = ConnectionConfigurator.GetAccessToken(base.Connection);
            string accessTokenSecret = ConnectionConfigurator.GetAccessTokenSecret(base.Connection);
            // appOnly is read from the useapponlyauthentication connection property only when that
            // property is given; otherwise it stays false.
            bool appOnly = false;
            if (!StringUtil.Pl(base.Connection.eC("useapponlyauthentication"))) {
                appOnly = StringUtil.TF(base.Connection.eC("useapponlyauthentication"), false);
            }
            string operationName = context.Gr("operationname");
            // Only twitterAuth and twitterGetUserAuthorizationURL skip the credential check below.
            if (!operationName.Equals("twitterAuth") && !operationName.Equals("twitterGetUserAuthorizationURL")) {
                // With appOnly false, both accessToken and accessTokenSecret must be given. With
                // appOnly true, only accessToken is tested. For example, app-only on with a token
                // but no secret passes, while a missing token throws in either mode.
                bool authenticated = (!StringUtil.Pl(accessToken) && !StringUtil.Pl(accessTokenSecret) || appOnly) && (!StringUtil.Pl(accessToken) || !appOnly);
                if (!authenticated) {
                    throw TwitterErrors.Create("Operation", "Authentication is required in all requests to Twitter. Please set the OAuth connection properties.", new object[0]);
                }
            }
            base.CurrentRow = Context.Br();
            // CopyInputs runs with the new CurrentRow and Context only when the pseudocolumns
            // input is given and contains a '*' somewhere, for example "*" or "a,*". Any other
            // value skips the copy.
            if (!StringUtil.Pl(context.Gr("pseudocolumns")) && context.Gr("pseudocolumns").IndexOf('*') != -1) {
                ConnectionConfigurator.CopyInputs(base.CurrentRow, Context);
            }
            if (Query.l()) {
                RunOperation(operationName);
            } else {
                IQueryNode queryNode = Query.R();
                ITableNameRef table = queryNode.Hk();
                // The column definitions are fetched once per request here. MapColumns and the
                // BuildWhere calls in ApplyIdFilters and StartStreaming all read this array, so it
                // must be set before either branch below.
                columns = ConnectionHelper2.j((ConnectionSettings)base.Connection, table.c(), table.h(), table.m());
                operationName = ResolveOperation(context, accessToken, accessTokenSecret, operationName);
                // isStreaming can only become true inside ResolveOperation, for
                // twitterStatusStreaming, so this test has to come after that call.
                if (isStreaming) {
                    StartStreaming();
                } else {
                    // ApplyIdFilters comes first because its BuildWhere call sets the flag that
                    // ApplyLimit reads through GetPushedDown. In TwitterAttributeBuilder,
                    // BuildWhere resets that flag to true on every call.
                    ApplyIdFilters(operationName);
                    ApplyLimit();
                    ExecuteQuery();
                }
            }
        }
        /// <summary>
        /// Reads the stream settings and records column mappings on Request. It then reuses the
        /// stream stored under the request's connectionid, or builds a new one, and pages through
        /// it. A ConnectionException whose text mentions timeout drops the stream instead of
        /// failing the request.
        /// </summary>
        private void StartStreaming() {
            streamTimeout = StringUtil.O(Request.BH("streamtimeout"), 0);
            pageSize = StringUtil.O(Request.BH("streampagesize"), 50);
            follow = StringUtil.TX(Request.BH("Follow"), null);
            track = StringUtil.TX(Request.BH("Track"), null);
            language = StringUtil.TX(Request.BH("Language"), null);
            locations = StringUtil.TX(Request.BH("Locations"), null);
            // MapColumns is given throwaway collections here. Only the inputs it writes to Request
            // (xpath maps, metrics and defaults) matter on the streaming path.
            MapColumns(new ColumnFilter<string>(), new ConnectionPropertySet());
            Request.Az("timeout", "0");
            Request.Az("streamtype", "public");
            // A positive timeout forces one page per request, both in the streampagesize input and
            // in the local pageSize that PageThroughConnection loops on. A zero or negative
            // timeout such as -5 is stored as 0.
            if (streamTimeout > 0) {
                Request.Az("streampagesize", "1");
                pageSize = 1;
            } else {
                streamTimeout = 0;
            }
            try {
                // A stored stream is kept only when rows@next is given. A request without
                // rows@next passes the old stream to CH and builds a new one below.
                Connection2 = StreamConnections.Y(Request.BH("connectionid"));
                if (Connection2 != null && StringUtil.Pl(Request.BH("rows@next"))) {
                    Connection2.CH();
                    Connection2 = null;
                }
                if (Connection2 == null) {
                    // Simple filtering makes BuildWhere key each supported comparison by its bare
                    // column name, as BuildSimpleFilter does. Each key then becomes a
                    // parameter:name# input followed by a parameter:value# input.
                    Capabilities.SetUseSimpleFilter(true);
                    ConnectionPropertySet filters = Capabilities.BuildWhere(Query.R(), Parameters, new ColumnCollection(columns));
                    IEnumeratorWrapper keys = filters.Y();
                    while (keys.CM()) {
                        string name = (string)keys.Cq();
                        string value = (string)filters.E(name);
                        Request.Az("parameter:name#", name);
                        Request.Az("parameter:value#", value);
                    }
                    // The new stream is built from the prepared Request. It is registered in the
                    // shared table before the first page, so a later request with the same
                    // connectionid and a given rows@next finds it.
                    Connection2 = Context.AL(new FilterStreamConnector(), Request);
                    Connection2.Bo(streamTimeout);
                    Connection2.Br(1);
                    StreamConnections.j(Request.BH("connectionid"), Connection2);
                    PageThroughConnection();
                } else if (Connection2.Ce()) {
                    PageThroughConnection();
                } else {
                    Connection2.CH();
                    Connection2 = null;
                }
            } catch (ConnectionException ex) {
                // The test is case-insensitive because of ToLower, so "Timeout" or "TIMEOUT" in
                // StringUtil.bS(ex) also matches. A matching error ends the request quietly after
                // CH, and every other ConnectionException is rethrown.
                if (StringUtil.bS(ex).ToLower().Contains("timeout")) {
                    if (Connection2 != null)
                        Connection2.CH();
                    Connection2 = null;
                } else {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Picks a more specific API operation from the inputs that are given. Remapped names are
        /// written to the OperationName property, which ExecuteQuery passes to CreateOperation. The
        /// return value is the incoming name, or twitterStatusShow for a favorite with an id, and
        /// ApplyIdFilters uses it as a request key.
        /// </summary>
        private string ResolveOperation(OperationContext context, string accessToken, string accessTokenSecret, string operationName) {
            string result;
            // For streaming the returned name is empty, and Execute takes the streaming path
            // without using it.
            if (operationName.Equals("twitterStatusStreaming")) {
                isStreaming = true;
                result = "";
            } else {
                // For the home timeline, the first match wins, in this order: id, then user_id or
                // screen_name, then from_user_screen_name or from_user_id (copied to screen_name
                // or user_id), then a list, then searchterms from the input or the connection. If
                // nothing matches, the home timeline is kept when both token and secret are given,
                // and the call throws otherwise.
                if (operationName.Equals("twitterStatusHomeTimeline")) {
                    if (!StringUtil.Pl(context.Gr("id"))) {
                        OperationName = "twitterStatusShow";
                    } else if (!(StringUtil.Pl(context.Gr("user_id")) && StringUtil.Pl(context.Gr("screen_name")))) {
                        OperationName = "twitterStatusUserTimeline";
                    } else if (!StringUtil.Pl(context.Gr("from_user_screen_name"))) {
                        Request.Az("screen_name", context.Gr("from_user_screen_name"));
                        OperationName = "twitterStatusUserTimeline";
                    } else if (!StringUtil.Pl(context.Gr("from_user_id"))) {
                        Request.Az("user_id", context.Gr("from_user_id"));
                        OperationName = "twitterStatusUserTimeline";
                    } else if (!(StringUtil.Pl(context.Gr("list_id")) && (StringUtil.Pl(context.Gr("slug")) || StringUtil.Pl(context.Gr("owner_user_id")) && StringUtil.Pl(context.Gr("owner_screen_name"))))) {
                        OperationName = "twitterListStatuses";
                    } else if (!StringUtil.Pl(context.Gr("searchterms"))) {
                        OperationName = "twitterSearch";
                    } else if (!StringUtil.Pl(ConnectionConfigurator.GetSearchTerms(base.Connection))) {
                        Request.Az("searchterms", ConnectionConfigurator.GetSearchTerms(base.Connection));
                        OperationName = "twitterSearch";
                    } else if (StringUtil.Pl(accessToken) || StringUtil.Pl(accessTokenSecret)) {
                        throw TwitterErrors.Create("Operation", "You must specify the SearchTerms, User, or List fields to retrieve Tweets with application-only authentication.", new object[0]);
                    }
                } else if (operationName.Equals("twitterStatusUpdate")) {
                    // A status update becomes a retweet when id is given, or when retweetid is
                    // given; in the second case retweetid is first copied into the id input.
                    if (!StringUtil.Pl(context.Gr("id"))) {
                        OperationName = "twitterStatusRetweet";
                    } else if (!StringUtil.Pl(context.Gr("retweetid"))) {
                        Request.Az("id", context.Gr("retweetid"));
                        OperationName = "twitterStatusRetweet";
                    }
                } else if (operationName.Equals("twitterDirectMessageSent") || operationName.Equals("twitterDirectMessageList")) {
                    // Both direct-message tables switch to fetching a single message once an id is
                    // given.
                    if (!StringUtil.Pl(context.Gr("id"))) {
                        OperationName = "twitterDirectMessageGet";
                    }
                } else if (operationName.Equals("twitterStatusRetweetsOfMe")) {
                    if (!StringUtil.Pl(context.Gr("id"))) {
                        OperationName = "twitterStatusRetweetsId";
                    }
                } else if (operationName.Equals("twitterUserLookup")) {
                    // If none of user_id, screen_name, id or searchterms is given, the lookup
                    // falls back to screen_name "twitter". A given id is copied to user_id, and
                    // searchterms from the input or the connection switch to twitterUserSearch.
                    bool hasCriteria = !StringUtil.Pl(context.Gr("user_id")) || !StringUtil.Pl(context.Gr("screen_name")) || !StringUtil.Pl(context.Gr("id")) || !StringUtil.Pl(context.Gr("searchterms"));
                    if (!hasCriteria) {
                        Request.Az("screen_name", "twitter");
                    } else if (!StringUtil.Pl(context.Gr("id"))) {
                        Request.Az("user_id", context.Gr("id"));
                    } else if (!StringUtil.Pl(context.Gr("searchterms"))) {
                        OperationName = "twitterUserSearch";
                    } else if (!StringUtil.Pl(ConnectionConfigurator.GetSearchTerms(base.Connection))) {
                        Request.Az("searchterms", ConnectionConfigurator.GetSearchTerms(base.Connection));
                        OperationName = "twitterUserSearch";
                    }
                } else if (operationName.Equals("twitterListAll")) {
                    // A list given by id, or by slug plus an owner, selects twitterListShow. A
                    // member id or screen name selects twitterListMemberships. If neither is
                    // present and there is no subscriber either, a missing token or secret throws.
                    if (!(StringUtil.Pl(context.Gr("id")) && (StringUtil.Pl(context.Gr("slug")) || StringUtil.Pl(context.Gr("owner_user_id")) && StringUtil.Pl(context.Gr("owner_screen_name"))))) {
                        OperationName = "twitterListShow";
                    } else if (!(StringUtil.Pl(context.Gr("member_id")) && StringUtil.Pl(context.Gr("member_screen_name")))) {
                        OperationName = "twitterListMemberships";
                    } else if ((StringUtil.Pl(context.Gr("subscriber_id")) && StringUtil.Pl(context.Gr("subscriber_screen_name"))) && (StringUtil.Pl(accessToken) || StringUtil.Pl(accessTokenSecret))) {
                        throw TwitterErrors.Create("Operation", "You must specify the Subscriber, Member, Owner, or ListId fields to retrieve Lists with application-only authentication.", new object[0]);
                    }
                } else if (operationName.Equals("twitterUserFollowers") || operationName.Equals("twitterUserFollowing") || operationName.Equals("twitterUserFollow")) {
                    // Only the first given of the four inputs is copied. The two user id inputs
                    // are checked before the screen names, so Following_User_Id wins over
                    // Following_Screen_Name when both are given.
                    if (!StringUtil.Pl(context.Gr("Following_User_Id"))) {
                        Request.Az("user_id", context.Gr("Following_User_Id"));
                    } else if (!StringUtil.Pl(context.Gr("Followers_Of_User_Id"))) {
                        Request.Az("user_id", context.Gr("Followers_Of_User_Id"));
                    } else if (!StringUtil.Pl(context.Gr("Following_Screen_Name"))) {
                        Request.Az("screen_name", context.Gr("Following_Screen_Name"));
                    } else if (!StringUtil.Pl(context.Gr("Followers_Of_Screen_Name"))) {
                        Request.Az("screen_name", context.Gr("Followers_Of_Screen_Name"));
                    } else if (StringUtil.Pl(accessToken) || StringUtil.Pl(accessTokenSecret)) {
                        throw TwitterErrors.Create("Operation", "Either a screen name or user Id must be specified to call this operation with app-only authentication.", new object[0]);
                    }
                } else if (operationName.Equals("twitterUserUnfollow")) {
                    // For unfollow, a given id is copied to the user_id input and OperationName is
                    // left unchanged.
                    if (!StringUtil.Pl(context.Gr("id"))) {
                        Request.Az("user_id", context.Gr("id"));
                    }
                }
                // These five source tables need both token and secret. The test uses the original
                // name, so it also applies when OperationName was remapped above, for example
                // twitterDirectMessageList with an id.
                bool requiresUserAuth = operationName.Equals("twitterStatusMentions") || operationName.Equals("twitterFavoritesGet") || operationName.Equals("twitterDirectMessageSent") || operationName.Equals("twitterDirectMessageList") || operationName.Equals("twitterStatusRetweetsOfMe");
                if (requiresUserAuth && (StringUtil.Pl(accessToken) || StringUtil.Pl(accessTokenSecret))) {
                    throw TwitterErrors.Create("Operation", "You must use user authentication to interact with this table.", new object[0]);
                }
                // Only the returned name changes here; OperationName is left as it was.
                if (operationName.Equals("twitterFavoritesGet") && !StringUtil.Pl(context.Gr("id"))) {
                    operationName = "twitterStatusShow";
                }
                // Members and subscribers tables with no list_id input get the constant list_id
                // written here.
                if ((operationName.Equals("twitterListMembers") || operationName.Equals("twitterListSubscribers")) && StringUtil.Pl(context.Gr("list_id"))) {
                    Request.Az("list_id", "2031945");
                }
                result = operationName;
            }
            return result;
        }
        /// <summary>
        /// Runs a named operation outside the table path. UploadMedia goes to MediaUploadOperation
        /// through Aw. Any other name runs the operation built from OperationName through nk, with
        /// this instance passed along, and then calls ProcessAll.
        /// </summary>
        private void RunOperation(string operationName) {
            if (operationName.Equals("UploadMedia")) {
                Context.Aw(new MediaUploadOperation(), Request);
            } else {
                // Results is emptied before the call, so rows from an earlier run on this instance
                // are not processed again. The user and password inputs are then set to empty
                // strings.
                base.Results.Clear();
                Request.Az("user", "");
                Request.Az("password", "");
                ((ConnectionWrapper)Context).nk(base.CreateOperation(OperationName), Request, this, Context.Br());
                ProcessAll();
            }
        }
        /// <summary>
        /// Runs one table query. It writes the table, sysresults and connectionobject onto a row
        /// from Context.Br(), records column mappings and asks for XML aggregates. It then runs the
        /// OperationName operation and hands the results to ProcessRows with the output and
        /// reflected column maps.
        /// </summary>
        private void ExecuteQuery() {
            ColumnFilter<string> reflectedColumns = new ColumnFilter<string>();
            ConnectionPropertySet outputColumns = new ConnectionPropertySet();
            IInfoRow info = Context.Br();
            info.Az("query:table", Query.R().a());
            info.Az("sysresults", "TRUE");
            info.Az("connectionobject", base.Connection.eC("connectionobject"));
            MapColumns(reflectedColumns, outputColumns);
            Request.Az("aggregateformat", "XML");
            base.Results.Clear();
            Request.Az("user", "");
            Request.Az("password", "");
            ((ConnectionWrapper)Context).nk(base.CreateOperation(OperationName), Request, this, Context.Br());
            ProcessRows(outputColumns, reflectedColumns);
        }
        /// <summary>
        /// For each column, other:relativexpath registers an aggregate or an element mapping.
        /// Non-pseudo columns are indexed by lowercase output name, and other:reflectvalue columns
        /// are listed for reflection. Names from other:metric are joined into the metrics input,
        /// and other:default fills an input that is not given.
        /// </summary>
        private void MapColumns(ColumnFilter<string> reflectedColumns, ConnectionPropertySet outputColumns) {
            StringBuilderList metrics = new StringBuilderList();
            for (int i = 0; i < columns.Length; i++) {
                ColumnDefinition column = columns[i];
                string xpath = column.U("other:relativexpath");
                if (!StringUtil.Pl(xpath)) {
                    if (StringUtil.TF(column.U("other:isaggregate"), false)) {
                        Request.Az("aggregatexpaths#", xpath);
                        // Both xpath mappings use column.W(), while the output map and metrics use
                        // other:outputname when it is given. A column renamed from a to b is
                        // therefore mapped as a but keyed as b.
                        Request.Az("aggregatenames#", column.W());
                    } else {
                        Request.Az("elementmapxpaths#", xpath);
                        Request.Az("elementmapnames#", column.W());
                    }
                }
                string name = column.W();
                if (!StringUtil.Pl(column.U("other:outputname"))) {
                    name = column.U("other:outputname");
                }
                bool isPseudoColumn = StringUtil.TF(column.U("IsPseudoColumn"), false);
                if (!isPseudoColumn) {
                    // Keys are lowercased, so output names that differ only by case land on the
                    // same key.
                    outputColumns.l(name.ToLower(), column);
                }
                if (!StringUtil.Pl(column.U("other:reflectvalue")) && StringUtil.TF(column.U("other:reflectvalue"), false)) {
                    reflectedColumns.Add(column.W());
                }
                if (StringUtil.TF(column.U("other:metric"), false)) {
                    // The separator comes first: the first metric name is added alone when
                    // metrics.O() is 0, and each later one is added with a leading comma.
                    metrics.Cn(metrics.O() == 0 ? name : "," + name);
                }
                // A default is written only when the request has no given value under that name,
                // so an explicit input such as count=5 is never replaced.
                if (!StringUtil.Pl(column.U("other:default")) && StringUtil.Pl(Request.BH(name))) {
                    Request.Az(name, column.U("other:default"));
                }
            }
            Request.Az("metrics", metrics.ToString());
        }
        /// <summary>
        /// If the last BuildWhere did not push its filters down, Limit becomes 0. For a select, it
        /// then caps Limit at Query.i().i(), unless supportenhancedsql is on and Query.i().HI() is
        /// non-null. Example with i() = 20: a Limit of 100 becomes 20, a Limit of 0 becomes 20, and
        /// a Limit of 10 stays 10.
        /// </summary>
        private void ApplyLimit() {
            if (!Capabilities.GetPushedDown()) {
                Limit = 0;
            } else if (Query.a() == QueryMode.Select) {
                if (!(base.Connection.E("supportenhancedsql", true) && Query.i().HI() != null)) {
                    if (Limit > 0) {
                        if (Query.i().i() < Limit) {
                            Limit = Query.i().i();
                        }
                    } else {
                        Limit = Query.i().i();
                    }
                }
            }
        }
        /// <summary>
        /// BuildFilter in TwitterAttributeBuilder writes keys shaped like id[&gt;=], and each one
        /// is split here into the column name and the operator inside the brackets. For example,
        /// id[&gt;=] with 500 writes min_id=500, and id[&lt;] with 900 writes max_id=900. Every id
        /// key also writes its value under the operationName key, so id[=] writes only that entry.
        /// </summary>
        private void ApplyIdFilters(string operationName) {
            ConnectionPropertySet filters = Capabilities.BuildWhere(Query.R(), Parameters, new ColumnCollection(columns));
            IEnumeratorWrapper keys = filters.Y();
            while (keys.CM()) {
                string key = (string)keys.Cq();
                string value = (string)filters.E(key);
                string columnName = PathUtils.a(key, 0, key.IndexOf('['));
                string op = PathUtils.a(key, key.IndexOf('[') + 1, key.IndexOf(']'));
                if (columnName.Equals("id")) {
                    if (op.Equals(">") || op.Equals(">=")) {
                        Request.Az("min_id", value);
                    } else if (op.Equals("<") || op.Equals("<=")) {
                        Request.Az("max_id", value);
                    }
                    Request.Az(operationName, value);
                }
            }
        }
        /// <summary>
        /// Results gets a copy made with StringUtil.Hg on a new row from Context.Br(), not the row
        /// that was passed in.
        /// </summary>
        public void AddRequest(IInfoRow row) {
            IInfoRow copy = Context.Br();
            StringUtil.Hg(row, copy, false);
            base.Results.Add(copy);
        }
        /// <summary>
        /// Calls BP on the stream while Ce() is true, up to pageSize times. Before each call it
        /// sets rows@next and the four stream parameters on the stream's Cx() row. With pageSize 1,
        /// which a positive stream timeout forces, at most one call is made.
        /// </summary>
        public void PageThroughConnection() {
            int pages = 0;
            while (Connection2.Ce() && pages < pageSize) {
                pages++;
                // rows@next is two StringUtil.S() values joined by '|'. It is written fresh before
                // every page.
                Connection2.Cx().Az("rows@next", StringUtil.S() + "|" + StringUtil.S());
                Connection2.Cx().Az("track", track);
                Connection2.Cx().Az("follow", follow);
                Connection2.Cx().Az("language", language);
                Connection2.Cx().Az("locations", locations);
                Connection2.BP(Context);
            }
        }
        /// <summary>
        /// Returns the rsb:info descriptor as one concatenated string. It lists operationname as
        /// the only required input and id as a named output.
        /// </summary>
        public string GetDescription() {
            StringBuilderList info = new StringBuilderList();
            info.Cn("<rsb:info                     desc='Performas a TwitterOps Operation.'>");
            info.Cn("<input name='operationname'   desc='The name of the TwitterOps operation being performed.' required='true' />");
            info.Cn("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.Cn("<output name='id'             desc='Id of the returned entity.' />");
            info.Cn("<output name='*'              desc='Entities may be returned with many values.' />");
            info.Cn("</rsb:info>");
            string description = info.ToString();
            return description;
        }
        /// <summary>
        /// Nothing in this class sets isStreaming back to false. Once ResolveOperation sets it, it
        /// stays true for the rest of this instance's life.
        /// </summary>
        private bool isStreaming = false;
        public TwitterOperation() {
        }
        /// <summary>
        /// This table is static and shared by every TwitterOperation instance, keyed by the
        /// connectionid input, so a stored stream outlives the request that opened it.
        /// </summary>
        private static Dictionary2<string, StreamConnection> StreamConnections = new Dictionary2<string, StreamConnection>();
    }
    internal class TwitterTestConnection : ConnectorOperation, CommandBase, IFileOperation {
        /// <summary>
        /// Proves the credentials with one API call. With token and secret both given and app-only
        /// off, it requests the home timeline. With app-only on and a token given, it runs a search
        /// for a fixed term. In every other case it throws and asks for user credentials.
        /// </summary>
        public void Execute(OperationContext context) {
            InitializeRequest(context, false);
            string accessToken = ConnectionConfigurator.GetAccessToken(Connection);
            string accessTokenSecret = ConnectionConfigurator.GetAccessTokenSecret(Connection);
            bool appOnly = false;
            if (!StringUtil.Pl(Connection.eC("useapponlyauthentication"))) {
                appOnly = StringUtil.TF(Connection.eC("useapponlyauthentication"), false);
            }
            // Example: a token with no secret and app-only off makes useAppOnly true. appOnly is
            // still false, so the final else throws.
            bool useAppOnly = StringUtil.Pl(accessToken) || StringUtil.Pl(accessTokenSecret) ? true : appOnly;
            if (!useAppOnly) {
                try {
                    Request.Az("user", "");
                    Request.Az("password", "");
                    ((ConnectionWrapper)context).IA(new HomeTimeline(), Request, this);
                } catch (System.Exception ex) {
                    throw TwitterErrors.Create("Test Connection", "Could not authenticate to Twitter: {0}", new object[] { StringUtil.bS(ex) });
                }
            } else if (appOnly && !StringUtil.Pl(accessToken)) {
                Request.Az("searchterms", "melmetro");
                ((ConnectionWrapper)context).IA(new SearchTweets(), Request, this);
            } else {
                throw TwitterErrors.Create("Test Connection", "Could not authenticate to Twitter. Please enter your user credentials to authenticate.", new object[0]);
            }
        }
        public string GetDescription() {
            StringBuilderList info = new StringBuilderList();
            info.Cn("<rsb:info                     desc='Tests the connection to Twitter.'>");
            info.Cn("<input name='*'               desc='No input should be necessary.' />");
            info.Cn("<output name='*'              desc='No output should be necessary.' />");
            info.Cn("</rsb:info>");
            string description = info.ToString();
            return description;
        }
        /// <summary>
        /// Rows passed in here are ignored; the test depends only on whether the call throws.
        /// </summary>
        public void AddRequest(IInfoRow row) {
        }
        public TwitterTestConnection() {
        }
    }
    /// <summary>
    /// Turns a query's condition tree into filter entries for the Twitter API. BuildWhere sets
    /// pushedDown to true on each call. With supportEnhancedSql on, any part the API cannot take
    /// clears it; with it off, such a part throws a ConnectionException.
    /// </summary>
    internal class TwitterAttributeBuilder {
        public bool GetPushedDown() {
            return pushedDown;
        }
        public void SetSupportEnhancedSql(bool value) {
            supportEnhancedSql = value;
        }
        public void SetUseSimpleFilter(bool value) {
            useSimpleFilter = value;
        }
        /// <summary>
        /// useSimpleFilter picks the walk. Simple mode keeps one value per supported column name,
        /// and full mode keeps only id comparisons, keyed as id[op]. The parameters argument
        /// reaches only the full walk. A null root leaves the result empty with pushedDown true.
        /// </summary>
        public ConnectionPropertySet BuildWhere(IQueryNode query, ParameterList parameters, ColumnCollection columns) {
            pushedDown = true;
            ConnectionPropertySet filters = new ConnectionPropertySet();
            if (useSimpleFilter) {
                BuildSimpleFilter(query.HI(), filters, columns);
            } else {
                BuildFilter(query.HI(), filters, parameters, columns);
            }
            return filters;
        }
        /// <summary>
        /// Walks the tree recursively. For an AND group, left descends from group.X() through v()
        /// and right from group.v() through X(), each reaching a single comparison. Those two
        /// comparisons are checked for a conflict on the same column before both subtrees are
        /// walked. OR and other operators either stop the walk with pushedDown false or throw.
        /// </summary>
        private void BuildFilter(ParameterValueInfo node, ConnectionPropertySet filters, ParameterList parameters, ColumnCollection columns) {
            if (node == null) {
                return;
            }
            if (node is IFilterGroup) {
                IFilterGroup group = (IFilterGroup)node;
                ParameterValueInfo left = group.X();
                while (left is IFilterGroup) {
                    left = ((IFilterGroup)left).v();
                }
                SqlQueryContext leftComparison = (SqlQueryContext)left;
                string leftColumn = "";
                if (leftComparison.O() is INodeItem) {
                    leftColumn = leftComparison.a();
                } else if (leftComparison.W() is INodeItem) {
                    leftColumn = leftComparison.R();
                }
                ParameterValueInfo right = group.v();
                while (right is IFilterGroup) {
                    right = ((IFilterGroup)right).X();
                }
                SqlQueryContext rightComparison = (SqlQueryContext)right;
                string rightColumn = "";
                if (rightComparison.O() is INodeItem) {
                    rightColumn = rightComparison.a();
                } else if (rightComparison.W() is INodeItem) {
                    rightColumn = rightComparison.R();
                }
                switch (group.S()) {
                case LogicalOperator.And:
                    // Column names are compared without case, and the check runs only when the
                    // right column is non-empty. Example: id > 5 AND id > 9 throws (same
                    // operator), id = 5 AND id < 9 throws (an '='), and id > 5 AND id < 9 passes.
                    if (rightColumn.Length > 0 && leftColumn.ToLower().Equals(rightColumn.ToLower())) {
                        string leftOperator = leftComparison.T();
                        string rightOperator = rightComparison.T();
                        if (leftOperator.Equals(rightOperator) || leftOperator.Equals("=") || rightOperator.Equals("=")) {
                            throw new ConnectionException("TwitterAttributeBuilder", "Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + leftColumn + " AND " + rightColumn);
                        }
                    }
                    break;
                case LogicalOperator.Or:
                    if (supportEnhancedSql) {
                        pushedDown = false;
                        return;
                    }
                    throw new ConnectionException("TwitterAttributeBuilder", "The OR operator is not supported unless the SupportEnhancedSql option is enabled.");
                default:
                    if (supportEnhancedSql) {
                        pushedDown = false;
                        return;
                    }
                    throw new ConnectionException("TwitterAttributeBuilder", "Invalid logical operator.  Only the AND operator is supported unless the SupportEnhancedSql option is enabled.");
                }
                // Both subtrees are walked only after the AND check passes. An OR found deeper
                // down still clears pushedDown or throws on its own.
                BuildFilter(group.X(), filters, parameters, columns);
                BuildFilter(group.v(), filters, parameters, columns);
            } else if (node is SqlQueryContext) {
                SqlQueryContext comparison = (SqlQueryContext)node;
                INodeItem column;
                ParameterValueInfo operand;
                if (comparison.O() is INodeItem) {
                    column = (INodeItem)comparison.O();
                    operand = comparison.W();
                } else if (comparison.W() is INodeItem) {
                    column = (INodeItem)comparison.W();
                    operand = comparison.O();
                } else {
                    // A comparison with no INodeItem on either side adds nothing and leaves
                    // pushedDown as it is.
                    return;
                }
                // A function applied to the column clears pushedDown under enhanced SQL and throws
                // otherwise.
                if (column is IFilterFunction) {
                    if (supportEnhancedSql) {
                        pushedDown = false;
                    } else {
                        throw new ConnectionException("TwitterAttributeBuilder", "The Twitter API does not support functions in the filter.");
                    }
                } else {
                    // Only the id column becomes a filter. For a value list, each item is trimmed,
                    // null items become empty strings, and every item is passed through
                    // StringUtil.Px. The results are joined inside brackets, such as [p1,p2], and
                    // an empty list leaves the value as an empty string.
                    string columnName = column.Y().ToLower();
                    if (columnName.Equals("id")) {
                        string value = "";
                        if (operand is IValueList) {
                            IValueList list = (IValueList)operand;
                            for (int i = 0; i < list.U().Length; i++) {
                                ParameterResult item;
                                try {
                                    item = list.U()[i].HA();
                                } catch (System.Exception ex) {
                                    throw new ConnectionException("", DataException.h(ex));
                                }
                                string itemValue;
                                if (item.f() == ParameterKind.Null) {
                                    itemValue = "";
                                } else {
                                    itemValue = item.c("").Trim();
                                }
                                if (value.Equals("")) {
                                    value += "[";
                                } else {
                                    value += ",";
                                }
                                value += StringUtil.Px(itemValue);
                            }
                            if (!value.Equals("")) {
                                value += "]";
                            }
                        } else {
                            try {
                                if (operand.HA().f() == ParameterKind.Null) {
                                    value = "";
                                } else {
                                    ParameterResult result = operand.HA();
                                    value = result.c("");
                                }
                            } catch (System.Exception ex) {
                                throw new ConnectionException("", DataException.h(ex));
                            }
                        }
                        // A repeated key is replaced by the old and new values joined with a
                        // comma. For example, id[=] 5 followed by id[=] 7 stores "5,7".
                        string key = columnName + "[" + comparison.T() + "]";
                        if (filters.ContainsKey(key)) {
                            string existing = (string)filters.E(key);
                            filters.S(key);
                            filters.l(key, existing + "," + value);
                        } else {
                            filters.l(key, value);
                        }
                    } else if (supportEnhancedSql) {
                        pushedDown = false;
                    }
                }
            }
        }
        /// <summary>
        /// Same tree walk as BuildFilter, but without the same-column AND check. Each comparison
        /// whose operator is listed in the column's other:supportedoperators is stored under the
        /// bare lowercase column name. An unlisted operator clears pushedDown under enhanced SQL
        /// and throws otherwise.
        /// </summary>
        private void BuildSimpleFilter(ParameterValueInfo node, ConnectionPropertySet filters, ColumnCollection columns) {
            if (node == null) {
                return;
            }
            if (node is IFilterGroup) {
                IFilterGroup group = (IFilterGroup)node;
                switch (group.S()) {
                case LogicalOperator.And:
                    break;
                case LogicalOperator.Or:
                    if (supportEnhancedSql) {
                        pushedDown = false;
                        return;
                    }
                    throw new ConnectionException("TwitterAttributeBuilder", "The OR operator is not supported unless the SupportEnhancedSql option is enabled.");
                default:
                    if (supportEnhancedSql) {
                        pushedDown = false;
                        return;
                    }
                    throw new ConnectionException("TwitterAttributeBuilder", "Invalid logical operator. Only the AND operator is supported unless the SupportEnhancedSql option is enabled.");
                }
                BuildSimpleFilter(group.X(), filters, columns);
                BuildSimpleFilter(group.v(), filters, columns);
            } else if (node is SqlQueryContext) {
                SqlQueryContext comparison = (SqlQueryContext)node;
                INodeItem column;
                ParameterValueInfo operand;
                if (comparison.O() is INodeItem) {
                    column = (INodeItem)comparison.O();
                    operand = comparison.W();
                } else if (comparison.W() is INodeItem) {
                    column = (INodeItem)comparison.W();
                    operand = comparison.O();
                } else {
                    return;
                }
                if (column is IFilterFunction) {
                    if (supportEnhancedSql) {
                        pushedDown = false;
                    } else {
                        throw new ConnectionException("TwitterAttributeBuilder", "The Twitter API does not support functions in the filter.");
                    }
                } else {
                    string columnName = column.Y().ToLower();
                    string op = comparison.T();
                    // Support is looked up under the name as written, before a column that
                    // StringUtil.TP matches to BackfillCount is stored under the key count.
                    bool supported = SupportsOperator(ConnectionHelper2.O(columnName, columns), op);
                    if (StringUtil.TP(columnName, "BackfillCount")) {
                        columnName = "count";
                    }
                    if (supported) {
                        string value = "";
                        try {
                            if (operand.HA().f() == ParameterKind.Null) {
                                value = "";
                            } else {
                                ParameterResult result = operand.HA();
                                value = result.c("");
                            }
                        } catch (System.Exception ex) {
                            throw new ConnectionException("", DataException.h(ex));
                        }
                        // A null operand is stored as an empty string, so the filter key is still
                        // present with no value.
                        filters.l(columnName, value);
                    } else if (supportEnhancedSql) {
                        pushedDown = false;
                    } else {
                        throw new ConnectionException("TwitterAttributeBuilder", "The " + columnName + " column does not support the " + op + " operator unless the SupportEnhancedSql option is enabled.");
                    }
                }
            }
        }
        /// <summary>
        /// Each entry of StringUtil.Tu(supportedOperators, ",") is compared with op using exact,
        /// case-sensitive Equals. A column whose other:supportedoperators is not given supports no
        /// operator at all.
        /// </summary>
        private bool SupportsOperator(ColumnDefinition column, string op) {
            string supportedOperators = column.U("other:supportedoperators");
            if (!StringUtil.Pl(supportedOperators)) {
                string[] operators = StringUtil.Tu(supportedOperators, ",");
                for (int i = 0; i < operators.Length; i++) {
                    if (operators[i].Equals(op)) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// With this default of true, unsupported filter parts clear pushedDown instead of
        /// throwing; SetSupportEnhancedSql can change it.
        /// </summary>
        private bool supportEnhancedSql = true;
        /// <summary>
        /// GetPushedDown returns this flag. BuildWhere resets it to true on every call, and the
        /// walks only ever set it to false.
        /// </summary>
        private bool pushedDown = true;
        /// <summary>
        /// Defaults to the full id-only walk; StartStreaming switches it on before calling
        /// BuildWhere.
        /// </summary>
        private bool useSimpleFilter = false;
        public TwitterAttributeBuilder() {
        }
    }
    internal class TwitterOperationRegistry {
        public static Dictionary2<string, System.Type> OperationTypes;
        public static Dictionary2<string, System.Type> ResultTypes;
        public static PropertyBag ConfigProperties;
        /// <summary>
        /// Each stage wraps the one before it: BaseEnumerator, then SysConnectQuery, then
        /// ProjectionEnumerator. For OrderBy, a SortEnumerator sits between ProjectionEnumerator
        /// and the outermost LimitEnumerator, so the limit stage wraps the sort. Every other kind
        /// has no sort stage.
        /// </summary>
        public static IProviderConnection BuildPipeline(ProviderKind kind) {
            IProviderConnection pipeline;
            if (kind == ProviderKind.OrderBy) {
                IProviderConnection source = new BaseEnumerator(null);
                IProviderConnection filter = new SysConnectQuery(source);
                IProviderConnection projection = new ProjectionEnumerator(filter);
                IProviderConnection sort = new SortEnumerator(projection);
                pipeline = new LimitEnumerator(sort);
            } else {
                IProviderConnection source = new BaseEnumerator(null);
                IProviderConnection filter = new SysConnectQuery(source);
                IProviderConnection projection = new ProjectionEnumerator(filter);
                pipeline = new LimitEnumerator(projection);
            }
            return pipeline;
        }
        /// <summary>
        /// Runs once for the type. It sets pseudo columns to '*', marks User and Password as
        /// sensitive, turns on pagination and case-insensitive names, and sets UnsupportedCriteria
        /// from "-CriteriaWithSubQuery". It also sets one date pattern for day, month, time, zone
        /// and year, leaves ResultTypes null, and registers four operation names.
        /// </summary>
        static TwitterOperationRegistry() {
            OperationTypes = new Dictionary2<string, System.Type>();
            ResultTypes = null;
            ConfigProperties = new PropertyBag();
            ConfigProperties.Q(ConfigKey.PseudoColumns, "*");
            ConfigProperties.Q(ConfigKey.SensitiveProperties, "User,Password");
            ConfigProperties.Q(ConfigKey.SupportsPagination, true);
            ConfigProperties.Q(ConfigKey.UnsupportedCriteria, CriteriaText.v("-CriteriaWithSubQuery"));
            ConfigProperties.Q(ConfigKey.DateTimeFormats, new string[] { "ddd MMM dd HH:mm:ss zzzz yyyy" });
            ConfigProperties.Q(ConfigKey.CaseInsensitiveNames, true);
            OperationTypes.j("MELMETRO.TWITTERADOOPS.OPERATION", typeof(TwitterOperation));
            OperationTypes.j("MELMETRO.TWITTERADOOPS.GETACCESSTOKEN", typeof(FacebookOAuthOperation));
            OperationTypes.j("MELMETRO.TWITTERADOOPS.TESTCONNECTION", typeof(TwitterTestConnection));
            OperationTypes.j("MELMETRO.TWITTERADOOPS.DISCONNECT", typeof(ResponseOperation));
        }
        public TwitterOperationRegistry() {
        }
    }
}
