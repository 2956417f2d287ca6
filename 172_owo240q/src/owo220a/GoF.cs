namespace owo220a
{
/// <summary>
/// Holds string bind values by name, plus the positional and named bind types and result metadata.
/// </summary>
internal class GoF : FB
{
  private VCN metadata;

  public string[] j()
  {
    XEA<string> values = new XEA<string>();
    // Values come back in the map's enumeration order, not in any order the caller supplies.
    VCI enumerator = bindValues.D();
    while (enumerator.EK())
    {
      values.Add((string)enumerator.EB());
    }
    return values.q();
  }

  public void D(string name, string value)
  {
    bindValues.cu(name, value);
  }

  public string I(string name)
  {
    return bindValues.C(name);
  }

  public void q(VCN value)
  {
    metadata = value;
  }

  public void x(VBG<int, GoU> positionalTypes, VBG<string, GoU> namedTypes)
  {
    positionalBindTypes = positionalTypes;
    namedBindTypes = namedTypes;
  }

  public VBG<int, GoU> v()
  {
    return positionalBindTypes;
  }

  public VCN D()
  {
    return metadata;
  }

  public void Pf()
  {
  }

  private VBG<string, string> bindValues = new VBG<string, string>();
  private VBG<string, GoU> namedBindTypes = null;

  private VBG<int, GoU> positionalBindTypes = null;
}

}
