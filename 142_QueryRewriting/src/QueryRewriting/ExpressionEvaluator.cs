/*
 * Replaces parts of a query with literals wherever a value can be obtained for them. FunctionCall,
 * AZy and AZc conditions, and FunctionCall or AZy select items, become literals through
 * GetStubItem when m_schemaMaps maps them to something that yields a value. In the ATq.Select
 * state, an ARX with a target unit is replaced by a Boolean literal obtained by running a
 * generated statement. That happens only after IsUnitNavigationValid has passed the statement
 * through a ColumnReferenceChecker. Anything that cannot be replaced goes to base.Rewrite.
 * GetStubContext builds one Ry context on demand and shares it across these calls.
 */
using System;

namespace QueryRewriting
{
    internal class ExpressionEvaluator : ml
    {
        private readonly ConnectionCore m_globalContext;
        /// <summary>
        /// Created on first use by GetStubContext and reused afterwards.
        /// </summary>
        private ICommandBuilder m_stubItemNavigationContext;
        /// <summary>
        /// Set once from globalContext.MW() in the constructor; GetStubItem resolves every
        /// expression through it.
        /// </summary>
        private ITypeMap m_schemaMaps;
        public ExpressionEvaluator(ConnectionCore globalContext)
        {
            m_globalContext = globalContext;
            m_schemaMaps = globalContext.MW();
        }

        protected override Condition Rewrite(Condition original)
        {

            // This branch does not check bcr, so it applies in every state. When GetStubItem
            // returns null, the condition falls through to base.Rewrite at the end.
            if (original is FunctionCall || original is AZy || original is AZc)
            {
                Literal item = GetStubItem(original);
                if (item != null)
                {
                    return item;
                }
            }
            else if (original is ARX && bcr == ATq.Select)
            {

                ARX func = (ARX)original;

                LiveTableTarget item = func.A();
                if (item != null)
                {
                    // The target unit is rendered to text by a QueryBuilder, and that text goes
                    // into a statement created with AuxCommand().fC(m_globalContext, 1, itemName).
                    QueryBuilder itemToRemove = QueryBuilder.VJ();
                    itemToRemove.Vz().NM(true);
                    itemToRemove.g(item);
                    String itemName = itemToRemove.au();
                    //Create the query to determine if the path is valid.
                    EvdeFenStatement parserQuery = new AuxCommand().fC(m_globalContext, 1, itemName);
                    if (IsUnitNavigationValid(m_globalContext, parserQuery))
                    {
                        EvdeFenReader queryResults = null;
                        try
                        {
                            // The literal depends only on whether dI() is true on the reader from
                            // sk(null); no values are read from it.
                            queryResults = parserQuery.sk(null);
                            if (queryResults.dI())
                            {
                                return new Literal(ParameterKind.Boolean, "true");
                            }
                            else
                            {
                                return new Literal(ParameterKind.Boolean, "false");
                            }
                        }
                        finally
                        {
                            if (queryResults != null)
                            {
                                // Exceptions from dl() are swallowed so they cannot replace the
                                // literal being returned.
                                try { queryResults.dl(); }
                                catch (Exception) { }
                            }
                        }

                    }
                    else
                    {
                        return base.Rewrite(original);
                    }
                }
            }
            return base.Rewrite(original);
        }

        private bool IsUnitNavigationValid(ConnectionCore con, EvdeFenStatement queryToAudit)
        {

            // A missing statement or parser counts as valid, and so does any exception thrown by
            // the checker. Only a completed check whose rp() is not hNR.Success rejects the
            // navigation.
            if (queryToAudit == null || queryToAudit.O() == null)
            {
                return true;
            }
            SqlParser u = queryToAudit.O();
            StatementRequest q = new StatementRequest(u, 1);
            lg ctx = new lg(con, q);
            ColumnReferenceChecker sa = new ColumnReferenceChecker(con);
            AhK result = null;

            try
            {
                result = sa.ro(ctx);
            }
            catch (Exception)
            {
                return true;
            }

            if (result.rp() != hNR.Success)
            {
                return false;
            }
            return true;
        }

        protected override IItem Rewrite(IItem original)
        {
            if (bcr == ATq.Select)
            {
                if (original is ColumnRef)
                {
                    ColumnRef art = (ColumnRef)original;
                    Condition expr = art.Vp();
                    if (expr != null && expr is FunctionCall)
                    {
                        // The new expression comes from Rewrite(Condition), so it may have become
                        // a literal. The reference's VW() and S() are kept.
                        return new ColumnRef(art.VW(), art.S(), Rewrite(expr));
                    }
                }
                else if (original is FunctionCall || original is AZy)
                { // this case happens if select UCase(x) from ...
                    Literal item = GetStubItem(original);
                    if (item != null)
                    {
                        // The literal is wrapped in a SystemVariableRef named by original.P(), so
                        // the select list keeps an item under that name.
                        return new SystemVariableRef(original.P(), item);
                    }
                }

            }
            return base.Rewrite(original);
        }

        private Literal GetStubItem(Condition scalar)
        {
            yq unitName = m_schemaMaps.oq(scalar);
            bool audit;
            if (scalar is FunctionCall)
            {
                FunctionDefinition unit = null;
                try
                {
                    unit = unitName.oC(GetStubContext());
                }
                catch (Exception)
                {
                }
                // A FunctionCall qualifies only when oC returned a definition with sB() and sI()
                // both false and unitName.ox() holds. An exception from oC counts as no
                // definition.
                audit = (unit != null && unit.sB() == false && unit.sI() == false && unitName.ox());
            }
            else if (scalar is AZy || scalar is AZc)
            {
                audit = unitName.ox();
            }
            else
            {
                audit = false;
            }

            if (audit)
            {
                object globalImplementation = null;
                try
                {
                    if (scalar is FunctionCall)
                    {
                        FunctionCall parameter;
                        parameter = (FunctionCall)scalar;
                        if (parameter.y().U() == 0)
                        {
                            // For a call with no arguments, an entry in the context's Ck() under
                            // the call's S() is used first; otherwise the value comes from
                            // unitName.fs.
                            if (GetStubContext().Ck().ContainsKey(parameter.S()))
                            {
                                globalImplementation = GetStubContext().Ck().m(parameter.S());
                            }
                        }
                    }
                    if (globalImplementation == null)
                    {
                        globalImplementation = unitName.fs(GetStubContext(), null);
                    }

                    Aeu item = unitName.oo(GetStubContext());
                    // The key argument is the same Aeu only when unitName is AAW, and null
                    // otherwise.
                    Aeu key = unitName is AAW ? item : null;

                    // Any exception in the lookups or in construction makes the method return
                    // null, and the caller then keeps the original expression.
                    return new Literal(new hAb(item.D, globalImplementation, m_globalContext.Mt(), key));
                }
                catch (Exception)
                {
                    //not a valid prefix
                }
            }
            return null;

        }

        private ICommandBuilder GetStubContext()
        {
            // The Ry is built with the bcs present at the first call, and every later call returns
            // that same instance.
            if (m_stubItemNavigationContext == null)
            {
                m_stubItemNavigationContext = new Ry(m_globalContext, bcs, null);
            }
            return m_stubItemNavigationContext;
        }
    }
}
