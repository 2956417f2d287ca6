/*
 * Protocol Buffer message that holds a table's column list as a repeated TableFieldSchema field
 * (field 1, tag 10) plus unknownFields. er(Klv) reads it from a stream, eS writes it, and Lq
 * returns the size eS writes, while er(TableSchema) folds another schema in. Equals, GetHashCode,
 * the copy constructor and LS all cover the same two members.
 */
using System;

namespace dbo230h {
    /// <summary>Schema of a table: the list of its field schemas.</summary>
    internal sealed class TableSchema : Klm<TableSchema>, Klj, IEquatable<TableSchema>, Klt<TableSchema> {
        private static readonly Kva<TableSchema> parser = new Kva<TableSchema>(() => new TableSchema());
        private Kvv unknownFields;
        private static readonly Kli<TableFieldSchema> fieldsCodec;

        /// <summary>Gets the parser.</summary>
        public static Kva<TableSchema> Parser {
            get { return parser; }
        }

        /// <summary>Gets the reflection descriptor for this type.</summary>
        public static Kfv Descriptor {
            get { return ESO.Y().G()[0]; }
        }

        /// <summary>
        /// Never null: it is created with the instance and replaced only in the copy constructor,
        /// so the methods here use it without null checks.
        /// </summary>
        private readonly Kvm<TableFieldSchema> fields = new Kvm<TableFieldSchema>();

        public TableSchema() {
        }

        public TableSchema(TableSchema other) : this() {
            // fields.LS() is used rather than sharing other's collection instance.
            fields = other.fields.LS();
            unknownFields = Kvv.X(other.unknownFields);
        }

        ///<summary>Creates a deep clone of this object.</summary>
        public TableSchema LS() {
            return new TableSchema(this);
        }

        /// <summary>Gets the fields defined for this table.</summary>
        public Kvm<TableFieldSchema> Fields {
            get { return fields; }
        }

        /// <summary>Equality test on <see cref="TableSchema"/>.</summary>
        public override bool Equals(object other) {
            return Equals(other as TableSchema);
        }

        /// <summary>Equality test on <see cref="TableSchema"/>.</summary>
        public bool Equals(TableSchema other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // The field lists are compared through their own Equals before unknownFields is
            // compared.
            if (!fields.Equals(other.fields)) return false;
            return object.Equals(unknownFields, other.unknownFields);
        }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode() {
            int hash = 1;
            // fields always contributes because it is never null; unknownFields contributes only
            // when present.
            hash ^= fields.GetHashCode();
            if (unknownFields != null) hash ^= unknownFields.GetHashCode();
            return hash;
        }

        /// <summary>Returns a string representation of this object, for debugging.</summary>
        public override string ToString() {
            return Kvh.c(this);
        }

        /// <summary>Writes the data to the given coded output stream.</summary>
        public void eS(KlY output) {
            // eS and Lq both pass fieldsCodec, to fields.X and fields.v respectively, so the size
            // Lq reports is computed the same way the elements are written.
            fields.X(output, fieldsCodec);
            if (unknownFields != null) {
                unknownFields.J(output);
            }
        }

        /// <summary>
        /// Computes the size of the data (in bytes), when written as a Protocol Buffer.
        /// </summary>
        public int Lq() {
            int size = 0;
            size += fields.v(fieldsCodec);
            if (unknownFields != null) {
                size += unknownFields.H();
            }
            return size;
        }

        /// <summary>Merges the given table schema into this table schema.</summary>
        public void er(TableSchema other) {
            // A null other is ignored. Otherwise fields.Y receives other's list and Kvv.Q combines
            // the two unknown-field sets.
            if (other == null) {
                return;
            }
            fields.Y(other.fields);
            unknownFields = Kvv.Q(unknownFields, other.unknownFields);
        }

        /// <summary>
        /// Merges data from the given input stream into this table schema, as per the
        /// Protocol Buffer specification.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            // Tag 10 is field 1 with wire type 2: (1 << 3) | 2. Each occurrence goes to fields.H
            // with fieldsCodec, other tags go to Kvv.U with unknownFields, and a zero tag ends the
            // loop.
            while ((tag = input.c()) != 0) {
                switch (tag) {
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                    case 10: {
                        fields.H(input, fieldsCodec);
                        break;
                    }
                }
            }
        }
    }
}
