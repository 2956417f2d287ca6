/*
 * Defines an lNb subtype whose one constructor passes a code and message straight through.
 */
namespace cy160x
{

  class CodedError : lNb
  {

    public CodedError(int code, string message)
      : base(code, message)
    {
    }
  }
}
