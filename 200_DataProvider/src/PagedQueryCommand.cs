using System;
using System.Threading;

namespace DataProvider {
  /// <summary>
  /// Represents a request that reads its results through an iterator page.
  /// </summary>
  internal sealed class PagedQueryCommand : ReaderCommandBase {

    /// <summary>
    /// Page open used to get next results based on its page index until it reaches the total of records / page size.
    /// </summary>
    private IRegistrar pageOpener;

    /// <summary>
    /// Next query that needs the open page.
    /// </summary>
    private SCx nextQuery;

    /// <summary>
    /// The name of the page result, which identifies the iterator.
    /// </summary>
    private string pageResult;

    /// <summary>
    /// Holds the iterator's PageData ID.
    /// </summary>
    private int pageDataId;

    /// <summary>
    /// Holds the semaphore the iterator's PageData ID was acquired from.
    /// </summary>
    private Semaphore pageSemaphore;

    /// <summary>
    /// Initializes a new instance of the <see cref="PagedQueryCommand"/> class.
    /// </summary>
    /// <param name="conn">The connection.</param>
    /// <param name="cmd">The command to be handled.</param>
    /// <param name="p">The command parameter.</param>
    /// <param name="prop">The command properties.</param>
    /// <param name="token">The pageResult object.</param>
    /// <param name="pageResult">Page open used to get next results based on its page index until it reaches the total of records / page size.</param>
    public PagedQueryCommand(ScriptContext conn, RequestContext cmd, object p, CookieJar prop, NamedItem token, IRegistrar pageResult) : base(conn, cmd, p, prop) {
      pageOpener = pageResult;
      if (token != null) {
        this.pageResult = token.GetName();
      } else {
        this.pageResult = "";
      }
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    public override void ExecuteWithRetry() {

      // A slot is acquired here and released in ExecuteQueryWithRetry, or here if this fails, so
      // each successful execute must be followed by one query call or the semaphore count is lost.
      pageDataId = AcquirePage(logger, pageResult, out pageSemaphore);
      try {

      ScriptLocation collect = null;

      CookieJar radix = null;
      if (commandSource is string) {
        collect = connection.ResolveScript((string) this.commandSource);
      }

      if (collect != null || commandSource is IIdentified) {
        radix = this.parameters;
        if (radix == null) {
          radix = new CookieJar();
        }
        // The slot index is passed to the script as the "iterator@key" parameter, so concurrent
        // runs on one connection read separate page data.
        radix.U("iterator@key", "" + pageDataId);
      }

      if (commandSource is IIdentified) {
        nextQuery = connection.CreateRawCommand(queryDefinition, (IIdentified) this.commandSource, radix, pageOpener);
      } else if (collect != null) {
        nextQuery = connection.CreateScriptCommand(queryDefinition, collect, radix, pageOpener);
      }

      if (nextQuery != null) {
        // Timeout defaults to 5000 when the connection has no CommandTimeout setting.
        nextQuery.E(this.GetLogger().GetIntSetting(ConnectionOption.CommandTimeout, 5000)); /* commandTimeout */
        nextQuery.q(1);
        nextQuery.I(-1);
        if (pageOpener is IIndexResetter) {
          nextQuery.H((IIndexResetter) pageOpener);
        }
      }
      }
      catch {
        ReleasePage(logger, pageResult, pageDataId, pageSemaphore);
        throw;
      }
    }

    /// <summary>
    /// Gets the records of the response.
    /// </summary>
    /// <returns>The records of the response.</returns>
    public override RecordList2<AttributeCollection2> ExecuteQueryWithRetry() {
      RecordList2<AttributeCollection2> responses;
      try {
        RecordList2<AttributeCollection2> list = new RecordList2<AttributeCollection2>();

        if (nextQuery == null) {
          return list;
        }

        // Rows are read until the command reports done or has no next row.
        while (!nextQuery.q() && nextQuery.p(-1)) {
          list.Add(nextQuery.H());
        }

        responses = list;
      } finally {
        // The slot and semaphore are released even when reading fails, including the early return
        // for a null query.
        ReleasePage(logger, pageResult, pageDataId, pageSemaphore);
      }

      return responses;
    }

    /// <summary>
    /// Retrieves the keys of the released iterator slots of the connection.
    /// </summary>
    /// <param name="command">The command which is calling the method.</param>
    public static RecordList2<string> GetIteratorKeys(IDatabase command) {
      RecordList2<string> result;
      string userConnection = command.GetConnectionOption("_userconnection");

      if (StringUtil.vO(userConnection)) {
        throw ErrorFactory5.d("CoreException", "Unknown connection: _userconnection is not defined");
      }

      lock (Iterators) {
        if (Iterators.ContainsKey(userConnection)) {
          result = Iterators.j(userConnection).CollectReleasedKeys();
        } else {
          result = new RecordList2<string>();
        }
      }

      return result;
    }

    /// <summary>
    /// Gets the MaxThreads connection property.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <returns>The MaxThreads connection property.</returns>
    private static int GetMaxThreads(IDatabase command) {
      int result = 5;

      string threads = command.GetConnectionOption("MaxThreads");
      try {
        // MaxThreads is at least 1 and defaults to 5, giving the number of concurrent iterators
        // per connection and page result.
        result = Math.Max(StringUtil.tk(threads, 5), 1);
      } catch (DetailedException) {
        result = 5;
      }

      return result;
    }

    /// <summary>
    /// Gets a page index for the iterator session
    /// </summary>
    /// <param name="command">The command which is calling the method.</param>
    /// <param name="pageresult">The pageResult object.</param>
    /// <param name="semaphore">The semaphore the page index was acquired from.</param>
    /// <returns>A page index</returns>
    private static int AcquirePage(IDatabase command, string pageresult, out Semaphore semaphore) {
      int result = 0;
      semaphore = null;

      /* Create the semaphore per iterator and get all availabe page indexes for this iterator session. */
      string userConnection = command.GetConnectionOption("_userconnection");

      if (StringUtil.vO(userConnection)) {
        throw ErrorFactory5.d("rsb:pageresult:acquire page", "Unknown connection: _userconnection is not defined");
      }

      // Semaphores are keyed per connection and page result, while slot tables are keyed per
      // connection only.
      string requestIdentifier = userConnection + ":" + pageresult;
      lock (Semaphores) {
        if (!Semaphores.ContainsKey(requestIdentifier)) {
          int maxResults = GetMaxThreads(command);
          semaphore = new Semaphore(maxResults, maxResults);
          Semaphores.I(requestIdentifier, semaphore);
        } else {
          semaphore = Semaphores.j(requestIdentifier);
        }
      }

      IteratorSlotTable iterator = null;
      lock (Iterators) {
        if (!Iterators.ContainsKey(userConnection)) {
          iterator = new IteratorSlotTable();
          Iterators.I(userConnection, iterator);
        } else {
          iterator = Iterators.j(userConnection);
        }
      }

      /* Wait for the page index if the semaphore if using all page indexes. */
      try {
        // Waits up to 120 seconds for a free permit; a timeout is itself caught and rewrapped as
        // the acquire failure.
        if (!semaphore.WaitOne(120000)) {
          throw ErrorFactory5.d("rsb:iterator",
            "Timeout when acquiring iterator semaphore.");
        }
      } catch (System.Exception exception) {
        throw ErrorFactory5.q("rsb:iterator", "Failed to acquire iterator semaphore.", exception);
      }

      // The slot is taken only after a permit is held, so at most MaxThreads slots per key are in
      // use at once.
      result = iterator.AcquireSlot();

      return result;
    }

    /// <summary>
    /// Releases a page index of the iterator session
    /// </summary>
    /// <param name="command">The command which is calling the method.</param>
    /// <param name="pageresult">The key of the iterator object.</param>
    /// <param name="id">The memory id of the pageData element it's using to store and query records.</param>
    /// <param name="acquired">The semaphore the page index was acquired from.</param>
    private static void ReleasePage(IDatabase command, string pageresult, int id, Semaphore acquired) {
      Semaphore semaphore = null;

      /* Get the semaphore. */
      string userConnection = command.GetConnectionOption("_userconnection");
      string requestIdentifier = userConnection + ":" + pageresult;
      lock (Semaphores) {
        // Only the semaphore this command took is released, never a newer one made after a remove.
        if (Semaphores.ContainsKey(requestIdentifier) && Semaphores.j(requestIdentifier) == acquired) {
          semaphore = acquired;
        }
      }

      /* Release the page index by setting it to available in the iterator list. */
      lock (Iterators) {
        if (Iterators.ContainsKey(userConnection)) {

          /** Return the id */
          IteratorSlotTable bh = Iterators.j(userConnection);

          // An id outside the table throws here and the semaphore is then not released.
          bh.ReleaseSlot(id);
        }
      }

      if (semaphore != null) {
        semaphore.Release(1);
      }
    }

    /// <summary>
    /// Removes all the semaphores that contains the iterator request identifier.
    /// </summary>
    /// <param name="command">The command for which it will release the semaphores.</param>
    public static void CleanupConnection(IDatabase command) {
      string userConnection = command.GetConnectionOption("_userconnection");

      /* Release all semaphores that are using this iterator. */
      lock (Semaphores) {
        ConnectionStringEnumerator enumerator = Semaphores.Y();
        while (enumerator.ie()) {
          string requestIdentifier = (string)enumerator.ib();
          // The colon is appended so one connection name does not match another that starts with
          // the same text.
          if (requestIdentifier.StartsWith(userConnection + ":")) {
            Semaphores.F(requestIdentifier);
          }
        }
      }

      /* Remove Tables that were left open due to not closing the client. */
      lock (Iterators) {
        ConnectionStringEnumerator enumerator = Iterators.Y();
        while (enumerator.ie()) {
          string ownerIdentifier = (string)enumerator.ib();
          if (ownerIdentifier == userConnection) {
            IteratorSlotTable bh = Iterators.j(ownerIdentifier);
            bh.Reset();
          }
        }
      }
    }

    /// <summary>
    /// Removes the semaphore of the iterator request identifier.
    /// </summary>
    /// <param name="command">The command which is requesting a release.</param>
    /// <param name="cmd">The command for which it will release the semaphores.</param>
    public static void ResetIterator(IDatabase command, string cmd) {
      string userConnection = command.GetConnectionOption("_userconnection");
      string requestIdentifier = userConnection + ":" + cmd;

      /* Release all semaphores that are using this iterator. */
      lock (Semaphores) {
        if (Semaphores.ContainsKey(requestIdentifier)) {
          Semaphores.F(requestIdentifier);
        }
      }

      /* Make the slots that were left open available again. */
      lock (Iterators) {
        if (Iterators.ContainsKey(userConnection)) {
          IteratorSlotTable bh = Iterators.j(userConnection);
          // Slots marked by CollectReleasedKeys become available again for reuse.
          bh.ReleaseMarkedSlots();
        }
      }
    }

    /// <summary>
    /// Holds the iterator slot tables per connection.
    /// </summary>
    private static ConnectionProperties<string, IteratorSlotTable> Iterators = new ConnectionProperties<string, IteratorSlotTable>();

    /// <summary>
    /// Holds all semaphores that use the same name identifier of a request.
    /// </summary>
    private static ConnectionProperties<string, Semaphore> Semaphores = new ConnectionProperties<string, Semaphore>();
  }

  /// <summary>
  /// Use to access page data from current instance of connection.
  /// </summary>
  internal sealed class IteratorSlotTable {

    /// <summary>
    /// Holds the state of each page index.
    /// AVAILABLE [3] - available
    /// INUSE [1] - in use
    /// NOT_AVAIL [2] - not available
    /// </summary>
    private RecordList2<int> slots;

    /// <summary>
    /// Lock object of the slots.
    /// </summary>
    private object syncRoot = new object();

    /// <summary>
    /// In use page data index so it can be queried
    /// </summary>
    private static int InUse = 1;

    /// <summary>
    /// Unavailable page data index to reset the page result object
    /// </summary>
    private static int Unavailable = 2;

    /// <summary>
    /// Available page data index
    /// </summary>
    private static int Available = 3;

    /// <summary>
    /// Constructor
    /// </summary>
    public IteratorSlotTable() {
      slots = new RecordList2<int>();
    }

    /// <summary>
    /// Collects the keys of the available slots and marks them as not available.
    /// </summary>
    /// <returns>The keys of the collected slots.</returns>
    public RecordList2<string> CollectReleasedKeys() {
      lock (syncRoot) {
        RecordList2<string> result = new RecordList2<string>();
        for (int i = 0; i < slots.Length(); i++) {
          if (slots.GetAt(i) == Available) {
            // Collected slots are marked unavailable so AcquireSlot will not hand them out until
            // ReleaseMarkedSlots runs.
            result.Add(StringUtil.vx(i));
            slots.SetAt(i, Unavailable);
          }
        }

        return result;
      } /** lock */
    }

    /// <summary>
    /// Takes an available slot, adding a new one if none is available.
    /// </summary>
    /// <returns>The index of the slot.</returns>
    public int AcquireSlot() {
      lock (syncRoot) {
        int current = -1;
        for (int i = 0; i < slots.Length(); i++) {
          if (slots.GetAt(i) == Available) {
            current = i;
            break;
          }
        }

        // The table grows by one when no slot is free, so ids stay dense and start at 0.
        if (current < 0) {
          slots.Add(InUse);
          current = slots.Length() - 1;
        } else {
          slots.SetAt(current, InUse);
        }

        return current;
      } /** lock */
    }

    /// <summary>
    /// Makes the slot of the pageData available again.
    /// </summary>
    /// <param name="id">The identifier of the pageData.</param>
    public void ReleaseSlot(int id) {
      lock (syncRoot) {
        if (id < 0 || id >= slots.Length()) {
          throw ErrorFactory5.d("RSBIterator",
            "Should not happen.");
        }

        slots.SetAt(id, Available);
      } /** lock */
    }

    /// <summary>
    /// Makes all not available slots available again.
    /// </summary>
    public void ReleaseMarkedSlots() {
      lock (syncRoot) {
        for (int i = 0; i < slots.Length(); i++) {
          if (slots.GetAt(i) == Unavailable) {
            slots.SetAt(i, Available);
          }
        }
      } /** lock */
    }

    /// <summary>
    /// Frees all slots not in use; slots in use keep their numbers until released.
    /// </summary>
    public void Reset() {
      lock (syncRoot) {
        // Slots still in use keep their numbers until released, so a later ReleaseSlot of an old
        // number cannot free a slot handed out after the reset.
        RecordList2<int> old = slots;
        int last = -1;
        for (int i = 0; i < old.Length(); i++) {
          if (old.GetAt(i) == InUse) {
            last = i;
          }
        }
        slots = new RecordList2<int>();
        for (int i = 0; i <= last; i++) {
          slots.Add(old.GetAt(i) == InUse ? InUse : Available);
        }
      } /** lock */
    }
  }
}
