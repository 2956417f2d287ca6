/*
 * Produces a fixed list of nine schema names, each paired with the catalog name returned by
 * connection.xe(), in the order written.
 */
using System.Runtime.CompilerServices;


namespace ks230A {
    /// <summary>
    /// Summary description for GetCollections.
    /// </summary>
    internal class laC : ljN {
        /// <summary>
        /// Lists the Oracle Fusion SCM schemas of the catalog.
        ///
        /// The result set has two columns: BaseCatalogName and BaseSchemaName.
        /// </summary>
        public void xB(du connection, PNz query, ljt procedure) {
            // There is one VI/VI/NJ block per schema name. Both columns are set before NJ, and the
            // catalog value is read again from connection.xe() in every block. Adding a schema
            // means copying a whole block, with its own NJ call.
            XgF output = procedure.s();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "InventoryManagement");
            output.NJ();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "Maintenance");
            output.NJ();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "Manufacturing");
            output.NJ();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "OrderManagement");
            output.NJ();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "ProductLifecycleManagement");
            output.NJ();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "SCMCommon");
            output.NJ();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "ServiceLogistics");
            output.NJ();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "SupplyChainCollaborationAndVisibility");
            output.NJ();
            output.VI("BaseCatalogName", connection.xe());
            output.VI("BaseSchemaName", "SupplyChainPlanning");
            output.NJ();
        }
    }
}
