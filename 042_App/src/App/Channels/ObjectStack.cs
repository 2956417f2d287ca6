/*
 * Stacks objects in an EntryList, treating the entry at index Size() - 1 as the top. Pop and Peek
 * check IsEmpty first and throw SecureChannelException 3501 on an empty stack.
 */
namespace App.Channels {
    internal sealed class ObjectStack {
        private EntryList entries = new EntryList();

        public ObjectStack() {
        }

        public void Push(object item) {
            this.entries.Add(item);
        }

        public object Pop() {
            if (this.IsEmpty() == false) {
                object top = this.entries.D(this.Size() - 1);
                this.entries.j(this.Size() - 1);
                object result = top;
                return result;
            }
            throw new SecureChannelException(3501, "Stack is empty.");
        }

        public object Peek() {
            if (this.IsEmpty() == false) {
                object result = this.entries.D(this.Size() - 1);
                return result;
            }
            throw new SecureChannelException(3501, "Stack is empty.");
        }

        public int Size() {
            return this.entries.c();
        }

        public bool IsEmpty() {
            return this.Size() == 0;
        }

        public void Clear() {
            this.entries.Clear();
        }

        /// <summary>
        /// Depth counts down from the top. With Size() 5, depth 0 reads index 4 and depth 4 reads
        /// index 0. Unlike Peek, this method has no empty check.
        /// </summary>
        public object PeekAt(int depth) {
            return this.entries.D(this.Size() - depth - 1);
        }
    }
}
