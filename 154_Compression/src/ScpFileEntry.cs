using System;

namespace Compression {
  /// <summary>
  /// Stores a name together with a flag.
  /// </summary>
  internal sealed class ScpFileEntry {
    /// File or Directory path.
    private string name = "";

    /// Flag stored with the name.
    private bool flag = false;

    /// <summary>
    /// Constructs a new object.
    /// </summary>
    public ScpFileEntry () {
    }

    /// <summary>
    /// Constructs a new object with the given name and flag.
    /// </summary>
    public ScpFileEntry (string name, bool flag) {
      // Name and flag are fixed once built; there are no setters.
      this.name = name;
      this.flag = flag;
    }

    /// <summary>
    /// Returns the name.
    /// </summary>
    public string GetName () {
      return name;
    }

    /// <summary>
    /// Returns the flag.
    /// </summary>
    public bool IsFlagged () {
      return flag;
    }
  }
}
