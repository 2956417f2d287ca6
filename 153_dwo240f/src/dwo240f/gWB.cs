/*
 * Builds the rows of the sys_identity table from the result that the connection's WP returns. Each
 * result item becomes one row holding a key value, the batch string, an operation label and, for
 * failed items, an error text. Lg fills O in the order given by the static positions X, a, h and
 * q, and JE writes each row's JAL at those same positions. Items carried on the result are read as
 * attributes. Without them, the same fields are read from a LastResultInfo table opened through
 * the connection's store. With no result at all, JE returns an empty list.
 */
namespace dwo240f {
    using System;
    using MelmeTro;

    internal sealed class gWB : gVI {
        /// <summary>
        /// Positions into O and into each row's JAL. Lg and JE must use them in the same order, and
        /// O is sized to hold the highest position plus one.
        /// </summary>
        public static readonly int X = 0;
        public static readonly int a = 1;
        public static readonly int h = 2;
        public static readonly int q = 3;
		
        public gWB()
		:base("sys_identity")
        {
        }

        public override void Lg() {
            // Four slots, one per position constant. base.Lg is called only after every slot is
            // set.
            this.O = new DDW[4];
            this.O[X] = G(X, "Id", 255);
            this.O[a] = G(a, "Batch", 255);
            this.O[h] = G(h, "Operation", 255);
            this.O[q] = G(q, "Message", 255);
            base.Lg();
        }

        public override gEA<MelmeTro.RSBItem> JE(MD d, gZf f, DJu g) {
            // d must be a gVC whose Af result is an fk; otherwise these casts throw
            // InvalidCastException before any row is built.
            fk connection = (fk)(((gVC)d).Af());
            gJX lastResult = connection.WP();
            gEA<MelmeTro.RSBItem> rows = new gEA<MelmeTro.RSBItem>();
            DDW[] columns = U(this.O, null);
            JAC table = b(columns);
            if (lastResult != null) {
                // The key column name comes from l over the result's x. l returns an empty string
                // when it finds nothing, and the rows then fall back to the Id attribute or leave
                // the key unset.
                string keyColumn = l(lastResult.x(), connection);
                gEA<MelmeTro.RSBItem> results = lastResult.v();
                string batch = lastResult.F();
                gZr statement = lastResult.a();
                // The statement's U value picks the label: 4 gives INSERTED, 6 UPDATED, 3 DELETED
                // and 5 UPSERTED. Any other value, or a null statement, keeps UNKNOWN, and every
                // row of this result shares that label.
                string operation = "UNKNOWN";
                if (statement != null) {
                    if (statement.U() == (Dsf)4) {
                        operation = "INSERTED";
                    } else {
                        if (statement.U() == (Dsf)6) {
                            operation = "UPDATED";
                        } else {
                            if (statement.U() == (Dsf)3) {
                                operation = "DELETED";
                            } else {
                                if (statement.U() == (Dsf)5) {
                                    operation = "UPSERTED";
                                }
                            }
                        }
                    }
                }
                if (results != null) {
                    // Items carried on the result itself: each one yields exactly one row, with
                    // its values read by attribute name.
                    using (JAf<MelmeTro.RSBItem> enumerator = results.H()) {
                        while (enumerator.MoveNext()) {
                            MelmeTro.RSBItem result = enumerator.get_Current();
                            JAL values = new JAL(columns.Length);
                            // y is called with the column count before any o call, so all four
                            // positions can be written. Positions left unwritten, such as q for a
                            // successful item, keep whatever y put there.
                            values.y(columns.Length);
                            values.o(X, result.GetAttr(LA.Gh(keyColumn) ? "Id" : keyColumn));
                            values.o(a, batch);
                            values.o(h, operation);
                            // The message column is written only when LS on Success gives false
                            // and LA.Gh does not hold for ErrorMessage. For example, status 404
                            // with message Not found gives 404:Not found, while a message with no
                            // status code gives just FAILED.
                            if (!LA.LS(result.GetAttr("Success"), false)) {
                                string message = result.GetAttr("ErrorMessage");
                                string statusCode = result.GetAttr("ErrorStatusCode");
                                if (!LA.Gh(message)) {
                                    string info = LA.Gh(statusCode) ? "FAILED" : string.Concat(statusCode, ":", message);
                                    values.o(q, info);
                                }
                            }
                            MelmeTro.RSBItem row = new JWL(new JJY("", new JWq(false, table, values, null)), true);
                            rows.Add(row);
                        }
                    }
                } else {
                    // No item list, so the fallback path opens a source and a reader over the
                    // LastResultInfo table from the connection's store.
                    IX store = connection.Og();
                    kY source = null;
                    Bs reader = null;
                    XM columnIndex;
                    try {
                        DsJ resultTable = DsJ.i("LastResultInfo").v();
                        source = store.i(resultTable);
                        MD provider = store.H(resultTable);
                        reader = provider.gB(source, null, 0);
                        columnIndex = new XM(reader.VZ());
                    } catch (System.Exception) {
                        if (reader != null) {
                            reader.Vh();
                        }
                        if (source != null) {
                            source.OM();
                        }
                        return rows;
                    }
                    try {
                        // Column positions are looked up by name once, before the read loop.
                        // keyIndex stays -1 when no key column is known, and the Id position is
                        // then left unwritten on every row.
                        int successIndex = columnIndex.i("Success", null);
                        int statusCodeIndex = columnIndex.i("ErrorStatusCode", null);
                        int messageIndex = columnIndex.i("ErrorMessage", null);
                        int keyIndex = LA.Gh(keyColumn) ? -1 : columnIndex.i(keyColumn, null);
                        while (reader.VX()) {
                            JAL values = new JAL(columns.Length);
                            values.y(columns.Length);
                            if (keyIndex > -1) {
                                values.o(X, (string)reader.DY(keyIndex, 16));
                            }
                            values.o(a, batch);
                            values.o(h, operation);
                            // Same failure rule as the attribute path: Success is read through DY
                            // and cast to bool, and only unsuccessful rows with a message get the
                            // q column.
                            if (!(bool)reader.DY(successIndex, 3)) {
                                string message = (string)reader.DY(messageIndex, 16);
                                string statusCode = (string)reader.DY(statusCodeIndex, 16);
                                if (!LA.Gh(message)) {
                                    string info = LA.Gh(statusCode) ? "FAILED" : string.Concat(statusCode, ":", message);
                                    values.o(q, info);
                                }
                            }
                            MelmeTro.RSBItem row = new JWL(new JJY("", new JWq(false, table, values, null)), true);
                            rows.Add(row);
                        }
                    } finally {
                        // Exceptions from releasing the reader are swallowed, so the source is
                        // still released after it.
                        try {
                            reader.Vh();
                        } catch (System.Exception) {
                        }
                        if (source != null) {
                            source.OM();
                        }
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Passes d's S, l and e to f.Du and returns the U of the first parameter for which sq
        /// holds. Returns an empty string when d is null, when no parameter qualifies, or when
        /// anything in the lookup throws.
        /// </summary>
        public static string l(DsJ d, kE f) {
            string keyColumn = "";
            try {
                if (d != null) {
                    DDW[] parameters = f.Du(d.S(), d.l(), d.e());
                    for (int index = 0; index < parameters.Length; ++index) {
                        DDW parameter = parameters[index];
                        if (parameter.sq()) {
                            keyColumn = parameter.U();
                            break;
                        }
                    }
                }
            } catch (System.Exception) {
            }
            return keyColumn;
        }
    }
}
