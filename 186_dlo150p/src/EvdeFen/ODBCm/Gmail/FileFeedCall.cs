/*
 * Reads a whole feed file through the context's "file.service" and passes its decoded text to a
 * FeedParser, turning parser errors and I/O failures into ScriptException. The file name is built
 * from the path and suffix only when Execute runs, so SetSuffix has to be called before Execute to
 * take effect. GetInfo is not supported for this call.
 */
using System.IO;

namespace EvdeFen.ODBCm.Gmail
{
  /// <summary>
  /// Feed call that reads a feed from a file.
  /// </summary>
  internal sealed class FileFeedCall : IFeedCall
  {
    #region Fields
    /// <summary>Text appended to the path.</summary>
    private string suffix = "";

    /// <summary>Parser of the feed.</summary>
    private FeedParser parser = null;

    /// <summary>Path of the feed file.</summary>
    private string path = "";
    #endregion

    #region Constructors
    public FileFeedCall(string path)
    {
      this.path = path;
    }

    /// <summary>
    /// Stores only the path; the bool argument does not change anything, so both constructors
    /// behave the same.
    /// </summary>
    public FileFeedCall(string path, bool local)
    {
      this.path = path;
    }
    #endregion

    #region Methods
    public void SetSuffix(string suffix)
    {
      this.suffix = suffix;
    }

    public void Execute(ScriptContext context, bool nested)
    {
      var fileName = path + suffix;
      IFileStream stream = null;

      try
      {
        try
        {
          var buffer = new byte[2048];
          int read;
          var fileService = (IFileService)context.GetService("file.service");
          stream = (IFileStream)fileService.Open(fileName, "r", false);
          parser = new FeedParser(context);

          // The bytes are collected first and decoded together so no multi-byte character is split.
          var collected = new MemoryStream();
          // The loop ends only when Read returns -1; any other count is copied into the collected
          // bytes and reading continues.
          while ((read = stream.Read(buffer)) != -1)
            collected.Write(buffer, 0, read);
          var all = collected.ToArray();
          parser.Parse(TextCodec.GetString(all, 0, all.Length));

          // A parser error is reported with the parser's own code and message rather than an
          // "rsb:call" code.
          if (parser.ErrorCode() != null)
            throw new ScriptException(parser.ErrorCode(), parser.ErrorMessage());
        }
        catch (IOException ex)
        {
          throw new ScriptException("rsb:call", "The feed file " + fileName + " could not be read because of the following error. " + ErrorUtil.GetMessage(ex));
        }
      }
      finally
      {
        // IOExceptions from closing are swallowed so they cannot replace an exception already
        // leaving the try block.
        try
        {
          if (stream != null)
            stream.Close();
        }
        catch (IOException)
        {
        }
      }
    }

    public CallInfo GetInfo(ScriptContext context)
    {
      throw new ScriptException("info_not_available", "Info is not available for file calls.");
    }
    #endregion
  }
}
