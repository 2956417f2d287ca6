/*
 * Records a start, end and item as a new frame on a stack limited to 100 slots.
 */
namespace rno150y
{internal partial class pnQ
{
/// <summary>
/// The count rises before the bounds check; once it reaches 100, Lv handles the item.
/// </summary>
private static void PushFrame(Vn stack, int start, int end, iq item)
{Vo frame;frame = new Vo();stack.s++;bool hasRoom;hasRoom = stack.s < 100;if (!hasRoom) {Lv(stack, item);} else {stack.h[stack.s] = frame;frame.B = start;frame.S = end;frame.Q = item;}}
}
}
