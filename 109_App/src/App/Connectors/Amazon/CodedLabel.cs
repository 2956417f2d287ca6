/*
 * Defines a sealed exception that passes its numeric code and message unchanged to the
 * SdbException base constructor.
 */
namespace App.Connectors.Amazon {

 internal sealed class CodedLabel : SdbException {
  public CodedLabel(int code, string message)
   : base(code, message) {
  }
 }
}
