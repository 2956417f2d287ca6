/*
 * Runs two column visitors in sequence over one column array, feeding each the rows the previous
 * one produced and reporting the final replacement back on the caller's arguments.
 */
namespace DataProvider
{
    internal sealed class CompositeVisitor : IErrorReporter
    {
        private RecordList2<IErrorReporter> visitors;

        public CompositeVisitor(IErrorReporter first, IErrorReporter second)
        {
            visitors = new RecordList2<IErrorReporter>();
            visitors.Add(first);
            visitors.Add(second);
        }

        public void Process(ResultEventArgs2 args)
        {
            ConnectionSettings5[] updated;
            ResultEventArgs2 current;
            IErrorReporter visitor;
            if (visitors == null)
            {
            }
            else
            {
                updated = null;
                // Each visitor gets a fresh argument object, so updatedRows left by one visitor is
                // never mistaken for output of the next.
                current = new ResultEventArgs2(args.source, args.rows);

                ItemEnumerator<IErrorReporter> enumerator = visitors.CreateEnumerator();
                try
                {

                    for (; enumerator.MoveNext();)
                    {
                        visitor = enumerator.Current;
                        visitor.Process(current);
                        // If the first visitor replaces the rows and the second does not, the
                        // second still sees the first one's rows and they remain the result.
                        if (current.updatedRows != null)
                        {
                            updated = current.updatedRows;
                            current = new ResultEventArgs2(args.source, updated);
                        }
                        else
                        {
                            current = new ResultEventArgs2(args.source, current.rows);
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }

                // Null here means no visitor supplied replacement rows.
                args.updatedRows = updated;
            }
        }
    }
}
