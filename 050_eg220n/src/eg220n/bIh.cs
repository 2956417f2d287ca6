/*
 * Provides the shared expression machinery for the rewrite rules: its own bq yields null, and the
 * static helpers do the work. V with a list walks a condition tree and collects the parts to be
 * taken as whole columns; V with a map rebuilds a tree with those parts replaced; Y compares two
 * trees structurally. F ties these together by giving each collected expression an alias, taken
 * from a matching inner column or from a hidden copy made by L and registered through i. The two i
 * overloads build matching inner and outer select lists and map aggregate functions through a name
 * table.
 */
namespace eg220n
{
    internal class bIh : bIS
    {
        public bIh(bIw context)
            : base(context)
        {
        }

        /// <summary>
        /// A rule built on this class alone yields null from bq.
        /// </summary>
        protected override ERR bq(bIw context)
        {
            ERR result = null;
            return result;
        }

        /// <summary>
        /// Collects into columns the EIJ nodes of expression that can be taken whole. checkExcluded
        /// is passed down as !isColumn, so exclusions are tested on a node only when its parent was
        /// related to an excluded item or was an unsupported function. Below a node that is
        /// unrelated to every item, the test is switched off.
        /// </summary>
        protected static void V(EID expression, EDh<object> excluded, EIT<EIJ> columns, bIw context, bool checkExcluded)
        {
            // Nodes of these two kinds are never collected and never descended into.
            if ((object)expression is EqJ || (object)expression is ERG)
            {
                return;
            }

            var isColumn = true;
            if (checkExcluded && excluded != null)
            {
                foreach (var item in excluded)
                {
                    // Any relation other than the default bIw.Ho value counts. The node then
                    // cannot be taken whole, and its children are searched instead.
                    if (bIw.V(expression, item) != default(bIw.Ho))
                    {
                        isColumn = false;
                        break;
                    }
                }
            }

            if ((object)expression is EoX)
            {
                var info = M((EoX)expression, context);
                // A function the catalog does not know or does not mark as supported is never
                // taken whole; only its arguments can be collected.
                if (info == null || !info.Tk())
                {
                    isColumn = false;
                }
            }

            // A supported function is also an EIJ, so it is taken whole here together with its
            // arguments.
            if (isColumn && (object)expression is EIJ)
            {
                columns.Add((EIJ)expression);
                return;
            }

            // A node of a kind not listed below that was not collected contributes nothing.
            if ((object)expression is EoX)
            {
                foreach (var argument in ((EoX)expression).Y())
                {
                    V(argument, excluded, columns, context, !isColumn);
                }
            }
            else if ((object)expression is EIl)
            {
                var binary = (EIl)expression;
                V(binary.N(), excluded, columns, context, !isColumn);
                V(binary.Y(), excluded, columns, context, !isColumn);
            }
            else if ((object)expression is EIu)
            {
                var comparison = (EIu)expression;
                V(comparison.e(), excluded, columns, context, !isColumn);
                V(comparison.s(), excluded, columns, context, !isColumn);
            }
            else if ((object)expression is EIy)
            {
                V(((EIy)expression).V(), excluded, columns, context, !isColumn);
            }
            else if ((object)expression is Eof)
            {
                foreach (EID item in ((Eof)expression).H())
                {
                    V(item, excluded, columns, context, !isColumn);
                }
            }
        }

        /// <summary>
        /// Returns a tree in which every EIJ found as a key in replacements is swapped for its
        /// value. Keys are checked first, so a mapped function is replaced whole without visiting
        /// its arguments. Listed node kinds are rebuilt as new objects with rewritten children; a
        /// node of any other kind is returned as the same instance, and nothing beneath it is
        /// replaced.
        /// </summary>
        protected static EID V(EID expression, bhw<EIJ, EIJ> replacements)
        {
            if ((object)expression is EIJ && replacements.ContainsKey((EIJ)expression))
            {
                return replacements.D((EIJ)expression);
            }

            if ((object)expression is EqJ || (object)expression is ERG)
            {
                return expression;
            }

            if ((object)expression is EoX)
            {
                EoX function = (EoX)expression;
                EIT<EID> arguments = new EIT<EID>();
                foreach (EID argument in function.Y())
                {
                    EID replaced = V(argument, replacements);
                    arguments.Add(replaced);
                }

                // The rebuilt function is made only from K(), V() and the rewritten arguments.
                EoX result = new EoX(((EIJ)function).K(), function.V(), arguments);
                return result;
            }

            if ((object)expression is EIl)
            {
                EIl binary = (EIl)expression;
                EID left = V(binary.N(), replacements);
                EID right = V(binary.Y(), replacements);
                EIl result = new EIl(left, binary.c(), right);
                return result;
            }

            if ((object)expression is EIu)
            {
                EIu comparison = (EIu)expression;
                EID left = V(comparison.e(), replacements);
                EID right = V(comparison.s(), replacements);
                EIu result = new EIu(left, comparison.j(), right);
                return result;
            }

            if ((object)expression is EIy)
            {
                EIy negation = (EIy)expression;
                EID operand = V(negation.V(), replacements);
                EIy result = new EIy(operand);
                return result;
            }

            if ((object)expression is Eof)
            {
                Eof list = (Eof)expression;
                EID[] items = new EID[list.H().Length];
                int position = 0;
                foreach (EID item in list.H())
                {
                    EID replaced = V(item, replacements);
                    items[position++] = replaced;
                }

                Eof result = new Eof(items);
                return result;
            }

            return expression;
        }

        /// <summary>
        /// Finds the first candidate that stands for column: either its V() matches column's K()
        /// under bRh.s, or the two are structurally equal by Y. Returns null when no candidate
        /// fits.
        /// </summary>
        private static EIJ R(EIJ column, EIT<EIJ> candidates)
        {
            foreach (EIJ candidate in candidates)
            {
                if (bRh.s(candidate.V(), column.K()))
                {
                    // Two functions are never matched by name alone; they can match only through
                    // Y.
                    if (!((object)candidate is EoX && (object)column is EoX))
                    {
                        return candidate;
                    }
                }

                if (Y(candidate, column))
                {
                    return candidate;
                }
            }

            return null;
        }

        /// <summary>
        /// Structural equality of two expression trees. The nodes must be of the same listed kind
        /// and agree on their key fields, with children compared recursively. Any other pairing,
        /// including a null on either side, gives false, so Y(null, null) is false.
        /// </summary>
        private static bool Y(EID left, EID right)
        {
            if ((object)left is Eow && (object)right is Eow)
            {
                // References match on K() alone; their other members are not compared.
                return bRh.s(((Eow)left).K(), ((Eow)right).K());
            }

            if ((object)left is EoX && (object)right is EoX)
            {
                EoX leftFunction = (EoX)left;
                EoX rightFunction = (EoX)right;
                if (!bRh.s(((EIJ)leftFunction).K(), ((EIJ)rightFunction).K()))
                {
                    return false;
                }

                var leftArguments = leftFunction.Y();
                var rightArguments = rightFunction.Y();
                // Argument counts must agree before the arguments are compared pairwise.
                if (leftArguments.M() != rightArguments.M())
                {
                    return false;
                }

                for (var index = 0; index < leftArguments.M(); index++)
                {
                    if (!Y(leftArguments.w(index), rightArguments.w(index)))
                    {
                        return false;
                    }
                }

                return true;
            }

            if ((object)left is EIG && (object)right is EIG)
            {
                return Y(((EIG)left).Pm(), ((EIG)right).Pm());
            }

            if ((object)left is EqJ && (object)right is EqJ)
            {
                var leftLiteral = (EqJ)left;
                var rightLiteral = (EqJ)right;
                // When both literals report R(), s(), Y() and M() are compared. If only one does,
                // the Pl() values are compared below instead.
                if (leftLiteral.R() && rightLiteral.R())
                {
                    if (leftLiteral.s() != rightLiteral.s())
                    {
                        return false;
                    }

                    if (!bRh.s(leftLiteral.Y(), rightLiteral.Y()))
                    {
                        return false;
                    }

                    // Both M() values null counts as equal. If only one is null, they are not equal.
                    return leftLiteral.M() == null ? rightLiteral.M() == null : leftLiteral.M().Equals(rightLiteral.M());
                }

                // Pl() values match on V() by == and on Y() by Equals, with two nulls counting as
                // equal.
                var leftValue = leftLiteral.Pl();
                var rightValue = rightLiteral.Pl();
                return leftValue.V() == rightValue.V() &&
                    (leftValue.Y() == null ? rightValue.Y() == null : leftValue.Y().Equals(rightValue.Y()));
            }

            if ((object)left is EIl && (object)right is EIl)
            {
                // Binary nodes need the same operator c() and equal sides in the same order, so X
                // op Y and Y op X are not equal.
                return ((EIl)left).c() == ((EIl)right).c() &&
                    Y(((EIl)left).N(), ((EIl)right).N()) &&
                    Y(((EIl)left).Y(), ((EIl)right).Y());
            }

            if ((object)left is EIu && (object)right is EIu)
            {
                return ((EIu)left).j() == ((EIu)right).j() &&
                    Y(((EIu)left).e(), ((EIu)right).e()) &&
                    Y(((EIu)left).s(), ((EIu)right).s());
            }

            if ((object)left is EIy && (object)right is EIy)
            {
                EIy leftNegation = (EIy)left;
                EIy rightNegation = (EIy)right;
                return Y(leftNegation.V(), rightNegation.V());
            }

            if ((object)left is Eof && (object)right is Eof)
            {
                Eof leftList = (Eof)left;
                Eof rightList = (Eof)right;
                if (leftList.H().Length != rightList.H().Length)
                {
                    return false;
                }

                for (var index = 0; index < leftList.H().Length; index++)
                {
                    if (!Y(leftList.H()[index], rightList.H()[index]))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes a copy of column with an alias from bIS.a on the same fixed string that bIn.bq
        /// later tests with StartsWith, so the copy can be found again as a hidden column.
        /// Functions keep their name and an XS() copy of their arguments, and references keep PC(),
        /// K() and PI(). Any other kind is copied by XS() without a new alias, so its own V()
        /// serves as the alias in F.
        /// </summary>
        private static EIJ L(EIJ column)
        {
            var alias = bIS.a("\x0048\x0050\x0043\x0030\x0031\x0032\x0033\x0034\x0035\x0036\x0037\x0038\x0039");
            if (column is EoX)
            {
                var function = new EoX(column.K(), alias, (EIT<EID>)((EoX)column).Y().XS(), true, ((EoX)column).K());
                return function;
            }

            if (column is Eow)
            {
                var reference = new Eow(column.PC(), column.K(), alias, column.PI(), true);
                return reference;
            }

            var copy = (EIJ)column.XS();
            return copy;
        }

        /// <summary>
        /// Looks up catalog information for function through the provider's catalog for the current
        /// statement; callers treat a null result as an unknown function.
        /// </summary>
        private static cqo M(EoX function, bIw context)
        {
            var statement = context.t();
            var provider = context.Q();
            var catalog = provider.JS(statement);
            var info = catalog.mr(function);
            var result = info;
            return result;
        }

        /// <summary>
        /// Adds column to the inner select list and, unless hidden, adds a matching entry to the
        /// outer list. Returns false only for an unknown function, or for a Tn() function when
        /// aggregates is given but the function is unsupported or its upper-cased mE() is not a
        /// key.
        /// </summary>
        protected static bool i(bIw context, EIJ column, bool hidden, bhw<string, string> aggregates, ERZ table, EIT<EIJ> outerColumns, EIT<EIJ> innerColumns, bool hasWildcard, EIT<EIJ> aggregateColumns)
        {
            EIJ outerColumn = null;
            var supported = true;
            if (column is EoX)
            {
                var function = (EoX)column;
                var info = M(function, context);
                if (info == null)
                {
                    return false;
                }

                if (!info.Tk())
                {
                    supported = false;
                }

                // With an aggregates map, the inner query keeps the function under its V() alias,
                // and the outer applies the mapped name to a reference to that alias on table; the
                // entry is then forced visible. Without a map, only a hidden function is recorded
                // as an aggregate.
                if (info.Tn())
                {
                    var isAggregate = hidden;
                    if (aggregates != null)
                    {
                        if (!supported)
                        {
                            return false;
                        }

                        var name = info.mE().ToUpper();
                        if (!aggregates.ContainsKey(name))
                        {
                            return false;
                        }

                        name = aggregates.D(name);
                        var alias = bIS.a("\x0048\x0050\x0043\x0030\x0031\x0032\x0033\x0034\x0035\x0036\x0037\x0038\x0039");
                        var reference = new Eow(table, function.V(), alias, (EID)null, false);
                        var arguments = new EIT<EID>();
                        arguments.Add(reference);
                        outerColumn = new EoX(name, function.V(), arguments);
                        isAggregate = true;
                        hidden = false;
                    }

                    // Functions handled as aggregates are also appended to aggregateColumns when
                    // that list is given.
                    if (isAggregate && aggregateColumns != null)
                    {
                        aggregateColumns.Add(function);
                    }
                }
            }

            // An unsupported function is never placed in the inner list, though it can still get
            // an outer entry.
            if (supported && innerColumns != null)
            {
                innerColumns.Add(column);
            }

            if (!hidden)
            {
                if (outerColumn == null)
                {
                    // A column whose V() is the marker string is exposed as EqI on table. When
                    // hasWildcard is set, other plain columns get no outer entry; otherwise the
                    // outer refers to the column by its V() on table.
                    if (bRh.s(column.V(), "\x002A"))
                    {
                        outerColumn = new EqI(table);
                    }
                    else if (hasWildcard)
                    {
                        outerColumn = null;
                    }
                    else
                    {
                        outerColumn = new Eow(table, column.V());
                    }
                }

                if (outerColumn != null)
                {
                    outerColumns.Add(outerColumn);
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the single-column i over every column and stops at the first false, so the lists
        /// may already hold entries from earlier columns when false is returned.
        /// </summary>
        protected static bool i(bIw context, EIT<EIJ> columns, ERZ table, EIT<EIJ> outerColumns, EIT<EIJ> innerColumns, bhw<string, string> aggregates, EIT<EIJ> aggregateColumns)
        {
            var excluded = context.f(EGb.ECo);
            var hasWildcard = false;
            foreach (EIJ column in columns)
            {
                // hasWildcard is set when any column's K() equals the marker string. It is tested
                // on K() here, while the single-column i tests V().
                if (bRh.s(column.K(), "\x002A"))
                {
                    hasWildcard = true;
                    break;
                }
            }

            foreach (EIJ column in columns)
            {
                // A column matched by == against an EGb.ECo item is left out of the inner list but
                // still gets its outer entry.
                var keepInner = true;
                if (excluded != null)
                {
                    foreach (var item in excluded)
                    {
                        if (item == column)
                        {
                            keepInner = false;
                            break;
                        }
                    }
                }

                if (!i(context, column, false, aggregates, table, outerColumns, keepInner ? innerColumns : null, hasWildcard, aggregateColumns))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the map from each collected expression to a plain reference named by its alias.
        /// Equal expressions share one alias, and matching inner columns lend their V(). When
        /// innerColumns holds the marker string, an unmatched non-function expression gets a hidden
        /// copy appended through i. Expressions left without an alias get no entry and are not
        /// changed when the map is applied.
        /// </summary>
        protected static bhw<EIJ, EIJ> F(bIw context, EIT<EIJ> expressions, ERZ table, EIT<EIJ> outerColumns, EIT<EIJ> innerColumns, bhw<string, string> aggregates, EIT<EIJ> aggregateColumns)
        {
            bool hasWildcard = false;
            foreach (EIJ column in innerColumns)
            {
                if (bRh.s(column.K(), "\x002A"))
                {
                    hasWildcard = true;
                    break;
                }
            }

            // duplicateOf holds one-based indexes, so zero means no earlier equal expression.
            // Later matches overwrite earlier ones, so each entry points at the nearest earlier
            // equal. For [a, b, a, a] the result is [0, 0, 1, 3], and index 3 takes its alias from
            // index 2, which took it from index 0.
            int[] duplicateOf = new int[expressions.M()];
            for (int first = 0; first < expressions.M(); first++)
            {
                for (int second = first + 1; second < expressions.M(); second++)
                {
                    if (Y(expressions.w(first), expressions.w(second)))
                    {
                        duplicateOf[second] = first + 1;
                    }
                }
            }

            var aliases = new string[expressions.M()];
            for (var index = 0; index < expressions.M(); index++)
            {
                var expression = expressions.w(index);
                if (duplicateOf[index] > 0)
                {
                    aliases[index] = aliases[duplicateOf[index] - 1];
                }
                else
                {
                    var match = R(expression, innerColumns);
                    if (match == null)
                    {
                        // With hidden set, i gives the copy no outer entry and only appends it to
                        // innerColumns; its return value is not checked.
                        if (hasWildcard && !((object)expression is EoX))
                        {
                            var hiddenColumn = L(expression);
                            aliases[index] = hiddenColumn.V();
                            i(context, hiddenColumn, true, aggregates, table, outerColumns, innerColumns, hasWildcard, aggregateColumns);
                        }
                    }
                    else
                    {
                        aliases[index] = match.V();
                    }
                }
            }

            bhw<EIJ, EIJ> replacements = new bhw<EIJ, EIJ>();
            for (var index = 0; index < expressions.M(); index++)
            {
                var alias = aliases[index];
                // A null alias leaves the expression out of the map.
                if (alias == null)
                {
                    continue;
                }

                var expression = expressions.w(index);
                replacements.K(expression, new Eow((ERZ)null, alias, alias, (EID)null, false));
            }

            var result = replacements;
            return result;
        }
    }
}
