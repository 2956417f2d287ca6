/*
 * Fills a static settings table n in the static constructor with fixed provider settings: batch
 * operations and metadata caching on, transactions off, a single DOCUMENT object type, one schema
 * script name, a dialect type and a column-type property mapping. It also registers two operation
 * types in v under upper-case names. T builds a chain of objects, each constructed around the
 * previous one, and g returns a new OAR.
 */
using dds240O;

namespace dds240O
{
    internal class OsA
    {
        public static gUk<string, System.Type> v = new gUk<string, System.Type>();

        /// <summary>
        /// t starts as null, and the static constructor leaves it that way.
        /// </summary>
        public static gUk<string, System.Type> t = null;

        public static ggV n = new ggV();

        static OsA()
        {
            OsA.n.g(ggB.SupportsBatchOperations, true);
            OsA.n.g(ggB.SupportsMetadataCaching, true);
            OsA.n.g(ggB.IdentifierQuoting, LgO.I);
            OsA.n.g(ggB.CaseSensitivity, LAk.cbk);
            OsA.n.g(ggB.IndexColumnNames, new string[]
            {
                "SecondaryIndexName"
            });
            OsA.n.g(ggB.SupportsSchemaDiscovery, true);
            OsA.n.g(ggB.SchemaScriptNames, new string[]
            {
                "CreateSchema.RSB"
            });
            OsA.n.g(ggB.SqlDialectType, typeof(OAX));
            OsA.n.g(ggB.ColumnTypeProperties, new string[]
            {
                "DynamoDBType=dyndb_type"
            });
            OsA.n.g(ggB.SupportsTransactions, false);
            OsA.n.g(ggB.ObjectTypes, new string[]
            {
                "DOCUMENT"
            });
            OsA.v.F("COREOPS.CREATESCHEMA", typeof(PB));
            OsA.v.F("MELMETRO.DYNAMODBADOOPS.PROVIDEROPERATIONCALLER", typeof(OsR));
        }

        /// <summary>
        /// When b is ggW.b, the chain is LFR, LFX, geU and LLe inside Pq. Any other value skips geU
        /// and LLe and wraps LFX directly in Pq.
        /// </summary>
        public static jz T(mI a, ggW b)
        {
            jz result;
            bool flag = b == ggW.b;
            if (flag)
            {
                LFR lFR = new LFR(a, null);
                LFX lFX = new LFX(a, lFR);
                geU geU = new geU(a, lFX);
                LLe lLe = new LLe(a, geU);
                Pq pq = new Pq(a, lLe, new Oqj());
                result = pq;
            }
            else
            {
                LFR lFR = new LFR(a, null);
                LFX lFX = new LFX(a, lFR);
                Pq pq = new Pq(a, lFX, new Oqj());
                result = pq;
            }
            return result;
        }

        public static OsV g()
        {
            OsV acp = new OAR();
            return acp;
        }
    }
}
