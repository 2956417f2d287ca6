/*
 * A sealed subclass that only passes an integer value and a name to NamedBase.
 */
namespace Addressing
{
	internal sealed class LabeledItem : NamedBase
	{
		public LabeledItem(int value, string name) : base(value, name)
		{
		}
	}
}
