/*
 * Returns the first name from LdapConnectionFactory.Options under ConnectionFlag.ProviderNames
 * that the source's token matches. It returns null when no names are configured or none match.
 */
using QueryRewriting;
namespace QueryRewriting
{
    class ProviderNameResolver : SqlDialect
    {
        public override string ResolveName(CommandTextSource source)
        {
            string[] names = LdapConnectionFactory.Options.GetValues(ConnectionFlag.ProviderNames); SqlToken token;
            if (names != null)
            {
                token = source.GetToken();
                for (int i = 0; i < names.Length; i++) { string name = names[i]; if (token.Matches(name)) { return name; } }
            }
            return null;
        }
    }
}
