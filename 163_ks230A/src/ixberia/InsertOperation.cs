/*
 * Builds an insert request for a table, sends it, and then passes the collected schema and rows to
 * IHN.d. The flow is: resolve the table and its metadata, build a body for "insert", and send it
 * through a JsonRestClient. The client's handler is created from the state and this object. RD
 * stores the schema from the first row it sees, and every row, each read through state.Uh().
 */
namespace ixberia
{
    /// <summary>
    /// Sends an insert request for the targeted table and collects the returned rows.
    /// </summary>
    internal class InsertOperation : IKK, Rs
    {
        public void wC(jU connection, GZU table, IKF operation)
        {
            IIG state = operation.G();
            string tableName = OG.Yn(table.Da().JC().IB(), connection.ws());
            string tablePath = table.Da().b();
            WIP tableInfo = As.G((Pd)connection, connection.BZ(), tableName, tablePath, true, false);
            BL parameters = As.c(state, connection.BZ(), tableName, tablePath);
            IHV request = IHN.S(table.c(), parameters, tableInfo, table.r());
            ((IKY)request).G();

            // Plus signs in the request URI become %20 before sending.
            IF httpRequest = IHN.j(connection, OG.QS(request.u(), "+", "%20"), true);
            httpRequest.F("application/vnd.oracle.adf.resourceitem+json");
            JsonRestClient client = new JsonRestClient(httpRequest, IHN.c(state, this, "/json/", false, null));
            client.c(new IHO());
            client.o(IHN.b("/json/", request.a(), connection, tableName, "insert"));
            client.d();

            IHN.d(state, _rows, _schema);
        }

        public void RD(IIG state)
        {
            // The schema is taken from the first row only, and later rows' schemas are not read.
            if (this._schema == null)
            {
                this._schema = (IYF)state.Uh().UI();
            }
            _rows.Add((IYM)state.Uh().UO());
        }

        public InsertOperation()
            : base()
        {
        }

        /// <summary>
        /// The list is never cleared, so rows pile up across calls on the same instance.
        /// </summary>
        private GqI<IYM> _rows = new GqI<IYM>();
        private IYF _schema = null;
    }
}
