/*
 * Pairs an HX kind with a count that only the kinds Z and Ia carry; two instances are equal when
 * both the kind and the count match.
 */
namespace eg220n
{
	internal partial class CountedKind
	{
		public bool HasKind()
		{
			bool flag = this.kind == 0;
			return !flag;
		}

		public bool IsKindZ()
		{
			bool flag = this.kind == CountedKind.HX.Z;
			return flag;
		}

		public bool IsKindIa()
		{
			bool flag = this.kind == CountedKind.HX.Ia;
			return flag;
		}

		/// <summary>
		/// For Z and Ia, a count of zero or below becomes 1, so 0 or -5 give 1. Other kinds keep
		/// the initial count of -1.
		/// </summary>
		public CountedKind(CountedKind.HX kind, int count)
		{
			if (kind == CountedKind.HX.Z || kind == CountedKind.HX.Ia)
			{
				this.count = count;
				bool flag = this.count <= 0;
				if (flag)
				{
					this.count = 1;
				}
			}
			this.kind = kind;
		}

		public int GetCount()
		{
			return this.count;
		}

		public override bool Equals(object o)
		{
			return o is CountedKind && ((CountedKind)o).kind == this.kind && ((CountedKind)o).count == this.count;
		}

		private int count = -1;

		private CountedKind.HX kind = CountedKind.HX.f;
	}
}
