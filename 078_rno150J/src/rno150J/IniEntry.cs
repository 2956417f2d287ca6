/*
 * One parsed INI line as filled in by IniSection.AddLine: Type 0 is a key entry, 1 a comment, 2 a
 * line for which XUG.DB holds.
 */
namespace rno150J {

  internal sealed class IniEntry {
    public int Type = 0;
    public string Value = null;
    public string Key = null;
  }
}
