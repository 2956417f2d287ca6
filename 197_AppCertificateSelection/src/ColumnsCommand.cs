/*
 * Reports a collection's keys as column metadata. ExecuteColumns passes the table name as the
 * collection, plus an optional sampling depth from rowScanDepth, to a ListKeysCommand with itself
 * as handler. DescribeColumn turns one key record into column properties.
 */
using System;

namespace App.CertificateSelection {
    internal class ColumnsCommand : MongoOperationBase, ServiceOperation, IOperationHandler {
        private string tableName = "";

        public string GetEmptyString() {
            string result = "";
            return result;
        }

        public void ExecuteColumns(ExecutionContext execContext) {
            Initialize(execContext);
            tableName = execContext.Of("table");
            connectionParams.Nr("collection", tableName);
            string scanDepth = execContext.Of("rowScanDepth");
            if (scanDepth != null) {
                connectionParams.Nr("sampling", scanDepth);
            }
            execContext.Tr(new ListKeysCommand(), connectionParams, this);
        }

        public void DescribeColumn(OperationParams key) {
            string keyName = key.gc("keyname");
            context.PL("columnname", keyName);
            context.PL("isreadonly", "false");
            // The key matched against _id is the key column, read-only and not auto-increment;
            // every other key is a writable non-key column.
            if (StringUtil.n(keyName, "_id")) {
                context.PL("iskey", "true");
                context.PL("isreadonly", "true");
                context.PL("isautoincrement", "false");
            }
            else {
                context.PL("iskey", "false");
            }
            string dataType = key.gc("datatype");
            context.PL("DataSourceDataType", dataType);
            // Types starting with bson:, such as bson:ObjectId, are reported as string; any other
            // type passes through unchanged.
            if (dataType.StartsWith("bson:")) {
                context.PL("systemdatatype", "string");
            }
            else {
                context.PL("systemdatatype", dataType);
            }
            context.ON();
        }
    }
}
