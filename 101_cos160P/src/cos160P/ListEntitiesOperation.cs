/*
 * Lists the available entity sets. Execute calls c on the request context, then ListEntitySets
 * from the EntitySetLister base.
 */
namespace cos160P {
    class ListEntitiesOperation : EntitySetLister, ICommandHandler {
        public void Execute(RequestContext context) {
            this.c(context);
            this.ListEntitySets(context);
        }

        /// <summary>
        /// Returns a fixed XML info block with a wildcard input and three outputs per item: name,
        /// href and kind.
        /// </summary>
        public string GetInfoXml() {
            TextBuilder builder = new TextBuilder();
            builder.UC("<rsb:info                     desc='Lists the entities in OData.'>");
            builder.UC("<input name='*'               desc='There may be several inputs.' />");
            builder.UC("<output name='name'     desc='The name of the item.' />");
            builder.UC("<output name='href'     desc='The URL to the item.' />");
            builder.UC("<output name='kind'     desc='The kind of item.' />");
            builder.UC("</rsb:info>");
            string info = builder.ToString();
            return info;
        }
   }
}
