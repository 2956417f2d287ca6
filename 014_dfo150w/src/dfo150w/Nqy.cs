/*
 * Extends vc to supply two extra values, FBQuery and FBMethod. The query value is built by walking
 * the statement's criteria into one XML element per comparison, noting along the way whether a key
 * column was matched. The method value is then get for a key lookup and list otherwise, so FBQuery
 * must be resolved before FBMethod. An empty result falls back to the base class.
 */
using System;
using System.Security;

namespace dfo150w {
	internal class Nqy : vc {
		public override Nbt<string> AG() {
			Nbt<string> names = base.AG();
			names.Add(queryKey);
			names.Add(methodKey);
			return names;
		}

		public override string Pj(string name, uy statement) {
			string value = GetValue(name, statement);
			if (value == null || value.Length == 0) {
				value = base.Pj(name, statement);
			}

			return value;
		}

		private string GetValue(string name, uy statement) {
			Nbt<NLP> columns = statement.b;
			string value;
			if (NbE.n(name, queryKey)) {
				NhO query = new NhO();
				// Reset so that each query build counts as a list until a key column is seen.
				isKeyLookup = false;
				if (!(statement.j == null || statement.j.C() == null || statement.j.C().I == null)) {
					this.AppendCriteria(statement.j.C().I, query, statement.U, columns, statement.j.C().j);
				}

				value = query.ToString();
			} else if (NbE.n(name, methodKey)) {
				// Reflects the last FBQuery build on this instance, and returns list if no build
				// has run yet.
				value = isKeyLookup ? "get" : "list";
			} else {
				value = "";
			}

			return value;
		}

		private void AppendCriteria(SR criteria, NhO query, Nbt<uu> parameters, Nbt<NLP> columns, Nbt<SN> tables) {
			// And nodes recurse left then right, so the elements keep the order of the criteria,
			// while Or is refused.
			if (criteria is Sx) {
				Sx logical = (Sx)criteria;
				switch (logical.h) {
				case Sk.b:
					this.AppendCriteria(logical.J, query, parameters, columns, tables);
					this.AppendCriteria(logical.W, query, parameters, columns, tables);
					break;
				case Sk.o:
					throw new NRP("FreshBooksQueryItem", "The Or operator is not supported for FreshBooks.");
				}
			} else {
				SI comparison = (SI)criteria;
				string name = comparison.azl.I;
				string op = comparison.w.ToLower();
				string dataType = null;
				bool searchable = false;
				bool isKey = false;
				using (NbG<NLP> enumerator = columns.e()) {
					while (enumerator.MoveNext()) {
						NLP column = enumerator.Current;
						// The first column whose name matches supplies the data type and flags and
						// names the element by its other:internalname. With no match, the
						// comparison keeps its own name and a null type.
						if (column.Lx("columnName") != null && Ncw.o(column.Lx("ColumnName"), name)) {
							dataType = column.Lx("datatype");
							isKey = NtP.xf(column.Lx("IsKey"), false);
							searchable = NtP.xf(column.Lx("other:searchable"), false);
							if (isKey) {
								isKeyLookup = true;
							}

							name = column.Lx("other:internalname");
							// A non-key column must be flagged other:searchable, or the query
							// fails.
							if (!isKey && !searchable) {
								throw new NRP("FreshBooksQueryItem", string.Concat(column.Lx("columnName"), " is not searchable."));
							}

							break;
						}
					}
				}

				object value = comparison.u.I;
				// A parameter reference is replaced by its bound value when one is found, and
				// otherwise the raw value stays.
				if (comparison.u.D() && parameters != null) {
					object parameter = uk.n(parameters, comparison.u.I);
					if (parameter != null && ((uu)parameter).O != null) {
						value = ((uu)parameter).O.ToString();
					}
				}

				// Datetime comparisons become range elements: < or <= gives name_to, > or >= gives
				// name_from, and equality or any other operator is refused.
				if (NbE.n(dataType, "datetime")) {
					string suffix;
					if (op.Equals("<") || op.Equals("<=")) {
						suffix = "to";
					} else if (op.Equals(">") || op.Equals(">=")) {
						suffix = "from";
					} else {
						throw new NRP("FreshBooksQueryItem", "Unsupported operator for a date-and-time value.");
					}

					query.Ly("<" + name + "_" + suffix + ">");
					query.Ly(SecurityElement.Escape(NtP.jf((string)value, "yyyy-MM-dd HH:mm:ss")));
					query.Ly("</" + name + "_" + suffix + ">\r\n");
				} else {
					query.Ly(string.Concat("<", name, ">"));
					query.Ly(SecurityElement.Escape((string)value));
					query.Ly(string.Concat("</", name, ">\r\n"));
				}
			}
		}

		private bool isKeyLookup = false;

		public Nqy() {
		}

		private static string queryKey = "FBQuery";
		private static string methodKey = "FBMethod";
	}
}
