/*
 * Writes buffered rows to one table as a single BatchWriteItem request and records each row's
 * outcome in the log returned by cV, keyed by row index. Rows arrive through TK, then KL runs
 * WriteItems, which checks each row's key against the stored item through hvf. An insert is
 * dropped when the item exists, and an update or delete is dropped when it does not. Each built
 * item's JSON is mapped to its row index in rows_affected. The response callback KG removes items
 * the service left unprocessed, and every index still mapped afterwards is logged as a success.
 */
using System;
using System.Collections.Generic;

namespace dds230x {
    internal sealed class hvD : hvU, Dk, TL {
        private readonly UGL metadata_bag;
        private readonly bk execute;
        private readonly En connection;
        private readonly string table_name;
        private readonly koD operation_type;
        private readonly kmP<hUb> rows = new kmP<hUb>();
        private readonly hUb rows_affected = new hUb();
        private readonly hUb webservice_execute_log = new hUb();
        private string jsonExecuteRequestCmd = null;


        /// <summary>
        /// The bag must hold a kPZ under "query" and an En under "connection"; the casts throw
        /// otherwise.
        /// </summary>
        public hvD(UGL data_source_metadata_bag, bk execute) {
            kPZ operation_obj = (kPZ)data_source_metadata_bag.ec("query");
            metadata_bag = data_source_metadata_bag;
            connection = (En)data_source_metadata_bag.ec("connection");
            table_name = operation_obj.j().k();
            operation_type = operation_obj.C();
            this.execute = execute;
        }

        public string G() {
            return jsonExecuteRequestCmd;
        }

        public void KL(kTD transaction) {
            try {
                WriteItems();
            }
            catch (Exception e) {
                // Any exception during the write logs every buffered row as an InternalFailure
                // with text from @if.cs, then empties rows_affected.
                for (int i = 0; i < rows.fq(); i++) {
                    LogResult("InternalFailure", @if.cs(e), i);
                }
                rows_affected.Clear();
            }
        }

        private void WriteItems() {
            string batchWriteItemRequests = "/json/RequestItems/" + table_name;
            Tb bwis = new Tb();
            bwis.u(false);
            Tb bwir = new Tb();
            bwir.u(false);
            bwir.F(true);

            for (int j = 0; j < rows.fq(); j++) {
                bwir.u(); // increment index
                hvf iwf = new hvf();

                hUb row_data = new hUb();
                // Only key columns (kU) go into the lookup row handed to hvf.
                foreach (kZa key in execute.h) {
                    if (!key.kU()) {
                        continue;
                    }
                    row_data.v(key.Q(), rows.UO(j).u(key.Q()));
                }

                iwf.E(metadata_bag, row_data);
                if (operation_type == koD.INSERT) { // If insert in request body to ensure that presence of id do not result in update.
                    if (iwf.b()) {
                        LogResult("DuplicateItemException", "Duplicate primary key exists in table", j);
                        continue;
                    }
                } else {
                    if (iwf.b()) {
                        // For a non-insert, the item starts from the JSON returned by iwf.A()
                        // before the statement's columns are written over it.
                        bwir.u("$json", iwf.A());
                    } else {
                        LogResult("ItemDoesNotExist", "[ItemDoesNotExist] The conditional request failed.", j); // the conditional failed
                        continue;
                    }
                }

                // Every column of the statement, key or not, is written; a null value becomes a
                // NULL attribute in AddItemValue.
                foreach (kZa cd in execute.h) {
                    string storage_sys_path = cd.Q();
                    string item_value = (string)rows.UO(j).u(storage_sys_path);
                    AddItemValue(bwir, cd, storage_sys_path, item_value);
                }

                bwis.u(batchWriteItemRequests + "[" + j + "]/PutRequest/Item", bwir.ToString());
                // Keyed by the item JSON, so the unprocessed-item callback can map an item back to
                // its row.
                rows_affected.v(bwir.ToString(), j);
            }
            if (bwis.ToString().Length > 0) {
                bwis.u("$json.ReturnItemCollectionMetrics", "SIZE", Ta.i);
                SendBatchWrite(bwis.ToString());
            }

            // The entries left after the unprocessed-item callbacks are the rows the batch
            // accepted, and each is logged as a success.
            hUv keys = rows_affected.F();
            while (keys.Tw()) {
                int row_affected_key = (int)rows_affected.u(keys.TI());
                LogResult(null, null, row_affected_key);
            }
        }

        private void SendBatchWrite(string jsonExecuteRequestCmd) {
            hc requestProperties = hvj.x(connection);
            requestProperties.MF(hvj.r(connection));
            hvj.m(requestProperties, connection, "post", jsonExecuteRequestCmd.ToString(), "BatchWriteItem");

            Tv responseProperties = new Tv(metadata_bag);
            responseProperties.F(this); // use this object as the callback
            // Each unprocessed PutRequest Item under this path is collected as itemAggregate and
            // handed to KG.
            responseProperties.u("/json/UnprocessedItems/" + table_name);

            hUb unprocessedItemmapping = new hUb();
            unprocessedItemmapping.v("/json/UnprocessedItems/" + table_name + "/PutRequest/Item", "itemAggregate");
            responseProperties.hM(unprocessedItemmapping);
            responseProperties.F(this);

            hrW httpRequestData = new hrW(requestProperties, responseProperties);
            httpRequestData.E(jsonExecuteRequestCmd);
            httpRequestData.x("POST");
        }

        public void KG(UGL item_pool) {
            string unprocessedAggregation = item_pool.YV().OK("itemAggregate");
            // The lookup finds the row only when the aggregated item text equals the bwir string
            // stored as the key in WriteItems.
            int rows_affected_key = (int)rows_affected.u(unprocessedAggregation);

            LogResult("InternalServerError", "Internal Server Error. Probably quota exceed issue.", rows_affected_key);
            // Removing the entry keeps the row out of the success pass that follows the send.
            rows_affected.Remove(unprocessedAggregation);
        }
        // End of TL interface

        public hUb cV() {
            return webservice_execute_log;
        }


        public void TM(string bytearray) {
            jsonExecuteRequestCmd = bytearray;
        }

        public void TK(hUb rowData) {
            rows.Add(rowData);
        }

        public int cf() {
            return rows.fq();
        }

        private void AddItemValue(Tb bwir, kZa col, string storage_sys_path, string item_value) {
            string data_type = null;
            if (col != null) {
                data_type = col.VY("other:dynamodatatype");
            }

            // A null value is written as type NULL with value true.
            if (item_value == null) {
                data_type = "NULL";
                item_value = "true";
            } else if (@if.Fg(data_type)) {
                // With no declared type, a value that @if.Ak accepts is typed B; otherwise the
                // fallback below makes it S.
                try {
                    @if.Ak(item_value); // test if its a valid binary string
                    data_type = "B";
                }
                catch (Exception) { } // else it just remains a string, no worries.
            }

            if (@if.Fg(data_type)) { //Backup in case null at this point
                data_type = "S";
            }

            // The attribute path is built from the column path, the connection's separator and the
            // chosen type.
            string json_path = "$json." + hvj.r(storage_sys_path, hvj.g(connection), data_type);
            bwir.u(json_path, item_value, TW<TQ>.apq);
        }


        private void LogResult(string exception_type, string error, int index) {
            // A row counts as successful when it has no error text; e.g. LogResult(null, null, 3)
            // stores AffectedRows 1 and empty error fields under key 3.
            bool worked = @if.Fg(error);
            hUb web_service_error_log = new hUb();
            web_service_error_log.v("AffectedRows", worked ? "1" : "0");
            web_service_error_log.v("Success", @if.Fk(worked));
            web_service_error_log.v("ErrorStatusCode", exception_type ?? "");
            web_service_error_log.v("ErrorMessage", error ?? "");

            webservice_execute_log.v(index + "", web_service_error_log);
        }
    }
}
