/*
 * Writes aggregate and function formulas into SOQL text. F normalizes a COUNT through
 * NormalizeCount, then writes NAME(args) followed by the alias. It resolves column arguments
 * through the column resolver and nested functions through C. In lenient mode, C marks an
 * unsupported function by emptying its builder, which callers detect by checking the length.
 */
namespace rfo230H {
	internal class xgZ {
		private readonly ft connection;
		private readonly xgJ columnResolver;
		private readonly bool lenient;
		private readonly bool stripNames;

		public xgZ(ft connection, xgJ columnResolver, bool lenient, bool stripNames) {
			this.connection = connection;
			this.stripNames = stripNames;
			this.lenient = lenient;
			this.columnResolver = columnResolver;
		}

		public void F(InJ query, IWo formula, xxg builder) {
			string name = formula.B();

			// Names accepted by xfc.k write nothing at all.
			if (xfc.k(name)) {
				return;
			}

			// start lets a rejected nested function truncate the builder back to where it was,
			// removing the separator too.
			int start = builder.k();
			if (builder.k() > 0) {
				builder.im(",");
			}

			formula = NormalizeCount(query, formula);
			name = formula.B();
			IQB<IQE> args = formula.x();
			bool restricted;

			// A COUNT left with no arguments after normalization is written as COUNT(), with no
			// alias.
			if (Ec.IC(name, "COUNT") && args.j() == 0) {
				builder.im("COUNT()");
			} else {
				restricted = AkR.R(name);
				bool first = true;

				using (IQo<IQE> enumerator = args.n()) {
					while (enumerator.MoveNext()) {
						IQE arg = enumerator.get_Current();

						if (!(arg is IQt)) {
							throw new uJ("Only column names may be specified as inputs for server side formulas.");
						}

						IQt column = (IQt)arg;

						// DISTINCT is allowed as an argument only inside COUNT or COUNT_DISTINCT.
						if (arg is IWo && Ec.IC(((IWo)arg).B(), "DISTINCT") && !(Ec.IC(name, "COUNT") || Ec.IC(name, "COUNT_DISTINCT"))) {
							throw new os("Distinct", name + " cannot be used with DISTINCT.");
						}

						if (column is IWo) {
							// A nested function is written through C, after the opening "NAME(" or
							// the separator; a rejected one drops this formula.
							xxg nested = new xxg();
							this.C(nested, (IWo)column);
							if (nested.k() == 0) {
								builder.p(start);
								return;
							}
							// A nested function gets the opening NAME( only when it comes first;
							// MINDATE is written as MIN.
							builder.im(!first ? "," : (Ec.IC(name, "MINDATE") ? "MIN" : name) + "(");
							builder.im(nested.ToString());
							first = false;
						} else {
							string fieldName = this.columnResolver.Qc(column).I;

							if (first) {
								if (Ec.IC(name, "MINDATE")) {
									builder.im("MIN(");
								} else {
									builder.im(name).im("(");
								}

								first = false;
							} else {
								builder.im(",");
							}

							IfZ table = xgf.L(column, query.Kc());

							// Names that AkR.R restricts can't be applied to big-object tables.
							if (restricted && xgf.e(this.connection, table.p(), this.stripNames)) {
								throw xgA.B("500", "Big objects do not support aggregate functions");
							}

							builder.im(xWV.W(this.stripNames, gI.Uf(this.connection, table.p()), fieldName));
						}
					}
				}

				builder.im(") ");
				builder.im(gI.C(formula));
			}
		}

		/// <summary>
		/// Writes NAME(arg, arg) into builder. An unsupported function throws 500 in strict mode;
		/// in lenient mode it empties the whole builder, so everything already written to a shared
		/// builder is lost.
		/// </summary>
		public void C(xxg builder, IWo function) {
			bool supported = xgf.C(function);

			if (!supported && this.lenient) {
				builder.p(0);
			} else {
				if (!supported) {
					throw xVn.Y("500", "Unsupported function (" + function.B() + ").");
				}

				builder.im(function.B()).im("(");

				for (int index = 0; index < function.x().j(); index++) {
					if (index > 0) {
						builder.im(", ");
					}

					this.AppendArgument(function.x().Y(index), builder);

					// An empty builder here means a nested function was rejected in lenient mode,
					// so the method returns without the closing parenthesis.
					if (builder.k() == 0 && this.lenient) {
						return;
					}
				}

				builder.im(")");
			}
		}

		/// <summary>
		/// Function arguments recurse through C, columns go through the resolver and literals write
		/// G(); other argument kinds write nothing.
		/// </summary>
		private void AppendArgument(IQE argument, xxg builder) {
			if (argument is IWo) {
				C(builder, (IWo)argument);

				if (builder.k() == 0 && this.lenient) {
					return;
				}

				if (builder.k() == 0) {
					throw xVn.Y("500", "Unsupported function (" + ((IWo)argument).B() + ").");
				}
			} else if (argument is IWE) {
				string fieldName = this.columnResolver.Qc((IWE)argument).I;
				builder.im(fieldName);
			} else if (argument is IkM) {
				builder.im(((IkM)argument).G());
			}
		}

		/// <summary>
		/// Rewrites COUNT into a form the server accepts; other names pass through unchanged.
		/// Strict mode edits the given formula's arguments in place, while lenient mode works on a
		/// new IWo built from KJ() of those arguments.
		/// </summary>
		private IWo NormalizeCount(InJ query, IWo formula) {
			if (Ec.IC(formula.B(), "COUNT")) {
				IWo result = this.lenient ? new IWo(formula.B(), formula.R(), (IQB<IQE>)formula.x().KJ(), formula.S()) : formula;
				IQB<IQE> args = result.x();

				// With no arguments, Id is added only when the aggregatable check on the table's
				// id field passes, turning COUNT() into COUNT(Id).
				if (args.j() == 0) {
					IfZ table = this.ResolveCountTable(query);
					VQ metadata = gI.Uf(this.connection, table.p());
					bool aggregatable = Ec.IA(metadata.B(xWV.e(this.stripNames, metadata)).Ks("aggregatable"), false);

					if (aggregatable) {
						args.Add(new IWE(table, "Id"));
					}
				} else if (args.j() == 1) {
					IQE arg = args.Y(0);

					// A literal of kind 11 is swapped for IkP; arg still holds the literal, so the
					// check below still runs.
					if (arg is IkM && ((IkM)arg).C() == 11) {
						result.x().Clear();
						result.x().Add(new IkP());
					}

					if (arg is IkP || arg is IkM) {
						IfZ table = this.ResolveCountTable(query);
						VQ metadata = gI.Uf(this.connection, table.p());
						bool aggregatable = Ec.IA(metadata.B(xWV.e(this.stripNames, metadata)).Ks("aggregatable"), true);

						// E.g. COUNT over an IkP on a table with an aggregatable id becomes
						// COUNT(Id), and otherwise COUNT().
						if (aggregatable) {
							args.Clear();
							args.Add(new IWE(table, "Id"));
						} else {
							args.Clear();
						}
					} else if (arg is IWE) {
						IfZ table = xgf.L((IQt)arg, query.Kc());

						if (xgf.e(this.connection, table.p(), this.stripNames)) {
							throw xgA.B("500", "Big objects do not support aggregate functions");
						}

						VQ metadata = gI.Uf(this.connection, table.p());
						bool aggregatable = Ec.IA(metadata.B(((IWE)arg).B()).Ks("aggregatable"), true);

						// A non-aggregatable column becomes COUNT() only if it is the table's id
						// field; any other column throws.
						if (!aggregatable) {
							string idField = xWV.e(this.stripNames, metadata);

							if (Ec.IC(idField, ((IWE)arg).B())) {
								args.Clear();
							} else {
								throw new os("", "Unsupported");
							}
						}
					} else if (arg is IWo && Ec.IC(((IWo)arg).B(), "DISTINCT")) {
						IWo distinct = (IWo)arg;
						IQB<IQE> distinctArgs = distinct.x();

						// COUNT(DISTINCT col) becomes COUNT_DISTINCT(col); DISTINCT over anything
						// else throws 500.
						if (distinctArgs.j() == 1 && distinctArgs.Y(0) is IWE) {
							result = new IWo("COUNT_DISTINCT", result.R(), distinctArgs);
						} else {
							throw xgA.B("500", "Unsupported COUNT formula.", result.B());
						}
					}
				} else {
					throw xgA.B("500", "Unsupported COUNT formula.", result.B());
				}

				return result;
			}

			return formula;
		}

		/// <summary>
		/// Throws 500 for a source reporting oo() and for big-object tables; otherwise returns the
		/// table from xgf.D.
		/// </summary>
		private IfZ ResolveCountTable(InJ query) {
			IfZ source = query.Kc();

			if (source.oo()) {
				throw xgA.B("500", "Unsupported COUNT formula.");
			}

			IfZ table = xgf.D(source);

			if (xgf.e(this.connection, table.p(), this.stripNames)) {
				throw xgA.B("500", "Big objects do not support aggregate functions");
			}

			IfZ result = table;
			return result;
		}
	}
}
