/*
 * Overrides Wrap so every cursor from the base provider comes back inside a ResultAdapter.
 */
using System.Runtime.CompilerServices;

namespace AccessDataProvider
{
	internal sealed class ProxyResultProvider : ResultProviderBase
	{
		public ProxyResultProvider(IProviderContext source, IProviderHost Name) : base(source, Name)
		{
		}

		public override IRecordCursor2 Wrap(ICursorHandle G, IParameterList2 w)
		{
			// Throws InvalidCastException unless the base result implements IRawResult.
			IRawResult rai2 = (IRawResult)base.Wrap(G, w);
			return new ResultAdapter(rai2);
		}
	}
}
