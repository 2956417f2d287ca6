/*
 * Inherits JNA's rounding behavior unchanged; its constructor adds nothing.
 */
namespace dwo240f {

internal class JNq :
  dwo240f.JNA {

  public JNq() {
  }
}

}
