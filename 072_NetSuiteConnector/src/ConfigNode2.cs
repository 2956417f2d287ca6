/*
 * Data node with seven string fields that all start as empty strings rather than null, plus an
 * initially empty list of child nodes of the same type.
 */
using System;

namespace NetSuiteConnector
{
  internal sealed class ConfigNode2
  {
    public String Name;
    public String Description;
    public String Value;
    public String Kind;
    public String Prefix;
    public String Suffix;
    public String Path;
    public TypedList<ConfigNode2> Children;

    public ConfigNode2()
    {
      this.Name = "";
      this.Description = "";
      this.Value = "";
      this.Kind = "";
      this.Prefix = "";
      this.Suffix = "";
      this.Path = "";
      this.Children = new TypedList<ConfigNode2>();
    }
  }
}
