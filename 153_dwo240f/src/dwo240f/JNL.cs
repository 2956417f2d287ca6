/*
 * Inherits all of its behavior from JNE and adds nothing.
 */
namespace dwo240f {

internal class JNL :
  dwo240f.JNE {

  public JNL() {
  }
}

}
