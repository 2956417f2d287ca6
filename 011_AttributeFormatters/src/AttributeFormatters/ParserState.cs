/*
 * Holds label and value strings, a dirty flag, and start, end, depth and position counters that
 * start at -1.
 */
namespace AttributeFormatters {
  internal sealed class ParserState {
    public string Label = "";
    
    public string Value = "";
    
    public bool IsDirty = false;
    
    public int StartIndex = -1;
    
    public int EndIndex = -1;
    
    public int Depth = -1;
    
    public int Position = -1;
  }
}
