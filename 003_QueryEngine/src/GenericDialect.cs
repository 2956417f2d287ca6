namespace QueryEngine
{
    /// <summary>
    /// Dialect bound to a given connection.
    /// </summary>
    internal sealed class GenericDialect : IDialect
    {
        public GenericDialect(IQueryTranslator connection) : base(connection)
        {
        }

        /// <summary>
        /// The copy reuses the connection, so its quoter again comes from that connection's
        /// context.
        /// </summary>
        public override IDialect CreateInstance()
        {
            IDialect dialect = new GenericDialect(GetConnection());
            return dialect;
        }
    }
}
