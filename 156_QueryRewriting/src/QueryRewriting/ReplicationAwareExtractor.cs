/*
 * Starts a delete-only change extraction when UseAdvancedReplication is on (true by its fallback
 * argument) and the query is a Select. The query's condition must also pass
 * HasReplicateDateColumn, and its table must have a ReplicateDateTimeColumn.
 */
namespace QueryRewriting {
using System;

internal class ReplicationAwareExtractor
        : ChangeRecordExtractor, IKeyProvider2, IReportVisitor {

        public void ApplyKey(RequestContext context) {
            Connection connection = (Connection) context.Bn("connection");
            System.Boolean useAdvancedReplication = connection.GetSettingBool("UseAdvancedReplication", true);
            if (useAdvancedReplication) {
                ICommandText query = (ICommandText) context.Bn("query");
                if (ChangeOperation.Select == query.Y() && this.HasReplicateDateColumn(query.Sn().Tf()) && HasReplicateDateTimeColumn(context, query.Sn().W()))
                    this.ExtractChanges(context, true);
            }
        }

        private static System.Boolean HasReplicateDateTimeColumn(RequestContext context, System.String tableName) {
            System.Boolean found = false;
            // The scan runs from the last column, and string.Equals makes the match exact and
            // case-sensitive.
            ColumnInfo2[] columns = ColumnMapRewriter.J(context, tableName);
            for (System.Int32 index = columns.Length - 1; index >= 0; index--) {
                if (columns[index].J().Equals("ReplicateDateTimeColumn")) {
                    found = true;
                    break;
                }
            }

            return found;
        }

}
}
