/*
 * Builds statement text and bind variables for a server, runs them through NBJ, and reads file
 * format options for GET and PUT. Nev's u prepares the text and keeps the id NBJ.U returns on a
 * Neu result. nQ reuses that id: it rewrites the text in PrepareStatement, picks one of four
 * binding methods by statement type and connection state, executes through NBJ.B, and keeps an
 * execution id. yB later hands that id to NBJ.P, so it must follow nQ. Neh sends GET and PUT
 * statements to a Nez helper and passes any other statement to Nev. NeL fills its fields from
 * option rows, from a DESC FILE FORMAT query or from fixed defaults.
 */
#region Using Directives

using System;

using owo1gb;
using owo62b;
using owo7bg;
using owo8wr;
using ACV.O19v;
using AUE4.O19v;
using owo20e;
using owo22t;
using owo35i;
using owo38y;
using owo46i;
using owo57l;
using owo68g;
using owo69j;
using owo83p;
using owo230p;
using owo266d;
using owo274c;
using owo277c;
using owo310p;
using owo321w;
using owo322t;
using owo327a;
using owo328f;
using owo343h;
using owo374v;
using owo375f;
using owo377i;
using owo392d;
using owo436h;
using owo447c;
using owo450c;
using owo476g;
using owo491u;
using owo495o;
using owo512t;
using owo532q;
using owo533t;
using owo552u;
using owo588w;
using owo598l;
using owo601l;
using owo602v;
using owo605w;
using owo619o;
using owo620w;
using owo623m;
using owo643i;
using owo681v;
using owo693p;
using owo694f;
using owo697k;
using owo709h;
using owo711b;
using owo714i;
using owo715o;
using owo719i;
using owo920c;
using owo918b;
using owo730v;
using owo731f;
using owo734d;
using owo735e;
using owo736i;
using owo782h;
using owo983q;
using owo860t;
using owo862t;
using owo874o;
using owo877l;
using owo912v;
using owo913v;
using owo914m;
using owo916c;
using owo965k;
using owo943d;
using owo947g;
using owo945v;
using owo946d;
using owo955t;
using owo958u;
using owo959v;
using owo966m;
using owo1014e;
using owo1032v;
using owo1093v;
using owo1103v;
using owo1152s;
using owo1153b;
using owo1182u;
using owo1186u;
using owo1217v;
using owo1255t;
using owo1257s;
using owo1292t;
using owo1299m;
using owo1354s;
using owo1356s;
using owo1452f;
using owo1478g;
using owo1480g;
using owo1493a;
using owo1514g;
using owo1518d;
using owo1533d;
using owo1535d;
using owo1536d;
using owo1537d;
using owo1555d;
using owo1591c;
using owo1794q;
using owo1805l;
using owo1843t;
using owo1857o;
using owo1931w;
using owo1935h;
using owo1942c;
using owo1954m;
using owo1961d;
using owo1964c;
using owo1978i;
using owo2135l;
using owo2213u;
using owo2271u;
using owo2272u;
using owo2274u;
using owo2275u;
using owo2280u;
using owo2281u;
using owo2283u;
using owo2284u;
using owo2287u;
using owo2289u;
using owo2647d;
using owo2665d;
using owo2783u;
using owo2874c;
using owo3024u;
using owo3480u;
using owo3616u;
using owo8wf;
using owo8wg;
using owo8wh;
using owo8wq;
using owo8wz;
using owo8x0;
using owo8x2;
using owo8x4;
using owo8x5;
using owo8x6;
using owo8x8;
using owo8x9;
using owo8xa;
using owo8xb;
using owo8xc;
using owo8xd;
using owo8xf;
using owo8xi;
using owo8xj;
using owo8xm;
using owo8xv;
using owo8xx;
using owo8y0;
using owo8y1;
using owo8y3;
using owo8y4;
using owo8y5;
using owo8y6;
using owo8y8;
using owo8y9;
using owo8ya;
using owo8yb;
using owo8yc;
using owo8yd;
using owo8yf;
using owo8yh;
using owo8yi;
using owo8yj;
using owo8yk;
using owo8yl;
using owo8ym;
using owo8yq;
using owo8yt;
using owo8yu;
using owo8yv;
using owo8yw;
using owo8yy;
using owo8yz;
using owo8z0;
using owo8z1;
using owo8z2;
using owo8z3;
using owo8z4;
using owo8z5;
using owo8z6;
using owo8z7;
using owo8z8;
using owo8z9;
using owo8zb;
using owo8zc;
using owo8zd;
using owo8ze;
using owo8zh;
using owo8zi;
using owo8zj;
using owo8zk;
using owo8zl;
using owo8zm;
using owo8ze1;
using owo8ze2;
using owo8ze3;
using owo8ze4;
using owo8ze5;
using owo8ze6;
using owo8ze7;
using owo8ze8;
using owo8ze9;
using owo8zea;
using owo8zeb;
using owo8zec;
using owo8zed;
using owo8zee;
using owo8zef;
using owo8zei;
using owo8zej;
using owo8zek;
using owo8zel;
using owo8zem;
using owo8zen;
using owo8zeo;
using owo8zep;
using owo8zeq;
using owo8zer;
using owo8zes;
using owo8zet;
using owo8zeu;
using owo8zev;
using owo8zew;
using owo8zex;
using owo8zey;
using owo8zez;
using owo8zfa;
using owo8zfb;
using owo8zfc;
using owo8zfd;
using owo8zfe;
using owo8zff;
using owo8zfg;
using owo8zfh;
using owo8zfi;
using owo8zfj;
using owo8zfk;
using owo8zfl;
using owo8zfm;
using owo8zfn;
using owo8zfohmzfm;
using owo8zfpeohn;
using owo8zfqheoe;
using owo8zfradch;
using owo8zfsaeoh;
using owo8zftmehc;
using owo8zfucmdg;
using owo8zfvala;
using owo8zfwqd8z;
using owo8zfxbad9;
using owo8zfylc0i;
using owo8zfzmc2j;
using owo8zg0cz8w;
using owo8zg1c75x;
using owo8zg2czm5;
using owo8zg3cz2c;
using owo8zg4c03x;
using owo8zg5c9mz;
using owo8zg6c1zq;
using owo8zg7c1iu;
using owo8zg8c156;
using owo8zg9c555;
using owo8zga9169;
using owo8zgb94lj;
using owo8zgc8vce;
using owo8zgd8twm;
using owo8zge8ban;
using owo8zgf88lp;
using owo8zgg87nx;
using owo8zgh8768;
using owo8zgi83hz;
using owo8zgj7stz;
using owo8zgk7shp;
using owo8zgl7o5t;
using owo8zgm7o8n;
using owo8zgn6qmm;
using owo8zgoj1tm;

#endregion

namespace owo240q {
	/// <summary>Statement executed on the server, with its bind variables sent alongside the statement text.</summary>
	internal class Nev : sN {

		/// <summary>
		/// Mode value for which nQ passes false as the async flag to NBJ.B, whatever the
		/// useasyncquery property says.
		/// </summary>
		public static readonly int k = 16;

		/// <summary>Statement text sent to the server.</summary>
		protected internal string h;

		/// <summary>Value returned by the executed statement and passed on when the statement is finished.</summary>
		private string executionId;

		/// <summary>Value returned when the statement was prepared.</summary>
		private string preparedId;

		/// <summary>Statement text as given.</summary>
		private string originalText;

		/// <summary>Value of the <c>_persist_client_timestamp_mapping</c> property.</summary>
		private string timestampMapping;

		/// <summary>Value of the <c>BindingType</c> property.</summary>
		private string bindingType;

		/// <summary>Current connection.</summary>
		protected internal vc n;
	
		/// <summary>
		/// Keeps the connection, the statement text and the properties used for binding variables.
		/// </summary>
		public Nev(vc connection, mRL command) : base(connection, command) {
			n = connection;
			// Read once here; PrepareStatement sends it unchanged for RYQ statements of type 35.
			originalText = command.m().u();
			timestampMapping = n.dd("_persist_client_timestamp_mapping");
			bindingType = n.dd("BindingType");
		}

		/// <summary>
		/// Builds h with the prepared flag set and a fresh mRD, then asks NBJ.U for a description
		/// of h. Only a Neu result stores preparedId, which later makes nQ pass a true prepared
		/// flag to PrepareStatement.
		/// </summary>
		public mRW u() {
			this.PrepareStatement(true, new mRD());
			Xf result = NBJ.U(h, n, null, null, null, true, null);
			// Any other result yields a null description and leaves preparedId as it was.
			bool prepared = result is Neu;
			mRW description;
			if (prepared) {
				Neu statement = (Neu)result;
				preparedId = statement.yx();
				description = new mRW(mRf.S(statement.WU()), statement.yj());
			}
			else {
				description = null;
			}
			return description;
		}

		/// <summary>
		/// Chooses the binding from the names PrepareStatement returns, the statement type and the
		/// connection's Jx and ll state, then executes h with preparedId. It stores the execution
		/// id that yB uses.
		/// </summary>
		public virtual Xf nQ(mRD parameters, int mode) {
			// JQ.Wx(preparedId) decides the prepared flag, so calling u first changes how
			// BuildMerge builds its values.
			string[] names = this.PrepareStatement(!JQ.Wx(preparedId), parameters);
			eYR statement = this.ll().m().S();
			meB stmtType = this.ll().m().h();
			bool useAsync;
			Ruu variables;
			Neu executed;
			Xf result;
			// Any other mode reads the connection's useasyncquery property, which defaults to
			// false.
			if (mode == k) {
				useAsync = false;
			}
			else {
				useAsync = n.IM("useasyncquery", false);
			}

			variables = null;
			// Type 35 never binds variables. It runs only when Jx or ld is true, and otherwise
			// throws RpW.
			bool check = stmtType != (meB)35;
			if (check) {
				// With no names or no parameters, only type 31 binds, by parameter direction.
				// Every other type is sent with null variables.
				check = names == null || parameters == null;
				if (!check) {
					// When Jx or ld is true, every name is bound as ANY and a missing value
					// throws. Otherwise types 18 and 19 use BindNamedParameters and the rest use
					// BindTypedParameters.
					check = n.Jx() || this.ld();
					if (!check) {
						check = stmtType != (meB)19 && !(stmtType == (meB)18);
						if (!check) {
							variables = this.BindNamedParameters(names, parameters);
						}
						else {
							variables = this.BindTypedParameters(statement, names, parameters);
						}
					}
					else {
						variables = this.BindAnyParameters(names, parameters);
					}
				}
				else {
					// Type 31 pairs with the CALL text from BuildCall, whose markers count the
					// same direction 0 and 2 parameters.
					check = !(stmtType == (meB)31);
					if (!check) {
						variables = this.BindProcedureParameters(parameters);
					}
				}

				// The result is cast to Neu, and its yB value becomes the execution id used by yB
				// below.
				executed = (Neu)NBJ.B(h, n, variables, null, null, false, preparedId, useAsync);
				executionId = executed.yB();
				result = executed;
			}
			else {
				// Neither Jx nor ld being true means type 35 cannot run here.
				check = !n.Jx() && !this.ld();
				if (!check) {
					executed = (Neu)NBJ.B(h, n, variables, null, null, false, preparedId, useAsync);
					executionId = executed.yB();
					result = executed;
				}
				else {
					throw new RpW("Unknown statement.");
				}
			}

			return result;
		}

		/// <summary>
		/// Sends the id stored by the latest nQ together with h. Before any nQ call the field still
		/// holds its default null.
		/// </summary>
		public virtual void yB() {
			NBJ.P(executionId, h, n);
		}

		/// <summary>
		/// Sets h and returns the variable names found in it, or null. The prepared flag is read
		/// only by BuildMerge. Path one applies when Jx is true: h may be rebuilt through Nec, and
		/// NBp renames variables. Path two applies when Jx is false: the parsed statement is
		/// checked, possibly rewritten as a merge or a CALL, and formatted by RYk.
		/// </summary>
		private string[] PrepareStatement(bool prepared, mRD parameters) {
			string[] names = null;
			eYR statement = null;
			meB stmtType = (meB)35;
			// Under Jx, h comes from the raw query text unless the type 1 statement's kH table
			// passes FP.
			if (n.Jx()) {
				if (this.ld()) {
					statement = this.ll().m().S();
					stmtType = ll().m().h();
					// Only this case reformats the statement. Nec rewrites its table functions
					// first, so the text sent differs from the text given.
					if (statement != null && stmtType == (meB)1 && statement.kH() != null && statement.kH().FP()) {
						// Nec.Wt walks the query and replaces each qualifying table through
						// Nec.Wr.
						Nec nec = new Nec();
						ezh query = (ezh)this.ll().m().kt();
						nec.Wt(query);
						statement = query.S();
						RYk rYk = new RYk();
						rYk.AE(RYu.V);
						h = rYk.Af(statement);
						// Padding runs only when the reformatted statement has more expressions
						// than there are parameters.
						if (parameters != null && statement.J().R() > parameters.R()) {
							eYi<mBc> expressions = statement.J();
							int i = 0;
							int c = expressions.R();
							while (i < c) {
								mBc expression = expressions.J(i);
								// Each position at or past the current parameter count, and each
								// position whose name differs after JQ.Wt with '@', gets a copy of
								// the parameter with the expression's name. If none has that name,
								// it copies the previous position. For example, expressions @a,
								// @b, @a with parameters @a, @b give position 2 a copy of @a.
								if (i >= parameters.R()) {
									parameters.u(i, (mRs)(FindParameter(parameters, expression.w()) ?? parameters.J(i - 1)).u());
								}
								else if (!JQ.IM(JQ.Wt(expression.w(), '@'), JQ.Wt(parameters.J(i).h(), '@'))) {
									parameters.u(i, (mRs)(FindParameter(parameters, expression.w()) ?? parameters.J(i - 1)).u());
								}
								++i;
							}
						}
					}
					else {
						h = ll().m().u();
					}
				}
				else {
					h = ll().m().u();
				}

				// With null or zero parameters NBp is skipped and names stays null, which sends nQ
				// into its names-is-null branch.
				if (parameters != null && parameters.R() > 0) {
					// NBp rewrites h through T and lists the variable names it found, J of them,
					// in order.
					NBp parser = new NBp(this.h);
					this.h = parser.T();
					int count = parser.J();
					names = new string[count];
					for (int j = 0; j < count; j++) {
						names[j] = parser.b(j);
					}
				}
			}
			else {
				// With ld true and Jx false, the raw text goes out and names stays null.
				if (this.ld()) {
					h = ll().m().u();
				}
				else {
					// From here on the parsed statement drives the text. Types 4, 6 and 3 expose
					// the table they write to.
					statement = this.ll().m().S();
					stmtType = ll().m().h();
					// Type 1 skips the table checks but is still formatted below.
					if (stmtType == (meB)1) {
					}
					else {
						// Only types 4, 6 and 3 set a target, so only they reach
						// CheckTemporaryTable.
						mBB target = null;
						ezh query = this.ll().m();
						if (stmtType == (meB)4) {
							target = query.Sg().G();
						}
						else if (stmtType == (meB)6) {
							target = query.Sl().b();
						}
						else if (stmtType == (meB)3) {
							target = query.SO().q();
						}

						if (target != null) {
							this.CheckTemporaryTable(target);
						}

						// The merge replaces statement before formatting, so h and names come from
						// the merge tree rather than the insert.
						if (stmtType == (meB)4 && n.IM("mergeinsert", false)) {
							statement = BuildMerge(prepared, query.Sg(), parameters);
						}
					}

					RYk rYk = new RYk();
					rYk.AE(RYu.V);
					// Types 31 and 35 leave names null.
					if (stmtType == (meB)31) {
						string sql = ll().m().u();
						h = BuildCall(sql, parameters);
					}
					else if (stmtType == (meB)35) {
						// A type 35 statement that is not RYQ leaves h with whatever it held
						// before.
						if (statement is RYQ)
							h = originalText;
					}
					else {
						// Formatting also records the variables it meets, and S returns them as
						// names.
						h = rYk.Af(statement);
						names = rYk.S();
					}
				}
			}

			return names;
		}

		/// <summary>
		/// Prepare list of variables and corresponding options from the input parameters, in their order.
		/// </summary>
		private Ruu BindProcedureParameters(mRD parameters) {
			// index grows only for bound parameters, so keys stay consecutive. For example,
			// directions 0, 1, 2 bind the first and third parameters under JQ.Fh(1) and JQ.Fh(2).
			int index = 1;
			Ruu variables = new Ruu();
			int i = 0;
			int count = parameters.R(); 
			while (i < count) {
				mRs par = parameters.J(i);
				int direction = par.J();
				// Directions other than 0 and 2 get no entry, matching the ? markers BuildCall
				// writes.
				if (direction == 0 || direction == 2) {
					Ruu u = new Ruu();
					string v = NBJ.D(par.b(), timestampMapping, bindingType);
					// A null S overrides the type from NBJ.D with ANY and sends JsonNull as the
					// value.
					if (par.S() == null) {
						v = "ANY";
					}
					u.Add((object)"type");
					u.Add((object)v);
					u.Add((object)"value");
					if (par.S() == null) {
						u.Add((object)new JsonNull());
					}
					else {
						u.Add((object)NBJ.h(par.b(), par, n));
					}
					// variables alternates key and definition, and each definition alternates
					// option name and value.
					variables.Add((object)JQ.Fh(index));
					variables.Add((object)u);
					index++;
				}
				i++;
			}
			return variables;
		}

		/// <summary>
		/// Prepare list of variables and corresponding options for the variable names found in the statement, skipping
		/// names without a parameter.
		/// </summary>
		private Ruu BindNamedParameters(string[] names, mRD parameters) {
			// A name with no matching parameter is skipped and does not use up an index. For
			// example, names a, x, b with x missing give a the key 1 and b the key 2.
			int index = 1;
			Ruu variables = new Ruu();
			int i = 0;
			int c = names.Length;
			while (i < c) {
				Ruu u = new Ruu();
				string text = names[i];
				mRs mrs = hk.P(parameters, text);
				// hk.P looks the parameter up by the name taken from the statement text.
				if (mrs != null) {
					string v = NBJ.D(mrs.b(), timestampMapping, bindingType);
					if (mrs.S() == null) {
						v = "ANY";
					}
					u.Add((object)"type");
					u.Add((object)v);
					u.Add((object)"value");
					if (mrs.S() == null) {
						u.Add((object)new JsonNull());
					}
					else {
						u.Add((object)NBJ.h(mrs.b(), mrs, n));
					}
					// The key is the count of bound names, not the position in names.
					variables.Add((object)JQ.Fh(index));
					variables.Add((object)u);
					index++;
				}
				i++;
			}
			return variables;
		}

		/// <summary>
		/// Unlike BindNamedParameters, every name gets an entry, keyed by its position in names
		/// plus one.
		/// </summary>
		private Ruu BindTypedParameters(eYR statement, string[] names, mRD parameters) {
			Ruu variables = new Ruu();
			int i = 0;
			int c = names.Length;
			while (i < c) {
				Ruu u = new Ruu();
				string text = names[i];
				mRs mrs = hk.P(parameters, text);
				// The type is also replaced by ANY when JQ.Wx holds for the text from NBJ.D.
				string v = NBJ.D(mrs.b(), timestampMapping, bindingType);
				if (mrs.S() == null || JQ.Wx(v)) {
					v = "ANY";
				}
				u.Add((object)"type");
				u.Add((object)v);
				u.Add((object)"value");
				if (mrs.S() == null) {
					u.Add((object)new JsonNull());
				}
				else {
					u.Add((object)NBJ.h(mrs.b(), mrs, n));
				}
				// Position keys keep gaps out of the numbering, so the third name is always key 3.
				variables.Add((object)JQ.Fh(i + 1));
				variables.Add((object)u);
				++i;
			}

			return variables;
		}

		/// <summary>
		/// Prepare list of variables of any type, looking a variable up by its name or else by its position.
		/// </summary>
		private Ruu BindAnyParameters(string[] names, mRD parameters) {
			// Every name must resolve, either by name or by a positional number, or the method
			// throws fL.
			Ruu variables = new Ruu();
			int i = 0;
			int c = names.Length;
			while (i < c) {
				string text = names[i];
				mRs mrs = hk.P(parameters, text);
				// JQ.AB turns the name into a 1-based position, with -1 as its fallback. A result
				// of 2 picks parameters.J(1).
				if (mrs == null && JQ.FY(names[i])) {
					// Reindex positional variable without name.
					int num = JQ.AB(text, -1);
					// Zero or negative results leave mrs null, and the throw below follows.
					if (num > 0) {
						mrs = parameters.J(num - 1);
					}
				}
				if (mrs == null) {
					// Not provided variable.
					throw new fL("CoreException", JQ.Wg("Bind variable '{0}' not set.", names[i]));
				}
				// Prepare variable definition for the request.
				Ruu u = new Ruu();
				u.Add((object)"type");
				u.Add((object)"ANY");
				u.Add((object)"value");
				// A null S sends JsonNull. A null string from NBJ.h is sent as the text null
				// instead.
				if (mrs.S() == null) {
					u.Add((object)new JsonNull());
				}
				else {
					string v = NBJ.h(mrs.b(), mrs, n);
					u.Add((object)(v == null ? "null" : v));
				}
				variables.Add((object)JQ.Fh(i + 1));
				variables.Add((object)u);
				++i;
			}

			return variables;
		}

		/// <summary>
		/// Rewrite an insert into a merge of its values into the target table on the primary key columns.
		/// </summary>
		private eYR BuildMerge(bool prepared, eLv insert, mRD parameters) {
			// Every value of the insert goes into the insert action, and every non-key value into
			// the update action. The key columns form a one-row source joined to the target. At
			// least one key column is required.
			mBp table = insert.kH();
			eYi<eYf> columns = insert.kn();
			eYi<eYf> updateColumns = new eYi<eYf>();
			eYi<eYf> insertColumns = new eYi<eYf>();
			eYi<eYf> keyColumns = new eYi<eYf>();
			// Copies the table's naming and attributes under the alias Target, so every column
			// reference in the merge points at this copy.
			mBp target = mBp.q(table.P(), table.i(), table.v()).v("Target").i(table.E()).S(table.Y()).c(table.a()).R(table.T()).P(table.K()).T(table.S()).v();
			// No column list means the table's own column order is used, with values taken from
			// the first row by position.
			if (columns.R() == 0) {
				mBp insertTable = insert.kH();
				Ys tableColumns = hk.S(this.lA(), insertTable.P(), insertTable.i(), insertTable.v());
				eYi<eYO[]> rows = insert.a();
				// Only rows.J(0) is read. Column i takes the i-th value of that row.
				for (int i = 0; i < tableColumns.v(); ++i) {
					mmk column = ((cJ<mmk>)tableColumns).f(i);
					// Each value becomes a field of the Target copy, named after the table column.
					eYf field = new eLs(target, column.w(), rows.J(0)[i]);
					mBc value = null;
					// A field passing ke keeps its expression when prepared. Otherwise the
					// matching parameter is converted by NBJ.h to a literal of kind (mBY)2. Other
					// fields are rebuilt from kx().kB().
					if (field.ke()) {
						if (prepared) {
							value = (mBc)field.kx();
						}
						else {
							// The lookup key is the field's own L value.
							mRs parameter = hk.P(parameters, ((eLs)field).L());
							value = new mBc((mBY)2, NBJ.h(column.m(), parameter, this.n));
						}
					}
					else {
						value = new mBc(field.kx().kB());
					}
					// Key columns keep the original field; only non-key columns get a rebuilt
					// field for the update action.
					if (column.bK()) {
						keyColumns.Add(field);
					}
					else {
						updateColumns.Add(new eLs(target, field.T(), (eYO)value));
					}
					insertColumns.Add(new eLs(target, field.T(), (eYO)value));
				}
			}
			else {
				// Listed columns are matched to table columns by name. Names the table lacks are
				// dropped from every action.
				Ys tableColumns = hk.S(this.lA(), table.P(), table.i(), table.v());
				for (int i = 0; i < columns.R(); ++i) {
					eYf field = columns.J(i);
					mmk column = tableColumns.Y(field.T());
					if (column == null) {
						continue;
					}
					mBc value = null;
					if (field.ke()) {
						if (prepared)
							value = (mBc)field.kx();
						else {
							mRs parameter = hk.P(parameters, ((eLs)field).L());
							value = new mBc((mBY)2, NBJ.h(column.m(), parameter, this.n));
						}
					}
					else {
						value = new mBc(field.kx().kB());
					}
					if (column.bK())
						keyColumns.Add(field);
					else {
						updateColumns.Add(new eLs(target, field.T(), (eYO)value));
					}
					insertColumns.Add(new eLs(target, field.T(), (eYO)value));
				}
			}
			// Without a key column the merge has no join condition, so it throws.
			if (keyColumns.R() == 0) {
				throw new fL("CoreException", "The primary was required for Merge statement.");
			}
			// Each key field becomes a source field holding its value, under the key's name.
			eYi<eYf> sourceFields = new eYi<eYf>();
			for (int i = 0; i < keyColumns.R(); ++i) {
				eYf field = keyColumns.J(i);
				if (prepared) {
					mBc value = (mBc)field.kx();
					// In prepared mode a value passing kV is rebuilt from kB. Any other value is
					// used as it stands.
					if (value.kV()) {
						sourceFields.Add(new eLG(field.T(), new mBc(field.kx().kB())));
					}
					else {
						sourceFields.Add(new eLG(field.T(), value));
					}
				}
				else {
					sourceFields.Add(new eLG(field.T(), new mBc(field.kx().kB())));
				}
			}
			// A select with only the key fields as its list, and no source table or clauses.
			mBN sourceSelect = new mBN(sourceFields, (eYz)null, (eYz)null, (eYi<ezD>)null, (eYi<eYO>)null, false, (mBp)null, (eYi<mBc>)null, false, (eYO)null, (eYO)null, false, (aT)null);
			// The select is wrapped as a derived table under the alias Source, which the condition
			// refers to.
			mBp source = mBp.u(sourceSelect).u("Source").a();
			int keyIndex = 1;
			eLs key = (eLs)keyColumns.J(0);
			// The first key pairs Target and Source columns of the same name through eLm with
			// (ecO)1.
			eYz condition = new eLm((eYO)new eLs(target, key.T()), (ecO)1, (eYO)new eLs(source, key.T()));
			// Each further key adds another pair through eLB with (ezR)1. With keys k1 and k2 the
			// condition becomes eLB(pair k1, pair k2).
			while (keyIndex < keyColumns.R()) {
				eLs nextKey = (eLs)keyColumns.J(keyIndex);
				condition = new eLB(condition, (ezR)1, new eLm((eYO)new eLs(target, nextKey.T()), (ecO)1, (eYO)new eLs(source, nextKey.T())));
				++keyIndex;
			}
			// The insert action with all columns comes first, then the update action with the
			// non-key columns.
			eYi<ezG> actions = new eYi<ezG>();
			actions.Add(new ezf(insertColumns));
			actions.Add(new ezJ(updateColumns));
			ezp merge = new ezp((aT)null);
			merge.nI(target);
			merge.w(source);
			merge.o(condition);
			merge.J(actions);
			return merge;
		}

		/// <summary>
		/// Builds CALL name (markers) with one ? per parameter of direction 0 or 2. For example,
		/// directions 0, 1, 2 give CALL name (?, ?).
		/// </summary>
		private string BuildCall(string text, mRD parameters) {
			// Only the procedure name is taken from text. Any argument list in text is replaced by
			// the markers below.
			mBp parsed = meY.c(new mBa(text));
			mBp procedure = mBp.q(parsed.P(), parsed.i(), parsed.v()).v();
			eYJ formatter = new RYk();
			Ruv arguments = new Ruv();
			Ruv sql = new Ruv();
			// RYk's Am writes the rebuilt procedure name.
			sql.xe("CALL ").xe(formatter.Am(procedure)).xe(" (");
			for (int i = 0; i < parameters.R(); ++i) {
				mRs parameter = parameters.J(i);
				int direction = parameter.J();
				if (direction == 0 || direction == 2) {
					// The separator goes before every marker except the first one written, so
					// parameters with another direction leave no trailing ", ".
					if (arguments.ToString().Length > 0) {
						arguments.xe(", ");
					}
					arguments.xe("?");
				}
			}
			// With no qualifying parameters the call ends with empty parentheses.
			sql.xe(arguments.ToString()).xe(")");
			return sql.ToString();
		}

		/// <summary>
		/// A null target or a target without a kH table passes without a check.
		/// </summary>
		private void CheckTemporaryTable(mBB target) {
			if (target == null) {
				return;
			}
			mBp table = target.kH();
			if (table == null) {
				return;
			}
			// mBs.c decides on the table's v value, and true aborts the statement with fL.
			if (mBs.c(table.v())) {
				throw new fL("CoreException", "Temporary table functionality is disabled with Arrow support.");
			}
		}

		/// <summary>
		/// Linear search in which the first match wins. It returns null for a null or zero-length
		/// collection, a null name or no match.
		/// </summary>
		private mRs FindParameter(mRD parameters, string name) {
			mRs result = null;
			if (parameters != null && parameters.R() != 0 && name != null) {
				eYD<mRs> values = parameters.w();
				try {
					while (values.MoveNext()) {
						mRs value = values.Current;
						// Both names go through JQ.Wt with '@' before JQ.IM compares them.
						if (JQ.IM(JQ.Wt(value.h(), '@'), JQ.Wt(name, '@'))) {
							return value;
						}
					}
				}
				finally {
					// The finally block disposes the enumerator on both the early return and the
					// full pass.
					if (values != null) {
						((IDisposable)values).Dispose();
					}
				}
				result = null;
			}
			return result;
		}
	}
}

namespace owo240q {
    /// <summary>Class implementing <c>GET</c> and <c>PUT</c> operations.</summary>
    internal sealed class Neh : Nev {

        /// <summary>The helper instance implementing special features of the statement.</summary>
        private Nez fileTransfer;
		
        /// <summary>Call the base class to prepare basic properties.</summary>
        public Neh(vc connection, mRL command) : base(connection, command) {
            // h is set to the raw command text, replacing what the base constructor left.
            h = command.m().u();
        }
		
        /// <summary>
        /// Prepare the <c>GET</c> and <c>PUT</c> statements and all their necessary options.
        /// </summary>
        public override Xf nQ(mRD parameters, int mode) {
            // GET and PUT are handled by the file helper without NBJ. Any other statement goes
            // through the base class.
            eYR statement = this.ll().m().S();
            bool v = statement is RYi;
            Xf result;
            if (v) {
                // Both commands require n.lw(Lu.c) and otherwise throw before any helper is
                // created.
                v = !n.lw(Lu.c);
                if (v) {
                    throw new fL("CoreException", "Tht GET command is not available");
                }
                RYi getStatement = (RYi)statement;
                // The helper is kept in fileTransfer so that yB can reach it later.
                this.fileTransfer = Nez.m(getStatement.b(), new NeY(), this.n);
                result = this.fileTransfer.OH(getStatement);
            }
            else {
                v = statement is RYW;
                if (v) {
                    v = !n.lw(Lu.c);
                    if (v) {
                        throw new fL("CoreException", "Tht PUT command is not available");
                    }
                    RYW putStatement = (RYW)statement;
                    // NmB is stored in the same Nez field, and On runs the PUT.
                    fileTransfer = new NmB(putStatement.R(), new NeY(), n);
                    result = fileTransfer.On(putStatement);
                }
                else {
                    // For other statements h becomes the RYQ text. base.nQ then runs
                    // PrepareStatement, which may replace h again.
                    this.de(true);
                    h = ((RYQ)statement).yH();
                    result = base.nQ(parameters, mode);
                }
            }
            return result;
        }
		
        /// <summary>
        /// Cancels the file helper for GET and PUT once nQ has created it. Any other case passes
        /// the stored execution id to NBJ.P.
        /// </summary>
        public override void yB() {
            eYR statement = this.ll().m().S();
            // This is true for statements that are neither GET nor PUT, and for GET or PUT before
            // nQ set the helper.
            bool v = !(statement is RYi) && !(statement is RYW) || fileTransfer == null;
            if (v) {
                base.yB();
            }
            else {
                // After yj, a warning with the statement text is written only when n.dI is not
                // null.
                fileTransfer.yj();
                if (n.dI() != null) {
                    n.dI().H(1, uL.m.Aj(n.JU()), JQ.Wg("Warning: Query '{0}' is canceled.", ((RYQ)statement).yH()), new object[0]);
                }
            }
        }
    }
    
    /// <summary>
    /// Used by PrepareStatement through Wt. Wr receives each table of the query and may return a
    /// replacement.
    /// </summary>
    internal class Nec : aX {
        protected override mBp Wr(mBp table) {
            mBJ function = null;
            // Tables that fail FP are returned unchanged.
            bool v = table.FP();
            if (v) {
                function = table.T();
                // A function already named TABLE or NativeQuery is kept, so no call is wrapped
                // twice.
                v = JQ.IM(function.K(), "TABLE") || JQ.IM(function.K(), "NativeQuery");
                if (!v) {
                    // The original call, rebuilt as eYu from its K, J and P, becomes the only
                    // argument of a new mBJ named TABLE. The table returned is built around it.
                    eYi<eYO> arguments = new eYi<eYO>();
                    arguments.Add(new eYu(function.K(), function.J(), function.P()));
                    mBJ tableFunction = new mBJ("TABLE", arguments);
                    return mBp.f(tableFunction.K()).R(tableFunction).v();
                }
            }
            return table;
        }
    }
}

namespace owo240q
{
    /// <summary>
    /// Options of the <c>GET</c> and <c>PUT</c> operations.
    /// </summary>
    internal class NeY
    {
        public NeL h;

        public msi<string, string> T;

        public string n;

        public string l;

        public string m;

        public string x;

        public string P;

        public string r;

        public string J;

        public bool eox;

        public int eoy;

        public int s;

        public string K;

        public string u;

        public bool b;

        public string[] eoz;

        public string[] epb;

        public msi<string, string>[] a;

        /// <summary>
        /// Neh passes an instance made by this constructor to each helper. It sets s to 0, eoy to 3
        /// and T to a new map.
        /// </summary>
        public NeY()
        {
            s = 0;
            eoy = 3;
            T = new msi<string, string>();
        }
        /// <summary>
        /// Same defaults as the constructor above, and text is also stored in K.
        /// </summary>
        public NeY(string text)
        {
            K = text;
            s = 0;
            eoy = 3;
            T = new msi<string, string>();
        }
    }
    internal class NeL
    {
        public string a;
        public string J;
        public string T;
        public string Q;
        public string H;
        public string G;
        public string U;
        public string O;
        public bool q;
        public string y;
        public string w;
        public string d;
        /// <summary>
        /// Reads name and value pairs from columns 1 and 3 of rows, in order. The first FORMAT_NAME
        /// with a value stops the reading, and the named format then replaces every option read
        /// before it.
        /// </summary>
        public static NeL m(Xf rows, string name, vc connection)
        {
            string formatName = null;
            NeL result = new NeL();
            result.w = name;
            // Options not listed below are ignored, and a repeated option keeps its last value.
            while (rows.WO())
            {
                string option = (string)rows.Ay(1, 16);
                string value = (string)rows.Ay(3, 16);
                // JQ.Wx decides whether the value counts. A FORMAT_NAME that fails it is ignored
                // and reading goes on.
                if (JQ.IM(option, "FORMAT_NAME") && !JQ.Wx(value))
                {
                    formatName = value;
                    // Rows after this one are never read.
                    break;
                }
                else if (JQ.IM(option, "TYPE"))
                    result.a = value;
                else if (JQ.IM(option, "RECORD_DELIMITER"))
                    result.J = Unescape(value);
                else if (JQ.IM(option, "FIELD_DELIMITER"))
                    result.T = Unescape(value);
                else if (JQ.IM(option, "DATE_FORMAT"))
                {
                    // AUTO is swapped for a fixed pattern before On converts it.
                    if (JQ.IM(value, "AUTO"))
                        value = "YYYY-MM-DD";
                    result.Q = On(value);
                }
                else if (JQ.IM(option, "TIME_FORMAT"))
                {
                    if (JQ.IM(value, "AUTO"))
                        value = "HH24:MI:SS";
                    result.H = On(value);
                }
                else if (JQ.IM(option, "TIMESTAMP_FORMAT"))
                {
                    if (JQ.IM(value, "AUTO"))
                        value = "YYYY-MM-DD HH24:MI:SS.FF3 TZH:TZM";
                    result.G = On(value);
                }
                else if (JQ.IM(option, "BINARY_FORMAT"))
                    result.U = value;
                else if (JQ.IM(option, "ENCODING"))
                    result.O = value;
                else if (JQ.IM(option, "PURGE"))
                    result.q = JQ.AO(value, false);
                else if (JQ.IM(option, "NULL_IF"))
                {
                    // A bracketed list yields its first item, unescaped. Any other value, and a
                    // list with no items, gives the text \N.
                    if (value[0] == '[' && value[value.Length - 1] == ']')
                    {
                        // Rui.J is given positions 1 and Length-1, just inside the brackets, and
                        // JQ.Yg splits that part on commas.
                        string list = Rui.J(value, 1, value.Length - 1);
                        string[] items = JQ.Yg(list, true, ",");
                        if (items != null && items.Length > 0)
                            result.d = Unescape(items[0]);
                        else
                            result.d = "\\N";
                    }
                    else
                        result.d = "\\N";
                }
                else if (JQ.IM(option, "URL"))
                {
                    // The value is parsed with mp, and only the element at $.[0] is kept, in y.
                    // Without that element y stays unset.
                    mp json = new mp();
                    json.S("StringProcessingOptions=3");
                    json.D(value);
                    json.R(true);
                    json.x();
                    if (json.P("$.[0]"))
                    {
                        json.e("$.[0]");
                        result.y = json.J();
                    }
                }
            }
            // The name passed in is put back after the described format replaces result.
            if (!JQ.Wx(formatName))
            {
                result = DescribeFileFormat(formatName, connection);
                result.w = name;
            }
            return result;
        }
        /// <summary>
        /// Used when no options are read. Its patterns are already written in the form On produces,
        /// so they are not passed through On.
        /// </summary>
        public static NeL OH(vc connection)
        {
            NeL result = new NeL();
            result.a = "CSV";
            result.J = "\n";
            result.T = ",";
            result.Q = "yyyy-MM-dd";
            result.H = "HH:mm:ss";
            result.G = "yyyy-MM-dd HH:mm:ss.fff zzz";
            result.U = "HEX";
            result.O = "UTF8";
            result.q = true;
            // The DefaultNullIf connection property wins over the fixed marker.
            string nullValue = connection.dd("DefaultNullIf");
            if (nullValue == null)
                nullValue = "!@#NIL#@!";
            result.d = nullValue;
            return result;
        }
        /// <summary>
        /// Rewrites a server date pattern: each Nmm.j entry replaces m with E() in turn, so later
        /// entries act on earlier output.
        /// </summary>
        public static string On(string format)
        {
            string result = format;
            for (int i = 0; i < Nmm.j.Length; i++)
                result = JQ.Yf(result, Nmm.j[i].m, Nmm.j[i].E());
            int digits = -1;
            // The fraction is converted only when "FF" is not at the start of the text. A digit
            // right after it gives the number of fraction places, for example "SS.FF3" becomes
            // "SS.fff". "FF" with no digit after it, including "FF" at the very end, is left as it is.
            int position = result.IndexOf("FF");
            // Only the first FF in the text is checked.
            if (position > 0 && position + 2 < result.Length && char.IsDigit(result[position + 2]))
            {
                char digit = result[position + 2];
                digits = digit - '0';
                Ruv fraction = new Ruv();
                for (int i = 0; i < digits; i++)
                    fraction.xe("f");
                // The digit is removed together with FF and replaced by that many f. FF0 therefore
                // becomes nothing.
                result = JQ.Yf(result, string.Concat("FF", digit), fraction.ToString());
            }
            return result;
        }
        /// <summary>
        /// Runs DESC FILE FORMAT on the cleaned name and maps the rows the same way as m, but
        /// without FORMAT_NAME. w is left for the caller to set.
        /// </summary>
        private static NeL DescribeFileFormat(string formatName, vc connection)
        {
            // After JQ.WT, every double quote is removed before the name goes into the statement
            // text.
            formatName = JQ.WT(formatName);
            formatName = JQ.Yf(formatName, "\"", "");
            Ruv sql = new Ruv();
            sql.xe("DESC FILE FORMAT ").xe(formatName);
            NeL result = new NeL();
            // This query reads option names from column 0 and values from column 2, not the 1 and
            // 3 that m uses.
            Xf rows = NBJ.P(sql.ToString(), connection);
            while (rows.WO())
            {
                string option = (string)rows.Ay(0, 16);
                string value = (string)rows.Ay(2, 16);
                if (JQ.IM(option, "TYPE"))
                    result.a = value;
                else if (JQ.IM(option, "RECORD_DELIMITER"))
                    result.J = Unescape(value);
                else if (JQ.IM(option, "FIELD_DELIMITER"))
                    result.T = Unescape(value);
                else if (JQ.IM(option, "DATE_FORMAT"))
                {
                    // AUTO is swapped for the same fixed patterns as in the inline options.
                    if (JQ.IM(value, "AUTO"))
                        value = "YYYY-MM-DD";
                    result.Q = On(value);
                }
                else if (JQ.IM(option, "TIME_FORMAT"))
                {
                    if (JQ.IM(value, "AUTO"))
                        value = "HH24:MI:SS";
                    result.H = On(value);
                }
                else if (JQ.IM(option, "TIMESTAMP_FORMAT"))
                {
                    if (JQ.IM(value, "AUTO"))
                        value = "YYYY-MM-DD HH24:MI:SS.FF3 TZH:TZM";
                    result.G = On(value);
                }
                else if (JQ.IM(option, "BINARY_FORMAT"))
                    result.U = value;
                else if (JQ.IM(option, "ENCODING"))
                    result.O = value;
                else if (JQ.IM(option, "PURGE"))
                    result.q = JQ.AO(value, false);
                else if (JQ.IM(option, "NULL_IF"))
                {
                    if (value[0] == '[' && value[value.Length - 1] == ']')
                    {
                        string list = Rui.J(value, 1, value.Length - 1);
                        string[] items = JQ.Yg(list, true, ",");
                        if (items != null && items.Length > 0)
                            result.d = Unescape(items[0]);
                        else
                            result.d = "\\N";
                    }
                    else
                        result.d = "\\N";
                }
                else if (JQ.IM(option, "URL"))
                {
                    mp json = new mp();
                    json.S("StringProcessingOptions=3");
                    json.D(value);
                    json.R(true);
                    json.x();
                    if (json.P("$.[0]"))
                    {
                        json.e("$.[0]");
                        result.y = json.J();
                    }
                }
            }
            return result;
        }

        /// <summary>Resolves backslash escape sequences in the input string.</summary>
        private static string Unescape(string text)
        {
            // Copies text one character at a time and replaces each backslash and the characters
            // it introduces with one character.
            Ruv result = new Ruv(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char current = text[i];
                if (current == '\\')
                {
                    // A backslash at the end of text is read as an escaped backslash, so one
                    // backslash is written.
                    char next = i == text.Length - 1 ? '\\' : text[i + 1];
                    switch (next)
                    {
                        // Up to three octal digits are read. For example, \101 gives 65, the
                        // letter A, and \12 gives 10, a newline.
                        case '0': // octal value
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                            string octal = string.Concat(next);
                            // Moves to the first digit. The continue below skips the shared i++,
                            // so the loop's own step moves past the last digit read.
                            i++;
                            if (i < text.Length - 1 && text[i + 1] >= '0' && text[i + 1] <= '7')
                            {
                                octal = string.Concat(octal, text[i + 1]);
                                i++;
                                if (i < text.Length - 1 && text[i + 1] >= '0' && text[i + 1] <= '7')
                                {
                                    octal = string.Concat(octal, text[i + 1]);
                                    i++;
                                }
                            }
                            result.xe((char)Convert.ToInt32(octal, 8));
                            continue;
                        case '\\': // backward slash
                            current = '\\';
                            break;
                        case 'b': // backspace
                            current = '\x08';
                            break;
                        case 'f':
                            current = '\x0c'; // form feed
                            break;
                        case 'n': // new-line
                            current = '\n';
                            break;
                        case 'r': // carriage return
                            current = '\r';
                            break;
                        case 't': // horizontal/tab
                            current = '\t';
                            break;
                        case '"': // double-quote
                            current = '"';
                            break;
                        case '\'': // quote
                            current = '\'';
                            break;
                        case 'u':
                            if (i >= text.Length - 5)
                                current = 'u';
                            else
                            {
                                int code = Convert.ToInt32(string.Concat(text[i + 2], text[i + 3], text[i + 4], text[i + 5]), 16);
                                result.xe(Convert.ToChar(code));
                                i += 5;
                                continue;
                            }
                            break;
                    }
                    // Skips the escape letter, so only the replacement character is written.
                    i++;
                }
                result.xe(current);
            }
            return result.ToString();
        }
    }
}
