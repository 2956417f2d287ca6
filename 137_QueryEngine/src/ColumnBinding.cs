/*
 * A mutable holder that pairs a column name with a target name, a comparison operator, column type
 * information and optional table information. It is filled either through the four-argument
 * constructor or field by field through the setters.
 */
namespace QueryEngine {
    internal class ColumnBinding {
        private IColumnInfo dataType;
        private string name;
        private string targetName;
        private TableInfo metadata;
        private CompareOp filterOperator;
        /// <summary>
        /// Leaves every field null and filterOperator at its default, so callers must set at least
        /// the name and data type before reading them.
        /// </summary>
        public ColumnBinding() {
        }
        public ColumnBinding(string name, string targetName, CompareOp filterOperator, IColumnInfo dataType) {
            this.name = name;
            this.filterOperator = filterOperator;
            this.targetName = targetName;
            this.dataType = dataType;
        }
        public IColumnInfo GetDataType() {
            return dataType;
        }
        public void SetDataType(IColumnInfo value) {
            dataType = value;
        }
        public string GetName() {
            return name;
        }
        public void SetName(string value) {
            name = value;
        }
        public void SetFilterOperator(CompareOp value) {
            filterOperator = value;
        }
        public string GetTargetName() {
            return targetName;
        }
        public void SetTargetName(string value) {
            targetName = value;
        }
        /// <summary>
        /// Neither constructor sets metadata; only SetMetadata assigns it.
        /// </summary>
        public TableInfo GetMetadata() {
            return metadata;
        }
        public void SetMetadata(TableInfo value) {
            metadata = value;
        }
    }
}
