/*
 * Runs Twitter operations behind a data-access layer. TwitterOperation parses request inputs
 * through the shared base Initialize and checks credentials. It may then swap the requested
 * operation for a more specific one, based on which filters were given. It runs the operation
 * object that GetOperation picks by name, collects returned rows through its uH callback and
 * writes them out with WriteResults. Paging state travels between requests in rows@next, which
 * WriteResults writes and Initialize reads back. GetAccessTokenOperation and TwitterAuthenticator
 * run the auth operation to return or persist tokens. TestConnectionOperation makes a single call
 * to check credentials, and TwitterOpsModule registers the three operation types under keys.
 */
namespace rto150g {

    using System;

    /// <summary>
    /// Base for the operation classes. Initialize, or a subclass setting the same fields itself,
    /// must run before WriteResults, which reads Context, Limit, OperationName and InputColumns.
    /// Results is filled by subclass uH callbacks between those two steps.
    /// </summary>
    internal class TwitterOperationBase {
        /// <summary>
        /// Values copied onto every output row by WriteResults. It stays null until a subclass
        /// assigns it, and WriteResults calls ListAttrs on it without a check.
        /// </summary>
        protected internal EQj InputColumns;


        /// <summary>
        /// Stores the context, builds Inputs, then sets the flags, the limit, the paging state and
        /// the operation name in that order. The missing-operationname error comes only at the end,
        /// after Context and Inputs are already assigned on the instance.
        /// </summary>
        protected internal void Initialize(Enf context) {

            Context = context;

            //get the final table columns
            this.Inputs = context.EE();

            EKj.YK(context.Ek(), this.Inputs, false);
            EfW.e(context, this.Inputs);

            //check the value of include_entities and include_rts
            String value;

            // Set include_entities to true
            if (EKj.yU(context.Er("include_entities")) || (!(value = context.Er("include_entities").ToLower()).Equals("true") && !value.Equals("t") && !value.Equals("1"))) {
            } else {
                // The attribute becomes "true" only when the EKj.yU check is false and the
                // lowercased input is "true", "t" or "1". For example "T" qualifies, while "yes"
                // or "false" leaves Inputs untouched here.
                this.Inputs.SetAttr("include_entities", "true");
            }

            // Set include_retweets to true
            if (EKj.yU(context.Er("include_retweets")) || (!(value = context.Er("include_retweets").ToLower()).Equals("true") && !value.Equals("t") && !value.Equals("1"))) {
            } else {
                // include_retweets follows the same rule as include_entities, so "1" or "TRUE"
                // sets it and anything else leaves it as it was.
                this.Inputs.SetAttr("include_retweets", "true");
            }

            // Set limit value
            if (!EKj.yU(context.Er("limit"))) {
                // Int32.Parse throws FormatException for text such as "ten" and OverflowException
                // beyond Int32.MaxValue. A parsed 0 or a negative number disables the limit,
                // because WriteResults only checks Limit when it is above zero.
                Limit = Int32.Parse(context.Er("limit"));
            } else {
                // Zero means no row limit for this request.
                Limit = 0;
            }

            //keep a copy of the operation
            OperationName = context.Er("operationname");

            //check next page token
            if (!EKj.yU(Context.Er("nextpagetoken"))) {
                // A nextpagetoken input is passed through as given, but a rows@next value handled
                // next overwrites it.
                this.Inputs.SetAttr("nextpagetoken", Context.Er("nextpagetoken"));
            }

            if (!EKj.yU(Context.Er("rows@next"))) {
                // rows@next holds what WriteResults wrote: the next-page value, a "|" and a
                // running row count. Index 0 of EKj.Bh over "|" becomes both nextpagetoken and the
                // max_id paging value, and index 1 becomes resultsreturned. For "987|40" those are
                // "987" and "40".
                this.Inputs.SetAttr("nextpagetoken", EKj.Bh(Context.Er("rows@next"), "|")[0]);
                this.Inputs.SetAttr("resultsreturned", EKj.Bh(Context.Er("rows@next"), "|")[1]);
                // One paging parameter is added as a name/value pair, naming max_id and carrying
                // the same token.
                this.Inputs.SetAttr("paramnames#", "max_id");
                this.Inputs.SetAttr("paramvalues#", EKj.Bh(Context.Er("rows@next"), "|")[0]);
            } else {
                // With no paging state the count of results already returned starts at "0".
                this.Inputs.SetAttr("resultsreturned", "0");
            }

            // All operations require an endpoint
            if (EKj.yU(OperationName)) {
                // Even when this throws, Context, Inputs, Limit and the flag attributes set above
                // remain on the instance.
                throw EBA.B("Core", "The OperationName must be specified.", new Object[0]);
            }
        }

        /// <summary>
        /// Picks the operation object by exact, case-sensitive comparison of the name and builds a
        /// fresh instance on each call. An empty or unrecognized name returns null, which
        /// TwitterOperation passes straight to VP without a check.
        /// </summary>
        public mO GetOperation(String name) {
            mO operation = null;

            if (EKj.yU(name)) {
            } else if (name.Equals("twitterAuth")) {
                operation = new Efl();
            } else if (name.Equals("twitterAccountSettings")) {
                operation = new EfB();
            } else if (name.Equals("twitterDirectMessageDestroy")) {
                operation = new Efj();
            } else if (name.Equals("twitterDirectMessageGet")) {
                operation = new Efz();
            } else if (name.Equals("twitterDirectMessageList")) {
                operation = new Etp();
            } else if (name.Equals("twitterDirectMessageSend")) {
                operation = new EtE();
            } else if (name.Equals("twitterDirectMessageSent")) {
                operation = new EtA();
            } else if (name.Equals("twitterFavoritesCreate")) {
                operation = new Etd();
            } else if (name.Equals("twitterFavoritesDestroy")) {
                operation = new Etn();
            } else if (name.Equals("twitterFavoritesGet")) {
                operation = new EtU();
            } else if (name.Equals("twitterGeoSearch")) {
                operation = new EtS();
            } else if (name.Equals("twitterGetUserAuthorizationURL")) {
                operation = new EtO();
            } else if (name.Equals("twitterListAll")) {
                operation = new EtV();
            } else if (name.Equals("twitterListMembers")) {
                operation = new EtW();
            } else if (name.Equals("twitterListMemberships")) {
                operation = new Eti();
            } else if (name.Equals("twitterListShow")) {
                operation = new EtK();
            } else if (name.Equals("twitterListStatuses")) {
                operation = new EtH();
            } else if (name.Equals("twitterListSubscribers")) {
                operation = new Etg();
            } else if (name.Equals("twitterRateLimitStatus")) {
                operation = new EtC();
            } else if (name.Equals("twitterSearch")) {
                operation = new Etx();
            } else if (name.Equals("twitterStatusDelete")) {
                operation = new EtY();
            } else if (name.Equals("twitterStatusHomeTimeline")) {
                operation = new Etm();
            } else if (name.Equals("twitterStatusMentions")) {
                operation = new Etr();
            } else if (name.Equals("twitterStatusRetweet")) {
                operation = new Etf();
            } else if (name.Equals("twitterStatusRetweetsId")) {
                operation = new Ett();
            } else if (name.Equals("twitterStatusRetweetsOfMe")) {
                operation = new EtB();
            } else if (name.Equals("twitterStatusShow")) {
                operation = new Etl();
            } else if (name.Equals("twitterStatusUpdate")) {
                operation = new Etj();
            } else if (name.Equals("twitterStatusUserTimeline")) {
                operation = new Etz();
            } else if (name.Equals("twitterTrends")) {
                operation = new EBp();
            } else if (name.Equals("twitterTweet")) {
                operation = new EBE();
            } else if (name.Equals("twitterUserFollow")) {
                operation = new EBU();
            } else if (name.Equals("twitterUserFollowers")) {
                operation = new EBQ();
            } else if (name.Equals("twitterUserFollowing")) {
                operation = new EBS();
            } else if (name.Equals("twitterUserLookup")) {
                operation = new EBO();
            } else if (name.Equals("twitterUserSearch")) {
                operation = new EBV();
            } else if (name.Equals("twitterUserShow")) {
                operation = new EBW();
            } else if (name.Equals("twitterUserUnfollow")) {
                operation = new EBi();
            }

            return operation;
        }


        /// <summary>
        /// Writes every result with no column mappings and no directives. Whether unmapped
        /// attributes are written is then decided by the columns.g() test in the two-argument
        /// overload.
        /// </summary>
        public void WriteResults() {
            WriteResults(new EVn(), new EOj<string>());
        }


        /// <summary>
        /// Emits one output row per collected result, continuing the count from rows@next so that
        /// Limit spans pages. Each row gets the input columns, an idlong copy of id, the paging
        /// values, the directive values, and the item's attributes, either mapped or raw.
        /// </summary>
        public void WriteResults(EVn columns, EOj<string> directives) {
            int count = 0;

            //continue counting from the previous page
            if (!EKj.yU(Context.Er("rows@next"))) {
                // Numbering continues from the count part of rows@next. For "987|40" counting
                // starts at 40, and Int32.Parse throws if that part is not numeric.
                count = Int32.Parse(EKj.Bh(Context.Er("rows@next"), "|")[1]);
            }

            bool hasMore = true;

            // Check if we reached the limit
            if (Limit > 0 && (Limit - count - Results.s() <= 0)) {
                // hasMore turns false when this page reaches the limit. With Limit 50, count 40
                // and 10 results, 50 - 40 - 10 = 0, so no row advertises a further page. With 9
                // results the difference is 1 and paging stays open.
                hasMore = false;
            }

            //loop through the Tweets
            for (int index = 0; index < Results.s(); ++index) {
                //get the Tweet
                EQj item = (EQj)Results.s(index);

                //copy the input columns to the output
                String[] attrs = InputColumns.ListAttrs();
                for (int l = 0; l < attrs.Length; l++) {
                    Context.ku(attrs[l], InputColumns.GetAttr(attrs[l]));
                }

                if (!EKj.yU(item.GetAttr("id"))) {
                    // Every row whose item has an id also exposes it as idlong.
                    Context.ku("idlong", item.GetAttr("id"));
                }

                //get a list of all the tweet attributes
                attrs = item.ListAttrs();

                // Read per item, so each row can carry its own next-page value.
                String nextPage = item.GetAttr("nextpage", 0);

                //output the nextpage
                if (!EKj.yU(nextPage)) {
                    if (hasMore) {
                        // Each row records its own position. Starting from count 40, the first row
                        // writes "token|41", the second "token|42", so resuming from any row
                        // restores the matching count.
                        Context.ku("rows@next", nextPage + "|" + (count + 1));
                    }
                }

                //loop through the cached directives
                for (int l = 0; l < directives.a(); ++l) {
                    // Each directive name is written back with the value the context already holds
                    // under that name. TwitterOperation passes here the column names flagged
                    // other:reflectvalue.
                    Context.ku(directives.g(l), Context.Er(directives.g(l)));
                }

                for (int o = 0; o < attrs.Length; o++) {
                    //get the attribute
                    String attr = attrs[o];

                    //check if the attribute has been defined
                    if (columns.ContainsKey(attr)) {
                        // The keys in columns are lowercased output names, so an attribute matches
                        // only when its name equals that lowercase form. The value is then written
                        // under the mapping's Name rather than under the attribute name.
                        ColumnMapping column = (ColumnMapping)columns.K(attr);
                        if (column.DataType.Equals("datetime") || column.DataType.Equals("date")) {
                            // Date columns for twitterTrends use the ISO pattern of FormatIsoDate,
                            // while every other operation uses FormatTwitterDate. The test reads
                            // OperationName after any remapping in TwitterOperation.
                            if (OperationName.Equals("twitterTrends")) {
                                Context.Vb(column.Name, FormatIsoDate(item.GetAttr(attr, 0)), 0);
                            } else {
                                Context.Vb(column.Name, FormatTwitterDate(item.GetAttr(attr, 0)), 0);
                            }
                        } else {
                            // Mapped columns that are not dates get the raw value of index 0.
                            // Attributes with no mapping are dropped unless columns.g() is 0.
                            Context.Vb(column.Name, item.GetAttr(attr, 0), 0);
                        }
                    } else if (columns.g() == 0) {
                        //output without transformation
                        Context.Vb(attr, item.GetAttr(attr, 0), 0);
                    }
                }

                // nextpagetoken is written on every row, even when the item had no nextpage value.
                Context.ku("nextpagetoken", nextPage);

                // count grows only after the row is written, so the limit check below counts this
                // row.
                count++;

                // Called exactly once per result, after all of that row's values are set.
                Context.Ex();

                // Check if we reached the limit
                if (Limit > 0 && count >= Limit) {
                    // Stops as soon as the running count reaches Limit, even partway through a
                    // page. With Limit 50 and count starting at 45, only five rows of this page
                    // are written.
                    break;
                }
            }
        }



        /// <summary>
        /// Parses with the pattern "ddd MMM dd HH:mm:ss zzzz yyyy": weekday and month names, then
        /// day, time and offset, with the year last.
        /// </summary>
        protected internal String FormatTwitterDate(String value) {
            String result = this.FormatDate(value, "ddd MMM dd HH:mm:ss zzzz yyyy");
            return result;
        }



        /// <summary>
        /// Runs DateService.X with the caller's pattern and returns the result of Pk("") on it.
        /// Both FormatTwitterDate and the trends path rely on this shared DateService.
        /// </summary>
        protected internal String FormatDate(String value, String format) {
            String result = this.DateService.X(value, format).Pk("");
            return result;
        }


        /// <summary>
        /// Uses the fixed pattern "yyyy-MM-dd'T'HH:mm:ssZ" and calls DateService.M with a true
        /// flag, where FormatDate calls X.
        /// </summary>
        protected internal String FormatIsoDate(String value) {
            String result = this.DateService.M(value, "yyyy-MM-dd'T'HH:mm:ssZ", true).Pk("");
            return result;
        }




        /// <summary>
        /// Filled by subclass uH callbacks. WriteResults casts each entry to EQj, so only entries
        /// of that type can be written through it.
        /// </summary>
        protected internal EOl Results = new EOl();

        /// <summary>
        /// Set by Initialize, or directly by GetAccessTokenOperation. Calling WriteResults while it
        /// is null fails.
        /// </summary>
        protected internal Enf Context = null;

        //reference to output table columns (just used for metadata)
        protected internal EQj Inputs = null;

        /// <summary>
        /// One instance per operation object, shared by all three date helpers.
        /// </summary>
        private EKm DateService = new EKm();

        //reference to the operation
        protected internal String OperationName = "";

        //reference to the limit
        protected internal int Limit = 0;


        protected internal static String[] ReservedInputs = new String[] { "OpeningBalance", "OpeningDate", "ActiveStatus", "StartModifiedDate", "EndModifiedDate", "StartTxnDate", "EndTxnDate" };

    }
    /// <summary>
    /// Target of one table column. Name is the output column written, and DataType defaults to
    /// "string"; only "datetime" and "date" trigger date formatting in WriteResults.
    /// </summary>
    internal sealed class ColumnMapping {

        public String Name = "";
        public String DataType = "string";
    }

    /// <summary>
    /// Runs the auth operation with credentials from the connection, gathers its rows through uH
    /// into a private list, and writes tokens from the first row back to the connection.
    /// </summary>
    internal class TwitterAuthenticator : fp {
        public String AccessToken = "";

        public String AccessTokenSecret = "";

        public String AuthToken = "";

        public String AuthKey = "";

        private EOl results = new EOl();



        /// <summary>
        /// Only the first collected result is examined. Token and secret are kept on the instance
        /// whenever their fields exist, but they are persisted to the connection only when the
        /// EKj.yU check on them is false. results is cleared at the end, so a later call starts
        /// empty.
        /// </summary>
        public void Authenticate(Enf context, EQj inputs, String authMode) {
            EQf service = ((Ent)context).O();
            EUU connection = service.t("_connection");

            // authmode, plus user and password read from the _connection object, are set on the
            // caller's inputs object itself.
            inputs.SetAttr("authmode", authMode);
            inputs.SetAttr("user", connection.Q("user"));
            inputs.SetAttr("password", connection.Q("password"));

            ((Ent)context).VP(new Efl(), inputs, this);

            if (results.s() > 0) {
                EUU result = (EUU)results.s(0);

                if (result.e("access_token") > 0) {
                    this.AccessToken = result.Q("access_token");
                    if (!EKj.yU(this.AccessToken)) {
                        connection.kl("_persist_oauthaccesstoken", this.AccessToken);
                    }
                }

                if (result.e("secret_key") > 0) {
                    this.AccessTokenSecret = result.Q("secret_key");
                    if (!EKj.yU(this.AccessTokenSecret)) {
                        connection.kl("_persist_oauthaccesstokensecret", this.AccessTokenSecret);
                    }
                }

                long lifetime = 86400L;

                String expires = "" + (lifetime + DateTime.Now.Ticks / 600000000L);

                // The expiry entry is written whenever at least one result came back, even if
                // neither token field was present.
                connection.kl("_persist_expires", expires);
            }

            results.Clear();
        }

        /// <summary>
        /// Called once per row from the auth operation; stores that row's EUU for Authenticate to
        /// read afterwards.
        /// </summary>
        public void uH(EQj row) {
            EUU result = ((EQz)row).p();
            results.Add(result);
        }
    }
    /// <summary>
    /// Returns OAuth tokens as output rows. It either echoes a token already supplied, or runs the
    /// auth operation with authtoken and authkey and writes one row per collected result. It sets
    /// Context and Inputs itself instead of calling Initialize, so Limit and OperationName keep
    /// their defaults.
    /// </summary>
    internal class GetAccessTokenOperation : TwitterOperationBase, mO, fp {

        public void uA(Enf context) {
            //keep a copy of the ADO.Net format
            this.Context = context;

            //get the table columns
            this.Inputs = context.EE();

            EKj.YK(context.Ek(), this.Inputs, false);

            EfW.e(context, this.Inputs);

            if (!EKj.yU(this.Inputs.GetAttr("token"))) {
                // When a token input is present no remote call runs: the given token and
                // secret_key are written out as a single row.
                context.ku("secret_key", this.Inputs.GetAttr("secret_key"));
                context.ku("access_token", this.Inputs.GetAttr("token"));

                context.Ex();
            } else {
                try {
                    // The auth operation is given token and secret_key, so authtoken and authkey
                    // are copied under those names before the call.
                    this.Inputs.SetAttr("token", this.Inputs.GetAttr("authtoken"));
                    this.Inputs.SetAttr("secret_key", this.Inputs.GetAttr("authkey"));
                    ((Ent)context).VP(new Efl(), this.Inputs, this);
                } catch (Exception ex) {
                    // Any failure of the call is rethrown as an EKf built from the caught
                    // exception.
                    throw new EKf(ex);
                }
            }

            // Writes one row per result that uH gathered during this call.
            for (int i = 0; i < Results.s(); ++i) {
                EUU result = (EUU)Results.s(i);
                EUU row = ((EQz)Context.EH()).p();
                row.R(result.e());
                Context.Ex();
            }
        }

        public String HV() {
            EVB info = new EVB();
            info.xb("<rsb:info                     desc='Gets the OAuth token from Facebook.'>");
            info.xb("<input name='AuthMode'        description='The type of authentication mode to use. Use App for getting authentication tokens via a Windows forms app. Use Web for getting authentication tokens via a Web app.' />");
            info.xb("<input name='AuthToken'       description='The auth token returned by GetOAuthAuthorizationUrl. Only required for the Web auth mode.'/>");
            info.xb("<input name='AuthKey'         description='The AuthKey parameter returned by GetOAuthAuthorizationUrl. Only required for the Web auth mode.'/>");
            info.xb("<input name='Scope'           description='A comma-separated list of permissions to request from the user. Please check the Facebook API for a list of available permissions.'/>");
            info.xb("<input name='Callback_URL'    description='The URL the user will be redirected to after authorizing your application. Only needed when the auth mode is Web. Note that this must match the site URL and app domain you have specified in your Facebook app settings.'/>");
            info.xb("<input name='Verifier'        description='The verifier returned from Facebook after the user has authorized your app to have access to their data. This value will be returned as a parameter to the to the callback URL in GetAuthURL.'/>");
            info.xb("<output name='Token'          description='The access token used for communication with Facebook.'/>");
            info.xb("<output name='Expires'        description='The remaining lifetime on the access token. A -1 denotes that it will not expire.'/>");
            info.xb("</rsb:info>");
            String result = info.ToString();
            return result;
        }

        /// <summary>
        /// Stores the EUU of each row the auth operation reports, for the loop in uA that writes
        /// them out.
        /// </summary>
        public void uH(EQj row) {
            EUU result = ((EQz)row).p();
            Results.Add(result);
        }
    }
    /// <summary>
    /// The main operation. It validates credentials, swaps the requested operation for a more
    /// specific one based on the filters supplied, then runs it and writes the results, with column
    /// mappings when the query names a table.
    /// </summary>
    internal class TwitterOperation : TwitterOperationBase, mO, fp {

        public void uA(Enf context) {
            //get input columns
            this.Initialize(context);

            // Both values feed the auth checks below; app-only authentication needs only the
            // access token.
            String accessToken = EfW.n(context);
            String accessTokenSecret = EfW.X(context);

            //get the language service
            Edg languageService = (Edg)context.Em("language.service");

            //get the connection
            EQj connection = languageService.EE("_connection");

            bool appOnly = false;

            if (!EKj.yU(connection.GetAttr("useapponlyauthentication"))) {
                // The connection setting is parsed by EKj.d with false as its fallback.
                appOnly = EKj.d(connection.GetAttr("useapponlyauthentication"), false);
            }

            //deterimine operation
            String operation = context.Er("operationname");
            // twitterAuth and twitterGetUserAuthorizationURL skip this check. Every other
            // operation needs both token and secret under user authentication, or just the token
            // under app-only authentication.
            if (!(operation.Equals("twitterAuth") || operation.Equals("twitterGetUserAuthorizationURL")) && ((EKj.yU(accessToken) || EKj.yU(accessTokenSecret)) && !appOnly || (EKj.yU(accessToken) && appOnly))) {
                throw EBA.B("Operation", "Authentication is required in all requests to Twitter. Please set the OAuth connection properties.", new Object[0]);
            }

            // Any operation name containing DirectMessage is refused before remapping starts.
            if (operation.Contains("DirectMessage")) {
                throw new EKf("Direct Messages are not supported at this time.");
            }

            // The branches below test the requested name held in operation while rewriting
            // OperationName, so later checks still see the original request. For example, a home
            // timeline request with screen_name set runs twitterStatusUserTimeline.
            if (operation.Equals("twitterStatusHomeTimeline")) {
                if (!EKj.yU(context.Er("id"))) {
                    // The first matching filter wins, in this order: id, then user_id or
                    // screen_name, from_user_screen_name, from_user_id, a list id or a slug with
                    // an owner, searchterms, and finally the value from EfW.F.
                    this.OperationName = "twitterStatusShow";
                } else if (!EKj.yU(context.Er("user_id")) || !EKj.yU(context.Er("screen_name"))) {
                    this.OperationName = "twitterStatusUserTimeline";
                } else if (!EKj.yU(context.Er("from_user_screen_name"))) {
                    this.Inputs.SetAttr("screen_name", context.Er("from_user_screen_name"));
                    this.OperationName = "twitterStatusUserTimeline";
                } else if (!EKj.yU(context.Er("from_user_id"))) {
                    this.Inputs.SetAttr("user_id", context.Er("from_user_id"));
                    this.OperationName = "twitterStatusUserTimeline";
                } else if (!EKj.yU(context.Er("list_id")) || (!EKj.yU(context.Er("slug")) && (!EKj.yU(context.Er("owner_user_id")) || !EKj.yU(context.Er("owner_screen_name"))))) {
                    this.OperationName = "twitterListStatuses";
                } else if (!EKj.yU(context.Er("searchterms"))) {
                    this.OperationName = "twitterSearch";
                } else if (!EKj.yU(EfW.F(context))) {
                    this.Inputs.SetAttr("searchterms", EfW.F(context));
                    this.OperationName = "twitterSearch";
                } else if (EKj.yU(accessToken) || EKj.yU(accessTokenSecret)) {
                    // Reached only when no filter matched and the token or the secret is empty.
                    // With both present, the home timeline itself runs.
                    throw EBA.B("Operation", "You must specify the SearchTerms, User, or List fields to retrieve Tweets with application-only authentication.", new Object[0]);
                }
            } else if (operation.Equals("twitterStatusUpdate")) {
                if (!EKj.yU(context.Er("id"))) {
                    // An id or a retweetid turns an update into a retweet, and retweetid is copied
                    // into id.
                    this.OperationName = "twitterStatusRetweet";
                } else if (!EKj.yU(context.Er("retweetid"))) {
                    this.Inputs.SetAttr("id", context.Er("retweetid"));
                    this.OperationName = "twitterStatusRetweet";
                }
            } else if (operation.Equals("twitterDirectMessageSent") || operation.Equals("twitterDirectMessageList")) {
                if (!EKj.yU(context.Er("id"))) {
                    this.OperationName = "twitterDirectMessageGet";
                }
            } else if (operation.Equals("twitterStatusRetweetsOfMe")) {
                if (!EKj.yU(context.Er("id"))) {
                    // An id switches the request to the retweets of that single status.
                    this.OperationName = "twitterStatusRetweetsId";
                }
            } else if (operation.Equals("twitterUserLookup")) {
                if (EKj.yU(context.Er("user_id")) && EKj.yU(context.Er("screen_name")) && EKj.yU(context.Er("id")) && EKj.yU(context.Er("searchterms"))) {
                    // With none of user_id, screen_name, id or searchterms given, the lookup
                    // defaults to screen_name "twitter". An id is sent as user_id, and search
                    // terms switch the request to user search.
                    this.Inputs.SetAttr("screen_name", "twitter");
                } else if (!EKj.yU(context.Er("id"))) {
                    this.Inputs.SetAttr("user_id", context.Er("id"));
                } else if (!EKj.yU(context.Er("searchterms"))) {
                    this.OperationName = "twitterUserSearch";
                } else if (!EKj.yU(EfW.F(context))) {
                    this.Inputs.SetAttr("searchterms", EfW.F(context));
                    this.OperationName = "twitterUserSearch";
                }
            } else if (operation.Equals("twitterListAll")) {
                if (!EKj.yU(context.Er("id")) || (!EKj.yU(context.Er("slug")) && (!EKj.yU(context.Er("owner_user_id")) || !EKj.yU(context.Er("owner_screen_name"))))) {
                    // A list id, or a slug with its owner, selects a single list. A member selects
                    // memberships. With neither and no subscriber, a missing token or secret is an
                    // error.
                    this.OperationName = "twitterListShow";
                } else if (!EKj.yU(context.Er("member_id")) || !EKj.yU(context.Er("member_screen_name"))) {
                    this.OperationName = "twitterListMemberships";
                } else if ((EKj.yU(context.Er("subscriber_id")) && EKj.yU(context.Er("subscriber_screen_name")))
                        && (EKj.yU(accessToken) || EKj.yU(accessTokenSecret))) {
                    throw EBA.B("Operation", "You must specify the Subscriber, Member, Owner, or ListId fields to retrieve Lists with application-only authentication.", new Object[0]);
                }
            } else if (operation.Equals("twitterUserFollowers") || (operation.Equals("twitterUserFollowing") || operation.Equals("twitterUserFollow"))) {
                if (!EKj.yU(context.Er("id"))) {
                    // For followers, following and follow, an id is sent as user_id. Without one,
                    // a screen name or user_id is required unless both token and secret are set.
                    this.Inputs.SetAttr("user_id", context.Er("id"));
                } else if ((EKj.yU(context.Er("user_id")) && EKj.yU(context.Er("screen_name"))) && (EKj.yU(accessToken) || EKj.yU(accessTokenSecret))) {
                    throw EBA.B("Operation", "Either a screen name or user Id must be specified to call this operation with app-only authentication.", new Object[0]);
                }
            } else if (operation.Equals("twitterUserUnfollow")) {
                if (!EKj.yU(context.Er("id"))) {
                    this.Inputs.SetAttr("user_id", context.Er("id"));
                }
            }

            // These reads of the authenticated user's own data are refused when the token or the
            // secret is empty.
            if (operation.Equals("twitterStatusMentions") || (operation.Equals("twitterFavoritesGet") || (operation.Equals("twitterDirectMessageSent") || (operation.Equals("twitterDirectMessageList") || operation.Equals("twitterStatusRetweetsOfMe"))))) {
                if (EKj.yU(accessToken) || EKj.yU(accessTokenSecret)) {
                    throw EBA.B("Operation", "You must use user authentication to interact with this table.", new Object[0]);
                }
            }

            if (operation.Equals("twitterFavoritesGet")) {
                if (!EKj.yU(context.Er("id"))) {
                    // A favorites request with an id fetches that single status instead.
                    this.OperationName = "twitterStatusShow";
                }
            }

            //cache the inputted columns
            this.InputColumns = Context.EE();

            if (!EKj.yU(context.Er("pseudocolumns")) && (context.Er("pseudocolumns").IndexOf('*') != -1)) {
                // Only a pseudocolumns value containing '*' lets EfW.g work on InputColumns.
                EfW.g(this.InputColumns, Context);
            }

            EQj query = languageService.EE("_query");
            try {
                if (query != null) {
                    if (!EKj.yU(query.GetAttr("QBMinId"))) {
                        // Query bounds QBMinId and QBMaxId become min_id and max_id. An Enj
                        // exception thrown while reading them is ignored.
                        this.Inputs.SetAttr("min_id", query.GetAttr("QBMinId"));
                    }

                    if (!EKj.yU(query.GetAttr("QBMaxId"))) {
                        this.Inputs.SetAttr("max_id", query.GetAttr("QBMaxId"));
                    }
                }
            } catch (Enj) {
            }

            if (!EKj.yU(query.GetAttr("table"))) {
                // When a table is named, column metadata returned by mW drives the output. columns
                // holds mappings keyed by lowercased output name, and reflected collects names
                // passed as directives to WriteResults.
                EOj<string> reflected = new EOj<string>();

                EVn columns = new EVn();

                EQj metaInputs = context.EE();

                metaInputs.SetAttr("query:table", query.GetAttr("table"));

                metaInputs.SetAttr("sysresults", "TRUE");

                metaInputs.SetAttr("connectionobject", connection.GetAttr("connectionobject"));

                EQj[] columnInfos = ((Ent)context).kW(new mW(), metaInputs);

                for (int o = 0; o < columnInfos.Length; o++) {
                    if (EKj.d(columnInfos[o].GetAttr("other:isaggregate"), false)) {
                        // Each aggregate column adds one pair of its relative XPath and its column
                        // name.
                        this.Inputs.SetAttr("aggregatexpaths#", columnInfos[o].GetAttr("other:relativexpath"));
                        this.Inputs.SetAttr("aggregatenames#", columnInfos[o].GetAttr("columnname"));
                    }

                    String outputName = columnInfos[o].GetAttr("columnname");

                    ColumnMapping column = new ColumnMapping();
                    column.Name = columnInfos[o].GetAttr("columnname");
                    column.DataType = columnInfos[o].GetAttr("datatype");

                    // The output name falls back to columnname. For example, "CreatedAt" with no
                    // outputname is keyed as "createdat".
                    if (!EKj.yU(columnInfos[o].GetAttr("other:outputname"))) {
                        outputName = columnInfos[o].GetAttr("other:outputname");
                    }

                    columns.O(outputName.ToLower(), column);

                    // A column is reflected only when reflectvalue is non-empty and EKj.d reads it
                    // as true.
                    if (!EKj.yU(columnInfos[o].GetAttr("other:reflectvalue")) && EKj.d(columnInfos[o].GetAttr("other:reflectvalue"), false)) {
                        reflected.Add(columnInfos[o].GetAttr("columnname"));
                    }
                }

                this.Inputs.SetAttr("aggregateformat", "XML");
                // Results is cleared before the call so only this call's rows reach WriteResults.
                // user and password are set to empty in Inputs before the operation runs.
                this.Results.Clear();
                this.Inputs.SetAttr("user", "");
                this.Inputs.SetAttr("password", "");

                ((Ent)context).VP(this.GetOperation(this.OperationName), this.Inputs, this);

                this.WriteResults(columns, reflected);
            } else {
                this.Results.Clear();
                this.Inputs.SetAttr("user", "");
                this.Inputs.SetAttr("password", "");

                ((Ent)context).VP(this.GetOperation(this.OperationName), this.Inputs, this);

                // Without a table no mappings or directives apply, so only the columns.g() test
                // decides which attributes are written.
                this.WriteResults();
            }
        }

        public string HV() {
            EVB info = new EVB();
            info.xb("<rsb:info                     desc='Performas a TwitterOps Operation.'>");
            info.xb("<input name='operationname'   desc='The name of the TwitterOps operation being performed.' required='true' />");
            info.xb("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.xb("<output name='id'             desc='Id of the returned entity.' />");
            info.xb("<output name='*'              desc='Entities may be returned with many values.' />");
            info.xb("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Stores a new EQj obtained from Context.EE and filled from row by EKj.YK, rather than the
        /// row itself.
        /// </summary>
        public void uH(EQj row) {
            EQj copy = Context.EE();
            EKj.YK(row, copy, false);
            Results.Add(copy);
        }
    }

    /// <summary>
    /// Static registry. The static constructor adds three entries to Settings, calls Bd.g with a
    /// new Eff, and pairs three operation keys with the three operation classes of this namespace
    /// through Operations.F.
    /// </summary>
    internal class TwitterOpsModule {

        public static bool IsLoaded = false;
        public static bool IsEnabled = true;
        public static string[] Names = null;
        public static string[] Values = null;
        public static EVU<String, Type> Operations = new EVU<String, Type>();
        public static EVU<String, Type> ExtraOperations = null;
        public static fC Settings;

        static TwitterOpsModule() {
            TwitterOpsModule.Settings = new fC();
            TwitterOpsModule.Settings.L("UseOAuth=*");
            TwitterOpsModule.Settings.L("XAuthProperties=User,Password");
            TwitterOpsModule.Settings.L("HasEmbeddedOAuthToken=True");
            Bd.g(new Eff());
            TwitterOpsModule.Operations.F("MELMETRO.TWITTERADOOPS.OPERATION", typeof(TwitterOperation));
            TwitterOpsModule.Operations.F("MELMETRO.TWITTERADOOPS.GETACCESSTOKEN", typeof(GetAccessTokenOperation));
            TwitterOpsModule.Operations.F("MELMETRO.TWITTERADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
        }
    }
    /// <summary>
    /// Checks credentials by making one real call. uH discards the rows, so success means only that
    /// the call returned without throwing.
    /// </summary>
    internal class TestConnectionOperation : TwitterOperationBase, mO, fp {
        public void uA(Enf context) {
            EQj inputs = context.EE();

            EfW.e(context, inputs);

            String accessToken = EfW.n(context);
            String accessTokenSecret = EfW.X(context);

            //get the language service
            Edg languageService = (Edg)context.Em("language.service");

            //get the connection
            EQj connection = languageService.EE("_connection");

            bool appOnly = false;

            if (!EKj.yU(connection.GetAttr("useapponlyauthentication"))) {
                appOnly = EKj.d(connection.GetAttr("useapponlyauthentication"), false);
            }

            // Uses the same rule as TwitterOperation: user authentication needs token and secret,
            // app-only needs just the token.
            if (!appOnly && (EKj.yU(accessToken) || EKj.yU(accessTokenSecret)) || appOnly && EKj.yU(accessToken)) {
                throw EBA.B("Test Connection", "Could not authenticate to Twitter. Please enter your user credentials to authenticate.", new Object[0]);
            } else if (appOnly) {

                // App-only connections are tested with a search on a fixed term through Etx.
                // Errors from it propagate unwrapped, unlike in the user branch.
                inputs.SetAttr("searchterms", "melmetro");
                ((Ent)context).VP(new Etx(), inputs, this);
            } else {
                try {
                    // User connections run Etm with user and password set to empty. Any failure
                    // becomes a Test Connection error carrying the text EKj.XT gives for the
                    // exception.
                    inputs.SetAttr("user", "");
                    inputs.SetAttr("password", "");
                    ((Ent)context).VP(new Etm(), inputs, this);
                } catch (Exception ex) {
                    throw EBA.B("Test Connection", "Could not authenticate to Twitter: {0}", new Object[] { EKj.XT(ex) });
                }
            }
        }

        public string HV() {
            EVB info = new EVB();
            info.xb("<rsb:info                     desc='Tests the connection to Twitter.'>");
            info.xb("<input name='*'               desc='No input should be necessary.' />");
            info.xb("<output name='*'              desc='No output should be necessary.' />");
            info.xb("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        /// <summary>
        /// Returned rows are deliberately ignored.
        /// </summary>
        public void uH(EQj row) {
        }
    }
    /// <summary>
    /// Both overrides forward unchanged to one private Efr instance.
    /// </summary>
    internal class TwitterResourceProvider : tU {

        public override EVV<string> Hi() {
            return this.inner.Hi();
        }

        public override String AA(String name, rK options) {
            return this.inner.AA(name, options);
        }

        private Efr inner = new Efr();
    }
}
