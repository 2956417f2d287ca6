/*
 * Turns a parsed query's criteria tree into SOQL filter text. S() produces the WHERE text and b()
 * the HAVING text, and both walk the tree through O, which recurses through SNz groups and SmR
 * negations down to SmH leaves written by WriteCriteria or WriteHavingCriteria. A condition that
 * cannot go into the text is left out of the output. It is either added to the shared
 * unsupportedCriteria list directly or handed to UeP.b with a message, that list and
 * allowPostFiltering. State builds up per instance during a walk: the OR and subquery flags are
 * set once at the first group, subqueryCount grows with each accepted IN subquery, and filterScope
 * is captured from a FilterScope condition, so w() only has a value after S() has run. Joins and
 * the ExposeConceptualEntities setting can make S() add Id and RecordTypeId conditions after the
 * criteria.
 */
using System;
using System.Management;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using rhT8x;
using rr9xy;
using rfo220k;
using rmxgG;
using rhwjV;
using rD642;
using rnlR9;
using rIG01;
using rb9000;
using ryK88;
using rqBgH;
using rKqpL;
using rwYB1;
using rW1cA2;
using rfHy9;
using rKsG9;
using rSqh5;
using rryZ8;
using ruLAa2;
using rvx1l;
using rvHk2;
using roOie;
using rldkJ;
using rgEVk;
using rSQM3;
using rioDd;
using rt1hT;
using rj1Wh;
using rskn9;
using rQ1QD3;
using rDaM8;
using r5d183;
using reE5p2;
using rtRJk;
using rdryC;
using rwtJh3;
using r4q85;
using r21fx;
using rlqt2;
using rhRq1;
using rAgem;
using rUkSY;
using rUmbX;
using rxJb3;
using rSpC6;
using rCz6E;
using rKWq32;
using rd744;
using rCX42;
using rZvi7;
using rwLy7;
using rK7yw3;
using rdmcR;
using rWW0m;
using rJ9W53;
using rBjTH;
using r87EP3;
using rnA2V;
using ro3u31;
using rBd5f;
using rOr773;
using rF9933;
using rQ20Qk;
using rmkXQ2;
using rB1bRw;
using rCxFY3;
using rIFo5;
using rUY5Y3;
using rgn7Q1;
using rHaAQ2;
using rUAVd;
using roEH03;
using rUuIo;
using rYaB7;
using rGq2u;
using rkbgV1;
using rH4pm;
using rUyiB;
using rrWB5;
using ret7H;
using rfvud2;
using rwDYB;
using rVx7P;
using rCLU8x;
using rdLVz;
using roGQ73;
using rE7QcW;
using rZQpV1;
using rsuEU2;
using rohvc;
using rNUmx2;
using rSMAK1;
using rOi0f;
using rWeZr;
using rBamZ;
using rnR12Z;
using rEr9L3;
using rKQd9;
using rhi7u2;
using rvTL7;
using rrId82;
using rKPTJ1;
using rSDsq;
using rrad9;
using rMia45;
using r3btn1;
using rPCZt3;
using roz4b;
using rqMb7;
using rzD8H1;
using rNOV04;
using rhTi5;
using rcJNP;
using rJrX1;
using rrvs01;
using rN52u1;
using rkh6D1;
using rsxLt1;
using rl72o1;
using r0KLM;
using r22fF;
using rC9ry;
using rCr464;
using r3hQp3;
using rlJxd1;
using rwV6X;
using r0euh1;
using rwtU12;
using rZ2k02;
using rIXTQ;
using rXX2Z2;
using rwVic;
using rIBN71;
using raa8X;
using rW5M12;
using r8Dy5;
using rcMJI2;
using rKQaI3;
using rgT601;
using rFBrN;
using r36x3;
using raIf22;
using rOuo53;
using rJ5ox3;
using rwKzi2;
using riPXK3;
using rlib72;
using r0qUZ2;
using rTg841;
using rdD4u;
using rxLz23;
using rmBHS;
using rV8NB2;
using r10iT2;
using rwEqX;
using rUeZ92;
using rXnML;
using rEwWK;
using ruKat;
using rH8D1;
using rXD1X;
using rJ8cd2;
using rQaFC3;
using rLKEe;
using rsqwG;
using rXh77;
using rwXFf;
using rMnHJ;
using r4tL3;
using rrdEg;
using rnAj81;
using rfidK2;
using rc6Kh3;
using rSj39;
using rqHUH3;
using rXRJU3;
using rZeo51;
using rQvBm3;
using rscB43;
using r0gmo;
using rx7Ot;
using rnmvU1;
using rgaL83;
using rWLr5;
using rL5Eh1;
using rcHxq1;

namespace rfo220k {
	internal class UeQ {
		private readonly String tableName;
		/// <summary>
		/// Set only by WriteCriteria, from the string value of an '=' condition on FilterScope that
		/// is kept out of the generated text; read back through w().
		/// </summary>
		private String filterScope;
		/// <summary>
		/// Passed to every UeP.b call here; when it is false, a non-filterable column throws HtR
		/// instead of being listed in unsupportedCriteria.
		/// </summary>
		private readonly bool allowPostFiltering;
		private readonly bool useDisplayNames;
		/// <summary>
		/// Set when a non-filterable column is listed for post-filtering and never cleared, so from
		/// then on O leaves out every OR group it reaches in this instance.
		/// </summary>
		private bool hasUnsupportedCriteria;

		private readonly HCg connection;
		private readonly SCO query;
		private readonly Ueg functionWriter;
		private readonly Uet columnResolver;

	private readonly Uea joinInfo;

		/// <summary>
		/// Shared with the caller. S() compares its count before and after CheckChildCriteria to
		/// notice new entries.
		/// </summary>
		private readonly Sge<Object> unsupportedCriteria;

		private int subqueryCount = 0;  //count of how many IN and NOT IN are used in the WHERE clause

		private bool logicChecked = false;		//flag to check if it is the first time to call HasOrLogic()
		private bool hasOrLogic = false;		//flag to see if there is any OR logic
		private bool needsAndLogic = false;		//flag to see if AND logic is needed
		private bool hasNestedCriteria = false;		//flag to see if nested criteria found

		public UeQ(HCg connection, SCO query, Sge<Object> unsupportedCriteria, Uea joinInfo, Uet columnResolver, Ueg functionWriter, bool allowPostFiltering, bool useDisplayNames) {
			this.query = query;
			this.joinInfo = joinInfo;
			this.connection = connection;
			this.allowPostFiltering = allowPostFiltering;
			this.useDisplayNames = useDisplayNames;
			this.functionWriter = functionWriter;
			this.columnResolver = columnResolver;
			this.unsupportedCriteria = unsupportedCriteria;
			// The table name used in every check is joinInfo.v() when joinInfo exists and Htv.gj
			// does not hold for that value; otherwise it is the query's own i().
			tableName = (joinInfo != null && !Htv.gj(joinInfo.v())) ? joinInfo.v() : ((SNX)query).i();
		}

		/// <summary>
		/// Writes one HAVING leaf as name(column) op value. The left side must be an SmL whose g()
		/// holds exactly one parameter, and that parameter must be an SmN. An SCv or SCa parameter,
		/// any other parameter kind, another parameter count or a non-function left side goes to
		/// UeP.b, and the method returns.
		/// </summary>
		private void WriteHavingCriteria(SmH criteria, UOf builder) {
			SNC left = criteria.h();
			if (left is SmL) {
				String functionName = ((SNa)left).A();
				builder.IG(functionName);
				builder.IG("(");
				if (((SmL)left).g().v() == 1) {
					SNC parameter = ((SmL)left).g().h(0);
					if (parameter is SCv || parameter is SCa) {
						UeP.b(unsupportedCriteria, criteria, "sql:having", "The HAVING clause cannot aggregate functions with values/wildcards.", allowPostFiltering);
						return;
					}
					if (!(parameter is SmN)) {
						UeP.b(unsupportedCriteria, criteria, "sql:having", "The aggregate function  in the HAVING clause must take a column as the parameter.", allowPostFiltering);
						return;
					}
					SNa column = (SNa) (((SmL)left).g().h(0));
					String columnName = columnResolver.aE(column).s;
					builder.IG(columnName);
				} else {
					UeP.b(unsupportedCriteria, criteria, "sql:having", "The HAVING clause can only have aggregate funtions with one parameter in criteria.", allowPostFiltering);
					return;
				}
				builder.IG(")");
			} else {
				UeP.b(unsupportedCriteria, criteria, "sql:having", "The HAVING clause can only have aggregate functions in the criteria.", allowPostFiltering);
			    return;
			}
			// IS and IS NOT become = null and != null. Any other operator is written as given,
			// followed by the value formatted with connection.dH().e(); a formatting failure goes
			// to UeP.b with the UHP.h text.
			String op = criteria.Q();
			if (op.Equals("IS"))
				builder.IG(" = null ");
			else if (op.Equals("IS NOT"))
				builder.IG(" != null ");
			else {
				builder.IG(" ");
				builder.IG(criteria.Q());
				builder.IG(" ");
				try {
					builder.IG(criteria.k().BW().Q("", connection.dH().e()));
				}
				catch (Exception ex) {
					UeP.b(unsupportedCriteria, criteria, "sql:having", UHP.h(ex), allowPostFiltering);
				}
			}
		}

		/// <summary>
		/// Builds the WHERE text. Without joins the whole tree goes through P. With joins, each
		/// table from UeP.b(query) that no w() join names is written through O with that table as
		/// filter. Named tables are only checked by CheckChildCriteria, and any new unsupported
		/// entry makes the whole result an empty string.
		/// </summary>
		public String S() {
			UOf builder = new UOf();
			SND criteria = query.Bo();
			// A top-level SmS whose subquery reports iy() on Br() is passed to UeP.b before
			// anything is written; the walk below still runs.
			if (criteria is SmS) {
				if (((SmS)criteria).h().Br().iy()) {
					UeP.b(unsupportedCriteria, criteria, "sql:in", "The where clause cannot support the 'IN' which has the NestedQuery", allowPostFiltering);
				}
			}
			if (criteria != null) {
				if (joinInfo != null && joinInfo.m() > 0) {
					// Names are stored lower-cased so the Contains checks ignore case. F is added
					// only when Htv.MD does not hold for F and fkt.
					Sge<String> joinedTables = new Sge<String>();
					foreach (Umi join in (joinInfo.P())) {
						if (join.w()) {
							if (!joinedTables.Contains(join.I.ToLower())) {
								joinedTables.Add(join.I.ToLower());
							}
							if (!Htv.MD(join.F, join.fkt)) {
								if (!joinedTables.Contains(join.F.ToLower())) {
									joinedTables.Add(join.F.ToLower());
								}
							}
						}
					}
					foreach (SCX table in UeP.b((SNX)query)) {
						if (!joinedTables.Contains(table.n().ToLower())) {
							O(criteria, builder, table.n(), false, false);
						} else {
							// The count taken before the check tells whether CheckChildCriteria
							// added an entry for this table.
							int errorCount = unsupportedCriteria.By();
							CheckChildCriteria(criteria, table.n());
							if (errorCount < unsupportedCriteria.By()) {
								return "";
							}
						}
					}
				}
				else {
					P(criteria, builder, false);
				}
			}
			// Join-related conditions come after the criteria text, and each is joined to any
			// existing text with AND.
			if (joinInfo != null && joinInfo.P().By() > 0) {
				if (joinInfo.i() == SBm.ELSE) {
					// For join kind SBm.ELSE, every join contributes an alias.Id != NULL check
					// through the static O.
					O(joinInfo.P(), builder);
				}
				// For each table whose record type gives a RecordTypeId through HM(UmY.k), the
				// joins are scanned in order and at most one RecordTypeId condition is added, at
				// the first join that matches.
				if (Htv.Mb(connection.EI("ExposeConceptualEntities"), false)) {
					foreach(SCX table in UeP.b((SNX)query)) {
						SDW recordType = Hae.J(connection, table.n(), true);
						String typeName = recordType.Q();
						String recordTypeId = recordType.HM(UmY.k);
						if (!Htv.gj(recordTypeId)) {
							foreach(Umi join in (joinInfo.P())) {
								if (!join.v()) {
									// A join with J() of 0 that is not U() but is w() ends the
									// scan for this table with no condition.
									if (join.J() == 0 && !join.U() && join.w()) {
										break;
									}
									if (Htv.MD(typeName, join.fkt)) {
										if (builder.e() > 0)
											builder.IG(" AND");
										builder.IG(" RecordTypeId = '").IG(recordType.HM(UmY.k)).IG("'");
										break;
									}
									if (Htv.MD(typeName, join.I) || Htv.MD(typeName, join.F)) {
										if (builder.e() > 0)
											builder.IG(" AND");
										builder.IG(" ").IG(Htv.Mv(join.fku,join.d)).IG(".RecordTypeId = '").IG(recordType.HM(UmY.k)).IG("'");
										break;
									}
								}
								else if (join.v() && UeP.g(join, table, joinInfo.R())) {
									if (builder.e() > 0)
										builder.IG(" AND");
									builder.IG(" RecordTypeId = '").IG(recordType.HM(UmY.k)).IG("'");
									break;
								}
							}
						}
					}
				}
			}
			else {
				// Without joins, every table whose record type has a RecordTypeId adds one
				// condition, and these are joined with AND.
				if (Htv.Mb(connection.EI("ExposeConceptualEntities"), false)) {
					foreach (SCX table in UeP.b((SNX)query)) {
						SDW recordType = Hae.J(connection, table.n(), true);
						if (!Htv.gj(recordType.HM(UmY.k))) {
							if (builder.e() > 0) {
								builder.IG(" AND");
							}
							builder.IG(" RecordTypeId = '").IG(recordType.HM(UmY.k)).IG("'");
						}
					}
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Walks the same tree shape as O without writing anything: both sides of SNz groups, the
		/// operand of SmR, and each SmH leaf for which UeP.i(table, leaf) holds is passed to UeP.b.
		/// </summary>
		private void CheckChildCriteria(SND criteria, String table) {
			if(criteria is SNz){
				CheckChildCriteria(((SNz)criteria).U(),table);
				CheckChildCriteria(((SNz)criteria).f(),table);
			}
			else if(criteria is SmR){
				CheckChildCriteria(((SmR)criteria).e(),table);
			}
			else if(criteria is SmH){
				if(UeP.i(table,(SmH)criteria)){
					UeP.b(unsupportedCriteria,criteria,"","SUBSOQL Criteria that could not be honoured in p2C relationship queries is found!",allowPostFiltering);
				}
			}
		}

		/// <summary>
		/// Adds " alias.Id != NULL" for each join, using Htv.Mv(fku, d) as alias, with AND in front
		/// whenever the builder already holds text.
		/// </summary>
		public static void O(Sge<Umi> joins, UOf builder) {
			foreach (Umi join in (joins)) {
				if (builder.e() > 0)
					builder.IG(" AND");
				builder.IG(" ").IG(Htv.Mv(join.fku, join.d)).IG(".Id != NULL");
			}
		}

		/// <summary>
		/// Entry for a whole WHERE tree, with no table filter and not as HAVING.
		/// </summary>
		public void P(SND criteria, UOf builder, bool negate) {
			O(criteria, builder, "", negate, false);
		}

		/// <summary>
		/// Dispatches on node kind. Null writes nothing, an SNz group combines its two sides, and
		/// an SmR recurses into its operand with negate true. Any other node is cast to SmH,
		/// checked, and written as a HAVING or WHERE leaf. Groups pass negate as false to both
		/// sides, so only a leaf directly under an SmR is written negated.
		/// </summary>
		public void O(SND criteria, UOf builder, String tableFilter, bool negate, bool having) {
            if (criteria == null)
            {
                return;
            }
            else if(criteria is SNz) {
				SNz group = (SNz) criteria;
				// Each side is written to its own buffer so the connector can be left out when one
				// side comes out empty.
				UOf combined = new UOf();
				UOf left = new UOf();
				UOf right = new UOf();

				// Runs only at the first group reached in this instance. When the tree holds an IN
				// subquery, hasOrLogic records any OR, and needsAndLogic is its opposite.
				if (!this.logicChecked) {
					hasNestedCriteria = HasSubqueryCriteria(criteria);
					if (hasNestedCriteria) {
						hasOrLogic = HasOrLogic(criteria);
						needsAndLogic = !hasOrLogic;
					}
					this.logicChecked = true;
				}

				O(group.U(), left, tableFilter, false, having);
				O(group.f(), right, tableFilter, false, having);
				String logic = "";
				switch (group.Y()) {
					case SeH.elL:
					logic = "AND";
					break;
					case SeH.imA:
					// Once a non-filterable column has been listed, OR groups are dropped
					// entirely.
					if (hasUnsupportedCriteria) {
						return;
					}
					logic = "OR";
					// For tables where UeP.P holds, OR is passed to UeP.b and nothing from this
					// group is written.
					if (UeP.P(tableName)) {
						UeP.b(unsupportedCriteria, group, "300", "Only AND logic operator is supported in views", allowPostFiltering);
						return;
					}
					break;
				}
				// Example: an AND with left (A = 1) and an empty right gets no connector and
				// yields ((A = 1)). Both sides filled yield ((A = 1) AND (B = 2)), and the outer
				// parentheses are left out when needsAndLogic is true.
				logic = (left.e() == 0 || right.e() == 0) ? "" : " " + logic + " ";
				if (left.e() != 0 || right.e() != 0) {
					if (!needsAndLogic) {
						combined.IG("(");
					}
					combined.IG(left).IG(logic).IG(right);
					if (!needsAndLogic) {
						combined.IG(")");
					}
				}
				// An OR with an empty side is dropped whole, because keeping only the other side
				// would exclude rows that only the omitted side matches.
				if (!(group.Y() == SeH.imA && Htv.gj(logic))) {
					builder.IG(combined);
				}
				return;
				}
			else if(criteria is SmR){
				O(((SmR) criteria).e(), builder, tableFilter, true, having);
				return;
				}
			SmH condition = (SmH) criteria;
			// With a table filter, a leaf for which UeP.i(tableFilter, leaf) is false is skipped
			// in this pass.
			if (!Htv.gj(tableFilter) && !UeP.i(tableFilter, condition)) {
				return;
			}
			// Conditions that IsEmptyIdCriteria flags go straight into unsupportedCriteria,
			// without a message.
			if (IsEmptyIdCriteria(condition)) {
				unsupportedCriteria.Add(condition);
				return;
			}
			// An IN whose value is an SCU subquery must pass each check in turn; the first failure
			// hands the SCU to UeP.b and stops. A subquery that passes all of them increments
			// subqueryCount, so a third one in the same instance is rejected.
			if (criteria is SmS) {
				SmS inCriteria = (SmS) criteria;
				if (inCriteria.k() is SCU && inCriteria.h() != null) {
					SCU subqueryValue = (SCU)inCriteria.k();
					SeW subquery = inCriteria.h();
					if (hasOrLogic) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "Only AND logic operator is supported with subqueries. ", allowPostFiltering);
						return;
					}
					if (subqueryCount == 2) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "No more than two IN or NOT IN statements per WHERE clause with subqueries.", allowPostFiltering);
						return;
					}
					if (!(((SmH) inCriteria).h() is SmN)) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "The left operand is not a reference or primary key column.", allowPostFiltering);
						return;
					}
					if (subquery.BM()) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "Cannot use relationships in criteria subquery.", allowPostFiltering);
						return;
					}
					if (subquery.Br().iy()) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "Nested semi-joins or anti-joins are not supported in SOQL.", allowPostFiltering);
						return;
					}
					if ((subquery.BI() != null && subquery.BI().v() > 0) || (subquery.BZ() != null && subquery.BZ().v() > 0) || subquery.i() != null) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "GROUP BY, ORDER BY, and LIMIT aren’t supported in subqueries.", allowPostFiltering);
						return;
					}
					if (Htv.MD(((SNX)subquery).i(), tableName)) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "You can’t query on the same object in a subquery as in the main query.", allowPostFiltering);
						return;
					}
					if (subquery.BV().v() != 1) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "More than one reference in IN condition.", allowPostFiltering);
						return;
					}
					if (!(subquery.BV().h(0) is SmN)) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "The selected column in a subquery must be a reference field.", allowPostFiltering);
						return;
					}
					SmN leftColumn = (SmN)((SmH) inCriteria).h();
					// A qualified left column is accepted only when its owner is the main table
					// itself.
					if (!Htv.gj(leftColumn.g()) && !Htv.MD(leftColumn.g(), tableName)) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "The left operand can't use relationships and it should be a column of the main table.", allowPostFiltering);
						return;
					}
					String subqueryTable = UNX.e(useDisplayNames, connection, ((SNX)subquery).i());
					// Only these subquery tables pass, with Tag matched through Htv.h with false;
					// any other table is rejected with its name in the message.
					if (!Htv.MD(subqueryTable, "ActivityHistory") && !Htv.MD(subqueryTable, "EventAttendee") && !Htv.MD(subqueryTable, "OpenActivity") && !Htv.MD(subqueryTable, "Attachments") && !Htv.MD(subqueryTable, "Event") && !Htv.MD(subqueryTable, "Note") && !Htv.MD(subqueryTable, "Task") && !Htv.h(subqueryTable, "Tag", false)) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "This object " + subqueryTable + " is not currently supported in subqueries", allowPostFiltering);
						return;
					}
					// childField is the column the subquery selects and parentField is the left
					// column on the main table. They pass when the child references the main
					// table, the parent references the child's table, or both referenceto values
					// match. Otherwise a polymorphic field counts as workable when its
					// comma-separated referenceto list names the other side's table.
					var childField = Hae.m(connection, ((SNX)subquery).i()).h(subquery.BV().h(0).A());
					var parentField = Hae.m(connection, tableName).h(leftColumn.A());
					String childReference = childField.HM("referenceto");
					String parentReference = parentField.HM("referenceto");
					if (Htv.gj(childReference) && Htv.gj(parentReference)) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "The left and right operand must query a reference field.", allowPostFiltering);
						return;
					}
					if (
						(!Htv.MD(childReference, UNX.e(useDisplayNames, connection, tableName)) && !Htv.MD(parentReference, UNX.e(useDisplayNames, connection, childField.e())) && !Htv.MD(childReference, parentReference))
					) {
						bool workable = false;
						if (Htv.Mb(childField.HM("isPolymorphic"), false)) {
							foreach (String reference in Htv.oX(childReference, ",")) {
								if (Htv.MD(reference, UNX.e(useDisplayNames, connection, tableName))) {
									workable = true;
									break;
								}
							}
						}
						if (
							(!workable) &&
							(Htv.Mb(parentField.HM("isPolymorphic"), false))
						) {
							foreach (String reference in Htv.oX(parentReference, ",")) {
								if (Htv.MD(reference, UNX.e(useDisplayNames, connection, childField.e()))) {
									workable = true;
									break;
								}
							}
						}

						if (!workable) {
							UeP.b(unsupportedCriteria, subqueryValue, "", "The left operand must query a primary key or foreign key field. The selected field in a subquery can be a reference field (can’t traverse relationships) and it should reference the same object type as the main query.", allowPostFiltering);
							return;
						}
					}
					// A subquery whose own criteria contain IN or NOT IN anywhere is rejected.
					if (subquery.Bo() != null && HasInOperator(subquery.Bo())) {
						UeP.b(unsupportedCriteria, subqueryValue, "", "You can’t use subqueries with IN, NOT IN.", allowPostFiltering);
						return;
					}
					subqueryCount++;
				}
			}
			if (having) {
				WriteHavingCriteria(condition, builder);
			} else {
				WriteCriteria(condition, builder, negate);
			}
		}

		/// <summary>
		/// True when any leaf in the tree, including one under a negation, has operator SBQ.IN or
		/// SBQ.NOT_IN.
		/// </summary>
		private bool HasInOperator(SND criteria) {
			if (criteria == null) {
				return false;
			}
			if (criteria is SNz) {
				return HasInOperator(((SNz) criteria).U()) || HasInOperator(((SNz) criteria).f());
			}
			if (criteria is SmR) {
				return HasInOperator(((SmR) criteria).e());
			}
			if (criteria is SmH) {
				SmH condition = (SmH)criteria;
				return condition.A() == SBQ.IN || condition.A() == SBQ.NOT_IN;
			}
			return false;
		}

		/// <summary>
		/// A leaf counts only when its value is an SCU and its operator is IN or NOT IN.
		/// </summary>
		private bool HasSubqueryCriteria(SND criteria) {
			if (criteria == null) {
				return false;
			} else if (criteria is SNz) {
				return HasSubqueryCriteria(((SNz) criteria).U()) || HasSubqueryCriteria(((SNz) criteria).f());
			}else if (criteria is SmR) {
				return HasSubqueryCriteria(((SmR) criteria).e());
			}else if (criteria is SmH) {
				return ((SmH) criteria).k() is SCU && HasInOperator(criteria);
			}
			return false;
		}

		/// <summary>
		/// Looks only through SNz groups, so an OR inside an SmR negation is not found.
		/// </summary>
		private bool HasOrLogic(SND criteria) {
			if(criteria is SNz) {
				if(((SNz) criteria).Y() == SeH.imA) {
					return true;
				}
				return HasOrLogic(((SNz) criteria).U()) || HasOrLogic(((SNz) criteria).f());
			}
			return false;
		}

		/// <summary>
		/// Writes one leaf as (column op value). It resolves the column and value type first, then
		/// applies table-specific and unsupported-case rules, then formats the value by type. When
		/// supported ends false, nothing is written and the condition goes to UeP.b with the
		/// Evaluation message.
		/// </summary>
		private void WriteCriteria(SmH condition, UOf builder, bool negate) {
			if (condition == null) {
				return;
			} else {
				String column = condition.x();
				Uef resolved = null;
				HWX table = null;
				bool isFunction = false;
				bool supported = true;
				String functionName = null;
				SWe field = null;
				SNC left = condition.h();
				// The function text from functionWriter becomes the column only when UeP.e accepts
				// the SmL; otherwise the leaf is unsupported.
				if (left is SmL) {
					UOf function = new UOf();
					functionWriter.J(function, (SmL)left);
					if (UeP.e((SmL)left)) {
						functionName = ((SNa)left).A();
						column = function.ToString();
						isFunction = true;
					} else {
						supported = false;
					}
				} else {
					if (columnResolver is UeY) {
						resolved = columnResolver.aE((SNa)condition.h());
						String resolvedTable = resolved.a;
						column = resolved.s;
						table = Hae.m(connection, resolvedTable);
						try {
							SWe columnField = table.h(condition.x());
							if (!(columnField == null) && !Htv.gj(columnField.HM("polymorphicnamepointing"))) {
								// For a polymorphic column the last path part is replaced.
								// Example: column A.B with polymorphicnamepointing P becomes
								// A.P.Type, and a single part B becomes P.Type.
								String[] parts = Htv.oX(column, ".");
								if (parts.Length > 1) {
									column = "";
									for (int index = 0; index < parts.Length; index++) {
										if (index == parts.Length - 1) {
											column = column + columnField.HM("polymorphicnamepointing") + ".Type";
										} else {
											column = column + parts[index] + ".";
										}
									}
								}
								else if (parts.Length == 1) {
									column = columnField.HM("polymorphicnamepointing") + ".Type";
								}
							}
						}
						catch (HQa) {
						}
					} else {
						column = condition.x();
						String owner = (condition.h() is SmN) ? ((SmN) condition.h()).g() : "";
						try {
							// The owner qualifier picks the table when present; otherwise Htv.Mv
							// falls back to tableName.
							table = Hae.m(connection, Htv.Mv(owner, tableName));
							SWe columnField = Hae.e(column, table);
							bool filterable = Htv.Mb(columnField.HM("filterable"), false);
							if (!filterable) {
								filterable = Htv.Mb(columnField.HM("IsPseudoColumn"), false);
							}
							if (!Htv.gj(columnField.HM("polymorphicnamepointing"))) {
								column = columnField.HM("polymorphicnamepointing") + ".Type";
							}
							// For PickListValues and JobRecordResultsV2, a column stays filterable
							// only when the operator is SBQ.elL.
							if (filterable && (Htv.MD(tableName, "PickListValues") || Htv.MD(tableName, "JobRecordResultsV2"))) {
								filterable = condition.A() == SBQ.elL;
							}
							// With AggregateCompoundFields on, the column stays filterable only
							// when Htv.gj holds for UNX.nI of the field.
							if (filterable && Htv.Mb(connection.EI("AggregateCompoundFields"), false)) {
								filterable = Htv.gj(UNX.nI(columnField));
							}
							// Only applies when the column was not rewritten to a .Type form.
							if (Htv.MD(columnField.n(), column) && (!filterable)) {
								if (!allowPostFiltering) {
									throw new HtR("Column is not filterable.");
								} else {
									unsupportedCriteria.Add(condition);
									hasUnsupportedCriteria = true;
									return;
								}
							}
						}
						catch (HQa) {
						}
					}
				}

				String op = condition.Q();
				// A description column is never written.
				if ((Htv.MD(column, "description") || (resolved != null && Htv.MD(resolved.x, "description")))) {
					supported = false;
				} else if (op.Equals("LIKE")) {
					String pattern = ((SCa)condition.k()).x();
					// Matches a bracketed digit or letter range anywhere in the pattern, ignoring
					// case; for example A[1-3]% and x[a-z] match, while A% does not.
					String rangePattern = "^.*\\[(\\d+-\\d+|[A-Z]-[A-Z])].*$";
					Regex rangeRegex = new Regex(rangePattern,RegexOptions.IgnoreCase);
					bool hasRange = rangeRegex.IsMatch(pattern);
					if (Htv.MD(column, "id") || hasRange) {
						supported = false;
					} else {
						if (!(table == null)) {
							SWe columnField = table.g(column, (String)null);
							if (!(columnField == null)) {
								// LIKE on a column whose sf_type is reference is unsupported.
								supported = !"reference".Equals(columnField.HM("sf_type"));
							}
						}
					}
				}

				// For tables where UeP.P holds, only '=' on TableName or RecordTypeId is accepted.
				if (UeP.P(tableName)) {
					if (op.Equals("=")) {
						if (!Htv.MD(column, "TableName") && !Htv.MD(column, "RecordTypeId")) {
							UeP.b(unsupportedCriteria, condition, "300", "You can only filter with TableName.", allowPostFiltering);
							return;
						}
					} else {
						UeP.b(unsupportedCriteria, condition, "300", "Only '=' is supported for this view.", allowPostFiltering);
						return;
					}
				}

                if (!supported)
				{
					builder = new UOf();
				}

				String valueType = "string";
				bool isSubquery = false;
				bool isList = false;
				String value = null;

			// This condition is not written; when its value is an SCa, its text is stored for w()
			// to return.
			if (op.Equals("=") && Htv.MD(column, "FilterScope") && table != null && table.k(column, column) == -1)
			{
				if (condition.k() is SCa) {
					filterScope = ((SCa) condition.k()).x();
				}
			}
			else {
			if (supported) {
				builder.IG("(");
				// Negation is carried into the text only for LIKE (NOT prefix), IN (becomes NOT
				// IN) and the IS forms (swapped).
				if (op.Equals("LIKE") && negate) {
					builder.IG("NOT ");
				}
				if ((op.Equals("IN") || op.Equals("NOT IN")) && negate) {
					op = "NOT IN";
				}
				builder.IG(UNX.h(useDisplayNames, connection, tableName, column));
				if (op.Equals("IS")) {
					if (negate) {
						builder.IG(" != null ");
					} else {
						builder.IG(" = null ");
					}
				} else if (op.Equals("IS NOT")) {
					if (negate) {
						builder.IG(" = null ");
					} else {
						builder.IG(" != null ");
					}
				} else {
					// Function results default to number, except for tolabel; for plain columns
					// the field's int_dstype below overrides the default.
					valueType = isFunction && !Htv.MD(functionName, "tolabel") ? "number" : "string";
					// Comparisons between two columns, or against a value of kind SCK.aR, are
					// rejected with the messages shown.
					if (IsComparisonOperator(op)) {
						if (condition.h() is SmN && condition.k() is SmN) {
							UeP.b(unsupportedCriteria, condition, "300", "Filtering using operators `=, !=, <, >, <=, >=, <>` does not work when both operands are columns.", allowPostFiltering);
							return;
						} else if (condition.k().BW().D() == SCK.aR) {
							UeP.b(unsupportedCriteria, condition, "300", "Filtering using operators `=, !=, <, >, <=, >=, <>` with null is not supported properly in SOQL query.", allowPostFiltering);
							return;
						}
					}

					if (!isFunction) {
						String fieldName = column;
						if (!(resolved == null)) {
							fieldName = resolved.x;
						}
						if (!(table == null)) {
							SWe valueField = table.g(fieldName, (String)null);
							if (!(valueField == null || valueField.n() == null)) {
								String dataType = UNX.J(valueField, "int_dstype");
								if (!(dataType == null)) {
									valueType = dataType.ToLower();
								}
								field = valueField;
							}
						}
						valueType = valueType.ToLower();
						try {
							SNC right = condition.k();
							// A subquery value becomes (SELECT cols FROM table WHERE ...) built
							// from a Ume over the nested query; an '=' against it is turned into
							// IN.
							if (right is SCU) {
								SeW nested = ((SCU) right).D();
								if (nested is SCO) {
									Ume nestedQuery = new Ume(connection, nested, allowPostFiltering);
									String nestedWhere = nestedQuery.h();
									value = "(SELECT " + nestedQuery.l() + " FROM " + UNX.e(useDisplayNames, connection, ((SNX)nested).i());
									if (!(nestedWhere == null || nestedWhere.Equals(""))) {
										value = value + " WHERE " + nestedWhere;
									}
									value = value + ")";
									if (Htv.MD(op, "=")) {
										op = "IN";
									}
									valueType = "string";
									isSubquery = true;
								}
							}
							if (value == null) {
								// datetime is tested before time because datetime also ends with
								// time and would otherwise take the time path.
								if (valueType.EndsWith("datetime") || valueType.EndsWith("date")) {
									value = condition.k().BW().O("", false).Trim();
								} else if (valueType.EndsWith("time")) {
									value = HQv.S(condition.k().BW().x(""), false, true).oa("");
								} else {
									HDY formatter = connection.dH();
									value = condition.k().BW().Q("", formatter.e()).Trim();
									// Doubles are parsed through the connection formatter and
									// reprinted. On a field whose name ends in __c, a result
									// without a dot gets .0, so 5 becomes 5.0.
									if (valueType.EndsWith("double")) {
										double number = (double)formatter.P(value, 8, -1);
										value = Htv.gw(number);
										if (!(field == null) && Htv.Mv(UNX.b(field), field.n()).EndsWith("__c") && !value.Contains(".")) {
											value = value + ".0";
										}
									}
								}
							}
						} catch (Exception ex) {
							throw new HQa("", UHP.h(ex));
						}

						// Builds the IN list. Non-date types give (v1,v2); date types give v1 and
						// v2 expanded into column comparisons without parentheses.
						if ((Htv.MD(op, "IN") || Htv.MD(op, "NOT IN")) && !isSubquery) {
							isList = true;
							bool isDate = valueType.EndsWith("datetime") || valueType.EndsWith("date");
							bool isNotIn = Htv.MD(op, "NOT IN");
							UOf list = new UOf();
							UOf values = new UOf();
							if (!isDate) {
								list.IG("(");
							}
							try {
								if (condition.k() is Smg) {
									Smg items = (Smg) condition.k();
									foreach (SNC item in (items.O())) {
										String itemValue = item.BW().x("");
										if (isDate) {
											AppendDateCondition(values, valueType, itemValue, isNotIn, column);
										} else {
											if (values.e() > 0) {
												values.IG(",");
											}
											// Items whose BW().D() is SCK.hA are written
											// unchanged; the rest go through UeP.Y with the
											// operator.
											if (SCK.hA == item.BW().D()) {
												values.IG(itemValue);
											} else {
												values.IG(UeP.Y(itemValue, condition.A()));
											}
										}
									}
									list.IG(values.ToString());
								}
								else if (condition.k() is SmN) {
									// A column on the right of IN throws HtR, which the catch
									// rethrows as HQa.
									throw new HtR("The right criteria is a general column which does not supported in this version.");
								}
								else {
									String itemValue = condition.k().BW().x("");
									if (isDate) {
										AppendDateCondition(values, valueType, itemValue, isNotIn, column);
										list.IG(values);
									} else {
										if (SCK.hA == ((SCa) condition.k()).BW().D()) {
											list.IG(itemValue);
										} else {
											list.IG(UeP.Y(itemValue, condition.A()));
										}
									}
								}
								if (!isDate) {
									list.IG(")");
								}
								value = list.ToString();
							} catch (Exception ex) {
								throw new HQa("", UHP.h(ex));
							}
						}
					} else {
						// For function columns, the value is formatted with the connection's
						// dH().e() and trimmed.
						try {
							value = condition.k().BW().Q("", connection.dH().e()).Trim();
						} catch (Exception ex) {
							throw new HQa("", UHP.h(ex));
						}
					}
					// On a multipicklist field, IN and '=' become includes, while NOT IN and '!='
					// become excludes.
					if ((op.Equals("IN") || op.Equals("NOT IN") || op.Equals("=") || op.Equals("!=")) && field != null) {
						String salesforceType = field.HM("sf_type");
						if (!Htv.gj(salesforceType) && salesforceType.Equals("multipicklist")) {
							op = (op.Equals("IN") || op.Equals("=")) ? "includes" : "excludes";
						}
					}
					builder.IG(" ").IG(op).IG(" ");
					// Scalar string and id values go through UeP.Y; an empty value becomes ''.
					// List and subquery values already carry their parentheses.
					if (valueType.EndsWith("string") || valueType.EndsWith("id")) {
						if (!(isList || isSubquery)) {
							if (Htv.gj(value)) {
								value = "''";
							} else {
								value = UeP.Y(value, condition.A());
							}
						}
						String originalOp = condition.Q();
						// includes and excludes need a parenthesized value. A value that came from
						// '=' or '!=' has none, so one is added: 'x' becomes ('x').
						if ((op.Equals("includes") || op.Equals("excludes")) && (originalOp.Equals("=") || originalOp.Equals("!="))) {
							value = "(" + value + ")";
						}
						builder.IG(value);
					} else if (valueType.EndsWith("datetime") || valueType.EndsWith("date")) {
						// For date lists, value already holds the expanded comparisons, and
						// builder.A is called from just after the first '(' to the builder's end
						// before value is written.
						if (isList) {
							builder.A(builder.v("(") + 1, builder.e(), "");
						} else {
							// A value that HQv.S cannot parse leaves formatted empty, and the raw
							// value is written.
							String formatted = "";
							try {
								HQv date = HQv.S(value, false, true);
								if (valueType.EndsWith("datetime")) {
									formatted = date.oa("");
								} else if (valueType.EndsWith("date")) {
									formatted = date.oa("yyyy-MM-dd");
								}
							} catch (Exception) {

							}
							if (!formatted.Equals("")) {
								value = formatted;
							}
						}
						builder.IG(value);
					} else if (valueType.EndsWith("boolean")) {
						if (isList) {
							// Boolean columns cannot take IN or NOT IN.
							throw new HQa("SFSQL", "The IN and NOT IN operators are supported with only string and number columns.");
						} else {
							builder.IG(Htv.Mb(value, false) ? "true" : "false");
						}
					} else {
						builder.IG(value);
					}
				}

				// Closes the parenthesis opened before the column, so each leaf is enclosed as
				// (column op value).
				builder.IG(")");
			}
			if (!supported) {
				UeP.b(unsupportedCriteria, condition, "Evaluation", "The specified criteria cannot be supported by SOQL.", allowPostFiltering);
			}
			}
			return;
			}
		}

		/// <summary>
		/// Adds one comparison for a date IN list item. Example: IN with d1, d2 gives col = d1 OR
		/// col = d2, and NOT IN gives col != d1 AND col != d2. Values that do not parse are kept as
		/// given, and a value for which Htv.gj holds adds nothing.
		/// </summary>
		private void AppendDateCondition(UOf builder, String valueType, String value, bool isNotIn, String column) {
			String formatted = "";
			try {
				HQv date = HQv.S(value, false, true);
				if (valueType.EndsWith("datetime")) {
					formatted = date.oa("");
				} else if (valueType.EndsWith("date")) {
					formatted = date.oa("yyyy-MM-dd");
				}
			} catch (HQa) {
			}
			if (!formatted.Equals("")) {
				value = formatted;
			}
			if (!Htv.gj(value)) {
				if (builder.e() > 0)
					builder.IG(isNotIn ? " AND " : " OR ");
				builder.IG(column).IG(isNotIn ? " != " : " = ").IG(value);
			}
		}

		/// <summary>
		/// LIKE, IN and IS are not in this set, so the two-column and SCK.aR checks skip them.
		/// </summary>
		private static bool IsComparisonOperator(String op) {
			bool isComparison = op.Equals("=") || op.Equals("!=") || op.Equals("<>") || op.Equals("<")
					|| op.Equals("<=") || op.Equals(">") || op.Equals(">=");
			return isComparison;
		}

		/// <summary>
		/// Hae.G fills values from the condition with other:internalname. The result is true when
		/// any listed id, or the single WW() value when there is no list, equals the literal below.
		/// </summary>
		private bool IsEmptyIdCriteria(SmH condition) {
			HDe values = new HDe();
			if (Hae.G(condition, new HDe(), values, null, condition.A(), "other:internalname")) {
				if (values.WH() != null && values.WH().By() > 0) {
					foreach (String id in (values.WH())) {
						if ("000000000000000AAA".Equals(id))
							return true;
					}
				} else {
					if ("000000000000000AAA".Equals(values.WW()))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Holds a value only after S() has written a FilterScope condition; otherwise it is null.
		/// </summary>
		public String w() {
			String scope = filterScope;
			return scope;
		}

		/// <summary>
		/// Builds the HAVING text from query.J(), calling O with having true; returns an empty
		/// string when the query or J() is null.
		/// </summary>
		public String b() {
			UOf builder = new UOf();
			String having;
			if (!(query == null || query.J() == null)) {
				O(query.J(), builder, "", true, true);
			}
			having = builder.ToString();
			return having;
		}
	}
}
