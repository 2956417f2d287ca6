/*
 * Declares a sealed class whose constructor passes its integer tag and string value unchanged to
 * the eX base constructor.
 */
namespace Interop
{
	internal sealed class TaggedValue : eX
	{
		public TaggedValue(int tag, string value) : base(tag, value)
		{
		}
	}
}
