/*
 * Inherits all of its behavior from JNg and adds nothing.
 */
namespace dwo240f {

internal class Jrs :
  dwo240f.JNg {

  public Jrs() {
  }
}

}
