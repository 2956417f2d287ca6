/*
 * Downloads a Dropbox file, a zipped folder or a Paper document into a local folder. Exec builds a
 * JSON argument from FileType, Id or Path and ExportFormat, sends it both as the Dropbox-API-Arg
 * header and through Pn, and collects the body in a qi sink. The dropbox-api-result header is
 * parsed with dG, which gets this class as its dr handler. The file name is assigned only in aj,
 * so the target path is built after that parse, and the bytes are then written through Hv.T.
 * Success is True only when at least one byte arrived.
 */
namespace dwo200f
{
  using System;

  using MelmeTro;

  internal class dcE : MelmeTro.RSBOperation, dr
  {
    private string fileName = null;

    private string fileType;

    private string exportFormat = null;

    private bool asZip;

    public void Exec(MelmeTro.RSBContext context)
    {
      this.fileType = context.GetInput("FileType");
      string id = context.GetInput("Id");
      string path = context.GetInput("Path");
      string downloadTo = context.GetInput("DownloadTo");
      // AsZip defaults to false when the input is missing.
      this.asZip = Hv.ol(context.GetInput("AsZip"), false);
      this.exportFormat = context.GetInput("ExportFormat");
      qyl arguments = new qyl();
      // For the file type, Id wins over Path, and one of the two is required; for example, Id
      // id:abc gives {"path":"id:abc"}. Every other type requires Id.
      if (Hv.of(fileType, "file"))
      {
        if (!Hv.xz(id))
        {
          arguments.CZ("{\"path\":\"").CZ(JsonEscape(id)).CZ("\"}");
        }
        else
        {
          if (!Hv.xz(path))
          {
            arguments.CZ("{\"path\":\"").CZ(JsonEscape(path)).CZ("\"}");
          }
          else
          {
            throw new RSBException("Execute Request", "To query this table you have to specify a file Id.");
          }
        }
      }
      else
      {
        if (!Hv.xz(id))
        {
          arguments.CZ("{\"doc_id\":\"").CZ(id).CZ("\",");
        }
        else
        {
          throw new RSBException("Execute Request", "To query this table you have to specify a file Id.");
        }
        // A missing ExportFormat defaults to html, and the value is lower-cased after Hv.xL, so
        // Markdown is sent as markdown.
        if (exportFormat == null)
        {
          exportFormat = "html";
        }
        arguments.CZ("\"export_format\":\"").CZ(Hv.xL(exportFormat).ToLower()).CZ("\"}");
      }
      // Paper documents use the Paper download endpoint; other files use download_zip when AsZip
      // is set and plain download otherwise.
      string url = null;
      if (Hv.of(fileType, "paper"))
      {
        url = "https://api.dropboxapi.com/2/paper/docs/download";
      }
      else
      {
        if (this.asZip == true)
        {
          url = "https://content.dropboxapi.com/2/files/download_zip";
        }
        else
        {
          url = "https://content.dropboxapi.com/2/files/download";
        }
      }
      dci request = new dci(context);
      request.cqa.Pj(this);
      ((djx)(object)request.cqa).x(false);
      request.Py(url);
      request.cpz.U("Dropbox-API-Arg", arguments.ToString());
      request.Pn(arguments.ToString());
      
      // The qi sink must be attached with aj before B runs the request, so that it receives the
      // body.
      qi response = new qi();
      request.f.aj(response);
      request.f.B();
      string apiResult = (string)(request.f.Z().b("dropbox-api-result"));
      dG logger = new dG(context);
      string table = null;
      if (Hv.of(fileType, "paper"))
      {
        table = "/json";
      }
      else
      {
        // Zip results are read from /json/metadata, and everything else from /json.
        table = this.asZip ? "/json/metadata" : "/json";
      }
      logger.L(true);
      logger.LG(false);
      // fileName, used below, is assigned only in aj, the dr callback handed to dG here.
      logger.s((dr)this);
      logger.x(apiResult, table);
      string name = this.fileName;
      // A trailing slash or backslash is kept; otherwise a backslash is appended, so C:\out
      // becomes C:\out\.
      char lastChar = downloadTo[downloadTo.Length - 1];
      string targetFolder = ((lastChar == '\\') || (lastChar == '/')) ? downloadTo : (downloadTo + "\\");
      string targetPath = targetFolder + name;
      // Both paths are expanded with GetFullPath, and the file must resolve under the folder. A
      // server name with .. segments that climbs out is rejected before anything is written.
      if (!IsInsideFolder(targetFolder, targetPath))
      {
        throw new RSBException("Execute Request", "The file name returned by the server does not resolve to a location inside DownloadTo.");
      }
      byte[] content = response.w();
      Hv.T(context, content, targetPath);
      string result = null;
      if (content.Length > 0)
      {
        result = "True";
      }
      else
      {
        result = "False";
      }
      context.SetOutput("Success", result);
      context.PushItem();
    }

    public string Info()
    {
      string result = null;
      return result;
    }

    private static string JsonEscape(string value)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      foreach (char c in value)
      {
        if (c == '"' || c == '\\')
        {
          sb.Append('\\').Append(c);
        }
        else if (c < 0x20 || c > 0x7e)
        {
          sb.Append("\\u").Append(((int)c).ToString("x4"));
        }
        else
        {
          sb.Append(c);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Case-insensitive prefix test on the expanded paths.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
      string fullFolder = System.IO.Path.GetFullPath(folder);
      string fullPath = System.IO.Path.GetFullPath(path);
      return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Paper files are named title plus .html when the export format is html (per qyo.U) and
    /// .markdown otherwise. Other files use name, with .zip appended when AsZip is set.
    /// </summary>
    public void aj(MelmeTro.RSBContext context)
    {
      if (Hv.of(fileType, "paper"))
      {
        this.fileName = context.GetOutputItem().GetAttr("title");
        if (qyo.U(exportFormat, "html"))
        {
          this.fileName = this.fileName + ".html";
        }
        else
        {
          this.fileName = this.fileName + ".markdown";
        }
      }
      else
      {
        this.fileName = context.GetOutputItem().GetAttr("name");
        if (this.asZip == true)
        {
          this.fileName = this.fileName + ".zip";
        }
      }
    }

    public void ay(pjk<MelmeTro.RSBItem> items)
    {
    }
  }
}
