using SalesforceConnector;
namespace SalesforceConnector
{
    /// <summary>
    /// Adds no state or behaviour of its own; name and options pass straight to ComponentBase.
    /// </summary>
    internal sealed class NamedComponent : ComponentBase
    {
        /// <summary>
        /// This is a constructor for an instance of the <see cref="T:SalesforceConnector.NamedComponent" /> class.
        /// </summary>
        /// <param name="name">The name of the component.</param><param name="options">The options of the component.</param>
        public NamedComponent(string name, ComponentOptions options) : base(name, options)
        {
        }
    }
}
