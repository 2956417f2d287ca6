/*
 * Handler that gathers query rows, possibly across several threads. rn builds the query model
 * through IsAggregateQuery, and that result decides whether multi-thread state is prepared.
 * Multi-thread state means ranges loaded from the state store or listed once through an SlM, plus
 * shared key maps placed in the context. When nothing is pending, SpY.p runs with this object,
 * whose members supply the thread count, a fixed 1000, per-index settings with continuation
 * tokens, and a row sink (OC). Rows that OC buffered are then passed through k and J under
 * syncRoot, and the buffer is replaced.
 */
namespace ehp200V
{
    internal class Sll : Sda, Bx, Sld
    {
        /// <summary>
        /// Holds the ranges map in the state store. m stores the given map reference and F returns
        /// it, so the stored entry and the handler's ranges field can be one shared map. Clearing
        /// through yn therefore empties both.
        /// </summary>
        internal sealed class Wz : ox
        {
            private gna<string, gYp<string>> rangeMap;
            public Wz()
            {
                rangeMap = new gna<string, gYp<string>>();
            }

            public gna<string, gYp<string>> F()
            {
                gna<string, gYp<string>> result = rangeMap;
                return result;
            }

            public void m(gna<string, gYp<string>> ranges)
            {
                rangeMap = ranges;
            }

            public void yn()
            {
                rangeMap.Clear();
            }
        }

        /// <summary>
        /// Guards pendingRows, ranges and functionValues in rn, LoadRanges, Ar and OC.
        /// </summary>
        private readonly object syncRoot = new object();
        private gna<npj, string> functionValues = new gna<npj, string>();
        private Sdx query;
        /// <summary>
        /// Starts at 1. rn sets it from dZ.II over the "MultiThreadCount" setting and 5, and bj
        /// returns it.
        /// </summary>
        private int threadCount = 1;
        private bool multiThreaded = false;
        /// <summary>
        /// Filled by OC and drained by rn, which then swaps in a new empty list.
        /// </summary>
        private gYp<gfd> pendingRows = new gYp<gfd>();
        /// <summary>
        /// Maps this handler's key to its list of range or continuation tokens. It may be the same
        /// map object held in the state store.
        /// </summary>
        private gna<string, gYp<string>> ranges = new gna<string, gYp<string>>();

        public void rn(gMn context)
        {
            object lockObject = null;
            this.B(context);
            nKv stateStore = (nKv)context.Hn("statestore");
            this.threadCount = dZ.II(S.HX("MultiThreadCount"), 5);
            // IsAggregateQuery also builds query, which OC reads later, so this call has to come
            // before any rows arrive.
            this.multiThreaded = IsAggregateQuery();
            gfd row;
            bool locked;
            bool flag = !this.multiThreaded;
            if (!flag)
            {
                this.LoadRanges(stateStore);
                // The shared maps are created only when "sharedkeyindex" is missing, so later runs
                // on the same context reuse the first ones.
                flag = !(context.Hn("sharedkeyindex") == null);
                if (!flag)
                {
                    context.yS("sharedkeyindex", new gYv());
                    context.yS("sharedkeyxpaths", new gna<string, int>());
                }
            }

            // SpY runs only when nothing is left over from an earlier pass.
            flag = this.pendingRows.L() == 0;
            if (flag)
            {
                new SpY().p(context, this);
            }

            locked = false;
            try
            {
                System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref locked);
                // k is called for each buffered row and J once afterwards, both with
                // functionValues, which is kept across calls. Replacing pendingRows afterwards
                // stops the same rows from being processed twice.
                flag = this.pendingRows.L() <= 0;
                if (!flag)
                {
                    this.l.EU();
                    System.Collections.IEnumerator enumerator = this.pendingRows.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            row = (gfd)enumerator.Current;
                            this.k(this.functionValues, row);
                        }
                    }
                    finally
                    {
                        System.IDisposable disposable = (enumerator as System.IDisposable);
                        flag = (disposable == null);
                        if (!flag)
                        {
                            disposable.Dispose();
                        }
                    }

                    this.J(context, this.functionValues);
                }

                this.pendingRows = new gYp<gfd>();
            }
            finally
            {
                flag = !locked;
                if (!flag)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Under syncRoot, takes the map out of the "ranges" state-store entry when one exists.
        /// Otherwise, if ranges has no entry for this handler's key, it flags S with onMultiThread
        /// and listRangesCall and runs an SlM lister through g.Pz. When exactly one row comes back,
        /// that row's "ranges" value is split on commas into the list stored under the key, and a
        /// Wz holding the map is saved for later runs.
        /// </summary>
        private void LoadRanges(nKv stateStore)
        {
            string key;
            Sll.Wz cached;
            SlM lister;
            gfd[] rows;
            bool locked = false;
            object lockObject = null;
            bool flag;
            try
            {
                System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref locked);
                key = TM.rC(this.g, nKh.B());
                cached = (Sll.Wz)(stateStore.yr("ranges"));
                flag = (cached == null);
                if (!flag)
                {
                    this.ranges = cached.F();
                }
                else
                {
                    flag = this.ranges.ContainsKey(key);
                    if (!flag)
                    {
                        this.S.yT("onMultiThread", "true");
                        this.S.yT("listRangesCall", "true");
                        lister = new SlM();
                        rows = this.g.Pz((Bx)lister, this.S);
                        this.c(lister.ctk.k());
                        // Zero rows or several rows leave the key absent, so Ar returns null for
                        // it until some row supplies a continuation token.
                        flag = !(rows.Length == 1);
                        if (!flag)
                        {
                            this.ranges.B(key, dZ.qz(dZ.PP(rows[0].HX("ranges"), ",")));
                            cached = new Sll.Wz();
                            cached.m(this.ranges);
                            stateStore.de("ranges", cached);
                        }
                    }
                }
            }
            finally
            {
                flag = !locked;
                if (!flag)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Builds query from C.N() with a schema from TM.b and the table name resolved by w, then
        /// runs query.EU() and returns query.U() or query.ES(). When C is null, query is left unset
        /// and the result is false.
        /// </summary>
        private bool IsAggregateQuery()
        {
            nlg statement;
            BZ schema;
            bool result;
            bool noStatement = (this.C == null);
            if (!noStatement)
            {
                statement = this.C.N();
                schema = TM.b(base.s, statement.VK().L(), statement.VK().F(), this.w(statement.a()));
                this.query = new Sdx(this.C.N(), (nMv)1, schema);
                this.query.EU();
                result = (this.query.U() || this.query.ES());
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A dotted name that TM.F does not resolve as a table, whether it returns null or throws
        /// CQ, is cut to the text before the first dot. For example, "orders.items" becomes
        /// "orders" unless "orders.items" itself resolves. Names without a dot come back unchanged.
        /// </summary>
        public string w(string name)
        {
            nvh table;
            string result = name;
            bool noDot = !name.Contains(".");
            if (!noDot)
            {
                table = null;
                try
                {
                    table = TM.F((jY)(base.s), name, false);
                }
                catch (CQ)
                {
                }

                noDot = !(table == null);
                if (!noDot)
                {
                    result = gYZ.x(name, 0, name.IndexOf("."));
                }
            }

            return result;
        }

        public Bx bK()
        {
            Bx result = new SlM();
            return result;
        }

        public int bj()
        {
            int result = threadCount;
            return result;
        }

        public int bC()
        {
            int result = 1000;
            return result;
        }

        /// <summary>
        /// Stores Ar(previous, index) under "rows@next" and sets onMultiThread. Null settings are
        /// ignored. previous is passed to Ar, so its continuation token is recorded before the next
        /// token is chosen.
        /// </summary>
        public void ng(gfd settings, gfd previous, int index)
        {
            bool noSettings = (settings == null);
            if (!noSettings)
            {
                settings.yT("rows@next", Ar(previous, index));
                settings.yT("onMultiThread", "true");
            }
        }

        public void An(gfd settings, int index)
        {
            settings.yT("onMultiThread", "true");
        }

        /// <summary>
        /// Under syncRoot, records a non-empty "continuationtoken" from row under this handler's
        /// key. If ranges.Contains(key) holds, the token is added to that list; otherwise a new
        /// list is made from the token split on commas. The result is v(0) of the key's list, or
        /// null when the key is absent or its list is empty. index is not read.
        /// </summary>
        public string Ar(gfd row, int index)
        {
            object lockObject = null;
            string key, token;
            gYp<string> tokens;
            bool locked = false;
            string result = null;
            bool flag;
            try
            {
                System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref locked);
                key = TM.rC(this.g, nKh.B());
                flag = (row == null);
                if (!flag)
                {
                    token = row.HX("continuationtoken");
                    flag = dZ.rK(token);
                    if (!flag)
                    {
                        flag = !this.ranges.Contains(key);
                        if (!flag)
                        {
                            tokens = this.ranges.c(key);
                            tokens.Add(token);
                            this.ranges.B(key, tokens);
                        }
                        else
                        {
                            this.ranges.B(key, dZ.qz(dZ.PP(token, ",")));
                        }
                    }
                }

                // A null row or an empty token still reaches this lookup, so the stored list alone
                // decides the result.
                flag = !this.ranges.ContainsKey(key) || !(this.ranges.c(key).L() > 0);
                if (!flag)
                {
                    result = this.ranges.c(key).v(0);
                }
            }
            finally
            {
                flag = !locked;
                if (!flag)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }

            return result;
        }

        public bool bl()
        {
            bool result = multiThreaded;
            return result;
        }

        public bool bQ()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Under syncRoot, copies row into a fresh g.MP() record. When csp is set and query.ES() is
        /// false, the copy waits in pendingRows for rn. Otherwise its MH() and MM() values go to
        /// g.Mn() at once, followed by g.My(). The result is always false.
        /// </summary>
        public bool OC(gfd row)
        {
            gfd copy;
            bool locked = false;
            bool result;
            object lockObject = null;
            bool flag;
            try
            {
                System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref locked);
                copy = this.g.MP();
                copy.HO(true);
                dZ.Ig(row, copy, true);
                flag = (!this.csp || query.ES());
                if (!flag)
                {
                    this.pendingRows.Add(copy);
                }
                else
                {
                    this.g.Mn().Hb(copy.MH());
                    this.g.Mn().HT(copy.MM());
                    this.g.My();
                }

                result = false;
            }
            finally
            {
                flag = !locked;
                if (!flag)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }

            return result;
        }

        public string rl()
        {
            string result = "";
            return result;
        }
    }
}
