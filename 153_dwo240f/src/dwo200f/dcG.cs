/*
 * Uploads a local file to Box as a multipart/form-data request, either as a new file in a parent
 * folder or, when G is called with newVersion set, as a new version of an existing file. G reads
 * the whole file into memory in chunks, then wraps it between an attributes part holding JSON name
 * and parent id and a file part. It sends the body through qy into a qi sink and parses the reply
 * at /json/entries with the caller's dG. Exec supplies a dG whose dr handler is this class, and aj
 * then strips every output attribute except id.
 */
namespace dwo200f
{
  using System;
  using System.Data;
  using System.Text;

  using MelmeTro;

  internal class dcG : MelmeTro.RSBOperation, dr
  {
    public void Exec(MelmeTro.RSBContext context)
    {
      dG logger = new dG(context);
      logger.s((dr)this);
      
      string url = "https://upload.box.com/api/2.0/files/content";

      G(context, url, false, logger);
    }

    public string Info()
    {
      string result = null;
      return result;
    }

    public void ay(pjk<MelmeTro.RSBItem> items)
    {
    }

    /// <summary>
    /// Keeps only the id attribute of each output item; every other attribute is cleared.
    /// </summary>
    public void aj(MelmeTro.RSBContext context)
    {
      string[] attributes = context.GetOutputItem().ListAttrs();
      for (int i = 0; (i < attributes.Length); i++)
      {
        if (!Hv.of(attributes[i], "id"))
        {
          context.GetOutputItem().ClearAttrs(attributes[i]);
        }
      }
    }

    /// <summary>
    /// Shared upload routine. The url for a new version must contain {file_id}, which is replaced
    /// by FileId.
    /// </summary>
    public static void G(MelmeTro.RSBContext context, string url, bool newVersion, dG logger)
    {
      MelmeTro.RSBItem item = context.CreateItem();
      Hv.iL(context.GetInputItem(), item, false);
      // A timeout of 0 is set on the copied item and again sent as a Timeout header.
      item.SetAttr("timeout", "0");
      dp client = new dp(item);
      // The same boundary text opens each part and, followed by --, closes the body.
      string boundary = "------------------------69e39b6336b56e07d";
      client.Yd("multipart/form-data; boundary=" + boundary);
      client.YY("Bearer " + item.GetAttr("accesstoken"));
      client.c("*/*");
      client.U("Expect", "100-Continue");
      client.U("Timeout", "0");
      client.U("Proxy-Connection", "Keep-Alive");
      string asUserId = context.GetInput("AsUserId");

      if (!Hv.xz(asUserId))
      {
        client.U("As-User", asUserId);
      }
      // A FilePath on the output item wins over the FilePath input.
      string filePath = Hv.xz(context.GetOutputItem().GetAttr("FilePath")) ? context.GetInput("FilePath") : context.GetOutputItem().GetAttr("FilePath");
      string parentId = "";
      string fileId = "";
      string newName = "";

      // New versions require FileId (otherwise a 500 error) and accept an optional NewName. New
      // files go under ParentID, which defaults to 0 when empty.
      if (newVersion)
      {
        fileId = context.GetOutputItem().GetAttr("FileId");
        if (Hv.xz(fileId))
        {
          throw new RSBException("500", "FileId input is required.");
        }
        newName = context.GetOutputItem().GetAttr("NewName");
      }
      else
      {
        parentId = context.GetOutputItem().GetAttr("ParentID");
        if (Hv.xz(parentId))
        {
          parentId = "0";
        }
      }

      qoE file = new qoE(filePath);
      qoN<byte[]> packets = new qoN<byte[]>();
      qyE reader = null;
      qym body = new qym();
      jq attributes = new jq();
      if (newVersion)
      {
        if (!Hv.xz(newName))
        { 
          attributes.b("/json/name", newName, dm.J);
        }
      } else
      { 
        attributes.b("/json/name", file.L(), dm.J);
        attributes.b("/json/parent/id", parentId, dm.J);
      }
      string attributesJson = attributes.ToString();
      try
      {
        reader = new qyE(file);
        int length = (int)file.G();
        // Splits the file into about 256 MiB pieces, with at least one. 100 MiB gives 0 pieces,
        // raised to 1, so a single 100 MiB chunk. 600 MiB gives 2 pieces of 300 MiB each, and 500
        // MiB gives 1 piece of 500 MiB. The last piece takes any remainder.
        int packetCount = length / (256 * 1024 * 1024);
        packetCount = (packetCount == 0) ? 1 : packetCount;
        int packetSize = length / packetCount;
        for (int i = 0; i < packetCount; i++)
        {
          int size = (i == packetCount - 1) ? length - packetSize * (packetCount - 1) : packetSize;
          packets.Add(new byte[size]);
          reader.CV(packets.v(i));
        }
      }
      catch (System.IO.FileNotFoundException)
      {
        // A missing file and any other read failure both set Success to False before throwing.
        context.SetOutput("Success", "False"); 
        throw new RSBException("500", "File does not exist!");
      }
      catch (Exception)
      {
        context.SetOutput("Success", "False");
        throw new RSBException("500", "Error while uploading file!");
      }
      finally
      {
        // The reader is closed even after a failure, and an IOException on close becomes an
        // RSBException.
        try
        {
          if (reader != null)
          reader.tZ();
        }
        catch (System.IO.IOException)
        {
          throw new RSBException("500", "Error while uploading file!");
        }
      }
      // The attributes part comes first, then the file part headers using filePath as the
      // filename, then the raw bytes, then the closing boundary.
      string header = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"attributes\"\r\n\r\n";
      header += attributesJson;
      header = header + "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + filePath + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
      string footer = "\r\n--" + boundary + "--\r\n";
      byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(header);
      byte[] footerBytes = System.Text.Encoding.UTF8.GetBytes(footer);
      body.Qy(headerBytes, 0, headerBytes.Length);
      for (int i = 0; i < packets.b(); i++)
      {
        body.Qy(packets.v(i), 0, packets.v(i).Length);
      }
      body.Qy(footerBytes, 0, footerBytes.Length);

      client.Rc(true);
      if (newVersion)
      {
        client.RL(Hv.iF(url, "{file_id}", fileId));
      }
      else
      {
        client.RL(url);
      }
      qy http = new qy(client);
      http.ao(body.G());
      qi response = new qi();
      http.aj(response);
      // http.w() runs even when g throws.
      try
      {
        http.g();
      }
      finally
      {
        http.w();
      }
      logger.x(response.b(), "/json/entries");
      context.SetOutput("Success", "True");
      context.PushItem();
    }
  }
}
