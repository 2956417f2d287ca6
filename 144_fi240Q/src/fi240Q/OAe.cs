/*
 * Holds the shared execution pipeline for statements: the connection set by T supplies settings
 * and logging, P holds the query and bxr its parameters. fV traces the command; unless a prepared
 * statement already exists, it runs the checks in XS and the hooks XV and XY (parameter binding
 * and rewriting). It then starts tracking in Xt, lets the subclass produce a result in XG and
 * wraps that result in fR. Xl can prepare the statement ahead of time, and XU releases it so the
 * next run goes through the checks again.
 */
using System;
using System.Runtime.CompilerServices;

namespace fi240Q
{
	internal abstract class OAe
	{
		protected internal sV E;
		protected internal RK S;
		/// <summary>
		/// fV skips XS, XV and XY while this is set; Xl sets it only after running them.
		/// </summary>
		protected internal RA bxs;
		protected internal FhV bxt;
		protected internal tj bxu;
		/// <summary>
		/// Passed to the executor and the logger; XO applies MaxRows only while it is 0, and z
		/// skips binding when YF.r accepts it.
		/// </summary>
		protected internal int W;
		protected internal OZW P;
		/// <summary>
		/// Passed into each Fhs and used as the mode of the static I, where mode 1 resolves the
		/// table through bf() and C().
		/// </summary>
		protected internal int bxv;
		protected internal int bxw;
		protected internal bool bxx;
		protected internal FBO K;
		protected internal FMP<string, LK> bxy;
		protected internal bool byd;
		/// <summary>
		/// True only while Xl runs, so z does not bind parameters during preparation.
		/// </summary>
		protected internal bool t;
		protected internal LM bye;
		protected internal LV byf;
		private OGC cachedResolver;
		private FMP<string, object> extraProperties;
		private string tag;
		private FMP<string, string> statementOptions;
		/// <summary>
		/// Cleared when fV starts and set by XP; volatile so readers of h() on other threads see
		/// the write.
		/// </summary>
		internal volatile bool byi;
		/// <summary>
		/// Start timestamp taken in Xt.
		/// </summary>
		public long byj;
		protected internal abstract PY XG();
		protected internal FhU bxr = new FhU();
		protected internal int bxz = 6;
		protected internal bool bya = true;
		protected internal bool byb = true;
		protected internal bool byc = true;

		protected internal OAe()
		{
			W = 0;
			byd = true;
			bxw = 0;
		}

		/// <summary>
		/// Runs one execution. At trace level 2 or above it logs the command and parameters; it
		/// then runs XR, the checks and rewriting when no prepared statement exists, Xt, XG and
		/// finally fR. Any failure is logged, reported to the connection and rethrown as tW, with
		/// an existing tW kept as is; the activity is disposed in every case.
		/// </summary>
		public virtual PY fV(FhU parameters)
		{
			Ms activity = Me.w.n(OKO.B + ".statement");
			try
			{
				activity.L("db.operation.name", P.g().ToString());
				activity.L("db.query.text", P.F());

				// S must also be an RI here; bxu decides whether the traced text comes from NB.e
				// or from the raw query text.
				bxu = ((RI)S).dW();
				bxr = parameters;

				byi = false;
				long startTime = htM.T();
				if (bye.B() >= 2)
				{
					// Trace the command interface.
					string command = (bxu != null) ? NB.e(P) : P.F();
					activity.L("db.query.text", command);
					NB.B(S, command, W);
					// Builds text such as "@id = 5, 1 = null": a named parameter shows its name,
					// an unnamed one its index, and null entries are skipped.
					if (bxr != null && bxr.B() > 0)
					{
						hdR builder = new hdR();
						for (int index = 0; index < bxr.B(); index++)
						{
							FhW parameter = bxr.Q(index);
							if (parameter == null)
								continue;
							if (index > 0)
							{
								builder.GM(", ");
							}
							builder.GM((parameter.Q() == null) ? index.ToString() : parameter.Q());
							builder.GM(" = ");
							object value = parameter.D();
							if (value == null)
							{
								builder.GM("null");
							}
							else
							if (value is tQ)
							{
								tQ time = (tQ)value;
								// Values whose tP() is 1 print as a date only; others use the jF.O
								// format.
								builder.GM(time.JX((time.tP() == 1) ? "yyyy-MM-dd" : jF.O));
							}
							else
							{
								builder.GM(value);
							}
						}
						GR dump = new GR();
						string parameterText = dump.B(builder.ToString(), "parameter", GR.l);
						S.Md(2, dW.R, xd.WM("Parameter: {0}", parameterText));
					}
				}
				try
				{
					activity.EY();
					XR();

					if (bxs == null)
					{
						XS();
						XV();
						XY();
					}

					Xt();
					PY result = XG();
					// A null from XG means the query kind has no implementation, which becomes an
					// ExecuteException naming the kind.
					if (result == null)
					{
						throw xG.C("ExecuteException", "The query cannot be executed: {0} is not supported.", NB.ts(P.g()));
					}

					try
					{
						result = fR(result);
					}
					catch (Exception)
					{
						if (result != null)
						{
							try
							{
								result.Wa();
							}
							catch (Exception)
							{
							}
						}
						throw;
					}

					// Completion is logged at level 1 or above, except for results IsSilentResult
					// accepts.
					if (!IsSilentResult(result) && bye.B() >= 1)
					{
						NB.n(S, P, W, -1, startTime);
					}
					return result;
				}
				catch (Exception ex)
				{
					activity.L(ex);
					string query = (P == null) ? "<NULL>" : P.F();
					S.Md(1, dW.Z, "Query Failed: [{0}]. Error: {1}", query, hGW.r(ex));
					foreach (string line in jF.Q(6))
						S.Md(5, dW.Z, line);
					// Notify of error
					E.dW().MM(2, dW.U, ex);
					if (ex is tW)
						throw;
					throw new tW("EvdeFenStatement", hGW.r(ex), ex);
				}
				
			}
			finally
			{
				if (activity != null)
					((IDisposable)activity).Dispose();
			}
		}

		/// <summary>
		/// Unwraps one OtZ layer and reports whether the inner result is a ZI whose PP() is true.
		/// </summary>
		static bool IsSilentResult(PY result)
		{
			PY inner;
			if (result is OtZ)
			{
				inner = ((OtZ)result).x();
			}
			else
			{
				inner = result;
			}
			if (inner is ZI && ((ZI)inner).PP())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Prepares a statement only when the AllowPreparedStatement setting is on (false when
		/// absent): checks and rewriting run first, then bxw and the current parameters are
		/// applied. Otherwise the existing bxs, possibly null, is returned.
		/// </summary>
		public virtual RA Xl()
		{
			t = true;
			try
			{
				jL connection = B();
				if (jF.oc(S.dJ("AllowPreparedStatement"), false))
				{
					XS();
					XV();
					XY();

					Fhs command = new Fhs(P, bxv, null, null);
					bxs = connection.JZ(command);
					bxs.dV(bxw);
					bxs.dO(j());
					bxt = connection.qc(bxs);
				}
				return bxs;
			}
			finally
			{
				t = false;
			}
		}

		public FhV n()
		{
			return bxt;
		}

		public sV k()
		{
			return E;
		}

		/// <summary>
		/// Must be called before fV or Xl, because S, E and the settings object bye all come from
		/// this connection.
		/// </summary>
		public void T(sV connection)
		{
			E = connection;
			S = connection;
			bye = connection.dK();
		}

		public OZW D()
		{
			return P;
		}

		public virtual void fS(OZW query)
		{
			P = query;
		}

		public int I()
		{
			return bxv;
		}

		public void o(int value)
		{
			bxv = value;
		}

		/// <summary>
		/// Also pushed to an already prepared statement, so a change after Xl still takes effect.
		/// </summary>
		public void v(int value)
		{
			bxw = value;
			if (bxs != null)
			{
				bxs.dV(value);
			}
		}

		public int r()
		{
			return W;
		}

		public void B(int value)
		{
			W = value;
		}

		public FhU j()
		{
			return bxr;
		}

		/// <summary>
		/// Before storing, DateTime values of parameters typed 5 or 6 are replaced by their string
		/// form. UTC values are converted to local time first, so a UTC value and its local
		/// equivalent give the same text. A null collection is stored as is, and a failure surfaces
		/// as tW.
		/// </summary>
		public void h(FhU values)
		{
			if (values != null)
			{
				OLj<FhW> enumerator = values.n();
				try
				{
					while (enumerator.MoveNext())
					{
						FhW v = enumerator.Current;
						if ((v.j() != 6 && v.j() != 5) || !(v.D() is DateTime))
							continue;

						try
						{
							DateTime dateTime = (DateTime)v.D();
							string str = "";
							if (dateTime.Kind == DateTimeKind.Utc)
							{
								str = dateTime.ToLocalTime().ToString();
							}
							else
							{
								str = dateTime.ToString();
							}
							v.m(str);
						}
						catch(Exception EX)
						{
							throw new tW("Error", xG.I("Error parsing date value in parameter [{0]}]", v.Q()), EX);
						}
					}
				}
				finally
				{
					if (enumerator != null)
						((IDisposable)enumerator).Dispose();
				}
			}
			bxr = values;
		}

		public void L(bool value)
		{
			bya = value;
		}

		public void x(bool value)
		{
			byb = value;
		}

		public void k(bool value)
		{
			byc = value;
		}

		/// <summary>
		/// byi is set before the call to qq, so h() already reports true while that call runs.
		/// </summary>
		public virtual void XP()
		{
			byi = true;
			B().qq(bxs);
		}

		/// <summary>
		/// Closing and dropping the prepared statement makes the next fV run XS, XV and XY again.
		/// </summary>
		public virtual void XU()
		{
			if (bxs != null)
			{
				bxs.EU();
				bxs = null;
			}
			if (extraProperties != null)
			{
				extraProperties = null;
			}
		}

		public virtual void Xf()
		{
			K = kn();
		}

		public virtual int XX()
		{
			return bxz;
		}

		public virtual bool Xb()
		{
			return true;
		}

		public Fhs T()
		{
			return (bxs != null) ? bxs.El() : null;
		}

		public void w(string value)
		{
			tag = value;
		}

		public string C()
		{
			return tag;
		}

		public bool h()
		{
			return byi;
		}

		public jL B()
		{
			return S.dE();
		}

		/// <summary>
		/// Kept for statements created later by dR and applied at once to an existing prepared
		/// statement.
		/// </summary>
		public void I(FMP<string, string> options)
		{
			statementOptions = options;
			if (bxs != null && options != null)
			{
				htx keys = options.u();
				while (keys.HE())
				{
					string key = (string)keys.Hd();
					string value = options.u(key);
					bxs.qP(key, value);
				}
			}
		}

		/// <summary>
		/// Created on first use from E and reused afterwards.
		/// </summary>
		internal LV s()
		{
			if (byf == null)
			{
				byf = new LW(E);
			}
			return byf;
		}

		/// <summary>
		/// Chooses the table for a query. With no B() the result is an empty FBO. When bye.F() is
		/// set, B().bf() is used as is. Otherwise mode 1 or a non-null tJ() gives bf() passed
		/// through C(), with null staying null. A non-null tl() gives bf() directly, and anything
		/// else gives an empty FBO.
		/// </summary>
		public static FBO I(RK connection, OZW query, int mode)
		{
			if (query.B() == null)
			{
				return FBO.e("").B();
			}
			if (connection.dK().F())
			{
				if (query.B() != null)
				{
					return query.B().bf();
				}
				else
				{
					return FBO.e("").B();
				}
			}
			else
			{
				if (mode == 1 || query.tJ() != null)
				{
					FBO table = query.B().bf();
					if (table != null)
					{
						table = table.C();
					}
					return table;
				}
				else
				{
					if (query.tl() != null)
					{
						return query.B().bf();
					}
					else
					{
						return FBO.e("").B();
					}
				}
			}
		}

		/// <summary>
		/// An absent value means Sqlite; a Pd is used directly, and any other value is cast to a
		/// dialect name. Any failure, including a value that is not a string, becomes tW.
		/// </summary>
		protected internal static OLF x()
		{
			try
			{
				object dialect = COU.k.j((FFe)53);
				if (null == dialect)
				{
					return OLF.C("Sqlite");
				}
				else
				{
					if (dialect is Pd)
						return OLF.L((Pd)dialect);
					
					return OLF.C((string)dialect);
				}
			}
			catch (Exception ex)
			{
				throw new tW("", hGW.r(ex), ex);
			}
		}

		/// <summary>
		/// Records the start time. Then, unless bye.h() is set, it counts the statement with the
		/// tracker: kind 1 under category 1, kinds 3, 4 and 6 under category 2, and other kinds not
		/// at all.
		/// </summary>
		protected internal virtual void Xt()
		{
			byj = htM.T();
			if (bye.h())
				return;

			OGM tracker = global::fi240Q.s.r();
			if (tracker != null && P != null)
			{
				FBA kind = P.g();
				if (kind == (FBA)1)
				{
					tracker.I((RI)S, 1, 1);
				}
				else if (kind == (FBA)4 || kind == (FBA)6 || kind == (FBA)3)
				{
					tracker.I((RI)S, 2, 1);
				}
			}
		}

		/// <summary>
		/// Unless bye.h() is set and when a tracker exists, it records WZ() rows under category 4,
		/// only when positive and with errors counted as 0. It then wraps the result by its
		/// interfaces: both RU and RR give OdF, only RU gives OdO, only RR gives OdB, and anything
		/// else gives OtZ. A null result stays null.
		/// </summary>
		protected internal virtual PY fR(PY result)
		{
			if (!bye.h())
			{
				OGM tracker = global::fi240Q.s.r();
				if (tracker != null)
				{
					int rows = 0;
					if (result != null)
					{
						try
						{
							rows = result.WZ();
						}
						catch (Exception)
						{
						}
					}
					if (rows > 0)
					{
						tracker.I((RI)S, 4, rows);
					}
					if (result is RU && result is RR)
					{
						return new OdF(S, result, tracker);
					}
					if (result is RU)
					{
						return new OdO(S, result, tracker);
					}
					if (result is RR)
					{
						return new OdB(S, result, tracker);
					}
					if (result != null)
					{
						return new OtZ(S, result, tracker);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Parameters are bound before rewriting; when XO reports a change, K is resolved again so
		/// it matches the rewritten query.
		/// </summary>
		protected internal virtual void XY()
		{
			z();
			if (XO())
			{
				K = kn();
			}
		}

		protected internal virtual void XV()
		{

		}

		/// <summary>
		/// When E.RX() is true, execution is refused unless byd is set and the connection grants
		/// sV.bfu.
		/// </summary>
		protected internal virtual void XS()
		{
			if (E.RX())
			{
				if (!byd || !E.du(sV.bfu))
				{
					throw j("Statement", "PASSTHROUGH");
				}
			}
		}

		protected internal virtual void XR()
		{
		}

		/// <summary>
		/// Runs the rewriters in turn and ORs their results: the configured or default OWW, then
		/// OPZ when setting 49 is on, then re-rendering through the dialect from x() when setting 9
		/// is on (always counted as a change), then kk.
		/// </summary>
		public virtual bool XO()
		{
			bool changed = false;
			if (!bye.F() && P.B() != null)
			{
				OWW rewriter = OWW.u((OWW)S.dP((FFe)32));
				if (rewriter == null)
				{
					rewriter = new OWW();
				}
				rewriter.e(S);
				changed |= rewriter.Wl(P);
				if (S.qW((FFe)49, false))
				{
					OPZ evaluator = new OPZ(S);
					changed |= evaluator.Wl(P);
				}
				if (S.qW((FFe)9, false))
				{
					string sql = x().Rf(P.B());
					// D replaces P and binds the parameters again through z.
					D(new OZW(sql, (OYN)P.B().bU(), P.g()));
					changed = true;
				}
				if (P.B() != null)
				{
					changed |= kk();
				}
			}
			// MaxRows applies only when W is 0, the query is kind 1, A() is false, bye.F() is off
			// and MaxRows is 0 or more. A query with no positive limit that OsB accepts gets
			// MaxRows as its limit. Example: MaxRows 100 with no limit gives a limit of 100, while
			// a query already limited to 10 keeps 10.
			int maxRows = jF.oX(S.dJ("MaxRows"), -1);
			if (this.W == 0 && !this.P.A() && !bye.F() && this.P.g() == (FBA)1 && maxRows >= 0)
			{
				OZA limit = this.P.I();
				if (limit.j() <= 0)
				{
					OsB checker = new OsB();
					checker.Wl(this.P);
					if (checker.u())
					{
						OZA newLimit = this.P.I();
						newLimit.p(new FBU((FBQ)4, "" + maxRows));
						return true;
					}
				}
			}
			return changed;
		}

		/// <summary>
		/// Uses the name list from setting 79 when Xb() is true, which is the default here, and
		/// OYd.cbx otherwise.
		/// </summary>
		public virtual void fO(OZW query)
		{
			string[] names;
			if (Xb())
			{
				names = (string[])S.dP((FFe)79);
			}
			else
			{
				names = OYd.cbx;
			}
			OYd options = OYd.Q(names);
			OZW.u(query, S, options);
		}

		protected internal void D(OZW query, OYd options)
		{
			OZW.u(query, S, options);
		}

		/// <summary>
		/// Binding is skipped while Xl runs and when YF.r accepts W.
		/// </summary>
		public void z()
		{
			if (!t && !YF.r(this.W))
			{
				r(P, bxr, S.df());
			}
		}

		protected internal FBO kn()
		{
			return I(S, P, bxv);
		}

		/// <summary>
		/// Read once K is known and cached; it stays null until K is set.
		/// </summary>
		protected internal virtual FMP<string, LK> XH()
		{
			if (bxy == null && K != null)
				bxy = S.db(P.B());
			return bxy;
		}

		protected internal void D(OZW query)
		{
			P = query;
			z();
		}

		/// <summary>
		/// Any failure during pre-evaluation is rethrown as tW under the preEvaluate source.
		/// </summary>
		protected internal bool kk()
		{
			OWV evaluator = new OWV(k());
			try
			{
				return evaluator.Wl(P);
			}
			catch (Exception ex)
			{
				throw new tW("preEvaluate", jF.na(ex), ex);
			}
		}

		/// <summary>
		/// Verifies the catalog and schema names used in the query against the connection. Setting
		/// 189 lists which names to check; nothing happens when bye.C() is set, the list is empty,
		/// or both skip settings are on. A name missing from the list, or one whose skip setting is
		/// on, is switched off on the checker.
		/// </summary>
		protected internal void kV()
		{
			string[] checks = S.qq((FFe)189, "catalog", "schema");
			if (bye.C() || !(checks.Length > 0))
			{
				return;
			}

			bool skipCatalog = S.qW((FFe)158, false);
			bool skipSchema = S.qW((FFe)159, false);
			if (this.P != null && this.P.B() != null)
			{
				if (!skipCatalog || !skipSchema)
				{
					OAe.nh checker = new OAe.nh(S);
					if (skipCatalog || !jF.ob(checks, "catalog"))
					{
						checker.SetCheckCatalog(false);
					}
					if (skipSchema || !jF.ob(checks, "schema"))
					{
						checker.SetCheckSchema(false);
					}
					new OGC((RI)S, (OYN)null).j(this.P.B(), checker);
				}
			}
		}

		/// <summary>
		/// For each placeholder in the query (v.j() true), attaches the type, value and context of
		/// the parameter with the matching name. An unmatched placeholder stays unbound when
		/// AllowUserVariables is on; otherwise it throws.
		/// </summary>
		protected internal void r(OZW query, FhU parameters, FhM context)
		{
			if (query != null && query.B() != null)
			{
				OLd<FBU> values = query.B().I();
				if (values != null)
				{
					OLj<FBU> enumerator = values.n();
					try
					{
						while (enumerator.MoveNext())
						{
							FBU v = enumerator.Current;
							if (!v.j())
							{
								continue;
							}

							FhW parameter = FindParameter(parameters, v.s());
							if (parameter == null)
							{
								if (!S.qc("AllowUserVariables", false))
								{
									throw new tW("EvdeFenStatement", xG.I("Unable to bind the parameter: {0}.", v.s()));
								}

							}
							else
							{
								v.e(new FBW(parameter.j(), parameter.D(), context));
							}
						}
					}
					finally
					{
						if (enumerator != null)
							((IDisposable)enumerator).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Applies bxw and the stored options to the new statement, then hands its EW() to the
		/// connection through dX; a null statement is returned without either step.
		/// </summary>
		protected internal virtual RA dR(jL connection, Fhs command)
		{
			RA statement = connection.JZ(command);
			if (statement != null)
			{
				statement.dV(bxw);
				if (statementOptions != null)
				{
					htx keys = statementOptions.u();
					while (keys.HE())
					{
						string key = (string)keys.Hd();
						string value = statementOptions.u(key);
						statement.qP(key, value);
					}
				}
			}
			// Skipped when JZ returns null.
			if (statement != null)
				E.dX(statement.EW());
			return statement;
		}

		/// <summary>
		/// Runs RESET SCHEMA CACHE through a separate Oex on the same connection and closes any
		/// result it returns.
		/// </summary>
		protected internal void kD()
		{
			PY result = null;
			try
			{
				Oex statement = new Oex();
				statement.T(E);
				statement.fS(OZW.y("RESET SCHEMA CACHE"));
				statement.o(1);
				result = statement.fV(new FhU());
			}
			finally
			{
				if (result != null)
				{
					result.Wa();
				}
			}
		}

		/// <summary>
		/// The first call builds the single OGC, using mode o when setting 153 is on; later calls
		/// ignore connection. Each call derives a resolver through n() and points it at table.
		/// </summary>
		protected internal OGC I(RK connection, OYN table)
		{
			if (cachedResolver == null)
			{
				cachedResolver = new OGC((RI)connection, (OYN)null);
				if (E.qW((FFe)153, false))
				{
					cachedResolver.Q(OGC.br.o);
				}
			}
			OGC resolver = cachedResolver.n();
			resolver.n(table);
			return resolver;
		}

		protected internal virtual FFt[] fG(LV metadata)
		{
			FFt[] columns = metadata.JO(K.e(), K.j(), K.u());
			return columns;
		}

		/// <summary>
		/// On a connection with readonly set, the message names SELECT as the only allowed kind;
		/// otherwise it names the refused operation.
		/// </summary>
		protected internal System.Exception j(string source, string operation)
		{
			if (E.qc("readonly", false))
			{
				return xG.C(source, "The read-only data source supports only SELECT queries.");
			}
			else
			{
				return xG.C(source, "The provider does not allow the \"{0}\" operation.", operation);
			}
		}

		/// <summary>
		/// The offsets passed to jF.N skip a leading @ on either name; null entries and unnamed
		/// parameters are skipped, and the first match is returned.
		/// </summary>
		FhW FindParameter(FhU parameters, string name)
		{
			for (int index = 0; index < parameters.B(); index++)
			{
				FhW parameter = parameters.Q(index);
				if (parameter == null || parameter.Q() == null)
				{
					continue;
				}
				int nameOffset = name.StartsWith("@") ? 1 : 0;
				string parameterName = parameter.Q();
				int parameterOffset = parameterName.StartsWith("@") ? 1 : 0;
				if (jF.N(name, nameOffset, parameterName, parameterOffset))
				{
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Callback for kV that throws when a table names a catalog or schema different from the
		/// connection's; the user-views schema is also accepted as a schema.
		/// </summary>
		internal sealed class nh : OhG
		{
			RK connection;
			bool checkCatalog;
			bool checkSchema;
			bool caseSensitive;
			string catalog;
			string schema;
			string userViewsSchema;

			public nh(RK connection)
			{
				this.connection = connection;
				checkCatalog = true;
				checkSchema = true;
			}

			public void SetCheckCatalog(bool value)
			{
				checkCatalog = value;
			}

			public void SetCheckSchema(bool value)
			{
				checkSchema = value;
			}

			public void WK(OGh context, FBO table)
			{
				// Only tables for which el() is true are checked, and only the parts of the name
				// they actually specify.
				if (table.el())
				{
					if (checkCatalog)
					{
						if (table.e() != null && !NamesMatch(CatalogName(), table.e()))
						{
							throw xG.C("Verification", xG.I("The catalog name '{0}' is invalid.", table.e()));
						}
					}
					if (checkSchema)
					{
						if (table.j() != null && !(NamesMatch(SchemaName(), table.j())
							|| NamesMatch(UserViewsSchemaName(), table.j())))
						{
							throw xG.C("Verification", xG.I("The schema name '{0}' is invalid.", table.j()));
						}
					}
				}
			}

			/// <summary>
			/// Two nulls match and a single null never does; otherwise Equals is used when
			/// caseSensitive is set and jF.on when it is not.
			/// </summary>
			bool NamesMatch(string expected, string actual)
			{
				if (expected != null && actual != null)
				{
					if (caseSensitive)
					{
						return expected != null && expected.Equals(actual);
					}
					return jF.on(expected, actual);
				}
				else if (expected == null && actual == null)
                {
                    return true;
                }

                return false;

			}

			/// <summary>
			/// The connection value is read on first use and cached; a null value is read again on
			/// the next call.
			/// </summary>
			string CatalogName()
			{
				return catalog ?? (catalog = connection.dc());
			}

			string SchemaName()
			{
				return schema ?? (schema = connection.dM());
			}

			/// <summary>
			/// An empty setting, as judged by jF.oI, falls back to UserViews.
			/// </summary>
			string UserViewsSchemaName()
			{
				if (userViewsSchema == null)
				{
					userViewsSchema = connection.dJ("UserViewsSchemaName");
					if (jF.oI(userViewsSchema))
					{
						userViewsSchema = "UserViews";
					}
				}
				return userViewsSchema;
			}
		}
	}
}
