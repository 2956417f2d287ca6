/*
 * Pushes a frame holding a low/high range and continuation onto a traversal context's stack,
 * calling rG instead once depth reaches 100.
 */
namespace App.Interop
{
	internal partial class NativeApi
	{
		private static void PushFrame(NativeApi.TraversalContext o, int low, int high, NativeApi.Continuation c)
		{
			NativeApi.Frame frame = new NativeApi.Frame();
			int num = o.d;
			o.d = num + 1;
			// The depth is raised before this check, so stored frames sit below index 100; at 100
			// or more, no frame is stored.
			if (o.d >= 100)
			{
				NativeApi.rG(o, c);
			}
			else
			{
				o.j[o.d] = frame;
				frame.J = low;
				frame.l = high;
				frame.d = c;
			}
		}

		private static NativeApi.Cursor cursor;

		private static uint sequence;

		private static int[] values;
	}
}
