/*
 * Abstract base that leaves ly, ef, lP and ry to subclasses while keeping the bCE context that Bt
 * stores and Bv returns.
 */
namespace djo220Y
{
	internal abstract class IrP : bWj, IrM
	{
		protected internal bCE o;

		public abstract bnu ly(IFI source);

		public abstract bnu ef(string name, int index, string value);

		public abstract void lP(bnu item);

		public abstract bool ry(IYF table, IFI source);

		public void Bt(bCE context)
		{
			this.o = context;
		}

		public bCE Bv()
		{
			bCE result = this.o;
			return result;
		}
	}
}
