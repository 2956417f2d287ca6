/*
 * Leaf node holding a CoN value. WZ is false, Xy is CoH.J(), and WO builds a new node that shares
 * the same CoN object.
 */
namespace ljo230d
{
	internal sealed class CtC : CQz
	{
		private readonly CoN value;

		/// <summary>
		/// The cast selects the kC(CQz) overload.
		/// </summary>
		public override void kp(CED b)
		{
			b.kC((CQz) this);
		}

		public CtC(CoN b)
		{
			value = b;
		}

		public override bool WZ()
		{
			bool result = false;
			return result;
		}

		public override CoH Xy()
		{
			CoH result = CoH.J();
			return result;
		}

		public override bool Xv()
		{
			bool result = false;
			return result;
		}

		public override void Xq()
		{
		}

		public CoN H()
		{
			CoN result = value;
			return result;
		}

		public override object WO()
		{
			object result = new CtC(H());
			return result;
		}
	}
}
