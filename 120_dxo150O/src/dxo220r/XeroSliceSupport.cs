/*
 * Reads per-table slice metadata (other:sliceColumn, other:sliceTemplate, other:alwaysSlice,
 * other:autoSlice) through Gn.o, treating any BL as absent, and uses it two ways. The static
 * h(connection, query, autoExpand) rewrites the condition of a select on sliced tables so the
 * slice column must be IN the template text, unless an equality already fixes it. Pr instead
 * splits a select into one query per slice value found in its condition, each rewritten by
 * SliceColumnRewriter.
 */
using System;
namespace dxo220r {
	internal class XeroSliceSupport : DDP {
		private static readonly string SliceColumnKey = "other:sliceColumn";
		private static readonly string SliceTemplateKey = "other:sliceTemplate";
		private static readonly string AlwaysSliceKey = "other:alwaysSlice";
		private static readonly string AutoSliceKey = "other:autoSlice";
		public static bool h(uB connection, string table) {
			bool result;
			try {
				DqY tableInfo = Gn.o(connection, null, null, table, true, true);
				result = !nG.FR(tableInfo.Hn(XeroSliceSupport.SliceColumnKey));
			} catch (BL) {
				result = false;
			}
			return result;
		}
		public static string X(uB connection, string table) {
			string result;
			try {
				DqY tableInfo = Gn.o(connection, null, null, table, true, true);
				result = tableInfo.Hn(XeroSliceSupport.SliceColumnKey);
			} catch (BL) {
				result = null;
			}
			return result;
		}
		public static string i(uB connection, string table) {
			string result;
			try {
				DqY tableInfo = Gn.o(connection, null, null, table, true, true);
				result = tableInfo.Hn(XeroSliceSupport.SliceTemplateKey);
			} catch (BL) {
				result = null;
			}
			return result;
		}
		public static bool T(uB connection, string table) {
			bool result;
			try {
				DqY tableInfo = Gn.o(connection, null, null, table, true, true);
				result = nG.Fd(tableInfo.Hn(XeroSliceSupport.AlwaysSliceKey), false);
			} catch (BL) {
				result = false;
			}
			return result;
		}
		public static bool M(uB connection, string table) {
			bool result;
			try {
				DqY tableInfo = Gn.o(connection, null, null, table, true, true);
				result = nG.Fd(tableInfo.Hn(XeroSliceSupport.AutoSliceKey), false);
			} catch (BL) {
				result = false;
			}
			return result;
		}
		public static void h(uB connection, DPY query, bool autoExpand) {
			if (query.CB() != null && query.CB().T().Equals("@slicetemplate")) {
				return;
			}
			DkX<DMC> joins = query.tm();
			// The base table comes first, then each joined table; null entries are skipped below.
			DPf[] tables = new DPf[1 + joins.i()];
			tables[0] = query.CB();
			for (int i = 0; i < joins.i(); i++) {
				tables[i + 1] = joins.W(i).W();
			}
			for (int i = 0; i < tables.Length; i++) {
				if (tables[i] == null) {
					continue;
				}
				string tableName = tables[i].i();
				bool isFileAssociations = nG.FI(connection.Pk("Schema"), "Files") && nG.FI(tableName, "Associations");
				if (XeroSliceSupport.h(connection, tableName)) {
					// autoSlice alone counts only when autoExpand is on, which XeroSlicingProvider
					// reads from the AutoExpandDetails connection option.
					if (XeroSliceSupport.T(connection, tableName) || (XeroSliceSupport.M(connection, tableName) && autoExpand)) {
						string sliceColumn = XeroSliceSupport.X(connection, tableName);
						Dkr where = query.Cq();
						if (where != null) {
							// An equality (kv or kT, reached only through kb nodes) leaves the
							// query unsliced. It may be on this table's slice column, on Id, or on
							// ObjectId for the Associations table of the Files schema.
							if (XeroSliceSupport.HasEqualityFilter(where, tables[i].T(), sliceColumn)) {
								continue;
							}
							if (XeroSliceSupport.HasEqualityFilter(where, tables[i].T(), "Id")) {
								continue;
							}
							if (isFileAssociations && XeroSliceSupport.HasEqualityFilter(where, tables[i].T(), "ObjectId")) {
								continue;
							}
						}
						// For slice column ContactId and template T, the text is SELECT * FROM
						// [table] WHERE [a].[ContactId] IN (T), where a is tables[i].T(). A valid
						// TenantId is appended inside the parentheses, with AND when T contains
						// WHERE (a case-sensitive test), otherwise with WHERE.
						string tenantId = Gn.DD(query.Cq(), "TenantId");
						string template = XeroSliceSupport.i(connection, tableName);
						Xvz sql = new Xvz();
						sql.nZ("SELECT * FROM [").nZ(tableName).nZ("]");
						sql.nZ(" WHERE [").nZ(tables[i].T()).nZ("]");
						sql.nZ(".[").nZ(sliceColumn).nZ("]");
						sql.nZ(" IN (").nZ(template);
						if (!nG.FR(tenantId)) {
							if (!SiG.F(tenantId)) {
								throw new BL("Xero", "Provided TenantId value '" + tenantId + "' is not valid, check the Tenants view.");
							}
							if (template.Contains("WHERE")) {
								sql.nZ(" AND ");
							} else {
								sql.nZ(" WHERE ");
							}
							sql.nZ(" TenantId = '").nZ(tenantId).nZ("'");
						}
						sql.nZ(")");
						DPr statement = DPr.HV(sql.ToString());
						query.Hf(statement.Q().Cq());
					}
				}
			}
		}
		/// <summary>
		/// Descends only through kb nodes, so any other logical operator yields false. A column
		/// with no tD() reference counts as belonging to alias, and the name compared comes from
		/// p() or Q() of the comparison.
		/// </summary>
		private static bool HasEqualityFilter(Dkr expression, string alias, string columnName) {
			bool result;
			if (expression is Dkk) {
				Dkk logical = (Dkk)expression;
				DMP logicalOperator = logical.K();
				if (logicalOperator == DMP.kb) {
					if (XeroSliceSupport.HasEqualityFilter(logical.i(), alias, columnName)) {
						result = true;
						return result;
					}
					result = XeroSliceSupport.HasEqualityFilter(logical.X(), alias, columnName);
					return result;
				}
			} else if (expression is DkP) {
				DkP comparison = (DkP)expression;
				DYA op = comparison.a();
				DMS column = null;
				string name = null;
				if (comparison.d() is DMS) {
					column = (DMS)comparison.d();
					name = comparison.p();
				} else {
					if (comparison.o() is DMS) {
						column = (DMS)comparison.o();
						name = comparison.Q();
					}
				}
				if (column == null) {
					result = false;
					return result;
				}
				string tableAlias;
				if (column.tD() == null) {
					tableAlias = alias;
				} else {
					tableAlias = column.tD().T();
				}
				bool isEquality = op == DYA.kT || op == DYA.kv;
				if (nG.FI(tableAlias, alias) && nG.FI(name, columnName) && isEquality) {
					result = true;
					return result;
				}
			}
			result = false;
			return result;
		}
		/// <summary>
		/// Returns null for non-LL statements, tables without a slice column, or conditions where
		/// Gn.U collects no values. Otherwise it returns one DqT per value, each on a fresh DPr
		/// built from select.CA() and rewritten in place by its own SliceColumnRewriter; non-BL
		/// exceptions are wrapped in BL.
		/// </summary>
		public DqT[] Pr(LX connection, DqT query) {
			DPr statement = query.p();
			if (statement.s() != DLY.LL) {
				return null;
			}
			DPY select = statement.Q();
			string tableName = select.tl();
			if (!XeroSliceSupport.h((uB)connection, tableName)) {
				return null;
			}
			string sliceColumn = XeroSliceSupport.X((uB)connection, tableName);
			DCO<string> sliceValues = new DCO<string>();
			Gn.U(select.Cq(), sliceValues, sliceColumn);
			if (sliceValues.Ck() == 0) {
				return null;
			}
			DqT[] queries = new DqT[sliceValues.Ck()];
			for (int i = 0; i < sliceValues.Ck(); i++) {
				SliceColumnRewriter rewriter = new SliceColumnRewriter(sliceColumn, sliceValues.Ge(i));
				DPr slice = new DPr((Duf)select.CA());
				try {
					rewriter.PV(slice);
					queries[i] = new DqT(slice, 1);
				} catch (BL) {
					throw;
				} catch (Exception ex) {
					throw new BL("Xero", nG.BE(ex), ex);
				}
			}
			return queries;
		}
	}
}
