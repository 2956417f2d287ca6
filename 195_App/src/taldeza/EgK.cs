/*
 * Builds the text fragments of a document-database query from a parsed request held in context:
 * the select list, WHERE, ORDER BY, insert and update column and value lists, and the update and
 * delete keys. ss stores the request and picks one builder by key name, and JH advertises those
 * ten names on top of the base class's names. The select builder chains FROM, JOIN and WHERE, then
 * either USE KEYS or GROUP BY, HAVING and ORDER BY, and finally LIMIT. BuildWhere must run before
 * that choice, because it refills useKeys with the values of id comparisons. usedAliases and
 * generatedAliases carry alias state from one column to the next while a select list is built.
 */
using System;

namespace taldeza {
	internal class EgK : Ht {
		/// <summary>
		/// Key names accepted by ss; each one selects a single builder method, and JH adds all ten
		/// to the base list.
		/// </summary>
		public static string f="Criteria";
		public static string V="SortOrder";
		public static string s="SelectN1QL";
		public static string caz="SelectColumnsAsAliases";
		public static string t="InsertColumns";
		public static string cba="InsertValues";
		public static string i="UpdateColumns";
		public static string p="UpdateValues";
		public static string L="UpdateKey";
		public static string q="DeleteKey";

		/// <summary>
		/// Mode markers that BuildColumnList and BuildValueList compare against to choose the
		/// insert column set (context.a.h()) or the update column set (context.a.S()).
		/// </summary>
		private static string updateMode = "update";
		private static string insertMode = "insert";
		
		/// <summary>
		/// Filled once by the static constructor; QuoteIdentifierPath and NeedsQuoting search it to
		/// decide whether a path piece needs backticks.
		/// </summary>
		private static string[] reservedWords;
		private static string[] jsonAggregates;

		/// <summary>
		/// Alias names already emitted in the current select list; BuildSelect and
		/// BuildSelectAliases clear it before they start, so collisions are only detected within
		/// one statement.
		/// </summary>
		private Eii<string> usedAliases = new Eii<string>();
		private Eii<string> generatedAliases = new Eii<string>();
		/// <summary>
		/// Quoted id values collected by AppendCondition; when it is non-empty, WHERE text is
		/// dropped and USE KEYS is emitted instead.
		/// </summary>
		private Eii<string> useKeys = new Eii<string>();

		/// <summary>
		/// The request passed to the latest ss call; every builder reads its parse tree and
		/// parameters from here, so ss must set it before any builder runs.
		/// </summary>
		private FK context;

		/// <summary>
		/// Extends the base name list rather than replacing it, so the names the base class handles
		/// stay available through ss.
		/// </summary>
		public override Eii<string> JH() {
			Eii<string> names = base.JH();
			names.Add(EgK.f);
			names.Add(EgK.V);
			names.Add(EgK.s);
			names.Add(EgK.caz);
			names.Add(EgK.t);
			names.Add(EgK.cba);
			names.Add(EgK.i);
			names.Add(EgK.p);
			names.Add(EgK.L);
			names.Add(EgK.q);
			return names;
		}

		/// <summary>
		/// The request is stored before dispatch because all the private builders read context
		/// instead of taking it as an argument. Names that match none of the ten keys go to
		/// base.ss.
		/// </summary>
		public override string ss(string name, FK request) {
			context = request;
			string result;
			if (EiL.h(name, EgK.f)) {
				result = BuildWhere();
			} else if (EiL.h(name, EgK.V)) {
				result = BuildOrderBy();
			} else if (EiL.h(name, EgK.s)) {
				result = BuildSelect();
			} else if (EiL.h(name, EgK.caz)) {
				result = BuildSelectAliases();
			} else if (EiL.h(name, EgK.t)) {
				result = BuildColumnList(insertMode);
			} else if (EiL.h(name, EgK.cba)) {
				result = BuildValueList(insertMode);
			} else if (EiL.h(name, EgK.i)) {
				result = BuildColumnList(updateMode);
			} else if (EiL.h(name, EgK.p)) {
				result = BuildValueList(updateMode);
			} else if (EiL.h(name, EgK.L)) {
				result = GetUpdateKey();
			} else if (EiL.h(name, EgK.q)) {
				result = GetDeleteKey();
			} else {
				result = base.ss(name, request);
			}
			return result;
		}

		/// <summary>
		/// Joins the pieces EKu.v yields for ',' with the || concatenation operator, so pieces a
		/// and b become a || b. Empty input produces an empty result.
		/// </summary>
		private string BuildConcat(string arguments) {
			string result = "";
			string[] parts = EKu.v(arguments, false, ',');
			foreach (string part in parts) {
				if (!result.Equals("")) {
					result += " || ";
				}
				result += part;
			}
			return result;
		}

		/// <summary>
		/// Turns an underscore-encoded column name into a dotted path, with array positions in
		/// brackets, and records its alias. The alias argument is not read here; the alias comes
		/// from GetAliasName(column).
		/// </summary>
		private string BuildSelectColumn(string column, string alias) {
			string path = "";
			bool indexed = false;
			// The first rewrite targets a numeric segment that has more path after it. The
			// placeholder [#] marks where the rewrite landed, and the digits are read back from
			// the original column one character past that offset, up to the next underscore, then
			// written in as [digits].
			string replaced = EKu.T(column, "_[\\d+]_", "[#]_");
			if (!replaced.Equals(column)) {
				int position = replaced.IndexOf("[#]");
				string index = EiL.L(column, position+1);
				index = EiL.h(index, 0, index.IndexOf("_"));
				path = replaced.Replace("[#]", "["+index+"]");
				indexed = true;
			}
			if (!indexed) {
				// Tried only when the first form did not apply; it handles a numeric segment at
				// the end of the name, so everything after the marker is taken as the index.
				replaced = EKu.T(column, "_[\\d+]", "[#]");
				if (!replaced.Equals(column)) {
					int position = replaced.IndexOf("[#]");
					string index = EiL.L(column, position+1);
					path = replaced.Replace("[#]", "["+index+"]");
					indexed = true;
				}
			}
			if (!indexed) {
				path = column;
			}
			// Quoting runs after the index is restored so that bracketed pieces are checked with
			// their brackets stripped.
			path = QuoteIdentifierPath(path);
			string aliasName = GetAliasName(column);
			// A repeated alias gets a generated name, the alias plus the current generatedAliases
			// count, appended with AS. This keeps two columns that share a leaf name, such as
			// a.name and b.name, from clashing in the result.
			if (usedAliases.Contains(aliasName)) {
				generatedAliases.Add(QuoteIdentifierPath(aliasName+generatedAliases.k()));
				path = path + " AS " + QuoteIdentifierPath(aliasName+generatedAliases.k());
			}
			usedAliases.Add(aliasName);
			return path;
		}

		/// <summary>
		/// Returns the column unchanged when it has no _digits_ segment. Otherwise the digit run
		/// following the prefix is parsed with EKu.Ne and written back as [n]_, which turns the
		/// segment into an array index that BuildLeafPath can split around.
		/// </summary>
		private string IndexArrayPath(string column) {
			if (column.Equals(EKu.T(column, "_[\\d]+_", ""))) {
				return column;
			}
			string rest = EiL.L(column, EKu.T(column, "_[\\d]+_[\\S]*", "").Length);
			int start = rest.IndexOf("_")+1;
			rest = EiL.L(rest, start);
			int end = rest.IndexOf("_");
			int index = EKu.Ne(EiL.h(rest, 0, end));
			return EKu.T(column, "_[\\d]+_", "["+index+"]_");
		}
		
		/// <summary>
		/// Double quotes are removed first, and then the pieces are appended back to back without
		/// any separator.
		/// </summary>
		private string BuildJsonExtract(string arguments) {
			arguments = arguments.Replace("\"", "");
			string result = "";
			string[] parts = EKu.v(arguments, false, ',');
			foreach (string part in parts) {
				result += part;
			}
			return result;
		}

		/// <summary>
		/// The [x] marker, in either case, only flags an array path and is removed before the
		/// output is built. In the first form the array is wrapped directly as ARRAY_fn(array). In
		/// the second form the rest of the path is applied to ARRAY_STAR(array): SUM over doc with
		/// path [x].price becomes ARRAY_SUM(ARRAY_STAR(doc).price).
		/// </summary>
		private string BuildArrayFunction(string function, string array, string path) {
			path = path.Replace("[x]", "").Replace("[X]", "");
			string result;
			string[] parts;
			if (EKu.NP(path)) {
				parts = new string[5]{
					"ARRAY_",
					function,
					"(",
					array,
					")"
				};
				result = string.Concat(parts);
			} else {
				parts = new string[7]{
					"ARRAY_",
					function,
					"(ARRAY_STAR(",
					array,
					")",
					path,
					")"
				};
				result = string.Concat(parts);
			}
			return result;
		}

		/// <summary>
		/// Expects a document and a path as the first two comma pieces; parts[1] is read
		/// unconditionally, so a single argument makes the array access throw. With no [x] in the
		/// path, SUM on doc and price becomes SUM(doc.price).
		/// </summary>
		private string BuildJsonFunction(string function, string arguments) {
			arguments = arguments.Replace("\"", "");
			string[] parts = EKu.v(arguments, false, ',');
			string document = parts[0];
			string path = parts[1];
			string result;
			if (path.ToLower().IndexOf("[x]") > -1) {
				result = this.BuildArrayFunction(function, document, path);
			} else {
				string[] pieces = new string[6]{
					function,
					"(",
					document,
					".",
					path,
					")"
				};
				result = string.Concat(pieces);
			}
			return result;
		}

		/// <summary>
		/// Translates function names from the request into the query dialect. COUNT_DISTINCT(x)
		/// becomes COUNT(DISTINCT x) and ARRAY_AGG_DISTINCT becomes ARRAY_AGG(DISTINCT ...). Names
		/// not special-cased pass through as name(arguments).
		/// </summary>
		private string BuildFunction(string function, string arguments) {
			string result;
			if (function.Equals("COUNT_DISTINCT")) {
				result = "COUNT(DISTINCT " + arguments + ")";
			} else if (function.Equals("ARRAY_AGG_DISTINCT")) {
				result = "ARRAY_AGG(DISTINCT " + arguments + ")";
			} else if (function.Equals("CONCAT")) {
				result = this.BuildConcat(arguments);
			} else if (function.Equals("JSON_EXTRACT")) {
				result = this.BuildJsonExtract(arguments);
			} else if (function.IndexOf("JSON_") == 0) {
				if (this.IsJsonAggregate(function)) {
					result = this.BuildJsonFunction(function.Replace("JSON_", ""), arguments);
				} else {
					throw new EYd("CouchbaseError", function+" is not a valid JSON function for Couchbase.");
				}
			} else {
				result = function + "(" + arguments + ")";
			}
			return result;
		}

		/// <summary>
		/// Builds the comma list for a function used in a WHERE comparison, wrapping an argument in
		/// double quotes when its baw.P flag is set, then hands the list to BuildFunction for the
		/// name translation.
		/// </summary>
		private string BuildFunctionCall(string function, EXu arguments) {
			string list = "";
			foreach (object argument in arguments) {
				if (!list.Equals("")) {
					list += ",";
				}
				string value = ((mm)argument).E;
				if (((mm)argument).baw.P) {
					value = "\"" + value + "\"";
				}
				list += value;
			}
			return this.BuildFunction(function, list);
		}

		private string BuildGroupBy() {
			EiH builder = new EiH();
			// Grouping is skipped when any link in the chain is missing or the group list has no
			// entries, so a request without GROUP BY yields an empty string.
			bool noGrouping = context.a == null || context.a.B() == null || context.a.B().u == null || context.a.B().u.k() <= 0;
			if (!noGrouping) {
				builder.WK(" GROUP BY ");
				for (int index = 0; index < context.a.B().u.k(); index++) {
					um column = context.a.B().u.d(index);
					if (index != 0) {
						builder.WK(",");
					}
					builder.WK(column.bbd);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Emits the keyword without a trailing space because AppendCondition starts every fragment
		/// with a space.
		/// </summary>
		private string BuildHaving() {
			EiH builder = new EiH();
			if (!(context.a.bbb == null || context.a.bbb.V == null)) {
				uS condition = context.a.bbb.V;
				builder.WK(" HAVING");
				this.AppendCondition(condition, builder);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Produces " USE KEYS [k1, k2]" from useKeys. The entries already carry their quotes and
		/// escaping from AppendCondition.
		/// </summary>
		private string BuildUseKeys() {
			EiH builder = new EiH();
			builder.WK(" USE KEYS [");
			for (int index = 0; index < useKeys.k(); index++) {
				if (index != 0) {
					builder.WK(", ");
				}
				builder.WK(useKeys.d(index));
			}
			builder.WK("]");
			return builder.ToString();
		}

		/// <summary>
		/// Returns the column names joined by "|" rather than commas, in the same order
		/// BuildValueList walks, so position n of each list describes the same column.
		/// </summary>
		private string BuildColumnList(string mode) {
			EiH builder = new EiH();
			Eii<Etd> columnInfo = context.b;
			Eii<mm> columns = null;
			if (mode.Equals(EgK.insertMode)) {
				columns = context.a.h().y;
			} else if (mode.Equals(EgK.updateMode)) {
				columns = context.a.S().y;
			}
			EiA<mm> columnEnum = columns.m();
			try {
				while (columnEnum.MoveNext()) {
					mm column = columnEnum.Current;
					if (!builder.ToString().Equals("")) {
						builder.WK("|");
					}
					// When metadata is present, the name is matched against ColumnName
					// case-insensitively and the metadata spelling is written, so a request column
					// "EMAIL" is emitted as the stored name, for example "email".
					if (columnInfo != null) {
						EiA<Etd> infoEnum = columnInfo.m();
						try {
							while (infoEnum.MoveNext()) {
								Etd info = infoEnum.Current;
								if (column.E.ToLower().Equals(info.GetAttr("ColumnName").ToLower())) {
									builder.WK(info.GetAttr("ColumnName"));
									break;
								}
							}
						} finally {
							if (infoEnum != null) {
								((IDisposable)infoEnum).Dispose();
							}
						}
					} else {
						builder.WK(column.E);
					}
				}
			} finally {
				if (columnEnum != null) {
					((IDisposable)columnEnum).Dispose();
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Produces the "|" separated values that line up with BuildColumnList for the same mode.
		/// </summary>
		private string BuildValueList(string mode) {
			EiH builder = new EiH();
			Eii<mm> columns = null;
			if (mode.Equals(EgK.insertMode)) {
				columns = context.a.h().y;
			} else if (mode.Equals(EgK.updateMode)) {
				columns = context.a.S().y;
			}
			EiA<mm> columnEnum = columns.m();
			try {
				while (columnEnum.MoveNext()) {
					mm column = columnEnum.Current;
					if (!builder.ToString().Equals("")) {
						builder.WK("|");
					}
					Eii<Fq> parameters = context.auv;
					// When column.v.e() holds, the value is taken from the request parameter that
					// FO.Y finds for column.v.bbd; otherwise the text in the request is used as
					// is.
					string value = column.v.e() ? FO.Y(parameters, column.v.bbd).p.ToString() : column.v.bbd;
					// Flagged values are double-quoted and escaped, except text that looks like a
					// JSON array or object, such as [1,2] or {"a":1}, which is inserted raw so it
					// stays structured data.
					if (column.v.P && !this.IsJsonLiteral(value)) {
						builder.WK("\""+EscapeLiteral(value, '"')+"\"");
					} else {
						builder.WK(value);
					}
				}
			} finally {
				if (columnEnum != null) {
					((IDisposable)columnEnum).Dispose();
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// The alias is the part after the last dot, so a.b.c gives c. It gets a $ prefix when
		/// EKu.Nf accepts it.
		/// </summary>
		private string GetAliasName(string column) {
			string alias = column.IndexOf(".") < 0 ? column : EiL.L(column, column.LastIndexOf(".")+1);
			if (EKu.Nf(alias)) {
				alias = "$" + alias;
			}
			return alias;
		}

		/// <summary>
		/// Rejoins the pieces EKu.v yields for '_' with '.', so underscore-encoded names become
		/// dotted paths. Each piece is checked with its brackets removed but is quoted with them,
		/// so an index stays inside the backticks.
		/// </summary>
		private string QuoteIdentifierPath(string path) {
			string result = "";
			string[] parts = EKu.v(path, true, '_');
			foreach (string part in parts) {
				if (!result.Equals("")) {
					result += ".";
				}
				string name = part.Replace("[", "").Replace("]", "");
				// A piece is backticked when it appears in reservedWords, such as ORDER, or when
				// any of its characters fails both the EKu.NN and EKu.Nf checks; otherwise it is
				// emitted bare.
				bool quote = Egj.N(EgK.reservedWords, name, false) > -1;
				if (!quote) {
					foreach (char character in name) {
						if (!EKu.NN(character) && !EKu.Nf(character.ToString())) {
							quote = true;
							break;
						}
					}
				}
				if (quote) {
					result = result+"`"+part+"`";
				} else {
					result += part;
				}
			}
			return result;
		}

		/// <summary>
		/// Splits the column at the last occurrence of its leaf name. The parent pieces are quoted
		/// like QuoteIdentifierPath and joined with dots, and the leaf is appended last, so a leaf
		/// that contains underscores is kept whole instead of being split.
		/// </summary>
		private string BuildLeafPath(string column, string leaf) {
			string result = "";
			column = this.IndexArrayPath(column);
			int leafIndex = column.LastIndexOf(leaf);
			string parent = EiL.h(column, 0, leafIndex);
			if (!parent.Equals("")) {
				string[] parts = EKu.v(parent, true, '_');
				foreach (string part in parts) {
					if (!result.Equals("")) {
						result += ".";
					}
					string name = part.Replace("[", "").Replace("]", "");
					if (this.NeedsQuoting(name)) {
						result = result+"`"+part+"`";
					} else {
						result += part;
					}
				}
			}
			if (!result.Equals("")) {
				result += ".";
			}
			if (this.NeedsQuoting(leaf)) {
				result = result+"`"+leaf+"`";
			} else {
				result += leaf;
			}
			return result;
		}

		/// <summary>
		/// Only the first join entry is used. The right side of its condition, resolved from a
		/// parameter when needed, must name the joined table's id, because the emitted form is ON
		/// KEYS keyColumn.
		/// </summary>
		private string BuildJoin() {
			Eii<Fq> parameters = context.auv;
			string joinTable = ((mF)context.a.B()).w.d(0).h;
			ub condition = (ub)((mF)context.a.B()).w.d(0).k;
			string keyColumn = condition.r.bbd;
			string joinColumn = condition.V.e() ? (FO.Y(parameters, condition.V.bbd) != null ? FO.Y(parameters, condition.V.bbd).p.ToString() : null) : condition.V.bbd;
			// The table prefix is removed before the check, so orders.id and id both pass for
			// table orders, while orders.customer throws.
			if (!joinColumn.Replace(joinTable+".", "").ToLower().Equals("id")) {
				throw new EYd("CouchbaseException", "JOIN must be performed against the ID of the Join table ["+joinTable+"].");
			}
			return " JOIN "+joinTable+" ON KEYS "+keyColumn;
		}

		/// <summary>
		/// Assembles the full SELECT. Its order matters: BuildWhere refills useKeys, and the check
		/// after it then chooses between USE KEYS and the GROUP BY, HAVING and ORDER BY tail.
		/// </summary>
		private string BuildSelect() {
			usedAliases.Clear();
			string query = "";
			Eii<Fq> parameters = context.auv;
			Eii<Etd> columnInfo = context.b;
			// When context.k.U("", false) holds, the request's own query text is returned, with
			// @name parameters replaced, instead of being rebuilt from the parse tree.
			if (context.k.U("", false)) {
				return this.ReplaceParameters(context.a.w(), parameters);
			}
			query += "SELECT ";
			string columns = "";
			if (columnInfo != null) {
				// For SELECT * with metadata available, each known column is listed explicitly so
				// leaf paths and default aliases can be applied; id always maps to the document
				// key through META(`bucket`).id.
				if (context.a.B().y.d(0).E.Equals("*")) {
					EiA<Etd> infoEnum = columnInfo.m();
					try {
						while (infoEnum.MoveNext()) {
							Etd info = infoEnum.Current;
							if (!columns.Equals("")) {
								columns += ",";
							}
							if (info.GetAttr("ColumnName").ToLower().Equals("id")) {
								columns = columns + "META(`"+context.a.B().t+"`).id AS id";
							} else {
								string columnName = info.GetAttr("ColumnName");
								string leafName = info.GetAttr("other:LeafName");
								string defaultAlias = info.GetAttr("other:DefaultAlias");
								// An AS clause is added only when the leaf name and the default
								// alias differ under EiL.h, which lets nested fields come back
								// under their flat column names.
								columns = columns + this.BuildLeafPath(columnName, leafName) + (!EiL.h(leafName, defaultAlias) ? (" AS `" + defaultAlias + "`") : "");
							}
						}
					} finally {
						if (infoEnum != null) {
							((IDisposable)infoEnum).Dispose();
						}
					}
				} else {
					EiA<mm> columnEnum = context.a.B().y.m();
					try {
						while (columnEnum.MoveNext()) {
							mm column = columnEnum.Current;
							// Literal select items produce no output. A named column is written
							// only if some metadata entry matches it, so unknown columns disappear
							// from the list.
							if (column.i == md.Literal) {
								continue;
							}
							if (column.i == md.Column) {
								string name = column.E;
								EiA<Etd> infoEnum = columnInfo.m();
								try {
									while (infoEnum.MoveNext()) {
										Etd info = infoEnum.Current;
										string infoName = info.GetAttr("ColumnName");
										if (EiL.h(name, infoName)) {
											if (!columns.Equals("")) {
												columns += ",";
											}
											string leafName = info.GetAttr("other:LeafName");
											if (EiL.h(name, "id")) {
												columns = columns + "META(`"+context.a.B().t+"`).id AS id";
											} else {
												columns += this.BuildLeafPath(infoName, leafName);
											}
										}
									}
								} finally {
									if (infoEnum != null) {
										((IDisposable)infoEnum).Dispose();
									}
								}
							} else {
								uX function = (uX)column;
								string arguments = "";
								// Function arguments are collected from either argument type, with
								// flagged constants double-quoted. Any argument containing a
								// hyphen is backticked so it is read as a name rather than a
								// subtraction.
								for (int index = 0; index < function.p.d(); index++) {
									string argument = "";
									if (function.p.P(index) as mm != null) {
										argument = ((mm)function.p.P(index)).E;
									} else {
										argument = ((um)function.p.P(index)).bbd;
										if (((um)function.p.P(index)).P) {
											argument = "\"" + argument + "\"";
										}
									}
									if (argument.IndexOf("-") > -1) {
										argument = "`" + argument + "`";
									}
									if (!arguments.Equals("")) {
										arguments += ",";
									}
									arguments += argument;
								}
								if (!columns.Equals("")) {
									columns += ",";
								}
								columns += this.BuildFunction(column.E.ToUpper(), arguments);
								columns = columns + " AS " + column.n;
							}
						}
					} finally {
						if (columnEnum != null) {
							((IDisposable)columnEnum).Dispose();
						}
					}
				}
			} else {
				// Without metadata, * passes through unchanged, and other columns go through
				// BuildSelectColumn for index and alias handling.
				if (context.a.B().y.d(0).E.Equals("*")) {
					columns = "*";
				} else {
					EiA<mm> columnEnum = context.a.B().y.m();
					try {
						while (columnEnum.MoveNext()) {
							mm column = columnEnum.Current;
							if (!columns.Equals("")) {
								columns += ",";
							}
							if (column.i == md.Literal) {
								continue;
							}
							if (column.i == md.Column) {
								if (column.E.ToLower().Equals("id")) {
									columns = columns + "META(`"+context.a.B().t+"`).id AS id";
								} else {
									columns += this.BuildSelectColumn(column.E, column.E.Equals(column.n) ? column.E : column.n);
								}
							} else {
								uX function = (uX)column;
								string arguments = "";
								for (int index = 0; index < function.p.d(); index++) {
									string argument = "";
									if (function.p.P(index) as mm != null) {
										argument = ((mm)function.p.P(index)).E;
									} else {
										argument = ((um)function.p.P(index)).bbd;
										if (((um)function.p.P(index)).P) {
											argument = "\"" + argument + "\"";
										}
									}
									if (argument.IndexOf("-") > -1) {
										argument = "`" + argument + "`";
									}
									if (!arguments.Equals("")) {
										arguments += ",";
									}
									arguments += argument;
								}
								columns += this.BuildFunction(column.E.ToUpper(), arguments);
								columns = columns + " AS " + column.n;
							}
						}
					} finally {
						if (columnEnum != null) {
							((IDisposable)columnEnum).Dispose();
						}
					}
				}
			}
			query += columns;
			query += " FROM ";
			query = query + "`"+context.a.B().t+"`";
			// JOIN is appended only when the source lists at least one join entry.
			if (((mF)context.a.B()).w.k() > 0) {
				query += this.BuildJoin();
			}
			query += this.BuildWhere();
			// Once an id comparison has been collected, GROUP BY, HAVING and ORDER BY are left
			// out, and only USE KEYS and LIMIT follow FROM.
			if (useKeys.k() > 0) {
				query += this.BuildUseKeys();
			} else {
				query += this.BuildGroupBy();
				query += this.BuildHaving();
				query += this.BuildOrderBy();
			}
			// LIMIT is added only for a positive bat, so zero or a negative value means no limit.
			if (context.a.B().bat > 0) {
				query = query + " LIMIT " + context.a.B().bat;
			}
			return query;
		}

		/// <summary>
		/// Applies the same test as QuoteIdentifierPath: a reserved word, or any character rejected
		/// by both EKu.NN and EKu.Nf, means the name must be backticked.
		/// </summary>
		private bool NeedsQuoting(string name) {
			bool reserved = Egj.N(EgK.reservedWords, name, false) > -1;
			if (!reserved) {
				foreach (char character in name) {
					if (!EKu.NN(character) && !EKu.Nf(character.ToString())) {
						return true;
					}
				}
			}
			return reserved;
		}

		/// <summary>
		/// Used when the request supplies its own query text. The alias of each select item is
		/// taken from the text between "SELECT " and " FROM". For example, a.name gives name and
		/// b.city AS town gives town. The parameters argument is not read.
		/// </summary>
		private string ExtractAliases(string query, Eii<Fq> parameters) {
			string result = "";
			string[] columns = EKu.v(EiL.h(query, query.IndexOf("SELECT ")+"SELECT ".Length, query.IndexOf(" FROM")), false, ',');
			foreach (string column in columns) {
				if (!result.Equals("")) {
					result += ",";
				}
				string alias = column;
				if (column.IndexOf(" AS ") > -1) {
					alias = EiL.L(column, column.IndexOf(" AS ")+" AS ".Length);
				}
				if (alias.IndexOf(".") > -1) {
					alias = EiL.L(alias, alias.LastIndexOf(".")+1);
				}
				result += alias;
			}
			return result;
		}

		/// <summary>
		/// Returns the comma list of result column names matching what BuildSelect emits. Metadata
		/// column names are used for *, and a bare * is returned when there is no metadata.
		/// </summary>
		private string BuildSelectAliases() {
			usedAliases.Clear();
			string result = "";
			Eii<Fq> parameters = context.auv;
			Eii<Etd> columnInfo = context.b;
			string columns = "";
			if (context.k.U("", false)) {
				return this.ExtractAliases(context.a.w(), parameters);
			}
			if (context.a.B().y.d(0).E.Equals("*")) {
				if (columnInfo != null) {
					EiA<Etd> infoEnum = columnInfo.m();
					try {
						while (infoEnum.MoveNext()) {
							Etd info = infoEnum.Current;
							if (!columns.Equals("")) {
								columns += ",";
							}
							columns += info.GetAttr("ColumnName");
						}
					} finally {
						if (infoEnum != null) {
							((IDisposable)infoEnum).Dispose();
						}
					}
				} else {
					columns = "*";
				}
			} else {
				EiA<mm> columnEnum = context.a.B().y.m();
				try {
					while (columnEnum.MoveNext()) {
						mm column = columnEnum.Current;
						if (!columns.Equals("")) {
							columns += ",";
						}
						if (column.i != md.Literal) {
							// Aliases come from the item's n value through GetAliasName, so dotted
							// names reduce to their last segment.
							string alias = this.GetAliasName(column.n);
							if (usedAliases.Contains(alias)) {
								generatedAliases.Add(this.QuoteIdentifierPath(alias+generatedAliases.k()));
								result = result + " AS " + this.QuoteIdentifierPath(alias+generatedAliases.k());
							}
							usedAliases.Add(alias);
							columns += alias;
						}
					}
				} finally {
					if (columnEnum != null) {
						((IDisposable)columnEnum).Dispose();
					}
				}
			}
			result += columns;
			return result;
		}

		/// <summary>
		/// With no ORDER BY data, nothing is emitted. An empty sort list still produces an ORDER
		/// BY, on the document key through META(`bucket`).id.
		/// </summary>
		private string BuildOrderBy() {
			EiH builder = new EiH();
			if (!(context.a.bbb == null || context.a.bbb.p == null)) {
				Eii<uV> sortColumns = context.a.bbb.p;
				if (sortColumns.k() > 0) {
					builder.WK(" ORDER BY ");
					EiA<uV> sortEnum = sortColumns.m();
					try {
						while (sortEnum.MoveNext()) {
							uV sort = sortEnum.Current;
							// A separator is written only once the builder already contains a
							// direction keyword from an earlier entry.
							if (builder.F(" DESC") > -1 || builder.F(" ASC") > -1) {
								builder.WK(", ");
							}
							builder.WK(sort.X);
							if (sort.t == mL.Descending) {
								builder.WK(" DESC");
							}
							if (sort.t == mL.Ascending) {
								builder.WK(" ASC");
							}
						}
					} finally {
						if (sortEnum != null) {
							((IDisposable)sortEnum).Dispose();
						}
					}
				} else {
					builder.WK(" ORDER BY META(`"+context.a.B().t+"`).id");
				}
			}
			return builder.ToString();
		}

		private string BuildWhere() {
			// Clearing useKeys first keeps keys from an earlier call from leaking into this
			// statement and turning it into a key lookup.
			useKeys.Clear();
			EiH builder = new EiH();
			if (!(context.a == null || context.a.B() == null || context.a.B().W == null)) {
				this.AppendCondition(context.a.B().W, builder);
			}
			// WHERE is returned only when no id keys were collected and the built text passes the
			// EKu.NP check. The text keeps the leading space each fragment starts with, so the
			// result reads " WHERE name = 'x'".
			return useKeys.k() == 0 && !EKu.NP(builder.ToString()) ? " WHERE"+builder.ToString() : "";
		}

		/// <summary>
		/// Walks the condition tree in order: the left side, then the upper-cased connective, then
		/// the right side. The connective is written only while no keys have been collected.
		/// </summary>
		private void AppendCondition(uS condition, EiH builder) {
			if (condition is uE) {
				this.AppendCondition(((uE)condition).n, builder);
				if (useKeys.k() == 0) {
					builder.WK(" "+((uE)condition).T.ToString().ToUpper());
				}
				this.AppendCondition(((uE)condition).K, builder);
			} else {
				Eii<Fq> parameters = context.auv;
				ub comparison = (ub)condition;
				string column = "";
				// The left side is a plain column when r.bbd passes the check, or otherwise a
				// function call built from d.
				if (!EKu.NP(comparison.r.bbd)) {
					column = comparison.r.bbd;
				} else if (!EKu.NP(comparison.d.E)) {
					column = this.BuildFunctionCall(comparison.d.E.ToUpper(), comparison.d.p);
				}
				string op = comparison.h;
				string value = comparison.V.e() ? (FO.Y(parameters, comparison.V.bbd) != null ? FO.Y(parameters, comparison.V.bbd).p.ToString() : null) : comparison.V.bbd;
				// A comparison on id does not go into WHERE; its value is quoted, escaped and
				// added to useKeys. Once any key is held, a later comparison on another column
				// throws.
				if (column.ToLower().Equals("id")) {
					useKeys.Add("\""+EscapeLiteral(value, '"')+"\"");
				} else {
					if (useKeys.k() > 0) {
						throw new EYd("CouchbaseException", "Cannot use other columns ("+column+") in WHERE clause when using KEYS.");
					}
					builder.WK(" "+column+" ");
					builder.WK(op);
					// Flagged constants are single-quoted with escaping, so It's becomes 'It\'s'.
					// Parameter values go through FormatParameterValue, and other values are
					// written raw.
					if (!EKu.NP(value)) {
						if (comparison.V.P) {
							builder.WK(" '"+EscapeLiteral(value, '\'')+"'");
						} else if (comparison.V.e()) {
							builder.WK(" "+FormatParameterValue(FO.Y(parameters, comparison.V.bbd).p));
						} else {
							builder.WK(" "+value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Backslashes are doubled before the quote is escaped; in the reverse order, the backslash
		/// added before each quote would be doubled as well. With ' as the quote, a\b'c becomes
		/// a\\b\'c. Null passes through as null.
		/// </summary>
		private static string EscapeLiteral(string value, char quote) {
			if (value == null) {
				return null;
			}
			return value.Replace("\\", "\\\\").Replace(quote.ToString(), "\\" + quote);
		}

		/// <summary>
		/// String values are double-quoted and escaped; every other type is written with ToString,
		/// so 5 stays 5 and "5" becomes "5" in quotes.
		/// </summary>
		private static string FormatParameterValue(object value) {
			if (value is string) {
				return "\"" + EscapeLiteral((string)value, '"') + "\"";
			}
			return value.ToString();
		}

		/// <summary>
		/// Accepts only names that start with JSON_ and that EiL.h pairs with an entry in
		/// jsonAggregates.
		/// </summary>
		private bool IsJsonAggregate(string function) {
			if (function.IndexOf("JSON_") == 0) {
				foreach (string name in EgK.jsonAggregates) {
					if (EiL.h(function, name)) {
						return true;
					}
				}
			}
			return false;
		}

		private string ReplaceParameters(string query, Eii<Fq> parameters) {
			if (parameters == null) {
				return query;
			}
			EiA<Fq> parameterEnum = parameters.m();
			try {
				while (parameterEnum.MoveNext()) {
					Fq parameter = parameterEnum.Current;
					query = EKu.z(query, "@"+parameter.F, FormatParameterValue(FO.Y(parameters, parameter.p.ToString()).p));
				}
			} finally {
				if (parameterEnum != null) {
					((IDisposable)parameterEnum).Dispose();
				}
			}
			return query;
		}

		/// <summary>
		/// DELETE is limited to a single comparison on id, and the key value is returned, from a
		/// parameter or a literal. If the parameter lookup finds nothing, the result is null.
		/// </summary>
		private string GetDeleteKey() {
			uS condition = context.a.O().W;
			Eii<Fq> parameters = context.auv;
			ub comparison = (ub)condition;
			if (!comparison.r.bbd.ToLower().Equals("id")) {
				throw new EYd("CouchbaseException", "Only ID column is allowed in the WHERE clause for an DELETE statement");
			}
			return comparison.V.e() ? (FO.Y(parameters, comparison.V.bbd) != null ? FO.Y(parameters, comparison.V.bbd).p.ToString() : null) : comparison.V.bbd;
		}

		/// <summary>
		/// Mirrors GetDeleteKey for UPDATE: the WHERE clause must be a single comparison on id, and
		/// the returned text is the key of the document to change.
		/// </summary>
		private string GetUpdateKey() {
			uS condition = context.a.S().W;
			Eii<Fq> parameters = context.auv;
			ub comparison = (ub)condition;
			if (!comparison.r.bbd.ToLower().Equals("id")) {
				throw new EYd("CouchbaseException", "Only ID column is allowed in the WHERE clause for an UPDATE statement");
			}
			return comparison.V.e() ? (FO.Y(parameters, comparison.V.bbd) != null ? FO.Y(parameters, comparison.V.bbd).p.ToString() : null) : comparison.V.bbd;
		}

		/// <summary>
		/// Checks that the value starts with [ and its first ] is the last character, or the same
		/// with braces. [1,2] passes, while [1],[2] does not, because its first ] is not at the
		/// end.
		/// </summary>
		private bool IsJsonLiteral(string value) {
			return value.IndexOf("[") == 0 && value.IndexOf("]") == value.Length-1 || value.IndexOf("{") == 0 && value.IndexOf("}") == value.Length-1;
		}
		
		/// <summary>
		/// Fills both lookup tables once per type: 157 words that force backtick quoting, and the 5
		/// JSON_ aggregate names BuildFunction accepts.
		/// </summary>
		static EgK() {
			string[] words = new string[157]{
				"ALL",
				"ALTER",
				"ANALYZE",
				"AND",
				"ANY",
				"ARRAY",
				"AS",
				"ASC",
				"BEGIN",
				"BETWEEN",
				"BINARY",
				"BOOLEAN",
				"BREAK",
				"BUCKET",
				"BY",
				"CALL",
				"CASE",
				"CAST",
				"CLUSTER",
				"COLLATE",
				"COLLECTION",
				"COMMIT",
				"CONNECT",
				"CONTINUE",
				"CORRELATE",
				"CREATE",
				"DATABASE",
				"DATASET",
				"DATASTORE",
				"DECLARE",
				"DELETE",
				"DERIVED",
				"DESC",
				"DESCRIBE",
				"DISTINCT",
				"DO",
				"DROP",
				"EACH",
				"ELEMENT",
				"ELSE",
				"END",
				"EVERY",
				"EXCEPT",
				"EXCLUDE",
				"EXECUTE",
				"EXISTS",
				"EXPLAIN",
				"FALSE",
				"FIRST",
				"FLATTEN",
				"FOR",
				"FROM",
				"FUNCTION",
				"GRANT",
				"GROUP",
				"GSI",
				"HAVING",
				"IF",
				"IN",
				"INCLUDE",
				"INDEX",
				"INLINE",
				"INNER",
				"INSERT",
				"INTERSECT",
				"INTO",
				"IS",
				"JOIN",
				"KEY",
				"KEYS",
				"KEYSPACE",
				"LAST",
				"LEFT",
				"LET",
				"LETTING",
				"LIKE",
				"LIMIT",
				"LSM",
				"MAP",
				"MAPPING",
				"MATCHED",
				"MATERIALIZED",
				"MERGE",
				"MINUS",
				"MISSING",
				"NAMESPACE",
				"NEST",
				"NOT",
				"NULL",
				"NUMBER",
				"OFFSET",
				"ON",
				"OPTION",
				"OR",
				"ORDER",
				"OUTER",
				"OVER",
				"PARSE",
				"PARTITION",
				"PASSWORD",
				"PATH",
				"POOL",
				"PREPARE",
				"PRIMARY",
				"PRIVATE",
				"PRIVILEGE",
				"PROCEDURE",
				"PUBLIC",
				"RAW",
				"REALM",
				"REDUCE",
				"RENAME",
				"RETURN",
				"RETURNING",
				"REVOKE",
				"RIGHT",
				"ROLE",
				"ROLLBACK",
				"SATISFIES",
				"SCHEMA",
				"SELECT",
				"SELF",
				"SET",
				"SHOW",
				"SOME",
				"START",
				"STATISTICS",
				"STRING",
				"SYSTEM",
				"THEN",
				"TO",
				"TRANSACTION",
				"TRIGGER",
				"TRUE",
				"TRUNCATE",
				"UNDER",
				"UNION",
				"UNIQUE",
				"UNNEST",
				"UNSET",
				"UPDATE",
				"UPSERT",
				"USE",
				"USER",
				"USING",
				"VALIDATE",
				"VALUE",
				"VALUED",
				"VALUES",
				"VIEW",
				"WHEN",
				"WHERE",
				"WHILE",
				"WITH",
				"WITHIN",
				"WORK",
				"XOR"
			};
			EgK.reservedWords = words;
			string[] aggregates = new string[5]{
				"JSON_COUNT",
				"JSON_SUM",
				"JSON_MIN",
				"JSON_MAX",
				"JSON_AVG"
			};
			EgK.jsonAggregates = aggregates;
		}
	}
}
