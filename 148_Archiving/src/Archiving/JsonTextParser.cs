/*
 * Specializes the adapter by using a ParserContext as its handler, and adds a call that sets the
 * value and then resets state.
 */
namespace Archiving
{
  internal class JsonTextParser : JsonParserAdapter
  {
    public JsonTextParser() : this((ParserContext) null)
    { }

    public JsonTextParser(ParserContext context) : base((IJsonHandler) context)
    { }

    public void ReadAndReset(string text)
    {
      this.SetValue(text);
      this.ResetState();
    }
  }
}
