/*
 * Recognises configured special column names: ColumnName peeks at the next token and returns the
 * first name from the SpecialColumnNames setting that the token text-equals. It returns null when
 * the setting is absent or nothing matches.
 */
namespace QueryEngine
{
    internal class OdbcFunctionResolver : SqlDialect2
    {
        public override string ColumnName(TokenReader reader)
        {
            string[] names = FeatureSwitches.Current2.X(SettingKey.SpecialColumnNames);
            if (names != null)
            {
                SqlToken token = reader.PeekToken();
                foreach (string name in names)
                {
                    if (token.TextEquals(name))
                    {
                        return name;
                    }
                }
            }

            return null;
        }
    }
}
