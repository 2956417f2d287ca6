/*
 * Rewrites a parsed SQL statement node by node as the base visitor walks it, adapting column
 * names, formulas and comparison literals for the SQL text that is sent. It works in two modes
 * switched by M. With passThrough off, the expression and condition overrides map and qualify
 * column names, turn isnull into nvl, and wrap date columns and date literals in TO_CHAR, TO_DATE
 * or TO_TIMESTAMP_TZ. With passThrough on, only the name override acts, swapping names for their
 * mapped form and recording them in aliasMap, which GetColumn uses as a fallback when it resolves
 * columns against the schema.
 */
using System;

namespace dno220A {
	internal class BNB : EN {
		public void E(ypM parameterSet) { this.parameters = parameterSet; }
		/// <summary>
		/// The text of this expression replaces a yNJ node found directly inside a count formula;
		/// while it is null no replacement happens.
		/// </summary>
		public void P(yRN expression) { countExpression = expression; }
		/// <summary>
		/// Chooses the mode: true makes the expression and condition overrides defer to the base
		/// and turns on the name override.
		/// </summary>
		public void M(bool value) { passThrough = value; }

		/// <summary>
		/// Context codes kept on contextStack: k for ordinary formulas, l for count, x for yiE
		/// nodes.
		/// </summary>
		internal int k = 0;
		internal int l = 1;
		internal int x = 2;

		UGv<int> contextStack = new UGv<int>();
		bool passThrough = false;
		/// <summary>
		/// Filled by the name override with each mapped name and its column.K(); GetColumn reads it
		/// when the schema has no table under the first name.
		/// </summary>
		UGq aliasMap = new UGq();
		/// <summary>
		/// Keyed by the type codes 5 and 6 that IsDateType accepts: the .NET pattern a literal is
		/// written with, the SQL pattern sent beside it, and the SQL conversion function.
		/// </summary>
		private static UGq netDateFormats;
		private static UGq sqlDateFormats;
		private static UGq dateFunctions;

		yXJ columnMap;
		Hy schema;
		bool mapNames;
		UEM<string, string> properties;
		yRN countExpression;
		/// <summary>
		/// Tables met while qualifying columns, searched when a qualifier does not resolve in the
		/// current table.
		/// </summary>
		yXR<yRU> visitedTables = new yXR<yRU>();
		ypM parameters = new ypM();

		static BNB() {
			netDateFormats = new UGq();
			netDateFormats.P(5, "yyyy-MM-dd");
			netDateFormats.P(6, "yyyy-MM-dd HH:mm:ss zzz");

			sqlDateFormats = new UGq();
			sqlDateFormats.P(5, "YYYY-MM-DD");
			sqlDateFormats.P(6, "YYYY-MM-DD HH24:MI:SS TZH:TZM");

			dateFunctions = new UGq();
			dateFunctions.P(5, "TO_DATE");
			dateFunctions.P(6, "TO_TIMESTAMP_TZ");
		}

		public BNB(
			yXJ columns, Hy tableSchema, bool useMappedNames, UEM<string,string> connectionProperties
		) {
			this.columnMap = columns;
			this.schema = tableSchema;
			this.mapNames = useMappedNames;
			this.properties = connectionProperties;
		}

		/// <summary>
		/// Any exception raised while visiting comes out as a To error with code "500" and the text
		/// ap.bd builds from it.
		/// </summary>
		public override bool mg(yii statement) {
			try {
				return base.mg(statement);
			} catch (Exception ex) {
				throw new To("500", ap.bd(ex));
			}
		}

		protected override yRN mY(yRN expression) {
			if (passThrough) {
				return base.mY(expression);
			}

			if (expression is yoX || expression is yiE) {
				var target = expression;

				if (expression is yoX) {
					// Formula names must appear in BNT.H; any other name stops the rewrite with a
					// FormulaException.
					if (expression is yoX && !ap.ff(BNT.H, expression.X(), true)) {
						throw new To("FormulaException", "Unsupported formula [" + expression.X() + "].");
					}

					int context = k;
					// isnull is rebuilt as nvl with the same parts; count marks its arguments with
					// context l so a nested yNJ can become countExpression.
					if (ap.IO(expression.X(), "isnull")) {
						target = new yoX(
							"nvl", expression.d(), ((yoX)expression).Oc(), expression.Ow(), ((yoX)expression).OF()
						);
					} else if (ap.IO(expression.X(), "count")) {
						context = l;
					}

					// The context is held only while the base visits the formula's children and is
					// taken off right after, so nodes outside the formula see the enclosing
					// context again.
					this.contextStack.N(context);
					var result = base.mY(target);
					this.contextStack.b();

					return result;
				} else {
					this.contextStack.N(x);
					var result = base.mY(target);
					this.contextStack.b();
					return result;
				}
			} else if (expression is yNJ) {
				// A yNJ whose nearest context is count becomes a column named after
				// countExpression; otherwise it falls through to the base.
				if (this.contextStack.L() == l && countExpression != null) {
					return new yol(countExpression.X());
				}
			} else if (expression is yol) {
				var columnRef = (yol)expression;
				var columnInfo = this.GetColumn(columnRef);
				var columnName = expression.X();
				if (this.mapNames) {
					columnName = ap.Ia(columnInfo.pm(BiG.g), expression.X());
				}

				var result = expression;

				// In ylB.gs mode a date column is wrapped for output: a type-5 column with no
				// SuiteQLDateFormat setting becomes TO_CHAR(name, 'YYYY-MM-DD'). The two settings
				// override the pattern for type 6 and type 5 respectively.
				if (this.ayu == ylB.gs && this.IsDateType(columnInfo)) {
					var arguments = new yRM<yRi>();
					arguments.Add(new yol(columnName));

					var fmt = sqlDateFormats.b(columnInfo.N()) as string;
					if (ap.uW(this.properties.E("SuiteQLDatetimeFormat")) == false && columnInfo.N() == 6) {
						fmt = this.properties.E("SuiteQLDatetimeFormat");
					} else if (ap.uW(this.properties.E("SuiteQLDateFormat")) == false && columnInfo.N() == 5) {
						fmt = this.properties.E("SuiteQLDateFormat");
					}

					arguments.Add(new yNN(yNC.Bl, fmt));
					result = new yoX("TO_CHAR", columnName, arguments);
				} else {
					// Only a changed name yields a new node; in ylB.gs mode with contextStack.G()
					// at 0 it also carries the original name as its second argument.
					if (!ap.IO(columnName, expression.X())) {
						if (this.ayu == ylB.gs && this.contextStack.G() == 0) {
							result = new yol(columnName, expression.X());
						} else {
							result = new yol(columnName);
						}
					}
				}

				// Rewritten columns are returned as they are; only untouched ones go on to be
				// qualified with a table name.
				if (result != expression) {
					return result;
				}

				var tableName = "";
				// A qualified column records the current table and resolves its qualifier there.
				// Failing that, the other visited tables are tried with expression.C(), the last
				// one that answers supplies the name, and with no answer it stays empty.
				if (expression.Ot() != null) {
					if (this.visitedTables.Contains(this.ayv) == false) {
						this.visitedTables.Add(this.ayv);
					}

					if (this.ayv.ec(expression.Ot().d()) != null) {
						tableName = this.ayv.ec(expression.Ot().d()).d();
					} else {
						using (var enumerator = this.visitedTables.M()) {
							while (enumerator.MoveNext()) {
								var current = enumerator.Current;
								if (this.ayv != current) {
									if (current.ec(expression.C()) != null) {
										tableName = current.ec(expression.C()).d();
									}
								}
							}
						}
					}

					return new yol(new yNU(null, null, tableName, tableName), expression.X());
				}

				// An unqualified column takes the name of the current table's pz().
				return new yol(new yNU(null, null, this.ayv.pz().d(), this.ayv.pz().d()), expression.X());
			}

			return base.mY(expression);
		}

		/// <summary>
		/// Only active when passThrough is on; in the other mode names go straight to the base.
		/// </summary>
		protected override yNU mY(yNU name) {
			if (!passThrough) {
				return base.mY(name);
			}

			// A non-empty Biv.s name from columnMap replaces the name and is stored in aliasMap
			// for GetColumn. Names flagged by fv, fd or fk still pass through the base; others are
			// returned as built.
			if (mapNames && !name.ff()) {
				if (this.columnMap.K(name.d())) {
					ypq column = this.columnMap.M(name.d());

					string mappedName = column.pm(Biv.s);
					if (ap.uW(mappedName) == false) {
						aliasMap.P(mappedName, column.K());
						yNU another = new yNU(null, null, mappedName, mappedName, name.X(), name.y(), name.Q(), name.P(), name.G(), name.fA());

						if (name.fv() || name.fd() || name.fk()) {
							return base.mY(another);
						} else {
							return another;
						}
					}
				}
			}

			// Every other name is rebuilt with its first two parts set to null before the base
			// sees it.
			return base.mY(new yNU(null, null, name.d(), name.d(), name.X(), name.y(), name.Q(), name.P(), name.G(), name.fA()));
		}

		protected override yRH mY(yRH condition) {
			if (passThrough) {
				return base.mY(condition);
			}

			// Only comparisons between a column and a literal are rewritten; the literal is first
			// matched against bound parameters, and values of kind yNC.WM are left alone.
			if (condition is yRv) {
				var comparison = (yRv)condition;
				yol column = null;
				yNi value = null;

				if (comparison.X() is yol) {
					column = (yol)comparison.X();
				} else if (comparison.i() is yol) {
					column = (yol)comparison.i();
				}

				if (comparison.X() is yNN) {
					value = this.ResolveParameter((yNN)comparison.X());
				} else if (comparison.i() is yNN) {
					value = this.ResolveParameter((yNN)comparison.i());
				}

				if (column != null && value != null && value.U() != yNC.WM) {
					// The base visit skips this class's column rewriting, so GetColumn looks the
					// column up as written; an unknown column throws there.
					column = (yol)base.mY(column);

					var columnInfo = this.GetColumn(column);
					// For type code 3 the value text becomes the literal 'T' when ap.Ic reports
					// true and 'F' otherwise; null text leaves the condition to the base.
					if (columnInfo.N() == 3) {
						var text = value.L(null);

						if (text != null) {
							var flag = ap.Ic(text, false) == true ? "T" : "F";

							var literal = new yNN(yNC.Bl, flag);

							return new yRv(column, comparison.A(), literal);
						}
					} else if (columnInfo != null && this.IsDateType(columnInfo)) {
						// The literal is parsed as a date, written with the .NET pattern, then
						// wrapped in TO_DATE or TO_TIMESTAMP_TZ with the SQL pattern. For example,
						// a date value becomes TO_DATE('2021-03-05', 'YYYY-MM-DD'). With a custom
						// datetime pattern the value is written as "yyyy-MM-dd HH:mm:ss", the layout
						// that pattern has to describe.
						var date = TN.q(value.L(""), false, true);
						var parameters = new yRM<yRi>();

						var format = sqlDateFormats.b(columnInfo.N()) as string;
						var layout = netDateFormats.b(columnInfo.N()) as string;
						if (ap.uW(this.properties.E("SuiteQLDatetimeFormat")) == false && columnInfo.N() == 6) {
							format = this.properties.E("SuiteQLDatetimeFormat");
							layout = "yyyy-MM-dd HH:mm:ss";
						} else if (ap.uW(this.properties.E("SuiteQLDateFormat")) == false && columnInfo.N() == 5) {
							format = this.properties.E("SuiteQLDateFormat");
						}

						parameters.Add(
							new yNN(yNC.Im, date.lv(layout))
						);
						parameters.Add(new yNN(yNC.Bl, format));

						var formula = dateFunctions.b(columnInfo.N()) as string;
						// Only type-6 columns take a SuiteQLDatetimeFormula override; type 5
						// always uses TO_DATE.
						if (ap.uW(this.properties.E("SuiteQLDatetimeFormula")) == false && columnInfo.N() == 6) {
							formula = this.properties.E("SuiteQLDatetimeFormula");
						}

						var call = new yoX(formula, parameters);

						// The column is requalified with the table that ayv finds for
						// columnInfo.r().
						return new yRv(
							new yol(new yNU(null, null, this.ayv.ec(columnInfo.r()).d(), this.ayv.ec(columnInfo.r()).d()), column.X()), comparison.A(), call
						);
					}
				}
			}

			return base.mY(condition);
		}

		yNi ResolveParameter(yNN literal) {
			if (literal.X()) {
				using (var enumerator = this.parameters.P()) {
					while (enumerator.MoveNext()) {
						var parameter = enumerator.Current;
						if (ap.IO(this.TrimParameterPrefix(literal.b()), this.TrimParameterPrefix(parameter.d()))) {
							return new yNi(parameter.E(), parameter.M(), null);
						}
					}
				}
			}

			return literal.On();
		}

		string TrimParameterPrefix(string s) {
			return ap.G(s, "@", false) ? UvU.K(s, 1) : s;
		}

		/// <summary>
		/// Looks the column up in the schema under the table name ayv gives for its qualifier, then
		/// under the name aliasMap links to it; when both give a negative position a SqlException
		/// naming column and table is raised.
		/// </summary>
		yHR GetColumn(yol column) {
			var tableName = ayv.N(column.C());
			int position = schema.E(tableName, null, column.X(), null);

			if (position < 0) {
				position = schema.E(aliasMap.b(tableName) as string, null, column.X(), null);
			}

			if (position > -1) {
				return schema.s(position);
			} else {
				throw new To("SqlException", pU.N("Invalid column name '{0}' for table '{1}'.", column.X(), tableName));
			}
		}

		/// <summary>
		/// True only for type codes 5 and 6, the keys of the static format tables; a null column
		/// gives false.
		/// </summary>
		bool IsDateType(yHR column) {
			return column != null && (column.N() == 6 || column.N() == 5);
		}
	}
}
