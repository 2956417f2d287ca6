/*
 * Produces one output row per entity set or singleton from an OData service. Execute sets up the
 * inherited query, passes the context, a ResponseSchema, Query and this object to context.WQ, then
 * walks Records. Records holds whatever ReceiveRow was given. For each kept record, name, href and
 * kind go through context.uT and the row ends with context.Ve.
 */
namespace ODataConnector {
    internal class ListEntitiesOperation : ODataQueryBuilder, ICommand, IResultSink {
        public void Execute(ReaderContext context) {
            Initialize(context);
            context.WQ(new ResponseSchema(), Query, this);
            // Records are read in the order ReceiveRow appended them.
            for (int index = 0; index < Records.I(); index++) {
                EntityRecord record = (EntityRecord)Records.G(index);
                string kind = record.re("kind") ?? "EntitySet";
                // Only "EntitySet" and "Singleton" entries become output rows; other kinds, such
                // as function imports, are dropped. A record without "kind" is an entity set.
                if (kind.Equals("EntitySet") || kind.Equals("Singleton")) {
                    context.uT("name", record.re("name"));
                    context.uT("href", record.re("href"));
                    context.uT("kind", kind);
                    context.Ve();
                }
            }
        }
        public string Describe() {
            TextBuilder builder = new TextBuilder();
            builder.rQ("<rsb:info                     desc='Lists the entities in OData.'>");
            builder.rQ("<input name='*'               desc='There may be several inputs.' />");
            builder.rQ("<output name='name'     desc='The name of the item.' />");
            builder.rQ("<output name='href'     desc='The URL to the item.' />");
            builder.rQ("<output name='kind'     desc='The kind of item.' />");
            builder.rQ("</rsb:info>");
            string info = builder.ToString();
            return info;
        }
        public void ReceiveRow(EntityRecord record) {
            Records.Add(record);
        }
        /// <summary>
        /// Never cleared by Execute, so running Execute twice on one instance would emit the
        /// earlier records again.
        /// </summary>
        internal ObjectList Records = new ObjectList();
        public ListEntitiesOperation() {
        }
    }
}
