/*
 * Renders query expressions as CQL text on top of the GKC base renderer. Km rewrites comparisons
 * of a column against kind-5 literals, or lists of them, by re-parsing each literal with aN.R and
 * rendering the rebuilt value; anything it cannot handle falls back to base.Km. Kf decides whether
 * a literal is inlined or emitted as a "?" placeholder, using the useParameters flag passed in by
 * COy. Identifier quoting uses the pair of strings from f.h(), which is cached on first use.
 */
using System;

namespace rcp240Y {
	internal sealed class COu : GKC {
		private bool useParameters;
		private String[] quotes = null;
		protected internal COu(COy dialect, bool useParameters) : base(dialect) {
			this.useParameters = useParameters;
		}

		/// <summary>
		/// Logical nodes render both sides through Og, joined by AND or OR. A comparison is
		/// rewritten only when its left side is a column and every right-side literal is kind 5 and
		/// parses with aN.R; any other case, or a parse failure, sends the whole comparison through
		/// base.Km.
		/// </summary>
		public override String Km(Kyt expression) {
			String result = null;
			if (expression is Kyi) {
				CbO builder = new CbO();
				Kyi logical = (Kyi)expression;
				Ksu left = logical.d();
				String leftText = Og(left);
				builder.iN(leftText);
				if ((Kuq)Kuq.d == logical.b()) {
					builder.iN(" AND ");
				} else if ((Kuq)Kuq.e == logical.b()) {
					builder.iN(" OR ");
				}
				Ksu right = logical.M();
				String rightText = Og(right);
				builder.iN(rightText);
				result = builder.ToString();
			} else if (expression is KyO) {
				KyO comparison = (KyO)expression;
				Ksu left = comparison.j();
				Ksu right = comparison.V();
				bool done = false;
				if (!(left is Ksz)) {
					result = base.Km(expression);
					done = true;
				} else {                    
					String valuesText = "";
					if (right is GlP) {
						GlP literal = (GlP)right;
						if ((GlN)5 != literal.QH().b()) {
							result = base.Km(expression);
							done = true;
						} else {
							String text = literal.QH().a(null);
							aN time = null;
							try {
								// A parse exception is swallowed and leads to the base rendering
								// instead of an error.
								time = aN.R(text, false, true);
							} catch (Exception) {
								result = base.Km(expression);
								done = true;
							}
							if(!done)
                            {
								Gld value = new Gld((GlN)5, time.W("", true));
								GlP parameter = new GlP(value);
								valuesText = Og(parameter);
							}							
						}
					} else if (right is Kua) {
						Kua list = (Kua)right;
						CbO listBuilder = new CbO();
						Ksu[] items = list.a();
						// The first item that is not a kind-5 literal, or does not parse, stops
						// the loop and discards the partly built list, so a list is rewritten as a
						// whole or not at all.
						for (int i = 0; i < items.Length; i++) {
							Ksu item = items[i];
							if (!(item is GlP)) {
								result = base.Km(expression);
								done = true;
								break;
							}
							if ((GlN)5 != ((GlP)item).QH().b()) {
								result = base.Km(expression);
								done = true;
								break;
							}
							String text = ((GlP)item).QH().a(null);
							aN time = null;
							try {
								time = aN.R(text, false, true);
							} catch (Exception) {
								result = base.Km(expression);
								done = true;
								break;
							}
							Gld value = new Gld((GlN)5, time.W("", true));
							if (listBuilder.W() > 0) {
								listBuilder.iN(" ,");
							}
							GlP parameter = new GlP(value);
							listBuilder.iN(Og(parameter));
						}						
						String itemsText = listBuilder.ToString();
						// Two items render as "(a ,b)", with the separator written as " ,".
						valuesText = new CbO().iN("(").iN(itemsText).iN(")").ToString();
					}
					if(!done)
                    {
						result = new CbO().iN(Og(left)).iN(" ").iN(comparison.b()).iN(" ").iN(valuesText).ToString();
					}
				}
			}
			else result = base.Km(expression);
			return result;
		}

        /// <summary>
        /// Plain names (KuJ but not Glm) are wrapped in quotes[0] and quotes[1], and an alias after
        /// AS is quoted the same way. Kyl columns are rendered by Oy and only their alias is
        /// quoted; other column kinds go to base.Ke.
        /// </summary>
        public override string Ke(Ksz column)
        {
			String result = null;
			// This runs before either branch, so quotes is already set when the Kyl branch uses
			// it.
			if (quotes == null) { quotes = f.h(); }
			if (column is KuJ && !(column is Glm))
			{ 
				CbO builder = new CbO();
				builder.iN(quotes[0]).iN(column.M())
					.iN(quotes[1]);
				if (column.n()) {
					builder.iN(" AS ");
					String alias = GKC.rV(column.I());
					builder.iN(quotes[0]).iN(alias).iN(quotes[1]);
				}

				result = builder.ToString();
            }
            else if (column is Kyl) {
				CbO builder = new CbO();
				builder.iN(Oy((Kyl)column));
				if (column.n()) {
					builder.iN(" AS ");
					String alias = GKC.C(column.I(), d());
					builder.iN(quotes[0]).iN(alias).iN(quotes[1]);
				}
				result = builder.ToString();
			} else result = base.Ke(column);
			return result;
		}

		public override String KA(Kzb condition) {
				String left = Og(condition.M());
				String op = condition.G();
				String right = Og(condition.X());
				CbO builder = new CbO();
				builder.iN(left).iN(" ").iN(op).iN(" ").iN(right);
				String text = builder.ToString();
			return text;
		}

		/// <summary>
		/// Kind-5 values that hold an aN are inlined in single quotes, and kind 1 always uses the
		/// base rendering. Every other kind becomes "?" when useParameters is on, so the bound
		/// values must then be supplied in placeholder order.
		/// </summary>
		public override String Kf(GlP literal)
        {
            String result = null;
            Gld value = literal.QH();
            if ((GlN)5 == value.b())
            {
				if ( value.E() is aN)
                {
					aN time = (aN)(value.E());
					result = "'" + time.ToString() + "'";
				}
				else result = base.Kf(literal);
			}
			else if ((GlN)1 == value.b()) {
				result = base.Kf(literal);
			} else {
				if (!useParameters) {
					result = base.Kf(literal);
				} else {
					result = "?";
				}
			}
			return result;
		}

		/// <summary>
		/// For columns id INTEGER (keyed) and name VARCHAR this yields id int, name text, PRIMARY
		/// KEY(id), with the quote strings around each name. A null column set gives an empty
		/// string, and with no v flags there is no PRIMARY KEY clause.
		/// </summary>
		public override String KB(Kyb<Kyw> columns) {
			CbO definitions = new CbO();
			CbO keys = new CbO();
			if (columns != null) {
				using (KyH<Kyw> enumerator = columns.q()) {
					while (enumerator.MoveNext()) {
						Kyw column = enumerator.Current;
						if (definitions.W() > 0) {
							definitions.iN(", ");
						}
						Ksz name = new KuJ(column.K);
							definitions.iN(this.Ke(name));
						if (!HG.WU(column.o)) {
							definitions.iN(" ").iN(MapColumnType(column.o));
						}
						if (column.v) {
							if (keys.W() > 0) {
								keys.iN(", ");
							}
								keys.iN(this.Ke(name));
						}
					}				
				}
				if (keys.W() > 0) {
					definitions.iN(", PRIMARY KEY(").iN(keys.ToString()).iN(")");
				}
			}
			String text = definitions.ToString();
			return text;
		}

		/// <summary>
		/// A type name with no match under HG.FG is returned unchanged.
		/// </summary>
		private static String MapColumnType(String sqlType) {
			String result;
			if (HG.FG(sqlType, "VARCHAR")) {
				result = "text";
			} else if (HG.FG(sqlType, "BIT")) {
				result = "boolean";
			} else if (HG.FG(sqlType, "BINARY")) {
				result = "blob";
			} else if (HG.FG(sqlType, "BIGINT")) {
				result = "bigint";
			} else if (HG.FG(sqlType, "INTEGER")) {
				result = "int";
			} else if (HG.FG(sqlType, "SMALLINT")) {
				result = "smallint";
			} else if (HG.FG(sqlType, "FLOAT")) {
				result = "float";
			} else if (HG.FG(sqlType, "DOUBLE")) {
				result = "double";
			} else if (HG.FG(sqlType, "DECIMAL")) {
				result = "decimal";
			} else if (HG.FG(sqlType, "DATE")) {
				result = "date";
			} else if (HG.FG(sqlType, "TIME")) {
				result = "time";
			} else if (HG.FG(sqlType, "TIMESTAMP"))
            {
				result = "timestamp";
			} else {
				result = sqlType;
			}
			return result;
		}
	}
}
