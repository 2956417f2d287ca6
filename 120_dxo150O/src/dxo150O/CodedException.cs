/*
 * Exception that carries a code and a detail string next to the message; N, R and i return the
 * message, detail and code, and U replaces the detail.
 */
using System;

namespace dxo150O;

internal class CodedException : System.Exception
{
  private string code;
  private string detail;

  public CodedException(string code, string message)
    : base(message)
  {
    this.code = code;
    // The default detail joins code and message with " -- ", e.g. "system -- boom"; a null code
    // adds nothing before the separator.
    this.detail = (code == null ? "" : code) + " -- " + message;
  }

  public CodedException(string code, string message, System.Exception inner)
    : base(message, inner)
  {
    this.code = code;
    this.detail = (code == null ? "" : code) + " -- " + message;
  }

  public CodedException(string code, string message, string detail)
    : base(message)
  {
    this.code = code;
    this.detail = detail;
  }

  public string N()
  {
    return this.Message;
  }

  public string R()
  {
    return this.detail;
  }

  public void U(string detail) => this.detail = detail;

  public string i()
  {
    return this.code;
  }
}
