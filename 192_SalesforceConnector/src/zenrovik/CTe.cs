/*
 * CTP variant that installs a Yd as s and whose Bn passes only D to it.
 */
namespace zenrovik
{
	internal class CTe : CTP
	{
		public CTe(XRV item)
			: base(item)
		{
		}

		public override void jy(XRV item)
		{
			s = new Yd(item);
			base.jy(item);
		}

		public override void Bn()
		{
			s.m(D);
		}
	}
}
