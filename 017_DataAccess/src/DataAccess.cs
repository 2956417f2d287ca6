/*
 * Turns remote analytics responses into rows for a host data layer and describes each operation's
 * inputs and outputs as schema text. A list or report connector builds a URL from context inputs,
 * or reuses the next-page link, and sends it through the shared ExecuteRequest with a bearer
 * token. ParseResponse then hands the body to a JSON parser with the paths that repeat.
 * BuildQueryParameters turns each parsed row into context values and relies on header rows
 * arriving before data rows. ResultAdapter forwards every query to an IResultSet held in Source,
 * and ErrorMessages supplies localized exceptions to all of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Schema;
using Microsoft.VisualBasic;

namespace DataAccess
{
	/// <summary>
	/// Thin pass-through over an IResultSet. Every getter casts Source on each call, so Source must
	/// be set to an IResultSet before any method runs. Another type there throws
	/// InvalidCastException, and null fails at the member call.
	/// </summary>
	internal class ResultAdapter
{
    /// <summary>
    /// One-character separator built from a character code through Strings.ChrW at type
    /// initialization. It is shared by all instances and can be reassigned because it is not
    /// readonly.
    /// </summary>
    public static String PathSeparator = Strings.ChrW(47).ToString();
    /// <summary>
    /// Backing result set for every method below; the class itself never assigns it.
    /// </summary>
    protected internal Object Source;
    private String[] columnNames;
    private bool initialized;
    private string namespaceUri;

    /// <summary>
    /// Protected internal constructor, so instances come from this assembly or from subclasses. It
    /// sets the three private fields to their starting values.
    /// </summary>
    protected internal ResultAdapter()
    {
        columnNames = null;
        initialized = false;
        namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";
    }

    /// <summary>
    /// Each getter follows the same pattern: a default value is overwritten with the IResultSet
    /// call's result, so the default is never what gets returned.
    /// </summary>
    public virtual int GetRowCount()
    {
        var result = 0;
        result = ((IResultSet)Source).c();
        return result;
    }

    public virtual String GetColumnName(int index)
    {
        var result = "";
        result = ((IResultSet)Source).W(index);
        return result;
    }

    public virtual String GetColumnTag(int index)
    {
        var result = "";
        result = ((IResultSet)Source).U(index);
        return result;
    }

    public virtual String GetColumnDescription(int index)
    {
        var result = "";
        result = ((IResultSet)Source).d(index);
        return result;
    }

    public virtual String GetColumnFormat(int index)
    {
        var result = "";
        result = ((IResultSet)Source).T(index);
        return result;
    }

    public virtual int GetColumnCount()
    {
        var result = 0;
        result = ((IResultSet)Source).r();
        return result;
    }

    public virtual String GetColumnSource(int index)
    {
        var result = "";
        result = ((IResultSet)Source).q(index);
        return result;
    }

    public virtual String GetColumnAlias(int index)
    {
        var result = "";
        result = ((IResultSet)Source).N(index);
        return result;
    }

    public virtual String GetColumnDataType(int index)
    {
        var result = "";
        result = ((IResultSet)Source).f(index);
        return result;
    }

    public virtual String GetColumnLength(int index)
    {
        var result = "";
        result = ((IResultSet)Source).b(index);
        return result;
    }

    public virtual String GetCursorName()
    {
        var result = "";
        result = ((IResultSet)Source).A();
        return result;
    }

    public virtual String GetSourceName()
    {
        var result = "";
        result = ((IResultSet)Source).b();
        return result;
    }

    public virtual String GetSourceTitle()
    {
        var result = "";
        result = ((IResultSet)Source).q();
        return result;
    }

    public virtual String GetSourceUri()
    {
        var result = "";
        result = ((IResultSet)Source).T();
        return result;
    }

    public virtual void SetFilter(String filter)
    {
        ((IResultSet)Source).e(filter);
    }

    /// <summary>
    /// The query is sent as the single string "HasXPath=" followed by the path, and the reply is
    /// converted to bool through StringHelper2.Z with false as the second argument.
    /// </summary>
    public virtual bool HasXPath(String xpath)
    {
        var result = false;
        result = StringHelper2.Z(((IResultSet)Source).Vs("HasXPath=" + xpath), false);
        return result;
    }

    public virtual String GetMetadata()
    {
        var result = "";
        result = ((IResultSet)Source).f();
        return result;
    }

    public virtual String GetTagName()
    {
        var result = "";
        result = ((IResultSet)Source).e();
        return result;
    }

    public virtual String GetDocumentText()
    {
        var result = "";
        result = ((IResultSet)Source).x();
        return result;
    }

    public virtual String GetColumnUnit(int index)
    {
        var result = "";
        result = ((IResultSet)Source).V(index);
        return result;
    }

    public virtual int GetColumnLimit()
    {
        var result = 0;
        result = ((IResultSet)Source).m();
        return result;
    }

    public virtual String GetColumnHint(int index)
    {
        var result = "";
        result = ((IResultSet)Source).c(index);
        return result;
    }
}

	/// <summary>
	/// Shared request, parse and row-mapping logic for the list and reporting operations. The four
	/// sets below keep their contents for the instance's lifetime, and nothing in this class clears
	/// them.
	/// </summary>
	internal class AnalyticsConnectorBase : No
    {
        /// <summary>
        /// Filled by ParseResponse from the selectdimensioncolumns input and read by
        /// BuildQueryParameters to decide which dimension columns keep their own key.
        /// </summary>
        private ItemSet<String> selectedDimensions = new ItemSet<String>();
        private ItemSet<String> selectedMetrics = new ItemSet<String>();
        /// <summary>
        /// Column names and types are appended in header order and read back by position. Index i
        /// in columnNames therefore pairs with index i in columnTypes and with cell i of each data
        /// row.
        /// </summary>
        private ItemSet<String> columnNames = new ItemSet<String>();
        private ItemSet<String> columnTypes = new ItemSet<String>();

        /// <summary>
        /// Sends one request to the given URL and returns request.q(). The URL is used exactly as
        /// given, so callers must already include the query string or the full next-page link.
        /// </summary>
        public String ExecuteRequest(ExecutionContext context, String url) {
            var authorization = "";
            var accessToken = "";
            ColumnDefinition settings = null;
            String userConnection = null;
            ScriptingService service = null;
            ColumnDefinition connection = null;
            HttpRequest request = null;
            var flag = false;
            // The access token is required. When StringHelper2.wU holds for it, the method throws
            // before any request object exists.
            accessToken = context.vD("oauthaccesstoken");
            flag = StringHelper2.wU(accessToken);
            if (flag) {
                throw ErrorMessages.CreateException("AnalyticsCoreException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
            }
            // The token is carried only in the Authorization header. The settings row below gets
            // the basic scheme with an empty user and password.
            authorization = "Bearer " + accessToken;
            // The settings row comes from context.vv() and goes through StringHelper2.cg with
            // context.vk() before the three auth keys are written on it.
            settings = context.vv();
            StringHelper2.cg(context.vk(), settings, false);
            settings.kz("authscheme", "basic");
            settings.kz("user", "");
            settings.kz("password", "");
            // The input read with an empty name goes through StringHelper2.Z. Only when that
            // yields true is the user connection looked up on the scripting service's
            // "_connection" row; otherwise userConnection stays null when it reaches HttpRequest.
            flag = StringHelper2.Z(context.vD(""), false);
            if (flag) {
                service = (ScriptingService)(context.vl("language.service"));
                connection = service.vv("_connection");
                userConnection = connection.CB("_userconnection");
            }
            request = new HttpRequest(settings, userConnection);
            request.f("application/json; charset=utf-8");
            request.b(url);
            request.m("Authorization", authorization);
            // If request.m() throws ConversionException, the request's q() value is parsed as a
            // response. If that parse succeeds, the first error is absorbed and the method goes on
            // to return q().
            try {
                request.m();
            } catch (ConversionException requestError) {
                try {
                    ParseResponse(request.q(), context);
                } catch (ConversionException parseError) {
                    // When both steps fail, the two messages are joined with a space into one
                    // AnalyticsCoreException, so neither cause is lost.
                    throw new ConversionException("AnalyticsCoreException", requestError.Message + " " + parseError.Message);
                }
            } finally {
                flag = request.c();
                if (flag == false) {
                    request.b();
                }
            }
            return request.q();
        }
        /// <summary>
        /// Configures a JSON parser for one response and runs it with this connector passed in
        /// through parser.f. It also loads the selected dimension and metric sets that
        /// BuildQueryParameters consults later.
        /// </summary>
        public void ParseResponse(String response, ExecutionContext context) {
            JsonResponseParser parser = null;
            ItemList<String> repeatPaths = null;
            PersistStringReader mappings = null;
            String service = null;
            String dimensionColumns = null;
            String metricColumns = null;
            String[] values = null;
            var flag = false;
            var index = 0;
            var value = "";
            // A response that satisfies StringHelper2.wU is rejected before any parser is created,
            // using the message that ErrorMessages also translates.
            flag = StringHelper2.wU(response);
            if (flag) {
                throw ErrorMessages.CreateException("AnalyticsCoreException", "The response from Google Analytics was null or empty.");
            }
            try {
                parser = new JsonResponseParser(context);
                parser.f(this);
                repeatPaths = new ItemList<String>();
                mappings = new PersistStringReader();
                service = context.vD("service");
                dimensionColumns = context.vD("selectdimensioncolumns");
                metricColumns = context.vD("selectmetriccolumns");
                // Only a null service is rejected here. Any non-null value other than reporting,
                // compared case-insensitively, falls through to the items path below.
                flag = service == null;
                if (flag) {
                    throw ErrorMessages.CreateException("AnalyticsCoreException", "Service is null. Ensure the Service input is set in the schema file.");
                }
                // The error list path is always treated as repeating, whichever service is named.
                repeatPaths.Add("/json/error/errors/");
                // Maps the nextLink element to "nextlink", the same name each FetchData reads as
                // its next-page input.
                mappings.y("/json/nextLink", "nextlink");
                // ToLower makes the comparison case-insensitive, so "Reporting" and "REPORTING"
                // both take the header-and-rows branch.
                flag = (service.ToLower()).Equals("reporting");
                if (flag) {
                    flag = StringHelper2.wU(dimensionColumns);
                    if (flag == false) {
                        // Each piece that StringHelper2.L returns for the comma separator is added
                        // as its own set entry. An input like "a,b" adds two entries, and adding
                        // one again is left to ItemSet.
                        values = StringHelper2.L(dimensionColumns, true, ",");
                        for (index = 0; index < values.Length; index++) {
                            value = values[index];
                            this.selectedDimensions.Add(value);
                        }
                    }
                    flag = StringHelper2.wU(metricColumns);
                    if (flag == false) {
                        values = StringHelper2.L(metricColumns, true, ",");
                        for (index = 0; index < values.Length; index++) {
                            value = values[index];
                            selectedMetrics.Add(value);
                        }
                    }
                    // Reporting responses repeat both column headers and rows;
                    // BuildQueryParameters tells the two apart by whether the row has a
                    // columnType.
                    repeatPaths.Add("/json/columnHeaders/");
                    repeatPaths.Add("/json/rows/");
                } else  {
                    // Every non-reporting service repeats only the items array.
                    repeatPaths.Add("/json/items/");
                }
                // Parser errors surface as ConversionException and are rethrown under the
                // AnalyticsCoreException type with the same message.
                parser.g(false);
                parser.N(response, mappings, repeatPaths, true);
            } catch (ConversionException error) {
                throw new ConversionException("AnalyticsCoreException", error.Message);
            }
        }

        /// <summary>
        /// Flattens a possibly nested value into one comma-separated string. When the row has keys
        /// matching name plus "_*", each of them is visited recursively; otherwise every indexed
        /// value of name is appended.
        /// </summary>
        private void AppendValues(ColumnDefinition row, string name, ColumnListBuilder builder) {
            String[] children = null;
            Int32 index = 0;
            Int32 count = 0;
            String value = null;
            var flag = false;
            // Recursion stops only at a name with no matching child keys; the leaf branch then
            // reads row.CP(name) values.
            children = row.Cv(name + "_*");
            if (children.Length > 0) {
                for (index = 0; index < children.Length; index++) {
                    this.AppendValues(row, children[index], builder);
                }
            }  else  {
                // Values for which StringHelper2.wU holds are skipped entirely, so they add
                // neither text nor a separator.
                count = row.CP(name);
                for (index = 0; index < count; index++) {
                    value = row.kl(name, index);
                    flag = StringHelper2.wU(value);
                    if (flag == false) {
                        // A comma goes in only when the builder already has content. For leaf
                        // values x and y across two children the result is "x,y", with no leading
                        // comma.
                        if (builder.m() > 0) {
                            builder.CJ(",");
                        }
                        builder.CJ(row.kl(name, index));
                    }
                }
            }
        }

        /// <summary>
        /// Handles one parsed row from the context. A status message aborts the whole operation
        /// first. For the reporting service, header rows record column metadata and data rows are
        /// mapped by position onto that metadata; other services map each field name straight to a
        /// value.
        /// </summary>
        public void BuildQueryParameters(ExecutionContext context) {
            ColumnDefinition status = null;
            int index = default(int);
            string service = null;
            string[] names = null;
            var flag = false;
            string key = null;
            ColumnDefinition row = null;
            String name = null;
            KeyedMap<String, String> values = null;
            Int32 position = 0;
            String columnType = null;
            String value = null;
            String existing = null;
            String combined = null;
            ColumnListBuilder builder = null;
            // A non-empty "message" on the status row means the source reported an error, which is
            // thrown as is, without the ErrorMessages translation step.
            status = context.vB();
            flag = StringHelper2.wU(status.CB("message"));
            if (flag == false) {
                throw new ConversionException("AnalyticsCoreException", status.CB("message"));
            }
            service = context.vD("service");
            // The row comes from context.vv() and goes through StringHelper2.cg together with the
            // status row. CC("*") is then called on the status row before any branching.
            row = context.vv();
            StringHelper2.cg(status, row, false);
            status.CC("*");
            // Unlike ParseResponse, this method has no null check on service, so a null value
            // throws NullReferenceException at ToLower.
            flag = (service.ToLower()).Equals("reporting");
            if (flag) {
                // A row with a columnType is a header entry. It only extends columnNames and
                // columnTypes and produces no output row.
                flag = row.CB("columnType") != null;
                if (flag) {
                    // Names are lowercased first, so a "GA:" prefix is caught too. Prefixed names
                    // go through StringHelper.K with 3 and the name's length before they are
                    // stored.
                    name = (row.CB("name")).ToLower();
                    flag = name.StartsWith("ga:");
                    if (flag) {
                        this.columnNames.Add(StringHelper.K(name, 3, name.Length));
                    }  else  {
                        this.columnNames.Add(name);
                    }
                    // The type is stored lowercased because the data-row branch compares it with
                    // the lowercase literals "dimension" and "metric".
                    this.columnTypes.Add((row.CB("columnType")).ToLower());
                }  else  {
                    // For a data row, cell i is read from key "_" and paired with header i. A row
                    // with more cells than recorded headers makes columnNames.x go past the
                    // headers collected so far.
                    values = new KeyedMap<String, String>();
                    for (position = 0; position < row.CP("_"); position++) {
                        name = this.columnNames.x(position);
                        columnType = this.columnTypes.x(position);
                        value = row.kl("_", position);
                        // The column named "date" must hold at least 8 characters. Shorter values
                        // throw the translated parse error; longer ones are rebuilt from three
                        // StringHelper.K pieces joined by dashes.
                        flag = name.ToLower().Equals("date");
                        if (flag) {
                            flag = value.Length < 8;
                            if (flag) {
                                throw ErrorMessages.CreateException("AnalyticsCoreException", "The date value [{0}] could not be parsed.", new object[] {value});
                            }
                            value = StringHelper.K(value, 0, 4) + "-" + StringHelper.K(value, 4, 6) + "-" + StringHelper.K(value, 6, 8);
                        }
                        // A dimension column that was not listed in selectdimensioncolumns is
                        // folded into the shared "dimensions" value. Listed dimensions, and
                        // columns of any other type, keep their own key.
                        flag = columnType.Equals("dimension") && !this.selectedDimensions.Contains(name);
                        if (flag) {
                            existing = values.p("dimensions");
                            // Folded values accumulate in column order. If the first lookup gives
                            // null and two unlisted dimension cells hold a then b, the key ends as
                            // "a,b".
                            combined = ((existing != null) ? (existing + "," + value) : (value));
                            values.I("dimensions", combined);
                        }  else  {
                            flag = columnType.Equals("metric") && !this.selectedMetrics.Contains(name);
                            if (flag) {
                                existing = values.p("metrics");
                                combined = ((existing != null) ? (existing + "," + value) : (value));
                                values.I("metrics", combined);
                            }  else  {
                                // Selected columns and columns of any other type are stored under
                                // their column name, and a repeated name keeps only the last
                                // value.
                                values.I(name, value);
                            }
                        }
                    }
                    // Every recorded column name is pushed, including folded columns that never
                    // got their own entry, so those receive whatever values.p yields for an absent
                    // key.
                    for (position = 0; position < this.columnNames.f(); position++) {
                        context.kP(this.columnNames.x(position), values.p(this.columnNames.x(position)));
                    }
                    flag = values.ContainsKey("dimensions");
                    if (flag) {
                        context.kP("dimensions", values.p("dimensions"));
                    }
                    flag = values.ContainsKey("metrics");
                    if (flag) {
                        context.kP("metrics", values.p("metrics"));
                    }
                    // Start and end dates are echoed from the inputs rather than from the row, so
                    // each output row carries the requested range.
                    context.kP("startdate", context.vD("startdate"));
                    context.kP("enddate", context.vD("enddate"));
                    // The next-page link is taken from the row's "ga:nextlink" field and exposed
                    // as "nextlink" for the following call.
                    context.kP("nextlink", row.CB("ga:nextlink"));
                    // context.vC() runs once per data row, after all values for that row have been
                    // set.
                    context.vC();
                }
            }  else  {
                // Non-reporting rows are flattened field by field. Internal keys starting with "_"
                // and the repeat-order marker are skipped.
                names = row.Cv("*");
                for (index = 0; index < names.Length; index++) {
                    key = names[index];
                    flag = key.Equals("xml:repeatelementorder") || key.StartsWith("_");
                    if (flag) {
                        continue;
                    }
                    // Only the part before the first underscore is kept, so
                    // "permissions_effective" becomes "permissions". Several keys sharing a prefix
                    // each trigger the same lookup and set the same name again.
                    flag = key.Contains("_");
                    if (flag) {
                        name = StringHelper.K(key, 0, key.IndexOf("_"));
                    }  else  {
                        name = key;
                    }
                    value = "";
                    // Link fields are reduced to their "_href" sub-value instead of being joined.
                    flag = name.ToLower().Equals("childlink") || name.ToLower().Equals("parentlink");
                    if (flag) {
                        value = row.CB(name + "_href");
                    } else {
                        // Nested fields are flattened recursively by AppendValues; flat fields
                        // join their indexed values with commas, so two values x and y give "x,y".
                        flag = (row.Cv(name + "_*")).Length > 0;
                        if (flag) {
                            builder = new ColumnListBuilder();
                            this.AppendValues(row, name, builder);
                            value = builder.ToString();
                        }  else  {
                            for (position = 0; position < row.CP(name); position++) {
                                flag = value.Equals("");
                                if (flag == false) {
                                    value += ",";
                                }
                                value += row.kl(name, position);
                            }
                        }
                    }
                    context.kP(name, value);
                }
                // A non-reporting row calls context.vC() once, after all of its fields have been
                // pushed.
                context.vC();
            }
        }

        /// <summary>
        /// Namespace element placed at the start of every operation's schema body.
        /// </summary>
        public static String NamespaceSchema =  "<ns prefix='ga' name='http://www.melmetro.com/ns?AnalyticsOps/v1/' />";
        public static String OAuthInputSchema =  "<input name=oauthaccesstoken            desc='The OAuth Access Token.' />";
        public static String PagingInputSchema =  "<input name='maxresults'  desc='The maximum number of accounts to include in this response. ' />" + "<input name='nextlink'    desc='Next link for this account collection. ' />";
        /// <summary>
        /// Static initializers run in textual order, so OAuthInputSchema and PagingInputSchema must
        /// stay above this field. If they moved below it, the concatenation would read null and
        /// drop those inputs without an error.
        /// </summary>
        public static String CommonInputSchema =  OAuthInputSchema + PagingInputSchema + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" + "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" + "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";
        public static String RowsPath =  "/json/rows/";
        private static String ProductName =  "nsoftware-" + "melmetro";
        private static String ServiceName =  "ANALYTICS";
    }

	/// <summary>
	/// Adds the management API base URL and the output schemas used by the account, profile,
	/// segment and web property list operations.
	/// </summary>
	internal class ManagementConnectorBase : AnalyticsConnectorBase
{
        /// <summary>
        /// Every list operation appends its resource path directly to this value, so the trailing
        /// slash is required.
        /// </summary>
        public static String ManagementBaseUrl =  "https://www.googleapis.com/analytics/v3/management/";

        /// <summary>
        /// Fields shared by all management entries. It must stay declared before the schemas below,
        /// because static initializers that concatenate it run in textual order.
        /// </summary>
        public static String CommonOutputSchema =  "<output name=id     \t\t\t\t       desc='The id for the entry.' />" + "<output name=kind     \t\t\t\t     desc='The resource type of entry.' />" + "<output name=selflink     \t\t\t   desc='The link for the entry.' />" + "<output name=created     \t\t\t     desc='Time the entry was created.' />" + "<output name=updated     \t\t\t     desc='Time the entry was last modified.' />";

        public static String AccountOutputSchema =  CommonOutputSchema + "<output name=name     \t\t\t\t               desc='The name of this account.' />" + "<output name=permissions_effective          desc='All the permissions that the user has for this account. These include any implied permissions.' />";

        public static String ProfileOutputSchema =  CommonOutputSchema + "<output name=accountid     \t\t\t\t         desc='Account ID to which this view (profile) belongs.' />" + "<output name=webpropertyid     \t\t\t\t     desc='Web property ID of the form UA-XXXXX-YY to which this view (profile) belongs.' />" + "<output name=internalwebpropertyid     \t\t desc='Internal ID for the web property to which this view (profile) belongs.' />" + "<output name=name     \t\t\t\t               desc='Name of this view (profile).' />" + "<output name=currency     \t\t\t\t           desc='The currency type associated with this view (profile).' />" + "<output name=timezone     \t\t\t\t           desc='Time zone for which this view (profile) has been configured.' />" + "<output name=websiteurl     \t\t\t\t         desc='Website URL for this view (profile).' />" + "<output name=defaultpage     \t\t\t\t       desc='Default page for this view (profile).' />" + "<output name=excludequeryparameters     \t\t desc='The query parameters that are excluded from this view (profile).' />" + "<output name=sitesearchqueryparameters      desc='The site search query parameters for this view (profile).' />" + "<output name=sitesearchcategoryparameters   desc='Site search category parameters for this view (profile).' />" + "<output name=type     \t\t\t\t               desc='View (Profile) type.' />" + "<output name=permissions_effective     \t\t desc='All the permissions that the user has for this profile. These include any implied permissions.' />" + "<output name=ecommercetracking     \t\t\t\t desc='Indicates whether ecommerce tracking is enabled for this view (profile).' />" + "<output name=childlink     \t\t\t           desc='The child link for the entry. Points to the list of web properties for the entry' />" + "<output name=parentlink     \t\t\t\t         desc='Parent link for this view (profile). Points to the web property to which this view (profile) belongs.' />";

        public static String SegmentOutputSchema =  CommonOutputSchema + "<output name=segmentid     \t\t\t\t         desc='Segment ID. Can be used with the segment parameter in Data Feed.' />" + "<output name=definition     \t\t\t           desc='Segment definition.' />" + "<output name=type                           desc='All the permissions that the user has for this account. These include any implied permissions.' />";

        public static String WebPropertyOutputSchema =  CommonOutputSchema + "<output name=accountid     \t\t\t\t         desc='Account ID to which this web property belongs.' />" + "<output name=defaultprofileid     \t\t\t\t   desc='Default view (profile) ID.' />" + "<output name=industryvertical     \t         desc='' />" + "<output name=internalwebpropertyid     \t\t desc='Internal ID for the web property to which this view (profile) belongs.' />" + "<output name=level     \t\t\t\t             desc='Level for this web property.' />" + "<output name=name     \t\t\t\t               desc='Name of this web property .' />" + "<output name=childlink     \t\t\t           desc='The child link for the entry. Points to the list of web properties for the entry' />" + "<output name=parentlink     \t\t\t\t         desc='Parent link for this web property. Points to the web property to which this web property belongs.' />" + "<output name=permissions_effective          desc='All the permissions that the user has for this account. These include any implied permissions.' />" + "<output name=profilecount     \t\t\t\t       desc='View (Profile) count for this web property.' />" + "<output name=websiteurl     \t\t\t\t         desc='Website URL for this web property.' />";
    }

	// List class providing details for Accounts
	internal class AccountsListConnector : ManagementConnectorBase, IOperation
    {
        /// <summary>
        /// Assembles the operation's schema as one info element: namespace, common inputs and
        /// account outputs, in that order.
        /// </summary>
        public String GetSchemaXml() {
            ColumnListBuilder builder = new ColumnListBuilder();
            builder.CJ("<rsb:info desc='Queries the Accounts list using the management API.'>");
            builder.CJ(AnalyticsConnectorBase.NamespaceSchema);
            builder.CJ(AnalyticsConnectorBase.CommonInputSchema);
            builder.CJ(ManagementConnectorBase.AccountOutputSchema);
            builder.CJ("</rsb:info>");
            String schema = builder.ToString();
            return schema;
        }

        /// <summary>
        /// Fetches one page of accounts. A supplied next link is used as the complete URL, which
        /// skips the max-results handling below.
        /// </summary>
        public void FetchData(ExecutionContext context) {
            String response = "";
            String nextLink = context.vD("nextlink");
            if (StringHelper2.wU(nextLink) == false) {
                response = ExecuteRequest(context, nextLink);
            } else {
                String url = ManagementConnectorBase.ManagementBaseUrl + "accounts";
                ColumnListBuilder query = new ColumnListBuilder();
                // max-results is added only when supplied, after going through StringHelper2.wK.
                // Without it the URL has no query string at all.
                if (StringHelper2.wU(context.vD("maxresults")) == false) {
                    query.CJ("max-results=" + StringHelper2.wK(context.vD("maxresults")));
                }
                if (query.m() > 0) {
                    url = url + "?" + query.ToString();
                }
                response = ExecuteRequest(context, url);
            }
            // Both the first-page and the next-page responses go through the same ParseResponse
            // path.
            ParseResponse(response, context);
            return;
        }
    }

	/// <summary>
	/// Holds Japanese translations keyed by the exact English message text, and builds localized
	/// exceptions through LocaleSetup.
	/// </summary>
	internal class ErrorMessages : ErrorMessagesBase
{
        /// <summary>
        /// Keys must match the English text passed to CreateException character for character, or
        /// Localize falls back to the original.
        /// </summary>
        private KeyedMap<String, String> translations;

        protected internal ErrorMessages() {
            translations = new KeyedMap<String, String>();
            translations.I("You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", "OAuthアクセストークンを提供する必要があります。アクセストークンの取得方法については、ヘルプドキュメントを参照してください。");
            translations.I("The response from Google Analytics was null or empty.", "Google Analyticsからの応答はnullまたはemptyです。");
            translations.I("Service is null. Ensure the Service input is set in the schema file.", "サービスはnullです。Service入力がスキーマファイルに設定されていることを確認してください。");
            translations.I("The date value [{0}] could not be parsed.", "日付値[{0}]の解析でエラーがありました。");
            translations.I("You must specify a profile Id to retrieve data from a Google Analytics profile.", "Google Analyticsプロファイルからデータを取得するには、プロファイルIDを指定する必要があります。");
            translations.I("No start date specified.", "開始日は指定されていません。");
            translations.I("No end date specified.", "終了日は指定されていません。");
            translations.I("No metrics specified.", "メトリックは指定されていません。");
            translations.I("An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", "出力フォルダを指定する必要があります。OutputFolder入力が設定されていない場合、Location接続プロパティが使用されます。");
            translations.I("The table name is null or empty.", "テーブル名はnullまたはemptyです。");
            translations.I("An error occurred when writing to the file: {0}", "このファイルの書き込み中にエラーが発生しました：{0}");
            translations.I("No profiles found for specified profile '{0}'", "指定したプロファイル'{0}'に一致するプロファイルが見つかりませんでした。");
            translations.I("No operation specified", "操作は指定されていません。");
            translations.I("The PageSize specified in the connection is not set to a valid integer.", "接続に指定されたPageSizeは有効な値ではありません。");
            translations.I("Only one value can be set for StartDate.", "StartDateに1つの値のみが設定できます。");
            translations.I("Only one value can be set for EndDate.", "EndDateに1つの値のみが設定できます。");
            translations.I("At least one metric must be specified in the query.", "クエリに少なくとも1つのメトリックを指定する必要があります。");
            translations.I("At most ten metrics can be specified in the query.", "クエリに指定できるメトリックの最大数は10つです。");
            translations.I("At most seven dimensions can be specified in the query.", "クエリに指定できるディメンションの最大数は7つです。");
            translations.I("Unrecognized column {0}.", "認識されていない{0}列です。");
            translations.I("Value for UseDefaultMetrics connection property is not set to a valid boolean.", "UseDefaultMetrics接続プロパティに設定されている値は有効なブール値ではありません。");
            translations.I("Value for UseDefaultDimensions connection property is not set to a valid boolean.", "UseDefaultDimensions接続プロパティに設定されている値は有効なブール値ではありません。");
            translations.I("Unknown operation: {0}", "不明な操作：{0}");
            translations.I("The operator '{0}' is not supported for Dimensions.", "ディメンションは演算子'{0}'をサポートしません。");
            translations.I("The operator '{0}' is not supported for Metrics.", "メトリックは演算子'{0}'をサポートしません。");
            translations.I("Unrecognized operator in WHERE clause: '{0}'.", "WHERE句に認識されていない演算子'{0}'があります。");
            translations.I("Only 'equals' is supported for [{0}] in the WHERE clause.", "WHERE句に、[{0}]に対して'equals'のみがサポートされています。");
            translations.I("The SQL could not be parsed: {0}", "SQLの解析で内部エラーがありました：{0}");
            translations.I("Connection failed: {0}", "接続に失敗しました：{0}");
            translations.I("(TBD)The validity time must small than 3600 in second.", "(TBD)The validity time must small than 3600 in second.");
            translations.I("The column [{0}] is not supported for filtering in the Management API.", "The column [{0}] is not supported for filtering in the Management API.");
            translations.I("ORDER BY is not supported by the Management API.", "ORDER BY is not supported by the Management API.");
        }

        /// <summary>
        /// A translation is used only when the locale equals LocaleSetup.bxo and the map holds an
        /// entry for the message. Any other locale, or a message without an entry, is returned
        /// unchanged.
        /// </summary>
        public String Localize(String locale, string message) {
            String result = message;
            if (locale.Equals(LocaleSetup.bxo)) {
                var translated = "";
                translated = translations.p(message);
                if (translated != null) {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Every localized exception is built by LocaleSetup.y with the shared Instance, the type
        /// string, the message key and any format arguments.
        /// </summary>
        public static ConversionException CreateException(String exceptionType, string message, params Object[] args) {
            ConversionException exception = LocaleSetup.y(Instance, exceptionType, message, args);
            return exception;
        }

        /// <summary>
        /// Created during static initialization, so the translation map is filled before the first
        /// CreateException call uses it.
        /// </summary>
        public static ErrorMessages Instance = new ErrorMessages();
    }

	// List class providing details for Profiles
	internal class ProfilesListConnector : ManagementConnectorBase, IOperation
{
        /// <summary>
        /// Same layout as the other list schemas, with the profile output fields.
        /// </summary>
        public String GetSchemaXml() {
            ColumnListBuilder builder = new ColumnListBuilder();
            builder.CJ("<rsb:info desc='Queries the Profiles list using the management API.'>");
            builder.CJ(AnalyticsConnectorBase.NamespaceSchema);
            builder.CJ(AnalyticsConnectorBase.CommonInputSchema);
            builder.CJ(ManagementConnectorBase.ProfileOutputSchema);
            builder.CJ("</rsb:info>");
            String schema = builder.ToString();
            return schema;
        }

        /// <summary>
        /// Fetches one page of profiles, following the next link when one is present.
        /// </summary>
        public void FetchData(ExecutionContext context) {
            String response = "";
            String nextLink = context.vD("nextlink");
            if (StringHelper2.wU(nextLink) == false) {
                response = ExecuteRequest(context, nextLink);
            } else {
                String accountId = context.vD("accountid");
                String webPropertyId = context.vD("webpropertyid");
                // A missing account or web property id becomes "~all". For example, account "123"
                // with no web property gives "accounts/123/webproperties/~all/profiles/".
                String url = ManagementConnectorBase.ManagementBaseUrl + "accounts/" + (StringHelper2.wU(accountId) ? "~all" : accountId) + "/webproperties/" + (StringHelper2.wU(webPropertyId) ? "~all" : webPropertyId) + "/profiles/";
                ColumnListBuilder query = new ColumnListBuilder();
                if (StringHelper2.wU(context.vD("maxresults")) == false) {
                    query.CJ("max-results=" + StringHelper2.wK(context.vD("maxresults")));
                }
                if (query.m() > 0) {
                    url = url + "?" + query.ToString();
                }
                response = ExecuteRequest(context, url);
            }
            ParseResponse(response, context);
            return;
        }
    }

	/// <summary>
	/// Adds the core reporting data URL and its input schema for report operations.
	/// </summary>
	internal class ReportingConnectorBase : AnalyticsConnectorBase
{
        public static String DataApiUrl =  "https://www.googleapis.com/analytics/v3/data/ga";

        /// <summary>
        /// Declares the report inputs, of which SessionReportConnector requires profileid,
        /// startdate, enddate and metrics.
        /// </summary>
        public static String DataInputSchema =  "<input name=profileid          desc='The profile to retrieve data for.' />" + "<input name=metrics            desc='A list of comma-separated metrics.' />" + "<input name=startdate          desc='Start date for fetching Analytics data. Either a date string or a relative date (ex: today, yesterday, or #daysAgo).' />" + "<input name=enddate            desc='End date for fetching Analytics data. Either a date string or a relative date (ex: today, yesterday, or #daysAgo).' />" + "<input name=dimensions         desc='A list of comma-separated dimensions for your Analytics data.' />" + "<input name=filter             desc='Dimension or metric filters that restrict the data returned for your request.' />" + "<input name=samplinglevel      desc='The desired sampling level.' values='DEFAULT,FASTER,HIGHER_PRECISION' default='DEFAULT' />";
    }

	// List class providing details for Sessions
	internal class SessionReportConnector : ReportingConnectorBase, IOperation
{
        /// <summary>
        /// Report schema: namespace, common inputs and data inputs; no output schema is appended.
        /// </summary>
        public String GetSchemaXml() {
            ColumnListBuilder builder = new ColumnListBuilder();
            builder.CJ("<rsb:info desc='Queries session data using the core reporting API.'>");
            builder.CJ(AnalyticsConnectorBase.NamespaceSchema);
            builder.CJ(AnalyticsConnectorBase.CommonInputSchema);
            builder.CJ(ReportingConnectorBase.DataInputSchema);
            builder.CJ("</rsb:info>");
            String schema = builder.ToString();
            return schema;
        }

        /// <summary>
        /// Builds a core reporting query, or follows the next link as is. Missing required inputs
        /// throw before any request is sent.
        /// </summary>
        public void FetchData(ExecutionContext context) {
            String response = "";
            String nextLink = context.vD("nextlink");
            // A next link bypasses all the required-input checks below.
            if (StringHelper2.wU(nextLink) == false)  {
                response = ExecuteRequest(context, nextLink);
            }  else  {
                String url = ReportingConnectorBase.DataApiUrl;
                ColumnListBuilder query = new ColumnListBuilder();
                // ids is always the first parameter and carries no "&"; every later parameter
                // starts with "&", so the query is well formed only while ids stays first.
                if (StringHelper2.wU(context.vD("profileid")) == false) {
                    query.CJ("ids=" + StringHelper2.wK(context.vD("profileid")));
                } else  {
                    throw ErrorMessages.CreateException("ReportingListException", "You must specify a profile Id to retrieve data from a Google Analytics profile.");
                }
                // The dates are appended raw, without the StringHelper2.wK step that profileid,
                // metrics, dimensions, filter and segment go through.
                if (StringHelper2.wU(context.vD("startdate")) == false) {
                    query.CJ("&start-date=" + context.vD("startdate"));
                } else  {
                    throw ErrorMessages.CreateException("ReportingListException", "No start date specified.");
                }
                if (StringHelper2.wU(context.vD("enddate")) == false) {
                    query.CJ("&end-date=" + context.vD("enddate"));
                } else  {
                    // Unlike the neighbouring checks, this error is constructed directly instead
                    // of through ErrorMessages.CreateException, with its own type string.
                    throw new ConversionException("Google Analytics Error", "No end date specified.");
                }
                if (StringHelper2.wU(context.vD("metrics")) == false) {
                    query.CJ("&metrics=" + StringHelper2.wK(context.vD("metrics")));
                } else  {
                    throw ErrorMessages.CreateException("ReportingListException", "No metrics specified.");
                }
                // Dimensions, sort, filter, segment, sampling level, max-results and start-index
                // are optional and appended only when supplied.
                if (StringHelper2.wU(context.vD("dimensions")) == false) {
                    query.CJ("&dimensions=" + StringHelper2.wK(context.vD("dimensions")));
                }
                if (StringHelper2.wU(context.vD("sort")) == false) {
                    query.CJ("&sort=" + context.vD("sort"));
                }
                if (StringHelper2.wU(context.vD("filter")) == false) {
                    query.CJ("&filters=" + StringHelper2.wK(context.vD("filter")));
                }
                if (StringHelper2.wU(context.vD("segment")) == false) {
                    query.CJ("&segment=" + StringHelper2.wK(context.vD("segment")));
                }
                if (StringHelper2.wU(context.vD("samplingLevel")) == false) {
                    query.CJ("&samplingLevel=" + context.vD("samplingLevel"));
                }
                if (StringHelper2.wU(context.vD("maxresults")) == false) {
                    query.CJ("&max-results=" + context.vD("maxresults"));
                }
                if (StringHelper2.wU(context.vD("startindex")) == false) {
                    query.CJ("&start-index=" + context.vD("startindex"));
                }
                // Because ids is always present once this point is reached, the query string is
                // always attached here.
                if (query.m() > 0) {
                    url = url + "?" + query.ToString();
                }
                response = ExecuteRequest(context, url);
            }
            ParseResponse(response, context);
            return;
        }
    }

	// List class providing details for Segments
	internal class SegmentsListConnector : ManagementConnectorBase, IOperation
{
        public String GetSchemaXml() {
            ColumnListBuilder builder = new ColumnListBuilder();
            builder.CJ("<rsb:info desc='Queries the Segments list using the management API.'>");
            builder.CJ(AnalyticsConnectorBase.NamespaceSchema);
            builder.CJ(AnalyticsConnectorBase.CommonInputSchema);
            builder.CJ(ManagementConnectorBase.SegmentOutputSchema);
            builder.CJ("</rsb:info>");
            String schema = builder.ToString();
            return schema;
        }

        /// <summary>
        /// Segments take no query parameters; the URL is either the next link or the fixed segments
        /// path.
        /// </summary>
        public void FetchData(ExecutionContext context) {
            String response = "";
            String nextLink = context.vD("nextlink");
            if (StringHelper2.wU(nextLink) == false) {
                response = ExecuteRequest(context, nextLink);
            } else {
                String url = ManagementConnectorBase.ManagementBaseUrl + "segments";
                response = ExecuteRequest(context, url);
            }
            ParseResponse(response, context);
            return;
        }
    }

	// List class providing details for Web Properties
	internal class WebPropertiesListConnector : ManagementConnectorBase, IOperation
{
        public String GetSchemaXml() {
            ColumnListBuilder builder = new ColumnListBuilder();
            builder.CJ("<rsb:info desc='Queries the Web Properties list using the management API.'>");
            builder.CJ(AnalyticsConnectorBase.NamespaceSchema);
            builder.CJ(AnalyticsConnectorBase.CommonInputSchema);
            builder.CJ(ManagementConnectorBase.WebPropertyOutputSchema);
            builder.CJ("</rsb:info>");
            String schema = builder.ToString();
            return schema;
        }

        /// <summary>
        /// Fetches one page of web properties, following the next link when one is present.
        /// </summary>
        public void FetchData(ExecutionContext context) {
            String response = "";
            String nextLink = context.vD("nextlink");
            if (StringHelper2.wU(nextLink) == false) {
                response = ExecuteRequest(context, nextLink);
            } else {
                String accountId = context.vD("accountid");
                // A missing account id becomes "~all", so properties are listed across all
                // accounts.
                String url = ManagementConnectorBase.ManagementBaseUrl + "accounts/" + (StringHelper2.wU(accountId) ? "~all" : accountId) + "/webproperties/";
                ColumnListBuilder query = new ColumnListBuilder();
                if (StringHelper2.wU(context.vD("maxresults")) == false) {
                    query.CJ("max-results=" + StringHelper2.wK(context.vD("maxresults")));
                }
                if (query.m() > 0) {
                    url = url + "?" + query.ToString();
                }
                response = ExecuteRequest(context, url);
            }
            // The response goes through the shared ParseResponse, the same as the other list
            // operations.
            ParseResponse(response, context);
        }
    }
}
