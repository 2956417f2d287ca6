/*
 * Adapts the PostgreSQL data access layer to AlloyDB by overriding the provider name, data-access
 * name and connection factory with fixed values. It also offers a static check for names that
 * refer to this provider.
 */
namespace DataProvider
{
    internal class AlloyDbProvider : PostgreSqlDataAccess
    {
        public AlloyDbProvider(IDatabase database) : base(database)
        {
        }

        protected internal override ConnectionFactory CreateIdentifier(string name, string value, ConnectionProperties<string, string> properties)
        {
            // The factory comes only from the fixed provider string; the name, value and
            // properties arguments are not read.
            ConnectionFactory factory = ConnectionFactory.j("System.Data.CData.AlloyDB");
            return factory;
        }

        public override string GetProviderName()
        {
            string name = "System.Data.CData.AlloyDB";
            return name;
        }

        public static bool IsPostgreSqlName(string name)
        {
            return !StringUtil.vO(name) && (StringUtil.tN(name, "alloydb") || StringUtil.tN(name, "System.Data.CData.AlloyDB"));
        }

        public override string GetDataAccessName()
        {
            string name = "CDATAAlloyDBDataAccess";
            return name;
        }
    }
}
