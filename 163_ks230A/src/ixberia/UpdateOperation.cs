/*
 * Follows the same steps as the insert operation, except that table metadata comes from DN(), the
 * body is built for "update", and the client sends with L().
 */
namespace ixberia
{
    /// <summary>
    /// Sends an update request for the targeted table and collects the returned rows.
    /// </summary>
    internal class UpdateOperation : IKK, Rs
    {
        public void wC(jU connection, GZU table, IKF operation)
        {
            IIG state = operation.G();
            string tableName = OG.Yn(table.DN().JC().IB(), connection.ws());
            string tablePath = table.DN().b();
            WIP tableInfo = As.G((Pd)connection, connection.BZ(), tableName, tablePath, true, false);
            BL parameters = As.c(state, connection.BZ(), tableName, tablePath);
            IHV request = IHN.S(table.c(), parameters, tableInfo, table.r());
            ((IKY)request).G();

            // Plus signs in the request URI become %20 before sending.
            IF httpRequest = IHN.j(connection, OG.QS(request.u(), "+", "%20"), true);
            httpRequest.F("application/vnd.oracle.adf.resourceitem+json");
            JsonRestClient client = new JsonRestClient(httpRequest, IHN.c(state, this, "/json/", false, null));
            client.c(new IHO());
            client.o(IHN.b("/json/", request.a(), connection, tableName, "update"));
            client.L();

            IHN.d(state, this._rows, this._schema);
        }

        public void RD(IIG state)
        {
            // The schema is taken from the first row only, and later rows' schemas are not read.
            if (this._schema == null)
            {
                this._schema = (IYF)state.Uh().UI();
            }
            this._rows.Add((IYM)state.Uh().UO());
        }

        /// <summary>
        /// The list is never cleared, so rows pile up across calls on the same instance.
        /// </summary>
        private GqI<IYM> _rows = new GqI<IYM>();
        private IYF _schema = null;
    }
}
