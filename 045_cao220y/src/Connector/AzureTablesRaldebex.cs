/*
 * Two internal classes form a chain whose constructors pass the connection string and name
 * unchanged down to DBConnection.
 */
namespace Connector
{
    internal class AzureTables : DBConnection
    {
        public AzureTables(string connectionString, string name) : base(connectionString, name)
        {
        }
    }

    internal class AzureTablesConnector : AzureTables
    {
        /// <summary>
        /// Adds no members; both arguments reach DBConnection through AzureTables.
        /// </summary>
        public AzureTablesConnector(string connectionString, string name) : base(connectionString, name)
        {
        }
    }
}
