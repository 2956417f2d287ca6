namespace dgp230B {
    using System;

    internal sealed class PZI {
        internal static int[] r;

        /// <summary>
        /// Returns true as soon as any element in the list holds an object function anywhere in its
        /// tree; an empty list gives false.
        /// </summary>
        public static bool J(PTk<PTG> elements) {
            bool found = false;

            PTb<PTG> enumerator = elements.o();
            try {
                while (enumerator.MoveNext()) {
                    // Stops at the first match, so later elements are never inspected.
                    if (q(enumerator.Current)) {
                        found = true;
                        break;
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return found;
        }

        /// <summary> Checks if the sql element contains an object function element </summary>
        /// <param name="element"> sql element to check of object function</param>
        /// <returns> true if it contains an object function </returns>
        public static bool q(PTX element) {
            bool found = false;

            // Only function elements are searched; any other element type counts as not containing
            // one, even if it has children.
            if (element is PLb) {
                PLb function = (PLb)element;
                PTk<PTX> arguments = function.y();

                // A function whose own name passes PNy.W matches directly; otherwise its arguments
                // are searched recursively.
                if (PNy.W(function.U())) {
                    found = true;
                } else {
                    PTb<PTX> enumerator = arguments.o();
                    try {
                        while (enumerator.MoveNext()) {
                            if (q(enumerator.Current)) {
                                found = true;
                                break;
                            }
                        }
                    } finally {
                        if (enumerator != null) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            return found;
        }

        /// <summary> Checks if the sql element contains a non-boolean sql element</summary>
        /// <param name="elements"> sql element to check for non-boolean expression </param>
        /// <returns> true if it contains a non boolean expression </returns>
        public static bool t(PTk<PTG> elements) {
            // Returns true as soon as any element in the list satisfies E; an empty list gives
            // false.
            bool found = false;

            PTb<PTG> enumerator = elements.o();
            try {
                while (enumerator.MoveNext()) {
                    if (E(enumerator.Current)) {
                        found = true;
                        break;
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return found;
        }

        /// <summary>
        /// Only the top-level function name is tested with PNy.q; the arguments are searched with
        /// q, not E, so nested matches follow q's rule.
        /// </summary>
        public static bool E(PTX element) {
            bool found = false;

            if (element is PLb) {
                PLb function = (PLb)element;
                PTk<PTX> arguments = function.y();

                if (PNy.q(function.U())) {
                    found = true;
                } else {
                    PTb<PTX> enumerator = arguments.o();
                    try {
                        while (enumerator.MoveNext()) {
                            if (q(enumerator.Current)) {
                                found = true;
                                break;
                            }
                        }
                    } finally {
                        if (enumerator != null) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            return found;
        }

        /// <summary> Determines if a query specification contains more than one grouping expression</summary>
        /// <param name="query"> query specification to check</param>
        /// <returns> indication of if the specified query specification has more than one grouping expression within it </returns>
        protected internal static bool b(PcH query) {
            bool result = false;

            // Anything other than a Pcc is reported as having at most one grouping expression.
            if (query is Pcc) {
                Pcc specification = (Pcc)query;

                if (specification.b().m() > 1) {
                    result = true;
                }
            }

            return result;
        }

        /// <summary> Checks if a specified query specification needs to be unnested within a query specification higher up in the same query tree</summary>
        /// <param name="query"> query specification to check for needing to be unnested</param>
        /// <returns> an indication of if the specified query specification needs to be unnested</returns>
        protected internal static bool U(PcH query) {
            // A query with anything in sI is never unnested, regardless of its select items.
            if (query.sI().m() > 0) {
                return false;
            }

            bool canUnnest = false;
            bool blocked = false;

            PTk<PTG> items = query.Al();

            PTb<PTG> enumerator = items.o();
            try {
                while (enumerator.MoveNext()) {
                    PTG item = enumerator.Current;

                    if (item is PLb) {
                        PLb function = (PLb)item;

                        // do not attempt to unnest if there is a set function in the query
                        string name = function.U();
                        // SUM, COUNT and COUNT_BIG block unnesting at once, even if an earlier
                        // item already allowed it.
                        if (Ga.uQ("SUM", Ga.UH(name)) || Ga.uQ("COUNT", Ga.UH(name)) || Ga.uQ("COUNT_BIG", Ga.UH(name))) {
                            return false;
                        }

                        // only do support unnesting when the function being doign is a 'TABLE' function
                        if (PNy.W(name)) {
                            PTk<PTX> arguments = function.y();

                            // A table function is unnestable only when its first argument is a
                            // literal; any other first argument blocks the whole query.
                            if (arguments.f(0) is PNe) {
                                canUnnest = true;
                            } else {
                                blocked = true;
                            }
                        }
                    } else if (item is PTR) {
                        // OBTableQuery needs to be treated differently since it has to be pushed down in order to return with the correct number of columns if unnested.
                        if (!(query.AY() != null && !Ga.uQ("NO_TABLE_QUERY_TABLE", query.G()))) {
                            canUnnest = true;
                        }
                    } else {
                        // Any other item kind blocks unnesting, but the loop keeps running so a
                        // later set function still returns early.
                        blocked = true;
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            // One blocking item vetoes the result; with no enabling item at all the answer is also
            // false.
            return blocked ? false : canUnnest;
        }

        /// <summary>
        /// Checks if a query specification can be flattened with a query specification higher up the tree
        /// </summary>
        /// <param name="query"> query specification to check for needing to be flattened</param>
        /// <returns> an indicator if that query specification needs to be folded back or not </returns>
        protected internal static bool a(PcF query) {
            bool result = false;

            // When ck is false, only a query with co set is followed further, along the right side
            // of its join.
            if (query.ck()) {
                result = true;
            } else if (query.co()) {
                PLM join = query.h();

                result = a(join.R());
            }

            return result;
        }

        /// <summary>
        /// Checks if a query specification can be flattened with a query specification higher up the tree
        /// </summary>
        /// <param name="query"> query specification to check for needing to be flattened</param>
        /// <returns> an indicator if that query specification needs to be folded back or not </returns>
        protected internal static bool h(PcF query) {
            bool result;

            // The chain reached through i is checked first; if it fails, the join on this query is
            // never examined.
            if (query.ck()) {
                result = h(query.i());
            } else {
                result = true;
            }

            if (result) {
                if (query.co()) {
                    PLM join = query.h();

                    PcF left = query;
                    if (query.ck()) {
                        // The condition is compared against the leftmost query of the chain
                        // through i, not this query itself.
                        left = FindLeftmostQuery(query.i());
                    }

                    PcF right = FindRightmostQuery(join.R());

                    // A join with no condition is accepted; otherwise it must be a plain
                    // column-to-column match between the two ends.
                    bool conditionMatches = U(join.q(), left, right) || null == join.q();

                    // Neighbouring joins must be of the same kind, so an inner join followed by an
                    // outer one stops flattening.
                    bool kindMatches = right.co() ? join.f() == right.h().f() : true;

                    result = conditionMatches && kindMatches;

                    if (result) {
                        result = h(right);
                    }
                } else {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if an expression is simple expression that is a straight up column reference without and functions or expressions applied against it
        /// </summary>
        /// <param name="condition"> expression to check for </param>
        /// <param name="left"> left query specification</param>
        /// <param name="right"> right query specification</param>
        /// <returns> indicator whether the passed in expression is a simple column expression</returns>
        protected internal static bool U(PTM condition, PcF left, PcF right) {
            bool result = false;

            // Only binary conditions accepted by PQj.U are considered, and both sides are then
            // cast to column references.
            if (condition is PTL && PQj.U(condition)) {
                PLX first = (PLX)((PTL)condition).G();
                PLX second = (PLX)((PTL)condition).m();

                bool aliasesInOrder = Ga.uQ(left.t(), first.o()) && Ga.uQ(right.t(), second.o());
                bool aliasesSwapped = Ga.uQ(left.t(), second.o()) && Ga.uQ(right.t(), first.o());

                bool tablesInOrder = Ga.uQ(left.o(), first.sw().o()) && Ga.uQ(right.o(), second.sw().o());
                bool tablesSwapped = Ga.uQ(left.o(), second.sw().o()) && Ga.uQ(right.o(), first.sw().o());

                // The columns may appear in either order and may match by alias or by table name.
                if (aliasesInOrder || aliasesSwapped || tablesInOrder || tablesSwapped) {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if a query specification has exactly one table reference or no table reference</summary>
        /// <param name="join"> query specification being looked at for needing to be unnested</param>
        /// <returns> indication if the passed in query specification has more than one table reference</returns>
        protected internal static bool z(PLM join) {
            // A null join ends the chain and counts as satisfied, so a query with no join returns
            // true.
            bool result = true;

            if (join != null) {
                result = PQj.U(join.q());

                if (result) {
                    result = z(join.R().h());
                }
            }

            return result;
        }

        /// <summary>
        /// Look to the select query derived table higher up the left hand side of the derived table
        /// chain to track down the first query specification.
        /// </summary>
        /// <param name="query"> select query to look for topmost left hand side of space query specification for </param>
        /// <returns> the topmost left hand side filled query specification of the select query</returns>
        private static PcF FindLeftmostQuery(PcF query) {
            PcF result = query;

            if (query.co()) {
                PLM join = query.h();
                PcF next = join.R();
                result = FindLeftmostQuery(next);
            }

            return result;
        }

        /// <summary>
        /// Look to the select query derived table higher up the right hand side of the derived table
        /// chain to track down the first query specification.
        /// </summary>
        /// <param name="query"> select query to look for topmost right hand side of space query specification for</param>
        /// <returns> the topmost right hand side filled query specification of the select query</returns>
        private static PcF FindRightmostQuery(PcF query) {
            PcF result = query;

            if (query.ck()) {
                PcF next = query.i();
                result = FindRightmostQuery(next);
            }

            return result;
        }
    }
}
