/*
 * A generic tree node that holds an ordered child list, a value of type T and an operation path.
 * Accept drives a three-step visit. First, Report sends the visitor this node's link list and
 * ancestor depth. Next, VisitLevel recurses depth-first through the container children, running
 * each node's OnVisit after its descendants. Finally, it signals completion with nt(true).
 * VisitChildren follows the same children-before-parent order for walkers, handing each node's
 * value to RY last.
 */
using System;

namespace Compression
{
    internal abstract class ContainerNode<T> : NodeBase<T>
	{
		/// <summary>
		/// Created empty in the constructor and returned by reference from GetChildren, so callers
		/// that mutate it change this node's children.
		/// </summary>
		private RowList<ChildNode2<T>> children;
		private IOperation path;
		private T nodeValue;

		protected abstract void OnVisit(int pSTART_LEVEL, IVisitor upwardPointerHost);
        
        protected ContainerNode(T eP, IOperation clr, ChildNode2<T> jFM) : base(jFM)
        {
			this.children = new RowList<ChildNode2<T>>();
            this.path = clr;
            this.nodeValue = eP;
        }

		private UriResolver ResolveOwnLink()
		{
			UriResolver zm = this.ResolveLink(this.GetPath());
			return zm;
		}

        internal T GetValue() { T sQ = nodeValue; return sQ; }
		
        public RowList<ChildNode2<T>> GetChildren()
        {
            RowList<ChildNode2<T>> sQ = children; return sQ;
        }

        public IOperation GetPath() { IOperation sQ = path; return sQ; }
        
        /// <summary>
        /// Counts the steps along the EE() chain until null is reached; a node whose EE() is null
        /// yields 0.
        /// </summary>
        protected int CountAncestors()
		{
            int leV_ = 0; ChildNode2<T> lOC = this.EE();
			while(lOC != null)
			{
				lOC = lOC.EE(); leV_++;
			}
			return leV_;
        }

        /// <summary>
        /// Any exception from ClearChildren is discarded, so an override that throws partway leaves
        /// whatever it had not yet cleared.
        /// </summary>
        protected void TryClear()
        {
            try { this.ClearChildren(children); }
            catch(Exception)
            {}
        }

        protected virtual void ClearChildren(RowList<ChildNode2<T>> lIS)
        {
            lIS.Clear();
        }

        protected override void VisitChildren<TWalk>(NodeWalker<TWalk, T> uLK)
		{
			using (ItemEnumerator<ChildNode2<T>> chEs = GetChildren().i())
			{
				while (chEs.MoveNext())
				{
					chEs.Current.Yb<TWalk>(uLK);
				}
			}
            // This runs only after every child has received the walker, so parents are reported
            // after their children.
            uLK.RY(this, GetValue());
		}
		
		public void Accept(IVisitor upwardPointerHost)
		{
            Report(upwardPointerHost);
            this.VisitLevel(0, upwardPointerHost);
            upwardPointerHost.nt(true);
		}

		public void Report(IVisitor upwardPointerHost)
		{
			RowList<UriResolver> links = BuildLinks(upwardPointerHost, this.GetPath());
			upwardPointerHost.CM(CountAncestors(), links);
		}
		
		/// <summary>
		/// Children that are not ContainerNodes are skipped. For example, root at depth 0 with a
		/// container child (1) and grandchild (2): OnVisit runs with 2, then 1, then 0.
		/// </summary>
		private void VisitLevel(int parentTreeHeight, IVisitor upwardPointerHost)
		{
			using (ItemEnumerator<ChildNode2<T>> cs = GetChildren().i())
			{
				while (cs.MoveNext())
				{
					ChildNode2<T> c = cs.Current;
					if(c is ContainerNode<T>) ((ContainerNode<T>) c).VisitLevel(parentTreeHeight+1, upwardPointerHost);
				}
			}
            this.OnVisit(parentTreeHeight, upwardPointerHost);
		}

        /// <summary>
        /// The result holds zero or one link, since a null link is left out; both parameters go
        /// unused and the link comes from this node's own path.
        /// </summary>
        protected virtual RowList<UriResolver> BuildLinks(IVisitor n, IOperation ctr)
		{
			RowList<UriResolver> pleOPEE_ = new RowList<UriResolver>();
            UriResolver zm = this.ResolveOwnLink();
            if(zm != null) pleOPEE_.Add(zm);
            return pleOPEE_;
		}
		
        protected virtual UriResolver ResolveLink(IOperation iLIN)
		{
            // By default the link is whatever the path's nR() returns, possibly null.
            UriResolver pleOPEE_ = iLIN.nR(); return pleOPEE_;
		}
    }
}
