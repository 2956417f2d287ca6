/*
 * Holds an IDatabase that SetContext stores and GetContext returns as is. Reports the type names
 * for tables and views, each as a new one-element array.
 */
namespace DataProvider {
    internal class SchemaMetadataProvider : IStringSource, IHolder {

        private IDatabase context;

        /// <summary>
        /// 设置 Metadata 对象.
        /// </summary>
        /// <param name="value">待设置的 Metadata 对象.</param>
        public void SetContext(IDatabase value) {
            context = value;
        }

        /// <summary>
        /// 获取 Metadata 对象.
        /// </summary>
        /// <returns>返回的 Metadata 对象.</returns>
        public IDatabase GetContext() {
            IDatabase result = context;
            return result;
        }
        /// <summary>
        /// Virtual so subclasses can report other types; each call builds a new array, so a caller
        /// that changes it does not affect later calls.
        /// </summary>
        public virtual string[] GetTableTypes() {
            string[] result;
            string[] types = new string[1];
            types[0] = "TABLE";
            result = types;
            return result;
        }
        public virtual string[] GetViewTypes() {
            string[] result;
            string[] types = new string[1];
            types[0] = "VIEW";
            result = types;
            return result;
        }
    }
}
