namespace fi240Q
{
	/// <summary>
	/// Per-connection metadata settings. C is read from ReportMetadataExceptions, and R from
	/// UpperCaseIdentifiers.
	/// </summary>
	internal class OCA
	{
		public bool C = false;
		public bool R = false;
		public OCA()
		{
		}
	}
}
