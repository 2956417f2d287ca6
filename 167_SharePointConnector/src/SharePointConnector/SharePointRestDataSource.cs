/*
 * Builds the connector's "rest" option bag and passes it to S. The bag holds provider settings and
 * a granular metadata discovery list that depends on the GetColumnsMetadata setting. It also holds
 * the SharePointListAdapter type, built-in function and parameter support, SUBSTRINGOF as an
 * unsupported operator, and numeric booleans. The schema name comes from the connection's schema
 * property through Pf.
 */
using System.Security.Cryptography;
namespace SharePointConnector {
#pragma warning disable 1591


	// Component to configure SharePoint metadata properties.
	internal class SharePointRestDataSource : SchemaQueryBase {
    
    public override void ConfigureOptions()
    {

        OptionBag options = new OptionBag();

        QueryOptionsHelper.I(options, ExpandFlag.LIST);
        ConnectorRegistry.RegisterProviderSettings(options);

            // KI receives "OnUse" as its second argument, and only a value matching "OnStart" adds
            // Columns to the discovery list. Any other value leaves just Tables and Views.
            bool OnStart = ODataHelper.Ko(ODataHelper.KI(FY().wR("GetColumnsMetadata"), "OnUse"), "OnStart");
            if (OnStart == true) {
            options.L(ExpandFlag.GRANULARMETADATADISCOVERY, "Tables", "Views", "Columns");
            } else {
            options.L(ExpandFlag.GRANULARMETADATADISCOVERY, "Tables", "Views");
            }
        
        options.L(ExpandFlag.TYPENAMEEXPRESSION, typeof(SharePointListAdapter)); 
        options.L(ExpandFlag.BUILTINFUNCTIONS, "*");
        options.L(ExpandFlag.DESCRIBEPARAMETERSUPPORTED, true);
        options.L(ExpandFlag.UNSUPPPORTEDLIKEOPERATORS, "SUBSTRINGOF");
        options.L(ExpandFlag.UNSUPPPORTEDREADOPERATORS, "SUBSTRINGOF");
        options.L(ExpandFlag.BOOLASNUMERIC, "WithoutPrecedence");
        options.L(ExpandFlag.INCALCCOLUMNMETADATA, true);

        options.L(ExpandFlag.DEFAULTURIPATH, QueryConstants.brg);
        this.S(@"rest", options);
            }
        protected internal override string GetSchemaName() {
          string val = ODataHelper.Pf(DR().wR("schema"));
          return val;
    }
    
    }
}
