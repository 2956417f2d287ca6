/*
 * Deletes one Box file by id. Exec reads FileID and prepares a DELETE on files/{id} through
 * BoxApiRequest. It pushes a Success item only when the reply status is 200 or 204.
 */
using System.Web;
using System.Net.Security;
namespace dwo230R
{
	internal class DeleteFileOperation : MelmeTro.RSBOperation
	{

		private int statusCode;
		private string fileId;
		public void Exec(MelmeTro.RSBContext context)
		{
			this.fileId = context.GetInput("FileID");
			BoxApiRequest request = new BoxApiRequest(context);
			request.SetMethod("DELETE");
			request.SetPath("files/" + this.fileId);
			request.SetBody("");
			// The id check runs after the request is configured but before Send, so a rejected id
			// never reaches the network. Any status other than 200 or 204 pushes nothing and
			// raises nothing here.
			if (KK.aG(this.fileId))
			{
				
				string source = "Box | DeleteResource";
				string format = "Column {0} is required";
				object[] arguments = new object[1] { "FileID" };
				throw jRI.T(source, format, arguments);
			}
			request.Send();
			statusCode = request.GetStatusCode();
			if ((statusCode == 200 || statusCode == 204))
			{
				context.GetOutputItem();
				context.SetOutput("Success", "true");
				context.PushItem();
			}
		}
		public string Info()
		{
			string info = null;
			return info;
		}


	}
}
