using System.Data.Common;
using System.Security;

namespace ac
{
    /// <summary>
    /// Every Fgu member here passes its call and arguments straight to r; only KoF and XP add their
    /// own steps before forwarding.
    /// </summary>
    internal sealed class Fgr: FDp, Fgu
    {
		#region Fgu 成员

		public void Kov(bool value)
		{
            this.r.Kov(value);
		}

        public void KoR(bool value)
		{
            this.r.KoR(value);
		}

        /// <summary>
        /// Runs the base XP before r.XP, so the base class's work finishes before the inner
        /// object's.
        /// </summary>
        public override void XP()
		{
			base.XP();
            this.r.XP();
		}
        public void KoF(FDg target)
		{
            // A nonzero M is sent through KoP and then H before target reaches r.KoF; setting it
            // back to 0 keeps a later KoF from sending the same value again.
            if (this.M != 0)
            {
                A.x(this.M);
                M.Q(this.M);
                this.r.KoP(this.M);
                this.r.H();
                this.M = 0;
            }
            this.r.KoF(target);
		}
		public void dP(byte[] buffer, int offset, int count)
		{
            this.r.dP(buffer, offset, count);
		}
		public void ht(int value)
		{
            this.r.ht(value);
		}

		public void Kot(int value)
		{
            this.r.Kot(value);
		}

		public void KoK()
		{
            this.r.KoK();
		}

		public void Kou()
		{
            this.r.Kou();
		}

		public void KoY(string text)
		{
            this.r.KoY(text);
		}
		public void KoP(long value)
		{
            this.r.KoP(value);
		}
		#endregion
	}
}
