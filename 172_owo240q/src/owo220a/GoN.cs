/*
 * Rewrites parameter nodes of a statement tree into numbered markers. The constructor numbers the
 * statement's parameters, using the spelling of an Xoh column whose lowercase name matches, and
 * records marker-to-name pairs in the caller's map. Xf then replaces each Xoh node whose name was
 * numbered with a new Xoh that carries an XdY marker made of "@" plus that number.
 */
using System;
namespace owo220a
{

internal sealed class GoN : BN
{
  private VBG<string, int> parameterIndexes;
  private VBG<string, string> parameterNames;

  public GoN(XoI statement, VBG<string, string> names)
  {
    // The caller's map is kept by reference, so the marker entries added below are visible to the
    // caller.
    this.parameterNames = names;
    parameterIndexes = new VBG<string, int>();
    XpG<XpY> parameters = statement.dO();
    XpG<XpY> columns = statement.M().dO();
    VCN columnsByName = new VCN();
    int index = 0;
    for (; index < columns.o(); index = index + 1)
    {
      XpY column = columns.b(index);
      if (column is Xoh)
      {
        columnsByName.t(column.k().ToLower(), column);
      }
    }
    index = 0;
    for (; index < parameters.o(); index = index + 1)
    {
      XpY parameter = parameters.b(index);
      string name = parameter.k();
      string marker = "@" + (parameterIndexes.j() + 1);
      if (columnsByName.ContainsKey(name.ToLower()))
      {
        XpY matched = (XpY) columnsByName.o(name.ToLower());
        parameterIndexes.cu(matched.k(), (parameterIndexes.j()) + 1);
        this.parameterNames.cu(marker, matched.k());
      }
      else
      {
        parameterIndexes.cu(parameter.k(), (parameterIndexes.j()) + 1);
        this.parameterNames.cu(marker, parameter.k());
      }
    }
  }

  protected override XpY Xf(XpY node)
  {
    string name = node.k();
    if ((parameterIndexes.ContainsKey(name)) && node is Xoh)
    {
      int index = parameterIndexes.C(name);
      XdY marker = new XdY("@" + index);
      Xoh column = new Xoh(node.dn(), node.k(), marker);
      return column;
    }
    return base.Xf(node);
  }
}

}
