/*
 * A relation node with no state of its own; Clone builds an empty ListNode, adds a clone of each
 * child in order, then copies the base state with CopyFrom.
 */
namespace DataProviders {
    internal class ListNode : RelationNode {
        public override object Clone() {
            ListNode copy = new ListNode();
            QueryNode child;
            object result;
            using (TextEnumerator<QueryNode> enumerator = GetChildren().GetItemEnumerator()) {
                while (enumerator.MoveNext()) {
                    child = enumerator.Current;
                    copy.AddChild((QueryNode)child.Clone());
                }
            }
            copy.CopyFrom((CommandParameters)this);
            result = copy;
            return result;
        }
        public ListNode() {
        }
    }
}
