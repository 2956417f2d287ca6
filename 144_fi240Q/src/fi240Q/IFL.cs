namespace fi240Q{
/// <summary>
/// Summary description for IFL.
/// </summary>
internal sealed class IFL : Cje
{
  string filterRFCString;

	public IFL(string value)
		: base()
	{
		// Local variable initialization
		filterRFCString = value;
	}
	
	public IFL()
		: base()
	{
		// Local variable initialization
		filterRFCString = "";
	}

  public override object Clone() { return this.MemberwiseClone(); }
}
}
