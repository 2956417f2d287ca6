/*
 * Abstract base that hands WB to the subclass's WJ and gives fixed answers: null from ik,
 * int.MaxValue from iq and iz.
 */
namespace dcp220h
{
	abstract class bhD : bhP, bhv, bhh, bhJ, bhU
	{
		protected override bhU WB(bhc context)
		{
			bhU result = this.WJ(context);
			return result;
		}
		protected abstract bhU WJ(bhc context);
		public override string ik()
		{
			string result = null;
			return result;
		}
		public override int iq()
		{
			int result = int.MaxValue;
			return result;
		}
		public override int iz()
		{
			int result = int.MaxValue;
			return result;
		}
		public override bhh[] GE()
		{
			bhh[] items;
			// Each call builds a fresh one-element array that holds only this object.
			bhh[] list = new bhh[1];
			list[0] = this;
			items = list;
			return items;
		}
		protected bhD(string name, bhh parent) : base(name, parent)
		{
		}
	}
}
