using System;

namespace App.DateFormatting
{
    /// <summary>
    /// Holds state across calls: the table name, continuation values, the last query's results and
    /// the working property list all persist until Initialize or the next query replaces them.
    /// </summary>
    internal sealed class TableStorageClient : StorageRequest
    {
        /// <summary>
        /// Target table for every entity call and for table create and delete; ValidateTableName
        /// checks it before any path is built.
        /// </summary>
        private TextBuffer tableName = new TextBuffer();
        /// <summary>
        /// Partition continuation value, sent as the NextPartitionKey header by QueryEntities;
        /// SetAccountName and ReadContinuationHeaders both write this same buffer.
        /// </summary>
        private TextBuffer nextPartitionKey = new TextBuffer();
        /// <summary>
        /// Row continuation value, sent as the NextRowKey header by QueryEntities; written by
        /// SetNextRowKey and ReadContinuationHeaders.
        /// </summary>
        private TextBuffer nextRowKey = new TextBuffer();
        /// <summary>
        /// Table continuation value, sent as the NextTableName header by ListTables and refreshed
        /// from its response.
        /// </summary>
        private TextBuffer nextTableName = new TextBuffer();
        /// <summary>
        /// Sent as If-Match on delete and replace; when empty, If-Match: * is sent instead, which
        /// in HTTP matches any current version of the resource.
        /// </summary>
        private TextBuffer etag = new TextBuffer();
        /// <summary>
        /// This buffer and the four below describe the entity chosen by SelectEntity: its Atom id,
        /// its etag, its formatted update time and its two keys.
        /// </summary>
        private TextBuffer entityId = new TextBuffer();
        private TextBuffer entityEtag = new TextBuffer();
        private TextBuffer currentPartitionKey = new TextBuffer();
        private TextBuffer currentRowKey = new TextBuffer();
        private TextBuffer entityTimestamp = new TextBuffer();
        /// <summary>
        /// Extra query text set through the QueryString tag; appended to the next list or query URI
        /// and emptied once that request's first stage succeeds.
        /// </summary>
        private TextBuffer queryString = new TextBuffer();
        /// <summary>
        /// One TableKey per table from the last ListTables.
        /// </summary>
        private ItemList tables = new ItemList();
        /// <summary>
        /// One ListCursor per entity from the last query, in response order; SelectEntity indexes
        /// into it.
        /// </summary>
        private ItemList entities = new ItemList();
        /// <summary>
        /// Working property set: filled by SelectEntity from the cached group, extended by
        /// AddProperty and written by WriteEntity; the public ExecuteAndCheck hands out this same
        /// list.
        /// </summary>
        private ItemList properties = new ItemList();
        /// <summary>
        /// One PendingOperation per parsed entity, labeled partitionKey_rowKey and holding that
        /// entity's parsed properties; SelectEntity finds a group by its label.
        /// </summary>
        private ItemList pendingOperations = new ItemList();
        /// <summary>
        /// Receiver for entity, table and protocol events; while it is null every Notify and
        /// Forward method only does its base work.
        /// </summary>
        internal TraceSink eventSink = null;
        private int selectedIndex = 0;
        /// <summary>
        /// Set through the XMLEscapeProperties tag; when true WriteEntity sends property names and
        /// string values through the escaping calls PD and Px.
        /// </summary>
        private Boolean escapeProperties = false;

        /// <summary>
        /// An owner that is a TraceSink becomes the event sink. Initialize runs under a catch that
        /// discards StorageException, so construction does not fail on it.
        /// </summary>
        public TableStorageClient(Object owner, Object context)
            : base(owner, context)
        {
            if (owner is TraceSink)
                eventSink = (TraceSink)owner;

            aah = true;
            base.ServiceHost.D("table.core.windows.net");
            SetAuthScheme(1);

            try
            {
                Initialize();
            }
            catch (StorageException )
            {
            }
        }
		
        /// <summary>
        /// Returns the partition continuation value as last set by SetAccountName or
        /// ReadContinuationHeaders; Initialize empties it.
        /// </summary>
        public String GetNextPartitionKey()
        {
            String  result;

            result = nextPartitionKey.c();

            return result;
        }
        public String GetNextRowKey()
        {
            String  result;

            result = nextRowKey.c();

            return result;
        }
        /// <summary>
        /// Count of entities from the last query; UpdateSelectedEntity refuses to run when it is
        /// zero.
        /// </summary>
        public int GetEntityCount()
        {
            int  result;

            result = entities.G();

            return result;
        }
        /// <summary>
        /// Returns the partition key of the entity chosen by SelectEntity. Because this member has
        /// the same name and no parameters like the base's, request methods must call
        /// base.SetXmsDateHeader explicitly to reach the header logic.
        /// </summary>
        public String SetXmsDateHeader()
        {
            String  result;

            result = currentPartitionKey.c();

            return result;
        }
        /// <summary>
        /// Returns the row key of the selected entity; request methods reach the base's
        /// timeout-header logic only through the base prefix.
        /// </summary>
        public String ApplyTimeoutHeader()
        {
            String  result;

            result = currentRowKey.c();

            return result;
        }

        /// <summary>
        /// Writes the partition continuation buffer, the same one GetNextPartitionKey reads and
        /// QueryEntities sends as NextPartitionKey.
        /// </summary>
        public void SetAccountName(String value)
        {
            nextPartitionKey.D(value);
        }
        public void SetNextRowKey(String value)
        {
            nextRowKey.D(value);
        }
        /// <summary>
        /// Used by every later table and entity call until changed or reset by Initialize.
        /// </summary>
        public void SetTableName(String value)
        {
            tableName.D(value);
        }
        /// <summary>
        /// Stays in effect for every later DeleteEntity and UpdateSelectedEntity; Initialize does
        /// not reset it.
        /// </summary>
        public void SetEtag(String value)
        {
            etag.D(value);
        }
        public void SelectEntity(int index)
        {
            // Cleared first, so an empty result or an out-of-range index leaves no properties from
            // the previously selected entity.
            properties.Clear();

            // Index 0 on an empty result is accepted silently so that QueryEntities can call
            // SelectEntity(0) after a query that matched nothing.
            if (this.entities.G() == 0 && index == 0)
                return;

            // Any other index must lie in 0 to count-1; with 3 entities, index 3 or -1 throws 601.
            if (index < 0 || index >= this.entities.G())
                throw new StorageException(601, "The index is out of range.");

            this.selectedIndex = index;
            ListCursor  cursor = (ListCursor)this.entities.c(index);

            this.entityId.D(cursor.GetNextTableName());
            this.entityEtag.D(cursor.GetContinuationToken());
            this.entityTimestamp.D(cursor.GetMarkerValue());
            // ParseEntries stores the partition key in the cursor's NextRowKey slot and the row
            // key in its NextPartitionKey slot, so these crossed reads put each key back in its
            // own field.
            this.currentPartitionKey.D(cursor.GetNextRowKey());
            this.currentRowKey.D(cursor.GetNextPartitionKey());

            // Rebuilds the label ParseEntries gave this entity's property group; keys p1 and r7
            // give p1_r7.
            TextBuffer  key = new TextBuffer();
            key.D(this.currentPartitionKey.c());
            key.o("_");
            key.o(this.currentRowKey.c());
            int pendingIndex  = this.FindPendingIndex(key.c());
            // An entity with no matching group keeps an empty property list.
            if (pendingIndex >= 0)
            {
                PendingOperation  pending = (PendingOperation)pendingOperations.c(pendingIndex);
                for (int i = 0; i < pending.GetPending().G(); i++)
                {
                    OperationState  source = (OperationState)pending.GetPending().c(i);

                    // A new OperationState is built from each cached one, so the working list
                    // holds objects separate from the cached group.
                    OperationState  copy = new OperationState(source);

                    this.properties.Add(copy);
                }
            }
        }

        /// <summary>
        /// Resets the table name, continuation values, query string, all four lists and the
        /// escaping flag, then lets the base reset its own state; the etag, the selected-entity
        /// buffers and the event sink are left as they were.
        /// </summary>
        public override void Initialize()
        {
            this.tableName.D("");
            this.nextPartitionKey.D("");
            this.nextRowKey.D("");
            this.nextTableName.D("");
            this.queryString.D("");
            this.tables.Clear();
            this.entities.Clear();
            this.properties.Clear();
            this.pendingOperations.Clear();
            this.escapeProperties = false;

            base.Initialize();
        }

        /// <summary>
        /// Creates the table named by tableName: a POST to /Tables whose Atom entry carries the
        /// name in d:TableName. Returns 0; failures surface as StorageException.
        /// </summary>
        public int InsertEntity()
        {
            int  result= 0;

            // The code string varies per operation: 201 for creates and inserts, 204 for deletes
            // and updates, 200 for reads, matching the HTTP Created, No Content and OK statuses.
            this.ErrorCodeTable.D("201");
            this.ResetRequestFields();
            this.Fy(4);
            this.ed("POST");

            // Credentials and the table name are checked before the path and body exist, so a bad
            // name throws 604 before any request is built.
            base.ValidateCredentials();

            this.ValidateTableName();

            this.ResourcePath.D("/");
            this.ResourcePath.o("Tables");

            base.SetXmsDateHeader();
            this.SetXmsVersionHeader();
            this.SetDataServiceVersionHeaders();

            // The whole Atom entry is assembled first; updated carries the time written by
            // WriteIso8601Date.
            TextBuffer  body = new TextBuffer();
            body.o("<?xml version=\"1.0\"?>");
            body.o("<entry xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.w3.org/2005/Atom\">");
            body.o("<title /> ");
            body.o("<updated>");
            TextBuffer  updated = new TextBuffer();
            this.WriteIso8601Date(updated);
            body.o(updated.c());
            body.o("</updated>");
            body.o("<author><name /></author>");
            body.o("<id/>");
            body.o("<content type=\"application/xml\">");
            body.o("<properties xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">");
            body.o("<d:TableName xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
            body.o(tableName.c());
            body.o("</d:TableName>");
            body.o("</properties>");
            body.o("</content>");
            body.o("</entry>");

            Fh(body.o());

            // Content-Length is derived only after the body is complete; appending to the body
            // after this point would make the header disagree with what is sent.
            TextBuffer  length = new TextBuffer();
            length.r(body.a());

            this.SetHeader("Content-Length", length.c());
            this.SetHeader("Content-Type", "application/atom+xml");

            base.ApplyTimeoutHeader();

            // BuildRequestUri fills ContinuationToken, whose text is then passed to the stage
            // call.
            BuildRequestUri(ContinuationToken);

            try
            {
                ParseSecondStage(ContinuationToken.c());
            }
            catch (StorageException ex )
            {
                TextBuffer  error = new TextBuffer();
                this.ParseErrorResponse(error);

                if (error.Q("") == true)
                {
                    throw ex;
                }
                else
                {
                    throw new StorageException(601, error.c());
                }
            }

            // Reached only after the stage call succeeds; the base prefix is needed because this
            // class's own ExecuteAndCheck just returns the property list.
            base.ExecuteAndCheck();

            // The response text is loaded into an XmlFeedReader, but nothing from it is stored by
            // this method.
            XmlFeedReader  reader = new XmlFeedReader(null, this);
            reader.j(true);
            TextBuffer  response = new TextBuffer();
            response.k(this.Ce());
            reader.b(response.c());

            return result;
        }

        /// <summary>
        /// Deletes one entity addressed by its keys; table orders with keys p1 and r7 gives the
        /// path /orders(PartitionKey='p1',RowKey='r7'). The keys are inserted as given.
        /// </summary>
        public int DeleteEntity(String partitionKey, String rowKey)
        {
            int  result = 0;

            this.ErrorCodeTable.D("204");
            this.ResetRequestFields();
            this.Fy(4);
            this.ed("DELETE");

            base.ValidateCredentials();

            this.ValidateTableName();

            this.ResourcePath.D("/");
            this.ResourcePath.o(tableName.c());
            this.ResourcePath.o("(PartitionKey='");
            this.ResourcePath.o(partitionKey);
            this.ResourcePath.o("',");
            this.ResourcePath.o("RowKey='");
            this.ResourcePath.o(rowKey);
            this.ResourcePath.o("')");

            base.SetXmsDateHeader();
            this.SetXmsVersionHeader();
            this.SetDataServiceVersionHeaders();


            this.SetHeader("Content-Type", "application/atom+xml");
            // With an etag set the delete is conditional on that version; otherwise * lets it
            // proceed whatever the current version is.
            if (this.etag.a() > 0)
                this.SetHeader("If-Match", this.etag.c());
            else
                this.SetHeader("If-Match", "*");

            base.ApplyTimeoutHeader();

            BuildRequestUri(ContinuationToken);

            try
            {
                this.p(ContinuationToken.c());
            }
            catch (StorageException ex )
            {
                TextBuffer  error = new TextBuffer();
                this.ParseErrorResponse(error);

                if (error.Q("") == true)
                {
                    throw ex;
                }
                else
                {
                    throw new StorageException(601, error.c());
                }
            }

            base.ExecuteAndCheck();

            return result;
        }

        /// <summary>
        /// Deletes the table itself with DELETE /Tables('name'), expecting 204; error handling
        /// matches the other calls, with the empty-message test written as a length check.
        /// </summary>
        public int CompleteXmlResponse()
        {
            int  result = 0;

            ErrorCodeTable.D("204");
            this.ResetRequestFields();
            this.Fy(4);
            this.ed("DELETE");

            base.ValidateCredentials();

            this.ValidateTableName();

            this.ResourcePath.D("/Tables('");
            this.ResourcePath.o(tableName.c());
            this.ResourcePath.o("')");

            base.SetXmsDateHeader();
            this.SetXmsVersionHeader();
            this.SetDataServiceVersionHeaders();

            this.SetHeader("Content-Type", "application/atom+xml");

            base.ApplyTimeoutHeader();

            BuildRequestUri(ContinuationToken);

            try
            {
                this.p(ContinuationToken.c());
            }
            catch (StorageException ex )
            {
                TextBuffer  error = new TextBuffer();
                this.ParseErrorResponse(error);

                if (error.a() == 0)
                {
                    throw ex;
                }
                else
                {
                    throw new StorageException(601, error.c());
                }
            }

            base.ExecuteAndCheck();

            return result;
        }

        /// <summary>
        /// Fetches one entity by its keys through QueryEntities, which also selects it; returns 0.
        /// </summary>
        public int GetEntity(String partitionKey, String rowKey)
        {
            int  result = 0;

            this.QueryEntities(partitionKey, rowKey);

            return result;
        }

        /// <summary>
        /// Lists the table's entities with no key filter, then refreshes the continuation values
        /// from the response headers so the next call can continue from where this page ended.
        /// </summary>
        public int GetAuthScheme()
        {
            int  result = 0;

            this.QueryEntities("", "");

            // r is applied to both continuation buffers before the headers are read;
            // ReadContinuationHeaders reassigns a buffer only when its header is present.
            this.nextPartitionKey.r();
            this.nextRowKey.r();

            this.ReadContinuationHeaders();

            return result;
        }

        /// <summary>
        /// Shared GET for one entity or a whole table: sends the current continuation values and
        /// query string, parses the response into entities and property groups, then selects the
        /// first entity.
        /// </summary>
        private int QueryEntities(String partitionKey, String rowKey)
        {
            int  result = 0;

            TextBuffer  partitionBuffer = new TextBuffer(), rowBuffer = new TextBuffer();

            ErrorCodeTable.D("200");
            partitionBuffer.D(partitionKey);
            rowBuffer.D(rowKey);

            // Old results are dropped before the request, so after a failure the lists stay empty
            // instead of showing an earlier query.
            entities.Clear();
            pendingOperations.Clear();
            properties.Clear();

            this.ResetRequestFields();
            this.Fy(4);
            this.ed("GET");

            base.ValidateCredentials();

            this.ValidateTableName();

            this.ResourcePath.D("/");
            this.ResourcePath.o(tableName.c());

            partitionBuffer.D(partitionKey);
            rowBuffer.D(rowKey);

            // Either key being non-empty addresses one entity; both empty queries the whole table.
            if (partitionBuffer.a() > 0 || rowBuffer.a() > 0)
            {
                ResourcePath.o("(PartitionKey='");
                ResourcePath.o(partitionKey);
                ResourcePath.o("',");
                ResourcePath.o("RowKey='");
                ResourcePath.o(rowKey);
                ResourcePath.o("')");
            }

            // Continuation values from an earlier page are sent only when set, so the first query
            // of a sequence sends no continuation headers.
            if (nextPartitionKey.a() > 0)
            {
                AddCustomHeader("NextPartitionKey", nextPartitionKey.c());
            }

            if (nextRowKey.a() > 0)
            {
                AddCustomHeader("NextRowKey", nextRowKey.c());
            }

            base.SetXmsDateHeader();
            this.SetXmsVersionHeader();
            this.SetDataServiceVersionHeaders();

            base.ApplyTimeoutHeader();

            BuildRequestUri(ContinuationToken);

            // Query text follows URL form: ? starts a query and & joins a further parameter,
            // chosen by the PP test on ?; with $top=5, a URI without a query gains ?$top=5, one
            // that has a query gains &$top=5.
            if (queryString.a() > 0)
            {
                if (!ContinuationToken.PP("?"))
                    ContinuationToken.s('?');
                else
                    ContinuationToken.s('&');

                ContinuationToken.o(queryString.c());
            }

            try
            {
                ParseFirstStage(ContinuationToken.c());

                // Emptied only after the first stage succeeds, so a failed request keeps the query
                // string for the next attempt.
                if (queryString.a() > 0)
                    queryString.D("");
            }
            catch (StorageException ex )
            {
                TextBuffer  error = new TextBuffer();
                this.ParseErrorResponse(error);

                if (error.Q("") == true)
                {
                    throw ex;
                }
                else
                {
                    throw new StorageException(601, error.c());
                }
            }

            base.ExecuteAndCheck();

            XmlFeedReader  reader = new XmlFeedReader(null, this);
            reader.j(true);
            TextBuffer  response = new TextBuffer();
            response.k(this.Ce());
            reader.b(response.c());

            // A keyed query is parsed as a single /entry, while an unkeyed one walks
            // /feed/entry[n]; mode 1 stores entities and their property groups.
            this.ParseEntries(reader, partitionBuffer.a() > 0 || rowBuffer.a() > 0, 1);

            // Loads the first entity's keys and properties; with no results it only clears the
            // property list.
            this.SelectEntity(0);
 
            return result;
        }

        /// <summary>
        /// Lists the account's tables with GET /Tables, paging with nextTableName; it needs no
        /// table name, so ValidateTableName is not called.
        /// </summary>
        public int ListTables()
        {
            int  result = 0;

            this.ErrorCodeTable.D("200");
            this.tables.Clear();

            this.ResetRequestFields();
            this.Fy(4);
            this.ed("GET");

            base.ValidateCredentials();

            this.ResourcePath.D("/");
            this.ResourcePath.o("Tables");

            if (this.nextTableName.a() > 0)
            {
                AddCustomHeader("NextTableName", nextTableName.c());
            }

            base.SetXmsDateHeader();
            this.SetXmsVersionHeader();
            this.SetDataServiceVersionHeaders();

            base.ApplyTimeoutHeader();

            BuildRequestUri(ContinuationToken);

            if (this.queryString.a() > 0)
            {
                if (!ContinuationToken.PP("?"))
                    ContinuationToken.s('?');
                else
                    ContinuationToken.s('&');

                ContinuationToken.o(this.queryString.c());
            }

            try
            {
                ParseFirstStage(ContinuationToken.c());

                if (this.queryString.a() > 0)
                    this.queryString.D("");
            }
            catch (StorageException ex )
            {
                TextBuffer  error = new TextBuffer();
                this.ParseErrorResponse(error);

                if (error.Q("") == true)
                {
                    throw ex;
                }
                else
                {
                    throw new StorageException(601, error.c());
                }
            }

            base.ExecuteAndCheck();

            XmlFeedReader  reader = new XmlFeedReader(null, this);
            reader.j(true);

            TextBuffer  response = new TextBuffer();
            response.k(this.Ce());
            reader.b(response.c());
 
            // Mode 0 fills the table list and reports each table through NotifyTable.
            this.ParseEntries(reader, false, 0);

            // nextTableName is passed to r before the headers are read; only a NextTableName
            // header in this response sets it again.
            this.nextTableName.r();
            this.ReadContinuationHeaders();

            return result;
        }

        /// <summary>
        /// Replaces the selected entity with PUT (type 1), using the current property list and the
        /// keys SelectEntity stored; throws 601 when no query has produced entities.
        /// </summary>
        public int UpdateSelectedEntity()
        {
            int  result;

            if (this.GetEntityCount() == 0)
            {
                throw new StorageException(601, "There is no entity to operate. Please call GetEntity or ListEntities firstly.");
            }

            result = this.WriteEntity(this.currentPartitionKey.c(), this.currentRowKey.c(), 1);

            return result;
        }

        /// <summary>
        /// Inserts a new entity with POST (type 0) into tableName, using the given keys and the
        /// current property list.
        /// </summary>
        public int AddEntity(String partitionKey, String rowKey)
        {
            int  result = this.WriteEntity(partitionKey, rowKey, 0);
            return result;
        }

        /// <summary>
        /// Appends one property to the working list; type is the code WriteEntity maps to an Edm
        /// type, 0 for Binary through 7 for String. Names are not checked for duplicates, so adding
        /// a name twice writes two elements. Returns 0.
        /// </summary>
        public int AddProperty(String name, int type, String value)
        {
            OperationState  property = new OperationState();

            property.SetSession(this);
            property.SetUrl(name);
            property.SetStatus(type);

            TextBuffer  valueBuffer = new TextBuffer();
            valueBuffer.D(value);
            property.AppendText(valueBuffer.c(), valueBuffer.a());

            this.properties.Add(property);

            return 0;
        }

        /// <summary>
        /// Shared writer for insert (type 0, POST, 201), replace (type 1, PUT, 204) and merge (type
        /// 2, MERGE, 204): builds an Atom entry from the keys and the working property list and
        /// sends it.
        /// </summary>
        private int WriteEntity(String partitionKey, String rowKey, int type)
        {
            int  result = 0;

            this.ResetRequestFields();
            this.Fy(4);

            if (type == 0)
            {
                this.ErrorCodeTable.D("201");
                this.ed("POST");
            }
            else if (type == 1)
            {
                this.ErrorCodeTable.D("204");
                this.ed("PUT");
            }
            else if (type == 2)
            {
                this.ErrorCodeTable.D("204");
                this.ed("MERGE");
            }

            TextBuffer  partitionBuffer = new TextBuffer();
            TextBuffer  rowBuffer = new TextBuffer();

            base.ValidateCredentials();

            this.ValidateTableName();

            partitionBuffer.D(partitionKey);
            rowBuffer.D(rowKey);

            // Only both keys empty is rejected; one empty key is allowed through.
            if (partitionBuffer.a() == 0 && rowBuffer.a() == 0)
            {
                throw new StorageException(601, "The PartitionKey and RowKey you provided are invalid.");
            }

            this.ResourcePath.D("/");
            this.ResourcePath.o(tableName.c());

            // Inserts post to the table path itself; replace and merge address the entity by its
            // keys.
            if (type == 1 || type == 2)
            {
                ResourcePath.o("(PartitionKey='");
                ResourcePath.o(partitionKey);
                ResourcePath.o("',");
                ResourcePath.o("RowKey='");
                ResourcePath.o(rowKey);
                ResourcePath.o("')");
            }

            TextBuffer  body = new TextBuffer();

            body.o("<?xml version=\"1.0\"?>");
            body.o("<entry xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.w3.org/2005/Atom\">");
            body.o("<title />");
            body.o("<updated>");

            TextBuffer  updated = new TextBuffer();
            this.WriteIso8601Date(updated);

            body.o(updated.c());
            body.o("</updated>");
            body.o("<author><name/></author>");

            // An insert sends an empty id; otherwise the id holds what ContinuationToken contains
            // at this point, since BuildRequestUri for this request runs later.
            if (type == 0)
            {
                body.o("<id />");
            }
            else
            {
                body.o("<id>");
                body.o(ContinuationToken.c());
                body.o("</id>");
            }

            body.o("<content type=\"application/xml\">");
            body.o("<properties xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">");
            // The keys are written as the first two properties, row key before partition key.
            body.o("<d:RowKey xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
            body.o(rowKey);
            body.o("</d:RowKey>");
            body.o("<d:PartitionKey xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");
            body.o(partitionKey);
            body.o("</d:PartitionKey>");

            TextBuffer  typeName = new TextBuffer();

            // Each property becomes an element d:Name carrying an m:type attribute and holding its
            // body; AddProperty("Age", 5, "42") yields a d:Age element typed Edm.Int32.
            for (int i = 0; i < properties.G(); i++)
            {
                OperationState  property = (OperationState)properties.c(i);
                body.o("<d:");

                // The escaping flag picks PD over o for the element name; the closing tag below
                // makes the same choice, so both tags carry the same name text.
                if (escapeProperties == true)
                    body.PD(property.GetUrl());
                else
                    body.o(property.GetUrl());

                // These codes must stay in step with the Edm type table in ParseEntries, which
                // maps the same names back to 0 through 7.
                switch (property.GetStatus())
                {
                    case 0:
                        {
                            typeName.D("Edm.Binary");
                            break;
                        }
                    case 1:
                        {
                            typeName.D("Edm.Boolean");
                            break;
                        }
                    case 2:
                        {
                            typeName.D("Edm.DateTime");
                            break;
                        }
                    case 3:
                        {
                            typeName.D("Edm.Double");
                            break;
                        }
                    case 4:
                        {
                            typeName.D("Edm.Guid");
                            break;
                        }
                    case 5:
                        {
                            typeName.D("Edm.Int32");
                            break;
                        }
                    case 6:
                        {
                            typeName.D("Edm.Int64");
                            break;
                        }
                    case 7:
                        {
                            typeName.D("Edm.String");
                            break;
                        }
                    default:
                        break;
                }

                // The m:type attribute, with its own namespace declaration, is written only when
                // typeName holds a name.
                if (typeName.a() > 0)
                {
                    body.o(" m:type=\"");
                    body.o(typeName.c());
                    body.o("\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
                }
                body.o(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\">");

                // With escaping on, only string-typed values (code 7) go through Px; every other
                // type is written unchanged.
                if (property.GetStatus() == 7 && escapeProperties == true)
                    body.Px(property.GetBody());
                else
                    body.a(property.GetBody());

                body.o("</d:");

                if (escapeProperties == true)
                    body.PD(property.GetUrl());
                else
                    body.o(property.GetUrl());

                body.o(">");
            }

            body.o("</properties>");
            body.o("</content>");
            body.o("</entry>");

            Fh(body.o());

            // Date, version and data-service headers are set after the body here, just before
            // Content-Length.
            base.SetXmsDateHeader();
            this.SetXmsVersionHeader();
            this.SetDataServiceVersionHeaders();

            TextBuffer  length = new TextBuffer();
            length.r(body.a());

            this.SetHeader("Content-Length", length.c());
            this.SetHeader("Content-Type", "application/atom+xml");

            // If-Match applies only to replace and merge; an insert has no existing version to
            // match.
            if (type != 0)
            {
                if (this.etag.a() > 0)
                    this.SetHeader("If-Match", this.etag.c());
                else
                    this.SetHeader("If-Match", "*");
            }

            base.ApplyTimeoutHeader();

            BuildRequestUri(ContinuationToken);

            try
            {
                ParseSecondStage(ContinuationToken.c());
            }
            catch (StorageException ex )
            {
                TextBuffer  error = new TextBuffer();
                this.ParseErrorResponse(error);

                if (error.Q("") == true)
                {
                    throw ex;
                }
                else
                {
                    throw new StorageException(601, error.c());
                }
            }

            base.ExecuteAndCheck();

            return result;
        }

        /// <summary>
        /// Returns the working property list itself, not a copy, so changes made through it are
        /// what WriteEntity sends. base.ExecuteAndCheck is a different member, reached only with
        /// the base prefix.
        /// </summary>
        public ItemList ExecuteAndCheck()
        {
            ItemList  result;

            result = properties;

            return result;
        }

        /// <summary>
        /// Handles two settings by tag name, each read when tag.o() is true and written otherwise;
        /// all other tags go to the base.
        /// </summary>
        protected internal override String ResolveTag(QueryContext tag)
        {
            String  result;

            if (tag.l("QueryString") == true)
            {
                if (tag.o() == true)
                {
                    result = queryString.c();
                }
                else
                {
                    // Writing returns an empty string; the stored text waits for the next
                    // QueryEntities or ListTables.
                    queryString.D(tag.x());
                    result = "";
                }
            }
            else if (tag.l("XMLEscapeProperties") == true)
            {
                if (tag.o() == true)
                {
                    // Concatenating a bool gives the text True or False.
                    result = "" + this.escapeProperties;
                }
                else
                {
                    this.escapeProperties = tag.M();
                    result = "";
                }
            }
            else
            {
                result = base.ResolveTag(tag);
            }

            return result;
        }

        /// <summary>
        /// Reads the text at basePath plus suffix, such as /feed/entry[2] plus /id, into target. A
        /// missing node raises StorageException, which is discarded, so target keeps whatever r
        /// left in it and parsing continues.
        /// </summary>
        private int ReadNodeText(TextBuffer target, XmlFeedReader reader, String basePath, String suffix)
        {
            int  result = 0;

            target.r();

            TextBuffer  path = new TextBuffer();
            path.D(basePath);
            path.o(suffix);

            try
            {
                reader.D(path.c());
                target.D(reader.Eu());
            }
            catch (StorageException )
            {
            }

            return result;
        }

        /// <summary>
        /// Walks the parsed response, either a single /entry or /feed/entry[1], [2] and so on,
        /// reading each entry's id, update time, etag, keys and typed properties. Mode 0 records
        /// tables and mode 1 records entities with their property groups. Returns 0.
        /// </summary>
        private int ParseEntries(XmlFeedReader reader, bool single, int mode)
        {
            int  result = 0;
            bool ok = true;
            TextBuffer  path = new TextBuffer();
            // Positions start at 1, so the first entry selected is /feed/entry[1].
            int entryIndex = 1;

            do
            {
                if (single == true)
                {
                    path.D("/entry");
                }
                else
                {
                    path.D("/feed/entry[");
                    path.r(entryIndex);
                    path.o("]");
                }
                // The first position that cannot be selected ends the loop; this is how the walk
                // normally stops. In single mode a missing /entry adds nothing.
                try
                {
                    reader.D(path.c());
                }
                catch (StorageException)
                {
                    ok = false;
                    result = 0;
                }

                if (ok == true)
                {
                    String  partitionKey = "";
                    String  rowKey = "";
                    TextBuffer  keyBuffer = new TextBuffer();
                    TextBuffer  id = new TextBuffer();

                    this.ReadNodeText(id, reader, path.c(), "/id");

                    TextBuffer  updated = new TextBuffer();

                    this.ReadNodeText(updated, reader, path.c(), "/updated");

                    TextBuffer  entryEtag = new TextBuffer();

                    // An empty node name makes ReadAttribute read the etag from the entry element
                    // itself.
                    this.ReadAttribute(entryEtag, reader, path.c(), "", "etag");

                    // path now points at the properties block, and the type lookups in the loop
                    // below resolve node names under it.
                    path.o("/content/m:properties");
                    try
                    {
                        reader.D(path.c());
                    }
                    catch (StorageException)
                    {
                        // An entry without a properties block aborts the parse with 601; entries
                        // parsed before it stay in the lists.
                        throw new StorageException(601, "Interrupted response xml.");
                    }


                    PendingOperation  pending = new PendingOperation();
                    TextBuffer  nameBuffer = new TextBuffer();
                    TextBuffer  typeBuffer = new TextBuffer();

                    int count = reader.Ey();
                    String  tableNameValue = "";

                    for (int i = 0; i < count; i++)
                    {
                        XmlElementNode  node = (XmlElementNode)reader.EE().c(i);

                        // The two keys and a table name are pulled out by element name; every
                        // other child becomes a typed property.
                        if (node.x().Equals("d:PartitionKey") == true)
                        {
                            partitionKey = node.D();
                        }
                        else if (node.x().Equals("d:RowKey") == true)
                        {
                            rowKey = node.D();
                        }
                        else if (node.x().Equals("d:TableName") == true)
                        {
                            tableNameValue = node.D();
                        }
                        else
                        {
                            OperationState  property = new OperationState();
                            property.SetSession(this);

                            nameBuffer.D(node.x());
                            nameBuffer.b(2);
                            property.SetUrl(nameBuffer.c());

                            // ReadAttribute selects the child and then passes path back to
                            // reader.D, putting the reader back on the properties block whose
                            // children EE() lists for the next i.
                            this.ReadAttribute(typeBuffer, reader, path.c(), node.x(), "type");

                            TextBuffer  typeName = new TextBuffer();
                            typeName.D(typeBuffer.c());

                            if (typeName.Q("Edm.Binary") == true)
                            {
                                property.SetStatus(0);
                            }
                            else if (typeName.Q("Edm.Boolean") == true)
                            {
                                property.SetStatus(1);
                            }
                            else if (typeName.Q("Edm.DateTime") == true)
                            {
                                property.SetStatus(2);
                            }
                            else if (typeName.Q("Edm.Double") == true)
                            {
                                property.SetStatus(3);
                            }
                            else if (typeName.Q("Edm.Guid") == true)
                            {
                                property.SetStatus(4);
                            }
                            else if (typeName.Q("Edm.Int32") == true)
                            {
                                property.SetStatus(5);
                            }
                            else if (typeName.Q("Edm.Int64") == true)
                            {
                                property.SetStatus(6);
                            }
                            else
                            {
                                property.SetStatus(7);
                            }

                            typeName.D(node.D());
                            // The raw text goes through EdmValueConverter.fP with l(), and the
                            // result becomes the property's body.
                            property.SetBody(EdmValueConverter.fP(typeName.c(), l()));

                            pending.GetPending().Add(property);
                        }
                    }

                    // Table listing: the TableKey holds the table name in its PartitionKey slot,
                    // the Atom id in RowKey and the formatted update time in TableName, and
                    // NotifyTable reports them in that order. The property group built for this
                    // entry is not kept.
                    if (mode == 0)
                    {
                        TableKey  table = new TableKey();
                        TextBuffer  timestamp = new TextBuffer();

                        table.SetPartitionKey(tableNameValue);
                        table.SetRowKey(id.c());

                        this.BuildQueryString(timestamp, updated.c(), false);

                        table.SetTableName(timestamp.c());
                        tables.Add(table);

                        this.NotifyTable(table.GetPartitionKey(), table.GetRowKey(), table.GetTableName());
                    }
                    else if (mode == 1)
                    {
                        // The cursor keeps the id, formatted update time and etag, with the two
                        // keys stored crosswise as SelectEntity expects.
                        ListCursor  cursor = new ListCursor();

                        TextBuffer  timestamp = new TextBuffer();

                        cursor.SetNextTableName(id.c());
                        BuildQueryString(timestamp, updated.c(), false);
                        cursor.SetMarkerValue(timestamp.c());
                        cursor.SetContinuationToken(entryEtag.c());

                        cursor.SetNextRowKey(partitionKey);
                        cursor.SetNextPartitionKey(rowKey);

                        entities.Add(cursor);
                        NotifyEntity(cursor.GetNextRowKey(), cursor.GetNextPartitionKey(), cursor.GetNextTableName(), cursor.GetMarkerValue());

                        // The group label joins the keys with an underscore, the same form
                        // SelectEntity rebuilds when looking the group up.
                        keyBuffer.D(partitionKey);
                        keyBuffer.o("_");
                        keyBuffer.o(rowKey);
                        pending.SetLabel(keyBuffer.c());

                        pendingOperations.Add(pending);
                    }

                    // Only a successfully selected entry advances the position.
                    entryIndex++;
                }
            }
            while (ok == true && single == false);

            return result;
        }

        /// <summary>
        /// Reads one attribute from basePath, or from basePath/nodeName when a node name is given,
        /// into target. Returns 601 when the node is missing and 0 otherwise, including when the
        /// attribute is absent; the first attribute with a matching name wins.
        /// </summary>
        private int ReadAttribute(TextBuffer target, XmlFeedReader reader, String basePath, String nodeName, String attributeName)
        {
            target.r();

            int  result = 0;

            TextBuffer  path = new TextBuffer();
            path.D(nodeName);

            // A node name d:Age under .../m:properties gives the path .../m:properties/d:Age.
            if (path.a() > 0)
            {
                path.D(basePath);
                path.o("/");
                path.o(nodeName);
            }
            else
            {
                path.D(basePath);
            }

            try
            {
                reader.D(path.c());
            }
            catch (StorageException )
            {
                return 601;
            }

            for (int i = 0; i < reader.anz.G(); i++)
            {
                if (reader.s(i).Equals(attributeName) == true)
                {
                    target.D(reader.r(i));
                    break;
                }
            }

            // The reader is sent back to basePath, so a caller iterating that node's children can
            // go on after this call.
            reader.D(basePath);

            return result;
        }

        /// <summary>
        /// Enforces the name rules: set, 3 to 63 characters, not starting with a digit, ASCII
        /// letters and digits only. orders2 passes, ab fails on length, 2orders on the leading
        /// digit, my_table on the underscore; each failure throws 604.
        /// </summary>
        private void ValidateTableName()
        {
            int i;

            if (tableName.a() == 0)
            {
                throw new StorageException(604, "Table name is not set.");
            }

            if (tableName.a() < 3 || tableName.a() > 63)
            {
                throw new StorageException(604, "Table names must be from 3 through 63 characters long.");
            }

            if (tableName.PF(0) >= '0' && tableName.PF(0) <= '9')
            {
                throw new StorageException(604, "A table name may not begin with a numeric character.");
            }
            for (i = 0; i < tableName.a(); i++)
            {
                if (this.IsAlphanumeric(tableName.PF(i)) == false)
                {
                    throw new StorageException(604, "Table names may contain only alphanumeric characters.");
                }
            }
        }

        /// <summary>
        /// ASCII only: accented letters such as é are rejected.
        /// </summary>
        private bool IsAlphanumeric(char ch)
        {
            return ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'));
        }

        /// <summary>
        /// Splits the response header text from CG() into CRLF-separated lines and copies the three
        /// x-ms-continuation values into the continuation buffers. A line
        /// x-ms-continuation-NextPartitionKey: pk42 sets nextPartitionKey to pk42, which the next
        /// QueryEntities sends back as NextPartitionKey.
        /// </summary>
        private void ReadContinuationHeaders()
        {
            LineSplitter lines = new LineSplitter();
            lines.k(CG(), "\r\n");

            TextBuffer  value = new TextBuffer();
            TextBuffer  name = new TextBuffer();
            int separator;
            separator = (-1);

            while (lines.a() == true)
            {
                value.D(lines.o());
                name.D(value.c());
                name.T();
                // The colon position divides each line into the header name before it and the
                // value after it.
                separator = name.Po(':');
                name.i(0, separator);

                value.Py(separator + 1);
                value.v();

                // Headers other than these three are ignored, and a header missing from the
                // response leaves its buffer as it was.
                if (name.U("x-ms-continuation-NextTableName") == true)
                {
                    nextTableName.D(value.c());
                }
                else if (name.U("x-ms-continuation-NextPartitionKey") == true)
                {
                    nextPartitionKey.D(value.c());
                }
                else if (name.U("x-ms-continuation-NextRowKey") == true)
                {
                    nextRowKey.D(value.c());
                }
            }
        }

        /// <summary>
        /// Linear search for the first group whose label gives 0 when compared with key through M;
        /// returns -1 when none does.
        /// </summary>
        private int FindPendingIndex(String key)
        {
            int  result = -1;
            int index = 0;

            while (index < pendingOperations.G())
            {
                PendingOperation  pending = (PendingOperation)pendingOperations.c(index);
                if (this.M(key, pending.GetLabel()) == 0)
                {
                    result = index;
                    break;
                }
                index++;
            }

            return result;
        }

        /// <summary>
        /// Reports a table only when a sink is attached; the arguments arrive in TableKey slot
        /// order.
        /// </summary>
        private void NotifyTable(String first, String second, String third)
        {
            if (this.eventSink != null)
                this.eventSink.L(first, second, third);
        }

        /// <summary>
        /// Reports an entity's partition key, row key, id and formatted update time, in that order,
        /// when a sink is attached.
        /// </summary>
        private void NotifyEntity(String first, String second, String third, String fourth)
        {
            if (this.eventSink != null)
                this.eventSink.P(first, second, third, fourth);
        }

        /// <summary>
        /// This override and the ones after it pass base-class events on to the sink when one is
        /// attached.
        /// </summary>
        public override void ForwardHeader(int code, String text)
        {
            if (this.eventSink != null)
                this.eventSink.I(code, text);
        }

        public override void ForwardCode(int code, String text)
        {
            if (this.eventSink != null)
                this.eventSink.u(code, text);
        }

        public override void OnStatusChanged(int status)
        {
            if (this.eventSink != null)
                this.eventSink.Rq(status);
        }

        public override void ForwardNumber(int number, String text)
        {
            if (this.eventSink != null)
                this.eventSink.t(number, text);
        }

        public override void ForwardPair(String name, String value)
        {
            if (this.eventSink != null)
                this.eventSink.O(name, value);
        }

        /// <summary>
        /// Overrides that also call the base do so first, so base handling finishes before the sink
        /// sees the event.
        /// </summary>
        public override void OnStatusCode(int code)
        {
            base.OnStatusCode(code);

            if (this.eventSink != null)
                this.eventSink.RB(code);
        }

        public override void OnBinaryValue(int code, long offset, int length, byte[] data)
        {
            base.OnBinaryValue(code, offset, length, data);

            if (this.eventSink != null)
                this.eventSink.H(code, offset, length, data);
        }

        public override void ForwardTriple(String name, int number, String value)
        {
            base.ForwardTriple(name, number, value);

            if (this.eventSink != null)
                this.eventSink.X(name, number, value);
        }

        public override void OnRawText(String text)
        {
            base.OnRawText(text);

            if (this.eventSink != null)
                this.eventSink.Rg(text);
        }

        public override void OnBinaryRecord(byte[] data, String first, String second, String third, Boolean[] flags)
        {
            base.OnBinaryRecord(data, first, second, third, flags);

            if (this.eventSink != null)
                this.eventSink.S(data, first, second, third, flags);
        }
    }


}
