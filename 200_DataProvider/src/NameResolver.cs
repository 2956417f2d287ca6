/*
 * Returns the first configured schema name that the token from PeekToken matches, spelled as
 * configured, or null when the SchemaNames option is unset or nothing matches.
 */
namespace DataProvider
{
	internal class NameResolver : SqlDialect
	{
        public override string FormatSchemaName(TokenStream tokens)
        {
            string[] schemaNames = OperationRegistry.FormatOptions.r(ConnectionOption.SchemaNames);
            if (null != schemaNames)
            {
                Token token = tokens.PeekToken();
                foreach (string schemaName in schemaNames)
                {
                    if (token.MatchesText(schemaName))
                    {
                        return schemaName;
                    }
                }
            }
            return null;
        }
    }
}
