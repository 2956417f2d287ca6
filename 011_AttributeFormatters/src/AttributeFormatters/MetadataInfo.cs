/*
 * Holds label, value and extra strings, each starting as an empty string.
 */
namespace AttributeFormatters {
  internal sealed class MetadataInfo {
    public string Label = "";
    
    public string Value = "";
    
    public string Extra = "";
  }
}
