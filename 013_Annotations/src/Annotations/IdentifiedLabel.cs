/*
 * Sealed LabeledItem subtype whose constructor just forwards id and label to the base.
 */
namespace Annotations
{
	internal sealed class IdentifiedLabel : LabeledItem
	{
		public IdentifiedLabel(int id, string label) : base(id, label)
		{
		}
	}
}
