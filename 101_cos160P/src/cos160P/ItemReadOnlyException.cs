/*
 * Fixed rsb:item error with a message saying the item cannot be modified.
 */
namespace cos160P {
internal sealed class ItemReadOnlyException : MelmeTroException
{
	internal ItemReadOnlyException()
		 : base ("rsb:item", "This item cannot be modified.")
	{ 
	}
}
}
