/*
 * RLh.h writes the value from w() into JSON unquoted.
 */
namespace owo240q {
  internal sealed class RLY {
    private string q;
    public string w() {
      return q;
    }
  }

}
