/*
 * Deletes a row through a REST call. It resolves the table name and metadata, builds the request
 * from the operation's parameters, and sends it with the resource-item JSON content type. It then
 * records exactly one affected row in the state, whatever the response contains. RD is empty, so
 * no response rows are kept.
 */
namespace ixberia
{
    internal class DeleteOperation : IKK, Rs
    {
        public void wC(jU connection, GZU table, IKF operation)
        {
            IIG state = operation.G();
            string tableName = OG.Yn(table.DD().JC().IB(), connection.ws());
            string tablePath = table.DD().b();
            WIP tableInfo = As.G((Pd)connection, connection.BZ(), tableName, tablePath, true, false);
            BL parameters = As.c(state, connection.BZ(), tableName, tablePath);
            IHV request = IHN.S(table.c(), parameters, tableInfo, table.r());
            ((IKY)request).G();

            // Plus signs in the request URI are turned into %20 before the request is created.
            IF httpRequest = IHN.j(connection, OG.QS(request.u(), "+", "%20"), true);
            httpRequest.F("application/vnd.oracle.adf.resourceitem+json");
            JsonRestClient client = new JsonRestClient(httpRequest, IHN.c(state, this, "/json/", false, null));
            client.c(new IHO());
            client.a();
            state.VY("@affectedrows", "1");
            state.Uk();
        }

        public void RD(IIG state)
        {
        }
    }
}
