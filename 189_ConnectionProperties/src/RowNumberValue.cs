/*
 * Calls k() on every Advance, whatever changed or reset say, and copies carry no state.
 */
using cfv;
using UjW;
namespace ConnectionProperties
{
	internal sealed class RowNumberValue : DenseRankValue
	{
		protected override UHU vE()
		{
			UHU result = new RowNumberValue();
			return result;
		}
		public override void Advance(int changed, bool reset, IBinder binder)
		{
			this.k();
		}
	}
}
