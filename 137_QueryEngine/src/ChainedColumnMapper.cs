/*
 * Runs several column mappers in sequence, so that each one receives the columns produced by the
 * one before it.
 */
namespace QueryEngine
{
    internal sealed class ChainedColumnMapper : IStatusListener
    {
        private ItemList<IStatusListener> mappers;

        /// <summary>
        /// Order matters: a runs before b, so b sees a's output.
        /// </summary>
        public ChainedColumnMapper(IStatusListener a, IStatusListener b)
        {
            mappers = new ItemList<IStatusListener>();
            mappers.Add(a);
            mappers.Add(b);
        }

        /// <summary>
        /// Each mapper gets a fresh message. Its output G becomes the next mapper's input columns,
        /// while a null G passes the current columns on unchanged. a.G ends as the last non-null
        /// output, or null if no mapper produced one. For example, if a renames and b leaves G
        /// null, a.G holds a's columns.
        /// </summary>
        public void qm(StatusMessage a)
        {
            bool flag = mappers == null;
            if (!flag)
            {
                IColumnInfo[] array = null;
                StatusMessage message = new StatusMessage(a.a, a.s);
                ColumnEnumerator<IStatusListener> enumerator = mappers.CreateEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IStatusListener current = enumerator.Current;
                        current.qm(message);
                        flag = (message.G != null);
                        if (flag)
                        {
                            array = message.G;
                            message = new StatusMessage(a.a, array);
                        }
                        else
                        {
                            message = new StatusMessage(a.a, message.s);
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
                a.G = array;
            }
        }
    }
}
