/*
 * Abstract base for condition nodes; its Ts copies nothing from the source.
 */
using dwk6j;

namespace dgp230B
{
	public abstract class PTM : PTX, PHv
	{
		public abstract bool sx();

		public abstract void sT();

		public abstract void TN(PHI visitor);

		protected override void Ts(PTX source)
		{
			return;
		}

		protected PTM()
		{
		}
	}
}
