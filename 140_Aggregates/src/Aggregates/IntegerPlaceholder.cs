/*
 * Derives from RawIntegerElement and adds nothing beyond an empty constructor.
 */
namespace Aggregates{
	internal sealed class IntegerPlaceholder : RawIntegerElement{
		public IntegerPlaceholder () {
		}
	}
}
