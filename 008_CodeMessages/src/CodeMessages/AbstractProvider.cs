/*
 * Abstract provider that passes its name and metadata to ComponentBase and offers no default
 * column.
 */
namespace CodeMessages {
    abstract class AbstractProvider : ComponentBase, IMetadata, IDisplayable {
        public AbstractProvider(string name, IMetadata metadata) : base(name, metadata) {
        }
        /// <summary>
        /// Always returns null as the default ColumnInfo.
        /// </summary>
        protected override ColumnInfo GetDefaultResult() {
            ColumnInfo result = null;
            return result;
        }
    }
}
