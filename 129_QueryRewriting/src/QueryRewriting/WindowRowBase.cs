/*
 * Base window value that also serves as a one-node frame. Each instance takes the next number from
 * a static counter as its constant value and carries a finished flag that subclasses can cascade.
 */
namespace QueryRewriting
{
    internal abstract class WindowRowBase : ConstantValue, IFrameNode, IWindowValue
    {
        private static int nextId = 0;
        private bool finished = false;
        public WindowRowBase() : base((object)nextId++, 11, false) { }
        public virtual IFrameNode GetNodeAt(int index)
        {
            IFrameNode node = index > 0 ? null : this;
            return node;
        }
        public virtual int GetDepth()
        {
            int depth = 1;
            return depth;
        }
        public bool IsFinished()
        {
            bool result = this.finished;
            return result;
        }
        public virtual void MarkFinished()
        {
            this.finished = true;
        }
    }
}
