/*
 * Collects repeated calls of a statement into a unit of work, binds their parameter values, runs
 * them and keeps one row count and one error per statement. E first lets the subclass DI turn a
 * call's parameters into a row of values, then stores a copy of those parameters. G asks So
 * whether another statement may join, and N runs Sj, which records results through w for later
 * reads by U and c. eWX holds the shared binding logic and the connection-key and type-name
 * checks, eWc adds batched free variables, eWK binds described parameters, and eWs is a plain
 * first-in, first-out queue of strings.
 */
using System;
using System.Collections.Generic;

namespace fpp230T
{
    /*
	 * Base class for a unit of work
	 */
    internal abstract class eWe
    {
        /// <summary>
        /// G forwards here; in eWX the answer depends on the connection key and on the lowercased
        /// parameter type names.
        /// </summary>
        protected internal abstract bool So(phX ph);

        /// <summary>
        /// E calls this before it copies the parameters. In eWX each implementation ends by adding
        /// exactly one row of values through H, so row i of values and parameter set i both come
        /// from the i-th call of E.
        /// </summary>
        protected internal abstract void DI(puD ph, Goy g);

        /* Identifier of the unit of work */
        private string id;

        /* Materialized statement parameters */
        private pKJ<Goy> parameterSets;

        /* Rows affected per statement */
        private pKJ<int> rowCounts;

        /* Errors per statement */
        private pKJ<System.Exception> errors;

        /*
         * Records rows affected and error of a statement
         */
        protected internal void w(int a, System.Exception e)
        {
            // rowCounts and errors always grow together, so the same index in both lists refers to
            // one statement; a null e marks a statement without error.
            this.rowCounts.Add(a);

            this.errors.Add(e);
        }

        /// <summary>
        /// N forwards here; the eWX implementation fills the row counts and errors through w(int,
        /// Exception).
        /// </summary>
        protected internal abstract void Sj(euT conn);

        private eho context;

        protected internal eWe(eho a)
        {
            this.context = a;
            parameterSets = new pKJ<Goy>();
            rowCounts = new pKJ<int>();
            errors = new pKJ<System.Exception>();
            // Ids start at 1 and each new instance of any subclass takes the next value of the
            // shared static counter.
            this.id = System.Convert.ToString(nextId++);
        }

        /*
         * Adds a statement call with its parameters
         */
        public void E(puD a, Goy b)
        {
            // Values are bound from the caller's own parameter items before any copy is taken, so
            // a later change to the copies has no effect on the bound row.
            DI(a, b);
            /* Without parameters a null entry is stored */
            Goy b1 = null;
            if ( b != null ) {
                b1 = new Goy();
                /* Store copies of the parameters */
                puz<Gos> items = b.s();
                try
                {
                    while (items.MoveNext())
                    {
                        Gos m = items.Current;
                        b1.Add((Gos)m.X());
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
            parameterSets.Add(b1);
        }

        /// <summary>
        /// Public entry to So; it adds no logic of its own.
        /// </summary>
        public bool G(phX a)
        {
            bool b = So(a);
            return b;
        }

        /*
         * Fetch materialized statement parameters
         */
        public Goy k(int a)
        {
            // Indices follow the order of E calls, and a null result means that call was made
            // without parameters.
            Goy g = parameterSets.MT(a);
            return g;
        }

        /*
         * Get the quantity of materialized parameters
         */
        public int Q()
        {
            int c = parameterSets.lC();
            return c;
        }

        /*
         * Fetch rows affected
         */
        public int U(int t)
        {
            // Past the recorded counts this yields 0 rather than failing; for example, after three
            // statements U(5) gives 0. c(j) reads the error list directly instead.
            int f = rowCounts.lC() > t ? rowCounts.MT(t) : 0;
            return f;
        }

        /*
         * Fetch the captured exception
         */
        public System.Exception c(int j)
        {
            System.Exception e = errors.MT(j);
            return e;
        }

        /*
         * Materialize the unit of work
         */
        public void N(euT o)
        {
            // In eWX the lists read by U and c are filled during this call, one entry per
            // statement of each request.
            Sj(o);
        }

        protected internal eho w()
        {
            eho x = context;
            return x;
        }

        /// <summary>
        /// Shared by all instances; only the constructor reads and advances it.
        /// </summary>
        private static int nextId = 1;
    }

    /*
     * Unit of work binding values to the typed parameters of a statement
     */
    internal abstract partial class eWX<eWR> : eWe where eWR : eQm
    {
        /*
         * Names of the parameter types
         */
        private GKL<string, object> l;

        /*
         * Key of the connection
         */
        private string ecr;

        /*
         * Parameter values
         */
        private pKJ<pKJ<object>> ect;

        /*
         * Parameter types
         */
        private puJ<pWG> ecw;

        /// <summary>
        /// eWc forwards this to its own factory be, while eWK builds an eQv from its type list.
        /// </summary>
        protected internal abstract eWR bT(int i, pKJ<pKJ<object>> p, euT conn, eho c);

        /// <summary>
        /// Supplies the candidate statement's own parameter types; eWK returns null, so So then
        /// compares against the types given at construction.
        /// </summary>
        protected internal abstract puJ<pWG> Sf(puD a);

        /// <summary>
        /// The connection key and the set of type names are fixed here and later compared by So
        /// against each candidate statement.
        /// </summary>
        protected internal eWX(eho context, puJ<pWG> types) : base(context)
		{
			this.l = new GKL<string, object>();
			this.ect = new pKJ<pKJ<object>>();
			ecw = types;
			puD conn = context.hC().k();
			this.ecr = conn.V();
			puz<pWG> items = types.s();
			try
			{
				while (items.MoveNext())
				{
					pWG k = items.Current;
					// Names are lowercased so that the membership checks in So ignore letter case;
					// the name serves as both key and value.
					string def = k.w().ToLower();
					l.ug(def, def);
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
		}

        protected internal void H(pKJ<object> a)
        {
            // Called once per DI, keeping one row of values per added call.
            ect.Add(a);
        }

        /*
         * Get the value bound to a parameter
         */
        protected internal object m(pQR parameter, Goy parameters)
        {
            string a = parameter.w();
            object f;
            /* Strip a leading at-sign from the parameter name */
            if ( !yW.LL(a) && a.StartsWith("@") )
            {
                a = eeF.O(a, 1);
            }
            f = null;
            bool v = false;
            puz<Gos> items = parameters.s();
            try
            {
                while (items.MoveNext())
                {
                    Gos n = items.Current;
                    // The first item whose name matches wins because of the break, so duplicate
                    // names after it are ignored.
                    if (eeF.N(a, n.k()))
                    {
                        f = n.B();
                        v = true;

                        // For nW values the item's d() code selects the argument for Kx: 17 gives
                        // 2, 5 gives 1, and any other code leaves the value untouched.
                        if ( f is nW )
                        {
                            if ( n.d() == 17 )
                            {
                                ((nW)f).Kx(2);
                            } else if ( n.d() == 5 )
                            {
                                ((nW)f).Kx(1);
                            }
                        }
                        break;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            if (!v)
            {
                // Reached when no item matched, including when the parameter list is empty; the
                // message uses the name after the at-sign was stripped.
                throw new Exception("Unable to bind the parameter @" + a);
            }
            object e = f;
            return e;
        }

        /*
         * Whether a statement can join this unit of work
         */
        protected internal override bool So(phX a)
        {
            puD b = a.k();
            bool t;
            // A statement on a different connection key never joins, whatever its types are.
            if ( !yW.Ma(ecr, b.V()) )
            {
                t = false;
            }
            else
            {
                GKL<string, object> defs = new GKL<string, object>();
                int c = 0;
                // Uses the candidate's own types when Sf yields them; otherwise it falls back to
                // the types this unit was built with.
                puz<pWG> items = (Sf(b) ?? ecw).s();
                try
                {
                    while (items.MoveNext())
                    {
                        pWG k = items.Current;
                        string def = k.w().ToLower();
                        // defs makes each name count once. Example: lowered candidate types int4,
                        // int4, text against l holding int4 and text give c = 2.
                        if (l.Contains(def) && !defs.Contains(def))
                        {
                            defs.ug(def, def);
                            c += 1;
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
                // Extra candidate types that are not in l do not block joining; joining fails when
                // a name of l is missing from the candidate.
                if ( c == l.E() )
                {
                    t = true;
                }
                else
                {
                    t = false;
                }
            }
            return t;
        }

        /*
         * Collect the parameter values of a statement call
         */
        protected internal override void DI(puD a, Goy b)
        {
            pKJ<object> g = new pKJ<object>();
            // Produces one value per position of ecw, in order, so every row has the same length
            // as the type list.
            for ( int j = 0; j < ecw.B(); j++)
            {
                pWG p = ecw.B(j);
                object d = null;
                // Positions flagged by qr() bind by name from the call's parameters through m,
                // which throws when no item matches.
                if ( p.qr() )
                {
                    d = m((pQR)(object)p.qu(), b);
                }
                else
                {
                    // Otherwise the value comes from the statement's own type at the same index;
                    // when qn() is true the position stays null.
                    pWG f = Sf(a).B(j);
                    if ( !f.qn() )
                    {
                        pQX t = f.t();
                        if ( t == null )
                        {
                            d = null;
                        }
                        else
                        {
                            d = t.N();
                        }
                    }
                }
                g.Add(d);
            }
            H(g);
        }

        /*
         * Run the requests and record rows affected and errors
         */
        protected internal override void Sj(euT conn)
        {
            /* Whether processing stopped after an error */
            bool b = false;
            bool t = false;
            // Requests come from A(conn); each statement in each request adds exactly one entry
            // through w, whether it ran or not.
            pKJ<eWR> erc = A(conn);
            eee<eWR> items = erc.E();
            try
            {
                while (items.MoveNext())
                {
                    eWR b1 = items.Current;
                    int i = 0;
                    System.Exception e = null;
                    /* Number of statements in the request */
                    int rows = ((eQm)b1).A();
                    if ( !b )
                    {
                        try
                        {
                            // Runs the request; any exception is captured into e instead of
                            // leaving the method.
                            b1.B(false);
                        }
                        catch (System.Exception f)
                        {
                            e = f;
                            t = false;
                            // After a failure, later requests are skipped unless the connection
                            // reports InFailedTransactionBlock, in which case they are still
                            // attempted.
                            b = conn.Fv() != eLK.InFailedTransactionBlock;
                        }
                        for (int luk = 0; luk < rows; luk++)
                        {
                            // A failed request records 0 rows and the same exception for every one
                            // of its statements; for example, a request of 3 statements that
                            // throws adds three (0, e) pairs.
                            this.w(e == null ? b1.KT(luk) : 0, e);
                        }
                    }
                    else
                    {
                        if ( t )
                        {
                            i = 1;
                        }
                        // Skipped requests still add one entry per statement with a null error, so
                        // the counts keep matching the number of statements.
                        for (int luk = 0; luk < rows; luk++)
                        {
                            this.w(i, e);
                        }
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
        }
    }

    /*
     * Unit of work with batched commands
     */
    internal abstract class eWc : eWX<eQT>
    {
        /*
         * Free variables of each statement in the batch
         */
        private puJ<pWp[]> batch;

        /// <summary>
        /// Factory for the batched requests; bT forwards to it, and eWn supplies the concrete type.
        /// </summary>
        protected internal abstract eQT be(int i, pKJ<pKJ<object>> p, euT conn, eho c);

        /// <summary>
        /// The statement's own lj() list serves as the type list checked by So and used by the base
        /// binding.
        /// </summary>
        protected internal eWc(eho context) : base(context, context.hC().k().lj())
        {
			// batch is kept only when that type list is empty; with any types present, DI binds
			// through the type list instead.
			batch = context.hC().k().lj().B() > 0 ? null : context.hC().lk().J();
		}

        protected internal override eQT bT(int i, pKJ<pKJ<object>> p, euT conn, eho c)
        {
            eQT d = be(i, p, conn, c);
            return d;
        }

        /// <summary>
        /// The candidate's own lj() list is compared in So and indexed in the base DI.
        /// </summary>
        protected internal override puJ<pWG> Sf(puD a)
        {
            puJ<pWG> b = a.lj();
            return b;
        }

        /*
         * Collect the parameter values of a statement call
         */
        protected internal override void DI(puD tcl, Goy p1)
        {
            // With batch null the values are bound through the type list.
            if ( batch == null )
            {
                base.DI(tcl, p1);
            } else
            {
                pKJ<object> gp = new pKJ<object>();
                /* For each statement in batch */
                for ( int j = 0; j < batch.B(); j++)
                {
                    /* For each free variable in a statement */
                    pWp[] eu = batch.B(j);
                    for ( int lie = 0; lie < eu.Length; lie++)
                    {
                        pWp pQ = eu[lie];
                        // Only pQR free variables produce values; other kinds are skipped and
                        // leave no placeholder in the row.
                        if ( !( pQ is pQR))
                        {
                            continue;
                        }
                        pQR eVE = (pQR)pQ;
                        object rv = null;
                        // H() means bind by name from the call's parameters through m; otherwise
                        // the variable's own qW() value is used.
                        if ( eVE.H() )
                        {
                            rv = m(eVE, p1);
                        }
                        else
                        {
                            pQX ht = eVE.qW();
                            // A missing value and a value whose U() is pQc.Null both bind as null.
                            if (ht == null || ht.U() == pQc.Null)
                            {
                                rv = null;
                            } else
                            {
                                rv = ht.N();
                            }
                        }
                        // Values of all statements in the batch go into one flat row; for example,
                        // statements with 2 and 1 pQR variables yield a row of 3 values.
                        gp.Add(rv);
                    }
                }
                H(gp);
            }
        }
    }

    /// <summary>
    /// Concrete batched unit whose requests are eQD objects built from the request index, the value
    /// rows, the connection and the context.
    /// </summary>
    internal sealed class eWn : eWc
    {
        protected internal eWn(eho context) : base(context)
        {}

        protected internal override eQT be(int i, pKJ<pKJ<object>> p, euT conn, eho c)
        {
            eQT d = new eQD(i, p, conn, c);
            return d;
        }
    }

    /* Queue of statements */
    internal class eWs
    {
        public void E(string a)
        {
            queue.Enqueue(a);
        }

        /// <summary>
        /// Queue&lt;T&gt;.Dequeue throws InvalidOperationException on an empty queue, and the Peek
        /// in w() does the same.
        /// </summary>
        public void H()
        {
            queue.Dequeue();
        }

        public string w()
        {
            string a = queue.Peek();
            return a;
        }

        public int J()
        {
            int a = queue.Count;
            return a;
        }

        private Queue<string> queue = new Queue<string>();
    }

    /* Unit of work for a statement with described parameters */
    internal sealed class eWK : eWX<eQm>
    {
        private puJ<pWG> types;
        private puJ<pQR> parameters;

        /// <summary>
        /// types drives the base-class checks in So and is passed to each eQv, while efs fixes the
        /// order in which DI binds values.
        /// </summary>
        protected internal eWK(eho context, puJ<pWG> types, puJ<pQR> efs) : base(context, types)
        {
            this.types = types;
            parameters = efs;
        }

        protected internal override eQm bT(int i, pKJ<pKJ<object>> p, euT conn, eho c)
        {
            // Every request gets the same type list, given at construction.
            eQm d = new eQv(i, types, p, conn, c);
            return d;
        }

        /*
         * Collect the parameter values of a statement call
         */
        protected internal override void DI(puD a, Goy b)
        {
            // Yields one value per described parameter in list order; the type list plays no part
            // in binding here.
            pKJ<object> values = new pKJ<object>();
            puz<pQR> items = this.parameters.s();
            try
            {
                while (items.MoveNext())
                {
                    pQR u = items.Current;
                    object d = null;
                    // H() means bind by name through m, which throws when the call lacks that
                    // name; otherwise the qW() value or null is used.
                    if ( u.H() )
                    {
                        d = m(u, b);
                    }
                    else
                    {
                        pQX t = u.qW();
                        d = t == null ? null: t.N();
                    }
                    values.Add(d);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            H(values);
        }

        protected internal override puJ<pWG> Sf(puD a)
        {
            // Returning null makes So fall back to the types given at construction.
            puJ<pWG> b = null;
            return b;

        }
    }
}
