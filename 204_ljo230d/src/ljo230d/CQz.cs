/*
 * Abstract base for CQt nodes that take visitors through kp. kk copies no state.
 */
namespace ljo230d
{
	public abstract class CQz : CQt, CEr
	{
		public abstract bool Xv();

		public abstract void Xq();

		public abstract void kp(CED p0);

		protected override void kk(CQt b)
		{
		}

		protected CQz()
		{
		}
	}
}
