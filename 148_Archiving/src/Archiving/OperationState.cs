/*
 * Holds a label, an operation mode, an owning column definition and a list of string values in
 * public fields with plain getters and setters; the defaults are an empty label,
 * OperationMode.Default, and null owner and values.
 */
using System.Data.SqlTypes;


namespace Archiving {
  class OperationState : StateBase {
    public string GetLabel() { string R = Label; return R; }
    public ConnectionFactory3.OperationMode GetMode() { ConnectionFactory3.OperationMode R = Mode; return R; }
    public ColumnDefinition GetOwner() { ColumnDefinition R = Owner; return R; }
    public ItemList2<string> GetValues() { ItemList2<string> R = Values; return R; }

    public void SetLabel(string i) { Label = i; }
    public void SetMode(ConnectionFactory3.OperationMode i) { Mode = i; }
    public void SetOwner(ColumnDefinition i) { Owner = i; }
    public void SetValues(ItemList2<string> i) { Values = i; }

    public string Label = "";
    public ConnectionFactory3.OperationMode Mode = ConnectionFactory3.OperationMode.Default;
    public ColumnDefinition Owner = null;
    public ItemList2<string> Values = null;
  }
}
