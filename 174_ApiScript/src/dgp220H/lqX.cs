namespace dgp220H
{
    /// <summary>
    /// Defines the factory to create the upstream reader that runs a dummy request and returns an empty result.
    /// </summary>
    internal sealed class lqX : lby
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="lqX"/> class.
        /// </summary>
        /// <param name="connection">The MongoDB connection.</param>
        /// <param name="dbCommand">The MongoDB database command you want to run.</param>
        /// <param name="fetch">The fetch size of the query.</param>
        /// <param name="metadata">The column information.</param>
        public lqX(ba connection, lmK dbCommand, XbD fetch, Xcv metadata)
            : base(connection, dbCommand, fetch, metadata)
        {
        }

        /// <summary>
        /// Reads the dummy result set.
        /// </summary>
        protected internal override vh HO()
        {
            // First, create the rows with the meta data information.
            x = new lvg(E, this.l);

            // In addition, execute the successive process retrieving the result of the dummy query.
            x.WM(G);

            // The dummy request is sent with the command's own document and projection, but its
            // reply is never returned; only the empty result below reaches the caller.
            lhw dummyResource = new lhw(dla, lND.E, this.l.dkd);
            // A value of -1 is also passed as the last argument when the request is built in the
            // eval iterator; here it is stored on the resource before the request runs.
            dummyResource.L = -1;
            dummyResource.e = x.cy();
            dummyResource.X = x.cW();
            // The reply handler only maps the "ok" and "n" fields of the reply.
            lhv handler = new lhm(this.l, lqO.I("ok,n", "ok,n"));
            lhj requestBuilder = new lhj(U, dummyResource, handler);
            // The request must be built and sent before the empty result is returned, so the
            // server still runs the command.
            requestBuilder.cH();
            requestBuilder.ct();

            // Return the empty result of the dummy query.
            lhK result = new lhK(new XFN[0]);
            // With no columns and no rows, readers see zero columns and a row count of zero.
            vh unsorted_rs = new lhP(result);
            return unsorted_rs;
        }
    }
}
