/*
 * Fills static registries on first use of the class: a map from operation names to the types that
 * run them, and a settings table keyed by WWc values. It also offers two factory methods. The
 * static constructor runs before any member is read, so the tables are complete by the time
 * callers see them, while ResultTypes is left null. Settings values are stored as given: strings,
 * string arrays, a type, booleans and two values read from other classes.
 */
using System;

namespace ixberia
{
    /// <summary>
    /// Code Generation Manifest
    /// </summary>
    internal class CodeGenManifest {
        /// <summary>
        /// The constructor registers two entries here, with upper-case dotted names as keys.
        /// </summary>
        public static WNL<string, Type> OperationTypes;
        public static WNL<string, Type> ResultTypes;
        public static WWT Settings;
        static CodeGenManifest()
        {
            OperationTypes = new WNL<string, Type>();
            ResultTypes = null;
            Settings = new WWT();
            // The single format string carries millisecond precision and a literal T between date
            // and time.
            Settings.i((WWc)93, (object)new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffZ" });
            Settings.i((WWc)79, (object)GFL.chr);
            Settings.i((WWc)103, (object)typeof(IHP));
            Settings.i((WWc)141, (object)GWG.bph);
            Settings.i((WWc)47, (object)true);
            Settings.i((WWc)159, (object)true);
            Settings.i((WWc)48, (object)new string[] { "CreateSchema.RSB" });
            Settings.i((WWc)129, (object)new string[] { "COUNT" });
            // Holds exactly 50 "Table=Column" strings filled by index, so adding a pair means
            // growing the array too. ItemsV2 and ItemTemplates each appear twice, once with
            // LastUpdateDate and once with LastUpdateDateTime, so readers of key 118 meet repeated
            // table names.
            string[] lastUpdateColumns = new string[50];
            lastUpdateColumns[0] = "InventoryOnhandBalances=LastUpdateDate";
            lastUpdateColumns[1] = "ReceivingReceiptTransactionRequests=LastUpdateDate";
            lastUpdateColumns[2] = "UnitOfMeasureUsages=LastUpdateDate";
            lastUpdateColumns[3] = "InspectionPlans=LastUpdateDate";
            lastUpdateColumns[4] = "WorkDefinitions=LastUpdateDate";
            lastUpdateColumns[5] = "CrossReferenceRelationships=LastUpdateDateTime";
            lastUpdateColumns[6] = "GTINRelationships=LastUpdateDate";
            lastUpdateColumns[7] = "ItemCatalogs=LastUpdateDateTime";
            lastUpdateColumns[8] = "ItemCategories=LastUpdateDateTime";
            lastUpdateColumns[9] = "ItemsLOV=LastUpdateDate";
            lastUpdateColumns[10] = "ItemStructures=LastUpdateDateTime";
            lastUpdateColumns[11] = "ItemsV2=LastUpdateDateTime";
            lastUpdateColumns[12] = "ItemsV2=LastUpdateDate";
            lastUpdateColumns[13] = "ItemTemplates=LastUpdateDateTime";
            lastUpdateColumns[14] = "ItemTemplates=LastUpdateDate";
            lastUpdateColumns[15] = "NewItemRequests=LastUpdateDate";
            lastUpdateColumns[16] = "ProductChangeOrders=LastUpdateDate";
            lastUpdateColumns[17] = "ProductChangeOrdersV2=LastUpdateDateTime";
            lastUpdateColumns[18] = "ProductChangeRequests=LastUpdateDateTime";
            lastUpdateColumns[19] = "ProductProposals=LastUpdateDate";
            lastUpdateColumns[20] = "ProductUploads=LastUpdateDate";
            lastUpdateColumns[21] = "QualityIssues=LastUpdateDate";
            lastUpdateColumns[22] = "QualityProblemReports=LastUpdateDateTime";
            lastUpdateColumns[23] = "RelatedItemRelationships=LastUpdateDateTime";
            lastUpdateColumns[24] = "SpokeSystemItemRelationships=LastUpdateDateTime";
            lastUpdateColumns[25] = "SupplierProducts=LastUpdateDate";
            lastUpdateColumns[26] = "TradingPartnerItemRelationships=LastUpdateDateTime";
            lastUpdateColumns[27] = "TradingPartnerItems=LastUpdateDateTime";
            lastUpdateColumns[28] = "Carriers=LastUpdateDate";
            lastUpdateColumns[29] = "DefaultExpenditureTypesForSupplyChain=LastUpdateDate";
            lastUpdateColumns[30] = "InventoryOrganizations=LastUpdateDate";
            lastUpdateColumns[31] = "ItemUnitOfMeasureConversions=LastUpdateDate";
            lastUpdateColumns[32] = "PackagingStrings=LastUpdateDate";
            lastUpdateColumns[33] = "ProjectAttributeDefaultsForSupplyChain=LastUpdateDate";
            lastUpdateColumns[34] = "ProjectTypeCostExclusionsForSupplyChain=LastUpdateDate";
            lastUpdateColumns[35] = "ScheduleExceptions=LastUpdateDate";
            lastUpdateColumns[36] = "Schedules=LastUpdateDate";
            lastUpdateColumns[37] = "Shifts=LastUpdateDate";
            lastUpdateColumns[38] = "TransitTimes=LastUpdateDate";
            lastUpdateColumns[39] = "UnitOfMeasureClasses=LastUpdateDate";
            lastUpdateColumns[40] = "UnitsOfMeasure=LastUpdateDate";
            lastUpdateColumns[41] = "WorkdayPatterns=LastUpdateDate";
            lastUpdateColumns[42] = "B2bServiceProviders=LastUpdateDate";
            lastUpdateColumns[43] = "B2bTradingPartners=LastUpdateDate";
            lastUpdateColumns[44] = "CollaborationCustomerDemandUploads=LastUpdateDate";
            lastUpdateColumns[45] = "CollaborationOrderForecastHistory=LastUpdateDate";
            lastUpdateColumns[46] = "CollaborationOrderForecasts=LastUpdateDate";
            lastUpdateColumns[47] = "CollaborationParameters=LastUpdateDate";
            lastUpdateColumns[48] = "CollaborationSupplierOnHandQuantities=LastUpdateDate";
            lastUpdateColumns[49] = "CollaborationSupplyDataUploads=LastUpdateDate";
            Settings.i((WWc)118, (object)lastUpdateColumns);
            // Each key maps a name to the Type that handles it, not to an instance.
            OperationTypes.v("COREOPS.CREATESCHEMA", typeof(XT));
            OperationTypes.v("MELMETRO.ORACLESCMADOOPS.PROVIDEROPERATIONCALLER", typeof(IKA));
        }

        public static OF CreateDataAccess(Pd connection, WWd settings)
        {
            // Passes null as the third argument and returns the result of IKP.G unchanged.
            OF dataAccess = IKP.G(connection, settings, (OF)null);
            return dataAccess;
        }

        public static IKH CreateOperationState()
        {
            // Creates a new IHM on every call, returned through the IKH interface.
            IKH state = new IHM();
            return state;
        }
    }
}
