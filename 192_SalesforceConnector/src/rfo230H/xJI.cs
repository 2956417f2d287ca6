/*
 * Builds an ORDER BY list from the query's order items. R walks the items in order, and p writes
 * each one either as a rendered formula or as a mapped field name with ASC or DESC, skipping items
 * it cannot order. R then adds NULLS FIRST or LAST, but only when p actually wrote something for
 * that item.
 */
namespace rfo230H {
	internal class xJI {
		private readonly ft connection;
		private readonly Ifk query;
		private readonly xgZ formulas;
		private readonly xgJ columnResolver;
		private readonly bool lenient;
		private readonly bool useDisplayNames;
		private readonly IcB<object> warnings;

		public xJI(ft connection, Ifk query, IcB<object> warnings, xgJ columnResolver, xgZ formulas, bool lenient, bool useDisplayNames) {
			this.query = query;
			this.connection = connection;
			this.warnings = warnings;
			this.useDisplayNames = useDisplayNames;
			this.lenient = lenient;
			this.formulas = formulas;
			this.columnResolver = columnResolver;
		}

		public string R() {
			xxg builder = new xxg();

			if (this.query != null) {
				Ifk source = this.query;

				if (source.br() != null) {
					IQB<IfE> orderBy = source.br();

					using (IQo<IfE> enumerator = orderBy.n()) {
						while (enumerator.MoveNext()) {
							IfE order = enumerator.get_Current();
							// The length before calling p shows whether p wrote the item or
							// skipped it; e.g. 8 before and 8 after means it was skipped, so no
							// NULLS suffix is added.
							int lengthBefore = builder.k();
							this.p(order, builder);

							// NULLS FIRST or LAST is appended after each written item, only when the order
							// asks for it.
							if (order.O() && builder.k() > lengthBefore) {
								builder.im(" NULLS ").im(order.D() ? "FIRST" : "LAST");
							}
						}
					}
				}
			}

			string text = builder.ToString();
			return text;
		}

		public void p(IfE order, xxg builder) {
			IQt column = (IQt)order.n();

			if (column is IWo) {
				xxg formula = new xxg();
				this.formulas.C(formula, (IWo)column);

				// An empty result means formulas.C rejected the function in lenient mode, so the
				// item is dropped.
				if (formula.k() == 0) {
					return;
				}

				if (builder.k() > 0) {
					builder.im(",");
				}

				builder.im(formula.ToString());

				// Formula items get DESC only for direction 1; ascending ones carry no keyword,
				// unlike field items, which always get ASC or DESC.
				if (order.C() == (Ink)1) {
					builder.im(" DESC");
				}
			} else {
				string fieldName = column.B();
				IfZ table = xgf.L(column, this.query.Kc());
				string tableName = table.p();
				VQ metadata = gI.Uf(this.connection, tableName);

				// Fields that fail the sortable metadata check are dropped silently, in strict
				// mode too.
				if (!Ec.IA(metadata.mT(fieldName, "sortable"), true)) {
					return;
				}

				if (this.columnResolver is xgL) {
					xgV mapping = this.columnResolver.Qc(column);
					fieldName = mapping.I;

					// An empty mapped name records warning 300 and then reaches the empty-name
					// check below, which drops the item.
					if (Ec.DA(fieldName)) {
						xgf.F(this.warnings, order, "300", "OrderBy child field in parent-to-child relationship is not supported.", this.lenient);
					}
				}

				if (!fieldName.Equals("")) {
					if (Ec.IA(this.connection.AH("AggregateCompoundFields"), false)) {
						IZf[] fields = metadata.k();

						for (int index = 0; index < fields.Length; index++) {
							IZf field = fields[index];

							if (Ec.IC(field.p(), fieldName)) {
								string type = xWV.GG(field);

								// Address fields can't be ordered: strict mode throws 500 and
								// lenient mode drops the item.
								if ("address".Equals(type)) {
									if (!this.lenient) {
										throw new os("500", "Field '{0}' can not be ordered in a query call.", fieldName);
									}

									return;
								}

								break;
							}
						}
					}

					if (builder.k() > 0) {
						builder.im(", ");
					}

					builder.im(xWV.n(this.useDisplayNames, (Po)this.connection, tableName, fieldName));
					builder.im(" ").im((int)order.C() == 0 ? "ASC" : "DESC");
				}
			}
		}
	}
}
