namespace ralriRen {
    using System;

    /// <summary> 
    /// A base class for a standard XML SAX2 ContentHandler that will process any
    /// SOAP messages returned from Microsoft Dynamics CRM 4.0.  It is not driver specific.
    /// </summary>
    internal class BxB : HP {

        private Hx parser = null;

        /// <summary>
        /// Paths are matched against the full slash-joined path with prefixes removed, for example
        /// "/Envelope/Body/X".
        /// </summary>
        public void g(String elementPath) {
            elementPaths.Add(elementPath);
        }

        // Invoked by RSB code when parsing a SOAP response
        public Boolean d(String response) {
            parser = new Hx(this);
            parser.B(false);
            parser.P(false);
            parser.o("CacheContent=false");
            parser.o("CheckPendingException=false");
            parser.f(response);
            // v collects decoding errors from Qb. An empty v means success.
            return v.g() == 0;
        }

        public String c() {
            return "" + v;
        }
        public String M(String path) {
            return L(path, 0);
        }
        /// <summary>
        /// Returns the number of values recorded for the path, or 0 when the path was never
        /// matched.
        /// </summary>
        public int f(String path) {
            return H(path) != null ? H(path).i() : 0;
        }

        /// <summary>
        /// Returns null both for a path that was never matched and for an index out of range, so a
        /// null result does not tell the two cases apart.
        /// </summary>
        public String L(String path, int index) {
            BVA<String> tuple = H(path);
            return tuple != null && index >= 0 && index < tuple.i() ?
              tuple.P(index) : null;
        }

        /// <summary>
        /// Returns the values saved for the given element path, or null if there are none.
        /// </summary>
        /// <param name="path"></param>
        public BVA<string> H(String path) {
            if (elementValues.ContainsKey(path)) {
                BVA<String> tuple = elementValues.c(path);
                return tuple;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Adds the element name, without its prefix, to the path. It captures text only when the
        /// new path matches a chosen path.
        /// </summary>
        public virtual void D(String uri, String qname, String localName, Boolean isEmpty) {

            // Strip or lose the prefix
            qname = y(qname);


            // Append the qname to the element path.
            q.tD("/").tD(qname);

            String currentPath = "" + q;

            // The search stops at the first match. One match is enough to start capturing.
            foreach (String path in elementPaths) {
                if (BEM.e(path, currentPath)) {
                    cjm = true;
                    break;
                }
            }

        }

        /// <summary>
        /// Subclasses implement this.  The subclasses are the only ones that know what to expect of
        /// the SOAP element.  This is not for error/conditional checking.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="qname"></param>
        /// <param name="localName"></param>
        /// <param name="isEmpty"></param>
        public virtual void p(String uri, String qname, String localName, Boolean isEmpty) {

            // Strip or lose the prefix
            qname = y(qname);

            // Save the element and value (for SOAPStructures processing)
            if (cjm) {
                // The finally block always clears the capture flag and the buffer, so text never
                // carries over into the next element even if storing the value fails.
                try {
                    String currentPath = "" + q;
                    if (elementValues.ContainsKey(currentPath)) {
                        elementValues.c(currentPath).Add(B.ToString());
                    }
                    else {
                        var values = new BVA<String>();
                        values.Add(B.ToString());
                        elementValues.c(currentPath, values);
                    }
                }
                finally {
                    cjm = false;
                    B = new BEA();
                }
            }

            // Removes "/" plus the name. This relies on the prefix being stripped the same way as
            // in D, or the path gets out of step.
            var length = q.g() - (qname.Length + 1);
            q.H(length);
        }

        /// <summary>
        /// Text is decoded as utf-8 and then passed through BYn.kE before being added. A decoding
        /// error is recorded in v rather than thrown, which makes d return false.
        /// </summary>
        public void Qb(byte[] data) {
            if (cjm) {
                try {
                    B.tD(BYn.kE(BYn.Sw(data, charset)));
                }
                catch (BYA e) {
                    v.tD(BYn.On(e));
                }
            }
        }

        public void Qt(String text) {

        }
        public void QV(String text) {

        }
        public void WK(int code, String text) {

        }
        public void WX(String name, String[] values) {

        }
        public void Qr(String text) {

        }
        public void Qu(String text) {

        }
        public void QO(String text) {

        }

        /// <summary>
        /// Text that arrives through this callback is added to the buffer as it is, without
        /// decoding.
        /// </summary>
        public void WS(String name, String text) {
            if (cjm) {
                B.tD(text);

            }
        }
        public void WZ(String name, String text) {

        }

        /// <summary>
        /// Lose the namespace prefixes
        /// </summary>
        /// <param name="qName"></param>
        /// <returns></returns>
        protected internal String y(String qName) {
            // For "a:Body" the result is "Body". A name with no colon is returned unchanged.
            var colon = qName.IndexOf(':');
            return colon > -1 ? BEM.f(qName, colon + 1) : qName;
        }

        protected internal BEA q = new BEA();   // Element hierarchy encountered
        protected internal BEA B = new BEA();   // Data encountered
        protected internal Boolean cjm = false; //Actively processing a data element
        protected internal BEA v = new BEA();

        private BVA<String> elementPaths = new BVA<String>();
        private BEf<String, BVA<String>> elementValues = new BEf<String, BVA<String>>();
        private String charset = "utf-8";
    }

    /// <summary> 
    /// Uses the same logic as the SOAPParser, but only adds the desired records to the RecordSet.  Note, that in this case, this 
    /// driver is really "describing" the EntitySet as well.  Hence, this class uses the term "concrete" to refer to the EntitySet 
    /// in question, and "virtual" to refer to the metadata information, RecordSets, SOAP request made, etcetera.
    /// </summary>
    internal class Bxf : BxB {
        /// <summary>
        /// Return the virtual attributes or virtual columns used in an InfoSchema SchemaRead.
        /// </summary>
        /// <returns>The virtual attributes (columns).</returns>
        public BEB q() {
            return cjq;
        }

        /// <summary>
        /// Return the concrete attributes or concrete columns used in a WSDL Describe.
        /// </summary>
        /// <returns>The concrete attributes (columns).</returns>
        public BEB g() {
            return b;
        }

        /// <summary>   Sets the precision of the CRM's money fields per the given specified setting, which is an integer. </summary>
        /// <param name="pricingDecimalPrecision">  Per CRM's documentation, 0,1,2,3, or 4. </param>
        /// <param name="defaultScale"> The org's defined money precision.  Per CRM's documentation, 0,1,2,3, or 4. </param>
        /// <param name="indicator"> An indicator. </param>
        /// <returns> The precision to use. </returns>
        protected internal int c(int pricingDecimalPrecision, int defaultScale,
          String indicator) {
            if (indicator.Equals("1")) {
                return defaultScale;
            }
            else if (indicator.Equals("2")) {
                return 4;
            }

            return pricingDecimalPrecision;
        }

        /// <summary> Computes the number of digits of the value range, plus the given precision. </summary>
        /// <param name="txt"> The first value in question. </param>
        /// <param name="txt2"> The second value in question. </param>
        /// <param name="precision"> The number of digits after the decimal point </param>
        /// <returns> int </returns>
        protected internal int d(String txt, String txt2, int precision) {
            var digits = 0;

            if (txt.StartsWith("-")) {
                digits = txt.Length - 1;
            }
            else {
                digits = txt.Length;
            }

            if (txt2.StartsWith("-")) {
                if (txt2.Length - 1 > digits) {
                    digits = txt2.Length - 1;
                }
            }
            else if (txt2.Length > digits) {
                digits = txt2.Length;
            }

            // Throws when both bounds are empty or are only "-".
            if (digits <= 0) {
                throw Bni.i("DescribeEntityException", "The scale for the type was invalid.");
            }

            if (precision > 0) {
                digits += precision;
            }

            return digits;
        }

        /// <summary>   Sneaks in the extra Name column for the CRM AttributeTypes that need it.      </summary>
        protected internal void j(
          String tableName,
          String tableSchemaName,
          String columnName,
          String columnSchemaName,
          String columnType,
          String displayName,
          String description,
          int precision,
          int scale,
          int size,
          String values,
          String lookupDisplayName, String primaryKey) {
            // Sneak in the extra columns for OwnerType, CustomerType, or LookupType

            if (columnType.Equals("Owner") || columnType.Equals("Lookup") ||
              columnType.Equals("Customer")) {
                var idColumn = new ColumnInfo(
                  tableName, tableSchemaName, "false",
                  columnName + InputNames.Wh, columnSchemaName + InputNames.WE,
                  columnType, displayName, description, -1, -1, BPd.Q, "");
                cjq.q((columnName + InputNames.Wh), idColumn);

                var logicalNameColumn = new ColumnInfo(
                  tableName, tableSchemaName, "false",
                  columnName + InputNames.WO, columnSchemaName + InputNames.Wu,
                  columnType, lookupDisplayName, "", -1, -1, BPd.cjb, values);
                cjq.q((columnName + InputNames.WO), logicalNameColumn);

                var nameColumn = new ColumnInfo(
                  tableName, tableSchemaName, "false",
                  columnName + InputNames.Wf, columnSchemaName + InputNames.Wc,
                  columnType,
                  "",
                  "",
                  -1,
                  -1,
                  size,
                  "");
                cjq.q((columnName + InputNames.Wf), nameColumn);
            }
            else if (columnType.Equals("PartyList")) {
                var idColumn = new ColumnInfo(
                  tableName, tableSchemaName, "false",
                  columnName + InputNames.Wi, columnSchemaName + InputNames.WL,
                  columnType, displayName, description, -1, -1, -1, "");
                cjq.q((columnName + InputNames.Wi), idColumn);

                var logicalNameColumn = new ColumnInfo(
                  tableName, tableSchemaName, "false",
                  columnName + InputNames.WY, columnSchemaName + InputNames.WG,
                  columnType, "", "", -1, -1, -1, values);
                cjq.q((columnName + InputNames.WY), logicalNameColumn);

                var nameColumn = new ColumnInfo(
                  tableName, tableSchemaName, "false",
                  columnName + InputNames.Wj, columnSchemaName + InputNames.WT,
                  columnType, "", "", -1, -1, -1, "");
                cjq.q((columnName + InputNames.Wj), nameColumn);
            }
            else {
                // Only plain columns can be the primary key, and the match ignores case. The extra
                // columns are always "false".
                var column = new ColumnInfo(
                 tableName, tableSchemaName, columnName.ToLower().Equals(primaryKey.ToLower())
                                  ? "true" : "false",
                 columnName, columnSchemaName, columnType, displayName, description,
                 precision, scale, size, values);
                cjq.q(columnName, column);
            }
        }

        // Column metadata (not the RecordSet)
        // This is the key to our map is the colname 
        public BEB cjq = new BEB();

        // Column metdata (not the RecordSet)
        // This is the key to our map is the colname
        public BEB b = new BEB();
    }
}
