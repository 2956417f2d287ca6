/*
 * Turns a Get, Post, Put or Delete request into the URL, query parameters and request or response
 * mappings for an entity endpoint, then hands it to the engine with itself as the row receiver. Pj
 * drives the work: it reads the input, loads column metadata through LoadColumns and builds the
 * URL. For Post and Put it calls BuildRequestFields, which may load child tables through C and
 * expand their input in AddChildTableFields, with BuildXPath shaping each payload path. Rows come
 * back through Pz, which either captures a modify URL during FetchUpdateUrl or normalizes date
 * values and writes a rows@next paging token. The fields are shared state filled in this order, so
 * LoadColumns must run before any request-building method.
 */
using System;

namespace jalvaria
{
    internal class KcW : nf, Yn
    {
        /// <summary>
        /// keyColumn stays empty until LoadColumns finds a key column; keyValue is then read from
        /// the input attribute of that name.
        /// </summary>
        protected internal string keyColumn = "";
        protected internal string keyValue = "";
        protected internal Kbs engine;
        protected internal KHt childTables = new KHt();
        protected internal KHz<string> listColumns = new KHz<string>();
        protected internal KHz<string> requiredColumns = new KHz<string>();
        protected internal KHz<string> dateTimeColumns = new KHz<string>();
        protected internal KHz<string> dateColumns = new KHz<string>();
        protected internal KHz<string> timeColumns = new KHz<string>();
        /// <summary>
        /// Keyed by lowercased column name, like columnPrefixes below.
        /// </summary>
        protected internal KHi<string, string> columnXPaths = new KHi<string, string>();
        /// <summary>
        /// Maps a column name to the action name under which CheckRequiredFields enforces it.
        /// </summary>
        protected internal KHi<string, string> requiredIfPresent = new KHi<string, string>();
        protected internal KHi<string, string> columnPrefixes = new KHi<string, string>();
        protected internal string action;
        protected internal string resource;
        protected internal string entityName;
        protected internal nf handler;
        protected internal string repeatElement;
        protected internal string subRepeatElement;
        protected internal KAu[] columns;
        /// <summary>
        /// Rows seen so far, carried from page to page through the rows@next token.
        /// </summary>
        protected internal int rowCount = 0;
        /// <summary>
        /// -1 means no MaxOutputItems limit.
        /// </summary>
        protected internal int maxItems = -1;
        protected internal KAu whereItem;
        /// <summary>
        /// True only while FetchUpdateUrl waits for its row; it switches Pz to capturing updateUrl.
        /// </summary>
        protected internal bool fetchingUpdateUrl = false;
        protected internal string updateUrl = "";

        /// <summary>
        /// Returns a fixed descriptor of the operation with wildcard input and output entries.
        /// </summary>
        public string lj()
        {
            KDe info = new KDe();
            info.di("<rsb:info                     desc='Performs the desired procedure, setting up the connection first.'>");
            info.di("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.di("<output name='*'              desc='Entities may be returned with many values.' />");
            info.di("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Entry point. Every later step reads and writes the one input item built here from Nz.
        /// The final hd call receives that item, the chosen handler and this object, so returned
        /// rows arrive in Pz.
        /// </summary>
        public void Pj(Kbs engine)
        {
            this.engine = engine;
            KAu input = this.engine.mr();
            input.CopyFrom(this.engine.Nz());
            string startIndex = "";
            // rows@next has the form count|index, as written by Pz: "40|41" resumes the row count
            // at 40 and sends 41 as the startIndex query parameter.
            if (!KQu.iu(input.GetAttr("rows@next")))
            {
                string[] nextParts = KQu.va(input.GetAttr("rows@next"), "|");
                this.rowCount = KQu.F(nextParts[0], 0);
                startIndex = nextParts[1];
            }
            Kcb.R(this.engine, input);
            this.action = input.GetAttr("Action");
            this.resource = KQu.vh(input.GetAttr("Resource"), "");
            if (KQu.iu(this.resource))
            {
                throw new Kbu("AdoGaltaLor", "Resource must be set.");
            }
            // Derives the singular entity name used in payload and response paths: "Opportunities"
            // becomes "Opportunity", "Accounts" becomes "Account".
            if (this.resource.EndsWith("ies"))
            {
                this.entityName = KDD.s(this.resource, 0, this.resource.Length - 3) + "y";
            }
            else
            {
                this.entityName = KDD.s(this.resource, 0, this.resource.Length - 1);
            }
            this.repeatElement = KQu.vh(input.GetAttr("RepeatElement"), "/json/$resources/");
            input.SetAttr("RepeatElement", this.repeatElement);
            this.subRepeatElement = KQu.vh(input.GetAttr("SubRepeatElement"), "");
            KAu tableInput = this.engine.mr();
            KXJ languageService = (KXJ)this.engine.mW("language.service");
            KAu query = languageService.mh("_query");
            KAu update = languageService.mh("_update");
            this.whereItem = languageService.mh("_where");
            tableInput.SetAttr("query:table", KQu.vh(query.GetAttr("Table"), ""));
            tableInput.SetAttr("connectionobject", KQu.vh(input.GetAttr("connectionobject"), ""));
            // Column metadata for the table named by the _query Table attribute; LoadColumns must
            // follow at once because keyColumn is read on the next line.
            this.columns = this.engine.lm(new Gm(), tableInput);
            this.LoadColumns();
            this.keyValue = KQu.vh(input.GetAttr(this.keyColumn), "");
            KHi<string, string> queryParameters = new KHi<string, string>();
            KDe url = new KDe(KQu.vh(input.GetAttr("URL"), ""));
            // Adds a slash when the position F returns for "/" is not the last character of the
            // base URL.
            if (url.F("/") != url.X() - 1)
            {
                url.di("/");
            }
            url.di(this.resource);
            // With a key value the URL addresses one entity, for example base/accounts('A1');
            // without one it addresses the collection.
            if (!KQu.iu(this.keyValue))
            {
                url.di("('").di(this.keyValue).di("')");
            }
            if (this.action.Equals("Get"))
            {
                string[] queryAttributes = new string[]
                {
                    "IncludeAttributes",
                    "Where",
                    "Limit",
                    "OrderBy"
                };
                KcA.n(query, input, queryAttributes);
                if (!KQu.iu(input.GetAttr("MaxOutputItems")))
                {
                    this.maxItems = KQu.F(input.GetAttr("MaxOutputItems"), -1);
                    // Shrinks the page so the total stays within the limit: MaxOutputItems 100, 90
                    // rows already read and PageSize 25 give PageSize 10. A missing PageSize
                    // parses as -1, so nothing changes.
                    if (this.maxItems > 0 && this.maxItems - this.rowCount < KQu.F(input.GetAttr("PageSize"), -1))
                    {
                        input.SetAttr("PageSize", KQu.ie(this.maxItems - this.rowCount));
                    }
                }
                queryParameters.R("select", KQu.vh(input.GetAttr("IncludeAttributes"), ""));
                queryParameters.R("where", KQu.vh(input.GetAttr("Where"), ""));
                queryParameters.R("include", KQu.vh(input.GetAttr("Include"), ""));
                queryParameters.R("startIndex", KQu.vh(startIndex, ""));
                queryParameters.R("count", KQu.vh(input.GetAttr("PageSize"), ""));
                queryParameters.R("orderBy", KQu.vh(input.GetAttr("OrderBy"), ""));
                // BuildQueryString drops empty parameters, so when every value is empty the URL
                // ends with a bare ?.
                url.di("?").di(this.BuildQueryString(queryParameters));
                input.SetAttr("URL", url.ToString());
                this.AddResponsePaths(input);
                this.handler = new KcK();
            }
            else if (this.action.Equals("Post"))
            {
                this.BuildRequestFields(update, input);
                input.SetAttr("URL", url.ToString());
                input.SetAttr("Operation", "INSERT");
                // The uuid attribute of the returned entity element is reported under the key
                // column's name.
                input.SetAttr("XMLResponsePath#", "/entry/payload/" + this.entityName + "@uuid");
                input.SetAttr("XMLResponseAttrName#", this.keyColumn);
                this.handler = new KcX();
            }
            else if (this.action.Equals("Put"))
            {
                if (KQu.iu(this.keyValue))
                {
                    throw new Kbu("AdoGaltaLor", this.keyColumn + " must be set.");
                }
                // FetchUpdateUrl must run first: it issues its own request and leaves the modify
                // URL in updateUrl, which replaces the built URL below. Both the _update and the
                // _where values are then turned into payload fields.
                this.FetchUpdateUrl(input, url.ToString());
                this.BuildRequestFields(update, input);
                this.BuildRequestFields(this.whereItem, input);
                input.SetAttr("URL", this.updateUrl);
                input.SetAttr("Operation", "UPDATE");
                input.SetAttr("XMLResponsePath#", "/entry/payload/" + this.entityName + "@uuid");
                input.SetAttr("XMLResponseAttrName#", this.keyColumn);
                this.handler = new KcX();
            }
            else if (this.action.Equals("Delete"))
            {
                if (KQu.iu(this.keyValue))
                {
                    throw new Kbu("AdoGaltaLor", this.keyColumn + " must be set.");
                }
                input.SetAttr("URL", url.ToString());
                input.SetAttr("Operation", "DELETE");
                input.SetAttr("XMLResponsePath#", "/entry/payload/" + this.entityName + "@uuid");
                input.SetAttr("XMLResponseAttrName#", this.keyColumn);
                this.handler = new KcX();
            }
            else
            {
                throw new KQs("Only get, post, put, and delete are valid actions.");
            }
            // Passing this makes Pz the row callback for the main request.
            this.engine.hd(this.handler, input, this);
        }

        /// <summary>
        /// Row callback. While FetchUpdateUrl runs it only records the modify URL; otherwise it
        /// rewrites date, time and date-time columns, counts the row and decides whether to forward
        /// it and whether another page exists.
        /// </summary>
        public void Pz(KAu row)
        {
            if (this.fetchingUpdateUrl)
            {
                this.updateUrl = KQu.vh(row.GetAttr("ModifyUrl"), "");
                // Drops any query string, so a value ending in ?select=x loses that suffix; a ? at
                // position 0 is left alone.
                int queryStart = this.updateUrl.IndexOf('?');
                if (queryStart > 0)
                {
                    this.updateUrl = KDD.s(this.updateUrl, 0, queryStart);
                }
            }
            else
            {
                KDK<string> enumerator = this.dateTimeColumns.p();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string column = enumerator.Current;
                        if (!KQu.iu(row.GetAttr(column)))
                        {
                            string value = row.GetAttr(column);
                            KQD date;
                            if (value.IndexOf('/') > 0)
                            {
                                date = new KQD();
                                date.I(value);
                            }
                            else
                            {
                                date = KQD.IE(value);
                            }
                            row.SetAttr(column, date.IM("yyyy-MM-dd'T'HH:mm:ss"));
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
                enumerator = this.dateColumns.p();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string column = enumerator.Current;
                        if (!KQu.iu(row.GetAttr(column)))
                        {
                            string value = row.GetAttr(column);
                            KQD date;
                            if (value.IndexOf('/') > 0)
                            {
                                date = new KQD();
                                date.I(value);
                            }
                            else
                            {
                                date = KQD.IE(value);
                            }
                            row.SetAttr(column, date.IM("yyyy-MM-dd"));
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
                enumerator = this.timeColumns.p();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string column = enumerator.Current;
                        if (!KQu.iu(row.GetAttr(column)))
                        {
                            string value = row.GetAttr(column);
                            KQD date;
                            if (value.IndexOf('/') > 0)
                            {
                                date = new KQD();
                                date.I(value);
                            }
                            else
                            {
                                date = KQD.IE(value);
                            }
                            row.SetAttr(column, date.IM(""));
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
                // With maxItems -1 every row is forwarded; with a limit of 50 the 51st row is
                // counted but ml is not called and no rows@next is written.
                this.rowCount++;
                if (!(this.rowCount > this.maxItems && this.maxItems >= 0))
                {
                    int nextIndex = KQu.F(row.GetAttr("StartIndex"), 0) + KQu.F(row.GetAttr("ItemsPerPage"), 0);
                    // nextIndex is where the next page starts: StartIndex 1 with ItemsPerPage 10
                    // gives 11. Without a limit a token is written while 11 is below TotalResults,
                    // say 25; with a limit, only while the limit exceeds 11.
                    if (this.maxItems > nextIndex || (this.maxItems < 0 && nextIndex < KQu.F(row.GetAttr("TotalResults"), -1)))
                    {
                        row.SetAttr("rows@next", this.rowCount + "|" + KQu.ie(nextIndex));
                    }
                    this.engine.ml();
                }
            }
        }

        /// <summary>
        /// Sends a copy of the input to the same URL with an empty select, mapping
        /// /json/$resources/$url to ModifyUrl so that Pz can store it; fails if no row supplied a
        /// value.
        /// </summary>
        private void FetchUpdateUrl(KAu input, string url)
        {
            KAu request = this.engine.mr();
            request.CopyFrom(input);
            request.SetAttr("JSONResponsePath#", "/json/$resources/$url");
            request.SetAttr("JSONResponseAttrName#", "ModifyUrl");
            request.SetAttr("URL", url + "?select=");
            // The flag is true only around this hd call, which routes its rows into the first
            // branch of Pz.
            this.fetchingUpdateUrl = true;
            this.engine.hd(new KcK(), request, this);
            this.fetchingUpdateUrl = false;
            if (this.updateUrl.Length == 0)
            {
                throw new Kbu("AdoGaltaLor", "Unable to retrieve Update URL.");
            }
        }

        /// <summary>
        /// Sorts column metadata into the lookup fields used later. Name-keyed maps use the
        /// lowercased column name, while the date lists and requiredColumns keep the original
        /// casing.
        /// </summary>
        private void LoadColumns()
        {
            for (int i = 0; i < this.columns.Length; i++)
            {
                KAu column = this.columns[i];
                bool isList = KQu.g(column.GetAttr("IsList"), false);
                bool isRequired = KQu.g(column.GetAttr("Required"), false);
                bool isDateTime = column.GetAttr("DataType").Equals("datetime");
                bool isDate = column.GetAttr("DataType").Equals("date");
                bool isTime = column.GetAttr("DataType").Equals("time");
                bool isKey = KQu.g(column.GetAttr("isKey"), false);
                string requiredFor = KQu.vh(column.GetAttr("other:requiredIfPresent"), "");
                string columnName = column.GetAttr("ColumnName");
                string lowerName = columnName.ToLower();
                string xPath = KQu.vh(column.GetAttr("other:xPath"), "");
                string prefix = KQu.vh(column.GetAttr("other:colPrefix"), "");
                // Only the first column flagged isKey becomes the key column; with none flagged
                // the key stays empty.
                if (isKey && KQu.iu(this.keyColumn))
                {
                    this.keyColumn = columnName;
                }
                // The DataType checks exclude each other, so a column lands in at most one of the
                // three date lists.
                if (isDateTime)
                {
                    this.dateTimeColumns.Add(columnName);
                }
                else if (isDate)
                {
                    this.dateColumns.Add(columnName);
                }
                else if (isTime)
                {
                    this.timeColumns.Add(columnName);
                }
                if (isRequired)
                {
                    this.requiredColumns.Add(columnName);
                }
                if (!KQu.iu(requiredFor))
                {
                    // The stored value is an action name; CheckRequiredFields applies the rule
                    // only when it equals the current Action.
                    this.requiredIfPresent.R(columnName, requiredFor);
                }
                if (!KQu.iu(xPath))
                {
                    this.columnXPaths.R(lowerName, xPath);
                }
                if (!KQu.iu(prefix))
                {
                    this.columnPrefixes.R(lowerName, prefix);
                }
                // A list column needs an xPath. A relative path is first placed under
                // repeatElement, and a path that starts with subRepeatElement is kept out of
                // listColumns, so AddResponsePaths maps it as a single value.
                if (isList && !KQu.iu(xPath))
                {
                    string fullPath = xPath;
                    if (!fullPath.StartsWith("/"))
                    {
                        fullPath = this.repeatElement + "/" + fullPath;
                    }
                    if (!KQu.iu(fullPath) && !KQu.iu(this.subRepeatElement) && fullPath.StartsWith(this.subRepeatElement))
                    {
                        continue;
                    }
                    this.listColumns.Add(lowerName);
                }
            }
        }

        /// <summary>
        /// Registers one JSON response mapping for each column with an xPath, then three paging
        /// mappings that Pz reads to build rows@next.
        /// </summary>
        private void AddResponsePaths(KAu input)
        {
            for (int i = 0; i < this.columns.Length; i++)
            {
                KAu column = this.columns[i];
                string columnName = KQu.vh(column.GetAttr("columnName"), "");
                string xPath = KQu.vh(column.GetAttr("other:xPath"), "");
                if (!KQu.iu(xPath))
                {
                    if (!xPath.StartsWith("/"))
                    {
                        // Joins a relative path under repeatElement with one slash: the default
                        // "/json/$resources/" and "name" give "/json/$resources/name".
                        xPath = this.repeatElement + (this.repeatElement.EndsWith("/") ? "" : "/") + xPath;
                    }
                    // Columns in listColumns use the array form of the mapping, all others the
                    // single-value form; each path is set just before its attribute name.
                    if (!this.listColumns.Contains(columnName.ToLower()))
                    {
                        input.SetAttr("JSONResponsePath#", xPath);
                        input.SetAttr("JSONResponseAttrName#", columnName);
                    }
                    else
                    {
                        input.SetAttr("JSONArrayResponsePath#", xPath);
                        input.SetAttr("JSONArrayResponseAttrName#", columnName);
                    }
                }
            }
            input.SetAttr("JSONResponsePath#", "/json/$totalResults");
            input.SetAttr("JSONResponseAttrName#", "TotalResults");
            input.SetAttr("JSONResponsePath#", "/json/$startIndex");
            input.SetAttr("JSONResponseAttrName#", "StartIndex");
            input.SetAttr("JSONResponsePath#", "/json/$itemsPerPage");
            input.SetAttr("JSONResponseAttrName#", "ItemsPerPage");
        }

        /// <summary>
        /// Turns the attributes of values into RequestFieldXPath#/RequestFieldValue# pairs on
        /// request. Put calls it once with _update and once with _where, so the checks here run on
        /// each call.
        /// </summary>
        private void BuildRequestFields(KAu values, KAu request)
        {
            // Maps each writable column's lowercased name to its lower-first form, for example
            // "accountname" to "accountName".
            KHi<string, string> writableColumns = new KHi<string, string>();
            for (int i = 0; i < this.columns.Length; i++)
            {
                if (!KQu.g(this.columns[i].GetAttr("IsReadOnly"), false))
                {
                    writableColumns.R(this.columns[i].GetAttr("columnName").ToLower(), this.LowerFirst(this.columns[i].GetAttr("columnName")));
                }
            }
            // Only inserts enforce requiredColumns; a missing or empty value stops the request
            // before any field is added.
            if (this.action.Equals("Post"))
            {
                KDK<string> enumerator = this.requiredColumns.p();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string column = enumerator.Current;
                        if (KQu.iu(values.GetAttr(column)))
                        {
                            throw new Kbu("AdoGaltaLor", "Missing required column: " + column);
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
            }
            string prefix = "crm:";
            // Every field path hangs under this element, for example
            // /entry/sdata:payload/crm:opportunity.
            string payloadPath = "/entry/sdata:payload/" + prefix + this.entityName;
            KHz<string> aggregateColumns = new KHz<string>();
            // Child tables are loaded only while none are held, so the second call for a Put
            // reuses them.
            if (this.childTables.Y() == 0)
            {
                this.C(values);
            }
            for (int i = 0; i < this.childTables.Y(); i++)
            {
                ChildTable child = (ChildTable)this.childTables.D(i);
                if (values.GetAttr(child.p) != null)
                {
                    // An aggregate column is expanded into child rows on insert, rejected on
                    // update, and skipped by the attribute loop below.
                    if (this.action.Equals("Put"))
                    {
                        throw new Kbu("AdoGaltaLor", "Aggregate data (" + child.p + ") is not supported on Update operations.");
                    }
                    this.AddChildTableFields(request, child, payloadPath, prefix);
                    aggregateColumns.Add(child.p.ToLower());
                }
            }
            string[] names = values.ListAttrs();
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                // Each attribute may carry only one value; repeated line values must use distinct
                // names such as Description#1.
                if (values.GetAttrCount(name) > 1)
                {
                    throw new Kbu("AdoGaltaLor", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
                }
                // The key column is already in the URL, so it is never written as a payload field.
                if (KDD.X(name, this.keyColumn) || aggregateColumns.Contains(name.ToLower()))
                {
                    continue;
                }
                string baseName = name.ToLower();
                string index = "";
                // A hash after the first character splits the name: "Description#2" gives baseName
                // "description" and index "2". The map lookup below still uses the whole
                // lowercased name.
                if (name.IndexOf('#') > 0)
                {
                    int hashPosition = name.IndexOf('#');
                    baseName = KDD.s(name, 0, hashPosition).ToLower();
                    index = KDD.w(name, hashPosition + 1);
                }
                string key = name.ToLower();
                KDe xPath = new KDe();
                xPath.di(payloadPath);
                // Mapped columns first enforce the requiredIfPresent rules for the column's
                // prefix, then shape the mapping into a payload path with BuildXPath.
                if (this.columnXPaths.ContainsKey(key))
                {
                    string mappedPath = this.columnXPaths.t(key);
                    this.CheckRequiredFields(values, KQu.vh(this.columnPrefixes.t(key), ""));
                    if (mappedPath.StartsWith("postalAddresses"))
                    {
                        bool useFirstResource = false;
                        // A mapping into slot [1] moves to slot [0] when no other supplied
                        // attribute maps into slot [0] of the same collection, so a lone second
                        // address fills the first slot. The phones branch repeats this rule.
                        if (mappedPath.Contains("$resources[1]"))
                        {
                            useFirstResource = true;
                            string[] otherNames = values.ListAttrs();
                            for (int j = 0; j < otherNames.Length; j++)
                            {
                                string otherPath = this.columnXPaths.t(otherNames[j].ToLower());
                                if (!KQu.iu(otherPath) && otherPath.StartsWith("postalAddresses") && otherPath.Contains("$resources[0]"))
                                {
                                    useFirstResource = false;
                                }
                            }
                        }
                        if (useFirstResource)
                        {
                            mappedPath = KQu.H(mappedPath, "$resources[1]", "$resources[0]");
                        }
                        mappedPath = prefix + this.BuildXPath(mappedPath, "postalAddress", "sc:", index);
                    }
                    else if (mappedPath.StartsWith("phones"))
                    {
                        bool useFirstResource = false;
                        if (mappedPath.Contains("$resources[1]"))
                        {
                            useFirstResource = true;
                            string[] otherNames = values.ListAttrs();
                            for (int j = 0; j < otherNames.Length; j++)
                            {
                                string otherPath = this.columnXPaths.t(otherNames[j].ToLower());
                                if (!KQu.iu(otherPath) && otherPath.StartsWith("phones") && otherPath.Contains("$resources[0]"))
                                {
                                    useFirstResource = false;
                                }
                            }
                        }
                        if (useFirstResource)
                        {
                            mappedPath = KQu.H(mappedPath, "$resources[1]", "$resources[0]");
                        }
                        mappedPath = prefix + this.BuildXPath(mappedPath, "phoneNumber", "sc:", index);
                    }
                    else if (mappedPath.StartsWith("emails"))
                    {
                        mappedPath = prefix + this.BuildXPath(mappedPath, "email", "sc:", index);
                    }
                    else if (!mappedPath.StartsWith("/"))
                    {
                        mappedPath = prefix + this.BuildXPath(mappedPath, "", prefix, index);
                    }
                    // An absolute result replaces the payload path entirely; otherwise the result
                    // is attached beneath it.
                    if (mappedPath.StartsWith("/"))
                    {
                        xPath = new KDe(mappedPath);
                    }
                    else if (xPath.X() == 5 && xPath.C("$uuid") == 0)
                    {
                        xPath.di(this.BuildXPath(mappedPath, "", "", ""));
                    }
                    else
                    {
                        xPath.di("/").di(mappedPath);
                    }
                }
                else
                {
                    // An unmapped attribute must name a writable column: Description#2 becomes
                    // /entry/sdata:payload/crm:opportunity[2]/crm:description, with the index
                    // placed on the payload element.
                    if (!writableColumns.ContainsKey(baseName))
                    {
                        throw new Kbu("AdoSageUK", name + " is ReadOnly and cannot be modified.");
                    }
                    if (!KQu.iu(index))
                    {
                        xPath.di("[").di(index).di("]");
                    }
                    xPath.di("/").di(prefix).di(writableColumns.t(baseName));
                }
                string value = KQu.vh(values.GetAttr(name), "");
                // Date and date-time values are parsed by KQD.o and sent in date-time form; a Kbu
                // from parsing is reported with the offending value.
                if (this.dateTimeColumns.Contains(name) || this.dateColumns.Contains(name))
                {
                    try
                    {
                        KQD date = KQD.o(value);
                        value = date.IM("yyyy-MM-dd'T'HH:mm:ss");
                    }
                    catch (Kbu)
                    {
                        throw new Kbu("AdoSageUK", "Invalid Datetime format specified (" + value + ")");
                    }
                }
                // Path and value are set as a pair, in the same order AddChildTableFields uses.
                request.SetAttr("RequestFieldXPath#", xPath.ToString());
                request.SetAttr("RequestFieldValue#", value);
            }
        }

        /// <summary>
        /// Builds ChildTable entries from the AggregateColumns and ChildTables settings, paired by
        /// position: the first aggregate column goes with the first child table. Returns without
        /// loading anything when either setting is empty.
        /// </summary>
        public void C(KAu values)
        {
            if (KQu.iu(this.engine.mO("AggregateColumns")) || KQu.iu(this.engine.mO("ChildTables")))
            {
                return;
            }
            string[] aggregateNames = KQu.va(this.engine.mO("AggregateColumns"), ",");
            string[] tableNames = KQu.va(this.engine.mO("ChildTables"), ",");
            // Lists of unequal length are ignored rather than partly paired.
            if (aggregateNames.Length < 1 || aggregateNames.Length != tableNames.Length)
            {
                return;
            }
            for (int i = 0; i < tableNames.Length; i++)
            {
                ChildTable child = new ChildTable();
                child.T = tableNames[i];
                child.p = aggregateNames[i];
                // X receives the setting named by the aggregate column. A receives the xPath of
                // the main-table column with that name, compared case-insensitively, and stays
                // empty if no column matches.
                child.X = this.engine.mO(child.p);
                for (int k = 0; k < this.columns.Length; k++)
                {
                    if (this.columns[k].GetAttr("ColumnName").ToLower().Equals(child.p.ToLower()))
                    {
                        child.A = KQu.vh(this.columns[k].GetAttr("other:xPath"), "");
                        break;
                    }
                }
                KAu tableInput = this.engine.mr();
                tableInput.SetAttr("query:table", child.T);
                tableInput.SetAttr("connectionobject", Kcb.A(this.engine));
                KAu[] childColumns = this.engine.lm(new Gm(), tableInput);
                // Only writable child columns are recorded: w maps the lowercased name to its
                // lower-first form, and U maps it to the xPath, which may be empty.
                for (int q = 0; q < childColumns.Length; q++)
                {
                    KAu childColumn = childColumns[q];
                    string columnName = childColumn.GetAttr("ColumnName");
                    if (!KQu.g(childColumn.GetAttr("IsReadOnly"), false))
                    {
                        child.w.R(columnName.ToLower(), this.LowerFirst(columnName));
                        child.U.R(columnName.ToLower(), KQu.vh(childColumn.GetAttr("other:xPath"), ""));
                    }
                }
                this.childTables.Add(child);
            }
        }

        /// <summary>
        /// Reads child.X with a Ksu parser and adds one request field for each child element,
        /// addressing rows as /T/Row[n] and fields as positional children of each row.
        /// </summary>
        protected internal void AddChildTableFields(KAu request, ChildTable child, string payloadPath, string prefix)
        {
            Ksu parser = new Ksu(this, this);
            parser.L(true);
            try
            {
                // Each slash in child.A gains the prefix, and a leading /prefix is added if
                // missing: "lineItems" becomes "/crm:lineItems" before the payload path goes in
                // front.
                string basePath = KQu.H(child.A, "/", "/" + prefix);
                if (basePath.IndexOf('/') != 0)
                {
                    basePath = "/" + prefix + basePath;
                }
                basePath = payloadPath + basePath;
                parser.D(child.X);
                string tablePath = "/" + child.T;
                parser.XX(tablePath);
                // L() serves as the child count at the current position, so the loop visits rows 1
                // through that count.
                int rowLimit = parser.L() + 1;
                for (int row = 1; row < rowLimit; row++)
                {
                    parser.XX(tablePath + "/Row[" + row + "]");
                    int fieldLimit = parser.L() + 1;
                    for (int field = 1; field < fieldLimit; field++)
                    {
                        parser.XX(tablePath + "/Row[" + row + "]/[" + field + "]");
                        string fieldName = parser.V().ToLower();
                        if (!child.w.ContainsKey(fieldName))
                        {
                            throw new Kbu("AdoSageUK", parser.V() + " is not a valid element for " + child.p + ".");
                        }
                        KDe xPath = new KDe();
                        // Parser rows count from 1 while payload positions count from 0, so Row[1]
                        // is written as [0].
                        xPath.di(basePath).di("[").di((object)(row - 1)).di("]");
                        if (!KQu.iu(child.U.t(fieldName)))
                        {
                            string mappedPath = child.U.t(fieldName);
                            if (!mappedPath.Equals("$uuid"))
                            {
                                xPath.di("/").di(prefix);
                            }
                            xPath.di(this.BuildXPath(mappedPath, "", prefix, ""));
                        }
                        else
                        {
                            xPath.di("/").di(prefix).di(child.w.t(fieldName));
                        }
                        request.SetAttr("RequestFieldXPath#", xPath.ToString());
                        request.SetAttr("RequestFieldValue#", KQu.ih(parser.Z()));
                    }
                }
            }
            catch (Kbu)
            {
                throw;
            }
            catch (Exception)
            {
                throw new KQs("The input for " + child.p + " could not be parsed.");
            }
        }

        private string BuildXPath(string path, string element, string prefix, string index)
        {
            KDe xPath = new KDe();
            int position = path.IndexOf("$resources");
            // The text before $resources loses its trailing slash, and the bracket after
            // $resources, such as [0], is copied up to the next slash.
            if (position > 0)
            {
                xPath.di(KDD.s(path, 0, position - 1));
                if (index.Length > 0)
                {
                    xPath.di("[").di(index).di("]");
                }
                if (!KQu.iu(element))
                {
                    xPath.di("/");
                    if (prefix.Length > 0)
                    {
                        xPath.di(prefix);
                    }
                    xPath.di(element);
                }
                position += "$resources".Length;
                int slash = path.IndexOf("/", position);
                xPath.di(KDD.s(path, position, slash));
                if (path.EndsWith("$uuid"))
                {
                    xPath.di("@sdata:uuid");
                }
                else
                {
                    xPath.di("/");
                    if (prefix.Length > 0)
                    {
                        xPath.di(prefix);
                    }
                    xPath.di(KDD.w(path, slash + 1));
                }
            }
            else if (path.Contains("/"))
            {
                position = path.LastIndexOf("/") + 1;
                xPath.di(KDD.s(path, 0, position - 1));
                if (index.Length > 0)
                {
                    xPath.di("[").di(index).di("]");
                }
                if (path.EndsWith("$uuid"))
                {
                    xPath.di("@sdata:uuid");
                }
                else
                {
                    xPath.di("/");
                    if (prefix.Length > 0)
                    {
                        xPath.di(prefix);
                    }
                    xPath.di(KDD.w(path, position));
                }
            }
            else if (path.Equals("$uuid"))
            {
                xPath.di("@sdata:uuid");
            }
            else
            {
                xPath.di(path);
            }
            string result = xPath.ToString();
            return result;
        }

        /// <summary>
        /// Enforces the requiredIfPresent entries whose action matches the current Action, limited
        /// to columns that begin with columnPrefix; an empty prefix checks nothing.
        /// </summary>
        private void CheckRequiredFields(KAu values, string columnPrefix)
        {
            if (columnPrefix.Length == 0)
            {
                return;
            }
            KHG keys = this.requiredIfPresent.K();
            while (keys.mf())
            {
                string column = (string)keys.my();
                if (this.requiredIfPresent.t(column).Equals(this.action))
                {
                    // Updates require matching columns ending in UUID to be present in the _where
                    // values; other actions require each matching column in values.
                    if (this.action.Equals("Put"))
                    {
                        if (column.StartsWith(columnPrefix) && column.EndsWith("UUID") && KQu.iu(this.whereItem.GetAttr(column)))
                        {
                            throw new Kbu("AdoSageUK", column + " is a required field when performing an Update.");
                        }
                    }
                    else
                    {
                        if (column.StartsWith(columnPrefix) && KQu.iu(values.GetAttr(column)))
                        {
                            throw new Kbu("AdoSageUK", column + " is a required field.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins the non-empty parameters as name=value pairs separated by &amp;.
        /// </summary>
        private string BuildQueryString(KHi<string, string> parameters)
        {
            KDe query = new KDe();
            KHG keys = parameters.K();
            while (keys.mf())
            {
                string name = (string)keys.my();
                if (!KQu.iu(parameters.t(name)))
                {
                    if (query.X() > 0)
                    {
                        query.di("&");
                    }
                    // After encoding, plus signs become %20 and encoded commas are restored, so a
                    // select list such as "name,city" keeps its commas.
                    string encoded = KQu.vW(parameters.t(name), true);
                    encoded = KQu.H(encoded, "+", "%20");
                    encoded = KQu.H(encoded, "%2C", ",");
                    query.di(name).di("=").di(encoded);
                }
            }
            string result = query.ToString();
            return result;
        }

        /// <summary>
        /// Lowercases only the first character: "AccountName" becomes "accountName", "A" becomes
        /// "a", and null becomes an empty string.
        /// </summary>
        protected internal string LowerFirst(string text)
        {
            string result;
            if (text == null)
            {
                result = "";
            }
            else if (text.Length <= 1)
            {
                result = text.ToLower();
            }
            else
            {
                result = char.ToLower(text[0]) + KDD.w(text, 1);
            }
            return result;
        }

        /// <summary>
        /// One child table entry as filled by C: T the table name, p the aggregate column name, X
        /// the aggregate input, A the column's xPath, and w and U the writable child column names
        /// and xPaths.
        /// </summary>
        protected internal sealed class ChildTable
        {
            public string T = "";
            public string p = "";
            public string A = "";
            public KHi<string, string> w = new KHi<string, string>();
            public KHi<string, string> U = new KHi<string, string>();
            public string X = "";
        }
    }
}
