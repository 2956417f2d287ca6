/*
 * A join step that queues matched rows so they can be handed out again. NextRow prefers queued
 * rows while replaying, then one held row, and asks the context for a new row only when both are
 * exhausted. ShouldEmit queues the current row when the last Advance matched. On a miss with a
 * true it drops the queue, stops replaying and holds the row; with a false it holds the row and
 * starts replaying. CanContinue is true only on its first call.
 */
using System.Collections.Generic;

namespace Archiving {
    internal class QueuedJoinStep : JoinStepBase {
		private Queue<IRow> queue = new Queue<IRow>();
		private bool replaying;
		private int pendingCount;
		private IRow current = null;
		private IRow held = null;
		private bool first = true;
		
		internal QueuedJoinStep(JoinContext a) : base(a) {
		}
		
		private IRow TakeNext() {
            IRow a;
			if (pendingCount > 0 && replaying) {
                a = queue.Dequeue();
                pendingCount--;
            } else {
                a = held;
                held = null;
            }
            return a;
        }
		
		private bool BufferRow(IRow a, bool c, bool d) {
			if (c) {
                queue.Enqueue(a);
                return false;
            } else {
                if (d) {
                    queue.Clear();
                    replaying = false;
                    // An already held row is kept, so the earliest unmatched row wins.
                    if (held == null) held = a;
                } else {
                    held = a;
                    replaying = true;
                }
                // Replay is capped at the rows queued at this moment.
                pendingCount = queue.Count;
                return !d;
            }
        }
		
		public override bool AllowsEmpty() {
			return false;
		}
		
        public override bool CanContinue() {
			bool a = first;
			first = false;
			return a;
		}
		
        public override IRow NextRow(IRow a) {
            current = TakeNext();
            if (current == null) current = base.NextRow(a);
            return current;
        }

        public override bool ShouldEmit(bool a) {
            return BufferRow(current, HasMatch(), a);
        }

        public override void EmitPending(IRow a, ItemList2<IRow> c) {
            pendingCount = queue.Count;
            replaying = pendingCount > 0;
        }
    }
}
