/*
 * Two error types derive from LRh, forwarding every constructor argument unchanged to its base
 * constructors.
 */
namespace lanteren
{
  internal class CodedError : LRh
  {
    public CodedError(int b, string c) : base(b, c) {}
  }
  internal class GenericError : LRh
  {
    public GenericError() : base(0) {}
    public GenericError(int b, string c) : base(b, c) {}
    public GenericError(string b) : base(b) {}
  }
}
