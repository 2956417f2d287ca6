/*
 * Turns a streamed XML response into name/value row output and runs queued background logging.
 * XmlPathWriter takes character chunks and hands them to an XmlNavigator, which calls back
 * StartElement, text appends and EndElement. While it does, a PathBuilder holds the current slash
 * path, and each path is matched against mappings or an active/alternate path pair to build output
 * entries and flush rows. LogWriterHandle keeps a locked, reference-counted registry of
 * AsyncLogWriter instances. Each writer formats messages into a shared queue that a thread running
 * a BatchingLogSink drains in batches until it is stopped or stays idle. ChunkedByteBuffer reads
 * two byte arrays as one index range.
 */
using System;
using System.IO;
using System.Text;
using System.Data.Common;

namespace QueryRewriting {
  /// <summary>
  /// Receives XML characters and maps element and attribute paths to output entries. The callbacks
  /// store any caught exception in v and return at once while v is set, so one failure silences all
  /// later callbacks instead of throwing from inside the parser.
  /// </summary>
  class XmlPathWriter : GH, ICharSink, NamespaceScope {
    /// <summary>
    /// When a new element path equals this (or resolves to it in pattern mode), queued rows are
    /// flushed and the path goes to Output.E.
    /// </summary>
    protected internal string DefaultPath;
    /// <summary>
    /// An element at this path supplies the pending name; an element at AlternatePath supplies the
    /// pending value for that name.
    /// </summary>
    protected internal string ActivePath;
    protected internal string AlternatePath;
    /// <summary>
    /// Checked first in ResolvePath: a path found here is written at once, with the mapped value as
    /// its name, and skips the active/alternate logic.
    /// </summary>
    protected internal FPS PathMappings;
    protected internal FPS Aliases;
    string prefix;
    protected internal bool EmitNodes;
    protected internal OutputState Output;
    protected internal TextBuilder PathBuffer;
    protected internal bool SkipValue;
    Gi elements;
    protected internal PathBuilder Path;
    protected internal string ElementName;
    protected internal bool HasEntries;
    protected internal bool UseAliases;
    bool matchPattern;
    bool activePathIsPattern;
    bool alternatePathIsPattern;
    protected internal FPS ResolvedPaths;
    string pendingName;
    string pendingValue;
    string pendingPath;
    /// <summary>
    /// -1 right after DefaultPath is reached or a row end is matched, 0 when AlternatePath is
    /// entered, and otherwise counts elements nested below the last AlternatePath match.
    /// </summary>
    int depth;
    protected internal string LastMatchedName;
    protected internal RequestContext WriterFactory;
    protected internal XmlNavigator Navigator;
    protected internal IRequestHandler Sink;
    /// <summary>
    /// The navigator parses the chunk and calls back into this object. A parse failure whose
    /// message contains "Invalid XML" becomes an invalid-response error carrying that message; any
    /// other exception goes through ExceptionConverter.
    /// </summary>
    public void Write(char[] buffer, int offset, int count) {
      I();
      S();
      try {
        Navigator.U(buffer, offset, count);
      } catch(System.Exception ex) {
        if(StringUtil2.xq(ex).Contains("Invalid XML")) {
          throw ErrorResources.CreateException(ErrorCode.InvalidResponse, 327685, "{0} Expected json, but could not parse the response.", new object[] { StringUtil2.xq(ex) });
        }
        throw ExceptionConverter.ConvertToBase(ex);
      }
    }
    public void Complete() {
      Output.R();
      I();
    }
    /// <summary>
    /// HasEntries lets ResolvePath skip the map lookup when mappings is null or empty.
    /// </summary>
    public virtual void SetMappings(FPS mappings) {
      PathMappings = A(mappings);
      this.HasEntries = mappings != null && mappings.D() > 0;
    }
    /// <summary>
    /// Element text collects in PathBuffer, which EndElement reads as the element's value. Once an
    /// error has been recorded, later text is dropped.
    /// </summary>
    public virtual void AppendSafely(string text) {
      if(this.v != null) {
        return;
      }
      try {
        PathBuffer.Md(text);
      } catch(System.Exception ex) {
        this.v = ex;
      }
    }
    /// <summary>
    /// The name is not used; only the value joins the element text.
    /// </summary>
    public void AppendValue(string name, string value) {
      AppendSafely(value);
    }
    /// <summary>
    /// Strips a namespace prefix, e.g. "ns:item" becomes "item". A colon at index 0 does not count,
    /// so ":x" stays ":x".
    /// </summary>
    void SetElementName(string qualifiedName) {
      int colon = qualifiedName.IndexOf(':');
      if(colon > 0) {
        ElementName = StringHelper.N(qualifiedName, colon + 1);
      } else {
        ElementName = qualifiedName;
      }
    }
    /// <summary>
    /// For element path "/root/item" and attribute id="7", ResolvePath sees ("/root/item@id", "7").
    /// </summary>
    void WriteAttributes() {
      bool track = !this.elements.V();
      int count = Navigator.N();
      for(int index = 0; index < count; index++) {
        String name = Navigator.J(index);
        String value = Navigator.O(index);
        if(track) {
          this.elements.k(name, value);
        }
        // Each attribute is resolved as path@name, then popped so the element path is left
        // unchanged.
        Path.AppendAttribute(name);
        ResolvePath(Path.ToString(), value);
        Path.PopLength();
      }
    }
    /// <summary>
    /// PathBuffer is cleared first so text seen before this child does not become part of the
    /// child's value. An empty element sets SkipValue so EndElement reports a null value for it.
    /// </summary>
    public virtual void StartElement(string namespaceUri, string name, string localName, bool isEmpty) {
      if(this.v != null) {
        return;
      }
      PathBuffer.k(0);
      SkipValue = isEmpty;
      try {
        SetElementName(name);
        Path.AppendSegment(ElementName);
        string path = Path.ToString();
        if(Output.H()) {
          // A pattern AlternatePath is tested with StringUtil2.BW; otherwise the paths must be
          // equal character for character.
          bool matched = (alternatePathIsPattern && StringUtil2.BW(AlternatePath, path, true)) || PathBuilder.IsExactMatch(path, AlternatePath);
          if(matched) {
            this.LastMatchedName = ElementName;
            depth = 0;
          } else if(depth >= 0) {
            // While depth is -1 nothing is counted until AlternatePath is matched again.
            depth++;
          }
          if(this.elements.V() && depth > 0) {
            this.elements.U(path);
            this.elements.m(this.LastMatchedName);
          }
        } else if(matchPattern) {
          // In pattern mode the concrete path is replaced by DefaultPath when it fits the pattern,
          // or by "" when it does not, so the equality test below compares against the pattern
          // text.
          path = ResolveWildcardPath(path);
          if(PathBuilder.IsExactMatch(path, DefaultPath)) {
            // Rows still queued from the previous block are sent before Output.E starts on the new
            // path.
            FlushRows();
            Output.E(path);
            depth = -1;
          }
        } else {
          if(PathBuilder.IsExactMatch(path, DefaultPath)) {
            FlushRows();
            Output.E(path);
            depth = -1;
          }
        }
        if(!this.elements.V()) {
          this.elements.m(name);
        }
        if(EmitNodes) {
          WriteAttributes();
        }
      } catch(System.Exception ex) {
        this.v = ex;
      }
    }
    /// <summary>
    /// The element value is chosen in this order: content collected through elements, then null for
    /// an empty element, then the buffered text.
    /// </summary>
    public void EndElement(string namespaceUri, string name, string localName, bool isEmpty) {
      if(this.v != null) {
        return;
      }
      try {
        string content = null;
        if(!this.elements.V()) {
          this.elements.I(PathBuffer.ToString());
          this.elements.t();
          if(this.elements.O()) {
            content = this.elements.b();
            this.elements.D();
          }
        }
        // Read before PopLength, so the path still ends with this element's segment.
        string path = Path.ToString();
        SetElementName(name);
        if(content != null) {
          ResolvePath(path, content);
        } else if(SkipValue) {
          ResolvePath(path, null);
        } else {
          ResolvePath(path, PathBuffer.ToString());
        }
        if(Output.H()) {
          // In pattern mode the row end is found by comparing slash depth with Output.G(), because
          // the concrete path differs from the stored pattern text.
          bool patternMatched = matchPattern && PathBuilder.SameDepth(Output.G(), ResolveWildcardPath(path), false);
          bool matched = patternMatched || PathBuilder.IsExactMatch(Output.G(), path);
          if(matched) {
            // Forced so that a pending name is written even when no value arrived for it before
            // the row closes.
            CommitPending(true);
            Output.F();
            FlushRows();
            depth = -1;
          }
          else if(depth >= 0) {
            depth--;
          }
        }
        // Resets state for the parent element; PopLength removes exactly the segment StartElement
        // pushed.
        SkipValue = false;
        PathBuffer.k(0);
        Path.PopLength();
      } catch(System.Exception ex) {
        this.v = ex;
      }
    }
    public void OnProcessingInstruction(int kind, string data) { }
    public void OnEntityReference(string name, string[] values) { }
    public void OnText(string text) { }
    public void OnEvdeFen(string text) { }
    public void OnWhitespace(string text) { }
    public void OnComment(string text) { }
    public void OnDocumentType(string text) { }
    public void OnAttributeSet(string name, string value) { }
    /// <summary>
    /// Writes the pending name/value pair under pendingPath. Without force, the pair is written
    /// only once a value exists. For example, pendingPath "/r/p", name "price" and value "5"
    /// produce Output.N("/r/p/price", "price", "5"). Both fields are cleared afterwards so the pair
    /// is written once.
    /// </summary>
    protected internal void CommitPending(bool force) {
      bool commit = pendingValue != null ? true : force;
      if(this.pendingName != null && commit) {
        Output.N(pendingPath + "/" + this.pendingName, this.pendingName, pendingValue);
        this.pendingName = null;
        pendingValue = null;
      }
    }
    protected internal virtual void EmitCurrentNode() {
      ResolvePath(Path.ToString(), SkipValue ? null : PathBuffer.ToString());
    }
    /// <summary>
    /// Mapped paths win. Otherwise, when Output.H() holds, an ActivePath element starts a new
    /// pending pair and an AlternatePath element supplies its value. Each pair is written when the
    /// next name or value arrives or when the row ends.
    /// </summary>
    protected internal virtual void ResolvePath(string path, string value) {
      if(this.HasEntries && PathMappings.ContainsKey(path)) {
        Output.N(path, (string)PathMappings.S(path), value);
        return;
      }
      if(Output.H() && (this.elements.V() || this.elements.O())) {
        bool isActive = (this.activePathIsPattern && StringUtil2.BW(ActivePath, path, true)) || PathBuilder.IsExactMatch(path, ActivePath);
        bool isAlternate = (alternatePathIsPattern && StringUtil2.BW(AlternatePath, path, true)) || PathBuilder.IsExactMatch(path, AlternatePath);
        if(isActive) {
          this.CommitPending(true);
          string columnName = value;
          // An alias replaces the name outright. Without one, a non-empty prefix is joined with a
          // colon, e.g. prefix "x" and value "price" give "x:price".
          if(UseAliases && Aliases.ContainsKey(columnName)) {
            columnName = (string)Aliases.S(columnName);
          } else if(!StringUtil2.CZ(prefix)) {
            columnName = prefix + ":" + columnName;
          }
          this.pendingName = columnName;
          // With a pattern AlternatePath, the pattern text becomes the output path, so entries
          // from differently named siblings share one key.
          pendingPath = alternatePathIsPattern ? AlternatePath : path;
        } else if(isAlternate) {
          // Not forced: this writes a previous pair only if it already has a value, and then the
          // new value takes its place.
          this.CommitPending(false);
          pendingValue = value;
        }
      }
    }
    /// <summary>
    /// Drains every queued row. Each becomes a ResultRow filled from Output.U() and Output.c(). The
    /// row goes to Sink when one is set; otherwise WriterFactory.ew is called.
    /// </summary>
    void FlushRows() {
      while(Output.J()) {
        ResultRow row = WriterFactory.ef();
        row.BC(true);
        row.Bv(Output.U());
        row.Bi(Output.c());
        if(Sink == null) {
          WriterFactory.ew();
        } else {
          Sink.Handle(WriterFactory);
        }
      }
    }
    /// <summary>
    /// Only successful resolutions are cached, so a path that does not match is tested again each
    /// time it appears.
    /// </summary>
    String ResolveWildcardPath(string path) {
      if(ResolvedPaths.ContainsKey(path)) {
        return (String)ResolvedPaths.S(path);
      }
      if(StringUtil2.BW(DefaultPath, path, true)) {
        // When DefaultPath ends with GH.Y, the matched path must also have the same slash depth,
        // so deeper descendants that fit the pattern are rejected.
        if(!(DefaultPath.EndsWith(GH.Y) && !PathBuilder.SameDepth(path, DefaultPath, false))) {
          ResolvedPaths.b(path, DefaultPath);
          return DefaultPath;
        }
      }
      return "";
    }
    public void WriteChars(char[] chars) {
      Write(chars, 0, chars.Length);
    }
    public void WriteCharRange(char[] chars, int offset, int count) {
      Write(chars, offset, count);
    }
    public void FlushChars() { }
    /// <summary>
    /// Closing the character stream completes the output.
    /// </summary>
    public void CloseChars() {
      Complete();
    }
  }

  /// <summary>
  /// Formats log lines and queues them for a background sink thread. The queue object is also the
  /// monitor that producers pulse and the worker waits on, so every queue access happens under
  /// lock(queue).
  /// </summary>
  sealed class AsyncLogWriter {
    RowValues queue;
    string name;
    string target;
    string[] filters;
    /// <summary>
    /// Raised by each LogWriterHandle.Create for the same key and lowered by Release; the writer is
    /// flushed and removed when it reaches zero.
    /// </summary>
    int refCount;
    long interval;
    int limit;
    /// <summary>
    /// Counts messages discarded while the queue was full; the count is reported by the next
    /// message that fits.
    /// </summary>
    long dropped = 0;
    BatchingLogSink sink;
    System.Threading.Thread worker;
    IIndexWriter observer;
    LogWriter config;
    string header;
    /// <summary>
    /// Set from LogWriterHandle.GetSinkType. It decides the sink class, whether messages get a
    /// timestamp and whether they are queued at all.
    /// </summary>
    int sinkType;
    string label;
    string outputPath;
    public AsyncLogWriter(String name, String target, int sinkType) {
      queue = new RowValues();
      this.name = name;
      this.target = target;
      filters = new String[0];
      interval = 0;
      refCount = 0;
      sink = null;
      worker = null;
      this.sinkType = sinkType;
    }
    public int IncrementRefCount() {
      return refCount = refCount + 1;
    }
    public int DecrementRefCount() {
      return refCount = refCount - 1;
    }
    public void SetInterval(long value) {
      interval = value;
    }
    public void SetLimit(int value) {
      limit = value;
    }
    public void SetLabel(String value) {
      label = value;
    }
    public void SetOutputPathValue(String value) {
      outputPath = value;
    }
    public void SetObserver(IIndexWriter value) {
      observer = value;
    }
    public void SetConfig(LogWriter value) {
      config = value;
    }
    public string GetName() {
      return name;
    }
    public void SetHeader(string value) {
      header = value;
    }
    /// <summary>
    /// Splits on semicolons, e.g. "a;b" gives {"a","b"}; null or empty gives an empty array.
    /// </summary>
    public void SetFilters(string value) {
      if(!StringUtil2.CZ(value)) {
        filters = StringUtil2.kX(value, ';');
      } else {
        filters = new String[0];
      }
    }
    public bool HasTarget() {
      if(StringUtil2.CZ(target)) {
        return false;
      }
      
      return true;
    }
    /// <summary>
    /// Loops on IsAlive until the worker thread has ended; Release calls it after Flush so the sink
    /// has finished OnStop first.
    /// </summary>
    public void WaitForWorker() {
      if(worker != null) {
        do {
        } while(worker.IsAlive);
      }
    }
    public void Log(int level, string message) {
      this.LogMessage(level, message, null, true);
    }
    /// <summary>
    /// Builds the line as header, then the decoration, then the text. Decoration keeps leading
    /// CR/LF/tab characters in front, then adds timestamp, tab, level and tab. For example, level 2
    /// with "\nhi" gives "\n&lt;timestamp&gt;\t2\thi". Sink types 3 and 4 get no decoration.
    /// </summary>
    public void LogMessage(int level, string message, string[] args, bool decorate) {
      if(message == null) {
        return;
      }
      String text = message;
      if(args != null && args.Length > 0) {
        text = StringUtil2.gB(message, args);
      }
      TextBuilder builder = new TextBuilder();
      if(!StringUtil2.CZ(header)) {
        builder.Md(header);
      }
      if(decorate && this.sinkType != 3 && this.sinkType != 4) {
        String timestamp = System.DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
        int start = 0;
        for(start = 0; start < text.Length; start++) {
          char ch = text[start];
          if(ch == '\r' || ch == '\n' || ch == '\t') {
            builder.Md(ch);
          } else {
            break;
          }
        }
        builder.Md(timestamp).Md("\t").Md(level).Md("\t").Md(StringHelper.N(text, start));
      } else {
        builder.Md(text);
      }
      if(observer != null) {
        // The observer gets every formatted line, including type 3 lines that are never queued.
        observer.WriteIndex(builder.ToString(), level);
      }
      if(this.sinkType != 3) {
        // Beyond 25000 queued entries new messages are counted and discarded, which bounds memory
        // if the sink falls behind.
        if(queue.p() >= 25000) {
          dropped++;
          return;
        }
        if(dropped > 0) {
          string notice = "Dropped " + dropped + " messages due to exceeding the maximum log messages size.";
          // Cleared before the recursive Log so the notice itself can be queued and is not counted
          // again.
          dropped = 0;
          Log(level, notice);
        }
        Enqueue(level, builder.ToString());
      }
    }
    /// <summary>
    /// Only marks the sink for stopping; Run notices under the same lock, writes what it took and
    /// exits.
    /// </summary>
    public void Flush() {
      if(sink != null) {
        lock(queue) {
          sink.RequestStop();
        }
      }
    }
    /// <summary>
    /// Adding and pulsing under the same lock that Run waits on means the worker cannot miss the
    /// wake-up between checking the queue and waiting.
    /// </summary>
    void Enqueue(int level, string message) {
      lock(queue) {
        queue.Add(new LogEntry(level, message));
        this.EnsureWorker();
        Signal(queue);
      }
    }
    /// <summary>
    /// The sink is created once: type 2 writes to console, type 5 uses the callback target with
    /// config, a set outputPath selects the dated file target, and anything else uses the rolling
    /// file target with interval and limit.
    /// </summary>
    void EnsureWorker() {
      if(sink == null) {
        if(this.sinkType == 2) {
          sink = new ConsoleTarget(this.label, target, queue);
        } else if(this.sinkType == 5) {
          sink = new CallbackTarget(this.label, target, queue, config);
        } else if(!StringUtil2.CZ(outputPath)) {
          sink = new DatedFileTarget(this.label, target, outputPath, queue);
        } else {
          sink = new RollingFileTarget(this.label, target, interval, limit, queue);
        }
      }
      // A worker that is exiting after idling is joined first, so a new thread does not start
      // while the old one is still in OnStop.
      if(worker != null && worker.IsAlive && sink.idleExit) {
        worker.Join();
      }
      // Starts a thread when none exists or the previous one ended; idleExit is cleared first,
      // otherwise the new Run would stop on its first pass.
      if(worker == null || !worker.IsAlive) {
        sink.idleExit = false;
        worker = new System.Threading.Thread(new System.Threading.ThreadStart(sink.Run));
        worker.Start();
      }
    }
    static void Signal(object monitor) {
      System.Threading.Monitor.PulseAll(monitor);
    }
  }

  /// <summary>
  /// Thin forwarding layer: every getter casts Source to XmlNavigator and returns its result, so
  /// Source must be set to an XmlNavigator before any call or the cast throws InvalidCastException.
  /// </summary>
  class NavigatorAdapter {
    protected internal object Source;
    private String[] names = null;
    private bool loaded = false;
    public static String PathSeparator = "/";
    private String namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";
    protected internal NavigatorAdapter() { }
    public virtual int GetCount() {
      int count = ((XmlNavigator)Source).N();
      return count;
    }
    public virtual String GetLocalName(int index) {
      String result = ((XmlNavigator)Source).J(index);
      return result;
    }
    public virtual String GetValue(int index) {
      String result = ((XmlNavigator)Source).l(index);
      return result;
    }
    public virtual String GetNamespaceUri(int index) {
      String result = ((XmlNavigator)Source).X(index);
      return result;
    }
    public virtual String GetPrefix(int index) {
      String result = ((XmlNavigator)Source).O(index);
      return result;
    }
    public virtual int GetPosition() {
      int position = ((XmlNavigator)Source).t();
      return position;
    }
    public virtual String GetAttributeValue(int index) {
      String result = ((XmlNavigator)Source).H(index);
      return result;
    }
    public virtual String GetText(int index) {
      String result = ((XmlNavigator)Source).F(index);
      return result;
    }
    public virtual String GetKey(int index) {
      String result = ((XmlNavigator)Source).W(index);
      return result;
    }
    public virtual String GetRawValue(int index) {
      String result = ((XmlNavigator)Source).R(index);
      return result;
    }
    public virtual String GetCurrentName() {
      String result = ((XmlNavigator)Source).b();
      return result;
    }
    public virtual String GetCurrentValue() {
      String result = ((XmlNavigator)Source).O();
      return result;
    }
    public virtual String GetCurrentPrefix() {
      String result = ((XmlNavigator)Source).V();
      return result;
    }
    public virtual String GetCurrentNamespace() {
      String result = ((XmlNavigator)Source).Y();
      return result;
    }
    public virtual void Select(string path) {
      ((XmlNavigator)Source).Z(path);
    }
    /// <summary>
    /// Sends "HasXPath=" plus the path through MI and converts the reply with StringUtil2.uD,
    /// passing false as its second argument.
    /// </summary>
    public virtual bool HasPath(String path) {
      return StringUtil2.uD(((XmlNavigator)Source).MI("HasXPath=" + path), false);
    }
    public virtual String GetCurrentXml() {
      String result = ((XmlNavigator)Source).cu();
      return result;
    }
    public virtual String GetCurrentPath() {
      String result = ((XmlNavigator)Source).cc();
      return result;
    }
    public virtual String GetContent() {
      String result = ((XmlNavigator)Source).ck();
      return result;
    }
    public virtual String GetNodeText(int index) {
      String result = ((XmlNavigator)Source).U(index);
      return result;
    }
    public virtual int GetIndex() {
      int index = ((XmlNavigator)Source).I();
      return index;
    }
    public virtual String GetItem(int index) {
      String result = ((XmlNavigator)Source).Y(index);
      return result;
    }
  }

  /// <summary>
  /// Builds a path piece by piece. Before each append the current length is pushed on a stack, so
  /// PopLength truncates back to exactly the state before the last piece.
  /// </summary>
  class PathBuilder {
    PathHasher hasher;
    bool omitLeadingSlash;
    public PathBuilder(PathHasher hasher) : this(hasher, false) { }
    private TextBuilder buffer = new TextBuilder(1024);
    private IntStack2 lengths = new IntStack2();
    private bool escaping = false;
    public PathBuilder(PathHasher hasher, bool omitLeadingSlash) {
      this.hasher = hasher;
      this.omitLeadingSlash = omitLeadingSlash;
    }
    public void SetEscaping(bool value) {
      this.escaping = value;
    }
    public TextBuilder GetBuilder() {
      TextBuilder result = buffer;
      return result;
    }
    /// <summary>
    /// Starting empty with omitLeadingSlash false, "a" then "b" give "/a/b"; one PopLength returns
    /// to "/a". With omitLeadingSlash true the first segment gets no slash, giving "a/b".
    /// </summary>
    public void AppendSegment(String segment) {
      lengths.Push(buffer.D());
      if(buffer.D() > 0 || !omitLeadingSlash) {
        buffer.Md("/");
      }
      buffer.Md(Escape(segment, this.escaping));
    }
    /// <summary>
    /// Adds a predicate such as "[2]" as its own poppable piece.
    /// </summary>
    public void AppendIndex(int index) {
      lengths.Push(buffer.D());
      buffer.Md("[").Md(index).Md("]");
    }
    public void AppendAttribute(String name) {
      lengths.Push(buffer.D());
      buffer.Md("@").Md(name);
    }
    public void AppendRaw(string text) {
      lengths.Push(buffer.D());
      buffer.Md(text);
    }
    public void PushLength() {
      lengths.Push(buffer.D());
    }
    /// <summary>
    /// An empty stack makes this a no-op, so an extra pop leaves the buffer unchanged.
    /// </summary>
    public void PopLength() {
      if(lengths.IsEmpty()) {
        return;
      }
      buffer.k(lengths.Pop());
    }
    public void Reset() {
      lengths.Clear();
      buffer.k(0);
    }
    public int GetLength() {
      int length = buffer.D();
      return length;
    }
    public int GetStackDepth() {
      int size = lengths.Size();
      return size;
    }
    public override string ToString() {
      string result = hasher.I(buffer);
      return result;
    }
    /// <summary>
    /// Loads a whole path and pushes the index of each unescaped slash. For "/a/b" the stack holds
    /// 0 and 2, so PopLength gives "/a" and then "". With escaping on, a slash after a backslash is
    /// not a split point.
    /// </summary>
    public void Parse(String path) {
      this.Reset();
      buffer.Md(path);
      bool escaped = false;
      for(int index = 0; index < path.Length; index++) {
        char ch = path[index];
        if(escaped) {
          escaped = false;
          continue;
        }
        if(this.escaping && ch == '\\') {
          escaped = true;
          continue;
        }
        if(ch == '/') {
          lengths.Push(index);
        }
      }
    }
    /// <summary>
    /// Escaped characters are skipped, so "\[" does not count as a predicate.
    /// </summary>
    public bool HasPredicate() {
      bool escaped = false;
      for(int index = 0; index < buffer.D(); index++) {
        char ch = buffer.c(index);
        if(escaped) {
          escaped = false;
          continue;
        }
        if(this.escaping && ch == '\\') {
          escaped = true;
          continue;
        }
        if(ch == '[') {
          return true;
        }
      }
      return false;
    }
    public bool MatchesPath(string path) {
      bool result = MatchesBuilder(buffer, path);
      return result;
    }
    public bool HasFilter() {
      bool result = buffer.J(JsonSerializerBase.LikeWildcard) > 0;
      return result;
    }
    public static String Escape(String text, bool enabled) {
      String result = EscapeChars(text, null, enabled);
      return result;
    }
    public static String EscapeChar(String text, char extra, bool enabled) {
      String result = EscapeChars(text, new char[]{extra}, enabled);
      return result;
    }
    /// <summary>
    /// The builder is created only at the first special character, with the text before it copied
    /// in, and each special character gets a backslash before it. "a/b" becomes "a\/b"; text with
    /// nothing to escape, or escaping disabled, comes back as the same instance.
    /// </summary>
    public static String EscapeChars(String text, char[] extra, bool enabled) {
      if(!enabled) {
        return text;
      }
      char[] special = { '/', '[', '\\' };
      int specialCount = special.Length;
      int extraCount = 0;
      if(extra != null) {
        extraCount = extra.Length;
      }
      TextBuilder builder = null;
      bool changed = false;
      for(int index = 0; index < text.Length; index++) {
        char ch = text[index];
        for(int candidate = 0; candidate < (specialCount + extraCount); candidate++) {
          char target = candidate < specialCount ? special[candidate] : extra[candidate - specialCount];
          if(ch == target) {
            if(!changed) {
              changed = true;
              builder = new TextBuilder();
              builder.Md(StringHelper.Y(text, 0, index));
            }
            builder.Md('\\');
            break;
          }
        }
        if(changed) {
          builder.Md(ch);
        }
      }
      if(!changed) {
        return text;
      }
      String result = builder.ToString();
      return result;
    }
    /// <summary>
    /// Replaces the last segment with the wildcard, e.g. "/a/b" becomes "/a/" plus LikeWildcard. In
    /// escaped mode a slash preceded by a backslash is skipped, and a path with no usable slash
    /// gives "/" plus the wildcard.
    /// </summary>
    public static String GetParentPath(string path, bool escaped) {
      String parent = null;
      if(!escaped) {
        parent = StringHelper.Y(path, 0, path.LastIndexOf('/'));
      } else {
        int slash = -1;
        for(int index = path.Length - 1; index >= 0; index--) {
          bool isEscaped = index > 0 && path[index - 1] == '\\';
          if(!isEscaped && path[index] == '/') {
            slash = index;
            break;
          }
        }
        if(slash == -1) {
          parent = "";
        } else {
          parent = StringHelper.Y(path, 0, slash);
        }
      }
      String result = parent + "/" + JsonSerializerBase.LikeWildcard;
      return result;
    }
    /// <summary>
    /// Drops the final character of path and appends the escaped segment, e.g. "/a/x" with "b"
    /// gives "/a/b".
    /// </summary>
    public static string CombinePath(String path, string segment, bool escaping) {
      String trimmed = StringHelper.Y(path, 0, path.Length - 1);
      String result = trimmed + Escape(segment, escaping);
      return result;
    }
    public static bool EndsWithWildcard(string path, bool escaped) {
      if(!escaped) {
        return path.EndsWith("/" + JsonSerializerBase.LikeWildcard);
      }
      if(path.Equals("/" + JsonSerializerBase.LikeWildcard)) {
        return true;
      }
      int length = path.Length;
      if(length < 3) {
        return false;
      }
      // Tests only the wildcard's first character and requires that the slash before it is not
      // escaped.
      bool result = path[length - 3] != '\\' && path[length - 2] == '/' && path[length - 1] == JsonSerializerBase.LikeWildcard[0];
      return result;
    }
    /// <summary>
    /// Ordinal comparison; differing lengths return false before any character is checked.
    /// </summary>
    public static bool IsExactMatch(string first, string second) {
      if(first.Length != second.Length) {
        return false;
      }
      for(int index = first.Length - 1; index >= 0; index--) {
        if(first[index] != second[index]) {
          return false;
        }
      }
      return true;
    }
    public static bool ContainsMatch(StringList list, String path) {
      if(list == null) {
        return false;
      }
      foreach(String item in list) {
        if(IsExactMatch(item, path)) {
          return true;
        }
      }
      return false;
    }
    public static bool MatchesBuilder(TextBuilder builder, String path) {
      if(builder.D() != path.Length) {
        return false;
      }
      for(int index = builder.D() - 1; index >= 0; index--) {
        if(builder.c(index) != path[index]) {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Counts slashes that are not escaped in each string. Both counts start at -1, so only their
    /// difference matters: "/a/b" and "/x/y" both give 1 and compare equal.
    /// </summary>
    public static bool SameDepth(string first, string second, bool escaping) {
      int firstDepth = -1, secondDepth = -1;
      bool escaped = false;
      for(int index = 0; index < first.Length; index++) {
        char ch = first[index];
        if(escaped) {
          escaped = false;
          continue;
        }
        if(escaping && ch == '\\') {
          escaped = true;
          continue;
        }
        if(ch == '/') {
          firstDepth++;
        }
      }
      for(int index = 0; index < second.Length; index++) {
        char ch = second[index];
        if(escaped) {
          escaped = false;
          continue;
        }
        if(escaping && ch == '\\') {
          escaped = true;
          continue;
        }
        if(ch == '/') {
          secondDepth++;
        }
      }
      bool result = firstDepth == secondDepth;
      return result;
    }
  }

  sealed class ConfigDefaults {
  }

  sealed class Encodings {
    private static readonly Encoding Ascii = Encoding.ASCII;
  }

  sealed class Platform2 {
    public static string NewLine = System.Environment.NewLine;
  }

  /// <summary>
  /// Presents two byte arrays as one index range: indexes below the first array's length read it
  /// directly, and the rest read the second array starting at secondOffset.
  /// </summary>
  sealed class ChunkedByteBuffer {
    private byte[][] chunks;
    int firstLength;
    int[] offsets;
    public void SetData(byte[] data) {
      this.SetChunks(data, new byte[0], 0);
    }
    public void SetChunks(byte[] first, byte[] second, int secondOffset) {
      chunks = new byte[][] { first, second };
      this.firstLength = first.Length;
      this.offsets = new int[] {0, 0};
      this.offsets[1] = secondOffset;
    }
    /// <summary>
    /// The sign bit of delta picks the chunk. With firstLength 4, index 2 gives delta -2 and chunk
    /// 0, so first[2] is read; index 5 gives delta 1 and chunk 1, so second[secondOffset + 1] is
    /// read.
    /// </summary>
    public byte GetByte(int index) {
      int delta = index - this.firstLength;
      int chunk = 1 - (int)((uint)delta >> 31);
      byte value = chunks[chunk][this.offsets[chunk] + (index - (chunk * firstLength))];
      return value;
    }
    public void Clear() {
      firstLength = 0;
      offsets = null;
      chunks = null;
    }
  }

  sealed class StringHelpers {}

  sealed class Base64Options {
    string padding = "=";
    string lineBreak = "";
    internal Base64Options() { }
  }

  sealed class ResourceKeys { }

  sealed class ErrorCodes {
  }

  /// <summary>
  /// Pairs a shared AsyncLogWriter with this handle's maximum level; several handles can point at
  /// one writer.
  /// </summary>
  class LogWriterHandle {
    AsyncLogWriter writer;
    int level ;
    private LogWriterHandle(AsyncLogWriter writer, int level) {
      this.writer = writer;
      this.level = level;
    }
    public void SetLabel(string value) {
      this.writer.SetLabel(value);
    }
    public void SetOutputPath(String value) {
      this.writer.SetOutputPathValue(value);
    }
    public void  SetObserver(IIndexWriter value) {
      this.writer.SetObserver(value);
    }
    public void SetConfig(LogWriter value) {
      this.writer.SetConfig(value);
    }
    public String GetName() {
      String name = this.writer.GetName();
      return name;
    }
    public int GetLevel() {
      int result = level;
      return result;
    }
    public void SetHeader(String value) {
      this.writer.SetHeader(value);
    }
    public void SetFilters(String value) {
      this.writer.SetFilters(value);
    }
    /// <summary>
    /// Registry of live writers keyed by upper-case name; every access locks on it.
    /// </summary>
    private static FPS writers = new FPS();
    /// <summary>
    /// The key is prefix plus the raw target, upper-cased. An existing writer has its reference
    /// count raised; otherwise a new one is registered with the parsed interval and the limit. When
    /// the target resolves to null or empty, the handle holds no writer and its logging calls do
    /// nothing.
    /// </summary>
    public static LogWriterHandle Create(String prefix, string target, int level, String interval , int limit) {
      AsyncLogWriter writer = null;
      int sinkType;
      String resolved, key;
      LogWriterHandle handle;
      lock(writers) {
        sinkType = GetSinkType((target));
        resolved = ResolveTarget(target, sinkType);
        if(resolved != null && resolved.Length > 0) 
        {
          if (prefix != null)
          {
            key = prefix + target;
          }
          else
          {
            key = target;
          }
          key = key.ToUpper();
          if (writers.ContainsKey (key))
          {
            writer = (AsyncLogWriter)writers.S(key);
            writer.IncrementRefCount();
          }
          else
          {
            writer = new AsyncLogWriter(key, resolved, sinkType);
            writer.SetInterval(StringUtil2.G(interval));
            writer.SetLimit(limit);
            writer.IncrementRefCount();
            writers.b(key, writer);
          }
        }
        handle = new LogWriterHandle(writer, level);
      }
      return handle;
    }
    /// <summary>
    /// Only file targets (type 1) are turned into a path through ConfigPath; other targets pass
    /// through unchanged.
    /// </summary>
    static string ResolveTarget(String target, int sinkType) {
      String resolved = target;
      if(resolved != null && sinkType == 1) {
        ConfigPath path = new ConfigPath(resolved);
        resolved = path.H();
      }
      String result = resolved;
      return result;
    }
    /// <summary>
    /// Looks up by the resolved target rather than prefix plus target. A missing writer is created
    /// but not registered or counted, and the handle gets level 0.
    /// </summary>
    public static LogWriterHandle Get(String target) {
      AsyncLogWriter writer = null;
      int sinkType;
      String resolved, key;
      LogWriterHandle handle;
      lock(writers) {
        sinkType = GetSinkType((target));
        resolved = ResolveTarget(target, sinkType);
        if(resolved != null && resolved.Length > 0) {
          key = resolved.ToUpper();
          if(writers.ContainsKey(key)) {
            writer = (AsyncLogWriter)writers.S(key);
          } else {
            writer = new AsyncLogWriter(key, resolved, sinkType);
          }
        }
        handle = new LogWriterHandle(writer, 0);
      }
      return handle;
    }
    /// <summary>
    /// The key must be the registered upper-case key, as returned by GetName. At zero references
    /// the writer is flushed and its thread awaited before the entry is removed.
    /// </summary>
    public static void Release(String key) {
      AsyncLogWriter writer;
      int remaining;
      lock(writers) {
        if(!StringUtil2.CZ(key) && writers.ContainsKey(key)) {
          writer = (AsyncLogWriter)writers.S(key);
          remaining = writer.DecrementRefCount();
          if(writer != null && remaining == 0) {
            writer.Flush();
            writer.WaitForWorker();
            if(writers.ContainsKey(key)) {
              writers.Remove(key);
            }
          }
        }
      }
    }
    public void Log(int level , string message) {
      this.LogMessage(level, message, null, true);
    }
    /// <summary>
    /// Level -1 always passes; any other level must not exceed the handle's level, so a handle at 2
    /// drops level 3.
    /// </summary>
    public void LogMessage(int level , String message, string[] args, bool decorate) {
      if(this.writer == null || !this.writer.HasTarget() || message == null) {
        return;
      }
      if(level != -1 && level > this.level)
      {
        return;
      }
      this.writer.LogMessage(level, message, args, decorate);
    }
    /// <summary>
    /// Prefixes are checked in order; any other target, including null, is type 1 and treated as a
    /// file location.
    /// </summary>
    public static int GetSinkType(string target) {
      if(StringUtil2.UU(target, "SINKEVENT://", true)) {
        return 3;
      }
      if(StringUtil2.UU(target, "STDOUT://", true)) {
        return 2;
      }
      if(StringUtil2.UU(target, "CUSTOM://", true))
      {
        return 5;
      } 
      return 1;
    }
  }

  struct LogEntry {
    private string message ;
    private int severity;
    public LogEntry(int severity, string message) {
      this.severity = severity;
      this.message = message;
    }
    public int GetSeverity () {
      int result = this.severity;
      return result;
    }
    public String GetMessage() {
      String result = message;
      return result;
    }
  }

  /// <summary>
  /// Worker loop for one log destination; subclasses supply OnStart, WriteEntry and OnStop. The
  /// queue is shared with AsyncLogWriter and locked for every access.
  /// </summary>
  abstract class BatchingLogSink {
    protected internal String Destination;
    RowValues queue;
    bool stopRequested;
    internal bool idleExit;
    String label;
    protected internal abstract void OnStart();
    protected internal abstract void WriteEntry(int level, String message, bool isLast);
    protected internal abstract void OnStop();
    public BatchingLogSink(String label, String destination, RowValues queue) {
      this.label = label;
      Destination = destination;
      this.queue = queue;
      this.stopRequested = false;
    }
    /// <summary>
    /// An empty destination stops at once without calling OnStart. Otherwise each pass swaps out
    /// the queued entries under lock and writes them outside it, so producers wait only for the
    /// copy. Exceptions end the loop silently, and OnStop runs in finally whichever way the loop
    /// exits.
    /// </summary>
    public void Run() {
      stopRequested = false;
      bool stopping = false;
      if(StringUtil2.CZ(Destination)) {
        stopRequested = true;
        return;
      }
      try {
        OnStart();
        stopping = false;
        long deadline = CurrentMillis() + 2000;
        while(true) {
          if(stopRequested) {
            // Captured before the batch is taken, so the batch picked up after a stop request is
            // still written before the check below returns.
            stopping = true;
          }
          RowValues batch = null;
          lock(queue) {
            batch = (RowValues)queue.Clone();
            queue.Clear();
            // After 2000 ms with no entries the worker sets idleExit and ends; EnsureWorker starts
            // a new thread when messages arrive later.
            if(batch.p() == 0 && CurrentMillis() > deadline) {
              idleExit = true;
            }
          }
          int count = batch.p();
          if(idleExit) {
            break;
          }
          for(int index = 0; index < count; index++) {
            LogEntry entry = (LogEntry)batch.U(index);
            // isLast is true only for the final entry of the batch.
            this.WriteEntry(entry.GetSeverity(), entry.GetMessage(), index == count - 1);
          }
          lock(queue) {
            if(stopRequested && stopping) {
              return;
            }
            if(count == 0) {
              // Waits up to 100 ms or until Enqueue pulses; a non-empty pass instead pushes the
              // idle deadline 2000 ms ahead.
              WaitOn(queue, 100);
            } else {
              deadline = CurrentMillis() + 2000;
            }
          }
        }
      } catch(System.Exception) {
      } finally {
        try {
          this.OnStop();
          stopRequested = true;
        } catch(System.Exception) { }
      }
    }
    public void RequestStop() {
      stopRequested = true;
    }
    static void WaitOn(object monitor, int timeout) {
      System.Threading.Monitor.Wait(monitor, timeout);
    }
    static long CurrentMillis() {
      // Converts ticks to milliseconds (10000 ticks each) after a fixed offset; only differences
      // between readings are used, so the offset does not affect the timing.
      long millis = (System.DateTime.Now.Ticks - 621355968000000000) / 10000;
      return millis;
    }
    protected internal static object SyncRoot = new object();
  }
}
