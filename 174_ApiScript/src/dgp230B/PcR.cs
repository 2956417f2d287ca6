/*
 * Combines two queries under a PNR operation and gathers both queries' parameters into its own
 * cfs. Most lookups are answered from the left query. Visitors see the left child query and then
 * the right, but never this node itself.
 */
namespace dgp230B {

	internal class PcR : PcH {
		private PNR operation;
		private PcH leftQuery;
		private PcH rightQuery;
		private PTk<PcX> orderings;

		public void f(PNR value) {
			operation = value;
		}

		public PNR f() {
			var result = operation;
			return result;
		}

		/// <summary>
		/// Each call appends the right query's parameters without removing earlier ones, so setting
		/// it twice lists them twice.
		/// </summary>
		public void E(PcH query) {
			rightQuery = query;
			if((rightQuery != null) && (rightQuery.h() != null)) {
				foreach (PNe parameter in rightQuery.h()) {
					cfs.Add(parameter);
				}
			}
		}

		public PcH X() {
			var result = leftQuery;
			return result;
		}

		public PcH b() {
			var result = rightQuery;
			return result;
		}

		/// <summary>
		/// A null query skips the parameter copy, which lets Ag construct an empty instance.
		/// </summary>
		public PcR(PcH query, Hs context) : base (context) {
			orderings = new PTk<PcX>();
			leftQuery = query;
			if((leftQuery != null) && (leftQuery.h() != null)) {
				foreach (PNe parameter in leftQuery.h()) {
					cfs.Add(parameter);
				}
			}
		}

		public override void TN(PHI visitor) {
			if(leftQuery != null) {
				leftQuery.TN(visitor);
			}

			if(rightQuery != null) {
				rightQuery.TN(visitor);
			}
		}

		/// <summary>
		/// Lookups, columns, joins and the main table all come from the left query, so these calls
		/// require leftQuery to be non-null.
		/// </summary>
		public override PcF Tx(string name) {
			var result = leftQuery.Tx(name);
			return result;
		}

		public override PTk<PLM> sd() {
			var result = X().sd();
			return result;
		}

		public override PTk<PTG> Al() {
			var result = leftQuery.Al();
			return result;
		}

		public override PcF AY() {
			var result = leftQuery.AY();
			return result;
		}

		public override void TC(PTk<PTG> columnList) {
			X().TC(columnList);
		}

		public override void Td(PTk<PcX> orderList) {
			orderings = orderList;
		}

		public override PTk<PcX> sA() {
			PTk<PcX> result;
			if(orderings == null) {
				result = new PTk<PcX>();
			} else {
				result = orderings;
			}

			return result;
		}

		public override object Ag() {
			var copy = new PcR(null, null);
			copy.TA(this);
			object result = copy;
			return result;
		}

		/// <summary>
		/// Both child queries and the orderings are deep-copied. The operation value is shared with
		/// the source.
		/// </summary>
		protected override void TA(PHR source) {
			base.TA(source);
			PcR other = (PcR)source;
			orderings = (other.orderings == null) ? null : (PTk<PcX>)other.orderings.Ag();
			operation = other.operation;
			leftQuery = (other.leftQuery == null) ? null : (PcH)other.leftQuery.Ag();
			rightQuery = (other.rightQuery == null) ? null : (PcH)other.rightQuery.Ag();
		}
	}
}
