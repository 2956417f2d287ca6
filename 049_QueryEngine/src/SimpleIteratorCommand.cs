/*
 * Runs a script file named by the source as an OperationIterator and collects its items. Unlike
 * PageIteratorCommand, it takes no permit or slot and sets no queue size, so nothing is released
 * afterwards. Start builds the iterator with the caller's headers or an empty set. GetResults,
 * called after Start, blocks until the iterator finishes or a wait returns false.
 */
namespace QueryEngine
{
    internal sealed class SimpleIteratorCommand : StatementExecutorBase // Iterator
    {
        public SimpleIteratorCommand(DataSourceSession paramSession, RequestContext2 paramContext, object paramObject, HeaderCollection paramHeaders, INotifier paramNotifier)
            : base(paramSession, paramContext, paramObject, paramHeaders)
        {
            notifier = paramNotifier;
        }

        public override void Start()
        {
            // The source must be a string or null; any other type makes this cast throw
            // InvalidCastException. An unresolved path leaves no iterator, and GetResults then
            // returns an empty list.
            var location = executionContext.ResolveFile((string)commandSource);
            var flag = location != null;
            if (flag)
            {
                var headers = ordinalMap;
                var flag2 = headers == null;
                if (flag2)
                {
                    headers = new HeaderCollection();
                }

                iterator = executionContext.CreateSourceExecution(commandTarget, location, headers, notifier);
            }

            var flag3 = iterator != null;
            if (!flag3)
            {
                return;
            }

            iterator.SetOverflowPolicy(1);
            iterator.SetTimeoutSeconds(-1);
            var flag4 = !(notifier is IDelayable);
            if (!flag4)
            {
                iterator.SetStateListener((IDelayable)notifier);
            }
        }

        public override TypedList<ColumnSpec2> GetResults()
        {
            var results = new TypedList<ColumnSpec2>();
            if (iterator == null)
            {
                return results;
            }

            while (!iterator.IsFinished() && iterator.TryWaitForItems(-1))
            {
                results.Add(iterator.ReadItem());
            }

            return results;
        }

        private INotifier notifier;

        private OperationIterator iterator;
    }
}
