/*
 * Defines the Avro schema model and turns schemas into table columns. AvroSchema records its kind
 * in Type and the matching Avro name in TypeName, keeps shared instances for the primitive kinds,
 * and resolves a primitive in GetPrimitive, first by name and then by EhR value kind. Map and
 * array schemas carry a single value schema, and AvroField ties a name and a default to a schema.
 * AvroColumnFactory turns a schema into an SZu column whose data type code depends only on the
 * primitive type name.
 */
using System;
namespace dbo230h {
    internal abstract class AvroSchema {
        public static readonly string NullTypeName = "null";
        public static readonly string BooleanTypeName = "boolean";
        public static readonly string IntTypeName = "int";
        public static readonly string LongTypeName = "long";
        public static readonly string FloatTypeName = "float";
        public static readonly string DoubleTypeName = "double";
        public static readonly string BytesTypeName = "bytes";
        public static readonly string StringTypeName = "string";
        public static readonly string RecordTypeName = "record";
        public static readonly string EnumTypeName = "enum";
        public static readonly string ArrayTypeName = "array";
        public static readonly string MapTypeName = "map";
        public static readonly string FixedTypeName = "fixed";
        public static readonly string UnionTypeName = "union";

        public static readonly string DecimalLogicalType = "decimal";
        public static readonly string UuidLogicalType = "uuid";
        public static readonly string DateLogicalType = "date";
        public static readonly string TimestampMicrosLogicalType = "timestamp-micros";
        public static readonly string TimestampMillisLogicalType = "timestamp-millis";
        public static readonly string LocalTimestampMillisLogicalType = "local-timestamp-millis";
        public static readonly string LocalTimestampMicrosLogicalType = "local-timestamp-micros";
        public static readonly string TimeMicrosLogicalType = "time-micros";
        public static readonly string TimeMillisLogicalType = "time-millis";

        public static readonly string DurationLogicalType = "duration";


        public readonly EhW Type;
        /// <summary>
        /// Gives every EhW kind its Avro name. The constructor reads this table for TypeName, so
        /// every kind a schema can be built with needs an entry here.
        /// </summary>
        private static hlD<EhW, string> CreateTypeNames() {
            hlD<EhW, string> names = new hlD<EhW, string>();
            names.k(EhW.Null, NullTypeName);
            names.k(EhW.Boolean, BooleanTypeName);
            names.k(EhW.Int, IntTypeName);
            names.k(EhW.Long, LongTypeName);
            names.k(EhW.Float, FloatTypeName);
            names.k(EhW.Double, DoubleTypeName);
            names.k(EhW.Bytes, BytesTypeName);
            names.k(EhW.String, StringTypeName);
            names.k(EhW.Record, RecordTypeName);
            names.k(EhW.Enum, EnumTypeName);
            names.k(EhW.Array, ArrayTypeName);
            names.k(EhW.Map, MapTypeName);
            names.k(EhW.Fixed, FixedTypeName);
            names.k(EhW.Union, UnionTypeName);
            return names;
        }

        public readonly string TypeName;
        /// <summary>
        /// Fallback for value kinds that have no primitive name: Decimal and Other become strings,
        /// Integer becomes int, and Boolean and Null map to themselves.
        /// </summary>
        private static hlD<EhR, AvroSchema> CreateSchemasByKind() {
            hlD<EhR, AvroSchema> schemas = new hlD<EhR, AvroSchema>();
            schemas.k(EhR.String, StringSchema);
            schemas.k(EhR.Integer, IntSchema);
            schemas.k(EhR.Boolean, BooleanSchema);
            schemas.k(EhR.Null, NullSchema);
            schemas.k(EhR.Decimal, StringSchema);
            schemas.k(EhR.Other, StringSchema);
            return schemas;
        }

        /// <summary>
        /// Static initializers run in textual order. TypeNames must stay above the schema
        /// singletons, whose constructors read it, and SchemasByKind must stay below them, or
        /// CreateSchemasByKind would capture null schemas.
        /// </summary>
        private static readonly hlD<EhW, string> TypeNames = CreateTypeNames();
        private static readonly AvroSchema NullSchema = new AvroPrimitiveSchema(EhW.Null);
        private static readonly AvroSchema BooleanSchema = new AvroPrimitiveSchema(EhW.Boolean);
        private static readonly AvroSchema IntSchema = new AvroPrimitiveSchema(EhW.Int);
        private static readonly AvroSchema LongSchema = new AvroPrimitiveSchema(EhW.Long);
        private static readonly AvroSchema FloatSchema = new AvroPrimitiveSchema(EhW.Float);
        private static readonly AvroSchema DoubleSchema = new AvroPrimitiveSchema(EhW.Double);
        private static readonly AvroSchema BytesSchema = new AvroPrimitiveSchema(EhW.Bytes);
        private static readonly AvroSchema StringSchema = new AvroPrimitiveSchema(EhW.String);
        private static readonly hlD<EhR, AvroSchema> SchemasByKind = CreateSchemasByKind();

        /// <summary>
        /// A name match always wins over valueKind, and String.Equals is ordinal, so "Int" does not
        /// match. A null typeName matches nothing and goes straight to SchemasByKind, and a kind
        /// absent from that table throws. Example: "decimal" with EhR.Decimal returns StringSchema.
        /// All callers share the returned instances.
        /// </summary>
        public static AvroSchema GetPrimitive(string typeName, EhR valueKind) {
            if (NullTypeName.Equals(typeName)) {
                return NullSchema;
            }
            if (BooleanTypeName.Equals(typeName)) {
                return BooleanSchema;
            }
            if (IntTypeName.Equals(typeName)) {
                return IntSchema;
            }
            if (LongTypeName.Equals(typeName)) {
                return LongSchema;
            }
            if (FloatTypeName.Equals(typeName)) {
                return FloatSchema;
            }
            if (DoubleTypeName.Equals(typeName)) {
                return DoubleSchema;
            }
            if (BytesTypeName.Equals(typeName)) {
                return BytesSchema;
            }
            if (StringTypeName.Equals(typeName)) {
                return StringSchema;
            }
            if (SchemasByKind.ContainsKey(valueKind)) {
                return SchemasByKind.k(valueKind);
            }
            throw new System.Exception(typeName + " is not primitive avro data type.");
        }

        /// <summary>
        /// TypeName is fixed here at construction from Type, so every subclass passes its kind up
        /// to this constructor.
        /// </summary>
        protected internal AvroSchema(EhW type) {
            Type = type;
            TypeName = TypeNames.k(Type);
        }
    }

    /// <summary>
    /// Also the base class of AvroArraySchema, so a type test for AvroMapSchema matches arrays too;
    /// Type tells the two apart.
    /// </summary>
    internal class AvroMapSchema : AvroSchema {
        public readonly AvroSchema ValueSchema;
        public AvroMapSchema(AvroSchema valueSchema) : this(EhW.Map, valueSchema) {
        }

        protected internal AvroMapSchema(EhW type, AvroSchema valueSchema) : base(type) {
            ValueSchema = valueSchema;
        }
    }

    internal sealed class AvroArraySchema : AvroMapSchema {
        /// <summary>
        /// An array's item schema is stored as ValueSchema, which the decoder reads for each item.
        /// </summary>
        public AvroArraySchema(AvroSchema itemSchema) : base(EhW.Array, itemSchema) {
        }
    }

    internal class AvroColumnFactory {
        /// <summary>
        /// Every column gets its size from Dl.c(dataType) and otherwise the same fixed flags and
        /// empty strings; only name, data type and sourceTypeName vary.
        /// </summary>
        protected virtual SZu CreateColumn(string name, AvroSchema schema, string sourceTypeName) {
            int dataType = GetDataType(schema);
            int size = Dl.c(dataType);
            SZu column = new SZu(-1, "", "", "", "", name, (string)null, dataType, size, 0, 0, false, false, false, true, true, false, false, sourceTypeName, (string)null, (System.Collections.Hashtable)null);
            return column;
        }

        private int GetDataType(AvroSchema schema) {
            // Records, arrays, maps, enums, fixed and union schemas are not AvroPrimitiveSchema,
            // so they are handled as strings. Primitive names are then compared through aa.PV
            // against fixed data type codes, and string, null and any other name end up at 16.
            string typeName = schema is AvroPrimitiveSchema ? schema.TypeName : AvroSchema.StringTypeName;

            if (aa.PV(typeName, AvroSchema.IntTypeName)) {
                return 11;
            }
            if (aa.PV(typeName, AvroSchema.LongTypeName)) {
                return 12;
            }
            if (aa.PV(typeName, AvroSchema.FloatTypeName)) {
                return 15;
            }
            if (aa.PV(typeName, AvroSchema.DoubleTypeName)) {
                return 8;
            }
            if (aa.PV(typeName, AvroSchema.BooleanTypeName)) {
                return 3;
            }
            if (aa.PV(typeName, AvroSchema.BytesTypeName)) {
                return 1;
            }
            return 16;
        }
    }

    /// <summary>
    /// Holds what the decoder needs for each field. Schema says how to read it and Name is reported
    /// to the handler. LogicalType is passed on only for int, long, bytes, string and fixed values,
    /// and DefaultValue stands in when no string, enum or fixed value was read.
    /// </summary>
    internal sealed class AvroField {
        public readonly string Name;
        public string Doc;
        public AvroSchema Schema;
        public object DefaultValue;
        public string Order;
        public int Precision;
        public int Scale;
        public EhE LogicalType = EhE.None;
        public SlR<string> Aliases = new SlR<string>();
        public AvroField(string name) {
            Name = name;
        }
    }

    internal class AvroReaderSettings {
        public AvroReaderSettings() {
        }
    }

    internal class AvroWriterSettings {
        public AvroWriterSettings() {
        }
    }
}
