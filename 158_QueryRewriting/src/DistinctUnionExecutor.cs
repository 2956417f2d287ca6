/*
 * Builds on the union executor to return only rows of the top query, filtered by whether they also
 * appear in the bottom query. On the first fetch, every row the base produces is drained: top rows
 * go into leftRows, and once the base switches to the bottom query through OnEnterRecursion,
 * bottom rows go into rightRows. Later fetches hand out leftRows in order, keeping those that
 * IsSeenRow accepts. The base class keeps those that also appear in the bottom, and
 * NewRowsUnionExecutor keeps those that do not.
 */
using System;

namespace QueryRewriting {
    internal class DistinctUnionExecutor : UnionQueryExecutor {
        private RowSet currentSet = null;
        private RowSet leftRows;
        private RowSet rightRows;
        private bool loaded = false;

        internal DistinctUnionExecutor(InnerModel parent, IConnectionFactory factory, BinaryOperatorNode union, JoinKind kind, CancellationFlag cancellation, bool flag, IExecutionContext context) : base(parent, factory, union, kind, cancellation, flag, context) {
            leftRows = new RowSet(context);
            rightRows = new RowSet(context);
            currentSet = leftRows;
            loaded = false;
        }

        /// <summary>
        /// Decides which buffered top rows are returned. The subclass inverts this test.
        /// </summary>
        protected virtual bool IsSeenRow(IRowList2 row) {
            bool result = rightRows.Contains(row);
            return result;
        }

        /// <summary>
        /// The base calls this before each bottom row, so from here on fetched rows are stored as
        /// bottom rows.
        /// </summary>
        protected override void OnEnterRecursion() {
            currentSet = rightRows;
        }

        protected override void DisposeState(DataReaderWrapper reader) {
            base.DisposeState(reader);
            leftRows.Clear();
            rightRows.Clear();
            currentSet = leftRows;
            loaded = false;
        }

        protected override IRowList2 FetchRow(DataReaderWrapper reader, IRowList2 row) {
            // Only the first call reads from the base. loaded stays true until DisposeState resets
            // it for the next execution.
            if (!this.loaded) {
                IRowList2 fetched = base.FetchRow(reader, row);
                while (fetched != null) {
                    // A bottom row is stored only when the top rows already contain it, so
                    // rightRows never holds rows that could not match.
                    if ((object)currentSet != (object)rightRows || leftRows.ContainsRow(fetched)) {
                        currentSet.AddRow(fetched);
                    }
                    fetched = base.FetchRow(reader, row);
                }
                this.loaded = true;
            }
            // Rows that fail the test are discarded as they are taken, so each top row is looked
            // at only once.
            while (leftRows.Count > 0) {
                IRowList2 candidate = leftRows.TakeFirst();
                if (this.IsSeenRow(candidate)) {
                    return candidate;
                }
            }
            return null;
        }
    }

    internal sealed class NewRowsUnionExecutor : DistinctUnionExecutor {
        internal NewRowsUnionExecutor(InnerModel parent, IConnectionFactory factory, BinaryOperatorNode union, JoinKind kind, CancellationFlag cancellation, bool flag, IExecutionContext context) : base(parent, factory, union, kind, cancellation, flag, context) {
        }

        /// <summary>
        /// Returns exactly the top rows that the base class would reject, those absent from the
        /// bottom set.
        /// </summary>
        protected override bool IsSeenRow(IRowList2 row) {
            bool result = !base.IsSeenRow(row);
            return result;
        }
    }
}
