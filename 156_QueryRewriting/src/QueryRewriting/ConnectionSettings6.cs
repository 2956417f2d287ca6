/*
 * A plain bag of public, mutable connection switches and lists, each with a default set by a field
 * initializer, so a new instance is usable as it stands.
 */
using System;

namespace QueryRewriting {

  internal sealed class ConnectionSettings6 {
    /// <summary>
    /// These mode constants are static but not readonly, so they can be reassigned; Mode starts at
    /// ModeDefault, which is 0.
    /// </summary>
    public static int ModeDefault = 0, ModeReadOnly = 1, ModeWrite = 2, ModeSync = 3, ModeAsync = 4; // possible values of 'Mode'
    public Boolean AutoCommit = true;
    public String[] Servers = null;

    public Boolean Pooling = true;

    public Boolean Encrypt = false, Verbose = false, Strict = false, Trace = false, Reconnect = false;

    public String[] Tags = new String[0];

    public String[] Roles = null;

    public Boolean Prepared = true;
    public Boolean LazyLoad = false;
    public Boolean Buffered = false;
    public Boolean Sticky = false;

    public String[] Filters = null;
    public String[] Overrides = null;

    public int Mode = ModeDefault;

    public String Charset = null, Timezone = null, Database = null, Schema = null;

    public Boolean Nullable = false, IsReadOnly = false;

    public String Locale = null;
  }
}
