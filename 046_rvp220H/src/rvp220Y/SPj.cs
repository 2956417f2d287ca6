/*
 * Static checks over queries, expressions and join chains. p and d search items and nested
 * function arguments for a name that IQF.p accepts. H tests for an IRt with more than one r()
 * entry. m tests whether a select list holds only constant-argument or plain constant entries. E,
 * A, C and j walk solution and join chains: A uses the private LeftmostSolution and
 * InnermostSolution walkers, and calls C to match each join's condition against the solutions on
 * its two sides.
 */
using System;
namespace rvp220Y
{
    internal sealed class SPj
    {
        /// <summary>
        /// return true if any of the items holds an aggregate function
        /// </summary>
        static public bool p(IdF<Idj> items)
        {
            bool found = false;
            // The enumerator is disposed in finally, so an early break or an exception from d
            // still releases it.
            IdS<Idj> enumerator = items.sR();
            try
            {
                while (enumerator.MoveNext())
                {
                    // Stops at the first match; an empty list yields false.
                    if (d(enumerator.Current))
                    {
                        found = true;
                        break;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return found;
        }

        /// <summary>
        /// return true if the expression or any of its arguments is an aggregate function
        /// </summary>
        static public bool d(IdL expression)
        {
            bool found = false;
            // Only IGP expressions are searched; any other type, including null, gives false.
            if (expression is IGP)
            {
                IGP function = (IGP)expression;
                IdF<IdL> arguments = function.p();
                // The function's own name is checked first, and only when IQF.p rejects it are the
                // arguments searched, each recursively. Example: for f(g(x)), where IQF.p rejects
                // f but accepts g, the argument loop reaches g and returns true.
                if (IQF.p(function.F()))
                {
                    found = true;
                }
                else
                {
                    IdS<IdL> enumerator = arguments.sR();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            if (d(enumerator.Current))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
            return found;
        }

        static protected internal bool H(IRw query)
        {
            bool result = false;
            // Only an IRt with at least two r() entries counts; one entry or any other query type
            // gives false.
            if (query is IRt)
            {
                IRt multiQuery = (IRt)query;
                if (multiQuery.r().sV() > 1)
                {
                    result = true;
                }
            }
            return result;
        }
        
        const string COUNT = "COUNT";
        const string SUM = "SUM";
        const string COUNT_BIG = "COUNT_BIG";

        static protected internal bool m(IRw query)
        {
            // Any entry in sQ() ends the test at once with false.
            if (query.sQ().sV() > 0)
            {
                return false;
            }

            bool hasConstant = false;
            bool hasOther = false;
            IdS<Idj> enumerator = query.sc().sR();
            try
            {
                while (enumerator.MoveNext())
                {
                    Idj item = enumerator.Current;
                    if (item is IGP)
                    {
                        IGP function = (IGP)item;
                        string name = function.F();
                        // SUM, COUNT and COUNT_BIG, compared after FtU.EC of the name, make the
                        // whole test fail immediately, even when the other entries are constant.
                        if (FtU.Pg(SUM, FtU.EC(name)) || FtU.Pg(COUNT, FtU.EC(name)) || FtU.Pg(COUNT_BIG, FtU.EC(name)))
                        {
                            return false;
                        }
                        // Other names accepted by IQF.p count as constant when their first
                        // argument is an IQj, and as other otherwise; names IQF.p rejects change
                        // neither flag.
                        if (IQF.p(name))
                        {
                            IdF<IdL> arguments = function.p();
                            // Index 0 is read without a count check, so an accepted function is
                            // expected to have at least one argument.
                            if (arguments.F(0) is IQj)
                            {
                                hasConstant = true;
                            }
                            else
                            {
                                hasOther = true;
                            }
                        }
                    }
                    else if (item is Idm)
                    {
                        // An Idm counts as constant when sU() is null or FtU.Pg holds for
                        // NO_TABLE_QUERY_TABLE and A(); otherwise it changes neither flag.
                        if (!(query.sU() != null && !FtU.Pg("NO_TABLE_QUERY_TABLE", query.A())))
                        {
                            hasConstant = true;
                        }
                    }
                    else
                    {
                        // Any item that is neither IGP nor Idm sets hasOther.
                        hasOther = true;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            
            // True only when at least one constant entry was seen and nothing else; an empty
            // select list gives false. Example: one constant-argument entry plus one column entry
            // gives false.
            return hasOther ? false : hasConstant;
        }

        static protected internal bool E(IRe solution)
        {
            bool result = false;
            // E follows n().S() from each MI() solution until it reaches one where ME() holds; a
            // chain that ends without either gives false.
            if (solution.ME())
            {
                result = true;
            }
            else if (solution.MI())
            {
                IGO join = solution.n();
                result = E(join.S());
            }
            return result;
        }

        static protected internal bool A(IRe solution)
        {
            bool result;
            // A first checks the solution under t() when ME() holds, then checks the join at this
            // level.
            if (solution.ME())
            {
                result = A(solution.t());
            }
            else
            {
                result = true;
            }

            if (result)
            {
                if (solution.MI())
                {
                    IGO join = solution.n();
                    IRe left = solution;
                    // When ME() holds, the left side for matching is found by LeftmostSolution on
                    // t(); otherwise it is the solution itself.
                    if (solution.ME())
                    {
                        left = LeftmostSolution(solution.t());
                    }
                    // The right side is the innermost solution reached by following t() from the
                    // join's S().
                    IRe right = InnermostSolution(join.S());
                    // C is called even when L() is null; its IdY type check then fails, and the
                    // null test decides.
                    bool conditionMatches = C(join.L(), left, right) || null == join.L();
                    // When the right side joins further, both joins must have equal F() values,
                    // and A then recurses on the right side to check the rest of the chain.
                    bool sameJoinKind = right.MI() ? join.F() == right.n().F() : true;
                    result = conditionMatches && sameJoinKind;
                    if (result)
                    {
                        result = A(right);
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        static protected internal bool C(IdC condition, IRe left, IRe right)
        {
            bool result = false;
            // Only an IdY accepted by Ink.v is examined; both of its sides are then cast to IGI,
            // and that cast throws for any other side type.
            if (condition is IdY && Ink.v(condition))
            {
                IGI first = (IGI)((IdY)condition).X();
                IGI second = (IGI)((IdY)condition).p();
                
                // Any one of four matches is enough: left and right A() against the columns' S(),
                // in order or swapped, or left and right E() against the columns' sV().E(), in
                // order or swapped. Example: left A() matching second.S() and right A() matching
                // first.S() passes as swapped.
                bool aliasInOrder = (
                    FtU.Pg(left.A(), first.S())
                    && FtU.Pg(right.A(), second.S())
                    );
                
                bool aliasSwapped = (
                    FtU.Pg(left.A(), second.S())
                    && FtU.Pg(right.A(), first.S())
                    );
                
                bool nameInOrder = (
                    FtU.Pg(left.E(), first.sV().E())
                    && FtU.Pg(right.E(), second.sV().E())
                    );
                
                bool nameSwapped = (
                    FtU.Pg(left.E(), second.sV().E())
                    && FtU.Pg(right.E(), first.sV().E())
                    );
                
                if (aliasInOrder || aliasSwapped || nameInOrder || nameSwapped)
                {
                    result = true;
                }
            }
            return result;
        }

        static protected internal bool j(IGO join)
        {
            bool result = true;
            // A null join ends the chain with true; otherwise each join's L() must pass Ink.v, and
            // the check continues with the next join from S().n().
            if (join != null)
            {
                result = Ink.v(join.L());
                if (result)
                {
                    result = j(join.S().n());
                }
            }
            return result;
        }
        
        // traverse along the leftmost branch 
        static IRe LeftmostSolution(IRe solution)
        {
            IRe result = solution;
            // Follows n().S() while MI() holds and returns the first solution without a join.
            if (solution.MI())
            {
                IGO join = solution.n();
                result = LeftmostSolution(join.S());
            }
            return result;
        }

        // traverse along the inner solutions
        static IRe InnermostSolution(IRe solution)
        {
            IRe result = solution;
            // Follows t() while ME() holds; a solution where ME() is false is returned itself.
            if (solution.ME())
            {
                result = InnermostSolution(solution.t());
            }
            return result;
        }

        public SPj() {
        }
    }
}
