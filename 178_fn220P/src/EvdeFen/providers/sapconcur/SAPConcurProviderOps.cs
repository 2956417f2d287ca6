/*
 * Configures and runs an SAP Concur provider. The OAuth strategy fills a property bag with grant
 * type, credentials, tokens, callback and regional token endpoints. Delete, insert, select and
 * update operations each start in fy: it stores the connection, command and context item in
 * fields, prepares a gyH builder, builds a URL (and a body where needed) from table options, and
 * sends a request through gyF; rows come back through Lv and the response is parsed in SP. Other
 * classes resolve the user identity, reshape trip rows, hold static schema settings and the
 * provider chain, and call trip-cancel and company-notification endpoints.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.Policy;
using System.Xml.Serialization;
using System.Web;
using System.Runtime.Remoting.Lifetime;
using System.Transactions;
using System.Security;
#pragma warning disable CS1591

namespace evdefen.providers.sapconcur 
{       
    #region AuthStrategies
    /// <summary>
    /// Builds the OAuth provider in two steps: ConfigureProperties writes every setting into the
    /// property bag, and Create then builds the provider from that bag.
    /// </summary>
    internal class AuthenticationStrategy_OAuthCode
    {
        /// <summary>
        /// ConfigureProperties must run before gcH.DU, because the provider is created from the bag
        /// it fills. The request gets "id_token" added, which matches the id_token entry that
        /// ConfigureProperties puts in sensitiveresponseattributes.
        /// </summary>
        public static gcH Create(gOX properties, Lc connection)
        {
            ConfigureProperties(properties, connection);
            gcH provider = gcH.DU(properties);
            gS request = cP.MF(connection);
            request.YQ().Add("id_token");
            provider.Dm(request);
            gcH result = provider;
            return result;
        }

        /// <summary>
        /// The order of steps matters. Region is written first because SetOAuthUrls reads it back
        /// from the bag. The grant type is worked out before validation, because the credential
        /// checks branch on it. A bad combination of inputs throws gLK.fG with code "500" before
        /// any token, callback or URL property is written.
        /// </summary>
        public static void ConfigureProperties(gOX properties, Lc connection)
        {
            string geoLocation;
            bool useSandbox = false;
            cP.o(properties, (KR)connection);
            properties.Ik("version", "2.0");
            properties.Ik("Region", connection.fr("Region"));
            // When Pi.hF holds for the existing list, id_token replaces it. Otherwise id_token is
            // appended after a comma, so a list "a" becomes "a,id_token".
            string sensitiveAttributes = Pi.lG(properties.du("sensitiveresponseattributes"), "");
            bool b = !Pi.hF(sensitiveAttributes);
            if (!b)
            {
                properties.Ik("sensitiveresponseattributes", "id_token");
            }
            else
            {
                properties.Ik("sensitiveresponseattributes", sensitiveAttributes + ",id_token");
            }
            useSandbox = Pi.lP(connection.fr("UseSandbox"), false);
            geoLocation = ResolveGeoLocation(properties, connection);
            string grantType = connection.fr("oauthgranttype");
            string authScheme = connection.fr("");
            string companyId = connection.fr("CompanyId");
            string companyRequestToken = connection.fr("CompanyRequestToken");
            string userName = connection.fr("Username");
            string password = connection.fr("password");
            // When Pi.ln holds for authScheme against "OAuthPassword" or "CompanyLevelAuth", the
            // grant type is forced to "Password" and the oauthgranttype value read above is
            // discarded.
            b = !Pi.ln(authScheme, "OAuthPassword") && !Pi.ln(authScheme, "CompanyLevelAuth");
            if (!b)
            {
                grantType = "Password";
            }
            else
            {
                // "Code" is chosen only when Pi.hF holds for the grant type and Pi.ln matches the
                // scheme with "OAuth". Any other grant type keeps the value that was read.
                b = !Pi.hF(grantType) || !Pi.ln(authScheme, "OAuth");
                if (!b)
                {
                    grantType = "Code";
                }
            }
            properties.Ik("grant_type", grantType);
            properties.Ik("authscheme", authScheme);
            // Example: scheme "OAuthPassword" becomes grant "Password", and since it is not
            // CompanyLevelAuth, it needs Username and password. Scheme "CompanyLevelAuth" instead
            // needs CompanyId and CompanyRequestToken. Only the checked pair is copied into the
            // bag.
            b = !Pi.ln(grantType, "Password");
            if (!b)
            {
                b = !Pi.ln(authScheme, "CompanyLevelAuth");
                if (!b)
                {
                    b = !Pi.hF(companyId) && !Pi.hF(companyRequestToken);
                    if (!b)
                    {
                        throw gLK.fG("500", "CompanyId and CompanyRequestToken must be provided to setup a connection with CompanyLevelAuth.", new object[0]);
                    }
                    properties.Ik("CompanyId", companyId);
                    properties.Ik("CompanyRequestToken", companyRequestToken);
                }
                else
                {
                    b = !Pi.hF(userName) && !Pi.hF(password);
                    if (!b)
                    {
                        throw gLK.fG("500", "Username and Password must be provided to setup a connection.", new object[0]);
                    }
                    properties.Ik("Username", userName);
                    properties.Ik("password", password);
                }
            }
            else
            {
                // Without a Password grant, the scheme must match "OAuth" or the grant must match
                // "Code". Anything else reaches the final throw, which lists the three accepted
                // schemes.
                b = !Pi.ln(authScheme, "OAuth") && !Pi.ln(grantType, "Code");
                if (!b)
                {
                    // In the OAuth path, Pi.hF must hold for both Username and password. Supplying
                    // either one throws.
                    b = Pi.hF(userName) && Pi.hF(password);
                    if (!b)
                    {
                        throw gLK.fG("500", "Username and Password connection properties are not allowed when using the 'OAuth' AuthScheme.", new object[0]);
                    }
                }
                else
                {
                    throw gLK.fG("500", "The only valid AuthScheme options are OAuth, OAuthPassword, and CompanyLevelAuth.", new object[0]);
                }
            }
            // An explicit oauthaccesstoken takes precedence. The persisted
            // _persist_oauthaccesstoken is consulted only when Pi.hF holds for the explicit value.
            // When it holds for both, no AccessToken is written.
            b = Pi.hF(connection.fr("oauthaccesstoken"));
            if (!b)
            {
                properties.Ik("AccessToken", connection.fr("oauthaccesstoken"));
            }
            else
            {
                b = Pi.hF(connection.fr("_persist_oauthaccesstoken"));
                if (!b)
                {
                    properties.Ik("AccessToken", connection.fr("_persist_oauthaccesstoken"));
                }
            }
            // The callback comes from three sources in order: CallbackURL already in the bag, then
            // CallbackURL on the connection, then a fixed local default on port 33333.
            b = Pi.hF(properties.du("CallbackURL"));
            if (!b)
            {
                properties.Ik("callback_url", properties.du("CallbackURL"));
            }
            else
            {
                b = Pi.hF(connection.fr("CallbackURL"));
                if (!b)
                {
                    properties.Ik("callback_url", connection.fr("CallbackURL"));
                }
                else
                {
                    properties.Ik("callback_url", "http://localhost:33333");
                }
            }
            b = Pi.hF(connection.fr("oauthclientid"));
            if (!b)
            {
                properties.Ik("client_id", connection.fr("oauthclientid"));
            }
            b = Pi.hF(connection.fr("oauthclientsecret"));
            if (!b)
            {
                properties.Ik("client_secret", connection.fr("oauthclientsecret"));
            }
            // SetOAuthUrls reads Region, so it relies on the write made near the top of this
            // method. RefreshTokenUrl is built from the geoLocation value resolved earlier plus a
            // fixed path.
            SetOAuthUrls(properties, useSandbox);
            properties.Ik("RefreshTokenUrl", geoLocation + "/net2/oauth2/getaccesstoken.ashx");
            // A LoginId already in the bag wins. The connection's LoginId is copied only when
            // Pi.hF holds for the bag's value and does not hold for the connection's value.
            b = !Pi.hF(properties.du("LoginId")) || Pi.hF(connection.fr("LoginId"));
            if (!b)
            {
                properties.Ik("LoginId", connection.fr("LoginId"));
            }
        }

        /// <summary>
        /// Chooses the authorize and token endpoints from Region and the sandbox flag. In sandbox,
        /// US and EU map to the "us" and "emea" hosts, and any other Region value, not only CN,
        /// reaches the bv throw. Outside sandbox, US, EU and CN each get their own hosts, and an
        /// unmatched region writes neither property.
        /// </summary>
        private static void SetOAuthUrls(gOX properties, bool useSandbox)
        {
            string region = properties.du("Region");
            bool b = !useSandbox;
            if (!b)
            {
                b = !Pi.ln(region, "US");
                if (!b)
                {
                    properties.Ik("access_token_url", Pi.Xt("https://{0}-impl.api.concursolutions.com/oauth2/v0/token", "us"));
                    properties.Ik("authorize_url", Pi.Xt("https://www-{0}-impl.api.concursolutions.com/oauth2/v0/authorize", "us"));
                }
                else
                {
                    b = !Pi.ln(region, "EU");
                    if (!b)
                    {
                        properties.Ik("access_token_url", Pi.Xt("https://{0}-impl.api.concursolutions.com/oauth2/v0/token", "emea"));
                        properties.Ik("authorize_url", Pi.Xt("https://www-{0}-impl.api.concursolutions.com/oauth2/v0/authorize", "emea"));
                    }
                    else
                    {
                        throw new bv("500", "CN region is not supported in Sandbox environment.");
                    }
                }
            }
            else
            {
                b = !Pi.ln(region, "US");
                if (!b)
                {
                    properties.Ik("authorize_url", Pi.Xt("https://www-{0}.api.concursolutions.com/oauth2/v0/authorize", "us2"));
                    properties.Ik("access_token_url", Pi.Xt("https://{0}.api.concursolutions.com/oauth2/v0/token", "us2"));
                }
                else
                {
                    b = !Pi.ln(region, "EU");
                    if (!b)
                    {
                        properties.Ik("authorize_url", Pi.Xt("https://www-{0}.api.concursolutions.com/oauth2/v0/authorize", "eu2"));
                        properties.Ik("access_token_url", Pi.Xt("https://{0}.api.concursolutions.com/oauth2/v0/token", "eu2"));
                    }
                    else
                    {
                        b = !Pi.ln(region, "CN");
                        if (!b)
                        {
                            properties.Ik("authorize_url", "https://www-cn.api.concurcdc.cn/oauth2/v0/authorize");
                            properties.Ik("access_token_url", "https://cn.api.concurcdc.cn/oauth2/v0/token");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes GeoLocation into the bag, from the connection or a fixed us2 host, and then reads
        /// it back. The returned value is therefore whatever the bag holds after that write.
        /// </summary>
        private static string ResolveGeoLocation(gOX properties, Lc connection)
        {
            string geoLocation;
            bool b = Pi.hF(connection.fr("GeoLocation"));
            if (!b)
            {
                properties.Ik("GeoLocation", connection.fr("GeoLocation"));
            }
            else
            {
                properties.Ik("GeoLocation", "https://us2.api.concursolutions.com");
            }
            geoLocation = properties.du("GeoLocation");
            return geoLocation;
        }
    }
    #endregion

    #region ProviderMarker
    internal class ProviderMarker
    {
    }
    #endregion

    #region DeleteOperation
    /// <summary>
    /// Deletes a record. fy drives the request, Lv receives any returned row, and SP hands response
    /// parsing to gLM.U with this instance as the row handler.
    /// </summary>
    internal class DeleteOperation : gyR, ON, gLO
    {
        private gyH builder;

        private DF table;

        private iTH<string> outputColumns;

        private RS schema;

        private Lc connection;

        private gLN options;

        private izc command;

        private string tableName;

        private ggH item;

        private string baseUrl;

        /// <summary>
        /// Set only by Lv. fy reads it after call.c returns, to decide whether it still has to
        /// produce the output row itself.
        /// </summary>
        private bool responseHandled = false;

        /// <summary>
        /// InitializeBuilder must run before BuildUrl, because BuildUrl calls builder.N. The verb
        /// comes from Pi.lG over the item's "method" value, with "DELETE" as its other argument.
        /// Insert and update pass "POST" and "PATCH" in the same way.
        /// </summary>
        public void fy(Lc conn, izc cmd, gyE context)
        {
            item = context.R();
            command = cmd;
            connection = conn;
            schema = gLM.U();
            tableName = command.A().x();
            options = new gLN(cP.H((KR)connection, tableName, true));
            table = cP.c((KR)conn, tableName);
            baseUrl = gLM.K(conn);
            outputColumns = gLM.c(table.Y());
            InitializeBuilder();
            gS request = gLM.H(connection, BuildUrl(), "application/json");
            gyF call = new gyF(request, (gLO)this, schema);
            string method = Pi.lG(item.QG("method"), "DELETE");
            call.c(method);
            bool b = responseHandled;
            if (!b)
            {
                // When no response row reached Lv, fy writes the output through gLM.U itself, so
                // the caller receives a result row either way.
                gLM.U(item, schema, outputColumns, builder.t());
            }
        }

        private void InitializeBuilder()
        {
            builder = new gyH();
            builder.e(gLM.H(connection));
            builder.Y(table);
            builder.t(command.A());
            builder.w(true);
        }

        /// <summary>
        /// Uses the table's options.d template. When Pi.hF holds for it, this throws "not supported
        /// for this table", naming the command via cP.ME. Otherwise builder.N fills the template
        /// from the command's PI value, and gLM.w joins the result onto baseUrl.
        /// </summary>
        private string BuildUrl()
        {
            string url = options.d;
            bool b = !Pi.hF(url);
            if (!b)
            {
                throw gLK.fG("500", "{0} is not supported for this table.", new object[] { cP.ME(command.w()) });
            }
            url = builder.N((iDA)command.A().PI(), url);
            url = gLM.w(baseUrl, url);
            return url;
        }

        /// <summary>
        /// Marks the response as handled, then writes the stored item rather than the row argument
        /// through gLM.U.
        /// </summary>
        public void Lv(ggH row)
        {
            responseHandled = true;
            gLM.U(item, schema, outputColumns, builder.t());
        }

        /// <summary>
        /// Any exception during parsing is swallowed and null is returned instead.
        /// </summary>
        public OR SP(string contentType, RS resultSchema)
        {
            OR result;
            try
            {
                result = gLM.U(item, command.w(), options, table, (ON)this, false, resultSchema);
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
    }
    #endregion

    #region InsertOperation
    /// <summary>
    /// Inserts a record. The url field is set as a side effect of BuildBody, so fy must call
    /// BuildBody before it passes url to gLM.H. Reversing those two steps would hand gLM.H an unset
    /// url.
    /// </summary>
    internal class InsertOperation : gyR, ON, gLO
    {
        private gyH builder;

        private DF table;

        private iTH<string> outputColumns;

        private RS schema;

        private Lc connection;

        private gLN options;

        private izc command;

        private string tableName;

        private ggH item;

        private string baseUrl;

        private string url;

        private bool responseHandled = false;

        public void fy(Lc conn, izc cmd, gyE context)
        {
            item = context.R();
            command = cmd;
            connection = conn;
            schema = gLM.U();
            tableName = command.A().x();
            options = new gLN(cP.H((KR)connection, tableName, true));
            table = cP.c((KR)conn, tableName);
            baseUrl = gLM.K(conn);
            outputColumns = gLM.c(table.Y());
            InitializeBuilder();
            string body = BuildBody();
            gS request = gLM.H(connection, url, "application/json");
            gyF call = new gyF(request, (gLO)this, schema);
            call.w(body);
            string method = Pi.lG(item.QG("method"), "POST");
            call.c(method);
            bool b = responseHandled;
            if (!b)
            {
                gLM.U(item, schema, outputColumns, builder.t());
            }
        }

        private string BuildBody()
        {
            // The same column list from builder.F with MiN.Insert feeds both the serialized body
            // and the URL filters.
            iTH<zg> columns = builder.F(command.A().PT(), MiN.Insert);
            gyS serializer = new gyS(options, connection);
            string body = serializer.c(columns);
            url = BuildUrl(columns);
            return body;
        }

        private void InitializeBuilder()
        {
            builder = new gyH();
            builder.e(gLM.H(connection));
            builder.Y(table);
            builder.t(command.A());
            builder.w(true);
        }

        /// <summary>
        /// Starts from the options.n template and throws when Pi.hF holds for it. Each column whose
        /// "other:iscudfilter" attribute satisfies Pi.lU becomes an "=" filter. The filter is named
        /// by Pi.lG over "other:filterName" and column.S.U(), and takes column.c as its value. The
        /// enumerator is disposed in finally even if the loop throws.
        /// </summary>
        private string BuildUrl(iTH<zg> columns)
        {
            string text = options.n;
            iTH<TX> filters;
            bool b = !Pi.hF(text);
            if (!b)
            {
                throw gLK.fG("500", "{0} is not supported for this table.", new object[] { cP.ME(command.w()) });
            }
            filters = new iTH<TX>();
            gEP<zg> enumerator = columns.g();
            try
            {
                while (enumerator.MoveNext())
                {
                    zg column = enumerator.Current;
                    b = !Pi.lU(column.S.yS("other:iscudfilter"), false);
                    if (!b)
                    {
                        gLi filter = new gLi(Pi.lG(column.S.yS("other:filterName"), column.S.U()), column.c, column.S.U(), "=");
                        filters.Add(filter);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // Filters are appended only when at least one exists. The third argument to gLM.q is
            // true when the template has no '?' yet: "a/b" gives true and "a/b?x=1" gives false.
            b = filters.SC() > 0;
            if (b)
            {
                text += gLM.q(filters, true, text.IndexOf('?') == -1, true);
            }
            return gLM.w(baseUrl, text);
        }

        /// <summary>
        /// Unlike the delete and update handlers, this passes the returned row, not the stored
        /// item, to gLM.U.
        /// </summary>
        public void Lv(ggH row)
        {
            responseHandled = true;
            gLM.U(row, schema, outputColumns, builder.t());
        }

        public OR SP(string contentType, RS resultSchema)
        {
            OR result;
            try
            {
                result = gLM.U(item, command.w(), options, table, (ON)this, false, resultSchema);
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
    }
    #endregion

    #region SelectOperation
    /// <summary>
    /// Runs a query with paging. Each request builds one URL. Lv counts rows and records the
    /// next-page position in pagingState, and the next request reads that position back through
    /// GetNextPage.
    /// </summary>
    internal class SelectOperation : gyR, ON, gLO
    {
        private igA pagingState;

        private string tableName;

        private ggH item;

        private MNN query;

        private gLN options;

        private DF table;

        private gyH builder;

        private Lc connection;

        private string baseUrl;

        private bool noResults;

        private int rowCount = 0;

        /// <summary>
        /// Starts at 25 and is replaced by paging.g() whenever BuildUrl takes the paging branch.
        /// </summary>
        private int pageSize = 25;

        private int startIndex = 1;

        /// <summary>
        /// A value of -1 means the total has not been read from a row yet.
        /// </summary>
        private int totalResults = -1;

        /// <summary>
        /// Keeps the next-page state to a single write per request, since UpdatePaging runs for
        /// every row.
        /// </summary>
        private bool nextPageSet = false;

        /// <summary>
        /// The URL is built once, before the call. Rows then arrive one at a time through Lv while
        /// call.U runs.
        /// </summary>
        public void fy(Lc conn, izc cmd, gyE context)
        {
            item = context.R();
            pagingState = context.m();
            query = cmd.D();
            tableName = query.x();
            options = new gLN(cP.H((KR)conn, tableName, true));
            table = cP.c((KR)conn, tableName);
            connection = conn;
            baseUrl = gLM.K(connection);
            InitializeBuilder();
            gS request = gLM.H(conn, BuildUrl(), options.p());
            gyF call = new gyF(request, (gLO)this);
            call.J(item.Qv("statement"));
            call.U();
        }

        private void InitializeBuilder()
        {
            builder = new gyH();
            builder.e(gLM.H(connection));
            builder.Y(table);
            builder.t((iDg)query);
            builder.l(true);
        }

        /// <summary>
        /// rowCount is incremented before UpdatePaging, so the comparison with pageSize includes
        /// the current row. Extra values are added before row.vC() is called.
        /// </summary>
        public void Lv(ggH row)
        {
            rowCount++;
            UpdatePaging(row.vB());
            AddExtraValues(row.vB());
            row.vC();
        }

        /// <summary>
        /// The paging branch is taken for Offset and NextPageOffset always, and for other types
        /// when Pi.hF holds for nextPage and the type is not None. None returns the bare URL. Any
        /// remaining type uses nextPage: for NextPageUrl it is appended after '?' or '&amp;', and
        /// otherwise it is returned as the whole URL.
        /// </summary>
        private string BuildUrl()
        {
            string nextPage = GetNextPage();
            string[] columns = options.dgo;
            string url = gLM.w(baseUrl, builder.q(query.PI(), columns, options.i));
            gyw paging;
            string pagingQuery;
            string result;
            bool b = options.o != gyc.Offset && options.o != gyc.NextPageOffset && (!Pi.hF(nextPage) || options.o == gyc.None);
            if (!b)
            {
                paging = options.g();
                pagingQuery = BuildPagingQuery(paging, nextPage);
                pageSize = paging.g();
                if (pagingQuery != null)
                {
                    // The separator follows Pi.AA on url and "?". With '&', "a?x=1" plus "p=2"
                    // gives "a?x=1&p=2".
                    url = url + (Pi.AA(url, "?", true) ? "&" : "?") + pagingQuery;
                }
                result = url;
            }
            else if (options.o == gyc.None)
            {
                result = url;
            }
            else
            {
                if (options.o == gyc.NextPageUrl)
                {
                    nextPage = url + (url.IndexOf("?") > -1 ? "&" : "?") + nextPage;
                }
                result = nextPage;
            }
            return result;
        }

        /// <summary>
        /// Returns null when pagingState is not an igi, or when Pi.hF holds for its IL value. For
        /// NextPageUrl values starting with "http", only the offset and limit parts extracted by
        /// gLM.i are carried forward, joined with '&amp;' in that order. If neither is found, the
        /// full value is returned. Any exception becomes a bv with code "500".
        /// </summary>
        private string GetNextPage()
        {
            string nextPage;
            string offset;
            string limit;
            gEc builderText;
            try
            {
                if ((object)pagingState is igi)
                {
                    nextPage = ((igi)(object)pagingState).IL();
                    if (Pi.hF(nextPage))
                    {
                        return null;
                    }
                    if (options.o == gyc.NextPageUrl && nextPage.StartsWith("http"))
                    {
                        offset = gLM.i(nextPage, "offset");
                        limit = gLM.i(nextPage, "limit");
                        builderText = new gEc();
                        if (!Pi.hF(offset))
                        {
                            builderText.dd(offset);
                        }
                        if (!Pi.hF(limit))
                        {
                            if (builderText.U() > 0)
                            {
                                builderText.dd("&");
                            }
                            builderText.dd(limit);
                        }
                        if (builderText.U() > 0)
                        {
                            return builderText.ToString();
                        }
                    }
                    return nextPage;
                }
            }
            catch (Exception)
            {
                throw new bv("500", "Unable to determine the next page URL");
            }
            return null;
        }

        /// <summary>
        /// Only NextPageToken and Offset do any work here, and only until nextPageSet is true. A
        /// token that gyL.e cannot parse is logged through gLM.q and stored in its raw form. After
        /// a token is stored, control still continues into the count checks below.
        /// </summary>
        private void UpdatePaging(gOX row)
        {
            string token;
            string totalResultsText;
            string totalPages;
            int currentPage;
            bool b = nextPageSet || !(options.o == gyc.NextPageToken);
            if (!b)
            {
                token = row.du("nextpagetokenaggregate");
                if (Pi.hF(token))
                {
                    return;
                }
                try
                {
                    token = gyL.e(token);
                }
                catch (Exception)
                {
                    gLM.q((KR)connection, "Unable to parse the NexPageToken returned by the service.");
                }
                if (!Pi.hF(token))
                {
                    pagingState.hX(token);
                }
                nextPageSet = true;
            }
            else if (nextPageSet || options.o != gyc.Offset)
            {
                return;
            }
            totalResultsText = row.du("totalResults");
            totalPages = row.du("TotalPages");
            // The total is read only once, from the first row that has one. A parse exception
            // leaves it at -1.
            if (totalResults == -1 && !Pi.hF(totalResultsText))
            {
                try
                {
                    totalResults = Pi.lb(totalResultsText, -1);
                }
                catch (Exception)
                {
                    totalResults = -1;
                }
            }
            // Example: with startIndex 1, pageSize 25 and totalResults 60, the 25th row stores
            // "26|25". With 25 or fewer results in total, no next page is stored.
            if (rowCount == pageSize && totalResults != -1 && totalResults > rowCount)
            {
                pagingState.hX((startIndex + pageSize) + "|" + pageSize);
                nextPageSet = true;
            }
            else if (!Pi.hF(totalPages) && Pi.lb(row.du("CurrentPage"), 1) < Pi.lb(totalPages, 1))
            {
                currentPage = Pi.lb(row.du("CurrentPage"), 1);
                pagingState.hX((currentPage + 1) + "|" + pageSize);
                nextPageSet = true;
            }
        }

        /// <summary>
        /// When builder.R() holds, no request paging is built and noResults is set, which SP later
        /// passes on. Otherwise limit comes from query.s(). A position in the "index|size" form is
        /// split into the parameters named by paging.N() and paging.V(), so "26|25" becomes
        /// N()=26&amp;V()=25.
        /// </summary>
        private string BuildPagingQuery(gyw paging, string nextPage)
        {
            int limit;
            string initialQuery;
            string[] parts;
            string result;
            bool b = !builder.R();
            if (!b)
            {
                noResults = true;
                result = null;
            }
            else
            {
                limit = query.s();
                if (Pi.hF(nextPage))
                {
                    if (options.o == gyc.NextPageToken || options.o == gyc.NextPageUrl)
                    {
                        result = paging.N(connection, tableName, limit);
                    }
                    else
                    {
                        initialQuery = paging.N(connection, tableName, limit);
                        if (!Pi.hF(initialQuery))
                        {
                            // A startIndex of 1 or more puts N()=startIndex before the initial
                            // query. An empty initial query yields null, and then BuildUrl appends
                            // nothing.
                            string prefix = startIndex <= 0 ? "" : paging.N() + "=" + startIndex + "&";
                            result = prefix + initialQuery;
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
                else
                {
                    // paging.R is called before N(), V() and g() are read in this branch.
                    paging.R(connection, tableName, limit);
                    if (!Pi.AA(nextPage, "|", false))
                    {
                        if (options.o == gyc.NextPageOffset)
                        {
                            result = paging.N() + "=" + nextPage + "&" + paging.V() + "=" + paging.g();
                        }
                        else
                        {
                            result = nextPage;
                        }
                    }
                    else
                    {
                        parts = Pi.tU(nextPage, "|");
                        result = paging.N() + "=" + parts[0] + "&" + paging.V() + "=" + parts[1];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies every key and value from builder.H() onto the row. Nothing is copied when the map
        /// is null or its m() is not above zero.
        /// </summary>
        private void AddExtraValues(gOX row)
        {
            MFw<string, string> extraValues = builder.H();
            gER enumerator;
            string key;
            bool b = extraValues == null || !(extraValues.m() > 0);
            if (!b)
            {
                enumerator = extraValues.V();
                while (enumerator.Mu())
                {
                    key = (string)enumerator.vz();
                    row.Ik(key, extraValues.p(key));
                }
            }
        }

        public OR SP(string contentType, RS resultSchema)
        {
            OR result;
            try
            {
                // Responses whose content type matches text/xml or application/xml are parsed by
                // gLM.l, and all others by gLM.U. Both receive noResults, so a query skipped by
                // builder.R() still produces a result.
                bool b = !Pi.AA(contentType, "text/xml", true) && !Pi.AA(contentType, "application/xml", true);
                if (!b)
                {
                    result = gLM.l(item, options, table, gLM.i(options, table, (ON)this, noResults), noResults, resultSchema);
                }
                else
                {
                    result = gLM.U(item, options, table, gLM.i(options, table, (ON)this, noResults), noResults, resultSchema);
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
    }
    #endregion

    #region UpdateOperation
    /// <summary>
    /// Updates a record. The template comes from options.q, the body holds the changed columns, and
    /// the verb is passed to Pi.lG with "PATCH" as its other argument.
    /// </summary>
    internal class UpdateOperation : gyR, ON, gLO
    {
        private gyH builder;

        private DF table;

        private iTH<string> outputColumns;

        private RS schema;

        private Lc connection;

        private gLN options;

        private string urlTemplate;

        private izc command;

        private string tableName;

        private ggH item;

        private string baseUrl;

        private iTH<zg> columns = new iTH<zg>();

        private bool responseHandled = false;

        /// <summary>
        /// True when Pi.AA finds no "{" in the template. It is passed to builder.J together with
        /// the template.
        /// </summary>
        private bool hasNoPlaceholders = false;

        public void fy(Lc conn, izc cmd, gyE context)
        {
            item = context.R();
            command = cmd;
            connection = conn;
            schema = gLM.U();
            tableName = command.A().x();
            options = new gLN(cP.H((KR)connection, tableName, true));
            table = cP.c((KR)conn, tableName);
            baseUrl = gLM.K(conn);
            outputColumns = gLM.c(table.Y());
            InitializeBuilder();
            gS request = gLM.H(connection, BuildUrl(), "application/json");
            gyF call = new gyF(request, (gLO)this, schema);
            call.w(BuildBody());
            string method = Pi.lG(item.QG("method"), "PATCH");
            call.c(method);
            bool b = responseHandled;
            if (!b)
            {
                gLM.U(item, schema, outputColumns, builder.t());
            }
        }

        /// <summary>
        /// When builder.F with MiN.Update returns null, the body is serialized from the columns
        /// field unchanged. Otherwise every changed column is appended to that field first.
        /// </summary>
        private string BuildBody()
        {
            iTH<zg> changed = builder.F(command.A().PT(), MiN.Update);
            gyS serializer;
            string body;
            bool b = changed == null;
            if (!b)
            {
                gEP<zg> enumerator = changed.g();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        zg column = enumerator.Current;
                        columns.Add(column);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            serializer = new gyS(options, connection);
            body = serializer.c(columns);
            return body;
        }

        /// <summary>
        /// Throws "not supported for this table" when Pi.hF holds for options.q. Otherwise
        /// builder.J expands the template from the command's PI value and the columns field, and
        /// gLM.w joins the result onto baseUrl.
        /// </summary>
        private string BuildUrl()
        {
            urlTemplate = options.q;
            string url;
            bool b = !Pi.hF(urlTemplate);
            if (!b)
            {
                throw gLK.fG("500", "{0} is not supported for this table.", new object[] { cP.ME(command.w()) });
            }
            hasNoPlaceholders = !Pi.AA(urlTemplate, "{", false);
            url = gLM.w(baseUrl, builder.J((iDA)command.A().PI(), columns, urlTemplate, hasNoPlaceholders));
            return url;
        }

        private void InitializeBuilder()
        {
            builder = new gyH();
            builder.e(gLM.H(connection));
            builder.Y(table);
            builder.t(command.A());
            builder.w(true);
        }

        public void Lv(ggH row)
        {
            responseHandled = true;
            gLM.U(item, schema, outputColumns, builder.t());
        }

        public OR SP(string contentType, RS resultSchema)
        {
            OR result;
            try
            {
                result = gLM.U(item, command.w(), options, table, (ON)this, false, resultSchema);
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
    }
    #endregion

    #region OriginStrategy
    /// <summary>
    /// Resolves the current user's id into responseData. The two Resolve methods are alternative
    /// entry points, and Lv writes the results of their REST calls.
    /// </summary>
    internal class OriginStrategy : ON
    {
        internal igK responseData;

        /// <summary>
        /// First reads "/json/sub" from the second dot-separated segment of oauthaccesstoken, after
        /// Pi.Tk decodes it. Any exception in that block, including one from indexing parts[1],
        /// switches to the fallback. The fallback calls profile/v1/me, maps "/json/id" to id and
        /// the usernames path to username, and sends rows to Lv.
        /// </summary>
        public void ResolveFromToken(ggH request)
        {
            Lc connection = (Lc)request.Qv("connection");
            this.responseData = cP.Mj(request);
            string value = "";
            Exception ex = null;
            string[] parts;
            MP parser;
            try
            {
                parts = Pi.tP(connection.fr("oauthaccesstoken"), '.');
                parser = new MP();
                parser.s(true);
                parser.g(Pi.Tk(parts[1]));
                parser.i("/json/sub");
                value = Pi.tb(parser.M(), true);
                cP.s(this.responseData, "userid", (object)value);
            }
            catch (Exception ex2)
            {
                ex = ex2;
            }
            bool flag = ex == null;
            if (!flag)
            {
                string text = gLM.w(gLM.K(connection), "profile/v1/me");
                gS item = gLM.H(connection, text, "application/json");
                gEE mapping = new gEE();
                mapping.F("/json/id", "id");
                mapping.F("[com:concur:internal:Login:1.0/usernames]", "username");
                OH restGetOpenrowset = new OH(request);
                restGetOpenrowset.t(this);
                restGetOpenrowset.Lk(mapping);
                restGetOpenrowset.Y(false);
                restGetOpenrowset.e("/json/");
                gyN call = new gyN(item, (OR)restGetOpenrowset);
                call.U();
            }
        }

        /// <summary>
        /// Runs only when a userid is given, or when a loginid is given that Pi.ln does not match
        /// against "all". It posts a search body built by BuildSearchRequest, and matches under
        /// "/json/Resources" come back through Lv.
        /// </summary>
        public void ResolveFromLogin(ggH request)
        {
            Lc connection = (Lc)request.Qv("connection");
            bool flag = !Pi.hF(connection.fr("userid")) || (!Pi.hF(connection.fr("loginid")) && !Pi.ln(connection.fr("loginid"), "all"));
            if (flag)
            {
                this.responseData = cP.Mj(request);
                string text = gLM.w(gLM.K(connection), "/profile/identity/v4.1/Users/.search");
                gS execution = gLM.H(connection, text, "application/json");
                OH restGetOpenrowset = new OH(request);
                restGetOpenrowset.t(this);
                restGetOpenrowset.e("/json/Resources");
                gyN call = new gyN(execution, (OR)restGetOpenrowset);
                call.w(this.BuildSearchRequest(connection));
                call.l();
            }
        }

        /// <summary>
        /// Builds a SCIM search request. It filters on username when loginid is set and on id
        /// otherwise, and asks for only the id and userName attributes. Example: loginid a"b
        /// produces the filter username eq "a\"b".
        /// </summary>
        private string BuildSearchRequest(Lc connection)
        {
            string text = connection.fr("loginid");
            Oc scimRequest = new Oc();
            scimRequest.N("/json/schemas[0]", "urn:ietf:params:scim:api:messages:concur:2.0:SearchRequest", OE<OP>.l);
            string result;
            bool flag = Pi.hF(text);
            if (!flag)
            {
                scimRequest.N("/json/filter", "username eq \"" + EscapeFilterValue(text) + "\"", OE<OP>.l);
            }
            else
            {
                scimRequest.N("/json/filter", "id eq \"" + EscapeFilterValue(connection.fr("userid")) + "\"", OE<OP>.l);
            }
            scimRequest.N("/json/attributes[0]", "id", OE<OP>.l);
            scimRequest.N("/json/attributes[1]", "userName", OE<OP>.l);
            result = scimRequest.ToString();
            return result;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. Reversing the order would double the
        /// backslash added in front of each quote. Example: a\"b becomes a\\\"b. Null is returned
        /// unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Both resolve paths expect the returned row to carry "id" and "username" columns.
        /// </summary>
        public void Lv(ggH response)
        {
            cP.s(this.responseData, "userid", (object)response.vB().du("id"));
            cP.s(this.responseData, "loginid", (object)response.vB().du("username"));
        }
    }
    #endregion

    #region RestDescriptionStrategy
    /// <summary>
    /// Tests the connection with a GET to profile/v1/me. Any response counts as success, and SP
    /// always returns null.
    /// </summary>
    internal class RestDescriptionStrategy : DN, gLO
    {
        private ggH _r;

        public void jL(ggH request)
        {
            this._r = request;
            Lc connection = (Lc)request.Qv("connection");
            string value = gLM.K(connection);
            value = gLM.w(value, "profile/v1/me");
            gS execution = gLM.H(connection, value, "application/json");
            gyF call = new gyF(execution, (gLO)this);
            call.U();
        }

        public string jr()
        {
            string result = "";
            return result;
        }

        public OR SP(string a, RS c)
        {
            OH RestGET;
            try
            {
                RestGET = new OH(this._r);
                RestGET.p(c);
                RestGET.e("/json");
            }
            catch (Exception)
            {
                // At this point we're considering the REST API up as long as something comes back,
                // even an exception in parsing.
            }
            OR result = null;
            return result;
        }
    }
    #endregion

    #region ShapingOperationCaller
    /// <summary>
    /// Wraps another row handler. It drops rows that lack the column tied to the table and rewrites
    /// trip status, segment type and charge type before passing the row on.
    /// </summary>
    internal class ShapingOperationCaller : ON
    {
        #region DATA ITEMS
        private gLN options;
        private DF table;
        private ON nextHandler;
        /// <summary>
        /// Both maps are static and shared by every instance. The constructor adds the same entries
        /// through K each time an instance is created, and rebuilds requiredColumns from scratch.
        /// </summary>
        private static MFw<string, string> requiredColumns;
        private string _collectionName = null;
        private static MFw<string, string> tripStatuses = new MFw<string, string>();
        #endregion

        #region CONSTRUCTOR
        public ShapingOperationCaller(gLN options, DF table, ON nextHandler)
        {
            this.options = options;
            this.table = table;
            this.nextHandler = nextHandler;
            ShapingOperationCaller.tripStatuses.K("0", "Confirmed");
            ShapingOperationCaller.tripStatuses.K("1", "Ticketed");
            ShapingOperationCaller.tripStatuses.K("2", "Canceled");
            ShapingOperationCaller.tripStatuses.K("6", "Proposal");
            ShapingOperationCaller.tripStatuses.K("7", "Booked Proposal");
            requiredColumns = new MFw<string, string>();
            requiredColumns.K("tripbookings", "RecordLocator");
            requiredColumns.K("tripbookingpassengers", "BookingRecordLocator");
            requiredColumns.K("tripBookingsegmentcharges", "ChargeType");
            requiredColumns.K("tripBookingsegments", "SegmentType");
            requiredColumns.K("tripBookingsegmentseats", "SegmentType");
            // The lookup uses the lowercased options.dgn, so only a key that equals that
            // lowercased name is found. For example, "tripbookings" requires RecordLocator.
            if (requiredColumns.ContainsKey(options.dgn.ToLower()))
            {
                this._collectionName = requiredColumns.p(options.dgn.ToLower());
            }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Rows that fail HasRequiredColumn return early and never reach nextHandler. A known
        /// TripStatus code is replaced by its label, so "2" becomes "Canceled", and an unknown code
        /// is left as it is.
        /// </summary>
        public void Lv(ggH response)
        {
            gOX datarow = response.vB();

            string tripStatus = datarow.du("TripStatus");

            string repeatPath = datarow.du("%._repeatpath");
            string chargesRepeatPath = datarow.du("charges.%._repeatpath");
            bool flag = !this.HasRequiredColumn(datarow);
            if (flag){
                return;
            }
            
            // Rewrite trip status
            if(tripStatus != null && ShapingOperationCaller.tripStatuses.ContainsKey(tripStatus))
            {
                datarow.Ik("TripStatus", ShapingOperationCaller.tripStatuses.p(tripStatus));
            }

            // Rewrite segment type
            if(repeatPath != null)
            {
                // The index passed is one past the last '/'. For "a/b/Air" that is 4, and for a
                // path with no '/' it is 0.
                datarow.Ik("SegmentType", gEF.V(repeatPath, repeatPath.LastIndexOf("/") + 1));
            }

            // Rewrite charge type
            if (chargesRepeatPath != null)
            {
                datarow.Ik("ChargeType", gEF.V(chargesRepeatPath, chargesRepeatPath.LastIndexOf("/") + 1));
            }
            this.nextHandler.Lv(response);
        }

        /// <summary>
        /// With no collection name configured, every row passes. Otherwise the row passes only when
        /// its value for that column is not null.
        /// </summary>
        private bool HasRequiredColumn(gOX tr)
        {
            bool result;
            bool flag = this._collectionName == null;
            if (flag)
            {
                result = true;
            }
            else
            {
                result = tr.du(this._collectionName) != null;
            }
            return result;
        }
        #endregion
    }
    #endregion

    #region SchemaOperationsHelper
    /// <summary>
    /// Static configuration built once in the type initializer: query-generation settings and a map
    /// from operation name to handler type. CustomOperationTypes starts null.
    /// </summary>
    internal class SchemaOperationsHelper
    {
        public static MFw<string, Type> OperationTypes;
        public static MFw<string, Type> CustomOperationTypes;
        public static MMS Settings;

        static SchemaOperationsHelper()
        {
            OperationTypes = new MFw<string, Type>();
            CustomOperationTypes = null;
            Settings = new MMS();
            // Dates are formatted with a numeric UTC offset, for example
            // 2020-01-02T03:04:05+01:00.
            Settings.e(MMD.DateTimeFormats, (object)new string[] { "yyyy-MM-dd'T'HH:mm:sszzz" });
            Settings.e(MMD.ReplaceOrLogicalOperatorWithInClause, (object)iSK.yu("ReplaceOrLogicalOperatorWithInClause"));
            Settings.e(MMD.SelectAllToken, (object)"*");
            Settings.e(MMD.SupportsTransactions, (object)false);
            Settings.e(MMD.SupportsPaging, (object)true);
            Settings.e(MMD.DataTypeMapper, (object)typeof(gyz));
            Settings.e(MMD.IdentifierQuoting, (object)iMv.j);
            Settings.e(MMD.InsertExcludedColumnAttributes, (object)new string[] { "ReadOnly", "Nullable", "NotExists" });
            Settings.e(MMD.UpdateExcludedColumnAttributes, (object)new string[] { "ReadOnly", "Nullable", "NotExists" });
            // OAuthClientId and LoginId are listed as cache keys, and LoginId, UserId and View as
            // scope properties.
            Settings.e(MMD.CacheKeyProperties, (object)new string[] { "OAuthClientId", "LoginId" });
            Settings.e(MMD.ScopeProperties, (object)new string[] { "LoginId", "UserId", "View" });
            Settings.e(MMD.SupportsServerSideFiltering, (object)true);
            OperationTypes.K("MELMETRO.CONCURADOOPS.TESTCONNECTION", typeof(RestDescriptionStrategy));
            OperationTypes.K("COREOPS.CREATESCHEMA", typeof(XD));
            OperationTypes.K("MELMETRO.CONCURADOOPS.PROVIDEROPERATIONCALLER", typeof(gyb));
        }

        public static gyO CreateCommand()
        {
            gyO result = new gyX();
            return result;
        }

        /// <summary>
        /// Each layer wraps the one before it, because every constructor takes the previous layer.
        /// When procType equals MMu.d, the chain also includes an MLM layer whose predicate is set
        /// with w(true) and i(100), plus gyK and gyu. Otherwise the chain is iEX, iEc, iMM and iNq.
        /// iNq is always outermost.
        /// </summary>
        public static PS CreateProviderChain(KR cmd, MMu procType)
        {
            PS source;
            PS layer2;
            MLA predicate;
            PS layer3, layer4, layer5, layer6, result;
            bool flag = !(procType == MMu.d);
            if (!flag)
            {
                source = new iEX(cmd, null);
                layer2 = new iEc(cmd, source);
                predicate = MLA.cku;
                predicate.w(true);
                predicate.i(100);
                layer3 = new MLM(cmd, layer2, predicate);
                layer4 = new iMM(cmd, layer3);
                layer5 = new gyK(cmd, layer4);
                layer6 = new gyu(cmd, layer5);
                result = new iNq(cmd, layer6);
            }
            else
            {
                source = new iEX(cmd, null);
                layer2 = new iEc(cmd, source);
                layer3 = new iMM(cmd, layer2);
                result = new iNq(cmd, layer3);
            }
            return result;
        }
    }
    #endregion

    #region SnapshotStrategy
    /// <summary>
    /// Cancels a trip by calling the cancel endpoint with the TripId value. It then marks the item
    /// with Success "true" and calls vC.
    /// </summary>
    internal class SnapshotStrategy : gyR, gLO
    {

        #region METHODS
        private string baseUrl;

        private string tripId;

        private ggH _r;

        public void fy(Lc connection, izc command, gyE context)
        {
            this._r = context.R();
            this.baseUrl = gLM.K(connection);
            this.tripId = gLM.c(this._r.QG("TripId"), "TripId");
            string loginId = this._r.QG("LoginId");
            string url = this.BuildCancelUrl();
            // The base URL already contains "?tripid=", so the user parameters are joined with
            // '&'. They are added only when Pi.hF does not hold for LoginId.
            if (!Pi.hF(loginId)) {
                url = url + "&userid_type=login&userid_value=" + loginId;
            }
            gS item = gLM.H(connection, url, "application/json");
            gyF call = new gyF(item, (gLO)this);
            call.l();
            this._r.Iu("Success","true");
            this._r.vC();
        }

        private string BuildCancelUrl()
        {
            string url = gLM.w(this.baseUrl, "/api/travel/trip/v1.1/cancel?tripid=" + this.tripId);
            return url;
        }

        public OR SP(string a, RS c)
        {
            // Passes a null handler, so gLM.w parses the response without row callbacks.
            OR CurrentRequestRespondingToAction = gLM.w(this._r, a, (ON)null, c);
            return CurrentRequestRespondingToAction;
        }
        #endregion
    }
    #endregion

    #region CompanyNSSnapshotStrategy
    /// <summary>
    /// Subscribes to or unsubscribes from company notifications. Only an operationname matched by
    /// Pi.ln against "SubscribeToCompanyNotifications" subscribes, and any other value
    /// unsubscribes.
    /// </summary>
    internal class CompanyNSSnapshotStrategy : gyR, gLO
    {

        #region METHODS
        private string baseUrl;

        private ggH _r;

        public void fy(Lc connection, izc command, gyE context)
        {
            this._r = context.R();
            this.baseUrl = gLM.K(connection);
            string notificationType = this._r.QG("NotificationType");
            // baseUrl is concatenated directly here, not joined through gLM.w as elsewhere.
            string url = this.baseUrl + (Pi.ln(this._r.QG("operationname"), "SubscribeToCompanyNotifications") ? "/api/company/v1.0/subscribe?type=" : "/api/company/v1.0/unsubscribe?type=");
            // The notification type is lowercased. When Pi.hF holds for it, the URL ends at
            // "type=".
            if (!Pi.hF(notificationType))
            {
                url += notificationType.ToLower();
            }
            gS item = gLM.H(connection, url, "application/json");
            gyF call = new gyF(item, (gLO)this);
            call.l();
            this._r.Iu("Success", "true");
            this._r.vC();
        }

        public OR SP(string a, RS c)
        {
            OR result;
            result = gLM.w(this._r, a, (ON)null, c);
            return result;
        }
        
        #endregion
    }
    #endregion
}
