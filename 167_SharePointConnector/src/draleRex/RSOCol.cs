/*
 * RwC is a list of units with a flag that can only be cleared. Rwi is the base of a builder tree:
 * each node keeps its children, column types and owner. sQ visits all children before handing the
 * node itself and its owner to the visitor. w first records the node's scopes under its depth,
 * then assigns columns depth-first with children before parents, and finally marks the collected
 * data with sI(true).
 */
using System;
using draleRex;

namespace draleRex {
   internal class RwC : RQE<RQU> {
      private bool nonConsecutive;

      public RwC(bool flag) {
         nonConsecutive = flag;
      }

      public bool F() {
         bool result = nonConsecutive;
         return result;
      }

      public void l() {
         nonConsecutive = false;
      }
   }

   internal abstract class Rwi<TOwner> : RJR<TOwner> {
      private RQE<Rhz<TOwner>> children;
      private oV columns;

      private TOwner owner;

      protected abstract void Lx(int depth, RQx collected);

      protected Rwi(TOwner ownerObject, oV columnTypes, Rhz<TOwner> parent) : base(parent) {
         children = new RQE<Rhz<TOwner>>();
         columns = columnTypes;
         owner = ownerObject;
      }

      private tS GetScope() {
         tS scope = this.nD(m());
         return scope;
      }

      protected TOwner J() {
         TOwner result = owner;
         return (result);
      }

      public RQE<Rhz<TOwner>> r() {
         RQE<Rhz<TOwner>> result = children;
         return (result);
      }

      public oV m() {
         oV result = columns;
         return (result);
      }

      protected int X() {
         // Depth counts ancestors through cc(): a root is 0, and a node with a parent and a
         // grandparent is 2.
         int depth = 0; Rhz<TOwner> node = this.cc();
         while (node != null) {
            node = node.cc();
            depth++;
         }
         int result = depth; return result;
      }

      protected void A() {
         try {
            // Any exception while clearing the children is swallowed.
            this.nG(children);
         }
         catch (System.Exception) {
         }
      }

      protected virtual void nG(RQE<Rhz<TOwner>> list) {
         list.Clear();
      }

      protected override void sQ<TTarget>(REF<TTarget, TOwner> visitor) {
         Rot<Rhz<TOwner>> iterator = this.r().q();
         try {
            while (iterator.MoveNext()) {
               Rhz<TOwner> child = iterator.get_Current();
               child.sP<TTarget>(visitor);
            }
         }
         finally {
            if (iterator != null) {
               ((System.IDisposable)iterator).Dispose();
            }
         }
         visitor.LG(this, this.J());
      }

      public void w(RQx collected) {
         // Scopes must be recorded before columns are assigned, and sI(true) only afterwards.
         this.m(collected);
         this.AssignColumns(0, collected);
         collected.sI(true);
      }

      // collects scope information of all nodes from the current one down
      public void m(RQx collected) {
         RQE<tS> scopes = this.LD(collected, m());
         // The scopes are stored under this node's depth in the tree, X(), not the depth used by
         // AssignColumns.
         collected.LW(X(), scopes);
      }

      private void AssignColumns(int depth, RQx collected) {
         Rot<Rhz<TOwner>> iterator = r().q();
         try {
            while (iterator.MoveNext()) {
               Rhz<TOwner> child = iterator.get_Current();
               bool isBuilder = child is Rwi<TOwner>;
               if (isBuilder) {
                  ((Rwi<TOwner>)child).AssignColumns(depth + 1, collected);
               }
            }
         }
         finally {
            if (iterator != null) {
               ((System.IDisposable)iterator).Dispose();
            }
         }
         // The depth passed to Lx counts from the node where w started (0), so it can differ from
         // X().
         this.Lx(depth, collected);
      }

      protected virtual RQE<tS> LD(RQx collected, oV columnTypes) {
         RQE<tS> scopes = new RQE<tS>();
         // By default a node contributes at most one scope, the IG() of its column types, and none
         // when that is null.
         tS scope = this.GetScope();
         if (scope != null) {
            scopes.Add(scope);
         }
         RQE<tS> result = scopes;
         return result;
      }

      protected virtual tS nD(oV columnTypes) {
         tS scope = columnTypes.IG();
         return scope;
      }
   }
}
