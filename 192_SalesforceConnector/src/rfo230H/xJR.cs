/*
 * Builds a GROUP BY list from the query's grouping expressions. B fetches a planner from the
 * connection once and passes it to e for every expression. For a column, e checks its metadata and
 * rejects it when an aggregate projection also aggregates it, then writes the mapped name. For a
 * date function, e writes it through formulas.C.
 */
namespace rfo230H {
	internal class xJR {
		private readonly ft connection;
		private readonly Ifk query;
		private readonly xgZ formulas;
		private readonly xgJ columnResolver;
		private readonly bool lenient;
		private readonly bool useDisplayNames;

		public xJR(ft connection, Ifk query, xgJ columnResolver, xgZ formulas, bool lenient, bool useDisplayNames) {
			this.query = query;
			this.connection = connection;
			this.lenient = lenient;
			this.useDisplayNames = useDisplayNames;
			this.formulas = formulas;
			this.columnResolver = columnResolver;
		}

		public void e(xxg builder, IQE expression, JH planner) {
			if (expression is IWE) {
				IWE column = (IWE)expression;
				string name = column.B();
				IfZ table = xgf.L(column, this.query.Kc());
				string tableName = table.p();
				VQ metadata = gI.Uf(this.connection, tableName);

				foreach (IZf field in metadata.k()) {
					if (Ec.IC(field.p(), name)) {
						string type = xWV.GG(field);

						// Ungroupable, address and location fields throw 500 in strict mode;
						// lenient mode drops the expression.
						if ("false".Equals(field.Ks("isgroupable")) || "address".Equals(type) || "location".Equals(type)) {
							if (!this.lenient) {
								throw new os("500", "Field '{0}' can not be grouped in a query call.", name);
							}

							return;
						}

						break;
					}
				}

				// When a planner exists, every aggregate projection is checked against this
				// grouped column.
				using (IQo<IQt> enumerator = this.query.Kv().n()) {
					while (enumerator.MoveNext()) {
						IQt projection = enumerator.get_Current();

						if (projection is IWo) {
							if (planner != null) {
								IQB<IQE> args = ((IWo)projection).x();
								string columnName = ((IWE)expression).e();
								fg plan;

								try {
									plan = planner.Py((IWo)projection);
								} catch (System.Exception ex) {
									if (this.connection.Ai() != null) {
										this.connection.Ai().NP(3, "300", ex);
									}

									continue;
								}

								// When both planner flags are set, a projection whose first
								// argument is this grouped column throws 300, even in lenient
								// mode.
								if (plan.Po() && plan.Py() && args.j() > 0 && args.Y(0) is IWE && Ec.IC(columnName, ((IWE)args.Y(0)).e())) {
									throw new os("300", Ec.fW("Grouped field '{0}' should not be aggregated.", columnName));
								}
							}
						}
					}
				}

				string fieldName = this.columnResolver.Qc(column).I;
				builder.im(builder.k() == 0 ? "" : ", ").im(xWV.W(this.useDisplayNames, metadata, fieldName));
			} else if (expression is IWo) {
				bool isDateFunction = false;
				string functionName = ((IWo)expression).e().ToUpper();

				// xWf.y is compared against the upper-cased name, so only upper-case entries can
				// match.
				for (int index = 0; index < xWf.y.Length; index++) {
					if (xWf.y[index].Equals(functionName)) {
						isDateFunction = true;
						break;
					}
				}

				// Non-date functions throw 500 in strict mode and are dropped silently when
				// lenient.
				if (!isDateFunction && !this.lenient) {
					throw xVn.Y("500", "Only date aggregate functions are allowed as grouping expressions.");
				}

				if (isDateFunction) {
					xxg formula = new xxg();
					this.formulas.C(formula, (IWo)expression);
					builder.im(builder.k() == 0 ? "" : ", ").im(formula.ToString());
				}
			}
		}

		public string B() {
			xxg builder = new xxg();
			IQB<IQE> groupBy = this.query.by();

			if (groupBy != null) {
				JH planner = this.connection.Ab(this.query);

				using (IQo<IQE> enumerator = groupBy.n()) {
					while (enumerator.MoveNext()) {
						IQE expression = enumerator.get_Current();
						this.e(builder, expression, planner);
					}
				}
			}

			string text = builder.ToString();
			return text;
		}
	}
}
