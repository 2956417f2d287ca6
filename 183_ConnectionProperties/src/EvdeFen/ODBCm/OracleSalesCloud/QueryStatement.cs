namespace EvdeFen.ODBCm.OracleSalesCloud
{
    /// <summary>
    /// A statement of the form '[keyword] QUERY text'
    /// </summary>
    class QueryStatement : CoC
    {
        /// <summary>
        /// The query text following the QUERY keyword
        /// </summary>
        private string query;

        public QueryStatement(CCJ catalog) : base(catalog)
        {
        }

        public string GetQuery()
        {
            return this.query;
        }

        public override void pX(WZ visitor) { }

        public QueryStatement(CAE q, CCJ catalog) : base(catalog)
        {
            q.g();
            // Consumes the first keyword and requires QUERY; the remaining text is stored as it
            // stands.
            q.c("QUERY");
            this.query = q.O();
        }

        public override object pG()
        {
            QueryStatement n = new QueryStatement(null);
            n.pV(this);
            return n;
        }

        protected override void pV(CoC o)
        {
            base.pV(o);
            QueryStatement n = (QueryStatement)o;
            // Only the query text is added to what the base copies.
            this.query = n.query;
        }
    }
}
