/*
 * Wraps an integer code and message by passing both unchanged to the base constructor.
 */
namespace renreVex
{
internal sealed class CodedMessage: pts
{
  public CodedMessage(int code,string message):base(code,message){}
}
}
