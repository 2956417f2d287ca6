/*
 * Counts rank positions. Advance calls k() once per changed row, plus once for each tied row seen
 * since then. Value reports w(), and SetValue ignores its argument.
 */
using cfv;
using UjW;
namespace ConnectionProperties
{
	internal class RankValue : UHU
	{
		private int tieCount = 0;
		public RankValue() : base(0L)
		{
		}
		protected override UHU vE()
		{
			RankValue copy = new RankValue();
			copy.tieCount = this.tieCount;
			UHU result = copy;
			return result;
		}
		protected override void vn()
		{
			this.tieCount = 0;
		}
		public virtual void Advance(int changed, bool reset, IBinder binder)
		{
			bool flag = reset;
			if (flag)
			{
				this.tieCount = 0;
			}
			flag = (changed != 0);
			if (flag)
			{
				this.k();
				// Example: two unchanged rows raise tieCount to 2, so the next changed row calls
				// k() three times and leaves tieCount at 0.
				while (this.tieCount > 0)
				{
					this.k();
					this.tieCount--;
				}
			}
			else
			{
				this.tieCount++;
			}
		}
		public override void SetValue(object value)
		{
		}
		public override object Value()
		{
			return this.w();
		}
	}
}
