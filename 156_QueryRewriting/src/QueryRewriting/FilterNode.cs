/*
 * Models one fragment of a SQL WHERE clause as a FilterNode that holds its text, an optional known
 * truth value, a leaf flag, an optimizable flag and an optional NodeSet of structured conditions.
 * AppendAnd and OrWith merge two nodes. They first short-circuit on known truth values, then, when
 * both sides are leaves with node sets, ask NodeTable to merge the sets and rebuild the text from
 * the merged disjunctions. If that yields nothing, they fall back to joining the two clause texts
 * in parentheses. AppendAnd writes into a caller-supplied list and can expand into several nodes,
 * OrWith returns a single node or null, and Negate rewrites the node in place. Whenever rewritten
 * text differs from the plain combination, a debug trace records both versions.
 */
namespace QueryRewriting
{
    using System;

    internal class FilterNode
    {
        /// <summary>
        /// SQL text of the filter. The constructor turns null or empty text into "1=1", and Negate
        /// later replaces it.
        /// </summary>
        private string clause;
        /// <summary>
        /// Null means the filter's truth is unknown, while true or false means it is a known
        /// constant. Negate changes this value in place.
        /// </summary>
        private bool? constantValue;
        /// <summary>
        /// Only leaves contribute their text to CombineClauses and take part in node-set merging.
        /// Non-leaf operands count as "1=1".
        /// </summary>
        private readonly bool isLeaf;
        /// <summary>
        /// OrWith refuses to merge, returning null, when neither side has this flag and force is
        /// false.
        /// </summary>
        private readonly bool optimizable;

        /// <summary>
        /// Structured form of the condition. It may be null, and both operands need one before
        /// NodeTable merging is tried.
        /// </summary>
        private NodeSet nodeSet;

        public FilterNode(
            bool leaf,
            string text,
            bool? value,
            bool canOptimize,
            NodeSet nodes)
        {
            isLeaf = leaf;
            clause = text;
            if (StringUtil.IsNullOrEmpty(clause))
            {
                clause = "1=1";
            }

            constantValue = value;
            optimizable = canOptimize;
            nodeSet = nodes;
        }

        /// <summary>
        /// Builds the plain fallback text, where op carries its own spaces. A non-leaf side is
        /// replaced by "1=1", so a leaf "a=1" ANDed with any non-leaf gives "(a=1 AND 1=1)".
        /// </summary>
        private static string CombineClauses(FilterNode left, FilterNode right, string op)
        {
            return "(" + (left.IsLeaf() ? left.GetClause() : "1=1") + op + (right.IsLeaf() ? right.GetClause() : "1=1") + ")";
        }

        public bool? GetConstantValue()
        {
            return constantValue;
        }

        public string GetClause()
        {
            return clause;
        }

        public bool IsLeaf()
        {
            return isLeaf;
        }

        public bool IsUnknown()
        {
            return !constantValue.HasValue;
        }

        public bool IsFalse()
        {
            return constantValue.HasValue && (constantValue.Equals(false));
        }

        public bool IsTrue()
        {
            return constantValue.HasValue && (constantValue.Equals(true));
        }

        /// <summary>
        /// Adds the AND of this and other to results instead of returning it. Depending on the
        /// branch, it adds one existing node, one new node, or many nodes expanded from decomposed
        /// disjunctions.
        /// </summary>
        public void AppendAnd(
            FilterNode other,
            ResultList<FilterNode> results,
            IWriterCursor cursor)
        {
            bool? result = null;
            // TRUE AND x reduces to x. When x is also known, its value becomes the result and text
            // is still built below.
            if (this.IsTrue())
            {
                if (other.IsUnknown())
                {
                    results.Add(other);
                    return;
                }

                result = other.constantValue;
            }
            else if (other.IsTrue())
            {
                if (this.IsUnknown())
                {
                    results.Add(this);
                    return;
                }

                result = constantValue;
            }
            else if (this.IsFalse() || other.IsFalse())
            {
                result = false;
            }

            var bothLeaves = IsLeaf() && other.IsLeaf();
            var canOptimize = this.optimizable || other.optimizable;

            NodeSet combined = null;
            // Merging is tried only when the truth value is still unknown and both sides are
            // leaves with node sets.
            if (!result.HasValue &&
                bothLeaves &&
                this.nodeSet != null &&
                other.nodeSet != null)
                combined = NodeTable.CombineNodes(this.nodeSet, other.nodeSet, Mode.Optimize, cursor.GetBuffer());

            TextBuilder text = null;
            if (combined != null)
            {
                var tracer = QueryExecutionModel.GetTracer((CacheRequest)cursor.GetRoot());
                // A null joiner means the merged set's state is neither disjunctive nor
                // conjunctive. The loop is then skipped, text stays null, and the plain clause
                // join is used while the merged set is kept.
                string joiner = this.GetJoinOperator(combined, " AND ");
                ResultList<ResultList<Disjunction>> splitParts = null;
                ResultList<Disjunction> simpleParts = null;
                if (joiner != null)
                {
                    foreach (var disjunction in combined.Values)
                    {
                        // A trivial disjunction inside a merged AND is taken as a contradiction.
                        // Clearing text and combined makes the code below emit the plain joined
                        // text with result false and no node set.
                        if (disjunction.IsTrivial())
                        {
                            result = false;
                            text = null;
                            combined = null;
                            splitParts = null;
                            tracer.TraceMarkedText(
                                "WHERE optimization resulted to the empty filter",
                                LogLevel.Debug);

                            break; // mutually conflicting filters found
                        }

                        // Disjunctions that decompose into more than one part are kept aside for
                        // expansion. The others are appended directly to the rewritten text.
                        var parts = disjunction.Decompose(cursor);
                        if (parts != null && parts.GetCount() > 1)
                        {
                            if (splitParts == null)
                            {
                                splitParts = new ResultList<ResultList<Disjunction>>();
                            }

                            splitParts.Add(parts);
                        }
                        else
                        {
                            if (simpleParts == null)
                            {
                                simpleParts = new ResultList<Disjunction>();
                            }

                            var partText = disjunction.ToText();
                            text = text == null ? new TextBuilder().Append("(").Append(partText).Append(")") : text.Append(joiner).Append("(").Append(partText).Append(")");
                            simpleParts.Add(disjunction);
                        }
                    }
                }

                // Expands the AND into a cross product. For example, split disjunctions with 2 and
                // 3 parts give 2×3 = 6 nodes, and each simple part is then ANDed onto every one of
                // them. The text built for simple parts is not used on this path, and this and
                // other themselves are not added.
                if (splitParts != null && results != null)
                {
                    var expanded = new ResultList<FilterNode>();
                    foreach (var parts in splitParts)
                    {
                        expanded = this.CrossAnd(this.ToFilterNodes(parts, cursor), expanded, cursor);
                    }

                    if (simpleParts != null)
                    {
                        foreach (var simpleNode in this.ToFilterNodes(simpleParts, cursor))
                        {
                            var single = new ResultList<FilterNode>();
                            single.Add(simpleNode);
                            expanded = this.CrossAnd(single, expanded, cursor);
                        }
                    }

                    results.AddRange(expanded);
                    return;
                }

                // Tracing happens only with a real tracer and only when the rewritten text differs
                // from "(left) AND (right)".
                if (!(tracer is NullTraceWriter) && text != null)
                {
                    var leftClause = this.GetClause();
                    var rightClause = other.GetClause();
                    var original = "(" + leftClause + ") AND (" + rightClause + ")";
                    if (!StringUtil.NamesEqual(text.ToString(), original))
                    {
                        tracer.TraceMarkedText(
                            "WHERE optimization rearranged the criteria " +
                            "chunk as: '" + text.ToString() +
                            "' [the old was '" + original + "']",
                            LogLevel.Debug);
                    }
                }
            }

            if (text == null)
            {
                // x AND x collapses to x. The node itself is added unchanged, including its truth
                // value and node set.
                if (StringUtil.NamesEqual(this.GetClause(), other.GetClause()))
                {
                    results.Add(this);
                    return;
                }

                text = new TextBuilder(CombineClauses(this, other, " AND "));
            }

            // The new node keeps the merged set so it can be merged again. It is optimizable if
            // either input was.
            results.Add(new FilterNode(
                (bothLeaves),
                (text.ToString()),
                result,
                (canOptimize),
                (combined)));
        }

        /// <summary>
        /// Wraps each decomposed part as a leaf with unknown truth that is optimizable and has its
        /// own NodeSet built from the part's expression. This lets the parts be ANDed again through
        /// AppendAnd.
        /// </summary>
        private ResultList<FilterNode> ToFilterNodes(ResultList<Disjunction> parts, IWriterCursor cursor)
        {
            var nodes = new ResultList<FilterNode>();
            foreach (var part in parts)
            {
                var partText = part.ToText();
                var partNodes = new NodeSet(part.GetExpression(), part, cursor);
                var node = new FilterNode(
                    true,
                    partText,
                    null,
                    true,
                    partNodes);
                nodes.Add(node);
            }

            return nodes;
        }

        /// <summary>
        /// On the first call the accumulator is empty, so it is filled with nodes and returned as
        /// the same list. After that, every pair is ANDed through AppendAnd into a fresh list, and
        /// a single pair may add several nodes.
        /// </summary>
        private ResultList<FilterNode> CrossAnd(ResultList<FilterNode> nodes, ResultList<FilterNode> accumulated, IWriterCursor cursor)
        {
            if (accumulated.IsEmpty())
            {
                accumulated.AddRange(nodes);
                return accumulated;
            }

            var product = new ResultList<FilterNode>();
            foreach (var node in nodes)
            {
                foreach (var existing in accumulated)
                {
                    existing.AppendAnd(node, product, cursor);
                }
            }

            return product;
        }

        /// <summary>
        /// Maps the state reported by GetCount to the text joiner. It returns the default when
        /// there is no set and null for any other state, which callers treat as "do not rebuild
        /// text".
        /// </summary>
        private string GetJoinOperator(NodeSet nodes, string defaultOperator)
        {
            if (nodes == null)
            {
                return defaultOperator;
            }

            switch (nodes.GetCount())
            {
                case NodeSet.NodeState.Disjunctive: return " OR ";
                case NodeSet.NodeState.Conjunctive: return " AND ";
            }

            return null;
        }

        /// <summary>
        /// Returns the OR of this and other, or null when merging is not allowed. The result is
        /// always marked non-optimizable.
        /// </summary>
        public FilterNode OrWith(
            FilterNode other,
            bool force,
            IWriterCursor cursor)
        {
            if (!force && !this.optimizable && !other.optimizable)
            {
                return null;
            }

            bool? result = null;
            // FALSE OR x reduces to x. When x is known, its value is used.
            if (this.IsFalse())
            {
                if (other.IsUnknown())
                {
                    return other;
                }

                result = other.GetConstantValue();
            }
            else if (other.IsFalse())
            {
                if (this.IsUnknown())
                {
                    return this;
                }

                result = this.GetConstantValue();
            }
            else if (this.IsTrue() || other.IsTrue())
            {
                result = true;
            }

            var bothLeaves = this.IsLeaf() && other.IsLeaf();

            TextBuilder text = null;

            NodeSet combined = null;
            if (!result.HasValue &&
                bothLeaves &&
                this.nodeSet != null &&
                other.nodeSet != null)
                combined = NodeTable.CombineNodesDiff(this.nodeSet, other.nodeSet, Mode.Optimize, cursor.GetBuffer());

            if (combined != null)
            {
                var joiner = this.GetJoinOperator(combined, " OR ");
                if (joiner != null)
                {
                    foreach (var disjunction in combined.Values)
                    {
                        // In an OR, trivial disjunctions are skipped rather than treated as a
                        // conflict the way AppendAnd does.
                        if (disjunction.IsTrivial())
                        {
                            continue;
                        }

                        var partText = disjunction.ToText();
                        text = text == null ? new TextBuilder().Append("(").Append(partText).Append(")") : text.Append(joiner).Append("(").Append(partText).Append(")");
                    }
                }

                // If every merged disjunction was trivial, the OR is reported as the constant
                // TRUE.
                if (joiner != null && text == null)
                {
                    text = new TextBuilder("TRUE");
                    result = true;
                }

                var tracer = QueryExecutionModel.GetTracer((CacheRequest)cursor.GetRoot());
                if (!(tracer is NullTraceWriter) && text != null)
                {
                    var leftClause = this.GetClause();
                    var rightClause = other.GetClause();
                    var original = "(" + leftClause + ") OR (" + rightClause + ")";
                    if (!StringUtil.NamesEqual(text.ToString(), original))
                    {
                        tracer.TraceMarkedText(
                            "WHERE optimization rearranged the criteria " +
                            "chunk as: '" + text.ToString() +
                            "' [the old was '" + original + "']",
                            LogLevel.Debug);
                    }
                }
            }

            if (text == null)
            {
                text = new TextBuilder(CombineClauses(this, other, " OR "));
            }

            return new FilterNode(bothLeaves, text.ToString(), result, false, combined);
        }

        /// <summary>
        /// Mutates and returns this node. The clause is wrapped in NOT(...) first, so later tracing
        /// compares against the negated text.
        /// </summary>
        public FilterNode Negate(IWriterCursor cursor)
        {
            this.clause = this.clause != null ? "NOT (" + this.clause + ")" : null;
            // For a non-leaf node, the value is set to true and the node is returned without
            // touching its node set.
            if (!this.IsLeaf())
            {
                this.constantValue = true;
                return this;
            }

            // A known truth value is flipped, while an unknown one stays unknown.
            if (this.IsTrue())
            {
                this.constantValue = false;
            }
            else if (this.IsFalse())
            {
                this.constantValue = true;
            }

            TextBuilder text = null;
            var restricted = this.nodeSet == null ? null : this.nodeSet.RestrictTo(Mode.Optimize, cursor.GetBuffer());
            if (restricted != null)
            {
                var joiner = this.GetJoinOperator(restricted, " AND ");
                if (joiner != null)
                {
                    foreach (var disjunction in restricted.Values)
                    {
                        // A trivial part or a part with empty text abandons the rewrite. The
                        // clause stays as NOT(...) and the node set is cleared.
                        if (disjunction.IsTrivial())
                        {
                            text = null;
                            restricted = null;
                            break;
                        }

                        var partText = disjunction.ToText();
                        if (StringUtil.IsNullOrEmpty(partText))
                        {
                            text = null;
                            restricted = null;
                            break;
                        }

                        text = text == null ? new TextBuilder().Append("(").Append(partText).Append(")") : text.Append(joiner).Append("(").Append(partText).Append(")");
                    }
                }

                var tracer = QueryExecutionModel.GetTracer((CacheRequest)cursor.GetRoot());
                if (!(tracer is NullTraceWriter) && text != null && !StringUtil.NamesEqual(text.ToString(), this.clause))
                {
                    tracer.TraceMarkedText(
                        "WHERE optimization rearranged the criteria " +
                        "chunk as: '" + text.ToString() +
                        "' [the old was '" + clause + "']",
                        LogLevel.Debug);
                }
            }

            if (text != null)
            {
                this.clause = text.ToString();
            }

            // The node set is replaced by the restricted one. It becomes null if there was no set
            // or the rewrite was abandoned, and is kept with the NOT(...) text when the joiner was
            // null.
            this.nodeSet = restricted;
            return this;
        }
    }
}
