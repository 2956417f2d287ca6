/*
 * Holds a table's project, dataset and table identifiers as a protobuf-style message with string
 * fields 1, 2 and 3. Each field defaults to "", and the empty string stands for "not set":
 * equality, hashing, writing, size counting and merging all skip empty values the same way.
 * Parsing fills fields by tag, and anything unrecognised is carried in unknownFields. WriteTo and
 * CalculateSize must agree field by field, so a new field has to be added to both, and also to
 * Equals, GetHashCode and both MergeFrom overloads.
 */
using System;

namespace BigQueryConnector {
  internal sealed class TableReference : IMessage<TableReference>, IHasDescriptor,global::System.IEquatable<TableReference>, IDeepCloneable<TableReference> {
    public TableReference() {
    }
    /// <summary>
    /// Strings are immutable, so copying the references gives an independent copy; only the unknown
    /// fields go through UnknownFieldSet.b.
    /// </summary>
    public TableReference(TableReference proto) : this() {
      projectId = proto.projectId;
      datasetId = proto.datasetId;
      tableId = proto.tableId;
      unknownFields = UnknownFieldSet.b(proto.unknownFields);
    }
    public TableReference Clone() {
      return new TableReference(this);
    }
    public string ProjectId {
      get {
        return projectId;
      }
      set {
        // Each setter passes through Preconditions.A. GetHashCode, WriteTo, CalculateSize and
        // MergeFrom all call Length on these values, which throws if a field ever holds null.
        projectId = Preconditions.A(value, "value");
      }
    }
    public string DatasetId {
      get {
        return datasetId;
      }
      set {
        datasetId = Preconditions.A(value, "value");
      }
    }
    public string TableId {
      get {
        return tableId;
      }
      set {
        tableId = Preconditions.A(value, "value");
      }
    }
    public override bool Equals(object other) {
      return Equals(other as TableReference);
    }
    public bool Equals(TableReference other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      // String == compares ordinally and is case-sensitive, so "Proj" and "proj" make unequal
      // references.
      if (ProjectId != other.ProjectId) return false;
      if (DatasetId != other.DatasetId) return false;
      if (TableId != other.TableId) return false;
      return object.Equals(unknownFields, other.unknownFields);
    }
    public override int GetHashCode() {
      int hash = 1;
      // An empty field adds nothing, which keeps the hash consistent with Equals, where "" equals
      // "".
      if (ProjectId.Length != 0) hash ^= ProjectId.GetHashCode();
      if (DatasetId.Length != 0) hash ^= DatasetId.GetHashCode();
      if (TableId.Length != 0) hash ^= TableId.GetHashCode();
      if (unknownFields != null) hash ^= unknownFields.GetHashCode();
      return hash;
    }
    public override string ToString() {
      return MessageFormatter.D(this);
    }
    public void WriteTo(CodedOutput output) {
      if (ProjectId.Length != 0) {
        // Tags 10, 18 and 26 are (n << 3) | 2 for fields 1, 2 and 3 with length-delimited wire
        // type.
        output.ww(10);
        output.Mc(ProjectId);
      }
      if (DatasetId.Length != 0) {
        output.ww(18);
        output.Mc(DatasetId);
      }
      if (TableId.Length != 0) {
        output.ww(26);
        output.Mc(TableId);
      }
      if (unknownFields != null) {
        unknownFields.O(output);
      }
    }
    public int CalculateSize() {
      int size = 0;
      if (ProjectId.Length != 0) {
        // Each present field adds one tag byte, since 10, 18 and 26 all fit in a single byte, plus
        // the CodedOutput.c count for its string.
        size += 1 + CodedOutput.c(ProjectId);
      }
      if (DatasetId.Length != 0) {
        size += 1 + CodedOutput.c(DatasetId);
      }
      if (TableId.Length != 0) {
        size += 1 + CodedOutput.c(TableId);
      }
      if (unknownFields != null) {
        size += unknownFields.t();
      }
      return size;
    }
    /// <summary>
    /// Only non-empty fields overwrite, so merging in a message whose TableId is "" keeps this
    /// TableId; a merge cannot clear a field.
    /// </summary>
    public void MergeFrom(TableReference other) {
      if (other == null) {
        return;
      }
      if (other.ProjectId.Length != 0) {
        ProjectId = other.ProjectId;
      }
      if (other.DatasetId.Length != 0) {
        DatasetId = other.DatasetId;
      }
      if (other.TableId.Length != 0) {
        TableId = other.TableId;
      }
      unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
    }
    public void MergeFrom(CodedInput input) {
      uint tag;
      // Loops until the tag read is 0. A repeated tag overwrites the earlier value, so the last
      // occurrence wins.
      while ((tag = input.s()) != 0) {
        switch(tag) {
          default:
          unknownFields = UnknownFieldSet.E(unknownFields, input);
          break;
          case 10: {
            ProjectId = input.bn();
            break;
          }
          case 18: {
            DatasetId = input.bn();
            break;
          }
          case 26: {
            TableId = input.bn();
            break;
          }
        }
      }
    }
    static TableReference() {
     parser = new MessageParser<TableReference>(CreateInstance);
    }
    private static TableReference CreateInstance() {
      return new TableReference();
    }
    public static MessageParser<TableReference> Parser {
      get {
        return parser;
      }
    }
    public static Descriptor MessageDescriptor {
      get {
        // Position 0 of the registry list, the same list from which SchemaContainer takes position
        // 1.
        return DescriptorRegistry.A().W()[0];
      }
    }
    Descriptor IHasDescriptor.r() {
      return MessageDescriptor;
    }
    /// <summary>
    /// "" is the unset value, so a freshly created reference writes no bytes apart from any unknown
    /// fields.
    /// </summary>
    private string projectId = "";
    private string datasetId = "";
    private string tableId = "";
    private UnknownFieldSet unknownFields;
    private static readonly MessageParser<TableReference> parser;
  }
}
