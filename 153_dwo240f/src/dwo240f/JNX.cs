/*
 * Inherits JNY's behavior unchanged, including its default limit of 100.
 */
namespace dwo240f {

internal class JNX :
  dwo240f.JNY {

  public JNX() {
  }
}

}
