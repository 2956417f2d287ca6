/*
 * Handles items for one table: TO reads the table name and query object from the context, gets a
 * sink from IO.G and resets the mapping. Tq must follow TO; its first item builds the mapping
 * through IO.l from the key index, sink and query, then every item's values pass through IO.m.
 */
using MelmeTro;

namespace dwo240f
{
    internal class JXu : JXM
    {
        private JAC mapping;
        private bool initialized = false;
        private dwo240f.gZr query;
        private dwo240f.XM sink = new dwo240f.XM();

        public override void TO(MelmeTro.RSBContext context)
        {
            string tableName;
            tableName = (string)context.GetInput("transform:tableName");
            query = (dwo240f.gZr)context.GetObject("query");
            sink = dwo240f.IO.G(context, tableName);
            {
                mapping = new JAC();
                initialized = false;
            }
        }

        public override void Tq(MelmeTro.RSBItem data)
        {
            if (!initialized)
            {
                dwo240f.IO.l((JAC)data.GetKeyIndex(), this.sink, query.b(), mapping, ("other:mirror"));
                initialized = true;
            }
            dwo240f.IO.m((JAC)data.GetKeyIndex(), (JAL)data.GetValues(), mapping);
        }
    }
}
