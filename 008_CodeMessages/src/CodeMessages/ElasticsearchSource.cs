/*
 * Declares two subclasses of CodedMessage whose constructors only forward their arguments
 * unchanged to matching base constructors.
 */
namespace CodeMessages {
  internal class CodedNotice : CodedMessage {
    public CodedNotice(int timeOutMilliSec, string name) : base(timeOutMilliSec, name) { }
  }

  internal class CodedAlert : CodedMessage {
    /// <summary>
    /// Parameterless form hands a literal 0 to the base constructor.
    /// </summary>
    public CodedAlert() : base(0) { }
    public CodedAlert(int timeOutMilliSec, string name) : base(timeOutMilliSec, name) { }
    public CodedAlert(string name) : base(name) { }
  }
}
