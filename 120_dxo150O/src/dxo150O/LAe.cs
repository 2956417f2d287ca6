/*
 * The only public entry points are IC, which lists the parameter names, and KI, which returns a
 * value for each name. For Where, ExtractModifiedAfter first removes every UpdatedDateUTC
 * comparison from the WHERE tree, and AppendFilter then renders what remains. For ModifiedAfter,
 * the same walk writes those removed dates instead. Column metadata in context.N supplies each
 * column's path, data type and Required flag.
 */
using System;
using dxo150B;
using dxo150c;
using dxo150z;
using dxo150Z;
using dxo150I;
using dxo150J;
using dxo150h;
using dxo150c0;
using dxo150w0;
using dxo150T0;
using dxo150g0;
using dxo150p0;
using dxo150E;
using dxo150U0;
using dxo150r0;
using dxo150n0;
using dxo150; 
namespace dxo150O {
	/// <summary>
	/// Builds the Where and ModifiedAfter request parameters from a query's WHERE tree, throwing
	/// CodedException for columns or operators that cannot be filtered.
	/// </summary>
	internal class LAE : AT {
		public LAE() : base() {}
		/// <summary>
		/// Keeps the base parameter names and appends Where and ModifiedAfter after them.
		/// </summary>
		public override LGZ<string> IC() {
			LGZ<string> parameters = base.IC();
			parameters.Add(WhereParameter);
			parameters.Add(ModifiedAfterParameter);
			return parameters;
		}
		/// <summary>
		/// Any name that BuildParameter leaves null or empty falls back to the base, including a
		/// Where whose filter ends up empty.
		/// </summary>
		public override string KI(string name, Bx context) {
			string value = this.BuildParameter(name, context);
			if (value == null || value.Length == 0) {
				value = base.KI(name, context);
			}
			return value;
		}
		private string BuildParameter(string name, Bx context) {
			LGZ<LOJ> columns = context.N;
			if (LNG.b(name, WhereParameter)) {
				LNm where = new LNm();
				if (context.S != null && context.S.O() != null && context.S.O().bbw != null) {
					// The null output means dates are only validated here, not written. Only the
					// stripped tree is kept, so UpdatedDateUTC never reaches the Where filter.
					hU criteria = ExtractModifiedAfter(context.S.O().bbw, null, context.j);
					AppendFilter(criteria, where, context.j, columns, context.R);
				}
				string filter = where.ToString();
				// An empty filter skips the outer parentheses and returns "", so KI then asks the
				// base.
				if (!LmJ.jW(filter)) {
					return "(" + filter + ")";
				}
			}
			else if (LNG.b(name, ModifiedAfterParameter)) {
				LNm modifiedAfter = new LNm();
				if (context.S != null && context.S.O() != null && context.S.O().bbw != null) {
					// The returned tree is discarded; only the text appended to modifiedAfter is
					// used.
					ExtractModifiedAfter(context.S.O().bbw, modifiedAfter, context.j);
				}
				return modifiedAfter.ToString();
			}
			return "";
		}
		/// <summary>
		/// Renders the tree recursively, wrapping each group in parentheses.
		/// </summary>
		private void AppendFilter(hU node, LNm output, LGZ<Bf> parameters, LGZ<LOJ> columns, LGA options) {
			if (node == null) {
				return;
			}
			if (node is hq) {
				hq group = (hq) node;
				output.nD("(");
				// The length is recorded after the "(". AND/OR is emitted only if the left side
				// wrote text, so a group whose left side is null renders as "(right)".
				int length = output.t();
				AppendFilter(group.D, output, parameters, columns, options);
				if (length != output.t()) {
					switch (group.q) {
						case TV.And:
							output.nD(" AND ");
							break;
						case TV.Or:
							output.nD(" OR ");
							break;
					}
				}
				AppendFilter(group.V, output, parameters, columns, options);
				output.nD(")");
				return;
			}
			// Any node that is not a group is treated as a comparison leaf.
			hA comparison = (hA) node;
			string columnName = comparison.S.S;
			string path = "";
			string dataType = "string";
			bool required = false;
			// If no column matches, the path stays empty and the type defaults to a non-required
			// string.
			LNL<LOJ> enumerator = columns.E();
			try {
				while (enumerator.MoveNext()) {
					LOJ column = enumerator.Current;
					string name = column.GetAttr("ColumnName");
					if (LNG.b(name, columnName)) {
						// Uses the column name when no other:xPath is set. Paths under line items
						// or journal lines are rejected.
						path = LmJ.Mg(column.GetAttr("other:xPath"), "");
						if (LmJ.jW(path)) {
							path = name;
						}
						else if (path.Contains("LineItems/") || path.Contains("JournalLines/")) {
							throw new CodedException("XeroQueryItemImpl", "The Xero API does not support filtering results on line items or journal line items.");
						}
						dataType = column.GetAttr("DataType").ToLower();
						required = LmJ.Y(column.GetAttr("Required"), false);
						break;
					}
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable) enumerator).Dispose();
				}
			}
			// Both separators become dots, so "Contact/Name" and "Contact_Name" both render as
			// "Contact.Name".
			path = LmJ.k(path, "_", ".");
			path = LmJ.k(path, "/", ".");
			LNm condition = new LNm();
			string op = comparison.N;
			// Non-required columns get a null guard, e.g. "(Contact.Name!=null) AND
			// (Contact.Name==\"x\")".
			if (!required) {
				condition.nD("(" + path + "!=null) AND (");
			}
			condition.nD(path);
			// Strings allow only =, !=, <> and LIKE. LIKE writes no operator here because
			// FormatStringValue supplies the method call or "==".
			if (dataType.Equals("string")) {
				if (LNG.b(op, "=")) {
					condition.nD("==");
				}
				else if (LNG.b(op, "!=") || LNG.b(op, "<>")) {
					condition.nD("!=");
				}
				else if (!LNG.b(op, "LIKE")) {
					throw new CodedException("XeroQueryItemImpl", "Invalid operator (" + op + ") for type String: " + columnName);
				}
				condition.nD(FormatStringValue(comparison, parameters));
			}
			else if (dataType.Equals("datetime")) {
				if (LNG.b(op, "=")) {
					condition.nD("==");
				}
				else if (LNG.b(op, "!=") || LNG.b(op, "<>")) {
					condition.nD("!=");
				}
				else if (LNG.b(op, ">")) {
					condition.nD(">");
				}
				else if (LNG.b(op, "<")) {
					condition.nD("<");
				}
				else if (LNG.b(op, ">=")) {
					condition.nD(">=");
				}
				else if (LNG.b(op, "<=")) {
					condition.nD("<=");
				}
				else {
					throw new CodedException("XeroQueryItemImpl", "Invalid operator (" + op + ") for type Datetime: " + columnName);
				}
				condition.nD(FormatDateTimeValue(comparison, parameters));
			}
			else {
				if (LNG.b(op, "=")) {
					condition.nD("==");
				}
				else if (LNG.b(op, "!=") || LNG.b(op, "<>")) {
					condition.nD("!=");
				}
				else if (LNG.b(op, ">")) {
					condition.nD(">");
				}
				else if (LNG.b(op, "<")) {
					condition.nD("<");
				}
				else if (LNG.b(op, ">=")) {
					condition.nD(">=");
				}
				else if (LNG.b(op, "<=")) {
					condition.nD("<=");
				}
				else {
					throw new CodedException("XeroQueryItemImpl", "Invalid operator (" + op + ") for type " + dataType + ": " + columnName);
				}
				// For types other than string and datetime, the value is written bare, without
				// quotes.
				condition.nD(GetValue(comparison, parameters));
			}
			if (!required) {
				condition.nD(")");
			}
			output.nD("(" + condition + ")");
		}
		/// <summary>
		/// A token for which x() holds is replaced by the matching parameter's value, when one is
		/// found and is not null. A value wrapped in one matching pair of single or double quotes
		/// is passed to LNG.M with the range 1 to Length-1.
		/// </summary>
		private static string GetValue(hA comparison, LGZ<Bf> parameters) {
			Tm token = comparison.J;
			if (comparison.J.x() && parameters != null) {
				Bf parameter = BV.J(parameters, comparison.J.S);
				if (parameter != null && parameter.q != null) {
					token = new Tm(parameter.q.ToString(), Tq.String);
				}
			}
			string value = token.S;
			if ((value.StartsWith("'") && value.EndsWith("'")) || (value.StartsWith("\"") && value.EndsWith("\""))) {
				value = LNG.M(value, 1, value.Length - 1);
			}
			return value;
		}
		private static string FormatStringValue(hA comparison, LGZ<Bf> parameters) {
			string value = GetValue(comparison, parameters);
			string op = comparison.N;
			if (LNG.b(op, "LIKE")) {
				// Every "%" is removed, including inner ones. "%ab%" gives .contains("ab"), "%ab"
				// gives .endsWith("ab"), "ab%" gives .startsWith("ab"), and "ab" gives =="ab".
				bool startsWithWildcard = value.StartsWith("%");
				bool endsWithWildcard = value.EndsWith("%");
				value = LmJ.k(value, "%", "");
				if (startsWithWildcard && endsWithWildcard) {
					value = ".contains(\"" + value + "\")";
				}
				else if (startsWithWildcard) {
					value = ".endsWith(\"" + value + "\")";
				}
				else if (endsWithWildcard) {
					value = ".startsWith(\"" + value + "\")";
				}
				else {
					value = "==\"" + value + "\"";
				}
			}
			else {
				value = "\"" + value + "\"";
			}
			return value;
		}
		/// <summary>
		/// A value that LmG.V cannot parse is reported again with the offending text. A valid value
		/// is rendered in the DateTime(year, month, day, hour, minute, second) form.
		/// </summary>
		private static string FormatDateTimeValue(hA comparison, LGZ<Bf> parameters) {
			string value = GetValue(comparison, parameters);
			LmG date = null;
			try {
				date = LmG.V(value);
			}
			catch (CodedException) {
				throw new CodedException("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + value + ")");
			}
			return "DateTime(" + date.pw("yyyy, MM, dd, HH, mm, ss") + ")";
		}
		/// <summary>
		/// Unlike FormatDateTimeValue, this returns the date's ToString() form, used for the
		/// ModifiedAfter value.
		/// </summary>
		private static string FormatModifiedAfter(hA comparison, LGZ<Bf> parameters) {
			string value = GetValue(comparison, parameters);
			LmG date = null;
			try {
				date = LmG.V(value);
			}
			catch (CodedException) {
				throw new CodedException("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + value + ")");
			}
			return date.ToString();
		}
		/// <summary>
		/// Returns the tree without UpdatedDateUTC comparisons. An AND or OR group whose side was
		/// removed collapses to its other side, and one with both sides removed becomes null. Other
		/// group kinds are returned through IS() without being searched.
		/// </summary>
		private hU ExtractModifiedAfter(hU node, LNm modifiedAfter, LGZ<Bf> parameters) {
			if (node == null) {
				return null;
			}
			if (node is hq) {
				hq group = (hq) node;
				if (group.q == TV.And || group.q == TV.Or) {
					hU left = ExtractModifiedAfter(group.D, modifiedAfter, parameters);
					hU right = ExtractModifiedAfter(group.V, modifiedAfter, parameters);
					if (left == null) {
						return right;
					}
					if (right == null) {
						return left;
					}
					return new hq(group.q, left, right);
				}
				return node.IS();
			}
			hA comparison = (hA) node;
			string columnName = comparison.S.S;
			if (LNG.b(columnName, "UpdatedDateUTC")) {
				string op = comparison.N;
				// Only > and >= are accepted, so = or < on UpdatedDateUTC throws even when only
				// the Where filter is requested.
				if (!op.Equals(">=") && !op.Equals(">")) {
					throw new CodedException("XeroQueryItemImpl", "UpdatedDateUTC only allows searching for files that have been modified since the specified date.");
				}
				if (modifiedAfter != null) {
					modifiedAfter.nD(FormatModifiedAfter(comparison, parameters));
				}
				return null;
			}
			return comparison.IS();
		}
		/// <summary>
		/// These names serve both as entries in the IC list and as the keys matched in
		/// BuildParameter.
		/// </summary>
		private static string WhereParameter = "Where";

		private static string ModifiedAfterParameter = "ModifiedAfter";
	}
}
