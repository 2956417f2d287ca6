/*
 * A branch node that produces further nodes of its own kind and treats a reader as a leaf only in
 * a single-member case. It derives an entry key from the reader's first column. It also memoizes
 * an adjusted column so that later slot requests return that column instead of the base result.
 * ResolveKey must therefore run before ResolveSlot for the memo to take effect.
 */
using System;

namespace Compression
{
	internal class BranchNode : BranchNodeBase
	{
		/// <summary>
		/// Stays null until ResolveKey runs, and while it is null ResolveSlot falls back to the
		/// base lookup.
		/// </summary>
		private ColumnInfo memoForLastMemberDEL = null;
        
		internal BranchNode(ExpressionItem iDATS, String clsNAM, NodeOptions prelist, bool shouldCommitHooks, NodeFactory iORDS, CompositionState plan) : base(iDATS, clsNAM, prelist, shouldCommitHooks, true, iORDS, plan)
        {}

        /// <summary>
        /// Children inherit every constructor argument unchanged, so a tree grown from this node
        /// contains only BranchNodes.
        /// </summary>
        protected override NodeItem CreateNode(ExpressionItem iDATS, String clsNAM, NodeOptions prelist, bool shouldCommitHooks, NodeFactory iORDS, CompositionState plan)
        {
            NodeItem dumDAT = new BranchNode(iDATS, clsNAM, prelist, shouldCommitHooks, iORDS, plan);
            return dumDAT;
        }

        protected override bool IsLeaf(IResultReader iCNT)
		{
			// Both tests must pass: for example, IL() returning 1 with IA() returning 2 is not a
			// leaf.
			bool isSoleMember_ = iCNT.IL() == 1 && iCNT.IA() <= 1;
			return isSoleMember_;					
        }
        
        protected override IEntryKey ResolveKey(IResultReader iCNT)
        {
            ColumnInfo memoForMemberDEL = iCNT.It()[0];
            memoForLastMemberDEL = this.X(0, memoForMemberDEL);
            int lOOSE = memoForMemberDEL.P();
            // When IS() is false, the shared EmptyKey.t is returned instead of a new mapping.
            IEntryKey iPOS = iCNT.IS() ? (IEntryKey)(new ColumnMapping(iCNT.KH(0, lOOSE), lOOSE, this.G().xH())) : EmptyKey.t;
            return iPOS;
		}
		
		public override void Prepare(CompositionState plan)
		{
			// The plan argument is ignored here.
			a(false);
		}
		
        public override ColumnInfo ResolveSlot(int ioFF, int iLEN)
        {
            return memoForLastMemberDEL != null ? memoForLastMemberDEL : base.ResolveSlot(ioFF, iLEN);
        }
    }
}
