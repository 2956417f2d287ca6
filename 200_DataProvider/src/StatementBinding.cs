/*
 * Pairs a statement node with a RewriteMode value, both fixed at construction.
 */
namespace DataProvider
{
    internal class StatementBinding
    {
        public readonly RewriteMode binder;
        public readonly ColumnSchemaRow owner;

        public StatementBinding(ColumnSchemaRow owner, RewriteMode binder)
        {
            this.owner = owner;
            this.binder = binder;
        }
    }
}
