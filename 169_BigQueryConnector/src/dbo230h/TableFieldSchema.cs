/*
 * Protocol Buffer message that describes one column of a table schema: name, type, mode, nested
 * sub-fields for record types, description and size limits. er(Klv) fills it from a stream tag by
 * tag, and the copy constructor and LS produce a separate copy. Types holds the two enums whose
 * numbers are the values carried on the wire. Sub-fields are TableFieldSchema instances
 * themselves, so a nested record forms a tree of these messages.
 */
using System;

namespace dbo230h {
    /// <summary>Schema of a single table field.</summary>
    internal sealed partial class TableFieldSchema : Klm<TableFieldSchema>, Klj, IEquatable<TableFieldSchema>, Klt<TableFieldSchema> {
        private static readonly Kva<TableFieldSchema> parser = new Kva<TableFieldSchema>(() => new TableFieldSchema());
        private Kvv unknownFields;
        private static readonly Kli<TableFieldSchema> fieldsCodec;
        private long maxLength;
        private long precision;
        private long scale;

        /// <summary>Gets the parser.</summary>
        public static Kva<TableFieldSchema> Parser {
            get { return parser; }
        }

        /// <summary>Gets the reflection descriptor for this type.</summary>
        public static Kfv Descriptor {
            get { return ESO.Y().G()[1]; }
        }

        private string name = "";
        /// <summary>
        /// Both enums start at their 0 member, which is what a message keeps when the field is
        /// absent from the data.
        /// </summary>
        private Types.Type type = Types.Type.TypeUnspecified;
        private Types.Mode mode = Types.Mode.ModeUnspecified;
        /// <summary>
        /// Fields hands out this same collection, so callers edit it in place; only the copy
        /// constructor assigns a different one.
        /// </summary>
        private readonly Kvm<TableFieldSchema> fields = new Kvm<TableFieldSchema>();
        private string description = "";

        public TableFieldSchema() {
        }

        public TableFieldSchema(TableFieldSchema other) : this() {
            name = other.name;
            type = other.type;
            mode = other.mode;
            // Sub-fields are copied through fields.LS() instead of sharing other's collection. The
            // other members are values or immutable strings, so direct assignment is enough for
            // them.
            fields = other.fields.LS();
            description = other.description;
            maxLength = other.maxLength;
            precision = other.precision;
            scale = other.scale;
            unknownFields = Kvv.X(other.unknownFields);
        }

        ///<summary>Creates a deep clone of this object.</summary>
        public TableFieldSchema LS() {
            return new TableFieldSchema(this);
        }

        /// <summary>The field name.</summary>
        public string Name {
            get { return name; }
            set {
                name = Kvu.k(value, "value");
            }
        }

        /// <summary>The field data type.</summary>
        public Types.Type Type {
            get { return type; }
            set {
                type = value;
            }
        }

        /// <summary>The field mode.</summary>
        public Types.Mode Mode {
            get { return mode; }
            set {
                mode = value;
            }
        }

        /// <summary>
        /// Describes the nested schema fields if the table has a <c>RECORD</c> type, otherwise
        /// unused.
        /// </summary>
        public Kvm<TableFieldSchema> Fields {
            get { return fields; }
        }

        /// <summary>The field description.</summary>
        public string Description {
            get { return description; }
            set {
                description = Kvu.k(value, "value");
            }
        }

        /// <summary>Maximum length of values of this field.</summary>
        public long MaxLength {
            get { return maxLength; }
            set {
                maxLength = value;
            }
        }

        /// <summary>Maximum number of total digits of values of this field.</summary>
        public long Precision {
            get { return precision; }
            set {
                precision = value;
            }
        }

        /// <summary>Maximum number of digits in the fractional part of values of this field.</summary>
        public long Scale {
            get { return scale; }
            set {
                scale = value;
            }
        }

        /// <summary>Equality test on <see cref="TableFieldSchema"/>.</summary>
        public override bool Equals(object other) {
            return Equals(other as TableFieldSchema);
        }

        /// <summary>Returns a string representation of this object, for debugging.</summary>
        public override string ToString() {
            return Kvh.c(this);
        }

        /// <summary>
        /// Merges data from the given input stream into this table field schema, as per the
        /// Protocol Buffer specification.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            // Tags follow (field << 3) | wire type. 10 and 50 are fields 1 and 6, length-delimited
            // strings; 16 and 24 are fields 2 and 3 as varints; 34 is field 4, a sub-field added
            // to fields through fieldsCodec; 56, 64 and 72 are fields 7, 8 and 9 as varints. Field
            // number 5 has no case, so its tag goes to Kvv.U like any other unlisted tag. A zero
            // tag ends the loop.
            while ((tag = input.c()) != 0) {
                switch (tag) {
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                    case 10: {
                        // Strings go through the property setters and therefore through Kvu.k,
                        // while type and mode are stored straight into their fields.
                        Name = input.E();
                        break;
                    }
                    case 16: {
                        // The raw number is cast without a range check, so a value the enum does
                        // not declare stays in type as that number instead of failing.
                        type = (Types.Type) input.v();
                        break;
                    }
                    case 24: {
                        mode = (Types.Mode) input.v();
                        break;
                    }
                    case 34: {
                        fields.H(input, fieldsCodec);
                        break;
                    }
                    case 50: {
                        Description = input.E();
                        break;
                    }
                    case 56: {
                        MaxLength = input.Y();
                        break;
                    }
                    case 64: {
                        Precision = input.Y();
                        break;
                    }
                    case 72: {
                        Scale = input.Y();
                        break;
                    }
                }
            }
        }

        #region Nested types
        /// <summary>
        /// Container for nested types declared in the TableFieldSchema message type.
        /// </summary>
        public static class Types {
            /// <summary>
            /// Member numbers are the values cast from the wire, so renumbering a member changes
            /// how existing data is read. KfD carries each member's schema name.
            /// </summary>
            public enum Type {
                [KfD("TYPE_UNSPECIFIED")] TypeUnspecified = 0,
                [KfD("STRING")] String = 1,
                [KfD("INT64")] Int64 = 2,
                [KfD("DOUBLE")] Double = 3,
                [KfD("STRUCT")] Struct = 4,
                [KfD("BYTES")] Bytes = 5,
                [KfD("BOOL")] Bool = 6,
                [KfD("TIMESTAMP")] Timestamp = 7,
                [KfD("DATE")] Date = 8,
                [KfD("TIME")] Time = 9,
                [KfD("DATETIME")] Datetime = 10,
                [KfD("GEOGRAPHY")] Geography = 11,
                [KfD("NUMERIC")] Numeric = 12,
                [KfD("BIGNUMERIC")] Bignumeric = 13,
                [KfD("INTERVAL")] Interval = 14,
                [KfD("JSON")] Json = 15,
            }

            /// <summary>
            /// 0 is the value mode keeps when it is absent from the data.
            /// </summary>
            public enum Mode {
                [KfD("MODE_UNSPECIFIED")] ModeUnspecified = 0,
                [KfD("NULLABLE")] Nullable = 1,
                [KfD("REQUIRED")] Required = 2,
                [KfD("REPEATED")] Repeated = 3,
            }
        }
        #endregion
    }
}
