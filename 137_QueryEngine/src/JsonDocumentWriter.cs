/*
 * Passes each node in its list, with the pretty-print flag, to one shared builder and returns the
 * builder's text, or an empty string when that text is a bare empty array or object.
 */
using System;

namespace QueryEngine
{
  internal class JsonDocumentWriter
  {
    private JsonArray nodes;
    protected internal bool isCompact = false;
    protected internal bool inArray = false;
    protected internal bool prettyPrint = true;

    public JsonDocumentWriter()
    {
      nodes = new JsonArray();
    }

    public override string ToString()
    {
      SqlBuilder builder = new SqlBuilder();
      for (int i = 0; i < nodes.Y(); i++)
      {
        ((JsonNodeItem)nodes.Q(i)).A("", builder, prettyPrint);
      }

      string text = builder.ToString();
      // Only the exact texts "[]" and "{}" count as empty, so surrounding whitespace or line
      // breaks keep the text.
      if (text.Equals("[]") || text.Equals("{}"))
      {
        return "";
      }

      return text;
    }
  }
}
