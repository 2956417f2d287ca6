/*
 * Fetches one http or https resource and writes it to a linked stream, a file or memory, then
 * reports success and, for memory, the content. Exec calls Config first, which builds the filter,
 * applies format options and merges attributes fetched from the Headers and Parameters URLs.
 * Config then fills the shared fields _uri, _format, _dataStream and _handler that Exec uses. Exec
 * closes and disposes the stream in a finally block once the write has started.
 */
using System.IO;
using MelmeTro;
using EvdeFen.Common;
using EvdeFen.Common.Util;

namespace EvdeFen.KSQL
{
  internal class GetResourceOp : RSBOperation
  {
    private IDataStream _dataStream;
    private IResourceHandler _handler;
    private string _uri;
    private ResourceFormat _format;

    public void Exec(RSBContext ctx)
    {
  		// Config runs outside the try, so if it throws, the finally block that closes the stream
  		// is not reached.
  		Config(ctx);

      try
      {
        ResourceTarget target = new ResourceTarget(_format, _uri);
        _handler.Write(target);

        // In-memory streams hand their content back to the caller
        if (_dataStream is MemoryDataStream)
        {
          ctx.SetOutput("FileData", StringUtils.ToNativeString(_dataStream.ToString()));
        } 
        ctx.SetOutput("Success", "True");
        ctx.PushItem();
      }
      finally
      {
        // An IOException from closing is swallowed, so it cannot replace an exception thrown by
        // the write.
        try 
        { 
          _dataStream.Close(); 
          _dataStream.Dispose();
        } catch (IOException) { }
      }
    }

  	public void Config(RSBContext ctx)
  	{
  		RSBItem filter = ctx.CreateItem();
  		StringUtils.PropagateContextToItem(ctx.GetInputItem(), filter, false);
  		Config(ctx, filter);
  	}

  	/// <summary>
  	/// Order matters: format options come first, so an unsupported Format throws before any URL is
  	/// fetched, and Init runs last so it sees the attributes added by the earlier steps.
  	/// </summary>
  	public void Config(RSBContext ctx, RSBItem filter)
  	{
      SetProviderOptions(ctx, filter);
  		ConfigFilter(ctx, filter, filter.GetAttr("Headers"));
  		ConfigFilter(ctx, filter, filter.GetAttr("Parameters"));
      Init(ctx, filter);
  	}

    private void SetProviderOptions(RSBContext ctx, RSBItem filter)
    {
      ProviderOptionUtils.Apply(ctx, filter);

      // A blank Format defaults to JSON and matching ignores case, so "xml" selects the XML
      // configuration while "CSV" throws.
      string format = StringUtils.BlankDefault(filter.GetAttr("Format"), "JSON");
      if (StringUtils.EqualsIgnoreCase(format, "JSON"))
      {
        ProviderOpsUtils.Config(ctx, filter);
      }
      else if (StringUtils.EqualsIgnoreCase(format, "XML"))
      {
        XMLProviderOpsUtils.Config(ctx, filter);
      }
      else
      {
        throw new RSBException("REST", "Only JSON or XML supported as valid formats");
      }
    }

    private void Init(RSBContext ctx, RSBItem filter)
    {
      RESTConnectionProperties connection = (RESTConnectionProperties)ctx.GetObject("connection");

      ItemList<string> uris = InputValueUtils.ParseEachFromFilterOrDefault(ctx, filter, ",", '*');
      // Only the first parsed URI is used; with two comma-separated URIs in the input, the second
      // is ignored.
      _uri = uris.Get(0);

      _format = DetermineResourceFormat(_uri, connection);

      // Resource to stream
      _dataStream = InitializeDataStream(ctx, filter, connection);

      ResourceOptions options = new ResourceOptions(ctx, filter, _uri);
      options.SetDataStream(_dataStream);
      _handler = ResourceHandlerFactory.GetInstance().Create(options);
    }

    private void ConfigFilter(RSBContext ctx, RSBItem filter, string url)
    {
      if (StringUtils.IsNullOrWhitespace(url))
      {
        return;
      }

      GETBatch batch = new GETBatch(ctx);
      batch.setCommand(url);
      foreach (RSBItem item in batch.getResults())
      {
        foreach (string attr in item.ListAttrs())
        {
          // Each value is written at the attribute's current count, so it is added after existing
          // values instead of replacing them: with two Accept values already present, the fetched
          // one goes in at index 2.
          int index = filter.GetAttrCount(attr);
          filter.SetAttr(attr, item.GetAttr(attr), index);
        }
      }
    }

    private ResourceFormat DetermineResourceFormat(string uri, RESTConnectionProperties connection)
    {
      ResourceFormat format = DataStreamUtils.DetectFormat(uri, connection);
      if (format != ResourceFormat.Http && format != ResourceFormat.Https)
      {
        throw new RSBException("REST", "Only http or https URIs are supported as sources");
      }
      return format;
    }

    private IDataStream InitializeDataStream(RSBContext ctx, RSBItem filter, RESTConnectionProperties connection)
    {
      string filePath = filter.GetAttr("FilePath");
      DataFileStream fileStream = (DataFileStream)ctx.GetObject("stream:FileStream");

      // Source priority: DataStream link input, resource output file, or memory.
      IDataStream dataStream = null;
      // A linked stream takes precedence over FilePath, and only the FilePath branch sets the
      // connection's format name.
      if (fileStream != null)
      {
        dataStream = new DataStream(fileStream);
      }
      else if (!StringUtils.IsNullOrWhitespace(filePath))
      {
        try
        {
          connection.Set(RequestProperty.FormatName, "GetResource");
          dataStream = new DataStream(filePath, false);
        }
        catch (FileNotFoundException ex)
        {
          throw new RSBException("ERROR", "Unable to stream resource to path" + filePath, ex);
        }
      }
      else
      {
        dataStream = new MemoryDataStream();
      }
      return dataStream;
    }

    public string Info()
    {
      string info = "";
      return info;
    }
  }
}
