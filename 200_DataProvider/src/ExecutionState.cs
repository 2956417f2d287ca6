/*
 * Keeps a title, a ConnectionHelper.rD mode, a ConnectionSettings5 binding and a string list
 * behind get/set pairs. The fields are public too, so the accessors and direct field access read
 * and write the same storage.
 */
namespace DataProvider {
    internal class ExecutionState: Zp {
        public string GetTitle()
        {
            return this.Title;
        }

        public ConnectionHelper.rD GetMode()
        {
            return this.Mode;
        }

        public ConnectionSettings5 GetBinding()
        {
            return this.Binding;
        }

        public RecordList2<string> GetValues()
        {
            return this.Values;
        }

        public void SetTitle(string Title)
        {
            this.Title = Title;
        }

        public void SetMode(ConnectionHelper.rD Mode)
        {
            this.Mode = Mode;
        }

        public void SetBinding(ConnectionSettings5 Binding)
        {
            this.Binding = Binding;
        }

        public void SetValues(RecordList2<string> Values)
        {
            this.Values = Values;
        }

        public string Title = "";
        public ConnectionHelper.rD Mode = ConnectionHelper.rD.Default;
        /// <summary>
        /// Binding and Values start as null until they are set, so callers of GetBinding and
        /// GetValues must handle null; Title starts as an empty string instead.
        /// </summary>
        public ConnectionSettings5 Binding = null;
        public RecordList2<string> Values = null;
    }
}
