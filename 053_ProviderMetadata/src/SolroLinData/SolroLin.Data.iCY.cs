/*
 * Defines a sealed NamedElement subclass that only forwards its name and context to the base
 * constructor.
 */
namespace SolroLinData
{
	internal sealed class SealedNamedElement : NamedElement
	{
		public SealedNamedElement(string name, ElementContext context) : base(name, context)
		{
		}
	}
}
