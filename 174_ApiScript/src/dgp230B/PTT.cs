/*
 * Condition that wraps a PcH query. It is never constant, folds to PNu.W(), and hands itself to
 * visitors as a PTM.
 */
using dwk6j;

namespace dgp230B
{
	internal sealed class PTT : PTM
	{
		private readonly PcH query;

		public PTT(PcH query)
		{
			this.query = query;
			return;
		}

		public override void TN(PHI visitor)
		{
			visitor.TH((PTM)this);
		}

		public override bool sK()
		{
			bool result = false;
			return result;
		}

		public override PNu su()
		{
			PNu result = PNu.W();
			return result;
		}

		public override bool sx()
		{
			bool result = false;
			return result;
		}

		public override void sT()
		{
			return;
		}

		public PcH m()
		{
			PcH result = this.query;
			return result;
		}

		public override object Ag()
		{
			// The copy shares the same PcH reference; the query itself is not copied.
			object result = new PTT(this.m());
			return result;
		}
	}
}
