namespace Archiving {
    /// <summary>
    /// Node that holds a fixed integer value.
    /// </summary>
    internal sealed class IntValueNode : FilterWrapper {
        
        private int value = 0;
        
        /// <summary>
        /// The value is fixed once set here; nothing in this class changes it afterwards.
        /// </summary>
        public IntValueNode(int value) {
            this.value = value;
        }
        
        /// <summary>
        /// Gets the value held by this node.
        /// </summary>
        public override int GetValue() {
            int result = this.value;
            return result;
        }
    }
}
