using System.Linq;

namespace dgp220H
{
    /// <summary>
    /// Defines the storage where <see cref="vh"/> instance reads from before it feeds rows.
    /// </summary>
    internal sealed class lhK
    {
        /// <summary>
        /// The column information.
        /// </summary>
        public readonly XFN[] E;

        /// <summary>
        /// The read rows.
        /// </summary>
        public Xma<aFr> V = new Xma<aFr>();

        /// <summary>
        /// Initializes a new instance of the <see cref="lhK"/> class.
        /// </summary>
        /// <param name="metadata">The column information.</param>
        protected internal lhK(XFN[] metadata)
        {
            // The same array is kept, not copied.
            E = metadata;
        }
    }
}
