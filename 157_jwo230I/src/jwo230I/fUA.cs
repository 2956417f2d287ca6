/*
 * Rewrites a single-table query into an outer query that reads from a nested copy of itself, and
 * moves the ORDER BY parts from the copy to the outer query. PP builds both fNg copies, makes the
 * inner one the outer's source through an ENq and lets fUT.S fill both column lists, then calls Y.
 * Y collects every column the order expressions use, asks fUT.j for a column map and rewrites each
 * expression through it.
 */
namespace jwo230I {
	internal class fUA : fUS {
		public fUA(fUY context) : base(context) {
		}
		public override bool KK() {
			bool result = false;

			return result;
		}

		/// <summary>
		/// Returns a new list and clears the list it was given, so the caller must install the
		/// result in place of the old parts. On null or empty input it returns an empty list and
		/// leaves the input untouched.
		/// </summary>
		public static ERx<EUU> Y(fUY context, ERx<EUU> orderParts, ENq sourceForAggORDERE, ERx<ERN> givenCols, ERx<ERN> combinedCols, fgH<string, string> functionMap, ERx<ERN> outerColumns) {
			ERx<EUU> remappedParts = new ERx<EUU>();
			Egx<object> passMarkers;
			ERx<ERN> allCNT;
			EUU part;
			fgH<ERN, ERN> columnMap;
			ERU remappedExpr;
			EUU remappedPart;

			if (!(orderParts != null && orderParts.f() != 0)) {
				return remappedParts;
			}
			passMarkers = context.Q((Ezl) 6);
			allCNT = new ERx<ERN>();

			using (ERR<EUU> parts = orderParts.J()) {
				while (parts.MoveNext()) {
					part = parts.get_Current();
					// This first pass only collects: columns from every part land in allCNT, so
					// one map built from them covers all parts.
					fUv.U(part.a(), passMarkers, allCNT, context, true);
				}
			}

			columnMap = fUT.j(context, allCNT, sourceForAggORDERE, givenCols, combinedCols, functionMap, outerColumns);
			using (ERR<EUU> parts = orderParts.J()) {
				while (parts.MoveNext()) {
					part = parts.get_Current();
					remappedExpr = fUT.H(part.a(), columnMap);
					// Only the expression is rewritten; the part's other three attributes are
					// copied unchanged.
					remappedPart = new EUU(remappedExpr, part.O(), part.e(), part.S());
					remappedParts.Add(remappedPart);
				}
			}

			orderParts.Clear();

			return remappedParts;
		}

		protected override ENI PP(fUY context, foU rewriter) {
			ERv actualQ;
			ERx<ENq> obtainedValue1;
			ENq firstTable, baseQ, convExpr;
			fNg schemaPlusTableEND, innerEND;
			object tableInfo;
			string sA, h2E;
			ERx<ERN> allCNT, allCNTSB, innerCols;
			ERx<EUU> orderPartsALL;
			ENI pnErOx;

			actualQ = context.U();

			//SUPPORTS ONLY END(s)
			if (!(actualQ is END)) {
				return null;
			}

			obtainedValue1 = ((END) actualQ).b();
			//Must be only 1 TABLE
			firstTable = obtainedValue1 != null && obtainedValue1.f() > 0 ? obtainedValue1.l(0) : null;
			// Gives up unless there is exactly one table and its Ae() is false; null means no
			// rewrite.
			if (!(firstTable != null && obtainedValue1.f() <= 1 && !firstTable.Ae())) {
				return null;
			}
			baseQ = actualQ.cj();
			tableInfo = context.l((EoA) baseQ);
			schemaPlusTableEND = new fNg((END) actualQ);
			// The inner copy uses the three-argument form only when the table info is an fNS whose
			// I() is true.
			innerEND = tableInfo is fNS && ((fNS) tableInfo).I() ? new fNg((END) actualQ, true, (fNg.xN) 2) : new fNg((END) actualQ);
			innerEND.l(null);
			innerEND.t(null);
			schemaPlusTableEND.LF(null);
			schemaPlusTableEND.Q(null);

			//Add new stuff
			schemaPlusTableEND.l(new ERx<ERU>(), innerEND.sE());

			sA = actualQ.M();
			h2E = actualQ.cj().e();

			// The inner copy becomes the outer's source, named with the query's M() and aliased
			// with its source's e().
			convExpr = new ENq(innerEND, sA, h2E);
			schemaPlusTableEND.Lc(convExpr);

			allCNT = innerEND.cT();
			allCNTSB = new ERx<ERN>();
			schemaPlusTableEND.LP(allCNTSB);
			innerCols = new ERx<ERN>();
			innerEND.LP(innerCols);
			// fUT.S fills allCNTSB and innerCols; if it fails, the whole rewrite is abandoned.
			if (!fUT.S(context, allCNT, convExpr, allCNTSB, innerCols, (fgH<string, string>) null, schemaPlusTableEND.U())) {
				return null;
			}

			// Order parts are remapped only after fUT.S has run, because the map built inside Y
			// uses the column lists it filled.
			orderPartsALL = fUA.Y(context, innerEND.sv(), convExpr, allCNTSB, innerCols, null, schemaPlusTableEND.U());

			schemaPlusTableEND.Lo(orderPartsALL);
			pnErOx = schemaPlusTableEND;

			return pnErOx;
		}
	}
}
