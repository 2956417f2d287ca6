/*
 * Buffers received bytes while J has turned buffering on; when ai is true and the buffer begins
 * with "GET ", the trimmed text and ac go to P.o.
 */
namespace rvp220H
{
	internal sealed class du : hg

	{
		public void J(bool ac)
		{
			bkl = ac;
		}
		protected internal override void G(string ac, byte[] af, bool ai)
		{
			bool ak = (bkl && af.Length > 0);
			if (ak)
			{
				this.F.A(af);
				ak = ai;
				if (ak)
				{
					ak = this.F.Nu(("GET "));
					if (ak)
					{
						this.F.u(4, this.F.Nc((" ")));
						this.P.o((ac), this.F.e());
					}
					this.F.n();
				}
			}
		}
		protected internal override bool Ls()
		{
			bool ac = true;
			return ac;
		}
		protected internal override void M(string ac, int af, bool[] ai)
		{
			// Sets the out flag to true for every call, whatever ac and af hold.
			ai[0] = true;
		}
	}
}
