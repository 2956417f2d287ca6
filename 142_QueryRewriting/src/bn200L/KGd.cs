/*
 * Turns a parsed SQL statement into the query-string of a REST table request. x puts the select
 * list into sysparm_fields, the WHERE tree into sysparm_query through the recursive d, adds the
 * ordering from j, and always adds sysparm_limit from pageSize. w builds a similar query-string
 * for a lookup by table name. Schemas are registered with E under lowercased table names and
 * looked up by the statement's table. d returns true when a node cannot be translated, and
 * ConvertLike can clear the shared supported flag.
 */
using System;

using MelmeTro;
using XMLSchema;
using RSBCommons40m;
using RSBCommons40i;

namespace bn200L {
	internal class KGd {
		private bFd statement;
		/// <summary>
		/// Defaults to 0; V sets it, and both builders emit it as sysparm_limit.
		/// </summary>
		private int pageSize = 0;
		/// <summary>
		/// Written only by j and read by x.
		/// </summary>
		private string orderBy = "";
		private ibz<string, Oa> schemas = new ibz<string, Oa>();
		/// <summary>
		/// Once ConvertLike sets this to false nothing sets it back, so later comparisons on this
		/// instance also report that they cannot be sent.
		/// </summary>
		private bool supported = true;

		public KGd(bFd a) {
			statement = a;
		}

		public KGd(bdz a, Oa g) {
			statement = a;
			E(a.K().ToLower(), g);
		}

		public void E(string table, Oa schema) {
			schemas.s(table, schema);
		}

		public int w() {
			int result = pageSize;
			return result;
		}

		public void V(int size) {
			pageSize = size;
		}

		public string x(bdz query) {
			iOT builder = new iOT();
			builder.GH("?");

			string fields = "";
			bFw<bFa> selected = query.Me();

			// When the first select item is a bTl, no field list is sent.
			if (!(selected.V(0) is bTl)) {
				bool allSelected = true;
				bOK[] columns = schemas.Q(statement.K().ToLower()).j();
				int columnIndex = 0;

				while (columnIndex < columns.Length) {
					bOK column = columns[columnIndex];
					string internalName = column.MB("other:internalname");
					// The field sent is the internal name, falling back to the column name; a
					// projection, when set, takes the place of both.
					string field = Ha.om(internalName) ? column.s() : internalName;
					bool found = false;

					int itemIndex = 0;

					while (itemIndex < selected.w()) {
						object item = selected.V(itemIndex);

						if (item is bGw) {
							string name = ((bGw)item).w();

							if (Ha.eT(column.s(), name)) {
								found = true;
								string projection = column.MB("other:projection");

								if (!Ha.om(projection)) {
									field = projection;
								}

								// Fields already in the list are not added again.
								if (!Ha.yE(fields, field, true)) {
									fields = fields + (fields.Length == 0 ? field : ("," + field));
								}

								break;
							}
						}

						itemIndex++;
					}

					if (allSelected && !found) {
						allSelected = false;
					}

					columnIndex++;
				}

				// The field list is sent only when it is non-empty, shorter than 1600 characters,
				// and at least one schema column was not selected; for example, selecting every
				// column sends no sysparm_fields.
				if (fields.Length > 0 && fields.Length < 1600 && !allSelected) {
					builder.GH("sysparm_fields=").GH(fields).GH("&");
				}
			}

			string filter = BuildFilter(query);

			// sysparm_query is written only when j accepts the ordering; otherwise the filter is
			// left out as well. With no ORDER BY, j accepts, so the query ends with
			// "^ORDERBYsys_created_on".
			if (j(query)) {
				string order = Ha.oj(orderBy);
				builder.GH("sysparm_query=");

				if (!Ha.om(filter)) {
					builder.GH(filter);
				}

				builder.GH(order);
				builder.GH("&");
			}

			builder.GH("sysparm_limit=").GH(pageSize).GH("&");

			string result = builder.ToString();
			return result;
		}

		public string w(bGU query, string table) {
			iOT builder = new iOT();
			builder.GH("?sysparm_limit=").GH(pageSize).GH("&");
			// The table name is passed through KFz.Q, and criteria are appended only when d
			// produces text; with updatedOnly set, only comparisons on sys_updated_on are
			// translated.
			builder.GH("sysparm_query=tablename=").GH(KFz.Q(table.ToLower(), false));

			if (query.MP() != null) {
				iOT criteria = new iOT();
				this.d(query.MP(), criteria, null, true);

				if (criteria.f() > 0) {
					builder.GH(Ha.oj("^" + criteria));
				}
			}

			string result = builder.ToString();
			return result;
		}

		private string BuildFilter(bdz query) {
			iOT builder = new iOT();

			if (query.MP() != null) {
				this.d(query.MP(), builder, null, false);
			}

			string result = Ha.oj(builder.ToString());
			return result;
		}

		/// <summary>
		/// Appends the encoded filter for node to builder and returns true when the node cannot be
		/// fully sent. AND joins its sides with "^" and OR with "^OR". If either side of an OR
		/// fails, the whole group is dropped. For an AND the translated side is kept, and the AND
		/// reports failure only when both sides fail. Binary nodes with other operators, and nodes
		/// of unhandled kinds, return true.
		/// </summary>
		public bool d(bFN node, iOT builder, string prefix, bool updatedOnly) {
			if (node is bGK) {
				bGK binary = (bGK)node;
				bdM logical = binary.g();

				if (logical == bdM.q || logical == bdM.y) {
					var separator = logical == bdM.q ? "^" : "^OR";

					iOT part = new iOT();
					bool leftUnsupported = false, rightUnsupported = false;
					leftUnsupported = this.d(binary.y(), part, null, updatedOnly);
					part.GH(separator);
					rightUnsupported = this.d(binary.E(), part, null, updatedOnly);

					if (!((leftUnsupported || rightUnsupported) && logical != bdM.q)) {
						// A failed side leaves a loose separator, which is trimmed here; for
						// example, an AND whose left side fails gives "^state=1", which becomes
						// "state=1".
						if (part.b("^OR") == 0) {
							part.y(0, 3, "");
						}

						else if (part.b("^") == 0) {
							part.y(0, 1, "");
						}

						else if (part.b("^OR") == part.f() - 1) {
							part.y(part.f() - 3, part.f(), "");
						}

						else if (part.ToString().EndsWith("^")) {
							part.y(part.f() - 1, part.f(), "");
						}

						builder.GH(part);
					}

					return leftUnsupported && rightUnsupported;
				}

				else return true;
			}

			else if (node is bGF) {
				// NOT is passed down only as the prefix, which the LIKE conversion reads to choose
				// negated forms.
				this.d(((bGF)node).i(), builder, "NOT", updatedOnly);
			}

			else if (node is bGv) {
				bGv comparison = (bGv)node;
				bHe op = comparison.x();
				if (!this.IsSupported(op)) {
					// An operator of value 8 whose operand is a function call named "Contains" is
					// handled as LIKE (bHe.l).
					if ((bHe)8 == op && comparison.o() is bGS && Ha.eT(((bFa)(bGS)comparison.o()).w(), "Contains")) {
						op = bHe.l;
					}

					else {
						return true;
					}
				}

				yG column = new yG();
				yG operand = new yG();
				Oa schema = schemas.Q(statement.K().ToLower());

				// JG.c fills column and operand; if it fails, only the Contains form is retried
				// through ResolveContains, which takes the function's first argument as the column
				// and its second as the value.
				if (!JG.c(comparison, column, operand, schema, op, "other:internalname")) {
					if (bHe.l == op) {
						ResolveContains(comparison, column, operand, schema);
					} else return true;
				}

				bFw<bTF> tables = GetTables();

				int tableIndex = 0;

				// Any filter on a statement that involves the "items" table is reported as not
				// sendable.
				while (tableIndex < tables.w()) {
					if (Ha.eT(tables.V(tableIndex).U(), "items")) {
						return true;
					}

					tableIndex++;
				}

				if (updatedOnly && !Ha.eT(column.aM(), "sys_updated_on")) {
					return true;
				}

				string operatorText = GetOperator(op);
				string value = operand.q;
				string dataType = column.t.MB("other:internaldatatype");

				// IN and NOT IN are allowed only on string columns, with the values joined by
				// commas; for example, values a and b give "a,b".
				if (bHe.bl == op || bHe.bm == op) {
					if (Ha.eT(dataType, "string")) {
						value = JoinValues(operand.au());
					} else return true;
				} else if (bHe.bj == op) {
					string[] converted = ConvertLike(value, operatorText, Ha.eT(prefix, "NOT"));

					if (!supported) {
						return true;
					}

					value = converted[0];
					operatorText = converted[1];
				}

				// Values are reformatted by column type. glide_time goes through vR.x with an
				// empty format. glide_duration is parsed as a number, added to 1970-01-01 00:00:00
				// with vR.i and formatted as yyyy-MM-dd HH:mm:ss. Type code 6 gets a date and
				// time, and type code 5 a date only.
				if (!Ha.om(dataType) && dataType.Equals("glide_time")) {
					value = vR.x(value, true, true).FX().FS("");
				}

				else if (!Ha.om(dataType) && dataType.Equals("glide_duration")) {
					vR duration = vR.n("1970-01-01 00:00:00", true);
					duration.i(Ha.ob(value));
					value = duration.FX().FS("yyyy-MM-dd HH:mm:ss");
				}

				else if (column.t.t() == 6) {
					value = vR.x(value, false, true).FX().FS("yyyy-MM-dd HH:mm:ss");
				}

				else if (column.t.t() == 5) {
					value = vR.x(value, false, true).FS("yyyy-MM-dd");
				}

				// Column, operator and value are joined with no separator; for example,
				// "priority", "<=" and "2" give "priority<=2". The method returns !supported, so
				// an earlier LIKE failure on this instance also marks this node as failed.
				builder.GH(column.q).GH(operatorText).GH(value);
				return !supported;
			}

			return true;
		}

		private string JoinValues(bMp<string> values) {
			string joined = "";
			iqz<string> enumerator = values.i();
			try {
				while (enumerator.MoveNext()) {
					string value = enumerator.Current;

					if (Ha.om(joined)) {
						joined = joined + value;
					}

					else {
						joined = joined + "," + value;
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			string result = joined;
			return result;
		}

		/// <summary>
		/// Maps a LIKE pattern onto server operators: "%abc" gives ENDSWITH abc, "abc%" gives
		/// STARTSWITH abc, and "%abc%" gives LIKE abc (NOT%20LIKE when negated). A "_", an inner
		/// "%", a pattern with no "%", or a one-sided pattern under NOT clears supported.
		/// </summary>
		private string[] ConvertLike(string pattern, string operatorText, bool negated) {
			string[] result = new string[2] { pattern, operatorText };

			if (pattern.Contains("_") || iOH.R(pattern, 1, pattern.Length - 1).Contains("%")) {
				supported = false;
				return result;
			}

			if (pattern.StartsWith("%") && !pattern.EndsWith("%") && !negated) {
				result[1] = "ENDSWITH";
				result[0] = iOH.R(pattern, 1, pattern.Length);
				return result;
			}

			else if (!pattern.StartsWith("%") && pattern.EndsWith("%") && !negated) {
				result[1] = "STARTSWITH";
				result[0] = iOH.R(pattern, 0, pattern.Length - 1);
				return result;
			}

			else if (pattern.StartsWith("%") && pattern.EndsWith("%")) {
				if (negated) {
					result[1] = "NOT%20LIKE";
				}

				result[0] = iOH.R(pattern, 1, pattern.Length - 1);
				return result;
			}

			else {
				supported = false;
				return result;
			}
		}

		private void ResolveContains(bGv comparison, yG column, yG operand, Oa schema) {
			JG.h((bGw)((bGS)comparison.o()).w().V(0), column, schema, (string)null);
			JG.pD((bTU)((bGS)comparison.o()).w().V(1), operand);
		}

		/// <summary>
		/// These are the operators GetOperator can render; any other operator makes the comparison
		/// fail, except for the Contains form.
		/// </summary>
		private bool IsSupported(bHe op) {
			switch (op) {
				case bHe.q:
				case bHe.d:
				case bHe.l:
				case bHe.bj:
				case bHe.bl:
				case bHe.bm:
				case bHe.t:
				case bHe.b:
				case bHe.v:
				case bHe.bf:
					return true;

				default:
					return false;
			}
		}

		private string GetOperator(bHe op) {
			if (bHe.q == op) {
				return "=";
			}

			if (bHe.bf == op) {
				return ">=";
			}

			if (bHe.v == op) {
				return ">";
			}

			if (bHe.b == op) {
				return "<=";
			}

			if (bHe.t == op) {
				return "<";
			}

			if (bHe.d == op) {
				return "!=";
			}

			if (bHe.l == op || bHe.bj == op) {
				return "LIKE";
			}

			if (bHe.bl == op) {
				return "IN";
			}

			if (bHe.bm == op) {
				return "NOT%20IN";
			}

			return null;
		}

		/// <summary>
		/// Accepts ordering only by sys_created_on. A schema column with any other name makes it
		/// return false, a function throws, and a name the schema lookup rejects with vd is allowed
		/// through. The stored clause always orders by sys_created_on, in DESC order if any item is
		/// descending.
		/// </summary>
		public bool j(bdz query) {
			iOT builder = new iOT();
			string direction = "";
			bFp<bdw> enumerator = query.TT().E();

			try {
				while (enumerator.MoveNext()) {
					bdw orderItem = enumerator.Current;

					if (!(orderItem.s() is bGw)) {
						throw KGU.E("500", "Functions are not supported in order by .");
					}

					bGw columnRef = (bGw)orderItem.s();
					bOK column = null;
					try {
						column = schemas.Q(query.K().ToLower()).g(columnRef.w());
					} catch (vd) {
					}

					if (column != null && !Ha.eT(column.s(), "sys_created_on")) {
						return false;
					}

					if (orderItem.K() == bFF.w) {
						direction = "DESC";
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			builder.GH("^ORDERBY" + direction + "sys_created_on");
			orderBy = builder.ToString();
			return true;
		}

		/// <summary>
		/// Collects the statement's main table and each join table, for the "items" check in d.
		/// </summary>
		private bFw<bTF> GetTables() {
			bFw<bTF> tables = new bFw<bTF>();

			if (statement.MS() != null) {
				tables.Add(statement.MS());
			}

			if (statement is bTi) {
				bFw<bGz> joins = ((bTi)statement).Tu();

				bFp<bGz> enumerator = joins.E();
				try {
					while (enumerator.MoveNext()) {
						bGz join = enumerator.Current;
						bTF table = join.n();

						if (table != null) {
							tables.Add(table);
						}
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			}

			bFw<bTF> result = tables;
			return result;
		}
	}
}
