/*
 * Carries one connection's server switches, variables, databases and accounts, filled field by
 * field in DaemonServer.CreateConnection.
 */
namespace App.Keyed
{
    internal sealed class SessionSnapshot
    {
        public bool HasCertificate;
        public bool InternalDataTrace;
        public bool EnableTransactions;
        public bool EnableGrant;

        public SessionVariables GlobalSettings;

        public ParameterList<DatabaseDefinition> Databases;
        public ParameterList<Account> Accounts;

        /// <summary>
        /// Only "GLOBAL", compared case-insensitively, selects GlobalSettings; null or any other
        /// scope selects SessionSettings.
        /// </summary>
        public SessionVariables GetScope(string scope)
        {
            SessionVariables result;
            if (scope != null && (TextComparer.EqualsIgnoreCase(scope, "GLOBAL")))
            {
                result = GlobalSettings;
            }
            else
            {
                result = SessionSettings;
            }
            return result;
        }

        public SessionVariables SessionSettings;
    }
}
