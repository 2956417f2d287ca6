using System;
using System.Data.Common;
using EvdeFen.Sql;
namespace QueryRewriting {
	/// <summary>
	/// Wraps one inner node and passes calls through to it, letting subclasses change the first row
	/// and the following rows.
	/// </summary>
	abstract class DelegatingOperator:ValueExpression {
		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="d">Optional operation name.</param>
		/// <param name="e">Overal executable.</param>
		protected DelegatingOperator(String d,ITreeNode e):base(d,e) {
			}

		/// <summary>
		/// Initialization.
		/// </summary>
		/// <param name="d">Result set left.</param>
		/// <param name="e">Result set being modified.</param>
		public override void Swap(ILeafNode d,ILeafNode e) {
			inner = e;
			// The cached child list is cleared so GetChildren rebuilds it from the new inner node.
			this.children = null;
		}

		/// <summary>
		/// Retrieve the result set this rowset is built on.
		/// </summary>
		/// <returns>List of rowsets from which this one is built</returns>
		public override ResultList<ILeafNode> GetChildren() {
			if(this.children != null) {
				return this.children;
			}
			if(inner != null) {
				this.children = new ResultList<ILeafNode>();
				this.children.Add(inner);
			}
			// Returns null when no inner node is set.
			return this.children;
		}

		/// <summary>
		/// Delegates to the inner node.
		/// </summary>
		/// <returns>Inner node's answer.</returns>
		public override Boolean IsRoot() {
			// Throws if Swap has not set an inner node.
			Boolean d = inner.IsRoot();
			return d;
		}

		/// <summary>
		/// Stringify.
		/// </summary>
		/// <returns>Description.</returns>
		public override String GetCaption() {
			String d = inner.GetCaption();
			return d;
		}

		/// <summary>
		/// Assign processing environment.
		/// </summary>
		/// <param name="d">Processing environment, "passed" all along the SEL.</param>
		public override void Enter(IWriterCursor d) {
			inner.Enter(d);
		}

		/// <summary>
		/// Calculate first row result.
		/// </summary>
		/// <param name="d">Rows to append to.</param>
		/// <returns>Rows calculated.</returns>
		protected override IObjectHolder2 EvaluateCore(IItemList d) {
			IObjectHolder2 e = this.TransformFetchedRow(inner.FindItem(d));
			return e;
		}

		/// <summary>
		/// Calculate remaining result.
		/// </summary>
		/// <param name="d">Rowset of results.</param>
		/// <returns>Rows calculated.</returns>
		public override IObjectHolder2 FindOwner(IItemList d) {
			IObjectHolder2 e = this.TransformForwardRow(inner.FindOwner(d));
			return e;
		}

		/// <summary>
		/// Calculate column value at position.
		/// </summary>
		/// <param name="d">Current inner row data ordinal.</param>
		/// <param name="e">Column ordinal.</param>
		/// <returns>Column definition.</returns>
		protected override ColumnInfo3 BuildColumnInfo(Int32 d,Int32 e) {
			// Without an inner node, the column info is built locally.
			ColumnInfo3 f = inner == null?BuildInfo(d):inner.GetRange(d,e);
			return f;
		}
		#endregion

		#region Local support
		/// <summary>
		/// Inner executor.
		/// </summary>
		/// <returns>Executor object or null.</returns>
		protected ITreeNode GetInner() {
			return inner;
			}

		/// <summary>
		/// Change the 1st row on the fly.
		/// </summary>
		/// <param name="d">Original 1st row.</param>
		/// <returns>Modified 1st row.</returns>
		protected abstract IObjectHolder2 TransformFetchedRow(IObjectHolder2 d);

		/// <summary>
		/// Change the remaining rows on the fly.
		/// </summary>
		/// <param name="d">Original remaining rows.</param>
		/// <returns>Modified remaining rows.</returns>
		protected abstract IObjectHolder2 TransformForwardRow(IObjectHolder2 d);
		#endregion

		#region Data members
		// Inner executor.
		private ILeafNode inner=null;

		// List of granting rowsets.
		private ResultList<ILeafNode> children=null;
		#endregion
	}
}
