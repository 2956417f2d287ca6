/*
 * Declares a sealed WrapperBase subtype that only forwards name and context to its base
 * constructor.
 */
namespace ProviderMetadata
{
	internal sealed class NamedWrapper : WrapperBase
	{
		public NamedWrapper(string name, WrapperContext context) : base(name, context)
		{
		}
	}
}
