/*
 * Returns a fixed list of seven schemas, each a row that pairs the session's catalog with one
 * schema name.
 */
namespace ixberia
{
    /// <summary>
    /// Lists the schemas available in the service.
    /// </summary>
    internal class IHR : IKK
    {
        public void wC(jU session, GZU command, IKF context)
        {
            // The catalog value from session.BZ() repeats on every row, and Uk() follows each
            // pair, so adding a schema means adding all three lines in that order.
            IIG _output = context.G();
            _output.VY("BaseCatalogName", session.BZ());
            _output.VY("BaseSchemaName", "InventoryManagement");
            _output.Uk();
            _output.VY("BaseCatalogName", session.BZ());
            _output.VY("BaseSchemaName", "Maintenance");
            _output.Uk();
            _output.VY("BaseCatalogName", session.BZ());
            _output.VY("BaseSchemaName", "Manufacturing");
            _output.Uk();
            _output.VY("BaseCatalogName", session.BZ());
            _output.VY("BaseSchemaName", "OrderManagement");
            _output.Uk();
            _output.VY("BaseCatalogName", session.BZ());
            _output.VY("BaseSchemaName", "ProductLifecycleManagement");
            _output.Uk();
            _output.VY("BaseCatalogName", session.BZ());
            _output.VY("BaseSchemaName", "SCMCommon");
            _output.Uk();
            _output.VY("BaseCatalogName", session.BZ());
            _output.VY("BaseSchemaName", "SupplyChainPlanning");
            _output.Uk();
        }
    }
}
