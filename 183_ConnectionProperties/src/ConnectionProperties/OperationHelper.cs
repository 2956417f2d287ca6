/*
 * Static helpers shared by operations: storing values on the connection's state object, writing
 * column metadata rows, copying record attributes, and reflection-based construction and type
 * checks. Stored values live in ValueBox holders keyed by name inside the state taken from the
 * context's "connection" object.
 */
namespace ConnectionProperties {
    internal class OperationHelper {
        /// <summary>
        /// A mutable holder, so a stored value can change while the entry keeps the same holder.
        /// </summary>
        public sealed class ValueBox : HandleBase {
            public object Value;
            public void ClearValue() {
                this.Value = null;
            }
        }

        public static object GetValue(ContextHandle b, string c) {
            var cnx = GetConnectionState(b);
            var ret = OperationHelper.GetStoredValue(cnx, c);
            return ret;
        }

        public static object GetStoredValue(PathBuilder b, string c) {
            OperationHelper.ValueBox cntr = (OperationHelper.ValueBox)b.Get(c);
            object ret;
            // A name with no holder yields null, the same result as a holder whose value is null.
            if (cntr != null) {
                ret = cntr.Value;
            }
            else {
                ret = null;
            }

            return ret;
        }

        public static void SetValue(ContextHandle b, string c, object e) {
            OperationHelper.StoreValue(GetConnectionState(b), c, e);
        }

        public static void StoreValue(PathBuilder b, string c, object e) {
            OperationHelper.ValueBox cntr = (OperationHelper.ValueBox)b.Get(c);
            // An existing holder is reused and only its value changes; the Put that follows stores
            // it under the name either way.
            if (cntr == null) {
                cntr = new OperationHelper.ValueBox();
            }

            cntr.Value = e;
            b.Put(c, cntr);
        }

        public static PathBuilder GetConnectionState(ContextHandle b) {
            // The context's "connection" object must be a SchemaConnection, or the cast throws.
            var cnx = ((SchemaConnection)b.GetObject("connection")).GetState();
            return cnx;
        }

        /// <summary>
        /// Pushes one output row per call; TableName, ColumnName, DataTypeName and Description are
        /// always set, CatalogName and SchemaName only when non-empty.
        /// </summary>
        public static void WriteColumnMetadata(ContextHandle b, ColumnInfo c) {
            var outmessage = b.GetOutput();
            // catalog and schema are optional
            outmessage.SetAttr("@isschema", "true");
            if (!PropertyNameValidator.IsNullOrEmpty(c.GetCatalog())) {
                outmessage.SetAttr("CatalogName", c.GetCatalog());
            }

            if (!PropertyNameValidator.IsNullOrEmpty(c.GetSchema())) {
                outmessage.SetAttr("SchemaName", c.GetSchema());
            }

            outmessage.SetAttr("TableName", c.GetTable());
            outmessage.SetAttr("ColumnName", c.GetColumn());
            outmessage.SetAttr("DataTypeName", c.GetDataType());
            outmessage.SetAttr("Description", c.GetDescription());
            // Flags are written as "true" or "false" and the ordinal as a decimal string, e.g.
            // ordinal 3 becomes "3".
            outmessage.SetAttr("IsKey", c.IsKey() ? "true" : "false");
            outmessage.SetAttr("IsNullable", c.IsNullable() ? "true" : "false");
            outmessage.SetAttr("Ordinal", "" + c.GetOrdinal());
            b.PushOutput();
        }

        public static bool Enabled = false;
        public static void CopyRecord(IItem b, IItem c) {
            // Drop any in memory data
            c.SetData(null);
            // transfer input params to output for follow on processing
            c.SetWritable(b.IsWritable());
            // Every index of every attribute is copied, so a three-valued attribute keeps its
            // values at positions 0 to 2; attributes present only on the target are not removed.
            foreach (string input in b.GetAttrNames()) {
                for (int j = 0; j < b.GetAttrCount(input); j++) {
                    c.SetAttrAt(input, b.GetAttrAt(input, j), j);
                }
            }
        }

        public static object CreateInstance(System.Type b) {
            try {
                // Needs a public parameterless constructor; when there is none GetConstructor
                // returns null and the failing call is wrapped like any other error.
                return b.GetConstructor(new System.Type[] {
                }).Invoke(new object[] {
                });
            }
            catch (System.Exception e) {
                // Any construction failure is reported as a "500" QueueException with the original
                // message.
                throw new QueueException("500", PropertyNameValidator.GetMessage(e));
            }
        }

        public static bool ContainsType(object[] b, System.Type c) {
            int i = 0;
            while (i < b.Length) {
                // Matches the exact runtime type only, so a subclass instance does not count.
                if (b[i].GetType().Equals(c)) {
                    return true;
                }

                i++;
            }

            return false;
        }
    }
}
