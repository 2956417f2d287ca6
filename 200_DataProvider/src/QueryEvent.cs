/*
 * Query event with type code 2, holding thread, timing, error, schema and SQL text.
 */
namespace DataProvider {
    internal class QueryEvent : BinlogEvent {
        public int ThreadId;

        public int ExecutionSeconds;

        public int ErrorCode;

        public string Schema;

        public string Sql;

        public QueryEvent() : base(2) {
        }
    }
}
