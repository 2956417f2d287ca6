/*
 * Holds the argument list of an aggregate call plus an optional filter expression, and Clone
 * copies both into a new call.
 */
namespace DataProviderSettings
{
    public class AggregateCall : ICloneableNode
    {
        private readonly ColumnList<CommandNode> arguments;

        private EntityLink filter = null;
        public AggregateCall(ColumnList<CommandNode> arguments)
            : this(arguments, null)
        {
        }
        public AggregateCall(ColumnList<CommandNode> arguments, EntityLink filter)
        {
            this.arguments = arguments;
            this.filter = filter;
        }
        public ColumnList<CommandNode> GetArguments()
        {
            ColumnList<CommandNode> result = this.arguments;
            return result;
        }
        public EntityLink GetFilter()
        {
            EntityLink result = this.filter;
            return result;
        }
        public object Clone()
        {
            // The argument list is copied through its own Clone, while the filter is cloned only
            // when one is set, so a call without a filter stays filter-free in the copy and no
            // Clone is called on null.
            AggregateCall result = new AggregateCall((ColumnList<CommandNode>)this.arguments.Clone());
            if (this.filter != null)
            {
                result.filter = (EntityLink)this.filter.Clone();
            }
            object copy = result;
            return copy;
        }
    }
}
