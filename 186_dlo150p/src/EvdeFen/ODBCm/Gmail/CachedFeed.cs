using System;
using System.IO;

namespace EvdeFen.ODBCm.Gmail
{
  /// <summary>
  /// Executes a feed call, collects its items and optionally caches them in a file.
  /// </summary>
  internal sealed class CachedFeed : IItemWriter
  {
    #region Members
    #region Static Fields
    /// <summary>Cache mode: items are read from the cache file.</summary>
    public static int CacheModeUse = 1;

    /// <summary>Mode: fetch the feed and cache all of its items.</summary>
    public static int ModeFetch = 1;

    /// <summary>Mode: serve the items from the cache only.</summary>
    public static int ModeCache = 2;

    /// <summary>Mode: return only the items that are not yet cached.</summary>
    public static int ModeNewItems = 0;

    /// <summary>Cache mode: no cache is read.</summary>
    public static int CacheModeNone = 0;
    #endregion

    #region Fields
    /// <summary>Date at which the cache file was written.</summary>
    public string CachedDate = null;

    /// <summary>Name of the cache file.</summary>
    public string CacheFile = null;

    /// <summary>How the cache is read.</summary>
    public int CacheMode = CacheModeNone;

    /// <summary>Whether items without a guid are compared by their link.</summary>
    public bool CompareLinks = false;

    /// <summary>Items collected so far; the first one is the header.</summary>
    private ItemList items = new ItemList();

    /// <summary>What the feed does when it is run.</summary>
    public int Mode = ModeFetch;

    /// <summary>Header item.</summary>
    public Item Header = null;

    /// <summary>Items returned by the last call.</summary>
    private ItemList fetchedItems = new ItemList();

    /// <summary>Call that delivers the feed.</summary>
    private IFeedCall call = null;

    /// <summary>State of the feed.</summary>
    public int State = 0;

    /// <summary>Address of the feed.</summary>
    private string url = "";

    /// <summary>Whether the input item is passed on to the call.</summary>
    public bool PassInput = false;
    #endregion
    #endregion

    #region Constructors
    public CachedFeed(string callName, string url)
    {
      this.url = url;
      call = ScriptUtil.CreateFeedCall(callName, url);
    }

    public CachedFeed(ScriptContext context, string callName, string url)
    {
      this.url = url;
      call = ScriptUtil.CreateFeedCall(context, callName, url);
    }

    public CachedFeed(ScriptContext context, string callName, FeedSource source)
    {
      call = new SourceFeedCall(source);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Writes the items to the cache file; the first item is the header.
    /// </summary>
    public static void WriteCache(ScriptContext context, ItemList items, string fileName)
    {
      if (items == null || items.Size() == 0)
        return;

      if (fileName == null)
        throw new ScriptException("rsb:cache", "A file name should be specified to use feed caching.");

      var header = (Item)items.ElementAt(0);
      var cachedDate = DateTime.Now.ToString("r");
      var fileService = (IFileService)context.GetService("file.service");
      IFileStream stream = null;
      FeedCacheWriter writer = null;

      try
      {
        try
        {
          header.SetAttribute("rsb:cached_date", cachedDate);
          stream = (IFileStream)fileService.Open(fileName, "wf", true);
          writer = new FeedCacheWriter();
          writer.Header = header;
          writer.Stream = stream;

          for (var i = 1; i < items.Size(); i++)
            writer.WriteItem(null, (Item)items.ElementAt(i));
        }
        catch (IOException ex)
        {
          throw new ScriptException("rsb:cache", "Failed to cache the feed due to the following error. " + ErrorUtil.GetMessage(ex));
        }
        catch (ScriptException ex)
        {
          if (writer != null)
            writer.WriteError(null, ex);
        }
      }
      finally
      {
        if (writer != null)
          writer.Close(null);

        if (stream != null)
        {
          try
          {
            stream.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Whether two items are the same, by guid or else by link.
    /// </summary>
    private bool IsSameItem(Item first, Item second, bool compareLinks)
    {
      var firstGuid = first.GetAttribute("rss:guid", false);
      var secondGuid = second.GetAttribute("rss:guid", false);
      var firstLink = first.GetAttribute("rss:link", false);
      var secondLink = second.GetAttribute("rss:link", false);

      if (firstGuid != null && secondGuid != null)
        return firstGuid.Equals(secondGuid);

      if (firstLink != null && secondLink != null && compareLinks)
        return firstLink.Equals(secondLink);

      return false;
    }

    public void WriteItem(ScriptContext context, Item item)
    {
      var copy = Item.Copy(item, false);
      items.AddElement(copy);
    }

    public ItemList GetItems()
    {
      return items;
    }

    public void Run(ScriptContext context)
    {
      Run(context, new Item());
    }

    public void Run(ScriptContext context, Item header)
    {
      if (Mode == ModeNewItems || Mode == ModeFetch)
      {
        var input = new Item();
        context.PushInput(input);
        context.PushHeader(header);

        try
        {
          if (!PassInput)
            context.PushParameters(new Item());

          context.PushWriter(this);
          call.Execute(context, false);
          items.InsertElementAt(header, 0);
        }
        finally
        {
          context.PopInput();
          context.PopHeader();
          context.PopWriter();

          if (!PassInput)
            context.PopParameters();
        }
      }
      else if (Mode == ModeCache)
      {
        LoadCache(context);
      }

      ItemList cachedItems = null;

      if (Mode == ModeNewItems)
      {
        fetchedItems = items;
        items = new ItemList();
        LoadCache(context);
        cachedItems = items;
        items = new ItemList();
        items.InsertElementAt(fetchedItems.ElementAt(0), 0);

        var cacheHeader = new Item();
        cacheHeader.SetAttribute("rss:treatas", "");

        if (cachedItems.Size() > 0)
          cachedItems.RemoveAt(0);

        cachedItems.InsertElementAt(cacheHeader, 0);

        for (var k = 1; k < fetchedItems.Size(); k++)
        {
          var item = (Item)fetchedItems.ElementAt(k);
          var found = false;

          for (var u = k; u < cachedItems.Size(); u++)
          {
            if (IsSameItem(item, (Item)cachedItems.ElementAt(u), CompareLinks))
            {
              found = true;
              break;
            }
          }

          if (!found)
          {
            for (var u = Math.Min(k - 1, cachedItems.Size() - 1); u >= 1; u--)
            {
              if (IsSameItem(item, (Item)cachedItems.ElementAt(u), CompareLinks))
              {
                found = true;
                break;
              }
            }
          }

          if (!found)
          {
            items.Add(item);

            var entry = new Item();
            var identified = false;

            if (item.GetValue("rss:guid") != null)
            {
              entry.AddAttribute("rss:guid", item.GetValue("rss:guid"));
              identified = true;
            }

            if (item.GetValue("rss:link") != null && CompareLinks)
            {
              entry.AddAttribute("rss:link", item.GetValue("rss:link"));
              identified = true;
            }

            if (identified)
              cachedItems.Add(entry);
          }
        }
      }

      if (CacheFile != null)
      {
        if (Mode == ModeFetch)
          WriteCache(context, items, CacheFile);
        else if (Mode == ModeNewItems)
          WriteCache(context, cachedItems, CacheFile);
      }
    }

    /// <summary>
    /// Appends the attributes of the input item to the address as a query string.
    /// </summary>
    private string BuildUrl(string url, Item input)
    {
      var result = url;
      var query = ScriptUtil.ToQueryString(input);

      if (!query.Equals(""))
        result = result + "?" + query;

      return result;
    }

    public Item GetItem(int index)
    {
      try
      {
        return (Item)items.ElementAt(index);
      }
      catch (Exception)
      {
        return null;
      }
    }

    public int GetItemCount()
    {
      return items.Size();
    }

    /// <summary>
    /// Reads the cached items into the item list.
    /// </summary>
    private void LoadCache(ScriptContext context)
    {
      if (PassInput)
        ScriptUtil.ValidateUrl(BuildUrl(url, context.GetCurrentItem()));
      else
        ScriptUtil.ValidateUrl(url);

      if (CacheMode != CacheModeUse)
        return;

      if (CacheFile == null)
        throw new ScriptException("rsb:cache", "A file name should be specified to use feed caching.");

      var file = new FileEntry(CacheFile);

      if (!file.Exists())
        return;

      CachedDate = new DateTime(file.LastModified()).ToString("r");

      try
      {
        var input = context.GetInput();
        var header = new Item();
        context.PushHeader(header);
        context.PushInput(input);
        context.PushWriter(this);

        var path = CacheFile;

        if (path.IndexOf("://") == -1)
          path = "file://" + path;

        var fileCall = new FileFeedCall(path, true);
        fileCall.Execute(context, false);
        items.InsertAt(0, header);
      }
      finally
      {
        context.PopWriter();
        context.PopHeader();
        context.PopInput();
      }
    }
    #endregion
  }
}
