/*
 * Wraps one Bdn connection, held in m_pgsql and opened, closed and read under m_sync, and turns
 * most failures into lm errors tagged "PgsqlDataAccess". bP prepares a statement: it rewrites
 * stored-procedure calls, builds SQL through _PreprocessQuery and caches the resulting Bwm per
 * query in m_commands, with parameter mappings in m_procParams. ix then runs the statement through
 * that command, a cursor vendor interface, or a direct connection call. ic groups INSERT, UPDATE
 * and DELETE entries into m_batches, bb runs them, and bc and be read results by flat index.
 * PgsqlStatement keeps a statement's current command, and PgsqlPreparedMetaData recomputes columns
 * only when parameter values change.
 */
using System;

namespace fpp220m
{
	internal class PgsqlDataAccess : gv, gh, uK
	{
		/// <summary>
		/// Source of connection settings (Fq, xN), passed to every PgsqlStatement created here.
		/// </summary>
		private dg m_ds;
		/// <summary>
		/// Null while closed; assigned only in iS and cleared in ih, both under m_sync.
		/// </summary>
		private Bdn m_pgsql;
		/// <summary>
		/// Created lazily by ic; kept in insertion order, which bb, bc and be rely on for flat
		/// indexing.
		/// </summary>
		private JhP<BTo> m_batches;
		private object m_sync = new Object();
		/// <summary>
		/// Count of entries added by ic across all batches; sizes bb's result and bounds bc and be,
		/// reset only by bi().
		/// </summary>
		private int m_batchSize = 0;
		/// <summary>
		/// Prepared commands keyed by the caller's query object, filled by bP and reused by ix and
		/// ic; cleared by _Cleanup and bi().
		/// </summary>
		private Boe m_commands = new Boe(1);
		private BoP<BwP> m_procParams = new BoP<BwP>(1);

		public PgsqlDataAccess(dg ds)
		{
			m_ds = ds;
		}

		/// <summary>
		/// Builds the SQL text for target with a BwK builder. With hasParams it may re-parse,
		/// decides whether placeholders survive, snapshots the query values and records a BwP for
		/// the original query, which _PrepareParameters and ic later apply.
		/// </summary>
		private string _PreprocessQuery(JCe query, JCe target, bool hasParams)
		{
			JCe queryN = target;
			Joh builder;
			BwP procParams;
			BCB placeholders;
			bool clearPlaceholders;

			if (hasParams)
			{
				procParams = new BwP();
				placeholders = new BCB();
				// Re-parses from the query text when yU() is set or the query already has an
				// error; a parse error is thrown at once.
				if (m_pgsql.yU() || queryN.f() != null)
				{
					queryN = JCe.M(queryN.L(), placeholders);
					if (queryN.f() != null)
					{
						throw queryN.f();
					}
				}
				// Placeholders are kept only for a SELECT whose expression has a name accepted by
				// Bdn.lT; every other statement type drops them.
				if (queryN.U() == Juz.Select)
				{
					clearPlaceholders = !_ContainsFoldableName(queryN.I());
				}
				else
				{
					clearPlaceholders = true;
				}
				if (clearPlaceholders)
				{
					placeholders.k();
				}
				// When no rewritten target exists, a Ju() clone is used so the caller's query
				// object is not altered by the row rebuild below.
				queryN = object.ReferenceEquals(query, target) ? (JCe)queryN.Ju() : queryN;
				// Each row is rebuilt from the Ju() result of every cell and the new list is set
				// back on the Jwe.
				if (queryN.n() is Jwe && queryN.n().VP().W() == 0)
				{
					Jou<Joe[]> rows = ((Jwe)queryN.n()).n();
					Jou<Joe[]> copies = new Jou<Joe[]>();
					for (int x = 0; x < rows.W(); x++)
					{
						Joe[] row = rows.D(x);
						Joe[] copy = new Joe[row.Length];
						for (int col = 0; col < row.Length; col++)
						{
							copy[col] = (Joe)row[col].Ju();
						}
						copies.Add(copy);
					}
					((Jwe)queryN.n()).M(copies);
				}
				procParams.D(queryN.n());
				procParams.xc(queryN);
				// Keyed by the original query, not the rewritten one, because later lookups pass
				// the caller's query.
				m_procParams.M(query, procParams);
				builder = BwK.s(m_pgsql.yU());
				builder.z(placeholders.qJ());
			}
			else
			{
				builder = BwK.s(m_pgsql.yU());
			}

			builder.Q(queryN.n());
			return builder.E();
		}

		/// <summary>
		/// Returns true as soon as any item of a JuX passes Bdn.lT, recursing into both sides of a
		/// JuS; any other expression yields false.
		/// </summary>
		private bool _ContainsFoldableName(JCz expr)
		{
			Juv item;
			bool value;

			if (expr is JuX)
			{
				JoP<Juv> e = ((JuX)expr).v().D();
				try
				{
					while (e.MoveNext())
					{
						item = e.Current;
						if (Bdn.lT(item.k()))
						{
							return true;
						}
					}
				}
				finally
				{
					if (e != null)
					{
						((IDisposable)e).Dispose();
					}
				}
			}

			if (expr is JuS)
			{
				value = _ContainsFoldableName(((JuS)expr).O()) || _ContainsFoldableName(((JuS)expr).L());
			}
			else
			{
				value = false;
			}
			return value;
		}

		/// <summary>
		/// Throws lm when no connection is set; the reference is returned and then used outside the
		/// lock.
		/// </summary>
		protected internal Bdn _GetPgsql()
		{
			Bdn pgs;

			lock (m_sync)
			{
				if (m_pgsql == null)
				{
					throw new lm("PgsqlDataAccess", "The connection is not open.");
				}

				pgs = m_pgsql;
			}

			return pgs;
		}

		/// <summary>
		/// Always throws, so assignments after its calls are never reached and only satisfy
		/// definite assignment.
		/// </summary>
		private void _ThrowException(System.Exception e)
		{
			throw new lm("PgsqlDataAccess", Xzg.D(e));
		}

		/// <summary>
		/// A non-empty list is copied into a new Jau so the BwP mapping receives a fresh list
		/// rather than pm itself; an empty pm passes on as is. The mapping applies only if bP or ic
		/// recorded one for qry.
		/// </summary>
		internal Jau _PrepareParameters(Jau pm, JCe qry, bool jmode)
		{
			Jau newpm;
			JaC param;

			if (pm.W() > 0)
			{
				newpm = new Jau();
				JoP<JaC> e = pm.D();
				try
				{
					while (e.MoveNext())
					{
						param = e.Current;
						newpm.Add(param);
					}
				}
				finally
				{
					if (e != null)
					{
						((IDisposable)e).Dispose();
					}
				}
				pm = newpm;
			}

			if (m_procParams.U(qry))
			{
				pm = m_procParams.D(qry).E(pm, jmode);
			}

			return pm;
		}

		/// <summary>
		/// True only when the query has an expression whose C() collection is non-null and
		/// non-empty; ix uses it for behaviour 2.
		/// </summary>
		private bool _CanUseRequeryLogic(JCe q)
		{
			JCz expr;

			if (q.I() == null)
			{
				return false;
			}
			expr = q.I();
			return expr.C() != null && expr.C().W() > 0;
		}

		protected internal BoT _CreateCommand(dr stmt)
		{
			BoT cmd = new BCX(stmt);
			return cmd;
		}

		/// <summary>
		/// Creates a PgsqlStatement through iZ, so the NativeQuery check runs, then wraps it in a
		/// command for a new batch.
		/// </summary>
		private BoT _CreateCommandForQuery(JCe query)
		{
			dr stmt = iZ(new Jaa(query, 1));
			BoT cmd = _CreateCommand(stmt);
			return cmd;
		}

		/// <summary>
		/// The connection calls below share one pattern: fetch the open connection, delegate, and
		/// rethrow any exception as lm.
		/// </summary>
		public bool ir()
		{
			Bdn pgsql = _GetPgsql();
			bool value;
			try
			{
				value = pgsql.Em();
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				value = false;
			}	
			return value;
		}

		public void bi(bool f)
		{
			Bdn pgsql = _GetPgsql();
			try
			{
				pgsql.la(f);
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
			}
		}

		public void io()
		{
			Bdn pgsql = _GetPgsql();
			try
			{
				pgsql.Es();
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
			}	
		}

		public void it()
		{
			Bdn pgsql = _GetPgsql();
			try
			{
				pgsql.Ea();
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
			}
		}

		public void im()
		{
			Bdn pgsql = _GetPgsql();
			try
			{
				pgsql.EH();
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
			}
		}

		public int iy()
		{
			int iT = -1;
			return iT;
		}

		public void bb(int i)
		{
			try
			{
				// noop
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
			}
		}

		public virtual Jyi[] iN()
		{
			Jyi[] ouT;
			Bdn pgsql;

			pgsql = _GetPgsql();
			try
			{
				ouT = pgsql.EU();
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				ouT = new Jyi[0];
			}

			return ouT;
		}

		public virtual JaP[] iu(string bstrQuery)
		{
			Bdn pgsql;
			JaP[] ouT;

			pgsql = _GetPgsql();
			try
			{
				ouT = pgsql.ER();
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				ouT = new JaP[0];
			}

			return ouT;
		}

		/// <summary>
		/// Collects quoted kind letters for pgsql.A; a null types array means every kind. When yI()
		/// is false only tables and views can be requested, with foreign and partition kinds
		/// following the table flag and materialized views the view flag. Example: types {"VIEW"}
		/// with yI() false gives scope 'v' plus 'v' or 'm'.
		/// </summary>
		public virtual Jar[] c(string catalog, string schemaPattern, string tableNamePattern, string[] types)
		{
			Bdn pgsql;
			bool includeTables, includeViews, includeMatViews, includeForeign, includePartitions;
			JhP<string> scope;
			Jar[] ouT;

			pgsql = _GetPgsql();
			try
			{
				includeTables = types == null || ve.GG(types, "TABLE", true);
				includeViews = types == null || ve.GG(types, "VIEW", true);
				includeMatViews = types == null || ve.GG(types, "MATERIALIZED VIEW", true);
				includeForeign = types == null || ve.GG(types, Bon.p, true);
				includePartitions = types == null || ve.GG(types, "PARTITION", true);
				if (!m_pgsql.yI())
				{
					// A request for neither tables nor views returns an empty array without
					// querying.
					if (!includeTables && !includeViews)
					{
						ouT = new Jar[0];
						return ouT;
					}
					includeForeign = includePartitions = includeTables;
					includeMatViews = includeViews;
				}

				scope = new JhP<string>();

				if (includeTables)
				{
					scope.Add("'r'");
				}
				if (includeViews)
				{
					scope.Add("'v'");
				}
				if (includeMatViews)
				{
					// With BhC.A set, materialized views are requested as 'v', so 'v' can appear
					// twice.
					scope.Add(BhC.A ? "'v'" : "'m'");
				}
				if (includeForeign)
				{
					scope.Add("'f'");
				}
				if (includePartitions)
				{
					scope.Add("'p'");
				}

				ouT = pgsql.A(schemaPattern, tableNamePattern, scope);
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				ouT = new Jar[0];
			}

			return ouT;
		}

		public virtual JyP[] u(string catalog, string schemaPattern, string columnNamePattern)
		{
			Bdn pgsql;
			bool foldCase;
			JyP[] ouT;

			pgsql = _GetPgsql();
			try
			{
				// Both patterns are lowercased only when Bdn.lT accepts the schema pattern and
				// ve.gF(columnNamePattern) is false.
				foldCase = Bdn.lT(schemaPattern) && !ve.gF(columnNamePattern);
				if (foldCase)
				{
					schemaPattern = schemaPattern.ToLower();
					columnNamePattern = columnNamePattern.ToLower();
				}
				ouT = pgsql.X(schemaPattern, columnNamePattern);
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				ouT = new JyP[0];
			}

			return ouT;
		}

		public JaS[] iP(string catalog, string schemaPattern, string typeNamePattern)
		{
			Bdn pgsql;
			JaS[] ouT;

			// With BhC.A set the lookup goes through fpp220m.id.D using m_ds and needs no open
			// connection.
			if (BhC.A)
			{
				ouT = fpp220m.id.D((uF)m_ds, catalog, schemaPattern, typeNamePattern);
			}
			else
			{
				pgsql = _GetPgsql();
				try
				{
					if (Bdn.lT(schemaPattern))
					{
						schemaPattern = schemaPattern.ToLower();
					}
					ouT = pgsql.LW(schemaPattern, typeNamePattern);
				}
				catch (System.Exception ex)
				{
					_ThrowException(ex);
					ouT = new JaS[0];
				}
			}
			return ouT;
		}

		/// <summary>
		/// The schema pattern is lowercased only when Bdn.lT accepts it; the type pattern is passed
		/// unchanged.
		/// </summary>
		public virtual Jae[] ii(string catalog, string schemaPattern, string typeNamePattern)
		{
			Bdn pgsql;
			Jae[] ouT;

			pgsql = _GetPgsql();
			try
			{
				if (Bdn.lT(schemaPattern))
				{
					schemaPattern = schemaPattern.ToLower();
				}
				ouT = pgsql.n(schemaPattern, typeNamePattern,
					new XKu<Jae, Jay[]>());
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				ouT = new Jae[0];
			}

			return ouT;
		}

		public Jay[] ib(string catalog, string schemaPattern, string procedureNamePattern)
		{
			Bdn pgsql;
			Jay[] ouT;

			pgsql = _GetPgsql();
			try
			{
				if (Bdn.lT(schemaPattern))
				{
					schemaPattern = schemaPattern.ToLower();
				}
				ouT = pgsql.LT(schemaPattern, procedureNamePattern);
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				ouT = new Jay[0];
			}

			return ouT;
		}

		public Ke qb(string objectName)
		{
			Ke ine = null;
			return ine;
		}

		public Ke qx(string scriptName)
		{
			Ke ine = null;
			return ine;
		}

		public void qF(string cookiesStr)
		{
			Bdn pgsql;

			pgsql = _GetPgsql();

			try
			{
				pgsql.lO(cookiesStr);			
			}
			catch (System.Exception ex)
			{			
				_ThrowException(ex);
			}
		}
		
		public Jaw[] Z(string cn, string sn, string un)
		{
			Bdn nP;
			Jaw[] ouT;

			nP = _GetPgsql();
			try
			{
				ouT = nP.LS(sn, un);
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				ouT = new Jaw[0];
			}

			return ouT;
		}

		public Jaq[] e(string catalog, string schemaName, string objectName, int lim)
		{
			Jaq[] ouT = m_pgsql.U(schemaName, objectName, lim == 1);
			return ouT;
		}

		/// <summary>
		/// Turns an EXEC, CALL or EXECUTE statement into a BuX. Returns null when q.B() is false or
		/// ve.gF reports the SQL text. With qs() set and no error in J, the typed BuX factories are
		/// tried first; otherwise the text is rewritten with a prefix and wrapped in BuB. Any other
		/// statement type throws.
		/// </summary>
		private BuX _PrepareIndaStoredProcInvocation(JCe q, Jau pm)
		{
			string sqlBefore;
			string sql;
			Juz type;
			BuX cL;

			if (!q.B())
			{
				return null;
			}
			sql = q.L();
			if (ve.gF(sql))
			{
				return null;
			}
			// The prefix depends only on ED(): CALL when it is 11 or more, SELECT * FROM below
			// that.
			sqlBefore = m_pgsql.ED() >= 11 ? "CALL " : "SELECT * FROM ";
			type = q.U();

			if (m_pgsql.qs() && q.J == null)
			{
				switch (type)
				{
					case Juz.Exec:
						cL = BuX.B(m_pgsql, q.mB(), pm);
						return cL;
					case Juz.Call:
						cL = BuX.f(m_pgsql, q.mK(), pm);
						return cL;
					case Juz.Execute:
						// A null from the EXECUTE factory falls through to the text rewrite below.
						cL = BuX.O(m_pgsql, sql, pm);
						if (cL != null)
						{
							return cL;
						}
						break;
				}
			}

			// An Exec statement not written starting with CALL is rejected, as is every type other
			// than Call, Exec and Execute. Example: "CALL p(1)" typed Exec becomes CALL followed
			// by p(1) when ED() is 11 or more.
			if (!(type == Juz.Exec && !sql.Trim().StartsWith("CALL")))
			{
				switch (type)
				{
					case Juz.Call:
					case Juz.Exec:
					case Juz.Execute:
						// Only a leading EXECUTE, EXEC or CALL is removed before the chosen prefix
						// is added.
						string head = sql.TrimStart();
						// EXECUTE is tested before EXEC because it also begins with EXEC; the
						// other order would leave "UTE" in the text. Matching is case-sensitive,
						// so a lowercase keyword stays and is prefixed.
						if (head.StartsWith("EXECUTE"))
							sql = " " + head.Substring(7);
						else if (head.StartsWith("EXEC"))
							sql = " " + head.Substring(4);
						else if (head.StartsWith("CALL"))
							sql = " " + head.Substring(4);
						sql = sqlBefore + sql;
						return new BuB(m_pgsql, sql);
				}
			}

			throw new Exception("Unsupported syntax for function call. Please use a SELECT statement.");
		}

		public dr iZ(Jaa pm)
		{
			dr stm;
			stm = new PgsqlStatement(m_ds, pm);
			return stm;
		}

		/// <summary>
		/// Prepares stmt and caches its command in m_commands under the original query; returns
		/// metadata that computes columns on demand. ix also calls this when it needs a command.
		/// </summary>
		public Jao bP(dr stmt)
		{
			Bdn pgsql;
			PgsqlStatement stm;
			Jaa pparams;
			JCe q;
			BuX cc;
			JCe tq;
			string jU;
			bool isSelect;
			Bwm oS;
			Jao ouT;

			if (Bil.j)
			{
				System.Console.Out.WriteLine(string.Format("PgsqlDataAccess.executeQuery: {0}", stmt.qc().f().L()));
			}

			pgsql = _GetPgsql();
			try
			{
				stm = (PgsqlStatement)stmt;
				pparams = stm.qc();
				q = pparams.f();
				pgsql.lW(q);
				cc = _PrepareIndaStoredProcInvocation(q, null);
				// A BuX whose A() is false gets no command and no metadata.
				if (cc != null && !cc.A())
				{
					ouT = null;
					return ouT;
				}

				tq = cc == null ? q : cc.v();
				
				jU = _PreprocessQuery(q, tq, true);
				isSelect = (tq.U() == Juz.Select);
				oS = new Bwm(jU, isSelect, pgsql, _CreateCommand(stmt));

				// SetCommand calls xd() on any earlier, different command on the statement.
				stm.SetCommand(oS);
				m_commands.M(q, oS);
				ouT = new PgsqlPreparedMetaData(stm, this);
			}
			catch (System.Exception ex)
			{
				_ThrowException(ex);
				ouT = null;
			}

			return ouT;
		}

		/// <summary>
		/// Runs the statement with behaviour PK. A missing command is taken from m_commands or
		/// prepared with bP when there are parameters or PK is 2 with requery logic. Without a
		/// command, stored-procedure invocations are resolved here and may run directly through
		/// BuX.G. Parameters are mapped, then the cursor vendor interface, the command, a procedure
		/// call or pgs.M runs it.
		/// </summary>
		public virtual Ke ix(dr dM, Jau pm, int PK)
		{
			Bdn pgs;
			PgsqlStatement stm;
			Jaa pparams;
			JCe q;
			Bwm cm;
			BuX cc;
			JCe tq;
			string cs;
			bool isSelect;
			JhP<Jay> rs;
			Bod vendorInterface;
			Ke ouT;

			if (Bil.j)
			{
				System.Console.Out.WriteLine(string.Format("PgsqlDataAccess.executeQuery: {0} (behaviour = {1})", dM.qc().f().L(), PK));
			}

			pgs = _GetPgsql();
			try
			{
				stm = (PgsqlStatement)dM;
				pparams = stm.qc();
				q = pparams.f();
				pgs.lW(q);

				cm = stm.GetCommand();
				if (cm == null && (pm.W() > 0 || (PK == 2 && _CanUseRequeryLogic(q))))
				{
					if (m_commands.U(q))
					{
						cm = m_commands.D(q);
					}
					if (cm == null)
					{
						bP(stm);
						cm = stm.GetCommand();
					}
				}

				rs = null;
				if (cm == null)
				{
					cc = _PrepareIndaStoredProcInvocation(q, pm);
					if (cc != null)
					{
						if (cc.U())
						{
							ouT = cc.G(_CreateCommand(dM), PK);
							return ouT;
						}
						if (cc.E())
						{
							// When cc.E() is true the caller's parameters are replaced by an empty
							// list.
							pm = new Jau();
						}
						rs = cc.C();
						tq = cc.v();
					}
					else
					{
						tq = pparams.f();
					}

					isSelect = tq.U() == Juz.Select;
					cs = tq.L();
					// Re-preprocessed without parameters only when the query has no error and yU()
					// is false; this path records no BwP.
					if (q.f() == null && !m_pgsql.yU())
					{
						cs = _PreprocessQuery(q, tq, false);
					}
				}
				else
				{
					isSelect = cm.B();
					cs = ((BoJ)cm).B();
				}

				// jmode is false only for behaviour 2.
				pm = _PrepareParameters(pm, q, PK != 2);
				if (!isSelect)
				{
					// Non-SELECT statements always continue with behaviour 0.
					PK = 0;
				}

				if (mm.R(PK) || mm.B(PK))
				{
					vendorInterface = (Bod)Bdz.dki.M(Bdz.OB.Cursor);
					if (vendorInterface != null)
					{
						ouT = vendorInterface.f(pgs, _CreateCommand(dM), pm, PK);
						return ouT;
					}
				}

				pgs.ly(cs);
				if (cm != null)
				{
					cm.W(pm, PK, true);
					ouT = cm;
					return ouT;
				}

				if (q.U() == Juz.Procedure)
				{
					ouT = pgs.lp(_CreateCommand(dM));
					return ouT;
				}

				if (Bil.j)
				{
					System.Console.Out.WriteLine("Simple query. Params count = " + (pm == null ? 0 : pm.W()));
				}
				ouT = pgs.M(pgs, _CreateCommand(dM), cs, pm, PK, true);
				((BoX)ouT).Y(rs);
				return ouT;
			}
			catch (System.Exception ex1)
			{
				_ThrowException(ex1);
			}

			return null;
		}

		/// <summary>
		/// Uses the open connection or a temporary one opened with Bdn.dkd, which finally closes
		/// when no connection is open. Throws when xh() on the test result is false; otherwise
		/// reports through pgsql.L.
		/// </summary>
		public void il()
		{
			Bdn pgsql = null;
			Ke out0;
			string verStr;
			if (m_pgsql != null)
			{
				pgsql = m_pgsql;
			}

			try
			{
				if (pgsql == null)
				{
					pgsql = new Bdn(m_ds.Fq(), m_ds, Bdn.dkd);
					pgsql.z();
				}

				out0 = pgsql.ll(pgsql.yD());
				if (!out0.xh())
				{
					throw new Exception("Test connection failed.");
				}
				verStr = System.Convert.ToString(out0.im(0, 16));
				pgsql.L("'{0}'", 1, new object[] { !ve.gF(verStr) ? verStr + ": Connection tested successfully." : "Test connection failed." });
			}
			finally
			{
				if (pgsql != null && m_pgsql == null)
				{
					pgsql.R(true);
				}
			}
		}

		/// <summary>
		/// Publishes the connection only after z() succeeds. A second open throws unless m_ds has
		/// the "testmode_ignoreopenedconnection" setting, then returns quietly. Only lm failures
		/// are rewrapped.
		/// </summary>
		public void iS()
		{
			Bdn pgs;

			lock (m_sync)
			{
				if (m_pgsql != null)
				{
					if (m_ds.xN("testmode_ignoreopenedconnection") == null)
					{
						throw new lm("PgsqlDataAccess", "The connection is already open.");
					}
					return;
				}

				try
				{
					pgs = new Bdn(m_ds.Fq(), m_ds, Bdn.dka);
					pgs.z();
					m_pgsql = pgs;
				}
				catch (lm ex)
				{
					_ThrowException(ex);
				}
			}
		}

		/// <summary>
		/// The field is nulled in finally, so it is cleared even when R(true) fails and that
		/// failure is rethrown as lm; closing twice does nothing.
		/// </summary>
		public void ih()
		{
			Bdn pgs;

			lock (m_sync)
			{
				pgs = m_pgsql;
				try
				{
					try
					{
						if (pgs != null)
						{
							pgs.R(true);
						}
					}
					catch (System.Exception ex)
					{
						_ThrowException(ex);
					}
				}
				finally
				{
					m_pgsql = null;
				}
			}
		}

		public void id()
		{
			_Cleanup(null);
		}

		/// <summary>
		/// Passes the cursor name (null from id) to s when connected, then clears both caches; if s
		/// throws, the caches stay and the error is rethrown.
		/// </summary>
		private void _Cleanup(string pgsqlCursorName)
		{
			lock (m_sync)
			{
				try
				{
					if (m_pgsql != null)
					{
						m_pgsql.s(pgsqlCursorName);
					}
					m_commands.B();
					m_procParams.B();
				}
				catch (System.Exception ex)
				{
					_ThrowException(ex);
				}
			}
		}

		public gv iw()
		{
			gv out0 = null;
			return out0;
		}

		public void bx(dr stm)
		{
			_Cleanup(stm.qx());
		}

		public virtual void bq(JCe query)
		{
			ic(query, null);
		}

		/// <summary>
		/// Adds one entry for query with values dm. The first batch whose Y accepts the query is
		/// reused, otherwise one is created for INSERT, UPDATE or DELETE; other types are ignored
		/// and not counted.
		/// </summary>
		public virtual void ic(JCe query, Jau dm)
		{
			BTo batch;
			BTo candidate;
			Juz qType;
			Jov clause;
			BwP procParams;
			Bwm cmS;

			// A query holding an exception in J is rejected before anything is recorded.
			if (query.J != null)
			{
				throw query.J;
			}
			m_pgsql.lW(query);
			
			if (m_batches == null)
			{
				m_batches = new JhP<BTo>();
			}

			batch = null;
			XrJ<BTo> e0 = m_batches.G();
			try
			{
				while (e0.MoveNext())
				{
					candidate = e0.Current;
					if (candidate.Y(query))
					{
						batch = candidate;
						break;
					}
				}
			}
			finally
			{
				if (e0 != null)
				{
					((IDisposable)e0).Dispose();
				}
			}

			qType = query.U();
			// Non-INSERT queries with values and no mapping are prepared with bP first, so
			// m_procParams and m_commands gain entries used below.
			if (!m_procParams.U(query) && dm != null && dm.W() > 0)
			{
				if (qType != Juz.Insert)
				{
					bP(iZ(new Jaa(query, 1)));
				}
			}

			if (m_procParams.U(query))
			{
				procParams = m_procParams.D(query);
				procParams.D(dm, true);
				dm = procParams.E(dm, true);
			}

			cmS = null;
			if (m_commands.U(query))
			{
				cmS = m_commands.D(query);
			}

			switch (qType)
			{
				case Juz.Insert:
					if (batch == null)
					{
						batch = m_pgsql.lE(_CreateCommandForQuery(query));
						m_batches.Add(batch);
					}
					clause = query.mH();
					break;
				case Juz.Update:
					if (batch == null)
					{
						batch = new BTy(_CreateCommandForQuery(query), cmS);
						m_batches.Add(batch);
					}
					clause = query.mn();
					break;
				case Juz.Delete:
					if (batch == null)
					{
						batch = BTa.M(_CreateCommandForQuery(query), cmS);
						m_batches.Add(batch);
					}
					clause = query.E();
					break;
				default:
					return;
			}

			// bb sizes its result by m_batchSize and writes each batch's W() results in order, so
			// the count and the sum of W() must agree.
			batch.R(clause, dm);
			m_batchSize++;
		}

		/// <summary>
		/// Discards every batch, both caches and the count; prepared state does not survive this
		/// call.
		/// </summary>
		public void bi()
		{
			if (m_batches != null)
			{
				m_batches.Clear();
			}
			m_procParams.B();
			m_commands.B();
			m_batchSize = 0;
		}

		/// <summary>
		/// Runs each batch in insertion order after ly(null) and concatenates per-entry results.
		/// Example: W() of 2 and 3 fill indexes 0-1 and 2-4 of a five-element array. With no batch
		/// list the result is empty.
		/// </summary>
		public virtual int[] bb()
		{
			Bdn pgs = _GetPgsql();
			int offset;
			int count;
			BTo batch;
			int[] execNumArray;

			if (m_batches == null)
			{
				execNumArray = new int[0];
			}
			else
			{
				pgs.ly(null);
				offset = 0;
				execNumArray = new int[m_batchSize];
				XrJ<BTo> e0 = m_batches.G();
				try
				{
					while (e0.MoveNext())
					{
						batch = e0.Current;
						batch.E(pgs);
						count = batch.W();
						for (int k = 0; k < count; k++)
						{
							execNumArray[offset + k] = batch.k(k);
						}
						offset += count;
					}
				}
				finally
				{
					if (e0 != null)
					{
						((IDisposable)e0).Dispose();
					}
				}
			}
			return execNumArray;
		}

		/// <summary>
		/// Walks batches subtracting each W() until the index falls inside one. Example: sizes 2
		/// and 3 with ipStart 3 give 3-2=1, so the second batch's k(1). Out-of-range indexes give
		/// 0.
		/// </summary>
		public int bc(int ipStart)
		{
			int i, j;
			BTo batch;
			int out0;
			if (m_batches == null)
			{
				out0 = 0;
			}
			else if (ipStart > -1 && ipStart < m_batchSize)
			{
				i = 0;
				j = ipStart;
				while (i < m_batches.Jd())
				{
					batch = m_batches.gw(i);
					if (j < batch.W())
					{
						out0 = batch.k(j);
						return out0;
					}
					j -= batch.W();
					i++;
				}
				out0 = 0;
			}
			else
			{
				out0 = 0;
			}
			return out0;
		}

		/// <summary>
		/// Same index walk as bc, returning the entry's n(j) exception, or null when out of range.
		/// </summary>
		public System.Exception be(int bsI)
		{
			int i, j;
			System.Exception out0;
			if (m_batches == null || bsI <= -1 || bsI >= m_batchSize)
			{
				out0 = null;
				return out0;
			}
			i = 0;
			j = bsI;
			while (i < m_batches.Jd())
			{
				if (j < m_batches.gw(i).W())
				{
					out0 = m_batches.gw(i).n(j);
					return out0;
				}
				j -= m_batches.gw(i).W();
				i++;
			}
			out0 = null;
			return out0;
		}

		public int bx()
		{
			int size = m_batchSize;
			return size;
		}
	}

	/// <summary>
	/// Keeps at most one Bwm command; unless qq() is true at construction, a NativeQuery SELECT is
	/// checked and replaced by its raw SQL.
	/// </summary>
	internal class PgsqlStatement : dz
	{
		private Bwm m_command;

		/// <summary>
		/// Acts only on an error-free SELECT whose JuX option passes eH() and whose X() matches
		/// "NativeQuery" per ve.kR. That form must have exactly one VP entry and no other clauses,
		/// or it throws. When the option has one reference with a TableValued source, the source's
		/// SQL replaces the query as an Unknown-type JCe.
		/// </summary>
		private static void _CheckNativeQuery(Jaa param)
		{
			JCe query = param.f();
			JCz expr;
			JuX spec;
			Juv option;
			Jou<Joe> refs;
			Jue source;
			string nativeSql;
			JCy parsed;

			if (query.J != null)
			{
				return;
			}
			if (query.U() != Juz.Select)
			{
				return;
			}
			expr = query.I();
			if (!(expr is JuX))
			{
				return;
			}
			spec = (JuX)expr;
			option = spec.JZ();
			if (option == null || !option.eH() || !ve.kR(option.X(), "NativeQuery"))
			{
				return;
			}
			if (!(spec.Vi() == null && !spec.Vb() && spec.VP().W() == 1 && spec.s() &&
				(spec.Vh() == null || spec.Vh().W() <= 0) &&
				spec.I() == null &&
				(spec.VN() == null || spec.VN().W() <= 0) &&
				(spec.R() == null || spec.R().W() <= 0) &&
				((JCz)spec).I() == null &&
				spec.O() == null))
			{
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			refs = option.L().B();
			if (refs == null || refs.W() != 1)
			{
				return;
			}
			source = refs.D(0).Ve();
			if (source == null || source.D() != Jua.TableValued)
			{
				return;
			}
			nativeSql = source.s("Unrecognized query");
			parsed = new JCy(new JuT(nativeSql), (og)null);
			param.n(new JCe(nativeSql, (Jov)parsed, Juz.Unknown));
		}

		public PgsqlStatement(dg ds, Jaa param)
			: base(ds, param)
		{
			if (!qq())
			{
				_CheckNativeQuery(qc());
			}
		}

		/// <summary>
		/// A replaced command gets xd() before it is dropped; setting the same instance again
		/// leaves it untouched.
		/// </summary>
		public void SetCommand(Bwm command)
		{
			if (m_command != null && !object.ReferenceEquals(m_command, command))
			{
				m_command.xd();
			}
			m_command = command;
		}

		public Bwm GetCommand()
		{
			Bwm command = m_command;
			return command;
		}
	}

	/// <summary>
	/// Starts with no columns and fills them on demand by running the prepared command with
	/// behaviour 2, caching them until the parameter hash changes.
	/// </summary>
	internal class PgsqlPreparedMetaData : Jao
	{
		private PgsqlStatement m_statement;
		private PgsqlDataAccess m_access;
		private JaK[] m_columns;
		/// <summary>
		/// Starts at 0 while an empty list hashes to 1, so the first check always reports a change.
		/// </summary>
		private int m_paramsHash = 0;

		public PgsqlPreparedMetaData(PgsqlStatement statement, PgsqlDataAccess access)
			: base(new JaK[0], null)
		{
			m_statement = statement;
			m_access = access;
		}

		private JaK[] _SetColumns(JyP[] columns)
		{
			m_columns = Jal.n(columns);
			JaK[] value = m_columns;
			return value;
		}

		/// <summary>
		/// Folds each non-null parameter as 31*hash + value hash + name hash and stores the new
		/// hash in finally, even when enumeration throws. Example: one parameter gives 31 + value
		/// hash + name hash.
		/// </summary>
		private bool _ParametersChanged(Jau pm)
		{
			int hash = 1;
			JaC param;
			object value;
			string name;
			bool changed;

			try
			{
				JoP<JaC> e1 = pm.D();
				try
				{
					while (e1.MoveNext())
					{
						param = e1.Current;
						if (param != null)
						{
							value = param.E();
							name = param.X();
							hash = 31 * hash + (value == null ? 0 : value.GetHashCode()) + name.GetHashCode();
						}
					}
				}
				finally
				{
					if (e1 != null)
					{
						((IDisposable)e1).Dispose();
					}
				}
				changed = m_paramsHash != hash;
			}
			finally
			{
				m_paramsHash = hash;
			}
			return changed;
		}

		public override JaK[] VZ()
		{
			Jau pm;
			JaK[] out0;
			Bwm stm;
			JyP[] columns;

			pm = m_statement.qe();
			// _ParametersChanged runs first because it updates the stored hash on every call; the
			// m_columns test must not short-circuit it.
			if (!_ParametersChanged(pm) && m_columns != null)
			{
				out0 = m_columns;
			}
			else
			{
				pm = m_access._PrepareParameters(pm, m_statement.qc().f(), true);
				// The command was set by bP, which creates this object.
				stm = m_statement.GetCommand();
				stm.W(pm, 2, false);
				columns = stm.xo();
				out0 = _SetColumns(columns);
			}
			return out0;
		}
	}
}
