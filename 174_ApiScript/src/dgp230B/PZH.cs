/*
 * Wraps an MH model and memoizes its per-table column and key lookups in dictionaries keyed by
 * PbL.k(catalog, schema, table), plus its two string lookups. Key lookups swallow any exception
 * from the model. Null or empty key results are returned without being cached, so the next call
 * queries the model again. k() drops every cached value so later calls go back to the model.
 */
namespace dgp230B {
    using System;

    // a metadata model that caches calls into its wrapped model
    internal sealed class PZH : FR {
        private readonly MH model;
        private string cachedMO;
        private string cachedMg;
        /// <summary>
        /// Column results are cached whatever they contain, unlike the two key caches below.
        /// </summary>
        private jsG<string, FH> columnCache = new jsG<string, FH>();
        private jsG<string, PsG> keyCache = new jsG<string, PsG>();
        private jsG<string, PsG> referenceKeyCache = new jsG<string, PsG>();
        public PZH(MH wrappedModel) {
            model = wrappedModel;
        }

        public jWj[] uP(string catalog, string schema, string table) {
            string key = PbL.k(catalog, schema, table);

            // The first call for a table stores the wrapped FH; later calls return c() from that
            // cached FH without touching the model.
            if (!columnCache.ContainsKey(key)) {
                columnCache.J(key, new FH(model.uC(catalog, schema, table)));
            }

            return columnCache.X(key).c();
        }

        public jPX[] uO(string catalog, string schema, string table) {
            string key = PbL.k(catalog, schema, table);

            if (!keyCache.ContainsKey(key)) {
                jPX[] keys = new jPX[0];

                try {
                    // A model that is also a cc is read through i(...).k() rather than uN, and
                    // that path is tried first.
                    if (model is cc) {
                        keys = ((cc)model).i(catalog, schema, table).k();
                    } else {
                        keys = model.uN(catalog, schema, table);
                    }
                } catch (Exception) {
                    // swallow and inform the user the error cannot be resolved and leave it to DME to raise an error
                }

                // An exception leaves keys as the empty array set above, so it ends up in the
                // empty branch below and is not cached.
                if (keys == null) {
                    return new jPX[0];
                }

                // Empty results are also not stored, so a table with no keys is queried again on
                // every call.
                if (keys.Length == 0) {
                    return keys;
                }

                keyCache.J(key, new PsG(keys));
            }

            return keyCache.X(key).k();
        }

        public jPX[] ug(string catalog, string schema, string table) {
            string key = PbL.k(catalog, schema, table);

            if (!referenceKeyCache.ContainsKey(key)) {
                jPX[] keys = new jPX[0];

                try {
                    if (model is cc) {
                        // Reference keys follow the same rules as uO: a cc model is read through
                        // G(...).k(), and null, empty or failed results are not cached.
                        keys = ((cc)model).G(catalog, schema, table).k();
                    } else {
                        keys = model.uH(catalog, schema, table);
                    }
                } catch (Exception) {
                    // swallow and inform the user the error cannot be resolved and leave it to DME to raise an error
                }

                if (keys == null) {
                    return new jPX[0];
                }

                if (keys.Length == 0) {
                    return keys;
                }

                referenceKeyCache.J(key, new PsG(keys));
            }

            return referenceKeyCache.X(key).k();
        }

        /// <summary>
        /// Always an empty array; the model is never asked.
        /// </summary>
        public jPI[] uY(string catalog, string schema, string table) {
            return new jPI[0];
        }

        public string MO() {
            // A null from NI() is not remembered, so NI() is called again on the next call.
            if (cachedMO == null) {
                cachedMO = model.NI();
            }

            return cachedMO;
        }

        public string Mg() {
            if (cachedMg == null) {
                cachedMg = model.Nr();
            }

            return cachedMg;
        }

        /// <summary>
        /// After this, every cache is empty, and the next call of each method goes back to the
        /// model.
        /// </summary>
        public void k() {
            keyCache.Clear();
            referenceKeyCache.Clear();
            columnCache.Clear();
            cachedMO = null;
            cachedMg = null;
        }
    }
}
