/*
 * Holds one column entry as a key, an expression and an alias, used to build parameterized
 * statements.
 */
namespace QueryRewriting
{

    internal class ColumnRef
    {
        public string Key;
        public string Expression;
        public string Alias;

        public ColumnRef(string key, string expression, string alias)
        {
            Key = key;
            Expression = expression;
            Alias = alias;
        }
    }
}
