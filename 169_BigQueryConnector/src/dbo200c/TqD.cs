/*
 * Renders query trees as SQL text in a backtick-quoted dialect with UNION DISTINCT, EXCEPT,
 * INTERSECT, MOD and TO_JSON_STRING, by overriding the rendering hooks of Nuk. Column metadata
 * comes from I, which asks metaObject first and falls back to the lowercase-keyed eji map. That
 * metadata drives several steps: aliasing the _PARTITIONDATE/_PARTITIONTIME pseudo-columns,
 * wrapping record, geography and repeated fields in TO_JSON_STRING, formatting literals compared
 * with date and time columns, and recording column types in ejj and w for callers. GetSafeAlias
 * numbers aliases through the list j, which tN shares by reference with nested renderers. tW
 * queues partition columns in ejk, and tV later appends them to bqf as always-true conditions.
 */
using System.Collections;

using System;
using System.Linq;

namespace dbo200c {
	/// <summary>
	/// SQL renderer whose per-query state (j, ejj, w, ejk) grows as the select list, tables and
	/// clauses are rendered; the accessors S, v and r hand those collections out by reference.
	/// </summary>
	internal class TqD: Nuk {
		/// <summary>
		/// When true, tV calls J(0) on base.u, bqi and A, and leaves out the partition filter; tN
		/// copies it to nested renderers.
		/// </summary>
		protected internal bool f;
		/// <summary>
		/// Table metadata keyed by lowercased table m(); used directly by the column-type
		/// collectors and as the fallback in I.
		/// </summary>
		protected internal fNL<string, eN> eji;
		/// <summary>
		/// Enables the scan in tW for a column flagged other:partitionFilterReq and the matching
		/// filter text in tV.
		/// </summary>
		bool requirePartitionFilter;
		/// <summary>
		/// Built in the constructor over ejl; Ut hands operator code 0 to B.S and Ul tries B.d
		/// before the base rendering.
		/// </summary>
		protected internal TcJ B;
		Nux metaObject;
		/// <summary>
		/// Controls whether UO adds " AS `_evdefen_...`" after a partition pseudo-column; UA sets
		/// it true around base.UA, and Ul clears it while a function call is rendered.
		/// </summary>
		private bool aliasPartitionColumns = true;
		/// <summary>
		/// Nesting counter: UA holds it at 1 while the select list renders, so UO only swaps in
		/// aliased select items when it is 0, and UO raises it around base.RN so that nested
		/// rendering does not substitute again.
		/// </summary>
		protected internal int U;
		/// <summary>
		/// Output column name or alias to type string, filled by both collectors and by g with a
		/// "string:" prefix.
		/// </summary>
		protected internal fNL<string, string> ejj = new fNL<string, string>();
		/// <summary>
		/// Names whose metadata passes Nr, each stored as its own key and value.
		/// </summary>
		protected internal fNL<string, string> w = new fNL<string, string>();
		/// <summary>
		/// Original aliases in order of first use; an alias's position becomes the number in its
		/// "_evdefen_" replacement, so the list must stay shared for numbering to match across
		/// nested renderers.
		/// </summary>
		protected internal Nkw<string> j = new Nkw<string>();
		/// <summary>
		/// Backtick-qualified partition columns added by tW; it may hold duplicates, which tV
		/// removes.
		/// </summary>
		protected internal Nkw<string> ejk = new Nkw<string>();
		protected internal Tcu ejl = new Tcu();
		/// <summary>
		/// ejl is set by its field initializer before this body runs, so B receives the same Tcu
		/// instance the class keeps.
		/// </summary>
		public TqD(NPD parent): base(parent) {
			B = new TcJ(this, ejl);
			NDc settings = NDc.Y;
			settings.F(true);
			Rb(settings);
		}
		/// <param name="metaObject">
		/// NSCmdMetaObject object
		/// </param>
		public void p(Nux metaObject) {
			this.metaObject = metaObject;
		}
		/// <param name="tables">
		/// Hashtable containing interface objects for meta tables
		/// </param>
		public void u(fNL<string, eN> tables) {
			eji = tables;
		}
		public void m(bool value) {
			this.f = value;
		}
		public void x(bool value) {
			requirePartitionFilter = value;
		}
		public Nkw<string> S() {
			Nkw<string> result = j;
			return result;
		}
		public fNL<string, string> v() {
			fNL<string, string> result = ejj;
			return result;
		}
		public fNL<string, string> r() {
			fNL<string, string> result = this.w;
			return result;
		}
		/// <summary>
		/// Ignores source and renders through the name overload with an empty name.
		/// </summary>
		public override NPD tN(Iv source) {
			NPD result = tN("");
			return result;
		}
		public override NPD tN(string name) {
			// Nested renderer for a sub-command: it shares j by reference and copies metaObject,
			// eji, f and requirePartitionFilter, but starts with its own empty ejj, w and ejk.
			NPD command = NPD.v("MySQL");
			TqD renderer = new TqD(bqb);
			renderer.j = j;
			renderer.p(metaObject);
			renderer.u(eji);
			renderer.m(this.f);
			renderer.x(requirePartitionFilter);
			command.I((Nuk)renderer);
			NPD result = command;
			return result;
		}
		public override void tf(NSL node) {
			// Set operator codes 0 to 3 map to their keywords; any other code writes nothing.
			if ((NIc)0 == ((NSm)(object)node).b()) {
				bqg.ii("UNION DISTINCT");
			} else if ((NIc)1 == ((NSm)(object)node).b()) {
				bqg.ii("UNION ALL");
			} else if ((NIc)2 == ((NSm)(object)node).b()) {
				bqg.ii("EXCEPT");
			} else if ((NIc)3 == ((NSm)(object)node).b()) {
				bqg.ii("INTERSECT");
			}
		}
		/// <summary>
		/// True only for a lone star over one table: bqc must be NSc, Uf() false, g().E() at most
		/// 1, I() null, a non-null UQ() table with o() null and jW() false, and exactly one select
		/// item that is NIJ; each failed check yields false.
		/// </summary>
		private bool IsSelectStarFromSingleTable() {
			bool check = (object)bqc is NSc;
			NSc select;
			NIN table;
			bool result;
			if (!check) {
				result = false;
			} else {
				select = (NSc)(object)bqc;
				check = select.Uf();
				if (check) {
					result = false;
				} else {
					check = select.g().E() > 1;
					if (check) {
						result = false;
					} else {
						check = select.I() != null;
						if (check) {
							result = false;
						} else {
							table = select.UQ();
							check = table == null;
							if (check) {
								result = false;
							} else {
								check = table.o() != null;
								if (check) {
									result = false;
								} else {
									check = table.jW();
									if (check) {
										result = false;
									} else {
										check = select.UN().E() != 1;
										if (check) {
											result = false;
										} else {
											check = !((object)select.UN().u(0) is NIJ);
											if (check) {
												result = false;
											} else {
												result = true;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Accepts ASCII letters, underscores and digits, except for a digit in first place; an
		/// empty name is rejected. For example "col_1" passes, while "1col" and "my-col" fail.
		/// </summary>
		private bool IsPlainIdentifier(string name) {
			bool result;
			if (name.Length == 0) {
				result = false;
			} else {
				int index = 0;
				for (; index < name.Length; index++) {
					char ch = name[index];
					if (ch == '_') {
						continue;
					}
					if (ch >= 'a' && ch <= 'z') {
						continue;
					}
					if (ch >= 'A' && ch <= 'Z') {
						continue;
					}
					if (index > 0 && ch >= '0' && ch <= '9') {
						continue;
					}
					result = false;
					return result;
				}
				result = true;
			}
			return result;
		}
		private string GetSafeAlias(string alias) {
			string result;
			if (alias == null) {
				result = null;
			} else {
				// Aliases that already start with the generated prefix are renumbered as well, so
				// a user alias cannot clash with a generated one.
				bool needsReplacement = alias.StartsWith("_evdefen_") || !(IsPlainIdentifier(alias));
				if (!needsReplacement) {
					result = alias;
				} else {
					// Reuses an alias's existing position, so "order total" gets the same
					// "_evdefen_N" every time it appears; a new alias takes the number from j.UK()
					// read before it is added.
					int index = j.IndexOf(alias);
					if (-1 == index) {
						index = j.UK();
						j.Add(alias);
					}
					result = "_evdefen_" + index;
				}
			}
			return result;
		}
		protected internal override string tW(NIN table) {
			// The partition scan runs only when requirePartitionFilter is set; base.tW runs in
			// every case.
			bool skip = !requirePartitionFilter;
			if (!skip) {
				eN meta = this.I(table);
				if (meta != null) {
					string partitionColumn = null;
					// Only the first column flagged other:partitionFilterReq is queued, for
					// example "`t`.`ds`" when table.k() is "t" and the column is "ds"; tables
					// without metadata add nothing.
					for (int index = 0; index < meta.r(); index++) {
						bool required = DZ.th(meta.Bs(index, "other:partitionFilterReq"), false);
						if (required) {
							partitionColumn = meta.u(index);
							break;
						}
					}
					if (partitionColumn != null) {
						ejk.Add("`" + table.k() + "`.`" + partitionColumn + "`");
					}
				}
			}
			string result = base.tW(table);
			return result;
		}
		public override string UM(NIN table) {
			string result;
			// Tables for which jq() is false render with no qualifier text here.
			bool aliased = table.jq();
			if (aliased) {
				result = "`" + GetSafeAlias(table.k()) + "`";
			} else {
				result = "";
			}
			return result;
		}
		private NPY WithSafeAlias(NPY column) {
			// Stars pass through unchanged. Other items are rebuilt with their k() run through
			// GetSafeAlias (fifth constructor argument true) when jt() is set, or when the item is
			// an Nxv without jt() whose E() contains a dot.
			bool dottedName = (object)column is Nxv && !column.jt() && column.E().Contains(".");
			bool keep = (object)column is NIJ || !(column.jt() || dottedName);
			NPY result;
			if (keep) {
				result = column;
			} else if ((object)column is Nxv) {
				Nxv field = (Nxv)(object)column;
				result = new Nxv(field.jD(), field.E(), GetSafeAlias(field.k()), field.jG(), true);
			} else if ((object)column is NxI) {
				NxI function = (NxI)(object)column;
				result = new NxI(function.E(), GetSafeAlias(function.k()), function.F(), true, function.y());
			} else if ((object)column is Nxf) {
				Nxf literal = (Nxf)(object)column;
				result = new Nxf(GetSafeAlias(literal.k()), (NIA)(object)literal.jO());
			} else if ((object)column is NSZ) {
				NSZ condition = (NSZ)(object)column;
				result = new NSZ(GetSafeAlias(condition.k()), (NIr)(object)condition.jO());
			} else if ((object)column is NSS) {
				NSS arithmetic = (NSS)(object)column;
				result = new NSS(GetSafeAlias(arithmetic.k()), (NSI)(object)arithmetic.jO());
			} else {
				result = null;
			}
			return result;
		}
		private NIN ResolveTable(NPY column) {
			// An unqualified column resolves to bqc's UQ() table; a qualified one prefers the
			// table bqc.ti finds under the qualifier's k(), falling back to the column's own
			// table.
			NIN table = column.jD();
			NIN found, result;
			if (table == null) {
				result = bqc.UQ();
			} else {
				found = bqc.ti(table.k());
				if (found == null) {
					result = table;
				} else {
					result = found;
				}
			}
			return result;
		}
		/// <summary>
		/// Stores the column's metadata type under its name unless DZ.Kn rejects it, and adds k()
		/// to w when Nr holds; columns missing from eji add nothing.
		/// </summary>
		private void CollectColumnTypes(Nxv column) {
			NIN table = ResolveTable(column);
			string name = column.E();
			eN meta = eji.E(table.m().ToLower());
			if (!(meta == null || !meta.F(name))) {
				string type = ZD.T(meta.g(name));
				if (!DZ.Kn(type)) {
					ejj.L(name, type);
				}
				if (meta.Nr(name)) {
					this.w.L(column.k(), column.k());
				}
			}
		}
		/// <summary>
		/// A qualified star records every column of its resolved table; an unqualified one records
		/// every column of the UQ() table and of each joined table, skipping any table for which
		/// jW(), jC() or jv() is true.
		/// </summary>
		private void CollectStarColumnTypes(NIJ star) {
			NIN table;
			eN meta;
			int index;
			string name, type;
			NSL select;
			Nkw<NIN> tables;
			NIN candidate;
			NxL join;
			if (star.jD() != null) {
				table = ResolveTable(star);
				meta = eji.E(table.m().ToLower());
				if (meta != null) {
					for (index = 0;index < meta.r(); ++index) {
						name = meta.u(index);
						type = ZD.T(meta.J(index));
						if (!DZ.Kn(type)) {
							ejj.L(name, type);
						}
						if (meta.Nr(name)) {
							this.w.L(name, name);
						}
					}
				}
			} else {
				select = (NSL)(object)bqc;
				tables = new Nkw<NIN>();
				candidate = select.UQ();
				if (!(candidate.jW() || candidate.jC() || candidate.jv())) {
					tables.Add(candidate);
				}
				NPw<NxL> joins =select.jX().o();
				try {
					while(joins.MoveNext()) {
						join = joins.Current;
						candidate = join.w();
						if (!(candidate.jW() || candidate.jC() || candidate.jv())) {
							tables.Add(candidate);
						}
					}
				} finally {if (joins != null) ((IDisposable)joins).Dispose();}
				fwL<NIN> tableEnumerator = tables.d();
				try {
					while(tableEnumerator.MoveNext()) {
						table = tableEnumerator.Current;
						meta = eji.E(table.m().ToLower());
						if (meta == null) {
							continue;
						}
						for (index = 0;index < meta.r(); ++index) {
							name = meta.u(index);
							type = ZD.T(meta.J(index));
							if (!DZ.Kn(type)) {
								ejj.L(name, type);
							}
							if (meta.Nr(name)) {
								this.w.L(name, name);
							}
						}
					}
				} finally {if (tableEnumerator != null) ((IDisposable)tableEnumerator).Dispose();}
			}
		}
		private string QuoteColumnName(string name, bool fromSubquery) {
			string[] parts;
			fJk builder;
			string part, result;
			// A subquery column becomes one backticked safe alias: "a.b" is not a plain
			// identifier, so it renders as "`_evdefen_N`". Otherwise each dotted part is quoted
			// separately, so "a.b" renders as "`a`.`b`".
			if (fromSubquery) {
				result = "`" + GetSafeAlias(name) + "`";
			} else {
				parts = DZ.ht(name, '.');
				builder = new fJk();
				foreach(string item in parts) {
					part = item;
					if (builder.r() != 0) {
						builder.ii(".");
					}
					builder.ii("`").ii(part).ii("`");
				}
				result = builder.ToString();
			}
			return result;
		}
		public override void tV(NSL node) {
			// The base rendering runs first; the edits that follow work on the builders it has
			// filled.
			base.tV(node);
			if (node is NSm) {
				bqh.Of(0, '(');
				bqh.ii(')');
				base.I.Of(0, '(');
				base.I.ii(')');
			}
			if (this.f) {
				base.u.J(0);
				bqi.J(0);
				A.J(0);
			}
			// Each distinct queued column adds "(c IS NULL OR c IS NOT NULL)", joined by " AND ".
			// This is true for every row but names the partition column; when bqf already holds
			// text, the group is wrapped in " AND (" and ")".
			if (requirePartitionFilter && ejk.UK() > 0 && !this.f) {
				bool hasWhere = bqf.r() > 0;
				if (hasWhere) {
					bqf.ii(" AND (");
				}
				bool first = true;
				// Tracks columns already written, so two tables yielding "`t`.`ds`" produce one
				// condition.
				fNL<string, string> seen = new fNL<string, string>();
				fwL<string> columns = ejk.d();
				try {
					while(columns.MoveNext()) {
						string column = columns.Current;
						if (seen.ContainsKey(column)) {
							continue;
						}
						seen.L(column, column);
						if (!first) {
							bqf.ii(" AND ");
						}
						first = false;
						bqf.ii("(").ii(column).ii(" IS NULL OR ");
						bqf.ii(column).ii(" IS NOT NULL)");
					}
				} finally {if (columns != null) ((IDisposable)columns).Dispose();}
				if (hasWhere) {
					bqf.ii(")");
				}
			}
		}
		public override string jY() {
			string name = base.jY();
			string result;
			// Adds empty parentheses when bqc.c().E() is 0, so a call with no arguments still
			// renders as a call.
			bool noArguments = bqc.c().E() == 0;
			if (noArguments) {
				result = name + "()";
			} else {
				result = name;
			}
			return result;
		}
		public override string UA(NPv<NPY> columns) {
			NPv<NPY> list = columns;
			// Complex wrapping starts from the select's J() flag and is also switched on when any
			// jK() expression fails c(), meaning it is a record, geography or repeated field.
			bool wrapComplex = (object)bqc is NSL && ((NSL)(object)bqc).J();
			NSL select;
			NPv<NPe> expressions;
			NPe expression;
			if (!(wrapComplex || !((object)bqc is NSL))) {
				select = (NSL)(object)bqc;
				expressions = select.jK();
				NPw<NPe> expressionEnumerator = expressions.o();
				try {
					while(expressionEnumerator.MoveNext()) {
						expression = expressionEnumerator.Current;
						if (!c(expression)) {
							wrapComplex = true;
							break;
						}
					}
				} finally {if (expressionEnumerator != null) ((IDisposable)expressionEnumerator).Dispose();}
			}
			eN meta;
			NIN table;
			bool expand;
			int index;
			Nxv field;
			string name;
			NPY column, original;
			string sql, result;
			NPw<NPY> columnEnumerator;
			// A lone star is replaced by an explicit column list only if some column is a
			// partition pseudo-column, or if wrapping is on and some column is complex; otherwise
			// the original list goes through unchanged.
			if (this.IsSelectStarFromSingleTable()) {
				table = ResolveTableRef(bqc.UQ());
				meta = this.I(table);
				expand = false;
				for (index = 0; index < meta.r(); index++) {
					field = new Nxv(table, meta.u(index));
					if (E(meta.u(index))) {
						expand = true;
						break;
					}
					if (wrapComplex && !c(field)) {
						expand = true;
						break;
					}
				}
				if (expand) {
					list = new NPv<NPY>();
					for (index = 0; index < meta.r();index++) {
						name = meta.u(index);
						// Expanded columns are built unqualified from metadata names and, when
						// wrapping is on, pass through g with type registration.
						column = this.WithSafeAlias(new Nxv(name));
						if (wrapComplex) {
							list.Add((NPY)(object)g(column, true));
						} else {
							list.Add(column);
						}
					}
				}
			} else {
				list = new NPv<NPY>();
				columnEnumerator = columns.o();
				try {
					while(columnEnumerator.MoveNext()) {
						original = columnEnumerator.Current;
						column = this.WithSafeAlias(original);
						if (wrapComplex) {
							list.Add((NPY)(object)g(column, true));
						} else {
							list.Add(column);
						}
					}
				} finally {if (columnEnumerator != null) ((IDisposable)columnEnumerator).Dispose();}
			}
			// Types are collected from the final list, so expanded or wrapped columns register
			// under the names that will appear in the output.
			if ((object)bqc is NSL) {
				columnEnumerator = list.o();
				try {
					while(columnEnumerator.MoveNext()) {
						original = columnEnumerator.Current;
						if ((object)original is NIJ) {
							this.CollectStarColumnTypes((NIJ)(object)original);
						} else if ((object)original is Nxv) {
							this.CollectColumnTypes((Nxv)(object)original);
						}
					}
				} finally {if (columnEnumerator != null) ((IDisposable)columnEnumerator).Dispose();}
			}
			// Partition aliasing and U=1 apply only while base.UA renders the list; both are reset
			// afterwards, so later clauses render bare partition columns and can substitute select
			// aliases.
			aliasPartitionColumns = true;
			U = 1;
			sql = base.UA(list);
			U = 0;
			aliasPartitionColumns = false;
			result = sql;
			return result;
		}
		public override string UO(Nxv column) {
			NIN table = ResolveTable(column);
			string name = column.E();
			bool unaliased = DZ.tn(column.k(), name);
			fJk builder;
			string upperName, alias;
			NIN parent;
			NPY selected;
			string rendered;
			Nwq fieldMeta;
			NIN resolved;
			eN tableMeta;
			string typeName, result;
			// For example `_partitiontime` on aliased table t renders as "`t`._PARTITIONTIME AS
			// `_evdefen_PartitionTime`" in the select list, while a jW() table gets just the
			// backticked generated alias.
			if (this.E(name)) {
				builder = new fJk();
				upperName = name.ToUpper();
				alias = upperName.Equals("_PARTITIONDATE") ? "_evdefen_PartitionDate" : "_evdefen_PartitionTime";
				if (column.jD() != null) {
					parent = column.jD();
					if (parent.jq()) {
						builder.ii(UM(parent));
					} else {
						builder.ii("`").ii(parent.S()).ii("`");
					}
					builder.ii(".");
				}
				if (table.jW()) {
					builder.ii("`").ii(alias).ii("`");
				} else {
					builder.ii(upperName);
					if (aliasPartitionColumns && unaliased) {
						builder.ii(" AS `").ii(alias).ii("`");
					}
				}
				result = builder.ToString();
			} else {
				// Outside the select list, an unqualified name matching a renamed select item is
				// replaced by that item's expression: an Nxv loses its alias through H, and any
				// other kind is rendered whole through base.RN.
				if (U == 0 && !((object)column is NIJ)) {
					selected = this.FindAliasedSelectItem(column);
					if (!(selected == null || E(selected.E()))) {
						if ((object)selected is Nxv) {
							column = (Nxv)(object)this.H(selected);
						} else {
							U++;
							rendered = base.RN(selected);
							U--;
							return rendered;
						}
					}
				}
				fieldMeta = null;
				resolved = ResolveTableRef(column.jD());
				tableMeta = this.I(resolved);
				if (!((object)column is NIJ)) {
					fieldMeta = tableMeta == null ? null : tableMeta.T(column.E());
				}
				builder = new fJk();
				if (column.jD() != null) {
					if (resolved.jq()) {
						builder.ii(UM(resolved));
					} else {
						builder.ii("`").ii(resolved.S()).ii("`");
					}
				}
				if (builder.r() > 0) {
					builder.ii(".");
				}
				if ((object)column is NIJ) {
					builder.ii("*");
				} else if (fieldMeta != null && DZ.th(fieldMeta.UQ("other:arraychild"), false)) {
					typeName = ejl.GG(uA.w(fieldMeta.w()));
					return "CAST(NULL AS " + typeName + ")";
				} else if (fieldMeta != null) {
					builder.ii(QuoteColumnName(fieldMeta.o(), resolved.jW()));
				} else {
					builder.ii(QuoteColumnName(column.E(), resolved.jW()));
				}
				result = builder.ToString();
			}
			return result;
		}
		public override string tZ(NPv<NPe> items) {
			NPv<NPe> list = new NPv<NPe>();
			NPw<NPe> itemEnumerator =items.o();
			try {
				while(itemEnumerator.MoveNext()) {
					NPe item =itemEnumerator.Current;
					// Conditions become a CASE function with arguments null, the condition,
					// literal "1", an NxN wrapper of the condition, literal "0" and NIA.S();
					// fields pass through g without registering types.
					if (item is NPc) {
						NPv<NPe> arguments = new NPv<NPe>();
						arguments.Add(null);
						arguments.Add(item);
						arguments.Add(new NIA((NIw)4, "1"));
						arguments.Add(new NxN((NPe)item));
						arguments.Add(new NIA((NIw)4, "0"));
						arguments.Add(NIA.S());
						NxI caseExpression = new NxI("CASE", arguments);
						list.Add(caseExpression);
					} else if (item is Nxv) {
						list.Add(g(item, false));
					} else {
						list.Add(item);
					}
				}
			} finally {if (itemEnumerator != null) ((IDisposable)itemEnumerator).Dispose();}
			string result = base.tZ(list);
			return result;
		}
		public override string Uh(NPv<NSv> items) {
			NPv<NSv> list = new NPv<NSv>();
			NPw<NSv> itemEnumerator =items.o();
			try {
				while(itemEnumerator.MoveNext()) {
					NSv item =itemEnumerator.Current;
					NPe expression = item.a();
					// Each item is rebuilt around its expression after g, keeping m(), g() and b()
					// unchanged.
					list.Add(new NSv(g(expression, false), item.m(), item.g(), item.b()));
				}
			} finally {if (itemEnumerator != null) ((IDisposable)itemEnumerator).Dispose();}
			string result = base.Uh(list);
			return result;
		}
		private bool IsNullLiteral(NPe expression) {
			NIv value = null;
			// Only NIA literals or expressions with jA() set are inspected; their jB().d() must
			// equal 1.
			if (expression is NIA || expression.jA()) {
				value = expression.jB();
			}
			bool result;
			if (value == null) {
				result = false;
			} else {
				result = value.d() == (NIw)1;
			}
			return result;
		}
		public override string UU(NIA literal) {
			// Calls the base Uj, so the escaping in this class's Uj override is not applied here.
			string result = base.Uj(literal);
			return result;
		}
		public override string UP(Nxf field) {
			string result = oK(field.jO());
			return result;
		}
		public override string Ut(NSI expression) {
			string left, right, result;
			// Null operands collapse the whole expression to NULL. With left "`x`" and right "3",
			// code 5 gives "MOD(`x`, 3)"; other codes give "(`x` op 3)" using y().
			if (expression.T() == (NSu)0) {
				result = B.S(expression);
			} else if (IsNullLiteral(expression.H())) {
				result = "NULL";
			} else if (IsNullLiteral(expression.E())) {
				result = "NULL";
			} else {
				left = oK(expression.H());
				right = oK(expression.E());
				if (DZ.tn(left, "null") || DZ.tn(right, "null")) {
					result = "NULL";
				} else {
					if (expression.T() == (NSu)5) {
						result = "MOD(" + left + ", " + right + ")";
					} else {
						result = "(" + left + " " + expression.y() + " " + right + ")";
					}
				}
			}
			return result;
		}
		public override string Ul(NxI function) {
			// The previous flag is restored after both B.d and the fallback, so partition columns
			// inside function calls render without an AS clause.
			bool previous = aliasPartitionColumns;
			aliasPartitionColumns = false;
			string sql = B.d(function);
			string result;
			if (DZ.Kn(sql)) {
				sql = base.Ul(function);
			}
			aliasPartitionColumns = previous;
			result = sql;
			return result;
		}
		private string FormatComparisonValue(NPY column, NPe value, eN meta) {
			fJk builder;
			NPe[] items;
			int index;
			Nwq fieldMeta;
			bool withZone;
			string formatted, format;
			NIA literal;
			string result;
			// Lists render element by element as "(a, b)", using the same column metadata for
			// each.
			if ((object)value is NxS) {
				builder = new fJk();
				builder.ii("(");
				items = ((NxS)(object)value).o();
				for (index = 0; index < items.Length; index++) {
					if (index > 0) {
						builder.ii(", ");
					}
					builder.ii(FormatComparisonValue(column, items[index], meta));
				}
				builder.ii(")");
				result = builder.ToString();
			} else {
				// Callers make sure meta has this column, since fieldMeta is used without a null
				// check.
				fieldMeta = meta.T(column.E());
				withZone = fieldMeta.w() == 6 && DZ.th(fieldMeta.UQ("other:timestamp"), false);
				formatted = null;
				switch (fieldMeta.w()) {
					// Type 6 is formatted with microseconds, plus an offset when other:timestamp
					// is set; if formatting yields nothing, the value is cast to TIMESTAMP or
					// DATETIME instead.
					case 6:
					format = withZone ? "yyyy-MM-dd HH:mm:ss.ffffffzzz" : "yyyy-MM-dd HH:mm:ss.ffffff";
					formatted = FormatDateValue(value, format, false);
					if (DZ.Kn(formatted)) {
						if (withZone) {
							result = "CAST(" + oK(value) + " AS TIMESTAMP)";
						} else {
							result = "CAST(" + oK(value) + " AS DATETIME)";
						}
					} else {
						result = formatted;
					}
					break;
					case 5:
					formatted = FormatDateValue(value, "", false);
					if (DZ.Kn(formatted)) {
						result = "CAST(" + oK(value) + " AS DATE)";
					} else {
						result = formatted;
					}
					break;
					case 17:
					formatted = FormatDateValue(value, "", false);
					if (DZ.Kn(formatted)) {
						result = "CAST(" + oK(value) + " AS TIME)";
					} else {
						result = formatted;
					}
					break;
					// Boolean column: a literal of kind 11 becomes TRUE only when its text is "1",
					// and kinds 3 and 16 render their text upper-cased, defaulting to FALSE.
					case 3:
					if (value is NIA) {
						literal = (NIA)(object)value;
						switch (literal.u()) {
							case 11:
							result = DZ.tn(literal.jB().r("0"), "1") ? "TRUE" : "FALSE";
							break;
							case 3:
							case 16:
							result = literal.jB().r("FALSE").ToUpper();
							break;
							default:
							result = base.oK(value);
							break;
						}
					} else {
						result = base.oK(value);
					}
					break;
					case 2:
					case 8:
					case 10:
					case 11:
					case 12:
					case 15:
					// For these types a literal of kind 16 is written as its raw text, unquoted,
					// defaulting to NULL; everything else uses base.oK.
					if (!((object)value is NIA && ((NIA)(object)value).u() == (byte)16)) {
						result = base.oK(value);
					} else {
						result = value.jB().r("NULL");
					}
					break;
					default:
					result = base.oK(value);
					break;
				}
			}
			return result;
		}
		public override string UX(NPc condition) {
			NPZ comparison;
			NPe left, right;
			NPY column;
			NPe value;
			NIN table;
			eN meta;
			string formatted, result;
			if ((object)condition is NPZ) {
				comparison = (NPZ)(object)condition;
				left = comparison.H();
				right = comparison.k();
				column = null;
				value = null;
				// Operators 7 and 8 go straight to the base. A null literal on either side renders
				// FALSE, which is the result an equality-style comparison with NULL never matching
				// would give.
				if (comparison.n() == (NDD)8 || comparison.n() == (NDD)7) {
					result = base.UX(comparison);
				} else if (this.IsNullLiteral(left) || this.IsNullLiteral(right)) {
					result = "FALSE";
				} else {
					if ((object)left is Nxv) {
						column = (Nxv)(object)left;
						value = right;
					} else if ((object)right is Nxv) {
						column = (Nxv)(object)right;
						value = left;
					}
					if (column == null) {
						result = base.UX(comparison);
					} else {
						table = ResolveTableRef(column.jD());
						meta = this.I(table);
						if (!(meta != null && meta.F(column.E()))) {
							result = base.UX(comparison);
						} else {
							formatted = FormatComparisonValue(column, value, meta);
							// The column stays on the side where it appeared, so the operator text
							// from c() keeps its meaning.
							if ((object)left is Nxv) {
								result = RV(column) + " " + comparison.c() + " " + formatted;
							} else {
								result = formatted + " " + comparison.c() + " " + RV(column);
							}
						}
					}
				}
			} else {
				result = base.UX(condition);
			}
			return result;
		}
		public override string Uj(NIA literal) {
			NIv value;
			string text;
			fJk builder;
			int index;
			char ch;
			string result;
			if (literal.v() && !bqd.q()) {
				result = base.Uj(literal);
			} else {
				value = literal.jB();
				// String values are single-quoted, with CR and LF written as \r and \n and with
				// backslash and quote escaped by a backslash: it's becomes 'it\'s'.
				if (value.d() == (NIw)2) {
					text = value.r("");
					builder = new fJk("'");
					for (index = 0;index < text.Length; index++) {
						ch = text[index];
						if (ch == '\r') {
							builder.ii("\\r");
						} else if (ch == '\n') {
							builder.ii("\\n");
						} else {
							if (ch == '\\' || ch == '\'') {
								builder.ii('\\');
							}
							builder.ii(ch);
						}
					}
					builder.ii("'");
					result = builder.ToString();
				} else {
					result = base.Uj(literal);
				}
			}
			return result;
		}
		private string FormatDateValue(NPe value, string format, bool option) {
			fJk builder;
			NPe item;
			string text;
			BA date;
			NIv formattedValue;
			string result;
			bool isList = value is NxS;
			if (isList) {
				builder = new fJk();
				builder.ii("(");
				foreach(var entry in ((NxS)(object)value).o()) {
					item = entry;
					if (builder.r() > 0) {
						builder.ii(", ");
					}
					builder.ii(FormatDateValue(item, format, option));
				}
				builder.ii(")");
				result = builder.ToString();
			} else if (value is NIA) {
				text = value.jB().r((string)null);
				date = null;
				try	{
					// A parse failure returns null, which makes FormatComparisonValue fall back to
					// a CAST of the original literal.
					date = BA.r(text, option, true);
				} catch(Exception) {
					return null;
				}
				// The parsed value is reformatted with the given format and rendered as a literal
				// of kind 5 through oK.
				formattedValue = new NIv((NIw)5, date.S(format, option));
				result = oK(new NIA(formattedValue));
			} else {
				result = null;
			}
			return result;
		}
		private NIN ResolveTableRef(NIN table) {
			NIN found, result;
			if (table == null) {
				result = bqc.UQ();
			} else {
				found = bqc.ti(table.k());
				if (found == null) {
					result = table;
				} else {
					result = found;
				}
			}
			return result;
		}
		protected internal eN I(NIN table) {
			// Tables for which jW() is true have no metadata, so callers get null.
			if (table.jW()) {
				return null;
			}
			string server = table.v();
			string catalog = table.E();
			string schema = table.S();
			try	{
				// Splits or normalizes the three name parts; a Bu exception leaves the raw parts
				// in place.
				string[] parts = THB.g(server, catalog, schema, false);
				server = parts[0];
				catalog = parts[1];
				schema = parts[2];
			} catch(Bu) {
				// Ignore exceptions if the dataset has no server/catalog/schema information
			}
			if (metaObject != null) {
				try {
					// Any failure building metadata from metaObject falls through to the eji
					// lookup.
					eN meta = new eN(metaObject.BC(server, catalog, schema));
					return meta;
				} catch(Exception) {
				}
			}
			return eji.E(table.m().ToLower());
		}
		private NPY FindAliasedSelectItem(Nxv column) {
			NPY selected;
			// Only unqualified columns are matched. A select item found by name is ignored when
			// its E() equals its k(), since it is not renamed, or when it is the same Nxv as the
			// column.
			if (column.jD() != null) {
				selected = null;
			} else {
				selected = bqc.p(null, column.E());
				bool bothQualified = selected != null && selected.jD() != null && column.jD() != null;
				bool sameColumn = ((object)selected is Nxv) && selected.E().Equals(column.E()) && selected.jt() == column.jt() && selected.k().Equals(column.k()) && (!bothQualified || selected.jD().k()
						.Equals(column.jD().k()));
				bool ignore = selected == null || selected.E().Equals(selected.k()) ? true : sameColumn;
				if (ignore == true) {
					selected = null;
				}
			}
			return selected == null ? null : selected;
		}
		/// <summary>
		/// Creates a copy of a select item without its alias.
		/// </summary>
		/// <param name="column">
		/// a NPY object.
		/// </param>
		/// <returns>
		/// The NPY object without its alias.
		/// </returns>
		protected internal NPY H(NPY column) {
			// Stars and items without jt() are returned as they are; each aliased kind is rebuilt
			// with a null alias and a final flag of false.
			bool keep = (object)column is NIJ || !(column.jt());
			NPY result;
			if (keep) {
				result = column;
			} else {
				keep = (object)column is Nxv;
				if (keep) {
					Nxv field = (Nxv)(object)column;
					result = new Nxv(field.jD(), field.E(), null, field.jG(), false);
				} else {
					keep = (object)column is NxI;
					if (keep) {
						NxI function = (NxI)(object)column;
						result = new NxI(function.E(), null, function.F(), false, function.y());
					} else {
						keep = (object)column is Nxf;
						if (keep) {
							Nxf literal = (Nxf)(object)column;
							result = new Nxf(null, (NIA)(object)literal.jO());
						} else {
							keep = (object)column is NSZ;
							if (keep) {
								NSZ condition = (NSZ)(object)column;
								result = new NSZ(null, (NIr)(object)condition.jO());
							} else {
								keep = (object)column is NSS;
								if (keep) {
									NSS arithmetic = (NSS)(object)column;
									result = new NSS(null, (NSI)(object)arithmetic.jO());
								} else {
									result = null;
								}
							}
						}
					}
				}
			}
			return result == null ? null : result;
		}
		protected internal bool E(string name) {
			// Matches the two partition pseudo-column names as compared by DZ.tn.
			bool result = DZ.tn(name, "_PARTITIONDATE") || DZ.tn(name, "_PARTITIONTIME");
			return result;
		}
		protected internal bool c(NPe expression) {
			// Non-fields, fields without metadata and fields without other:dataType count as
			// simple; a field typed record or geography, or in repeated mode, does not.
			bool isField = (object)expression is Nxv;
			bool result;
			if (!isField) {
				result = true;
			} else {
				Nxv field = (Nxv)(object)expression;
				NIN table = ResolveTableRef(field.jD());
				eN meta = this.I(table);
				Nwq fieldMeta = meta == null ? null : meta.T(field.E());
				isField = fieldMeta == null;
				if (isField) {
					result = true;
				} else {
					string dataType = fieldMeta.UQ("other:dataType");
					string mode = fieldMeta.UQ("other:mode");
					if (DZ.Kn(dataType)) {
						result = true;
					} else {
						result = !DZ.tn(dataType, "record") && !DZ.tn(dataType, "geography") && !DZ.tn(mode, "repeated");
					}
				}
			}
			return result;
		}
		protected internal NPe g(NPe expression, bool register) {
			bool complex = !this.c(expression);
			NPe result;
			if (!complex) {
				result = expression;
			} else {
				Nxv field = (Nxv)(object)expression;
				NIN table = ResolveTableRef(field.jD());
				eN meta = this.I(table);
				Nwq fieldMeta = meta.T(field.E());
				string dataType = DZ.tE(fieldMeta.UQ("other:dataType"), "").ToUpper();
				string mode = DZ.tE(fieldMeta.UQ("other:mode"), "").ToUpper();
				string alias = field.k();
				// With register set, the alias maps to "string:" plus THB.I of the upper-cased
				// type and mode; a record field aliased "addr" is stored as "string:" +
				// THB.I("RECORD", mode).
				if (register) {
					string typeName = THB.I(dataType, mode);
					ejj.L(alias, "string:" + typeName);
				}
				NPv<NPe> arguments =new NPv<NPe>();
				arguments.Add(field);
				// The wrapper keeps the field's alias, so the JSON string comes out under the same
				// output name.
				result = new NxI("TO_JSON_STRING", alias, arguments);
			}
			return result;
		}
	}
}
