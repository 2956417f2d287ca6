namespace ProviderMetadata
{
	using System.Runtime.CompilerServices;
	using Microsoft.VisualBasic.CompilerServices;

	internal partial class Recorder
	{
		private static void AddEntry(Recorder.RecordBuffer g, int aa, int ab, Recorder.Sink ac)
		{
			Recorder.Entry wyo = new Recorder.Entry();
			// Incrementing first places stored entries at indices 1 through 99.
			g.G++;
			bool flag = g.G >= 100;
			if (flag)
			{
				// The hundredth call stores no entry; only its sink is passed to NQ.
				Recorder.NQ(g, ac);
			}
			else
			{
				g.j[g.G] = wyo;
				wyo.o = aa;
				wyo.d = ab;
				wyo.H = ac;
			}
		}
	}
}
