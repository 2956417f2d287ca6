/*
 * Fetches a batch of change rows for the stored payload through ApiClient and reports them as
 * operation codes and name/value pairs. It uses the same codes 0, 1 and 2 as the text parser, plus
 * 3 when no row decides the type. ReadOperationType must run before ParseColumns, because it fills
 * changes and operationType, which ParseColumns then reads.
 */
using System;

namespace GoogleDrive.Metadata {
    /**
     * Reads changes encoded by the wal2json plugin, fetched as JSON through
     * the API client, and returns the operation type and the column or key
     * name/value pairs of each change.
     */
    internal class Wal2JsonParser : ChangeParserBase {
        /** Changes read from the replication queue */
        private ChangeList<ChangeRow> changes;
        /** The operation type of the current change */
        private int operationType;

        internal override void SetPayload(string c) {
            this.u = c;
        }

        /// <summary>
        /// A new ApiClient is built on each call, so every call replaces changes with a fresh
        /// result for u.
        /// </summary>
        internal override int ReadOperationType() {
            ApiClient client = new ApiClient(new ConnectionFactory().j());
            client.i(this.u, "/json");
            this.changes = client.W();
            // The first row whose kind BU does not skip fixes the code and returns; later rows are
            // not examined, and an unrecognised kind throws.
            for (int index = 0; index < this.changes.fn(); index++) {
                string kind = this.changes.yy(index).dU("change_kind");
                if (ConnectionStringUtil.BU(kind)) {
                    continue;
                }
                if (ConnectionStringUtil.cz(kind, "insert")) {
                    operationType = 0;
                } else if (ConnectionStringUtil.cz(kind, "update")) {
                    operationType = 1;
                } else if (ConnectionStringUtil.cz(kind, "delete")) {
                    operationType = 2;
                } else {
                    throw new System.Exception(
                    "Unknown operation type, data: " + u);
                }
                return operationType;
            }
            /* No more tuples to process */
            return 3;
        }

        internal override void ParseColumns(NameValueMap<string, string> c) {
            // Returns without touching c when ReadOperationType has not run or fetched no rows.
            if (this.changes == null || this.changes.fn() == 0) {
                return;
            }
            // Every row is read, not only the one that set operationType, and all rows' pairs go
            // to the same map under that single code.
            for (int index = 0; index < this.changes.fn(); index++) {
                ChangeRow row = this.changes.yy(index);
                // Code 2 reads the old-key arrays, and every other code reads the column arrays.
                if (this.operationType != 2) {
                    int id1, id2;
                    id1 = row.dv("change_columnnames");
                    id2 = row.dv("change_columnvalues");
                    // Names and values are paired by index, so mismatched counts throw rather than
                    // pair wrongly.
                    if (id1 != id2) {
                        throw new System.Exception(
                        "Failed to parse wal2json result, data" + u);
                    }
                    /* Read column name/value pairs */
                    for (int column = 0; column < id1; column++) {
                        string id;
                        string id3;
                        id = row.Bd("change_columnnames", column);
                        id3 = row.Bd("change_columnvalues", column);
                        c.D(id, id3);
                    }
                } else {
                    int id4, id5;
                    id4 = row.dv("change_oldkeys_keynames");
                    id5 = row.dv("change_oldkeys_keyvalues");
                    if (id4 != id5) {
                        throw new System.Exception(
                        "Failed to parse wal2json result, data" + u);
                    }
                    /* Read key name/value pairs */
                    for (int column = 0; column < id4; column++) {
                        string id;
                        string id3;
                        id = row.Bd("change_oldkeys_keynames", column);
                        id3 = row.Bd("change_oldkeys_keyvalues", column);
                        c.D(id, id3);
                    }
                }
            }
        }
    }
}
