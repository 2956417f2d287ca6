using System;
using System.Data.Common;
using EvdeFen.Sql;
namespace QueryRewriting {
	/// <summary>
	/// DISTINCT over one column: a repeated value is replaced by the skipped-row marker. Only the
	/// first row path filters; rows from FindOwner pass through.
	/// </summary>
	class DistinctOperator:DelegatingOperator {
		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="d">Distinct column.</param>
		/// <param name="e">Executable object.</param>
		public DistinctOperator(AliasedColumn d,ITreeNode e):base("DISTINCT",e) {
			// A flagged inner node gets no value set, so no duplicate filtering is done.
			if(!(e is IFlaggedNode)) {
				seen = new System.Collections.Generic.HashSet<Object>();
			}
			PushValue(d);
			}
		#endregion

		#region Local support
		/// <summary>
		/// Represents a data row processor.
		/// </summary>
		sealed class DistinctRowCollection:NodeRow,ExpressionSet2,IItemList,System.Collections.Generic.IList<IObjectHolder2>,System.Collections.Generic.ICollection<IObjectHolder2>,System.Collections.Generic.IEnumerable<IObjectHolder2>,System.Collections.IEnumerable {
			public DistinctRowCollection(IWriterCursor d):base(d) {
		}

		public override object AsObject() {
			object d = this;
			return d;
			}}
		#endregion

		#region Local supplement
		/// <summary>
		/// Shared marker returned in place of a dropped row.
		/// </summary>
		static IObjectHolder2 skippedRow = Literal.Null;
		/// <summary>
		/// Whether the distinct applies to a star column.
		/// </summary>
		/// <returns><b>true</b> if yes, <b>false</b> negative.</returns>
		internal Boolean IsStarDistinct() {
			Boolean d = this.isStar;
			return d;
			}
		#endregion

		#region Data members
		// Values seen so far.
		private System.Collections.Generic.HashSet<Object> seen;

		// Row processor.
		private IWriterCursor cursor;

		// Result set is the wildcard one.
		private Boolean isStar;
		#endregion

		#region Shared support
		/// <summary>
		/// Initialization.
		/// </summary>
		/// <param name="d">Result set left.</param>
		/// <param name="e">Result set being modified.</param>
		public override void Swap(ILeafNode d,ILeafNode e) {
			// Worked out before delegating, and it picks the collect-all path in EvaluateCore.
			isStar = (e != null)&&((e is ColumnExpression2)&&(StringUtil.NamesEqual(((ColumnExpression2)e).GetNodeText(),"*")));
			base.Swap(d,e);
			}

		/// <summary>
		/// Assign processing environment.
		/// </summary>
		/// <param name="d">Processing environment, "passed" all along the SEL.</param>
		public override void Enter(IWriterCursor d) {
			base.Enter(d);
			this.cursor = d;
			}

		/// <summary>
		/// Pass the width on to the copy, if any.
		/// </summary>
		/// <param name="d">Width.</param>
		public override void SetWidth(Int32 d) {
			if(Copy() != null) {
				Copy().SetWidth(d);
			}
			}

		/// <summary>
		/// Change the 1st row on the fly.
		/// </summary>
		/// <param name="d">Original 1st row.</param>
		/// <returns>Modified 1st row.</returns>
		protected override IObjectHolder2 TransformFetchedRow(IObjectHolder2 d) {
			if(seen == null) {
				return d;
			}
			// Null and empty rows are always dropped, never recorded as seen values.
			if((d == null)||d.IsHeldObjectEmpty()) {
				return skippedRow;
			}
			IObjectHolder2 e = d;
			try {
				// If the conversion fails, the raw row is used as the key.
				e = NodeBase.c(d,d.GetHeldIndex(),d.GetHeldCount(),this.cursor);
			} catch(Exception) {
			}
			if(seen.Contains(e.GetHeldObject())) {
				return skippedRow;
			}
			// The original row is returned; the converted value only serves as the duplicate key.
			seen.Add(e.GetHeldObject());
			return d;
		}

		/// <summary>
		/// Builds all the result obtainable.
		/// </summary>
		/// <param name="d">Rowset to append rows to.</param>
		/// <returns>All rows calculated.</returns>
		protected override IObjectHolder2 EvaluateCore(IItemList d) {
			if(!isStar) {
				return base.EvaluateCore(d);
			}
			return CollectRows(d);
		}

		/// <summary>
		/// Collects the rowset into a single row collection.
		/// </summary>
		/// <param name="d">Previous result.</param>
		/// <returns>Residual result.</returns>
		private IObjectHolder2 CollectRows(IItemList d) {
			DistinctRowCollection e = new DistinctRowCollection(this.cursor);
			foreach(IObjectHolder2 f in d) {
				e.AddItem(f);
			}
			return e;
		}

		/// <summary>
		/// Passes the remaining rows through unchanged.
		/// </summary>
		/// <param name="d">Final result from the previous stage.</param>
		/// <returns>Published result.</returns>
		protected override IObjectHolder2 TransformForwardRow(IObjectHolder2 d) {
			IObjectHolder2 e = d;
			return e;
	}
		#endregion
	}
}
