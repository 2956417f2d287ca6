/*
 * Wraps an ERh statement as an EvT entry whose TA() is always false and whose TR() is always
 * EpY.E(). lG clones the wrapped statement, which must not be null, and Sx copies nothing.
 */
using EvdeFen.ODBCm.amazonS3;
using sx2567;

namespace sx230X
{
	internal sealed class ERg : EvT
	{
		private readonly ERh select;

		public ERg(ERh statement)
		{
			this.select = statement;
		}

		public ERh E()
		{
			ERh b = this.select;
			return b;
		}

		public override bool TA()
		{
			bool b = false;
			return b;
		}

		public override EpY TR()
		{
			EpY b = EpY.E();
			return b;
		}

		public override object lG()
		{
			object b = new ERg((ERh)this.select.lG());
			return b;
		}

		protected override void Sx(EvT source)
		{
		}
	}
}
