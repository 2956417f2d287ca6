/*
 * Holds three YPH references, created fresh by the parameterless constructor.
 */
using ceo230G;
using static ceo230G.YPZ;

namespace ceo230G
{
	internal sealed class YPm
	{
		public YPH d;

		public YPH V;

		public YPH B;

		public YPm()
		{
			d = new YPH();
			V = new YPH();
			B = new YPH();
		}

		/// <summary>
		/// Stores the given references directly, so the caller's YPH objects are shared with this
		/// instance.
		/// </summary>
		public YPm(YPH first, YPH second, YPH third)
		{
			d = first;
			V = second;
			B = third;
		}
	}
}
