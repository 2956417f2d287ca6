/*
 * Default join step. Advance asks the shared JoinContext for the combined row of the two inputs
 * and passes it through FilterRow. It records whether a row survived, which subclasses read
 * through HasMatch, and appends a surviving row to the output list. The virtual hooks return
 * permissive defaults, and subclasses such as QueuedJoinStep override them.
 */
using System;

namespace Archiving {
    internal class JoinStepBase : JoinStepRoot {
		private JoinContext context = null;
		private bool matched = false;
		private IOperatorNode keyOwner = null;

		internal JoinStepBase(JoinContext a) {
			context = a;
        }

        protected IRow ComputeRow(IRow a, IRow c) {
            return context.RQ(a, c);
        }

        protected JoinMode GetJoinMode() {
            return context.Cx();
        }

        protected bool HasMatch() {
            return matched;
        }

		protected virtual IRow FilterRow(IRow a, IRow c, IRow d) {
            // With no key owner set, every computed row passes. With one set, the row survives
            // only when the owner's Co result equals Comparers.d; otherwise null rejects it.
            return keyOwner == null || keyOwner.Co(d).Equals(Comparers.d) ? d : null;
        }
		
		public void SetKeyOwner(IOperatorNode a) {
            keyOwner = a;
        }
		
		public virtual bool AllowsEmpty() {
			return true;
		}
		
        public virtual bool CanContinue() {
			return true;
		}

		public virtual IRow NextRow(IRow a) {
            return context.CY();
        }

		public bool Advance(IRow a, IRow c, ItemList2<IRow> d) {
			IRow row = FilterRow(a, c, ComputeRow(a, c));
			matched = row != null;
			if (matched) d.Add(row);
			return matched;
		}

		public virtual bool ShouldEmit(bool a) {
            return false;
        }
		
		public virtual void EmitPending(IRow a, ItemList2<IRow> c) {
        }
    }
}
