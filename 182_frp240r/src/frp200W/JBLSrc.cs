/*
 * Connects a database connection (JxR) to the ob, oT and aU interfaces. Jbl opens and closes a
 * single connection under syncRoot, forwards metadata calls to it and turns each failure into an
 * ll through ThrowError. Preparing (iW) runs a statement through TranslateQuery, where a Jbc
 * renumbers named @parameters as $1, $2 and so on, and then caches the binder and a JbT command
 * keyed by that statement; executing (A) and batching (iJ) look both caches up again, so Reset and
 * iN clear them together. Batched statements are grouped into JJa objects whose per-statement
 * results are addressed by one flat position. Jbo turns column type codes and interval text into
 * values, Jbb carries a prepared handle's command, and JbT holds the parameters and mode its
 * readers are built with.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

using EvdeFen.ADO;

namespace frp200W {
	internal class Jbl : ob, oT, aU {

		/// <summary>
		/// Passed to every JxR created here, and read for the "QueryPassthrough" flag.
		/// </summary>
		private Tc settings;
		/// <summary>
		/// Null means closed; e(), ik, iE and Reset read or replace it under syncRoot.
		/// </summary>
		private JxR connection;
		/// <summary>
		/// Created by the first iJ; each JJa groups the statements its b() accepts, in the order
		/// the groups were first needed.
		/// </summary>
		private Uxx<JJa> batches;
		private object syncRoot = new object();
		/// <summary>
		/// Number of statements accepted by iJ across all batches; iA sizes its result by it and
		/// iZ/Tq bound positions by it, so it must equal the sum of every batch's D().
		/// </summary>
		private int batchCount = 0;
		/// <summary>
		/// Commands built by iW, keyed by statement; A and iJ reuse them instead of preparing
		/// again.
		/// </summary>
		private Jlk preparedStatements = new Jlk(1);
		/// <summary>
		/// Binders keyed by the original statement, stored only when TranslateQuery prepares; their
		/// presence makes A and iJ reorder parameters into $n order.
		/// </summary>
		private JlE<Jbc> parameterBinders = new JlE<Jbc>(1);
		public Jbl(Tc settings) {
			this.settings = settings;
		}
		
		/// <summary>
		/// Produces SQL for statement, which is either original or a procedure-call rewrite of it.
		/// With prepare it also builds and stores a Jbc under original; without prepare it uses the
		/// "PgSQL_Int" writer and stores no binder, so named parameters are not renumbered.
		/// </summary>
		private string TranslateQuery(UTl original, UTl statement, bool prepare) {
			UTl current = statement;
			UbI writer;
			
			if(prepare) {
				Jbc binder = new Jbc();
				JbE dialect = new JbE();
	
				bool passthrough = JxR.t(this.settings, "QueryPassthrough");
				// With passthrough on, or when the statement carries a parse error in n(), its
				// text from o() is parsed again with the dialect; a second failure is thrown here
				// and rewrapped by the caller's ThrowError.
				if(passthrough || current.n() != null) {
					current = UTl.g(current.o(), dialect);
					if(current.n() != null) {
						throw current.n();
					}
				}
				
				// r() is skipped only for a kd-kind statement touching a table that JxR.IF
				// accepts; every other statement gets it.
				bool applyDialect = current.p() != UWo.kd || !ReferencesCatalogTable(current.a());
				
				if(applyDialect) {
					 dialect.r();
				}
	
				// When there was no call rewrite, the binder works on the dA() result rather than
				// original itself, while it is still stored under original.
				current = (original == statement) ? (UTl) current.dA() : current;
				// p runs before n so the binder already knows the limit and offset nodes when it
				// meets their parameters.
				binder.p(current.g());
				binder.n(current);
				parameterBinders.b(original, binder);
	
				writer = UbI.OM(dialect);
			} else {
				writer = UbI.OC("PgSQL_Int");
			}
			
			writer.OB(current.g());
			string sql = writer.H();
				
			return sql;
		}
		
		/// <summary>
		/// Searches a UTa's table list and both sides of a UTH; for example, a UTH whose right side
		/// lists one table accepted by JxR.IF yields true. Any other expression kind yields false.
		/// </summary>
		private bool ReferencesCatalogTable(UTT expression) {
			if(expression is UTa) {
				foreach (UTf table in ((UTa)expression).u()) {
					string name = table.r();
					if(JxR.IF(name)) {
						return true;
					}
				}
			}
			
			if(expression is UTH) {
				return ReferencesCatalogTable(((UTH)expression).p()) || ReferencesCatalogTable(((UTH)expression).t());
			}
			
			return false;
		}
		
		/// <summary>
		/// Reads the field under the lock and returns that reference, which stays usable to the
		/// caller even if iE clears the field afterwards; throws an ll when nothing is open.
		/// </summary>
		protected internal JxR e() {
			JxR current;
			lock(syncRoot) {
				if(connection == null) {
					throw new ll("PgsqlDataAccess", "The connection is not open.");
				}
				current = connection;
			}
			return current;
		}
		
		/// <summary>
		/// Always throws. C# cannot see that it never returns, so callers still need a return after
		/// their catch blocks.
		/// </summary>
		private void ThrowError(Exception error) {
			throw new ll("PgsqlDataAccess", PVI.b(error));
		}

		/// <summary>
		/// The forwarding methods below share this pattern: get the open connection, call one
		/// member, and turn any exception into an ll.
		/// </summary>
		public bool il() {
			JxR conn = e();
			try {
				return conn.bm();
			} catch (Exception error) {
				ThrowError(error);
			}
			return false;
		}

		public void iS(bool value) {
			JxR conn = e();
			try {
				conn.II(value);
			} catch (Exception error) {
				ThrowError(error);
			}
		}

		public void iM() {
			JxR conn = e();
			try {
				conn.bg();
			} catch (Exception error) {
				ThrowError(error);
			}
		}

		public void iv() {
			JxR conn = e();
			try {
				conn.bk();
			} catch (Exception error) {
				ThrowError(error);
			}
		}

		public void iB() {
			JxR conn = e();
			try {
				conn.bW();
			} catch (Exception error) {
				ThrowError(error);
			}
		}

		public int ih() {
			int level = -1;
			return level;
		}

		public void iG(int level) {
			try {
			} catch (Exception error) {
				ThrowError(error);
			}
		}

		public virtual UHa[] iO() {
			JxR conn = e();
			try {
				return conn.bO();
			} catch (Exception error) {
				ThrowError(error);
			}
			return new UHa[0];
		}

		public virtual UdQ[] iN(string catalog) {
			JxR conn = e();
			try {
				return conn.bs();
			} catch (Exception error) {
				ThrowError(error);
			}
			return new UdQ[0];
		}


		/// <summary>
		/// A null types array asks for both tables and views; otherwise each is included only when
		/// bV.o finds its name in types. catalog is not passed on.
		/// </summary>
		public virtual Udf[] l(string catalog, string schema, string table, string[] types) {
			JxR conn = e();
			try {
				bool includeTables = (types == null || bV.o(types, "TABLE", true));
				bool includeViews = (types == null || bV.o(types, "VIEW", true));
				return conn.Y(schema, table, includeTables, includeViews);
			} catch (Exception error) {
				ThrowError(error);
			}
			return new Udf[0];
		}

		public virtual Udf[] K(string catalog, string schema, string view) {
			JxR conn = e();
			try {
				return conn.Y(schema, view, false, true);
			} catch (Exception error) {
				ThrowError(error);
			}
			return new Udf[0];
		}

		public virtual UHS[] B(string catalog, string schema, string table) {
			JxR conn = e();
			try {
				// Schema and table are lower-cased only when the schema passes JxR.IF and
				// bV.yb(table) is false; otherwise both are passed unchanged.
				if(JxR.IF(schema) && !bV.yb(table)) {
					schema = schema.ToLower();
					table = table.ToLower();
				}
				return conn.D(schema, table);
			} catch (Exception error) {
				ThrowError(error);
			}
			return new UHS[0];
		}

		public UHZ[] U(string catalog, string schema, string table) {
			// Built by Sx.L from the settings without using the open connection.
			UHZ[] keys = Sx.L((QZ)this.settings, catalog, schema, table);
			return keys;
		}

		public virtual UdS[] R(string catalog, string schema, string procedure) {
			JxR conn = e();
			try {
				// Same schema rule as B, but the procedure name keeps its case.
				if(JxR.IF(schema)) {
					schema = schema.ToLower();
				}
				return conn.u(schema, procedure, new PUT<UdS, UdH[]>());
			} catch (Exception error) {
				ThrowError(error);
			}
			return new UdS[0];
		}

		public UdH[] N(string catalog, string schema, string procedure) {
			JxR conn = e();
			try {
				if(JxR.IF(schema)) {
					schema = schema.ToLower();
				}
				return conn.z(schema, procedure);
			} catch (Exception error) {
				ThrowError(error);
			}
			return new UdH[0];
		}

		public TE Jl(string name) {
			TE result = null;
			return result;
		}

		public TE JO(string name) {
			TE result = null;
			return result;
		}

		public UHM[] O(string catalog, string schema, string table, int unique) {
			// unique == 1 passes true and any other value passes false; the field is read
			// directly, without e()'s open check.
			UHM[] indexes = connection.x(schema, table, unique == 1);
			return indexes;
		}

		/// <summary>
		/// Returns null when L() is false or the text is empty; otherwise returns a Jod from a
		/// factory or a JoE running rewritten text, or throws.
		/// </summary>
		private Jod CreateProcedureCall(UTl statement, UdT parameters) {
			if (statement.L()) {
				string sql = statement.o();
				if (bV.yb(sql)) {
					return null;
				}

				// A br() of 11 or more gets CALL; lower values run the routine through SELECT *
				// FROM.
				string prefix = connection.br() >= 11 ? "CALL " : "SELECT * FROM ";
				UWo kind = statement.p();
				// Factories are tried only when bZ() is set and q holds no parse error. hF and hE
				// return the factory result even when it is null; hL falls through to the text
				// rewrite when its factory gives null.
				if (connection.bZ() && statement.q == null) {
					Jod call = null;
					switch (kind) {
						case UWo.hF:
							call = Jod.Y(connection, statement.it(), parameters);
							return call;
						case UWo.hE:
							call = Jod.H(connection, statement.iw(), parameters);
							return call;
						case UWo.hL:
							call = Jod.L(connection, sql, parameters);
							if (call != null) {
								return call;
							}

							break;
					}
				}

				// An hF statement must already start with CALL (case-sensitive, after trimming) to
				// be rewritten; if it does not, and for any kind other than hE, hF and hL, the
				// method throws.
				if (!(kind == UWo.hF && !sql.Trim().StartsWith("CALL"))) {
					switch (kind) {
						case UWo.hE:
						case UWo.hF:
						case UWo.hL:
							// EXECUTE is replaced before EXEC so that no stray "UTE" is left.
							// Every occurrence in the text is replaced; with br() at 12, "EXEC p
							// 1" becomes "CALL " followed by "  p 1".
							sql = sql.Replace("EXECUTE", " ");
							sql = sql.Replace("EXEC", " ");
							sql = sql.Replace("CALL", " ");
							sql = prefix + sql;

							return new JoE(connection, sql);
					}
				}

				throw new Exception("Unsupported syntax for function call. Please use a SELECT statement.");
			}

			return null;
		}

		/// <summary>
		/// Only wraps the request; nothing reaches the connection until iW or A.
		/// </summary>
		public Ec iA(Udd request) {
			Ec handle = new Jbb(this.settings, request);
			return handle;
		}

		/// <summary>
		/// Translates the target with a binder, builds a JbT, attaches it to the handle (which
		/// releases any earlier command) and caches it by statement. Returns null without caching
		/// when a procedure call reports w() false.
		/// </summary>
		public Udo iW(Ec handle) {
			JxR conn = e();
			try {
				Jbb prepared = (Jbb) handle;
				Udd request = prepared.hq();
				UTl statement = request.Y();
				
				conn.Iu(statement);

				Jod call = CreateProcedureCall(statement, (UdT) null);
				if (call != null && !call.w()) {
					return null;
				}
				
				UTl target = call == null ? statement : call.b();
				string sql = TranslateQuery(statement, target, true);
				bool isQuery = target.p() == UWo.kd;
				
				if (parameterBinders.L(statement)) {
					conn.g(true);
				}

				JbT command = new JbT(sql, isQuery, conn, handle.PZ());
                
				prepared.V(command);
				preparedStatements.b(statement, command);
				
				Udo result = new Udo(Udn.g(command.Jl()), null);
				return result;
			} catch (Exception error) {
				ThrowError(error);
			}

			return null;
		}

		/// <summary>
		/// The command comes from the handle, then from preparedStatements, then from a fresh iW.
		/// That fallback runs only when parameters were supplied, so a parameterless statement
		/// takes the unprepared path.
		/// </summary>
		public virtual TE A(Ec handle, UdT parameters, int mode) {
			JxR conn = e();
			try {
				Jbb prepared = (Jbb) handle;
				Udd request = prepared.hq();
				UTl statement = request.Y();
				
				conn.Iu(statement);

				JbT command = prepared.RR();

				if (command == null && parameters.F() > 0) {
					if (preparedStatements.L(statement)) {
						JbT cached = preparedStatements.p(statement);
						command = cached;
					}

					if (command == null) {
						iW((Ec)prepared);
						command = prepared.RR();
					}
				}

				string sql;
				bool isQuery;

				// Unprepared path: a call whose Y() is true runs at once with mode; otherwise the
				// call target or the statement is translated without a binder, unless it failed to
				// parse or QueryPassthrough is on, in which case its text goes as is.
				if (command == null) {
					UTl target;

					Jod call = CreateProcedureCall(statement, parameters);
					if (call != null) {
						if (call.Y()) {
							return call.L(mode);
						}

						target = call.b();
					} else {
						target = request.Y();
					}

					isQuery = target.p() == UWo.kd;
					sql = target.o();

					if (statement.n() == null && !JxR.t(this.settings, "QueryPassthrough")) {
						sql = TranslateQuery(statement, target, false);
					}
				} else {
					isQuery = command.g();
					sql = command.Q();
				}

				// Keeps only parameters whose u() is 0; for example, three parameters with u() of
				// 0, 1 and 0 leave two.
				if (parameters.F() > 0) {
					UdT inputs = new UdT();
					foreach (Udc parameter in parameters.m()) {
						if (parameter.u() != 0) {
							continue;
						}

						inputs.Add(parameter);
					}

					parameters = inputs;
				}

				// A binder stored at prepare time reorders the kept parameters to match the $n
				// placeholders.
				if (parameterBinders.L(statement)) {
					parameters = parameterBinders.p(statement).j(parameters);
				}

				// Non-queries always run with mode 0, so only queries reach the provider branch.
				if (isQuery) {
					conn.g(true);
				} else {
					mode = 0;
				}
				
				// Modes 2 and 8 go to the JPM provider when one is registered; without one they
				// fall through to normal execution.
				if (mode == 2 || mode == 8) {
					JPM provider = (JPM) Jln.s.Uq(Jln.dr.jaq);
					if (provider != null) {
						return provider.iU(statement, conn, parameters, mode);
					}
				}

				// A prepared command is itself returned as the result once its parameters and mode
				// are set.
				if (command != null) {
					command.g(parameters, mode, true);
					return command;
				}

				TE result = conn.f((JxV) conn, handle.PZ(), sql, parameters, mode, true, isQuery);
				return result;
			} catch (Exception error) {
				ThrowError(error);
			}

			return null;
		}

		/// <summary>
		/// Opens a separate connection with JxR.cle and closes it in finally; nothing is stored,
		/// and a failure from n() propagates without ThrowError.
		/// </summary>
		public void id() {
			JxR conn = null;
			
			try {
				conn = new JxR(this.settings.yE(), this.settings, JxR.cle);
				conn.n();
			} finally {
				if (conn != null) {
					conn.bh();
				}
			}
		}

		/// <summary>
		/// Only an ll from n() is rewrapped. The field is set only after n() succeeds, so a failed
		/// open leaves the instance closed.
		/// </summary>
		public void ik() {
			lock (syncRoot) {
				if (connection != null) {
					throw new ll("PgsqlDataAccess", "The connection is already open.");
				}

				try {
					JxR conn = new JxR(this.settings.yE(), this.settings, JxR.clb);
					conn.n();
					connection = conn;
				} catch (ll error) {
					ThrowError(error);
				}
			}
		}

		/// <summary>
		/// Does nothing when already closed; the finally clears the field even if bh() throws, so
		/// ik can open again.
		/// </summary>
		public void iE() {
			lock(syncRoot) {
				JxR conn = connection;
				try {
					try {
						if(conn != null) {
							conn.bh();
						}
					} catch (Exception error) {
						ThrowError(error);
					}
				} finally {
					connection = null;
				}
			}
		}

		public void iC() {
			Reset((string)null);
		}

		/// <summary>
		/// Passes name to connection.m, then empties both caches in full whatever the name, so
		/// later A or iJ calls prepare again. iC passes null and iX passes the handle's PZ().
		/// </summary>
		private void Reset(string name) {
			lock(syncRoot) {
				try {
					if(connection != null) {
						connection.m(name);
					}
					preparedStatements.Q();
					parameterBinders.Q();
				} catch (Exception error) {
					ThrowError(error);
				}
			}
		}
		
		public ob iP() {
			ob result = null;
			return result;
		}
		
		public void iX(Ec handle) {
			Reset(handle.PZ());
		}
		
		public virtual void @if(UTl statement) {
			iJ(statement, null);
		}
		
		/// <summary>
		/// The first parameterized statement of a kind other than jz is prepared here through iW so
		/// that a binder and command exist. After that, every call checks with binder.L that each
		/// named parameter has a value, and reorders the values.
		/// </summary>
		public virtual void iJ(UTl statement, UdT parameters) {
			if(statement.q != null) {
				throw statement.q;
			}
			
			connection.Iu(statement);
			
			if(batches == null) {
				batches = new Uxx<JJa>();
			}
			
			JJa batch = null;
			// A statement joins the first batch whose b() accepts it; otherwise a new batch of its
			// kind is appended.
			foreach (JJa candidate in batches) {
				if(candidate.b(statement)) {
					batch = candidate;
					break;
				}
			}

			UWo kind = statement.p();
			if(!parameterBinders.L(statement) && parameters != null && parameters.F() > 0 && kind != UWo.jz) {
				iW(iA(new Udd(statement, 1)));
			}

			if(parameterBinders.L(statement)) {
				Jbc binder = parameterBinders.p(statement);
				binder.L(parameters);
				parameters = binder.j(parameters);
			}
			
			JbT command = null;
			if(preparedStatements.L(statement)) {
				command = preparedStatements.p(statement);
			}

			// jz batches get no command; kF and ibg batches get the cached command, which is null
			// if the statement was never prepared.
			switch (kind) {
				case UWo.jz: {
					if(batch == null) {
						batch = new JJE(statement, null);
						batches.Add(batch);
					}

					UbV values = statement.m();
					batch.p(values, parameters);							
					
					break;
				}
				case UWo.kF: {
					if(batch == null) {
						batch = new JJR(statement, null, command);
						batches.Add(batch);
					}

					UbV values = statement.iV();
					batch.p(values, parameters);
					break;
				}
				case UWo.ibg: {
					if(batch == null) {
						batch = JJM.Q(statement, null, command);
						batches.Add(batch);
					}

					UbV values = statement.H();
					batch.p(values, parameters);							
					
					break;
				}
				// Other kinds return without being counted, so they never appear in iA's result.
				default:
					return;
			}
			
			batchCount++;			
		}
		
		public void iN() {
			if(batches != null) {
				batches.Clear();
			}
			parameterBinders.Q();
			preparedStatements.Q();
			batchCount = 0;
		}
		
		/// <summary>
		/// Runs each batch in insertion order and copies its counts into one flat array; for
		/// example, batches of sizes 2 and 3 fill slots 0–1 and 2–4. Throws when the connection is
		/// not open, even if nothing was batched.
		/// </summary>
		public virtual int[] iA() {
			JxR conn = e();
			if(batches == null) {
				return new int[0];
			}
			
			int offset = 0;
			int[] counts = new int[batchCount];
			foreach (JJa batch in batches) {
				batch.g(conn);
				int size = batch.D();
		
				for(int index = 0; index < size; index++) {
					counts[offset + index] = batch.I(index);
				}
				
				offset += size;
			}
			
			return counts;
		}
		
		/// <summary>
		/// Finds the batch by subtracting batch sizes; with sizes 2 and 3, position 3 skips the
		/// first batch and reads I(1) of the second. Positions outside 0 to batchCount-1 return 0.
		/// </summary>
		public int iZ(int position) {
			if(batches == null) {
				return 0;
			}
			
			if(position > -1 && position < batchCount) {
					int batchIndex = 0;
					int remaining = position;
					while(batchIndex < batches.dv()) {
						JJa batch = batches.lW(batchIndex);
						if(remaining < batch.D()) {
							return batch.I(remaining);
						}
						
						remaining -= batch.D();
						batchIndex++;
					}
			}
				
			return 0;
		}
			
		/// <summary>
		/// Same position mapping as iZ, returning that statement's error, or null when the position
		/// is out of range.
		/// </summary>
		public Exception Tq(int position) {
			if(batches == null) {
				return null;
			}
			
			if(position > -1 && position < batchCount) {
				int batchIndex = 0;
				int remaining = position;
				while(batchIndex < batches.dv()) {
					if(remaining < batches.lW(batchIndex).D()) {
						return batches.lW(batchIndex).e(remaining);
					}
					
					remaining -= batches.lW(batchIndex).D();
					batchIndex++;
				}
			}
			
			return null; 
		}
		
		public int iW() {
			int count = batchCount;
			return count;
		}
	}
	
	internal class Jbb : ET {
		private JbT command;
		
		public Jbb(Tc settings, Udd request) : base(settings, request) {
		}
		
		/// <summary>
		/// A different previous command is released with Jh() before it is replaced; setting the
		/// same command again releases nothing.
		/// </summary>
		public void V(JbT value) {
			if(command != null && command != value) {
				command.Jh();
			}
			
			command = value;
		}
		
		public JbT RR() {
			JbT current = command;
			return current;
		}
	}
	
	internal class Jbo : RI {
		/// <summary>
		/// i sizes the converter table and D shifts type codes so that negative codes fit: code -99
		/// uses slot 1 and code 17 uses slot 117.
		/// </summary>
		public static int i = 2200;
		public static int D = 100;
		private static HashSet<string> upperCaseTypes = 
			new HashSet<string>() {
				"timetz",
				"geometry",
				"super",
				"point",
				"line",
				"lseg",
				"box",
				"path",
				"polygon",
				"circle",
			};
			
		/// <summary>
		/// Four optional groups in order: years, months, days and a signed hh:mm:ss time. Each
		/// group's number selects its unit in ParseIntervalPart.
		/// </summary>
		private static Regex intervalPattern = 
			new Regex(@"^([-,+]?\d+\s*year[s]?)?\s*([-,+]?\d+\s*mon[s]?)?\s*([-,+]?\d+\s*day[s]?)?\s*([+,-]?\d{2,}:\d{2}:\d{2})?\b");
		private static Regex unitPattern = 
			new Regex(@"^(\d+)(\s*\D+)\b");
		private static Regex timePattern = 
			new Regex(@"^(\d{2,}):(\d{2}):(\d{2})\b");
		/// <summary>
		/// Listed in group order: a year counts as 360 days (31104000 = 360 × 86400) and a month as
		/// 30 days, followed by day, hour, minute and second. The time group starts at index 3 and
		/// continues through minutes and seconds.
		/// </summary>
		private static int[] secondsPerUnit = 
			new int[] {
				31104000,
				2592000,
				86400,
				3600,
				60,
				1
			};
		/// <summary>
		/// Slots without a mapping stay null, and TT returns null for them.
		/// </summary>
		private static Converter[] converters = new Converter[i];
		
		private static long ticksPerMillisecond = 10000L;
		
		static Jbo() {
			converters[(-99) + D] = Converter.Duration;
			converters[13 + D] = Converter.Duration;
			converters[16 + D] = Converter.Text;
			converters[12 + D] = Converter.Seconds;
			converters[11 + D] = Converter.IntervalInt;
			converters[10 + D] = Converter.IntervalShort;
			converters[2 + D] = Converter.IntervalByte;
			converters[17 + D] = Converter.Duration;
			converters[6 + D] = Converter.EmptyDate;
		}
		
		public static bool H(UHS column) {
			bool result = column.F() == 16 && HasNativeType(column, "interval");
			return result;
		}
			
		public static bool V(UHS column) {
			bool result = column.F() == 7 && HasNativeType(column, "numeric");
			return result;
		}
		
		public static bool g(UHS column) {
			bool result = column.F() == 1 && HasNativeType(column, "bytea");
			return result;
		}

		public static bool K(UHS column) {
			bool result = column.F() == 7 && HasNativeType(column, "money");
			return result;
		}
		
		public static bool r(UHS column) {
			bool result = column.F() == 6;
			return result;
		}
		
		public static bool s(UHS column) {
			bool result = column.F() == 5;
			return result;
		}
		
		public static bool n(UHS column) {
			bool result = column.F() == 17;
			return result;
		}
		
		private static bool HasNativeType(UHS column, string typeName) { 
			string nativeType = column.OG("native type");
			bool result = nativeType != null && nativeType.Equals(typeName);
			return result;
		}
		
		/// <summary>
		/// Adds each matched group in seconds with its own sign, and returns 0 when no part
		/// matches. Example: "1 year 2 mons 3 days 04:05:06" gives 31104000 + 5184000 + 259200 +
		/// 14706 = 36561906, and "-04:05:06" gives -14706.
		/// </summary>
		private static long ParseIntervalSeconds(string text) {
			Match match = intervalPattern.Match(text);
			if(!match.Success) {
				return 0;
			}
			
			long total = 0; 
			GroupCollection groups = match.Groups;
			for(int index = 1; index < groups.Count; index++) {
				Group group = groups[index];
				if(group == null || !group.Success) {
					continue;
				}
				
				string value = group.Value;
				int sign = 1;
				if(value.StartsWith("+")) {
					value = value.Substring(1);
				} else if(value.StartsWith("-")) {
					value = value.Substring(1);
					sign = -1;
				}
				
				total += sign * ParseIntervalPart(index, value);
			}
			return total;
		}
		
		/// <summary>
		/// Groups 1–3 multiply their leading number by the unit; group 4 multiplies hours, minutes
		/// and seconds by their units in turn. A part that does not fit its pattern counts as 0.
		/// </summary>
		private static int ParseIntervalPart(int groupIndex, string text) {
			Match match = (groupIndex < 4) ? unitPattern.Match(text) : timePattern.Match(text);
			if(!match.Success) {
				return 0;
			}
			
			int unit = groupIndex-1;
			if(groupIndex < 4) {
				string amount = match.Groups[1].Value;
				return int.Parse(amount) * secondsPerUnit[unit];
			} else {
				int seconds = 0;
				for(int part = 1; part < match.Groups.Count; part++) {
					string amount = match.Groups[part].Value;
					seconds += int.Parse(amount) * secondsPerUnit[unit];
					unit++;
				}
				return seconds;
			}
		}

		/// <summary>
		/// Code -99 returns the native name unchanged; other codes return the name upper-cased if
		/// it is in upperCaseTypes, and null otherwise.
		/// </summary>
		public override string hh(UHS column) {
			if(column.F() == -99) {
				return column.OG("native type");
			}
			
			string nativeType = column.OG("native type");
			return nativeType != null ? (upperCaseTypes.Contains(nativeType) ? nativeType.ToUpper() : null) : null;
		}
		
		public override bool yq(UHS column, int type) {
			bool result = H(column);
			return result;
		}
		
		/// <summary>
		/// The value must be a string. A type outside the table or without a converter gives null
		/// rather than the value; for example, type 12 with "1 day" gives 86400L.
		/// </summary>
		public override object TT(object value, UHS column, int type) {
			if(value == null) {
				return null;
			}

			int index = type + D;
			Converter converter = (index > 0 && index < converters.Length) ? converters[index] : null;
			object result = converter == null ? null : converter.Parse((string) value);
			return result;
		}

		/// <summary>
		/// When the text has no dot or three or fewer fractional digits, the ticks parsed by EI.I
		/// are used unchanged. Otherwise the XA() milliseconds are removed and up to six digits are
		/// added back; for example, ".123456" gives 123456 × 10000 / 1000 = 1234560 ticks.
		/// </summary>
		public static object Y(string text) {
			try {
				lo time = EI.I(text, 0L);
				if(bV.yb(text)) {
					TimeSpan span = new TimeSpan(time.u());
					return span;
				}
				
				int dot = text.IndexOf('.');
				int digits = text.Length - dot - 1;
				if(dot < 0 || digits <= 3) {
					TimeSpan span = new TimeSpan(time.u());
					return span;
				}
				
				dot++;
				string fraction = text.Substring(dot);
				// The first digit is worth 100000 µs and each later digit a tenth as much; after
				// the sixth digit scale reaches 0, so further digits add nothing, and the first
				// non-digit ends the loop.
				int scale = 100000;
				int microseconds = 0;
				for(int index = 0; index < digits; index++) {
					char digit = fraction[index];
					if(!char.IsDigit(digit)) {
						break;
					}
					
					microseconds += (digit - '0') * scale;
					scale /= 10;
				}

				long ticks = time.u() - time.XA() * ticksPerMillisecond + (microseconds * ticksPerMillisecond / 1000);
				return new TimeSpan(ticks);
			} 
			catch(Exception) {
				lo fallback = new lo(1, 1, 1, 0, 0, 0, 0);
				fallback.Ts(2);
				return new TimeSpan(fallback.u());
			}
		}
		
		/// <summary>
		/// One shared instance per kind; Jbo's static constructor places them in its table by type
		/// code.
		/// </summary>
		private abstract class Converter {
			public abstract object Parse(string text);
			
			public static Converter Text = new TextConverter();
			public static Converter Seconds = new SecondsConverter();
			public static Converter IntervalInt = new IntConverter();
			public static Converter IntervalShort = new ShortConverter();
			public static Converter IntervalByte = new ByteConverter();
			public static Converter Duration = new DurationConverter();
			public static Converter EmptyDate = new EmptyDateConverter();
			public static Converter Time = new TimeConverter();
		}
		
		private sealed class TextConverter : Converter {
			public override object Parse(string text) {
				object result = text;
				return result;
			}
		}
		
		private class SecondsConverter : Converter {
			public override object Parse(string text) {
				long seconds = Jbo.ParseIntervalSeconds(text);
				return seconds;
			}
		}
		
		/// <summary>
		/// These subclasses narrow the long seconds from SecondsConverter to int, short or byte.
		/// </summary>
		private sealed class IntConverter : SecondsConverter {
			public override object Parse(string text) {
				long seconds = (long) base.Parse(text);
				object result = (int) seconds;
				return result;
			}
		}
		
		private sealed class ShortConverter : SecondsConverter {
			public override object Parse(string text) {
				long seconds = (long) base.Parse(text);
				object result = (short) seconds;
				return result;
			}
		}

		private sealed class ByteConverter : SecondsConverter {
			public override object Parse(string text) {
				long seconds = (long) base.Parse(text);
				object result = (byte) seconds;
				return result;
			}
		}
		
		/// <summary>
		/// At 10000000 ticks per second, "1 day" becomes a TimeSpan of 86400 seconds.
		/// </summary>
		private sealed class DurationConverter : SecondsConverter {
			public override object Parse(string text) {
				long seconds = (long) base.Parse(text);
				object result = new TimeSpan(seconds * 10000000L);
				return result;
			}
		}
		
		private sealed class TimeConverter : Converter {
			public override object Parse(string text) {
				object result = Jbo.Y(text);
				return result;
			}
		}
		
		/// <summary>
		/// Returns the default DateTime whatever the text.
		/// </summary>
		private sealed class EmptyDateConverter : Converter {
			public override object Parse(string text) {
				object result = new DateTime();
				return result;
			}
		}
	}

	/// <summary>
	/// Replaces named parameters with numbered placeholders and records, per lower-cased name, a
	/// position and a type code; A and iJ later apply L and j to the supplied parameters.
	/// </summary>
	internal class Jbc : cc {
		private Uob limitNode;
		private Uob offsetNode;
		private int nextIndex = 1;
		/// <summary>
		/// Each value is {type code, 1-based index}, where a type of -99 means no type is forced.
		/// </summary>
		private PUT<string, object[]> parameterMap = new PUT<string, object[]>();
		
		public void p(UbV query) {
			if(query is UTa) {
				this.limitNode = ((UTa) query).Q();
				this.offsetNode = ((UTa) query).a();
			}
		}
		
		protected override Uob TS(Uob node) {
			if(UQR.Q(node)) {
				UWJ parameter = (UWJ) node;
				string name = parameter.o();
				if(!bV.yb(name) && name.StartsWith("@")) {
					name = name.Substring(1);
				}
				
				string key = name.ToLower();	
				object[] info;
				int index;
				if(this.parameterMap.ContainsKey(key)) {
					info = this.parameterMap.p(key);
					index = (int) info[1];
				} else {
					index = this.nextIndex++;
					info = new object[] {-99, index};
					this.parameterMap.Y(key, info);
				}
				
				// Uses of the nodes recorded by p get type 16; the entry is shared, so other uses
				// of that name get it too.
				if(this.limitNode == node || this.offsetNode == node) {
					info[0] = 16;
				}
				
				UWJ replacement = new UWJ("$" + Convert.ToString(index));
				return replacement;
			}
			
			return base.TS(node);
		}
		
		/// <summary>
		/// Throws for the first mapped name that no non-null parameter matches through bV.KL; extra
		/// parameters are allowed.
		/// </summary>
		public void L(UdT parameters) {
			foreach (string name in this.parameterMap.b()) {
				bool found = false;
				foreach (Udc parameter in parameters) {
					if(parameter == null) {
						continue;
					}
					
					found = bV.KL(parameter.L(), name);
					if(found) {
						break;
					}
				}
				if(!found) {
					throw new Exception("Unable to bind the parameter  @" + name);
				}
			}
		}
		
		/// <summary>
		/// Places each parameter whose lower-cased name is mapped at its 0-based slot in the dA()
		/// result; with a→1, b→2 and input [b, a], a goes to 0 and b to 1. A forced type is applied
		/// with p, and the value is reset through c(H()).
		/// </summary>
		public UdT j(UdT parameters) {
			UdT ordered = (UdT) parameters.dA();
			for(int index = 0; index < parameters.F(); index++) {
				Udc parameter = parameters.Y(index);
				string key = parameter.L().ToLower();
				if(this.parameterMap.ContainsKey(key)) {
					object[] info = this.parameterMap.p(key);
					int type = (int) info[0];
					int position = (int) info[1] - 1;
					
					if(type != -99) {
						parameter.p(type);
						parameter.c(parameter.H());	
					}
					
					ordered.n(position, parameter);
				}
			}
			
			UdT result = ordered;
			return result;
		}
	}
	
	/// <summary>
	/// Created by iW; A sets its parameters and mode through g, and the reader factories pass them
	/// on.
	/// </summary>
	internal class JbT : JlP {
		private UdT parameters;
		private bool isQuery;
		private int[] updateCounts;
		private int mode = 0;
		private string cursorName;
		
		public JbT(string sql, bool isQuery, JxR connection, string name) : base(connection, sql, name) {
			this.isQuery = isQuery;
		}
		
		/// <summary>
		/// Parameters and mode are stored before Y(reset) so that readers built afterwards see
		/// them.
		/// </summary>
		internal void g(UdT parameters, int mode, bool reset) {
			this.parameters = parameters;
			this.mode = mode;
			Y(reset);
		}
		
		/// <summary>
		/// Builds a follow-up reader chained to previous, using the cursor name chosen in Uf.
		/// </summary>
		protected internal override Jcx yU(JcE kind, bool more, Jcx previous) {
			Jcx reader = new JcQ(JcE.d, more, this.Q(), u(), this, this.parameters, previous, cursorName, mode);
			return reader;
		}
		
		protected internal override Jcx Uf() {
			// Queries take their cursor name from the base class; non-queries use an empty name.
			cursorName = g() ? base.g() : "";
			Jcx reader = new JcQ(JcE.r, false, this.Q(), u(), this, this.parameters, null, cursorName, mode);
			return reader;
		}
		
		/// <summary>
		/// Maps each id through the connection's Io and parses it with JlI.w, using -1 as its
		/// fallback; null ids leave the earlier counts in place.
		/// </summary>
		protected internal override void Uq(long[] ids) {
			if(ids == null) {
				return;
			}

			updateCounts = new int[ids.Length];
			for(int index = 0; index < ids.Length; index++) {
				string value = u().Io(Convert.ToString(ids[index]));
				updateCounts[index] = JlI.w(value, -1);
			}
		}
		
		/// <summary>
		/// Null until Uq has received ids.
		/// </summary>
		protected internal override int[] Ri() {
			int[] counts = updateCounts;
			return counts;
		}
		
		public bool g() {
			bool result = isQuery;
			return result;
		}
		
		/// <summary>
		/// Hands the cursor name and this command to the connection's K, then clears the name.
		/// </summary>
		protected internal override void UZ() {
			u().K(cursorName, this);
			cursorName = null;
		}
	}
}
