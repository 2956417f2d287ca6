/*
 * Fetches a result one page at a time, carrying the "rows@next" value read from the last row of
 * each page into the metadata of the next request. GetRawRows runs one page and caches it in
 * ResolvedRows. HasRows decides whether another page follows and clears that cache, so the next
 * GetRawRows call runs a new request.
 */
using System.Runtime;
using System.Security.Permissions;
using System.Data.Common;

namespace DataProvider
{
    // Sequential Pipeline
    internal sealed class ContinuationPageReader : MetaQueryStatementBase
    {
        private string nextKey;
        private string lastKey;
        public ContinuationPageReader(ProviderBase2 session, MongoConnection connection, StatementBase statement, CommandRequest command, QueryParameters arguments, int ordinal, object state, int behavior, ExecutionMode mode, ExtendedProperties metadata)
        : base(session, connection, statement, command, arguments, ordinal, state, behavior, mode, metadata)
        { }
        protected internal override ItemList<IPropertyBag> GetRawRows()
        {
            if (null != ResolvedRows) { return ResolvedRows; } // Peek
            // The key goes into a copy of the metadata, so the shared Metadata stays unchanged.
            // Recording lastKey keeps the same key from being requested twice.
            ExtendedProperties properties; if (!StringUtil.IsNullOrEmpty(nextKey) && !StringUtil.EqualsIgnoreCase(nextKey, lastKey)) { properties = CopyMetadata(this.Metadata); properties.Set("rows@next", nextKey);lastKey = nextKey; }
            else { properties = this.Metadata;}
            // Get page
            if (0 == Limit) { Limit = Clock.CurrentTimeMillis(); }
            nextKey = null;CommandBase2 command = Session.CreateCommandContext(Command, Arguments, Ordinal, Behavior, State, properties, Options);ThrowOnErrors(command);this.ResolvedRows = command.ExecuteReader();
            if (ResolvedRows.Size() > 0) { IPropertyBag last = ResolvedRows.Get(ResolvedRows.Size() - 1);nextKey = ReadNextKey(last); }
            LogPage(nextKey, ResolvedRows.Size());Limit = Clock.CurrentTimeMillis();return ResolvedRows;
        }

        // Check more
        public override bool HasRows()
        {
            if (HandleFactory.IsSchemaOnly(Behavior) || HandleFactory.IsSingleRow(Behavior)) { return false; }
            // More pages follow only when a key was read and it differs from the one last sent.
            if (!(StringUtil.IsNullOrEmpty(nextKey) || StringUtil.EqualsIgnoreCase(nextKey, lastKey)))
            {
                ResolvedRows = null; return true;
            }
            return false;
        }

        private string ReadNextKey(IPropertyBag row)
        {
            string key = row.GetString("rows@next");
            return (StringUtil.IsNullOrEmpty(key) || (null != nextKey && key.Equals(nextKey))) ? null : key;
        }

        private void LogPage(string key, int count)
        {
            // An empty key marks the final page, which logs the whole query with the running
            // total. For example, after pages of 100 and 100, ResultIndex is 200, and a last page
            // of 40 logs 240. Earlier pages only add their count to ResultIndex.
            if (StringUtil.IsNullOrEmpty(key) && null != Statement)
            {   
                BulkInserter.LogPage(Connection, key, count, Limit);
                BulkInserter.LogQuery(Connection, Command.GetStatement(), 0, ResultIndex + count, Statement.StartTicks);
            }
            else
            {   // Log
                this.ResultIndex += count; BulkInserter.LogPage(Connection, key, count, Limit);
            }
        }
    }
}
