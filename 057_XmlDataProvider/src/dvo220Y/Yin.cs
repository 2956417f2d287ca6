/*
 * Pushes a frame holding a start, end and context onto the stack, or calls the overflow handler
 * once depth reaches 100.
 */
namespace dvo220Y
{
	internal partial class Yin
	{
		private static void PushFrame(FrameStack stack, int start, int end, FrameContext context)
		{
			Frame frame = new Frame();
			// Depth is raised before the check and is not lowered when the overflow path runs.
			stack.Depth++;
			bool hasRoom = stack.Depth < 100;
			if (!hasRoom)
			{
				HandleOverflow(stack, context);
			}
			else
			{
				stack.Frames[stack.Depth] = frame;
				frame.Start = start;
				frame.End = end;
				frame.Context = context;
			}
		}
	}
}
