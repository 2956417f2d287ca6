/*
 * Runs the individual kinds of statements against a document store and turns each outcome into a
 * result object. Most executors override YP the same way: a builder stored in dtz is created from
 * the connection Q and settings e, its ge call is fed a statement, and its Yu and Yw outputs fill
 * a vNL request that a vNT reader or a vLc call runs. The write-style executors vcX, vcG and vcO
 * read their input rows from the connection's result store and clear "LastResultInfo" first. vcX
 * and vcG then use vcR to collect write-error rows and record one outcome row per input row under
 * that name. vcP derives column metadata from a statement's select list and the table's known
 * columns, and vcN renders a table's columns into a schema script file.
 */
using System;
using System.Data.Common;

namespace dgp230B
{
	/// <summary>
	/// Executes a query statement and returns one of three results: only the column list when p()
	/// is 0, an aggregate-path result when dtd is set or option vTZ.Y is present, and otherwise a
	/// reader over a directly built request.
	/// </summary>
	internal sealed class vLZ : vLD
    {
        public vLZ(MH connection, vHR log, PHR statement, jPW parameters) : base(connection, log, statement, parameters)
        {
        }

		protected internal override eD YP()
		{
			// The statement must be a PcH; any other type makes this cast throw
			// InvalidCastException.
			PcH pcH = (PcH)this.b;
            vRT vRT = vRT.U(this.q, this.Q);
            this.dtz = new vMG(this.Q, this.e, vRT);
            jWj[] jWjArray = null;
            // The column-metadata source is created once per executor and reused, and vRT.m()
            // picks which of the two kinds it is.
            if (this.k == null)
            {
                if (vRT.m())
                {
                    this.k = new vRH(this.dty, this.Q.NI());
                }
                else
                {
                    this.k = new vRM(this.dty, this.Q.NI());
                }
            }
            jWjArray = this.k.TK(this.T, this.b);
            eD result;
            // A p() of 0 sends no request at all and returns just the columns from TK.
            if (0 == pcH.p())
            {
                result = new vNO(jWjArray);
            }
            else
            {
                vRL vRL = vRL.m(this.b, this.e);
                this.M = new vNL(this.T, vRT.dvi, this.e.dss);
                // A non-negative result from k.m is taken as the option being present.
                if (this.e.dtd || this.e.k.m(vTZ.Y) >= 0)
                {
                    result = this.CreateAggregateResult(vRT, vRL, jWjArray);
                }
                else
                {
                    // -1 and -1L mean the value was not given, so the vNL defaults are kept.
                    if (pcH.p() != -1)
                    {
                        this.M.o = pcH.p();
                    }
                    if (pcH.R() != -1L)
                    {
                        this.M.duy = pcH.R();
                    }
                    this.dua = new vNF(this.e, vRT, vRL.G, vRL.x);
                    // ge must run before Yu and Yw, because those read what the builder produced
                    // from the statement.
                    this.dtz.ge(this.b);
                    this.M.T = this.dtz.Yu();
                    this.M.C = this.dtz.Yw();
                    eD eD = new vNe(jWjArray, new vNT(this.dty, this.M, this.dua), this.e);
                    result = eD;
                }
            }
            return result;
        }

		/// <summary>
		/// Replaces dtz with a vMR builder for the same path, builds the statement, and passes its
		/// Yu and Yw outputs to vLc.y with the fixed arguments 0 and -1. The reader from that call
		/// is wrapped with the layout's x and G values and the path's C.
		/// </summary>
		private eD CreateAggregateResult(vRT path, vRL layout, jWj[] columns)
		{
			this.dtz = new vMR(this.Q, this.e, path);
			this.dtz.ge(this.b);
			eD eD = new vNs(columns, new vLL(new vLs(this.dty, new vLc(this.dty).y(this.T, vTM.u, 0, -1, this.dtz.Yu(), this.dtz.Yw())), layout.x, path.C, layout.G), 0, this.e);
			eD result = eD;
			return result;
		}
	}

	/// <summary>
	/// Executes a statement through a vMu builder that writes into a vkk buffer. It rewrites the
	/// select list before the layout is derived, and the result is a vNs when option vTZ.c is
	/// present and a vNe otherwise.
	/// </summary>
	internal sealed class vcW : vLD
    {
		public vcW(MH connection, vHR log, PHR statement, jPW parameters) : base(connection, log, statement, parameters)
		{
		}

		protected internal override eD YP()
		{
			vkk vkk = new vkk();
			this.dtz = new vMu(this.Q, this.e, vkk);
            this.M = new vNL(this.T, vTM.u, this.e.dss);
            this.M.o = -1;
			bool useAggregate = this.e.k.m(vTZ.c) >= 0;
			Pcc pcc = new Pcc(null);
			PTk<PTG> pTk = new PTk<PTG>();
			// A field for which sj() is true keeps only its X() name. Any other field is replaced
			// by X() and U() combined through vNy, using "," and the first character of e.N, then
			// joined with "_".
			foreach (PTG pTG in this.b.Al())
			{
				PTG item;
				if (pTG.sj())
				{
					item = new PLX(pTG.X());
				}
				else
				{
					vNy vNy = vNy.X(new string[]
					{
						pTG.X()
					}, new string[]
					{
						pTG.U()
					}, ",", this.e.N[0]);
                    item = new PLX(vNy.TM(vNy, "_"));
                }
				pTk.Add(item);
			}
			pcc.TC(pTk);
			pcc.TT(this.b.AY());
			vRL vRL = vRL.m(pcc, this.e);
			this.dtz.ge(this.b);
            this.M.T = this.dtz.Yu();
            this.M.C = this.dtz.Yw();
			// The vkk buffer collects the builder's write failures, so any content aborts the call
			// before the columns are read or a request is run.
			if (vkk.f() > 0)
			{
				throw vTO.G(null, "Failed to write bson, {0}", new object[]
				{
					vkk.ToString()
				});
			}
			// Column metadata here comes from a fresh vcP built from the select list, not from a
			// cached source.
			jWj[] array2 = new vcP(this.dty, this.Q, this.T).TK(this.T, this.b);
			eD eD;
			if (0 == ((PcH)this.b).p())
			{
				eD = new vNO(array2);
			}
			else
			{
				vHX vNR = null;
				if (useAggregate)
				{
					vNR = new vLc(this.dty).L(this.T, this.dtz, vRL.G);
				}
				else
				{
					vRT vRT = vRT.G(new PcF(vTM.u + ".result"));
					vNR = new vNT(this.dty, this.M, new vNF(this.e, vRT.C, vRL.G, vRL.x));
				}
				// When the reader reports YM() of 0, the vNW.k check passes and sI().m() is 0, the
				// result is exactly one row made by POM.f() instead of the reader's rows.
				if (vNR.YM() == 0 && vNW.k((PcH)this.b, vNW.M) && ((PcH)this.b).sI().m() == 0)
				{
					vRD vRD = new vRD(array2);
					vRD.x.Add(POM.f());
					eD = new vRG(vRD);
				}
				else if (useAggregate)
				{
					eD = new vNs(array2, vNR, 0, this.e);
				}
				else
				{
					eD = new vNe(array2, vNR, this.e);
				}
			}
			return eD;
		}
    }

	/// <summary>
	/// Column-metadata source built only from a statement's select list plus the table's known
	/// columns. It is keyed by the table name given at construction.
	/// </summary>
	internal sealed class vcP : vMv
    {
		private MH connection = null;
		private string tableName;

		public vcP(vHR log, MH connection, string tableName) : base(log, null)
		{
			this.connection = connection;
			this.tableName = tableName;
		}

		protected internal override jWj[] Te(string schema, string table)
		{
            // Lookup by schema and table name is always rejected; only TK can produce columns.
            throw new PXF("No support.");
		}

		protected internal override jWj[] TK(string table, object statement)
		{
			PcH pcH = (PcH)statement;
			// One column per selected field, so each column's ordinal is its position in the
			// select list.
			jWj[] array = new jWj[pcH.Al().m()];
			Lc lc = null;
			// The type mapper comes from the connection when it is a cc, otherwise a fresh LN is
			// used.
			if (this.connection is cc)
			{
				lc = ((cc)this.connection).CH();
			}
			else
			{
				lc = new LN(null);
			}
			// FH holds the table's columns for lookup by field name; SUM, MAX, MIN and plain
			// fields all resolve through it.
			FH fh = new FH(this.connection.uC(null, this.tableName, pcH.AY().D()));
			PTk<PTG> pTk = pcH.Al();
			for (int i = 0; i < array.Length; i++)
			{
				PTG pTG = pTk.f(i);
				jWj jWj = null;
				if (pTG is PLb)
				{
					jWj = this.BuildAggregateColumn((PLb)pTG, i, lc, fh);
				}
				else
				{
					jWj = this.BuildColumn(pTG, i, fh);
				}
				array[i] = jWj;
			}
			jWj[] result = array;
			return result;
		}

		/// <summary>
		/// Picks a type code by function name: COUNT and COUNT_DISTINCT give 11, COUNT_BIG gives
		/// 12, MAX and MIN give the argument column's type, and AVG gives 8. SUM gives the
		/// argument's type, except that 11 is widened to 12, so SUM over a type-11 column is typed
		/// 12. Any other name keeps -99.
		/// </summary>
		private jWj BuildAggregateColumn(PLb function, int ordinal, Lc typeMapper, FH columns)
		{
			int num = -99;
			if (Ga.uQ("COUNT", function.U()) || Ga.uQ("COUNT_DISTINCT", function.U()))
			{
				num = 11;
			}
			else if (Ga.uQ("COUNT_BIG", function.U()))
			{
				num = 12;
			}
			else if (Ga.uQ("SUM", function.U()))
			{
				// SUM, MAX and MIN need their first argument to be a PLX naming a column that FH
				// knows; otherwise the cast or the lookup fails.
				PLX plx = (PLX)function.y().f(0);
				jWj jWj = columns.G(plx.U());
				num = jWj.R();
				if (11 == jWj.R())
				{
					num = 12;
				}
			}
			else if (Ga.uQ("MAX", function.U()) || Ga.uQ("MIN", function.U()))
			{
				PLX plx2 = (PLX)function.y().f(0);
				jWj jWj2 = columns.G(plx2.U());
				num = jWj2.R();
			}
			else if (Ga.uQ("AVG", function.U()))
			{
				num = 8;
			}
			// The mapped PHL supplies the c, D and s values placed into the new column alongside
			// the chosen code.
			PHL phl = typeMapper.E(num, -1, -1, -1);
			jWj result = new jWc(ordinal, null, this.tableName, null, null, function.U(), function.X(), num, 0, phl.c, phl.D, phl.s, false, false, false, false, true, false, false, null, null, null);
			return result;
		}

		private jWj BuildColumn(PTG field, int ordinal, FH columns)
		{
			jWj result;
			// A field that carries its own column through W() uses that column's J() unchanged.
			if (field.W() != null)
			{
				result = field.W().J();
			}
			else
			{
				jWj jWj = columns.G(field.U());
				// Everything else is copied from the table column, except the fifth argument,
				// which comes from sw().o() when sw() is set.
				result = new jWc(ordinal, null, this.tableName, null, (field.sw() != null) ? field.sw().o() : jWj.L(), field.U(), field.X(), jWj.R(), jWj.o(), jWj.D(), jWj.t(), jWj.h(), false, false, false, jWj.wL(), jWj.wa(), jWj.wR(), jWj.wo(), jWj.wD(), jWj.wt(), null);
			}
			return result;
		}
	}

	/// <summary>
	/// Runs a request described by a vRv criteria instead of a parsed statement, which is why the
	/// base gets null for both statement and parameters.
	/// </summary>
	internal sealed class vcI : vLD
    {
		private readonly vRv criteria;

		public vcI(MH connection, vHR log, vRv criteria) : base(connection, log, null, null)
		{
			this.criteria = criteria;
		}

        protected internal override eD YP()
        {
            // The vMD builder receives the criteria in its constructor, so Yu and Yw are read
            // without a ge call.
            this.dtz = new vMD(this.Q, this.e, this.dty, this.criteria);
            vMv vMv = new vRb(this.dty, this.Q.NI(), this.criteria);
            jWj[] jWjArray = vMv.TK(this.T, this.criteria);
            PcF clctn = vck.m(this.criteria.U(), this.e.N);
            vRT vRT = vRT.G(clctn);
            vNL vNL = new vNL(this.T, vRT.dvi, this.e.dss);
            // The layout is derived from the computed columns and the target collection by vck.G,
            // not from a statement.
            vRL vRL = vRL.m(vck.G(jWjArray, clctn), this.e);
            this.dua = new vNF(this.e, vRT.C, vRL.G, vRL.x);
            vNL.T = this.dtz.Yu();
            vNL.C = this.dtz.Yw();
            eD eD = new vNe(jWjArray, new vNT(this.dty, vNL, this.dua), this.e);
            eD result = eD;
            return result;
        }
    }

	/// <summary>
	/// Executes a write statement whose rows are read from the connection's result store under the
	/// target's name. It then reads back the write errors and records one outcome row per input row
	/// through vcR.h.
	/// </summary>
	internal sealed class vcX : vLD
    {
		private static readonly vRT WriteErrorsPath = vRT.G(new PcF("$cmd.writeErrors"));
		private readonly RT resultStore;
		private readonly vRD emptyResult = new vRD(new jWc[0]);

		public vcX(MH connection, vHR log, PHR statement) : base(connection, log, statement, new jPW())
		{
			this.resultStore = ((cc)this.Q).HA();
		}

		protected internal override eD YP()
        {
			this.resultStore.R("LastResultInfo");
			PLu pLu = (PLu)this.b;
			string text = pLu.U().G();
			vPy[] array = this.resultStore.E(text);
			// With dsu set and no _id field selected, every input row gets an _id from vNW.q() and
			// an _id field is appended. vcR.h reads each row's _id when recording outcomes.
			if (this.e.dsu)
			{
				bool flag = false;
				foreach (PTG pTG in this.b.Al())
				{
                    if (Ga.uQ("_id", pTG.U()))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					for (int i = 0; i < array.Length; i++)
					{
						vPy vPy = array[i];
						vPy.xM("_id", vNW.q());
					}
					PTG pTG2 = new PLX("_id");
					this.b.Al().Add(pTG2);
				}
			}
			vsH vsH = new vsH(null);
            this.dtz = new vMO(this.Q, this.e, array, new vkk(), vsH);
            this.dtz.ge(this.b);
            // The request is carried through vNL.O by the vsH that was handed to vMO, so Yu's
            // return value is not stored in T here.
            this.dtz.Yu();
            vNL vNL = new vNL(this.T, vTM.u, this.e.dss);
            vNL.o = -1;
            vNL.O = vsH;
            vNL.C = this.dtz.Yw();
			// This fixed query maps index, code and errmsg in that order, and vcR.p reads them by
			// ordinals 0, 1 and 2.
			vRL vRL = vRL.m(Pcu.L("SELECT index, code, errmsg FROM [$cmd.writeErrors]").X(), this.e);
            this.dua = new vNF(this.e, vcX.WriteErrorsPath.C, vRL.G, vRL.x);
			vNT vNT = new vNT(this.dty, vNL, this.dua);
			Psk<vPy> f = new Psk<vPy>();
			// Order matters: the reader is drained into f and then Yj is called, and only after
			// that are the errors matched to rows by index.
			vcR.p(this.dty, vNT, f);
			vNT.Yj();
			vcR.h(this.resultStore, array, f);
			eD eD = new vRG(this.emptyResult);
			eD result = eD;
			return result;
		}
	}

	/// <summary>
	/// Same flow as vcX but with a vMT builder and no _id filling. Outcomes are recorded through
	/// vcR.t, which needs only an _id column.
	/// </summary>
	internal sealed class vcG : vLD
    {
		private readonly RT resultStore;
		private readonly vRD emptyResult = new vRD(new jWj[0]);

		public vcG(MH connection, vHR log, PHR statement) : base(connection, log, statement, new jPW())
		{
			this.resultStore = ((cc)this.Q).HA();
		}

		protected internal override eD YP()
		{
			this.resultStore.R("LastResultInfo");
			PLu pLu = (PLu)this.b;
			string text = pLu.U().G();
			vPy[] array = this.resultStore.E(text);
            this.dtz = new vMT(this.Q, this.e, array);
            this.dtz.ge(this.b);
            vNL vNL = new vNL(this.T, vTM.u, this.e.dss);
            vNL.o = -1;
            vNL.T = this.dtz.Yu();
            vNL.C = this.dtz.Yw();
			string text2 = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
			vRL vRL = vRL.m(Pcu.L(text2).X(), this.e);
			vRT vRT = vRT.G(new PcF("$cmd.writeErrors"));
			vNR vNR = new vNF(this.e, vRT.C, vRL.G, vRL.x);
			vNT vNT = new vNT(this.dty, vNL, vNR);
			Psk<vPy> f = new Psk<vPy>();
			vcR.p(this.dty, vNT, f);
			vNT.Yj();
			vcR.t(this.resultStore, array, f);
			eD eD = new vRG(this.emptyResult);
			eD result = eD;
			return result;
		}
	}

	/// <summary>
	/// Sends a request built from no input rows, then reads column 1 of the first returned row as a
	/// count and returns that many default rows. For example, a value of 3 yields three rows, and 0
	/// or a negative value yields none.
	/// </summary>
	internal sealed class vcD : vLD
    {
		private readonly vRD result = new vRD(new jWj[0]);

		public vcD(MH connection, vHR log, PHR statement, jPW parameters) : base(connection, log, statement, parameters)
		{
		}

        protected internal override eD YP()
        {
            this.dtz = new vMs(this.Q, this.e, new vPy[0]);
            this.dtz.ge(this.b);
            vNL vNL = new vNL(this.T, vTM.u, this.e.dss);
            vNL.o = -1;
            vNL.T = this.dtz.Yu();
            vNL.C = this.dtz.Yw();
			vNR vNR = new vNQ(this.e, vNy.Tj(vMv.S, vMv.S));
			vNT vNT = new vNT(this.dty, vNL, vNR);
			if (vNT.YC())
			{
				// This is an unboxing cast, so the value must be a boxed int or the call throws.
				int num = (int)vNT.gH(1);
				while (num > 0)
				{
					this.result.x.Add(POM.f());
					num -= 1;
				}
			}
			vNT.Yj();
			eD eD = new vRG(this.result);
			eD result = eD;
			return result;
		}
	}

	/// <summary>
	/// Handles three statement shapes, PNk, PNI and PLu, each naming its target differently. Input
	/// rows come from the result store, and the vMM flag is always true for PNI and follows e.X
	/// otherwise.
	/// </summary>
	internal sealed class vcO : vLD
    {
		private readonly RT resultStore;
		private readonly vRD emptyResult = new vRD(new jWj[0]);

		public vcO(MH connection, vHR log, PHR statement) : base(connection, log, statement, new jPW())
		{
			this.resultStore = ((cc)this.Q).HA();
		}

		protected internal override eD YP()
		{
			this.resultStore.R("LastResultInfo");
            PcF pcF = null;
            if (this.b is PNk)
            {
                pcF = ((PNk)this.b).f().AY();
            }
            else if (this.b is PNI)
            {
                pcF = ((PNI)this.b).U().AY();
            }
            else
            {
                pcF = ((PLu)this.b).U().AY();
            }
			vPy[] array = this.resultStore.E(pcF.D());
			if (this.b is PNI)
            {
                this.dtz = new vMM(this.Q, this.e, array, true);
            }
            else
            {
                this.dtz = new vMM(this.Q, this.e, array, this.e.X);
            }
            this.dtz.ge(this.b);
            vNL vNL = new vNL(this.T, vTM.u, this.e.dss);
            vNL.o = -1;
            vNL.T = this.dtz.Yu();
            vNL.C = this.dtz.Yw();
			vNR vNR = new vNQ(this.e, vNy.Tj(vMv.S, vMv.S));
			vNT vNT = new vNT(this.dty, vNL, vNR);
			// The reader is advanced once and its answer is not inspected, so no write errors are
			// gathered.
			vNT.YC();
			vNT.Yj();
			// With an empty error list, every row is recorded as Success "true" with AffectedRows
			// "1".
			vcR.t(this.resultStore, array, new Psk<vPy>());
			eD eD = new vRG(this.emptyResult);
			eD result = eD;
			return result;
		}
	}

	/// <summary>
	/// Creates a table unless it already exists. A failed lookup (yR) counts as not existing, and
	/// an existing table is an error only when L() is false.
	/// </summary>
	internal sealed class vcM : vLD
    {
		private static readonly eD EmptyResult = new vNO();

		public vcM(MH connection, vHR log, PHR statement) : base(connection, log, statement, new jPW())
		{
		}

		protected internal override eD YP()
		{
			PTF pTF = (PTF)this.b;
			jPX jPX = null;
            try
            {
                jPX = RW.x(this.Q, null, this.T, this.q.D(), false, false);
            }
            catch (yR)
            {
            }
			if (jPX != null)
			{
				if (!pTF.L())
				{
					throw Zc.q(null, "The table [{0}] already exists.", new object[]
					{
                        jPX.E()
                    });
                }
                return vcM.EmptyResult;
            }
            else
            {
                // Two requests run in order. The first is a PLu statement listing every declared
                // column with the value PNe(PNu.W()), and the second is a PLP statement on the
                // same target q.
                this.dtz = new vMe(this.Q, this.e, new vPy[0], new vkk());
                PLu pLu = new PLu(null);
                PTk<PTG> pTk = new PTk<PTG>();
                foreach (PTD pTD in pTF.D())
                {
                    PTG item = new PLX(pTD.f, new PNe(PNu.W()));
                    pTk.Add(item);
                }
                pLu.TC(pTk);
                pLu.TT(this.q);
                this.dtz.ge(pLu);
                vNL vNL = new vNL(this.T, vTM.u, this.e.dss);
                vNL.o = -1;
                vNL.T = this.dtz.Yu();
                vNL.C = this.dtz.Yw();
                vNR vNR = new vNQ(this.e, vNy.Tj(vMv.S, vMv.S));
                vNT vNT = new vNT(this.dty, vNL, vNR);
                vNT.YC();
                vNT.Yj();
                // The second request reuses the same vNL and vNR and overwrites only T and C.
                this.dtz = new vMs(this.Q, this.e, new vPy[0]);
                PLP pLP = new PLP(null);
                pLP.TT(this.q);
                this.dtz.ge(pLP);
                vNL.T = this.dtz.Yu();
                vNL.C = this.dtz.Yw();
                vNT vNT2 = new vNT(this.dty, vNL, vNR);
                vNT2.YC();
                vNT2.Yj();
				return vcM.EmptyResult;
			}
		}
    }

	/// <summary>
	/// Runs a statement through vLc.L and checks the first reply element for writeErrors. It throws
	/// with the first error's code, or else returns one row with success set to "true".
	/// </summary>
	internal sealed class vcH : vLD
    {
		private static jWj SuccessColumn = new jWj("success", "success", 16, 24);

		public vcH(MH connection, vHR log, PHR statement, jPW parameters) : base(connection, log, statement, parameters)
		{
		}

		protected internal override eD YP()
		{
            this.dtz = new vMc(this.Q, this.e);
            this.dtz.ge(this.b);
			vsG vsG = new vLc(this.dty).L(this.T, this.dtz);
			// A missing writeErrors entry yields null, which is the success path.
			vsD vsD = vsG.L().xg(0).J("writeErrors");
			eD result;
			if (vsD != null)
			{
				vNW.o<vsD>(vsD.v(0), "writeErrors");
				throw vTO.G(null, "Error code: [{0}] - \"{1}\".", new object[]
				{
					vsD.v(0).J("code").dpn + "",
					vsD.v(0).J("").dpn + ""
				});
			}
			vPy vPy = POM.f();
			vPy.xM("success", "true");
			vRD vRD = new vRD(new jWj[]
			{
				vcH.SuccessColumn
			});
			vRD.x.Add(vPy);
			eD eD = new vRG(vRD);
			result = eD;
			return result;
		}
	}

	/// <summary>
	/// Reads three statement parameters: the first becomes the only name in the list, and the
	/// second and third are read with "{}" as the a() argument. The built vRk is handed to a vcv
	/// executor, whose result is returned.
	/// </summary>
	internal sealed class vcT : vLD
    {
		public vcT(MH connection, vHR log, PHR statement, jPW parameters) : base(connection, log, statement, parameters)
		{
		}

		protected internal override eD YP()
		{
			Psk<string> psk = new Psk<string>();
			PNe pNe = this.b.h().f(0);
			psk.Add(pNe.su().a(""));
			PNe pNe2 = this.b.h().f(1);
			PNe pNe3 = this.b.h().f(2);
			vRv vRv = new vRk(psk, pNe2.su().a("{}"), pNe3.su().a("{}"));
			vLD vLD = new vcv(this.Q, this.dty, vRv);
			eD result = vLD.YP();
			return result;
		}
	}

	/// <summary>
	/// Builds a query of one DOCUMENT function over the target named by the first parameter,
	/// filtered on _id equal to the second parameter, and delegates it to vLF.
	/// </summary>
	internal sealed class vcL : vLD
    {
		public vcL(MH connection, vHR log, PHR statement, jPW parameters) : base(connection, log, statement, parameters)
		{
		}

		protected internal override eD YP()
		{
			Pcc pcc = new Pcc(null);
			PNe pNe = this.b.h().f(0);
			pcc.TT(new PcF(pNe.su().a("")));
			PTk<PTX> pTk = new PTk<PTX>();
			pTk.Add(new PNs());
			PLb item = new PLb("DOCUMENT", "DOCUMENT", pTk);
			PTk<PTG> pTk2 = new PTk<PTG>();
			pTk2.Add(item);
			pcc.TC(pTk2);
			PNe pNe2 = this.b.h().f(1);
			PTM pTM = new PTL(new PLX("_id"), PMa.Equal, pNe2);
			pcc.TM(pTM);
			vLD vLD = new vLF(this.Q, this.dty, pcc);
			eD result = vLD.YP();
			return result;
		}
	}

	/// <summary>
	/// Writes a schema script describing one table's columns. The constructor reads four positional
	/// parameters: schema, table, file name and table type.
	/// </summary>
	internal sealed class vcN : vLD
    {
        private static readonly string GeneratorDescription = "This rsd file is generated by MongoDB23.0.8839.0";
        private string schemaName = null, tableName = "", fileName = "", tableType = "UNKNOWN";

		public vcN(MH connection, vHR log, PHR statement, jPW parameters) : base(connection, log, statement, parameters)
		{
			this.schemaName = ((PNe)this.b.h().f(0)).su().a("");
			this.tableName = ((PNe)this.b.h().f(1)).su().a("");
			this.fileName = ((PNe)this.b.h().f(2)).su().a("");
			this.tableType = ((PNe)this.b.h().f(3)).su().a("");
		}

        protected internal override eD YP()
        {
            this.WriteSchemaFile();
            eD result = new vNO();
            return result;
        }

        private void WriteSchemaFile()
        {
            if (this.Q is cc)
            {
                ((cc)this.Q).p(Zy.bpy, "CreateSchema");
            }
            // When Ga.UG accepts the schema name, the setting e.dsr is used instead.
            if (Ga.UG(this.schemaName))
            {
                this.schemaName = this.e.dsr;
            }
            // The target path is rebuilt from the part before the last occurrence of
            // Ga.G(fileName), that separator, and Ga.b(fileName).
            string str = Ga.G(this.fileName);
            int num = this.fileName.LastIndexOf(str);
            string text = vkW.o(this.fileName, 0, num);
            string text2 = text + str + Ga.b(this.fileName);
            // When Ga.c accepts the path, nothing is written.
            if (Ga.c(text2))
            {
                return;
            }
            vNb vNb = vNW.G(this.tableType);
            // System tables are skipped. Otherwise collections use vRa and views use vRH; any
            // other type uses vRa when dtd is set and vMk when it is not.
            if (vNb == vNb.System)
            {
                return;
            }
            vMv vMv;
            if (vNb == vNb.Collection)
            {
                vMv = new vRa(this.dty, this.Q.NI());
            }
            else if (vNb == vNb.View)
            {
                vMv = new vRH(this.dty, this.Q.NI());
            }
            else if (this.e.dtd)
            {
                vMv = new vRa(this.dty, this.Q.NI());
            }
            else
            {
                vMv = new vMk(this.dty, this.Q.NI());
            }
            jWj[] array = vMv.Te(this.schemaName, this.tableName);
            vkk vkk = new vkk();
            vkk.PV("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n\n");
            string text3 = Ga.uQ(this.tableType, "View") ? "VIEW" : "TABLE";
            vkk.PV(string.Concat(new string[]
            {
                "  <api:info title=\"",
                this.tableName,
                "\" desc=\"",
                vcN.GeneratorDescription,
                "\" other:tabletype=\"",
				text3,
				"\""
			})).PV(" other:NativeTableType=\"" + this.tableType + "\">\n");
			vkk.PV("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
			jWj[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				jWj jWj = array2[i];
				vkk vkk2 = new vkk();
				string text4 = jWj.a();
				// A column name containing '.' is split on '.' and rejoined with e.i, so a name
				// such as a.b becomes a single attribute name.
				if (text4.IndexOf("."[0]) > -1)
				{
					string[] fieldNames = new string[]
					{
						text4
					};
					string[] fieldPaths = new string[]
					{
						text4
					};
                    vNy vNy = vNy.X(fieldNames, fieldPaths, ",", "."[0]);
                    text4 = vNy.TM(vNy, this.e.i);
                }
                vkk2.PV(string.Concat(new string[]
				{
					"    <attr name=\"",
					Ga.WE(text4, false, true),
					"\" xs:type=\"",
					PXu.q(jWj.R()),
					"\""
				}));
				if (jWj.wR())
				{
					vkk2.PV(" key = \"true\"");
				}
				if (jWj.D() > 0)
				{
					vkk2.PV(" columnsize = \"" + jWj.D() + "\"");
				}
				if (jWj.t() > 0)
				{
					vkk2.PV(" precision = \"" + jWj.t() + "\"");
				}
				if (jWj.h() > 0)
				{
					vkk2.PV(" scale = \"" + jWj.h() + "\"");
				}
				if (jWj.wa())
				{
					vkk2.PV(" readonly = \"true\"");
				}
				else
				{
					vkk2.PV(" readonly = \"false\"");
				}
				if (jWj.wL())
				{
					vkk2.PV(" isNullable = \"true\"");
				}
				else
				{
					vkk2.PV(" isNullable = \"false\"");
				}
				if (!Ga.UG(jWj.z()))
				{
					vkk2.PV(" other:datasourcedatatype = \"" + jWj.z() + "\"");
				}
				// The bsonpath attribute is left out only for views whose column name matches one
				// of the four configured names Aw, Am, At or AU. Otherwise it comes from the
				// column's own other:bsonpath property or falls back to the column name, always
				// prefixed with "$.".
				if (vNb != vNb.View || !(Ga.uQ(this.e.Aw, jWj.a()) || Ga.uQ(this.e.Am, jWj.a()) || Ga.uQ(this.e.At, jWj.a()) || Ga.uQ(this.e.AU, jWj.a())))
				{
					if (jWj.TQ("other:bsonpath") != null)
					{
						vkk2.PV(" other:bsonpath = \"$." + jWj.TQ("other:bsonpath") + "\"");
					}
					else
					{
						vkk2.PV(" other:bsonpath = \"$." + jWj.a() + "\"");
					}
				}
				if (jWj.wD() != null)
				{
					vkk2.PV(" desc=\"" + jWj.wD() + "\"");
				}
				vkk2.PV("/>\n");
				vkk.PV(vkk2.ToString());
			}
			vkk.PV("  </api:info>\n\n");
			vkk.PV("  <api:set attr=\"collection\" value=\"" + this.tableName + "\"/>\n");
			vkk.PV("  <api:set attr=\"schema\" value=\"" + this.schemaName + "\"/>\n");
			vkk.PV("</api:script>");
			try
			{
				// A write failure is only logged through dty, so YP still returns its empty
				// result.
				PjP.KZ(PPZ.T, vkk.ToString(), text2, 2);
			}
			catch (Exception ex)
			{
				this.dty.TH(Ga.Ld(ex), 0);
			}
		}
	}

	/// <summary>
	/// Static helpers that turn write-error rows into per-row outcomes; the private constructor
	/// prevents instances.
	/// </summary>
	internal sealed class vcR
    {
		private vcR()
		{
		}

		/// <summary>
		/// Adds an _id column to "LastResultInfo" if it is missing, then adds one row per input
		/// row. The first error whose index equals the row's position marks that row failed: with
		/// an error at index "2", row 2 gets Success "false" and AffectedRows "0", while rows 0 and
		/// 1 get "true" and "1".
		/// </summary>
		public static void t(RT resultStore, vPy[] rows, Psk<vPy> errors)
		{
			if (!resultStore.U("LastResultInfo"))
			{
				jWj jWj = new jWj("_id", 16, 2000);
				resultStore.b(new jWj[]
				{
					jWj
				});
			}
			for (int i = 0; i < rows.Length; i++)
			{
				vPy vPy = null;
				foreach (vPy current in errors.c())
				{
					string text = current.PH(vRG.x);
					if (Ga.uQ(i + "", text))
					{
						vPy = current;
						break;
					}
				}
				vPy vPy2 = POM.f();
				if (vPy != null)
				{
					vPy2.xM("Success", "false");
					vPy2.xM("AffectedRows", "0");
					vPy2.xM("ErrorStatusCode", vPy.PH(vRG.G));
					vPy2.xM("ErrorDescription", vPy.PH(vRG.f));
				}
				else
				{
					vPy2.xM("Success", "true");
					vPy2.xM("AffectedRows", "1");
				}
				vPy2.xM("_id", rows[i].PH("_id"));
				resultStore.k("LastResultInfo", vPy2);
			}
		}

		/// <summary>
		/// Defines six columns when "LastResultInfo" is missing and adds values positionally in the
		/// same order. errmsg fills both ErrorDescription and ErrorMessage, and successful rows get
		/// null for the last three columns.
		/// </summary>
		public static void h(RT resultStore, vPy[] rows, Psk<vPy> errors)
		{
			PcF pcF = new PcF("LastResultInfo");
			if (!resultStore.U("LastResultInfo"))
			{
                jWj jWj = new jWj("_id", 16, 2000);
                jWj jWj2 = new jWj("Success", 16, 2000);
                jWj jWj3 = new jWj("AffectedRows", 11, 4);
                jWj jWj4 = new jWj("ErrorStatusCode", 16, 2000);
                jWj jWj5 = new jWj("ErrorDescription", 16, 2000);
                jWj jWj6 = new jWj("ErrorMessage", 16, 2000);
                resultStore.f("LastResultInfo", new jWj[]
				{
					jWj,
					jWj2,
					jWj3,
					jWj4,
					jWj5,
					jWj6
				});
			}
			for (int i = 0; i < rows.Length; i++)
			{
                vPy vPy = null;
                foreach (vPy current in errors.c())
                {
                    string text = current.PH(vRG.x);
                    if (Ga.uQ(i + "", text))
                    {
                        vPy = current;
                        break;
                    }
                }
                vvG vvG = new vvG();
                vvG.Add(rows[i].PH("_id"));
                if (vPy != null)
                {
                    vvG.Add("false");
                    vvG.Add("0");
                    vvG.Add(vPy.PH(vRG.G));
                    vvG.Add(vPy.PH(vRG.f));
                    vvG.Add(vPy.PH(vRG.f));
                }
                else
                {
                    vvG.Add("true");
                    vvG.Add("1");
                    vvG.Add(null);
                    vvG.Add(null);
                    vvG.Add(null);
                }
                resultStore.X(pcF, vvG);
			}
		}

		/// <summary>
		/// Fills counts and failures by position. Both arrays must be at least counts.Length long,
		/// and a null error list leaves every entry counted as 1. A row with a matching error gets
		/// an exception and keeps its existing count.
		/// </summary>
		public static void k(int[] counts, Exception[] failures, Psk<vPy> errors)
		{
			for (int i = 0; i < counts.Length; i++)
			{
                vPy vPy = null;
                if (errors != null)
                {
                    foreach (vPy current in errors.c())
                    {
                        string text = current.PH(vRG.x);
                        if (Ga.uQ(i + "", text))
                        {
                            vPy = current;
                            break;
                        }
                    }
                }
                if (vPy != null)
                {
                    failures[i] = vTO.G(null, "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[]
					{
						vPy.PH(vRG.x),
						vPy.PH(vRG.G),
						vPy.PH(vRG.f)
					});
				}
				else
				{
					counts[i] = 1;
				}
			}
		}

		/// <summary>
		/// Drains the reader, logging each error and storing index, code and errmsg as strings
		/// under the vRG.x, G and f keys. Those are the keys that t, h and k match against.
		/// </summary>
		public static void p(vHc log, vNT reader, Psk<vPy> errors)
		{
			while (reader.YC())
			{
				log.TH(vTO.o("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[]
				{
					reader.gH(0),
					reader.gH(1),
					reader.gH(2)
				}), 0);
				vPy vPy = POM.f();
				vPy.xM(vRG.x, reader.gH(0) + "");
				vPy.xM(vRG.G, reader.gH(1) + "");
				vPy.xM(vRG.f, reader.gH(2) + "");
				errors.Add(vPy);
			}
		}
	}
}
