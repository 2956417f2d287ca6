/*
 * Extends the merge cursor so rows can be held back and replayed. NextRow first asks TakeNext for
 * a queued or template row, and only pulls a new row from the join operator when that gives null.
 * IsPending passes the row NextRow last returned to TrackRow. TrackRow queues the row on a match;
 * on a miss it resets or reloads the queue, depending on the side. OnRowEmitted turns replay back
 * on whenever rows are queued. The queue, its count snapshot, the replay flag and the template are
 * shared across these calls, so NextRow must come before IsPending for the same row.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{

    class BufferedCursor : MergeCursor 
    {

        private Queue<IRowList2> pending = new Queue<IRowList2>();
        private bool replaying = false;
        private IRowList2 template = null;
        private IRowList2 currentRow;
        private Int32 pendingCount = 0;
        private bool firstIteration = true;

        internal BufferedCursor(IJoinOperator a) : base(a) { }

        /// <summary>
        /// Queued rows are replayed only while the replay flag is set and the snapshot count is
        /// positive. Otherwise the template is handed out once and then cleared, so null means
        /// neither source has a row.
        /// </summary>
        private IRowList2 TakeNext()
        {
            IRowList2 row;
            if( this.pendingCount > 0 && this.replaying )
            {
                row = this.pending.Dequeue();
                this.pendingCount--;
            }
            else
            {
                row = this.template;
                this.template = null;
            }
            return row;
        }
        private bool TrackRow(IRowList2 row, bool leftSide)
        {
            bool result;
            if( this.IsMatched() ) // successful match
            {
                this.pending.Enqueue(row);
                // On a match the row is buffered, and the result is true only for inner joins.
                result = (base.GetStatus() == JoinKind.Inner);
            }
            else if( leftSide )
            {
                // A left-side miss drops every buffered match and stops replay. An existing
                // template is kept, so the first unmatched left row stays the template.
                this.pending.Clear();
                this.replaying = false;
                if( this.template == null )
                {
                    this.template = row;
                }
                this.pendingCount = this.pending.Count;
                // A miss returns the negation of the side: false here, true on the right-side
                // branch below.
                result = !leftSide;
            }
            else
            {
                // A right-side miss replaces the template and starts replaying the matches queued
                // so far, counting from the current queue size.
                this.template = row; // use this value as template
                this.replaying = true;
                this.pendingCount = this.pending.Count;
                result = !leftSide;
            }
            return result;
        }

        public override bool CanEmitEarly() {
            // Rows are buffered, so they are never emitted early.
            return false;
        }
        public override bool ConsumeFlag() {
            bool first = this.firstIteration;
            this.firstIteration = false;
            return first;
        }                // only the first call reports true
        public override IRowList2 NextRow(IRowList2 a) {
            IRowList2 row = this.TakeNext();
            if( row == null )
            {
                row = base.NextRow(a);
            }
            this.currentRow = row;
            return row;
        }
        public override bool IsPending(bool leftSide) {
            bool result = TrackRow(this.currentRow, leftSide);
            return result;
        }
        public override void OnRowEmitted(IRowList2 a, ValueList<IRowList2> results)
        {
            // The snapshot limits how many rows TakeNext replays, and replay restarts only if
            // something is queued.
            this.pendingCount = this.pending.Count;
            this.replaying = this.pendingCount > 0;
        }

    } // class BufferedCursor

}
