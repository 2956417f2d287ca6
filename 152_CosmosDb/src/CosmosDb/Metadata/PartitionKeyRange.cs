/*
 * An IdentifierNode that also stores min key, max key and partition key strings. The two
 * constructor strings become the min and max keys and are also handed to the base in the opposite
 * order. The partition key can be given at construction or set later, and Clone keeps it.
 */
namespace CosmosDb.Metadata {
	
    internal class PartitionKeyRange : IdentifierNode {
       	private string minKey;
		private string maxKey;
		private string partitionKey;
		
		public PartitionKeyRange(string _referenceJsonPath, string _referenceType) : base(_referenceType, _referenceJsonPath) {
			minKey = _referenceJsonPath;
			maxKey = _referenceType;
		}
		
		public PartitionKeyRange(string _referenceJsonPath, string _referenceType, string _referenceSchemaName) : base(_referenceType, _referenceJsonPath) {
			minKey = _referenceJsonPath;
			maxKey = _referenceType;
			partitionKey = _referenceSchemaName;
		}
		
		public string GetPartitionKey () {
			string _referenceDocumentIdPath = partitionKey;
			return _referenceDocumentIdPath;
		}
		
		public void SetPartitionKey (string _referenceDocumentIdPath) {
			partitionKey = _referenceDocumentIdPath;
		}
		public string GetMinKey () {
			string _queryAttributeName = minKey;
			return _queryAttributeName;
		}
		
		public string GetMaxKey () {
			string _attributeType = maxKey;
			return _attributeType;
		}
		
		/// <summary>
		/// The clone is built through the three-argument constructor from R() and E(), so the
		/// partition key carries over. Then Ja is called on the clone with this node.
		/// </summary>
		public override object Clone () {
			object _clonedNode = new PartitionKeyRange (R(), E(), partitionKey);
			((PartitionKeyRange)_clonedNode).Ja ((PartitionKeyRange)this);
			return _clonedNode;
		}
    }
	
}
