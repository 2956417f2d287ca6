/*
 * Holds a PivotKind value, two SqlNode ends, an argument array and a name, all set by the
 * constructor and returned unchanged. The arguments array is returned by reference, so callers
 * share its elements with this object.
 */
namespace DataProvider
{
    public class QueryDescriptor
    {
        private readonly PivotKind statement;
        private readonly SqlNode head;
        private readonly SqlNode tail;
        private readonly Expression[] arguments;
        private readonly string name;

        public QueryDescriptor(PivotKind statement, SqlNode head, SqlNode tail, Expression[] arguments, string name)
        {
            this.statement = statement;
            this.head = head;
            this.tail = tail;
            this.arguments = arguments;
            this.name = name;
        }

        public string GetName()
        {
            return name;
        }

        public PivotKind GetStatement()
        {
            return statement;
        }

        public SqlNode GetHead()
        {
            return head;
        }

        public SqlNode GetTail()
        {
            return tail;
        }

        public Expression[] GetArguments()
        {
            return arguments;
        }
    }
}
