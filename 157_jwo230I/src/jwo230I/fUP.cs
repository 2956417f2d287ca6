/*
 * Rewrites an aggregate query whose pass markers are all EDl.P into nested queries: an inner copy
 * that computes the aggregates and an outer copy that carries the order parts and the remapped H()
 * condition. BuildAggregateQuery performs one nesting step. It relies on fUT.S for the column
 * lists, fUA.Y for the order parts and fUS.a for the condition. PP applies that step twice when
 * the original query has an H() condition or order parts, and hands every other query to the base
 * fUH rewrite.
 */
namespace jwo230I {
	internal class fUP : fUH {
		/// <summary>
		/// Maps each aggregate to the function that combines its partial results: COUNT folds into
		/// SUM, while SUM, MIN and MAX keep their names. The map is passed on only when haveOrderS
		/// is true.
		/// </summary>
		private static fgH<string, string> RollupFunctions;
		static fUP() {
			RollupFunctions = new fgH<string, string>();
			RollupFunctions.xK("COUNT", "SUM");
			RollupFunctions.xK("SUM", "SUM");
			RollupFunctions.xK("MIN", "MIN");
			RollupFunctions.xK("MAX", "MAX");
		}
		public fUP(fUY context) : base(context) {
		}

		public override bool KK() {
			bool returnValue = false;
			return returnValue;
		}

		private static fNg BuildAggregateQuery(fUY context, END query, bool haveOrderS, bool includePKey) { //AGGREGATE+HAVING+ORDERBY
			ERz hAVING; //HAVING
			fNg sourceOfAGGAndOrder; //AGGREGATE-END+ORDERBY(s)
			ENq fromAGGforEND;
			fNg sourceOfAGGANDOnlyAgg;

			hAVING = query.H();

			// The outer copy always uses mode 2; the inner copy uses 0 when includePKey is set and
			// 2 otherwise.
			sourceOfAGGAndOrder = new fNg(query, false, (fNg.xN) 2);
			sourceOfAGGANDOnlyAgg = new fNg(query, false, (fNg.xN) (includePKey ? 0 : 2));
			sourceOfAGGANDOnlyAgg.l(null);
			sourceOfAGGANDOnlyAgg.t(null);
			sourceOfAGGANDOnlyAgg.Q(null);

			sourceOfAGGAndOrder.LF(null);
			sourceOfAGGAndOrder.Q(null);


			//Add new agg-end:
			fromAGGforEND = new ENq(sourceOfAGGANDOnlyAgg, query.M(), query.cj().e());
			// The inner copy becomes the outer's source, named with the query's M() and aliased
			// with its source's e().
			sourceOfAGGAndOrder.Lc(fromAGGforEND);

			ERx<ERN> colsORIGIN = sourceOfAGGANDOnlyAgg.cT();
			ERx<ERN> needEwhere = new ERx<ERN>();
			ERx<ERN> cols2 = new ERx<ERN>();
			sourceOfAGGAndOrder.LP(cols2);
			sourceOfAGGANDOnlyAgg.LP(needEwhere);


			// Null from fUT.S abandons this step and, through PP, the whole rewrite.
			if (!fUT.S(context, colsORIGIN, fromAGGforEND, cols2, needEwhere, haveOrderS ? RollupFunctions : null, sourceOfAGGAndOrder.U())) {
				return null;
			}
			ERx<EUU> orderPartsALL = fUA.Y(context, sourceOfAGGANDOnlyAgg.sv(), fromAGGforEND, cols2, needEwhere, haveOrderS ? RollupFunctions : null, sourceOfAGGAndOrder.U());
			sourceOfAGGAndOrder.Lo(orderPartsALL);


			if (haveOrderS) { //Shift existing aliases to Actual Columns and create new aliased columns
				ERx<ERU> cursorSelectClause = sourceOfAGGANDOnlyAgg.ss();
				ERx<ERU> cursorSelectClauseNEW = new ERx<ERU>();
				using (ERR<ERU> selectItems = cursorSelectClause.J()) {
					while (selectItems.MoveNext()) {
						ERU selectItem = selectItems.get_Current();
						// Items that are not columns are kept unchanged.
						if (!(selectItem is ERN)) {
							cursorSelectClauseNEW.Add(selectItem);
							continue;
						}
						bool found = false;
						bool foundS = false;
						ERN selectColumn = (ERN) selectItem;
						using (ERR<ERN> neededColumns = needEwhere.J()) {
							while (neededColumns.MoveNext()) {
								ERN neededColumn = neededColumns.get_Current();
								if (!found && flT.V(neededColumn.R(), selectColumn.X())) {
									found = true;
								}
								if (!foundS && flT.V(neededColumn.X(), "*")) {
									foundS = true;
								}
							}
						}
						// A select column that no needed column names through R() is added to
						// needEwhere as a copy, unless a "*" column is already there. The outer
						// select then refers to it by name: a column whose R() is "c1" becomes
						// EcU("c1").
						if (!found) {
							if (!foundS) {
								needEwhere.Add((ERN) selectColumn.cK());
							}
							cursorSelectClauseNEW.Add(new EcU(selectColumn.R()));
							continue;
						}
						cursorSelectClauseNEW.Add(selectColumn);
					}
				}
				sourceOfAGGAndOrder.l(cursorSelectClauseNEW, sourceOfAGGANDOnlyAgg.sE());
			} else {
				// Without order handling, the outer select list is empty and its flag is false.
				sourceOfAGGAndOrder.l(new ERx<ERU>(), false);
			}


			if (hAVING == null) {
				return sourceOfAGGAndOrder;
			}

			// The remapped condition goes to Q when order handling is on, and to LF otherwise.
			ERz globals = fUS.a(context, hAVING, fromAGGforEND, cols2, needEwhere, haveOrderS ? RollupFunctions : null, sourceOfAGGAndOrder.U());

			if (haveOrderS) {
				sourceOfAGGAndOrder.Q(globals);
			} else {
				sourceOfAGGAndOrder.LF(globals);
			}

			return sourceOfAGGAndOrder;
		}

		protected override ENI PP(fUY context, foU rewriter) {
			ERv actualQ;
			ERx<ENq> obtainedValue1;
			ENq firstTable;
			Egx<object> passMarkers;

			actualQ = context.U();

			//SUPPORTS ONLY END(s)
			if (!(actualQ is END)) {
				return null;
			}
			// fNg results are skipped, so a query built by an earlier run is not nested again.
			if ((actualQ is fNg)) {
				return null; //already done before
			}

			// No markers, or any marker other than EDl.P, sends the query to the base rewrite.
			passMarkers = context.Q((Ezl) 4);
			if (passMarkers == null || passMarkers.cE() == 0) {
				return base.PP(context, rewriter);
			}
			using (Dfl<object> markers = passMarkers.I()) {
				while (markers.MoveNext()) {
					if (markers.get_Current() != EDl.P) {
						return base.PP(context, rewriter);
					}
				}
			}
			obtainedValue1 = ((END) actualQ).b();
			//Must be only 1 TABLE
			firstTable = obtainedValue1.f() > 0 ? obtainedValue1.l(0) : null;
			// The rewrite needs exactly one table whose Ae() is false.
			if (obtainedValue1.f() > 1 || firstTable == null || firstTable.Ae()) {
				return null;
			}

			fNg lastEND = BuildAggregateQuery(context, (END) actualQ, true, true);
			if (lastEND == null) {
				return null;
			}

			// The second step wraps the first result again, without order handling and with mode 2
			// on both copies.
			if (((END) actualQ).H() != null || ((END) actualQ).sv().f() > 0) { //If there is WHERE or ORDER BY
				lastEND = BuildAggregateQuery(context, lastEND, false, false);
				if (lastEND == null) {
					return null;
				}
			}


			ERx<ERN> filteredRVC = new ERx<ERN>();
			using (ERR<ERN> columns = lastEND.U().J()) {
				while (columns.MoveNext()) {
					ERN ch = columns.get_Current();
					// Only outer columns whose R() begins with this prefix are kept; the list is
					// cleared and refilled in place.
					if (ch.R() != null && ch.R().StartsWith("HPC0123456789")) {
						filteredRVC.Add(ch);
					}
				}
			}
			lastEND.U().Clear();
			lastEND.U().f(filteredRVC);

			return lastEND;
		}

	}
}
