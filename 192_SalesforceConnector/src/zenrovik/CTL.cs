/*
 * CTP variant that installs a Yf as s and whose Bn passes only D to it.
 */
namespace zenrovik
{
	internal class CTL : CTP
	{
		public CTL(XRV item)
			: base(item)
		{
		}

		public override void jy(XRV item)
		{
			s = new Yf(item);
			base.jy(item);
		}

		public override void Bn()
		{
			s.m(D);
		}
	}
}
