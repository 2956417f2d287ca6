/*
 * Maps between integer SQL type codes and type names, classifies table names by suffix and
 * function names by fixed lists, and walks statement and condition trees. Table collection runs an
 * ANX visitor over a statement, filling a new list through a BU filter; ANW, ANI and ANe are three
 * such filters that differ in which usages they accept. W runs three visitors over each
 * non-compound query in a fixed order, because the second one is given the tables the first
 * collected. The parameter helpers walk UfX, UfT and UfR nodes to gather named literals compared
 * with a column. The literal helpers convert between ANg values and plain objects.
 */
using System;
using System.Collections.Generic;

namespace lordaro {
	using znIntVariables = System.Int32;
	using znLongVariables = System.Int64;
	using znDecimalVariables = System.Decimal;
	using znFloatVariables = System.Single;
	using znDoubleVariables = System.Double;
	using znStringVariables = System.String;
	using znBytesVariables = System.Byte[];
	using znBooleanVariables = System.Boolean;
	using znDateTimeVariables = System.DateTime;
	using znGuidVariables = System.Guid;
	using znTimeSpanVariables = System.TimeSpan;
	using znObjectVariables = System.Object;
	internal sealed class ANV {
		/// <summary>
		/// Picks the name by an ordered if-chain, so the first matching branch wins: code 1 gives
		/// "BINARY", 14 and 10 both give "SMALLINT", and any unlisted code, including 21 which l
		/// assigns to NUMERIC, falls back to "VARCHAR".
		/// </summary>
		public static string O(znIntVariables sqlType) {
			znStringVariables typeName;
			if (sqlType == 1) {
				typeName = "BINARY";
			} else if (sqlType == 1) {
				typeName = "VARBINARY";
			} else if (sqlType == 1) {
				typeName = "VARBINARY";
			} else if (sqlType == 1) {
				typeName = "BINARY";
			} else if (sqlType == 3) {
				typeName = "BIT";
			} else if (sqlType == 5) {
				typeName = "DATE";
			} else if (sqlType == 6) {
				typeName = "TIMESTAMP";
			} else if (sqlType == 17) {
				typeName = "TIME";
			} else if (sqlType == 7) {
				typeName = "DECIMAL";
			} else if (sqlType == 8) {
				typeName = "DOUBLE";
			} else if (sqlType == 14) {
				typeName = "SMALLINT";
			} else if (sqlType == 10) {
				typeName = "SMALLINT";
			} else if (sqlType == 11) {
				typeName = "INTEGER";
			} else if (sqlType == 12) {
				typeName = "BIGINT";
			} else if (sqlType == 15) {
				typeName = "FLOAT";
			} else if (sqlType == 16) {
				typeName = "VARCHAR";
			} else if (sqlType == 9) {
				typeName = "UUID";
			} else {
				typeName = "VARCHAR";
			}
			return typeName;
		}
		/// <summary>
		/// Compares the name against each known type with dN.Md and returns its code; BINARY and
		/// VARBINARY both give 1, and an unmatched name gives 16, the same code as VARCHAR.
		/// </summary>
		public static znIntVariables l(znStringVariables typeName) {
			znIntVariables sqlType;
			if (dN.Md(typeName, "VARCHAR")) {
				sqlType = 16;
			} else if (dN.Md(typeName, "BIT")) {
				sqlType = 3;
			} else if (dN.Md(typeName, "BINARY")) {
				sqlType = 1;
			} else if (dN.Md(typeName, "VARBINARY")) {
				sqlType = 1;
			} else if (dN.Md(typeName, "BIGINT")) {
				sqlType = 12;
			} else if (dN.Md(typeName, "INTEGER")) {
				sqlType = 11;
			} else if (dN.Md(typeName, "SMALLINT")) {
				sqlType = 10;
			} else if (dN.Md(typeName, "FLOAT")) {
				sqlType = 15;
			} else if (dN.Md(typeName, "DOUBLE")) {
				sqlType = 8;
			} else if (dN.Md(typeName, "DECIMAL")) {
				sqlType = 7;
			} else if (dN.Md(typeName, "NUMERIC")) {
				sqlType = 21;
			} else if (dN.Md(typeName, "DATE")) {
				sqlType = 5;
			} else if (dN.Md(typeName, "TIME")) {
				sqlType = 17;
			} else if (dN.Md(typeName, "TIMESTAMP")) {
				sqlType = 6;
			} else if (dN.Md(typeName, "UUID")) {
				sqlType = 9;
			} else {
				sqlType = 16;
			}
			return sqlType;
		}
		/// <summary>
		/// True for the names whose code j accepts (FLOAT, DOUBLE, DECIMAL and NUMERIC as l assigns
		/// them); an unknown name maps to 16 and gives false.
		/// </summary>
		public static znBooleanVariables p(znStringVariables typeName) {
			return ANV.j(ANV.l(typeName));
		}
		public static znBooleanVariables j(System.Int32 sqlType) {
			return sqlType == 15 || sqlType == 8 || sqlType == 7 || sqlType == 21;
		}
		/// <summary>
		/// The name is lowercased before the suffix test, so "Orders#CACHE" matches; a null name
		/// throws.
		/// </summary>
		public static znBooleanVariables e(znStringVariables tableName) {
			return tableName.ToLower().EndsWith("#cache");
		}
		public static znBooleanVariables N(znStringVariables tableName) {
			return tableName.ToLower().EndsWith("#temp");
		}
		public static znBooleanVariables C(znStringVariables tableName) {
			return tableName.ToLower().EndsWith("#deleted");
		}
		/// <summary>
		/// True for any name dN.mo accepts; otherwise the answer comes from r, which returns false
		/// for those same names.
		/// </summary>
		public static znBooleanVariables k(znStringVariables tableName) {
			znBooleanVariables result;
			if (dN.mo(tableName)) {
				result = true;
			} else {
				result = ANV.r(tableName);
			}
			return result;
		}
		public static znBooleanVariables r(znStringVariables tableName) {
			znBooleanVariables result;
			if (dN.mo(tableName)) {
				result = false;
			} else {
				znIntVariables hashIndex = tableName.IndexOf('#');
				// The first '#' must be at index 0, so "x#dummy" (index 1) is false; dN.h then
				// compares "#dummy" from offset 0 with the name at that index.
				result = hashIndex == 0 && dN.h("#dummy", 0, tableName, hashIndex);
			}
			return result;
		}
		/// <summary>
		/// Compares each aggregate with VSV.a and stops at the first match; a null name gives false
		/// without any comparison.
		/// </summary>
		public static znBooleanVariables U(znStringVariables functionName) {
			znBooleanVariables found = false;
			znStringVariables[] aggregates = new znStringVariables[] { "AVG", "SUM", "MIN", "MAX", "COUNT", "STDEV", "STDEVP", "VAR", "VARP", "COUNT_BIG", "_ROW_NUMBER_" };
			if (functionName != null)
				foreach (znStringVariables aggregate in aggregates)
					if (VSV.a(aggregate, functionName)) {
						found = true;
						break;
					}
			return found;
		}
		/// <summary>
		/// Same search as U over the ranking and window function names.
		/// </summary>
		public static znBooleanVariables v(znStringVariables functionName) {
			znBooleanVariables found = false;
			znStringVariables[] rankings = new znStringVariables[] { "RANK", "DENSE_RANK", "ROW_NUMBER", "NTILE", "PERCENT_RANK", "LAG" };
			if (functionName != null)
				foreach (znStringVariables ranking in rankings)
					if (VSV.a(ranking, functionName)) {
						found = true;
						break;
					}
			return found;
		}
		/// <summary>
		/// True only when none of the four UzB checks holds.
		/// </summary>
		public static znBooleanVariables a(UzB table) {
			return !table.UI() && !table.UN() && !table.UU() && !table.UA();
		}
		/// <summary>
		/// Uses the ANW filter; the visitor adds tables to the list while HD walks the statement.
		/// </summary>
		public static UfA<UzB> x(Uml statement) {
			UfA<UzB> tables = new UfA<UzB>();
			ANX visitor;
			visitor = new ANX(tables, new ANW());
			statement.HD(visitor);
			return tables;
		}
		/// <summary>
		/// Same collection as x, but with a filter chosen by the caller.
		/// </summary>
		public static UfA<UzB> r(Uml statement, BU filter) {
			UfA<UzB> tables;
			tables = new UfA<UzB>();
			ANX visitor;
			visitor = new ANX(tables, filter);
			statement.HD(visitor);
			return tables;
		}
		/// <summary>
		/// Appends, in source order, every item for which matcher.Hw returns 0; target is not
		/// cleared first, and the iterator is disposed even if Hw throws.
		/// </summary>
		public static void p<T>(UfA<T> source, UfA<T> target, UHN<T> matcher) where T:UBp {
			UfW<T> iterator = source.g();
			try {
				while (iterator.MoveNext()) {
					T item;
					item = iterator.get_Current();
					if (matcher.Hw(item) == 0)
						target.Add(item);
				}
			} finally {
				if (iterator != null) ((System.IDisposable)iterator).Dispose();
			}
		}
		/// <summary>
		/// A query whose SG is null is left as it is; UzC queries are handled by recursing into
		/// both sides.
		/// </summary>
		public static void W(UzT query) {
			if (query.SG() == null)
				return;
			if (query is UzC) {
				ANV.W(((UzC)query).b());
				ANV.W(((UzC)query).e());
			} else {
				// ANI accepts every usage, so all tables are gathered before Uzd receives the
				// list; Uzd must run after collection, and UfS runs last.
				UfA<UzB> tables = new UfA<UzB>();
				ANX visitor;
				visitor = new ANX(tables, new ANI());
				query.HD(visitor);
				query.HD(new Uzd(tables));
				query.HD(new UfS());
			}
		}
		/// <summary>
		/// Rebuilds the table with "#Temp" appended to its name, e.g. "orders" becomes
		/// "orders#Temp", which N recognises after lowercasing.
		/// </summary>
		public static UzB h(UzB table) {
			znStringVariables tempName = table.W() + "#Temp";
			return UzB.s(table.N(), table.U(), tempName).N();
		}
		/// <summary>
		/// Adds a parameter with a null value for each column whose Sc holds, naming it from Si
		/// cast to ANS, then appends those found in the SH condition, so column parameters come
		/// first.
		/// </summary>
		public static void x(Uml statement, System.Collections.Generic.IList<AVV> parameters) {
			if (statement == null || parameters == null)
				return;
			UfA<UmQ> columns = statement.SJ();
			for (znIntVariables index = 0; index < columns.O(); index++) {
				UmQ column = columns.r(index);
				if (column.Sc())
					parameters.Add(new AVV(((ANS)column.Si()).EX(), null));
			}
			ANV.U(statement.SH(), parameters);
		}
		public static void U(UfO condition, System.Collections.Generic.IList<AVV> parameters) {
			if (condition == null || parameters == null)
				return;
			if (condition is UfX) {
				UfX comparison = (UfX)condition;
				UmC rightParameter = ANV.ly(comparison.W());
				if (rightParameter != null) {
					if (comparison.M() is UpV)
						parameters.Add(new AVV(((ANS)rightParameter).EX(), null));
				} else {
					UmC leftParameter = ANV.ly(comparison.M());
					if (leftParameter != null && comparison.W() is UpV)
						parameters.Add(new AVV(((ANS)leftParameter).EX(), null));
				}
			} else if (condition is UfT) {
				UfT logical = (UfT)condition;
				// Left operand Y before right operand M, so parameters are added in left-to-right
				// order.
				if (logical.Y() is UfO)
					ANV.U((UfO)logical.Y(), parameters);
				if (logical.M() is UfO)
					ANV.U((UfO)logical.M(), parameters);
			} else if (condition is UfR) {
				UmC operand = ((UfR)condition).M();
				if (operand is UfO)
					ANV.U((UfO)operand, parameters);
			}
		}
		/// <summary>
		/// Collects only UmQ operands sitting directly in a comparison, descending through UfT and
		/// UfR nodes; duplicates are kept.
		/// </summary>
		public static void t(UmC expression, System.Collections.Generic.IList<UmQ> columns) {
			if (expression == null || columns == null)
				return;
			if (expression != null) {
				if (expression is UfX) {
					UfX comparison = (UfX)expression;
					UmC left = comparison.M();
					UmC right = comparison.W();
					if (left is UmQ)
						columns.Add((UmQ)left);
					if (right is UmQ)
						columns.Add((UmQ)right);
				} else if (expression is UfT) {
					UmC left = ((UfT)expression).Y();
					UmC right = ((UfT)expression).M();
					ANV.t(left, columns);
					ANV.t(right, columns);
				} else if (expression is UfR) {
					ANV.t(((UfR)expression).M(), columns);
				}
			}
		}
		/// <summary>
		/// Unwraps a literal by its kind: text through g(""), numbers through N(0), booleans
		/// through r(true), dates through M(null); kind CO gives the shared ANg null instance
		/// rather than null, and any other kind gives the raw value.
		/// </summary>
		public static znObjectVariables b(ANg literal) {
			if (literal != null) {
				ANY kind = literal.e();
				if (kind == ANY.CP)
					return literal.g("");
				else if (kind == ANY.CR)
					return literal.N(0);
				else if (kind == ANY.CQ)
					return literal.r(true);
				else if (kind == ANY.CS)
					return literal.M((gH)null);
				else if (kind == ANY.CO)
					return ANg.Q();
				else
					return literal.v();
			} else
				return null;
		}
		/// <summary>
		/// Builds an ANg from a CLR value; numbers are turned into text with string.Concat and
		/// re-parsed by the constructor, so 5 gets code 11 and 1.5 gets code 7.
		/// </summary>
		public static ANg M(znObjectVariables value) {
			if (value == null)
				return new ANg(ANY.CO, "");
			else if (value is znStringVariables)
				return new ANg(ANY.CP, (znStringVariables)value);
			else if (value is System.Int16 || value is System.Int32 || value is znLongVariables || value is znDecimalVariables || value is znFloatVariables || value is znDoubleVariables)
				return new ANg(ANY.CR, string.Concat(value));
			else if (value is bool)
				return new ANg(ANY.CQ, ((bool)value == true) ? "true" : "false");
			else if (value is gH)
				return new ANg(ANY.CS, string.Concat(value));
			else if (value is znBytesVariables)
				return new ANg(ANY.CT, string.Concat(value));
			else
				return new ANg(ANY.CN, string.Concat(value));
		}
		/// <summary>
		/// Passes the dN.TY result to VSV.l with the range from 0 up to the first '#'; when there
		/// is no '#', the TY result is returned as it is.
		/// </summary>
		public static znStringVariables d(znStringVariables name) {
			znStringVariables result = dN.TY(name, '@');
			System.Int32 hashIndex = result.IndexOf("#");
			if (hashIndex > -1)
				result = VSV.l(result, 0, hashIndex);
			return result;
		}
		public static UfX h(znStringVariables column, UBC op, znStringVariables value) {
			// A null value becomes a null-kind literal instead of a string literal.
			ANS literal = value == null ? new ANS(ANY.CO, null) : new ANS(ANY.CP, value);
			return new UfX(new UpV(column), op, literal);
		}
		/// <summary>
		/// Builds a UBC.Id comparison of the column with a UpU list of string literals, keeping
		/// order; null entries become null literals.
		/// </summary>
		public static UfX Y(znStringVariables column, System.String[] values) {
			UmC[] literals = new UmC[values.Length];
			for (znIntVariables index = 0; index < values.Length; index++) {
				znStringVariables value = values[index];
				if (value == null)
					literals[index] = new ANS(ANY.CO, null);
				else
					literals[index] = new ANS(ANY.CP, value);
			}
			return new UfX(new UpV(column), UBC.Id, new UpU(literals));
		}
		public static UfX Y(znStringVariables column, System.String[] values, System.Char trimChar) {
			UmC[] literals = new UmC[values.Length];
			for (znIntVariables index = 0; index < values.Length; index++) {
				znStringVariables value = values[index];
				if (value == null)
					literals[index] = new ANS(ANY.CO, null);
				else {
					znStringVariables trimmed;
					// Strips trimChar from both ends only, e.g. "'a'" with '\'' gives "a".
					trimmed = value.Trim(new System.Char[] { trimChar });
					literals[index] = new ANS(ANY.CP, trimmed);
				}
			}
			return new UfX(new UpV(column), UBC.Id, new UpU(literals));
		}
		/// <summary>
		/// Each later condition becomes the left operand of the result so far: [a, b, c] gives
		/// UfT(c, op, UfT(b, op, a)); a null or empty list gives null and one element is returned
		/// unchanged.
		/// </summary>
		public static UfO l(System.Collections.Generic.IList<UfO> conditions, Upl op) {
			UfO combined = null;
			if (conditions != null)
				for (znIntVariables index = 0; index < conditions.Count; index++) {
					UfO condition = conditions[index];
					if (combined == null)
						combined = condition;
					else
						combined = new UfT(condition, op, combined);
				}
			return combined;
		}
		public static znBooleanVariables lO(znStringVariables name) {
			return dN.Mo(S, name);
		}
		/// <summary>
		/// UfK is true; UmJ is true only when every argument passes lp, so an empty argument list
		/// is true; UzU is true when both bounds from SV pass; anything else is false.
		/// </summary>
		public static znBooleanVariables ll(UmQ expression) {
			if (expression is UfK)
				return true;
			else if (expression is UmJ) {
				UfW<UmC> iterator = ((UmJ)expression).O().g();
				try {
					while (iterator.MoveNext()) {
						if (!ANV.lp(iterator.get_Current()))
							return false;
					}
				} finally {
					if (iterator != null) ((System.IDisposable)iterator).Dispose();
				}
				return true;
			} else if (expression is UzU) {
				UzU range = ((UzU)expression);
				UmC lower = ((UzA)range.SV()).e();
				UmC upper = ((UzA)range.SV()).g();
				if (ANV.lp(lower) == true && ANV.lp(upper) == true)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Any expression that is not a UmQ passes, and UmQ ones are checked by ll, so the two
		/// methods recurse into each other.
		/// </summary>
		public static znBooleanVariables lp(UmC expression) {
			return !(expression is UmQ) || ANV.ll((UmQ)expression) ? true : false;
		}
		/// <summary>
		/// Returns the first ANS whose EB holds, searching UmJ arguments depth-first in order; an
		/// ANS without a name, or any other node, gives null.
		/// </summary>
		public static UmC ly(UmC expression) {
			if (expression is ANS) {
				ANS literal = ((ANS)expression);
				return literal.EB() ? literal : null;
			} else if (expression is UmJ) {
				UfA<UmC> arguments = ((UmJ)expression).O();
				for (znIntVariables index = 0; index < arguments.O(); index++) {
					UmC parameter = ANV.ly(arguments.r(index));
					if (parameter != null)
						return parameter;
				}
				return null;
			} else {
				return null;
			}
		}
		/// <summary>
		/// Names checked by lO.
		/// </summary>
		public static znStringVariables[] S = new System.String[] { "CURRENT_TIME", "CURRENT_TIMESTAMP", "CURRENT_DATE", "LOCALTIME", "LOCALTIMESTAMP" };
	}

	/// <summary>
	/// Ro rebuilds the table from N, U and W only, unlike ANI and ANe, which also carry I; RV holds
	/// only for CL usages whose name passes AUY.N, and Rq only for CK or CJ.
	/// </summary>
	internal sealed class ANW : BU {
		public UzB Ro(UzB a, ANl b) {
			string tableName = a.W();
			return UzB.s(a.N(), a.U(), tableName).N();
		}

		public znBooleanVariables RV(UzB a, ANl b) {
			return b == ANl.CL && AUY.N(a.W());
		}

		public znBooleanVariables Rq(UzB a, ANl b) {
			return b == ANl.CK || b == ANl.CJ;
		}
	}

	/// <summary>
	/// Accepts every usage and copies the table including I.
	/// </summary>
	internal sealed class ANI : BU {
		public UzB Ro(UzB a, ANl b) {
			return UzB.s(a.N(), a.U(), a.W()).s(a.I()).N();
		}

		public znBooleanVariables RV(UzB a, ANl b) {
			return true;
		}

		public znBooleanVariables Rq(UzB a, ANl b) {
			return true;
		}
	}

	/// <summary>
	/// Same copy as ANI, but RV rejects CM usages.
	/// </summary>
	internal sealed class ANe : BU {
		public UzB Ro(UzB a, ANl b) {
			return UzB.s(a.N(), a.U(), a.W()).s(a.I()).N();
		}

		public znBooleanVariables RV(UzB a, ANl b) {
			return b != ANl.CM;
		}

		public znBooleanVariables Rq(UzB a, ANl b) {
			return true;
		}
	}
}
