/*
 * Parses a row description payload into one JaK column descriptor and one format code per field,
 * later read through f and W. For each field it reads the name and table id, then either reuses a
 * descriptor cached through context.C() or builds one from the type id, size and modifier using
 * Bor and the type table. context.C().Eb() runs after the loop even when parsing throws.
 */
using System;

namespace fpp220m {
    internal sealed class BCi : BCK {
        private JaK[] columns;

        private short[] formatCodes;

        public override BwF SZ() {
            BwF type = Bwg.I;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            int offset = 0;
            // A 2-byte field count starts the payload, and both arrays are sized by it before any
            // field is read.
            int count = BTr.L(data, offset);
            offset += 2;
            JaK[] result = new JaK[count];
            formatCodes = new short[count];
            // Caching applies only when context.C().qH() is false and context is a Bur that is not
            // a BiX. Otherwise every field is built from its type data.
            bool useCache = !context.C().qH() && (context is Bur && !(context is BiX));
            XKu<string, JaK> cache = useCache ? new XKu<string, JaK>() : null;
            try {
                for (int index = 0; index < count; index++) {
                    // The name spans from offset to the position v returns; end - offset - 1
                    // leaves out the byte just before end, and offset then moves to end.
                    int end = this.v(data, offset);
                    string columnName = W(data, offset, end - offset - 1);
                    offset = end;
                    long tableOid = BTr.f(data, offset);
                    offset += 4;
                    string tableId = System.Convert.ToString(tableOid);
                    string catalogName = "";
                    string schemaName = "";
                    string tableName = "";
                    JaK column = null;
                    // A table id of "0", or one that ve.gF accepts, bypasses the cache. The key
                    // comes from the format "[{0}][{1}]" with the table id and column name. A
                    // lookup succeeds when the key is already present or context.C().s returns
                    // true for that table and column.
                    if (cache != null && !ve.gF(tableId) && !tableId.Equals("0")) {
                        string format = "[{0}][{1}]";
                        string[] keyParts = new string[] { tableId, columnName };
                        string key = ve.Xw(format, keyParts);
                        if (cache.ContainsKey(key) || context.C().s(tableId, columnName, cache)) {
                            column = cache.G(key);
                        }
                    }
                    if (column == null) {
                        // Skips the 2 bytes after the table id, then reads the type id (4), size
                        // (2), modifier (4) and format (2), the same 14 bytes the cached branch
                        // steps over.
                        offset += 2;
                        long typeOid = BTr.f(data, offset);
                        offset += 4;
                        short typeSize = BTr.L(data, offset);
                        offset += 2;
                        int typeModifier = BTr.v(data, offset);
                        offset += 4;
                        formatCodes[index] = BTr.L(data, offset);
                        offset += 2;
                        string typeName = context.C().z(System.Convert.ToString(typeOid), useCache);
                        // A type name starting with "_" also passes Xrg.Q(typeName, 1) to Bor as
                        // the element type name; any other name passes null.
                        string elementTypeName = typeName != null && typeName.StartsWith("_") ? Xrg.Q(typeName, 1) : null;
                        int dataType = Bor.M(typeName, elementTypeName, typeSize, typeModifier);
                        int precision = Bor.M(typeName, elementTypeName, typeModifier);
                        int scale = Bor.R(typeName, elementTypeName, typeModifier);
                        int sqlType = Bor.j(typeName, dataType);
                        JoS typeInfo = ((uF) (object) context.C().yE()).qN().s(sqlType, dataType, precision, scale);
                        int columnSize = typeInfo.h;
                        int bufferLength = typeInfo.O;
                        int decimalDigits = typeInfo.R;
                        // The properties list holds the pair "native type" followed by the type
                        // name. Catalog, schema and table names are left empty.
                        JhP<string> properties = new JhP<string>();
                        properties.Add("native type");
                        properties.Add(typeName);
                        column = new JaK(index, catalogName, schemaName, tableName, tableName, columnName, columnName, sqlType, 0, columnSize, bufferLength, decimalDigits, false, false, false, false, false, false, false, null, null, properties);
                    } else {
                        // Skips the 12 bytes of attribute number, type oid, size and modifier
                        // (2+4+2+4), then reads the 2-byte format code.
                        offset += 12;
                        formatCodes[index] = BTr.L(data, offset);
                        offset += 2;
                        // Passes this field's index and name to JaK.l along with the cached
                        // descriptor and its values.
                        column = JaK.l(index, column.T(), column.Vt(), column.E(), columnName, column);
                    }
                    result[index] = column;
                }
            } finally {
                context.C().Eb();
            }
            // columns is assigned only after every field has been parsed, so a payload that throws
            // leaves the earlier array in place.
            columns = result;
            return data;
        }

        public JaK[] f() {
            return columns;
        }

        public short[] W() {
            return formatCodes;
        }
    }
}
