/*
 * Translates one parsed SQL statement into SOQL fragments: p gives the WHERE text, J the HAVING
 * text, Q the select list, X the ORDER BY, R the GROUP BY, T the table-to-alias map, and h and o
 * the GetDeleted bounds. Each builder calls Initialize, which for an XRD runs once: it collects
 * the tables, strips join conditions from the WHERE tree and turns each JOIN into a WtY using
 * describe metadata. Parent-to-child joins go into pivotTables, and Q writes them as nested
 * SELECTs. M decides whether an unsupported construct throws or is collected into the list VB
 * returns. Setters should run before the first builder call, because Initialize and Q cache their
 * results.
 */
using System;

namespace rfo200D {
	internal class Wtg : vL {
		/// <summary>
		/// Lenient-mode switch. While false, Reject and the other checks throw gS or DS. While
		/// true, the offending node is recorded in unsupported and translation carries on.
		/// AppendFunction also reads it: for a non-SOQL function it calls K(0) on the buffer
		/// instead of throwing.
		/// </summary>
		public bool M = false;
		/// <summary>
		/// select is set only for XRD statements, and p and J test it for null. Q and R cast
		/// statement to XRD directly, so they expect a select statement.
		/// </summary>
		public Wtg(tL conn, XUv stmt) {
			connection = conn;
			statement = stmt;
			if (stmt is XRD) {
				select = (XRD) stmt;
			}
		}

		/// <summary>
		/// Builds the WHERE text. With parent-to-child joins (childJoinCount &gt; 0), it writes
		/// only what ExtractCriteria picks for the main table and for each join table not in
		/// pivotTables, joined by AND. Child-table criteria are written inside the nested SELECT
		/// that Q builds. Otherwise the whole stripped whereClause is rendered. The result is empty
		/// when select or select.kP() is null.
		/// </summary>
		public string p() {
			Initialize();
			fjL sb = new fjL();
			XAD where = this.whereClause;
			// Only a top-level IN node is checked. If its subquery source passes the kG().h()
			// test, it is rejected with code sql:in; under M it is only recorded and rendering
			// continues.
			if (where is XAR){
				if (((XAR) where).T().kG().h()){
					this.Reject(where, "sql:in", "The where clause cannot support the 'IN' which has the NestedQuery");
				}
			}

			if (select != null && select.kP() != null) {
				if (hasJoins && childJoinCount > 0) {
					WtU tu;
					tu = this.ExtractCriteria(mainTable, this.whereClause);
					if (tu != null) {
						AppendCriteria(tu.V, sb, select, false);
					}
					foreach (XtW ctt in select.Se().s()) {
						string joinTable = ctt.h();
						// pivotTables keys are lowercased table names, hence the ToLower. A child
						// table's criteria belong to its subquery in Q, so they are skipped here.
						if (pivotTables.ContainsKey(joinTable.ToLower())) {
							continue;
						}
						tu = this.ExtractCriteria(joinTable, this.whereClause);
						if (tu != null) {
							if (sb.L() > 0) {
								sb.dV(" AND ");
							}
							AppendCriteria(tu.V, sb, select, false);
						}
					}
				}
				else {
					AppendCriteria(where, sb, select, false);
				}
			}
			string r = sb.ToString();
			return r;
		}

		/// <summary>
		/// Builds the HAVING text from select.T() through AppendCriteria in having mode. In that
		/// mode each comparison goes to AppendHavingCriteria instead of AppendComparison. The
		/// result is empty when there is no XRD or no T() node.
		/// </summary>
		public string J() {
			Initialize();
			fjL sb = new fjL();
			if (select != null && select.T() != null) {
				AppendCriteria(select.T(), sb, select, true, true);
			}
			string r = sb.ToString();
			return r;
		}

		/// <summary>
		/// Builds the select list once and caches it in selectList. Later calls return the cache
		/// even if mapNames, currencyConversion or the other flags have changed since. The result
		/// falls back to "*" when nothing was produced, for instance when kt() returns null.
		/// </summary>
		public string Q() {
			Initialize();
			if(selectList != null) {
				return selectList;
			}
			fjL list = new fjL();
			XUp<XAX> xq = statement.kt();
			XUp<XAq> sd = ((XRD) statement).Sd();
			Xki<XAX> selected = new Xki<XAX>();
			if(xq != null) {
				// Id columns for every table are added only when there is no GROUP BY, more than
				// one table is involved, and no item is an aggregate listed in WAf.v or an XRz.
				// For example, SELECT c.Name, a.Name FROM Contact c JOIN Account a gets an Id item
				// for both tables.
				bool addIds = sd == null || sd.U() == 0;
				ffW<string, string> aliasKeys = new ffW<string, string>();
				foreach(XAX sq in xq.s()) {
					selected.Add(sq);
					string alias = sq.p();
					if(alias != null) {
						aliasKeys.K(alias, alias);
					}
					
					if(sq is XAB) {
						string uc = ((XAX) ((XAB) sq)).v().ToUpper();
						string[] afCrcV = WAf.v;
						foreach (String afCrc in afCrcV) {
							if (afCrc.Equals(uc)) {
								addIds = false;
								break;
							}
						}
					} else if(sq is XRz) {
						addIds = false;
					}
				}
				if(addIds && this.tables.U() > 1) {
					foreach(XRS st in this.tables.s()) {
						selected.Add(new XAp(st, "Id"));
					}
				}
			}

			// The second pass turns each item into text. sqFieldSet deduplicates by lowercased
			// name, or by the vR.C key for aggregates, so a column named twice, or an added Id
			// that was already selected, is written once.
			if(statement is XRD && selected.kd() > 0) {
				Xki<string> qColumns = new Xki<string>();
				fjf sqFieldSet = new fjf();
				int nCount = 1;
				XUp<XAq> sg = ((XRD) statement).Sd();
				jz cb = null;
				// Field metadata is fetched once, for metadataTable when set and otherwise for the
				// main table, and only when a flag needs it. Otherwise cb stays null and is passed
				// to WAg.J as null.
				if(currencyConversion || mapNames || mapSelectNames) {
					cb = vR.Q(connection, metadataTable == null ? mainTable : metadataTable);
				}
				foreach (XAX sq in selected.Y()) {
					if(sq is XAY) {
						continue;
					}
					if(sq is XAB) {
						XAB xab = (XAB) sq;
						String xal = vR.C(xab);
						if (!sqFieldSet.Contains(xal)) {
							J(statement, xab, list, false);
							sqFieldSet.Add(xal);
						}
					} else {
						WtD fToK = new WtD();
						fToK.L = sq.v();
						// Currency wrapping applies only without joins. A column whose metadata
						// has iscurrency true, such as Amount, is written as
						// convertCurrency(Amount).
						if (currencyConversion && cb != null && !hasJoins) {
							XjU column = cb.v(sq.v());
							if (column != null && Dz.lh(column.ky("iscurrency"), false)) {
								fToK.L = "convertCurrency(" + fToK.L + ")";
							}
						}
						if(hasJoins) {
							// With joins, the column is replaced by its resolved relationship
							// path. That path is what deduplication, pivot routing and the output
							// use.
							fToK = this.ResolveColumn(sq);
						}
						String tv = fToK.L.ToLower();
						if (sqFieldSet.Contains(tv) || pseudoColumns.ContainsKey(tv)) {
							continue;
						}
						sqFieldSet.Add(tv);
						if(hasJoins) {
							// A column whose path begins with a child table's lowercased name is
							// held in qColumns. It is later written inside that child's nested
							// SELECT rather than in the top-level list.
							if(childJoinCount > 0 && pivotTables.ContainsKey(GetTablePrefix(fToK.L))) {
								qColumns.Add(fToK.L);
								continue;
							}
						}
						if (list.L() > 0) {
							list.dV(",");
						}
						// When the FROM source passes the kG().h() test and kO() is false,
						// ResolveAlias maps the column to the matching item of the inner select.
						// ResolveAlias throws if nothing matches.
						if(statement.kG() != null && statement.kG().h() && !statement.kO()) {
							fToK.w = this.ResolveAlias(sq);
						}
						string pvtStr = !Dz.CT(fToK.w)? fToK.w : fToK.L;
						// Join paths are written as resolved. Without joins, the name goes through
						// WAg.J with the mapping flag and cb.
						list.dV(hasJoins? pvtStr : WAg.J(mapNames || mapSelectNames, cb, pvtStr));
						// Grouped join queries give each qualified column an alias from
						// GetGroupAlias: p() and v() joined by an underscore when at most 25
						// characters, otherwise GroupField plus nCount. nCount advances when Dz.ly
						// matches groupVl against that fallback name, so a first long name gets
						// GroupField1 and the next GroupField2. VQ uses the same rule, so keep the
						// two in step.
						if(((XRD) statement).Sd() != null && ((XRD) statement).Sd().U() > 0 && !Dz.CT(sq.p()) && hasJoins) {
							String groupVl = GetGroupAlias(sq.p() + "_" + sq.v(), nCount);
							if (Dz.ly(groupVl, "GroupField" + nCount)) {
								nCount++;
							}
							list.dV(" ").dV(groupVl);
						}
					}
				}
				// With one JOIN, W returns the ON operand on the joined side. If that column is
				// not already selected, it is held for the subquery when it belongs to a child
				// table. Otherwise it is written only for a LEFT join whose ON operands' leading
				// name parts match both eColumn.q and eColumn.d.
				XAX aggregationField = W();
				if(aggregationField != null && statement != null && ((XRD) statement).Se() != null && ((XRD) statement).Se().U() > 0) {
					WtD eColumn = this.ResolveColumn(aggregationField);
					if (!sqFieldSet.Contains(eColumn.L.ToLower())) {
						if(childJoinCount > 0 && pivotTables.ContainsKey(GetTablePrefix(eColumn.L))) {
							qColumns.Add(eColumn.L);
						} else {
							XUp<XtW> xdXRU = ((XRD) statement).Se();
							foreach(XtW xeXRTN in xdXRU.s()) {
								XAt xatXRT = (XAt) xeXRTN.A();
								String yStT = xatXRT.Y();
								String dStT = xatXRT.D();
								String leftCriteria = Dz.gD(yStT.ToLower(), false, ".")[0];
								String rightCriteria = Dz.gD(dStT.ToLower(), false, ".")[0];
								if((leftCriteria.Equals(eColumn.q.ToLower()) || rightCriteria.Equals(eColumn.q.ToLower())) && (leftCriteria.Equals(eColumn.d.ToLower()) || rightCriteria.Equals(eColumn.d.ToLower())) && xeXRTN.E() == XDz.LEFT) {
									list.dV(",").dV(eColumn.L);
									break;
								}
							}
						}
					}
				}

				// An empty list here means every item was skipped, for example when only
				// child-table columns were selected, because those wait in qColumns. The throw
				// happens before any subquery is written.
				if (list.L() == 0) {
					throw new gS("InvalidJoin", "You must select at least one column from each of the join tables. No column from " + mainTable + " was selected.");
				}

				// For each child table in pivotTables, a nested ( SELECT cols FROM
				// main.relationship WHERE ... ORDER BY ... ) is appended. It takes the qColumns
				// entries whose lowercased text starts with that table's key. Its WHERE comes from
				// ExtractCriteria and its ORDER BY from BuildOrderBy, both for the same key.
				if (childJoinCount > 0) {
					fLp keys = pivotTables.X();
					while (keys.uq()) {
						string columnToPvt = (string) keys.ua();
						if (qColumns.kd() <= 0) {
							continue;
						}
						if(list.L() > 0) {
							list.dV(",");
						}
						list.dV(" ( SELECT ");
						int j = 0;
						foreach (string selectCol in qColumns.Y()) {
							if(selectCol.ToLower().StartsWith(columnToPvt)) {
								if (j++ > 0) {
									list.dV(", ");
								}
								list.dV(selectCol);
							}
						}
						// When reversed is set, Q(mainTable) swaps in the first join's E table.
						// The relationship name stored in pivotTables follows the dot.
						list.dV(" FROM " + Q(mainTable) + "." + pivotTables.n(columnToPvt));
						WtU tu = this.ExtractCriteria(columnToPvt, this.whereClause);
						fjL subWhere = new fjL();
						if(tu != null) {
							AppendCriteria(tu.V, subWhere, (XRD) statement, false, false);
						}
						String wherePart = subWhere.ToString();
						// AppendComparison and AppendCriteria wrap each criterion in parentheses,
						// so the first and last characters are cut off before WHERE. A subquery
						// WHERE of two characters or fewer is dropped.
						if(wherePart.Length > 2) {
							wherePart = fjR.g(wherePart, 1, wherePart.Length - 1 );
							list.dV(" WHERE " + wherePart);
						}
						String orderByPart = this.BuildOrderBy(columnToPvt);
						if (!orderByPart.Equals("")) {
							list.dV(" ORDER BY " + orderByPart);
						}
						list.dV(" ) ");
					}
				}
				// This test runs after the list is built. A grouped parent-to-child query
				// therefore always ends in InvalidQuery without selectList being cached, and every
				// call rebuilds and throws again.
				if (hasJoins && sg != null && sg.U() > 0) {
					if(childJoinCount > 0) {
						throw new gS("InvalidQuery", "GROUP BY clause cannot be used with parent-to-child relationship (join) queries. Switch the order of tables in your query to use the child-to-parent relationship.");
					}
				}
			}
			if (list.L() == 0) {
				list.dV("*");
			}
			selectList = list.ToString();
			return selectList;
		}

		/// <summary>
		/// Looks up the column among the select items of the FROM source's inner statement,
		/// matching its name against X() or v() of each item, and returns that item's v(). Throws
		/// gS with an empty code when nothing matches.
		/// </summary>
		private string ResolveAlias(XAX sq) {
			XRD from = (XRD) statement.kG().D();
			foreach (XAX sgs in from.kt().s()) {
				String name = sq.v();
				if(Dz.ly(name, sgs.X()) || Dz.ly(name, sgs.v())) {
					return sgs.v();
				}
			}
			throw new gS("", "Column alias could not be resolved.");
		}

		/// <summary>
		/// Returns the ORDER BY text for the main table only. Columns that resolve to a child table
		/// are ordered inside that child's subquery by Q.
		/// </summary>
		public string X() {
			Initialize();
			string r = this.BuildOrderBy(mainTable);
			return r;
		}

		/// <summary>
		/// Start bound of a GetDeleted (XAh) statement; other statements get the field as it
		/// stands, null unless set. The range is parsed when deletedStart is null or empty.
		/// ParseDeletedRange fills both bounds in one pass, so o after h usually reuses the result.
		/// A query with only an upper bound leaves deletedStart unset, so every h call parses
		/// again.
		/// </summary>
		public string h() {
			if(statement is XAh) {
				if (deletedStart == null || deletedStart.Equals("")) {
					Initialize();
					string[] bdates;
					bdates = vR.B(connection, statement.kG(), connection.qj());
					this.ParseDeletedRange(this.whereClause, bdates);
				}
			}
			return deletedStart;
		}

		/// <summary>
		/// Counterpart of h for the end bound, which is filled from &lt; or &lt;= comparisons.
		/// </summary>
		public string o() {
			if (statement is XAh) {
				if (deletedEnd == null || deletedEnd.Equals("")) {
					Initialize();
					string[] bdates;
					bdates = vR.B(connection, statement.kG(), connection.qj());
					this.ParseDeletedRange(this.whereClause, bdates);
				}
			}
			return deletedEnd;
		}

		/// <summary>
		/// Builds the GROUP BY text. Each item of Sd() goes through R(sb, item, checker), which
		/// separates entries with ", ". checkRecord from connection.qk is used there to spot
		/// grouping fields that are also aggregated.
		/// </summary>
		public string R() {
			Initialize();
			fjL sb = new fjL();
			XUp<XAq> fq;
			fq = ((XRD) statement).Sd();

			if (fq != null) {
				LS checkRecord;
				checkRecord = connection.qk(statement);
				for (int i = 0; i < fq.U(); i++) {
					this.R(sb, fq.U(i), checkRecord);
				}
			}
			
			string r = sb.ToString();
			return r;
		}

		/// <summary>
		/// True only for an XRC statement. Initialize still runs first.
		/// </summary>
		public bool B() {
			Initialize();
			bool r;
			if (statement is XRC) {
				r = true;
			} else {
				r = false;
			}
			return r;
		}

		/// <summary>
		/// With exactly one JOIN whose ON node is a comparison, returns the operand on the joined
		/// side. If the left operand's W() text starts with the FROM name, ignoring case, the right
		/// operand is returned; otherwise the left. For example, FROM Contact JOIN Account ON
		/// Contact.AccountId = Account.Id gives Account.Id. Returns null for no join, several joins
		/// or any other ON node.
		/// </summary>
		public XAX W() {
			XAX r = null;
			if (statement is XRD) {
				XUp<XtW> fq = ((XRD) statement).Se();
				if (statement is XRD && fq != null && fq.U() == 1) {
					XtW sf = fq.U(0);
					if (sf.A() == null) {
						this.RemoveJoinCriteria((XAq) statement.kP(), fq);
					}
					if (sf.A() != null && sf.A() is XAt) {
						XAt cr = (XAt) sf.A();
						XAX av = (XAX) cr.X();
						XAX at = (XAX) cr.n();
						string from = statement.I();
						if (av.W().ToLower().StartsWith(from.ToLower())) {
							r = at;
						} else {
							r = av;
						}
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Builds the comma-separated table map in first-seen order, one entry per distinct key.
		/// Each E table becomes its WAg.h name = n(). Each p side becomes name = alias, with the
		/// relationship name J as the name for a parent join. A child join also adds its
		/// relationship name v on its own.
		/// </summary>
		public string T() {
			Initialize();
			Xki<string> order = new Xki<string>();
			ffW<string, string> entries = new ffW<string, string>();
			foreach (WtY y in joins.Y()) {
				string lt = y.p.Q();
				string rt = y.E.Q();
				if (!y.T){
					lt = y.J;
				}
				if (!entries.ContainsKey(rt)) {
					entries.K(rt, WAg.h(mapNames, connection, rt) + "=" + y.E.n());
					order.Add(rt);
				}
				if (lt != null && !entries.ContainsKey(lt)) {
					entries.K(lt, lt + "=" + y.p.n());
					order.Add(lt);
				}
				if (y.T) {
					String filterQuery = y.v;
					if (!entries.ContainsKey(filterQuery)) {
						entries.K(filterQuery, filterQuery);
						order.Add(filterQuery);
					}
				}
			}
			fjL sb = new fjL();
			foreach (String tableName in order.Y()) {
				if(sb.L() > 0) {
					sb.dV(",");
				}
				sb.dV(entries.n(tableName));
			}
			return sb.ToString();
		}

		/// <summary>
		/// s, Vp and VJ report flags that BuildJoins sets: a LEFT child join, a RIGHT child join
		/// and a LEFT parent join.
		/// </summary>
		public bool s() {
			Initialize();
			bool r = hasLeftOuterChild;
			return r;
		}

		public bool Vp() {
			Initialize();
			bool r = hasRightOuterChild;
			return r;
		}

		public bool VJ() {
			Initialize();
			bool r = hasLeftOuterParent;
			return r;
		}

		/// <summary>
		/// Builds a lowercased "key=value;" string that links output names to select items. An
		/// aggregate maps its vR.C key to X(). With joins, a qualified column whose path contains
		/// owner., who. or what. maps the part cut by fjR.X from that segment's index to
		/// alias.column. With GROUP BY and joins, each group alias maps to alias.column. seen,
		/// keyed by W(), stops a column being listed twice.
		/// </summary>
		public string VQ() {
			Initialize();
			int i = 1;
			Xki<string> seen = new Xki<string>();
			XUp<XAX> xq = statement.kt();
			xq = xq == null ? new XUp<XAX>() : xq;
			fjL sb = new fjL();
			
			foreach(XAX sq in xq.s()) {
				if(sq is XAY) {
					continue;
				}
				if(sq is XAB) {
					sb.dV(vR.C((XAB) sq) + "=" + sq.X() + ";");
				}
				if(!seen.Contains(sq.W())) {
					if (hasJoins) {
						if (!Dz.CT(sq.p())) {
							String derivedFrom = this.ResolveColumn(sq).L.ToLower();
							if (derivedFrom.Contains("owner.")) {
								sb.dV(fjR.X(derivedFrom, derivedFrom.IndexOf("owner")) + "=" + sq.Sf().n() + "." + sq.v() + ";");
							}
							else if (derivedFrom.Contains("who.")) {
								sb.dV(fjR.X(derivedFrom, derivedFrom.IndexOf("who")) + "=" + sq.Sf().n() + "." + sq.v() + ";");
							}
							else if (derivedFrom.Contains("what.")){
								sb.dV(fjR.X(derivedFrom, derivedFrom.IndexOf("what")) + "=" + sq.Sf().n() + "." + sq.v() + ";");
							}
							seen.Add(sq.W());
						}
					}
					if (hasGroupBy && hasJoins){
						XUp<XAq> fq = ((XRD) statement).Sd();
						if (fq != null && fq.U() > 0 && !Dz.CT(sq.p())) {
							// Uses the same GetGroupAlias call and counter rule as Q.
							String groupVl = GetGroupAlias(sq.p() + "_" + sq.v(), i);
							sb.dV(groupVl).dV("=").dV(sq.Sf().n()).dV(".").dV(sq.v()).dV(";");
							if (Dz.ly(groupVl, "GroupField" + i)) {
								i++;
							}
							seen.Add(sq.W());
						}
					}
				}
			}
			string r = sb.ToString().ToLower();
			return r;
		}

		public ffW<string, string> VX() {
			ffW<string, string> r = new ffW<string, string>();
			for (int i = 0; i < statement.kt().U(); i++) {
				string att = statement.kt().U(i).v();
				string attLow = att.ToLower();
				string fn, fieldType;
				string[] attP;
				ffW<string, string> groupBy;
				if(attLow.IndexOf("__r.") > 0 && attLow.IndexOf("__r.") + 3 == attLow.IndexOf(".") && attLow.Length > attLow.IndexOf(".")+1) {
					fn = fjR.g(attLow, 0, attLow.IndexOf('.'));
					attLow = fjR.X(attLow, fn.Length + 1);
					fieldType = GetFieldType(i);
					if (!fieldType.Equals("")) {
						groupBy = r;
						String keyVl = fn;
						String groupExp = "<{0}>{1}</{0}>";
						string[] paramsF = {Dz.CP(attLow), fieldType};
						groupBy.K(keyVl, Dz.hX(groupExp, paramsF));
					}
				} else {
					if (att.IndexOf(".") > 0) {
						attP = Dz.gS(att, true, '.');
						if(attP.Length == 2 && !Dz.ly(attP[0], statement.I())) {
							fieldType = GetFieldType(i);
							if (!fieldType.Equals("")) {
								groupBy = r;
								String keyVl = attP[0] + "@evdefen_relation" ;
								String groupExp = "<{0}>{1}</{0}>";
								string[] paramsF = {attP[1], fieldType};
								groupBy.K(keyVl, Dz.hX(groupExp, paramsF));
							}		
						}
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Reads the item's type through SH().Sq().v(""). Any exception gives an empty string,
		/// logged at level 3 when a logger is set, and VX then skips the item.
		/// </summary>
		private string GetFieldType(int ind) {
			string outP = "";
			try {
				outP = statement.kt().U(ind).SH().Sq().v("");
			} catch (System.Exception ex) {
				if (logger != null) {
					logger.af(3, "", ex);
				}
			}
			return outP;
		}

		/// <summary>
		/// Returns the column definitions of an XAv statement. A failure becomes DS with a Create
		/// table prefix, and any other statement gets a new empty list.
		/// </summary>
		public XUp<XAf> Vh() {
			XUp<XAf> jl;
			if (statement is XAv) {
				try {
					XAv bd = (XAv) statement;
					jl = bd.E();
				} catch (System.Exception ex) {
					throw new DS("Create table exception: " + Dz.GY(ex));
				}
			} else {
				jl = new XUp<XAf>();
			}
			return jl;
		}

		/// <summary>
		/// Same pattern as Vh for an XUL statement, with an Alter table prefix on failure.
		/// </summary>
		public XUp<XAf> Vo() {
			XUp<XAf> jl;
			if(statement is XUL) {
				try {
					XUL ftm = (XUL) statement;
					jl = ftm.p().p();
				} catch (System.Exception ex) {
					throw new DS("Alter table exception: " + Dz.GY(ex));
				}
			} else {
				jl = new XUp<XAf>();
			}
			return jl;
		}

		/// <summary>
		/// Returns the target of an XUL statement; any other statement throws DS. The overload
		/// VR(bool) is the mapNames setter.
		/// </summary>
		public XUY VR() {
			XUY tn;
			if (statement is XUL) {
				XUL ftm = (XUL) statement;
				tn = ftm.p().g();
			}
			else {
				throw new DS("Invalid statement type");
			}
			return tn;
		}

		/// <summary>
		/// When reversed is set, the first join's E table name replaces the argument. Only
		/// CreateJoin sets reversed, for a join it returns and BuildJoins then adds, so joins is
		/// not empty here.
		/// </summary>
		public String Q(String tableName) {
			if (reversed) {
				tableName = joins.Vj(0).E.Q();
			}
			return tableName;
		}

		/// <summary>
		/// An absent property yields an empty array, so the lengths compared in ResolveRelationship
		/// are then zero.
		/// </summary>
		private string[] SplitProperty(XjU table, string str) {
			string[] values = new string[0];
			if (WAg.J(table, str) != null) {
				values = Dz.hJ(WAg.J(table, str), false);
			}
			return values;
		}

		/// <summary>
		/// Returns t at once when Dz.CT(rName) holds or t.n() fails Dz.ly against rName. Only a
		/// match descends, into t.X() when t.B() holds, else into t.F().K() when F() is set.
		/// </summary>
		public static XRS A(XRS t, String rName) {
			XRS r;
			if (Dz.CT(rName) || !Dz.ly(t.n(), rName)) {
				r = t;
			}
			else if(t.B()) {
				r = A(t.X(), rName);
			}
			else if(t.F() != null && !Dz.CT(rName)) {
				r = A(t.F().K(), rName);
			}
			else {
				r = t;
			}
			return r;
		}

		/// <summary>
		/// Returns the unsupported list itself, not a copy, so later builder calls keep adding to
		/// what the caller holds.
		/// </summary>
		public Xki<object> VB() {
			Xki<object> uo = unsupported;
			return uo;
		}

		/// <summary>
		/// Builds the WtY for a join from dr (the E side) to sr (the p side), refusing nested-query
		/// sources. The ON operands are ordered so that leftP belongs to dr. When neither operand
		/// names dr, MatchRelationship hangs the join off an earlier join in gq and re-points zt.E
		/// and zt.p. Describe data is fetched again whenever a new table enters su.
		/// ResolveRelationship then fills the relationship fields, and zt.d stays false when none
		/// is found.
		/// </summary>
		private WtY BuildJoin(XRS dr, XRS sr, XAt wr, XDz tr, Xki<WtY> gq) {
			WtY zt = new WtY();
			if (dr.h()) {
				throw new DS("Unsupported join to a nested query " + dr.Q() + ".");
			}
			if (sr.h()) {
				throw new DS("Unsupported join to a nested query " + sr.Q() + ".");
			}
			string lt = dr.Q();
			string rt = sr.Q();
			zt.d = false;
			zt.S = tr;
			zt.E = dr;
			zt.p = sr;
			fLo<string> su = new fLo<string>();
			su.Add(lt);
			su.Add(rt);
			ffW<string, XjU[]> fb = DescribeTables(null, null, su);
			XAX leftP = null, rightP = null;
			if (wr != null) {
				XAX lop = (XAX) wr.X();
				XAX rop = (XAX) wr.n();
				// lop.p() is compared with Equals, so the case must match exactly for these two
				// branches.
				if (lt.Equals(lop.p())) {
					leftP = lop;
					rightP = rop;
				}
				else if(lt.Equals(rop.p())) {
					leftP = rop;
					rightP = lop;
				}
				else {
					XRS table = null;
					if (Dz.ly(sr.Q(), lop.p())) {
						table = rop.Sf();
						leftP = rop;
						rightP = lop;
						zt.E = rop.Sf();
					}
					else {
						table = lop.Sf();
						leftP = lop;
						rightP = rop;
						zt.E = lop.Sf();
					}
					XjU[] cols = null;
					if (fb.ContainsKey(table.Q().ToLower())) {
						cols = fb.n(table.Q().ToLower());
					}
					else {
						if (!su.Contains(table.Q())) {
							su.Add(table.Q());
							fb = DescribeTables(null, null, su);
						}
						cols = fb.n(table.Q().ToLower());
					}
					bool isP = false;
					foreach (WtY fkh in gq.Y()) {
						// Each earlier join is tried first with its E side, then with its p side,
						// as the table owning the ON column; the first hit wins.
						isP = MatchRelationship(cols, table, fkh, zt, sr, true);
						if (!isP) {
							isP = MatchRelationship(cols, table, fkh, zt, sr, false);
						}
						if (isP) {
							dr = zt.E;
							sr = zt.p;
							bool newCol = false;
							if (!fb.ContainsKey(zt.E.Q().ToLower())) {
								su.Add(zt.E.Q());
								newCol = true;
							}
							if (!fb.ContainsKey(zt.p.Q().ToLower())) {
								su.Add(zt.p.Q());
								newCol = true;
							}
							if (newCol) {
								fb = DescribeTables(null, null, su);
							}
							break;
						}
					}
				}
			}
			bool isIOne = false;
			// isIOne is true when sr's table appears in ORDER BY or in the WHERE tree.
			// ResolveRelationship then keeps the join child-to-parent and skips its
			// child-relationship lookups.
			isIOne = this.IsOrderedBy(zt.p.Q());
			if (!isIOne) {
				isIOne = IsReferenced(zt.p.Q(), (XAq) statement.kP());
			}
			if(wr == null || (rightP != null && leftP != null)) {
				ResolveRelationship(zt, fb, leftP, rightP, dr, sr, isIOne, gq);
			}
			return zt;
		}

		/// <summary>
		/// lR picks which side of candidate must be table. The first column of table with a
		/// non-empty relationshipName matching dr's name turns nL into a parent join chained to
		/// candidate through csm, with E = table and p = dr.
		/// </summary>
		private bool MatchRelationship(XjU[] uocs, XRS table, WtY candidate, WtY nL, XRS dr, Boolean lR) {
			bool isOccur = false;
			if (Dz.ly(lR ? candidate.E.Q() : candidate.p.Q(), table.Q())) {
				foreach (XjU uoc in uocs) {
					if (!Dz.CT(uoc.ky("relationshipName")) && Dz.ly(dr.Q(), uoc.ky("relationshipName"))) {
						nL.d = true;
						nL.E = table;
						nL.p = dr;
						nL.csm = candidate;
						isOccur = true;
						break;
					}
				}
			}
			return isOccur;
		}

		/// <summary>
		/// Decides target's relationship from describe data. tableTag and sourceTag are the
		/// lowercased tables of the two ON operands, or of dtre and strk when there are no
		/// operands. The first describe row of each table supplies childtables,
		/// childtableRelatedFields and RelationshipNames, which are read as parallel arrays by
		/// index.
		/// </summary>
		private void ResolveRelationship(WtY target, ffW<string, XjU[]> gm, XAX leftPP, XAX rightPP, XRS dtre, XRS strk, bool isten,  Xki<WtY> to) {
			string tableTag = leftPP != null? leftPP.Sf().Q().ToLower() : dtre.Q().ToLower();
			string sourceTag = rightPP != null? rightPP.Sf().Q().ToLower() : strk.Q().ToLower();
			if (!(gm.ContainsKey(dtre.Q().ToLower()) && gm.ContainsKey(sourceTag) && gm.ContainsKey(tableTag))) {
				fLo<string> bh = new fLo<string>();
				bh.Add(dtre.Q().ToLower());
				bh.Add(sourceTag);
				if (!bh.Contains(tableTag)){
					bh.Add(tableTag);
				}
				gm = DescribeTables(null, null, bh);
			}
			XjU[] tables = gm.n(dtre.Q().ToLower());
			XjU[] sources = gm.n(sourceTag);
			string[] ttcols = SplitProperty(tables[0], "childtables");
			string[] stcols = SplitProperty(sources[0], "childtables");
			string[] ttlkcols = SplitProperty(tables[0], "childtableRelatedFields");
			string[] stlkcols = SplitProperty(sources[0], "childtableRelatedFields");
			string[] rels = SplitProperty(tables[0], "RelationshipNames");
			string[] srels = SplitProperty(sources[0], "RelationshipNames");
			// Mismatched list lengths throw unless M. Under M, target keeps whatever d it already
			// has, so CreateJoin may treat the pair as unrelated.
			if (ttcols.Length != rels.Length || stcols.Length != srels.Length) {
				if (!M) {
					throw new gS("InternalError", "Unable to get the child tables and the relationship necessary to execute a join query.");
				}
			}
			else {
				ffW<string, string> values = new ffW<string, string>();
				ffW<string, string> rValues = new ffW<string, string>();
				for (int j = 0 ; j < ttlkcols.Length; j++) {
					values.K(ttlkcols[j], ttcols[j]);
				}
				for (int j = 0 ; j < stlkcols.Length; j++) {
					rValues.K(stlkcols[j], stcols[j]);
				}
				// The SFRealtionshipType pseudo value comes from the WHERE clause through
				// ExtractPseudoCriteria. ParentToChild there lets the child lookup below replace a
				// parent found by the fallback.
				String rela = pseudoValues.n("SFRealtionshipType");
				String sL = null;
				// Parent lookup. If the source table lists tableTag as a child through the left
				// column, that column's describe row supplies the relationship name J and the
				// namepointing flag r. d is set only for a named relationship that is not
				// namepointing.
				if (leftPP != null) {
					sL = leftPP.v();
					String ori = WAg.h(mapNames, connection, tableTag);
					String des = WAg.h(mapNames, connection, leftPP.p(), sL);
					for(int i = 0; i < stlkcols.Length; i++) {
						if(des.Equals(stlkcols[i]) && Dz.ly(ori, stcols[i])) {
							XjU[] af = gm.n(tableTag);
							foreach (XjU col in af) {
								if(!fjR.K(sL, col.W())) {
									continue;
								}
								target.J = WAg.J(col, "relationshipName");
								target.r = Dz.lh(WAg.J(col, "namepointing"), false);
								target.d = !Dz.CT(target.J) && !target.r;
								target.T = false;
								break;
							}
							break;
						}
					}
					// Child lookup, used when no parent was found and isten is false. If the
					// target table lists sourceTag as a child through the right column and a
					// relationship name exists, target becomes a child join (T true) named by v.
					if (target.J == null && !isten) {
						String rightName = rightPP.v();
						ori = WAg.h(mapNames, connection, sourceTag);
						des = WAg.h(mapNames, connection, rightPP.p(), rightName);
						for (int j = 0; j < ttlkcols.Length; ++j) {
							if(des.Equals(ttlkcols[j]) && Dz.ly(ori, ttcols[j]) && !Dz.CT(rels[j])){
								target.d = true;
								target.v = rels[j];
								target.T = true;
								break;
							}
						}
					}
				}
				// A parent join whose E table is the child side of an earlier named join is
				// chained to it through csm. AppendRelationshipPath needs that link to write the
				// full path.
				if (target.d && !target.T){
					foreach (WtY m in to.Y()) {
						if (!Dz.CT(m.J) && Dz.ly(m.p.Q(), target.E.Q())){
							target.csm = m;
							break;
						}
					}
				}
				// Fallback: the first column of tableTag whose referenceto list includes
				// sourceTag, and which is the left column when one is known, makes a parent join.
				if (target.J == null && target.v == null) {
					XjU[] refFields = gm.n(tableTag);
					foreach (XjU refField in refFields) {
						String reference = WAg.J(refField, "referenceto");
						Xki<string> refToTables = (reference != null) ? Dz.GI(Dz.hJ(reference.ToLower(), true)) : null;
						if ((sL == null || fjR.K(sL, refField.W())) && (refToTables != null && refToTables.Contains(sourceTag))) {
							target.J = WAg.J(refField, "relationshipName");
							target.r = Dz.lh(WAg.J(refField, "namepointing"), false);
							target.d = true;
							target.T = false;
							break;
						}
					}
					// J is cleared and a child relationship is searched in ttcols unless isten
					// forces child-to-parent, or the fallback found a parent and the pseudo value
					// is not ParentToChild. For example, with SFRealtionshipType ParentToChild,
					// the join becomes a child join when ttcols lists sourceTag with a non-blank
					// relationship name.
					if (!(isten || (target.J != null && (rela == null || !fjR.K(rela, "ParentToChild"))))){
						target.J = null;
						for (int j = 0 ; j < ttcols.Length ; j++) {
							String col = ttcols[j].Trim();
							if (fjR.K(col, sourceTag) && !rels[j].Trim().Equals("")) {
								target.v = rels[j].Trim();
								target.d = true;
								target.T = true;
								break;
							}
						}
					}
				}
			}
		}

		private WtD ResolveColumn(XAX sch) {
			WtD rs = ResolveColumn(sch, false);
			return rs;
		}

		/// <summary>
		/// Resolves a column into a WtD. d is its qualifier or the main table, a is the mapped
		/// column name, L is the text to write, and q is the table it is written against, empty
		/// unless a join matches. L starts as d.a. A join whose E alias matches sets L to parent
		/// name.column and q to that table. A match on the p alias uses AppendRelationshipPath.
		/// Later joins override earlier matches.
		/// </summary>
		private WtD ResolveColumn(XAX sch, bool preferAlias) {
			WtD rs = new WtD();
			rs.d = sch.p();
			string sName = statement.kw(mainTable) != null? statement.kw(mainTable).n() : "";
			if(rs.d == null) {
				rs.d = mainTable;
			}
			jz fs = null;
			if(mapNames) {
				String ntag = rs.d;
				if(statement != null && statement.kw(ntag) != null) {
					ntag = statement.Q(ntag);
				}
				fs = vR.Q(connection, ntag);
			}
			rs.a = WAg.J(mapNames, fs, sch.v());
			rs.q = "";
			rs.L = rs.d + "." + rs.a;
			if(sch.Sf() != null) {
				sName = sch.Sf().n();
			}
			String vStr = sch.v();
			String vv = vStr;
			if(joins.kd() > 0) {
				vv = WAg.J(mapNames, fs, vStr);
			}
			foreach(WtY y in joins.Y()) {
				if (fjR.K(sName, y.E.n())) {
					rs.L = WAg.h(mapNames, connection, this.GetParentName(y, mainTable)) + "." + vv;
					rs.q = WAg.h(mapNames, connection, y.E.Q());
				}
				if (fjR.K(sName, y.p.n())) {
					fjL t = new fjL();
					this.AppendRelationshipPath(y, vStr, rs, t);
					rs.L = t.ToString();
				}
			}
			return rs;
		}

		/// <summary>
		/// Writes a relationship path, recursing first through csm so the outermost join comes
		/// first; inner calls pass a null column. A child join without a chain writes the child
		/// table then .column. Otherwise the first link writes the parent name from GetParentName,
		/// and every link adds .J, with .column only from the outermost call. Each link also sets
		/// q, and every name passes through WAg.h.
		/// </summary>
		private void AppendRelationshipPath(WtY js, string vStr, WtD rs, fjL sb) {
			if (js.csm != null) {
				this.AppendRelationshipPath(js.csm, null, rs, sb);
			}
			if (js.T && js.csm == null) {
				if (sb.L() == 0) {
					rs.q = js.p.Q();
				}
				sb.dV(js.p.Q()).dV(vStr != null? "." + WAg.h(mapNames, connection, js.p.Q(), vStr) : "");
			}
			else {
				// A namepointing relationship (r) allows only the columns that
				// CheckPolymorphicColumn lists.
				if(js.r && vStr != null) {
					CheckPolymorphicColumn(vStr, js.J, mainTable);
				}
				if (js.csm == null) {
					sb.dV(WAg.h(mapNames, connection, this.GetParentName(js, js.E.Q())));
					rs.q = js.E.Q();
				}
				sb.dV(js.J != null ? "." + js.J : "").dV(vStr != null ? "." + WAg.h(mapNames, connection, js.p.Q(), vStr) : "");
			}
		}

		/// <summary>
		/// Compares the lowercased name with a fixed list. For example, Email passes, while
		/// BillingCity throws DS naming the relationship and the table.
		/// </summary>
		private void CheckPolymorphicColumn(String colName, String relationN, String tableN) {
			colName = colName.ToLower();
			bool sf = colName.Equals("alias") || colName.Equals("email") || colName.Equals("firstname") || colName.Equals("isactive") || colName.Equals("lastname") || colName.Equals("lastreferencedate")
				|| colName.Equals("lastvieweddate") || colName.Equals("name") || colName.Equals("nameoralias") || colName.Equals("phone") || colName.Equals("profileid") || colName.Equals("recordtypeid")
				|| colName.Equals("title") || colName.Equals("type") || colName.Equals("userroleid") || colName.Equals("username") || colName.Equals("id");
			if (!sf) {
				throw new DS("The column " + colName + " is not available for the relationship " + relationN + " on table " + tableN + ".");
			}
		}

		/// <summary>
		/// Starts from E's table. When tName differs from it by fjR.K, the path goes through the
		/// relationship name J of the first join whose p table equals it, ignoring case.
		/// </summary>
		private string GetParentName(WtY junction, String tName) {
			String pn = junction.E.Q();
			if (!fjR.K(tName, pn)) {
				foreach(WtY other in joins.Y()) {
					if (other.p.Q().ToLower().Equals(pn.ToLower()) && other.J != null) {
						pn = other.J;
						break;
					}
				}
			}
			return pn;
		}

		/// <summary>
		/// Turns each JOIN clause, in order, into a WtY; CreateJoin sees the joins built so far,
		/// which later clauses may chain to. A null result puts the clause in unsupported. A child
		/// join raises childJoinCount, sets the outer flags and registers its lowercased mapped
		/// table against relationship name v in pivotTables. A parent join only records a LEFT
		/// flag.
		/// </summary>
		private void BuildJoins(XRD gr) {
			XRS ar = A(gr.kG(), null);
			XUp<XtW> fq = gr.Se();
			for (int i = 0; i < fq.U(); i++) {
				XDz uqf = fq.U(i).E();
				WtY evt = CreateJoin(ar, fq.U(i), joins, fq.U(), fq.U(i).A());
				if (evt == null) {
					unsupported.Add(fq.U(i));
				}
				else {
					if (evt.T) {
						if (uqf == XDz.LEFT) {
							hasLeftOuterChild = true;
						}
						if (uqf == XDz.RIGHT) {
							hasRightOuterChild = true;
						}
						childJoinCount++;
						pivotTables.K(WAg.h(mapNames, connection, evt.p.Q()).ToLower(), evt.v);
					}
					else {
						if(uqf == XDz.LEFT) {
							hasLeftOuterParent = true;
						}
					}
					joins.Add(evt);
				}
			}
		}

		/// <summary>
		/// Picks the table to join and calls BuildJoin. The ON node must be one comparison. Under
		/// M, an AND node is split: its left side is tried first and the unused side is added to
		/// unsupported; any other compound gives null. fk is the alias of the operand not on rgo's
		/// table, or, when both are foreign, the one not already joined under rgo. When no
		/// relationship exists and this is the only clause, a LEFT join is retried reversed.
		/// </summary>
		private WtY CreateJoin(XRS rgo, XtW cct, Xki<WtY> way, int yR, XAq fd) {
			XDz fr = cct.E();
			XAt ta = null;
			if (fd != null) {
				if(fd is XAt) {
					ta = ((XAt) fd);
				} else {
					if (!M) {
						throw new gS("InvalidJoin", "Only one criteria may be specified for a join condition.");
					}
					if(fd is XAU && ((XAU) fd).K() == XtA.AND) {
						WtY ut;
						ut = CreateJoin(rgo, cct, way, yR, ((XAU) fd).v());
						if (ut != null) {
							if (!unsupported.Contains(((XAU) fd).J())) {
								unsupported.Add(((XAU) fd).J());
							}
							return ut;
						}
						else {
							if (!unsupported.Contains(((XAU) fd).v())) {
								unsupported.Add(((XAU) fd).v());
							}
							return CreateJoin(rgo, cct, way, yR, ((XAU) fd).J());
						}
					}
					unsupported.Add(fd);
					return null;
				}
			}
			XRS gr = null;
			String fk = null;
			if (ta == null) {
				gr = A(cct.K(), null);
			} else {
				String rk = null;
				String lk = null;
				if(!(ta.X() is XAX) || !(ta.n() is XAX)) {
					return null;
				}
				XAX lop = (XAX) ta.X();
				XAX rop = (XAX) ta.n();
				if(!Dz.ly(rop.p(), rgo.Q())) {
					rk = rop.Sf().n();
				}
				if(!Dz.ly(lop.p(), rgo.Q())) {
					lk = lop.Sf().n();
				}
				// When both operands are on rgo's table, the right operand's alias is used.
				if (rk == null && lk == null) {
					rk = rop.Sf().n();
				}
				if (!Dz.CT(rk) && !Dz.CT(lk)) {
					foreach (WtY existing in joins.Y()) {
						if (existing.p.n().Equals(lk) && existing.E.n().Equals(rgo.n())) {
							fk = rk;
							break;
						}
						if (existing.p.n().Equals(rk) && existing.E.n().Equals(rgo.n())) {
							fk = lk;
							break;
						}
					}
					if (fk == null) {
						fk = rk;
					}
				} else {
					if (Dz.CT(rk)) {
						fk = lk;
					}
					else {
						fk = rk;
					}
				}
				gr = A(rgo, fk);
			}
			WtY jrt;
			if (fr == XDz.FULL) {
				if (!M) {
					throw new gS(
							"InvalidJoin", "Salesforce does not support FULL joins. There is no valid relationship from table " + rgo.Q() + " to " + gr.Q() + " for the join condition specified in the query.");
				}
				jrt = null;
			}
			else {
				if(gr == null) {
					if (!M) {
						throw new gS(
								"InvalidJoin", "Attempted to join to table " + A(cct.K(), null) + " with ON condition referencing a table not recognized at this point [" + fk + "].");
					}
					jrt = null;
				}
				else {
					jrt = this.BuildJoin(rgo, gr, ta, fr, way);
					if (!jrt.d) {
						if(yR == 1 && fr == XDz.LEFT) {
							jrt = this.BuildJoin(gr, rgo, ta, fr, way);
						}
						if (!jrt.d) {
							if (!M) {
								throw new gS(
										"InvalidJoin",
										"Salesforce allows you to join based on a relationship between tables. There is no valid relationship from table " + rgo.Q() + " to " + gr.Q()
												+ " for the join condition specified in the query.");
							}
							jrt = null;
						}
						else {
							reversed = true;
						}
					}
				}
			}
			return jrt;
		}

		/// <summary>
		/// Runs once per XRD, guarded by initialized. Pseudo criteria fill pseudoValues before
		/// BuildJoins, whose relationship step reads them. tables is collected before
		/// RemoveJoinCriteria, which passes it to IsJoinCondition. An XAh statement is set up again
		/// on every call, with its WHERE kept as it is.
		/// </summary>
		private void Initialize() {
			if(statement is XRD) {
				if (!initialized) {
				XRD gr = (XRD) statement;
				this.whereClause = ExtractPseudoCriteria((XAq) gr.kP());
				mainTable = statement.I();
				this.tables = CollectTables(statement);
				if(gr.Se() != null && gr.Se().U() > 0) {
					hasJoins = true;
					XAD wh = gr.kP();
					this.whereClause = RemoveJoinCriteria((XAq) wh, gr.Se());
					BuildJoins((XRD) statement);
				}
				if (gr != null && gr.Sd() != null && gr.Sd().U() > 0) {
					hasGroupBy = true;
				}
				initialized = true;
				}
			}
			else if(statement is XAh) {
				mainTable = statement.I();
				this.whereClause = statement.kP();
			}
		}

		/// <summary>
		/// Collects the FROM table first, then each JOIN clause's table; Q adds Id columns only
		/// when more than one is present.
		/// </summary>
		private XUp<XRS> CollectTables(XUv wdw) {
			XUp<XRS> rs = new XUp<XRS>();
			if(wdw.kG() != null) {
				rs.Add(A(wdw.kG(), null));
			}
			if(wdw is XRD) {
				XRD gr = (XRD) wdw;
				XUp<XtW> fq = gr.Se();
				foreach (XtW cct in fq.s()) {
					XRS ar = A(cct.K(), null);
					if(ar != null) {
						rs.Add(ar);
					}
				}
			}
			return rs;
		}

		/// <summary>
		/// True when an ORDER BY function argument or column qualifier names the table; always
		/// false without joins.
		/// </summary>
		private bool IsOrderedBy(String table) {
			bool isContained = false;
			if(statement == null || !hasJoins) {
				return isContained;
			}
			XRD cg = (XRD) statement;
			if (cg.Sx() != null) {
				XUp<Xtp> pa = cg.Sx();
				foreach (Xtp ss in pa.s()) {
					XAX co = (XAX) ss.A();
					if(co is XAB) {
						isContained = ReferencesTable((XAB) co, table);
					}
					else if(co is XAp) {
						isContained = Dz.ly(co.p(), table);
					}
					if (isContained) {
						break;
					}
				}
			}
			return isContained;
		}

		/// <summary>
		/// Each ORDER BY item goes through E for table uc. NULLS FIRST or LAST is added only when
		/// the buffer length shows that E wrote the item, so a skipped item leaves no stray NULLS.
		/// </summary>
		private string BuildOrderBy(string uc) {
			fjL wqf = new fjL();
			if(statement != null) {
				XRD cg = (XRD) statement;
				if (cg.Sx() != null) {
					XUp<Xtp> pa = cg.Sx();
					foreach (Xtp ss in pa.s()) {
						XAX co = (XAX) ss.A();
						int lengthBefore = wqf.L();
						E(ss, wqf, uc);
						if (ss.h() && wqf.L() > lengthBefore) {
							wqf.dV(" NULLS " + (ss.X() ? "FIRST" : "LAST"));
						}
					}
				}
			}
			return wqf.ToString();
		}

		/// <summary>
		/// Writes one ORDER BY item. A function is rendered by AppendFunction after ",", with only
		/// DESC marked. A column is dropped when schema marks it unsortable, or, with joins, when
		/// its resolved q is not tableName; this splits main from subquery ordering. An address
		/// compound field throws, or under M is dropped. Kept columns get ", " and an explicit ASC
		/// or DESC.
		/// </summary>
		public void E(Xtp e, fjL tj, String tableName) {
			XAX s1 = (XAX) e.A();
			if (s1 is XAB) {
				fjL ij1 = new fjL();
				this.AppendFunction(ij1, (XAB) s1);
				if (tj.L() > 0) {
					tj.dV(",");
				}
				tj.dV(ij1.ToString());
				if(e.Y() == XUS.DESC) {
					tj.dV(" DESC");
				}
			}
			else {
				String kg = s1.v();
				if (schema != null) {
					if (!Dz.lh(schema.ad(kg, "sortable"), true)) {
						return;
					}
				}
				if(hasJoins) {
					WtD rs = this.ResolveColumn(s1);
					if (rs.q.ToLower().Equals(tableName.ToLower())) {
						kg = rs.L;
					}
					else {
						kg = "";
					}
				}
				
				if (!kg.Equals("")) {
					if(checkCompoundFields && schema != null) {
						XjU[] cols = schema.F();
						foreach (XjU uoc in cols) {
							if (Dz.ly(uoc.W(), kg)) {
								if ("true".Equals(uoc.ky("isaddresscompoundfield"))) {
									if (!M) {
										throw new gS("500", "Field '{0}' can not be ordered in a query call.", kg);
									}
									return;
								}
								break;
							}
						}
					}
					if (tj.L() > 0) {
						tj.dV(", ");
					}
					tj.dV(WAg.h(mapNames, connection, tableName, kg));
					tj.dV(" " + ((e.Y() == XUS.ASC) ? "ASC" : "DESC"));
				}
			}
		}

		/// <summary>
		/// Writes one GROUP BY item. A column that schema marks not groupable or address compound
		/// throws, or under M is dropped. It is also rejected when an aggregate that checker
		/// reports by Hw() and HN() takes it as its first argument. A checker error is logged and
		/// that select item passed over. A function passes only if its uppercased name is in
		/// WAf.crc.
		/// </summary>
		public void R(fjL ig15, XAq gto_c, LS checker) {
			if (gto_c is XAp) {
				XAp col = (XAp) gto_c;
				String coln = col.v();
				if (schema != null) {
					XjU[] cols = schema.F();
					foreach (XjU uoc in cols) {
						if (Dz.ly(uoc.W(), coln)) {
							if ("false".Equals(uoc.ky("isgroupable")) || "true".Equals(uoc.ky("isaddresscompoundfield"))) {
								if (!M) {
									throw new gS("500", "Field '{0}' can not be grouped in a query call.", coln);
								}
								return;
							}
							break;
						}
					}
				}
				foreach(XAX aoXRX in statement.kt().s()) {
					if (aoXRX is XAB) {
						if (checker != null) {
							XUp<XAq> ff = ((XAB) aoXRX).E();
							String xt = ((XAp) gto_c).W();
							Yj gs;
							try {
								gs = checker.Hw((XAB) aoXRX);
							} catch (System.Exception ex) {
								if (logger != null) {
									logger.af(3, "300", ex);
								}
								continue;
							}
							if (gs.Hw() && gs.HN() && ff.U() > 0) {
								if (ff.U(0) is XAp && Dz.ly(xt, ((XAp) ff.U(0)).W())) {
									this.Reject(aoXRX, "300", Dz.hS("Grouped field '{0}' should not be aggregated.", xt));
									return;
								}
							}
						}
					}
				}
				if (hasJoins) {
					coln = this.ResolveColumn((XAX) col).L;
				}
				else {
					coln = col.v();
				}
				
				ig15.dV(ig15.L() == 0? "" : ", ").dV(WAg.h(mapNames, connection, mainTable, coln));
			}
			else {
				if (gto_c is XAB) {
					bool cr = false;
					string ft = ((XAB) gto_c).W().ToUpper();
					foreach (String afCrc in WAf.crc) {
						if (afCrc.Equals(ft)) {
							cr = true;
							break;
						}
					}
					if (!cr) {
						if (!M) {
							throw WSj.X("500", "Only date aggregate functions are allowed as grouping expressions.");
						}
					}
					else {
						fjL pw = new fjL();
						this.AppendFunction(pw, (XAB) gto_c);
						ig15.dV(ig15.L() == 0? "" : ", ").dV(pw.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Writes one aggregate as NAME(args) followed by the vR.C(sm) alias, the key Q
		/// deduplicates on. Unless aggreZero, COUNT is rewritten. COUNT() and COUNT of an XRz or
		/// XRh become COUNT(Id). COUNT(DISTINCT x) becomes COUNT_DISTINCT(x), or of Id when
		/// DISTINCT has no argument. Any other function inside COUNT throws. The rewrite changes
		/// sm's argument list in place, so it stays on the parsed statement.
		/// </summary>
		public void J(XUv gr, XAB sm, fjL sb, bool aggreZero) {
			int start = sb.L();
			if (sb.L() > 0) {
				sb.dV(",");
			}
			string xt = ((XAX) sm).v();
			if ("COUNT".Equals(xt.ToUpper())) {
				if (sm.E().U() == 0 ) {
					if (!aggreZero) {
						sm.E().Add(new XAp(gr.kG(), "Id"));
					}
				} else if(sm.E().U() == 1) {
					XAq collectOfP = sm.E().U(0);
					if (collectOfP is XRz || collectOfP is XRh) {
						if (!aggreZero) {
							sm.E().Clear();
							sm.E().Add(new XAp(gr.kG(), "Id"));
						}
					}
					else if(collectOfP is XAB) {
						XAB tre = (XAB) collectOfP;
						if ("DISTINCT".Equals(((XAX) tre).v().ToUpper())) {
							if (!aggreZero) {
								xt = "COUNT_DISTINCT";
								sm.E().Clear();
								if(tre.E().U() > 0) {
									XAq enp = tre.E().U(0);
									sm.E().Add(enp);
								} else {
									sm.E().Add(new XAp(gr.kG(), "Id"));
								}
							}
						}
						else {
							throw new gS("Distinct", ((XAX) tre).v() + " cannot be used with COUNT, only DISTINCT is allowed.");
						}
					}
				}
			}
			bool qwe = true;
			XUp<XAq> qi = sm.E();
			jz ba = null;
			if (mapNames) {
				ba = vR.Q(connection, mainTable);
			}
			// Arguments must be columns, except DISTINCT inside COUNT, and DISTINCT is refused
			// with any other function.
			foreach(XAq sg1 in qi.s()) {
				if (!(sg1 is XAX) && !(((XAX) sm).v().ToUpper().Equals("COUNT") && sg1 is XAB
					 && ((XAX) (XAB) sg1).v().ToUpper().Equals("DISTINCT"))) {
					throw new DS("Only column names may be specified as inputs for server side formulas.");
				}
				XAX rr = (XAX) sg1;
				if (sg1 is XAB && ((XAX) (XAB) sg1).v().ToUpper().Equals("DISTINCT")){
					if (!(xt.ToUpper().Equals("COUNT") || xt.ToUpper().Equals("COUNT_DISTINCT"))){
						throw new gS("Distinct", xt + " cannot be used with DISTINCT.");
					}
				}
				if (rr is XAB) {
					// A nested function is written through AppendFunction, after the opening
					// "NAME(" or the separator; a rejected one drops this aggregate.
					fjL nested = new fjL();
					AppendFunction(nested, (XAB) rr);
					if (nested.L() == 0) {
						sb.K(start);
						return;
					}
					sb.dV(!qwe ? "," : (fjR.K(xt, "MINDATE") ? "MIN" : xt) + "(");
					sb.dV(nested.ToString());
					qwe = false;
				}
				else{
					String column = rr.v();
					if (hasJoins) {
						WtD rs = this.ResolveColumn(rr);
						// With parent-to-child joins, any column aggregate throws DS once the
						// column has been resolved, whatever table it belongs to.
						if (childJoinCount > 0) {
							throw new DS("Aggregations on the Child table in Parent to Child queries are not supported by Salesforce.");
						}
						column = rs.L;
					}
					if (!qwe) {
						sb.dV(",");
					}
					else {
						// When fjR.K matches MINDATE, MIN( is written instead of the function
						// name.
						if (fjR.K(xt, "MINDATE")) {
							sb.dV("MIN(");
						}
						else {
							sb.dV(xt + "(");
						}
						qwe = false;
					}
					sb.dV(WAg.J(mapNames, ba, column));
				}
			}
			sb.dV(") ");
			sb.dV(vR.C(sm));
		}

		/// <summary>
		/// Searches the WHERE tree depth-first through both sides of each XAU for a comparison
		/// where either operand is a column qualified by the table or a function referring to it.
		/// </summary>
		private bool IsReferenced(String table, XAq y) {
			bool isIOne = false;
			if (y is XAU) {
				isIOne = IsReferenced(table, ((XAU) y).v());
				if(!isIOne) {
					isIOne = IsReferenced(table, ((XAU) y).J());
				}
			} else {
				if (y is XAt) {
					XAt z = (XAt) y;
					if (z.X() is XAB) {
						isIOne = ReferencesTable((XAB) z.X(), table);
					}
					else if(z.X() is XAp) {
						isIOne = Dz.ly(table, ((XAp) z.X()).p());
					}
					if (!isIOne) {
						if (z.n() is XAB) {
							isIOne = ReferencesTable((XAB) z.n(), table);
						}
						else if(z.n() is XAp) {
							isIOne = Dz.ly(table, ((XAp) z.n()).p());
						}
					}
				}
			}
			return isIOne;
		}

		/// <summary>
		/// Returns, wrapped in a WtU, the comparisons IsForeignCriteria accepts for table. Every
		/// non-null result has q set to table, so for AND only nulls matter: two kept sides make an
		/// AND, one is returned alone, none gives null. OR keeps both sides or neither, and keeping
		/// only one throws InvalidJoinCriteria.
		/// </summary>
		private WtU ExtractCriteria(string table, XAq yo) {
			if (yo == null) {
				return null;
			}
			WtU sa = new WtU();
			sa.q = table;
			if(yo is XAU) {
				XAU complex = (XAU) yo;
				WtU left = this.ExtractCriteria(table, complex.v());
				WtU right = this.ExtractCriteria(table, complex.J());
				if(complex.K() == XtA.AND) {
					if(left == null || !left.q.Equals(table)) {
						if(right != null && right.q.Equals(table)) {
							sa = right;
						} else {
							return null;
						}
					} else {
						if(right == null || !right.q.Equals(table)) {
							sa = left;
						} else {
							sa.V = new XAU(left.V, XtA.AND, right.V);
						}
					}
				}
				else if(complex.K() == XtA.OR) {
					if(left == null && right == null) {
						return null;
					} else if(left == null || right == null) {
						throw new gS("InvalidJoinCriteria", "You cannot use the OR operator between conditions of two different tables.");
					} else {
						sa.V = new XAU(left.V, XtA.OR, right.V);
					}
				}
			} else {
				XAt comparison = (XAt) yo;
				if(this.IsForeignCriteria(table, comparison)) {
					sa.V = comparison;
				} else {
					return null;
				}
				
			}
			return sa;
		}

		/// <summary>
		/// Removes from an AND chain each comparison that IsJoinCondition flags, then folds the
		/// rest. For example, A.x = B.y AND A.z &gt; 5 becomes A.z &gt; 5, and a tree made only of
		/// join conditions becomes null. OR subtrees and XAS nodes are kept whole.
		/// </summary>
		private XAD RemoveJoinCriteria(XAq wh, XUp<XtW> fq) {
			if(wh == null) {
				return null;
			}
			if(wh is XAU) {
				XAU complex = (XAU) wh;
				if(complex.K() == XtA.AND) {
					XAD lp = RemoveJoinCriteria(complex.v(), fq);
					XAD rp = RemoveJoinCriteria(complex.J(), fq);
					if(lp == null) {
						return rp;
					} else {
						if(rp == null) {
							return lp;
						} else {
							return new XAU(lp, XtA.AND, rp);
						}
					}
				}
				else {
					return (XAD) wh;
				}
			}
			else if(wh is XAS) {
				return (XAD) wh;
			}
			else {
				XAt cr = (XAt) wh;
				if(this.IsJoinCondition(cr, this.tables, fq)) {
					return null;
				} else {
					return cr;
				}
			}
		}

		/// <summary>
		/// Folds AND chains like RemoveJoinCriteria. A comparison whose lowercased left column is
		/// in pseudoColumns is removed and stored in pseudoValues, keyed by the name as written,
		/// with the right value's text. Errors become DS.
		/// </summary>
		private XAD ExtractPseudoCriteria(XAq wh) {
			if (wh == null) {
				return null;
			}
			if (wh is XAU) {
				XAU complex = (XAU) wh;
				if (complex.K() == XtA.AND) {
					XAD l = ExtractPseudoCriteria(complex.v());
					XAD r = ExtractPseudoCriteria(complex.J());
					if (l == null) {
						return r;
					}
					else {
						if (r == null) {
							return l;
						}
						else {
							return new XAU(l, XtA.AND, r);
						}
					}
				}
				else {
					return (XAD) wh;
				}
			}
			else if (wh is XAS) {
				return (XAD) wh;
			}
			else {
				try {
					XAt cr = (XAt) wh;
					XAX lp = (XAX) cr.X();
					string lpV = lp.v();
					string rpV = cr.n().Sq().v(null);
					if (pseudoColumns.ContainsKey(lpV.ToLower())) {
						pseudoValues.K(lpV, rpV);
						return null;
					}
					return cr;
				} catch (System.Exception ex) {
					throw new DS(fBe.v(ex));
				}
			}
		}

		/// <summary>
		/// A column operand counts when its resolved q fails Dz.ly against table. A function counts
		/// when any of its column arguments does, and a function AppendFunction cannot render is
		/// rejected.
		/// </summary>
		private bool IsForeignCriteria(String table, XAt y) {
			bool isIOne = false;
			if (y.X() is XAp) {
				XAp sg1V = (XAp) y.X();
				WtD rs = this.ResolveColumn(sg1V);
				if (!Dz.ly(rs.q, table)) {
					isIOne = true;
				}
			}
			else if(y.X() is XAB) {
				fjL ij2 = new fjL();
				XAB xvo = (XAB) y.X();
				this.AppendFunction(ij2, xvo);
				if (ij2.L() == 0) {
					this.Reject(y, "Evaluation", "The specified criteria cannot be supported by SOQL.");
				}
				else {
					foreach (XAq colExp in xvo.E().s()) {
						if (colExp is XAp) {
							WtD rs = this.ResolveColumn((XAp) colExp);
							if (!Dz.ly(rs.q, table)) {
								isIOne = true;
							}
						}
					}
				}
			}
			return isIOne;
		}

		/// <summary>
		/// Flags only an EQ comparison between two columns with yo.L() false, where both tables
		/// describe to non-null results and one of them is the table of some JOIN clause. Any
		/// exception, including its own nested-query DS, is rethrown as DS.
		/// </summary>
		private bool IsJoinCondition(XAt yo, XUp<XRS> to, XUp<XtW> uo) {
			bool boolean1 = false;
			if (yo.m() == XDe.EQ) {
				XAq fro = yo.X();
				XAq toUp = yo.n();
				if(fro is XAp && toUp is XAp) {
					if (!yo.L()) {
						try {
							XjU[] sMetaLeftSide = null;
							XjU[] sMetaRightSide = null;
							XRS leftTable = ((XAp) fro).Sf();
							XRS rightTable = ((XAp) toUp).Sf();
							String leftColumn = ((XAp) fro).v();
							String rightColumn = ((XAp) toUp).v();
							if (leftTable != null && leftTable.h()) {
								throw new DS("Unsupported join to a nested query " + leftTable.Q() + ".");
							}
							if (rightTable != null && rightTable.h()) {
								throw new DS("Unsupported join to a nested query " + rightTable.Q() + ".");
							}
							if(leftTable != null) {
								sMetaLeftSide = DescribeTable(null, null, leftTable.Q());
							}
							if(rightTable != null) {
								sMetaRightSide = DescribeTable(null, null, rightTable.Q());
							}
							if (sMetaLeftSide != null && sMetaRightSide != null) {
								foreach (XtW ctt in uo.s()) {
									if (leftTable.Q().Equals(ctt.h()) || rightTable.Q().Equals(ctt.h())) {
										boolean1 = true;
									}
								}
							}
						} catch (System.Exception ex) {
							throw new DS(fBe.v(ex));
						}
					}
				}
			}
			return boolean1;
		}

		private void AppendCriteria(XAD com, fjL sb, XRD fg54, bool negate) {
			AppendCriteria(com, sb, fg54, negate, false);
		}

		/// <summary>
		/// Renders a criteria tree. Each AND or OR child goes to its own buffer; the operator is
		/// written only when both buffers hold text, and the pair is parenthesised when either
		/// does. An OR with an empty side is dropped whole, so a = 1 OR a skipped filter gives
		/// nothing. Once skippedFilter is set, every later OR is dropped. XAS renders its child
		/// with negate true, and compound children always get negate false.
		/// </summary>
		private void AppendCriteria(XAD com, fjL sb, XRD fg54, bool negate, bool having) {
			if (com == null) {
				return;
			}
			if (com is XAU) {
				XAU complex = (XAU) com;
				fjL add = new fjL();
				fjL fj1 = new fjL();
				fjL fj2 = new fjL();
				AppendCriteria((XAD) complex.v(), fj1, fg54, false, having);
				AppendCriteria((XAD) complex.J(), fj2, fg54, false, having);
				String oriStr = "";
				if (complex.K() == XtA.AND) {
					oriStr = "AND";
				}
				else if (complex.K() == XtA.OR) {
					if (skippedFilter) {
						return;
					}
					oriStr = "OR";
					if (viewMode) {
						this.Reject(complex, "300", "Only AND logic operator is supported in views");
						return;
					}
				}
				oriStr = fj1.L() == 0 || fj2.L() == 0 ? "" : " " + oriStr + " ";
				if (fj1.L() + fj2.L() > 0) {
					add.dV("(" + fj1 + oriStr + fj2 + ")");
				}
				if (!(complex.K() == XtA.OR && Dz.CT(oriStr))) {
					sb.dV(add);
				}
			}
			else if(com is XAS) {
				AppendCriteria((XAD) ((XAS) com).n(), sb, fg54, true, having);
			}
			else {
				XAt fw = (XAt) com;
				// A filter on the fixed Id literal checked by IsEmptyIdFilter is recorded as
				// unsupported and not written.
				if (IsEmptyIdFilter(fw)) {
					unsupported.Add(fw);
				} else {
					// For an IN subquery whose source has no D(), each subquery column and the
					// outer column are checked for int_dstype tns:ID. A failure puts the right
					// operand in unsupported, but the comparison is still written.
					if (com is XAR) {
						XAR bcc = (XAR) com;
						if (bcc.T().kG().D() == null) {
							jz ctsTable = null;
							ctsTable = vR.Q(connection, bcc.T().kG().Q());
							XUp<XAX> columns = bcc.T().kt();
							foreach (XAX ctslXRV in columns.s()) {
								if (!Dz.ly(ctsTable.ad(ctslXRV.v(), "int_dstype"), "tns:ID")) {
									unsupported.Add(bcc.n());
								}
							}
							String tvV = ((XAp) bcc.X()).v();
							jz teTable = vR.Q(connection, mainTable);
							if (!Dz.ly(teTable.ad(tvV, "int_dstype"), "tns:ID")) {
								unsupported.Add(bcc.n());
							}
						}
					}
					if (!having) {
						AppendComparison(fw, sb, negate);
					} else {
						AppendHavingCriteria(fw, sb);
					}
				}
			}
		}

		/// <summary>
		/// Writes FUNC(column) op value for HAVING. The left side must be a function with exactly
		/// one column argument, resolved to its join path when there are joins. IS and IS NOT
		/// become = null and != null. Other values are formatted by D with the connection setting,
		/// and failures go through Reject.
		/// </summary>
		private void AppendHavingCriteria(XAt sg5t, fjL r12) {
			XAq left = sg5t.X();
			if(left is XAB) {
				String functionName = ((XAX) (XAB) left).v();
				r12.dV(functionName);
				r12.dV("(");
				String colName = "";
				if (((XAB) left).E().U() == 1) {
					XAq colV = ((XAB) left).E().U(0);
					if (colV is XRz || colV is XRh) {
						this.Reject(sg5t, "sql:having", "The HAVING clause cannot aggregate functions with values/wildcards.");
						return;
					}
					if (!(colV is XAp)) {
						this.Reject(sg5t, "sql:having", "The aggregate function  in the HAVING clause must take a column as the parameter.");
						return;
					}
					XAX colAV = (XAX) ((XAB) left).E().U(0);
					colName = WAg.h(mapNames, connection, colAV.p(), colAV.v());
					if (hasJoins) {
						WtD rs1 = this.ResolveColumn(colAV);
						colName = rs1.L;
					}
				}else {
					this.Reject(sg5t, "sql:having", "The HAVING clause can only have aggregate funtions with one parameter in criteria.");
					return;
				}
				r12.dV(colName);
				r12.dV(")");
			}else {
				this.Reject(sg5t, "sql:having", "The HAVING clause can only have aggregate functions in the criteria.");
				return;
			}
			String op = sg5t.F();
			if (op.Equals("IS")) {
				r12.dV(" = null ");
			}
			else if(op.Equals("IS NOT")) {
				r12.dV(" != null ");
			}else {
				r12.dV(" ");
				r12.dV(sg5t.F());
				r12.dV(" ");
				try {
					r12.dV(sg5t.n().Sq().D("", ((Yg) connection).qr().p()));
				} catch (System.Exception ex) {
					this.Reject(sg5t, "sql:having", fBe.v(ex));
				}
			}
		}

		/// <summary>
		/// Recurses into nested functions; a column matches when its table's Q() passes Dz.ly
		/// against t.
		/// </summary>
		private bool ReferencesTable(XAB sg15, string t) {
			bool b = false;
			foreach (XAq colExp in sg15.E().s()) {
				if (colExp is XAB) {
					b = ReferencesTable((XAB) colExp, t);
				}
				else if(colExp is XAp) {
					b = Dz.ly(t, ((XAp) colExp).Sf().Q());
				}
				if (b) {
					break;
				}
			}
			return b;
		}

		/// <summary>
		/// Writes NAME(arg, ...) for names in WAf.v. An unknown name throws, or under M sg15.K(0)
		/// is called and nothing is written. J and IsForeignCriteria pass a fresh buffer and read
		/// L() == 0 afterwards as rejection; for the same reason a rejected nested argument stops
		/// the loop.
		/// </summary>
		private void AppendFunction(fjL sg15, XAB js) {
			string fType = ((XAX)js).v();
			bool isSOQLType = false;
			foreach (String ucafV in WAf.v) {
				if (Dz.ly(fType, ucafV)) {
					isSOQLType = true;
					break;
				}
			}
			if(!isSOQLType && M) {
				sg15.K(0);
			} else {
				if (!isSOQLType) {
					throw WSj.X("500", "Unsupported function (" + ((XAX) js).v() + ").");
				}
				sg15.dV(fType + "(");
				for (int i = 0; i < js.E().U(); i++) {
					if (i > 0) {
						sg15.dV(", ");
					}
					AppendFunctionArgument(js.E().U(i), sg15);
					if (sg15.L() == 0 && M) {
						return;
					}
				}
				sg15.dV(")");
			}
		}

		/// <summary>
		/// Nested functions recurse, columns are written by name or resolved path, and XRh literals
		/// by B(). Other argument kinds add nothing.
		/// </summary>
		private void AppendFunctionArgument(XAq ext, fjL sg15) {
			if(ext is XAB) {
				this.AppendFunction(sg15, (XAB) ext);
				if (sg15.L() == 0 && M) {
					return;
				}
				if(sg15.L() == 0) {
					throw WSj.X("500", "Unsupported function (" + ((XAX) (XAB) ext).v() + ").");
				}
			}else {
				if(ext is XAp) {
					string rV = ((XAp) ext).v();
					if (hasJoins) {
						WtD rs = this.ResolveColumn((XAX) ext);
						rV = rs.L;
					}
					sg15.dV(rV);
				}
				else {
					if (ext is XRh) {
						sg15.dV(((XRh) ext).B());
					}
				}
			}
		}

		/// <summary>
		/// Renders one comparison as (column op value). The left side is a column, its join path,
		/// or a SOQL function. A non-SOQL function, a description column, or LIKE on an id or
		/// reference column clears notOperator. Output then goes to a throwaway buffer and the
		/// criterion is rejected at the end.
		/// </summary>
		private void AppendComparison(XAt rws, fjL sb, bool negate) {
			if (rws == null) {
				return;
			}
			String rowOps = rws.Y();
			WtD rs = null;
			jz eals = null;
			bool isOrigiCol = false;
			bool notOperator = true;
			String tyrString = null;
			XjU mafc = null;
			XAq left = rws.X();
			if (left is XAB) {
				fjL tr = new fjL();
				this.AppendFunction(tr, (XAB) left);
				if (Vp((XAB) left)) {
					tyrString = ((XAX) (XAB) left).v();
					rowOps = tr.ToString();
					isOrigiCol = true;
				}
				else {
					notOperator = false;
				}
			}
			else {
				if (hasJoins) {
					rs = this.ResolveColumn((XAX) rws.X());
					String tableN = rs.d;
					rowOps = rs.L;
					eals = vR.Q(connection, tableN);
				}
				else{
					rowOps = rws.Y();
					// Without joins, metadata decides filterability: filterable, else
					// IsPseudoColumn. PickListValues and JobRecordResultsV2 allow only EQ, and
					// checkCompoundFields refuses address compound fields. A refusal throws DS, or
					// under M records the filter, sets skippedFilter and writes nothing. A gS
					// raised during lookup is swallowed and the filter is written.
					try {
						eals = vR.Q(connection, mainTable);
						XjU fud = vR.T(rowOps, eals);
						bool filterable = Dz.lh(fud.ky("filterable"), false);
						if(!filterable) {
							filterable = Dz.lh(fud.ky("IsPseudoColumn"), false);
						}
						if(filterable && (Dz.ly(mainTable, "PickListValues") || Dz.ly(mainTable, "JobRecordResultsV2"))){
							filterable = rws.m() == XDe.EQ;
						}
						if(filterable && checkCompoundFields){
							filterable = !Dz.lh(fud.ky("isaddresscompoundfield"), false);
						}
						if(Dz.ly(fud.W(), rowOps) && !filterable) {
							if (!M) {
								throw new DS("Column is not filterable.");
							}
							unsupported.Add(rws);
							skippedFilter = true;
							return;
						}
					} catch (gS) {
					}
				}
				
			}
			String jl = rws.F();
			if ((fjR.K(rowOps, "description")	|| (rs != null && rs.a.ToLower().Equals("description")))) {
				notOperator = false;
			}
			else if (jl.Equals("LIKE")) {
				if(fjR.K(rowOps, "id")) {
					notOperator = false;
				} else {
					if (eals != null) {
						XjU fOriginTable = eals.n(rowOps, null);
						if (fOriginTable != null) {
							notOperator = !"reference".Equals(fOriginTable.ky("sf_type"));
						}
					}
				}
			}
			// In view mode, only = on TableName passes.
			if(viewMode) {
				if(jl.Equals("=")) {
					if(!Dz.ly(rowOps, "TableName")) {
						this.Reject(rws, "300", "You can only filter with TableName.");
						return;
					}
				}else {
					this.Reject(rws, "300", "Only '=' is supported for this view.");
					return;
				}
			}
			if (!notOperator) {
				sb = new fjL();
			}
			// An = on FilterScope, when eals.U(rowOps, rowOps) is -1, writes nothing; a literal
			// value is kept in filterScope for ap.
			if(jl.Equals("=") && Dz.ly(rowOps, "FilterScope") && eals != null && eals.U(rowOps, rowOps) == -1 ) {
				if(rws.n() is XRh) {
					filterScope = ((XRh) rws.n()).B();
				}
			}else {
				if (notOperator) {
					sb.dV("(");
					// negate turns LIKE into NOT LIKE and IN into NOT IN, and swaps IS with IS
					// NOT. For example, NOT (x IS NULL) gives (x != null).
					if (jl.Equals("LIKE") && negate) {
						sb.dV("NOT ");
					}
					if ((jl.Equals("IN") && negate) || jl.Equals("NOT IN")) {
						jl = "NOT IN";
					}
					sb.dV(WAg.h(mapNames, connection, mainTable, rowOps));
					if (jl.Equals("IS")) {
						if (!negate) {
							sb.dV(" = null ");
						} else {
							sb.dV(" != null ");
						}
					} else if(jl.Equals("IS NOT")) {
						if (negate) {
							sb.dV(" = null ");
						} else {
							sb.dV(" != null ");
						}
					} else {
						// A SOQL function result is typed as number, except tolabel. A plain
						// column starts as string and takes its lowercased int_dstype from
						// metadata.
						String colType = isOrigiCol && !Dz.ly(tyrString, "tolabel") ? "number" : "string";
						Boolean isSubQuery = false;
						Boolean isArray = false;
						String nRvS = null;
						if(IsComparisonOperator(jl) && rws.X() is XAp && rws.n() is XAp) {
							this.Reject(rws, "300", "Filtering using operators `=, !=, <, >, <=, >=, <>` does not work when both operands are columns.");
						}
						if (!isOrigiCol) {
							String tagV = rowOps;
							if (rs != null) {
								tagV = rs.a;
							}
							if (eals != null) {
								XjU ets = eals.n(tagV, null);
								if (ets != null && ets.W() != null) {
									String roType = WAg.J(ets, "int_dstype");
									if (roType != null) {
										colType = roType.ToLower();
									}
									mafc = ets;
								}
							}
							colType = colType.ToLower();
							try {
								XAq right = rws.n();
								// An IN subquery on another object is built by a new Wtg that
								// shares the connection and mapNames, giving (SELECT list FROM
								// table WHERE ...). The operator becomes IN and the value stays
								// unquoted. The new instance keeps M false, so anything it cannot
								// translate throws.
								if (right is XRR) {
									XRR yxR = (XRR) right;
									XRW wqB = yxR.g();
									if (wqB is XRD) {
										XRD wqExtD = (XRD) wqB;
										if (wqExtD.I().ToLower().Equals(statement.I().ToLower())) {
											this.Reject(right, "300", "Sub-queries are on the same object are not supported by Salesforce.");
											return;
										}
										else {
											Wtg subQ = new Wtg(connection, wqExtD);
											subQ.VR(mapNames);
											String wh1 = subQ.p();
											nRvS = "(SELECT " + subQ.Q() + " FROM " + WAg.h(mapNames, connection, wqExtD.I());
											if (wh1 != null && !wh1.Equals("")) {
												nRvS = nRvS + " WHERE " + wh1;
											}
											nRvS += ")";
											jl = "IN";
											colType = "string";
											isSubQuery = true;
										}
									}
								}
								if (nRvS == null) {
									// Single values are formatted by the colType suffix: datetime
									// and date through Q, time through gv, and others through D
									// with the connection setting. A custom __c double without a
									// dot gets .0, so 5 becomes 5.0.
									if (colType.EndsWith("datetime") || colType.EndsWith("date")) {
										nRvS = rws.n().Sq().Q("", false).Trim();
									}
									else if(colType.EndsWith("time")) {
										nRvS = gv.F(rws.n().Sq().v(""), false, true).Nr("");
									}
									else {
										nRvS = rws.n().Sq().D("", ((Yg) connection).qr().p()).Trim();
										if(mafc != null && Dz.lq(WAg.J(mafc, "internal"), "").EndsWith("__c") && colType.EndsWith("double")) {
											if (!nRvS.Contains(".")) {
												nRvS += ".0";
											}
										}
									}
								}
							} catch (System.Exception ex2) {
								throw new gS("", fBe.v(ex2));
							}
							// For IN and NOT IN lists of non-date values, each value is quoted
							// unless its type is XRi.pt, giving (v1,v2). Date values go through
							// AppendDateCondition as column = d joined by OR, or column != d
							// joined by AND for NOT IN, with no parentheses.
							if ((fjR.K(jl, "IN") || fjR.K(jl, "NOT IN")) && !isSubQuery) {
								isArray = true;
								Boolean isDTypeF = (colType.EndsWith("datetime") || colType.EndsWith("date"));
								Boolean jlNot = fjR.K(jl, "NOT IN");
								fjL  listC = new fjL();
								fjL sR = new fjL();
								if(!isDTypeF) {
									listC.dV("(");
								}
								try {
									if(rws.n() is XAo) {
										XAo yon = (XAo) rws.n();
										foreach(XAq x1 in yon.L()) {
											String data = ((XRh) x1).Sq().v("");
											if (isDTypeF) {
												AppendDateCondition(sR, colType, data, jlNot, rowOps);
											} else {
												if(sR.L() > 0) {
													sR.dV(",");
												}
												if(XRi.pt == ((XRh) x1).Sq().g()) {
													sR.dV(data);
												} else {
													sR.dV(Quote(data));
												}
											}
										}
										listC.dV(sR.ToString());
									}else {
										if(rws.n() is XAp) {
											throw new DS("The right criteria is a general column which does not supported in this version.");
										}else {
											String data = ((XRh) rws.n()).Sq().v("");
											if (isDTypeF) {
												AppendDateCondition(sR, colType, data, jlNot, rowOps);
												listC.dV(sR);
											}else {
												if(XRi.pt == ((XRh) rws.n()).Sq().g()) {
													listC.dV(data);
												} else {
													listC.dV(Quote(data));
												}
											}
										}
									}
									if(!isDTypeF) {
										listC.dV(")");
									}
									nRvS = listC.ToString();
								} catch (System.Exception ex3) {
									throw new gS("", fBe.v(ex3));
								}
								
							}
						}else{
							try {
								nRvS = rws.n().Sq().D("", ((Yg) connection).qr().p()).Trim();
							} catch (System.Exception ex4) {
								throw new gS("", fBe.v(ex4));
							}
						}
						// On a multipicklist, IN and = become includes, while NOT IN and != become
						// excludes. A single value from = or != is then wrapped in parentheses.
						if ((jl.Equals("IN") || jl.Equals("NOT IN") || jl.Equals("=") || jl.Equals("!=")) && mafc != null){
							String mafcSfType = mafc.ky("sf_type");
							if (!(Dz.CT(mafcSfType)) && mafcSfType.Equals("multipicklist")){
								jl = jl.Equals("IN") || jl.Equals("=") ? "includes" : "excludes" ;
							}
						}
						sb.dV(" ").dV(jl).dV(" ");
						// String and id values are quoted, and an empty one is written as ''.
						// Subquery and list values are already complete.
						if(colType.EndsWith("string") || colType.EndsWith("id")) {
							if(!isSubQuery && !isArray){
								if (Dz.CT(nRvS)) {
									nRvS = "''";
								} else {
									nRvS = Quote(nRvS);
								}
							}
							String rowOPN = rws.F();
							if (( jl.Equals("includes") || jl.Equals("excludes")) && (rowOPN.Equals("=") || rowOPN.Equals("!="))) {
								nRvS = "(" + nRvS + ")";
							}
							sb.dV(nRvS);
						}else {
							// A single date value is parsed again by gv and written in the default
							// datetime form or as yyyy-MM-dd. If parsing fails, the value is kept
							// as it came.
							if (colType.EndsWith("datetime") || colType.EndsWith("date")) {
								if (isArray) {
									sb.D(sb.D("(") + 1, sb.L(), "");
								}else {
									String el1 = "";
									try {
										gv je = gv.F(nRvS, false, true);
										if (colType.EndsWith("datetime")){
											el1 = je.Nr("");
										}
										else if(colType.EndsWith("date")) {
											el1 = je.Nr("yyyy-MM-dd");
										}
									} catch (System.Exception) {
									}
									if (!el1.Equals("")) {
										nRvS = el1;
									}
								}
								sb.dV(nRvS);
							}
							else {
								// Booleans are written as true or false according to Dz.lh with a
								// false default, and a list of booleans is refused.
								if (colType.EndsWith("boolean")) {
									if (isArray) {
										throw new gS("SFSQL", "The IN and NOT IN operators are supported with only string and number columns.");
									}
									sb.dV(Dz.lh(nRvS, false) ? "true" : "false");
								}
								else {
									sb.dV(nRvS);
								}
							}
						}
					}
					sb.dV(")");
				}
				if (!notOperator) {
					this.Reject(rws, "Evaluation", "The specified criteria cannot be supported by SOQL.");
				}
			}
		}
		
		private static bool IsComparisonOperator(string v)
		{
			bool ss = v.Equals("=") || v.Equals("!=") || v.Equals("<>") || v.Equals("<") || v.Equals("<=") || v.Equals(">") || v.Equals(">=");
			return ss;
		}

		/// <summary>
		/// Throws gS with the code and message when M is false. Otherwise it records node in
		/// unsupported and returns, so each caller must itself return or skip the output.
		/// </summary>
		private void Reject(object node, String code, String msg) {
			if (!M) {
				throw new gS(code, msg);
			}
			unsupported.Add(node);
		}

		/// <summary>
		/// True when vR.g succeeds and either a value in xif.My() or the single xif.MS() equals the
		/// fixed literal below.
		/// </summary>
		private bool IsEmptyIdFilter(XAt oaxRV) {
			CR xif = new CR();
			if (vR.g(oaxRV, (Ct) new CR(), (Ct) xif, schema, oaxRV.m(), "other:internalname")) {
				if(xif.My() != null && xif.My().kd() > 0) {
					foreach(string value in xif.My().Y()) {
						if ("000000000000000AAA".Equals(value)) {
							return true;
						}
					}
				}else {
					if ("000000000000000AAA".Equals(xif.MS())) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when the function name matches an entry of WAf.v under Dz.ly, the same list that
		/// AppendFunction accepts.
		/// </summary>
		public bool Vp(XAB vtp) {
			bool b = false;
			foreach (String z in WAf.v) {
				if (Dz.ly(z, ((XAX) vtp).v())) {
					b = true;
					break;
				}
			}
			return b;
		}

		/// <summary>
		/// Adds one date condition. The value is reformatted as the default datetime or yyyy-MM-dd,
		/// kept as it is when parsing throws gS, and skipped when empty. For example, NOT IN (d1,
		/// d2) on CreatedDate gives CreatedDate != d1 AND CreatedDate != d2.
		/// </summary>
		private void AppendDateCondition(fjL gjk, String str, String value, bool not_, String originStr) {
			String str1 = "";
			try {
				gv ds1 = gv.F(value, false, true);
				if (str.EndsWith("datetime")) {
					str1 = ds1.Nr("");
				}
				else if(str.EndsWith("date")) {
					str1 = ds1.Nr("yyyy-MM-dd");
				}
			} catch (gS) {
			}
			if (!str1.Equals("")) {
				value = str1;
			}
			if (!Dz.CT(value)) {
				if (gjk.L() > 0) {
					gjk.dV(not_ ? " AND " : " OR ");
				}
				gjk.dV(originStr).dV(not_ ? " != " : " = ").dV(value);
			}
		}

		/// <summary>
		/// Reads GetDeleted bounds from an AND tree; any OR throws after its left side has been
		/// parsed. Each comparison must be on a column listed in qS2h and use &lt;, &lt;=, &gt; or
		/// &gt;=. &lt; and &lt;= set deletedEnd, while &gt; and &gt;= set deletedStart. A value gv
		/// cannot parse is stored as an empty string.
		/// </summary>
		private void ParseDeletedRange(XAD yo, string[] qS2h) {
			if (yo == null) {
				return;
			}
			if (yo is XAU) {
				XAU complex = (XAU) yo;
				ParseDeletedRange((XAD) complex.v(), qS2h);
				if (complex.K() == XtA.OR) {
					throw new gS("InvalidGetDeletedQuery",
							"The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;");
				}
				ParseDeletedRange((XAD) complex.J(), qS2h);
			} else {
				XAt fw = (XAt) yo;
				String rowOps = fw.Y();
				String fhT = fw.F();
				bool contRow = false;
				if(qS2h != null){
					for(int j = 0; j < qS2h.Length; j++) {
						if (Dz.ly(rowOps, qS2h[j])) {
							contRow = true;
							break;
						}
					} 
				}
				if (contRow && (fhT.Equals("<") || fhT.Equals(">") || fhT.Equals("<=") || fhT.Equals(">="))) {
					String oldVl = null;
					String ts = "";
					try {
						oldVl = fw.n().Sq().v(null);
					} catch (System.Exception ex) {
						throw new gS("", fBe.v(ex));
					}
					try {
						gv o1 = gv.F(oldVl, false, true);
						ts = o1.Nr("");
					} catch (System.Exception) {
					}
					if (fhT.Equals("<") || fhT.Equals("<=")) {
						deletedEnd = ts ;
					}
					if (fhT.Equals(">") || fhT.Equals(">=")) {
						deletedStart = ts;
					}
				}
				else {
					throw new gS("InvalidGetDeletedQuery",
							"The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;");
				}
			}
		}

		public void VJ(jz ku) {
			schema = ku;
		}

		public void VQ(bool qp) {
			currencyConversion = qp;
		}

		/// <summary>
		/// Returns the lowercased text before the first dot, or the whole name when no dot follows
		/// position 0. For example, Contacts.Name gives contacts, the form pivotTables keys use.
		/// </summary>
		private string GetTablePrefix(String columnName) {
			int z = columnName.IndexOf(".") > 0 ? columnName.IndexOf(".") : columnName.Length;
			String cName = columnName.ToLower();
			String ds = fjR.g(cName, 0, z);
			return ds;
		}

		/// <summary>
		/// Keeps names of up to 25 characters and otherwise falls back to GroupField plus ns.
		/// </summary>
		private string GetGroupAlias(String vl, int ns) {
			String groupVl;
			if (vl.Length <= 25) {
				groupVl = vl;
			}
			else {
				groupVl = "GroupField" + ns;
			}
			return groupVl;
		}

		private XjU[] DescribeTable(String tableName, String vl, String key) {
			fLo<string> su = new fLo<string>();
			su.Add(key);
			ffW<string, XjU[]> fb = DescribeTables(tableName, vl, su);
			return fb.n(key.ToLower());
		}

		/// <summary>
		/// Describes each non-empty name in su and keys the result by the lowercased name. Any
		/// failure is rethrown as gS with an empty code.
		/// </summary>
		private ffW<string, XjU[]> DescribeTables(String tableName, String vl, fLo<string> su) {
			ffW<string, XjU[]> aColumnDes;
			try {
				aColumnDes = new ffW<string, XjU[]>();
				foreach (string tablena in su) {
					if (tablena != null && tablena.Length > 0) {
						XjU[] des1 = vR.I(connection, tableName, vl, tablena);
						aColumnDes.K(tablena.ToLower(), des1);
					}
				}
			} catch (System.Exception ex) {
				throw new gS("", fBe.v(ex));
			}
			return aColumnDes;
		}

		/// <summary>
		/// Quotes through XRL.I. If the inner part of the quoted text holds doubled single quotes,
		/// they become a backslash-escaped quote, so 'O''Brien' becomes 'O\'Brien'.
		/// </summary>
		private String Quote(string strGiv) {
			String strEsc = XRL.I(new XRv(strGiv, XSg.hM));
			if (!strEsc.Equals("''") && fjR.g(strEsc, 1, strEsc.Length - 1).Contains("''")) {
				strEsc = "'" + fjR.g(strEsc, 1, strEsc.Length - 1).Replace("''", "\\'") + "'";
			}
			return strEsc;
		}

		public XUv VT() {
			return statement;
		}

		/// <summary>
		/// tables stays null until Initialize has run for an XRD.
		/// </summary>
		public XUp<XRS> Vs() {
			return this.tables;
		}

		public void Vo(bool v) {
			mapSelectNames = v;
		}

		/// <summary>
		/// BuildJoins and ResolveRelationship read mapNames during Initialize, so set it before the
		/// first builder call. The subquery built in AppendComparison copies it.
		/// </summary>
		public void VR(bool v) {
			mapNames = v;
		}

		public void VB(String v) {
			metadataTable = v;
		}

		public void VW(bool f) {
			checkCompoundFields = f;
		}

		public void VT(ei f) {
			logger = f;
		}

		public string ap() {
			return filterScope;
		}
		public void Vs(bool v) {
			viewMode = v;
		}

		private XUv statement = null;
		private ei logger;
		private XUp<XRS> tables;
		/// <summary>
		/// Cache for Q, filled once and never cleared.
		/// </summary>
		private string selectList = null;
		private Boolean hasJoins = false;
		/// <summary>
		/// Holds nodes rejected under M, the AND parts CreateJoin did not use, and empty-Id
		/// filters; VB hands the same list to callers.
		/// </summary>
		private Xki<object> unsupported = new Xki<object>();
		private Boolean hasGroupBy = false;
		/// <summary>
		/// Kept in clause order; CreateJoin, GetParentName and ResolveColumn rely on it.
		/// </summary>
		private Xki<WtY> joins = new Xki<WtY>();
		private ffW<string, string> pseudoValues = new ffW<string, string>();
		private ffW<string, string> pseudoColumns = new ffW<string, string>();
		private Boolean hasLeftOuterChild = false;
		private Boolean hasRightOuterChild = false;
		private Boolean hasLeftOuterParent = false;
		private int childJoinCount =0 ;
		private jz schema = null;
		/// <summary>
		/// Maps each lowercased child table name to its relationship name, for parent-to-child
		/// joins only.
		/// </summary>
		private ffW<string, string> pivotTables = new ffW<string, string>();
		private String mainTable = "";
		private XAD whereClause = null;
		private Boolean initialized = false;
		/// <summary>
		/// Set when CreateJoin swapped the sides of a single LEFT join; Q(string) then uses the
		/// first join's E table.
		/// </summary>
		private Boolean reversed = false;
		private XRD select = null;
		private Boolean currencyConversion = false;
		private Boolean checkCompoundFields = false;
		/// <summary>
		/// Once AppendComparison sets it, AppendCriteria drops every later OR node.
		/// </summary>
		private Boolean skippedFilter = false;
		private Boolean viewMode = false;
		private String deletedStart = null;
		private String deletedEnd = null;
		private tL connection = null;
		private Boolean mapNames = false, mapSelectNames = false;
		private String metadataTable = null;
		private String filterScope = null;
	}
}
