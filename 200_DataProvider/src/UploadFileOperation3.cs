/*
 * Runs a WebHDFS CREATE in two steps. A first PUT, with redirects turned off, returns a 307 whose
 * location header names where the data must go. A second PUT then sends up to one chunk of content
 * to that location. The content comes from FilePath, a caller stream or the Content setting. When
 * the input fills a whole chunk, the still-open stream goes to an AppendToFileProcedure. Success
 * reports whether a location header was received.
 */
using System.IO;



using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	internal class UploadFileOperation3 : IIdentified
  {
    private DataStream fs;

    public UploadFileOperation3()
    {
    }

    public void Accept(RequestContext prArg)  
    {
      int blockSize;

      // At least one of FilePath, Content or the "stream:Stream" entry must be present. The check
      // runs before any request is made.
      bool hasInput = !StringUtil.vO(prArg.La("FilePath")) || !StringUtil.vO(prArg.La("Content")) || prArg.Lk("stream:Stream") != null;
      if(!hasInput)
      {
        throw new DetailedException("", "FilePath, Content or Stream is required when calling UploadFile procedure.");
      }

      // ChunkSize is multiplied by 1024 * 1024, so a value of 64 gives 67108864 bytes. The int
      // product overflows for values of 2048 and above.
      blockSize = StringUtil.tk(prArg.La("ChunkSize"), 64) * 1024 * 1024;

      this.helper.LoadFrom(prArg, OperationNames.WebHdfsOperation.CREATE);

      string[] arrKeys, arrValues;
      string[] vk0 = { "Overwrite", "BlockSize", "Permission", "user.name" };
      arrKeys = vk0; 
      string[] vs1 = { this.helper.GetOverwrite(), this.helper.GetBlockSize(), this.helper.GetPermission(), this.helper.GetUserName() };
      arrValues = vs1; 
      this.helper.AddParameters(arrKeys, arrValues);

      // A local file path triggers the connection's DiskIo constraint check for this operation
      // name before any network call is made.
      bool hasError = StringUtil.vO(this.helper.GetFilePath());
      if(!hasError)
      {
        ((ConnectionContext)prArg.Lk("connection")).CheckConstraintAllowed(ScriptingOptions.DiskIo, prArg.La("operationName"));
      }

      WebHdfsRequest syncProvider = new WebHdfsRequest(prArg);
      syncProvider.InitializeRequest("", this.helper.GetUrl());
      // Redirects are not followed, so the 307 comes back to this code. A DetailedException with
      // any other status code is rethrown.
      syncProvider.Settings.SetFollowRedirects(0);

      try
      {
        syncProvider.ExecuteRequest("put");
      }
      catch(DetailedException)
      {
        hasError = syncProvider.Sender.GetStatusCode() != 307;
        if(hasError)
        {
          throw;
        }
      }

      CookieJar responseHeaders = syncProvider.Sender.GetResponseHeaders();
      bool hasRedirect = responseHeaders.ContainsKey("location");

      byte[] content = new byte[blockSize];
      // A stream already held in fs takes priority. Otherwise a non-null FilePath opens a
      // FileBody, and the input stream is used only when there is no path.
      hasError = (this.fs != null) || (this.helper.GetFilePath() == null);
      if(!hasError)
      {
        try
        {
          this.fs = new FileBody(this.helper.GetFilePath());
        }
        catch(FileNotFoundException)
        {
          throw new DetailedException("", "File not found: " + this.helper.GetFilePath());
        }
      }
      else
      {
        hasError = this.helper.GetInputStream() == null;
        if(!hasError)
        {
          this.fs = this.helper.GetInputStream();
        }
      }

      hasError = this.fs == null;
      if(!hasError)
      {
        try
        {
          // A single read of up to blockSize bytes is made. A shorter read is treated as the whole
          // input: content is trimmed to bytesRead and the stream is closed and cleared. A full
          // read keeps fs open for the append step. For example, a 10 MB file with 64 MB chunks
          // sends 10 MB and no append follows.
          int bytesRead = this.fs.U(content, 0, blockSize);
          hasError = bytesRead == blockSize;
          if(!hasError)
          {
            ByteBuilder ms = new ByteBuilder();
            ms.AppendBytes(content, 0, bytesRead);
            content = ms.ToArray();
            this.fs.Oe();
            this.fs = null;
          }
        }
        catch(IOException ex)
        {
          // fs is cleared before the stream is closed, and an IOException from Oe is ignored so
          // that the original read error is the one reported.
          DataStream failedStream = this.fs;
          this.fs = null;
          if(failedStream != null)
          {
            try
            {
              failedStream.Oe();
            }
            catch(IOException)
            {}
          }
          throw new DetailedException("", "Error reading input: " + ex.Message);
        }
      }
      else
      {
        // With no file and no stream, the byte array returned by StringUtil.xI for the Content
        // setting becomes the body.
        content = StringUtil.xI(this.helper.GetContent());
      }

      // Without a location header no data is sent, and Success ends up False.
      hasError = !hasRedirect;
      if(!hasError)
      {
        string redirectLoc = (string)responseHeaders.Y("location");

        syncProvider = new WebHdfsRequest(prArg);
        syncProvider.InitializeRequest("", redirectLoc);

        syncProvider.Sender.SetBodyBytes(content);
        syncProvider.ExecuteRequest("put");
      }
      
      // fs is non-null only after a full chunk was read. The rest of the stream is then appended
      // through a nested procedure call that uses a copy of the settings.
      hasError = this.fs == null;
      if(!hasError)
      {
        AttributeCollection2 prArg1 = prArg.OQ();
        StringUtil.Uk(prArg.OR(), prArg1, false);
        prArg.Xu(new AppendToFileProcedure(this.fs), prArg1);
      }

      prArg.OV().Nu("*");
      prArg.hS("Success", StringUtil.vI(hasRedirect));
      prArg.Oh();
    }


    public string GetIdentifier()
    {
      string jsonStr = "";
      return jsonStr;
    }

    private RequestParameters helper = new RequestParameters();
  }
}
