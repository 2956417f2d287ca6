/*
 * Static checks over expression trees, query columns and chains of tables. g and x search nested
 * EoX arguments for a name that EqT.K accepts, and c sorts a query's Xz() columns into supported
 * and unsupported ones. R spots an ERm with more than one p() entry. V, j, D and B walk tables
 * linked through L() and R(), and j uses FindJoinEnd and FindInnermost to find the two tables each
 * link pairs. Every enumerator is disposed in a finally block, even when c returns from inside its
 * loop.
 */
using System;

namespace eg220n
{
    internal sealed class EVJ
    {
        /// <summary>
        /// Stops at the first item that passes x and leaves the rest unvisited, so an empty list
        /// yields false.
        /// </summary>
        public static bool g(EIT<EIJ> items)
        {
            bool found = false;
            EIS<EIJ> enumerator = items.Q();
            try
            {
                while (enumerator.MoveNext())
                {
                    EIJ item = enumerator.get_Current();
                    bool skip = !x(item);
                    if (!skip)
                    {
                        found = true;
                        break;
                    }
                }
            }
            finally
            {
                bool skip = enumerator == null;
                if (!skip)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return found;
        }
        /// <summary>
        /// Searches depth-first. A non-EoX yields false, and an EoX whose K() EqT.K accepts yields
        /// true at once. Any other EoX has each of its Y() items searched the same way until one
        /// succeeds, and since non-EoX items return false, only chains of nested EoX are explored.
        /// </summary>
        public static bool x(EID expression)
        {
            bool found = false;
            bool skip = !(expression is EoX);
            if (!skip)
            {
                EoX function = (EoX)expression;
                EIT<EID> arguments = function.Y();
                skip = EqT.K(((EIJ)function).K());
                if (!skip)
                {
                    EIS<EID> enumerator = arguments.Q();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            EID argument = enumerator.get_Current();
                            skip = !x(argument);
                            if (!skip)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        skip = enumerator == null;
                        if (!skip)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }
                else
                {
                    found = true;
                }
            }
            return found;
        }
        /// <summary>
        /// Returns false when query.Ph().M() is positive. Otherwise it scans every Xz() column and
        /// answers true only if at least one column is supported and none is unsupported, so an
        /// empty column list gives false.
        /// </summary>
        protected internal static bool c(ERR query)
        {
            bool result;
            bool skip = query.Ph().M() <= 0;
            if (!skip)
            {
                result = false;
            }
            else
            {
                bool supported = false;
                bool unsupported = false;
                EIT<EIJ> columns = query.Xz();
                EIS<EIJ> enumerator = columns.Q();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        EIJ column = enumerator.get_Current();
                        skip = !(column is EoX);
                        if (!skip)
                        {
                            EoX function = (EoX)column;
                            string name = ((EIJ)function).K();
                            // A SUM, COUNT or COUNT_BIG name, compared after cwn.sP, ends the scan
                            // with false whatever was seen before, and the finally block still
                            // disposes the enumerator.
                            skip = !(cwn.@is("SUM", cwn.sP(name)) || cwn.@is("COUNT", cwn.sP(name)) || cwn.@is("COUNT_BIG", cwn.sP(name)));
                            if (!skip)
                            {
                                return false;
                            }
                            // An EoX that EqT.K accepts is supported only when arguments.w(0) is
                            // an EqJ. An EoX matching neither test leaves both flags unchanged.
                            skip = !EqT.K(name);
                            if (!skip)
                            {
                                EIT<EID> arguments = function.Y();
                                skip = !(arguments.w(0) is EqJ);
                                if (!skip)
                                {
                                    supported = true;
                                }
                                else
                                {
                                    unsupported = true;
                                }
                            }
                        }
                        else
                        {
                            // An EIG counts as supported only when XG() is null or B() matches
                            // NO_TABLE_QUERY_TABLE, and is otherwise ignored. Any column that is
                            // neither EoX nor EIG marks the query unsupported.
                            skip = !(column is EIG);
                            if (!skip)
                            {
                                skip = query.XG() != null && !cwn.@is("NO_TABLE_QUERY_TABLE", ((EnZ)query).B());
                                if (!skip)
                                {
                                    supported = true;
                                }
                            }
                            else
                            {
                                unsupported = true;
                            }
                        }
                    }
                }
                finally
                {
                    skip = enumerator == null;
                    if (!skip)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                // Example: an EIG column plus an EqT.K-accepted EoX with an EqJ at w(0), with XG()
                // null, gives true. Adding one column that is neither EoX nor EIG turns the result
                // to false.
                result = unsupported ? false : supported;
            }
            return result;
        }
        /// <summary>
        /// Gives false for a non-ERm and for an ERm whose p().M() is 0 or 1.
        /// </summary>
        protected internal static bool R(ERR query)
        {
            bool result = false, isMultiple;
            bool skip = !(query is ERm);
            if (!skip)
            {
                ERm union = (ERm)query;
                skip = union.p().M() <= 1;
                if (!skip)
                {
                    result = true;
                }
            }
            isMultiple = result;
            return isMultiple;
        }
        /// <summary>
        /// Follows L().R() while VG() holds. It returns true at the first table whose Z() is true,
        /// and false when the chain ends without one.
        /// </summary>
        protected internal static bool V(ERZ table)
        {
            bool result = false, found;
            bool skip = !table.Z();
            if (!skip)
            {
                result = true;
            }
            else
            {
                skip = !table.VG();
                if (!skip)
                {
                    Eoo join = table.L();
                    result = V(join.R());
                }
            }
            found = result;
            return found;
        }
        /// <summary>
        /// A table with Z() true is valid only if table.j() is, recursively. Then, if VG() holds,
        /// the link L() must meet two tests. Its s() must be null or accepted by B for the left end
        /// (the table itself, or the end of table.j()'s chain when Z() holds) and the innermost
        /// table under L().R(). Its g() must equal that right table's own link g(), when that table
        /// has a link. The check then recurses on the right table.
        /// </summary>
        protected internal static bool j(ERZ table)
        {
            bool result = false, valid;
            bool skip = !table.Z();
            if (!skip)
            {
                result = j(table.j());
            }
            else
            {
                result = true;
            }
            skip = !result;
            if (!skip)
            {
                skip = !table.VG();
                if (!skip)
                {
                    Eoo join = table.L();
                    ERZ left = table;
                    skip = !table.Z();
                    if (!skip)
                    {
                        left = FindJoinEnd(table.j());
                    }
                    ERZ right = FindInnermost(join.R());
                    // For a null s(), B fails its EIu test and returns false without throwing, so
                    // the null alternative decides that case.
                    bool conditionMatches = B(join.s(), left, right) || null == join.s();
                    bool joinTypeMatches = right.VG() ? join.g() == right.L().g() : true;
                    skip = !conditionMatches || !joinTypeMatches;
                    if (!skip)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    skip = !result;
                    if (!skip)
                    {
                        result = j(right);
                    }
                }
                else
                {
                    result = true;
                }
            }
            valid = result;
            return valid;
        }
        /// <summary>
        /// A null join ends the chain as valid. Otherwise Ely.U must accept s() here and again on
        /// every join.R().L() down the chain, so one rejected condition makes the whole result
        /// false.
        /// </summary>
        protected internal static bool D(Eoo join)
        {
            bool result = true, valid;
            bool skip = join == null;
            if (!skip)
            {
                result = Ely.U(join.s());
                skip = !result;
                if (!skip)
                {
                    result = D(join.R().L());
                }
            }
            valid = result;
            return valid;
        }
        /// <summary>
        /// Accepts only an EIu that Ely.U also accepts, and casts its e() and s() to Eow, where a
        /// failed cast throws. The operands must match left and right in either order, either by
        /// N() against each operand's Y() or by i() against each operand's PC().i().
        /// </summary>
        protected internal static bool B(EIq condition, ERZ left, ERZ right)
        {
            bool result = false, matches;
            bool skip = !(condition is EIu);
            if (!skip)
            {
                skip = !Ely.U(condition);
                if (!skip)
                {
                    Eow first = (Eow)((EIu)condition).e();
                    Eow second = (Eow)((EIu)condition).s();
                    bool byNameForward = cwn.@is(left.N(), first.Y()) && cwn.@is(right.N(), second.Y());
                    bool byNameReverse = cwn.@is(left.N(), second.Y()) && cwn.@is(right.N(), first.Y());
                    bool byTableForward = cwn.@is(left.i(), first.PC().i()) && cwn.@is(right.i(), second.PC().i());
                    bool byTableReverse = cwn.@is(left.i(), second.PC().i()) && cwn.@is(right.i(), first.PC().i());
                    skip = !byNameForward && !byNameReverse && !byTableForward && !byTableReverse;
                    if (!skip)
                    {
                        result = true;
                    }
                }
            }
            matches = result;
            return matches;
        }
        /// <summary>
        /// Steps through L().R() until VG() is false and returns that last table. FindInnermost
        /// does the same through j() while Z() holds.
        /// </summary>
        private static ERZ FindJoinEnd(ERZ table)
        {
            ERZ result = table;
            bool skip = !table.VG();
            if (!skip)
            {
                Eoo join = table.L();
                ERZ joined = join.R();
                result = FindJoinEnd(joined);
            }
            return result;
        }
        private static ERZ FindInnermost(ERZ table)
        {
            ERZ result = table;
            bool skip = !table.Z();
            if (!skip)
            {
                ERZ inner = table.j();
                result = FindInnermost(inner);
            }
            return result;
        }
    }
}
