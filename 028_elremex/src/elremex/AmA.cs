namespace elremex
{
	/// <summary>
	/// Provides backwards compatibility for old breaks.
	/// </summary>
	internal sealed class AmA : AGz
	{
		internal AmA(ANP nodecode) : base("rsb:break", "rsb:break can only be used within a loop or call.", nodecode)
		{
		}
	}
}
