/*
 * Reads one clause from a Pdo parser into four fields: CONNECTION SCHEMA CACHE, SCHEMA CACHE, MAX
 * CONNECTIONS with an integer, or a bare name. The public constructor parses at once through E.
 * The private one skips parsing, so AD can build a bare instance and fill it through Ir.
 */
using System;

namespace ks230A {
    public class Pdi : PoS {
        private bool schemaCache = false;
        private bool connectionSchemaCache = false;
        private string target = null;
        private int maxConnections = -1;

        public Pdi(Pdo parser, oF context) : base(context) => E(parser);
        private Pdi(oF context) : base(context) { }

        /// <summary>
        /// Only one branch runs, so the other fields keep their defaults; after MAX CONNECTIONS,
        /// for example, n and y stay false and H stays null.
        /// </summary>
        public void E(Pdo parser) {
            parser.n();
            var token = parser.X();
            if (token.H("CONNECTION")) {
                parser.n();
                parser.k("SCHEMA");
                parser.k("CACHE");
                connectionSchemaCache = true;
            } else if (token.H("SCHEMA")) {
                parser.n();
                parser.k("CACHE");
                schemaCache = true;
            } else if (token.H("MAX")) {
                parser.n();
                parser.k("CONNECTIONS");
                // Any exception here becomes the integer syntax error, including the overflow
                // int.Parse raises on text such as 99999999999.
                try {
                    token = parser.n();
                    maxConnections = int.Parse(token.T);
                } catch (Exception) {
                    throw parser.E(PgP.P("Syntax error near [{0}]. Expected an integer value.", token.T));
                }
            } else {
                parser.n();
                target = token.T;
                // A name is accepted only when parser.j returns true after it.
                if (!parser.j()) {
                    throw parser.E(PgP.P("Syntax error near [{0}]", token.T));
                }
            }
        }
        public bool n() => schemaCache;
        public bool y() => connectionSchemaCache;
        public string H() => target;
        public int X() => maxConnections;
        public override object AD()
        {
            var copy = new Pdi((oF)null);
            copy.Ir(this);
            object result = copy;
            return result;
        }

        protected override void Ir(PoS source)
        {
            base.Ir(source);
            var other = (Pdi)source;
            schemaCache = other.schemaCache;
            connectionSchemaCache = other.connectionSchemaCache;
            target = other.target;
            maxConnections = other.maxConnections;

        }

        /// <summary>
        /// Visits nothing.
        /// </summary>
        public override void JB(Pbd visitor)
        {
        }
    }
}
