using System;

using Compression;

namespace Compression {
  /// <summary>
  /// Upload queue item.
  /// </summary>
  internal sealed class ScpQueueItem : AmqpEndpoint {
    /// Remote file.
    public string path = "";

    /// Object associated with this item.
    public ScpSessionBase session = null;

    /// Flags associated with this item.
    public int flags = 0;

    /// <summary>
    /// Creates an instance of the queue item.
    /// </summary>
    /// <param name="path">remote file.</param>
    /// <param name="session">object to be associated with the item.</param>
    public ScpQueueItem (string path, ScpSessionBase session) {
      // The session is stored by reference.
      this.path = path;
      this.session = session;
    }

    /// <summary>
    /// Clones this queue item.
    /// </summary>
    /// <returns>a copy of the queue item.</returns>
    public override object Clone () {
      // The clone shares the same session object and resets flags to 0.
      ScpQueueItem item = new ScpQueueItem(path, session);

      return item;
    }
  }
}
