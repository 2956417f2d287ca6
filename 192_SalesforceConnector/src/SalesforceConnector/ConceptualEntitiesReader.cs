/*
 * Lists record types and reports as extra view-type tables, one metadata row per entity. Execute
 * checks the query context and the connection's options, then runs one paged query per enabled
 * kind through RunQuery. Rows come back to WriteEntityRow as listener callbacks. The queryKind set
 * before each query tells that method which columns a row carries, and the first row of each page
 * supplies the locator for the next page.
 */
namespace SalesforceConnector {
    internal partial class ConceptualEntitiesReader : SalesforceDataLoader, IOperation, IBulkResultListener {
        /// <summary>
        /// Set by RunQuery before any row arrives, so that WriteEntityRow maps report and
        /// record-type rows differently.
        /// </summary>
        private ConceptualEntitiesReader.QueryKind queryKind;
        /// <summary>
        /// Locator for the next result page; while it is null or empty, RunQuery issues the initial
        /// select, and once a page leaves it empty the loop ends.
        /// </summary>
        private string nextPageLocator;

        public void Execute(IStatementContext context) {
            if (!QueryMetadata.Af(context)) {
                return;
            }
            connectionInfo = (ConnectionHandle)context.DZ("connection");
            bool includeReports = ReportHelper.ShouldIncludeReports((ConnectionHandle)connectionInfo);
            bool includeRecordTypes = DataUtils.Ar(connectionInfo.wP("ExposeConceptualEntities"), false);
            // With neither option on, nothing is initialized or queried and no rows are produced.
            if (!includeReports && !includeRecordTypes) {
                return;
            }
            Initialize(context);
            if (includeRecordTypes) {
                RunQuery(QueryKind.RecordType, "SELECT Id, Name, DeveloperName, SObjectType FROM RecordType");
            }
            if (includeReports) {
                RunQuery(QueryKind.Report, "SELECT Id,Name,Description,Format FROM Report WHERE IsDeleted = false");
            }
        }

        /// <summary>
        /// The first pass sends the select query. Later passes send the captured locator to a
        /// query-more command, until a page leaves nextPageLocator empty.
        /// </summary>
        private void RunQuery(QueryKind kind, string query) {
            locatorCaptured = false;
            queryKind = kind;
            nextPageLocator = null;
            this.requestSettings.FZ("query", query);
            this.requestSettings.FZ("pushRowsNextInItem", "true");
            do {
                if (DataUtils.sg(nextPageLocator)) {
                    serviceContext.wS(new SelectQueryOperation(), this.requestSettings, this);
                } else {
                    // Cleared before each follow-up page so that page's first row can capture the
                    // next locator. Without this, the old locator would stay and the same page
                    // would be requested again and again.
                    locatorCaptured = false;
                    this.requestSettings.FZ("querylocator", nextPageLocator);
                    serviceContext.wS(new QueryMoreCommand(), this.requestSettings, this);
                }
            } while (!DataUtils.sg(nextPageLocator));
        }

        public void WriteEntityRow(IResultRow row) {
            serviceContext.Fj("BaseCatalogName", connectionInfo.KZ());
            serviceContext.Fj("BaseSchemaName", connectionInfo.wS());
            serviceContext.Fj("TableType", "VIEW");
            serviceContext.Fj("queryable", "true");
            if (queryKind == QueryKind.Report) {
                string format = row.RP("format");
                // Reports whose format ReportHelper does not recognize are skipped, so xI is never
                // reached for them.
                if (!ReportHelper.IsKnownFormat(format)) {
                    return;
                }
                string reportName = row.RP("name");
                serviceContext.Fj("TableName", "Report_" + DataUtils.sq(reportName));
                serviceContext.Fj("Description", row.RP("description"));
                serviceContext.Fj("SupportGetDeleted", "false");
                serviceContext.Fj("internal", reportName);
                serviceContext.Fj("isReport", "true");
                serviceContext.Fj("other:reportFormat", format);
                serviceContext.Fj("other:reportId", row.RP("id"));
                serviceContext.Fj("other:supportsBulk", "false");
            } else {
                string objectType = row.RP("sobjecttype");
                string developerName = row.RP("developername");
                // For example, SObjectType "Account" with DeveloperName "Partner" gives the table
                // name "Account_Partner", and "internal" keeps "Account".
                serviceContext.Fj("TableName", objectType + "_" + developerName);
                serviceContext.Fj("Description", "This is a conceptual entity representing " + objectType + " records of type " + developerName);
                serviceContext.Fj("internal", objectType);
                serviceContext.Fj(RecordTypeIdKey, row.RP("id"));
                serviceContext.Fj("other:supportsBulk", "true");
            }
            // Only the first row of each page reads rows@next. Later rows on that page leave the
            // captured locator unchanged.
            if (!locatorCaptured) {
                locatorCaptured = true;
                nextPageLocator = row.RP("rows@next");
            }
            serviceContext.xI();
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        /// <summary>
        /// Public key under which each record-type row stores its RecordType Id.
        /// </summary>
        public static readonly string RecordTypeIdKey = "other:recordTypeId";

        /// <summary>
        /// True once the current page's locator has been read; reset before every page request.
        /// </summary>
        private bool locatorCaptured = false;
    }
}
