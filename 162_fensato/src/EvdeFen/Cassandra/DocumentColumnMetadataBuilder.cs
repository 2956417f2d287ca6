/*
 * Describes result columns by pairing each with an element of the style sheet's jY() list, so
 * names and schema come from the sheet wherever one matches. FindElement picks the element, and
 * TableName renders ece elements as text for that match. Build types and sizes each column as the
 * table builder does. Without a match it falls back to the column's own name and the sheet's
 * js().E() schema.
 */
using System;

namespace EvdeFen.Cassandra
{
    using CassandraException = System.Exception;
    internal sealed class DocumentColumnMetadataBuilder : ColumnMetadataBuilder
    {
        private eIg styleSheet;

        public DocumentColumnMetadataBuilder(string name, string catalog, HHI define, vz data, eIg styleSheet)
          : base(catalog, define, data)
        {
            this.styleSheet = styleSheet;
        }

        /// <summary>
        /// Forms a metadata collection from the supplied collection by matching against schema.
        /// </summary>
        /// <param name="columns">
        /// The incoming column collection.
        /// </param>
        /// <returns>
        /// Instance with metadata.
        /// </returns>
        public override eDD[] Build(ResultColumn[] columns)
        {
            int length = columns.Length;
            ewH<ewc> schema = this.styleSheet.jY();
            eDD[] results = new ejL[length];

            for (int i = 0; i < length; i++)
            {
                ResultColumn column = columns[i];

                string prefix = base.prefix;
                string catalog = this.catalog;
                ewc metadata = FindElement(column, schema);
                // The schema comes from the matched element's lG().E() when it has an lG(), else
                // from the style sheet's js().E().
                string schemaName = metadata != null && metadata.lG() != null ? metadata.lG().E() : this.styleSheet.js().E();
                // A matched element supplies L() and f() for the two name arguments; without a
                // match both take the column name.
                string tableName = metadata != null ? metadata.L() : column.GetName();
                string columnName = metadata != null ? metadata.f() : column.GetName();
                int type = column.GetDataType();

                string typeName = HLR.L(type);
                int providerSpecificType = HLR.y(type);

                if (type == 14 && config.czd)
                {
                    providerSpecificType = 16;
                }

                enP size = this.sizes.D(providerSpecificType, providerSpecificType == 16 ? config.cyx : -1, -1, -1);

                int octetLength = size.bqu;
                int displayLength = size.i;
                int scale = size.q;

                if (providerSpecificType == 7)
                {
                    displayLength = config.O;
                    octetLength = config.O;
                    scale = config.cyy;
                }

                bool snullable = true;
                kDc collection = new kDc();
                collection.f("SystemDataType", typeName);

                results[i] = new ejL(i, prefix, catalog, schemaName, schemaName, columnName, tableName, providerSpecificType, 0, octetLength, displayLength, scale, false, false, false, snullable, false, false, false, null, null, eje.O(null, collection));
            }
            return results;
        }

        /// <summary>
        /// Returns the first element, in list order, for which nR.lF holds between the column name
        /// and element.L(), then element.f(). For ece elements it also tries the rendered TableName
        /// text and that text prefixed with "system.". It returns null when none holds, and the
        /// enumerator is disposed on every exit, including an early return.
        /// </summary>
        private static ewc FindElement(ResultColumn column, ewH<ewc> schema)
        {
            ewF<ewc> e = schema.L();
            ewc element;
            string name;

            try
            {
                while (e.MoveNext())
                {
                    element = e.Current;

                    if (nR.lF(column.GetName(), element.L()))
                    {
                        return element;
                    }
                    else if (nR.lF(column.GetName(), element.f()))
                    {
                        return element;
                    }
                    else if ((object)element is ece)
                    {
                        name = TableName((ece)(object)element);

                        if (nR.lF(column.GetName(), name))
                        {
                            return element;
                        }
                        else if (nR.lF(column.GetName(), "system." + name))
                        {
                            return element;
                        }
                    }
                }
            }
            finally
            {
                if (e != null)
                {
                    ((IDisposable)e).Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Renders a fresh ece made from query.f() and query.M() with HLu.Uw; any exception thrown
        /// while rendering gives "" instead of reaching Build.
        /// </summary>
        private static string TableName(ece query)
        {
            HLu writer = new HLu(false, false);

            ece statement = new ece(query.f(), query.M());
            string output;

            try
            {
                output = writer.Uw(statement);
            }
            catch (CassandraException)
            {
                output = "";
            }
            return output;
        }
    }
}
