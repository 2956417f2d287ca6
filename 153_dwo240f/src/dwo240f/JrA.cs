/*
 * Inherits all of its behavior from JuL and adds nothing.
 */
namespace dwo240f {

internal class JrA :
  dwo240f.JuL {

  public JrA() {
  }
}

}
