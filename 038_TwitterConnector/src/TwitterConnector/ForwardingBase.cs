/*
 * Abstract base for forwarding nodes: it passes a name and owning connection to NamedNodeBase and
 * gives no default column.
 */
namespace TwitterConnector
{
    internal abstract class ForwardingBase : NamedNodeBase, INodeOwner, IDescribable
    {
        public ForwardingBase(string name, INodeOwner connection)
            : base(name, connection)
	{
	}

        protected override ColumnDefinition CreateDefault()
        {
            // The default column definition is null.
            const ColumnDefinition retValue = null;
            return retValue;
        }
    }
}
