/*
 * Rewrites a SELECT whose source carries table-valued function calls in a CROSS APPLY. Each call
 * becomes its own derived table, named with a fixed prefix plus a counter and holding a one-column
 * select over a wrapper routine, and these tables are chained onto the source's join bindings.
 * RewriteStatement clones the statement and hands its source to RewriteSource. RewriteSource walks
 * the join chain recursively, and ExpandFunctionSources normalises each function list. Two stacks,
 * one of aliases in scope and one of their column lists, are pushed and popped in step through all
 * of these methods, so argument rewriting can qualify bare column names.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
    /// <summary>
    /// Executes a session rewrite step: a null from RewriteStatement means the statement is left as
    /// it is.
    /// </summary>
    internal sealed class CrossApplyRewriter : sja {
        // Detect if a source is a CROSS APPLY intermediate derived table that we inject machinery into! (So that
        // we can literally change the semantic of one opcode 'mechanically'.)
        public static bool IsApplyAliasTable(MappingSpec source) {
            // Matches only the name prefix that RewriteSource gives every derived apply table it
            // creates.
            bool result = source != null && source.M() != null && source.M().StartsWith("_ca1234567890");
            return result;
        }

        /// <summary>
        /// Returns the same MappingSpec when no function needed changes, so the caller can tell
        /// nothing was rebuilt. The first loop pushes every function and its alias or routine name,
        /// with its column names, before the next one's arguments are rewritten. That way a later
        /// call's arguments see the aliases of the calls before it.
        /// </summary>
        private static MappingSpec ExpandFunctionSources(MappingSpec source, NodeStack<string> aliases, NodeStack<string[]> columnLists) {
            NodeStack<jpi> functions = new NodeStack<jpi>();
            for (jpi function = source.s(); function != null; function = function.u()) {
                functions.r(function);
                RewriteArguments(function.j(), aliases, columnLists);
                aliases.r(IdentifierUtils.j(function.N()) ? ((NamedReference)function.j()).GetName() : function.N());
                string[] columnNames = new string[function.v().j()];
                for (int index = 0; index < function.v().j(); index++) {
                    ColumnSpec column = function.v().N(index);
                    columnNames[index] = column.e;
                }
                columnLists.r(columnNames);
            }
            // The second loop pops in reverse and links each node in front of the one built before
            // it, so the rebuilt chain keeps the original order.
            bool changed = false;
            jpi rebuilt = null;
            while (functions.B() > 0) {
                jpi function = functions.E();
                ColumnCollection<ColumnSpec> columns = function.v();
                // Once one node is rebuilt, every node popped after it (the earlier functions)
                // must be rebuilt too, because the existing nodes still link to the old tail. A
                // missing alias or an empty column list starts this.
                if (changed || IdentifierUtils.j(function.N()) || columns.j() == 0) {
                    string alias = function.N();
                    // STRING_SPLIT with no declared columns gets a single varchar "value" column
                    // of size 2000, so the later column-list rewrite always has at least one
                    // output name.
                    if (columns.j() == 0 && IdentifierUtils.C(((NamedReference)function.j()).GetName(), "STRING_SPLIT")) {
                        ColumnSpec valueColumn = new ColumnSpec();
                        valueColumn.e = "value";
                        valueColumn.chw = "varchar";
                        valueColumn.g = "2000";
                        columns.Add(valueColumn);
                    }
                    // An empty alias is passed through as is. RewriteSource later either accepts
                    // it or rejects it, depending on how many functions there are.
                    rebuilt = new jpi(function.j(), alias, columns, rebuilt);
                    changed = true;
                } else {
                    rebuilt = function;
                }
                // Pops the alias and column list pushed for this function in the first loop,
                // leaving both stacks as they were on entry.
                aliases.E();
                columnLists.E();
            }
            // The copy carries over every property of the source and swaps in the rebuilt function
            // chain.
            MappingSpec result = changed ? MappingSpec.j(source.j(), source.L(), source.M()).B(source.v()).P(source.q()).j(source.o()).u(source.k()).F(source.i()).o(rebuilt).L(null).v() : source;
            return result;
        }

        /// <summary>
        /// Nested routine calls are rewritten in place. A plain argument is swapped into the list
        /// only when RewriteArgument returned a different object.
        /// </summary>
        private static void RewriteArguments(RoutineReference routine, NodeStack<string> aliases, NodeStack<string[]> columnLists) {
            ColumnCollection<SchemaNode> arguments = routine.GetArguments();
            for (int index = 0; index < arguments.j(); index++) {
                SchemaNode argument = arguments.N(index);
                SchemaNode rewritten = RewriteArgument(argument, aliases, columnLists);
                // The comparison is by reference, so only arguments that RewriteArgument actually
                // replaced are removed and reinserted at the same index.
                if ((object)argument != (object)rewritten) {
                    arguments.RemoveAt(index);
                    arguments.i(index, rewritten);
                }
            }
        }

        /// <summary>
        /// Computed columns are left alone. An owned NamedExpression is returned unchanged.
        /// </summary>
        private static SchemaNode RewriteArgument(SchemaNode argument, NodeStack<string> aliases, NodeStack<string[]> columnLists) {
            if (argument is RoutineReference) {
                RewriteArguments((RoutineReference)argument, aliases, columnLists);
            } else if (!(argument is ComputedColumn) && argument is NamedExpression) {
                NamedExpression expression = (NamedExpression)argument;
                if (expression.GetOwner() == null) {
                    // An unqualified column cannot be resolved when more than one alias is in
                    // scope, so it raises the ambiguous-column error.
                    if (aliases.B() > 1) {
                        QueryTranslator2.ThrowAmbiguousColumn(expression.GetName(), (MappingSpec)null);
                    }
                    // Otherwise the column is rebuilt with the alias at index 0 as its owner
                    // table, keeping its name, alias, referenced node and delimiting.
                    string owner = aliases.u(0);
                    MappingSpec table = MappingSpec.P(owner).v();
                    expression = new NamedExpression(table, expression.GetName(), expression.GetAlias(), expression.GetReferencedNode(), expression.IsDelimited());
                    argument = expression;
                }
            }
            return argument;
        }

        public CrossApplyRewriter(ISessionChannel channel, TypeResolver resolver) : base(channel, resolver) {
        }

        /// <summary>
        /// Returns null when neither this source nor any source joined below it has apply
        /// functions. The caller then skips the rewrite. The try/finally pops this level's alias
        /// and column-list entries even when an error is thrown.
        /// </summary>
        private static MappingSpec RewriteSource(MappingSpec source, SqlDialect dialect, ColumnCollection<RowMatch> expressions, HashSet<string> aliasNames, NodeStack<string> aliases, NodeStack<string[]> columnLists) {
            // Each level pushes one alias and a single "*" column list, so the stack depth matches
            // how deep the join chain has been walked.
            aliases.r(source.wd() ? source.v() : source.M());
            string[] wildcard = new string[1];
            wildcard[0] = "*";
            columnLists.r(wildcard);
            try {
                Binding binding = source.q();
                if (binding != null) {
                    // Recurses into the joined source first. A non-null result means something
                    // deeper was rewritten, and the binding is rebuilt around it.
                    MappingSpec joined = RewriteSource(binding.E(), dialect, expressions, aliasNames, aliases, columnLists);
                    if (joined != null) {
                        binding = new Binding(binding.r(), joined, binding.Y(), binding.P(), binding.D());
                        // A source without apply functions whose joined source changed is returned
                        // as a copy carrying only the new binding.
                        if (!source.we()) {
                            return MappingSpec.j(source.j(), source.L(), source.M()).B(source.v()).P(binding).j(source.o()).u(source.k()).F(source.i()).o(source.s()).v();
                        }
                    }
                }
                if (!source.we()) {
                    return null;
                }
                // Works on a clone, so the caller's statement tree is not changed by the
                // expansion.
                source = ExpandFunctionSources((MappingSpec)source.Clone(), aliases, columnLists);
                // The counter starts at 1 and is given in pop order. With two functions, the last
                // one gets suffix 1 and the first gets 2.
                int applyIndex = 1;
                NodeStack<jpi> functions = new NodeStack<jpi>();
                for (jpi function = source.s(); function != null; function = function.u()) {
                    functions.r(function);
                }
                // The count is taken before popping, because the alias check below needs the total
                // number of functions.
                int functionCount = functions.B();
                while (functions.B() > 0) {
                    jpi function = functions.E();
                    ColumnCollection<SchemaNode> arguments = new ColumnCollection<SchemaNode>();
                    RoutineReference routine = (RoutineReference)function.j().Clone();
                    string alias = function.N();
                    string routineName;
                    // A single function may go without an alias. When there are several, each
                    // needs one. Aliases are stored lowercased, so names that differ only by case
                    // collapse into one entry.
                    if (IdentifierUtils.j(alias)) {
                        if (functionCount > 1) {
                            throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Table-valued function '" + ((NamedReference)routine).GetName() + "' in CROSS APPLY clause requires an alias"));
                        }
                    } else {
                        aliasNames.Add(alias.ToLower());
                    }
                    ColumnCollection<ColumnSpec> columns = function.v();
                    // The first branch applies to functions with declared output columns, which
                    // are called through the wrapper routine named by sjO.w. Its arguments are:
                    // OUTPARNUM, the column count; P1..Pn, the column names; INPARNUM, the
                    // original argument count; clones of the original arguments; and CA, the
                    // rendered call text.
                    if (columns.j() > 0) {
                        arguments.Add(new ConstNode("OUTPARNUM", new RowMatch(new LiteralValue(11, (object)columns.j(), (ITransaction)null))));
                        for (int index = 0; index < columns.j(); index++) {
                            ColumnSpec column = columns.N(index);
                            // With an alias, names are qualified: a column value on alias s
                            // becomes "s.value". Without one, the bare name is used.
                            string columnName = IdentifierUtils.j(alias) ? column.e : alias + "." + column.e;
                            arguments.Add(new ConstNode("P" + (index + 1), new RowMatch(new LiteralValue((LiteralKind)2, columnName))));
                        }
                        arguments.Add(new ConstNode("INPARNUM", new RowMatch(new LiteralValue(11, (object)routine.GetArguments().j(), (ITransaction)null))));
                        ListEnumerator<SchemaNode> enumerator = routine.GetArguments().N();
                        try {
                            while (enumerator.MoveNext()) {
                                SchemaNode argument = enumerator.Current;
                                arguments.Add((SchemaNode)argument.Clone());
                            }
                        } finally {
                            if (enumerator != null) {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                        // The call is rendered on its own, with a null next link, so the CA text
                        // covers only this function and not the rest of the chain.
                        jpi applySource = new jpi(function.j(), function.N(), function.v(), null);
                        string applyText = CodeContext.N().ba(applySource);
                        // A call that cannot be rendered to text stops the rewrite with an error
                        // instead of passing a null CA argument.
                        if (applyText == null) {
                            throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, sjO.L));
                        }
                        arguments.Add(new ConstNode("CA", new RowMatch(new LiteralValue((LiteralKind)2, applyText))));
                        routineName = sjO.w;
                    } else {
                        // Functions without declared columns are wrapped whole as the only
                        // argument of the routine named sQQ.Y. Names that vH.W accepts must be
                        // given a WITH column list instead.
                        if (vH.W(((NamedReference)routine).GetName())) {
                            throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Cross apply table valued function '" + ((NamedReference)routine).GetName() + "' should be used with WITH clause."));
                        }
                        arguments.Add(routine);
                        routineName = sQQ.Y;
                    }
                    RoutineReference applyRoutine = new RoutineReference(routineName, routine.v(), arguments);
                    ColumnCollection<NamedReference> projection = new ColumnCollection<NamedReference>();
                    projection.Add(applyRoutine);
                    // The one-column select reuses the outer statement's expressions and is
                    // identified by "#dummy" under the function's alias.
                    SelectStatement2 select = new snl(new SelectStatement2(dialect), false, (snl.fS)0);
                    select.SetExpressions(expressions);
                    select.ApplyColumns(projection);
                    select.SetIdentifier(MappingSpec.P("#dummy").B(alias).v());
                    // Each apply table binds to the binding built so far, so the final binding
                    // reaches the first function's table, then the next, and finally the original
                    // join.
                    MappingSpec applyTable = MappingSpec.j((string)null, (string)null, "_ca1234567890" + (applyIndex++)).B(alias).P(binding).j(null).u(select).F(null).o(null).L(null).v();
                    binding = new Binding((JoinKind)3, applyTable, (TableRef)null);
                }
                // The result keeps the source's names, alias and k() value and takes the new
                // binding. The function chain is not passed to the builder.
                return MappingSpec.j(source.j(), source.L(), source.M()).B(source.v()).P(binding).u(source.k()).v();
            } finally {
                aliases.E();
                columnLists.E();
            }
        }

        /// <summary>
        /// Only SelectStatement2 statements are rewritten.
        /// </summary>
        protected override SourceItem RewriteStatement(ISessionChannel channel) {
            SourceItem statement = channel.pw().k().B();
            if (!(statement is SelectStatement2)) {
                return null;
            }
            // The source is read before cloning. RewriteSource clones what it changes, and its
            // result is set on the cloned statement.
            MappingSpec source = statement.GetIdentifier();
            HashSet<string> aliasNames = new HashSet<string>();
            NodeStack<string> aliases = new NodeStack<string>();
            NodeStack<string[]> columnLists = new NodeStack<string[]>();
            statement = (SourceItem)statement.Clone();
            MappingSpec rewritten = RewriteSource(source, statement.GetContext(), ((DbObject)statement).GetExpressions(), aliasNames, aliases, columnLists);
            if (rewritten == null) {
                return null;
            }
            statement.SetIdentifier(rewritten);
            return statement;
        }

        /// <summary>
        /// Ignores the reuse argument and always asks the base for a result scope with reuse false.
        /// </summary>
        protected override ChannelFactory CreateResultScope(IConnectionFactory factory, ISessionChannel channel, bool reuse) {
            ChannelFactory result = base.CreateResultScope(factory, channel, false);
            return result;
        }
    }
}
