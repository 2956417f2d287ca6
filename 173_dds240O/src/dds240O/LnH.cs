/*
 * Executes data-changing statements against a target table. uq first rewrites the statement. uc
 * then checks permissions, columns and literal types, and stores in x the mode chosen by B. uW
 * dispatches on x to single execution (F), staged bulk load (ExecuteBulk), one queued batch
 * (ExecuteBatchManager) or one execution per row (ExecuteMultiple). The bulk path stages rows in
 * the store from G.LI() and reads each run's outcome rows back from sq.bkt through Q; F and jN can
 * also write outcome rows there when UpdateLastResultInfo is on. Column metadata is fetched once
 * through jq, and uK releases the source table and any result held in pendingResult.
 */
namespace dds240O {
	using System;
	
	internal class LnH : Lqq {
		/// <summary>
		/// Execution mode picked by B and read by uW: 0 runs F, 1 runs ExecuteBulk, 3 runs
		/// ExecuteBatchManager, and any other value runs ExecuteMultiple.
		/// </summary>
		protected internal int x;
		/// <summary>
		/// Setting key whose text B reads to override the mode that LW computes.
		/// </summary>
		protected internal ggB bzt = (ggB) 69;
		/// <summary>
		/// Column metadata cached by jq on its first call; later calls return it whatever schema
		/// they pass.
		/// </summary>
		protected internal ggg[] bzu;
		/// <summary>
		/// Result kept by jN when bit 32 of j is set, in place of disposing the reader; uK disposes
		/// it and clears the field.
		/// </summary>
		private Xy pendingResult;
		/// <summary>
		/// Set in ur when the PreBuildBatchParameters option is present; ExecuteBatchManager then
		/// clears each row's parameter collection right after queueing it.
		/// </summary>
		protected internal bool bzv = false;
		/// <summary>
		/// Cache for uI; zero marks it as not yet computed.
		/// </summary>
		protected internal int Y = 0;
		/// <summary>
		/// Loaded in ur from setting 152; when true, a failed jq lookup in an execution path falls
		/// back to BuildColumns. This field is distinct from base.I, a gtt used as the table in the
		/// statements built here.
		/// </summary>
		protected internal bool I = false;
		public LnH() {
			this.x = 0;
		}
		public override void ur() {
			base.ur();
			this.I = G.XD((ggB) 152, false);
			string[] options = G.XL((ggB) 84, null);
			bool preBuild = jd.Wk(options, "PreBuildBatchParameters");
			if (preBuild) {
				this.bzv = true;
			}
		}
		/// <summary>
		/// Post-execution cleanup: drops the source query's table from the store when bya is set
		/// and a source query exists. It then disposes pendingResult and swallows its errors, so
		/// base.uK still runs.
		/// </summary>
		public override void uK() {
			sq store;
			gtt table;
			bool check = this.uy();
			if (check) {
				check = this.bya;
				if (check) {
					store = G.LI();
					table = this.uV();
					check = table != null && store.J(table);
					if (check) {
						store.m(table);
					}
				}
			}
			check = this.pendingResult != null;
			if (check) {
				try {
					this.pendingResult.Oy();
				} catch (System.Exception) {
				}
				// Cleared so that a second uK call does not dispose the same result again.
				this.pendingResult = null;
			}
			base.uK();
		}
		/// <summary>
		/// Dispatches on the mode stored by uc; mode 2 and any unrecognised value both reach
		/// ExecuteMultiple.
		/// </summary>
		protected internal override Xy uW() {
			Xy result;
			bool check = !(this.x == 0);
			if (check) {
				check = !(this.x == 1);
				if (check) {
					check = !(this.x == 3);
					if (check) {
						result = this.ExecuteMultiple();
					}
					else {
						result = this.ExecuteBatchManager();
					}
				}
				else {
					result = this.ExecuteBulk();
				}
			}
			else {
				result = this.F();
			}
			return result;
		}
		/// <summary>
		/// Single execution. Reuses the prepared bxu when both bxu and bxv exist; otherwise it
		/// refreshes base.I, builds a request and prepares bxu before executing with base.a and j.
		/// </summary>
		protected internal Xy F() {
			jz executor = this.h();
			Xy result;
			bool check;
			gOR request;
			System.Exception error;
			sq store;
			int columnCount;
			OkR row;
			gtt table;
			Xy finalResult;
			try {
				check = this.bxu == null || this.bxv == null;
				if (!check) {
					result = executor.pc(this.bxu, base.a, this.j);
				}
				else {
					base.I = base.T();
					request = new gOR(this.H, this.bxx, null, base.J());
					this.bxu = this.LA(executor, request);
					result = executor.pc(this.bxu, base.a, this.j);
				}
			}
			catch (System.Exception ex) {
				error = ex;
				// Only with UpdateLastResultInfo on and no source query, a failure row goes to
				// sq.bkt: Success false, the error text third, 0 fifth, the same positions jN
				// fills on success.
				check = G.Xt("UpdateLastResultInfo", false);
				if (check) {
					check = !this.uy();
					if (check) {
						store = G.LI();
						this.J();
						columnCount = store.n().jD();
						row = new OkR();
						row.Add("false");
						row.Add(null);
						row.Add(jd.wi(error));
						row.Add(null);
						row.Add("0");
						// Pads to the store's column count; with 8 columns the five fixed entries
						// get three trailing nulls.
						while (row.T() < columnCount) {
							row.Add(null);
						}
						store.Y(sq.bkt, row);
					}
				}
				// The original exception always propagates; recording it never replaces it.
				throw;
			}
			finally {
				// Runs on success and on failure, so the source table is dropped even when
				// execution throws.
				check = this.bya && this.uy();
				if (check) {
					store = G.LI();
					table = this.uV();
					check = table != null && store.J(table);
					if (check) {
						store.m(table);
					}
				}
			}
			// InvalidateCache logs and swallows its own errors; if anything still escapes, the
			// result is disposed before rethrowing so it is not leaked.
			try {
				this.InvalidateCache();
				finalResult = result;
			}
			catch (System.Exception) {
				check = result != null;
				if (check) {
					try {
						result.Oy();
					}
					catch (System.Exception) {
					}
				}
				throw;
			}
			return finalResult;
		}
		/// <summary>
		/// Clears sq.bkt before base.uS when S is set and a source query exists.
		/// </summary>
		protected internal override void uS() {
			bool check = this.S && this.uy();
			if (check) {
				this.J();
			}
			base.uS();
		}
		/// <summary>
		/// Calls E only when G.xv() is false, the same gate used by uc and part of uq.
		/// </summary>
		protected internal override void uA() {
			bool check = G.xv();
			if (!check) {
				this.E();
			}
		}
		/// <summary>
		/// Rewrite, check and planning step; when G.xv() is true all of it is skipped and x keeps
		/// its current value.
		/// </summary>
		protected internal override void uc() {
			string[] checks;
			LPH values;
			bool check = G.xv();
			if (!check) {
				this.E();
				// base.I is refreshed from base.T() whenever uq reports a rewrite.
				check = this.uq();
				if (check) {
					base.I = base.T();
				}
				// The permission check in o runs only when c is set and G.xW().E() is false.
				check = G.xW().E() || !this.c;
				if (!check) {
					this.o();
				}
				// Setting 186 names the checks ValidateColumns applies (ReadOnly, Nullable,
				// NotExists); a null or empty list skips them.
				checks = G.XL((ggB) 186, null);
				check = G.xW().E() || checks == null || !(checks.Length > 0);
				if (!check) {
					ValidateColumns(this.H.T(), this.jq(this.R()), checks);
				}
				// Literal type checks run only with setting 188 on and no bound parameters, that
				// is, base.a null or with a() equal to 0.
				check = G.xW().E() || !G.XD((ggB) 188, false) || base.a == null || base.a.a() != 0;
				if (!check) {
					P((LAn) this.H.T(), this.jq(this.R()));
				}
				check = this.uy();
				if (check) {
					values = this.H.T();
					// With a source query, a non-empty column list must match the query's column
					// count: 3 columns against a 2-column query throws, while an empty list
					// passes.
					check = values.Sj().a() > 0 && !(values.Sj().a() == values.s().Sj().a());
					if (check) {
						throw PH.l("Core", "Column count does not match value count.",  new object[0]);
					}
				}
				// The mode is chosen after the rewrites and checks above, so B sees the final
				// statement.
				this.x = this.B();
			}
		}
		/// <summary>
		/// Rejects the statement when byb is set, G.tk(yP.g) is false and H.T() exists. Then,
		/// unless G.xv() holds, it rejects statements with a source query when uf is false.
		/// </summary>
		protected internal override void uN() {
			base.uN();
			bool check = this.byb && !G.tk(yP.g) && this.H.T() != null;
			if (check) {
				throw this.T("InsertStatement", "INSERT");
			}
			check = G.xv();
			if (!check) {
				check = this.uy() && !this.uf();
				if (check) {
					throw PH.l("", PH.h("Batch operations are not supported.",  new object[0]),  new object[0]);
				}
			}
		}
		/// <summary>
		/// Feeds the reader to the statistics object, optionally records one success row per
		/// statistics row in sq.bkt, and returns a new result carrying only the affected-row count.
		/// </summary>
		protected internal override Xy jN(Xy reader) {
			reader = base.jN(reader);
			LOs statistics = G.Lb();
			statistics.Y(base.I, this.H, reader);
			sq store;
			LCd<OWV> rows;
			int rowIndex;
			OWV item;
			OkR info;
			LCd<ggg> columns;
			int columnIndex;
			bool check = G.Xt("UpdateLastResultInfo", false);
			if (check) {
				check = !this.uy();
				if (check) {
					this.J();
					store = G.LI();
					rows = statistics.x();
					rowIndex = 0;
					while (rowIndex < rows.jD()) {
						item = rows.rc(rowIndex);
						info = new OkR();
						info.Add("true");
						info.Add(null);
						info.Add(null);
						info.Add(null);
						info.Add("" + statistics.k());
						columns = store.n();
						// Positions 0 to 4 are the fixed entries above; every later store column
						// is filled by name from the statistics row.
						columnIndex = 5;
						while (columnIndex < columns.jD()) {
							info.Add(item.WH(columns.rc(columnIndex).d()));
							++columnIndex;
						}
						store.Y(sq.bkt, info);
						++rowIndex;
					}
				}
			}
			// The count is read before the reader may be disposed below.
			int affected = reader.OI();
			// With bit 32 of j set, the statistics result is kept for uK and the reader is not
			// disposed here; otherwise the reader is disposed now.
			check = (this.j & 32) > 0;
			if (check) {
				this.pendingResult = statistics.s();
			}
			else {
				reader.Oy();
			}
			Xy result = new Lkm(G, null).F(affected).B();
			return result;
		}
		/// <summary>
		/// Rewrites the statement and reports whether anything changed; each step's result is
		/// OR-ed, so one change makes the call return true.
		/// </summary>
		public override bool uq() {
			LVL normalizer;
			bool changed;
			string[] fields;
			LAk transformer;
			LPH values;
			bool result;
			bool check;
			check = G.xv();
			if (!check) {
				normalizer = new LVL(G);
				check = G.Xt("AllowNormalizeBitAsBool", false);
				if (check) {
					// Metadata is passed to the normalizer only under AllowNormalizeBitAsBool;
					// J(H) runs only when OS reports a change.
					normalizer.T(this.jq(this.R()));
				}
				check = normalizer.OS(this.H);
				if (check) {
					this.J(this.H);
				}
			}
			changed = this.ResolveSourceQuery();
			// The field list comes from bxt setting 79 when uu() holds, else from LAk.cbk.
			fields = this.uu() ? ((string[]) this.bxt.Lc((ggB) 79)) : LAk.cbk;
			transformer = LAk.T(fields);
			this.v(this.H, transformer);
			changed |= transformer.KF();
			changed |= base.uq();
			// Kind 4 is the one o maps to INSERT; implicit columns are expanded only when there is
			// no column list and no source query.
			check = this.H.s() == (gtU) 4;
			if (check) {
				values = this.H.T();
				check = G.xW().E() || values.Sj().a() != 0 || values.s() != null;
				if (!check) {
					changed |= this.ExpandImplicitColumns(values);
				}
			}
			result = changed;
			return result;
		}
		/// <summary>
		/// True when the statement carries a source query, H.T().s().
		/// </summary>
		protected internal virtual bool uy() {
			bool result = this.H != null && this.H.T() != null && this.H.T().s() != null;
			return result;
		}
		/// <summary>
		/// Table of that source query, or null when any link in the chain is missing.
		/// </summary>
		protected internal virtual gtt uV() {
			LzU query;
			gtt table;
			bool check = this.H == null || this.H.T() == null || this.H.T().s() == null;
			if (!check) {
				query = this.H.T().s();
				table = query.Sr();
			}
			else {
				table = null;
			}
			return table;
		}
		/// <summary>
		/// True when setting 15 equals General or the statement options include BULK_INSERT; both
		/// uN and LW use it.
		/// </summary>
		protected internal virtual bool uf() {
			bool result = jd.We("General", G.tB((ggB) 15)) || jd.Wk(G.tg(this.H.C()), "BULK_INSERT");
			return result;
		}
		/// <summary>
		/// Builds the statement Q runs after staging: INSERT INTO target (a, b) SELECT a, b FROM
		/// source. The source name is gtF.yf applied to base.I, and both names are formatted by KP.
		/// </summary>
		protected internal virtual string Lq(Lyk<LAP> columns, ggg[] metadata) {
			LyL formatter = LyL.F();
			string columnList = formatter.Z(columns);
			OFj sql = new OFj();
			sql.WW("INSERT INTO ").WW(formatter.KP(base.I)).WW(" (").WW(columnList).WW(") ").WW("SELECT ").WW(columnList).WW(" FROM " + formatter.KP(gtF.yf(base.I)));
			string result = sql.ToString();
			return result;
		}
		/// <summary>
		/// Returns 0 for statements with a source query. Otherwise LW's mode stands when
		/// jd.tP(setting) holds; NONE, BULK, MULTIPLE and BATCH_MANAGER force 0, 1, 2 and 3, and
		/// any other text keeps LW's mode.
		/// </summary>
		protected internal int B() {
			int mode;
			string setting;
			int result;
			bool check = this.uy();
			if (check) {
				result = 0;
				return result;
			}
			mode = this.LW(this.R(), this.H.C());
			setting = G.tB(this.bzt);
			check = jd.tP(setting);
			if (check) {
				return mode;
			}
			check = jd.We(setting, "NONE");
			if (check) {
				mode = 0;
			}
			else {
				check = jd.We(setting, "BULK");
				if (check) {
					mode = 1;
				}
				else {
					check = jd.We(setting, "MULTIPLE");
					if (check) {
						mode = 2;
					}
					else {
						check = jd.We(setting, "BATCH_MANAGER");
						if (check) {
							mode = 3;
						}
					}
				}
			}
			result = mode;
			return result;
		}
		/// <summary>
		/// Mode from the row count: non-LPH statements and single rows give 0. With several rows,
		/// General in setting 15 gives 3, then uf gives 1, else 2. Example: three rows, setting not
		/// General, BULK_INSERT option present gives 1.
		/// </summary>
		protected internal virtual int LW(yX schema, LAn statement) {
			LPH insert;
			Lyk<LAy[]> rows;
			int result;
			bool check = !(statement is LPH);
			if (check) {
				result = 0;
				return result;
			}
			insert = (LPH) statement;
			rows = insert.Y();
			check = rows.a() <= 1;
			if (check) {
				result = 0;
			}
			else {
				check = jd.We("General", G.tB((ggB) 15));
				if (check) {
					result = 3;
				}
				else {
					check = this.uf();
					if (check) {
						result = 1;
					}
					else {
						result = 2;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Permission check on the target, skipped without base.I. Unless G.tJ(8) holds, any
		/// matching view rejects the statement. Then, with exactly one matching table, the
		/// statement kind picks a property that must not come out false.
		/// </summary>
		protected internal void o() {
			gOU[] objects;
			string operation;
			string permission;
			bool check = base.I == null;
			if (!check) {
				check = G.tJ((ggB) 8);
				if (!check) {
					objects = this.v(this.R(), "VIEW");
					check = objects == null || !(objects.Length > 0);
					if (!check) {
						throw PH.l("Statement", "Views cannot be inserted, updated or deleted.",  new object[0]);
					}
				}
				objects = this.v(this.R(), "TABLE");
				// Zero or several matching tables skip the permission check entirely.
				check = objects == null || !(objects.Length == 1);
				if (!check) {
					operation = null;
					permission = null;
					check = !(this.H.s() == (gtU) 4);
					if (check) {
						check = !(this.H.s() == (gtU) 6);
						if (check) {
							check = !(this.H.s() == (gtU) 3);
							if (check) {
								check = !(this.H.s() == (gtU) 5);
								if (!check) {
									permission = "IsUpsertable";
									operation = "UPSERT";
								}
							}
							else {
								permission = "IsDeletable";
								operation = "DELETE";
							}
						}
						else {
							permission = "IsUpdateable";
							operation = "UPDATE";
						}
					}
					else {
						permission = "IsInsertable";
						operation = "INSERT";
					}
					// Kinds other than 3 to 6 leave permission null and pass; otherwise the
					// property value goes to jd.Ws with true as its second argument.
					check = permission == null || jd.Ws(objects[0].uj(permission), true);
					if (!check) {
						string errorCode = "ExecutionException";
						string message = "Unable to perform \'{0}\' operation on \'{1}\' table.";
						object[] arguments = new object[2];
						arguments[0] = operation;
						arguments[1] = base.I.m();
						throw PH.l(errorCode, message, arguments);
					}
				}
			}
		}
		/// <summary>
		/// Computes and caches Ldd.i(G, 1); a zero result is not cached and is recomputed on the
		/// next call. ExecuteBulk calls it for each kind-1 literal.
		/// </summary>
		protected internal virtual int uI() {
			int result;
			bool check = this.Y == 0;
			if (check) {
				this.Y = Ldd.i(G, 1);
			}
			result = this.Y;
			return result;
		}
		protected internal override ggg[] jq(yX schema) {
			ggg[] result;
			bool check = this.bzu == null;
			if (check) {
				this.bzu = schema.tV(base.I.P(), base.I.Y(), base.I.m());
			}
			result = this.bzu;
			return result;
		}
		/// <summary>
		/// Executes with fresh preparation: regenerates the query text from its statement, binds
		/// parameters when there are any, replaces bxu with a newly prepared form and executes with
		/// m(). The caller must dispose the result.
		/// </summary>
		protected internal Xy s(LzX query, gOC parameters) {
			LAn statement = query.C();
			query = LzX.d(LyL.F().Ki(statement));
			this.jA(query);
			jz executor;
			gOR request;
			Xy result;
			bool check = parameters != null && parameters.a() > 0;
			if (check) {
				this.l(query, parameters, this.bxt.Lr());
			}
			executor = this.h();
			request = new gOR(query, this.g(), null, null);
			this.bxu = this.LA(executor, request);
			result = executor.pc(this.bxu, parameters, this.m());
			return result;
		}
		/// <summary>
		/// Removes sq.bkt from the store when present, then calls store.i(); called before each run
		/// that writes or reads outcome rows there.
		/// </summary>
		protected internal void J() {
			sq store = G.LI();
			bool check = store.J(sq.bkt);
			if (check) {
				store.m(sq.bkt);
			}
			store.i();
		}
		/// <summary>
		/// Turns the outcome rows in sq.bkt into a count. Successful rows add their AffectedRows,
		/// and a negative count adds 1. The first failed row throws with its ErrorStatusCode, or
		/// BatchException, and its ErrorMessage. Example: rows (true, 5), (true, -1), (true, 2)
		/// give 8.
		/// </summary>
		protected internal Xy Q(LzX query, gOC parameters) {
			this.J();
			// The execution result is disposed at once; only the rows left in sq.bkt are read.
			this.s(query, parameters).Oy();
			sq store = G.LI();
			sR reader = store.C(sq.bkt);
			int affected = 0;
			int successIndex = reader.DG("Success");
			int affectedIndex = reader.DG("AffectedRows");
			int messageIndex = reader.DG("ErrorMessage");
			int statusIndex = reader.DG("ErrorStatusCode");
			while (reader.Dz()) {
				int rowCount = jd.WU(reader.DV(affectedIndex), 1);
				bool success = jd.Ws(reader.DV(successIndex), false);
				if (success) {
					affected += rowCount >= 0 ? rowCount : 1;
					continue;
				}
				string errorCode = jd.WL(reader.DV(statusIndex), "BatchException");
				string message = reader.DV(messageIndex);
				// A failed row without a message still throws, with a generic text.
				bool check = jd.tP(message);
				if (check) {
					throw PH.l(errorCode, "An unknown exception occurred.",  new object[0]);
				}
				throw PH.l(errorCode, message,  new object[0]);
			}
			Xy result = new Lkm(G, null).F(affected).B();
			return result;
		}
		/// <summary>
		/// Finds objects named like the target. Catalog and schema come from base.I, else from bxt,
		/// with an empty fallback turned into null. TABLE queries tf and any other kind queries tI;
		/// the result is null when base.I is null.
		/// </summary>
		protected internal gOU[] v(yX schema, string kind) {
			string catalog;
			string schemaName;
			gOU[] result;
			bool check = !(base.I == null);
			if (!check) {
				result = null;
				return result;
			}
			check = jd.tP(base.I.P());
			if (!check) {
				catalog = base.I.P();
			}
			else {
				catalog = this.bxt.Oz();
				check = catalog == null || catalog.Length != 0;
				if (!check) {
					catalog = null;
				}
			}
			check = jd.tP(base.I.Y());
			if (!check) {
				schemaName = base.I.Y();
			}
			else {
				schemaName = this.bxt.LH();
				check = schemaName == null || schemaName.Length != 0;
				if (!check) {
					schemaName = null;
				}
			}
			check = !jd.We(kind, "TABLE");
			if (!check) {
				result = schema.tf(catalog, schemaName, base.I.m());
			}
			else {
				result = schema.tI(catalog, schemaName, base.I.m());
			}
			return result;
		}
		/// <summary>
		/// Queues one parameterised statement per row in the batch from G.tY, executes once and
		/// sums the per-statement counts. The first per-statement error is thrown, and batch.tI
		/// runs in every case.
		/// </summary>
		private Xy ExecuteBatchManager() {
			Hg batch = G.tY(this.H.C());
			LPj selected;
			// Rows come from H.T() for kind 4 and from H.qK() for other kinds, as in the other two
			// paths.
			if (!(this.H.s() == (gtU) 4)) {
				selected = this.H.qK();
			}
			else {
				selected = this.H.T();
			}
			LPj source = selected;
			Lyk<LAP> columns = source.Sj();
			ggg[] metadata = null;
			System.Exception error;
			ggg[] targets;
			Lyk<LAy[]> rows;
			OFj sql;
			LyL formatter;
			int index;
			LzX statement;
			int affected;
			int rowCount;
			gOC parameters;
			LAy[] values;
			int column;
			object value;
			int[] counts;
			Xy result;
			try {
				metadata = this.jq(this.R());
			}
			catch (System.Exception ex) {
				error = ex;
				bool fallback = this.I;
				if (fallback) {
					try {
						metadata = this.BuildColumns(source.Sj());
					}
					catch (System.Exception) {
						throw error;
					}
				}
				else {
					throw error;
				}
			}
			// targets[column] below relies on MatchColumns yielding one entry per statement
			// column, in the same order.
			targets = this.MatchColumns(columns, metadata);
			rows = source.Y();
			sql = new OFj();
			formatter = LyL.F();
			// Verb from sL.Z, target name, column list, then one placeholder per column; three
			// columns give VALUES (@p0, @p1, @p2).
			sql.WW(sL.Z(this.H.s())).WW(" INTO ").WW(base.I.h()).WW(" (").WW(formatter.Z(columns)).WW(") VALUES (");
			index = 0;
			while (index < columns.a()) {
				if (index != 0) {
					sql.WW(", ");
				}
				sql.WW("@p" + index);
				++index;
			}
			sql.WW(")");
			statement = LzX.d(sql.ToString());
			affected = 0;
			rowCount = rows.a();
			index = 0;
			while (index < rowCount) {
				parameters = new gOC(rowCount);
				values = rows.d(index);
				column = 0;
				while (column < values.Length) {
					value = values[column].SN().d();
					parameters.Add(new gOF("@p" + column, targets[column].C(), value));
					++column;
				}
				batch.pN(null, statement, parameters);
				// Each row slot is nulled once queued, and the list is cleared after the loop.
				rows.a(index, null);
				if (this.bzv) {
					parameters.Clear();
				}
				++index;
			}
			rows.Clear();
			try {
				// A null counts array leaves the affected count at 0.
				counts = batch.tz();
				if (counts != null) {
					index = 0;
					while (index < counts.Length) {
						error = batch.Xc(index);
						if (error == null) {
							affected += counts[index];
						}
						else {
							throw error;
						}
						++index;
					}
				}
			}
			finally {
				batch.tI();
			}
			result = new Lkm(G, null).F(affected).B();
			return result;
		}
		/// <summary>
		/// Stages every row into a store table shaped by the matched columns, then runs Q with the
		/// statement from Lq. The staging table is removed and store.T() called whether or not that
		/// succeeds.
		/// </summary>
		private Xy ExecuteBulk() {
			LPj selected;
			if (!(this.H.s() == (gtU) 4)) {
				selected = this.H.qK();
			}
			else {
				selected = this.H.T();
			}
			LPj source = selected;
			gtt table = base.I;
			Lyk<LAP> columns = source.Sj();
			sq store = G.LI();
			PV converter = G.Lj();
			ggg[] metadata = null;
			System.Exception error;
			Lyk<LAy[]> rows;
			int rowIndex;
			LAy[] values;
			OkR row;
			int columnIndex;
			gtX literal;
			Xy result;
			try {
				metadata = this.jq(this.R());
			}
			catch (System.Exception ex) {
				error = ex;
				bool fallback = this.I;
				if (fallback) {
					try {
						metadata = this.BuildColumns(source.Sj());
					}
					catch (System.Exception) {
						throw error;
					}
				}
				else {
					throw error;
				}
			}
			try {
				store.s(table, this.MatchColumns(source.Sj(), metadata));
				rows = source.Y();
				rowIndex = 0;
				while (rowIndex < rows.a()) {
					values = rows.d(rowIndex);
					row = new OkR();
					columnIndex = 0;
					while (columnIndex < values.Length) {
						// Only gtV value nodes are accepted; any other value throws with the
						// column's name.
						if (values[columnIndex] is gtV) {
							literal = values[columnIndex].SN();
							// Literal kind 1 becomes Ldd.T(null, uI()); Ogk values pass through,
							// and all others go through converter.MO.
							if ((gtB) 1 == literal.B()) {
								row.Add(Ldd.T(null, this.uI()));
							}
							else {
								if (literal.d() is Ogk) {
									row.Add(literal.d());
								}
								else {
									row.Add(converter.MO(literal.d()));
								}
							}
						}
						else {
							string errorCode = "Core";
							string message = "Invalid value for the insert column \'{0}\'";
							object[] arguments = new object[1];
							arguments[0] = columns.d(columnIndex).P();
							throw PH.l(errorCode, message, arguments);
						}
						++columnIndex;
					}
					store.Y(table, row);
					++rowIndex;
				}
				result = this.Q(LzX.d(this.Lq(columns, null)), null);
			}
			finally {
				store.m(table);
				store.T();
			}
			return result;
		}
		/// <summary>
		/// Executes the statement once per row with that row's parameters, summing OI of each
		/// result. Each result is disposed even when reading its count throws.
		/// </summary>
		private Xy ExecuteMultiple() {
			LPj selected;
			if (!(this.H.s() == (gtU) 4)) {
				selected = this.H.qK();
			}
			else {
				selected = this.H.T();
			}
			LPj source = selected;
			Lyk<LAP> columns = source.Sj();
			ggg[] metadata = null;
			System.Exception error;
			Lyk<LAy[]> rows;
			OFj sql;
			LyL formatter;
			int index;
			int affected;
			LAy[] values;
			gOC parameters;
			int column;
			object value;
			Xy partial;
			Xy result;
			try {
				// Matching sits inside the try, so a matching failure also triggers the
				// BuildColumns fallback.
				metadata = this.MatchColumns(columns, this.jq(this.R()));
			}
			catch (System.Exception ex) {
				error = ex;
				bool fallback = this.I;
				if (fallback) {
					try {
						metadata = this.BuildColumns(columns);
					}
					catch (System.Exception) {
						throw error;
					}
				}
				else {
					throw error;
				}
			}
			rows = source.Y();
			sql = new OFj();
			formatter = LyL.F();
			sql.WW(sL.Z(this.H.s())).WW(" INTO ").WW(base.I.h()).WW(" (").WW(formatter.Z(columns)).WW(") VALUES (");
			index = 0;
			while (index < columns.a()) {
				if (index != 0) {
					sql.WW(", ");
				}
				sql.WW("@p" + index);
				++index;
			}
			sql.WW(")");
			affected = 0;
			index = 0;
			while (index < rows.a()) {
				values = rows.d(index);
				parameters = new gOC();
				column = 0;
				while (column < values.Length) {
					value = values[column].SN().d();
					gOF parameter = new gOF("@p" + column, metadata[column].C(), value);
					parameters.Add(parameter);
					++column;
				}
				partial = null;
				try {
					partial = this.s(LzX.d(sql.ToString()), parameters);
					affected += partial.OI();
				}
				finally {
					bool check = partial != null;
					if (check) {
						partial.Oy();
					}
				}
				++index;
			}
			result = new Lkm(G, null).F(affected).B();
			return result;
		}
		/// <summary>
		/// Pairs statement columns with metadata by name, in statement order; with setting 62 on,
		/// entries come from the statement columns alone. Otherwise an unmatched column adds
		/// nothing and several matches add all of them, so the result can differ in length from
		/// columns.
		/// </summary>
		private ggg[] MatchColumns(Lyk<LAP> columns, ggg[] metadata) {
			bool useStatementColumns = G.XD((ggB) 62, false);
			yk matched = new yk();
			LAP column;
			ggg candidate;
			ggg[] result;
			LyC<LAP> enumerator = columns.Y();
			bool check;
			try {
				while (enumerator.MoveNext()) {
					column = enumerator.Current;
					check = useStatementColumns;
					if (!check) {
						ggg[] candidates = metadata;
						int index = 0;
						while (index < candidates.Length) {
							candidate = candidates[index];
							check = !jd.We(column.P(), candidate.d());
							if (!check) {
								matched.x(candidate);
							}
							++index;
						}
					}
					else {
						matched.x(new ggg(column.P(), column.Q()));
					}
				}
			}
			finally {
				check = enumerator != null;
				if (check) {
					((IDisposable) enumerator).Dispose();
				}
			}
			result = matched.B();
			return result;
		}
		/// <summary>
		/// Builds metadata from each column's literal: name from m(), label from P(), type from the
		/// literal's m(), and the last value from G.DA() for that type.
		/// </summary>
		private ggg[] BuildColumns(Lyk<LAP> columns) {
			yk built = new yk();
			eV types = G.DA();
			int index = 0;
			while (index < columns.a()) {
				LAP column = columns.d(index);
				gtX literal = column.Sq().SN();
				string name = column.m();
				string label = column.P();
				built.x(new ggg(name, name, label, label, literal.m(), types.Y(literal.m())));
				++index;
			}
			ggg[] result;
			result = built.B();
			return result;
		}
		/// <summary>
		/// Invalidates entries for the target's name when G.LD().Q(false) returns a cache; errors
		/// are logged at level 4 and swallowed, so the statement's result stands.
		/// </summary>
		private void InvalidateCache() {
			try {
				sn cache = G.LD().Q(false);
				bool check = cache == null;
				if (!check) {
					cache.a(jd.LK(base.I.m()));
				}
			}
			catch (System.Exception ex) {
				G.pL(4, FR.Pe, Pj.n("Cache failed: {0}", new object[] {jd.wi(ex)}), new object[0]);
			}
		}
		/// <summary>
		/// When the source query passes E(), resolves it through sd.m and writes the resolved form
		/// back if resolved.P().E() is false; returns whether it was written back.
		/// </summary>
		private bool ResolveSourceQuery() {
			bool changed = false;
			LAn statement = this.H.C();
			bool check = statement is LPH && ((LPH) statement).s() != null;
			if (check) {
				check = ((LPH) statement).s().E();
				if (check) {
					LzX query = new LzX((LAn) ((LPH) statement).s());
					LzX resolved = sd.m(query, this);
					changed = !resolved.P().E();
					check = changed;
					if (check) {
						((LPH) this.H.C()).a(resolved.P());
					}
				}
			}
			bool result = changed;
			return result;
		}
		/// <summary>
		/// Checks each insert column matched by name. ReadOnly rejects columns where w() holds,
		/// Nullable rejects the gtX.w() literal where v() is false, and NotExists rejects unmatched
		/// columns. Returns at once when insert or metadata is null.
		/// </summary>
		private static void ValidateColumns(LPH insert, ggg[] metadata, string[] checks) {
			bool checkReadOnly, checkNullable, checkExists;
			LAP column;
			bool found;
			ggg candidate;
			bool check = !(insert != null && metadata != null);
			if (check) {
				return;
			}
			checkReadOnly = jd.Wc(checks, "ReadOnly") > -1;
			checkNullable = jd.Wc(checks, "Nullable") > -1;
			checkExists = jd.Wc(checks, "NotExists") > -1;
			LyC<LAP> enumerator = insert.Sj().Y();
			try {
				while (enumerator.MoveNext()) {
					column = enumerator.Current;
					found = false;
					ggg[] candidates = metadata;
					int index = 0;
					while (index < candidates.Length) {
						candidate = candidates[index];
						check = !jd.We(column.P(), candidate.d());
						if (!check) {
							found = true;
							if (checkReadOnly && candidate.w()) {
								string errorCode = "ReadOnlyException";
								string message = "Column [{0}] could not be inserted. This column is read-only.";
								object[] arguments = new object[1];
								arguments[0] = column.P();
								throw PH.l(errorCode, message, arguments);
							}
							// The comparison is by reference, so only the gtX.w() instance counts.
							if (checkNullable && !candidate.v() && object.ReferenceEquals(column.Sq().SN(), gtX.w())) {
								string errorCode = "NullableException";
								string message = "Column [{0}] could not be inserted. This column can`t be null.";
								object[] arguments = new object[1];
								arguments[0] = column.P();
								throw PH.l(errorCode, message, arguments);
							}
						}
						++index;
					}
					check = !checkExists ? true : found;
					if (!check) {
						string errorCode = "NotExistsException";
						string message = "Column [{0}] could not be inserted. This column doesn\'t exist.";
						object[] arguments = new object[1];
						arguments[0] = column.P();
						throw PH.l(errorCode, message, arguments);
					}
				}
			}
			finally {
				check = enumerator != null;
				if (check) {
					((IDisposable) enumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// Checks each literal's kind against the matched column's data type code and throws on a
		/// mismatch; kinds 0, 1 and any unlisted kind pass. Type 13 is accepted by every checked
		/// kind.
		/// </summary>
		protected internal static void P(LAn statement, ggg[] metadata) {
			bool check = !(statement != null && metadata != null);
			if (check) {
				return;
			}
			LyC<LAP> enumerator = statement.Sj().Y();
			try {
				while (enumerator.MoveNext()) {
					LAP column = enumerator.Current;
					ggg[] candidates = metadata;
					int index = 0;
					while (index < candidates.Length) {
						ggg candidate = candidates[index];
						check = !jd.We(column.P(), candidate.d());
						if (!check) {
							LAy valueNode = column.Sq();
							gtX literal = valueNode.SN();
							gtB literalKind = literal.B();
							int dataType = candidate.C();
							switch (literalKind) {
							case (gtB) 2:
								// Kind 2 passes for types 16, 23, 9 and 13; otherwise gLB.E on the
								// node, or types 17, 5 and 6, let it through. Example: type 3 with
								// gLB.E false throws.
								check = 16 != dataType && 23 != dataType && 9 != dataType && 13 != dataType;
								if (check) {
									if (gLB.E(valueNode)) {
										break;
									}
									check = 17 != dataType && 5 != dataType && 6 != dataType;
									if (!check) {
										break;
									}
									string errorCode = "";
									string message = "Can not insert or update the illegal value \'{0}\' to the column \'{1}({2})\'.";
									object[] arguments = new object[3];
									arguments[0] = literal.P((string) null);
									arguments[1] = candidate.d();
									arguments[2] = LWU.B(dataType);
									throw PH.l(errorCode, message, arguments);
								}
								break;
							case (gtB) 3:
								check = 3 != dataType && 13 != dataType;
								if (check) {
									string errorCode = "";
									string message = "Can not insert or update the illegal value \'{0}\' to the column \'{1}({2})\'.";
									object[] arguments = new object[3];
									arguments[0] = literal.P((string) null);
									arguments[1] = candidate.d();
									arguments[2] = LWU.B(dataType);
									throw PH.l(errorCode, message, arguments);
								}
								break;
							case (gtB) 4:
								// Kind 4 is rejected for the types LWU.F or LWU.d report, unless
								// the type is 13.
								check = (LWU.F(dataType) || LWU.d(dataType)) && !(13 == dataType);
								if (check) {
									string errorCode = "";
									string message = "Can not insert or update the illegal value \'{0}\' to the column \'{1}({2})\'.";
									object[] arguments = new object[3];
									arguments[0] = literal.P((string) null);
									arguments[1] = candidate.d();
									arguments[2] = LWU.B(dataType);
									throw PH.l(errorCode, message, arguments);
								}
								break;
							case (gtB) 5:
								check = 17 != dataType && 5 != dataType && 6 != dataType && 13 != dataType;
								if (check) {
									string errorCode = "";
									string message = "Can not insert or update the illegal value \'{0}\' to the column \'{1}({2})\'.";
									object[] arguments = new object[3];
									arguments[0] = literal.P((string) null);
									arguments[1] = candidate.d();
									arguments[2] = LWU.B(dataType);
									throw PH.l(errorCode, message, arguments);
								}
								break;
							case (gtB) 6:
								check = 1 != dataType && 13 != dataType;
								if (check) {
									string errorCode = "";
									string message = "Can not insert or update the illegal value \'{0}\' to the column \'{1}({2})\'.";
									object[] arguments = new object[3];
									arguments[0] = literal.P((string) null);
									arguments[1] = candidate.d();
									arguments[2] = LWU.B(dataType);
									throw PH.l(errorCode, message, arguments);
								}
								break;
							case (gtB) 0:
								break;
							case (gtB) 1:
								break;
							}
							// Ends the metadata scan at the first name match.
							break;
						}
						++index;
					}
				}
			}
			finally {
				check = enumerator != null;
				if (check) {
					((IDisposable) enumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// Builds a column list from the writable metadata columns for a statement without one;
		/// several rows must all match the first row's length. A single row pairs columns with
		/// values, while several rows list columns alone. Example: id (not writable), a, b with row
		/// (1, 2) gives a=1, b=2; row (1) throws.
		/// </summary>
		private bool ExpandImplicitColumns(LPH insert) {
			Lyk<LAP> expanded = new Lyk<LAP>();
			bool singleRow = true;
			Lyk<LAy[]> rows = insert.Y();
			int expectedLength, rowIndex;
			LAy[] values;
			ggg[] metadata;
			int columnIndex;
			ggg candidate;
			string name;
			bool result;
			// At least one row is needed, since rows.d(0) is read below.
			bool check = rows.a() > 1;
			if (check) {
				expectedLength = rows.d(0).Length;
				rowIndex = 0;
				while (rowIndex < rows.a()) {
					values = rows.d(rowIndex);
					check = values.Length == expectedLength;
					if (!check) {
						throw PH.l("", PH.h("The number of columns for each row in a table value constructor must be the same.",  new object[0]),  new object[0]);
					}
					++rowIndex;
				}
				singleRow = false;
			}
			check = rows.d(0).Length > 0;
			if (check) {
				metadata = this.jq(this.R());
				values = rows.d(0);
				int valueIndex = 0;
				columnIndex = 0;
				while (columnIndex < metadata.Length) {
					// Stops once every value is paired and a writable column remains; the later
					// length check turns that into an error.
					if (!(valueIndex < values.Length) && IsWritable(metadata[columnIndex])) {
						break;
					}
					candidate = metadata[columnIndex];
					check = !IsWritable(candidate);
					if (!check) {
						name = candidate.d();
						check = !singleRow;
						if (!check) {
							expanded.Add(new LPF(name, values[valueIndex++]));
						}
						else {
							expanded.Add(new LPF(name));
						}
					}
					++columnIndex;
				}
				// The value count must equal the columns produced, and the whole metadata must
				// have been walked.
				check = values.Length != expanded.a() || !(columnIndex == metadata.Length);
				if (!check) {
					insert.jI(expanded);
					result = true;
				}
				else {
					throw PH.l("", PH.h("Column name or number of supplied values does not match table definition.",  new object[0]),  new object[0]);
				}
			}
			else {
				// An empty first row leaves the statement unchanged.
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Counts a column as writable only when neither rn() nor w() holds; ExpandImplicitColumns
		/// skips the others.
		/// </summary>
		private static bool IsWritable(ggg column) {
			bool result = !column.rn() && !column.w();
			return result;
		}
	}
}
