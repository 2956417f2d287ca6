/*
 * Holds one WHERE-clause comparison as a column name, an operator and two values, filled by the
 * query translator for SAP filters.
 */
namespace SapConnector {
internal sealed class FilterCriterion {
    public string ColumnName = "";
    public string Operator = "";
    public string Value = "";
    public string SecondValue = "";
    public FilterCriterion() {}
    public FilterCriterion(string columnName, string op, string value, string secondValue) {
        ColumnName = columnName;
        Operator = op;
        Value = value;
        SecondValue = secondValue;
    }
}

}
