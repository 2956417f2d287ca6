/*
 * Keeps one static field shared by all instances, plus one field per instance.
 */
namespace QuickBooksOnline {
  internal partial class StringMapStore {
    private static ode<string, ode<string, string>> sharedMaps;
    private ode<string, string> values = new ode<string, string>();

    /// <summary>
    /// Being private, instances can only be created by this class's own code.
    /// </summary>
    private StringMapStore() {
    }
  }
}
