/*
 * Wraps a copy of the current query in an outer query built by fUv.H, using an alias from fUv.p
 * and the copy's U() selector. The copy's l is always cleared; its t is cleared unless k() is set
 * and there are no (Ezl)8 markers. When the table info is an fNS with I() true and the query is
 * plain (no cN, k, ss, sv, cw, H or marked column names), the copy is first turned into an fNg and
 * a copy of the selector is registered on the rewriter.
 */
namespace jwo230I {
	internal class fUg : fUA {
		public fUg(fUY context) : base(context) {
		}

		/// <summary>
		/// Recurses through EcR children, so a marked name at any depth counts.
		/// </summary>
		private static bool HasMarkedName(EcR column) {
			if (fNH.t(column.X())) {
				return true;
			}

			using (ERR<ERU> children = column.R().J()) {
				while (children.MoveNext()) {
					ERU child = children.get_Current();
					if (child is EcR && HasMarkedName((EcR) child)) {
						return true;
					}
				}
			}

			return false;
		}
		private static bool HasNoMarkedNames(ERx<ERN> columns) {
			using (ERR<ERN> items = columns.J()) {
				while (items.MoveNext()) {
					ERN column = items.get_Current();
					if (column is EcR && HasMarkedName((EcR) column)) {
						return false;
					}
				}
			}

			return true;
		}

		public override bool KK() {
			bool result = false;


			return result;
		}

		protected override ENI PP(fUY context, foU rewriter) {
			ERv actualQ;
			END schemaPlusTableEND;
			ERU nasP, selector;
			bool trueC;
			ENq baseQ;
			object tableInfo;
			bool textCol;
			bool simpleQuery;
			string sA;
			END outERTwo;

			actualQ = context.U();
			if (!(actualQ is END)) {
				return null;
			}
			schemaPlusTableEND = (END) context.U().cK();
			nasP = schemaPlusTableEND.k();
			selector = schemaPlusTableEND.U();
			// When trueC holds, the copy keeps its t and skips the fNg step; it requires k() to be
			// set and no (Ezl)8 markers.
			trueC = (nasP != null) && context.Q((Ezl) 8) == null;

			schemaPlusTableEND.l(null);

			if (!trueC) {
				schemaPlusTableEND.t(null);

				baseQ = actualQ.cj();
				tableInfo = context.l((EoA) baseQ);
				textCol = tableInfo is fNS && ((fNS) tableInfo).I();

				if (textCol) {
					simpleQuery = !schemaPlusTableEND.cN() && nasP == null && (schemaPlusTableEND.ss() == null || schemaPlusTableEND.ss().f() == 0) && (schemaPlusTableEND.sv() == null || schemaPlusTableEND.sv().f() == 0) && (schemaPlusTableEND.cw() == null && schemaPlusTableEND.H() == null) && HasNoMarkedNames(schemaPlusTableEND.cT());
					if (simpleQuery) {
						schemaPlusTableEND = new fNg(schemaPlusTableEND, true, (fNg.xN) 2);
						if (selector != null) {
							rewriter.Pm(schemaPlusTableEND.cj(), (ERU) selector.cK());
						}
					}
				}
			}

			sA = fUv.p("mq1234567890");

			outERTwo = fUv.H(schemaPlusTableEND, sA, selector);
			// In the other case k() moves to the outer query; it is always null when the fNg step
			// ran.
			if (!trueC) outERTwo.t(nasP);

			return outERTwo;
		}
	}
}
