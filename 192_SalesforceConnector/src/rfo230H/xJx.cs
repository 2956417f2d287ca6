/*
 * Builds the SELECT list and an alias map for a query's projections. JA filters the projections
 * through Qv, renders each one with Xm, removes duplicates regardless of case and joins the rest
 * with commas. While rendering, Xm records in H the positions of binary columns it left out. Jm
 * separately writes name=alias pairs, for formula projections only. Both call O on each column, so
 * a column of an unsupported kind throws 500.
 */
namespace rfo230H {
	internal class xJx {
		protected internal ft o;
		protected internal Ifk x;
		/// <summary>
		/// Positions, within Qv's filtered list, of the binary columns Xm skipped; it is never
		/// cleared, so it grows with each JA call.
		/// </summary>
		protected internal IcB<int> H;
		protected internal xgZ Q;
		protected internal xgJ X;
		protected internal bool G;
		protected internal bool E;
		protected internal bool Y;

		protected internal xJx(xgJ columnResolver, xgZ formulas, ft connection, Ifk query) {
			this.x = query;
			this.o = connection;
			this.H = new IcB<int>();
			this.E = connection.sv("AlwaysConvertCurrency", false);
			// G is true when binary values are to be excluded.
			this.G = !connection.sv("IncludeBinaryFieldValues", true);
			this.Y = connection.sv("UseDisplayNames", false) || connection.sv("StripCustomSuffix", false);
			this.Q = formulas;
			this.X = columnResolver;
		}

		public virtual string Jm() {
			IQB<IQt> projections = this.x.Kv();

			if (projections == null) {
				return "";
			}

			xxg builder = new xxg();

			using (IQo<IQt> enumerator = projections.n()) {
				while (enumerator.MoveNext()) {
					IQt column = enumerator.get_Current();
					this.O(column);

					if (column is IWo) {
						VQ metadata = gI.Uf(this.o, Ec.IV(column.V(), this.x.W()));

						// COUNT is mapped to size when the table's id field isn't aggregatable,
						// which matches the argument-less COUNT() that xgZ writes in that case.
						if (Ec.IC(column.B(), "Count") && !Ec.IA(metadata.B(xWV.e(this.Y, metadata)).Ks("aggregatable"), false)) {
							builder.im("size=").im(column.R()).im(";");
						} else {
							builder.im(gI.C((IWo)column)).im("=").im(column.R()).im(";");
						}
					}
				}
			}

			return builder.ToString().ToLower();
		}

		public virtual string JA() {
			IcB<string> seen = new IcB<string>();
			xxg builder = new xxg();
			IcB<IQt> columns = this.Qv(this.x.Kv());

			for (int index = 0; index < columns.Kw(); index++) {
				string projection = this.Xm(columns.lZ(index), index);

				if (!Ec.DA(projection) && !seen.Contains(projection.ToLower())) {
					seen.Add(projection.ToLower());

					if (builder.k() > 0) {
						builder.im(",");
					}

					builder.im(projection);
				}
			}

			// If every projection was a skipped binary column, Id is selected so the list isn't
			// empty.
			if (builder.k() == 0 && this.G && this.H.Kw() > 0) {
				builder.im("Id");
			}

			return builder.ToString();
		}

		public virtual string Xm(IQt column, int index) {
			VQ metadata = null;

			if (column is IWo) {
				IWo formula = (IWo)column;
				xxg builder = new xxg();
				this.Q.F(this.x, formula, builder);
				return builder.ToString();
			}

			xgV mapping = this.X.Qc(column);
			IfZ table = xgf.L(column, this.x.Kc());
			string tableName = table.p();

			// Metadata is loaded only when one of the flags below needs it, and each branch that
			// reads it is guarded by one of those flags.
			if (this.G || this.E || this.Y) {
				metadata = gI.Uf(this.o, tableName);
			}

			if (this.E) {
				mapping.I = xgf.F(metadata.B(column.B()), mapping.I, true);
			}

			if (this.G) {
				bool isBinary = Ec.IC(metadata.mT(column.B(), "int_DSType"), "xsd:base64Binary");

				if (isBinary) {
					this.H.Add(index);
					return "";
				}
			}

			if (Ec.DA(mapping.I)) {
				return "";
			}

			if (this.x.Kc() != null && this.x.Kc().oo() && !this.x.KZ()) {
				mapping.M = xgf.D(this.x, column);
			}

			return Ec.IV(mapping.M, mapping.I);
		}

		public virtual IcB<IQt> Qv(IQB<IQt> projections) {
			IcB<IQt> result = new IcB<IQt>();
			VQ metadata = gI.Uf(this.o, this.x.W());

			if (projections != null) {
				using (IQo<IQt> enumerator = projections.n()) {
					while (enumerator.MoveNext()) {
						IQt column = enumerator.get_Current();
						this.O(column);

						// A column reference is dropped when its own table reports oo() or when
						// xgf.h rejects its name for the base table; formulas always pass through.
						if (column is IWE) {
							if (column.bf() != null && column.bf().oo()) {
								continue;
							}

							if (xgf.h(metadata, column.B())) {
								continue;
							}
						}

						result.Add(column);
					}
				}
			}

			IcB<IQt> columns = result;
			return columns;
		}

		public IcB<int> k() {
			IcB<int> indexes = this.H;
			return indexes;
		}

		protected internal void O(IQt column) {
			if (!(column is IWo) && !(column is IWE)) {
				throw xgA.B("500", "Unsupported projection column for SOQL query. Column: {0}", column.B());
			}
		}
	}
}
