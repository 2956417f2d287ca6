/*
 * Rewrites SELECT statements so that tables carrying slice metadata are filtered through a
 * subquery built from a per-table template, and splits statements into one copy per slice value.
 * ksP runs first on each request: when slicing is on and the parsed statement is of kind vOx.BA,
 * it passes the select to ksF.F and then hands the request to the base class. ksF reads the
 * per-table "other:" metadata keys through OH.v, and any yw while reading falls back to false or
 * null. ksF.gT collects the values compared against the slice column and builds one copy of the
 * statement per value, each rewritten by ksL.
 */
using System;
using System.Data.SqlTypes;

namespace dxo230F {
	internal class ksP : rA {
		private bool sliceEnabled;
		private bool autoExpandDetails;
		private dx connection;
		public ksP(dx conn, wy settings, bool slice) : base(conn, settings) {
			connection = conn;
			sliceEnabled = slice;
			try {
				// A yw while reading or converting the setting leaves auto-expansion off rather
				// than failing construction.
				autoExpandDetails = AQ.HF(conn.gU("AutoExpandDetails"), false);
			} catch(yw ) {
				autoExpandDetails = false;
			}
		}

		public override MG mo(dL request, Ctx context, int flags) {
			vLZ statement = request.se().v();
			if (sliceEnabled && statement.M() == vOx.BA) {
				vrx select = statement.O();
				ksF.F(connection, select, autoExpandDetails);
			}
			return base.mo(request, context, flags);
		}
	}

	internal class ksF : vxG {
		public static bool M(dx connection, string table) {
			try {
				CtQ info = OH.v(connection, null, null, table, true, true);
				// True when AQ.hL rejects the sliceColumn value, negated; every later slicing step
				// in F depends on this check passing.
				return !AQ.hL(info.CA(SliceColumnKey));
			} catch(yw ) {
				return false;
			}
		}

		public static string n(dx connection, string table) {
			try {
				CtQ info = OH.v(connection, null, null, table, true, true);
				return info.CA(SliceColumnKey);
			} catch(yw ) {
				return null;
			}
		}

		public static string K(dx connection, string table) {
			try {
				CtQ info = OH.v(connection, null, null, table, true, true);
				return info.CA(SliceTemplateKey);
			} catch(yw ) {
				return null;
			}
		}

		public static bool F(dx connection, string table) {
			try {
				CtQ info = OH.v(connection, null, null, table, true, true);
				return AQ.HF(info.CA(AlwaysSliceKey), false);
			} catch(yw ) {
				return false;
			}
		}

		public static bool x(dx connection, string table) {
			try {
				CtQ info = OH.v(connection, null, null, table, true, true);
				return AQ.HF(info.CA(AutoSliceKey), false);
			} catch(yw ) {
				return false;
			}
		}

		public static void F(dx connection, vrx select, bool autoExpand) {
			// Statements whose main table has the alias "@slicetemplate" are returned unchanged.
			if (select.hT() != null && select.hT().t().Equals("@slicetemplate")) {
				return ;
			}
			vPL<vLk> joins = select.oC();
			// Slot 0 holds the main table and slots 1..n hold each join's table; the main slot may
			// be null, which the loop skips.
			vrQ[] tables = new vrQ[1 + joins.n()];
			tables[0] = select.hT();
			for (int idx = 0; idx < joins.n(); idx++) {
				tables[idx + 1] = joins.x(idx).H();
			}
			for (int idx = 0; idx < tables.Length; idx++) {
				if (tables[idx] == null) {
					continue;
				}
				string table = tables[idx].P();
				bool fileAssociations = AQ.Hb(connection.gU("Schema"), "Files") && AQ.Hb(table, "Associations");
				if (!M(connection, table)) {
					continue;
				}
				// A table is sliced only if alwaysSlice is set, or autoSlice is set and the
				// connection enabled AutoExpandDetails.
				if (!(F(connection, table) || (x(connection, table) && autoExpand))) {
					continue;
				}
				string column = n(connection, table);
				vPi where = select.he();
				// Slicing is skipped when the WHERE already pins this table's slice column or Id,
				// or ObjectId for Associations in the Files schema, as found by ReferencesColumn.
				if (where != null) {
					if (ReferencesColumn(where, tables[idx].t(), column)) {
						continue;
					}
					if (ReferencesColumn(where, tables[idx].t(), "Id")) {
						continue;
					}
					if (fileAssociations && ReferencesColumn(where, tables[idx].t(), "ObjectId")) {
						continue;
					}
				}
				// The TenantId is taken from the outer WHERE and is placed inside the IN subquery,
				// not in the outer statement.
				string tenantId = OH.S(select.he(), "TenantId");
				string template = K(connection, table);
				kke query = new kke();
				query.TV("SELECT * FROM [").TV(table).TV("]");
				query.TV(" WHERE [").TV(tables[idx].t()).TV("]");
				query.TV(".[").TV(column).TV("]");
				query.TV(" IN (").TV(template);
				if (!AQ.hL(tenantId)) {
					if (!ksj.G(tenantId)) {
						throw new yw("Xero", "Provided TenantId value '" + tenantId + "' is not valid, check the Tenants view.");
					}
					// The check is case-sensitive. Template "SELECT Id FROM T" with tenant "t1"
					// yields "... IN (SELECT Id FROM T WHERE  TenantId = 't1')", while a template
					// already containing "WHERE" gets " AND " instead.
					if (template.Contains("WHERE")) {
						query.TV(" AND ");
					} else {
						query.TV(" WHERE ");
					}
					query.TV(" TenantId = '").TV(tenantId).TV("'");
				}
				query.TV(")");
				vLZ parsed = vLZ.c(query.ToString());
				// Only the WHERE condition of the parsed helper query is kept and handed to
				// select.fz; the helper's SELECT * FROM part is discarded.
				select.fz(parsed.O().he());
			}
		}

		private static bool ReferencesColumn(vPi condition, string tableAlias, string columnName) {
			// Logical nodes of kind vLe.BA are searched on both sides, so "a.Id = 1 vLe.BA x = 2"
			// matches on Id; a logical node of any other kind returns false.
			if (condition is vFx) {
				vFx logical = (vFx)condition;
				if (logical.M() == vLe.BA) {
					return ReferencesColumn(logical.n(), tableAlias, columnName) || ReferencesColumn(logical.r(), tableAlias, columnName);
				}
				return false;
			}
			if (condition is vFj) {
				vFj comparison = (vFj)condition;
				vdM op = comparison.r();
				vFi field = null;
				string fieldName = null;
				if (comparison.B() is vFi) {
					field = (vFi)comparison.B();
					fieldName = comparison.a();
				} else if (comparison.G() is vFi) {
					field = (vFi)comparison.G();
					fieldName = comparison.S();
				}
				if (field == null) {
					return false;
				}
				string fieldTable;
				// An unqualified field is treated as belonging to the given alias, so "Id = 5"
				// counts for any table being checked.
				if (field.oR() == null) {
					fieldTable = tableAlias;
				} else {
					fieldTable = field.oR().t();
				}
				bool isMatchOperator = op == vdM.BB || op == vdM.BA;
				return AQ.Hb(fieldTable, tableAlias) && AQ.Hb(fieldName, columnName) && isMatchOperator;
			}
			return false;
		}

		public Ctw[] gT(ry connection, Ctw statement) {
			vLZ parsed = statement.v();
			if (parsed.M() != vOx.BA) {
				return null;
			}
			vrx select = parsed.O();
			string table = ((vPA)select).y();
			if (!M(connection, table)) {
				return null;
			}
			string column = n(connection, table);
			vHL<string> values = new vHL<string>();
			OH.w((vPi)select.he(), values, column);
			// With no collected values the statement is not split and null is returned, as for
			// non-select statements and tables without a slice column.
			if (values.ho() == 0) {
				return null;
			}
			Ctw[] result = new Ctw[values.ho()];
			for (int idx = 0; idx < values.ho(); idx++) {
				ksL rewriter = new ksL(column, values.fC(idx));
				// Each value gets its own copy taken from select.hY(), so with three values there
				// are three statements, and copy i has only values.fC(i) substituted by ksL.
				vLZ copy = new vLZ((vPA)(vry)select.hY());
				try {
					rewriter.gQ(copy);
					result[idx] = new Ctw(copy, 1);
				} catch(yw ) {
					throw;
				} catch(System.Exception ex) {
					throw new yw("Xero", AQ.pR(ex), ex);
				}
			}
			return result;
		}

		public ksF() {
		}

		private static readonly string SliceColumnKey = "other:sliceColumn";
		private static readonly string SliceTemplateKey = "other:sliceTemplate";
		private static readonly string AlwaysSliceKey = "other:alwaysSlice";
		private static readonly string AutoSliceKey = "other:autoSlice";
	}

	internal sealed class ksL : Mw {
		private string columnName;
		private string columnValue;
		public ksL(string column, string value) {
			columnName = column;
			columnValue = value;
		}

		protected override vFk gm(vFk node) {
			if (node is vFj) {
				vFj comparison = (vFj)node;
				vdM op = comparison.r();
				bool matches = false;
				// An operator-BA comparison matches when the field is on either side and the other
				// side's type is neither null nor vOv.BA.
				if (op == vdM.BA) {
					if (comparison.B() is vFi) {
						vrZ valueType = comparison.G().hz();
						if (valueType != null && valueType.K() != vOv.BA) {
							string name = ((vFi)comparison.B()).I();
							matches = AQ.Hb(name, columnName);
						}
					} else if (comparison.G() is vFi) {
						vrZ valueType = comparison.B().hz();
						if (valueType != null && valueType.K() != vOv.BA) {
							string name = ((vFi)comparison.G()).I();
							matches = AQ.Hb(name, columnName);
						}
					}
				} else if (op == vdM.BB) {
					// An operator-BB comparison matches only with the field on the left, a vFr
					// list on the right and every list item carrying a type other than vOv.BA.
					if (comparison.B() is vFi && comparison.G() is vFr) {
						bool allTyped = true;
						vFr list = (vFr)comparison.G();
						vPi[] items = list.B();
						foreach (vPi item in items) {
							vrZ valueType = item.hz();
							if (valueType == null || valueType.K() == vOv.BA) {
								allTyped = false;
								break;
							}
						}
						if (allTyped) {
							string name = ((vFi)comparison.B()).I();
							matches = AQ.Hb(name, columnName);
						}
					}
				}
				if (matches) {
					// A matching comparison is replaced by columnName BA a vOv.UD literal of the
					// single value, so a list comparison on the column shrinks to that one value.
					return new vFj(new vFi(columnName), vdM.BA, new vOt(vOv.UD, columnValue));
				}
			}
			return base.gm(node);
		}
	}
}
