/*
 * Updates entities over OData, either one entity per request or as a multipart batch. UpdateEntity
 * uses UpdateBatch when query.z() is null or its Q() is not null; otherwise it updates a single
 * entity through x. UpdateBatch reads the rows to update, writes one changeset part per row with
 * method, path, headers, If-Match and body, and records key values or ids for each row. It sends
 * the whole body through BatchCommand and passes the results to Q. Execute runs r(context) before
 * either path.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace App.Connector.Metadata {
internal class UpdateCommand : FeedBase, IOperation {
    
    /// <summary>
    /// Passed to x on the single-entity path.
    /// </summary>
    internal LookupMap<string,ResultColumn> EntityCache = new LookupMap<string,ResultColumn>();
    
    protected internal string BaseUri = "";
    protected internal string ResourceUrl = "";
    /// <summary>
    /// When Ov holds for it, the batch path sets it to PATCH for a version of 3 or above and PUT
    /// otherwise; UpdateHTTPMethod takes precedence on both paths.
    /// </summary>
    protected internal string HttpMethod = "";

    public string GetDefaultString() {                                                         
        string result = "";
        return result;
    }

    public void Execute(ConnectionContext context) {                                                       
        r(context);
        UpdateEntity(context);
    }

    public void UpdateEntity(ConnectionContext context) {                                                      

        TableSource query = (TableSource)context.oC("query");

        if (query.z() == null || query.z().Q() != null) {
            UpdateBatch(context);
            return;
        }

        try {

            if (StringHelper.Ov(cve.CC("UpdateHTTPMethod")) == false) {
                cvb.aI("httpmethod", cve.CC("UpdateHTTPMethod"));
            }
            else
                if (StringHelper.Ov(HttpMethod) == false) {
                cvb.aI("httpmethod", HttpMethod);
            }

            x(context, EntityCache, new RequestBuilder(), ResourceUrl, "", BaseUri, "update", query.z().VD());
        } catch (ConnectorException ex) {
            // Errors whose messages contain one of these not-found or malformed-id fragments
            // become a BatchException; any other ConnectorException is rethrown as it is.
            if (!StringHelper.MB(ex).Contains("Resource not found for the segment") && !StringHelper.MB(ex).Contains("The specified entity does not exist.") && !StringHelper.MB(ex).Contains("Resource could not be discovered.") && !StringHelper.MB(ex).Contains("Id is malformed.")) {
                throw ex;
            }

            throw new BatchException(StringHelper.MB(ex));            
        }
    }

    private void UpdateBatch(ConnectionContext context) {         
        cvb.aI("useidurl", cvd.ToString());

        TableSource query = (TableSource)context.oC("query");

        bool isTestRun = StringHelper.Ov(cve.CC("HTTPTestFile")) == false;

        // With a test file, the boundaries use the fixed text guid so the output is repeatable;
        // otherwise each run gets new GUIDs.
        String batchId =  isTestRun ? "guid" : Guid.NewGuid().ToString();
            
        BatchBodyWriter body = new BatchBodyWriter();
        body.Gq("--batch_" + batchId + "\r\n");

        String changeSetId =  isTestRun ? "guid" : Guid.NewGuid().ToString();

        // The batch holds a single changeset: every row is one part of it, and both boundaries are
        // closed after the loop.
        body.Gq("Content-Type: multipart/mixed; boundary=changeset_" + changeSetId + "\r\n\r\n");
        EntitySetInfo entitySet = ConnectionValidator.X(context, query.X().g(), true);

        string entityName = query.z().Q().Vf().J();

        string entityUrl = entitySet.y();
        string tableHref = entitySet.Va("other:TableHref");
        String host = tableHref.Substring((tableHref.IndexOf("://") + 3));
        if ((host.IndexOf("/") > -1))
            host = host.Substring(0, host.IndexOf("/"));
                
        double version = E();

        String contentType = this.d(entitySet);

        LookupMap<string,EntityProperty> properties = new LookupMap<string,EntityProperty>();
        LookupMap<string,string> keyColumns = new LookupMap<string,string>();
            
        ChangeSetState changeSet = new ChangeSetState();

        // The three collections start empty and are passed to r before the loop reads keyColumns
        // and passes properties and changeSet to e.
        r(entityUrl, context, properties, keyColumns, changeSet);

        DataSource dataSource = cve.HC();
        ResultSet rows = null;
        EntityReader reader = null;

        // Any failure reading the rows or building the reader is rethrown as a DataException with
        // a formatted message.
        try {
            rows = dataSource.F(new TableName(entityName));

            reader = new EntityReader(rows, query.z().Q().VP(), query.z().VP(), query.z().Vf(), (ConnectionProperties)cve);

        } catch (Exception ex) {
            throw new DataException(ErrorFormatter.h(ex));
        }

        BatchRequest batchRequest = new BatchRequest();

        if (StringHelper.Ov(HttpMethod)) {
            HttpMethod = E() >= 3 ? "PATCH" : "PUT";
        }

        // When UpdateHTTPMethod is set, it replaces any earlier choice of method.
        if ((StringHelper.Ov(cve.CC("UpdateHTTPMethod"))) == false) {
            HttpMethod = StringHelper.HX(cve.CC("UpdateHTTPMethod"));
        }

        int etagIndex = -1;

        if (rows.Sa() > 0) {
            int rowIndex = 0;
            while (rows.SS()) {
                    
                // The etag column index is looked up once, on the first row. If-Match is sent only
                // when M is set, and it uses * when Ov holds for the etag.
                if (rowIndex == 0 && rows.Hn("etag") > -1) {
                    etagIndex = rows.Hn("etag");
                }

                String etag = "";

                if (etagIndex > -1) {
                    etag = rows.HY(etagIndex);
                }

                etag = XX(etag);

                AuthParameters rowParams = FeedBase.i(cva, rows, reader);
                String path = r(properties, entitySet, E(), false, rowParams, "");

                body.Gq("--changeset_" + changeSetId + "\r\n");
                body.Gq("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");

                // Content-ID counts rows from 1, so the third row gets Content-ID 3.
                body.Gq(HttpMethod + " " + path + nf() + " HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: "
                    + (rowIndex + 1) + "\r\n");

                // When cvl is set, the stored _sapcookie and a CSRF token value are added to every
                // part.
                if (cvl){
                    body.Gq("Cookie: " + cve.CC("_sapcookie") + "\r\n");
                    body.Gq("X-CSRF-Token: " + cve.CC("") + "\r\n");
                }

                if (contentType.Equals("application/atom+xml")){
                    body.Gq("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
                } else {
                    body.Gq("accept: application/json\r\n");
                }

                if (M){
                    if (StringHelper.Ov(etag)) {
                        body.Gq("If-Match: *\r\n");
                    }
                    else {
                        body.Gq("If-Match: " + etag + "\r\n");
                    }
                }

                ResultRow row;
                // Each row adds one entry to batchRequest. With cvd the entry is an Id holding the
                // path; otherwise it holds each key column's value from the row, looked up in
                // lower case, or null when the row lacks that column.
                if (cvd){
                    row = new ResultRow();
                    row.A("Id", path);

                    batchRequest.Add(row);
                }
                else{
                    row = new ResultRow();
                    ColumnIterator keys = keyColumns.N();
                    while (keys.nx()) {
                        string key = (string)keys.nl();
                        String column = keyColumns.c(key);
                        if ((rows.Hn(column.ToLower())) > -1) {
                            row.A(column, rows.HY(rows.Hn(column.ToLower())));
                        }
                        else {
                            row.A(column, null);
                        }                
                    }
                    
                    batchRequest.Add(row);

                }

                String content = e(rows, contentType, version, changeSet, properties, keyColumns, reader, "", "update");

                // XML bodies get a declaration prepended before the length is measured.
                if (StringHelper.Ov(content) == false && contentType.Contains("xml")) {
                    content = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + content;
                }

                // Content-Length is taken from StringHelper.Mk(content).Length after any XML
                // declaration has been added.
                body.Gq("Content-Length: " + StringHelper.Mk(content).Length + "\r\n");
                body.Gq("\r\n" + content + "\r\n\r\n");

                rowIndex++;
            }
        }

        body.Gq("--changeset_" + changeSetId + "--\r\n\r\n");
        body.Gq("--batch_" + batchId + "--\r\n");

        cvb.aI("batchid", batchId);
        cvb.aI("postdata", body.ToString());
        cvb.aI("continueonerror", cve.CC("ContinueOnError"));

        v(cvb);
        cvb.aI("parentType", "Singleton");
        // The results of TB, together with keyColumns and cvd, are passed to Q.
        AuthParameters[] results = context.TB(new BatchCommand(), cvb);

        Q(context, dataSource, keyColumns, results, cvd);
    }
}
}
