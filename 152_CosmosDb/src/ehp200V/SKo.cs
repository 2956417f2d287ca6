/*
 * SKa variant that puts a Kh into S before SKa.Oy, and whose bf passes only the path list g.
 */
namespace ehp200V
{
	internal class SKo : SKa
	{
		public SKo(gMn dBParms)
			: base(dBParms)
		{
		}

		public override void Oy(gMn dBParms)
		{
			S = new Kh(dBParms);
			base.Oy(dBParms);
		}

		public override void bf()
		{
			S.B(this.g);
		}
	}
}
