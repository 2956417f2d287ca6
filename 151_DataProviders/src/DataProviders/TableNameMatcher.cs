/*
 * Compares two table sources crosswise, matching either one's table name against the other's
 * schema name, ignoring case. A null on either side counts as a match. A table name t in one and a
 * schema name t in the other therefore match even if the reverse pair differs.
 */
namespace DataProviders
{
    internal sealed class TableNameMatcher : IEqualityCheck
    {
        public bool AreEqual(TableSource a, TableSource b)
        {
            bool flag = a != null && b != null;
            bool result;
            if (!flag)
            {
                result = true;
            }
            else
            {
                bool flag2 = KeywordValidator.EqualsIgnoreCase(a.GetTableName(), b.GetSchemaName());
                bool flag3 = KeywordValidator.EqualsIgnoreCase(b.GetTableName(), a.GetSchemaName());
                result = (flag2 || flag3);
            }
            return result;
        }
    }
}
