/*
 * Decodes Avro binary data against a schema tree and turns each decoded value into a column value
 * of a row. AvroBinaryDecoder walks the schema recursively and calls the handler's Z for every
 * leaf value with a name, type, logical type and value. It brackets records with tr/Mw, arrays
 * with Lf/My and maps with Lq/MK. AvroRowWriter is such a handler: it keeps a nesting depth and a
 * name prefix so that nested record fields become flat column names, and when the outermost record
 * closes it passes the row on. SetSchema gives the root schema that Decode then reads one value
 * after another until the byte range is used up.
 */
using System;
using System.IO;
namespace dbo230h {
    internal class AvroObjectContainer {
        private static byte[] Magic = new byte[]{79, 98, 106, 1};
        private NC metadata;
        public override string ToString() {
            return metadata.J();
        }
    }

    internal class AvroRowWriter : Eha {
        private string arrayName;
        private int arrayIndex;
        private string mapName;
        private int depth;
        private KKx<string> prefixes;
        private string prefix;
        private PP lastError;
        private hmx rows;
        private Sqm rowHandler;
        private string columnPrefix;
        /// <summary>
        /// For a record held in a field, Read and then ReadRecord each call tr, so both the field
        /// name and the record's own name contribute to the prefix. The outermost record reaches
        /// depth 1 and adds nothing, so its fields keep their plain names. Example: at depth 2 with
        /// an empty prefix, field addr builds "addr_".
        /// </summary>
        public void tr(string name, object schema) {
            depth++;
            if (depth > 1) {
                prefixes.E(prefix + name + "_");
                prefix = prefixes.v();
            }
        }

        /// <summary>
        /// Must pair with tr. It lowers the depth and takes the prefix back from prefixes, or uses
        /// the empty string when prefixes.c() is 0. When depth returns to 0 the outermost record
        /// has ended: rows.au() is handed to rowHandler.SM, or rows.ap() is called if there is no
        /// rowHandler. A PP thrown there is stored in lastError instead of propagating.
        /// </summary>
        public void Mw() {
            depth--;
            prefix = prefixes.c() == 0 ? "" : prefixes.X();
            if (depth == 0) {
                try {
                    if (rowHandler != null) {
                        rowHandler.SM(rows.au());
                    } else {
                        rows.ap();
                    }
                } catch (PP ex) {
                    lastError = ex;
                }
            }
        }

        public void Lf(string name) {
            // Resets the element index, so the values of each array are numbered from 0.
            arrayName = name;
            arrayIndex = 0;
        }

        public void My() {
            arrayName = null;
        }

        public void Lq(string name) {
            mapName = name;
        }

        public void MK() {
            mapName = null;
        }

        /// <summary>
        /// The column name is built as columnPrefix + prefix + name. An open map takes precedence
        /// over an open array: the column becomes mapName + ":" + name, so map tags with key color
        /// and no prefixes gives "tags:color". Inside an array, the value goes to arrayName at
        /// arrayIndex, which advances even for a null value so that later elements keep their
        /// positions. Otherwise byte arrays pass through aa.hb and other non-null values through
        /// ToString; a null value sets nothing.
        /// </summary>
        public void Z(string name, EhW type, EhE logicalType, AvroField field, object value) {
            name = columnPrefix + prefix + name;

            try {
                if (!aa.SZ(mapName)) {
                    if (value != null) {
                        rows.au().nD(mapName + ":" + name, value.ToString());
                    }
                } else if (!aa.SZ(arrayName)) {
                    Kqf row = rows.au();
                    if (value != null) {
                        row.fL(arrayName, value.ToString(), arrayIndex);
                    }
                    arrayIndex++;
                } else if (value is byte[]) {
                    rows.au().nD(name, aa.hb((byte[])value));
                } else if (value != null) {
                    rows.au().nD(name, value.ToString());
                }
            } catch (PP ex) {
                lastError = ex;
            }
        }

        public void Lr(AvroSchema schema) {
        }
    }

    internal class AvroBinaryDecoder {
        private readonly Eha handler;
        private byte[] buffer;
        private int position;
        private int limit;
        private int blockCount;
        private int state;
        private AvroSchema rootSchema;
        private byte[] scratch = new byte[16];
        private string codec = null;
        private bool schemaOnly = false;
        public AvroBinaryDecoder(Eha handler) {
            this.handler = handler;
            state = 0;
            position = 0;
            limit = 0;
            blockCount = 0;
        }

        public void SetSchema(AvroSchema schema) {
            rootSchema = schema;
            if (rootSchema != null) {
                state = 4;
            }
        }

        /// <summary>
        /// Reads values of rootSchema one after another from data[offset] up to end (exclusive). A
        /// range holding several concatenated records therefore produces one tr/Mw cycle per
        /// record.
        /// </summary>
        public void Decode(byte[] data, int offset, int end) {
            buffer = data;
            position = offset;
            limit = end;
            while (limit - position > 0) {
                Read(rootSchema, null);
            }
        }

        private void ReadInto(byte[] target) {
            KhY.E(buffer, position, target, 0, target.Length);
            position += target.Length;
        }

        /// <summary>
        /// Reads exactly Size bytes, because fixed values carry no length prefix in Avro data.
        /// </summary>
        private byte[] ReadFixed(AvroFixedSchema fixedSchema) {
            byte[] value = new byte[fixedSchema.Size];
            ReadInto(value);
            return value;
        }

        /// <summary>
        /// Dispatches on schema.Type. field is null for the root value and for array items, so
        /// those reach the handler with a null name and no logical type. In schema-only mode no
        /// bytes are read: leaf values are reported as null, an array's item schema is visited
        /// once, a map is skipped, and a union takes its first non-Null branch.
        /// </summary>
        private void Read(AvroSchema schema, AvroField field) {
            string name = field != null ? field.Name : null;
            EhE logicalType = field != null ? field.LogicalType : EhE.None;
            object value;
            switch (schema.Type) {
            case EhW.Null:
                handler.Z(name, EhW.Enum, EhE.None, field, null);
                break;
            case EhW.Boolean:
                value = null;
                if (!schemaOnly) {
                    value = ReadBoolean();
                }
                handler.Z(name, EhW.Boolean, EhE.None, field, value);
                break;
            case EhW.Int:
                value = null;
                if (!schemaOnly) {
                    value = ReadLong();
                }
                handler.Z(name, EhW.Int, logicalType, field, value);
                break;
            case EhW.Long:
                value = null;
                if (!schemaOnly) {
                    value = ReadLong();
                }
                handler.Z(name, EhW.Long, logicalType, field, value);
                break;
            case EhW.Float:
                value = null;
                if (!schemaOnly) {
                    value = ReadFloat();
                }
                handler.Z(name, EhW.Float, EhE.None, field, value);
                break;
            case EhW.Double:
                value = null;
                if (!schemaOnly) {
                    value = ReadDouble();
                }
                handler.Z(name, EhW.Double, EhE.None, field, value);
                break;
            case EhW.Bytes:
                value = schemaOnly ? null : ReadBytes();
                handler.Z(name, EhW.Bytes, logicalType, field, value);
                break;
            case EhW.String:
                value = schemaOnly ? null : ReadString();
                // When value is null, as in schema-only mode, the field's DefaultValue is reported
                // instead.
                if (value == null && field != null) {
                    value = field.DefaultValue;
                }
                handler.Z(name, EhW.String, logicalType, field, value);
                break;
            case EhW.Record:
                // A record held in a field gets an extra tr/Mw pair around ReadRecord's own pair,
                // and AvroRowWriter uses that pair to put the field name into the prefix.
                if (field != null) {
                    handler.tr(field.Name, field);
                }
                ReadRecord((AvroRecordSchema)schema);
                if (field != null) {
                    handler.Mw();
                }
                break;
            case EhW.Enum:
                value = schemaOnly ? null : ReadEnum((AvroEnumSchema)schema);
                if (value == null && field != null) {
                    value = field.DefaultValue;
                }
                handler.Z(name, EhW.Enum, EhE.None, field, value);
                break;
            case EhW.Array:
                // An array that is itself an item (field is null) calls neither Lf nor My, so its
                // items are reported under the enclosing array's name and index.
                if (field != null) {
                    handler.Lf(field.Name);
                }
                if (schemaOnly) {
                    Read(((AvroArraySchema)schema).ValueSchema, null);
                } else {
                    ReadArray((AvroArraySchema)schema);
                }
                if (field != null) {
                    handler.My();
                }
                break;
            case EhW.Map:
                // In schema-only mode a map contributes nothing to the handler, since neither its
                // keys nor its values are read.
                if (!schemaOnly) {
                    if (field != null) {
                        handler.Lq(field.Name);
                    }
                    ReadMap((AvroMapSchema)schema);
                    if (field != null) {
                        handler.MK();
                    }
                }
                break;
            case EhW.Fixed:
                value = schemaOnly ? null : ReadFixed((AvroFixedSchema)schema);
                if (value == null && field != null) {
                    value = field.DefaultValue;
                }
                handler.Z(name, EhW.Enum, logicalType, field, value);
                break;
            case EhW.Union:
                // In data mode, the branch is taken from union.S by a zigzag-encoded index read
                // first; for example, byte 0x02 gives index 1. In schema-only mode, the first
                // candidate whose type is not Null is used, or nj(0) when every branch is Null and
                // xV() is above 0. The branch is read with the same field, so the handler sees the
                // field's name rather than the union's.
                EKq union = (EKq)schema;
                AvroSchema branch = null;
                if (schemaOnly) {
                    using (KKh<AvroSchema> branches = union.S.R()) {
                        while (branches.MoveNext()) {
                            AvroSchema candidate = branches.Current;
                            if (candidate.Type != EhW.Null) {
                                branch = candidate;
                                break;
                            }
                        }
                    }
                    if (branch == null && union.S.xV() > 0) {
                        branch = union.S.nj(0);
                    }
                } else {
                    int index = (int)ReadLong();
                    branch = union.S.nj(index);
                }
                // If no branch was found, nothing is read or reported.
                if (branch != null) {
                    Read(branch, field);
                }
                break;
            }
        }

        /// <summary>
        /// Avro arrays arrive in blocks: each block count is followed by that many items, and a
        /// count of 0 ends the array. ReadBlockCount deals with negative counts.
        /// </summary>
        private void ReadArray(AvroArraySchema arraySchema) {
            long count;
            while ((count = ReadBlockCount()) != 0L) {
                for (int i = 0; i < count; i++) {
                    Read(arraySchema.ValueSchema, null);
                }
            }
        }

        /// <summary>
        /// Each entry is a string key followed by a value. The key becomes the name of a throwaway
        /// AvroField that carries the value schema, so the value is reported under its key.
        /// </summary>
        private void ReadMap(AvroMapSchema mapSchema) {
            long count;
            while ((count = ReadBlockCount()) != 0L) {
                for (int i = 0; i < count; i++) {
                    string key = ReadString();
                    AvroField entry = new AvroField(key);
                    entry.Schema = mapSchema.ValueSchema;
                    Read(mapSchema.ValueSchema, entry);
                }
            }
        }

        /// <summary>
        /// The index is zigzag-decoded like every long; for example, byte 0x04 decodes to 2, which
        /// is passed to Symbols.nj.
        /// </summary>
        private object ReadEnum(AvroEnumSchema enumSchema) {
            int index = (int)ReadLong();
            return enumSchema.Symbols.nj(index);
        }

        /// <summary>
        /// Fields are read strictly in the order of Fields, because Avro record data is the fields'
        /// values back to back with no names or tags. Reordering Fields would shift every later
        /// value.
        /// </summary>
        private void ReadRecord(AvroRecordSchema recordSchema) {
            if (handler != null) {
                handler.tr(recordSchema.Name, recordSchema);
            }

            for (int i = 0; i < recordSchema.Fields.xV(); i++) {
                ReadField(recordSchema.Fields.nj(i));
            }

            if (handler != null) {
                handler.Mw();
            }
        }

        private void ReadField(AvroField field) {
            Read(field.Schema, field);
        }

        private bool ReadBoolean() {
            // Only a byte equal to 1 is true; any other byte reads as false.
            return buffer[position++] == 1;
        }

        private float ReadFloat() {
            // Floats take exactly 4 bytes and doubles 8, with no length prefix, so position moves
            // by those fixed amounts.
            float value = KCR.P(buffer, position);
            position += 4;
            return value;
        }

        private double ReadDouble() {
            double value = KCR.R(buffer, position);
            position += 8;
            return value;
        }

        private byte[] ReadBytes() {
            // The length is checked against the bytes left before limit, so a corrupt length
            // throws IOException instead of reading past the range. For example, with 3 bytes
            // left, an encoded length of 5 is rejected.
            long length = ReadLong();
            if (length < 0L || length > limit - position) {
                throw new System.IO.IOException("Invalid bytes length " + length);
            }
            byte[] value = new byte[(int)length];
            ReadInto(value);
            return value;
        }

        /// <summary>
        /// Avro zigzag varint: each byte holds 7 value bits, lowest group first, and a set high bit
        /// means another byte follows. The first four bytes are decoded inline; if the fourth byte
        /// still has its high bit set, ReadLongTail continues from bit 28. The last line undoes the
        /// zigzag mapping. Example: bytes 0x96 0x01 give 22 ^ (1 &lt;&lt; 7) = 150, which maps to
        /// 75, while a single 0x03 gives (3 &gt;&gt; 1) ^ -1 = -2.
        /// </summary>
        private long ReadLong() {
            int current = buffer[position++] & 255;
            int n = current & 127;
            long value;
            if (current > 127) {
                current = buffer[position++] & 255;
                n ^= (current & 127) << 7;
                if (current > 127) {
                    current = buffer[position++] & 255;
                    n ^= (current & 127) << 14;
                    if (current > 127) {
                        current = buffer[position++] & 255;
                        n ^= (current & 127) << 21;
                    }
                }
            }
            if (current > 127) {
                value = ReadLongTail(n);
            } else {
                value = n;
            }
            return (long)((ulong)value >> 1) ^ -(value & 1L);
        }

        /// <summary>
        /// Takes the fifth byte at bit 28 and reads relative to position, moving position only at
        /// the end, by the number of bytes used. A tenth byte that still has its high bit set makes
        /// shift exceed 63 and throws IOException, so at most ten bytes in total are accepted.
        /// </summary>
        private long ReadLongTail(long value) {
            int count = 1;
            int current = buffer[position] & 255;
            value ^= (current & 127L) << 28;
            int shift = 35;
            while (current > 127) {
                if (shift > 63) {
                    throw new System.IO.IOException("Invalid long encoding");
                }
                current = buffer[position + count++] & 255;
                value ^= (current & 127L) << shift;
                shift += 7;
            }
            position += count;
            return value;
        }

        /// <summary>
        /// Negative or oversized lengths throw IOException before any bytes are decoded through
        /// aa.c with aa.asp. Position then moves by the byte length, not by the character count.
        /// </summary>
        private string ReadString() {
            long length = ReadLong();
            if (length > 2147483639L || length < 0L) {
                throw new System.IO.IOException("Invalid String length " + length);
            }

            string value = aa.c(buffer, position, (int)length, aa.asp);
            position += (int)length;
            return value;
        }

        /// <summary>
        /// A negative count means the block also carries its size in bytes. That size is read and
        /// discarded and the count is made positive; for example, -3 followed by a size yields 3
        /// items.
        /// </summary>
        private long ReadBlockCount() {
            long count = ReadLong();
            if (count < 0L) {
                ReadLong();
                count = -count;
            }
            return count;
        }

        private static readonly AvroFixedSchema MagicSchema = new AvroFixedSchema("magic", 4);
        private static readonly AvroFixedSchema SyncSchema = new AvroFixedSchema("sync", 16);
    }

    internal sealed class AvroEnumSchema : AvroSchema {
        public readonly string Name;
        public string Namespace;
        public string Doc;
        public string DefaultSymbol;
        public SlR<string> Aliases = new SlR<string>();
        public SlR<string> Symbols = new SlR<string>();
        public AvroEnumSchema(string name) : base(EhW.Enum) {
            Name = name;
        }
    }

    /// <summary>
    /// Size is the exact number of bytes ReadFixed consumes for each value.
    /// </summary>
    internal sealed class AvroFixedSchema : AvroSchema {
        public readonly string Name;
        public string Namespace;
        public readonly int Size;
        public SlR<string> Aliases = new SlR<string>();
        public AvroFixedSchema(string name, int size) : base(EhW.Fixed) {
            Name = name;
            Size = size;
        }
    }

    internal sealed class AvroPrimitiveSchema : AvroSchema {
        public AvroPrimitiveSchema(EhW type) : base(type) {
        }
    }

    /// <summary>
    /// The order of Fields is the order in which the decoder reads the record's values.
    /// </summary>
    internal sealed class AvroRecordSchema : AvroSchema {
        public readonly string Name;
        public string Namespace;
        public string Doc;
        public SlR<string> Aliases = new SlR<string>();
        public SlR<AvroField> Fields = new SlR<AvroField>();
        public AvroRecordSchema(string name) : base(EhW.Record) {
            Name = name;
        }
    }
}
