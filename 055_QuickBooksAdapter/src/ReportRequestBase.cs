/*
 * Runs one report query end to end. Execute reads filter inputs from the RequestContext into
 * private filter fields, builds a qbXML request around the subclass's body, sends it through an
 * AddressRecord and loads the reply into a ResponseReader. It then turns the ReportRet section of
 * the reply into header and data rows. Subclasses supply GetRequestName, which names both the
 * outgoing Rq element and the Rs path read back, and WriteRequestBody. The reader, columns and
 * rowTypes fields are shared state filled in Execute's sequence, so the reply must be loaded
 * before ReadColumnDescriptions runs, and ReadColumnDescriptions must run before WriteHeaderRows.
 */
using System;

namespace QuickBooksAdapter
{
    /// <summary>
    /// A subclass can reach only the internal fields ReportAsOf, ColumnSummary, RowSummary and
    /// IncludeColumns; all other filter state is private and is set only by ApplyParameters.
    /// </summary>
    internal abstract class ReportRequestBase : BaseRequestBuilder
    {
        /// <summary>
        /// ApplyParameters fills the filter fields that BuildRequestXml reads. OnBeforeExecute runs
        /// after it, so an override sees the parsed inputs before the request is built.
        /// </summary>
        protected internal void Execute(RequestContext context)
        {
            ApplyParameters(context);
            OnBeforeExecute();
            AddressRecord connection = new AddressRecord();
            string connectionString = context.DZ("conn");
            // The connection value reaches K only when StringHelper2.No returns false for it;
            // otherwise K is not called at all.
            if (!StringHelper2.No(connectionString))
            {
                connection.K(connectionString);
            }
            string recordToFile = context.DZ("recordtofile");
            if (!StringHelper2.No(recordToFile))
            {
                // The path is placed between double quotes inside the setting string, so an input
                // of out.xml becomes RecordToFile="out.xml".
                connection.f("RecordToFile=\"" + recordToFile + "\"");
            }
            string response = "";
            // This setting and AuthFlags=15 below are passed to f on every call, whatever the
            // inputs.
            connection.f("IgnoreQBOEWarnings=True");
            string version = context.DZ("");
            // The same version string goes to x here and to BuildRequestXml, where a version for
            // which StringHelper2.No returns true falls back to qbxml 3.0.
            connection.x(version);
            connection.f("AuthFlags=15");
            Ef(context, connection);
            string request = this.BuildRequestXml(version);
            v(context, GetRequestName(), request);
            // Which connection call supplies response is decided by e.u(), which is tested once
            // before VV and again after it.
            if (!e.u())
            {
                response = connection.g(request);
            }
            VV(connection, request);
            if (e.u())
            {
                response = connection.v();
            }
            Y(context, GetRequestName(), response);
            // Any exception while the reply is loaded is swallowed, and the steps below run
            // against whatever the reader then holds. Most of their reads catch their own failures
            // and turn them into empty results.
            try
            {
                // Each call gets a fresh ResponseReader. It is kept in a field because
                // ReadNodeText, TryGetAttribute and both row writers read from it.
                reader = new ResponseReader();
                reader.yQ(true);
                reader.yF("CacheContent=true");
                reader.yZ(response);
            }
            catch (System.Exception)
            {
            }
            // ReadColumnDescriptions fills columns and rowTypes, which WriteHeaderRows indexes, so
            // these three calls must stay in this order.
            ReadColumnDescriptions(context);
            WriteHeaderRows(context);
            WriteDataRows(context);
        }
        /// <summary>
        /// One ApplyParameters call sets at most one of reportDateMacro and reportPeriod, chosen by
        /// whether the input contains a colon. The same holds for modifiedDateMacro and
        /// modifiedDateRange.
        /// </summary>
        private DateMacroFilter reportDateMacro = null;
        private DateRangeFilter reportPeriod = null;
        private AccountFilter accountFilter = null;
        private EntityFilter entityFilter = null;
        private ItemFilter itemFilter = null;
        private ListFilter classFilter = null;
        private ReportTxnTypeFilter txnTypeFilter = null;
        private DateRangeFilter modifiedDateRange = null;
        private DateMacroFilter modifiedDateMacro = null;
        private ReportDetailLevelFilter detailLevel = null;
        private ReportPostingStatusFilter postingStatus = null;
        private IncludeAccountsFilter includeAccounts = null;
        private ReportBasis reportBasis = null;
        private ResponseReader reader = null;
        private bool includeSubcolumns = false;
        private ReportCalendar reportCalendar = null;
        private ReturnFilter returnColumns = null;
        private ReturnFilter returnRows = null;
        /// <summary>
        /// Gets one "TitleData" entry per column read, and WriteHeaderRows reads it by title-row
        /// index.
        /// </summary>
        private LineItemList rowTypes = null;
        private LineItemList columns = null;
        /// <summary>
        /// Keyed by each column's colID attribute, with values that are the same ReportSettings
        /// objects stored in columns.
        /// </summary>
        private KeyValueMap<string, ReportSettings> columnsById = null;
        /// <summary>
        /// ApplyParameters updates ReportAsOf only when it is already non-null, so a subclass must
        /// create it before ApplyParameters runs for the reportasof input to have any effect.
        /// BuildRequestXml also writes it only when A() returns true.
        /// </summary>
        internal ReportAsOfFilter ReportAsOf = null;
        internal SummarizeColumnsByFilter ColumnSummary = null;
        internal SummarizeRowsByFilter RowSummary = null;
        /// <summary>
        /// Starts empty rather than null, so BuildRequestXml tests its size without a null check.
        /// ApplyParameters appends without clearing, so repeated calls accumulate entries, skipping
        /// any that Contains already reports.
        /// </summary>
        internal LineItemList IncludeColumns = new LineItemList();
        /// <summary>
        /// The subclass content written here lands right after the opening Rq element and before
        /// every shared filter.
        /// </summary>
        protected abstract void WriteRequestBody(QbXmlBuffer buffer);
        protected abstract string GetRequestName();
        /// <summary>
        /// Each input is read by its lower-case key and becomes a filter object only when
        /// StringHelper2.No returns false for it. An input that is not used leaves the matching
        /// field unchanged, which is null on the first call.
        /// </summary>
        protected internal void ApplyParameters(RequestContext context)
        {
            string reportType = context.DZ("reporttype");
            // For the physical inventory worksheet report, the date-macro, detail-level and
            // posting-status inputs are dropped, but colon-separated date ranges are still
            // applied.
            bool isInventoryWorksheet = !StringHelper2.No(reportType) && StringHelper2.sC(reportType, "PHYSICALINVENTORYWORKSHEET");
            string reportPeriodValue = context.DZ("reportperiod");
            // reportperiod takes precedence; reportdaterangemacro is used only when
            // StringHelper2.No returns true for reportperiod, and either one ends up in the same
            // value.
            if (StringHelper2.No(reportPeriodValue) && !StringHelper2.No(context.DZ("reportdaterangemacro")))
            {
                reportPeriodValue = context.DZ("reportdaterangemacro");
            }
            if (!StringHelper2.No(reportPeriodValue))
            {
                // Text with a colon is treated as a from:to range and given to a DateRangeFilter
                // whose elements are named FromReportDate and ToReportDate. Any other text is
                // handed to DateMacroType.Parse as a macro name.
                if (reportPeriodValue.Contains(":"))
                {
                    reportPeriod = new DateRangeFilter("ReportPeriod", "FromReportDate", "ToReportDate");
                    reportPeriod.ParseRange(reportPeriodValue);
                }
                else if (!isInventoryWorksheet)
                {
                    reportDateMacro = new DateMacroFilter(DateMacroType.All, "ReportDateMacro");
                    reportDateMacro.SetDateMacro(DateMacroType.Parse(reportPeriodValue));
                }
            }
            // Applies the same precedence and colon rule as the report period, here for the
            // modified-date filter.
            string modifiedRangeValue = context.DZ("modifieddaterange");
            if (StringHelper2.No(modifiedRangeValue) && !StringHelper2.No(context.DZ("modifieddaterangemacro")))
            {
                modifiedRangeValue = context.DZ("modifieddaterangemacro");
            }
            if (!StringHelper2.No(modifiedRangeValue))
            {
                if (modifiedRangeValue.Contains(":"))
                {
                    modifiedDateRange = new DateRangeFilter("ReportModifiedDateRangeFilter", "FromReportModifiedDate", "ToReportModifiedDate");
                    modifiedDateRange.ParseRange(modifiedRangeValue);
                }
                else if (!isInventoryWorksheet)
                {
                    modifiedDateMacro = new DateMacroFilter(DateMacroType.All, "ReportModifiedDateRangeMacro");
                    modifiedDateMacro.SetDateMacro(DateMacroType.Parse(modifiedRangeValue));
                }
            }
            string accountList = context.DZ("accountlist");
            if (!StringHelper2.No(accountList))
            {
                // The list type is read only when a list is given, and it goes straight to
                // ListElementType.Parse.
                string accountListType = context.DZ("accountlisttype");
                accountFilter = new AccountFilter();
                accountFilter.SetElementType(ListElementType.Parse(accountListType));
                accountFilter.AddValues(accountList);
            }
            string accountTypeValue = context.DZ("accounttype");
            if (!StringHelper2.No(accountTypeValue))
            {
                AccountTypeFilterType accountType = AccountTypeFilterType.Parse(accountTypeValue);
                // A type and a list together are an error only when the type parses to something
                // other than None; a None type is ignored and the list filter stays. This check
                // depends on the list being parsed first.
                if (accountType != AccountTypeFilterType.None && accountFilter != null)
                {
                    throw QueryErrorFactory.CreateBadRequest("500", "Cannot specify the {0} and {1} inputs. Please set one or the other.", new object[]
                    {
                        "AccountType",
                        "AccountList"
                    });
                }
                if (accountType != AccountTypeFilterType.None)
                {
                    // A non-None type replaces the filter with a new AccountFilter set by account
                    // type instead of by list values.
                    accountFilter = new AccountFilter();
                    accountFilter.SetAccountType(accountType);
                }
            }
            string entityList = context.DZ("entitylist");
            if (!StringHelper2.No(entityList))
            {
                string entityListType = context.DZ("entitylisttype");
                entityFilter = new EntityFilter();
                entityFilter.SetElementType(ListElementType.Parse(entityListType));
                entityFilter.AddValues(entityList);
            }
            string entityTypeValue = context.DZ("entitytype");
            if (!StringHelper2.No(entityTypeValue))
            {
                EntityTypeFilterType entityType = EntityTypeFilterType.Parse(entityTypeValue);
                // Same rule as for accounts: a non-None entity type with an entity list present
                // throws.
                if (entityType != EntityTypeFilterType.None && entityFilter != null)
                {
                    throw QueryErrorFactory.CreateBadRequest("500", "Cannot specify the {0} and {1} inputs. Please set one or the other.", new object[]
                    {
                        "EntityType",
                        "EntityList"
                    });
                }
                if (entityType != EntityTypeFilterType.None)
                {
                    entityFilter = new EntityFilter();
                    entityFilter.SetEntityType(entityType);
                }
            }
            string itemList = context.DZ("itemlist");
            if (!StringHelper2.No(itemList))
            {
                string itemListType = context.DZ("itemlisttype");
                this.itemFilter = new ItemFilter();
                this.itemFilter.SetElementType(ListElementType.Parse(itemListType));
                this.itemFilter.AddValues(itemList);
            }
            string itemTypeValue = context.DZ("itemtype");
            if (!StringHelper2.No(itemTypeValue))
            {
                ItemTypeFilterType itemType = ItemTypeFilterType.Parse(itemTypeValue);
                // Same rule again for items: a non-None item type with an item list present
                // throws.
                if (itemType != ItemTypeFilterType.None && this.itemFilter != null)
                {
                    throw QueryErrorFactory.CreateBadRequest("500", "Cannot specify the {0} and {1} inputs. Please set one or the other.", new object[]
                    {
                        "ItemType",
                        "ItemList"
                    });
                }
                if (itemType != ItemTypeFilterType.None)
                {
                    this.itemFilter = new ItemFilter();
                    this.itemFilter.SetItemType(itemType);
                }
            }
            string classList = context.DZ("classlist");
            if (!StringHelper2.No(classList))
            {
                string classListType = context.DZ("classlisttype");
                // Classes have only a list form and no type form, so no conflict check is needed.
                classFilter = new ListFilter("ReportClassFilter");
                classFilter.SetElementType(ListElementType.Parse(classListType));
                classFilter.AddValues(classList);
            }
            string transactionTypes = context.DZ("transactiontypes");
            if (!StringHelper2.No(transactionTypes))
            {
                // Pieces from KQ are trimmed, and those for which StringHelper2.No returns true
                // are skipped. The filter is created on the first kept piece, so if every piece is
                // skipped, txnTypeFilter stays null and nothing is written.
                string[] txnTypes = StringHelper2.KQ(transactionTypes, ",");
                for (int index = 0; index < txnTypes.Length; index++)
                {
                    if (!StringHelper2.No(txnTypes[index].Trim()))
                    {
                        if (txnTypeFilter == null)
                        {
                            txnTypeFilter = new ReportTxnTypeFilter();
                        }
                        txnTypeFilter.AddTxnType(TxnTypeFilter.Parse(txnTypes[index].Trim()));
                    }
                }
            }
            string includeColumnsValue = context.DZ("includecolumns");
            if (!StringHelper2.No(includeColumnsValue))
            {
                // Uses the same split-and-trim rule as transaction types. Each name goes through
                // IncludeColumn.Y and is added only if Contains does not already find it.
                string[] columnNames = StringHelper2.KQ(includeColumnsValue, ",");
                for (int index = 0; index < columnNames.Length; index++)
                {
                    if (!StringHelper2.No(columnNames[index].Trim()))
                    {
                        IncludeColumn column = IncludeColumn.Y(columnNames[index].Trim());
                        if (!IncludeColumns.Contains(column))
                        {
                            IncludeColumns.Add(column);
                        }
                    }
                }
            }
            string detailLevelValue = context.DZ("detaillevel");
            if (!StringHelper2.No(detailLevelValue) && !isInventoryWorksheet)
            {
                detailLevel = ReportDetailLevelFilter.Parse(detailLevelValue);
            }
            string postingStatusValue = context.DZ("postingstatus");
            if (!StringHelper2.No(postingStatusValue) && !isInventoryWorksheet)
            {
                postingStatus = ReportPostingStatusFilter.Parse(postingStatusValue);
            }
            string summarizeRowsBy = context.DZ("summarizerowsby");
            if (!StringHelper2.No(summarizeRowsBy))
            {
                RowSummary = SummarizeRowsByFilter.Parse(summarizeRowsBy);
            }
            string summarizeColumnsBy = context.DZ("summarizecolumnsby");
            // summarizecolumnsby is ignored when sC matches the report type against TRIALBALANCE.
            if (!StringHelper2.No(summarizeColumnsBy) && !StringHelper2.sC(reportType, "TRIALBALANCE"))
            {
                ColumnSummary = SummarizeColumnsByFilter.Parse(summarizeColumnsBy);
            }
            string includeSubcolumnsValue = context.DZ("includesubcolumns");
            if (!StringHelper2.No(includeSubcolumnsValue))
            {
                // includeSubcolumns stays false unless it is set here, and BuildRequestXml writes
                // its element only when it is true.
                includeSubcolumns = BoolFormatter.f(includeSubcolumnsValue);
            }
            string reportCalendarValue = context.DZ("reportcalendar");
            if (!StringHelper2.No(reportCalendarValue))
            {
                reportCalendar = ReportCalendar.J(reportCalendarValue);
            }
            string returnRowsValue = context.DZ("returnrows");
            if (!StringHelper2.No(returnRowsValue))
            {
                returnRows = new ReturnFilter("ReturnRows");
                returnRows.O(ReturnFieldParser.u(returnRowsValue));
            }
            string returnColumnsValue = context.DZ("returncolumns");
            if (!StringHelper2.No(returnColumnsValue))
            {
                returnColumns = new ReturnFilter("ReturnColumns");
                returnColumns.O(ReturnFieldParser.u(returnColumnsValue));
            }
            string includeAccountsValue = context.DZ("includeaccounts");
            if (!StringHelper2.No(includeAccountsValue))
            {
                includeAccounts = IncludeAccountsFilter.l(includeAccountsValue);
            }
            string reportBasisValue = context.DZ("reportbasis");
            if (!StringHelper2.No(reportBasisValue))
            {
                reportBasis = ReportBasis.v(reportBasisValue);
            }
            string reportAsOfValue = context.DZ("reportasof");
            // The value is applied to the existing ReportAsOf; no new one is created.
            if (!StringHelper2.No(reportAsOfValue) && ReportAsOf != null)
            {
                ReportAsOf.FG(DateFilterKind.l(reportAsOfValue));
            }
        }
        /// <summary>
        /// A hook with an empty default, called after ApplyParameters and before the connection is
        /// set up. An override can adjust only the internal fields, because the other filters are
        /// private.
        /// </summary>
        protected virtual void OnBeforeExecute()
        {
        }
        /// <summary>
        /// Walks ColDesc[1], ColDesc[2] and so on under ReportRet, and stops at the first index
        /// whose read throws, so the column count is the number of consecutive ColDesc nodes that
        /// load. For each column it records dataType as TypeCode, colID as Message, and one Filters
        /// entry per ColTitle, in order.
        /// </summary>
        private void ReadColumnDescriptions(RequestContext context)
        {
            string titleRowCountText = ReadNodeText(this.GetReportRetPath() + "/NumColTitleRows");
            int titleRowCount = 1;
            try
            {
                titleRowCount = BoolFormatter.x(titleRowCountText);
            }
            catch (System.Exception)
            {
            }
            columns = new LineItemList();
            rowTypes = new LineItemList();
            this.columnsById = new KeyValueMap<string, ReportSettings>();
            bool moreColumns = true;
            int columnIndex = 0;
            string columnBasePath = this.GetReportRetPath() + "/ColDesc";
            // A one-element array reused as the output slot for TryGetAttribute across every
            // title.
            string[] attributeValue = new string[1];
            bool continueColumns;
            do
            {
                string columnPath = columnBasePath + "[" + (columnIndex + 1) + "]";
                try
                {
                    reader.yb(columnPath);
                    ReportSettings column = new ReportSettings();
                    column.TypeCode = reader.yw("dataType");
                    string columnId = reader.yw("colID");
                    column.Message = columnId;
                    bool moreTitles = true;
                    int titleIndex = 0;
                    string titleBasePath = columnPath + "/ColTitle";
                    bool continueTitles;
                    do
                    {
                        string titlePath = titleBasePath + "[" + (titleIndex + 1) + "]";
                        try
                        {
                            reader.yb(titlePath);
                            // A title without a value attribute still adds "", so each column
                            // keeps one entry per title position, which WriteHeaderRows relies on.
                            // For example, a column whose second title has no value gets Filters
                            // holding the first title's value, then "".
                            if (this.TryGetAttribute(titlePath, "value", attributeValue))
                            {
                                column.Filters.Add(attributeValue[0]);
                            }
                            else
                            {
                                column.Filters.Add("");
                            }
                            titleIndex++;
                        }
                        catch (System.Exception)
                        {
                            // A failure to position on the next ColTitle ends the titles for this
                            // column; the exception is this loop's only stop condition.
                            moreTitles = false;
                        }
                        continueTitles = moreTitles;
                    }
                    while (continueTitles);
                    columns.Add(column);
                    this.columnsById.x(columnId, column);
                    rowTypes.Add("TitleData");
                    columnIndex++;
                }
                catch (System.Exception)
                {
                    // Likewise, the first missing ColDesc, or any failure while one is read, ends
                    // the whole scan, and a column that fails before the Add above is not stored.
                    moreColumns = false;
                }
                continueColumns = moreColumns;
            }
            while (continueColumns);
        }
        /// <summary>
        /// Emits one row per title row, taking the count from the first column's Filters. Each row
        /// sets column_value, plus datatype if requested, for every column index, then sets rowtype
        /// and calls FI. With a delimiter, the joined line is also set, and it ends with a trailing
        /// delimiter: titles Name and Amount with "," give "Name,Amount,".
        /// </summary>
        private void WriteHeaderRows(RequestContext context)
        {
            string delimiter = context.DZ("delimiter");
            bool includeDataTypes = StringHelper2.sT(context.DZ("includedatatypes"), false);
            // When no columns were read, for example after an unreadable reply, no header rows are
            // written at all.
            if (columns.VX() > 0)
            {
                int titleRowCount = ((ReportSettings)columns.O(0)).Filters.VX();
                for (int rowIndex = 0; rowIndex < titleRowCount; rowIndex++)
                {
                    QbXmlBuffer joined = new QbXmlBuffer();
                    for (int columnIndex = 0; columnIndex < columns.VX(); columnIndex++)
                    {
                        ReportSettings column = (ReportSettings)columns.O(columnIndex);
                        string title = (string)column.Filters.O(rowIndex);
                        context.Xy("column_value", title, columnIndex);
                        if (includeDataTypes)
                        {
                            string dataType = column.TypeCode;
                            context.Xy("datatype", dataType, columnIndex);
                        }
                        joined.wX(title).wX(delimiter);
                    }
                    if (!StringHelper2.No(delimiter))
                    {
                        context.yw("column_value", joined.ToString());
                    }
                    context.yw("rowtype", (string)rowTypes.O(rowIndex));
                    context.FI();
                }
            }
        }
        /// <summary>
        /// Walks each child under ReportData. A TextRow gives a single value at column index 0. Any
        /// other row uses only its ColData cells, whose colID is 1-based. Without a delimiter, each
        /// value goes to index colID - 1. With one, skipped columns are filled with extra
        /// delimiters and a trailing delimiter is added: cells colID 1 "a" and colID 3 "c" with ","
        /// give "a", then a gap of 2 gives "a,,c", then "a,,c,". With no delimiter they go to
        /// indexes 0 and 2.
        /// </summary>
        private void WriteDataRows(RequestContext context)
        {
            string delimiter = context.DZ("delimiter");
            string dataPath = this.GetReportRetPath() + "/ReportData/";
            bool useDelimiter = !StringHelper2.No(delimiter);
            int rowCount, rowIndex;
            string joined, rowType;
            int cellCount;
            string rowPath;
            int lastColumnId, cellIndex, columnId, gap;
            string value;
            int remaining;
            // When yV returns false for the data path, no data rows are written, only the headers
            // already emitted.
            if (!reader.yV(dataPath))
            {
                return;
            }
            reader.yb(dataPath);
            rowCount = reader.f();
            for (rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                joined = "";
                reader.yb(dataPath + "[" + (rowIndex + 1) + "]");
                rowType = reader.n();
                if (reader.n().Equals("TextRow"))
                {
                    context.Xy("column_value", reader.yw("value"), 0);
                    context.yw("rowtype", rowType);
                }
                else
                {
                    cellCount = reader.f();
                    // A non-text row with no children is skipped before FI is called, so it
                    // produces no output row.
                    if (cellCount == 0)
                    {
                        continue;
                    }
                    rowPath = dataPath + "[" + (rowIndex + 1) + "]";
                    // Starting at 1 means the cell with colID 1 adds no leading delimiter. A cell
                    // whose colID is lower than the previous one gives a negative gap and adds no
                    // delimiters.
                    lastColumnId = 1;
                    for (cellIndex = 0; cellIndex < cellCount; cellIndex++)
                    {
                        reader.yb(rowPath + "/[" + (cellIndex + 1) + "]");
                        // Children other than ColData are skipped and do not move lastColumnId.
                        if (reader.n().Equals("ColData"))
                        {
                            columnId = BoolFormatter.x(reader.yw("colID"));
                            gap = columnId - lastColumnId;
                            value = reader.yw("value");
                            for (remaining = gap; remaining > 0; --remaining)
                            {
                                joined += delimiter;
                            }
                            if (!useDelimiter)
                            {
                                context.Xy("column_value", value, columnId - 1);
                            }
                            joined += value;
                            lastColumnId = columnId;
                        }
                    }
                    if (useDelimiter)
                    {
                        context.yw("column_value", joined + delimiter);
                    }
                    context.yw("rowtype", rowType);
                }
                context.FI();
            }
        }
        /// <summary>
        /// Returns the decoded text of the node at path, or "" when positioning or reading throws,
        /// including when DecodeXml receives null.
        /// </summary>
        private string ReadNodeText(string path)
        {
            string text = "";
            try
            {
                reader.yb(path);
                text = DecodeXml(reader.h());
            }
            catch (System.Exception)
            {
            }
            return text;
        }
        /// <summary>
        /// Sets result[0] to "" first, then scans every attribute, so if a name appears more than
        /// once the last match wins. Returns true only if a match was stored before the scan ended
        /// or a read threw.
        /// </summary>
        private bool TryGetAttribute(string path, string attributeName, string[] result)
        {
            bool found = false;
            result[0] = "";
            try
            {
                reader.yb(path);
                for (int index = 0; index < reader.v(); index++)
                {
                    string attributeValue = reader.yC(index);
                    string name = reader.yN(index);
                    if (name.Equals(attributeName))
                    {
                        result[0] = DecodeXml(attributeValue);
                        found = true;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return found;
        }
        /// <summary>
        /// For request name R the path is /QBXML/QBXMLMsgsRs/RRs/ReportRet, so the Rs element read
        /// always pairs with the Rq element sent.
        /// </summary>
        private string GetReportRetPath()
        {
            string path = "/QBXML/QBXMLMsgsRs/" + GetRequestName() + "Rs/ReportRet";
            return path;
        }
        /// <summary>
        /// Turns the five predefined XML entity references back into characters, then replaces each
        /// occurrence of the whole InvalidChars string, not of its single characters, with "?".
        /// </summary>
        private static string DecodeXml(string text)
        {
            string decoded = "";
            decoded = text.Replace("&amp;", "&").Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&lt;", "<").Replace("&gt;", ">");
            decoded = decoded.Replace(InvalidChars, "?");
            return decoded;
        }
        /// <summary>
        /// Wraps the subclass body in the qbXML envelope with onError="stopOnError", then appends
        /// each shared filter that was set, in a fixed order. A filter that ApplyParameters left
        /// null writes nothing. The method is virtual, so a subclass can replace the whole
        /// document.
        /// </summary>
        protected virtual string BuildRequestXml(string version)
        {
            QbXmlBuffer buffer = new QbXmlBuffer();
            buffer.wX("<?xml version=\"1.0\" ?>");
            // A version for which StringHelper2.No returns true becomes 3.0, giving <?qbxml
            // version="3.0" ?>.
            buffer.wX("<?qbxml version=\"" + (StringHelper2.No(version) ? "3.0" : version) + "\" ?>");
            buffer.wX("<QBXML>");
            buffer.wX("<QBXMLMsgsRq onError=\"stopOnError\">");
            buffer.wX("<" + GetRequestName() + "Rq>");
            WriteRequestBody(buffer);
            int index;
            // The range is written only when it is active and no macro other than All is set;
            // otherwise a macro that is set is written. If the range is inactive and no macro was
            // parsed, neither appears.
            if (reportPeriod != null && reportPeriod.IsActive() && (reportDateMacro == null || reportDateMacro.GetDateMacro().Equals(DateMacroType.All)))
            {
                reportPeriod.WriteTo(buffer);
            }
            else if (reportDateMacro != null)
            {
                reportDateMacro.WriteTo(buffer);
            }
            if (accountFilter != null)
            {
                accountFilter.WriteTo(buffer);
            }
            if (entityFilter != null)
            {
                entityFilter.WriteTo(buffer);
            }
            if (this.itemFilter != null)
            {
                this.itemFilter.WriteTo(buffer);
            }
            if (classFilter != null)
            {
                classFilter.WriteTo(buffer);
            }
            if (txnTypeFilter != null)
            {
                txnTypeFilter.WriteTo(buffer);
            }
            // Applies the same choice between range and macro for the modified-date filter.
            if (modifiedDateRange != null && modifiedDateRange.IsActive() && (modifiedDateMacro == null || modifiedDateMacro.GetDateMacro().Equals(DateMacroType.All)))
            {
                modifiedDateRange.WriteTo(buffer);
            }
            else if (modifiedDateMacro != null)
            {
                modifiedDateMacro.WriteTo(buffer);
            }
            if (detailLevel != null)
            {
                detailLevel.WriteTo(buffer);
            }
            if (postingStatus != null)
            {
                postingStatus.WriteTo(buffer);
            }
            if (ColumnSummary != null)
            {
                ColumnSummary.WriteTo(buffer);
            }
            if (RowSummary != null)
            {
                RowSummary.WriteTo(buffer);
            }
            // Written as a literal element because includeSubcolumns is a plain bool and not a
            // filter object.
            if (includeSubcolumns)
            {
                buffer.wX("<IncludeSubcolumns>true</IncludeSubcolumns>");
            }
            if (reportCalendar != null)
            {
                reportCalendar.g(buffer);
            }
            if (returnRows != null)
            {
                returnRows.g(buffer);
            }
            if (returnColumns != null)
            {
                returnColumns.g(buffer);
            }
            if (IncludeColumns.VX() > 0)
            {
                for (index = 0; index < IncludeColumns.VX(); index++)
                {
                    ((IncludeColumn)IncludeColumns.O(index)).g(buffer);
                }
            }
            if (includeAccounts != null)
            {
                includeAccounts.g(buffer);
            }
            if (ReportAsOf != null && ReportAsOf.A())
            {
                ReportAsOf.g(buffer);
            }
            if (reportBasis != null)
            {
                reportBasis.g(buffer);
            }
            buffer.wX("</" + GetRequestName() + "Rq>");
            buffer.wX("");
            buffer.wX("</QBXML>");
            string xml = buffer.ToString();
            return xml;
        }
        /// <summary>
        /// DecodeXml searches for this value as one whole string.
        /// </summary>
        private static string InvalidChars = "¡¤ ";
    }
}
