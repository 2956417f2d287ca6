/*
 * Collects, for each assigned column the analyzer reports through K, a temporary-table column
 * definition and its parameter links for GFG. Definitions are appended to j in call order without
 * deduplication. Parameters for which I() holds are recorded in k under o(), and columns whose
 * info reports k() go to H, which GFG uses as upsert keys. T ignores errors and leaves handled
 * unchanged.
 */
namespace owo220a {
internal sealed class GFh : Fo
{
  private XFk formatter;
  public XEA<XpB> j = new XEA<XpB>();
  public VBG<string, XpY> k = new VBG<string, XpY>();
  public XEA<XpY> H = new XEA<XpY>();

  public GFh(pU dialect)
  {
    this.formatter = new XFk(XLC.v(dialect));
    this.formatter.Rf(GLU.cyf);
  }

  public void K(XEG analyzer, Xjm table, XpY column, XWA columnInfo)
  {
    XpB definition = new XpB();
    definition.brb = columnInfo.k();
    definition.bra = string.Concat((object) columnInfo.h());
    definition.L = columnInfo.N();
    definition.a = string.Concat((object) columnInfo.w());
    definition.q = columnInfo.JB("sf_internaltype");
    if (columnInfo.z())
    {
      definition.brc = columnInfo.JB("sf_autoincrement");
    }
    string precision = columnInfo.JB("sf_numeric_precision");
    string scale = columnInfo.JB("sf_numeric_scale");
    if (precision != null)
    {
      definition.a = precision;
    }
    if (scale != null)
    {
      definition.bra = scale;
    }
    if (column.dJ() != null)
    {
      XdY parameter = (XdY) column.dJ();
      if (parameter.dP())
      {
        definition.D = this.formatter.qn(parameter);
      }
      else
      {
        if (parameter.I())
          this.k.cu(parameter.o(), column);
      }
    }
    if (columnInfo.k())
    {
      this.H.Add(column);
    }
    this.j.Add(definition);
  }

  public void T(XEG analyzer, Xjm table, XpY column, Ad error, bool[] handled)
  {
  }
}
}
