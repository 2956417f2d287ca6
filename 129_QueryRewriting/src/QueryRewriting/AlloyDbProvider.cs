/*
 * Reports the fixed CData AlloyDB provider strings to DataProviderBase and builds a
 * ProviderConnection from the provider string; CreateProviderConnection uses none of its
 * arguments.
 */
namespace QueryRewriting
{
    internal class AlloyDbProvider: DataProviderBase
    {
        public AlloyDbProvider(ConnectionParams dataSource) : base(dataSource)
        {
        }
        protected internal override ProviderConnection CreateProviderConnection(string name, string connectionString, KeyedMap<string, string> properties)
        {
            ProviderConnection aReturn = ProviderConnection.y("System.Data.CData.AlloyDB");
            return aReturn;
        } // CreateProviderConnection

        public override string GetProviderName()
        {
            string providerName = "System.Data.CData.AlloyDB";
            return providerName;
        } // GetProviderName

        public static bool IsAlloyDbName(string name)
        {
            // Matches either the short form or the full provider string returned by
            // GetProviderName, each through Compare.sK; the Compare.yO test on name runs first and
            // short-circuits both.
            bool b = !Compare.yO(name) && (Compare.sK(name, "alloydb") || Compare.sK(name, "System.Data.CData.AlloyDB"));
            return b;
        } // IsAlloyDbName

        public override string GetDataAccessTypeName()
        {
            string aReturn = "CDATAAlloyDBDataAccess";
            return aReturn;
        } // GetDataAccessTypeName
    } // AlloyDbProvider
}
