/*
 * Immutable pairing of a SourceTable with its ConditionOperand owner, both set once in the
 * constructor and exposed through getters.
 */
namespace BigQueryConnector {
  public sealed class TableRef {
    private readonly SourceTable table;
    private readonly ConditionOperand owner;

    public TableRef(
        SourceTable table,
        ConditionOperand owner) {
      this.table = table;
      this.owner = owner;
    }

    public SourceTable GetTable() {
      return table;
    }

    public ConditionOperand GetOwner() {
      return owner;
    }

  }
}
