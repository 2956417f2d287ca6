/*
 * Attaches a column binding to each visited named expression, pairing the expressions in order
 * with the field specs given to the constructor; the other visit methods do nothing, so only
 * ValidateColumn moves through the specs.
 */
using System.Data.Common;

namespace QueryEngine {
  // Builds output column bindings for the visited expressions, one per field spec.
  internal sealed class ParameterDescriptorBuilder : IVisitor {
    private ConnectionBase conn;
    private FieldSpec[] v;
    /// <summary>
    /// Index of the next field spec; each ValidateColumn call reads v[pos] and then advances, so
    /// expressions must arrive in spec order, and a call past the end of the array throws.
    /// </summary>
    private int pos;
    private ValueConverter map;

    public ParameterDescriptorBuilder(ConnectionBase conn, FieldSpec[] v) {
      this.conn = conn;
      this.v = v;
      this.pos = 0;
      this.map = conn.GetFormatOptions();
    }

    public void OnMetadataVisit(DataSource node) {}
    public void ValidateColumn(NamedExpression node) {
      int[] precScale = SchemaHelper2.GetColumnSizes(v[pos].Scale, "0", "0");
      ColumnBinding columnNode = new ColumnBinding(
          new ColumnInfo(-1, "", "", "", "",
              v[pos].Name, v[pos].Scale,
              precScale[0], precScale[1],
              precScale[2], SchemaHelper2.GetSqlTypeName(v[pos].Scale, ""),
              false, false,
              false, true,
              true, false, false,
              null, null,
              null));
      // The binding is attached before its flags are set; they start hidden and non-key, and each
      // later step may override them.
      node.SetBinding(columnNode);
      columnNode.isVisible = false;
      columnNode.isKey = false;
      columnNode.columnName = v[pos].Name;
      if (node is ColumnExpression) {
        columnNode.defaultValue = ((ColumnExpression)node).Evaluate();
        columnNode.isVisible = (v[pos].Mapper == null);
      }
      if (node is FunctionCall2) {
        columnNode.column = FunctionCall.Create(conn, map, null, (FunctionCall2)node, null,
                                                null, "Disable");
        columnNode.isKey = true;
      }
      // Checked last, so a mapper replaces any column built from a function call and makes the
      // binding a key.
      if (v[pos].Mapper != null) {
        columnNode.column = v[pos].Mapper;
        columnNode.isKey = true;
      }
      pos++;
    }
    public void OnProcedureVisit(Condition node) {}
    public void OnTableVisit(TableReference2 node) {}
  }
  // End class ParameterDescriptorBuilder
}
