/*
 * Splits a single-table query in two. One copy has its l, t, order parts and Q cleared. It is
 * wrapped in an ENq that becomes the source of a second copy, which lists every column by its own
 * R() name. The second copy filters with the H() condition, remapped onto those columns through
 * fUT.j. The static a applies the same collect, map and rewrite steps to a condition passed in by
 * fUP.
 */
namespace jwo230I {
	internal class fUS : fUP {
		public fUS(fUY context) : base(context) {
		}

		private static ERz RemapColumns(ERz condition, fgH<ERN, ERN> columnMap) {
			ERz remapped = (ERz) fUT.H(condition, columnMap);

			return remapped;
		}

		/// <summary>
		/// Returns null for a null condition. Otherwise it collects the condition's columns with
		/// the (Ezl)5 markers, maps them through fUT.j and rewrites the condition with that map.
		/// </summary>
		public static ERz a(fUY context, ERz having, ENq sourceForAggORDERE, ERx<ERN> givenCols, ERx<ERN> combinedCols, fgH<string, string> functionMap, ERx<ERN> outerColumns) {

			if (having == null) {
				return null;
			}
			Egx<object> passMarkers = context.Q((Ezl) 5);
			ERx<ERN> aliasedCols = new ERx<ERN>();
			fUv.U(having, passMarkers, aliasedCols, context, true);

			fgH<ERN, ERN> columnMap = fUT.j(context, aliasedCols, sourceForAggORDERE, givenCols, combinedCols, functionMap, outerColumns);

			ERz remappedHaving;

			remappedHaving = RemapColumns(having, columnMap);

			return remappedHaving;
		}

		protected override ENI PP(fUY context, foU rewriter) {
			ERv actualQ;
			ERx<ENq> obtainedValue1;
			END schemaPlusTableEND, innerEND;
			ERz TENC, remappedWhere;
			Egx<object> passMarkers;
			ERx<ERN> allCNT, allCNTSB, whereCols;
			string tableName, tableAlias;
			ENq asSQ;
			fgH<ERN, ERN> columnMap;

			actualQ = context.U();

			//SUPPORTS ONLY END(s)
			if (!(actualQ is END)) {
				return null;
			}
			obtainedValue1 = ((END) actualQ).b();
			//Must be only 1 TABLE
			if (obtainedValue1 == null || obtainedValue1.f() == 0 || obtainedValue1.f() > 1 || obtainedValue1.l(0).Ae()) {
				return null;
			}
			schemaPlusTableEND = (END) actualQ.cK();
			innerEND = (END) schemaPlusTableEND.cK();
			innerEND.LF(null);
			innerEND.Lc(null);

			//Add new stuff
			innerEND.l(new ERx<ERU>(), schemaPlusTableEND.sE());
			innerEND.V(new ERx<ENq>());

			schemaPlusTableEND.l(null);
			schemaPlusTableEND.t(null);
			schemaPlusTableEND.Lo(new ERx<EUU>());
			schemaPlusTableEND.Q(null);

			allCNT = schemaPlusTableEND.cT();

			// Each column of the source copy is exposed again under its R(), which serves as both
			// name and alias.
			allCNTSB = new ERx<ERN>();
			using (ERR<ERN> columns = allCNT.J()) {
				while (columns.MoveNext()) {
					ERN colN = columns.get_Current();
					allCNTSB.Add(new EcU(colN.R(), colN.R()));
				}
			}

			innerEND.LP(allCNTSB);

			TENC = innerEND.H();

			passMarkers = context.Q((Ezl) 5);
			whereCols = new ERx<ERN>();
			fUv.U(TENC, passMarkers, whereCols, context, true);

			tableAlias = obtainedValue1.l(0).e();
			tableName = obtainedValue1.l(0).W();
			asSQ = new ENq(schemaPlusTableEND, tableName, tableAlias);
			// The source keeps the original table's W() as its name and the table's e() as its
			// alias, so remapped columns still resolve by that alias.
			innerEND.Lc(asSQ);

			// The map is built before schemaPlusTableEND.LP(allCNT) sets that copy's column list,
			// with no function map and an empty outer-column list.
			columnMap = fUT.j(context, whereCols, asSQ, allCNTSB, allCNT, null, new ERx<ERN>());
			schemaPlusTableEND.LP(allCNT);

			// The returned query reads from asSQ, filters with the remapped condition and has Q
			// cleared.
			remappedWhere = RemapColumns(TENC, columnMap);
			innerEND.LF(remappedWhere);
			innerEND.Q(null);

			return innerEND;
		}


	}
}
