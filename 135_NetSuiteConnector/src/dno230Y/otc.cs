/*
 * Passes nearly every call straight to the object held in Y. Only zT and LNT add work: zT runs the
 * base version before Y's, and LNT first hands any nonzero H to x, i and Y before passing the
 * target on.
 */
using System.Security.Cryptography;
using System.Transactions;
using System.Web.Services.Protocols;
using System.Management;
using System.Runtime.CompilerServices;
namespace dno230Y
{
	internal sealed class otc : otn, otP
	{
		public void LNy(bool value)
		{
			this.Y.LNy(value);
		}

		public void LNE(bool value)
		{
			this.Y.LNE(value);
		}

		public override void zT()
		{
			base.zT();
			this.Y.zT();
		}

		public void LNT(otw target)
		{
			// Zero means nothing is stored, and H is reset to zero afterwards, so a repeated LNT
			// call skips this block.
			bool hasHandle = this.H != 0L;
			if (hasHandle)
			{
				this.x.p(this.H);
				this.i.q(this.H);
				this.Y.LNA(this.H);
				this.Y.a();
				this.H = 0L;
			}
			this.Y.LNT(target);
		}

		public void xE(byte[] buffer, int offset, int count)
		{
			this.Y.xE(buffer, offset, count);
		}

		public void mj(int value)
		{
			this.Y.mj(value);
		}

		public void LNj(int value)
		{
			this.Y.LNj(value);
		}

		public void LNx()
		{
			this.Y.LNx();
		}

		public void LNF()
		{
			this.Y.LNF();
		}

		public void LNV(string text)
		{
			this.Y.LNV(text);
		}

		public void LNA(long value)
		{
			this.Y.LNA(value);
		}
	}
}
