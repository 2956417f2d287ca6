/*
 * Requires a FileId input, then passes dcx.b a JSON body that sets lock to null, together with the
 * context and that id.
 */
namespace dwo200f
{
  using MelmeTro;

  internal class dcS : MelmeTro.RSBOperation
  {
    public string Info()
    {
      string result = null;
      return result;
    }

    public void Exec(MelmeTro.RSBContext context)
    {
      string fileId = context.GetInput("FileId");
      if (Hv.xz(fileId))
      {
        throw new RSBException("", "FileId is required.");
      }
      string body = "{\"lock\":null}";
      dcx.b(body, context, fileId);
    }
  }
}
