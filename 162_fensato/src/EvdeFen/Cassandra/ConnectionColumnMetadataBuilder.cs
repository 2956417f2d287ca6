/*
 * Builds column descriptions for the columns a style sheet lists by looking each one up in the
 * metadata the backend connection returns. The catalog is the sheet's js().g() when that is not
 * null, otherwise define.W. Build fetches conn.rc for that catalog and js().i(), then matches each
 * jY() element's f() against g() of the fetched entries, taking the first match. Results keep the
 * sheet's order, and a name with no match throws. Each result is made by ejL.T, with js().E() as
 * catalog when js().Ni() holds, else js().i().
 */
using System;

namespace EvdeFen.Cassandra
{
    using CassandraException = System.Exception;
    internal sealed class ConnectionColumnMetadataBuilder : ColumnMetadataBuilder
    {
        /// <summary>
        /// The backend connection.
        /// </summary>
        private readonly Ic conn;

        private readonly eIg styleSheet;

        public ConnectionColumnMetadataBuilder(Ic conn, eIg styleSheet, HHI define, vz data)
            : base(styleSheet.js().g() != null ? styleSheet.js().g() : define.W, define, data)
        {
            this.conn = conn;
            this.styleSheet = styleSheet;
        }

        public override eDD[] Build(ResultColumn[] columns)
        {
            eIR schema = styleSheet.js();

            string catalog = schema.g() != null ? schema.g() : this.catalog;

            eDD[] metadata = conn.rc(null, catalog, schema.i());

            ewH<ewc> schema2 = styleSheet.jY();
            eDD[] results = new eDD[schema2.n()];
            string catalog2 = schema.Ni() ? schema.E() : schema.i();

            for (int i = 0; i < schema2.n(); i++)
            {
                ewc e2 = schema2.q(i);

                eDD metadata2 = null;

                for (int j = 0; j < metadata.Length; j++)
                {
                    if (e2.f().Equals(metadata[j].g()))
                    {
                        metadata2 = metadata[j];
                        break;
                    }
                }

                if (metadata2 == null)
                {
                    string message = "Invalid column name '{0}'.";

                    throw new CassandraException(Bq.K(message, new object[] { e2.f() }));
                }

                results[i] = (ejL.T(i, metadata2.R(), catalog2, metadata2.g(), e2.L(), metadata2));
            }
            return results;
        }
    }
}
