/*
 * Folds constant subexpressions of a SQL tree into literal column references. Routine calls,
 * schema nodes and binary expressions are converted through the session with Kz and checked for
 * constancy. When constant, they are evaluated against a lazily created evaluation context, and
 * the value and type become a new ColumnRef. In the From phase, a ParentRef with a subquery is
 * printed as a formula, run as a separate statement, and replaced by a boolean literal from the
 * result's HP(). Routine expressions in result columns, and routine or schema columns, are folded
 * the same way. Anything not folded goes to the base rewriter.
 */
using System;

namespace QueryEngine
{
    internal class ConstantFolder : SqlTreeRewriter
    {
        private readonly        DataConnection     connection;
        /// <summary>
        /// Created on the first GetEvaluationContext call and reused for the life of this folder.
        /// </summary>
        private                 EvaluationContext     context;
        private                 Session     session;

        public ConstantFolder(DataConnection connection)
        {
            this.connection  = connection;
            // The session is captured once at construction, and FoldConstant uses it to convert
            // every node it examines.
            this.session = connection.Kr();
        }

        protected override ExpressionBase Rewrite(ExpressionBase node)
        {
            if (node is RoutineReference ||
                node is SchemaNode ||
                node is BinaryExpression)
            {
                // A null result means the node was not constant or its evaluation threw, so
                // processing continues with the base rewriter.
                ColumnRef folded = FoldConstant(node);
                if (folded != null)
                    return folded;
            }
            else if (node is ParentRef && currentPhase == ResolveMode.From)
            {
                ParentRef parent = (ParentRef) node;
                ColumnSource subquery = parent.p();
                if (subquery != null)
                {
                    FormulaPrinter printer = FormulaPrinter.C();
                    printer.L().a(true);
                    printer.g(subquery);

                    // The subquery is rendered to formula text, passed with the connection to a
                    // new CommandFactory to get a statement, and executed at once.
                    string formula = printer.p();
                    
                    StatementBase statement = new CommandFactory().VV(this.connection, 1, formula);
                    
                    DbConnection2 result = null;
                    try
                    {
                        result = statement.oF(null);

                        // The whole subquery collapses to a literal true or false, chosen by
                        // result.HP().
                        if (result.HP())
                            return new ColumnRef(ValueKind.Boolean, @"true");
                        else
                            return new ColumnRef(ValueKind.Boolean, @"false");
                    }
                    finally
                    {
                        // The result is released with HH on every path, and any exception from
                        // that release is discarded so it cannot replace the outcome or an earlier
                        // exception.
                        if (result != null)
                        {
                            try
                            {
                                result.HH();
                            }
                            catch(Exception)
                            {
                            }
                        }
                    }
                }
            }

            return base.Rewrite(node);
        }

        protected override ColumnBase Rewrite(ColumnBase column)
        {
            if (currentPhase == ResolveMode.From)
            {
                if (column is ResultColumn)
                {
                    ResultColumn result = (ResultColumn) column;
                    ExpressionBase expression = result.GetExpression();
                    // Only result columns whose expression is a RoutineReference are rewritten
                    // here, keeping the table and name; other result columns go to the base
                    // rewriter.
                    if (expression != null && expression is RoutineReference) 
                        return new ResultColumn(result.GetTable(), result.h(), Rewrite(expression));
                }
                else if (column is RoutineReference ||
                        column is SchemaNode)
                {
                    ColumnRef folded = FoldConstant(column);
                    if (folded != null)
                        return new ColumnReference2(column.n(), folded);
                }
            }
                                                 
            return base.Rewrite(column);
        }
                   
        private ColumnRef FoldConstant(ExpressionBase node)
        {
            Expression2 expression = session.Kz(node);
            bool isConstant;
            if (node is RoutineReference)
            {
                FunctionDefinition function = null;
                try
                {
                    // A failure to resolve the function is swallowed and leaves function null,
                    // which marks the node as not constant.
                    function = expression.ResolveFunction(GetEvaluationContext());
                }
                catch (Exception)
                {
                }

                // A routine is folded only when its function resolves, both oF() and ox() are
                // false, and the expression reports itself constant.
                isConstant = function != null && !function.oF() && !function.ox() && expression.IsConstant();
            }
            else if (node is SchemaNode || node is BinaryExpression)
            {
                isConstant = expression.IsConstant();
            }
            else
                isConstant = false;

            if (isConstant)
            {
                object value = null;
                try
                {
                    if (node is RoutineReference)
                    {
                        RoutineReference routine = (RoutineReference) node;
                        // A routine with no arguments first looks up a default value by its name
                        // in the context. If there is no entry, or the entry is null, full
                        // evaluation is used instead.
                        if (routine.GetArguments().C() == 0)
                        {       
                            if (context.GetDefaultValues().ContainsKey(routine.h()))
                                value = context.GetDefaultValues().i(routine.h());
                        }
                    }

                    if (value == null)
                        value = expression.Evaluate(context, null);

                    ColumnMapping typeInfo = expression.GetTypeInfo(context);

                    // The type info is passed again as the cast type only for a CastFunction
                    // expression; otherwise the cast type is null.
                    ColumnMapping castType = expression is CastFunction ? typeInfo : null;

                    // The literal combines typeInfo.X, the evaluated value and the connection's
                    // KA() value.
                    return new ColumnRef(new ColumnMeta(typeInfo.X, value, this.connection.KA(), castType));
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        private EvaluationContext GetEvaluationContext()
        {
            if (this.context == null)
                this.context = new DefaultEvaluationContext(this.connection, this.currentNode, null);

            return this.context;
        }
    }
}
