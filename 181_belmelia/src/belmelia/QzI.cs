/*
 * Holds a static property table, built once in the static constructor with a single entry under
 * key 35; c copies every entry onto a target.
 */
namespace belmelia
{
    using belmelia;

    internal class QzI
    {
        private static vJd<vvW, object> columnProperties;

        public QzI()
        {
        }

        public static void c(vvM target)
        {
            QzI.ApplyProperties(target, QzI.columnProperties);
        }

        /// <summary>
        /// Walks the entries and calls target.i with each key and its value.
        /// </summary>
        private static void ApplyProperties(vvM target, vJd<vvW, object> properties)
        {
            QOJ entries = rH.DH<vvW, object>(properties);
            while (entries.yf())
            {
                vvW key = (vvW) entries.yC();
                target.i(key, properties.b(key));
            }
        }

        static QzI()
        {
            QzI.columnProperties = new vJd<vvW, object>();
            QzI.columnProperties.k((vvW) 35, new string[] { "ColumnType=other:odatacolumntype" });
        }
    }
}
