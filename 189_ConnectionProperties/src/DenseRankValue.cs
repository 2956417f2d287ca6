/*
 * Advances a rank by calling k() once per changed row and skipping the tie counting that RankValue
 * does. Copies and resets carry no state.
 */
using cfv;
using UjW;
namespace ConnectionProperties
{
	internal class DenseRankValue : RankValue
	{
		protected override UHU vE()
		{
			DenseRankValue copy = new DenseRankValue();
			UHU result = copy;
			return result;
		}
		protected override void vn()
		{
		}
		public override void Advance(int changed, bool reset, IBinder binder)
		{
			bool flag = changed != 0;
			if (flag)
			{
				this.k();
			}
		}
	}
}
