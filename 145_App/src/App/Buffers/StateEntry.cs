namespace App.Buffers {
    /// <summary>
    /// Pairs a parameter value with its kind.
    /// </summary>
    internal class StateEntry {
        public object Value;

        public XnH Kind;

        public StateEntry(object value, XnH kind) {
            this.Value = value;
            this.Kind = kind;
        }
    }
}
