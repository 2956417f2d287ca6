/*
 * Turns EXEC and stored-procedure statements into BigQuery CALL text and starts their execution.
 * OnBeforeExecute first loads settings, turns off the storage API, restores the iterator and
 * returns early if TryResumeJob succeeds. It rejects legacy SQL and, unless the query is
 * passthrough, rebuilds the Query into a CALL. Passthrough text is rewritten with its parameters
 * and run through a BigQueryInsertCommand; any other query is regenerated as text and prepared as
 * a job request. BuildCallStatement binds each supplied argument by position, by @number or by
 * name against the procedure's parameter list, and requires every parameter to be bound.
 */
using System;
using EvdeFenODBCDA;
using EvdeFenODBCDA.ISV;

namespace BigQueryConnector
{
    /// <summary>
    /// Google BigQuery-specific stored procedure generation
    /// </summary>
    class StoredProcedureCallBuilder : BigQueryPageReader
    {
        protected internal override bool AllowsDestinationTable()
        {
            // This reader never allows a destination table.
            return false;
        }

        /// <summary>
        /// Prepare map of argument names to function arguments
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        private NameMap<String, int> BuildArgumentIndex(ProcedureColumnRecord[] func)
        {
            NameMap<String, int> binds = new NameMap<string, int>();
            int index = 0;
            foreach (ProcedureColumnRecord arg in func)
            {
                // Each parameter name maps to its zero-based position, so parameters (x, y) give
                // x→0 and y→1.
                binds.X(arg.r(), index);
                index++;
            }
            return binds;
        }

        /// <summary>
        /// Build a CALL statement in standardSQL syntax
        /// </summary>
        /// <param name="name"></param>
        /// <param name="rows"></param>
        private void BuildCallStatement(DatasetReference name, ExpressionList<ColumnExpr> rows)
        {
            String proc = name.h('[', ']');
            // The CALL arguments are written by a separate BigQueryQueryWriter whose schema reader
            // and schemas are set to null.
            BigQueryQueryWriter cmp = new BigQueryQueryWriter(SqlDialect.E(new BigQueryDialect()));
            cmp.SetSchemaReader(null);
            cmp.SetSchemas(null);

            IndentBuilder so_far = new IndentBuilder();
            so_far.YH("CALL ");
            so_far.YH(proc);
            so_far.YH("(");

            /* binds accepts arguments in name and parameter number */
            ProcedureColumnRecord[] func = Connection.RM(name.G(), name.D(), name.v());
            // The procedure's parameter list comes from Connection.RM, using the name's parts.
            NameMap<String, int> binds = BuildArgumentIndex(func);

            ConditionBatch<ConditionOperand> args = new ConditionBatch<ConditionOperand>();
            /* start everything as NULL */
            int pnum = 0;
            // The argument list starts with one null slot per binds entry. Any slot still null at
            // the end raises an error.
            while (pnum < binds.f())
            {
                args.Add(null);
                pnum++;
            }

            pnum = 0;
            using (Cursor2<ColumnExpr> cursor = rows.O())
            {
                while (cursor.MoveNext())
                {
                    ColumnExpr cell = cursor.Current;
                    String argname = cell.p();
                    ConditionOperand arg_val = cell.ix();
                    if (arg_val == null)
                    {
                        arg_val = cell.il();
                    }

                    // remove leading @ parameter marker
                    if (!StringUtils.bJ(argname) && argname.StartsWith("@"))
                    {
                        argname = StringHelper.m(argname, 1);
                    }

                    // Unnamed arguments go into slot pnum. pnum counts every argument seen, named
                    // or not, so an unnamed argument after two named ones lands in slot 2.
                    if (StringUtils.bJ(argname))
                    {
                        if (pnum < 0 || pnum >= args.oo())
                        {
                            throw new BigQueryException("BigQuery", "EXEC has too many parameters, " + proc + " only accepts " + args.oo());
                        }
                        args.m(pnum, arg_val);
                    }
                    else if (StringUtils.hf(argname))
                    {
                        // When hf accepts the name, it is parsed with a default of -1 and used as
                        // a one-based position, so @2 fills slot 1. Anything outside 1 to the slot
                        // count throws.
                        int argnum = StringUtils.Bs(argname, -1);
                        if (argnum >= 1 && argnum <= args.oo())
                        {
                            args.m(argnum - 1, arg_val);
                        }
                        else
                        {
                            throw new BigQueryException("BigQuery", "EXEC parameter @" + argnum + " is not valid. Must be between @1 and @" + args.oo());
                        }
                    }
                    else if (binds.ContainsKey(argname))
                    {
                        int argnum = binds.X(argname);
                        // Named arguments fill the slot at that parameter's position in the
                        // procedure's list.
                        args.m(argnum, arg_val);
                    }
                    else
                    {
                        throw new BigQueryException("BigQuery", "EXEC parameter @" + argname + " not accepted by " + proc);
                    }

                    pnum++;
                }
            }

            pnum = 0;
            using (SetCursor<ConditionOperand> cursor = args.N())
            {
                while (cursor.MoveNext())
                {
                    ConditionOperand arg = cursor.Current;
                    if (pnum > 0)
                    {
                        so_far.YH(",");
                    }

                    if (arg == null)
                    {
                        // Every procedure parameter must be bound. The error names the parameter
                        // at the unbound position.
                        throw new BigQueryException("BigQuery", "EXEC has no binding for parameter " + func[pnum].r());
                    }

                    // Bound arguments are written in parameter order, separated by commas.
                    so_far.YH(cmp.bY(arg));

                    pnum++;
                }
            }

            so_far.YH(")");

            // The finished CALL text is parsed and replaces Query, so later steps see a call
            // statement.
            Query = SqlParser.f(so_far.ToString());
        }

        /// <summary>
        /// Build a CALL statement from an EXEC statement
        /// </summary>
        private void RebuildProcedureCall()
        {
            ExpressionList<ColumnExpr> exec_args = new ExpressionList<ColumnExpr>();

            /* build arrays of names to expressions */
            using (Cursor2<NamedParameter> cursor = QueryParameters.O())
            {
                while (cursor.MoveNext())
                {
                    NamedParameter param = cursor.Current;
                    // Each query parameter becomes a literal under an @-prefixed name, so
                    // BuildCallStatement binds it by name or by number.
                    LiteralData v = new LiteralData(param.y(), param.J(), LiteralData.P);
                    Literal aExpr = new Literal(v);
                    exec_args.Add(new ColumnRef("@" + param.L(), aExpr));
                }
            }

            rVP parse = new rVP(Query.h());
            DatasetReference tree = ExpressionTypeCheck.U(parse);
            // The procedure name is taken from the parsed query text and rebuilt from its three
            // parts before the CALL is built.
            DatasetReference name = DatasetReference.b(tree.G(), tree.D(), tree.v()).U();
            BuildCallStatement(name, exec_args);
        }

        /// <summary>
        /// Build a function call
        /// </summary>
        private void RebuildFunctionCall()
        {
            Bkg qry = Query.uG();
            // The target name and the argument list come straight from the statement returned by
            // Query.uG().
            BuildCallStatement(qry.iu(), qry.iH());
        }

        /// <summary>
        /// Override base method to build CALL instead of EXEC
        /// </summary>
        protected internal override void OnBeforeExecute()
        {
            // Settings are loaded and the storage API is turned off before the resume check, so a
            // resumed job runs with these settings too.
            base.LoadSettings();

            useStorageApi = false;
            RestoreIterator();

            if (TryResumeJob())
            {
                // A resumed job skips both the statement rebuild and the new job request.
                return;
            }

            if (this.useLegacySql)
            {
                throw new BigQueryException("BigQuery", "Server-side stored procedures are not supported in Legacy SQL");
            }

            if (!isQueryPassthrough)
            {
                // Existing CALL statements pass through unchanged. eExecute is rebuilt by
                // RebuildFunctionCall and eSp by RebuildProcedureCall, and any other kind is
                // rejected.
                switch (Query.X())
                {
                    case NodeKind.eCall:
                        break;
                    case NodeKind.eExecute:
                        try
                        {
                            RebuildFunctionCall();
                        }
                        catch (Exception ex)
                        {
                            // Any failure while rebuilding becomes a BigQueryException that keeps
                            // the original as its inner exception.
                            throw new BigQueryException("BigQuery", "Could not rebuild EXEC statement: " + StringUtils.sA(ex), ex);
                        }
                        break;

                    case NodeKind.eSp:
                        try
                        {
                            RebuildProcedureCall();
                        }
                        catch (Exception ex)
                        {
                            throw new BigQueryException("BigQuery", "Could not rebuild SP statement: " + StringUtils.sA(ex), ex);
                        }
                        break;

                    default:
                        throw new BigQueryException("BigQuery", "Unsupported statement type for calling stored procedure");
                }
            }

            Handled = true;

            // The Table argument is copied to TableId before SetDatasetContext runs.
            this.Arguments.dV("TableId", this.Arguments.qV("Table"));

            base.SetDatasetContext();

            if (isQueryPassthrough)
            {
                String expr = Query.h();

                // The AllowAggregateParameters connection setting, false by default, decides how
                // the rewriter treats aggregate parameters.
                bool agg_support = Connection.Pj("AllowAggregateParameters", false);
                PassthroughQueryRewriter view = new PassthroughQueryRewriter(expr, QueryParameters, agg_support);
                expr = view.Rewrite();

                this.Arguments.dV("Query", expr);

                // The rewritten passthrough text is passed in Arguments to Context.dj, together
                // with a new BigQueryInsertCommand.
                Context.dj(new BigQueryInsertCommand(), this.Arguments);
            }
            else
            {

                try
                {
                    BigQueryQueryWriter cmp = new BigQueryQueryWriter(SqlDialect.E(new BigQueryDialect()));
                    cmp.SetSchemaReader(null);
                    cmp.SetSchemas(null);
                    cmp.E(Query.k());

                    // The regenerated SQL text is stored as the Query argument before
                    // PrepareJobRequest(false) builds the job.
                    String expr = cmp.A();
                    this.Arguments.dV("Query", expr);

                    PrepareJobRequest(false);
                }
                catch (Exception ex)
                {
                    // Failures while regenerating or preparing the job are wrapped in a single
                    // BigQueryException.
                    throw new BigQueryException("BigQuery", "Could not rebuild stored procedure call: " + StringUtils.sA(ex), ex);
                }
            }
        }
    }
}
