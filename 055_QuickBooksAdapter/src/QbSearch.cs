/*
 * Builds qbXML query requests for a numeric QueryType from the filter values held in Criteria,
 * sends them through the session base class, and turns the reply into Results. A caller sets
 * QueryType and the Criteria values, either directly or by option name through ReadSpecialField,
 * and then calls Execute. BuildQueryXml checks the version, picks a filter builder by query kind
 * and wraps the filters in the request element. ParseResponse runs the nested SearchResponseParser
 * and stores each record's ID, name and raw XML, along with any iterator ID and remaining count.
 * FetchNextIterator then continues or stops that iterator using the stored ID. With requestMode 1
 * the request XML is built but never sent.
 */
using QuickBooksAdapter;

namespace QuickBooksAdapter
{
    using System;

    ///  QbSearch class containing methods and properties common to all types of QuickBooks object searches.
    internal sealed class QbSearch : QuickBooksSession
    {
        /// <summary>
        /// Numeric code for the kind of object searched; it drives the element name, the version
        /// check, the filter builder and the iterator and OwnerID rules. 0 means unset and is
        /// rejected before any search. For 100 and 101, and for unmapped codes, the element name
        /// comes from customTypeName.
        /// </summary>
        internal int QueryType;
        private string customTypeName;
        private int maxReturned;
        /// <summary>
        /// 0 sends the built request and parses the reply; 1 only builds it, leaving the XML in
        /// requestXml. CreateRequestMessage(int) accepts no other value.
        /// </summary>
        private int requestMode;
        private string requestXml;
        private string responseXml;
        /// <summary>
        /// Replaced by ParseResponse on every parsed reply, with one StringTriple per returned
        /// record holding its ID, its name and its raw record XML.
        /// </summary>
        protected internal ItemList Results;
        /// <summary>
        /// Filter values for the search, read under accessor names that differ from their query
        /// meaning. For example, GetDebit feeds FullName filters, GetCredit feeds ListID filters,
        /// GetSummary feeds RefNumber, and GetMemo and GetComment feed the from and to transaction
        /// dates.
        /// </summary>
        internal ListRecord Criteria = new ListRecord();
        private bool refNumberCaseSensitive = false;
        private bool includeLinkedTxns = false;
        private bool includeLineItems = true;
        private bool findWithChildren = false;
        private bool iterateResults = true;
        /// <summary>
        /// Taken from the iteratorRemainingCount of the last parsed reply. FetchNextIterator
        /// refuses to run while it is zero or less, and BuildQueryXml clears it before each new
        /// query.
        /// </summary>
        private int remainingCount = 0;
        /// <summary>
        /// Taken from the iteratorID of the last parsed reply and sent back as iteratorID by
        /// FetchNextIterator. GetMessageFooter returns it.
        /// </summary>
        private string iteratorId = "";
        /// <summary>
        /// A comma-separated list of element names written out by BuildIncludeRetElementsXml.
        /// ResetState does not clear it, so it carries over between searches on the same object.
        /// </summary>
        private string includeRetElements = "";
        private string rawSearchCriteriaXml = "";
        private string transactionDetailLevelFilter = "";
        private bool namesOnly = false;
        private bool includeComponentLineItems = true;
        private bool stopIterator = false;
        private bool fullRequest = true;
        /// <summary>
        /// 1 adds metaData="MetaDataOnly" and 2 adds metaData="MetaDataAndResponseData" to the
        /// request element. 0, or any other value, adds no attribute.
        /// </summary>
        private int metaDataType = 0;
        private int resultCount = 0;
        /// <summary>
        /// These five element names default to the standard filter tags and can be replaced through
        /// ReadSpecialField, which changes the tags written by the transaction, time tracking and
        /// vehicle mileage builders. ResetState leaves them as they are.
        /// </summary>
        private string txnDateRangeFilterName = "TxnDateRangeFilter";
        private string modifiedDateRangeFilterName = "ModifiedDateRangeFilter";
        private string accountFilterName = "AccountFilter";
        private string classFilterName = "ClassFilter";
        private string entityFilterName = "EntityFilter";
        private string itemFilterName = "ItemFilter";

        /// <summary>
        /// Callback is set only when inputVersion is a SearchSession; any other object is ignored.
        /// ResetState then gives every search field its default value.
        /// </summary>
        public QbSearch(object inputVersion, object connection) : base(connection)
        {
            if (inputVersion is SearchSession)
            {
                Callback = (SearchSession) inputVersion;
            }
            ResetState();

        }

        /// <summary>
        /// Returns the search settings to their defaults and replaces Results and Criteria with new
        /// empty objects, so references held elsewhere keep their old contents. It does not touch
        /// includeRetElements, the filter element names or the base session state.
        /// </summary>
        internal void ResetState()
        {
            requestMode = 0;
            requestXml = "";
            responseXml = "";
            iterateResults = true;
            iteratorId = "";
            rawSearchCriteriaXml = "";
            this.transactionDetailLevelFilter = "";
            remainingCount = 0;
            refNumberCaseSensitive = false;
            includeLinkedTxns = false;
            includeLineItems = true;
            QueryType = 0;
            this.maxReturned = 0;
            customTypeName = "";
            findWithChildren = false;
            Results = new ItemList();
            Criteria = new ListRecord();
            namesOnly = false;
            includeComponentLineItems = true;
            stopIterator = false;
            fullRequest = true;
            metaDataType = 0;
            resultCount = 0;

        }

        public void SetIteratorId(string IDIn)
        {
            iteratorId = IDIn;
        }

        public int GetRemainingCount()
        {
            return remainingCount;
        }

        public void SetRemainingCount(int level)
        {
            remainingCount = level;
        }

        public void SetLinkedTxnsEnabled(bool persist)
        {
            includeLinkedTxns = persist;

        }

        public void SetIncludeLineItems(bool value)
        {
            includeLineItems = value;
        }

        public bool GetIncludeLineItems()
        {
            return includeLineItems;
        }

        public void SetQueryType(int queryType)
        {
            QueryType = queryType;
        }

        public void SetMaxReturned(int maxResults)
        {
            this.maxReturned = maxResults;
        }

        public void SetIterateResults(bool value)
        {
            iterateResults = value;
        }

        public void SetCustomTypeName(string typeName)
        {
            customTypeName = typeName;
        }

        /// <summary>
        /// Despite its name, this stores the flag in namesOnly. When namesOnly is true, list
        /// queries on 4.0 or later ask only for ListID, FullName and Name, and the OwnerID element
        /// and user IncludeRetElements are left out.
        /// </summary>
        public void GetPort(bool value)
        {
            namesOnly = value;
        }

        /// <summary>
        /// The reply is parsed before it is stored, so a parse that throws leaves the previous
        /// responseXml and skips the assignment.
        /// </summary>
        public void SetResponseXml(string xml)
        {
            ParseResponse(xml);
            responseXml = xml;
        }

        /// <summary>
        /// Only 0 and 1 are accepted; any other mode throws 832 and leaves requestMode unchanged.
        /// This overload differs from base.CreateRequestMessage(int), which returns the message
        /// header string used in BuildQueryXml.
        /// </summary>
        public void CreateRequestMessage(int mode)
        {
            if (mode != 1 && mode != 0)
            {
                throw new RequestException(832, "Invalid request mode.");
            }
            requestMode = mode;
        }

        /// <summary>
        /// Returns the stored iterator ID. It is unrelated to base.GetMessageFooter(), which
        /// supplies the closing text of a full request.
        /// </summary>
        public string GetMessageFooter()
        {
            return iteratorId;
        }

        public int GetMaxReturned()
        {
            return this.maxReturned;
        }

        /// <summary>
        /// Returns the current Results list itself, not a copy, so it must be read again after each
        /// Execute or FetchNextIterator because ParseResponse replaces it.
        /// </summary>
        public ItemList IsEnforceMaxLength()
        {
            return this.Results;
        }

        public bool GetIterateResults()
        {
            return iterateResults;
        }

        /// <summary>
        /// Returns the Criteria object itself; BuildQueryXml and FetchNextIterator use it to read
        /// the item type when deciding whether to add OwnerID.
        /// </summary>
        public ListRecord CreateRequestXml()
        {
            ListRecord localyd;
            localyd = Criteria;
            return localyd;
        }

        public bool GetNamesOnly()
        {
            bool localbool;

            localbool = namesOnly;

            return localbool;
        }

        public bool GetIncludeComponentLineItems()
        {
            bool localbool;

            localbool = includeComponentLineItems;
            return localbool;
        }

        public string GetRequestXml()
        {
            return this.requestXml;
        }

        /// <summary>
        /// Returns requestMode as an int. Calls written as base.HasSessionTickets() go to the base
        /// class's bool method instead, which the builders use for the line item and OwnerID rules.
        /// </summary>
        public int HasSessionTickets()
        {
            int localint;

            localint = requestMode;

            return localint;
        }

        /// <summary>
        /// Returns the stored reply text. base.IsQbPos(), a bool on the base class, is a different
        /// member that is used by the iterator checks.
        /// </summary>
        public string IsQbPos()
        {
            return this.responseXml;
        }

        /// <summary>
        /// Throws 201 when QueryType is unset and 752 when the session's qbXML version is below the
        /// minimum for that type. For example, QueryType 22 needs 4.0 and 33 needs 5.0. Types not
        /// listed, such as 4, pass at any version.
        /// </summary>
        void ValidateQueryVersion()
        {
            switch (QueryType)
            {
                case 0:
                    throw new RequestException(201, "QueryType must be specified prior to search.");
                case 22:
                    if (!CheckVersion("4.0"))
                    {
                        throw new RequestException(752, "QBXMLVersion must be 4.0 or greater for a Price Level search.");
                    }
                    break;
                case 14:
                    if (!CheckVersion("2.1"))
                    {
                        throw new RequestException(752, "QBXMLVersion must be 2.1 or greater for a Sales Order search.");
                    }
                    break;
                case 20:
                case 21:
                case 32:
                case 34:
                case 36:
                case 37:
                case 38:
                case 40:
                case 41:
                case 42:
                    if (!CheckVersion("2.0"))
                    {
                        throw new RequestException(752, "QBXMLVersion must be 2.0 or greater for this QueryType.");
                    }
                    break;
                case 33:
                    if (!CheckVersion("5.0"))
                    {
                        throw new RequestException(752, "QBXMLVersion must be 5.0 or greater for an Item Assemblies Can Build search.");
                    }
                    break;
                case 16:
                case 35:
                    if (!CheckVersion("1.1"))
                    {
                        throw new RequestException(752, "QBXMLVersion must be 1.1 or greater for this QueryType.");
                    }
                    break;
                case 39:
                    if (!CheckVersion("3.0"))
                    {
                        throw new RequestException(752, "QBXMLVersion must be 3.0 or greater for this QueryType.");
                    }
                    break;
                case 43:
                    if (!CheckVersion("6.0"))
                    {
                        throw new RequestException(752, "QBXMLVersion must be 6.0 or greater for this QueryType.");
                    }
                    break;
            }
        }

        /// <summary>
        /// Decides whether a new query asks the server to open an iterator. All paths require
        /// IterateResults on, MaxReturned above 0 and an empty ref number. On the base QbPos path
        /// that is enough; otherwise the version must be 5.0 or later and the type must not be one
        /// of the excluded list and name types.
        /// </summary>
        private bool ShouldStartIterator()
        {
            if (base.IsQbPos() && this.GetIterateResults() && this.GetMaxReturned() > 0 && Criteria.GetSummary().Equals(""))
            {
                return true;
            }

            if (CheckVersion("5.0") && this.GetIterateResults() && this.GetMaxReturned() > 0 && Criteria.GetSummary().Equals(""))
            {
                // This exclusion set (2, 19, 22 to 36, 38) matches the set FetchNextIterator
                // refuses. For example, QueryType 4 with MaxReturned 100 on version 6.0 gets
                // iterator="Start", while QueryType 19 does not.
                switch (this.QueryType)
                {
                    case 2:
                    case 19:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 38:
                        return false;
                    default:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Produces the full query request. It checks the version, clears the iterator state and
        /// opens the element, for example InvoiceQueryRq for QueryType 4. It then adds the iterator
        /// and metaData attributes and either the generated filters or rawSearchCriteriaXml
        /// verbatim. When fullRequest is true, it adds the base header and footer around the
        /// element.
        /// </summary>
        public string BuildQueryXml()
        {
            this.ValidateQueryVersion();

            // A new query always starts without the previous iterator, so the old ID and count are
            // dropped before the reply supplies new ones.
            iteratorId = "";
            remainingCount = 0;

            string localstring;
            localstring = this.fullRequest ? base.CreateRequestMessage(3) : "";
            localstring = localstring + "<" + GetRequestElementName();
            if (ShouldStartIterator())
            {
                localstring += " iterator=\"Start\"";
            }
            if (this.metaDataType != 0)
            {
                if (this.metaDataType == 1)
                {
                    localstring += " metaData=\"MetaDataOnly\"";
                }
                else if (this.metaDataType == 2)
                {
                    localstring += " metaData=\"MetaDataAndResponseData\"";
                }
            }
            localstring += ">";
            // Non-empty rawSearchCriteriaXml replaces every generated filter, IncludeRetElement
            // and OwnerID element. The version check and the iterator and metaData attributes
            // still apply.
            if (rawSearchCriteriaXml.Length == 0)
            {
                // Builder choice goes by precedence: 15 and 43 first, then name and list types,
                // then transaction types, then the special types that BuildDeletedFilterXml
                // handles. Types matching none of these, such as 35, get an empty filter body.
                if (QueryType == 15)
                {
                    localstring += BuildTimeTrackingFilterXml();
                }
                else if (QueryType == 43)
                {
                    localstring += BuildVehicleMileageFilterXml();
                }
                else if (IsNameRangeQuery())
                {
                    localstring += BuildListFilterXml();
                }
                else if (IsTransactionQuery())
                {
                    localstring += BuildTransactionFilterXml();
                }
                else
                {
                    localstring += BuildDeletedFilterXml();
                }

                localstring += BuildIncludeRetElementsXml();

                // OwnerID 0 is added only on 2.0 or later, when the base has no session tickets,
                // when not in names-only mode, and when the type is not in the excluded list. The
                // Criteria item type must also not be 13, which GetObjectName maps to ItemSites.
                if (CheckVersion("2.0") && !base.HasSessionTickets() && !GetNamesOnly())
                {
                    if (QueryType != 15 &&
                      QueryType != 100 &&
                      QueryType != 101 &&
                      QueryType != 22 &&
                      QueryType != 23 &&
                      QueryType != 24 &&
                      QueryType != 25 &&
                      QueryType != 26 &&
                      QueryType != 27 &&
                      QueryType != 28 &&
                      QueryType != 29 &&
                      QueryType != 30 &&
                      QueryType != 31 &&
                      QueryType != 34 &&
                      QueryType != 38 &&
                      QueryType != 32 &&
                      QueryType != 33 &&
                      QueryType != 35 &&
                      QueryType != 36 &&
                      QueryType != 43 &&
                      CreateRequestXml().GetItemType() != 13)
                    {
                        localstring += "<OwnerID>0</OwnerID>";
                    }
                }
            }
            else
            {
                localstring += rawSearchCriteriaXml;
            }
            localstring = localstring + "</" + GetRequestElementName() + ">";
            localstring += this.fullRequest ? base.GetMessageFooter() : "";
            return localstring;
        }

        /// <summary>
        /// Decides whether IncludeRetElement may be sent. It returns true for types 1 to 43 except
        /// 33. For 100 and 101 it returns true only when customTypeName is set and not in the
        /// listed report and special names. QueryType 0 and other codes return false.
        /// </summary>
        private bool SupportsIncludeRetElements()
        {
            if (this.QueryType == 0)
            {
                return false;
            }

            if (this.QueryType >= 1 &&
              this.QueryType <= 43 &&
              this.QueryType != 33)
            {
                return true;
            }

            if (((this.QueryType == 100) || (this.QueryType == 101)) &&
          (this.customTypeName.Length > 0) &&
          !(this.customTypeName.Equals("AgingReport") ||
            this.customTypeName.Equals("BarCode") ||
            this.customTypeName.Equals("BudgetSummaryReport") ||
            this.customTypeName.Equals("CustomDetailReport") ||
            this.customTypeName.Equals("CustomSummaryReport") ||
            this.customTypeName.Equals("DataEventRecoveryInfo") ||
            this.customTypeName.Equals("Form1099CategoryAccountMapping") ||
            this.customTypeName.Equals("GeneralSummaryReport") ||
            this.customTypeName.Equals("ItemAssembliesCanBuild") ||
            this.customTypeName.Equals("JobReport") ||
            this.customTypeName.Equals("PayrollDetailReport") ||
            this.customTypeName.Equals("PayrollSummaryReport") ||
            this.customTypeName.Equals("TimeReport")))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs one search. It builds and stores the request and, unless requestMode is 1, sends
        /// it, parses the reply and keeps the raw reply. A null Criteria throws 201 before anything
        /// is built.
        /// </summary>
        public void Execute()
        {
            string localstring;
            if (Criteria == null)
            {
                throw new RequestException(201, "You must set the SearchCriteria.");
            }

            this.requestXml = this.BuildQueryXml();
            // In build-only mode the request stays in requestXml for GetRequestXml. Results, the
            // iterator state and responseXml keep their previous values, and the iterator state
            // was already cleared by BuildQueryXml.
            if (requestMode == 1)
            {
                return;
            }


            localstring = this.SendRequest(this.requestXml);
            this.NotifyTicket("Parsing XML Response.");
            // The reply is parsed before it is stored; a status error thrown here leaves
            // responseXml holding the previous reply.
            this.ParseResponse(localstring);
            this.responseXml = localstring;
            return;
        }

        /// <summary>
        /// Maps QueryType to the qbXML object name used in the request and result element names.
        /// QueryType 18 picks the item subtype from Criteria.GetItemType(), where 0 gives the
        /// generic Item. Unmapped codes fall back to customTypeName, which can be empty.
        /// </summary>
        string GetObjectName()
        {
            string localstring;


            switch (QueryType)
            {
                case 12:
                    localstring = "Customer";
                    break;
                case 1:
                    localstring = "Vendor";
                    break;
                case 2:
                    localstring = "Employee";
                    break;
                case 3:
                    localstring = "Bill";
                    break;
                case 4:
                    localstring = "Invoice";
                    break;
                case 7:
                    localstring = "SalesReceipt";
                    break;
                case 8:
                    localstring = "PurchaseOrder";
                    break;
                case 5:
                    localstring = "CreditMemo";
                    break;
                case 6:
                    localstring = "VendorCredit";
                    break;
                case 9:
                    localstring = "Check";
                    break;
                case 10:
                    localstring = "CreditCardCredit";
                    break;
                case 11:
                    localstring = "CreditCardCharge";
                    break;
                case 13:
                    localstring = "Estimate";
                    break;
                case 14:
                    localstring = "SalesOrder";
                    break;
                case 15:
                    localstring = "TimeTracking";
                    break;
                case 16:
                    localstring = "ReceivePayment";
                    break;
                case 17:
                    localstring = "JournalEntry";
                    break;
                case 19:
                    localstring = "Account";
                    break;
                case 20:
                    localstring = "Deposit";
                    break;
                case 21:
                    localstring = "InventoryAdjustment";
                    break;
                case 22:
                    localstring = "PriceLevel";
                    break;

                case 18:

                    switch (Criteria.GetItemType())
                    {
                        case 0:
                            localstring = "Item";
                            break;
                        case 1:
                            localstring = "ItemService";
                            break;
                        case 2:
                            localstring = "ItemInventory";
                            break;
                        case 3:
                            localstring = "ItemNonInventory";
                            break;
                        case 4:
                            localstring = "ItemPayment";
                            break;
                        case 5:
                            localstring = "ItemDiscount";
                            break;
                        case 6:
                            localstring = "ItemSalesTax";
                            break;
                        case 7:
                            localstring = "ItemSubtotal";
                            break;
                        case 8:
                            localstring = "ItemOtherCharge";
                            break;
                        case 9:
                            localstring = "ItemInventoryAssembly";
                            break;
                        case 10:
                            localstring = "ItemGroup";
                            break;
                        case 11:
                            localstring = "ItemSalesTaxGroup";
                            break;
                        case 13:
                            localstring = "ItemSites";
                            break;
                        default:
                            localstring = customTypeName;
                            break;
                    }
                    break;
                case 23:
                    localstring = "Class";
                    break;
                case 24:
                    localstring = "CustomerType";
                    break;
                case 25:
                    localstring = "JobType";
                    break;
                case 26:
                    localstring = "PaymentMethod";
                    break;
                case 27:
                    localstring = "PayrollItemWage";
                    break;
                case 28:
                    localstring = "SalesTaxCode";
                    break;
                case 29:
                    localstring = "ShipMethod";
                    break;
                case 30:
                    localstring = "SalesRep";
                    break;
                case 31:
                    localstring = "VendorType";
                    break;
                case 32:
                    localstring = "BillToPay";
                    break;
                case 33:
                    localstring = "ItemAssembliesCanBuild";
                    break;
                case 34:
                    localstring = "ListDeleted";
                    break;
                case 35:
                    localstring = "Preferences";
                    break;
                case 36:
                    localstring = "ReceivePaymentToDeposit";
                    break;
                case 37:
                    localstring = "SalesTaxPaymentCheck";
                    break;
                case 38:
                    localstring = "TxnDeleted";
                    break;
                case 39:
                    localstring = "ItemReceipt";
                    break;
                case 40:
                    localstring = "BillPaymentCheck";
                    break;
                case 41:
                    localstring = "BillPaymentCreditCard";
                    break;
                case 42:
                    localstring = "Charge";
                    break;
                case 43:
                    localstring = "VehicleMileage";
                    break;
                default:
                    localstring = customTypeName;
                    break;
            }
            return localstring;
        }


        /// <summary>
        /// Gives the element name that marks one returned record, such as InvoiceRet. For items it
        /// gives the pattern Item*Ret, which IsTargetElement matches against any element beginning
        /// with Item and ending with Ret.
        /// </summary>
        string GetResultElementName()
        {
            string localstring;

            if (QueryType == 18)
            {
                localstring = "Item*Ret";
            }
            else
            {
                localstring = this.GetObjectName() + "Ret";
            }
            return localstring;
        }

        /// <summary>
        /// For example, QueryType 12 gives CustomerQueryRq. FetchNextIterator uses the same name,
        /// so an iterator continuation targets the same request element as its start.
        /// </summary>
        string GetRequestElementName()
        {
            string localstring;
            localstring = this.GetObjectName() + "QueryRq";
            return localstring;
        }
        /// <summary>
        /// These list and name types, including custom type 101, take their filters from
        /// BuildListFilterXml. It is only consulted after types 15 and 43 have been handled.
        /// </summary>
        internal bool IsNameRangeQuery()
        {
            return (QueryType == 12 ||
      QueryType == 1 ||
      QueryType == 2 ||
      QueryType == 101 ||
      QueryType == 18 ||
      QueryType == 22 ||
      QueryType == 23 ||
      QueryType == 24 ||
      QueryType == 25 ||
      QueryType == 26 ||
      QueryType == 27 ||
      QueryType == 28 ||
      QueryType == 29 ||
      QueryType == 30 ||
      QueryType == 31 ||
      QueryType == 19);
        }


        /// <summary>
        /// These transaction types, including custom type 100, take their filters from
        /// BuildTransactionFilterXml. FetchNextIterator also uses this check to decide on the line
        /// item and linked transaction elements.
        /// </summary>
        internal bool IsTransactionQuery()
        {
            switch (QueryType)
            {
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 13:
                case 14:
                case 16:
                case 17:
                case 20:
                case 21:
                case 37:
                case 39:
                case 40:
                case 41:
                case 42:
                case 100:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Emits the modified-date range filter only when at least one bound is set, and each bound
        /// separately. For example, only a created value of 2020-01-01 gives the filter element
        /// containing just FromModifiedDate. The values are written without XML escaping.
        /// </summary>
        string BuildModifiedDateFilterXml()
        {
            string localstring = "";

            if (!this.Criteria.GetTimeCreated().Equals("") || !this.Criteria.GetTimeModified().Equals(""))
            {
                localstring = localstring + "<" + this.modifiedDateRangeFilterName + ">";

                if (!this.Criteria.GetTimeCreated().Equals(""))
                {
                    localstring = localstring + "<FromModifiedDate>" + this.Criteria.GetTimeCreated() + "</FromModifiedDate>";
                }

                if (!this.Criteria.GetTimeModified().Equals(""))
                {
                    localstring = localstring + "<ToModifiedDate>" + this.Criteria.GetTimeModified() + "</ToModifiedDate>";
                }
                localstring = localstring + "</" + this.modifiedDateRangeFilterName + ">";
            }

            return localstring;
        }

        /// <summary>
        /// Same pattern as the modified-date filter, using the memo value as the from date and the
        /// comment value as the to date; ReadSpecialField's TransactionDateStart and
        /// TransactionDateEnd set these two values.
        /// </summary>
        string BuildTxnDateFilterXml()
        {
            string localstring = "";

            if (!this.Criteria.GetMemo().Equals("") || !this.Criteria.GetComment().Equals(""))
            {
                localstring = localstring + "<" + this.txnDateRangeFilterName + ">";

                if (!this.Criteria.GetMemo().Equals(""))
                {
                    localstring = localstring + "<FromTxnDate>" + this.Criteria.GetMemo() + "</FromTxnDate>";
                }

                if (!this.Criteria.GetComment().Equals(""))
                {
                    localstring = localstring + "<ToTxnDate>" + this.Criteria.GetComment() + "</ToTxnDate>";
                }
                localstring = localstring + "</" + this.txnDateRangeFilterName + ">";
            }

            return localstring;
        }

        /// <summary>
        /// Builds the TimeTracking filter from MaxReturned, the two date ranges and an entity
        /// filter. The entity filter is by FullName when the debit value is set and by ListID when
        /// the credit value is set, and both are written when both are set.
        /// </summary>
        string BuildTimeTrackingFilterXml()
        {
            string localstring = "";

            if (this.maxReturned != 0)
            {
                localstring = localstring + "<MaxReturned>" + this.maxReturned + "</MaxReturned>";
            }

            localstring += BuildModifiedDateFilterXml();
            localstring += BuildTxnDateFilterXml();

            if (!this.Criteria.GetDebit().Equals(""))
            {
                localstring = localstring + "<TimeTrackingEntityFilter><FullName>" + QbXmlParser.EscapeXml(this.Criteria.GetDebit()) + "</FullName></TimeTrackingEntityFilter>";
            }

            if (!this.Criteria.GetCredit().Equals(""))
            {
                localstring = localstring + "<TimeTrackingEntityFilter><ListID>" + QbXmlParser.EscapeXml(this.Criteria.GetCredit()) + "</ListID></TimeTrackingEntityFilter>";
            }

            return localstring;
        }

        /// <summary>
        /// VehicleMileage gets only MaxReturned and the two date range filters; other Criteria
        /// values are not used for this type.
        /// </summary>
        string BuildVehicleMileageFilterXml()
        {
            string localstring = "";

            if (this.maxReturned != 0)
            {
                localstring = localstring + "<MaxReturned>" + this.maxReturned + "</MaxReturned>";
            }

            localstring += BuildModifiedDateFilterXml();
            localstring += BuildTxnDateFilterXml();

            return localstring;
        }


        /// <summary>
        /// Builds list-query filters, escaping every name and ID. ActiveStatus is written only for
        /// codes 1, 2 and 3. Modified dates are written directly rather than inside a range
        /// element. Only one name filter is used, chosen in a fixed precedence order.
        /// </summary>
        string BuildListFilterXml()
        {
            string localstring = "";


            if (this.maxReturned != 0)
            {
                localstring = localstring + "<MaxReturned>" + this.maxReturned + "</MaxReturned>";
            }

            if (!this.Criteria.GetDebit().Equals(""))
            {
                localstring = localstring + "<FullName>" + QbXmlParser.EscapeXml(this.Criteria.GetDebit()) + "</FullName>";
            }

            if (!this.Criteria.GetCredit().Equals(""))
            {
                localstring = localstring + "<ListID>" + QbXmlParser.EscapeXml(this.Criteria.GetCredit()) + "</ListID>";
            }

            if (this.Criteria.GetActiveStatus() == 1)
            {
                localstring += "<ActiveStatus>ActiveOnly</ActiveStatus>";
            }

            if (this.Criteria.GetActiveStatus() == 2)
            {
                localstring += "<ActiveStatus>InactiveOnly</ActiveStatus>";
            }

            if (this.Criteria.GetActiveStatus() == 3)
            {
                localstring += "<ActiveStatus>All</ActiveStatus>";
            }

            if (!this.Criteria.GetTimeCreated().Equals(""))
            {
                localstring = localstring + "<FromModifiedDate>" + this.Criteria.GetTimeCreated() + "</FromModifiedDate>";
            }

            if (!this.Criteria.GetTimeModified().Equals(""))
            {
                localstring = localstring + "<ToModifiedDate>" + this.Criteria.GetTimeModified() + "</ToModifiedDate>";
            }

            // The first non-empty value wins. Parent gives Contains, FullName gives StartsWith,
            // Description gives EndsWith, and otherwise Name and ShortName give a from and to
            // range. For example, Parent "Ac" plus FullName "B" yields only the Contains filter on
            // "Ac".
            if (!this.Criteria.GetParent().Equals(""))
            {
                localstring = localstring + "<NameFilter><MatchCriterion>Contains</MatchCriterion><Name>" + QbXmlParser.EscapeXml(this.Criteria.GetParent()) + "</Name></NameFilter>";
            }
            else if (!this.Criteria.GetFullName().Equals(""))
            {
                localstring = localstring + "<NameFilter><MatchCriterion>StartsWith</MatchCriterion><Name>" + QbXmlParser.EscapeXml(this.Criteria.GetFullName()) + "</Name></NameFilter>";
            }
            else if (!this.Criteria.GetDescription().Equals(""))
            {
                localstring = localstring + "<NameFilter><MatchCriterion>EndsWith</MatchCriterion><Name>" + QbXmlParser.EscapeXml(this.Criteria.GetDescription()) + "</Name></NameFilter>";
            }
            else if (!this.Criteria.GetName().Equals("") || !this.Criteria.GetShortName().Equals(""))
            {
                localstring += "<NameRangeFilter>";

                if (!this.Criteria.GetName().Equals(""))
                {
                    localstring = localstring + "<FromName>" + QbXmlParser.EscapeXml(this.Criteria.GetName()) + "</FromName>";
                }

                if (!this.Criteria.GetShortName().Equals(""))
                {
                    localstring = localstring + "<ToName>" + QbXmlParser.EscapeXml(this.Criteria.GetShortName()) + "</ToName>";
                }
                localstring += "</NameRangeFilter>";
            }

            // AccountType is only written for account queries (19), and only when the type code is
            // non-zero, using the name returned by Criteria.
            if (QueryType == 19)
            {
                if (this.Criteria.GetAccountType() != 0)
                {
                    localstring = localstring + "<AccountType>" + this.Criteria.GetAccountTypeName() + "</AccountType>";
                }
            }

            // A currency filter is only added on 8.0 or later. The currency ListID in GetNumber
            // takes precedence over the name in GetIdentifier.
            if (CheckVersion("8.0"))
            {
                if (Criteria.GetNumber().Length > 0)
                {
                    localstring = localstring + "<CurrencyFilter><ListID>" + QbXmlParser.EscapeXml(Criteria.GetNumber()) + "</ListID></CurrencyFilter>";
                }
                else if (Criteria.GetIdentifier().Length > 0)
                {
                    localstring = localstring + "<CurrencyFilter><FullName>" + QbXmlParser.EscapeXml(Criteria.GetIdentifier()) + "</FullName></CurrencyFilter>";
                }
            }

            if (QueryType == 12 || QueryType == 1)
            {
                if (Criteria.GetBalance().Length > 0 && Criteria.GetTotalBalance().Length > 0 && Criteria.GetOpenBalance().Length > 0)
                {
                    throw new RequestException(501, "Only one of TotalBalanceMinimum, TotalBalanceMaximum and TotalBalance may be specified");
                }

                // For customers and vendors each balance value becomes its own TotalBalanceFilter:
                // GetBalance as a minimum, GetTotalBalance as a maximum, and GetOpenBalance as an
                // exact amount. Amounts are written without escaping.
                if (Criteria.GetBalance().Length > 0)
                {
                    localstring = localstring + "<TotalBalanceFilter><Operator>GreaterThanEqual</Operator><Amount>" + Criteria.GetBalance() + "</Amount></TotalBalanceFilter>";
                }

                if (Criteria.GetTotalBalance().Length > 0)
                {
                    localstring = localstring + "<TotalBalanceFilter><Operator>LessThanEqual</Operator><Amount>" + Criteria.GetTotalBalance() + "</Amount></TotalBalanceFilter>";
                }

                if (Criteria.GetOpenBalance().Length > 0)
                {
                    localstring = localstring + "<TotalBalanceFilter><Operator>Equal</Operator><Amount>" + Criteria.GetOpenBalance() + "</Amount></TotalBalanceFilter>";
                }
            }

            // In names-only mode the reply is limited to the three naming elements.
            // BuildIncludeRetElementsXml skips user elements in this mode, so the two lists never
            // combine.
            if (this.namesOnly && CheckVersion("4.0"))
            {
                localstring += "<IncludeRetElement>ListID</IncludeRetElement>";
                localstring += "<IncludeRetElement>FullName</IncludeRetElement>";
                localstring += "<IncludeRetElement>Name</IncludeRetElement>";
            }

            return localstring;
        }

        /// <summary>
        /// Builds transaction filters. A non-empty ref number (GetSummary) takes the exact-match
        /// branch, which writes the ref number and the detail flags but no MaxReturned, date,
        /// entity, account, item, class or ref-number-range filters.
        /// </summary>
        private string BuildTransactionFilterXml()
        {
            string localstring = "";

            if (!this.Criteria.GetSummary().Equals(""))
            {
                // A case-sensitive ref number needs 4.0 or later, and the check runs only when a
                // ref number is given. The flag switches the element between RefNumber and
                // RefNumberCaseSensitive.
                if (refNumberCaseSensitive && !CheckVersion("4.0"))
                {
                    throw new RequestException(752, "QBXMLVersion must be 4.0 or greater to use case-sensitive reference numbers.");
                }
                localstring += this.refNumberCaseSensitive ? "<RefNumberCaseSensitive>" : "<RefNumber>";
                localstring += QbXmlParser.EscapeXml(this.Criteria.GetSummary());
                localstring += this.refNumberCaseSensitive ? "</RefNumberCaseSensitive>" : "</RefNumber>";

                // IncludeLineItems is never sent for Charge (42) or when the base reports session
                // tickets. The same rule is repeated in the filter branch and in
                // FetchNextIterator.
                if ((this.QueryType != 42) && !base.HasSessionTickets() && this.GetIncludeLineItems())
                {
                    localstring += "<IncludeLineItems>true</IncludeLineItems>";
                }

                // IncludeComponentLineItems is only written for custom type 100 named
                // BuildAssembly when line items are off, and then carries the configured true or
                // false.
                if (!this.GetIncludeLineItems() && (this.QueryType == 100))
                {
                    if (this.customTypeName.Equals("BuildAssembly"))
                    {
                        localstring = localstring + "<IncludeComponentLineItems>" + ((this.GetIncludeComponentLineItems()) ? "true" : "false") + "</IncludeComponentLineItems>";
                    }
                }
                if (this.ShouldIncludeLinkedTxns())
                {
                    localstring += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
                }
            }
            else
            {
                if (this.maxReturned != 0)
                {
                    localstring = localstring + "<MaxReturned>" + this.maxReturned + "</MaxReturned>";
                }

                localstring += BuildModifiedDateFilterXml();
                localstring += BuildTxnDateFilterXml();

                // Entity filters by FullName from the debit value and by ListID from the credit
                // value. findWithChildren switches each to its WithChildren form. Searching by the
                // entity ListID needs 2.0 or later and throws 752 otherwise.
                if (!this.Criteria.GetDebit().Equals(""))
                {
                    if (this.findWithChildren)
                    {
                        localstring = localstring + "<" + this.entityFilterName + "><FullNameWithChildren>" + QbXmlParser.EscapeXml(this.Criteria.GetDebit()) + "</FullNameWithChildren></" + this.entityFilterName + ">";
                    }
                    else
                    {
                        localstring = localstring + "<" + this.entityFilterName + "><FullName>" + QbXmlParser.EscapeXml(this.Criteria.GetDebit()) + "</FullName></" + this.entityFilterName + ">";
                    }
                }


                if (!this.Criteria.GetCredit().Equals(""))
                {
                    if (!CheckVersion("2.0"))
                    {
                        throw new RequestException(752, "QBXMLVersion must be 2.0 or greater to search by EntityId.");
                    }

                    if (this.findWithChildren)
                    {
                        localstring = localstring + "<" + this.entityFilterName + "><ListIDWithChildren>" + QbXmlParser.EscapeXml(this.Criteria.GetCredit()) + "</ListIDWithChildren></" + this.entityFilterName + ">";
                    }
                    else
                    {
                        localstring = localstring + "<" + this.entityFilterName + "><ListID>" + QbXmlParser.EscapeXml(this.Criteria.GetCredit()) + "</ListID></" + this.entityFilterName + ">";
                    }
                }

                // Account, item and class filters follow the same pattern: a name value gives a
                // FullName child and an ID value gives a ListID child. The element names come from
                // fields that ReadSpecialField can change, and both forms are written when both
                // values are set.
                if (!this.Criteria.GetPhone().Equals(""))
                {
                    localstring = localstring + "<" + this.accountFilterName + "><FullName>" + QbXmlParser.EscapeXml(this.Criteria.GetPhone()) + "</FullName></" + this.accountFilterName + ">";
                }

                if (!this.Criteria.GetMobile().Equals(""))
                {
                    localstring = localstring + "<" + this.accountFilterName + "><ListID>" + QbXmlParser.EscapeXml(this.Criteria.GetMobile()) + "</ListID></" + this.accountFilterName + ">";
                }

                if (!this.Criteria.GetPrimaryEmail().Equals(""))
                {
                    localstring = localstring + "<" + this.itemFilterName + "><FullName>" + QbXmlParser.EscapeXml(this.Criteria.GetPrimaryEmail()) + "</FullName></" + this.itemFilterName + ">";
                }

                if (!this.Criteria.GetSecondaryEmail().Equals(""))
                {
                    localstring = localstring + "<" + this.itemFilterName + "><ListID>" + QbXmlParser.EscapeXml(this.Criteria.GetSecondaryEmail()) + "</ListID></" + this.itemFilterName + ">";
                }

                if (!this.Criteria.GetPrimaryContact().Equals(""))
                {
                    localstring = localstring + "<" + this.classFilterName + "><FullName>" + QbXmlParser.EscapeXml(this.Criteria.GetPrimaryContact()) + "</FullName></" + this.classFilterName + ">";
                }

                if (!this.Criteria.GetSecondaryContact().Equals(""))
                {
                    localstring = localstring + "<" + this.classFilterName + "><ListID>" + QbXmlParser.EscapeXml(this.Criteria.GetSecondaryContact()) + "</ListID></" + this.classFilterName + ">";
                }

                // Only one ref-number filter is used. The title value gives Contains, the
                // reference value gives StartsWith, and the tag value gives EndsWith. The code and
                // category values otherwise give a from and to range, in the same precedence style
                // as the list name filter.
                if (!this.Criteria.GetTitle().Equals(""))
                {
                    localstring = localstring + "<RefNumberFilter><MatchCriterion>Contains</MatchCriterion><RefNumber>" + QbXmlParser.EscapeXml(this.Criteria.GetTitle()) + "</RefNumber></RefNumberFilter>";
                }
                else if (!this.Criteria.GetReference().Equals(""))
                {
                    localstring = localstring + "<RefNumberFilter><MatchCriterion>StartsWith</MatchCriterion><RefNumber>" + QbXmlParser.EscapeXml(this.Criteria.GetReference()) + "</RefNumber></RefNumberFilter>";
                }
                else if (!this.Criteria.GetTag().Equals(""))
                {
                    localstring = localstring + "<RefNumberFilter><MatchCriterion>EndsWith</MatchCriterion><RefNumber>" + QbXmlParser.EscapeXml(this.Criteria.GetTag()) + "</RefNumber></RefNumberFilter>";
                }
                else if (!this.Criteria.GetCode().Equals("") || !this.Criteria.GetCategory().Equals(""))
                {
                    localstring += "<RefNumberRangeFilter>";

                    if (!this.Criteria.GetCode().Equals(""))
                    {
                        localstring = localstring + "<FromRefNumber>" + QbXmlParser.EscapeXml(this.Criteria.GetCode()) + "</FromRefNumber>";
                    }

                    if (!this.Criteria.GetCategory().Equals(""))
                    {
                        localstring = localstring + "<ToRefNumber>" + QbXmlParser.EscapeXml(this.Criteria.GetCategory()) + "</ToRefNumber>";
                    }
                    localstring += "</RefNumberRangeFilter>";
                }


                // PaidStatus applies to invoices, bills and charges only. Status 2 gives PaidOnly
                // and 3 gives NotPaidOnly, and any other status adds nothing.
                if ((QueryType == 4 || QueryType == 3 || QueryType == 42))
                {
                    if (this.Criteria.GetPaidStatus() == 2)
                    {
                        localstring += "<PaidStatus>PaidOnly</PaidStatus>";
                    }
                    if (this.Criteria.GetPaidStatus() == 3)
                    {
                        localstring += "<PaidStatus>NotPaidOnly</PaidStatus>";
                    }
                }

                if ((this.QueryType != 42) && !base.HasSessionTickets() && this.GetIncludeLineItems())
                {
                    localstring += "<IncludeLineItems>true</IncludeLineItems>";
                }

                if (!this.GetIncludeLineItems() && (this.QueryType == 100))
                {
                    if (this.customTypeName.Equals("BuildAssembly"))
                    {
                        localstring = localstring + "<IncludeComponentLineItems>" + ((this.GetIncludeComponentLineItems()) ? "true" : "false") + "</IncludeComponentLineItems>";
                    }
                }
                // TransactionDetailLevelFilter is written verbatim only for custom type 100 named
                // Transaction, and only when StringUtil.dC returns false for the configured value.
                if ((!StringUtil.dC(this.transactionDetailLevelFilter)) && (this.QueryType == 100))
                {
                    if (this.customTypeName.Equals("Transaction"))
                    {
                        localstring = localstring + "<TransactionDetailLevelFilter>" + this.transactionDetailLevelFilter + "</TransactionDetailLevelFilter>";
                    }
                }
                if (this.ShouldIncludeLinkedTxns())
                {
                    localstring += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
                }
            }
            return localstring;
        }

        /// <summary>
        /// Parses a reply into Results and the iterator fields. The nested parser returns a status
        /// code. Codes above 1 become a RequestException, which is thrown unless the base ignores
        /// that code, in which case the base is notified instead. Records are then copied out, and
        /// the lists are read by index.
        /// </summary>
        private void ParseResponse(string localstring)
        {
            SearchResponseParser parser = new SearchResponseParser();

            parser.SetHasSessionTickets(base.HasSessionTickets());
            // ignoreQboeWarnings comes from the base class; with session tickets, it makes the
            // parser treat status 530 as success.
            parser.UseSignonMessages = ignoreQboeWarnings;

            parser.SetRootElementName(this.GetRootElementName());


            int k = parser.ParseSearchResponse(localstring, this.GetResultElementName());

            if (k > 1)
            {
                RequestException localHA;

                // CreateException may return null or an error code of 0; in those cases nothing is
                // thrown or reported and parsing continues as if the status were clean.
                localHA = base.CreateException(k, parser.StatusMessage, 4);

                if (localHA != null && localHA.GetErrorCode() != 0)
                {
                    if (!base.IsWarningIgnored(k))
                    {
                        throw localHA;
                    }
                    else
                    {
                        base.NotifyStatus(k, localHA.GetErrorMessage());
                    }
                }
            }

            // When the parser stopped at a non-zero status it read no records, so Results ends up
            // empty even when the warning was ignored.
            Results = new ItemList();

            // The record buffer list sets the count. Each record pairs with the ID and name at the
            // same position, and an empty string fills in when those lists are shorter, which
            // keeps every triple aligned with its record XML.
            for (int i = 0; i < parser.ResultBuffers.v(); i++)
            {
                string fieldName;

                if (i < parser.NameValues.v())
                {
                    fieldName = (string)parser.NameValues.q(i);
                }
                else
                {
                    fieldName = "";
                }

                string fieldValue;

                if (i < parser.ValueList.v())
                {
                    fieldValue = (string)parser.ValueList.q(i);
                }
                else
                {
                    fieldValue = "";
                }

                this.Results.Y(new StringTriple(fieldName, fieldValue, (string)parser.ResultBuffers.q(i)));

            }

            // The iterator ID, remaining count and returned count are always overwritten, so a
            // reply without these attributes resets them to empty or zero.
            this.SetIteratorId(parser.IteratorIdResponse);
            this.SetRemainingCount(parser.RemainingIteratorCount);
            this.resultCount = parser.ReturnedCount;
        }

        /// <summary>
        /// Gets or sets search options by name. Each branch checks the name with i(). When m() is
        /// false it stores the value from d(), n() or W(); when m() is true it returns the current
        /// value as text, with bools as True or False. Setters and ParseResponse return an empty
        /// string, and unknown names go to the base class.
        /// </summary>
        protected internal override string ReadSpecialField(ConnectionOptions localkly)
        {
            // ParseResponse parses the supplied text into Results but, unlike SetResponseXml, does
            // not store it as responseXml.
            if (localkly.i("ParseResponse"))
            {
                this.ParseResponse(localkly.d());
            }
            else if (localkly.i("SearchAggregate"))
            {
                // SearchAggregate returns the built request without sending it. It still clears
                // the iterator state and can throw the same validation errors as Execute.
                if (localkly.m())
                {
                    return BuildQueryXml();
                }
            }
            else if (localkly.i("RefNumberCaseSensitive"))
            {
                if (!localkly.m())
                {
                    this.refNumberCaseSensitive = localkly.n();
                }
                else
                {
                    return string.Concat((object)this.refNumberCaseSensitive);
                }
            }
            else if (localkly.i("EntityID"))
            {
                if (!localkly.m())
                {
                    this.Criteria.SetCredit(localkly.d());
                }
                else
                {
                    return this.Criteria.GetCredit();
                }
            }
            else if (localkly.i("IterateResults"))
            {
                if (!localkly.m())
                {
                    this.iterateResults = localkly.n();
                }
                else
                {
                    return string.Concat((object)this.iterateResults);
                }
            }
            else if (localkly.i("IteratorId"))
            {
                if (!localkly.m())
                {
                    this.SetIteratorId(localkly.d());
                }
                else
                {
                    return this.GetMessageFooter();
                }
            }
            else if (localkly.i("FindWithChildren"))
            {
                if (!localkly.m())
                {
                    this.findWithChildren = localkly.n();
                }
                else
                {
                    return string.Concat((object)this.findWithChildren);
                }
            }
            else if (localkly.i("DeletionType"))
            {
                // Options that write into Criteria first create it if it is null, so they work
                // even after Criteria has been set to null externally.
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetSequence(localkly.d());
                }
                else
                {
                    return this.Criteria.GetSequence();
                }
            }
            else if (localkly.i("Date"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetTimeStamp(localkly.d());
                }
                else
                {
                    return this.Criteria.GetTimeStamp();
                }
            }
            else if (localkly.i("CurrencyId"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetNumber(localkly.d());
                }
                else
                {
                    return this.Criteria.GetNumber();
                }
            }
            else if (localkly.i("CurrencyName"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetIdentifier(localkly.d());
                }
                else
                {
                    return this.Criteria.GetIdentifier();
                }
            }
            else if (localkly.i("RetrieveNamesOnly"))
            {
                if (!localkly.m())
                {
                    this.namesOnly = localkly.n();
                }
                else
                {
                    return string.Concat((object)this.namesOnly);
                }
            }
            else if (localkly.i("IncludeComponentLineItems"))
            {
                if (!localkly.m())
                {
                    this.includeComponentLineItems = localkly.n();
                }
                else
                {
                    return string.Concat((object)this.includeComponentLineItems);
                }
            }
            else if (localkly.i("TxnDateRangeFilterName"))
            {
                if (!localkly.m())
                {
                    this.txnDateRangeFilterName = localkly.d();
                }
                else
                {
                    return this.txnDateRangeFilterName;
                }
            }
            else if (localkly.i("ModifiedDateRangeFilterName"))
            {
                if (!localkly.m())
                {
                    this.modifiedDateRangeFilterName = localkly.d();
                }
                else
                {
                    return this.modifiedDateRangeFilterName;
                }
            }
            else if (localkly.i("TransactionDateStart"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetMemoRaw(localkly.d());
                }
                else
                {
                    return this.Criteria.GetMemo();
                }
            }
            else if (localkly.i("TransactionDateEnd"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetCommentRaw(localkly.d());
                }
                else
                {
                    return this.Criteria.GetComment();
                }
            }
            else if (localkly.i("IncludeRetElements"))
            {
                if (!localkly.m())
                {
                    this.includeRetElements = localkly.d();
                }
                else
                {
                    return this.includeRetElements;
                }
            }
            else if (localkly.i("TotalBalance"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetOpenBalance(localkly.d());
                }
                else
                {
                    return this.Criteria.GetOpenBalance();
                }
            }
            else if (localkly.i("RawSearchCriteriaXML"))
            {
                if (!localkly.m())
                {
                    this.rawSearchCriteriaXml = localkly.d();
                }
                else
                {
                    return this.rawSearchCriteriaXml;
                }
            }

            else if (localkly.i("StopIterator"))
            {
                if (!localkly.m())
                {
                    this.stopIterator = localkly.n();
                }
                else
                {
                    return string.Concat((object)this.stopIterator);
                }
            }
            else if (localkly.i("FullRequest"))
            {
                if (!localkly.m())
                {
                    this.fullRequest = localkly.n();
                }
                else
                {
                    return string.Concat((object)this.fullRequest);
                }
            }
            else if (localkly.i("MetaDataType"))
            {
                if (!localkly.m())
                {
                    this.metaDataType = localkly.W();
                }
                else
                {
                    return string.Concat((object)this.metaDataType);
                }
            }
            else if (localkly.i("ResultCount"))
            {
                // ResultCount can only be read; setting it is silently ignored, and it reports the
                // retCount of the last parsed reply.
                if (!localkly.m())
                {
                    //this.ResultCount is read only
                }
                else
                {
                    return string.Concat((object)this.resultCount);
                }
            }
            else if (localkly.i("TransactionDetailLevelFilter"))
            {
                if (!localkly.m())
                {
                    this.transactionDetailLevelFilter = localkly.d();
                }
                else
                {
                    return this.transactionDetailLevelFilter;
                }
            }
            else if (localkly.i("AccountFilter"))
            {
                if (!localkly.m())
                {
                    this.accountFilterName = localkly.d();
                }
                else
                {
                    return this.accountFilterName;
                }
            }

            else if (localkly.i("ClassName"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetPrimaryContact(localkly.d());
                }
                else
                {
                    return this.Criteria.GetPrimaryContact();
                }
            }
            else if (localkly.i("ClassId"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetSecondaryContact(localkly.d());
                }
                else
                {
                    return this.Criteria.GetSecondaryContact();
                }
            }
            else if (localkly.i("ClassFilter"))
            {
                if (!localkly.m())
                {
                    this.classFilterName = localkly.d();
                }
                else
                {
                    return this.classFilterName;
                }
            }

            else if (localkly.i("EntityFilter"))
            {
                if (!localkly.m())
                {
                    this.entityFilterName = localkly.d();
                }
                else
                {
                    return this.entityFilterName;
                }
            }

            else if (localkly.i("ItemName"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetPrimaryEmail(localkly.d());
                }
                else
                {
                    return this.Criteria.GetPrimaryEmail();
                }
            }
            else if (localkly.i("ItemId"))
            {
                if (this.Criteria == null)
                {
                    this.Criteria = new ListRecord();
                }

                if (!localkly.m())
                {
                    this.Criteria.SetSecondaryEmail(localkly.d());
                }
                else
                {
                    return this.Criteria.GetSecondaryEmail();
                }
            }
            else if (localkly.i("ItemFilter"))
            {
                if (!localkly.m())
                {
                    this.itemFilterName = localkly.d();
                }
                else
                {
                    return this.itemFilterName;
                }
            }

            else
            {
                return base.ReadSpecialField(localkly);
            }
            return "";
        }

        /// <summary>
        /// Continues or stops the iterator opened by an earlier query. It requires Criteria, a
        /// persistent connection when sending, a positive remaining count, version 5.0 or QbPos,
        /// IterateResults on, a set QueryType and a type that supports iterators, and it throws in
        /// that order.
        /// </summary>
        public void FetchNextIterator()
        {
            string localstring;

            if (Criteria == null)
            {
                throw new RequestException(201, "You must set the SearchCriteria.");
            }
            // In send mode it needs a non-empty wb() from the base manager or a non-empty url;
            // build-only mode skips this check.
            if (requestMode == 0 && base.Manager.wb().Equals("") && url.Equals(""))
            {
                throw new RequestException(999, "You must open a persistant connection before calling this method.");
            }


            if (GetRemainingCount() <= 0)
            {
                throw new RequestException(201, "No results left to retrieve.");
            }

            if (!CheckVersion("5.0") && !base.IsQbPos())
            {
                throw new RequestException(752, "QBXMLVersion must be at least 5.0 to use this feature.");
            }

            if (!this.iterateResults)
            {
                throw new RequestException(201, "You must set the IterateResults configuration setting to True to use this feature.");
            }

            if (QueryType == 0)
            {
                throw new RequestException(201, "QueryType must be specified prior to search.");
            }

            // These types (2, 19, 22 to 36, 38) match those that ShouldStartIterator never starts,
            // so no continuation is sent for a type that could not have opened an iterator.
            if ((this.QueryType == 2) ||
      (this.QueryType == 19) ||
      (this.QueryType == 38) ||
      ((this.QueryType >= 22) && (this.QueryType <= 36)))
            {
                throw new RequestException(201, "This QueryType does not support Iterator Queries.");
            }

            localstring = this.fullRequest ? base.CreateRequestMessage(3) : "";
            localstring = localstring + "<" + GetRequestElementName();
            // The stopIterator option chooses between Stop and Continue. Either way the stored
            // iterator ID is sent and MaxReturned is always written, even when it is 0.
            if (stopIterator)
            {
                localstring += " iterator=\"Stop\" iteratorID=\"";
            }
            else
            {
                localstring += " iterator=\"Continue\" iteratorID=\"";
            }

            localstring = localstring + GetMessageFooter() + "\">";
            localstring = localstring + "<MaxReturned>" + GetMaxReturned() + "</MaxReturned>";

            // The continuation repeats only the line item, linked transaction, IncludeRetElement
            // and OwnerID elements. The original filters are not resent, since the server keeps
            // them with the iterator.
            if (IsTransactionQuery())
            {
                if ((this.QueryType != 42) && !base.HasSessionTickets() && this.GetIncludeLineItems())
                {
                    localstring += "<IncludeLineItems>true</IncludeLineItems>";
                }
                if (ShouldIncludeLinkedTxns())
                {
                    localstring += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
                }
            }

            localstring += BuildIncludeRetElementsXml();

            // OwnerID follows the same type and item exclusions as BuildQueryXml but is not gated
            // on version 2.0 here.
            if (!base.HasSessionTickets() && !GetNamesOnly())
            {
                if (QueryType != 15 &&
                  QueryType != 100 &&
                  QueryType != 101 &&
                  QueryType != 22 &&
                  QueryType != 23 &&
                  QueryType != 24 &&
                  QueryType != 25 &&
                  QueryType != 26 &&
                  QueryType != 27 &&
                  QueryType != 28 &&
                  QueryType != 29 &&
                  QueryType != 30 &&
                  QueryType != 31 &&
                  QueryType != 34 &&
                  QueryType != 38 &&
                  QueryType != 32 &&
                  QueryType != 33 &&
                  QueryType != 35 &&
                  QueryType != 36 &&
                  QueryType != 43 &&
                  CreateRequestXml().GetItemType() != 13)
                {
                    localstring += "<OwnerID>0</OwnerID>";
                }
            }

            localstring = localstring + "</" + GetRequestElementName() + ">";
            localstring += this.fullRequest ? base.GetMessageFooter() : "";

            requestXml = localstring;

            // Build-only mode stops after storing the request, so the remaining count and iterator
            // ID stay as they were and the same continuation can be rebuilt.
            if (requestMode == 1)
            {
                return;
            }


            localstring = this.SendRequest(localstring);
            this.NotifyTicket("Parsing XML Response.");
            // Parsing replaces the iterator ID and remaining count, so each successful call moves
            // the iterator forward, and a reply with no remaining count blocks further calls.
            this.ParseResponse(localstring);
            this.responseXml = localstring;
            return;
        }

        /// <summary>
        /// Builds an optional reference element; when both the ID and the name are empty it returns
        /// an empty string instead of throwing.
        /// </summary>
        internal string BuildReferenceXml(string obj, string sID, string FullName)
        {
            string localstring = BuildOptionalReferenceXml(obj, sID, FullName, false);
            return localstring;
        }

        /// <summary>
        /// Writes the obj element with an escaped ListID and FullName child for each value given,
        /// and both when both are given. When both are empty it returns an empty string, or throws
        /// 201 naming obj when throwerror is true.
        /// </summary>
        internal string BuildOptionalReferenceXml(string obj, string sID, string FullName, bool throwerror)
        {
            string localstring = "";

            if (sID.Length > 0 || FullName.Length > 0)
            {
                sID = QbXmlParser.EscapeXml(sID);
                FullName = QbXmlParser.EscapeXml(FullName);

                localstring = localstring + "<" + obj + ">";

                if (sID.Length > 0)
                {
                    localstring = localstring + "<ListID>" + sID + "</ListID>";
                }

                if (FullName.Length > 0)
                {
                    localstring = localstring + "<FullName>" + FullName + "</FullName>";
                }

                localstring = localstring + "</" + obj + ">";
            }
            else
            {
                if (throwerror)
                {
                    throw new RequestException(201, obj + " must be specified for this transaction.");
                }
            }

            return localstring;
        }

        /// <summary>
        /// Builds the bodies of the special query types. BillToPay needs a payee and
        /// ItemAssembliesCanBuild needs an assembly and a date. ListDeleted and TxnDeleted need a
        /// deletion type list. Any other type reaches here with an empty body.
        /// </summary>
        internal string BuildDeletedFilterXml()
        {
            string localstring = "";

            switch (QueryType)
            {
                case 32:
                    localstring += BuildOptionalReferenceXml("PayeeEntityRef", Criteria.GetCredit(), Criteria.GetDebit(), true);
                    localstring += BuildReferenceXml("APAccountRef", Criteria.GetMobile(), Criteria.GetPhone());
                    // DueDate is always written for BillToPay, even when the date value is empty,
                    // and the AP account reference is optional.
                    localstring = localstring + "<DueDate>" + Criteria.GetTimeStamp() + "</DueDate>";
                    break;
                case 33:
                    localstring += BuildOptionalReferenceXml("ItemInventoryAssemblyRef", Criteria.GetCredit(), Criteria.GetDebit(), true);

                    if (Criteria.GetTimeStamp().Length == 0)
                    {
                        throw new RequestException(201, "Date is required for ItemAssembliesCanBuild queries.");
                    }

                    localstring = localstring + "<TxnDate>" + Criteria.GetTimeStamp() + "</TxnDate>";
                    break;
                case 34:
                case 38:
                    if (Criteria.GetSequence().Length == 0)
                    {
                        if (QueryType == 34)
                        {
                            throw new RequestException(201, "DeletionType is required for ListDeleted queries.");
                        }
                        throw new RequestException(201, "DeletionType is required for TxnDeleted queries.");
                    }

                    // Each entry that StringUtil.z returns for the sequence and a comma becomes
                    // one ListDelType or TxnDelType element, written as is. For example, two
                    // entries give two elements in the same order.
                    string[] strings = StringUtil.z(Criteria.GetSequence(), ",");

                    for (int i = 0; i < strings.Length; i++)
                    {
                        if (QueryType == 34)
                        {
                            localstring = localstring + "<ListDelType>" + strings[i] + "</ListDelType>";
                        }
                        else
                        {
                            localstring = localstring + "<TxnDelType>" + strings[i] + "</TxnDelType>";
                        }
                    }

                    // When either bound is set, both FromDeletedDate and ToDeletedDate are
                    // written, so an unset bound produces an empty element.
                    if (Criteria.GetMemo().Length > 0 || Criteria.GetComment().Length > 0)
                    {
                        localstring += "<DeletedDateRangeFilter>";

                        localstring = localstring + "<FromDeletedDate>" + Criteria.GetMemo() + "</FromDeletedDate>";
                        localstring = localstring + "<ToDeletedDate>" + Criteria.GetComment() + "</ToDeletedDate>";

                        localstring += "</DeletedDateRangeFilter>";
                    }
                    break;
            }

            return localstring;
        }

        /// <summary>
        /// Writes the configured return elements. It needs 4.0 or later, names-only mode off, a
        /// non-empty list and a type that supports them. ListID is appended when no entry matches
        /// it, so for example "Name,TxnID" yields Name, TxnID and then ListID. The parser needs the
        /// ID to build each result.
        /// </summary>
        internal string BuildIncludeRetElementsXml()
        {
            string localstring = "";

            if (CheckVersion("4.0") && !GetNamesOnly() && includeRetElements.Length > 0 && SupportsIncludeRetElements())
            {
                string[] stringreturn = StringUtil.z(this.includeRetElements, ",");

                if (stringreturn != null)
                {
                    bool includedid = false;
                    for (int i = 0; i < stringreturn.Length; i++)
                    {
                        // An entry counts as ListID when v compares it to "ListID" with result 0;
                        // other entries are written as given, without escaping.
                        if (v(stringreturn[i], "ListID") == 0)
                        {
                            includedid = true;
                        }

                        localstring = localstring + "<IncludeRetElement>" + stringreturn[i] + "</IncludeRetElement>";
                    }

                    if (!includedid)
                    {
                        localstring += "<IncludeRetElement>ListID</IncludeRetElement>";
                    }
                }
            }

            return localstring;
        }

        /// <summary>
        /// IncludeLinkedTxns is sent only when the option is on and the type is one of the listed
        /// transaction types. Sales receipts, journal entries, deposits and inventory adjustments,
        /// for example, never get it.
        /// </summary>
        internal bool ShouldIncludeLinkedTxns()
        {
            if (this.includeLinkedTxns)
            {
                switch (this.QueryType)
                {
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 13:
                    case 14:
                    case 39:
                    case 42:
                    case 100:
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Streams one query reply through XmlReaderHelper callbacks. It copies each target
        /// record's XML into ResultBuffers, its TxnID or ListID text into NameValues and its name
        /// text into ValueList, and it reads the iterator attributes. ParseSearchResponse must run
        /// first, since it sets the target element and the initial state.
        /// </summary>
        internal sealed class SearchResponseParser : XmlHandlerBase
        {
            public string StatusMessage;
            string responseText;
            string targetElement;
            string rootElementName;
            /// <summary>
            /// The record state runs searchingForRecord, then inRecord once a target element opens,
            /// then back to searchingForRecord when it closes; awaitingId, captureId, awaitingName,
            /// captureName and pendingFullName track the ID and name capture inside the current
            /// record.
            /// </summary>
            bool searchingForRecord;
            bool inRecord;
            bool awaitingId;
            bool captureId;
            XmlRecordWriter recordWriter;
            XmlReaderHelper reader;
            bool captureName;
            bool awaitingName;
            bool pendingFullName;
            /// <summary>
            /// Set during parsing when a record closes without its ID text, and thrown by
            /// ParseSearchResponse once the reader has finished.
            /// </summary>
            AccountingException pendingError;

            public void SetHasSessionTickets(bool aa)
            {
                hasSessionTickets = aa;
            }

            public void SetRootElementName(string aa)
            {
                rootElementName = aa;
            }

            public bool UseSignonMessages = false;
            public ItemList ResultBuffers = new ItemList();
            public ItemList NameValues = new ItemList();
            public ItemList ValueList = new ItemList();
            private bool hasSessionTickets = false;
            /// <summary>
            /// Nesting depth of the element being opened. The iterator attributes are read when
            /// depth reaches 3, the level of the query response element inside the qbXML message
            /// wrapper.
            /// </summary>
            private int depth = 0;
            public string IteratorIdResponse = "";
            public int ReturnedCount = 0;
            public int RemainingIteratorCount = 0;
            private ItemList elementStack = new ItemList();
            /// <summary>
            /// The ASCII codes of '&lt;', '&gt;' and '/', written as single bytes to rebuild each
            /// record's tags in recordWriter.
            /// </summary>
            private byte openBracket = 60;
            private byte closeBracket = 62;
            private byte slash = 47;

            public SearchResponseParser()
            {
            }

            /// <summary>
            /// Returns true for an exact name match. The pattern Item*Ret matches any name
            /// beginning with Item and ending with Ret, such as ItemServiceRet. A SalesRepRet
            /// target also matches SalesRepEntityRef elements.
            /// </summary>
            public bool IsTargetElement(string aa)
            {
                if (targetElement.Equals(aa))
                {
                    return true;
                }
                else if (targetElement.Equals("Item*Ret"))
                {
                    return aa.StartsWith("Item") && aa.EndsWith("Ret");
                }
                else if (targetElement.Equals("SalesRepRet"))
                {
                    return aa.Equals("SalesRepEntityRef");
                }
                return false;
            }

            /// <summary>
            /// Opens an element. It reads the iterator attributes at depth 3, starts a new record
            /// buffer when a target element opens, and inside a record decides whether the next
            /// text is the ID or the name before writing the opening tag. The element name always
            /// goes on elementStack last.
            /// </summary>
            public void HandleStartElement(string aa, string ab, string ac, bool ad)
            {
                depth++;
                if (depth == 3)
                {
                    // Each attribute is read separately, and any exception, including a
                    // non-numeric count from int.Parse, leaves that value empty or 0 instead of
                    // failing the parse.
                    try
                    {
                        IteratorIdResponse = reader.z("iteratorID");
                    }
                    catch (System.Exception)
                    {
                        IteratorIdResponse = "";
                    }

                    try
                    {
                        string t2 = reader.z("retCount");
                        ReturnedCount = t2.Length == 0 ? 0 : int.Parse(t2);
                    }
                    catch (System.Exception)
                    {
                        ReturnedCount = 0;
                    }

                    try
                    {
                        string t2 = reader.z("iteratorRemainingCount");
                        RemainingIteratorCount = t2.Length == 0 ? 0 : int.Parse(t2);
                    }
                    catch (System.Exception)
                    {
                        RemainingIteratorCount = 0;
                    }
                }

                if (searchingForRecord)
                {
                    if (this.IsTargetElement(ab))
                    {
                        recordWriter = new XmlRecordWriter();

                        searchingForRecord = false;
                        inRecord = true;
                        // A new record waits for its first TxnID or ListID and its first naming
                        // element; the capture flags start off so text before those elements is
                        // not stored.
                        awaitingId = true;
                        captureId = false;

                        awaitingName = true;
                        captureName = false;
                        pendingFullName = false;


                        recordWriter.K(new byte[] { openBracket });
                        recordWriter.h(StringUtil.dB(ab));
                        recordWriter.f(closeBracket);
                    }
                }
                else if (inRecord)
                {
                    if (awaitingId)
                    {
                        // Only the first TxnID or ListID in a record is captured. A TxnID turns
                        // name capture off, since transaction records store no name.
                        if (ab != null && (ab.Equals("TxnID") || ab.Equals("ListID")))
                        {
                            awaitingId = false;
                            captureId = true;

                            if (ab.Equals("TxnID"))
                            {
                                awaitingName = false;
                            }
                        }
                    }

                    // When the element right after a captured Name is FullName, the last ValueList
                    // entry is passed to K with an empty string and capture switches to FullName,
                    // so FullName takes the place of Name.
                    if (pendingFullName)
                    {
                        pendingFullName = false;
                        if (ab != null && ab.Equals("FullName"))
                        {
                            captureName = true;
                            ValueList.K("", ValueList.v() - 1);
                        }
                    }

                    if (awaitingName)
                    {
                        // A Name or FullName only counts when the enclosing element on
                        // elementStack is the target record itself, so names inside nested
                        // references are ignored.
                        if (ab != null && (ab.Equals("FullName") || ab.Equals("Name")))
                        {
                            string ah = (string)elementStack.v(elementStack.v() - 1);
                            if (IsTargetElement(ah))
                            {
                                awaitingName = false;
                                captureName = true;
                                if (ab.Equals("Name"))
                                {
                                    pendingFullName = true;
                                }
                            }
                        }
                    }


                    recordWriter.f(openBracket);
                    recordWriter.h(StringUtil.dB(ab));
                    recordWriter.f(closeBracket);
                }

                elementStack.Add(ab);
            }

            /// <summary>
            /// Inside a record every text piece goes to recordWriter. The captured ID adds one
            /// entry to NameValues and an empty entry to ValueList, which keeps the two lists the
            /// same length. Name text is then appended to the last ValueList entry in its
            /// StringUtil.v(9, ...) form.
            /// </summary>
            public void HandleCharacters(string aa)
            {
                if (inRecord)
                {
                    recordWriter.x(aa);
                }

                if (captureId)
                {
                    NameValues.Add(aa);
                    ValueList.Add("");
                    captureId = false;
                }

                if (captureName)
                {
                    int lx = ValueList.v() - 1;
                    if (lx >= 0)
                    {
                        string t2 = (string)ValueList.q(lx);
                        t2 += StringUtil.v(9, aa);
                        ValueList.K(t2, lx);
                    }
                    else
                    {
                        ValueList.Y(StringUtil.v(9, aa));
                    }
                }
            }

            public void HandleIgnorableWhitespace(string aa)
            {
            }

            /// <summary>
            /// Writes the closing tag while inside a record. Closing the target element finishes
            /// the record; closing a Name or FullName stops name capture. The element is then
            /// removed from elementStack and the depth decreases.
            /// </summary>
            public void HandleEndElement(string aa, string ab, string ac, bool ad)
            {
                if (inRecord)
                {
                    recordWriter.f(openBracket);
                    recordWriter.f(slash);
                    recordWriter.h(StringUtil.dB(ab));
                    recordWriter.f(closeBracket);

                    if (IsTargetElement(ab))
                    {
                        // captureId still set means an ID element opened but no text followed;
                        // this is recorded as error 901 and thrown after the reader finishes.
                        if (captureId)
                        {
                            pendingError = new RequestException(901, "Internal Error: Failed to find ID.");
                        }

                        // The finished record's bytes from recordWriter become one ResultBuffers
                        // entry, and the parser goes back to looking for the next target element.
                        ResultBuffers.Add(recordWriter.E());
                        searchingForRecord = true;
                        inRecord = false;
                    }
                    else
                    {
                        if (captureName && ab != null && (ab.Equals("Name") || ab.Equals("FullName")))
                        {
                            captureName = false;
                        }
                    }
                }

                elementStack.u(elementStack.v() - 1);
                depth--;
            }

            public void HandleComment(string aa)
            {
            }

            public void HandleError(int aa, string ab)
            {
            }

            public void HandleDocType(string aa, string[] ab)
            {
            }

            public void HandleEvdeFen(string aa)
            {
            }

            public void HandleEntity(string aa)
            {
            }

            public void HandleEndPrefixMapping(string aa)
            {
            }

            public void HandleProcessingInstruction(string aa, string ab)
            {
            }

            public void HandleStartPrefixMapping(string aa, string ab)
            {
            }

            /// <summary>
            /// Turns a failed IndexOf result of -1 into an exception, which ParseSearchResponse
            /// catches and reports as error 901.
            /// </summary>
            public int CheckIndex(int aa)
            {

                if (aa == -1)
                {
                    throw new System.Exception("Failure to parse string.");
                }

                return aa;
            }

            /// <summary>
            /// Decides whether the status attributes must be read. It returns false only when the
            /// text begins directly with a record element. For example, a header starting with
            /// "&lt;InvoiceRet&gt;" for target InvoiceRet needs no check, while one starting with
            /// "&lt;?xml" does.
            /// </summary>
            private bool NeedsStatusCheck(string ae)
            {
                if (targetElement.Contains("*"))
                {
                    int qyx = ae.IndexOf("<");
                    if (qyx != -1)
                    {
                        int lo = ae.IndexOf(">", qyx);
                        if (lo != -1)
                        {
                            string w = StringUtil.g(ae, qyx + 1, lo);
                            return !IsTargetElement(w);
                        }
                    }
                }
                else
                {
                    return !ae.StartsWith("<" + targetElement);
                }

                return true;
            }

            /// <summary>
            /// Finds the statusCode attribute after the Where element; 12 and 15 are the lengths of
            /// the statusCode=" and statusMessage=" prefixes. A non-zero code is parsed as an int,
            /// and the first statusMessage in the text is unescaped into StatusMessage. A missing
            /// marker throws through CheckIndex.
            /// </summary>
            private int ReadStatusCode(string text, string Where)
            {
                int Return = 0;
                string Z;
                int indexStatus = CheckIndex(text.IndexOf(Where));
                int statusCodeStart = CheckIndex(text.IndexOf("statusCode=\"", indexStatus)) + 12;
                int statusCodeEnd = CheckIndex(text.IndexOf("\"", statusCodeStart));
                Z = StringUtil.g(text, statusCodeStart, statusCodeEnd);

                if (!Z.Equals("0"))
                {
                    Return = int.Parse(Z);

                    int statusMessageStart = CheckIndex(text.IndexOf("statusMessage=\"")) + 15;
                    int statusMessageEnd = CheckIndex(text.IndexOf("\"", statusMessageStart));
                    StatusMessage = QbXmlParser.UnescapeXml(StringUtil.g(text, statusMessageStart, statusMessageEnd));
                }

                return Return;
            }

            /// <summary>
            /// Checks the status in the first 1000 characters of the reply, the sign-on status
            /// first when session tickets are in use and then the root element's message status.
            /// Any failure there becomes error 901. Records are streamed only when the status ends
            /// as 0, and the status is returned for the caller to judge.
            /// </summary>
            public int ParseSearchResponse(string t2, string ab)
            {
                int t1 = 0;

                try
                {
                    responseText = t2;
                    targetElement = ab;
                    searchingForRecord = true;
                    inRecord = false;
                    depth = 0;
                    IteratorIdResponse = "";
                    ReturnedCount = 0;
                    RemainingIteratorCount = 0;

                    string header;

                    if (t2.Length > 1000)
                    {
                        header = StringUtil.g(t2, 0, 1000);
                    }
                    else
                    {
                        header = t2;
                    }

                    if (this.NeedsStatusCheck(header))
                    {

                        //'handle signon error
                        if (hasSessionTickets)
                        {
                            t1 = ReadStatusCode(header, "SignonMsgsRs");
                        }

                        if (t1 == 0)
                        {
                            t1 = ReadStatusCode(header, rootElementName + "MsgsRs");
                        }
                    }

                }
                catch (System.Exception)
                {
                    throw new RequestException(901, "XML Parser Error in Search.", "");
                }


                // With session tickets and UseSignonMessages on, sign-on status 530 is turned into
                // 0, so the records are still parsed.
                if (t1 == 530)
                {
                    if (hasSessionTickets)
                    {
                        if (UseSignonMessages)
                        {
                            t1 = 0;
                        }
                    }
                }
                if (t1 == 0)
                {
                    // The earlier error is cleared and a new XmlReaderHelper is created with this
                    // parser as its handler and given the whole reply. An error recorded by the
                    // callbacks is thrown only after that run, so every record before it has
                    // already been collected.
                    pendingError = null;

                    reader = new XmlReaderHelper(this, new object());

                    reader.Sy(false);
                    reader.Se(true);
                    reader.SI(t2);

                    //Process Error
                    if (pendingError != null)
                    {
                        throw pendingError;
                    }
                }

                return t1;
            }
        }
    }
}
