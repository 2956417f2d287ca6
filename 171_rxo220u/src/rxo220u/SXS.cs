/*
 * An SXJ variant that installs a WZ as M before base set-up and passes only f in cQ.
 */
using iKc0x;
using rxo220u;

namespace rxo220u
{
	internal class SXS : SXJ
	{
		public SXS()
		{
		}

		public override void Jg(cef context)
		{
			bool flag = this.M == null;
			if (flag)
			{
				this.M = new WZ(context);
			}
			base.Jg(context);
		}

		public override void cQ()
		{
			this.M.su(this.f);
		}
	}
}
