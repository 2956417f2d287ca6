/*
 * Replaces each comparison that pins one named column with a single kv equality to a fixed value.
 * A match is either a kv test against a literal that is not Null, or a kT test against a DMh whose
 * items all have such literals. XeroSliceSupport.Pr runs one instance per slice value over a fresh
 * copy of the query.
 */
namespace dxo220r {
	internal sealed class SliceColumnRewriter : TC {
		private string columnName;
		private string value;
		public SliceColumnRewriter(string columnName, string value) {
			this.columnName = columnName;
			this.value = value;
		}
		protected override Dku Pl(Dku expression) {
			if (expression is DkP) {
				DkP comparison = (DkP)expression;
				DYA op = comparison.a();
				bool matches = false;
				if (op == DYA.kv) {
					if (comparison.d() is DMS) {
						DLr literal = comparison.o().tP();
						if (literal != null && literal.tY() != DLi.Null) {
							string name = ((DMS)comparison.d()).d();
							matches = nG.FI(name, this.columnName);
						}
					} else {
						if (comparison.o() is DMS) {
							DLr literal = comparison.d().tP();
							if (literal != null && literal.tY() != DLi.Null) {
								string name = ((DMS)comparison.o()).d();
								matches = nG.FI(name, this.columnName);
							}
						}
					}
				} else {
					if (op == DYA.kT) {
						// Only the column-on-the-left form counts here. One item whose tP() is
						// null or Null-typed rules out the whole comparison.
						if (comparison.d() is DMS && comparison.o() is DMh) {
							bool allValuesSet = true;
							DMh list = (DMh)comparison.o();
							Dkr[] items = list.X();
							for (int i = 0; i < items.Length; i++) {
								Dkr item = items[i];
								DLr literal = item.tP();
								if (literal == null || literal.tY() == DLi.Null) {
									allValuesSet = false;
									break;
								}
							}
							if (allValuesSet) {
								string name = ((DMS)comparison.d()).d();
								matches = nG.FI(name, this.columnName);
							}
						}
					}
				}
				if (matches) {
					// The replacement uses columnName itself, not the name as written in the
					// query.
					return new DkP(new DMS(this.columnName), DYA.kv, new DLn(DLi.gH, this.value));
				}
			}
			return base.Pl(expression);
		}
	}
}
