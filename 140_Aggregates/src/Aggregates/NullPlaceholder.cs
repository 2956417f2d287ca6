/*
 * Derives from OctetStringElement and adds nothing beyond an empty constructor.
 */
namespace Aggregates{
	internal sealed class NullPlaceholder : OctetStringElement{
		public NullPlaceholder () {
		}
	}
}
