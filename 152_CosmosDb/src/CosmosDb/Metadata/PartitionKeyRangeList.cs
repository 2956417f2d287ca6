/*
 * A DocumentSource that also carries a list of PartitionKeyRange nodes. It can be built from an
 * RJs node, in which case that node's values go to the base together with a reference list such as
 * the one CollectRanges produces. Clone copies the base state and the range list into a fresh
 * instance.
 */
namespace CosmosDb.Metadata {
	
	internal class PartitionKeyRangeList : DocumentSource {
		private RBH<PartitionKeyRange> ranges = new RBH<PartitionKeyRange>();
		
		public PartitionKeyRangeList(RJs _table, RBH<PartitionKeyRef> _pathparts) : base (_table.Cb(), _table.Ct(), _table.Ct(), _table.aK(), _table.ar(), _table.ae(), _pathparts, ((QueryContext)_table).g(), _table.aw(), _table.Y(), _table.u(), _table.s(), new SelectStatementParser()) {
		}
		public PartitionKeyRangeList(SelectStatementParser _context) : base (_context) {
		}
		/// <summary>
		/// A DocumentSource input contributes the result of its i(); any other node contributes its
		/// single CM() reference.
		/// </summary>
		public static RBH<PartitionKeyRef> CollectRanges (RJs _tableNode) {
			RBH<PartitionKeyRef> _collectionReference = new RBH<PartitionKeyRef>();
			if (_tableNode is DocumentSource) {
				_collectionReference.s(((DocumentSource)_tableNode).i ());
			} else {
				_collectionReference.Add (_tableNode.CM ());
			}
			return _collectionReference;
		}
		
        public RBH<PartitionKeyRange> GetRanges() {
			RBH<PartitionKeyRange> _referenceList = ranges;
			return _referenceList;
		}
		public void SetRanges(RBH<PartitionKeyRange> _referenceList) {
			ranges = _referenceList;
		}
		public override object Clone () {
			object _clonedNode = new PartitionKeyRangeList (new SelectStatementParser());
			((PartitionKeyRangeList)_clonedNode).CopyFrom (this);
			return _clonedNode;
		}
		/// <summary>
		/// The cast makes an argument that is not a PartitionKeyRangeList throw
		/// InvalidCastException, but only after JC has already run on the base. A null range list
		/// stays null in the copy.
		/// </summary>
		protected internal void CopyFrom(QueryContext _orginalNode) {
			base.JC (_orginalNode);
			PartitionKeyRangeList _srcNode = (PartitionKeyRangeList)_orginalNode;
			ranges = (_srcNode.ranges == null) ? null : (RBH<PartitionKeyRange>) _srcNode.ranges.CF();
		}
	}
	
}
