/*
 * Inherits all of its behavior from JNW and adds nothing.
 */
namespace dwo240f {

internal class JNO :
  dwo240f.JNW {

  public JNO() {
  }
}

}
