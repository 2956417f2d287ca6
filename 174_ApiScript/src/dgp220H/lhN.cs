using System.Linq;

namespace dgp220H
{
    /// <summary>
    /// Defines the factory to create the upstream reader that removes columns.
    /// </summary>
    internal sealed class lhN : lhv
    {
        private readonly lqO[] E;

        /// <summary>
        /// Initializes a new instance of the <see cref="lhN"/> class.
        /// </summary>
        /// <param name="connection">The MongoDB connection.</param>
        /// <param name="jsonPath">The path to remove from the original results.</param>
        protected internal lhN(lNO connection, lqO[] jsonPath)
        {
            this.h = connection;
            this.E = jsonPath;
        }

        /// <summary>
        /// Creates the filter to remove columns from the original results.
        /// </summary>
        internal override lmv Wy(lmq downstream)
        {
            // A new filter is built for each downstream, and all of them share the same paths.
            lmv mOve = new lhF(this.h, downstream, this.E);
            return mOve;
        }
    }
}
