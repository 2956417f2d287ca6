/*
 * Represents an IN predicate over target nodes that always reports itself single-valued.
 * SelectMatches gathers the links of child tree nodes that belong to one table, and CreateOutput
 * builds a multi-column tuple once more than one item is present, using marks prepared by
 * InitializeMarks.
 */
using DataProviderSettings;
namespace DataProviderSettings {
    /// <summary>File: DataProviderSettings.InPredicate.cs.</summary>
    internal sealed class InPredicate : PredicateNode {
        private int[] marks;
        public InPredicate(IParentNode parent) : base ("IN(targets)", parent, true)

        {
        }


        public EntityLink[] SelectMatches(ClientInfo target)

        {

            int index = 0;
            EntityLink[] links = new EntityLink[GetItemCount()];
            // Any child that is not a tree node of the target table makes the method return null
            // at once, discarding links already found.
            foreach (ILeaf child in GetItems())

                if ((child is ITreeNode) && StringUtil2.AreEqual(((ITreeNode)child).GetTable().GetName(), target.GetName()))

                    links[index++] = ((ITreeNode)child).GetLink();


                else
                    return null;
            return links;
        }


        public override bool IsSingleValued()

        {

            return true;
        }


        public override bool IsInTree()

        {

            IParentNode node = this;
            // Climbs to the root; a node with no parent is itself the root and reports false,
            // otherwise the root decides.
            for (; node.GetParent() != null; node = node.GetParent());
            return node != this && node.IsInTree();
        }


        public override bool HasInvalidChild()

        {

            foreach (INode node in GetOperands().GetItems())

                if (node.HasInvalidChild())

                    return true;
            return false;
        }


        public override INodeSetBase CreateOutput(bool flag)

        {

            // Relies on InitializeMarks having run after the items were added, so that marks has
            // one entry per item.
            INodeSetBase output = GetItemCount() > 1 ? new NodeTuple(marks) : base.CreateOutput(flag);
            return output;
        }


        public void InitializeMarks()

        {

            marks = new int[GetItemCount()];
            int i = 0;
            for (; i < GetItemCount(); i++) marks[i] = 1;
        }
    }
}
