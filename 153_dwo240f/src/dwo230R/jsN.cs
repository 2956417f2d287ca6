/*
 * Exec requires FileId and hands jRp.C a JSON body that sets lock to null, together with the
 * context and the id.
 */
using MelmeTro;

namespace dwo230R
{
	internal class jsN : RSBOperation
	{
		public string Info()
		{
			string s = null;
			return s;
		}
		public void Exec(RSBContext context)
		{
				string fileId = context.GetInput("FileId");
				if (KK.aG(fileId))
				{
					throw new RSBException("", "FileId is required.");
				}

				string request = "{\"lock\":null}";
				jRp.C(request, context, fileId);
			}
		}
	}
