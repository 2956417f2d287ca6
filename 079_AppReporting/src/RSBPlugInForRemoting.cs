/*
 * Implements feed operations that take their inputs from an IRequestContext, start a fetch through
 * the context cast to IFeedHost, and get items back one at a time through ProcessItem: a range
 * filter, a file saver, a sorter, and a union that merges several feeds, plus a connection closer
 * and an abstract HTTP request base. The feed operations share one order of steps: keep or use the
 * context, check the URLs when nolocal is "true", apply authentication, save the proxy settings,
 * fetch with the operation itself as the sink, and restore the proxy settings in a finally block.
 * ItemComparer orders the items the sorter buffers, AuthenticatedFeedSource fetches one union
 * source with its own credentials, and XmlTextCollector gathers the text of an XML fragment.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

namespace App.Reporting {
  /// <summary>
  /// Passes through only the items whose zero-based position in the fetched feed lies between
  /// FirstIndex and LastIndex, both ends included; positions are counted in ProcessItem as items
  /// arrive.
  /// </summary>
  internal class FeedRangeOperation : FeedOperationBase, IFeedOperation, IFeedItemSink {

    public string Describe() {
      // Returns a fixed XML description of the inputs and outputs; first and last are zero-based,
      // and the literal "end" for last means no upper bound.
      string result = "<rsb:info desc=\'Gets a range of items from a feed.\'><ns prefix=\'feed\' name=\'http://www.feedops.example/ns?RsbOps/v2/\'/><input name=user desc=\'The user requesting authentication.\'/><input name=password desc=\'The password to use for authentication.\'/><input name=auth desc=\'The authentication scheme to use.\' values=\'BASIC,DIGEST,NTLM\'/><input name=authtoken desc=\'The authentication token to use for authentication.\'/><input name=http_headers desc=\'Other headers to be used with an HTTP request. Separate multiple headers with CRLF.\'/><input name=proxy_user desc=\'The proxy user requesting authentication.\'/><input name=proxy_password desc=\'The proxy password to use for authentication.\'/><input name=proxy_server desc=\'The proxy server to use.\'/><input name=proxy_port desc=\'The proxy port to use.\'/><input name=proxy_auto desc=\'If the proxy settings should automatically be detected from the system.\' values=\'TRUE,FALSE\'/><input name=proxy_authscheme desc=\'The authscheme to be used to authenticate with the proxy.\' values=\'BASIC,DIGEST,NTLM\'/><input name=proxy_ssl desc=\'If SSL should be used while connecting to the proxy.\' values=\'AUTO,ALWAYS,NEVER,TUNNEL\'/><input name=proxy_type desc=\'The type of firewall or proxy.\' values=\'HTTP,TUNNEL,SOCKS4,SOCKS5\' defaul=\'HTTP\'/><input name=\'nolocal\' desc=\'Prevent access to local feeds, operations, and files.\' def=\'false\' values=\'true, false\'/><input name=feed desc=\'The url of the input feed.\' required=\'true\'/><input name=first desc=\'The index of the first item returned (starting from 0).\' required=true default=\'0\'/><input name=last desc=\'The index of the last item returned (starting from 0).\' required=true default=\'end\'/><output name=\'*:*\' desc=\'Attributes from the feeds specified.\'/></rsb:info>";
      return result;
    }

    /// <summary>
    /// Range bounds and the running position. They are instance state, set in Execute before the
    /// fetch and read by ProcessItem during it.
    /// </summary>
    protected internal long FirstIndex = 0;
    protected internal long LastIndex = 0;
    protected internal long ItemCounter = 0;

    /// <summary>
    /// Reads the bounds, starts the fetch with this object as the sink, and restores the proxy
    /// settings whether or not the fetch throws.
    /// </summary>
    public void Execute(IRequestContext p) {
      ProxySettings t = null;
      string[] urls;
      string l;

      // When FeedHelpers.U() is true, FeedHelpers.qq is called first and the operation then
      // carries on.
      if (FeedHelpers.U()) {
        FeedHelpers.qq(p, null);
      }
      // Context must be set before the fetch starts, because ProcessItem calls this.Context.lX()
      // for each item it keeps.
      this.Context = p;
      try {
        urls = new string[] {p.lG("feed")};
        if ("true".Equals(p.lG("nolocal"))) {
          FeedOperationBase.ValidateLocalFeeds(urls);
        }
        FeedOperationBase.ApplyAuthentication(p);
        // The value returned here is the one handed back in the finally block; if an earlier step
        // throws, t is still null when it is restored.
        t = FeedOperationBase.SaveProxySettings(p);
        FirstIndex = ValueParser.x(p.lG("first"));
        l = p.lG("last");
        // "end" is compared exactly and case-sensitively; any other text goes to ValueParser.x.
        if (l.Equals("end")) {
          // long.MaxValue lets ItemCounter > LastIndex never hold, so every item from FirstIndex
          // on is kept.
          LastIndex = long.MaxValue;
        } else {
          LastIndex = ValueParser.x(l);
        }
        // Positions restart at zero for each run, so an item's index counts only items of this
        // fetch.
        ItemCounter = 0;
        ((IFeedHost)p).I(p.lG("feed"), p.li(), this);
      } finally {
        FeedOperationBase.RestoreProxySettings(p, t);
      }
    }

    /// <summary>
    /// Called once per fetched item, in feed order. Example: first=2 and last=4 over seven items
    /// keeps the items seen at counter values 2, 3 and 4 and skips 0, 1, 5 and 6.
    /// </summary>
    public void ProcessItem(FeedItem p) {
      // An item is skipped when it comes before FirstIndex or after LastIndex; a LastIndex of -1
      // removes the upper bound.
      bool skip = ItemCounter < FirstIndex || (LastIndex != (-1) && ItemCounter > LastIndex);
      if (!skip) {
        this.Context.lX();
      }
      // The counter goes up after the check, so the first item is checked at position 0.
      ItemCounter++;
    }

  }

  /// <summary>
  /// Orders FeedItems by a list of attribute paths; the three arrays are parallel, and index i
  /// holds the path, the direction (true for ascending) and the type code for the i-th sort key.
  /// </summary>
  internal class ItemComparer : System.Collections.IComparer {

    private string[] sortPaths = null;
    private bool[] sortOrders = null;
    private int[] sortTypes = null;

    /// <summary>
    /// The arrays are stored as given, and CompareItems indexes all three by the length of paths,
    /// so order and types must be at least that long.
    /// </summary>
    public ItemComparer(string[] paths, bool[] order, int[] types) {
      sortPaths = paths;
      sortOrders = order;
      sortTypes = types;
    }

    /// <summary>
    /// Any FeedException thrown while comparing makes the result -1, meaning o1 sorts first,
    /// whatever the order of the arguments.
    /// </summary>
    public int Compare(object o1, object o2) {

      try {
        return this.CompareItems(o1, o2);
      } catch(FeedException) {
        return -1;
      }

    }    

    /// <summary>
    /// Walks the sort keys in order and returns the first non-zero result, so later keys only break
    /// ties. Null items come before non-null ones, and this null order is not reversed by the
    /// direction flags.
    /// </summary>
    private int CompareItems(object o1, object o2) {

      int p = 0;

      if (o1 != null && o2 != null) {

        for (int i = 0; i < sortPaths.Length; i++) {

          // MW is called with the same path on both items, and its result is compared as text or
          // parsed according to the key's type.
          string a1 = ((FeedItem)o1).MW(sortPaths[i]);
          string a2 = ((FeedItem)o2).MW(sortPaths[i]);

          if (a1 != null && a2 != null) {

            // Type codes come from SortFeedOperation: 1 date, 2 text, 3 textnocase, 4 numeric. Any
            // other code leaves p as it was from the previous key, which is 0, since a non-zero
            // result ends the loop.
            int t = sortTypes[i];

            switch(t) {
            case 1: // date

              DateTime d1 = new System.DateTime();
              DateTime d2 = new System.DateTime();

              // DateTime.TryParse uses the current culture, so which strings parse as dates
              // depends on the process settings.
              bool b1 = System.DateTime.TryParse(a1, out d1);
              bool b2 = System.DateTime.TryParse(a2, out d2);

              if (b1 && b2) {
                p = DateTime.Compare(d1, d2);
              } else if (!b1 && !b2) {
                p = 0;
              } else {
                // When only one side parses as a date, that side counts as greater. Example:
                // "2020-01-05" against "unknown" gives 1, so in ascending order dates that do not
                // parse come first.
                p = (b1 ? 1 : -1);
              }

              break;         
            case 2: // text

              // string.CompareTo is a culture-sensitive comparison, not an ordinal one.
              p = a1.CompareTo(a2);

              break;         
            case 3: // textnocase
 
              // Both values are lowered with the current culture before comparing, so case
              // differences do not change the order.
              p = a1.ToLower().CompareTo(a2.ToLower()); 

              break;         
            case 4: // numeric

              // Values are parsed as float, so numbers with more digits than float holds can
              // compare as equal. Example: "10" against "9" gives 1, where a text comparison would
              // give -1.
              float f1 = 0, f2 = 0;

              b1 = float.TryParse(a1, out f1);
              b2 = float.TryParse(a2, out f2);

              if (b1 && b2) {
          if (f1 > f2) { p = 1; }
          else if (f1 == f2) { p = 0; }
          else p = -1;
              } else if (!b1 && !b2) {
                p = 0;
              } else {
                // As with dates, a value that parses as a number sorts after one that does not,
                // before the direction is applied.
                p = (b1 ? 1 : -1);
              }

              break;         
            }

          } else if (a1 == null && a2 != null) {
            // An item that lacks the attribute (null) sorts before one that has it; two missing
            // values tie and the next key decides.
            p = -1;
          } else if (a1 == null && a2 == null) {
            p = 0;
          } else {
            p = 1;
          }

          // A false order flag negates the whole result for this key, including the null and
          // parse-failure cases. Example: a descending date key with -1 becomes 1.
          if (!sortOrders[i]) {
            p = p * -1;
          }

          // The first key that tells the items apart decides; ties fall through to the next path.
          if (p != 0) { 
            break;
          }
        }
      } else if (o1 == null && o2 != null) {
        // At the item level a null o1 sorts first, two nulls are equal, and a null o2 sorts o1
        // last.
        p = -1;
      } else if (o1 == null && o2 == null) {
        p = 0;
      } else {
        p = 1;
      }

      return p;

    }

  }

  /// <summary>
  /// Writes the items of one feed to a file through qda and reports the file name, the number of
  /// items and the file size; maxitems caps how many items are written.
  /// </summary>
  internal class SaveFeedOperation : IFeedOperation, IFeedItemSink {

    public string Describe() {
      // Returns a fixed XML description; maxitems defaults to -1, which means no cap.
      string result = "<rsb:info desc=\'Saves a feed to a file.\'><ns prefix=\'feed\' name=\'http://www.feedops.example/ns?RsbOps/v2/\'/><input name=user desc=\'The user requesting authentication.\'/><input name=password desc=\'The password to use for authentication.\'/><input name=auth desc=\'The authentication scheme to use.\' values=\'BASIC,DIGEST,NTLM\'/><input name=authtoken desc=\'The authentication token to use for authentication.\'/><input name=http_headers desc=\'Other headers to be used with an HTTP request. Separate multiple headers with CRLF.\'/><input name=proxy_user desc=\'The proxy user requesting authentication.\'/><input name=proxy_password desc=\'The proxy password to use for authentication.\'/><input name=proxy_server desc=\'The proxy server to use.\'/><input name=proxy_port desc=\'The proxy port to use.\'/><input name=proxy_auto desc=\'If the proxy settings should automatically be detected from the system.\' values=\'TRUE,FALSE\'/><input name=proxy_authscheme desc=\'The authscheme to be used to authenticate with the proxy.\' values=\'BASIC,DIGEST,NTLM\'/><input name=proxy_ssl desc=\'If SSL should be used while connecting to the proxy.\' values=\'AUTO,ALWAYS,NEVER,TUNNEL\'/><input name=proxy_type desc=\'The type of firewall or proxy.\' values=\'HTTP,TUNNEL,SOCKS4,SOCKS5\' defaul=\'HTTP\'/><input name=\'nolocal\' desc=\'Prevent access to local feeds, operations, and files.\' def=\'false\' values=\'true, false\'/><input name=feed desc=\'The url of the feed to save.\' required=true/><input name=file desc=\'The file that the feed will be saved to.\' required=\'true\'/><input name=maxitems desc=\'Maximum number of items to save to the file.\' default=\'-1\'/><output name=file desc=\'The name of the file that the feed was saved to.\'/><output name=items desc=\'The number of items saved in the file.\'/><output name=size desc=\'The size of the file.\'/></rsb:info>";
      return result;
    }

    /// <summary>
    /// itemCount counts every item received, written or not; maxItems -1 means unlimited; writer
    /// and batch live only for one Execute and are used by ProcessItem during the fetch.
    /// </summary>
    private int itemCount = 0;
    private long maxItems = -1;
    private qda writer = null; 
    private FeedRequestBatch batch = null;

    /// <summary>
    /// Opens the output stream, writes a start through the writer, fetches into ProcessItem, writes
    /// the end and closes the stream, then sets the outputs. The finally block closes whatever the
    /// normal path did not get to.
    /// </summary>
    public void Execute(IRequestContext p) {
      OutputStream stream = null;
      ProxySettings j = null;
      string file;

      // Unlike the other operations, this one refuses to run at all when FeedHelpers.U() is true.
      if (FeedHelpers.U()) {
        throw new FeedException("", "Oops! This operation doesn\'t work in GAE platform.");
      }
      file = p.lG("file");
      j = null;
      // batch must be set before the fetch, since ProcessItem passes it to writer.id.
      batch = ((IFeedHost)p).E();
      try {
        try {

          string[] urls = new string[]{p.lG("feed")};

          if ("true".Equals(p.lG("nolocal"))) {
            FeedOperationBase.ValidateLocalFeeds(urls);
          }
          maxItems = -1;
          // maxitems that is missing or fails to parse in ValueParser.x falls back to -1, so a bad
          // value means no cap rather than an error.
          try {
            maxItems = ValueParser.x(p.lG("maxitems"));
          } catch(System.Exception) {
            maxItems = -1;
          }

          // The stream is opened through the "file.service" object of the batch with mode "wf"; it
          // is opened before the proxy settings are saved, so a failure here leaves j null for the
          // finally block.
          ZW cs = (ZW)this.batch.UE("file.service");
          stream = (OutputStream)cs.s(file, "wf", true);
          FeedOperationBase.ApplyAuthentication(p);
          j = FeedOperationBase.SaveProxySettings(p);
          writer = new qda();
          writer.b = stream;
          // writer.lo must run before the fetch and writer.lX after it; each item written in
          // between goes through writer.id.
          writer.lo(batch);
          ((IFeedHost)p).I(p.lG("feed"), p.li(), this);
          p.lr().Mk("rsb");
          writer.lX(batch);
          // Setting writer and stream to null after a normal finish tells the finally block that
          // lX and hs have already run, so they are not repeated.
          writer = null;
          stream.hs();
          stream = null;
          // The size is read only after the stream has gone through hs.
          qFM s = new qFM(file);
          p.XX("file", file);
          // Reports the capped count. Example: maxitems 5 over 8 items writes 5, and itemCount 8
          // is reported as 5; with maxitems -1 all 8 are reported.
          p.XX("items", "" + (maxItems != (-1) && itemCount > maxItems ? maxItems : itemCount));
          p.XX("size", "" + s.O());
          p.Xo("Feed " + p.lG("feed") + " saved to file " + file, null);
        } catch(IOException r) {
          // IO failures are re-thrown under the code "rsb:savefeed" with the file name in the
          // message; a FeedException is wrapped again under the same code.
          throw new FeedException("rsb:savefeed", "Could not save the feed to the file \'" + file + "\' because of the following error." + CodedMessageBase.U(r));                    
        } catch(FeedException e) {
          throw new FeedException("rsb:savefeed", CodedMessageBase.U(e));          
        }
      } finally {
        // Reached only when an exception struck between creating the writer and the normal call to
        // lX, so the writer is still ended.
        if (writer != null) {
          writer.lX(batch);
        }

        if (stream != null) {
          // An IOException while closing is thrown as a FeedException, and it replaces any
          // exception that was already on its way out of the try block.
          try {
            stream.hs();
          } catch(IOException t) {
            throw new FeedException("rsb:savefeed", "Could not save the feed to the file \'" + file + "\' because of the following error." + CodedMessageBase.U(t));
          }
        }

        // The proxy settings are restored last, after the writer and the stream have been dealt
        // with.
        FeedOperationBase.RestoreProxySettings(p, j);
        
      }
    }

    /// <summary>
    /// Counts every item but writes only while the count is within maxItems. Example: maxItems 0
    /// writes nothing, and maxItems 3 writes items 1 to 3 and skips the rest.
    /// </summary>
    public void ProcessItem(FeedItem p) {

      itemCount++;

      bool limitReached = maxItems != (-1) && maxItems < itemCount;
      if (!limitReached) {
        // The item is cast through object to FeedDocument, and the result of its C() is what gets
        // written.
        writer.id(batch, ((FeedDocument)(object)p).C());
      }

    }

  }

  /// <summary>
  /// Gathers the text content of a string of markup by receiving parser callbacks; only AppendText
  /// does anything, and every other callback is left empty on purpose.
  /// </summary>
  internal sealed class XmlTextCollector : jj {

    /// <summary>
    /// text is reset on each ParseText call, so a single instance must not be used by two parses at
    /// the same time.
    /// </summary>
    private string text = "";

    /// <summary>
    /// Wraps the input in a single root element so that a bare fragment, with several top-level
    /// elements or plain text, can still be parsed. Any exception while parsing makes the raw input
    /// the result.
    /// </summary>
    public string ParseText(string p) {

      text = "";

      qbV o;
      try {
        o = new qbV(this, this);
        o.R("<xmlInput>" + p + "</xmlInput>");
      } catch(System.Exception) {
        // On failure, text the callbacks have already gathered is discarded and the original
        // string is returned unchanged.
        text = p;
      }

      return text;

    }

    /// <summary>
    /// Appends each text chunk in the order it arrives; for example, "&lt;b&gt;a&lt;/b&gt;c" yields
    /// "ac".
    /// </summary>
    public void AppendText(string p) { 
      text += p;
    }
    public void OnProcessingInstruction(string text) { }
    public void OnStartElement(string uri, string name, string qualifiedName, bool isEmpty) { }
    public void OnEndElement(string name) { }
    public void OnCharacterEntity(int code, string name) { }
    public void OnAttributes(string element, string[] attributes) { }
    public void OnEvdefen(string text) { }
    public void OnDoctype(string text) { }
    public void OnEntityReference(string name) { }
    public void OnAttribute(string name, string value) { }
    public void OnNamespace(string prefix, string uri, string element, bool isDefault) { }
    public void OnError(string code, string message) { }

  }

  /// <summary>
  /// Buffers every item of one feed, sorts the buffer with ItemComparer using the sort and type
  /// inputs, and then emits the items in sorted order.
  /// </summary>
  internal class SortFeedOperation : FeedOperationBase, IFeedOperation, IFeedItemSink {

    public string Describe() {
      // Returns a fixed XML description; each sort entry may carry a + (ascending) or -
      // (descending) prefix, and the type entries line up with the sort entries by position.
      string result = "<rsb:info desc=\'Sort the items of a feed based on a particular item element.\'><ns prefix=\'feed\' name=\'http://www.feedops.example/ns?RsbOps/v2/\'/><input name=user desc=\'The user requesting authentication.\'/><input name=password desc=\'The password to use for authentication.\'/><input name=auth desc=\'The authentication scheme to use.\' values=\'BASIC,DIGEST,NTLM\'/><input name=authtoken desc=\'The authentication token to use for authentication.\'/><input name=http_headers desc=\'Other headers to be used with an HTTP request. Separate multiple headers with CRLF.\'/><input name=proxy_user desc=\'The proxy user requesting authentication.\'/><input name=proxy_password desc=\'The proxy password to use for authentication.\'/><input name=proxy_server desc=\'The proxy server to use.\'/><input name=proxy_port desc=\'The proxy port to use.\'/><input name=proxy_auto desc=\'If the proxy settings should automatically be detected from the system.\' values=\'TRUE,FALSE\'/><input name=proxy_authscheme desc=\'The authscheme to be used to authenticate with the proxy.\' values=\'BASIC,DIGEST,NTLM\'/><input name=proxy_ssl desc=\'If SSL should be used while connecting to the proxy.\' values=\'AUTO,ALWAYS,NEVER,TUNNEL\'/><input name=proxy_type desc=\'The type of firewall or proxy.\' values=\'HTTP,TUNNEL,SOCKS4,SOCKS5\' defaul=\'HTTP\'/><input name=\'nolocal\' desc=\'Prevent access to local feeds, operations, and files.\' def=\'false\' values=\'true, false\'/><input name=feed desc=\'The url of a feed to call and sort.\' required=\'true\' default=\'\'/><input name=sort desc=\'List of attributes to sort by, use the prefix + for ascending sort and - for descending. for e.g (+rss:pubdate, -rss:title) would sort by pudate ascending and title descending.\' required=\'true\' default=\'rss:title\'/><input name=type desc=\'The type of the sort:  text, date, textnocase, or numeric for e.g. date, text.\' values=\'date, text, numeric\' default=\'text\'/><output name=\'*:*\' desc=\'Attributes from the feeds specified.\'/></rsb:info>";
      return result;
    }

    /// <summary>
    /// Holds the item copies made in ProcessItem; sorting starts only after the fetch has returned,
    /// so the list is complete by then.
    /// </summary>
    private ObjectList2 items = new ObjectList2(); 
    
    /// <summary>
    /// The fetch runs first, then the sort keys are parsed, then the buffer is sorted and emitted;
    /// proxy settings are restored even if sorting throws.
    /// </summary>
    public void Execute(IRequestContext p) {

      this.Context = p;
      if (FeedHelpers.U()) {
        FeedHelpers.qq(p, null);
      }

      ProxySettings t = null;

      try {

        string[] urls = new string[] { p.lG("feed") };
        if ("true".Equals(p.lG("nolocal"))) {
          FeedOperationBase.ValidateLocalFeeds(urls);
        }

        FeedOperationBase.ApplyAuthentication(p);
        t = FeedOperationBase.SaveProxySettings(p);
        ((IFeedHost)p).I(p.lG("feed"), p.li(), this);

        // Both inputs are split by FeedHelpers.n with space and comma as separators.
        ValueList fields = FeedHelpers.n(p.lG("sort"), " ,");
        ValueList types = FeedHelpers.n(p.lG("type"), " ,");

        string[] sorts = new string[fields.I()];
        bool[] orders = new bool[fields.I()];
        int[] types2 = new int[fields.I()];

        // Builds the parallel arrays ItemComparer needs. Example: sort "-rss:pubdate, rss:title"
        // with type "date" gives a descending date key followed by an ascending text key.
        for (int i = 0; i < fields.I(); i++) {
          bool order = true;
          int type = 2;
          string sort = (string)fields.a(i);
          // A "-" prefix sets descending and a "+" prefix ascending, and the name becomes
          // StringHelper.C(sort, 1); with no prefix the key is ascending and used as written.
          if (sort[0] == '-') {
            order = false;
            sort = StringHelper.C(sort, 1);
          } else if (sort[0] == '+') {
            order = true;
            sort = StringHelper.C(sort, 1);
          }
          // Type names match without regard to case; a missing or unknown name leaves the key as
          // text (2), so a shorter type list makes the remaining keys text.
          if (types.I() > i) {
            string typeName = (string)types.a(i);
            if (typeName.ToLower().Equals("date")) {
              type = 1;
            } else if (typeName.ToLower().Equals("numeric")) {
              type = 4;
            } else if (typeName.ToLower().Equals("textnocase")) {
              type = 3;
            }
          }
          sorts[i] = sort;
          orders[i] = order;
          types2[i] = type;
        }

        ItemComparer comparer = new ItemComparer(sorts, orders, types2);
        items.Sort(comparer);

        // Each sorted item goes to Mu on the object p.lr() returns, followed by p.lX(), one pair
        // per item in order.
        for (int i = 0; i < items.g(); i++) {
          FeedItem item = (FeedItem)items.y(i);
          p.lr().Mu(item);
          p.lX();
        }

      } finally {
        FeedOperationBase.RestoreProxySettings(p, t);
      }
    }

    /// <summary>
    /// Each incoming item is passed to Mu on a fresh item from Context.li(), and that item, not p,
    /// is buffered; this is why Execute sets Context before fetching.
    /// </summary>
    public void ProcessItem(FeedItem p) {
      FeedItem item = this.Context.li();
      item.Mu(p);
      items.Add(item);
    }
  }

  /// <summary>
  /// Fetches several feeds, each with its own credentials, and groups their items by a key built
  /// from the filter attributes; each group is emitted once with the number of items it gathered
  /// and the source URL, title, description and link recorded for each of them.
  /// </summary>
  internal class UnionFeedOperation : FeedOperationBase, IFeedOperation { 

    public string Describe() {
      // Returns a fixed XML description; the inputs ending in # take one value per feed, matched
      // by index.
      string result = "<rsb:info desc=\'Gets the items from all the feeds avoiding repetitions, i.e. the union of the feeds specified.\'><ns prefix=\'feed\' name=\'http://www.feedops.example/ns?RsbOps/v2/\'/><input name=user# desc=\'The user requesting authentication.\'/><input name=password# desc=\'The password to use for authentication.\'/><input name=auth# desc=\'The authentication scheme to use.\' values=\'BASIC,DIGEST,NTLM\'/><input name=http_headers# desc=\'Other headers to be used with an HTTP request. Separate multiple headers with CRLF.\'/><input name=proxy_user desc=\'The proxy user requesting authentication.\'/><input name=proxy_password desc=\'The proxy password to use for authentication.\'/><input name=proxy_server desc=\'The proxy server to use.\'/><input name=proxy_port desc=\'The proxy port to use.\'/><input name=proxy_auto desc=\'If the proxy settings should automatically be detected from the system.\' values=\'TRUE,FALSE\'/><input name=proxy_authscheme desc=\'The authscheme to be used to authenticate with the proxy.\' values=\'BASIC,DIGEST,NTLM\'/><input name=proxy_ssl desc=\'If SSL should be used while connecting to the proxy.\' values=\'AUTO,ALWAYS,NEVER,TUNNEL\'/><input name=proxy_type desc=\'The type of firewall or proxy.\' values=\'HTTP,TUNNEL,SOCKS4,SOCKS5\' defaul=\'HTTP\'/><input name=\'nolocal\' desc=\'Prevent access to local feeds, operations, and files.\' def=\'false\' values=\'true, false\'/><input name=feed# desc=\'The urls of the feeds to compare.\' required=true/><input name=filter desc=\'List of attributes used to determine uniqueness. for e.g. cust:name, cust:email\' default=\'rss:guid\' /><input name=parallel desc=\'If true, fetch feeds in parallel using multiple threads\' values=\'true,false\' default=\'false\' req=\'false\'/><output name=\'feed:source#\' desc=\'The source feeds of the item.\' /><output name=\'feed:title\' desc=\'The title of the feed that the item belongs to. Note this is the channel title.\'/><output name=\'feed:description\' desc=\'The description of the feed that the item belongs to. Note this is the channel description.\'/><output name=\'feed:link\' desc=\'The link of the feed that the item belongs to. Note this is the channel link.\'/><output name=\'feed:count\' desc=\'The number of repetitions of this item.\' /><output name=\'*:*\' desc=\'Attributes from the feeds specified.\'/></rsb:info>";
      return result;
    }

    /// <summary>
    /// One output row: the first item seen under a key, plus one entry in each list for every item
    /// merged into it, so all four lists stay the same length.
    /// </summary>
    internal sealed class GroupedItem {
      public FeedItem FirstItem;
      public ObjectList2 Sources = new ObjectList2();
      public ObjectList2 Titles = new ObjectList2();
      public ObjectList2 Descriptions = new ObjectList2();
      public ObjectList2 Links = new ObjectList2();
    }

    /// <summary>
    /// groups maps the dedupe key to its GroupedItem; currentSource and itemIndex describe the
    /// source being grouped and are read by AddItem.
    /// </summary>
    private ValueMap groups = new ValueMap();
    private ValueList filterFields = new ValueList();
    private string currentSource = "";
    private int itemIndex = 0;

    /// <summary>
    /// Builds one AuthenticatedFeedSource per feed, fetches them all, groups their buffered items
    /// one source at a time, and then writes one row per group.
    /// </summary>
    public void Execute(IRequestContext p) {

      this.Context = p;
      if (FeedHelpers.U()) {
        FeedHelpers.qq(p, null);
      }

      bool parallel = ValueParser.U(p.lG("parallel"));

      filterFields = FeedHelpers.n(p.lG("filter"), " ,");
      // threads has one entry per count p.le returns for "feed"; user, password and auth are taken
      // at the same index, so credentials line up with feeds by position.
      AuthenticatedFeedSource[] threads = new AuthenticatedFeedSource[p.le("feed")];

      string[] urls = new string[p.le("feed")];
      for (int i = 0; i < threads.Length; i++) {
        threads[i] = new AuthenticatedFeedSource();
        threads[i].FeedUrl = p.Xi("feed", i);
        threads[i].Connection = threads[i].Input = p;
        threads[i].UserName = p.Xi("user", i);
        threads[i].Password = p.Xi("password", i);
        threads[i].AuthScheme = p.Xi("auth", i);
        urls[i] = p.Xi("feed", i);
      }

      if ("true".Equals(p.lG("nolocal"))) {
        FeedOperationBase.ValidateLocalFeeds(urls);
      }

      // Sources from index 1 on are either queued with QueueWork or fetched one after another on
      // this thread; the first source is always fetched on the calling thread.
      for (int i = 1; i < threads.Length; i++) {
        if (parallel) {
          FeedOperationBase.QueueWork(threads[i]);
        } else {
          threads[i].Fetch();
        }
      }

      threads[0].Fetch();
      // The first source was not queued, so its Completed signal is set here by hand, as for the
      // other sources, before any waiting starts.
      threads[0].Completed.Set();

      if (parallel) {
        // Grouping must wait until every source has finished, because it reads each source's
        // PendingItems and SourceCache.
        FeedOperationBase.WaitForAll(threads);
      }

      for (int i = 0; i < threads.Length; i++) {
        // itemIndex restarts for each source, so the number AddItem puts in a key for an item
        // lacking a filter field is its position within the current source.
        itemIndex = 0;
        AuthenticatedFeedSource t = threads[i];
        currentSource = t.FeedUrl;
        FeedResponse response = ((IFeedHost)p).E().I();

        // Runs for each source before that source's buffered items go through AddItem.
        response.XA(t.SourceCache, false);

        for (int k = 0; k < t.PendingItems.g(); k++) {
          FeedItem item = (FeedItem)t.PendingItems.y(k);
          this.AddItem(item);
        }
      }

      // Rows come out in the order groups.I() enumerates its keys, which need not match the order
      // the items were fetched in.
      ItemEnumerator keys = groups.I();
      while(keys.Mk()) {

        string key = (string)keys.MN();

        UnionFeedOperation.GroupedItem v = (UnionFeedOperation.GroupedItem)groups.x(key);

        p.lr().Mk("*");
        // feed:count is the number of items merged into the group, so one feed that repeats an
        // item counts it twice.
        p.XX("feed:count", "" + (v.Sources.g()));

        for (int i = 0; i < v.Sources.g(); i++) {
          p.bh("feed:source", (string)v.Sources.y(i), i);
        }

        for (int i = 0; i < v.Links.g(); i++) {
          p.bh("feed:link", (string)v.Links.y(i), i);
        }

        for (int i = 0; i < v.Descriptions.g(); i++) {
          p.bh("feed:description", (string)v.Descriptions.y(i), i);
        }

        for (int i = 0; i < v.Titles.g(); i++) {
          p.bh("feed:title", (string)v.Titles.y(i), i);
        }

        // The group's attributes come from the first item stored under its key; later duplicates
        // add only their source, title, description and link.
        p.lr().Mu(v.FirstItem);

        p.lX();

      }

    }

    /// <summary>
    /// Builds the dedupe key as, for each filter field, the field name, a colon, and all values of
    /// that field joined with nothing between them. Example: filter "rss:guid" and a guid of "abc"
    /// give the key "rss:guid:abc".
    /// </summary>
    private void AddItem(FeedItem p) {
      FeedItem item = p;

      itemIndex++;

      string key = "";

      for (int i = 0; i < filterFields.I(); i++) {

        string field = (string)filterFields.a(i);
        key = key + field + ":";

        // An item with no value for a field gets its position in the current source instead.
        // Example: the third item of a source with no guid gets "rss:guid:3".
        if (p.Mc(field) == 0) {
          key = key + itemIndex;
        }

        for (int k = 0; k < p.Mc(field); k++) {
          key += p.@or(field, k);
        }
      }

      UnionFeedOperation.GroupedItem v = (UnionFeedOperation.GroupedItem)groups.x(key);

      // A new group keeps the first item it sees; items that arrive later under the same key only
      // add to the group's lists.
      if (v == null) {
        v = new UnionFeedOperation.GroupedItem();
        v.FirstItem = item;
      }

      v.Sources.Add(currentSource);

      FeedResponse response = ((IFeedHost)(object)this.Context).E().I();

      string title;

      // Title, description and link become empty strings when missing, so the lists never hold
      // null.
      if (response.Xt("rss:title", false) == null) {
        title = "";
      } else {
        title = response.Xt("rss:title", false);
      }

      string description;

      if (response.Xt("rss:description", false) == null) {
        description = "";
      } else {
        description = response.Xt("rss:description", false);
      }

      string link;
      if (response.Xt("rss:link", false) == null) {
        link = "";
      } else {
        link = response.Xt("rss:link", false);
      }

      v.Descriptions.Add(description);
      v.Links.Add(link);
      v.Titles.Add(title);	  

      // The group is stored back under its key on every call, which also puts a new group into the
      // map.
      groups.g(key, v);

    }

  }

  /// <summary>
  /// One union source: sets its own credentials on the host's request batch before fetching and
  /// buffers copies of the records it receives. With parallel set, it may run on a worker thread.
  /// </summary>
  internal sealed class AuthenticatedFeedSource : FeedWorkItem {
    public string UserName = null;
    public string Password = null;
    public string AuthScheme = null;
    public override void Fetch() {

      // Credentials are applied only when user, password and scheme are all given; otherwise the
      // fetch goes ahead without setting any.
      if (UserName != null && Password != null && AuthScheme != null) {

        AuthenticationSettings settings = new AuthenticationSettings();
        settings.E = UserName;
        settings.U = Password;
        settings.bfb = FeedUrl;
        // "basic" sets N to 0 and "digest" sets N to 1, ignoring case; any other scheme, NTLM
        // included, leaves N unset.
        if (AuthScheme.ToLower().Equals("basic")) {
          settings.N = 0;
        } else if (AuthScheme.ToLower().Equals("digest")) {
          settings.N = 1;
        }

        FeedRequestBatch batch = ((IFeedHost)(object)Connection).E();

        batch.U(settings);
      }

      base.Fetch();

    }

    /// <summary>
    /// Filled by ProcessRecord during Fetch and read by UnionFeedOperation only after every source
    /// has finished.
    /// </summary>
    public ObjectList2 PendingItems = new ObjectList2();
    public FeedResponse SourceCache = null;

    /// <summary>
    /// The first record received stores the host's E().I() result as SourceCache; every record is
    /// passed to Mu on a new item from Connection.li(), and that item is buffered.
    /// </summary>
    public override void ProcessRecord(FeedItem p) {

      FeedItem item = Connection.li();

      if (SourceCache == null) {
        SourceCache = ((IFeedHost)(object)Connection).E().I();
      }

      item.Mu(p);
      PendingItems.Add(item);

    }

  }

  /// <summary>
  /// Passes the connectionid input to PLj.T and returns no outputs.
  /// </summary>
  internal class CloseConnectionOperation : IFeedOperation {
    public string Describe() {
      string result = "<rsb:info desc=\'Close the alive http connections.\'><input name=\'connectionid\' desc=\'The connection id.\' required=\'true\' /></rsb:info>";
      return result;
    }
    public void Execute(IRequestContext p) {
      PLj.T(p.lG("connectionid")); 

    }
  }

  /// <summary>
  /// Base for HTTP requests: holds the request settings in fields, offers one helper per HTTP verb,
  /// and leaves sending and reading the response to subclasses.
  /// </summary>
  internal abstract class HttpRequestBase : PLg {

    /// <summary>
    /// Defaults that matter: 60-second timeout, "auto" SSL mode, HTTP version "1.1", utf-8
    /// encoding, persistent connections and peer verification on.
    /// </summary>
    protected internal IRequestContext Context = null; 

    protected internal abstract void SendRequest();
    public abstract void SetHeader(string name, string value);
    public abstract string GetMediaType();
    public abstract string GetCharset();
    public abstract int GetStatusCode();
    public abstract string GetStatusText();
    public abstract string GetResponseBody();
    public abstract byte[] GetResponseBytes();
    public abstract System.IO.Stream GetResponseStream();

    protected internal string RequestTarget = null;
    protected internal ValueMap Headers = new ValueMap();
    protected internal string[] ParameterNames = null;
    protected internal string[] ParameterValues = null;
    protected internal string[] FileNames = null;
    protected internal string AuthUser = null;
    protected internal string AuthPassword = null;
    protected internal string Authorization = "";
    protected internal string Referer = "";
    protected internal string Cookie = "";
    protected internal string Accept = "";
    protected internal string ProxyServer = null;
    protected internal string FollowRedirects = "false";
    protected internal int ResultCode = -1;
    protected internal string ContentType = null;
    protected internal string Charset = null;
    protected internal string Host = null;
    protected internal string Body = null;
    protected internal string SslMode = "auto";
    protected internal string ProxyType = null;
    protected internal int ProxyPort = -1;
    protected internal string ProxyAuthScheme = null;
    protected internal string Payload = null;
    protected internal string FileName = null;
    protected internal ValueMap FormFields = new ValueMap();
    protected internal int TimeoutSeconds = 60;
    protected internal string Protocol = null;
    protected internal string Url = null;
    protected internal string Session = null;
    protected internal string HttpVerb = null;
    protected internal string Origin = null;
    protected internal byte[] RequestBytes = null;
    protected internal bool Persistent = true;
    protected internal ValueMap QueryParameters = new ValueMap();
    protected internal ValueMap Multipart = new ValueMap();
    protected internal byte[] RequestContent = new byte[0];
    protected internal byte[] ResponseContent = new byte[0];
    protected internal ValueMap FormData = new ValueMap();
    protected internal string Certificate = null;
    protected internal byte[] Attachment = null;
    protected internal string HttpVersion = "1.1";
    protected internal string TargetType = "URL";
    protected internal string ClientCertificate = null;
    protected internal bool VerifyPeer = true;
    protected internal string Encoding = "utf-8";
    protected internal string Boundary = null;
    protected internal string Realm = "";  
    protected internal string Scheme = "";
    protected internal string Domain = null;
    protected internal SZ ProgressListener = null;
    protected internal string Nonce = null;
    protected internal int RetryCount = 1;
    protected internal string ClientId = null;
    protected internal string Tag = null;
    protected internal bool IsStreaming = false;

    /// <summary>
    /// Joins the entries as key=value pairs separated by "&amp;" in enumeration order; only the
    /// values go through StringListSplitter.qj, while keys are written as given. Example: {a:"1",
    /// b:"2"} gives "a=1&amp;b=2".
    /// </summary>
    protected internal string BuildQueryString(ValueMap p) {

      TextBuilder j = new TextBuilder();

      ItemEnumerator keys = p.I();
      while(keys.Mk()) {
        string key = (string)keys.MN();

        if (j.T() > 0) {
          j.Yo("&");
        }

        j.Yo(key);
        j.Yo("=");
        j.Yo(StringListSplitter.qj((string)p.x(key)));
      }

      return j.ToString();

    }

    public void AddData(string p, string l) {
      FormData.g(p, l);
    }

    public void SetProgressListener(SZ p) {
      ProgressListener = p;
    }

    public void AddHeader(string p, string l) {
      Headers.g(p, l);
    }

    /// <summary>
    /// Each verb helper sets HttpVerb in lower case, and the ...From/...To forms also set
    /// RequestTarget, before calling SendRequest and returning GetResponseBody.
    /// </summary>
    public string Get() {
      HttpVerb = "get";
      SendRequest();
      return this.GetResponseBody();
    }

    public string GetFrom(string p) {
      RequestTarget = p;
      HttpVerb = "get";
      SendRequest();
      return this.GetResponseBody();
    }

    public string Post() {
      HttpVerb = "post";
      SendRequest();
      return this.GetResponseBody();
    }

    public string PostTo(string p) {
      RequestTarget = p;
      HttpVerb = "post";
      SendRequest();
      return this.GetResponseBody();
    }

    public string Put() {
      HttpVerb = "put";
      SendRequest();
      return this.GetResponseBody();
    }

    public string PutTo(string p) {
      RequestTarget = p;
      HttpVerb = "put";
      SendRequest();
      return this.GetResponseBody();
    }

    public string Delete() {
      HttpVerb = "delete";
      SendRequest();
      return this.GetResponseBody();
    }

    public string DeleteFrom(string p) {
      RequestTarget = p;
      HttpVerb = "delete";
      SendRequest();
      return this.GetResponseBody();
    }

    public string Head() {
      HttpVerb = "head";
      SendRequest();
      return this.GetResponseBody();
    }

    public string HeadFrom(string p) {
      RequestTarget = p;
      HttpVerb = "head";
      SendRequest();
      return this.GetResponseBody();
    }

    /// <summary>
    /// Upload sends the verb "upload", which is not a standard HTTP method; what a subclass does
    /// with it depends on how SendRequest handles that verb.
    /// </summary>
    public string Upload(string p) {
      RequestTarget = p;
      HttpVerb = "upload";
      SendRequest();
      return this.GetResponseBody();
    }

    /// <summary>
    /// Clears headers, parameter arrays, form fields, Url and FormData; the target, credentials,
    /// proxy, timeout and other settings carry over to the next request.
    /// </summary>
    public void Reset() {
      Headers = new ValueMap();
      ParameterNames = null;
      ParameterValues = null;
      FormFields = new ValueMap();
      Url = null;
      FormData = new ValueMap();
    }

    public ValueMap GetQueryParameters() {
      return QueryParameters;
    }

    public ValueMap GetMultipart() {
      return Multipart;
    }

    public string GetRealm() {
      return Realm;
    }

    public string GetScheme() {
      return Scheme;
    }

    public string GetHttpVersion() {
      return HttpVersion;
    }

    /// <summary>
    /// null sets "1.1", "1" and "1.0" set "1.0", and "1.1" keeps "1.1"; any other text throws qYj
    /// with the value in the message.
    /// </summary>
    public void SetHttpVersion(string p) {
      if (p == null) {
        HttpVersion = "1.1";
      } else if (p.Equals("1.0") || p.Equals("1")) {
        HttpVersion = "1.0";
      } else if (p.Equals("1.1")) {
        HttpVersion = "1.1";
      } else {
        throw new qYj("Unknown HTTP Protocol version: " + p);
      }
    }

    public string GetRequestTarget() {
      return RequestTarget;
    }

    public void SetRequestTarget(string p) {
      RequestTarget = p;
    }

    public void SetHeaders(ValueMap p) {
      Headers = p;
    }

    public ValueMap GetHeaders() {
      return Headers;
    }

    public string GetAuthUser() {
      return AuthUser;
    }

    public void SetAuthUser(string p) {
      AuthUser = p;
    }

    public string GetAuthPassword() {
      return AuthPassword;
    }

    public void SetAuthPassword(string p) {
      AuthPassword = p;
    }

    public string GetAuthorization() {
      return Authorization;
    }

    public void SetAuthorization(string p) {
      Authorization = p;
    }

    public string GetProxyServer() {
      return ProxyServer;
    }

    public void SetProxyServer(string p) {
      ProxyServer = p;
    }

    public void SetResultCode(int p) {
      ResultCode = p;
    }

    public int GetResultCode() {
      return ResultCode;
    }

    public void SetContentType(string p) {
      ContentType = p;
    }

    public string GetContentType() {
      return ContentType;
    }

    public void SetCharset(string p) {
      Charset = p;
    }

    /// <summary>
    /// Returns the Charset field set by SetCharset, which is separate from the abstract GetCharset
    /// that subclasses provide.
    /// </summary>
    public string GetCharset2() {
      return Charset;
    }

    public void SetHost(string p) {
      Host = p;
    }

    public string GetHost() {
      return Host;
    }

    public void SetBody(string p) {
      Body = p;
    }

    public string GetBody() {
      return Body;
    }

    public void SetSslMode(string p) {
      SslMode = p;
    }

    public string GetSslMode() {
      return SslMode;
    }

    public void SetProxyType(string p) {
      ProxyType = p;
    }

    public string GetProxyType() {
      return ProxyType;
    }

    public void SetProxyPort(int p) {
      ProxyPort = p;
    }

    public int GetProxyPort() {
      return ProxyPort;
    }

    public void SetProxyAuthScheme(string p) {
      ProxyAuthScheme = p;
    }

    public string GetProxyAuthScheme() {
      return ProxyAuthScheme;
    }

    public void SetPayload(string p) {
      Payload = p;
    }

    public string GetPayload() {
      return Payload;
    }

    public string GetFileName() {
      return FileName;
    }

    public void SetFileName(string p) {
      FileName = p;
    }

    public ValueMap GetFormFields() {
      return FormFields;
    }

    public void SetFormFields(ValueMap p) {
      FormFields = p;
    }

    public void AddFormField(string p, string l) {
      FormFields.g(p, l);
    }

    public int GetTimeoutSeconds() {
      return TimeoutSeconds;
    }

    public void SetTimeoutSeconds(int p) {
      TimeoutSeconds = p;
    }

    public string GetProtocol() {
      return Protocol;
    }

    public string GetUrl() {
      return Url;
    }

    public void SetUrl(string p) {
      SetTarget(p);
    }

    /// <summary>
    /// Returns Url when it is set and not empty; otherwise FormData encoded as a query string if it
    /// has entries; otherwise Url as it stands. Example: Url null and FormData {q:"x"} gives "q=x".
    /// </summary>
    public string GetRequestData() {
 
      bool useUrl = (Url != null && !Url.Equals("")) || !(FormData.g() > 0);
      if (!useUrl) {
        return BuildQueryString(FormData);
      }

      return Url;
    }

    public void SetTarget(string p) {

      if (!StringListSplitter.qo(p)) {

        if (p.StartsWith("file://")) {
          Url = StringListSplitter.L(StringHelper.C(p, "file://".Length));
        } else {
          Url = p;
        }
      }
    }

    public void SetSession(string p) {
      Session = p;
    }

    public string GetSession() {
      return Session;
    }

    public bool IsPersistent() {
      return Persistent;
    }

    public void SetPersistent(bool p) {
      Persistent = p;
    }

    public string GetBoundary() {
      return Boundary;
    }

    public void SetBoundary(string p) {
      Boundary = p;
    }

  }

}
