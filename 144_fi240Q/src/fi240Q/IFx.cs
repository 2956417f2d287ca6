namespace fi240Q{
/// <summary>
/// Summary description for IFx.
/// </summary>
internal sealed class IFx : Cje
{
  string dnAttributes;
  string attributeType;
  string matchValue;

	public IFx()
		: base()
	{
		// Local variable initialization
		attributeType = "";
		// Bind variables initialization
		this.matchValue = "";
		this.dnAttributes = "";
	}

  public IFx(string attributeType, string matchValue, string dnAttributes)
    : base()
  {
    // Local variable initialization
    this.attributeType = attributeType;
    // Bind variables initialization
    this.matchValue = matchValue;
    this.dnAttributes = dnAttributes;
  }

  public override object Clone() { return this.MemberwiseClone(); }
}
}
