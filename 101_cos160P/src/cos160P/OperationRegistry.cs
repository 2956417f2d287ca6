/*
 * Static setup for the connector, done once by the static constructor before any member of
 * OperationRegistry is first used. It maps ten uppercase command names to their handler types in
 * OperationTypes, adds a ConnectorFactory to ItemRegistry, passes the pseudo-column list to
 * ConnectionSettings.X and registers the COUNT aggregate. The fields are assigned before the
 * registration calls that use them, and ExcludedNames and ProviderTypes are left null.
 */
using System;

namespace cos160P {
    class OperationRegistry {
        public static bool IsInitialized;
        public static bool IsDisabled;
        public static string[] PseudoColumnNames;
        public static string[] ExcludedNames;
        public static EntityMap<string, Type> OperationTypes;
        public static EntityMap<string, Type> ProviderTypes;
        public static ConfigStore ConnectionSettings;
        static OperationRegistry() {
            IsInitialized = false;
            IsDisabled = false;
            // "COUNT" matches the name given to CountAggregate below and the name its
            // ReadColumnValue checks for.
            PseudoColumnNames = new string[] { 
                "COUNT"
            };
            ExcludedNames = null;
            OperationTypes = new EntityMap<string, Type>();
            ProviderTypes = null;
            ConnectionSettings = new ConfigStore();
            // The keys share one prefix and differ only in their last segment, for example
            // EXECUTESEARCH for SearchOperation.
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.EXECUTEOPERATION", typeof (ExecuteOperation));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.GETOAUTHACCESSTOKEN", typeof (GetOAuthAccessTokenOperation));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.GETOAUTHAUTHORIZATIONURL", typeof (GetOAuthAuthorizationUrlOperation));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.TESTCONNECTION", typeof (TestConnectionOperation));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.EXECUTESEARCH", typeof (SearchOperation));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.EXECUTEUPDATE", typeof (UpdateOperation));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.EXECUTEINSERT", typeof (InsertOperation2));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.EXECUTEDELETE", typeof (DeleteOperation));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.GETCOLUMNS", typeof (GetColumnsOperation));
            cos160P.OperationRegistry.OperationTypes.W("MELMETRO.MSPROJECTADOOPS.LISTENTITIES", typeof (ListEntitiesOperation));
            // The cast to DataItem is needed because ConnectorFactory derives from it, and
            // PushUnique takes that base type.
            ItemRegistry.PushUnique((DataItem) new ConnectorFactory());
            cos160P.OperationRegistry.ConnectionSettings.X("PseudoColumns=Filter,QueryOptions,InlineColumns,InlineData,DirectUrl");
            // Registers COUNT with type "int" and with 1 passed as both the minimum and the
            // maximum argument count.
            PseudoColumnRegistry.q((FormulaInfo) new CountAggregate("COUNT", "int", 1, 1));
        }
    }
}
