/*
 * Pairs an integer code with text, handing both unchanged to the XTv constructor.
 */
namespace rno150J
{
  using System.CodeDom.Compiler;
  using System.CodeDom;
  using System.ServiceProcess;

  internal sealed class NumberedEntry : XTv
  {
    public NumberedEntry(int code, string text) : base(code, text)
    { }
  }
}
