/*
 * Delete command handler. Execute calls c on the request context before DeleteRecords from the
 * base class.
 */
using System.Net.Security;

namespace cos160P {
    class DeleteOperation : DeleteOperation2, ICommandHandler {
        public void Execute(RequestContext context) {
            this.c(context);
            this.DeleteRecords(context);
        }

        /// <summary>
        /// Returns a fixed XML info block with a wildcard input and id plus wildcard outputs. It is
        /// assembled one UC call per line, and the result does not depend on any state.
        /// </summary>
        public string GetDeleteInfo() {
            TextBuilder builder = new TextBuilder();
            builder.UC("<rsb:info                     desc='Searches for an entity given an object type and entity name.'>");
            builder.UC("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.UC("<output name='id'             desc='Id of the returned entity.' />");
            builder.UC("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.UC("</rsb:info>");
            string info = builder.ToString();
            return info;
        }
   }
}
