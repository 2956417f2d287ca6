/*
 * Storage pool for the WebHdfs and WebHdfsSecure entry kinds. It supports downloading and listing.
 * Download builds an OPEN URL with RequestParameters and runs a GET whose response goes to the
 * shared ConnectionHandler2. List hands the item path and base URL to FileStatusParser. Exists,
 * Copy, Move and Upload throw ParseException. Flush aborts the handler's session and ClearValue
 * closes it, and both skip a null handler.
 */
namespace DataProvider
{
	internal sealed class WebHdfsStorage : IPool, IResettable
  {
    private readonly ConnectionSettings4 settings;

    private readonly ConnectionHandler2 handler;

    private readonly string baseUrl;

    internal WebHdfsStorage(ConnectionSettings4 settings, ConnectionHandler2 handler)
    {
      this.settings = settings;
      AttributeCollection2 attributes = this.settings.bC();
      // These JSON paths point at the message and exception fields of a WebHDFS RemoteException
      // body. They are passed to StringUtil.tV together with the attributes from bC().
      string[] messagePaths = { "/json/RemoteException/message" };
      string[] exceptionPaths = { "/json/RemoteException/exception" };
      StringUtil.tV(attributes, messagePaths, exceptionPaths);
      this.baseUrl = settings.j("baseUrl");
      this.handler = handler;
    }

    public static EntryKind[] GetSupportedCodes()
    {
      EntryKind[] kinds = { EntryKind.WebHdfs, EntryKind.WebHdfsSecure };
      return kinds;
    }

    public void Download(RemoteItem item)
    {
      RequestParameters helper = new RequestParameters();
      helper.LoadFrom(this.settings.bq(), OperationNames.WebHdfsOperation.OPEN);
      helper.SetBaseUrl(this.baseUrl);
      helper.SetPath(item.GetFullPath());
      // Empty arrays still add op=OPEN, so the URL is the base URL, the item's full path and that
      // single query pair.
      helper.AddParameters(new string[0], new string[0]);

      HttpRequest2 requestInfo = new HttpRequest2(this.settings.bC(), ConnectionHelper.GetConnectionLogger(this.settings.bq()));
      requestInfo.SetUrl(helper.GetUrl());
      // The content type is cleared and the transfer limit is set to 10000000 before the request
      // object is built from these settings.
      requestInfo.SetContentType(null);
      requestInfo.SetTransferDataLimit(10000000);

      HttpRequest request = new HttpRequest(requestInfo);
      request.SetHandler(this.handler);
      try
      {
        request.Execute("GET");
      }
      finally
      {
        // Reset runs in finally, so the request is reset even when Execute throws.
        request.Reset();
      }
    }

    public FilteredNodeList List(RemoteItem item)
    {
      FileStatusParser parser = new FileStatusParser();
      FilteredNodeList list = parser.ListDirectory(this.settings, item.GetFullPath(), this.baseUrl);
      return list;
    }

    public void Flush()
    {
      if (this.handler != null)
      {
        this.handler.AbortSession();
      }
    }

    public bool Exists(RemoteItem item)
    {
      throw new ParseException("The 'MOVE' operation is not supported for this storage.");
    }

    public void Copy(RemoteItem source, RemoteItem destination)
    {
      throw new ParseException("The 'COPY' operation is not supported for this storage.");
    }

    public void Move(RemoteItem source, RemoteItem destination)
    {
      throw new ParseException("The 'MOVE' operation is not supported for this storage.");
    }

    public void Upload(RemoteItem item, DataStream content)
    {
      throw new ParseException("The 'UPLOAD' operation is not supported for this storage.");
    }

    public void ClearValue()
    {
      if (this.handler != null)
      {
        this.handler.CloseSession();
      }
    }
  }
}
