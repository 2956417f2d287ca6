/*
 * Maps upper-case operation names to the command types that handle them, and registers a
 * DefaultResultFactory with ProviderRegistry. It also records the supported pseudo columns in
 * Options.
 */
namespace ODataConnector {
    internal class OperationRegistry {
        /// <summary>
        /// Both flags start false and nothing in this class changes them.
        /// </summary>
        public static bool Loaded = false;
        public static bool Ready = false;
        public static string[] PseudoColumnNames = new string[0];
        public static string[] ColumnAliases = null;
        public static KeyedRegistry<string, System.Type> OperationTypes = new KeyedRegistry<string, System.Type>();
        public static KeyedRegistry<string, System.Type> ExtraTypes = null;
        public static OptionSet Options = new OptionSet();
        /// <summary>
        /// Runs once, before the first use of any static member, in the order written; all eight
        /// keys are upper case.
        /// </summary>
        static OperationRegistry() {
            OperationTypes.C("MELMETRO.DYNAMICSNAVADOOPS.EXECUTEOPERATION", typeof(AssociationCommand));
            OperationTypes.C("MELMETRO.DYNAMICSNAVADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
            OperationTypes.C("MELMETRO.DYNAMICSNAVADOOPS.EXECUTESEARCH", typeof(SearchCommand));
            OperationTypes.C("MELMETRO.DYNAMICSNAVADOOPS.EXECUTEUPDATE", typeof(UpdateCommand));
            OperationTypes.C("MELMETRO.DYNAMICSNAVADOOPS.EXECUTEINSERT", typeof(InsertSelectCommand));
            OperationTypes.C("MELMETRO.DYNAMICSNAVADOOPS.EXECUTEDELETE", typeof(DeleteSelectCommand));
            OperationTypes.C("MELMETRO.DYNAMICSNAVADOOPS.GETCOLUMNS", typeof(ColumnsCommand));
            OperationTypes.C("MELMETRO.DYNAMICSNAVADOOPS.LISTENTITIES", typeof(ListEntitiesOperation));
            ProviderRegistry.y(new DefaultResultFactory());
            // The option string names five pseudo columns: Filter, QueryOptions, InlineColumns,
            // InlineData and DirectUrl.
            Options.q("PseudoColumns=Filter,QueryOptions,InlineColumns,InlineData,DirectUrl");
        }
    }
}
