/*
 * Defines a sealed element that forwards its argument to the base and supplies an ElementWrapper
 * around itself as its handle.
 */
namespace ProviderSettings
{
	internal sealed class ProxyNode : ElementBase
	{
		public ProxyNode(object h)
			: base(null, h)
		{
		}

		protected internal override ElementHandle CreateHandle()
		{
			// Each call builds a new wrapper with false as its first argument.
			ElementHandle h = new ElementWrapper(false, (ElementBase)this);
			return h;
		}
	}
}
