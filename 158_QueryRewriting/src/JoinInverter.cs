/*
 * Swaps the two tables of a two-table SELECT. The constructor takes the pair from the
 * modification's JoinPair payload and throws unless the query is a SelectStatement2 whose
 * identifier names the left table. VisitNode swaps the first two entries of a select's name
 * collection and, for the target select, rewrites unqualified "*" columns into the two tables'
 * computed columns. The Rewrite overloads turn Left joins into Right and back, and replace each
 * reference to one table with a new reference built from the other.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to transform a 2-table join by swapping its two tables.
    /// </summary>
    internal sealed class JoinInverter : BaseRewriter
    {
        private SelectStatement2 select;
        private MappingSpec left;
        private MappingSpec right;

        public JoinInverter(DbObject query, QueryModificationException modification, ErrorSink sink)
        {
            sink.WriteTraceMessage(TraceMessage.CreateBold("2-tables join inversion required to proceed with optimization."), TraceSeverity.Warning);

            JoinPair pair = (JoinPair)modification.GetPayload();
            left = pair.GetFirst();
            right = pair.GetSecond();

            bool valid = ((query is SelectStatement2) && (left != null) && (right != null) && HasSameName(query.GetIdentifier(), left));
            if (!valid)
            {
                throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Internal join modification error."));
            }

            select = (SelectStatement2)query; // 2 tables, and the left one is the first one
        }

        private static bool HasSameName(MappingSpec first, MappingSpec second)
        {
            return IdentifierUtils.C(first.M(), second.M());
        }

        /// <summary>
        /// Left and Right trade places, Full and Inner stay as they are, and any other kind throws.
        /// </summary>
        private JoinKind InvertJoinKind(JoinKind kind)
        {
            if (kind == JoinKind.Right)
            {
                return JoinKind.Left;
            } else if (kind == JoinKind.Left)
            {
                return JoinKind.Right;
            } else if (kind != JoinKind.Full && kind != JoinKind.Inner)
            {
                throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Internal join modification error."));
            }

            return kind;
        }

        private bool SwapStarColumn(ColumnCollection<NamedReference> columns)
        {
            int index = 0;
            while (index < columns.j())
            {
                NamedReference column = columns.N(index);
                MappingSpec owner = column.GetOwner();
                // Only an unqualified "*" is handled, and only one per call. Returning true makes
                // VisitNode call again from index 0 until none is left.
                if (owner == null && column.GetName().Equals("*"))
                {
                    ComputedColumn rightColumns = new ComputedColumn(right);
                    ComputedColumn leftColumns = new ComputedColumn(left);
                    columns.N(index, leftColumns);
                    columns.i(index, rightColumns);
                    return true;
                }
                ++index;
            }
            return false;
        }

        /// <summary>
        /// Inverts the order
        /// </summary>
        protected override bool VisitNode(DbObject node)
        {
            bool inverted = false;

            if (node is SelectStatement2)
            {
                ColumnCollection<MappingSpec> tables = ((SelectStatement2)node).CollectNames();
                // Only the first two names swap. A select with a single name falls through to the
                // base visitor.
                if (tables.j() > 1)
                {
                    MappingSpec first = tables.N(0);
                    MappingSpec second = tables.N(1);
                    tables.N(0, second);
                    tables.N(1, first);
                    inverted = true;
                }
            }

            if (! inverted)
            {
                // The base rewriter runs only when this node swapped nothing, and its result
                // decides whether columns are adjusted.
                inverted = base.VisitNode(node);
            }

            // The star columns are adjusted only on the select given to the constructor, not on
            // nested selects.
            if (inverted == true && node == this.select)
            {
                // adjust fields
                ColumnCollection<NamedReference> columns = this.select.GetDefinitionColumns();
                while (SwapStarColumn(columns))
                {
                }
            }

            return inverted;
        }

        protected override Binding Rewrite(Binding binding)
        {
            Binding result;
            if (binding == null)
            {
                result = null;
            }
            else
            {
                TableRef condition = binding.Y();

                // The join condition and the P and D values are kept. The kind is inverted, and
                // the nested table reference from E is rewritten.
                result = new Binding(InvertJoinKind(binding.r()), Rewrite(binding.E()), condition, binding.P(), binding.D());
            }
            return result;
        }

        /// <summary>
        /// Inverts left and right table references
        /// </summary>
        protected override MappingSpec Rewrite(MappingSpec table)
        {
            // Matching is by reference. A new reference is built through MappingSpec.CX from the
            // other table with the rewritten q() value, and the field is repointed at it so later
            // comparisons match the new object.
            if (table == this.left)
            {
                MappingSpec r = new MappingSpec.CX(this.right).P(Rewrite(table.q())).v();
                this.left = r;
                return r;
            }
            else if (table == this.right)
            {
                MappingSpec m = new MappingSpec.CX(this.left).P(Rewrite(table.q())).v();
                this.right = m;
                return m;
            }
            return table;
        }
    }
}
