/*
 * Holds a label, a DataTypeConverter.ra mode, a column descriptor and a list of names as public
 * fields, with plain getters and setters for IColumnSet. Defaults are an empty label, ra.Default
 * and null for the other two.
 */
namespace QueryRewriting {
    /// <summary>
    /// Setters store the given references directly, and the public fields can be written without
    /// them; nothing is validated.
    /// </summary>
    internal class ProviderSettings : IColumnSet {
        public string Label = "";
        public DataTypeConverter.ra Mode = DataTypeConverter.ra.Default;
        public ColumnDescriptor Columns = null;
        public ValueList<string> Names = null;

        public string GetLabel() {
            string label = this.Label;
            return label;
        }

        public DataTypeConverter.ra GetMode() {
            DataTypeConverter.ra mode = Mode;
            return mode;
        }

        public ColumnDescriptor GetColumns() {
            ColumnDescriptor columns = Columns;
            return columns;
        }

        public ValueList<string> GetNames() {
            ValueList<string> names = Names;
            return names;
        }

        public void SetLabel(string label) {
            this.Label = label;
        }

        public void SetMode(DataTypeConverter.ra mode) {
            Mode = mode;
        }

        public void SetColumns(ColumnDescriptor columns) {
            Columns = columns;
        }

        public void SetNames(ValueList<string> names) {
            Names = names;
        }
    }
}
