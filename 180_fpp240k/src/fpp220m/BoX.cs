namespace fpp220m
{
    ///<summary>Contains a single result set.  This object is meant for internal use only.</summary>
    internal class BoX : BoJ
    {
        /// <summary>
        /// Constructs the result set.
        /// </summary>
        /// <param name="query">The query string.</param>
        /// <param name="protocol">The protocol variation.</param>
        /// <param name="protocolVersion">The protocol version.</param>
        /// <param name="owner">The owning connection.</param>
        /// <param name="status">Query status source.</param>
        public BoX(string query, Jau protocol, int protocolVersion, Bdn owner, BoT status) : base(query, protocol, protocolVersion, owner, status) {}

        /// <summary>
        /// Gets the command message to be sent to the server.
        /// </summary>
        /// <param name="type">The type of the command.</param>
        /// <param name="flag">The flag.</param>
        /// <param name="notWatched">Whether the query is not watched.</param>
        /// <returns>The command message.</returns>
        protected internal override Bum Fw(Big type, bool flag, bool notWatched)
        {
            // The extended query message is used for these protocol versions, or when a portal is
            // needed; otherwise a simple query is sent.
            bool extendedProtocol = mm.R(v()) || mm.B(v());
            // A portal is used only when the flag is set and the connection allows it.
            bool usePortal = flag && H().ys();
            Bum message;
            if (extendedProtocol || usePortal)
            {
                message = new Biq(Big.ExtendedQuery, flag, notWatched, this.B(), H(), this, this.U(), v(), null, this.B(true), this.n(usePortal));
            }
            else
            {
                message = new Buz(Big.SimpleQuery, flag, notWatched, this.B(), H(), this, "");
            }
            return message;
        }

        /// <summary>
        /// Closes this result set and releases the statement.
        /// </summary>
        protected internal override void la(bool release)
        {
            // The statement is always released, whatever the caller passes.
            base.la(true);
        }
    }
}
