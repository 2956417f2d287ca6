/*
 * Before base.LB runs, stored-procedure calls are checked against a known list, and queries with a
 * lower bound on LastModifiedDate or LastModified gain an upper bound on CreatedDate and
 * DateCreated at the same value. The rewrite is skipped for the SuiteQL schema, for statement
 * kinds other than 11, when either created-date column is already filtered, or when the add-filter
 * option is off and the table has a list name.
 */
using System;
using EvdeFen.Data.ADONET;
using dno230Y;

namespace dno230Y {
	internal class qJc : uG
	{
		public qJc(cq a, nf b) : base(a, b)
		{
		}

		public override bI LB(cm statement, hew parameters, int behavior)
		{
			hec parsed = statement.xT();
			AyG kind = parsed.g().l();
			CheckStoredProcedure(parsed, kind);
			bool skip = parsed.g().l() != (AyG)11 || wn.er("SuiteQL", S.oG("schema"));
			if (!skip) {
				string[] modified = q(parsed.g().ty().hm(), "LastModifiedDate");
				if (modified == null) {
					modified = q(parsed.g().ty().hm(), "LastModified");
				}

				if (modified != null) {
					string[] created = q(parsed.g().ty().hm(), "CreatedDate");
					string[] dateCreated = q(parsed.g().ty().hm(), "DateCreated");
					bool addFilter = wn.ee(S.oG(qyP.M), true);
					if (!addFilter) {
						hem tableInfo = yX.O(S, statement.xT().g().ty().Y(), true);
						if (wn.sT(tableInfo.hL("other:listname"))) {
							addFilter = true;
						}
					}

					skip = created != null || dateCreated != null || !addFilter;
					if (!skip) {
						// Single quotes are doubled to keep the value inside the literal; ">"
						// becomes "<=" and ">=" becomes "<", so LastModifiedDate > 'X' adds
						// CreatedDate <= 'X' AND DateCreated <= 'X'.
						string value = modified[1] == null ? null : modified[1].Replace("'", "''");
						string[] v = new string[9];
						v[0] = "Select * FROM invoice WHERE CreatedDate ";
						v[1] = modified[0].Equals(">") ? "<=" : "<";
						v[2] = " '";
						v[3] = value;
						v[4] = "' AND DateCreated ";
						v[5] = modified[0].Equals(">") ? "<=" : "<";
						v[6] = " '";
						v[7] = value;
						v[8] = "'";
						// The text is parsed as a whole query and only the part from b().hm() is
						// handed to QK on the statement's own expression.
						Auq query = Auq.f(string.Concat(v));
						parsed.g().ty().QK(query.b().hm());
					}
				}
			}

			return base.LB(statement, parameters, behavior);
		}

		private void CheckStoredProcedure(hec parsed, AyG kind)
		{
			// Only kinds 30, 19 and 18 are checked; SuiteQL schemas use qLJ.u, others qLJ.d, and
			// an unlisted name raises an error quoting it.
			bool flag = kind == (AyG)30 || kind == (AyG)19 || kind == (AyG)18;
			if (!flag) {
				return;
			}

			string[] procedures = qLJ.d;
			string[] suiteQlProcedures = qLJ.u;
			string procedureName = yX.e(parsed.g());
			flag = !wn.er("SuiteQL", S.oG("schema"));
			object[] args;
			if (!flag) {
				flag = wn.tq(suiteQlProcedures, procedureName, true);
				if (!flag) {
					string code = "CheckStoredProcedureListing";
					string message = "The \"{0}\" Stored Procedure is not found.";
					args = new object[1];
					args[0] = parsed.g().O();
					throw ZG.s(code, message, args);
				}
			}
			else {
				flag = wn.tq(procedures, procedureName, true);
				if (!flag) {
					string code = "CheckStoredProcedureListing";
					string message = "The \"{0}\" Stored Procedure is not found.";
					args = new object[1];
					args[0] = parsed.g().O();
					throw ZG.s(code, message, args);
				}
			}
		}

		/// <summary>
		/// Searches a condition tree for the column compared with a literal, returning "&gt;" or
		/// "&gt;=" and the literal's text, or null. Groups are searched only when O() is 1, left
		/// side first; a comparison matches with the column on the left for codes 3 and 2, or on
		/// the right for 5 and 4.
		/// </summary>
		public static string[] q(Ame expression, string columnName)
		{
			string[] result = null;
			bool flag = expression == null;
			if (!flag) {
				if (expression is AmG) {
					AmG group = (AmG)(object)expression;
					flag = group.O() == (AJs)1;
					if (flag) {
						result = q(group.b(), columnName);
						if (result == null) {
							result = q(group.s(), columnName);
						}
					}
				}
				else if (expression is Amn) {
					Amn comparison = (Amn)(object)expression;
					flag = comparison.k() != (Acc)3 && comparison.k() != (Acc)2 || !(comparison.C() is AJe) || !wn.er(((AJe)(object)comparison.C()).W(), columnName) || !(comparison.e() is Ayt);
					if (!flag) {
						result = new string[2];
						result[0] = comparison.k() == (Acc)3 ? ">" : ">=";
						result[1] = ((Ayt)(object)comparison.e()).BU().QE(null);
					}
					else {
						flag = comparison.k() != (Acc)5 && comparison.k() != (Acc)4 || !(comparison.e() is AJe) || !wn.er(((AJe)(object)comparison.e()).W(), columnName) || !(comparison.C() is Ayt);
						if (!flag) {
							result = new string[2];
							result[0] = comparison.k() == (Acc)5 ? ">" : ">=";
							result[1] = ((Ayt)(object)comparison.C()).BU().QE(null);
						}
					}
				}
			}

			return result;
		}
	}
}
