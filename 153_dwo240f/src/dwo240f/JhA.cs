/*
 * Locks a Box file. Exec reads FileId, ExpiresAt and PreventDownload and builds a JSON body under
 * /json/lock with type lock, an optional reformatted expiry and the download flag. It hands the
 * serialized body to c, which sends it to the file's endpoint and pushes one Success=true row.
 */
namespace dwo240f
{
  internal class JhA : MelmeTro.RSBOperation
  {
    internal static int[] C;

    public string Info()
    {
      string str = (string) null;
      return str;
    }

    public void Exec(MelmeTro.RSBContext context)
    {
      string fileId = context.GetInput("FileId");
      if (LA.Gh(fileId))
        throw new MelmeTro.RSBException("", "FileId is required.");
      string expiresAtInput = context.GetInput("ExpiresAt");
      bool preventDownload = LA.LS(context.GetInput("PreventDownload"), false);
      OD body = new OD();
      body.v("/json/lock/type", "lock", Wr<WP>.c);
      if (!LA.Gh(expiresAtInput))
      {
        // The raw ExpiresAt text is reformatted to the yyyy-MM-dd'T'HH:mm:ssZ pattern. When no
        // ExpiresAt is given, the expires_at field is left out of the body entirely.
        string expiresAt = Af.a(expiresAtInput).gC().DI("yyyy-MM-dd'T'HH:mm:ssZ");
        body.v("/json/lock/expires_at", expiresAt, Wr<WP>.c);
      }
      body.v("/json/lock/is_download_prevented", LA.Gi(preventDownload).ToLower(), Wr<WP>.V);
      JhA.c(body.ToString(), context, fileId);
    }

    public static void c(string body, MelmeTro.RSBContext context, string fileId)
    {
      string str = "https://api.box.com/2.0/files/" + fileId;
      VJ vJ = new VJ(context.GetInputItem(), IO.cQ(context));
      vJ.H("application/json");
      vJ.Q("Bearer " + context.GetInput("accesstoken"));
      string asUserId = context.GetInput("AsUserId");
      // As-User is added only when AsUserId is given; otherwise no such header is sent.
      if (!LA.Gh(asUserId))
        vJ.G("As-User", asUserId);
      vJ.jQ(str);
      Ju ju = new Ju(vJ);
      try
      {
        ju.c(body);
        ju.S();
      }
      finally
      {
        ju.v();
      }
      // This is reached only if the request calls return without throwing. On failure ju.v() still
      // runs in finally, but no Success row is pushed.
      context.GetOutputItem().ClearAttrs("*");
      context.GetOutputItem().SetAttr("Success", "true");
      context.PushItem();
    }
  }
}
