/*
 * Offers three ways to build an lNb: no arguments, a code with a message, or a message alone.
 */
namespace cy160x
{

  class GeneralError : lNb
  {

    /// <summary>
    /// Passes code 0 to the base when no arguments are given.
    /// </summary>
    public GeneralError() : base(0)
    {
    }

    public GeneralError(int code, string message) : base(code, message)
    {
    }

    public GeneralError(string message) : base(message)
    {
    }
  }
}
