/*
 * Pushes a frame holding start, end and item onto the context's stack, or passes the item to nL at
 * depth 100.
 */
namespace cx160D {
	internal
	partial class FEx {
		private static void
		mp(FEx.gy context, int start, int end, FEx.td item)
		{
			FEx.tb frame = new tb();
			context.D++;
			bool hasRoom = context.D < 100;
			// D stays incremented even when nL takes the item.
			if (!hasRoom)
			{
				nL(context, item);
				return;
			}
			context.k[context.D] = frame;
			frame.P = start;
			frame.h = end;
			frame.q = item;
    }
	}
}
