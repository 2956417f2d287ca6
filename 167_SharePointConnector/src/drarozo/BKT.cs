/*
 * Chooses the reader for a query: BKG when the table's metadata flags it as a version view,
 * otherwise BKA, and hands it to context.kO.
 */
namespace drarozo
{
    internal class BKT : yB
    {
        public void Xv(AyI context)
        {
            GKr query = (GKr)context.kd("query");
            GuA table = query.o().au();
            Kw connection = (Kw)context.kd("connection");
            string tableName = table.y();
            GpM tables = connection.g(table.U(), table.o(), tableName, true);
            if (tables.V(tableName) && lT.Ds(tables.HO(tableName, "isversionview"), false))
            {
                context.kO(new BKG());
            }
            else
            {
                context.kO(new BKA());
            }
        }

        public string qf()
        {
            string result = "";
            return result;
        }
    }
}
