/*
 * Downloads the content of a Box file, or of one version of it, into the DownloadTo folder. Exec
 * sets the bearer and As-User headers and requests the content URL with B, collecting the body in
 * qi. It takes the file name from the content-disposition header, checks that the joined path
 * stays inside the folder, and writes the bytes through Hv.T.
 */
namespace dwo200f
{
  using System;

  using MelmeTro;

  internal class dcU : MelmeTro.RSBOperation
  {
    public static string[] e =
    {
      #region ErrorPaths-0
      #region Exception
      "/json/message",
      "/json/context_info/errors/*/message"
      #endregion
      #endregion
    };

    public static string[] R =
    {
      #region SuccessPaths-0
      "/json/status"
      #endregion
    };

    public void Exec(MelmeTro.RSBContext context)
    {
      MelmeTro.RSBItem item = context.CreateItem();
      Hv.iL(context.GetInputItem(), item, false);
      Hv.Fe(item, e, R);
      dp client = new dp(item);
      client.YY("Bearer " + item.GetAttr("accesstoken"));
      client.c("*/*");
      client.U("Expect", "100-Continue");
      client.U("Proxy-Connection", "Keep-Alive");
      string asUserId = context.GetInput("AsUserId");
      if (!Hv.xz(asUserId))
      {
        client.U("As-User", asUserId);
      }
      string fileId = context.GetOutputItem().GetAttr("FileID");
      string downloadTo = context.GetOutputItem().GetAttr("DownloadTo");
      string fileVersionId = context.GetOutputItem().GetAttr("FileVersionID");
      // FileVersionID 123 appends ?version=123 to the URL; an empty value appends nothing.
      if (!Hv.xz(fileVersionId))
      {
        fileVersionId = "?version=" + fileVersionId;
      }
      else
      {
        fileVersionId = "";
      }
      if (Hv.xz(downloadTo))
      {
        throw new RSBException("500", "DownloadTo parameter is required!");
      }
      string url = "https://api.box.com/2.0/files/" + fileId + "/content" + fileVersionId;
      client.RL(url);
      qi response = new qi();
      qy http = new qy(client);
      http.aj(response);
      try
      {
        http.B();
      }
      finally
      {
        http.w();
      }
      // Expects the name in the third semicolon-separated part, after two single quotes. For
      // attachment; filename="a.txt"; filename*=UTF-8''a.txt, part three splits into "
      // filename*=UTF-8" and "a.txt"; quotes are removed and the result goes through Hv.Kb.
      string contentDisposition = (string)(http.Z().b("content-disposition"));
      string[] dispositionParts = Hv.Dl(contentDisposition, ';');
      string[] fileNameParts = Hv.DJ(dispositionParts[2], "''");
      string fileName = Hv.Kb(Hv.iF(fileNameParts[1], "\"", ""));
      char lastChar = downloadTo[downloadTo.Length - 1];
      string targetFolder = ((lastChar == '\\') || (lastChar == '/')) ? downloadTo : (downloadTo + "\\");
      string targetPath = targetFolder + fileName;
      // Both paths are expanded, and a name that resolves outside DownloadTo is rejected before
      // writing.
      if (!IsInsideFolder(targetFolder, targetPath))
      {
        throw new RSBException("500", "The file name returned by the server does not resolve to a location inside DownloadTo.");
      }
      byte[] content = response.w();
      Hv.T(context, content, targetPath);
      context.SetOutput("Success", "True");
      context.PushItem();
    }

    public string Info()
    {
      string result = null;
      return result;
    }

    private static bool IsInsideFolder(string folder, string path)
    {
      string fullFolder = System.IO.Path.GetFullPath(folder);
      string fullPath = System.IO.Path.GetFullPath(path);
      return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
    }
  }
}
