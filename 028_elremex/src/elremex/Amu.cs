namespace elremex
{

	/// <summary>
	/// This type of error is thrown when an item cannot be modified. 
	/// </summary>
	internal sealed class Amu : CodedException
	{
		/// <summary>
		/// Default constructor. 
		/// </summary>
		internal Amu() : base("rsb:item", "This item cannot be modified.")
		{
		}
	}
}
