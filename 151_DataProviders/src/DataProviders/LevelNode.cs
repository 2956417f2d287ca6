/*
 * A relation node that carries an integer level; cloning copies the level, deep-clones each child
 * in order and then copies the base state.
 */
namespace DataProviders {
    internal class LevelNode : RelationNode {
        private int level;
        public LevelNode(int depth) {
            this.level = depth;
        }
        public override object Clone() {
            LevelNode copy = new LevelNode(this.level);
            QueryNode child;
            object result;
            // The new int GetChildren below hides the list accessor, so base. is needed to reach
            // the children.
            using (TextEnumerator<QueryNode> enumerator = base.GetChildren().GetItemEnumerator()) {
                while (enumerator.MoveNext()) {
                    child = enumerator.Current;
                    copy.AddChild((QueryNode)child.Clone());
                }
            }
            copy.CopyFrom((CommandParameters)this);
            result = copy;
            return result;
        }
        public new int GetChildren() {
            int result = level;
            return result;
        }
    }
}
