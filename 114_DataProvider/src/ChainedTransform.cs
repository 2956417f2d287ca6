/*
 * Combines two row sinks. Transform runs them in order, each on a fresh Xd built from p0.m plus
 * the column array the previous sink produced, then writes the last produced array back to p0.W.
 * TransformFirst forwards only to the first sink, so per-row handling never reaches the second.
 */
namespace DataProvider
{
    /// <summary>
    /// Represents the composite cache transform class for many cache functions chained.
    /// </summary>
    internal sealed class ChainedTransform : IRowSink
    {
        private ItemList<IRowSink> transforms;

        /// <summary>
        /// Initializes a new instance of the ChainedTransform class.
        /// </summary>
        public ChainedTransform(IRowSink p0, IRowSink p1)
        {
            transforms = new ItemList<IRowSink>();
            transforms.Add(p0);
            transforms.Add(p1);
        }

        public void Transform(Xd p0)
        {
            if (transforms == null)
            {
                return;
            }
            ColumnInfo[] update = null;
            // Works on a copy so that p0.W changes only once, after every sink has run.
            Xd pre = new Xd(p0.m, p0.f);
            Cursor<IRowSink> mappings = transforms.u();
            try
            {
                while (mappings.MoveNext())
                {
                    IRowSink mapping = mappings.Current;
                    mapping.Transform(pre);
                    // When a sink leaves W null, the next sink gets the same f columns. update
                    // keeps the last non-null array, or stays null if no sink set one.
                    if (pre.W != null)
                    {
                        update = pre.W;
                        pre = new Xd(p0.m, update);
                    }
                    else
                    {
                        pre = new Xd(p0.m, pre.f);
                    }
                }
            }
            finally
            {
                if (mappings != null) ((System.IDisposable) mappings).Dispose();
            }

            p0.W = update;
        }

        public void TransformFirst(Xd p0)
        {
            if (transforms == null)
            {
                return;
            }
            // Only the first sink sees per-row calls.
            if (transforms.G() > 0)
            {
                transforms.iJ(0).Transform(p0);
            }
        }
    }
}
