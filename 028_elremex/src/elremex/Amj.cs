namespace elremex
{
	/// <summary>
	/// An error to indicate that the break tag was placed outside all loops and calls.
	/// </summary>
	internal sealed class Amj : AGz
	{
		/// <summary>
		/// Default constructor. 
		/// </summary>
		/// <param name="nodecode">The node that was being processed when this error occured</param>
		public Amj(ANP nodecode) : base("rsb:break", "rsb:break can only be used within a loop or call.", nodecode)
		{
		}
	}
}
