/*
 * Wraps one optional SchemaMessage, field 1, as a protobuf-style message with copying, value
 * equality, hashing, serialization, size calculation, merging and parsing. Every member treats a
 * null schema as absent and carries unrecognised wire data in unknownFields. WriteTo and
 * CalculateSize must stay in step field by field, because the byte count must match what is
 * written.
 */
using System;

namespace BigQueryConnector {
  internal sealed class SchemaContainer : IMessage<SchemaContainer>, IHasDescriptor,global::System.IEquatable<SchemaContainer>, IDeepCloneable<SchemaContainer> {
    public SchemaContainer() {
    }
    public SchemaContainer(SchemaContainer proto) : this() {
      Schema = proto.schema != null ? proto.Schema.lB() : null;
      unknownFields = UnknownFieldSet.b(proto.unknownFields);
    }
    public SchemaContainer Clone() {
      return new SchemaContainer(this);
    }
    public SchemaMessage Schema {
      get {
        return schema;
      }
      set {
        schema = value;
      }
    }
    /// <summary>
    /// A value that is not a SchemaContainer becomes null here, so the typed overload returns false
    /// for it.
    /// </summary>
    public override bool Equals(object other) {
      return Equals(other as SchemaContainer);
    }
    public bool Equals(SchemaContainer other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Schema, other.Schema)) return false;
      return object.Equals(unknownFields, other.unknownFields);
    }
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the parts that are present, so two empty messages both hash
      // to 1, which agrees with Equals treating them as equal.
      int hash = 1;
      if (schema != null) hash ^= Schema.GetHashCode();
      if (unknownFields != null) hash ^= unknownFields.GetHashCode();
      return hash;
    }
    public override string ToString() {
      return MessageFormatter.D(this);
    }
    public void WriteTo(CodedOutput output) {
      if (schema != null) {
        // Tag 10 is (1 << 3) | 2, meaning field 1 with length-delimited wire type; a null schema
        // writes nothing at all.
        output.ww(10);
        output.My(Schema);
      }
      if (unknownFields != null) {
        unknownFields.O(output);
      }
    }
    public int CalculateSize() {
      int size = 0;
      if (schema != null) {
        // The 1 is the single byte that tag 10 needs, matching the tag written in WriteTo.
        size += 1 + CodedOutput.y(Schema);
      }
      if (unknownFields != null) {
        size += unknownFields.t();
      }
      return size;
    }
    /// <summary>
    /// A null other is a no-op; other.Schema is never assigned directly but is passed to Schema.go
    /// on this instance's own object, which is first created empty when missing.
    /// </summary>
    public void MergeFrom(SchemaContainer other) {
      if (other == null) {
        return;
      }
      if (other.schema != null) {
        if (schema == null) {
          schema =new SchemaMessage();
        }
        Schema.go(other.Schema);
      }
      unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
    }
    public void MergeFrom(CodedInput input) {
      uint tag;
      while ((tag = input.s()) != 0) {
        switch(tag) {
          default:
          unknownFields = UnknownFieldSet.E(unknownFields, input);
          break;
          // A repeated tag 10 reads into the schema already held instead of starting a fresh one.
          case 10: {
            if (schema == null) {
              schema =new SchemaMessage();
            }
            input.N(schema);
            break;
          }
        }
      }
    }
    static SchemaContainer() {
     parser = new MessageParser<SchemaContainer>(CreateInstance);
    }
    private static SchemaContainer CreateInstance() {
      return new SchemaContainer();
    }
    public static MessageParser<SchemaContainer> Parser {
      get {
        return parser;
      }
    }
    public static Descriptor MessageDescriptor {
      get {
        // Takes position 1 of the registry list, while TableReference takes position 0, so
        // changing the order there affects both types.
        return DescriptorRegistry.A().W()[1];
      }
    }
    Descriptor IHasDescriptor.r() {
      return MessageDescriptor;
    }
    private UnknownFieldSet unknownFields;
    private SchemaMessage schema;
    private static readonly MessageParser<SchemaContainer> parser;
  }
}
