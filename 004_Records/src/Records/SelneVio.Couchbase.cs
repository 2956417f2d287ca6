/*
 * Defines a sealed item type that passes its id and label unchanged to the IdentifiedItem
 * constructor.
 */
using System.Runtime.CompilerServices;

namespace Records
{
	internal sealed class LabeledItem : IdentifiedItem
	{
		public LabeledItem(int id, string label) : base(id, label)
		{
		}
	}
}
