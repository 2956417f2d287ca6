/*
 * Deletes a file by ID. The request gets method DELETE and path files/{FileID} before FileID is
 * checked, but a blank ID still throws before the request runs. A Success row is pushed only for
 * status 200 or 204; any other code pushes nothing.
 */
using MelmeTro;

namespace dwo240f
{
    internal class Jhg : MelmeTro.RSBOperation
    {
        private int statusCode;
        private string fileId;
        public void Exec(MelmeTro.RSBContext context)
        {
            this.fileId = context.GetInput("FileID");
            JhE request = new JhE(context);
            request.U("DELETE");
            request.m("files/" + this.fileId);
            request.Q("");
            if (LA.Gh(this.fileId))
            {
                throw JXY.c("Box | DeleteResource", "Column {0} is required", "FileID");
            }
            request.m();
            statusCode = request.R();
            if (statusCode == 200 || statusCode == 204)
            {
                context.GetOutputItem();
                context.SetOutput("Success", "true");
                context.PushItem();
            }
        }
        public string Info()
        {
            return null;
        }
    }
}
