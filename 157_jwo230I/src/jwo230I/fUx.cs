/*
 * Runs the fUg rewrite. Then, when the result's selector is an ENM and there are no (Ezl)7
 * markers, it sets a new ENM bound on the source query.
 */
namespace jwo230I {
	internal sealed class fUx : fUg {
		public fUx(fUY context) : base(context) {
		}

		protected override ENI PP(fUY context, foU rewriter) {
			END convExpr = (END) base.PP(context, rewriter);

			if (convExpr == null) {
				return null;
			}

			ERU selector = convExpr.U();
			if (selector is ENM && context.Q((Ezl) 7) == null) {
				int offset = ((ENI) convExpr).H(), start;
				ENM limitExpr;
				END target;
				start = convExpr.C();
				// The new bound is C() plus H(): a start of 10 and an offset of 5 give 15. A
				// negative start or an offset of zero or less leaves the result as is.
				if (start > -1 && offset > 0) {
					start = start + offset;
					limitExpr = new ENM(new ENj(11, start, null));
					target = (END) convExpr.cj().M();
					target.l(limitExpr);
				}
			}

			return convExpr;
		}
	}
}
