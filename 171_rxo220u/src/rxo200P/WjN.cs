/*
 * Removes the lock from a Box file by sending a {"lock":null} body through WjU.t. A FileId is
 * required.
 */
namespace rxo200P
{
	internal class WjN : qL
	{
		public string Dx()
		{
			string result = null;
			return result;
		}

		public void DD(iVj request)
		{
			string fileId = request.Lu("FileId");
			if (LF.Sk(fileId))
			{
				throw new HB("", "FileId is required.");
			}
			string body = "{\"lock\":null}";
			WjU.t(body, request, fileId);
		}
	}
}
