/*
 * Holds a server's major and minor version numbers as a pair.
 */
namespace QueryEngine {
internal class ServerVersion {
   internal int Major;
   internal int Minor;
   internal ServerVersion(int major, int minor) {
      this.Major = major;
      this.Minor = minor;
   }
}
}
