/*
 * Exposes query results that arrive as Arrow data, whether inline batches or download links, as a
 * forward-only row cursor. MoveNext takes rows from the current ArrowBatchReader. When that reader
 * runs out, it fetches another row set and builds a new reader for it: through the base class's
 * OperationManager if the first row set had no links, or with a direct fetch request otherwise.
 * rowOffset counts the rows handed out, so an expired download link can be refetched from the next
 * unread row.
 */
using System;

namespace DataProviders {
    internal class ArrowResultSet : ResultSetBase {
        /// <summary>
        /// Index of the last row returned across all batches; it is -1 before the first MoveNext.
        /// </summary>
        private long rowOffset = -1;
        private ArrowBatchReader reader;
        private bool useLosslessTypeMapping;
        private int batchSize, asyncExecTimeout;
        private bool fetchResult, useFetcher;
        private string serverTimeZone, timeZone;
        private ValueCodec codec;

        /// <summary>
        /// The base only builds and submits its OperationManager when results are wanted and the
        /// initial row set has no links. The base also gets no row set, so its own rowCount keeps
        /// its default.
        /// </summary>
        public ArrowResultSet(ExecuteCommand statement, TTableSchema tableSchema, TRowSet rse, TOperationHandle opHandle, bool fetchResult, ISessionContext session, int batchSize, int asyncExecTimeout, DatabaseContext props, bool useLosslessTypeMapping) : base(statement, tableSchema, null, opHandle, fetchResult && !HasResultLinks(rse), session, batchSize, asyncExecTimeout, null, props) {
            serverTimeZone = props.GetProperty("ServerTimeZone");
            codec = ValueCodec.CreateFor(props);
            this.useLosslessTypeMapping = useLosslessTypeMapping;
            this.batchSize = batchSize;
            this.asyncExecTimeout = asyncExecTimeout;
            this.fetchResult = fetchResult;
            // Fixes the fetch path for the whole result: true sends later fetches through the
            // OperationManager, false sends direct requests.
            this.useFetcher = !HasResultLinks(rse);

            if (rse != null)
                this.reader = this.CreateReader(rse);
        }

        private static bool HasResultLinks(TRowSet resultSet) {
            if (resultSet == null) {
                return false;
            } else
                if (resultSet.GetResultLinks() != null && resultSet.GetResultLinks().Count > 0) {
                return true;
            } else {
                return false;
            }
        }

        public void SetTimeZone(string timeZone) {
            this.timeZone = timeZone;
        }

        private ArrowBatchReader CreateReader(TRowSet resultSet) {
            if (resultSet == null) {
                return null;
            } else {
                // Inline batches take precedence, and links are considered only when the batch
                // list is null or empty. A row set with neither gives no reader, which MoveNext
                // treats as the end.
                if (resultSet.GetArrowBatches() != null && resultSet.GetArrowBatches().Count > 0) {
                    ItemList<TSparkArrowBatch> localArrowBatches = (ItemList<TSparkArrowBatch>)resultSet.GetArrowBatches();
                    NamedFieldList fieldsMeta = this.BuildFieldList(base.schema);
                    this.LogMessage(2, "ArrowResultSet", "Received " + localArrowBatches.CountItems() + " ArrowBatches");
                    return new ArrowBatchListReader(base.context, localArrowBatches, fieldsMeta, this.useLosslessTypeMapping);
                } else if (resultSet.GetResultLinks() != null && resultSet.GetResultLinks().Count > 0) {
                    // The request wrapper is filled from the connection context and handed to the
                    // reader, which sets the first link's URL on it before downloading.
                    HttpRequestTemplate template = RequestFactory.CreateRequest();
                    RequestPopulator.Populate(template, base.context);
                    HttpRequestWrapper request = new HttpRequestWrapper(template, base.context.GetLogger());

                    ItemList<TSparkArrowResultLink> arrowResultLinks = (ItemList<TSparkArrowResultLink>)resultSet.GetResultLinks();
                    this.LogMessage(2, "ArrowResultSet", "Received " + arrowResultLinks.CountItems() + " ResultLinks, details: ");
                    for (int k = 0; k < arrowResultLinks.CountItems(); ++k) {
                        TSparkArrowResultLink link = arrowResultLinks.GetItemAt(k);
                        this.LogMessage(2, "ArrowResultSet", "Link " + k + ": startRowOffset=" + link.GetStartRowOffset() + ", rowCount=" + link.GetRowCount() + ", bytesNum=" + link.GetBytesNum());
                    }

                    return new LinkBatchReader(this, base.context, arrowResultLinks, request, this.useLosslessTypeMapping);
                }

                return null;
            }
        }

        private TRowSet FetchNextRowSet() {
            TRowSet _retval;
            // Without fetchResult no further rows are requested, so the current reader's data is
            // the whole result.
            if (!this.fetchResult) {
                _retval = null;
            } else {
                if (!this.useFetcher) {
                    // For link-based results the next row set is requested directly. A row set
                    // without links ends the result, even if it carries inline batches.
                    TRowSet rowSet = this.FetchResults(base.operationHandle, false, -1L);
                    if (!HasResultLinks(rowSet)) {
                        _retval = null;
                    } else {
                        _retval = rowSet;
                    }
                } else {
                    if (fetcher != null) {
                        _retval = fetcher.FetchResults(base.operationHandle);
                    } else {
                        _retval = null;
                    }
                }
            }

            return _retval;
        }

        public override bool MoveNext() {
            // A missing reader means the previous one was used up or none was built yet. A null
            // row set, or one with no data, gives no reader and ends the iteration.
            if (this.reader == null) {
                TRowSet rowSet = this.FetchNextRowSet();
                this.reader = this.CreateReader(rowSet);
                if (this.reader == null) {
                    return false;
                }
            }

            RowCursor arrowRowSet = this.reader.GetCurrentBatch();
            // The cursor is advanced before returning, so after a true result it stands on the
            // returned row and rowOffset is that row's index. The first row returned gives
            // rowOffset 0.
            if (arrowRowSet != null && !arrowRowSet.IsAtEnd()) {
                arrowRowSet.MoveNext();
                this.rowOffset++;
                return true;
            }

            while (true) {
                try {
                    arrowRowSet = this.reader.NextBatch();
                    if (arrowRowSet == null) {
                        break;
                    }
                } catch (NotSupportedException2 e) {
                    // Only expired download links are recovered from; any other error propagates
                    // unchanged.
                    if (!e.GetErrorCode().Equals("DOWNLOAD_LINK_EXPIRED")) {
                        throw;
                    }

                    this.reader.ReleaseResources();
                    // Refetches from the first row not yet returned. With 150 rows handed out,
                    // rowOffset is 149 and the request starts at 150, so no row is repeated or
                    // skipped.
                    TRowSet rowSet = this.FetchResults(base.operationHandle, true, this.rowOffset + 1L);
                    if (!HasResultLinks(rowSet)) {
                        throw new NotSupportedException2("ArrowResultSet", "Failed to fetch rows from the offset " + (this.rowOffset + 1L));
                    }

                    this.reader = this.CreateReader(rowSet);
                    // The new reader has no current batch yet, so the recursive call goes straight
                    // to NextBatch.
                    return this.MoveNext();
                }

                if (!arrowRowSet.IsAtEnd()) {
                    arrowRowSet.MoveNext();
                    this.rowOffset++;
                    return true;
                }
            }

            // The reader is exhausted, so its downloads are stopped and it is dropped. The
            // recursive call then fetches the next row set or returns false.
            this.reader.ReleaseResources();
            this.reader = null;
            return this.MoveNext();
        }

        private TRowSet FetchResults(TOperationHandle opHandle, bool fromOffset, long startRowOffset) {
            TFetchResultsReq req;
            if (fromOffset) {
                // With fromOffset, rows are requested from startRowOffset using FETCH_FIRST.
                // Otherwise FETCH_NEXT with no offset asks for the following batch.
                req = new TFetchResultsReq(opHandle, FetchOrientation.FETCH_FIRST, batchSize);
                req.SetStartRowOffset(startRowOffset);
                this.LogMessage(2, "ArrowResultSet", "Sending TFetchResultsReq: " + req.ToString());
            } else {
                req = new TFetchResultsReq(opHandle, FetchOrientation.FETCH_NEXT, batchSize);
                this.LogMessage(2, "ArrowResultSet", "Sending TFetchResultsReq to fetch the next batch of rows");
            }

            TFetchResultsResp resp;
            var syncObject = sessionClient.GetSyncRoot();
            // The session's client is shared, so calls on it are serialized on the session's sync
            // root.
            lock (syncObject) {
                resp = sessionClient.GetClient().FetchResults(req);
            }

            TStatus status = resp.GetStatus();
            // Any status other than success is thrown, so callers get either results or an
            // exception.
            if (status.GetStatusCode() != StatusCode.Success_Status) {
                throw new NotSupportedException2("ArrowResultSet", "Unexpected status: " + status.ToString());
            }

            return resp.GetResults();
        }

        public void LogMessage(int level, string source, string msg) {
            if (base.context.GetLogger() != null) {
                // Messages are prefixed with the bracketed source, as in [ArrowResultSet] Received
                // 2 ArrowBatches. Nothing is written when the context has no logger.
                base.context.GetLogger().ReportError(level, LogLevel.Default, "[" + source + "] " + msg);
            }
        }

        public override void Close() {
            // Releasing the reader first stops any parallel downloads before the base closes the
            // server operation.
            if (reader != null) {
                reader.ReleaseResources();
            }

            base.Close();
        }

        private NamedFieldList BuildFieldList(TTableSchema tableSchema) {
            ItemList<TColumnDesc> columnDescs = (ItemList<TColumnDesc>)tableSchema.GetColumns();
            string[] fieldNames = new string[columnDescs.CountItems()];
            FieldType[] fieldTypes = new FieldType[columnDescs.CountItems()];

            for (int i = 0; i < columnDescs.CountItems(); ++i) {
                TColumnDesc columnDesc = columnDescs.GetItemAt(i);
                // Only the first type entry of each column is used, so the field list has one
                // field per column, in schema order.
                TTypeEntry typeEntry = columnDesc.GetTypeDesc().GetTypes()[0];
                fieldNames[i] = columnDesc.GetColumnName();
                fieldTypes[i] = this.ToFieldType(typeEntry);
            }

            return new NamedFieldList(fieldNames, fieldTypes);
        }

        private FieldType ToFieldType(TTypeEntry typeEntry) {
            TPrimitiveTypeEntry primitiveTypeEntry = typeEntry.GetPrimitiveEntry();
            TypeCode sparkArrowTypeId = primitiveTypeEntry.GetTypeId();
            switch (sparkArrowTypeId) {
                case TypeCode.NULL_TYPE:
                    return new NullType(null);
                case TypeCode.BOOLEAN_TYPE:
                    return new BoolType(null);
                case TypeCode.TINYINT_TYPE:
                    return IntType.Create(true, 8);
                case TypeCode.SMALLINT_TYPE:
                    return IntType.Create(true, 16);
                case TypeCode.INT_TYPE:
                    return IntType.Create(true, 32);
                case TypeCode.BIGINT_TYPE:
                    return IntType.Create(true, 64);
                case TypeCode.FLOAT_TYPE:
                    return new FloatType();
                case TypeCode.DOUBLE_TYPE:
                    return new DoubleType();
                case TypeCode.DATE_TYPE:
                    return new Date32Type(null);
                case TypeCode.BINARY_TYPE:
                    return new BinaryType(null);
                // String, timestamp, decimal, character, nested and user-defined types all share
                // Utf8Type in the field list given to the batch reader.
                case TypeCode.STRING_TYPE:
                case TypeCode.TIMESTAMP_TYPE:
                case TypeCode.ARRAY_TYPE:
                case TypeCode.MAP_TYPE:
                case TypeCode.STRUCT_TYPE:
                case TypeCode.UNION_TYPE:
                case TypeCode.USER_DEFINED_TYPE:
                case TypeCode.DECIMAL_TYPE:
                case TypeCode.VARCHAR_TYPE:
                case TypeCode.CHAR_TYPE:
                    return new Utf8Type(null);
                default:
                    // Any other type id fails the whole field list, and with it the creation of
                    // the reader.
                    throw new Exception("Unsupported arrow type: " + sparkArrowTypeId);
            }
        }

        public override object GetValue(int columnIndex, int desiredType) {
            object o;
            int n;
            // Before any batch is loaded, every column reads as null.
            if (this.reader.GetCurrentBatch() == null) {
                return null;
            }

            o = this.reader.GetCurrentBatch().GetColumnValue(columnIndex);
            if (o == null) {
                return null;
            }

            n = base.columns[columnIndex].GetDataType();

            // -99 asks for the column's own type, which is what GetColumnValue passes.
            if (desiredType == -99) {
                desiredType = n;
            }

            // The first switch handles values by column type and returns early where no conversion
            // is needed. Values it does not return fall through to conversion by the desired type.
            switch (n) {
                case 6:
                    // For column type 6, the session time zone, when one is set, is appended to
                    // the text value.
                    if (!(timeZone == null)) {
                        o = ((string)o) + timeZone; //Time with timezone due to metadata columns
                    }
                    break;
                case 5:
                    // Column type 5 arrives as an int and becomes an object through
                    // DateConverter.ToDateObject. It is returned as is for desired types 5 and 6.
                    o = DateConverter.ToDateObject((int)o);
                    if (desiredType == 5 || desiredType == 6) {
                        return o;
                    }
                    break;
                case 8:
                case 14:
                case 15:
                    // For column types 8, 14 and 15, the raw value is kept when the same type is
                    // asked for, and type 16 gets its ToString text. For example, a type 8 column
                    // read with -99 returns the raw value.
                    if (desiredType == n) {
                        return o;
                    }
                    if (desiredType == 16) {
                        return o.ToString();
                    }
                    break;
                case 1:
                    if (desiredType == 1 || desiredType == 1 || desiredType == 1) {
                        return o;
                    }
                    if (desiredType == 16) {
                        return codec.FormatValue(o);
                    }
                    break;
                case 7:
                    break;
            }
            // For desired type 6, when ServerTimeZone is LOCAL in any letter case, the string
            // value is converted to local time. Otherwise it falls through.
            switch (desiredType) {
                case 6:
                    if (KeywordValidator.EqualsIgnoreCase(this.serverTimeZone, "LOCAL")) {
                        return ConfigStore.ToLocalTime((string)o);
                    }
                    break;
            }
            // Everything else goes through the codec as text, with the desired type and the
            // column's scale. A type 8 column asked for as type 3 ends here.
            return codec.ConvertValue(o.ToString(), ResolveLength(desiredType, columnIndex), base.columns[columnIndex].GetScale());
        }
    }
}
