/*
 * Protocol Buffer message with one optional nested field, the table (field 1, tag 10), plus a set
 * of unknownFields carried along with it. Parsing goes through er(Klv), which reads tags until it
 * meets a zero tag. Writing goes through eS, and Lq reports the byte count eS produces, so both
 * must treat the same fields under the same conditions. The copy constructor, LS,
 * er(DestinationTableProperties), Equals and GetHashCode each touch table and unknownFields, so a
 * new field has to be added to all of them.
 */
using System;

namespace dbo230h {
    /// <summary>Properties of the destination table.</summary>
    internal sealed class DestinationTableProperties : Klm<DestinationTableProperties>, Klj, IEquatable<DestinationTableProperties>, Klt<DestinationTableProperties> {
        private static readonly Kva<DestinationTableProperties> parser = new Kva<DestinationTableProperties>(() => new DestinationTableProperties());
        private Kvv unknownFields;
        private Kij table;

        /// <summary>Gets the parser.</summary>
        public static Kva<DestinationTableProperties> Parser {
            get { return parser; }
        }

        /// <summary>Gets the reflection descriptor for this type.</summary>
        public static Kfv Descriptor {
            // TableName reads index 0 of the same descriptor collection, and this type reads index
            // 1.
            get { return DestinationTableReflection.Descriptor.G()[1]; }
        }

        public DestinationTableProperties() {
        }

        public DestinationTableProperties(DestinationTableProperties other) : this() {
            // Table is copied through its own LS method rather than by reference, and a null table
            // stays null.
            Table = other.table != null ? other.Table.LS() : null;
            unknownFields = Kvv.X(other.unknownFields);
        }

        ///<summary>Creates a deep clone of this object.</summary>
        public DestinationTableProperties LS() {
            return new DestinationTableProperties(this);
        }

        /// <summary>Gets or sets the table.</summary>
        public Kij Table {
            get { return table; }
            set {
                table = value;
            }
        }

        /// <summary>Equality test on <see cref="DestinationTableProperties"/>.</summary>
        public override bool Equals(object other) {
            return Equals(other as DestinationTableProperties);
        }

        /// <summary>Equality test on <see cref="DestinationTableProperties"/>.</summary>
        public bool Equals(DestinationTableProperties other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // Static object.Equals returns true when both are null and otherwise defers to the
            // instance Equals; unknownFields is compared the same way.
            if (!object.Equals(Table, other.Table)) return false;
            return object.Equals(unknownFields, other.unknownFields);
        }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode() {
            // The hash starts at 1 and XORs in each non-null part, so an instance with no table
            // and no unknown fields hashes to 1. The same two members decide Equals.
            int hash = 1;
            if (table != null) hash ^= Table.GetHashCode();
            if (unknownFields != null) hash ^= unknownFields.GetHashCode();
            return hash;
        }

        /// <summary>Returns a string representation of this object, for debugging.</summary>
        public override string ToString() {
            return Kvh.c(this);
        }

        /// <summary>Writes the data to the given coded output stream.</summary>
        public void eS(KlY output) {
            if (table != null) {
                // 10 is the wire tag of field 1 with wire type 2, length-delimited: (1 << 3) | 2.
                output.aW(10);
                output.hO(Table);
            }
            if (unknownFields != null) {
                unknownFields.J(output);
            }
        }

        /// <summary>
        /// Computes the size of the data (in bytes), when written as a Protocol Buffer.
        /// </summary>
        public int Lq() {
            int size = 0;
            if (table != null) {
                // The 1 counts the single byte that tag 10 takes in eS.
                size += 1 + KlY.uW(Table);
            }
            if (unknownFields != null) {
                size += unknownFields.H();
            }
            return size;
        }

        /// <summary>Merges the given properties into these properties.</summary>
        public void er(DestinationTableProperties other) {
            if (other == null) {
                return;
            }
            if (other.table != null) {
                // If this instance has no table yet, an empty Kij is created so that other's table
                // can be passed to er. An existing table is never swapped for other's instance.
                if (table == null) {
                    table = new Kij();
                }
                Table.er(other.Table);
            }
            // Kvv.Q receives both unknown-field sets, and its result replaces this instance's set.
            unknownFields = Kvv.Q(unknownFields, other.unknownFields);
        }

        /// <summary>
        /// Merges data from the given input stream into these properties, as per the
        /// Protocol Buffer specification.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            // A zero tag ends the loop. A tag not listed here does not stop the parse; it is
            // passed to Kvv.U together with unknownFields.
            while ((tag = input.c()) != 0) {
                switch (tag) {
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                    case 10: {
                        // A table already present is reused, so a second occurrence of tag 10 is
                        // read into the same instance.
                        if (table == null) {
                            table = new Kij();
                        }
                        input.k(table);
                        break;
                    }
                }
            }
        }
    }
}
