namespace dgp220H
{
    /// <summary>
    /// Defines the factory that creates the upstream reader for the query object.
    /// </summary>
    internal sealed class lqN : lqv
    {
        private readonly ba connection;
        private readonly lmK dbCommand;
        private readonly object sortInfo;
        private readonly Xcv metaInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="lqN"/> class.
        /// </summary>
        /// <param name="connection">The MongoDB connection.</param>
        /// <param name="dbCommand">The MongoDB database command you want to run.</param>
        /// <param name="sortInfo">The query object.</param>
        /// <param name="metaInfo">The column information.</param>
        public lqN(ba connection, lmK dbCommand, object sortInfo, Xcv metaInfo)
        {
            this.connection = connection;
            this.dbCommand = dbCommand;
            this.sortInfo = sortInfo;
            this.metaInfo = metaInfo;
        }

        /// <summary>
        /// Creates the upstream reader.
        /// </summary>
        public lby HE()
        {
            lby rd = null;
            // The kind of parsed statement decides which reader is built; any other kind is
            // rejected as not implemented.
            if (sortInfo is Xgv)
            {
                Xgv selectCommand = (Xgv)sortInfo;

                // Ensure the column definitions of the query.
                OO sortDoc = DT.T(this.connection, null, lqh.G(selectCommand.bl(), this.dbCommand.j()), selectCommand.bl().Y());
                // Ensure the column definitions of the projection.
                lqD modifier = null;
                // The projection definitions are loaded only when the select has one; otherwise
                // the checker gets an empty projection list.
                if (selectCommand.kF())
                {
                    OO projDoc = DT.T(this.connection, null, lqh.G(selectCommand.bl().e().Q(), this.dbCommand.j()), selectCommand.bl().e().Q().Y());
                    modifier = new lqD(sortDoc, projDoc);
                }
                else
                {
                    modifier = new lqD(sortDoc);
                }
                // The operator-type check runs on the select before its reader is created, so an
                // unsupported filter fails early.
                selectCommand.gu(modifier);
                rd = new lbm(this.connection, this.dbCommand, (XbD)sortInfo, this.metaInfo);
            }
            else if (sortInfo is XhT)
            {
                XhT aggr = (XhT)sortInfo;
                // Aggregations with and without this value are read by different readers.
                if (aggr.j() != null)
                {
                    rd = new lbO(this.connection, this.dbCommand, aggr);
                }
                else
                {
                    rd = new lbi(this.connection, this.dbCommand, aggr, this.metaInfo);
                }
            }
            else if (sortInfo is lhi)
            {
                // The parsed shell command.
                rd = new lbs(this.connection, this.dbCommand, (lhi)sortInfo);
            }
            else
            {
                // Any other kind of parsed statement is not supported.
                throw lNg.X(null, "This feature has not yet been implemented.");
            }

            return rd;
        }
    }
}
