/*
 * Base for statements whose SQL text is built from batches of rows. The constructor quotes the
 * schema and table names and asks the subclass's Yx for the full text, which becomes the
 * statement's SQL. Ib always builds an eAv executor, and k and A store and read a plain integer.
 */
namespace fpp230T
{
    internal abstract class eQm : eLu
    {
        public abstract int KT(int kind);

        protected internal abstract eeD Yx(int kind, pKJ<pKJ<object>> rows, string tableName, puJ<pWG> columns, euT connection);

        private int storedValue = 0;

        protected internal eQm(int kind, pKJ<pKJ<object>> rows, puJ<pWG> columns, euT connection, eho query) : base(null, connection, query)
        {
            // The base receives null as SQL, and the text is set here once Yx has built it from
            // the rows.
            base.i(BuildStatement(kind, rows, query.hC().k(), columns, connection));
            return;
        }

        private string BuildStatement(int kind, pKJ<pKJ<object>> rows, puD source, puJ<pWG> columns, euT connection)
        {
            string result;
            phW table;
            eeD builder;
            string quotedName;
            bool noSchema;
            string statement;
            table = source.lo();
            builder = new eeD();
            // Schema s and table t give "s"."t"; when yW.LL holds for the schema, only "t" is
            // written. Each part goes through eLu.s.
            noSchema = yW.LL(table.k());
            if (!noSchema)
            {
                builder.CS('"').CS(eLu.s(table.k())).CS("\".");
            }
            builder.CS('"').CS(eLu.s(table.V())).CS('"');
            quotedName = builder.ToString();
            statement = Yx(kind, rows, quotedName, columns, connection).ToString();
            result = statement;
            return result;
        }

        protected internal override eAy Ib(eAz type, bool option1, bool option2)
        {
            eAy result;
            // The type argument is ignored, and the executor is always made with kind 5.
            result = new eAv((eAz)0x05, option1, option2, w(), N(), this, "");
            return result;
        }

        public void k(int value)
        {
            storedValue = value;
            return;
        }

        public int A()
        {
            int value;
            value = storedValue;
            return value;
        }
    }
}
