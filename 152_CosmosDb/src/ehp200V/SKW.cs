/*
 * SKa variant that puts an Se into S before SKa.Oy runs, so the null check there keeps it.
 */
namespace ehp200V
{
	internal class SKW : SKa
	{
		public SKW(gMn dBParms)
			: base(dBParms)
		{
		}

		public override void Oy(gMn dBParms)
		{
			S = new Se(dBParms);
			base.Oy(dBParms);
		}

		public override void bf()
		{
			S.B(this.g);
		}
	}
}
