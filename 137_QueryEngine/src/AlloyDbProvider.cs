/*
 * Makes the PostgreSQL schema provider open its connections through one fixed provider name. It
 * also recognizes that name, or a short form of it, as this provider.
 */
namespace QueryEngine
{
	internal class AlloyDbProvider : PostgreSqlSchemaProvider2
	{
		public AlloyDbProvider(IResultSource source)
			: base(source)
		{
		}

		protected internal override ConnectionProvider GetProvider(string providerName, string connectionString, SyncHashtable<string, string> properties)
		{
			// The name, connection string and properties are ignored, and the lookup always uses
			// the fixed name.
			return ConnectionProvider.ForName("System.Data.CData.AlloyDB");
		}

		public override string GetProviderName()
		{
			return "System.Data.CData.AlloyDB";
		}

		public static bool IsAlloyDbProvider(string name)
		{
			// Null or empty names give false; other names match either form, ignoring case.
			return (!StringUtil.IsNullOrEmpty(name) && (StringUtil.EqualsIgnoreCase(name, "alloydb") || StringUtil.EqualsIgnoreCase(name, "System.Data.CData.AlloyDB")));
		}
	}
}
