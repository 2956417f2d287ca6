/*
 * Downloads a Box file's content into a FileStream object supplied on the context, or into a file
 * built from DownloadTo and Name. When DownloadTo is given without Name, the file is named by the
 * response's content-disposition header and opened by gJ while the transfer runs. With neither
 * DownloadTo nor a stream, the returned bytes become the FileData output. The fields
 * currentContext, transfer, fileStream and pendingError carry state from Exec into the header
 * callback, so Exec sets the first two before the request starts.
 */
using System;

namespace dwo240f
{
  internal class JhD : Vg, MelmeTro.RSBOperation
  {
    /// <summary>
    /// These are JSON paths for error messages and for the status. They are passed to LA.oa with
    /// each copy of the request item.
    /// </summary>
    public static string[] O;
    public static string[] c;
    private MelmeTro.RSBContext currentContext;
    private Ju transfer;
    private JDW fileStream;
    /// <summary>
    /// gJ sets this instead of throwing; Exec throws it once handler.b returns.
    /// </summary>
    private MelmeTro.RSBException pendingError;

    static JhD()
    {
      JhD.O = new string[2]
      {
        "/json/message",
        "/json/context_info/errors/*/message"
      };
      JhD.c = new string[1]
      {
        "/json/status"
      };
    }

    public void Exec(MelmeTro.RSBContext context)
    {
      this.currentContext = context;
      string fileId = context.GetInput("FileID");
      if (LA.Gh(fileId))
        throw new MelmeTro.RSBException("", "FileId is required.");
      fk connection = (fk) context.GetObject("connection");
      string downloadTo = context.GetInput("DownloadTo");
      bool hasDownloadTo = !LA.Gh(downloadTo);
      if (hasDownloadTo)
        connection.G(hD.W, "DownloadFile");
      MelmeTro.RSBItem requestItem = context.CreateItem();
      LA.bP(context.GetInputItem(), requestItem, false);
      LA.oa(requestItem, JhD.O, JhD.c);
      VJ vJ = new VJ(requestItem, IO.cQ(context));
      vJ.Q("Bearer " + requestItem.GetAttr("accesstoken"));
      vJ.H("*/*");
      vJ.G("Expect", "100-Continue");
      vJ.G("Proxy-Connection", "Keep-Alive");
      vJ.Wj("CloseStreamAfterTransfer=FALSE");
      string asUserId = context.GetInput("AsUserId");
      if (!LA.Gh(asUserId))
        vJ.G("As-User", asUserId);
      string fileVersionId = context.GetInput("FileVersionID");
      // Example: FileVersionID 123 gives ?version=123 after /content, and an empty FileVersionID
      // adds no query.
      string versionQuery = (LA.Gh(fileVersionId) ? "" : "?version=" + fileVersionId) + "";
      string url = "https://api.box.com/2.0/files/" + context.GetInput("FileID") + "/content" + versionQuery;
      vJ.jQ(url);
      // handler stays a plain Vg unless the file name must come from the response. In that case
      // this instance is used, so its gJ override sees the headers.
      Vg handler = new Vg();
      this.fileStream = (JDW) context.GetObject("stream:FileStream");
      // This is true when a stream object was supplied or no DownloadTo was given. Only otherwise
      // is a target file opened here, or left for gJ to open.
      bool streamReady = this.fileStream != null || !hasDownloadTo;
      if (!streamReady)
      {
        string name = context.GetInput("Name");
        if (!LA.Gh(name))
        {
          bool useSimpleName = LA.LS(context.GetInput("UseSimpleName"), false);
          if (useSimpleName)
            name = JhD.RemoveInvalidChars(name);
          string filePath = LA.LL(downloadTo, name);
          // When Name is given, the file path is built from DownloadTo and the Name, cleaned if
          // UseSimpleName is set, before the request is sent.
          this.fileStream = (JDW) gsA.w(context, filePath, 2);
        }
        else
          handler = this;
      }
      vJ.ik(this.fileStream);
      this.transfer = new Ju(vJ);
      // pendingError is checked right after the transfer because gJ records its failures there
      // rather than throwing.
      byte[] data = handler.b(this.transfer, "GET");
      if (this.pendingError != null)
        throw this.pendingError;
      if (this.fileStream != null)
      {
        // A failure in fileStream.Ts() is reported with the close-stream message instead of the
        // original exception.
        try
        {
          this.fileStream.Ts();
        }
        catch (Exception)
        {
          throw JXY.c("", "Failed to close the stream for the FileStream object/File handle you have specified.", new object[0]);
        }
      }
      context.GetOutputItem().ClearAttrs("*");
      // FileData is set only for a non-null, non-empty byte result.
      if (data != null && data.Length > 0)
        context.SetOutput("FileData", LA.sx(data));
      context.SetOutput("Success", "true");
      context.PushItem();
    }

    /// <summary>
    /// Takes element 2 of LA.Nr(header, ';') and element 1 of LA.NS on the '' marker, then LA.ot
    /// and LA.Gl. If there are too few elements, the array indexing throws, and gJ turns that into
    /// pendingError.
    /// </summary>
    private static string ParseFileName(string contentDisposition)
    {
      string[] parts = LA.Nr(contentDisposition, ';');
      string[] nameParts = LA.NS(parts[2], "''");
      string str = LA.Gl(LA.ot(nameParts[1], "\"", ""));
      return str;
    }

    /// <summary>
    /// Each of the eight listed characters is passed in turn to LA.ot with an empty replacement,
    /// and the result of each step feeds the next.
    /// </summary>
    private static string RemoveInvalidChars(string name)
    {
      string[] invalidChars = new string[8]
      {
        "/",
        "\\",
        ":",
        "*",
        "?",
        "<",
        ">",
        "|"
      };
      int index = 0;
      while (index < invalidChars.Length)
      {
        string oldValue = invalidChars[index];
        name = LA.ot(name, oldValue, "");
        ++index;
      }
      return name;
    }

    /// <summary>
    /// Runs for each response header. Base handling happens first, and only a header matching
    /// content-disposition via LA.NL opens the target file and attaches it to the running transfer
    /// through BY.
    /// </summary>
    public override void gJ(string headerName, string headerValue)
    {
      base.gJ(headerName, headerValue);
      if (LA.NL(headerName, "content-disposition"))
      {
        try
        {
          string downloadTo = this.currentContext.GetInput("DownloadTo");
          string fileName = JhD.ParseFileName(headerValue);
          bool useSimpleName = LA.LS(this.currentContext.GetInput("UseSimpleName"), false);
          if (useSimpleName)
            fileName = JhD.RemoveInvalidChars(fileName);
          // Path.GetFileName keeps only the last path segment, so ../report.txt becomes
          // report.txt. Empty names, . and .. are then rejected.
          fileName = System.IO.Path.GetFileName(fileName);
          if (LA.Gh(fileName) || fileName == "." || fileName == "..")
            throw new System.ArgumentException("Invalid file name.");
          string filePath = LA.LL(downloadTo, fileName);
          this.fileStream = (JDW) gsA.w(this.currentContext, filePath, 2);
          this.transfer.BY(this.fileStream);
        }
        catch (Exception)
        {
          this.pendingError = JXY.c("500", "The filename, directory name, or volume label syntax is incorrect, please double-check the values provided for Name and DownloadTo parameters, or configure UseSimpleName connection property to clean invalid characters from file names.", new object[0]);
        }
      }
    }

    public string Info()
    {
      string str = (string) null;
      return str;
    }
  }
}
