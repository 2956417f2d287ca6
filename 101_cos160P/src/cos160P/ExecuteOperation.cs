/*
 * Runs a named operation. Execute calls c on the request context, then ExecuteOperation2 from the
 * AssociationOperation base.
 */
using System.Net.Security;

namespace cos160P {
    class ExecuteOperation : AssociationOperation, ICommandHandler {
        public void Execute(RequestContext context) {
            this.c(context);
            this.ExecuteOperation2(context);
        }

        /// <summary>
        /// Returns a fixed XML info block. Unlike the other handlers, it marks the operationname
        /// input as required, alongside a wildcard input and id plus wildcard outputs.
        /// </summary>
        public string GetAssociationInfo() {
            TextBuilder builder = new TextBuilder();
            builder.UC("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            builder.UC("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            builder.UC("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.UC("<output name='id'             desc='Id of the returned entity.' />");
            builder.UC("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.UC("</rsb:info>");
            string info = builder.ToString();
            return info;
        }
   }
}
