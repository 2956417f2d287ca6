/*
 * Stores a pair of integers and an owner as a new slot in a buffer that holds a limited count.
 */
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Drawing2D;

namespace CrmConnector
{
	internal partial class SlotAllocator
	{
		public static int AllocationCount;


		private static void AddSlot(SlotAllocator.SlotBuffer buffer, int first, int second, SlotAllocator.SlotOwner owner)
		{
			SlotAllocator.Slot slot = new SlotAllocator.Slot();
			buffer.a++;
			// The count rises before it is checked, so a count of 0 puts the next slot at index 1;
			// once it reaches 100, jY is called and nothing is stored.
			bool hasRoom = buffer.a < 100;
			if (!hasRoom)
			{
				SlotAllocator.jY(buffer, owner);
			}
			else
			{
				buffer.y[buffer.a] = slot;
				slot.V = first;
				slot.W = second;
				slot.c = owner;
			}
		}
	}
}
