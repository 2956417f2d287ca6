/*
 * Releases the document behind the handle input, throwing an RSBException when LA.Gh holds for the
 * handle.
 */
using MelmeTro;

namespace dwo240f
{
	internal class VBO : RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}
		public void Exec(RSBContext context)
		{
			string handle = context.GetInput("handle");
			if (LA.Gh(handle))
			{
				throw new RSBException("Close", "Handle required by Close operation");
			}
			VBB.U(handle);
		}
	}
}
